namespace Pelvira.Architecture.Persistance
{
    using Pelvira.Architecture.Tools;
    using Pelvira.DatabaseServices;
    using System.Linq;

    /// <summary>
    /// Базовый приспособленец конструктивов с материалом
    /// </summary>
    internal abstract class MaterialProductNodeAdapterBase : ProductNodeAdapterBase
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса "MaterialProductNodeAdapterBase" для заданного объекта.
        /// </summary>
        /// <param name="materialProduct">Объект для инициализации приспособленца.</param>
        protected MaterialProductNodeAdapterBase(MaterialProductNode materialProduct)
            : base(materialProduct)
        {
        }

        /// <summary>
        /// Получает имя свойства двойника толщины.
        /// </summary>
        /// <returns>Имя свойства двоника толщины.</returns>
        protected abstract string GetEntityThicknessPropertyName();

        /// <summary>
        /// Обновляет объект со всеми полями и Mc данными из проектного узла.
        /// </summary>
        /// <param name="dbEntity">Целевой объект.</param>
        /// <param name="node">Исходный проектный узел.</param>
        public override void UpdateEntityFromProjectNode(McDbEntity dbEntity, ArchNodeBase node)
        {
            base.UpdateEntityFromProjectNode(dbEntity, node);

            var node2 = node as MaterialProductNode;
            if (node2 != null)
            {
                var adapter = new MaterialLayersObjectAdapter();
                // The entity may not implement IMaterialLayersObject; in that case null is passed
                // to the adapter.
                IMaterialLayersObject materialObject = dbEntity.Entity as IMaterialLayersObject;
                adapter.UpdateObjectFromCommonNode(node2.Style, new MaterialsObjectProjectStorer(node2.NodeStorage), materialObject);
            }
        }

        /// <summary>
        /// Обновление Line окн и дверей или полилайн стен и слябов.
        /// </summary>
        /// <param name="entity">Объект конструктива.</param>
        /// <param name="product">узел конструктива.</param>
        protected override void UpdateProjectNodeFromEntityCore(McEntity entity, ProductNodeBase product)
        {
            // Base properties are stored first, then the material layers are written into the main
            // node.
            base.UpdateProjectNodeFromEntityCore(entity, product);

            // material layers.
            var materialProductNode = product as MaterialProductNode;
            if (materialProductNode != null)
            {
                var adapter = new MaterialLayersObjectAdapter();
                adapter.UpdateMainNode(materialProductNode.Style, new MaterialsObjectProjectStorer(materialProductNode.NodeStorage), entity as IMaterialLayersObject);
            }
        }

        /// <summary>
        /// Getting a properties list arranged for synchroniztion.
        /// </summary>
        /// <param name="propertySource">An object features source.</param>
        /// <returns>Ordered list of properties.</returns>
        public override System.Collections.Generic.List<string> GetPropertiesArrangedForSynchronization(ArchNodeBase propertySource)
        {
            var result = base.GetPropertiesArrangedForSynchronization(propertySource);

            var styleSource = propertySource as StyleNode;
            if (styleSource == null)
            {
                return result;
            }

            // The thickness property is dropped from the sync list only when the source is a
            // style, both names are present, and the style has at least one material layer;
            // otherwise the layers and the plain thickness property would both set the thickness.
            var thicknessEntityProperty = GetEntityThicknessPropertyName();
            {
                if (!result.Contains(thicknessEntityProperty) || !result.Contains("material_layers_id"))
                {
                    return result;
                }
            }

            // removing thickness property from properties to sync because it is handled by material layers management. 
            var properties = styleSource.StyleProperties;
            if (properties.Has("material_layers_id"))
            {
                var layersProperty = properties.GetProperty("material_layers_id");
                var layers = layersProperty.GetValue() as IMaterialLayerCollectionNode;
                if (layers != null && layers.Materials.Any())
                {
                    result.Remove(thicknessEntityProperty);
                }
            }

            return result;
        }
    }
}
