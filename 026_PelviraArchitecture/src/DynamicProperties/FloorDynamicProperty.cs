using Pelvira.Architecture.DynamicProperties;
using Pelvira.Architecture.Properties;
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using System.Collections;
using System.Collections.Generic;

namespace Pelvira.Architecture.DynamicProperties
{
    // Класс FloorDynamicProperty содержит реализацию динамического свойства "Этаж".
    internal class FloorDynamicProperty : StringDynamicProperty
    {
        /// <summary>
        /// Key under which the property is registered on the owner; it matches the attribute name
        /// other code looks up.
        /// </summary>
        public const string PropertyName = "Floor";

        public FloorDynamicProperty(McEntity owner)
            : base(owner, PropertyName, Resources.Storey, null, "", string.Empty)
        {
        }

        /// <summary>
        /// Adds ChangeDoNotMove so that changing the storey does not move the entity through the
        /// generic property path; the move is registered explicitly in SetValueBase.
        /// </summary>
        public override ExAttributesProperties ExtendedAtributes
        {
            get { return base.ExtendedAtributes | ExAttributesProperties.ChangeDoNotMove; }
        }

        /// <summary>
        /// Переопределяется метод установки значения свойства для автоматизации переноса объекта при изменении значения
        /// и проверки корректности нового значения.
        /// </summary>
        /// <param name="storeyLongName">Новое значение свойства.</param>
        /// <param name="bRegisterForMovingIntoSpecifiedStorey">Флаг регистрации объекта на перемещение в этаж, определяемый указанным поэтажным планом.</param>
        /// <returns>Возвращает true если значение было установлено; в противном случае - false.</returns>
        public bool SetValue(string storeyLongName, bool bRegisterForMovingIntoSpecifiedStorey)
        {
            // With the flag set, the public SetValue path runs the overridden SetValueBase, which
            // validates the name and registers the move. Without it, the base store is called
            // directly, skipping both.
            if (bRegisterForMovingIntoSpecifiedStorey)
            {
                return SetValue(storeyLongName); // Если флаг не выставлен, то обработка, выполняемая в SetValueBase, производиться не будет
            }

            return base.SetValueBase(storeyLongName);
        }

        /// <summary>
        /// Переопределяется метод установки значения свойства для проверки корректности нового значения.
        /// </summary>
        /// <param name="newStoreyLongName">Новое значение свойства.</param>
        /// <returns>Возвращает true если значение было установлено; в противном случае - false.</returns>
        protected override bool SetValueBase(string newStoreyLongName)
        {
            // Проверка коректности имени этажа.
            if (newStoreyLongName != null)
            {
                // The owner's db entity is disposed on leaving the block, so it must not be kept
                // beyond this call.
                using (McDbEntity dbEntity = this.Owner.DbEntity)
                {
                    using (McPrjNode prjNode = GetPrjNode())
                    {
                        // Outside a project there is no storey list to check against, so any
                        // non-null name is accepted unvalidated and nothing is registered.
                        if (prjNode != null)
                        {
                            ArchApp arApp = ARRoot.App;
                            if (arApp != null)
                            {
                                List<string> storeyNames = arApp.GetStoreyLongNamesOf(dbEntity, prjNode);
                                // The name must exactly match one of the storey long names of this
                                // entity's project; otherwise the value is left unchanged and
                                // false is returned.
                                if (!storeyNames.Contains(newStoreyLongName))
                                {
                                    return false;
                                }

                                // Registration happens before the value is stored, keyed by the
                                // entity GUID; if the base store then fails, the registration is
                                // not undone.
                                arApp.RegisterFloorPropertyChanged(dbEntity.ID.ToGuid(), newStoreyLongName);
                            }
                        }
                    }
                }
            }

            // Null values and values outside a project reach here without validation.
            return base.SetValueBase(newStoreyLongName);
        }

        public override McDynamicProperty.StandardValueTypeEnum GetStandardValueType()
        {
            // Значения должны быть выбраны только из специально сформированного списка.
            const McDynamicProperty.StandardValueTypeEnum standardValuesType = McDynamicProperty.StandardValueTypeEnum.Exclusive;

            // A drop-down limited to the list is offered only inside a project; outside, free
            // input is allowed (None).
            McPrjNode prjNode = GetPrjNode();
            return (prjNode != null) ? standardValuesType : McDynamicProperty.StandardValueTypeEnum.None;
        }

        public override ICollection GetStandardValues()
        {
            using (McPrjNode prjNode = GetPrjNode())
            {
                if (prjNode == null)
                {
                    // Значение вне дома быть тоже может.
                    List<string> floors = new List<string>();
                    // An empty entry comes first so that an object outside a building can have "no
                    // storey".
                    floors.Add(string.Empty);
                    floors.AddRange(new FloorNamesCollector().GetFloorNames());

                    return floors;
                }
                else
                {
                    // The returned list is the same one SetValueBase validates against, so any
                    // pick from it passes validation.
                    return ARRoot.App.GetStoreyLongNamesOf(Owner.DbEntity, prjNode);
                }
            }
        }

        /// <summary>
        /// Walks entity -&gt; object node -&gt; insertion node -&gt; context parent. Returns null
        /// at any missing link. The caller owns and disposes the returned node.
        /// </summary>
        private McPrjNode GetPrjNode()
        {
            using (McDbEntity entity = this.Owner.DbEntity)
            {
                using (McObjNode objectNode = entity.ProjectNode)
                {
                    if (objectNode != null)
                    {
                        using (McInsertionNode insertionNode = objectNode.Parent)
                        {
                            if (insertionNode != null)
                            {
                                return insertionNode.ContextParent;
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
