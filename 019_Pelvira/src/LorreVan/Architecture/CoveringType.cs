/*
 * Wraps an IFC covering type. The internal constructor adopts an existing entity. The public one
 * fills in a new type: its predefined type, its name, and an optional material layer set through
 * the model's relation helper. If any step throws, the pending object change is cancelled;
 * FinishObjectChange runs in either case.
 */
using System;
using Xbim.Common;
using Xbim.Common.Exceptions;
using Xbim.Common.Step21;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Architecture
{
    public class CoveringType : Internal.ProductType
    {
        internal CoveringType(Model model, IIfcCoveringType ifc)
            : base(model, ifc)
        {
        }

        public CoveringType(Model model, string name, MaterialLayerSet materials = null,
            IfcCoveringTypeEnum type = IfcCoveringTypeEnum.NOTDEFINED)
            : base(model)
        {
            try
            {
                Native.PredefinedType = type;
                
                // From IDefinitionSelect
                // must be set because IItemSet does not contain SetName attribute but Name attribute instead
                // set name to prevent xBIM from generating IFC warning message
                if (name != null)
                    Name = name;

                if (materials != null)
                {
                    // A layer set usage is unwrapped to its underlying layer set. The else branch
                    // compares the exact type, so a MaterialLayerSet subclass that is not a usage
                    // gets no material association.
                    if (materials is MaterialLayerSetUsage)
                        model.RelationHelper.AssociateMaterial(this, (materials as MaterialLayerSetUsage).MaterialLayerSet);
                    else if (materials.GetType() == typeof(MaterialLayerSet))
                        model.RelationHelper.AssociateMaterial(this, materials);
                }
            }
            catch (Exception)
            {
                // The partly built change is cancelled before the exception is rethrown, and the
                // finally block still runs FinishObjectChange afterwards.
                CancelObjectChange();
                throw;
            }
            finally
            {
                this.FinishObjectChange();
            }
        }

        internal IIfcCoveringType Native
        {
            get { return _NativeIfcObject as IIfcCoveringType; }
        }

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.CoveringType(ifc =>
            {
            });
        }
    }
}
