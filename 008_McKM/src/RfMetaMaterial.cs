/*
 * Describes a material whose defaults name concrete and a concrete standard. An optional amount
 * override is kept in the project node's properties under "rfPrtAmount", and custom name,
 * designation and mass come from the base class. Total mass is the amount times the part mass.
 * GetProperties picks property names, and GetProperty turns each name into a typed editable
 * property wired to this class's getters and setters. SyncWithObject separately pushes a contour's
 * database entity into that entity's project node.
 */
using System;
using System.Collections.Generic;

namespace McKM {
    public class RfMetaMaterial : RfMetaObject {
        

        public override string BaseTypeID {
            get {
                return "Material";
            }
        }
        /// <summary>
        /// Есть собственное перекрытие количеств
        /// </summary>
        public bool HasCustomAmount {
            get {
                // CustomAmount returns -1.0 when there is no override, and that value is compared
                // here with 0.0 through FGE, so a stored 0 still counts as an override.
                return Pelvira.Util.FGE(this.CustomAmount, 0.0);
            }
        }
        /// <summary>
        /// Перекрытие количества
        /// </summary>
        /// <returns>
        /// Кол-во
        /// </returns>
        public double CustomAmount {
            get {
                // Нет узла
                if (m_PrjNode == null) {
                    return -1.0;
                }

                try {
                    return Convert.ToDouble(this.BasePrjNode.ObjectProperties.GetValueEx("rfPrtAmount", -1.0));
                }
                catch { }

                return -1.0;
            }
        }


        public RfMetaMaterial(Pelvira.Projects.McPrjNode MetaObjectPrjNode) : base(MetaObjectPrjNode) {

        }

        /// <summary>
        /// Синхронизация свойств
        /// </summary>
        /// <returns>
        /// Результат выполнения
        /// </returns>
        public bool SyncWithObject(RfContourInstance rfContour) {
            // A null contour, an entity without a project node, a rejected update and any
            // exception all return false, so callers cannot tell these cases apart.
            if (rfContour == null) {
                return false;
            }

            try {
                var objNode = rfContour.DbEntity.ProjectNode;
                if (objNode == null) {
                    return false;
                }

                Boolean isStretching = false;
                // Bit 4 of the queue status selects stretching mode for UpdateNode; for example
                // status 5 (binary 101) gives true and status 3 gives false.
                if ((rfContour.DbEntity.UpdateStatusInQueue & 4) != 0) {
                    isStretching = true;
                }

                // Обновление
                if (!objNode.UpdateNode(rfContour.DbEntity, isStretching)) {
                    return false;
                }

                return true;
            }
            catch { }

            return false;
        }

        public override string GetDenomination() {
            if (HasCustomName) {
                return CustomName;
            }

            // This built-in concrete name is used whenever no custom name is set.
            return "Бетон кл. B15, F100, W6";
        }

        public override string GetDesignation() {
            if (HasCustomDesignation) {
                return CustomDesignation;
            }
            // ссылка на "норматив" - стандарт для бетонирования
            return "ГОСТ 26633-2015";
        }

        /// <summary>
        /// Получение обозначения объема бетона - "М3"
        /// </summary>
        /// <returns></returns>
        public override string GetAnnotation() {
            return RfUtil.GetM3annotation();
        }
        public double GetAmount(bool bIncludeInSpecOnly) {
            // Without an override the amount defaults to 1.0, so GetTotalMass then equals the part
            // mass.
            var res = 1.0;
            if (HasCustomAmount) {
                res = CustomAmount;
            }
            return res;
        }

        public override bool SetCustomAmount(double value) {
            // Нет узла
            if (m_PrjNode == null) {
                return false;
            }

            // Нельзя добавить отрицательное
            if (Pelvira.Util.FLT(value, 0.0)) {
                return false;
            }

            // Rounding happens before the comparison, so 2.34567 is stored as 2.346, and entering
            // 2.3461 over a stored 2.346 changes nothing.
            value = Math.Round(value, 3);

            // Одинаковые количества
            var prevAmount = CustomAmount;
            // An unchanged value returns false, so false here also means "nothing written", not
            // only failure.
            if (Pelvira.Util.FEQ(value, prevAmount)) {
                return false;
            }
            // This is the same key CustomAmount reads, so the new value is visible right away
            // through HasCustomAmount and GetAmount.
            this.BasePrjNode.ObjectProperties["rfPrtAmount"] = value;

            return true;
        }
        /// <summary>
        /// Масса каждой детали
        /// </summary>
        /// <returns></returns>
        public double GetPartMass() {
            if (this.HasCustomMass) {
                return this.CustomMass;
            }
            // Without a custom mass, -1 is returned rather than a computed mass.
            return -1;

        }


