using System;
using Xbim.Common;
using Xbim.Common.Exceptions;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Architecture
{
    public class ColumnType : Internal.ProductType
    {
        internal ColumnType(Model model, IIfcColumnType ifc)
            : base(model, ifc)
        {
        }

        /// <summary>
        /// A null name leaves Name untouched, so nothing overwrites what the base class set.
        /// </summary>
        public ColumnType(Model model, string name)
            : base(model)
        {
            try
            {
                // From IDefinitionSelect
                // must be set because IItemSet does not contain SetName attribute but Name attribute instead
                // set name to prevent xBIM from generating IFC warning message
                if (name != null)
                    Name = name;
            }
            catch (Exception)
            {
                // A failure rolls back the pending change first; the finally block still closes
                // it.
                CancelObjectChange();
                throw;
            }
            finally
            {
                this.FinishObjectChange();
            }
        }

        internal IIfcColumnType Native
        {
            get { return _NativeIfcObject as IIfcColumnType; }
        }

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.ColumnType(ifc =>
            {
            });
        }
    }
}
