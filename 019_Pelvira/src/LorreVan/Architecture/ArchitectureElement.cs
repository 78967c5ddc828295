/*
 * Abstract base for building elements that carry materials. It adds typed access to the underlying
 * IFC building element and a way to attach or update a layered material usage. Its constructors
 * only forward to MaterialElement. SetMaterialsUsage wraps its edits in
 * StartObjectChange/FinishObjectChange, creating and associating a new MaterialLayerSetUsage the
 * first time and editing the existing one afterwards.
 */
using System;
using Pelvira.Geometry;
using LorreVan.Internal;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Location = LorreVan.Internal.Location;

// ReSharper disable once CheckNamespace
namespace LorreVan.Architecture
{
    /// <summary>
    /// Базовый Архитектурный (конструктивный) элемент. Колонна, Ограждение, Стена, Перекрытие(?)
    /// </summary>
    public abstract class ArchitectureElement : MaterialElement
    {
        // ReSharper disable once SuggestBaseTypeForParameter
        internal ArchitectureElement(Model model, IIfcBuildingElement ifc)
            : base(model, ifc)
        {
        }

        internal ArchitectureElement(Model model, Location location, MeasurableObject parent) : base(model, location, parent) { }

        internal ArchitectureElement(Model model, Location location, MeasurableObject parent, ProductType template) : 
            base(model, location, parent, template) 
        { }

        /// <summary>
        /// The model is taken from the parent, so a null parent passes a null model to the base
        /// constructor.
        /// </summary>
        internal ArchitectureElement(Location location, MeasurableObject parent, ProductType template) : 
            base(parent?.Model, location, parent, template) 
        { }

        internal ArchitectureElement(Model model) : base(model) { }

        /// <summary>
        /// Собственно объект IFC.
        /// </summary>
        internal IIfcBuildingElement Native { get { return _NativeIfcObject as IIfcBuildingElement; } }
        

        /// <summary>
        /// Задание используемых материалов на объекте и смещение относительно базовой линии.
        /// </summary>
        protected void SetMaterialsUsage(MaterialLayerSet materials,
           double offsetFromBaseLine,
           IfcDirectionSenseEnum directionSense,
           IfcLayerSetDirectionEnum layerSetDirection)
        {
            // Any exception inside this block, including the one thrown just below, is caught and
            // not rethrown: the change is cancelled and the caller sees no error.
            try
            {
                if (materials is MaterialLayerSetUsage)
                    throw new InvalidOperationException();

                // A null set does nothing, but the finally block still calls FinishObjectChange.
                if (materials == null)
                    return;

                var usage = Materials as MaterialLayerSetUsage;

                StartObjectChange("SetMaterialsUsage");
                // If Materials holds no layer-set usage, including when it holds some other kind
                // of material, a new usage is built and associated. Otherwise the current usage is
                // edited in place and keeps its existing association.
                if (usage == null)
                {
                    usage = new MaterialLayerSetUsage(this, materials, layerSetDirection, offsetFromBaseLine,
                        directionSense);
                    Model.RelationHelper.AssociateMaterial(this, usage);
                }
                else
                {
                    usage.MaterialLayerSet = materials;
                    usage.OffsetFromBaseline = offsetFromBaseLine;
                    usage.DirectionSense = directionSense;
                }
            }
            catch (Exception)
            {
                CancelObjectChange();
            }
            finally
            {
                FinishObjectChange();
            }
        }
    }
}
