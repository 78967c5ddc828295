/*
 * Reads and writes the editable properties of a profile object instance: section type, standard,
 * dimension type, material standard, presentation, view side, mark note settings, host view,
 * contained standard part and associative links. Most setters share one pattern: return early if
 * the value is unchanged, call TryModify and stop if it fails, store the field, clear the cached
 * DimTypeID and info name, add change flag 256 to DbEntity, and push the change to the meta object
 * through UpdateByTemplate. Schematic sizes are measured lazily into m_mapSchematicParams and
 * cleared when the section or presentation changes. The host view id is found lazily from the
 * project tree and cached in m_IdHostView.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Projects;
using System;
using System.Collections.Generic;
using System.Linq;
namespace McKM
{
    public partial class KmObjectInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IKmCompoundParametricObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
    {
        #region SectionType
        /// <summary>
        /// Copies the meta object's bend point onto this instance only when a meta object exists
        /// and its SyncLength flag is set. Otherwise the bend point is left unchanged. Only X and Y
        /// of BendingByXY are passed to SetBendPoint, and Z is dropped.
        /// </summary>
        public void SyncBending()
        {
            KmMetaObject kmMetaObj = MetaObject;
            if (kmMetaObj == null || !kmMetaObj.SyncLength)
                return;

            Point3d bendPnt = kmMetaObj.BendingByXY;
            SetBendPoint(bendPnt.X, bendPnt.Y);
        }

        /// <summary>
        /// Returns true at once when the type is unchanged. With bCheck false the type is stored
        /// without consulting the catalog. With bCheck true the parametric cache must list elements
        /// for the new type. The current standard is kept if one element's Description matches it;
        /// otherwise the first element's standard is applied through SetStandard. Returns false
        /// when TryModify fails, there is no std item, the cache has no elements, or no standard
        /// could be applied.
        /// </summary>
        public bool SetSectionType(KmObject.KmCompositeSectionType newSecType, bool bCheck, bool bUpdateAllInstances = true)
        {
            if (SectionType == newSecType)
                return true;

            KmMetaObject mobj = MetaObject;
            // The old type is captured before it is overwritten, so that a move into or out of
            // k1BentProfile can be detected below.
            KmObject.KmCompositeSectionType oldType = m_sectionType;

            if (!bCheck)
            {
                if (!TryModify())
                    return false;

                m_sectionType = newSecType;

                // Clearing the cached designation id makes DimTypeID recompute it from the new
                // section on its next read.
                m_sDTID_Calculated = string.Empty;
                ResetInfoNameCached();
                // Material properties are refreshed only on a change to or from a bent profile.
                // For example, a change from k1Channel to k1DoubleTee skips this call.
                if (mobj != null && (newSecType == KmObject.KmCompositeSectionType.k1BentProfile || oldType == KmObject.KmCompositeSectionType.k1BentProfile))
                    mobj.UpdateMaterialProps(newSecType);

                if (bUpdateAllInstances && mobj != null)
                    mobj.UpdateByTemplate(this, !m__bInInitialEdit);
                DbEntity.AddChangesFlags(256u);
                // The cached schematic sizes were measured on the previous section's geometry, so
                // they are dropped and measured again on demand.
                if (m_presentType == KmObject.KmPresentType.kSchematic)
                    m_mapSchematicParams.Clear();
                return true;
            }

            // The checked path needs the std item because the current standard name and any
            // replacement part both live in it.
            if (m_stdItem == null)
                return false;

            bool bBentProf = newSecType == KmObject.KmCompositeSectionType.k1BentProfile;
            Dictionary<long, KmDbElementInfo> mapElements = KmMain.ParametricCache.GetElements4Section(newSecType, bBentProf);
            if (mapElements == null || mapElements.Count == 0)
                return false;
            if (!TryModify())
                return false;
            bool bRes = false;
            string currName = Standard;
            // The new type is stored before the search because SetStandard below looks up catalog
            // elements by the current SectionType.
            m_sectionType = newSecType;
            foreach (KmDbElementInfo elemInfo in mapElements.Values)
            {
                // A matching Description means the catalog still offers the current standard for
                // the new section, so the part itself is left alone and only the change flag is
                // raised.
                if (elemInfo.Description == currName) // if in view exists profile of same standard(STD parts)
                {
                    bRes = true;
                    DbEntity.AddChangesFlags(256u);
                    break;
                }
            }
            if (bRes == false) // if not find profile of same standard(STD parts)
            {
                // FirstOrDefault on an empty dictionary would yield a pair with a null Value,
                // hence the check below. Which element counts as first depends on the dictionary's
                // enumeration order. SetStandard is called without updating all instances; the
                // single UpdateByTemplate call further down covers that.
                KeyValuePair<long, KmDbElementInfo> firstKeyPair = mapElements.FirstOrDefault();
                if (firstKeyPair.Value != null)
                {
                    if (SetStandard(firstKeyPair.Value.Description, false))
                    {
                        bRes = true;
                    }
                }
            }
            m_sDTID_Calculated = string.Empty;
            ResetInfoNameCached();
            if (bRes)
            {
                // The mark note is reattached only when the geometry has changed and the entity is
                // not being edited at the moment.
                if (m_bGeomChanged && !DbEntity.IsInEdit)
                    ReattachMarkNote();
                if (mobj != null)
                {
                    // The part number is taken from DimType, which at this point reads the
                    // designation of the newly applied part.
                    mobj.SetPartNumber(DimType);

                    if (newSecType == KmObject.KmCompositeSectionType.k1BentProfile || oldType == KmObject.KmCompositeSectionType.k1BentProfile)
                        mobj.UpdateMaterialProps(newSecType);
                    if (m_presentType == KmObject.KmPresentType.kSchematic)
                        m_mapSchematicParams.Clear();
                    if (bUpdateAllInstances)
                        mobj.UpdateByTemplate(this, true);
                }

            }
            return bRes;
        }

        /// <summary>
        /// Builds the designation from the std item's standard part. It is an empty string when
        /// there is no std item.
        /// </summary>
        public string DimType
        {
            get
            {
                if (m_stdItem == null) return "";
                return KmObject.GetDesignation4ParametricObject(m_stdItem.StdPart_RO);
            }
        }

        // profile Dimtype setter
        public bool SetDimType(string newVal, bool bUpdateAllInstances)
        {
            if (newVal == null || newVal.Length == 0 || m_stdItem == null)
                return false;

            if (DimType == newVal)
                return true;

            if (!TryModify())
                return false;

            bool bRes = false;
            m_stdItem.Designation = newVal;
            if (m_stdItem.Designation == newVal)
                bRes = true;
            m_sDTID_Calculated = string.Empty;
            ResetInfoNameCached();
            if (bRes)
            {
                DbEntity.AddChangesFlags(256u);
                KmMetaObject mobj = MetaObject;
                if (mobj != null)
                {
                    mobj.SetPartNumber(newVal);
                    if (bUpdateAllInstances)
                       mobj.UpdateByTemplate(this, true);
                }
            }
            return bRes;
        }


        /// <summary>
        /// Reports parameter 22001 as the one parameter that can be redefined. It is the same id
        /// that StandardOfMaterial reads and SetStdOfMaterial writes.
        /// </summary>
        public List<int> GetRedefinitions()
        {
            List<int> lstRedefinitions = new List<int>();
            lstRedefinitions.Add(22001);
            return lstRedefinitions;
        }

        public string StandardOfMaterial
        {
            get { return DbEntity.Params.GetStringParam(22001); }
        }

        /// <summary>
        /// Compares the requested value with the parameter manager's value currVal and takes one of
        /// three branches. An empty string removes the redefinition, so the manager's value applies
        /// again. A different value is stored as a redefinition. A value equal to the manager's
        /// removes any existing redefinition, so the default is not stored twice. Null returns
        /// false; every other path returns true.
        /// </summary>
        private bool SetStdOfMaterial(string newVal, bool bUpdateAllInstances)
        {
            if (newVal == null)
                return false;
            int pid = 22001;
            string currVal = McParamManager.GetStringParam(pid);

            if (newVal == StandardOfMaterial)
                return true;

            TryModify();
            if (newVal == string.Empty)
            {
                DbEntity.Params.RemoveRedefinition(pid);
                newVal = currVal;
            }
            else if (newVal != currVal)
            {
                DbEntity.Params.SetStringParam(pid, newVal);
            }
            else
            {
                List<int> lstRedefined = DbEntity.Params.GetRedefined();
                // The redefinition is removed only if parameter 22001 is actually listed as
                // redefined.
                if (lstRedefined != null && lstRedefined.Count > 0 && lstRedefined.Contains(pid))
                    DbEntity.Params.RemoveRedefinition(pid);
            }

            if (bUpdateAllInstances)
            {
                KmMetaObject mobj = MetaObject;
                if (mobj != null)
                    mobj.UpdateByTemplate(this, true);
            }

            return true;
        }

        /// <summary>
        /// Reads the standard name from the std item. It is an empty string when there is no std
        /// item.
        /// </summary>
        public string Standard
        {
            get
            {
                if (m_stdItem == null) return "";
                return m_stdItem.Standard;
            }
        }

        /// <summary>
        /// Finds the catalog key whose Description equals newVal, using String.CompareTo, which
        /// compares with the current culture. It then takes a part from the parametric cache for
        /// that key, carries over the current part's implementation and properties, and swaps it
        /// into the std item. A key of 0 means no match was found. Returns false for null input, a
        /// missing std item, no match, no part, a failed TryModify or a missing current part.
        /// </summary>
        public bool SetStandard(string newVal, bool bUpdateAllInstances)
        {
            if (newVal == null || m_stdItem == null)
                return false;

            if (Standard == newVal)
                return true;

            bool bBentProfile = SectionType == KmObject.KmCompositeSectionType.k1BentProfile;

            long prmCode = 0;
            Dictionary<long, KmDbElementInfo> mapElements = KmMain.ParametricCache.GetElements4Section(SectionType, bBentProfile);
            foreach (KeyValuePair<long, KmDbElementInfo> pair in mapElements)
            {
                if (pair.Value.Description.CompareTo(newVal) == 0)
                {
                    prmCode = pair.Key;
                    break;
                }
            }
            if (prmCode == 0)
                return false;

            McParametricObject restoredPart = KmMain.ParametricCache.GetCopy(prmCode);
            if (restoredPart == null)
                return false;

            if (!TryModify())
                return false;

            McParametricObject currPart = m_stdItem.StdPart_RO;
            if (currPart == null)
                return false;
            // The replacement part takes the current part's implementation and matched properties
            // before it is installed, and is updated so its geometry reflects them.
            restoredPart.SetImplementationAndProcess(currPart.Implementation);
            restoredPart.OnMatchProperties(currPart, MatchPropEnum._none);
            restoredPart.DbEntity.Update();

            bool bRes = false;
            if (m_stdItem.SetStdPart(restoredPart))
                bRes = true;
            m_sDTID_Calculated = string.Empty;
            ResetInfoNameCached();
            if (bRes)
                DbEntity.AddChangesFlags(256u);

            if (bRes)
            {
                KmMetaObject mobj = MetaObject;
                if (mobj != null)
                {
                    // For bent profiles the meta object's designation is read back from the std
                    // item after the swap. Other sections use the requested name directly.
                    string DesignationStr = bBentProfile ? m_stdItem.Standard : newVal;
                    mobj.SetPartDesignation(DesignationStr);
                    mobj.SetPartNumber(DimType);
                    if (bUpdateAllInstances)
                        mobj.UpdateByTemplate(this, true);
                }
            }

            return bRes;
        }
        #endregion SectionType

        #region PresentType
        /// <summary>
        /// TryModify(true) guards the change. Any change clears the schematic size cache. A switch
        /// to kExact also turns on hidden-contour lines when they are off and pushes that to the
        /// other instances through UpdateByTemplate.
        /// </summary>
        public KmObject.KmPresentType PresentType
        {
            get { return m_presentType; }
            set
            {
                if (m_presentType == value)
                    return;

                if (!TryModify(true))
                    return;

                m_presentType = value;
                m_mapSchematicParams.Clear();
                if (m_bGeomChanged)
                    ReattachMarkNote();
                if (m_presentType == KmObject.KmPresentType.kExact && !m_bLinesOfHiddenContour)
                {
                    m_bLinesOfHiddenContour = true;
                    KmMetaObject mobj = MetaObject;
                    if (mobj != null)
                        mobj.UpdateByTemplate(this, false);
                }
            }
        }



        #endregion PresentType

        #region ViewSide
        /// <summary>
        /// Changing the side discards the contours computed for the previous side.
        /// </summary>
        public McParametricObject.ViewType ViewSide
        {
            get { return m_viewSide; }
            set
            {
                if (m_viewSide == value)
                    return;

                if (!TryModify(true))
                    return;

                m_viewSide = value;

                SelfContours.Clear();
            }
        }

        #endregion ViewSide

        #region AlignType
        public KmObject.KmAlignmentType AlignType
        {
            get { return m_alignType; }
            set
            {
                if (m_alignType == value)
                    return;

                if (!TryModify())
                    return;

                m_alignType = value;
            }
        }
        #endregion AlignType

        #region CreateByPrimitive
        /// <summary>
        /// No TryModify call guards this setter. Turning it on resets the bend point to (0, 0),
        /// which makes ProfileWithBendByXOrY false.
        /// </summary>
        public bool CreateByPrimitive
        {
            get { return m_bCreateByPrimitive; }
            set
            {
                if (m_bCreateByPrimitive == value)
                    return;
                m_bCreateByPrimitive = value;
                if (value)
                {
                    SetBendPoint(0d, 0d);
                }
            }
        }
        #endregion CreateByPrimitive

        #region Bending
        /// <summary>
        /// True only for 3d objects whose X or Y bend differs from zero under KmUtil.Equ. For
        /// example, a bend of (0, 0) gives false and a bend of (0, 15) gives true.
        /// </summary>
        public bool ProfileWithBendByXOrY
        {
            get
            {
                if (!Is3d)
                    return false;
                return !KmUtil.Equ(BendingByX, 0d) || !KmUtil.Equ(BendingByY, 0d);
            }
        }

        public double BendingByX
        {
            get { return m_bendPnt_xy.X; }
        }

        public double BendingByY
        {
            get { return m_bendPnt_xy.Y; }
        }
        #endregion Bending

        #region MarkNoteType
        public KmObject.KmMarkNoteType MarkNoteType
        {
            get { return m_typeMarkNote; }
            set
            {
                if (m_typeMarkNote == value)
                    return;
                if (!TryModify(false))
                    return;

                m_typeMarkNote = value;
            }
        }

        #region MarkNoteTypeDependOnStateObj
        /// <summary>
        /// Outside placement and initial edit, a note type is reported only while MarkNoteID
        /// resolves to an McObject. A type that is set but has no existing note therefore reads as
        /// kNone.
        /// </summary>
        public KmObject.KmMarkNoteType MarkNoteTypeDependOnStateObj
        {
            get
            {
                if (!m__bInPlaceObject && !m__bInInitialEdit && !m_MarkNoteID.IdentifiesObjectOfType<McObject>())
                    return KmObject.KmMarkNoteType.kNone;
                return m_typeMarkNote;
            }
        }
        #endregion MarkNoteTypeDependOnStateObj

        #endregion MarkNoteType

        #region MarkContentType
        public KmObject.KmMarkContentType MarkContentType
        {
            get { return m_typeMarkContent; }
            set
            {
                if (m_typeMarkContent == value)
                    return;
                if (!TryModify(false))
                    return;

                m_typeMarkContent = value;

                // The content change raises change flag 256, the same flag the designation setters
                // raise.
                DbEntity.AddChangesFlags(256u);
            }
        }
        /// <summary>
        /// Maps the content type to the property name shown in the mark note. The three
        /// dimension-type variants give "prtdt4note", kPosition and kPosAndMaterial give "prtpos",
        /// and any other content type gives an empty string.
        /// </summary>
        public string PropNameForMarkNote
        {
            get
            {
                string retVal = "";
                switch (MarkContentType)
                {
                    case KmObject.KmMarkContentType.kDimensionType:
                    case KmObject.KmMarkContentType.kPosAndDimType:
                    case KmObject.KmMarkContentType.kDimTypeAndMaterial:
                        retVal = "prtdt4note";
                        break;
                    case KmObject.KmMarkContentType.kPosition:
                    case KmObject.KmMarkContentType.kPosAndMaterial:
                        retVal = "prtpos";
                        break;
                    default:
                        break;
                }

                return retVal;
            }
        }
        #endregion MarkContentType

        #region MarkNoteID
        public McObjectId MarkNoteID
        {
            get { return m_MarkNoteID; }
            set
            {
                if (m_MarkNoteID == value)
                    return;

                if (!TryModify())
                    return;

                m_MarkNoteID = value;
            }
        }

        #endregion MarkNoteID

        #region 2d-properties: rectangles for sections
        /// <summary>
        /// Measures a schematic size from real geometry. The std part's view is forced to Front and
        /// left that way, the part is updated and exploded, and its orthogonal bounds are taken.
        /// Parameters for which ParametersNeedWidth is true use the X size, all others the Y size.
        /// Returns -1 when there is no std item, no part or no exploded geometry.
        /// </summary>
        public double GetSchematicProfileParamByBounds(string sParamSysName)
        {
            double retVal = -1;

            if (m_stdItem == null)
                return retVal;
            McParametricObject schemProf = m_stdItem.StdPart_RO;
            if (schemProf == null)
                return retVal;
            schemProf.ViewInXY = McParametricObject.ViewType.Front;
            schemProf.DbEntity.Update();

            List<EntityGeometry> geom = schemProf.DbEntity.Explode();
            if (geom != null)
            {
                if (SectionType == KmObject.KmCompositeSectionType.k1BentProfile)
                {
                    string strRealName;
                    // For bent profiles the requested name is replaced by its split name, and that
                    // split name is the key the result is cached under.
                    sParamSysName = KmObject.GetBentProfileSplitName(sParamSysName, out strRealName);
                }
                bool bOxAxis = KmObject.ParametersNeedWidth(sParamSysName);
                BoundBlock bounds = KmUtil.GetOrthoBounds(geom, false);
                retVal = bOxAxis ? bounds.SizeByX : bounds.SizeByY;


                // Only sizes greater than zero within KmUtil.dTol are cached, so a zero or failed
                // measurement is not remembered.
                if (Util.FGT(retVal, 0, KmUtil.dTol))
                    m_mapSchematicParams[sParamSysName] = retVal;
            }

            return retVal;
        }

        /// <summary>
        /// Reads from the cache first and measures on a miss. A null name returns -1. Non-positive
        /// results are not stored, so they are measured again on every call.
        /// </summary>
        public double GetSchematicProfileParam(string name)
        {
            double retVal = -1;

            if (name == null)
                return retVal;

            if (m_mapSchematicParams.ContainsKey(name))
                retVal = m_mapSchematicParams[name];
            else
            {
                retVal = GetSchematicProfileParamByBounds(name);
                if (Util.FGT(retVal, 0, KmUtil.dTol))
                    m_mapSchematicParams[name] = retVal;
            }

            return retVal;
        }

        /// <summary>
        /// Gives default bent-profile values from a fixed table keyed by the standard part's
        /// ClassName, and only for the two names prtSP_Z_H and prtSP_Z_W. For example, class "PSH"
        /// gives 5 for prtSP_Z_H and 8 for prtSP_Z_W. Unsupported names, a missing std item and
        /// unlisted class names give -1.
        /// </summary>
        double GetSchematicBentProfileDefValue(string name, string DimTypeID)
        {
            // not supported parameter
            if (name != "prtSP_Z_H" && name != "prtSP_Z_W")
                return -1;

            if (m_stdItem == null)
                return -1;

            double retVal = name == "prtSP_Z_H" ? -1 : -1;
            McParametricObject StdPart = m_stdItem.StdPart_RO;
            if (StdPart != null)
            {
                switch (StdPart.ClassName)
                {
                    case "PN-SP-2001":
                    case "PS-SP-2001":
                    case "PN28-SP-2001":
                        retVal = 10;
                        break;
                    case "PU-SP-2001":
                        retVal = 5;
                        break;
                    case "PP-SP-2001":
                        retVal = name == "prtSP_Z_H" ? 4.0 : 10;
                        break;

                    case "PGS":
                    case "PGS Sigma":
                    case "PP":
                    case "PS":
                        retVal = name == "prtSP_Z_H" ? 10.0 : 4;
                        break;

                    case "PSH":
                        retVal = name == "prtSP_Z_H" ? 5.0 : 8;
                        break;
                    case "PSH 40":
                        retVal = name == "prtSP_Z_H" ? 4.0 : 12;
                        break;

                    case "PZ-105":
                        retVal = name == "prtSP_Z_H" ? 10.0 : 9;
                        break;
                    case "PZ-H":
                        retVal = name == "prtSP_Z_H" ? 10.0 : 8;
                        break;

                    case "Unequal angle":
                        retVal = name == "prtSP_Z_H" ? 4.0 : 5;
                        break;

                    case "Equal angle":
                        retVal = 5;
                        break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Classifies a standard part from its ClassType, ClassSubType and ClassName. A null part
        /// or an unmatched type gives kUndef.
        /// </summary>
        public static KmObject.KmCompositeSectionType GetSchematicProfileTypeFromStd(McParametricObject StdPart)
        {
            KmObject.KmCompositeSectionType profileType = KmObject.KmCompositeSectionType.kUndef;
            if (StdPart != null)
            {
                string classType = StdPart.ClassType;
                string classSubType = StdPart.ClassSubType;
                string className = StdPart.ClassName;

                if (classType == "Profile")
                {
                    if (classSubType == "I-Shape")
                        profileType = KmObject.KmCompositeSectionType.k1DoubleTee;
                    else if (classSubType == "T-Shape")
                        profileType = KmObject.KmCompositeSectionType.k1Tee;
                    else if (classSubType == "Channel")
                    {
                    // The set of bent-profile class names is built on the first channel lookup and
                    // reused afterwards. A channel whose class name is in the set is a bent
                    // profile; any other channel is k1Channel.
                    if (_BentProfileNames == null)
                    {
                        _BentProfileNames = new HashSet<string>();
                        _BentProfileNames.Add("PGS");
                        _BentProfileNames.Add("PGS Sigma");
                        _BentProfileNames.Add("PP");
                        _BentProfileNames.Add("PS");
                        _BentProfileNames.Add("PSH");
                        _BentProfileNames.Add("PSH 40");
                        _BentProfileNames.Add("PZ-105");
                        _BentProfileNames.Add("PZ-H");
                        _BentProfileNames.Add("Unequal angle");
                        _BentProfileNames.Add("Equal angle");
                        _BentProfileNames.Add("PN-SP-2001");
                        _BentProfileNames.Add("PN28-SP-2001");
                        _BentProfileNames.Add("PP-SP-2001");
                        _BentProfileNames.Add("PS-SP-2001");
                        _BentProfileNames.Add("PU-SP-2001");
                    }
                    if (_BentProfileNames.Contains(className))
                        profileType = KmObject.KmCompositeSectionType.k1BentProfile;
                    else
                        profileType = KmObject.KmCompositeSectionType.k1Channel;
                    }
                    else if (classSubType == "Angle")
                    {                      
                        profileType = KmObject.KmCompositeSectionType.k1AngleEqual;
                        // The presence of a public "B" parameter, not its value, marks the angle
                        // as unequal.
                        ExValue current = StdPart.Public["B"];
                        if (null != current)
                            profileType = KmObject.KmCompositeSectionType.k1AngleDiff;
                    }
                }
                else if (classType == "Tube")
                {
                    if (classSubType == "Square")
                    {
                        profileType = KmObject.KmCompositeSectionType.k1Square;
                        // In the same way, a public "b" parameter turns a square tube into a
                        // rectangular one.
                        ExValue current = StdPart.Public["b"];
                        if (null != current)
                            profileType = KmObject.KmCompositeSectionType.k1Rectangular;
                    }
                    else if (classSubType == "Round")
                        profileType = KmObject.KmCompositeSectionType.k1Circular;
                }
            }
            return profileType;
        }

        /// <summary>
        /// Reduces a composite section to the single profile it is built from. Single sections map
        /// to themselves, paired channels map to k1Channel, and angle pairs map to the equal or
        /// unequal angle. Every other value gives kUndef.
        /// </summary>
        public static KmObject.KmCompositeSectionType GetSchematicProfileType4CompositeSection(KmObject.KmCompositeSectionType typeCSection)
        {
            switch (typeCSection)
            {
                case KmObject.KmCompositeSectionType.k1DoubleTee:
                case KmObject.KmCompositeSectionType.k1Tee:
                case KmObject.KmCompositeSectionType.k1Channel:
                case KmObject.KmCompositeSectionType.k1AngleDiff:
                case KmObject.KmCompositeSectionType.k1AngleEqual:
                case KmObject.KmCompositeSectionType.k1Rectangular:
                case KmObject.KmCompositeSectionType.k1Square:
                case KmObject.KmCompositeSectionType.k1Circular:
                case KmObject.KmCompositeSectionType.k1BentProfile:
                    return typeCSection;
                case KmObject.KmCompositeSectionType.k2SolidClosedChannels:
                case KmObject.KmCompositeSectionType.k2OpenedChannels:
                    return KmObject.KmCompositeSectionType.k1Channel;
                case KmObject.KmCompositeSectionType.k2SolidClosedAngles:
                case KmObject.KmCompositeSectionType.k2OpenedEqualAngles:
                case KmObject.KmCompositeSectionType.k2CrossEqualAngles:
                    return KmObject.KmCompositeSectionType.k1AngleEqual;
                case KmObject.KmCompositeSectionType.k2OpenedDiffShortAngles:
                case KmObject.KmCompositeSectionType.k2OpenedDiffLongAngles:
                    return KmObject.KmCompositeSectionType.k1AngleDiff;
            }

            return KmObject.KmCompositeSectionType.kUndef;
        }

        #endregion 2d-properties: rectangles for sections

        #region Host
        public KmGroup HostGroup
        {
            get
            {
                KmViewInstance hv = HostViewInst;
                return hv == null ? null : hv.HostKmGroup;
            }
        }

        public bool Is2dExactProjection
        {
            get { return m_bIs2dExactProjection; }
            set
            {
                if (m_bIs2dExactProjection == value)
                    return;
                this.TryModify(0);
                m_bIs2dExactProjection = value;
            }
        }

        /// <summary>
        /// When neither a host view id nor a temporary id is set and the object has an id, walks
        /// the project tree. The path goes from the object node to its parent insertion, then to
        /// the first "InclKmIns" group, then to that group's parent and its first object node, and
        /// caches that node's id. Exceptions are swallowed, which leaves the id null. In host-view
        /// selection mode a set temporary id wins. Returns null when the id does not resolve to a
        /// KmViewInstance.
        /// </summary>
        public KmViewInstance HostViewInst
        {
            get
            {
                if (m_IdHostView.IsNull && m__IdTempHostView.IsNull)
                {
                    if (!ID.IsNull)
                    {
                        try
                        {
                            McObjNode objNode = DbEntity.ProjectNode;
                            if (objNode != null)
                            {
                                McInsertionNode insertion = objNode.Parent;
                                if (insertion != null)
                                {
                                    List<McNodeGroup> nodeGroup = insertion.GroupedBy("InclKmIns");
                                    if (nodeGroup != null && nodeGroup.Count > 0)
                                    {
                                        McPrjNode prgNode = nodeGroup[0].Parent;
                                        if (prgNode != null)
                                        {
                                            McObjNode viewObjNode = prgNode.GetFirstObjectNode();
                                            if (viewObjNode != null)
                                            {
                                                m_IdHostView = viewObjNode.GetDBObjectID();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        { }
                    }
                }

                McObjectId oid = m_IdHostView;

                if (m__bInHostViewSelMode && !m__IdTempHostView.IsNull)
                    oid = m__IdTempHostView;
                return oid.GetObject() as McEntity as KmViewInstance;
            }
        }

        /// <summary>
        /// Moves the object to another view without restoring its previous start and end points.
        /// </summary>
        public bool ChangeView(KmViewInstance viewInst)
        {
            return SetHostView(viewInst, false);
        }

        /// <summary>
        /// A null view is accepted only while the object is being copied, and then both host ids
        /// are cleared. Staying in the same view is a no-op returning true when the view has no KmV
        /// or already contains the object. Otherwise the object is removed from the old view's list
        /// and added to the new one. The start and end points can optionally be restored. A 3d
        /// object takes the host group's assembly colour, and the mark note's reference is passed
        /// to the new view.
        /// </summary>
        public bool SetHostView(KmViewInstance viewInst, bool UpdateWcsPosition)
        {
            if (viewInst == null)
            {
                if (!KmMain.IsObjectInCopyProcessing(ID))
                    return false;
                TryModify();
                m__IdTempHostView = McObjectId.Null;
                m_IdHostView = McObjectId.Null;
                return true;
            }
            KmObject kmObjInst = KmObj;
            KmViewInstance oldView = HostViewInst;
            KmView newView = viewInst.KmV;

            if (oldView != null && oldView.ID == viewInst.ID)
            {
                if (newView == null || (newView != null && newView.Contains(kmObjInst) > 0))
                    return true;
            }

            // geometry preserving between Object and View
            Point3d old2d3dStart = Point3d.Origin;
            Point3d old2d3dEnd = Point3d.Origin;
            if (oldView != null)
            {
                // The points are read before the host id changes, because they are taken while the
                // old view is still the host.
                old2d3dStart = this.GetStart();
                old2d3dEnd = this.GetEnd();
            }

            // A mismatch between 2d and 3d is rejected before TryModify, so nothing has been
            // changed when false is returned.
            if (Is3d != viewInst.Is3d)
                return false;

            if (!TryModify())
                return false;

            if (oldView != null)
            {
                oldView.KmV.RemoveKmObjectById(this.ID, oldView);
            }

            m_IdHostView = viewInst.ID;
            if (newView != null)
                newView.AddKmObjectById(this.ID);

            if (UpdateWcsPosition && oldView != null)
            {
                // The start and end read from the old view are written back as the dcs points.
                // Without UpdateWcsPosition, or when there was no old view, they are left as
                // stored.
                m_Start_dcs = old2d3dStart;
                m_End_dcs = old2d3dEnd;
            }

            KmGroup currHG = viewInst.HostKmGroup;
            if (Is3d && currHG != null)
                this.DbEntity.Color = currHG.AsmColor;

            if (!m_MarkNoteID.IsNull)
                viewInst.RefDerefDesignObject(m_MarkNoteID, oldView);
            return true;
        }
        #endregion Host
        #region Points
        /// <summary>
        /// Returns object end and start points as connection line.
        /// </summary>
        public Line3d GetConnectionLine()
        {
            return new Line3d(GetEnd(), GetStart());
        }
        #endregion Points

        /// <summary>
        /// Returns null when there is no std item.
        /// </summary>
        public McParametricObjectRef GetContainedStdItemRef()
        {
            if (m_stdItem == null)
                return null;
            return m_stdItem.StdPartRef;
        }

        /// <summary>
        /// The current reference's m_params are cleared before the equality check. An equal
        /// reference returns true without TryModify. Otherwise a new StdItem replaces the old one,
        /// the caches are reset, and change flag 256 is raised only for kDimensionType mark
        /// content. The template is pushed to other instances only during initial edit and not
        /// while properties are being synchronized.
        /// </summary>
        public bool SetContainedStdItemRef(McParametricObjectRef StdComponent)
        {
            if (StdComponent == null)
                return false;
            if (m_stdItem != null)
            {
                McParametricObjectRef currPartRef = m_stdItem.StdPartRef;
                currPartRef.m_params.Clear();
                if (StdComponent == currPartRef)
                    return true;
            }

            if (!TryModify())
                return false;
            m_stdItem = new StdItem(this, 0, Is3d);
            m_stdItem.SetStdPart(StdComponent);

            m_sDTID_Calculated = string.Empty;
            ResetInfoNameCached();
            if (MarkContentType == KmObject.KmMarkContentType.kDimensionType)
                DbEntity.AddChangesFlags(256u);
            if (m_presentType == KmObject.KmPresentType.kSchematic)
                m_mapSchematicParams.Clear();
            if (!KmProjAdapter.IsSyncPropsNow && m__bInInitialEdit)
            {
                KmMetaObject mobj = MetaObject;
                if (mobj != null)
                    mobj.UpdateByTemplate(this, false);
            }
            return true;
        }

        /// <summary>
        /// Works like SetContainedStdItemRef but takes a part. The part is wrapped in a new
        /// reference only to compare it with the current one.
        /// </summary>
        public bool SetContainedStdItem(McParametricObject StdComponent)
        {
            if (StdComponent == null)
                return false;
            if (m_stdItem != null)
            {
                McParametricObjectRef newRef = new McParametricObjectRef(StdComponent, null);
                McParametricObjectRef currPartRef = m_stdItem.StdPartRef;
                currPartRef.m_params.Clear();
                if (newRef == currPartRef)
                    return true;
            }

            if (!TryModify())
                return false;
            m_stdItem = new StdItem(this, 0, Is3d);
            m_stdItem.SetStdPart(StdComponent);

            m_sDTID_Calculated = string.Empty;
            ResetInfoNameCached();
            if (MarkContentType == KmObject.KmMarkContentType.kDimensionType)
                DbEntity.AddChangesFlags(256u);
            if (m_presentType == KmObject.KmPresentType.kSchematic)
                m_mapSchematicParams.Clear();

            if (!KmProjAdapter.IsSyncPropsNow && m__bInInitialEdit)
            {
                KmMetaObject mobj = MetaObject;
                if (mobj != null)
                    mobj.UpdateByTemplate(this, false);
            }
            return true;
        }

        #region DimTypeID
        /// <summary>
        /// Computed lazily and cached in m_sDTID_Calculated. Because an empty string means nothing
        /// is cached, an empty result is recomputed on every read. The setters in this class clear
        /// the field to force a fresh calculation.
        /// </summary>
        public string DimTypeID
        {
            get
            {
                if (!string.IsNullOrEmpty(m_sDTID_Calculated))
                    return m_sDTID_Calculated;
                m_sDTID_Calculated = KmProject.DimTypeID_Calc(this);
                return m_sDTID_Calculated;
            }
        }

        /// <summary>
        /// The id string is parsed into a standard part and installed through SetContainedStdItem.
        /// A failed parse or a failed install returns false. After success the caches are reset,
        /// change flag 256 is raised unconditionally, and the mark note is reattached if the
        /// geometry changed.
        /// </summary>
        public bool SetDimTypeID(string strDTID)
        {
            McParametricObject StdComponent;
            if (false == KmProject.DimTypeID_Parse(strDTID, out StdComponent, -1, false))
                return false;
            if (!SetContainedStdItem(StdComponent))
                return false;
            m_sDTID_Calculated = string.Empty;
            ResetInfoNameCached();
            DbEntity.AddChangesFlags(256u);

            if (m_bGeomChanged)
                ReattachMarkNote();

            return true;
        }

        #endregion DimTypeID

        /// <summary>
        /// Any exception from m_3dImpl, including one from a null m_3dImpl, is caught and reported
        /// as false.
        /// </summary>
        public bool Is3d
        {
            get
            {
                try
                {
                    if (m_3dImpl.Is3d)
                        return true;
                }
                catch { }
                return false;
            }
        }

        public Km3dCuttingService CuttingService
        {
            // The service is created on first access and then reused.
            get { return m_3dCuttingService ?? (m_3dCuttingService = new Km3dCuttingService(this)); }
        }

        #region Assoc
        public bool IsLinked
        {
            get { return !m_LinkPrmStart.IsNull || !m_LinkPrmEnd.IsNull || !m_LinkPrmAxis.IsNull; }
        }

        /// <summary>
        /// Adds the axis, start and end link ids without duplicates. The cutting service adds its
        /// own dependencies only if it already exists; the field is checked so that this call does
        /// not create it. Unless only rigid geometry is requested, the instance the meta object
        /// takes its length from is added when it is not this object. The 3d implementation appends
        /// last and alone receives AutoReplaceSubentIdByParentId.
        /// </summary>
        public override List<McObjectId> GetDependsOn(bool AutoReplaceSubentIdByParentId, bool RigidGeomDependsOnly)
        {
            List<McObjectId> lstDependsOn = new List<McObjectId>();
            if (!m_LinkPrmAxis.IsNull)
                lstDependsOn.Add(m_LinkPrmAxis.ID);
            if (!m_LinkPrmStart.IsNull && !lstDependsOn.Contains(m_LinkPrmStart.ID))
                lstDependsOn.Add(m_LinkPrmStart.ID);
            if (!m_LinkPrmEnd.IsNull && !lstDependsOn.Contains(m_LinkPrmEnd.ID))
                lstDependsOn.Add(m_LinkPrmEnd.ID);

            if (m_3dCuttingService != null)
                CuttingService.GetDependsOn(ref lstDependsOn);

            if (!RigidGeomDependsOnly)
            {
                KmMetaObject mobj = MetaObject;
                if (mobj != null)
                {
                    McObjectId idLengthFrom = mobj.IdActualObjInstLengthIsSetFrom;
                    if (!idLengthFrom.IsNull && idLengthFrom != ID)
                        lstDependsOn.Add(idLengthFrom);
                }
            }

            m_3dImpl.AppendDependsOn(ref lstDependsOn, AutoReplaceSubentIdByParentId, RigidGeomDependsOnly);
            return lstDependsOn;
        }

        public override List<McObjectId> GetDependent()
        {
            List<McObjectId> lstDependent = base.GetDependent();
            m_3dImpl.AppendDependent(ref lstDependent);
            return lstDependent;
        }

        private bool isDependsOnModified()
        {
            // Checks every dependency, including the length source, by passing false for
            // RigidGeomDependsOnly.
            return KmUtil.DoesContainModifiedObject(GetDependsOn(true, false));
        }

        /// <summary>
        /// Returns false with the origin for a null link or when the calculation throws. Otherwise
        /// it returns the link's own result.
        /// </summary>
        private bool _calcLinkedPoint(McGeomParam linkParamPt, out Point3d resPt_dcs)
        {
            resPt_dcs = Point3d.Origin;
            if (linkParamPt == null)
                return false;
            try
            {
                return linkParamPt.CalculatePoint(ref resPt_dcs);
            }
            catch
            { }
            return false;
        }

        /// <summary>
        /// An unlinked parameter passes pt_dcs through unchanged. A failed or throwing calculation,
        /// including a null link, yields the origin, so callers cannot tell a real origin from a
        /// failure.
        /// </summary>
        private Point3d _getAssocPoint_dcs(McGeomParam linkParamPt, Point3d pt_dcs)
        {
            Point3d resPt = Point3d.Origin;
            try
            {
                if (linkParamPt.IsNull)
                    resPt = pt_dcs;
                else if (!linkParamPt.CalculatePoint(ref resPt))
                    resPt.Set(0d, 0d, 0d);
            }
            catch
            {
                resPt.Set(0d, 0d, 0d);
            }
            return resPt;
        }

        /// <summary>
        /// The link field must already hold idFrom before this is called. The reactor is added only
        /// when exactly one of the three links refers to the id. For example, if start and end both
        /// point at one object, the first call sees a count of 1 and adds the reactor, and the
        /// second call sees 2 and does not add it again. The host view references the id on every
        /// call.
        /// </summary>
        private bool _setReactor(McObjectId idFrom)
        {
            if (idFrom.IsNull)
                return false;
            try
            {
                KmViewInstance hostView = HostViewInst;
                if (hostView == null)
                    return false;
                hostView.ReferenceDesignObject(idFrom);
                if (1 == _getNumRefsForLink(idFrom))
                    KmUtil.AddReactor(idFrom, ID, true);
                return true;
            }
            catch
            { }
            return false;
        }

        /// <summary>
        /// Counts how many of the axis, start and end links refer to linkId, from 0 to 3.
        /// </summary>
        private int _getNumRefsForLink(McObjectId linkId)
        {
            int nRefs = 0;
            if (m_LinkPrmAxis.ID == linkId)
                nRefs++;
            if (m_LinkPrmStart.ID == linkId)
                nRefs++;
            if (m_LinkPrmEnd.ID == linkId)
                nRefs++;
            return nRefs;
        }

        private void _removeAssocLink(ref McGeomParam link)
        {
            if (ID.IsNull)
                return;
            if (link.IsNull)
                return;
            try
            {
                KmViewInstance hostView = HostViewInst;
                if (hostView != null)
                    hostView.DereferenceDesignObject(link.ID);
                // The count is taken while the link still holds its id. A count of 1 means this is
                // the last link using that object, so only then is the reactor removed.
                if (1 == _getNumRefsForLink(link.ID))
                    KmUtil.RemoveReactor(link.ID, ID, true);
            }
            catch
            { }
            // The link is purged only if TryModify(false) succeeds, and that happens after the
            // view dereference and reactor removal.
            if (TryModify(false))
                link.Purge();
        }
        #endregion Assoc
    }
}
