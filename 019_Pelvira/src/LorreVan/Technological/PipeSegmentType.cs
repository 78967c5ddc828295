/*
 * Type object for a pipe segment, mapped to an IFC pipe segment type. It derives from
 * DistributionFlowElementType directly, so it does not get AddFoot, and no body geometry is built
 * here. Both public constructors set the predefined type to RIGIDSEGMENT and set the name, and the
 * second also writes the diameter into the "Width" property. Each wraps its steps so a failure
 * calls CancelObjectChange and rethrows, while FinishObjectChange runs in finally.
 */
using System;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Technological
{
    /// <summary>
    /// Труба
    /// </summary>
    public class PipeSegmentType : DistributionFlowElementType
    {
        #region construction
        internal PipeSegmentType(Model model, IIfcPipeSegmentType ifc)
            : base(model, ifc)
        {
        }
        /// <summary>
        /// Создает новый тип трубы 
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="name">Имя типа</param>
        public PipeSegmentType(Model model, string name) : base(model)
        {
            try
            {
                // Always RIGIDSEGMENT; the caller cannot choose the predefined type.
                Native.PredefinedType = IfcPipeSegmentTypeEnum.RIGIDSEGMENT;

                // A null name leaves Name untouched.
                if (name != null) Name = name;
            }
            catch (Exception)
            {
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }
        /// <summary>
        /// Создает новый тип трубы 
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="name">Имя типа</param>
        /// <param name="diameter">Диаметр</param>
        public PipeSegmentType(Model model, string name, double diameter)
            : base(model)
        {
            try
            {
                Native.PredefinedType = IfcPipeSegmentTypeEnum.RIGIDSEGMENT;

                if (name != null) Name = name;

                // Runs after the name is set, so if the "Width" lookup or SetValue throws,
                // CancelObjectChange still runs with the name already assigned.
                Properties["Width"].SetValue(diameter);  // Задаем ширину (наружную, диаметр)
            }
            catch (Exception)
            {
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }
        #endregion construction

        #region internal properties
        internal IIfcPipeSegmentType Native => _NativeIfcObject as IIfcPipeSegmentType;
        #endregion internal properties

        #region BaseObject overrides

        protected override Xbim.Common.IPersistEntity CreateIfcEntity(Create factory)
        {
            // Creates an empty entity whose type matches the Native cast.
            return factory.PipeSegmentType(ifc => { });
        }
        #endregion BaseObject overrides
    }
}
