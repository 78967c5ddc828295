using System.Collections.Generic;
using LorreVan.Internal;
using System.Linq;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Pelvira.Geometry;
using Xbim.Common;

namespace LorreVan.Technological
{
    /// <summary>
    /// Тип элемента, участвующего в процессе распределения. 
    /// Шаблон для элементов сисстемы вентиляции и кондиционирования.
    /// </summary>
    public abstract class DistributionFlowElementType : ProductType, IDistributionPortParent
    {
        #region Construction

        internal DistributionFlowElementType(Model model, IIfcDistributionFlowElementType ifc)
          : base(model, ifc)
        { }

        internal DistributionFlowElementType(Model model)
          : base(model)
        { }

        #endregion Costruction 
        #region Porst

        /// <summary>
        /// Добавляет новый световой патрон к элементу распределительной системы границы светового прибора
        /// </summary>
        /// <param name="location">Целевая точка присоединения патрона</param>
        /// <param name="flowDirectionVector">Вектор в направлении подключения</param>
        /// <param name="name">Название</param>
        public void AddPort(Point3d location, Vector3d flowDirectionVector, IfcFlowDirectionEnum flowDirection, string name = null,
                string description = null)
        {
            // The transaction is committed unconditionally. If Create throws, endTransaction is
            // never reached.
            Model.beginTransaction("Add Port to DistributionFlowElementType");
            DistributionPort.Create(this, location, flowDirectionVector, null, flowDirection, name, description);
            Model.endTransaction(true);
        }

      
        #endregion функции для работы с портами

        #region IDistributionPortParent
        // Слинковать порт с элеметом ВРС
        bool IDistributionPortParent.InsertPort(DistributionPort port)
        {
            // False means the port was not linked; nothing changes in the model.
            if (port == null)
                return false;

            // A port already in a decomposition is refused, so a port never belongs to two
            // parents.
            if (Model.RelationHelper.IsDecomposition(port))        // порт уже присоединен к элементу ВРС                            
                return false;

            // проверяем возможно порт уже привязан к другому элементу ВРС
            var rel = Model.RelationHelper.GetRelationsByType<IIfcRelConnectsPortToElement>()
                                   .FirstOrDefault(a => a.RelatingPort == port.Native);
            // A port already connected to an element through IfcRelConnectsPortToElement is
            // refused too.
            if (rel != null)
                return false;

            // проверяем, есть ли уже отношение имеет ли данный элемент ВРС отношение дочернего с порто
            var ifcVol = Model.RelationHelper.GetRelationsByType<IIfcRelAggregates>()
                                   .FirstOrDefault(a => a.RelatingObject == Native);
            // One IfcRelAggregates is reused per type, and it is created only when none exists
            // yet.
            if (ifcVol == null)
                ifcVol = (IIfcRelAggregates)Model.New(f => f.RelAggregates(ifc => ifc.RelatingObject = Native));


            ifcVol.RelatedObjects.Add(port.Native);
            return true;
        }
        #endregion IDistributionPortParent

        #region Methods для работы с портами
        public IEnumerable<DistributionPort> Ports
        {
            get
            {
                // Ports are every object aggregated under this type, filtered by Objects to
                // DistributionPort wrappers.
                var aggrs = Model.RelationHelper.GetRelationsByType<IIfcRelAggregates>()
                                   .Where(a => a.RelatingObject == Native);
                return Model.Objects<DistributionPort>(aggrs.SelectMany(a => a.RelatedObjects));
            }
        }

        #endregion
    }
}
