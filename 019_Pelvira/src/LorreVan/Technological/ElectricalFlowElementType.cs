/*
 * Abstract base for electrical type objects that can carry feet. Feet are attached through IFC
 * aggregation. InsertFoot adds a foot's entity to the aggregation whose relating object is this
 * type's Native entity, and creates that relation on first use. Foots reads back every object
 * aggregated under Native. AddFoot only constructs an EquipmentFoot with this type as its parent.
 */
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Technological
{
    /// <summary>
    /// Элемент распределения потока электричества
    /// </summary>
    public abstract class ElectricalFlowElementType : DistributionFlowElementType, IEquipmentFootParent
    {
        #region construction
        internal ElectricalFlowElementType(Model model, IIfcDistributionFlowElementType ifc)
            : base(model, ifc)
        {
        }
        internal ElectricalFlowElementType(Model model)
            : base(model)
        {
        }

        #endregion  construction
        #region public methods
        /// <summary>
        /// Добавить ножку
        /// </summary>
        /// <param name="location">Расположение</param>
        /// <param name="footDirectionVector">Направление ножки</param>
        /// <param name="name">Имя</param>
        /// <param name="description">Описание</param>
        public void AddFoot(Pelvira.Geometry.Point3d location, Pelvira.Geometry.Vector3d footDirectionVector, string name = null, string description = null)
        {
            // The new foot is neither returned nor stored here.
            new EquipmentFoot(this, location, footDirectionVector, name, description);
        }
        /// <summary>
        /// Returns false for null or for a foot already reported as part of a decomposition, so the
        /// same foot is not added twice; returns true after adding it.
        /// </summary>
        bool IEquipmentFootParent.InsertFoot(EquipmentFoot foot)
        {
            if (foot == null)
            {
                return false;
            }

            if (Model.RelationHelper.IsDecomposition(foot))
            {
                return false;
            }

            // Reuses the first existing aggregation on Native, so repeated inserts go into the
            // same relation.
            var footDecomposition = Model.RelationHelper.GetRelationsByType<IIfcRelAggregates>().FirstOrDefault(a => a.RelatingObject == Native);
            if (footDecomposition == null)
            {
                // Создадим связь декомпозиции
                footDecomposition = (IIfcRelAggregates)Model.New(f => f.RelAggregates(ifc =>
                {
                    ifc.RelatingObject = Native;
                }));
            }
            footDecomposition.RelatedObjects.Add(foot.Native);

            return true;
        }
        /// <summary>
        /// Ножки
        /// </summary>
        public IEnumerable<EquipmentFoot> Foots
        {
            get
            {
                // The query is rebuilt on every read and scans all aggregations on Native, not
                // only the first one that InsertFoot uses.
                var footDecompositionRelations = Model.RelationHelper.GetRelationsByType<IIfcRelAggregates>().Where(a => a.RelatingObject == Native);
                var decompositionObjects = footDecompositionRelations.SelectMany(a => a.RelatedObjects);
                // Model.Objects maps the aggregated IFC entities to EquipmentFoot wrappers.
                return Model.Objects<EquipmentFoot>(decompositionObjects);
            }
        }
        #endregion public methods
    }
}
