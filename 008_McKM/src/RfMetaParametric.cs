/*
 * Wraps a project node for a parametric specification item and exposes its stored attributes as
 * typed properties. Each getter reads one key from BasePrjNode.ObjectProperties and falls back to
 * a default when there is no node or the read throws. Each setter writes the same key after
 * rejecting a missing node and empty or unchanged input. Get methods prefer a custom value from
 * the base class over the stored one. GetProperty wraps these getters and setters in dynamic
 * property objects, so an edit flows from a property's setter delegate into ObjectProperties.
 * GetProperties returns them in a fixed order for the specification.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Projects;
using Pelvira.DatabaseServices;

namespace McKM
{
    public class RfMetaParametric : RfMetaObject
    {
        /// <summary>
        /// Empty when there is no node. Gives "Product" when the key is missing, empty or
        /// unreadable, so an untyped item is neither an element nor a material for the two checks
        /// below.
        /// </summary>
        public override string BaseTypeID
        {
            get
            {
                if (m_PrjNode == null)
                {
                    return "";
                }

                try
                {
                    string sSpecID = (string)BasePrjNode.ObjectProperties.GetValueEx("rfSpecID", "");

                    if (!string.IsNullOrEmpty(sSpecID))
                    {
                        return sSpecID;
                    }
                }
                catch { }

                // default value
                return "Product";
            }
        }

        public bool IsConstructElement
        {
            get
            {
                return (BaseTypeID == "Element");
            }
        }

        public bool IsMaterial
        {
            get
            {
                return (BaseTypeID == "Material");
            }
        }

        public string DBName
        {
            get
            {
                if (m_PrjNode == null)
                {
                    return "";
                }

                try
                {
                    // The cast throws when the stored value is not a string, and the catch turns
                    // that into an empty string; the other string getters behave the same.
                    return (string)BasePrjNode.ObjectProperties.GetValueEx("rfDenomin", "");
                }
                catch { }

                return "";
            }
        }

        public string DBMark
        {
            get
            {
                if (m_PrjNode == null)
                {
                    return "";
                }

                try
                {
                    return (string)BasePrjNode.ObjectProperties.GetValueEx("rfMark", "");
                }
                catch { }

                return "";
            }
        }

        public string DBDesignation
        {
            get
            {
                if (m_PrjNode == null)
                {
                    return "";
                }

                try
                {
                    return (string)BasePrjNode.ObjectProperties.GetValueEx("rfDesignation", "");
                }
                catch { }

                return "";
            }
        }

        public double DBPartMass
        {
            get
            {
                if (m_PrjNode == null)
                {
                    return 0.0;
                }

                try
                {
                    return Convert.ToDouble(BasePrjNode.ObjectProperties.GetValueEx("rfPartMass", 0.0));
                }
                catch { }

                return 0.0;
            }
        }

        public string Material
        {
            get
            {
                if (m_PrjNode == null)
                {
                    return "";
                }

                try
                {
                    return (string)BasePrjNode.ObjectProperties.GetValueEx("rfMaterial", "");
                }
                catch { }

                return "";
            }
        }

        public string Standard
        {
            get
            {
                if (m_PrjNode == null)
                {
                    return "";
                }

                try
                {
                    return (string)BasePrjNode.ObjectProperties.GetValueEx("rfStandard", "");
                }
                catch { }

                return "";
            }
        }

        public string StandardSize
        {
            get
            {
                if (m_PrjNode == null)
                {
                    return "";
                }

                try
                {
                    return (string)BasePrjNode.ObjectProperties.GetValueEx("rfStdSize", "");
                }
                catch { }

                return "";
            }
        }

        public bool HasCustomAmount
        {
            get
            {
                // -1 is the "not set" sentinel. FGE means zero already counts as a custom amount.
                return Pelvira.Util.FGE(CustomAmount, 0.0);
            }
        }

        public double CustomAmount
        {
            get
            {
                if (m_PrjNode == null)
                {
                    return -1.0;
                }

                try
                {
                    // -1 with no node, a missing key or a failed conversion, so each of these
                    // reads as "no custom amount".
                    return Convert.ToDouble(BasePrjNode.ObjectProperties.GetValueEx("rfPrtAmount", -1.0));
                }
                catch { }

                return -1.0;
            }
        }

        public RfMetaParametric(McPrjNode MetaObjectPrjNode)
            : base(MetaObjectPrjNode)
        { }

        protected override bool _UpdateObject(McObjNode objNode, bool bForce)
        {
            try
            {
                // Any non-null node reports true, even without force. The update is pushed only
                // when forced and the entity could be obtained, and any exception gives false.
                if (objNode == null)
                {
                    return false;
                }

                //Force update
                McDbEntity entity = objNode.GetObject(false);

                if (bForce && entity != null)
                {
                    objNode.UpdateObject(entity, bForce);
                }

                return true;
            }
            catch { }

            return false;
        }

        public override string GetDenomination()
        {
            // A custom name entered by the user hides the stored database name without overwriting
            // it.
            if (HasCustomName)
            {
                return CustomName;
            }
            return DBName;
        }

        public override string GetDesignation()
        {
            if (HasCustomDesignation)
            {
                return CustomDesignation;
            }
            return DBDesignation;
        }

        public string GetDesignationForSpecification()
        {
            string sDesignation = GetDesignation();
            RfElementType.RfTypeData typeData;

            // Without subtype data the designation is kept; a subtype whose designation type is
            // None blanks it for the specification.
            if (!TryGetSubType(out typeData))
            {
                return sDesignation;
            }

            if (typeData.m_designation == RfDesignationType.None)
            {
                return "";
            }

            return sDesignation;
        }

        public string GetMark()
        {
            if (HasCustomMark)
            {
                return CustomMark;
            }
            return DBMark;
        }

        public override string GetAnnotation()
        {
            RfElementType.RfTypeData typeData;

            if (!TryGetSubType(out typeData))
            {
                return "";
            }

            switch (typeData.m_annotation)
            {
                // Unlike bar entries, a length annotation is empty here.
                case RfAnnotationType.Length:
                    {
                        return "";
                    }

                case RfAnnotationType.Material:
                    {
                        // Materials show the annotation from RfUtil.GetM3annotation instead of
                        // their material text.
                        if (IsMaterial)
                        {
                            return RfUtil.GetM3annotation();
                        }
                        return Material;
                    }
                 
                case RfAnnotationType.Mass:
                    {
                        // Counts only objects included in the specification, because true is
                        // passed for bIncludeInSpecOnly.
                        string sMass = Math.Round(GetTotalMass(true), 2).ToString();
                        return string.Format("{0} {1}", sMass, McKM.Resources.Strings.Units_kg);
                    }

                default:
                    {
                        return "";
                    }
            }
        }

        public string GetStandardSizeForSpecification()
        {
            string sStdSize = StandardSize;

            string[] dim;

            // For Plate and Sheet only the last dimension is kept, prefixed with "-": "200x10"
            // gives "-10" and "1500X6000X8" gives "-8". A size with no separator gives "-" plus
            // the whole text, and an empty size falls through unchanged.
            switch (SubTypeID)
            {
                case "Plate":
                case "Sheet":
                    {
                        dim = sStdSize.Split(new string[] { "x", "X" }, StringSplitOptions.RemoveEmptyEntries);
                      
                        if (dim.Length > 0)
                        {
                            return "-" + dim[dim.Length - 1];
                        }
                        
                        break;
                    }

                default:
                    {
                        break;
                    }
            }

            return sStdSize;
        }

        public override double GetTotalMass(bool bIncludeInSpecOnly = true)
        {
            try
            {
                // Multiplies by the integer GetCount, not by GetAmount, so a custom amount does
                // not feed the mass. Any exception gives 0.
                int amount = GetCount(bIncludeInSpecOnly);
                return (GetPartMass() * amount);
            }
            catch { }

            return 0.0;
        }

        public double GetPartMass()
        {
            if (HasCustomMass)
            {
                return CustomMass;
            }
            return DBPartMass;
        }

        public double GetAmount(bool bIncludeInSpecOnly)
        {
            // A custom amount is returned as it stands. Otherwise the result is the sum of
            // "Quantity" over bound objects, or 0 when there are none.
            if (HasCustomAmount)
            {
                return CustomAmount;
            }

            double result = 0.0;

            foreach (McObjNode boundObj in GetBoundObjects(bIncludeInSpecOnly))
            {
                result += RfExtensions.GetDoubleValue(boundObj.ObjectProperties, "Quantity", 0.0);
            }

            return result;
        }

        public bool SetCustomBaseTypeId(string value)
        {
            if (m_PrjNode == null)
            {
                return false;
            }

            // empty type is denied
            // because database constraints
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // type is the same
            if (BaseTypeID == value)
            {
                return false;
            }

            // The number is read before the type changes because only the prefix depends on the
            // new type: position 12 becomes the new prefix followed by 12.
            int posNum = PartPositionNumber;

            KmProject prj = Project;

            // Without a project only the type changes, and the position keeps its old prefix.
            if (prj != null)
            {
                string newPrefix = prj.GetPrefixForRfObject(value, SubTypeID);
                BasePrjNode.ObjectProperties["prtpos"] = newPrefix + posNum.ToString();
            }

            BasePrjNode.ObjectProperties["rfSpecID"] = value;

            return true;
        }

        public bool SetDBName(string value)
        {
            if (m_PrjNode == null)
            {
                return false;
            }

            // empty value is denied
            // because database constraints
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            BasePrjNode.ObjectProperties["rfDenomin"] = value;

            return true;
        }

        public bool SetDBMark(string value)
        {
            if (m_PrjNode == null)
            {
                return false;
            }

            // empty value is denied
            // because database constraints
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            BasePrjNode.ObjectProperties["rfMark"] = value;

            return true;
        }

        public bool SetDBDesignation(string value)
        {
            if (m_PrjNode == null)
            {
                return false;
            }

            // empty value is denied
            // because database constraints
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            BasePrjNode.ObjectProperties["rfDesignation"] = value;

            return true;
        }

        public bool SetDBPartMass(double value)
        {
            if (m_PrjNode == null)
            {
                return false;
            }

            // value doesn't changed
            if (Pelvira.Util.FEQ(value, DBPartMass))
            {
                return false;
            }

            BasePrjNode.ObjectProperties["rfPartMass"] = value;

            return true;
        }

        public bool SetMaterial(string value)
        {
            if (m_PrjNode == null)
            {
                return false;
            }

            // empty value is denied
            // because database constraints
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            BasePrjNode.ObjectProperties["rfMaterial"] = value;

            return true;
        }

        public bool SetStandard(string value)
        {
            if (m_PrjNode == null)
            {
                return false;
            }

            // empty value is denied
            // because database constraints
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            BasePrjNode.ObjectProperties["rfStandard"] = value;

            return true;
        }

        public bool SetStandardSize(string value)
        {
            if (m_PrjNode == null)
            {
                return false;
            }

            // empty value is denied
            // because database constraints
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            BasePrjNode.ObjectProperties["rfStdSize"] = value;

            return true;
        }

        public override bool SetCustomAmount(double value)
        {
            if (m_PrjNode == null)
            {
                return false;
            }

            // Negative values are rejected, but zero is accepted and stored as a custom amount.
            if (Pelvira.Util.FLT(value, 0.0))
            {
                return false;
            }

            double dCurrVal = CustomAmount;

            // value doesn't changed
            if (Pelvira.Util.FEQ(value, dCurrVal))
            {
                return false;
            }

            BasePrjNode.ObjectProperties["rfPrtAmount"] = value;

            return true;
        }

        public bool ResetCustomAmount()
        {
            // With no custom amount nothing is written and false is returned; otherwise the -1
            // sentinel clears it.
            if (!HasCustomAmount)
            {
                return false;
            }

            BasePrjNode.ObjectProperties["rfPrtAmount"] = -1.0;

            return true;
        }

        // For Specification
        public override ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            // The specification shows only these properties, in this order.
            exclusive = true;

            List<McDynamicProperty> props = new List<McDynamicProperty>();

            // Denomination
            props.Add(GetProperty("rfDenomin"));

            // Designation
            props.Add(GetProperty("rfDesignation"));

            // Type
            props.Add(GetProperty("rfObjType"));

            // Mark
            props.Add(GetProperty("rfMark"));

            // Position
            KmGroup hostGroup = HostGroup;

            // ShowAllObjsPosNum selects the integer assembly position instead of the string part
            // position; both appear under the same Position label.
            if (hostGroup != null &&
                hostGroup.ShowAllObjsPosNum)
            {
                props.Add(GetProperty("_pos"));
            }
            else
            {
                props.Add(GetProperty("prtpos"));
            }

            // Amount
            props.Add(GetProperty("rfPrtCount"));

            // PartMass
            props.Add(GetProperty("rfPartMass"));
            
            // Mass
            props.Add(GetProperty("rfMass"));

            return props;
        }

        public override McDynamicProperty GetProperty(string name)
        {
            if (m_PrjNode == null ||
                name == null)
            {
                return null;
            }

            McDynamicProperty prop = null;

            switch (name)
            {
                case "rfDenomin":
                    {
                        // Edits go to SetCustomName, so the stored database name stays as it was.
                        return new RfStringProperty(
                            "rfDenomin",
                            Resources.Strings.Denomination,
                            Resources.Strings.BOM,
                            GetDenomination,
                            SetCustomName);
                    }

                case "rfDesignation":
                    {
                        prop = new RfStringProperty(
                            "rfDesignation",
                            Resources.Strings.Designation,
                            Resources.Strings.BOM,
                            GetDesignation,
                            SetCustomDesignation);

                        return prop;
                    }

                case "rfMark":
                    {
                        prop = new RfStringProperty(
                            "rfMark",
                            Resources.Strings.Mark,
                            Resources.Strings.BOM,
                            GetMark,
                            SetCustomMark);

                        return prop;
                    }

                case "prtpos":
                    {
                        prop = new RfStringProperty(
                            "prtpos",
                            Resources.Strings.Position,
                            Resources.Strings.BOM,
                            () => { return PartPosition; },
                            SetPartPosition);

                        return prop;
                    }

                case "_pos":
                    {
                        prop = new RfIntProperty(
                            "_pos",
                            Resources.Strings.Position,
                            Resources.Strings.BOM,
                            () => { return AsmPosition; },
                            SetAsmPosition);

                        return prop;
                    }

                case "rfPrtCount":
                    {
                        // Materials get a double amount with a fixed unit suffix in the label;
                        // other items get an integer count.
                        if (IsMaterial)
                        {
                            string sCategory = string.Format("{0}, {1}", 
                                Resources.Strings.Amount, 
                                "м3");

                            prop = new RfDoubleProperty(
                                "rfPrtCount",
                                sCategory,
                                Resources.Strings.BOM,
                                () => { return GetAmount(true); },
                                (double value) => { 
                                    
                                    // will use parameterized amount
                                    bool bRes = false;

                                    // Zero or less resets to the sentinel, so a custom amount of
                                    // zero cannot be set through this property, although
                                    // SetCustomAmount accepts it.
                                    if (Pelvira.Util.FLE(value, 0.0))
                                    {
                                        bRes = ResetCustomAmount();
                                    }
                                    else
                                    {
                                        bRes = SetCustomAmount(value);
                                    }

                                    return bRes; 
                                });
                        }
                        else
                        {
                            prop = new RfIntProperty(
                                "rfPrtCount",
                                Resources.Strings.Amount,
                                Resources.Strings.BOM,
                                () => { return GetCount(true); },
                                SetCustomCount);
                        }

                        return prop;
                    }

                case "rfPartMass":
                    {
                        string sCategory = string.Format("{0} {1}, {2}", 
                            Resources.Strings.Mass, 
                            Resources.Strings.Units_unit, 
                            Resources.Strings.Units_kg);

                        prop = new RfStringProperty(
                            "rfPartMass",
                            sCategory,
                            Resources.Strings.BOM,
                            () =>
                            {
                                double val = GetPartMass();

                                // A non-positive mass shows "-". Writing "-" or an empty string
                                // back resets the custom mass, so the displayed text round-trips.
                                if (Pelvira.Util.FGT(val, 0.0))
                                    return val.ToString();

                                return "-";
                            },
                            (string val) =>
                            {
                                if (string.IsNullOrEmpty(val) ||
                                    val == "-")
                                {
                                    return ResetCustomMass();
                                }

                                return SetCustomMass(Pelvira.Util.ToDoubleEx(val));
                            });

                        return prop;
                    }

                case "rfMass":
                    {
                        string sCategory = string.Format("{0}, {1}",
                            Resources.Strings.PropertyDisplayName_CommonMass,
                            Resources.Strings.Units_kg);

                        prop = new RfStringProperty(
                            "rfMass",
                            sCategory,
                            Resources.Strings.BOM,
                            () =>
                            {
                                double val = GetTotalMass(true);

                                if (Pelvira.Util.FGT(val, 0.0))
                                    return val.ToString();

                                return "-";
                            },
                            null);

                        return prop;
                    }

                case "rfObjType":
                    {
                        // The list of choices comes from GetAllSpecificationTypes when the
                        // property is created, not each time it is shown.
                        prop = new RfExclusiveCollectionProperty<string>(
                            "rfObjType",
                            Resources.Strings.ElementType,
                            Resources.Strings.BOM,
                            GetAllSpecificationTypes(),
                            GetObjectType,
                            SetObjectType);

                        return prop;
                    }
            }

            // Unknown names give null rather than throwing.
            return null;
        }
    }
}
