/*
 * Models one reinforcing bar as a meta-object over a project node. The node holds the bar's
 * standard, class, diameter, mass per metre, length and bypass settings, and the meta-object
 * groups the bar and distribution instances bound to it. Length, amount and mass are computed in
 * one of two modes: per separate position, using one representative bar, or by running metres,
 * summing all bound insertions and adding bypass extensions. Edits flow two ways. SyncWithObject
 * copies values from an edited instance up into the meta node, and UpdateObjects then reaches
 * _UpdateObject, which copies the node's values down into every bound bar or distribution.
 * GetProperty builds the editable property entries, and their setters call the Set methods here,
 * which write node properties and then call UpdateObjects.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Projects;
using Pelvira.Symbols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace McKM
{
    /// <summary>
    /// Расширение для нестандартного определения арматурного стержня
    /// </summary>
    public class RfMetaBar : RfMetaObject
    {
        public override string BaseTypeID => "PartRod";

        /// <summary>
        /// Обозначение ГОСТа арматуры
        /// </summary>
        public string Standard
        {
            get
            {
                // Without a project node nothing can be read, so an empty standard is returned.
                // The barStandard key is written by SetRfGostSizes and copied to bound bars
                // through s_CommonPropsToSync.
                if (m_PrjNode == null) return "";
                return (string)BasePrjNode.ObjectProperties.GetValueEx("barStandard", "");
            }
        }

        /// <summary>
        /// Класс арматуры
        /// </summary>
        public string StandardClass
        {
            get
            {
                if (m_PrjNode == null) return "";
                return (string)BasePrjNode.ObjectProperties.GetValueEx("barClass", "");
            }
        }

        /// <summary>
        /// Диаметр стержня
        /// </summary>
        public double Diameter
        {
            get
            {
                // Diameter falls back to 1.0 both when there is no node and when the stored value
                // can't be converted. ParseDiameterFactor and the denomination therefore never get
                // 0 from a missing value.
                var rResDiam = 1.0;
                if (m_PrjNode == null) return rResDiam;
                try
                {
                    rResDiam = Convert.ToDouble(BasePrjNode.ObjectProperties.GetValueEx("barDiameter", 1.0));
                }
                catch { }
                return rResDiam;
            }
        }

        /// <summary>
        /// Масса одного погонного метра стержня
        /// </summary>
        public double MassPerUnit
        {
            get
            {
                // Mass per running metre, as GetPartCalcMass uses it. It is 0 on a missing node or
                // an unconvertible value, which makes every computed mass 0.
                if (m_PrjNode == null) return 0.0;
                try
                {
                    return Convert.ToDouble(BasePrjNode.ObjectProperties.GetValueEx("rfMassPerUnit", 0.0));
                }
                catch { }
                return 0.0;
            }
        }

        /// <summary>
        /// НЕ ИСПОЛЬЗОВАТЬ! ТОЛЬКО ДЛЯ СТАРЫХ ДОКУМЕНТОВ!
        /// Длина погонного метра для навивки
        /// </summary>
        public double DispatchLength
        {
            get
            {
                // The default dispatch length is 100/1000 = 0.1 metre. GetCalcBypassLength divides
                // the total length in metres by this value to count joints.
                var rResLen = 100.0 / 1000.0;
                if (m_PrjNode == null) return rResLen;
                try
                {
                    return Convert.ToDouble(BasePrjNode.ObjectProperties.GetValueEx("rfDispLng", 100.0 / 1000.0));
                }
                catch { }
                return rResLen;
            }
        }

        /// <summary>
        /// Строковое выражение добавляемой к стержню длины в мм с возможностью частного от деления на диаметр стержня с условным словом DIAM
        /// </summary>
        public string StrBypassLength
        {
            get
            {
                // The default "0" becomes an added length of 0 once ParseDiameterFactor reads it.
                var strResLen = "0";
                if (m_PrjNode == null) return strResLen;
                try
                {
                    return Convert.ToString(BasePrjNode.ObjectProperties.GetValueEx("rfBypassLng", "0"));
                }
                catch { }
                return strResLen;
            }
        }
        /// <summary>
        /// Добавляемая к стержню длина в мм со всеми вычислениями
        /// Если в строке добавляемая длина указана в частном от деления на диаметр стержня, то
        /// к стержню будет добавляться длина равная <Числитель> * <Диаметр стержня> / <Знаменатель> . 
        /// Например для добавки 100 мм на каждые 12 мм диаметра стержня надо указать "100/12DIAM". 
        /// ВНИМАНИЕ! "DIAM" - это условное слово которое в строке необходимо указывать
        /// </summary>
        public double BypassLength { get => ParseDiameterFactor(StrBypassLength); }

        /// <summary>
        /// Строковое выражение добавочного коэффициента удлинения стержня
        /// с возможностью частного от деления на диаметр стержня с условным словом DIAM
        /// </summary>
        public string StrLengthCoefficient
        {
            get
            {
                // The default "1" leaves the length unchanged when GetCalcBypassLength uses it as
                // a multiplier.
                var strResCoeff = "1";
                if (m_PrjNode == null) return strResCoeff;
                try
                {
                    return Convert.ToString(BasePrjNode.ObjectProperties.GetValueEx("rfStrLngCoeff", "1"));
                }
                catch { }
                return strResCoeff;
            }
        }
        /// <summary>
        /// Добавляемый к стержню коэффициента удлинения стержня со всеми вычислениями
        /// Если в строке добавляемый коэффициента указан в частном от деления на диаметр стержня, то
        /// к стержню будет добавляться коэффициент равная <Числитель> * <Диаметр стержня> / <Знаменатель> . 
        /// Например для добавки 0.1 на каждые 12 мм диаметра стержня надо указать "0.1/12DIAM". 
        /// ВНИМАНИЕ! "DIAM" - это условное слово которое в строке необходимо указывать
        /// </summary>
        public double LengthCoefficient { get => ParseDiameterFactor(StrLengthCoefficient); }

        /// <summary>
        /// Chooses how GetCalcBypassLength extends the running-metre length. None returns the
        /// length as is, LengthCoefficient multiplies it, and any other value goes through the
        /// dispatch-length joint calculation. The value is stored as an int under rfBpsType, and a
        /// missing or unconvertible value reads as None.
        /// </summary>
        public RfBypassType BypassType
        {
            get
            {
                if (m_PrjNode == null) return RfBypassType.None;
                try
                {
                    return (RfBypassType)Convert.ToInt32(BasePrjNode.ObjectProperties.GetValueEx("rfBpsType", 0));
                }
                catch { }
                return RfBypassType.None;
            }
        }

        /// <summary>
        /// "Режим расчета" для стержней. 
        /// Если "по объекту" (по подстановочному объекту), то расчет ведется отдельно по каждой отдельной вставке
        /// Если "По метрам", то расчет ведется по всем вставкам метаобъекта, то есть все элементы рассматриваются
        /// как отдельные сегменты на метаобъекте
        /// </summary>
        public RfCalculationMode CalcMode
        {
            get
            {
                var rfSpPosCalc = RfCalculationMode.BySeparatePosition;
                if (m_PrjNode == null) return rfSpPosCalc;
                try
                {
                    // The stored object is unboxed to int before the cast. If that fails, the
                    // exception is swallowed and BySeparatePosition is returned, the same as with
                    // no node.
                    rfSpPosCalc = (RfCalculationMode)(int)BasePrjNode.ObjectProperties.GetValueEx("rfCalcMode", 0);
                }
                catch { }
                return rfSpPosCalc;
            }
        }

        /// <summary>
        /// Identifier of the bound object whose rfBarLng gives the bar length, set through
        /// SetLengthObject or SetLengthObjectID. The stored value may be an McObjectId, a Guid or a
        /// string, and each form is turned into an McObjectId. Any other type, or a failing parse,
        /// yields McObjectId.Null.
        /// </summary>
        public McObjectId LengthObjectId
        {
            get
            {
                try
                {
                    var val = BasePrjNode.ObjectProperties.GetValueEx("prtActualID4length", McObjectId.Null);
                    if(val is McObjectId) return (McObjectId)val;
                    else if(val is Guid) return new McObjectId((Guid)val);
                    else if(val is string) return McObjectId.Parse((string)val);
                }
                catch { }
                return McObjectId.Null;
            }
        }

        /// <summary>
        /// When true, SyncWithObject copies geometry settings from an edited bar instance into this
        /// node, and _UpdateObject copies them on to the bound bars.
        /// </summary>
        public bool SyncGeom
        {
            get
            {
                if (m_PrjNode == null) return false;
                try
                {
                    return (bool)BasePrjNode.ObjectProperties.GetValueEx("rfUseSyncGeom", false);
                }
                catch { }
                return false;
            }
        }

        /// <summary>
        /// When true, SyncWithObject copies distribution settings from an edited distribution into
        /// this node, and _UpdateObject copies them on to the bound distributions.
        /// </summary>
        public bool SyncDistrib
        {
            get
            {
                if (m_PrjNode == null) return false;
                try
                {
                    return (bool)BasePrjNode.ObjectProperties.GetValueEx("rfSyncDistrib", false);
                }
                catch { }
                return false;
            }
        }

        public RfMetaBar(McPrjNode MetaObjectPrjNode) : base(MetaObjectPrjNode) { }

        /// <summary>
        /// Возвращает список экземпляров арматурных элементов метаобъекта
        /// </summary>
        /// <param name="bOpenDoc"></param>
        /// <param name="bUseInSpecOnly"> Учитывать только те объекты, что включены в спецификацию
        /// (не применяется к "несвязанным" объектам) </param>
        /// <returns></returns>
        public List<RfBarInstance> GetInstances(bool bOpenDoc = false, bool bUseInSpecOnly = false)
        {
            // Each bound object is opened, with bOpenDoc passed to GetObject. Nodes that give no
            // entity, or hold something other than an RfBarInstance such as a distribution, are
            // skipped.
            List<RfBarInstance> rfList = new List<RfBarInstance>();
            foreach (var on in GetBoundObjects(bUseInSpecOnly))
            {
                var dbEnt = on.GetObject(bOpenDoc);
                if (dbEnt == null) continue;
                if (dbEnt.Entity is RfBarInstance rfBarInst)
                    rfList.Add(rfBarInst);
            }
            return rfList;
        }

        /// <summary>
        /// Возвращает список экземпляров арматурных навивок метаобъекта
        /// </summary>
        /// <param name="bOpenDoc"></param>
        /// <param name="bUseInSpecOnly"> Учитывать только те объекты, что включены в спецификацию
        /// (не применяется к "несвязанным" объектам) </param>
        /// <returns></returns>
        public List<RfDistributionInstance> GetDistributionInstances(bool bOpenDoc, bool bUseInSpecOnly)
        {
            // Same filtering as GetInstances, but keeps RfDistributionInstance entities. Both
            // flags must be given here.
            List<RfDistributionInstance> rfList = new List<RfDistributionInstance>();
            foreach (var on in GetBoundObjects(bUseInSpecOnly))
            {
                var dbEnt = on.GetObject(bOpenDoc);
                if (dbEnt == null) continue;
                if (dbEnt.Entity is RfDistributionInstance rfDistr)
                    rfList.Add(rfDistr);
            }
            return rfList;
        }

        /// <summary>
        /// Возвращает число вложенных объектов типа "Подстановочный метасформированный объект
        /// арматурной навивки исходного стержня", то есть по умолчанию (если пользователь не
        /// менял свойства развязанных объектов) 0 или 1
        /// </summary>
        /// <returns></returns>
        public int GetDistributionsCount()
        {
            int number = 0;
            // Counts by the class ID on each node without opening any entity. GetBoundObjects is
            // called with its default argument.
            foreach (var on in GetBoundObjects())
            {
                if (on != null && on.ObjectCLSID == KmUtil.RfDistributionInstanceClassTypeID)
                    number++;
            }

            return number;
        }

        /// <summary>
        /// Finds the bound object whose length stands for one bar. The forced length object is used
        /// if it is still bound; otherwise the bar instance with the lowest InsIndex is chosen.
        /// Returns null only when nothing is bound at all.
        /// </summary>
        public McObjNode GetLengthObjectNode()
        {
            List<McObjNode> boundObjs = GetBoundObjects();
            if (boundObjs.Count == 0) return null;
            // если есть "принудительный объект определения длины" (установлено в свойствах), ищем его
            // в виде вложенного объекта метаобъекта
            McObjectId forceLenObjId = LengthObjectId;
            if (!forceLenObjId.IsNull)
            {
                foreach (var obj in boundObjs)
                {
                    // если в списке вложенных объектов найден искомый, возвращаем его узел
                    if (obj.ID == forceLenObjId) return obj;
                }
            }

            // переупорядочим вложенные объекты: с учетом того, что в коде при создании
            // метаобъект размещается первым вложенным объектом, должны получить
            // объект с самым первым размещенным стержнем
            boundObjs = boundObjs
                            .Where(on => on.ObjectCLSID == KmUtil.RfBarInstanceClassTypeID)
                            .OrderBy(on => on.InsIndex)
                            .ToList();

            // When no bound object is a bar instance, this list is empty and indexing it throws.
            // The catch in GetLengthFromSingleObject turns that into 0.
            return boundObjs[0];
        }

        /// <summary>
        /// Получить один погонный метр стержня по свойствам объекта
        /// </summary>
        /// <returns></returns>
        public double GetLengthFromSingleObject()
        {
            try
            {
                // A custom length takes precedence over any bound object. Otherwise the result is
                // the rfBarLng of the node picked by GetLengthObjectNode, and 0 when there is none
                // or on any exception.
                if (this.HasCustomLength) return CustomLength;
                McObjNode obj = GetLengthObjectNode();
                if (obj == null) return 0.0;
                return GetBarLengthFromObject(obj);
            }
            catch { }
            return 0.0;
        }

        /// <summary>
        /// Получение общей длины всех стержигнь всех подстановочных объектов в мм
        /// </summary>
        /// <returns></returns>
        double GetLengthFromBoundObjects(bool bIncludeInSpecOnly)
        {
            try
            {
                // если пользователь задал длину перегиба вручную, то рассчитываем длину метаобъекта
                // как произведения длины перегиба на число перегибов
                if (this.HasCustomLength)
                {
                    // Example: a custom length of 1500 with GetCount 4 gives 6000. A count of 0
                    // falls back to one custom length instead of 0.
                    int count = GetCount(bIncludeInSpecOnly);
                    return count == 0 ? CustomLength : CustomLength * count;
                }

                // если пользователь задал количество вручную, то рассчитываем длину метаобъекта
                // как произведения длины перегиба на число перегибов
                if (this.HasCustomCount)
                {
                    // With a user-set count, the length of one representative bar is multiplied by
                    // GetCount. GetLengthFromSingleObject supplies that length and itself prefers
                    // a custom length.
                    int count = GetCount(bIncludeInSpecOnly);
                    var rLengthFromSingleObject = GetLengthFromSingleObject();
                    return count == 0 ? rLengthFromSingleObject : rLengthFromSingleObject * count;
                }

                // Иначе пересчитаем всю длину, используя объеты, как делал это раньше

                var insNodes = GetBoundInsertions(bIncludeInSpecOnly);
                double rSumLen = 0.0;
                // Each bound insertion adds the sum of rfBarLng over its objects, times its
                // rfObjsCount. Example: an insertion holding bars of 1200 and 800 with rfObjsCount
                // 3 adds (1200 + 800) × 3 = 6000.
                foreach (var ins in insNodes)
                {
                    var objNodeList = ins.GetObjects();
                    if (objNodeList == null) continue;

                    int colObjs = 0;
                    try
                    {
                        // A conversion failure is logged through KmUtil.DbgErrMsg and leaves
                        // colObjs at 0. The check below raises that to 1, and it does the same for
                        // any count under 1, so an insertion always counts at least once.
                        colObjs = Convert.ToInt32(ins.ObjectProperties.GetValueEx("rfObjsCount", 1));
                    }
                    catch (Exception ex)
                    {
                        KmUtil.DbgErrMsg(ex.ToString());
                    }
                    if (colObjs < 1)
                        colObjs = 1;

                    double rBarLength = 0.0;
                    foreach (var obj in objNodeList)
                        rBarLength += GetBarLengthFromObject(obj);
                    rSumLen += rBarLength * colObjs;
                }
                return rSumLen;
            }
            catch { }
            return 0.0;
        }

        /// <summary>
        /// Gives the value of the rfBarLng property and of the "длина" format tag.
        /// BySeparatePosition mode returns one bar's length. ByRunningMeters mode returns the total
        /// running metres including bypass additions. Any other mode gives 0. The two branches
        /// differ in units, which GetProperty marks by adding the running-metre suffix to the
        /// label.
        /// </summary>
        public double GetCalcLength()
        {
            var rfClacMode = CalcMode;
            if (rfClacMode == RfCalculationMode.BySeparatePosition)
            {
                return GetLengthFromSingleObject();
            }
            else if (rfClacMode == RfCalculationMode.ByRunningMeters)
            {
                return GetCalcBypassLength(true);
            }
            return 0.0;
        }

        public double GetCalcBypassLength(bool bIncludeInSpecOnly)
        {
            // GetLengthFromBoundObjects sums millimetres, so multiplying by 0.001 gives metres. A
            // custom length returns before any bypass addition is applied.
            double rLength = GetLengthFromBoundObjects(bIncludeInSpecOnly) * 0.001;
            if (HasCustomLength) return rLength;
            var rfBpsType = BypassType;
            if (rfBpsType == RfBypassType.None) return rLength;
            if (rfBpsType == RfBypassType.LengthCoefficient)
            {
                return rLength * LengthCoefficient;
            }

            // Joint calculation: the number of joints is ceil(length / DispatchLength) − 1, and
            // each joint adds BypassLength millimetres. Example: 25 m total with DispatchLength
            // 11.7 gives ceil(2.137) − 1 = 2 joints. With BypassLength 100, the result is 25 + 2 ×
            // 100 × 0.001 = 25.2 m.
            var epsilon = DispatchLength;
            // Guards the division below against the dispatch length compared with 0. In that case
            // the length is returned without any joints.
            if (Util.FLE(epsilon, 0)) return rLength;
            var rCountbyDispLen = rLength / epsilon;
            rCountbyDispLen = Math.Ceiling(rCountbyDispLen) - 1;
            // A zero total length gives ceil(0) − 1 = −1 joints, so this check returns the plain
            // length instead of subtracting.
            if (Util.FLT(rCountbyDispLen, 0)) return rLength;
            var rMeterLength = rCountbyDispLen * BypassLength * 0.001;
            var rSumLength = rLength + rMeterLength;
            return rSumLength;
        }

        public override string GetAnnotation()
        {
            // The annotation kind comes from the sub type's m_annotation. With no sub type, or a
            // kind not handled below, the text is empty.
            if (!TryGetSubType(out var rfType)) return "";
            switch (rfType.m_annotation)
            {
                case RfAnnotationType.Length:
                    // Running-metre mode shows only the Rf_MP resource text, because no single bar
                    // length applies. Separate-position mode shows, for example, L=2499.57, the
                    // length rounded to two decimals.
                    string strLen = Resources.Strings.Rf_MP;
                    if (CalcMode == RfCalculationMode.BySeparatePosition)
                    {
                        strLen = string.Format("L={0}", Math.Round(GetLengthFromSingleObject(), 2));
                    }
                    return strLen;
                case RfAnnotationType.Material:
                    // The material text comes from the nearest sizes of the bar's standard. It is
                    // empty when the standard is unknown or no sizes match.
                    if (!TryGetGostSizes(out var sizes)) return "";
                    return sizes.Material;
                case RfAnnotationType.Mass:
                    // Mass counts only specification instances. It is rounded to two decimals and
                    // followed by a space, the kg unit and a period.
                    string strMass = Math.Round(GetTotalMass(true), 2).ToString();
                    return string.Format("{0} {1}.", strMass, Resources.Strings.Units_kg);
            }
            return "";
        }

        public override string GetDenomination()
        {
            try
            {
                // Если пользователь задал своё наименование, то выводим его
                if (HasCustomName)
                    return CustomName;

                // Size and Length are the default flags, used when no sub type is found.
                var flags = RfDenominationFlags.Size | RfDenominationFlags.Length;
                if (TryGetSubType(out var rfType))
                    flags = rfType.m_denomination;

                // When TryGetSubType fails, no sub type ID is passed and the default flags apply.
                return GetDenomination(CalcMode, flags, GetObjectType(), Diameter, StandardClass, GetLengthFromSingleObject(), rfType?.ID);
            }
            catch { }
            return "";
        }

        public override string GetDesignation()
        {
            // The designation is the stored standard text. GetDesignationForSpecification can
            // blank it for the specification.
            return Standard;
        }

        public override string GetInfoName()
        {
            // Example: position "5", diameter 12 and class A500C give "5: " followed by the
            // diameter sign, "12 A500C" and the standard text.
            return $"{PartPosition}: {Resources.Strings.Rf_DiameterSign}{Diameter} {StandardClass} {Standard}";
        }

        public string GetDesignationForSpecification()
        {
            // Returns an empty string only when a sub type is found and its m_designation is None.
            // Without a sub type, the standard text is used.
            var designation = Standard;
            if (TryGetSubType(out var rfType))
            {
                if (rfType.m_designation == RfDesignationType.None)
                    return "";
            }
            return designation;
        }

        /// <summary>
        /// Builds the name from up to three parts, in this order: type, size, length. The flags
        /// select which parts appear, and the parts are joined by ", ". Example: flags Size|Length,
        /// diameter 12, class A500C, BySeparatePosition mode and length 2499.6 give the diameter
        /// sign plus "12A500C, L=2500".
        /// </summary>
        public static string GetDenomination(RfCalculationMode calcMode, RfDenominationFlags flags, string objType, double rDiameter,
            string sClass, double rLength, string sSubTypeID = null)
        {
            var sb = new StringBuilder();
            // Sub type ID "Bar" switches to a single-space delimiter. It also uses the fixed size
            // format naming ГОСТ 34028-2016 instead of the diameter sign and class.
            bool bmp12 = sSubTypeID == "Bar";
            string delim = ", ";
            if (bmp12) delim = " ";
            if ((flags & RfDenominationFlags.Type) != 0)
                sb.Append(objType);

            if ((flags & RfDenominationFlags.Size) != 0)
            {
                if (sb.Length != 0)
                    sb.Append(delim);
                if (!bmp12)
                    sb.AppendFormat("{0}{1}{2}", Resources.Strings.Rf_DiameterSign, rDiameter, sClass);
                else
                    sb.AppendFormat("3ф-НД-{0}-{1} {2}", rDiameter, sClass, "ГОСТ 34028-2016");
            }

            if ((flags & RfDenominationFlags.Length) != 0)
            {
                if (sb.Length != 0)
                    sb.Append(delim);
                // In running-metre mode the length part is "(L, " plus the Rf_MP text and ")".
                // Separate-position mode gives L= with the length rounded by Math.Round, which
                // rounds halves to even, so 2500.5 gives 2500.
                string strLength = string.Format("(L, {0})", Resources.Strings.Rf_MP);
                if (calcMode == RfCalculationMode.BySeparatePosition)
                    strLength = "L=" + Math.Round(rLength);
                sb.Append(strLength);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Fills the amount column. Separate-position mode gives the piece count; running-metre
        /// mode gives running metres with bypass additions. GetTotalMass multiplies this amount by
        /// GetPartCalcMass, whose meaning matches: mass per piece or mass per metre.
        /// </summary>
        public double GetCalcAmount(bool bIncludeInSpecOnly)
        {
            var rfClacMode = CalcMode;
            if (rfClacMode == RfCalculationMode.BySeparatePosition)
            {
                return GetCount(bIncludeInSpecOnly);
            }
            else if (rfClacMode == RfCalculationMode.ByRunningMeters)
            {
                return GetCalcBypassLength(bIncludeInSpecOnly);
            }
            return 0;
        }

        public override double GetTotalMass(bool bIncludeInSpecOnly)
        {
            try
            {
                // Если пользователь задал массу вручную, то используем её
                if (this.HasCustomMass)
                    return CustomMass;

                // Example in separate-position mode: MassPerUnit 0.888 and a 2500 mm bar give
                // 0.001 × 0.888 × 2500 = 2.22 per piece. Four pieces then give 8.88. A custom mass
                // replaces this whole calculation.
                var rPartCalcMass = GetPartCalcMass();

                var rCalcAmount = GetCalcAmount(bIncludeInSpecOnly);
                return rPartCalcMass * rCalcAmount;
            }
            catch { }
            return 0.0;
        }

        public double GetPartCalcMass()
        {
            try
            {
                var rfClacMode = CalcMode;
                if (rfClacMode == RfCalculationMode.BySeparatePosition)
                {
                    var rLength = GetLengthFromSingleObject();
                    // The factor 0.001 turns the bar length from millimetres into metres before
                    // the mass per metre is applied.
                    return 0.001 * MassPerUnit * rLength;
                }
                else if (rfClacMode == RfCalculationMode.ByRunningMeters)
                {
                    // In running-metre mode the amount is already in metres, so the mass per metre
                    // is the unit mass.
                    return MassPerUnit;
                }
            }
            catch { }
            return 0.0;
        }

        /// <summary>
        /// Получить уточненные типоразмеры объекта
        /// </summary>
        /// <param name="sizes"></param>
        /// <returns></returns>
        public bool TryGetGostSizes(out RfBarGostSizes sizes)
        {
            // With an unknown standard, sizes is set to a default RfBarGostSizes and false is
            // returned. Otherwise the standard supplies the nearest sizes for the current class
            // and diameter.
            if (!RfBarGost.TryGetGost(Standard, out RfBarGost prot))
            {
                sizes = new RfBarGostSizes();
                return false;
            }
            return prot.TryGetNearestSizes(StandardClass, Diameter, out sizes);
        }

        public double ParseDiameterFactor(string sValue)
        {
            // Turns a bypass-length or coefficient string into a number. A parse failure gives 0,
            // a plain value is returned unchanged, and a value flagged as a diameter factor is
            // multiplied by Diameter. Example: a parsed 8.333 with the factor flag and Diameter 12
            // gives about 100.
            if (!RfUtil.TryParseDiameterFactor(sValue, out var rOtherVal, out var bFactor))
                return 0;
            if (!bFactor) return rOtherVal;
            return rOtherVal * Diameter;
        }

        /// <summary>
        /// Другая длина
        /// </summary>
        /// <param name="value">длина погонного метра арматурного элемента в м/п</param>
        /// <returns></returns>
        public override bool SetCustomLength(double value)
        {
            // если расчет ведется по погонным метрам, то пересчитываем значение на одну вставку
            if (CalcMode == RfCalculationMode.ByRunningMeters)
            {
                // In running-metre mode the value arrives in metres for all instances together. It
                // is turned into millimetres per instance so that GetLengthFromBoundObjects, which
                // multiplies CustomLength by GetCount, returns the same total. Example: 12 m over
                // 4 instances stores 3000. With no counted instances, the full 12000 is stored.
                value *= 1000;
                int count = GetCount(true);
                if (count > 0) value /= count;
            }

            return base.SetCustomLength(value);
        }

        public override void ResetCustomLength()
        {
            // При сбросе выбранной длины сбрасываем и номер привязанной групповой вставки, которая ранее
            // была указана как "главная" для данного объекта (устанавливалась когда выбиралась другая длина
            // вместо той, что расчитывается по номеру главной групповой вставки)
            if (!this.HasCustomLength)
                SetLengthObjectID(McObjectId.Null);

            // The length object ID is cleared, when there is no custom length, before the base
            // reset runs.
            base.ResetCustomLength();
        }

        public bool SetLengthObject(RfBarInstance rfBar)
        {
            if (rfBar == null) return false;
            // The instance's own project node ID becomes the forced length object. An instance
            // without a node is refused.
            McObjNode node = rfBar.DbEntity.ProjectNode;
            if (node == null) return false;

            return SetLengthObjectID(node.ID);
        }

        public bool SetLengthObjectID(McObjectId value)
        {
            if (m_PrjNode == null) return false;
            // The ID is written without checking that it is bound. GetLengthObjectNode ignores an
            // ID that is not among the bound objects and falls back to the bar with the lowest
            // InsIndex.
            BasePrjNode.ObjectProperties["prtActualID4length"] = value;
            return true;
        }

        public bool SetCalcMode(RfCalculationMode value)
        {
            // Returns false when the mode is unchanged. The rfCalcMode property setter therefore
            // runs TryGetLengthFromObject only after a real switch.
            if (m_PrjNode == null || value == CalcMode) return false;
            switch (value)
            {
                case RfCalculationMode.BySeparatePosition:
                    // Bypass settings are editable only in running-metre mode, so switching to
                    // separate positions resets them to None. SetBypassType itself calls
                    // UpdateObjects when that changes the value.
                    SetBypassType(RfBypassType.None);
                    break;
                case RfCalculationMode.ByRunningMeters:
                    break;
            }
            // Only the mode value is written here. No UpdateObjects call follows.
            BasePrjNode.ObjectProperties["rfCalcMode"] = value;
            return true;
        }

        /// <summary>
        /// Merges the other bars of the same host group that are in running-metre mode and match by
        /// standard, class and diameter. Each is registered as erased with KmMain, and all of its
        /// bound objects are rebound to this bar.
        /// </summary>
        void BindMatchObjectsByRunningMeters()
        {
            var hostGroup = HostGroup;
            if (hostGroup == null) return;

            // ищем в группе прочие одинаковые объекты в режиме "По метрам"
            var otherObjs = hostGroup.GetContainedRfMetaObjects();
            foreach (var otherObj in otherObjs)
            {
                if (!(otherObj is RfMetaBar otherBar) || otherBar.CalcMode != RfCalculationMode.ByRunningMeters || !IsMatchByStandard(otherBar)) continue;
                KmMain.RegErasedRfMetaObject(otherObj);

                var boundObjs = otherObj.GetBoundObjects();
                foreach(var on in boundObjs)
                {
                    BindObject(on, true);
                }
                
            }

        }

        /// <summary>
        /// Проверяет длину блока арматуры в свойства объекта. Если длина не найдена выводится сообщение
        /// </summary>
        public bool TryGetLengthFromObject() 
        {
            // Only separate-position mode needs a single bar to take the length from. An
            // interactive pick is started when no length object and no custom length are set and
            // more than one insertion is bound. True means the pick was started, not that a length
            // was found.
            if (CalcMode != RfCalculationMode.BySeparatePosition) return false;
            if (this.LengthObjectId.IsNull && !this.HasCustomLength && GetBoundInsertionsCount(false) > 1)
            {
                McContext.ShowNotification(Resources.Strings.GetLengthFromObject);
                RfUtil.StartGetLegthFromObject(this);
                return true;
            }
            return false;
        }

        bool IsMatchByStandard(RfMetaBar? otherBar)
        {
            if (otherBar == null) return false;
            // An object never matches itself, so a merge based on this check cannot register this
            // bar as erased.
            if (otherBar.ID == ID) return false;// не совпадение самому себе
            if (otherBar.Standard != Standard) return false;
            if (otherBar.StandardClass != StandardClass) return false; // не совпадение классу
            // Diameters are compared with Util.FEQ; the standard and class strings must be equal
            // exactly.
            if (!Util.FEQ(otherBar.Diameter, Diameter)) return false; // не совпадение диаметру
            return true;
        }
        public bool SetStandard(string value)
        {
            // Changing the standard keeps the current diameter and takes the nearest sizes the new
            // standard offers for it. The class and mass are then written from those sizes.
            if (!RfBarGost.TryGetGost(value, out var prot)) return false;
            if (!prot.TryGetNearestSizes(Diameter, out var newSizes)) return false;
            return SetRfGostSizes(newSizes);
        }

        public bool SetClass(string value)
        {
            if (!RfBarGost.TryGetGost(Standard, out var prot)) return false;
            // Changing the class keeps the current standard and diameter and takes the nearest
            // matching sizes.
            if (!prot.TryGetNearestSizes(value, Diameter, out var newSizes)) return false;
            return SetRfGostSizes(newSizes);
        }

        public bool SetDiameter(double value)
        {
            if (!RfBarGost.TryGetGost(Standard, out var prot)) return false;
            // Changing the diameter keeps the current standard and class. The stored diameter
            // becomes the nearest size found, which may differ from the value entered.
            if (!prot.TryGetNearestSizes(StandardClass, value, out var newSizes)) return false;
            return SetRfGostSizes(newSizes);
        }

        public bool SetRfGostSizes(RfBarGostSizes sizes)
        {
            if (m_PrjNode == null) return false;
            // если нечего обновлять, то выходим
            if (sizes.Standard == Standard && sizes.StandardClass == StandardClass
                && Util.FEQ(sizes.Diameter, Diameter) && Util.FEQ(sizes.RunningMeterMass, MassPerUnit))
                return false;

            // All four values are written together and then pushed to bound objects by
            // UpdateObjects(true). They use the same keys as s_CommonPropsToSync, so _UpdateObject
            // copies them into each bar.
            BasePrjNode.ObjectProperties["barStandard"] = sizes.Standard;
            BasePrjNode.ObjectProperties["barClass"] = sizes.StandardClass;
            BasePrjNode.ObjectProperties["barDiameter"] = sizes.Diameter;
            BasePrjNode.ObjectProperties["rfMassPerUnit"] = sizes.RunningMeterMass;
            UpdateObjects(true);
            return true;
        }

        public bool SetSyncGeom(bool value) { return SetSyncGeom(value, null); }
        /// <summary>
        /// instLengthFrom, when given, is the source of the geometry. Otherwise the first bar
        /// instance from GetInstances is used.
        /// </summary>
        public bool SetSyncGeom(bool value, RfBarInstance? instLengthFrom)
        {
            if (SyncGeom == value) return false;
            // The flag is stored before any source is looked up. Disabling only writes the flag
            // and returns true.
            this.BasePrjNode.ObjectProperties["rfUseSyncGeom"] = value;

            // если включение синхронизации, то перенесём настройки с первого объекта
            if (value)
            {
                if (instLengthFrom == null)
                {
                    var rfBars = GetInstances(false, false);
                    if (rfBars.Count == 0) return false;
                    instLengthFrom = rfBars[0];
                }
                // Enabling copies the geometry keys, the serialized base polyline and the knots
                // into the meta node. UpdateObjects(true) then forces them into every bound bar
                // through _UpdateObject.
                KmProjAdapter.CopyProps_Specific(instLengthFrom.DbEntity, this.BasePrjNode, s_GeomPropsToSync);
                this.BasePrjNode.ObjectProperties["rfGeomToSync"] = instLengthFrom.SerializeBaseShapePolyline();
                this.BasePrjNode.ObjectProperties["rfKnotsToSync"] = instLengthFrom.SerializeKnots();
                UpdateObjects(true);
            }
            return true;
        }

        public bool SetSyncDistrib(bool value) { return SetSyncDistrib(value, null); }

        /// <summary>
        /// Same as SetSyncGeom but for distributions. The source is instFrom or the first
        /// distribution instance.
        /// </summary>
        public bool SetSyncDistrib(bool value, RfDistributionInstance? instFrom)
        {
            if (SyncDistrib == value) return false;
            this.BasePrjNode.ObjectProperties["rfSyncDistrib"] = value;

            // если включение синхронизации, то перенесём настройки с первого объекта
            if (value)
            {
                if (instFrom == null)
                {
                    var rfDistribs = GetDistributionInstances(false, false);
                    if (rfDistribs.Count == 0) return false;
                    instFrom = rfDistribs[0];
                }
                KmProjAdapter.CopyProps_Specific(instFrom.DbEntity, this.BasePrjNode, s_DistribPropsToSync);
                // The serialized distribution geometry goes under rfDistrGeomToSync, which
                // _UpdateObject copies to each bound distribution.
                this.BasePrjNode.ObjectProperties["rfDistrGeomToSync"] = instFrom.SerializeGeometry();
                UpdateObjects(true);
            }
            return true;
        }

        public bool SetStrBypassLength(string value)
        {
            // TryParseDiameterFactor takes value by ref, so the comparison and the stored text use
            // the parser's form of the string. Unparsable, unchanged or negative input is refused.
            if (!RfUtil.TryParseDiameterFactor(ref value, out var sukaborokabestlen)) return false;
            if (value == StrBypassLength)
                return false;
            if (Util.FLT(sukaborokabestlen, 0)) return false;
            BasePrjNode.ObjectProperties["rfBypassLng"] = value;
            UpdateObjects(true);
            return true;
        }

        public bool SetDispatchLength(double value)
        {
            // Values under 0.1 are refused, which also keeps the division in GetCalcBypassLength
            // away from zero.
            if (Util.FLT(value, 0.1)) return false;
            if (Util.FEQ(DispatchLength, value))
                return false;
            BasePrjNode.ObjectProperties["rfDispLng"] = value;
            UpdateObjects(true);
            return true;
        }

        public bool SetStrLengthCoefficient(string value)
        {
            // Same parsing and checks as SetStrBypassLength, applied to the length coefficient
            // string.
            if (!RfUtil.TryParseDiameterFactor(ref value, out var sukaborokabestkoeff)) return false;
            if (value == StrLengthCoefficient)
                return false;
            if (Util.FLT(sukaborokabestkoeff, 0)) return false;
            BasePrjNode.ObjectProperties["rfStrLngCoeff"] = value;
            UpdateObjects(true);
            return true;
        }

        public bool SetBypassType(RfBypassType value)
        {
            // Like the other setters here, it returns false without touching the node when the
            // value is unchanged. Otherwise it stores the value and calls UpdateObjects(true).
            if (BypassType == value) return false;
            BasePrjNode.ObjectProperties["rfBpsType"] = value;
            UpdateObjects(true);
            return true;
        }

        /// <summary>
        /// Takes values from one edited bar instance into the meta node and then spreads them to
        /// the other bound objects. The standard sizes are copied every time; geometry is copied
        /// only with SyncGeom on.
        /// </summary>
        public bool SyncWithObject(RfBarInstance rfBar)
        {
            if (rfBar == null) return false;
            try
            {
                McObjNode node = rfBar.DbEntity.ProjectNode;
                if (node == null) return false;
                var bCommit = false;
                // When the entity's UpdateStatusInQueue has the 4 flag set, the node update is
                // asked to commit. The node is refreshed from the entity first so that the copied
                // values are current.
                if ((rfBar.DbEntity.UpdateStatusInQueue & 4) != 0) bCommit = true;
                if (!node.UpdateNode(rfBar.DbEntity, bCommit)) return false;

                // Standard, class, diameter and mass per metre are copied from the edited bar each
                // time this point is reached.
                int countChanges = KmProjAdapter.CopyProps_Specific(node, this.BasePrjNode, s_CommonPropsToSync);

                if (this.SyncGeom)
                {
                    countChanges += KmProjAdapter.CopyProps_Specific(rfBar.DbEntity, this.BasePrjNode, s_GeomPropsToSync);

                    var strGeom = rfBar.SerializeBaseShapePolyline();
                    var oldVal = this.BasePrjNode.ObjectProperties.GetValueEx("rfGeomToSync", null);
                    // Serialized geometry is replaced only when both the new and the stored
                    // strings exist and differ. A missing stored value stays missing.
                    if (strGeom != null && oldVal != null && !strGeom.Equals(oldVal))
                    {
                        this.BasePrjNode.ObjectProperties["rfGeomToSync"] = strGeom;
                        countChanges++;
                    }

                    var strKnots = rfBar.SerializeKnots();
                    oldVal = this.BasePrjNode.ObjectProperties.GetValueEx("rfKnotsToSync", null);
                    if (strKnots != null && oldVal != null && !strKnots.Equals(oldVal))
                    {
                        this.BasePrjNode.ObjectProperties["rfKnotsToSync"] = strKnots;
                        countChanges++;
                    }

                    // A pending rfVecOffset is applied to every other bar instance with the same
                    // Projection as the edited one. It is then cleared so the offset is applied
                    // only once.
                    oldVal = this.BasePrjNode.ObjectProperties.GetValueEx("rfVecOffset", null);
                    if (oldVal != null && oldVal is Pelvira.Geometry.Vector3d)
                    {
                        Pelvira.Geometry.Vector3d vecOffset = (Pelvira.Geometry.Vector3d)oldVal;
                        if (!vecOffset.IsZeroLength(KmUtil.Tol))
                        {
                            var barsInstances = this.GetInstances(true, false);
                            foreach (var branInst in barsInstances)
                            {
                                if (branInst == null || branInst == rfBar || branInst.Projection != rfBar.Projection) continue;
                                branInst.ApplyBasePointOffset(vecOffset);
                            }
                        }
                        this.BasePrjNode.ObjectProperties["rfVecOffset"] = null;
                    }
                }

                // UpdateObjects(false) pushes the merged values back to the bound objects only
                // when something changed.
                if (countChanges > 0)
                    UpdateObjects(false);
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Distribution counterpart of the bar sync. Only distribution settings are copied, and
        /// only with SyncDistrib on; no standard sizes are copied.
        /// </summary>
        public bool SyncWithObject(RfDistributionInstance rfDistr)
        {
            if (rfDistr == null) return false;
            try
            {
                McObjNode node = rfDistr.DbEntity.ProjectNode;
                if (node == null) return false;
                var bCommit = false;
                if ((rfDistr.DbEntity.UpdateStatusInQueue & 4) != 0) bCommit = true;
                if (!node.UpdateNode(rfDistr.DbEntity, bCommit)) return false;

                int countChanges = 0;
                if (this.SyncDistrib)
                {
                    countChanges += KmProjAdapter.CopyProps_Specific(rfDistr.DbEntity, this.BasePrjNode, s_DistribPropsToSync);

                    var strDefinition = rfDistr.SerializeGeometry();
                    var oldVal = this.BasePrjNode.ObjectProperties.GetValueEx("rfDistrGeomToSync", null);
                    // The same rule as for bar geometry: replaced only when both strings exist and
                    // differ.
                    if (strDefinition != null && oldVal != null && !strDefinition.Equals(oldVal))
                    {
                        this.BasePrjNode.ObjectProperties["rfDistrGeomToSync"] = strDefinition;
                        countChanges++;
                    }
                }

                if (countChanges > 0)
                    UpdateObjects(false);

            }
            catch { }

            return false;
        }

        /// <summary>
        /// When the forced length object is unbound, its current length is first kept as a custom
        /// length, and only then is the ID cleared. The order matters because TrySetOverridedLength
        /// requires the node ID to still equal LengthObjectId.
        /// </summary>
        protected override void _OnUnbindObject(McObjNode? objNode)
        {
            if (objNode == null) return;
            if (this.LengthObjectId == objNode.ID)
            {
                // пытаемся установить в объект длину, которая была указана раньше в объекте (для этого и ищется объект, который перестанет
                // быть "объектом, по которому расчитывается длина метаобъекта
                this.TrySetOverridedLength(objNode);
                // сбрасываем номер объекта расчета длины, чтобы установить другой объект расчета длины
                SetLengthObjectID(McObjectId.Null);
            }
        }

        /// <summary>
        /// Пытается поменять параметры объекта, чтобы при сбросе задания расчета длины повторно не
        /// перемещать данные
        /// </summary>
        /// <param name="objNode"> Узел проекта вставляемого объекта</param>
        /// <returns></returns>
        public bool TrySetOverridedLength(McObjNode objNode)
        {
            // Only the current length object is handled. Running-metre mode or an existing custom
            // length leaves everything unchanged.
            if (objNode == null || objNode.ID != LengthObjectId) return false;
            if (LengthObjectId.IsNull) return false;
            if (CalcMode == RfCalculationMode.ByRunningMeters) return false;
            if (this.HasCustomLength) return false;

            // The object's rfBarLng goes straight into SetCustomLength, which stores it unchanged
            // in separate-position mode.
            double rBarLength = GetBarLengthFromObject(objNode);
            return SetCustomLength(rBarLength);
        }

        /// <summary>
        /// Copies meta-node values down to one bound object. Bars receive the common and geometry
        /// keys plus the geometry sync strings and flag. Distributions receive the distribution
        /// keys plus their flag and geometry. Any other class ID returns false.
        /// </summary>
        protected override bool _UpdateObject(McObjNode? objNode, bool bForce)
        {
            try
            {
                if (objNode == null) return false;
                McDbEntity dbEnt = null;
                List<String> listPropsToSync = null;

                if (objNode.ObjectCLSID == KmUtil.RfBarInstanceClassTypeID)
                {
                    dbEnt = objNode.GetObject(false);
                    // A new list is built so that adding keys never changes the shared static
                    // lists.
                    listPropsToSync = new List<string>(s_CommonPropsToSync);
                    listPropsToSync.AddRange(s_GeomPropsToSync);
                    listPropsToSync.Add("rfGeomToSync");
                    listPropsToSync.Add("rfKnotsToSync");
                    listPropsToSync.Add("rfUseSyncGeom");
                }
                if (objNode.ObjectCLSID == KmUtil.RfDistributionInstanceClassTypeID)
                {
                    dbEnt = objNode.GetObject(false);
                    listPropsToSync = new List<string>(s_DistribPropsToSync);
                    listPropsToSync.Add("rfSyncDistrib");
                    listPropsToSync.Add("rfDistrGeomToSync");
                }

                if (dbEnt == null || listPropsToSync == null) return false;

                int countChanges = KmProjAdapter.CopyProps_Specific(this.BasePrjNode, objNode, listPropsToSync);

                // The entity is updated through objNode.UpdateObject when any value changed or
                // bForce is set.
                if (countChanges > 0 || bForce)
                {
                    if (dbEnt != null)
                        objNode.UpdateObject(dbEnt, bForce);
                }
                // Returns true for every bar or distribution that was processed, even when nothing
                // changed.
                return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Свойства, которые надо синхронизировать
        /// </summary>
        /// <returns></returns>
        public static List<string> _GetCommonPropsToSync()
        {
            // These four keys are the ones SetRfGostSizes writes and SyncWithObject copies from an
            // edited bar.
            return new List<string>() { "barStandard", "barClass", "barDiameter", "rfMassPerUnit" };
        }

        public static List<string> _GetGeomPropsToSync()
        {
            // Keys copied between the meta node and bar instances while geometry sync is on, in
            // both directions.
            return new()
            {
                "rfProtLayer",
                "rfProtLayerFromC",
                "rfStrBendRadius",
                "rfAnkLeftOver",
                "rfAnkRightOver",
                "rfAnkLeftBA",
                "rfAnkRightBA",
                "rfAnkLeftLng",
                "rfAnkRightLng",
                "rfAnkLeftRad",
                "rfAnkRightRad",
            };
        }

        public static List<string> _GetDistribPropsToSync()
        {
            // Keys copied between the meta node and distribution instances while distribution sync
            // is on.
            return new List<string>() { "rfAddStep", "rfStartOffset", "rfEndOffset" };
        }

        /// <summary>
        /// These lists are built once, when the class is initialized, and shared by all RfMetaBar
        /// objects. Code here only reads them or copies them into new lists.
        /// </summary>
        private static List<string> s_CommonPropsToSync = _GetCommonPropsToSync();
        private static List<string> s_GeomPropsToSync = _GetGeomPropsToSync();
        private static List<string> s_DistribPropsToSync = _GetDistribPropsToSync();

        /// <summary>
        /// Получить длину стержня из привязанного объекта (Например если метаобъект стержня присоединён к инсерту
        /// конкретного типа арматуры, то можно запросить длину арматурного стержня, которая входит в состав инсерта)
        /// </summary>
        /// <param name="node">Узел проекта соединённого объекта (например в метаобъекте стержня присоединён объект арматуры типа RfBarInstance</param>
        /// <returns></returns>
        public static double GetBarLengthFromObject(McObjNode node)
        {
            if (node == null) return 0;
            try
            {
                // Distributions count as 0 so that summing an insertion's objects adds only bars.
                // rfBarLng is read as a number, giving 0 when it is absent or unconvertible.
                if (node.ObjectCLSID == KmUtil.RfDistributionInstanceClassTypeID)
                    return 0;
                return Convert.ToDouble(node.ObjectProperties.GetValueEx("rfBarLng", 0.0));
            }
            catch { }

            return 0;
        }

        public override ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            // exclusive is set true, and the entries are listed in the order they are added here.
            // The position entry is the assembly position "_pos" when the host group shows all
            // position numbers, and the part mark "prtpos" otherwise.
            exclusive = true;
            var props = new List<McDynamicProperty>();
            var hostGroup = HostGroup;

            props.Add(GetProperty("rfDenomin"));
            props.Add(GetProperty("rfDesignation"));
            props.Add(GetProperty("rfObjType"));
            if (hostGroup != null && hostGroup.ShowAllObjsPosNum)
                props.Add(GetProperty("_pos"));
            else
                props.Add(GetProperty("prtpos"));
            props.Add(GetProperty("rfPrtCount"));
            props.Add(GetProperty("rfCalcMass"));
            props.Add(GetProperty("rfMass"));
            props.Add(GetProperty("rfBpsType"));
            props.Add(GetProperty("rfDispLng"));
            props.Add(GetProperty("rfBypassLng"));
            props.Add(GetProperty("rfStrLngCoeff"));
            props.Add(GetProperty("rfBarLng"));
            props.Add(GetProperty("barDiameter"));
            props.Add(GetProperty("rfCalcMode"));
            props.Add(GetProperty("rfUseSyncGeom"));
            props.Add(GetProperty("rfSyncDistrib"));

            return props;
        }

        public override McDynamicProperty GetProperty(string name)
        {
            // The mode and the bypass type are read once. They decide the label suffix and which
            // entries are read-only or hidden.
            if (this.m_PrjNode == null || name == null) return null;
            RfCalculationMode rfCalcMode = CalcMode;
            bool bByRnMeters = rfCalcMode == RfCalculationMode.ByRunningMeters;
            var sufixMP = bByRnMeters ? ", " + Resources.Strings.Rf_MP : "";
            var rfBpsType = BypassType;
            switch (name)
            {
                case "rfDenomin":
                    return new RfStringProperty("rfDenomin",
                        Resources.Strings.Denomination,
                        Resources.Strings.BOM,
                        this.GetDenomination,
                        this.SetCustomName);
                case "rfDesignation":
                    return new RfStringProperty("rfDesignation",
                        Resources.Strings.Designation,
                        Resources.Strings.BOM,
                        this.GetDesignation);
                case "prtpos":
                    return new RfStringProperty("prtpos",
                        Resources.Strings.MarkOrPosition,
                        Resources.Strings.BOM,
                        () => PartPosition,
                        val => SetPartPosition(val));
                case "_pos":
                    return new RfIntProperty("_pos",
                        Resources.Strings.Position,
                        Resources.Strings.BOM,
                        () => AsmPosition,
                        val => SetAsmPosition(val));
                case "rfPrtCount":
                    var rfPrtCount = new RfDoubleProperty("rfPrtCount",
                        Resources.Strings.Amount + sufixMP,
                        Resources.Strings.BOM,
                        () => GetCalcAmount(true),
                        val => SetCustomAmount(val));
                    // In running-metre mode the amount is computed metres and can't be edited.
                    rfPrtCount.SetReadOnly(rfCalcMode == RfCalculationMode.ByRunningMeters);
                    return rfPrtCount;
                case "rfCalcMass":
                    var calcMassPropName = string.Format("{0} {1}, {2}", Resources.Strings.Mass, Resources.Strings.Units_unit, Resources.Strings.Units_kg);
                    return new RfDoubleProperty("rfCalcMass", calcMassPropName,
                        Resources.Strings.BOM,
                        this.GetPartCalcMass);
                case "rfMass":
                    var massPropName = string.Format("{0}, {1}", Resources.Strings.PropertyDisplayName_CommonMass, Resources.Strings.Units_kg);
                    return new RfDoubleProperty("rfMass", massPropName,
                        Resources.Strings.BOM,
                        () => GetTotalMass(true));
                case "rfObjType":
                    return new RfExclusiveCollectionProperty<string>("rfObjType",
                        Resources.Strings.ElementType,
                        Resources.Strings.BOM,
                        GetAllSpecificationTypes(),
                        this.GetObjectType,
                        this.SetObjectType);
                case "rfBpsType":
                    var rfBypassProp = new RfExclusiveLocalizedCollectionProperty<RfBypassType>("rfBpsType",
                        Resources.Strings.BypassRods,
                        Resources.Strings.Requisites,
                        RfPropertiesUtils.GetLocalizedBypassTypes(),
                        () => BypassType, SetBypassType);
                    // The bypass type can be edited only in running-metre mode. SetCalcMode resets
                    // it when leaving that mode.
                    rfBypassProp.SetReadOnly(!bByRnMeters);
                    return rfBypassProp;
                case "rfDispLng":
                    var rfDispLngProp = new RfDoubleProperty("rfDispLng",
                        string.Format("{0}, м", Resources.Strings.DispatchBarLength),
                        Resources.Strings.Requisites,
                        () => DispatchLength,
                        _ => SetDispatchLength(_));
                    // The dispatch length is shown only for the ByLength bypass type, the one that
                    // GetCalcBypassLength's joint calculation uses.
                    rfDispLngProp.SetBrowsable(rfBpsType == RfBypassType.ByLength);
                    return rfDispLngProp;
                case "rfBypassLng":
                    var rfBypassLngProp = new RfStringProperty("rfBypassLng",
                        string.Format("{0}, {1}", Resources.Strings.BypassLength, Resources.Strings.Tbl_mm),
                        Resources.Strings.Requisites,
                        () => StrBypassLength,
                        _ => SetStrBypassLength(_));
                    // The bypass length is likewise shown only for ByLength.
                    rfBypassLngProp.SetBrowsable(rfBpsType == RfBypassType.ByLength);
                    return rfBypassLngProp;
                case "rfStrLngCoeff":
                    var rfStrLngCoeffProp = new RfStringProperty("rfStrLngCoeff",
                        Resources.Strings.LengthCoefficient,
                        Resources.Strings.Requisites,
                        () => StrLengthCoefficient,
                        _ => SetStrLengthCoefficient(_));
                    // The coefficient is shown only when the bypass type multiplies the length.
                    rfStrLngCoeffProp.SetBrowsable(rfBpsType == RfBypassType.LengthCoefficient);
                    return rfStrLngCoeffProp;
                case "rfBarLng":
                    var sb = new StringBuilder();
                    sb.Append(Resources.Strings.ObjPropLenInBOM);
                    sb.Append(sufixMP);
                    sb.Append(" ");
                    // The label tells whether the length is overridden or taken from an object.
                    // The setter goes through SetCustomLength, so in running-metre mode the
                    // entered metres are spread over the instances.
                    if (this.HasCustomLength) sb.Append(Resources.Strings.Overridden);
                    else sb.Append(Resources.Strings.FromObject);
                    return new RfDoubleProperty("rfBarLng",
                        sb.ToString(),
                        Resources.Strings.Requisites,
                        GetCalcLength,
                        _ => SetCustomLength(_));
                case "barDiameter":
                    return new RfDoubleProperty("barDiameter",
                        Resources.Strings.Diameter,
                        Resources.Strings.Requisites,
                        () => Diameter,
                        _ => SetDiameter(_));
                case "rfCalcMode":
                    return new RfExclusiveLocalizedCollectionProperty<RfCalculationMode>("rfCalcMode",
                       Resources.Strings.Consider,
                       Resources.Strings.Requisites,
                       RfPropertiesUtils.GetLocalizedCalculationModes(),
                       () => CalcMode,
                       value =>
                       {
                           // After a real mode change, the user may be asked to pick the bar whose
                           // length is used.
                           bool bResult = SetCalcMode(value);
                           if(bResult)
                               TryGetLengthFromObject();
                           return bResult;
                       });
                case "rfUseSyncGeom":
                    var rfGeomSyncProp = new RfBoolProperty("rfUseSyncGeom",
                        Resources.Strings.SyncGeom,
                        Resources.Strings.Requisites,
                        () => SyncGeom, _ => SetSyncGeom(_));
                    // Geometry sync is shown but can't be edited from this entry.
                    rfGeomSyncProp.SetReadOnly(true);
                    return rfGeomSyncProp;
                case "rfSyncDistrib":
                    var rfDistribSyncProp = new RfBoolProperty("rfSyncDistrib",
                        Resources.Strings.SyncDistrib,
                        Resources.Strings.Requisites,
                        () => SyncDistrib, _ => SetSyncDistrib(_));
                    // Distribution sync appears only when at least one distribution is bound.
                    var nCount = GetDistributionsCount();
                    rfDistribSyncProp.SetBrowsable(nCount > 0);
                    return rfDistribSyncProp;
            }

            return null;
        }

        internal override object GetPropertyForFormat(string sTag)
        {
            // Maps format tags to values: diameter, class, count, standard, length and mass. The
            // count tag always uses GetCount, even in running-metre mode, while the length tag
            // follows GetCalcLength. Unknown tags yield an empty string.
            switch (sTag)
            {
                case "диаметр":
                    return Diameter;
                case "класс":
                    return StandardClass;
                case "количество":
                    return GetCount(true);
                case "гост":
                    return Standard;
                case "длина":
                    return GetCalcLength();
                case "масса":
                    return GetTotalMass(true);
            }

            return "";
        }
    }
}
