/*
 * Applies one property edit, named by a system property name, to a KmObjectInstance and reports
 * the value to keep through a ref argument. SetPropertyValue checks the project state and one
 * configuration bit first. It then calls _SetPropertyValue inside a catch that turns any exception
 * into false. _SetPropertyValue tries the name in stages: the instance's own properties, then
 * names handled through the meta object from MetaObject, then names that need the KmObj object,
 * then the schematic profile parameters of the current section type, and last the cutting service;
 * a name that no stage takes yields false. Most cases compare with the current value first and
 * call TryModify only when something changes, so an unchanged value returns true without marking
 * the entity modified or writing the ref argument. Two cases call _SetPropertyValue again, to
 * reuse the useSyncLength and prtGeomLength logic.
 */
using System;
using System.Linq;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.CustomObjectBase;

using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.AplicationServices;
using McObjectId = Pelvira.McObjectId;

using Mc3D = Pelvira.Mc3D;


using System.ComponentModel.Design;

using Pelvira.Symbols;



#pragma warning disable CS1591

namespace McKM
{
    public partial class KmObjectInstance : McOverlappedBase, Mc3D.I3dQueryable, IMcDynamicProperties,
        IKmCompoundParametricObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
    {
        /// <summary>
        /// Public entry point. It returns false without editing when the project is not ready or
        /// when the configuration flag below is set. Otherwise it returns what _SetPropertyValue
        /// reports, and any exception becomes false. extStoredVal is written only by the inner
        /// method, and only on the paths described there.
        /// </summary>
        public bool SetPropertyValue(string sysPropName, object propValue, ref object extStoredVal)
        {
            if (!IsProjectOk)
            {
                return false;
            }
            // Masks one bit out of the configuration ID. When that bit is set, the edit is refused
            // before any state is touched.
            if (((int)Pelvira.AplicationServices.McContext.ConfigurationID & 0x1000000) != 0)
            {
                // BIM-редактирование
                return false;
            }

            bool res = false;
            // The inner method has its own catch, so this outer one covers only what escapes it.
            // The result still reaches the caller only as a bool.
            try
            {
                res = _SetPropertyValue(sysPropName, propValue, ref extStoredVal);
            }
            catch
            {
                res = false;
            }
            return res;
        }


        /// <summary>
        /// Returns true when the named property was applied or already held the requested value.
        /// Returns false when the name is unknown, the value is refused, or an exception occurs. On
        /// success extStoredVal usually gets the value to keep: the raw input in some cases, a
        /// converted or read-back value in others.
        /// </summary>
        private bool _SetPropertyValue(string sysPropName_arg, object propValue, ref object extStoredVal)
        {
            try
            {
                // Splits the incoming name into the bare system name used by every case below and
                // a number. Dispatch runs only when that number is negative; any other value goes
                // straight to the final return false. The cutting service is the only stage that
                // still gets the unsplit sysPropName_arg.
                KmProp.CheckPropNamePrefix(sysPropName_arg, out var sysPropName, out var opacity);

                // Shared scratch value for several numeric cases; each case assigns it before
                // reading it.
                double rValue = 0.0;

                if (opacity < 0)
                {
                    // Both are read once here. Branches that rebind the instance therefore keep
                    // working with the meta object and KmObj from before the edit, unless they
                    // read them again.
                    var objThis = KmObj;
                    var mo = MetaObject;

                    switch (sysPropName)
                    {
                        case "showHatch":
                            {
                                // Any value Convert.ToBoolean accepts is applied. The raw input,
                                // not the converted bool, is reported.
                                bool bShowHatch = Convert.ToBoolean(propValue);
                                this.ShowHatch = bShowHatch;

                                extStoredVal = propValue;
                                return true;
                            }
                        case "hatchProp":
                            {
                                // SetHatchSettings gets the string. If it refuses, extStoredVal
                                // stays as it was. A propValue that is not a string makes the cast
                                // throw, and the inner catch turns that into false.
                                if (!this.SetHatchSettings((string)propValue))
                                {
                                    return false;
                                }

                                extStoredVal = propValue;
                                return true;
                            }
                        case "AssocLinkAtStart":
                            {
                                // Only clearing the link does any work. A true value is just
                                // recorded. After the start link is removed, the start point is
                                // set to m_CachedLinkedStartPt_dcs.
                                if (!(bool)propValue)
                                {
                                    _removeAssocLink(ref m_LinkPrmStart);
                                    SetStart(m_CachedLinkedStartPt_dcs, false, true);
                                }

                                extStoredVal = propValue;
                                return true;
                            }
                        case "AssocLinkAtEnd":
                            {
                                // Same as the start case, but for the end: the end link is removed
                                // and the end point is set to m_CachedLinkedEndPt_dcs.
                                if (!(bool)propValue)
                                {
                                    _removeAssocLink(ref m_LinkPrmEnd);
                                    SetEnd(m_CachedLinkedEndPt_dcs, false, true);
                                }

                                extStoredVal = propValue;
                                return true;
                            }
                        case "AssocLinkOnAxis":
                            {
                                if (!(bool)propValue)
                                {
                                    // The end is read before the axis link is removed and written
                                    // back after the start moves. So unlinking from the axis puts
                                    // the start at m_CachedLinkedAxisPt_dcs and restores the end
                                    // to where it was before.
                                    var end = GetEnd();
                                    _removeAssocLink(ref m_LinkPrmAxis);
                                    SetStart(m_CachedLinkedAxisPt_dcs, false, true);
                                    SetEnd(end, false, true);
                                }

                                extStoredVal = propValue;
                                return true;
                            }
                        case "bend_X":
                            {
                                double bfBX = Convert.ToDouble(propValue);
                                // SetBendPoint takes both coordinates, so the other one is read
                                // back. For example, bend_X = 5 with BendingByY = 2 calls
                                // SetBendPoint(5, 2).
                                SetBendPoint(bfBX, BendingByY);

                                extStoredVal = propValue;
                                return true;
                            }
                        case "bend_Y":
                            {
                                // Mirror of bend_X: the new Y is paired with the current
                                // BendingByX.
                                double bfBY = Convert.ToDouble(propValue);
                                SetBendPoint(BendingByX, bfBY);

                                extStoredVal = propValue;
                                return true;
                            }
                        case "createByObj":
                            {
                                // A direct cast: anything but a boxed bool throws, and the result
                                // is false.
                                CreateByPrimitive = (bool)propValue;

                                extStoredVal = propValue;
                                return true;
                            }
                        case "prtdtid":
                            {
                                // A refused dimension type ID returns false and leaves
                                // extStoredVal as it was.
                                if (!SetDimTypeID(Convert.ToString(propValue)))
                                {
                                    return false;
                                }

                                extStoredVal = propValue;
                                return true;
                            }
                        case "objType":
                            {
                                // SetObjType's second argument is false while
                                // KmProjAdapter.IsSyncPropsNow is set. The other setters below
                                // that take such a flag get the same negation.
                                if (!SetObjType(Convert.ToString(propValue), !KmProjAdapter.IsSyncPropsNow))
                                {
                                    return false;
                                }

                                extStoredVal = propValue;

                                // After a type change, if a mark note exists and it shows the
                                // position, change flag 256 is added to DbEntity.
                                if (!m_MarkNoteID.IsNull && m_typeMarkContent == KmObject.KmMarkContentType.kPosition)
                                {
                                    DbEntity.AddChangesFlags(256u);
                                }

                                return true;
                            }
                        case "isColumn":
                            {
                                bool bIsColumn = Convert.ToBoolean(propValue);

                                // The setter runs only on an actual change, but the input is
                                // reported either way.
                                if (bIsColumn != IsColumn)
                                {
                                    IsColumn = bIsColumn;
                                }

                                extStoredVal = propValue;
                                return true;
                            }
                        case "prtSectionType":
                            {
                                // ObjectToSectionType converts the input. A result of kUndef is
                                // refused before anything changes.
                                var ct = KmObject.ObjectToSectionType(propValue);
                                if (ct == KmObject.KmCompositeSectionType.kUndef)
                                {
                                    return false;
                                }

                                // The first flag is true only outside sync and outside the initial
                                // edit. The second is true only outside sync.
                                if (!SetSectionType(ct,
                                    !KmProjAdapter.IsSyncPropsNow && !m__bInInitialEdit,
                                    !KmProjAdapter.IsSyncPropsNow))
                                {
                                    return false;
                                }

                                // Reports the converted section type enum, not the raw input.
                                extStoredVal = ct;
                                return true;
                            }
                        case "hClrnc":
                            {
                                double cl = Convert.ToDouble(propValue);

                                // SetClearance writes m_horizClearance through ref. The field
                                // value it leaves, not cl, is reported, so any change made inside
                                // SetClearance reaches the caller.
                                if (!this.SetClearance(ref m_horizClearance, cl, !KmProjAdapter.IsSyncPropsNow))
                                {
                                    return false;
                                }

                                extStoredVal = m_horizClearance;
                                return true;
                            }
                        case "vClrnc":
                            {
                                double cl = Convert.ToDouble(propValue);

                                // Same pattern for the vertical clearance field, m_vertClearance.
                                if (!this.SetClearance(ref m_vertClearance, cl, !KmProjAdapter.IsSyncPropsNow))
                                {
                                    return false;
                                }

                                extStoredVal = m_vertClearance;
                                return true;
                            }
                        case "objInsPresentType":
                            {
                                // The input may be a string, the enum itself, or an int from 1 to
                                // 3. For example, 2 passes the range test, while 0 or 4 reach the
                                // final else and return false, as does any other type.
                                KmObject.KmPresentType newPt = KmObject.KmPresentType.kUndef;
                                if (propValue is string)
                                {
                                    newPt = KmObject.StringToPresentType((string)propValue);
                                }
                                else if (propValue is KmObject.KmPresentType)
                                {
                                    newPt = (KmObject.KmPresentType)propValue;
                                }
                                else if (propValue is int && (int)propValue > 0 && (int)propValue < 4)
                                {
                                    newPt = (KmObject.KmPresentType)propValue;
                                }
                                else
                                {
                                    return false;
                                }

                                // kUndef is refused whichever path produced it.
                                if (newPt == KmObject.KmPresentType.kUndef)
                                {
                                    return false;
                                }

                                // Choosing the current type again returns true without TryModify
                                // and without writing extStoredVal.
                                if (PresentType == newPt)
                                {
                                    return true;
                                }

                                // TryModify must succeed before the property is written. If it
                                // refuses, nothing changes and false is returned. The later cases
                                // repeat this order.
                                if (!TryModify())
                                {
                                    return false;
                                }

                                PresentType = newPt;

                                extStoredVal = propValue;

                                return true;
                            }
                        case "objInsViewSide":
                            {
                                // Front is both the default and the fallback. An int that is not
                                // one of the six listed views leaves newView as Front instead of
                                // being refused, so 99 becomes Front. Only types other than
                                // string, the enum and int return false.
                                Pelvira.Objects.McParametricObject.ViewType newView = Pelvira.Objects.McParametricObject.ViewType.Front;
                                if (propValue is string)
                                {
                                    newView = KmObject.StringToParametricViewType((string)propValue);
                                }
                                else if (propValue is Pelvira.Objects.McParametricObject.ViewType)
                                {
                                    newView = (Pelvira.Objects.McParametricObject.ViewType)propValue;
                                }
                                else if (propValue is int)
                                {
                                    switch ((Pelvira.Objects.McParametricObject.ViewType)(int)propValue)
                                    {
                                        case Pelvira.Objects.McParametricObject.ViewType.Front:
                                        case Pelvira.Objects.McParametricObject.ViewType.Right:
                                        case Pelvira.Objects.McParametricObject.ViewType.Top:
                                        case Pelvira.Objects.McParametricObject.ViewType.Back:
                                        case Pelvira.Objects.McParametricObject.ViewType.Left:
                                        case Pelvira.Objects.McParametricObject.ViewType.Bottom:
                                            newView = (Pelvira.Objects.McParametricObject.ViewType)propValue;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else
                                {
                                    return false;
                                }

                                // A view equal to m_viewSide returns true with no TryModify and no
                                // note work.
                                if (m_viewSide == newView)
                                {
                                    return true;
                                }

                                if (!TryModify())
                                {
                                    return false;
                                }

                                // The chained assignment stores newView in ViewSide and reports
                                // the enum value.
                                extStoredVal = ViewSide = newView;

                                // Records whether the note type is switched here, because a
                                // switched type is rebuilt while an unchanged one is only
                                // reattached.
                                bool _bNeedToReplaceMarkNote = false;

                                // Outside sync, when a state-dependent mark note type is set, the
                                // view is Right and a linear mark note is in use, the note type
                                // becomes a position note. m_viewSide is read after the ViewSide
                                // assignment above.
                                if (MarkNoteTypeDependOnStateObj != KmObject.KmMarkNoteType.kNone &&
                                    !KmProjAdapter.IsSyncPropsNow &&
                                    m_viewSide == Pelvira.Objects.McParametricObject.ViewType.Right &&
                                    MarkNoteType == KmObject.KmMarkNoteType.kLinearMarkNote)
                                {
                                    MarkNoteType = KmObject.KmMarkNoteType.kPositionNote;
                                    _bNeedToReplaceMarkNote = true;
                                }

                                // DbEntity.Update runs before the note work. The note is touched
                                // only when the entity has a DocumentID and the state-dependent
                                // note type is not kNone.
                                DbEntity.Update();

                                if (!DbEntity.DocumentID.IsNull &&
                                    MarkNoteTypeDependOnStateObj != KmObject.KmMarkNoteType.kNone)
                                {
                                    if (_bNeedToReplaceMarkNote)
                                    {
                                        RebuildMarkNote();
                                    }
                                    else
                                    {
                                        ReattachMarkNote();
                                    }
                                }

                                return true;
                            }
                        case "objInsAlignType":
                            {
                                // Same input rules as the presentation type, but ints are accepted
                                // from 1 to 14. For example, 14 passes and 15 returns false.
                                KmObject.KmAlignmentType newAt = KmObject.KmAlignmentType.kUndef;
                                if (propValue is string)
                                {
                                    newAt = KmObject.StringToAlignType((string)propValue);
                                }
                                else if (propValue is KmObject.KmAlignmentType)
                                {
                                    newAt = (KmObject.KmAlignmentType)propValue;
                                }
                                else if (propValue is int && (int)propValue > 0 && (int)propValue < 15)
                                {
                                    newAt = (KmObject.KmAlignmentType)propValue;
                                }
                                else
                                {
                                    return false;
                                }

                                if (newAt == KmObject.KmAlignmentType.kUndef)
                                {
                                    return false;
                                }

                                if (AlignType == newAt)
                                {
                                    return true;
                                }

                                if (!TryModify())
                                {
                                    return false;
                                }

                                AlignType = newAt;

                                extStoredVal = propValue;
                                return true;
                            }
                        case "prtGeomLength":
                            {
                                double propLenGeom = Convert.ToDouble(propValue);
                                // Lengths above 50000 are refused by FGT before anything is read
                                // or changed. A request of exactly 50000 passes this check.
                                if (Pelvira.Util.FGT(propLenGeom, 50000.0))
                                {
                                    return false;
                                }

                                // The old length is read before anything moves. It is compared
                                // with the request and later used to compute the cutting-length
                                // change.
                                var dScaleFactor_OldLen = GetLengthOfThisInstance(false);

                                if (KmUtil.Equ(dScaleFactor_OldLen, propLenGeom))
                                {
                                    return true;
                                }

                                // Zero or negative lengths are accepted only during the initial
                                // edit.
                                if (Pelvira.Util.FLE(propLenGeom, 0.0) && !m__bInInitialEdit)
                                {
                                    return false;
                                }

                                // This case calls TryModify with true, unlike most cases here.
                                if (!TryModify(true))
                                {
                                    return false;
                                }

                                // From here the length is committed: m_geomLen changes even when
                                // the endpoints cannot be moved below.
                                extStoredVal = propLenGeom;

                                m_geomLen = propLenGeom;

                                // The direction comes from the current endpoints. Without an end
                                // link, the start stays and the end moves; with one, the end stays
                                // and the start moves. For example, start (0,0,0), end (1000,0,0)
                                // and length 1500 give end (1500,0,0), or start (-500,0,0) when
                                // HasAssocAtEnd is set.
                                var vecDir = (m_End_dcs - m_Start_dcs);
                                // Coincident endpoints give no direction. The points and
                                // m__rPreSetedLength then stay as they are, and only m_geomLen and
                                // the steps after this block apply.
                                if (!vecDir.IsZeroLength(KmUtil.Tol))
                                {
                                    vecDir = vecDir.GetNormal();

                                    if (HasAssocAtEnd)
                                    {
                                        m_Start_dcs = m_End_dcs - (vecDir * propLenGeom);
                                    }
                                    else
                                    {
                                        m_End_dcs = m_Start_dcs + (vecDir * propLenGeom);
                                    }

                                    // m__rPreSetedLength follows the new length only for in-place
                                    // objects that are not columns.
                                    if (m__bInPlaceObject && !IsColumn)
                                    {
                                        m__rPreSetedLength = propLenGeom;
                                    }
                                }

                                // Этот вызов надо здесь даже в случае m__bInPlaceObject==true (при формировании новой средствами
                                // ExtendedObject), чтобы учесть длину колонны.
                                if (IsColumn && objThis != null)
                                {
                                    // For a column the end level becomes the start level plus the
                                    // new length. For example, start level 500 and length 3000
                                    // give end level 3500.
                                    objThis.SetEndLevel(objThis.GetStartLevel() + propLenGeom);
                                }

                                // SetCuttingLength gets the change in length, not the length.
                                // Going from 1000 to 1500 passes 500; shortening passes a negative
                                // value.
                                this.SetCuttingLength(propLenGeom - dScaleFactor_OldLen);
                                this.UpdateStdItemsLength_ForDimType(false); // для случая проставления размера
                                return true;
                            }
                        case "prtInvisContourLines":
                            {
                                // Unlike most boolean cases, this one needs a boxed bool. A string
                                // such as "true" is refused, not converted.
                                if (!(propValue is bool))
                                {
                                    return false;
                                }
                                if (this.m_bLinesOfHiddenContour == (bool)propValue)
                                {
                                    return true;
                                }

                                if (!this.TryModify())
                                {
                                    return false;
                                }

                                extStoredVal = (bool)propValue;
                                this.m_bLinesOfHiddenContour = (bool)propValue;
                                return true;
                            }
                        case "prtMainCentralAxes":
                            {
                                bool bMainCentralAxes = Convert.ToBoolean(propValue);

                                // Equal values return true without TryModify.
                                if (m_bMainCentralAxes == bMainCentralAxes)
                                {
                                    return true;
                                }

                                if (!TryModify())
                                {
                                    return false;
                                }

                                extStoredVal = bMainCentralAxes;
                                m_bMainCentralAxes = bMainCentralAxes;

                                // The mark note is reattached only when m_bGeomChanged is set;
                                // otherwise the new flag is only stored.
                                if (m_bGeomChanged)
                                {
                                    ReattachMarkNote();
                                }
                                return true;
                            }
                        case "prtSchemaOffsetS":
                            {
                                rValue = Convert.ToDouble(propValue);

                                // Equality is decided by KmUtil.Equ. An equal value returns true
                                // without TryModify and without writing extStoredVal.
                                if (KmUtil.Equ(m_rSchematicOffsetStart, rValue))
                                {
                                    return true;
                                }

                                if (!TryModify())
                                {
                                    return false;
                                }

                                extStoredVal = rValue;
                                m_rSchematicOffsetStart = rValue;

                                return true;
                            }
                        case "prtSchemaOffsetE":
                            {
                                rValue = Convert.ToDouble(propValue);
                                // Same steps as the start offset, applied to
                                // m_rSchematicOffsetEnd.
                                if (KmUtil.Equ(m_rSchematicOffsetEnd, rValue))
                                {
                                    return true;
                                }

                                if (!TryModify())
                                {
                                    return false;
                                }

                                extStoredVal = rValue;
                                this.m_rSchematicOffsetEnd = rValue;

                                return true;
                            }
                        case "prtSchemaTurnAngle":
                            {
                                // The input goes through AtoR first. The converted value, not the
                                // input, is compared with the field, stored and reported.
                                double newAngleRad = Pelvira.Util.AtoR(Convert.ToDouble(propValue));
                                if (KmUtil.Equ(m_rSchematicProfileTurnAngle, newAngleRad))
                                { 
                                    return true;
                                }

                                if (!TryModify())
                                {
                                    return false;
                                }

                                extStoredVal = newAngleRad;

                                this.m_rSchematicProfileTurnAngle = newAngleRad;
                                return true;
                            }
                        case "objInsMarkContentType":
                            {
                                // Ints are accepted from 1 to 10, so 11 or 0 returns false.
                                // Strings and the enum itself are also taken.
                                KmObject.KmMarkContentType newType = KmObject.KmMarkContentType.kUndef;
                                if (propValue is string)
                                {
                                    newType = KmObject.StringToMarkContentType((string)propValue);
                                }
                                else if (propValue is KmObject.KmMarkContentType)
                                {
                                    newType = (KmObject.KmMarkContentType)propValue;
                                }
                                else if (propValue is int && (int)propValue > 0 && (int)propValue < 11)
                                {
                                    newType = (KmObject.KmMarkContentType)propValue;
                                }
                                else
                                {
                                    return false;
                                }

                                if (MarkContentType == newType)
                                {
                                    return true;
                                }

                                // This case calls TryModify with false. After the type is stored,
                                // change flag 256 is added to DbEntity.
                                if (!TryModify(false))
                                {
                                    return false;
                                }

                                MarkContentType = newType;

                                extStoredVal = propValue;

                                DbEntity.AddChangesFlags(256u);
                                return true;
                            }
                        case "objInsMarkNoteType":
                            {
                                // Ints are accepted from 1 to 4. Other types and out-of-range ints
                                // return false.
                                KmObject.KmMarkNoteType newType = KmObject.KmMarkNoteType.kUndef;
                                if (propValue is string)
                                {
                                    newType = KmObject.StringToMarkNoteType((string)propValue);
                                }
                                else if (propValue is KmObject.KmMarkNoteType)
                                {
                                    newType = (KmObject.KmMarkNoteType)propValue;
                                }
                                else if (propValue is int && (int)propValue > 0 && (int)propValue < 5)
                                {
                                    newType = (KmObject.KmMarkNoteType)propValue;
                                }
                                else
                                {
                                    return false;
                                }

                                // полагаемся, что newType не undefine
                                if (MarkNoteTypeDependOnStateObj == newType)
                                {
                                    // The request is compared with MarkNoteTypeDependOnStateObj,
                                    // not MarkNoteType. A request equal to that value returns true
                                    // with nothing changed.
                                    return true;
                                }

                                if (!TryModify(false))
                                {
                                    return false;
                                }

                                this.MarkNoteType = newType;

                                extStoredVal = propValue;

                                // The note is rebuilt with m_rSpecialMarkParam, but only for
                                // entities that have a DocumentID.
                                if (!DbEntity.DocumentID.IsNull)
                                {
                                    RebuildMarkNote(null, m_rSpecialMarkParam);
                                }

                                return true;
                            }
                        default:
                            {
                                // Reached only when no case above matched. This stage needs the
                                // meta object. A name matched here always returns from inside its
                                // case; an unmatched name falls through to the KmObj stage.
                                if (mo != null)
                                {
                                    switch (sysPropName)
                                    {
                                        case "prtpos":
                                            {
                                                // Position edits need a host group; without one this
                                                // case returns false.
                                                var grp = HostGroup;
                                                if (grp != null)
                                                {
                                                    bool bSetPosValue = false;

                                                    // The text is compared with
                                                    // Resources.Strings.NewMark. That choice decides
                                                    // between assigning a position and creating a new
                                                    // mark.
                                                    string posVal = Convert.ToString(propValue);
                                                    if (posVal != Resources.Strings.NewMark) // проверка на "незнак."
                                                    {
                                                        // A suffix is stripped, and the rest is turned into
                                                        // an object type ID. That ID must exist in the
                                                        // project; otherwise the case returns false with
                                                        // nothing changed.
                                                        posVal = KmMetaObject.RemoveSuffix(mo, posVal);
                                                        var tid = mo.GetObjTypeIDFromPosString(posVal);
                                                        if (!mo.Project.HasObjectTypeByTypeID(tid))
                                                        {
                                                            return false;
                                                        }

                                                        // The instance is registered with
                                                        // KmMain.RegErasedKmObjInst before any rebinding,
                                                        // including on paths that later return false.
                                                        KmMain.RegErasedKmObjInst(this);

                                                        // Looks in the host group for a meta object that
                                                        // already has this position for the instance's
                                                        // object type. Whether one is found decides between
                                                        // rebinding and renaming.
                                                        var mo3 = grp.GetContainingMetaObjectByPositionAndTypeId(posVal, this.ObjTypeID);
                                                        if (mo3 != null)
                                                        {
                                                            if (objThis == null)
                                                            {
                                                                return false;
                                                            }
                                                            // Rebinding needs KmObj. The instance is unbound
                                                            // from its current meta object and retyped to mo3's
                                                            // localized type name before it is bound to mo3.
                                                            KmGenericObjects.UnbindKmObject(mo, objThis);
                                                            if (!this.SetObjType(mo3.LocalizedObjTypeName, true))
                                                            {
                                                                return false;
                                                            }
                                                        }

                                                        if (mo3 == null)
                                                        {
                                                            // With no matching meta object, the current meta
                                                            // object's position is renamed in place. This path
                                                            // returns directly and skips the length-source and
                                                            // change-flag steps below.
                                                            if (!mo.SetPartPosition(posVal))
                                                                return false;
                                                            this.ResetInfoNameCached();

                                                            extStoredVal = posVal;
                                                            return true;
                                                        }
                                                        else
                                                        {
                                                            // On the rebinding path extStoredVal is set only when
                                                            // the binding succeeds.
                                                            if (KmGenericObjects.BindKmObjectInstance(mo3, this, true))
                                                            {
                                                                // After a successful bind, both the old and the new
                                                                // meta object reset their total length, because the
                                                                // instance moved from one to the other.
                                                                this.TryModify();
                                                                mo.ResetTotalLen();
                                                                mo3.ResetTotalLen();

                                                                extStoredVal = posVal;

                                                                this.ResetInfoNameCached();

                                                                bSetPosValue = true;
                                                            }
                                                        }
                                                    }
                                                    else // создание новой марки в конкретном фрагменте
                                                    {
                                                        // TryModify(); первым, чтобы произошли события социализации !!
                                                        this.TryModify();

                                                        // The current meta object resets its total length
                                                        // before SetNewMark runs.
                                                        mo.ResetTotalLen();

                                                        if (KmGenericObjects.SetNewMark(mo, this))
                                                        {
                                                            bSetPosValue = true;
                                                            this.ResetInfoNameCached();

                                                            // для "UseUserLength" (особенность синхронизации метрик для новой марки)
                                                            object _skipThis = propValue; // КОСТЫЛЬ! здесь результат не используется
                                                            // The recursive call reads MetaObject again. It
                                                            // therefore applies useSyncLength = false to
                                                            // whatever meta object the instance is bound to
                                                            // after SetNewMark.
                                                            this._SetPropertyValue("useSyncLength", false, ref _skipThis);
                                                        }
                                                    }

                                                    // Runs only after a rebind or a new mark succeeded.
                                                    // mo still holds the meta object captured before the
                                                    // edit, while _mo is read again and reflects the new
                                                    // binding.
                                                    if (bSetPosValue)
                                                    {
                                                        KmMetaObject _mo = MetaObject;
                                                        // If the old meta object took its length from this
                                                        // instance, that link is cleared. Otherwise, if the
                                                        // new meta object's length source is an instance
                                                        // bound to another meta object, the new meta
                                                        // object's link is cleared.
                                                        if ((mo.IdActualObjInstLengthIsSetFrom == base.ID) ||
                                                            (mo.IdObjInstGetLengthFrom == base.ID))
                                                        {
                                                            mo.SetIdObjInstGetLengthFrom(McObjectId.Null);
                                                        }
                                                        else
                                                        {
                                                            KmObjectInstance _oi = _mo.IdActualObjInstLengthIsSetFrom.GetObjectOfType<KmObjectInstance>();
                                                            if (_oi != null && _oi.MetaObject != _mo)
                                                            {
                                                                _mo.SetIdObjInstGetLengthFrom(McObjectId.Null);
                                                            }
                                                        }

                                                        // Both branches add the same flag. The net rule:
                                                        // flag 256 is added when ShowProfilesPosNum is on,
                                                        // or when it is off and the content type is
                                                        // kPosition or kPosAndDimType. For example, off with
                                                        // kPosition adds it; off with another content type
                                                        // does not.
                                                        if (!grp.ShowProfilesPosNum &&
                                                            (MarkContentType == KmObject.KmMarkContentType.kPosition ||
                                                            MarkContentType == KmObject.KmMarkContentType.kPosAndDimType))
                                                        {
                                                            DbEntity.AddChangesFlags(256u);
                                                        }
                                                        else if (grp.ShowProfilesPosNum)
                                                        {
                                                            DbEntity.AddChangesFlags(256u);
                                                        }
                                                    }

                                                    // False here means the bind or SetNewMark failed,
                                                    // and extStoredVal was not written on this path.
                                                    return bSetPosValue;
                                                }

                                                return false;
                                            }
                                        case "prtmat":
                                        case "prtnumber":
                                        case "prtdsgn":
                                        case "UniqBoE":
                                            {
                                                // These four names are handled by the meta object's
                                                // own SetPropertyValue. On success, extStoredVal is
                                                // overwritten with the raw input, whatever that call
                                                // wrote into it.
                                                if (!mo.SetPropertyValue(sysPropName, propValue, ref extStoredVal))
                                                {
                                                    return false;
                                                }

                                                extStoredVal = propValue;
                                                this.ResetInfoNameCached();

                                                // Only number and material changes also call the
                                                // McEntity TryModify overload with 256.
                                                if (sysPropName == "prtnumber" || sysPropName == "prtmat")
                                                {
                                                    ((McEntity)this).TryModify(256);
                                                }

                                                // Outside the initial edit, UpdateByTemplate runs
                                                // for this instance.
                                                if (!m__bInInitialEdit)
                                                    mo.UpdateByTemplate(this, true);

                                                return true;
                                            }

                                        case "prtstd":
                                            {
                                                string stdName = Convert.ToString(propValue);

                                                // The second argument is false during sync, as in
                                                // the other setters. On success the cached info name
                                                // is reset.
                                                if (!SetStandard(stdName, !KmProjAdapter.IsSyncPropsNow))
                                                {
                                                    return false;
                                                }

                                                extStoredVal = propValue;
                                                ResetInfoNameCached();
                                                
                                                return true;
                                            }
                                        case "m_stndrd":
                                            {
                                                if (!(propValue is string))
                                                {
                                                    return false;
                                                }
                                                // Requires a string; any other type returns false
                                                // before SetStdOfMaterial is called.
                                                if (!SetStdOfMaterial((string)propValue, !KmProjAdapter.IsSyncPropsNow))
                                                {
                                                    return false;
                                                }
                                                // Reports StandardOfMaterial as read after the set,
                                                // not the input string.
                                                extStoredVal = StandardOfMaterial;
                                                return true;
                                            }
                                        case "lengthInBOM":
                                            {
                                                rValue = Convert.ToDouble(propValue);

                                                // Compared with Length by exact ==, not KmUtil.Equ.
                                                // An equal value returns true with nothing written.
                                                if (Length == rValue)
                                                {
                                                    return true;
                                                }

                                                // When the meta object counts linear meters, the
                                                // value goes to SetTotalLength; otherwise it goes to
                                                // SetLength. Both get true as the second argument.
                                                if (mo.IsLinearMeters)
                                                {
                                                    if (!mo.SetTotalLength(rValue, true))
                                                    {
                                                        return false;
                                                    }
                                                }
                                                else
                                                {
                                                    if (!mo.SetLength(rValue, true))
                                                    {
                                                        return false;
                                                    }
                                                }

                                                extStoredVal = propValue;

                                                return true;
                                            }
                                        case "prtDymType":
                                            {
                                                string dtName = Convert.ToString(propValue);

                                                if (!SetDimType(dtName, !KmProjAdapter.IsSyncPropsNow))
                                                {
                                                    return false;
                                                }

                                                extStoredVal = propValue;
                                                ResetInfoNameCached();
                                                
                                                return true;
                                            }
                                        case "isTotalLen":
                                            {
                                                string val = Convert.ToString(propValue);
                                                // Only text equal to
                                                // Resources.Strings.ByRunningMeters turns linear
                                                // meters on. Any other text turns them off.
                                                if (val == Resources.Strings.ByRunningMeters)
                                                {
                                                    mo.IsLinearMeters = true;
                                                }
                                                else
                                                {
                                                    mo.IsLinearMeters = false;
                                                }

                                                // Mass is recomputed through KmObj after the switch.
                                                // This case does not compare with the previous state
                                                // and always reports the input.
                                                objThis.UpdateMass(this);

                                                extStoredVal = propValue;

                                                return true;
                                            }
                                        case "cutLen":
                                            {
                                                // A direct cast, so a non-bool throws and yields
                                                // false. An equal value returns true without
                                                // TryModify.
                                                bool nl = (bool)propValue;
                                                if (nl == m_isCutLength)
                                                { return true; }
                                                TryModify();
                                                m_isCutLength = nl;

                                                extStoredVal = propValue;

                                                return true;
                                            }
                                        case "totalLen":
                                            {
                                                rValue = Convert.ToDouble(propValue);

                                                // SetLenLinearMeters decides whether the value is
                                                // accepted. A refusal leaves extStoredVal as it was.
                                                if (!SetLenLinearMeters(rValue))
                                                {
                                                    return false;
                                                }

                                                extStoredVal = propValue;

                                                return true;
                                            }
                                        case "useSyncLength":
                                            {
                                                bool val = Convert.ToBoolean(propValue);
                                                if (!mo.SetUseSyncLength(val, this)) // полагаемся, что этот вызов включает в себя TryModify()
                                                {
                                                    return false;
                                                }

                                                extStoredVal = propValue;

                                                // Turning synchronization on outside sync also runs
                                                // UpdateByTemplate for this instance. Turning it off
                                                // only stores the flag.
                                                if (val && !KmProjAdapter.IsSyncPropsNow)
                                                {
                                                    mo.UpdateByTemplate(this, true);
                                                }
                                                return true;
                                            }
                                    }
                                }

                                // Reached by names the meta object stage did not match, or when
                                // there is no meta object. These cases need KmObj. Unmatched names
                                // go on to the schematic parameters.
                                if (objThis != null)
                                {
                                    switch (sysPropName)
                                    {
                                        case "BtmLevel":
                                            {
                                                rValue = Convert.ToDouble(propValue);
                                                var dStart = objThis.GetStartLevel();

                                                // Order matters: a non-column returns false before
                                                // SetStartLevel is called, so its level is never
                                                // changed here.
                                                if (!IsColumn || !objThis.SetStartLevel(rValue))
                                                {
                                                    return false;
                                                }

                                                // The start moves along the start-to-end axis by the
                                                // level change. For example, bottom level 0 to 200
                                                // gives dStart - rValue = -200, so the start moves
                                                // 200 toward the end and the piece gets 200 shorter.
                                                var vViewDir = this.GetEnd() - this.GetStart();
                                                vViewDir = vViewDir.GetNormal();
                                                var ptNewStart = this.GetStart();
                                                ptNewStart -= vViewDir * (dStart - rValue);

                                                this.SetStart(ptNewStart, true, true);
                                                // The cutting length gets the full start-to-end
                                                // distance here, not a difference as in
                                                // prtGeomLength.
                                                this.SetCuttingLength(GetStart().DistanceTo(GetEnd()));

                                                // TryModify runs after the point has already moved,
                                                // and its result is not checked.
                                                this.TryModify();

                                                // The length is measured again from the moved points
                                                // and stored in m_geomLen. The end level is then set
                                                // from the new start level, so top minus bottom
                                                // equals that length.
                                                var dNewCalcLength = this.GetStart().DistanceTo(GetEnd());
                                                m_geomLen = dNewCalcLength;
                                                if (m__bInPlaceObject)
                                                {
                                                    m__rPreSetedLength = m_geomLen;
                                                }

                                                objThis.SetEndLevel(objThis.GetStartLevel() + dNewCalcLength);

                                                // SetLengthForSyncMO gets the length
                                                // GetLengthOfThisInstance reports after the move.
                                                this.SetLengthForSyncMO(GetLengthOfThisInstance(false));

                                                extStoredVal = propValue;

                                                return true;
                                            }
                                        case "TopLevel":
                                            {
                                                rValue = Convert.ToDouble(propValue);
                                                // The same 50000 ceiling as prtGeomLength, checked
                                                // before the level changes.
                                                if (Pelvira.Util.FGT(rValue, 50000.0))
                                                {
                                                    return false;
                                                }

                                                var dOldEnd = objThis.GetEndLevel();
                                                if (!IsColumn || !objThis.SetEndLevel(rValue))
                                                {
                                                    return false;
                                                }

                                                // The length is read from KmObj's levels after the
                                                // set. It goes through the prtGeomLength case, which
                                                // refuses values above 50000 and, outside the
                                                // initial edit, zero or negative ones.
                                                var vdCalclen = objThis.GetEndLevel() - objThis.GetStartLevel();

                                                object tmp = null;
                                                // Top 3000 with bottom 0 gives length 3000. A
                                                // rejected length restores the previous top level.
                                                if (!this._SetPropertyValue("prtGeomLength", vdCalclen, ref tmp))
                                                {
                                                    objThis.SetEndLevel(dOldEnd);
                                                    return false;
                                                }

                                                extStoredVal = propValue;

                                                return true;
                                            }
                                        case "IncludeInCalc":
                                            {
                                                bool bSet = Convert.ToBoolean(propValue);
                                                // Applied without comparing with the current state;
                                                // the converted bool is reported.
                                                SetIncludeInSpecification(bSet);

                                                extStoredVal = bSet;
                                                return true;
                                            }
                                        case "Rotation":
                                            {
                                                var dRot = Convert.ToDouble(propValue);
                                                // SetCorrRotAng decides whether the angle is
                                                // accepted; a refusal returns false.
                                                if (!SetCorrRotAng(dRot))
                                                {
                                                    return false;
                                                }

                                                // Reports CorrRotAng read back and converted with
                                                // RtoA, so the stored value, not the input, is
                                                // returned.
                                                extStoredVal = Pelvira.Util.RtoA(CorrRotAng);
                                                return true;
                                            }
                                        default:
                                            break;
                                    }
                                }

                                // Which names count as schematic parameters depends on
                                // SectionType. A name valid for one section type falls through to
                                // the cutting service under another.
                                if (KmObject.GetSchematicParamSysNames(SectionType).Contains(sysPropName))
                                {
                                    rValue = Convert.ToDouble(propValue);

                                    if (KmUtil.Equ(GetSchematicProfileParam(sysPropName), rValue))
                                    {
                                        return true;
                                    }

                                    // Values at or below zero, judged with KmUtil.dTol, are
                                    // refused before TryModify.
                                    if (Pelvira.Util.FLE(rValue, 0.0, KmUtil.dTol))
                                    {
                                        return false;
                                    }

                                    if (!TryModify())
                                    {
                                        return false;
                                    }

                                    // The instance keeps its own copy in m_mapSchematicParams
                                    // before the meta object is asked. If the meta object refuses,
                                    // the local value stays, extStoredVal is not written, and the
                                    // case still returns true.
                                    m_mapSchematicParams[sysPropName] = rValue;

                                    if (mo.SetSchematicProfileParam(sysPropName, rValue))
                                    {
                                        mo.UpdateObjects();
                                        extStoredVal = rValue;
                                    }

                                    return true;
                                }

                                // The last stage. The cutting service gets the unsplit name. A
                                // null result means it did not handle the name, so the method goes
                                // on to return false.
                                if (m_3dCuttingService != null)
                                {
                                    var vSuccess = CuttingService.SetPropertyValue(sysPropName_arg, propValue, ref extStoredVal);
                                    if (vSuccess != null)
                                    {
                                        return (bool)vSuccess; // успех или провал
                                    }
                                }

                                return false; // такое свойство не устанавливается по-умолчанию: неизвестное свойство
                            }
                    }
                }
            }
            catch
            {
                // блок защиты
            }

            // Reached when the number split from the name is not negative, or after an exception
            // in the dispatch that the catch above swallowed.
            return false;
        }
    }
}