        /// <summary>
        /// Масса всех деталей
        /// </summary>
        /// <param name="bIncludeInSpecOnly"></param>
        /// <returns></returns>
        public override double GetTotalMass(bool bIncludeInSpecOnly) {
            // Amount 2.5 with part mass 2400 gives 6000; when no custom mass is set the -1 carries
            // through, giving -2.5.
            return GetAmount(true) * GetPartMass();
        }


        #region Редактирование
        /// <summary>
        /// Возвращает набор свойств
        /// </summary>
        /// <param name="exclusive">Возвращает, есть ли другие свойства у определённой детали?</param>
        /// <returns>
        /// Набор свойств
        /// </returns>

        public override ICollection<Pelvira.McDynamicProperty> GetProperties(out bool exclusive) {
            // exclusive is set to true on every call.
            exclusive = true;

            // Динамические свойства для определенного объекта
            List<Pelvira.McDynamicProperty> props = new List<Pelvira.McDynamicProperty>
            {
                GetProperty("rfDenomin"), //наименование
                GetProperty("rfDesignation")  //обозначение
            };

            // Позиция
            KmGroup group = HostGroup;
            // The host group's flag chooses between the assembly index "_pos" (an int) and the
            // part position "prtpos" (a string); both are shown under the same Position label.
            if (group != null && group.ShowAllObjsPosNum) {
                // – индексация выбранных типов объектов (_pos)
                props.Add(GetProperty("_pos"));
            } else {
                // – позиция (prtpos)
                props.Add(GetProperty("prtpos"));
            }

            // Количество
            props.Add(GetProperty("rfPrtCount"));

            // The list order is name, designation, position, then amount.
            return props;
        }

        /// <summary>
        /// Возвращает свойство с заданным именем
        /// </summary>
        /// <param name="name">Имя свойства.</param>
        /// <returns>
        /// Динамическое свойство.
        /// </returns>
        public override Pelvira.McDynamicProperty GetProperty(string name) {
            // Names not listed here return null; GetProperties asks only for names handled below.
            switch (name) {
                // Наименование
                case "rfDenomin":
                    return new RfStringProperty(
                        "rfDenomin",
                        Resources.Strings.Denomination,
                        Resources.Strings.BOM,
                        GetDenomination,
                        SetCustomName
                    );

                // Обозначение
                case "rfDesignation":
                    return new RfStringProperty(
                        "rfDesignation",
                        Resources.Strings.Designation,
                        Resources.Strings.BOM,
                        GetDesignation,
                        SetCustomDesignation
                    );

                // Позиция
                case "prtpos":
                    return new RfStringProperty(
                        "prtpos",
                        Resources.Strings.Position,
                        Resources.Strings.BOM,
                        () => { return this.PartPosition; },
                        SetPartPosition
                    );
                // Номер позиции
                case "_pos":
                    return new RfIntProperty(
                        "_pos",
                        Resources.Strings.Position,
                        Resources.Strings.BOM,
                        () => { return this.AsmPosition; },
                        SetAsmPosition
                    );

                // Количество
                case "rfPrtCount":
                    // Количество, м3
                    var propName = String.Format("{0}, {1}", Resources.Strings.Amount, "м3");

                    // The getter shows GetAmount, so 1.0 is displayed when no override exists, and
                    // edits go through SetCustomAmount with its rounding and negative check.
                    return new RfDoubleProperty(
                        "rfPrtCount",
                        propName,
                        Resources.Strings.BOM,
                        () => { return GetAmount(true); },
                        SetCustomAmount
                    );

                default:
                    return null;
            }
        }
        #endregion Редактирование
    }
}
