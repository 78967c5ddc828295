/*
 * Applies named property edits to a plate instance and keeps the data that depends on them in
 * step: the area and mass markers, the hatch gradient name, and the mark note drawn beside the
 * plate. _SetPropertyValue is the entry point. Each known name either writes a field, hands the
 * value to a setter or to the owning metaplate, or refuses it. KmProjAdapter.IsSyncPropsNow splits
 * the behaviour: some properties are accepted only during a sync pass, and others skip
 * UpdateAllInstances while one runs. A change of mark note type ends in RebuildMarkNote, which
 * erases the old note, creates or clones a new one, links the two by reactors and fills the note
 * text through SetMarkNoteContent.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using Cursors = System.Windows.Input.Cursors;
using DispatcherOperation = System.Windows.Threading.DispatcherOperation;
using DynamicProperty = System.Windows.DependencyProperty;



using Pelvira;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Runtime;
using Pelvira.DataServices;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase;
using Pelvira.Mc3D;
using Pelvira.Services;



namespace McKM
{
    public partial class KmPlateInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IAreaObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
    {
        /// <summary>
        /// Change flag passed to DbEntity.AddChangesFlags and TryModify when an edit must mark the
        /// database entity as changed. Several cases below add it before they know whether the edit
        /// will succeed.
        /// </summary>
        const uint c_dbModifiedChanges = 256u;

        /// <summary>
        /// Applies one named property value and reports whether it was accepted. True means the
        /// value is now in effect, and this includes the case where it already matched and nothing
        /// was touched. False means the value had the wrong kind, was refused in the current mode,
        /// or the name is unknown. extStoredVal is written only on a real change. It receives what
        /// the caller should keep as the stored value, which is sometimes the field read back
        /// (TypeDimension, Material, Length) rather than the raw input.
        /// </summary>
        bool _SetPropertyValue(string propName, object value, ref object extStoredVal)
        {
            // An unusable project refuses every property before the name is looked at.
            if (!IsProjectOk)
            {
                return false;
            }
            if (propName == null)
            {
                return false;
            }
            switch (propName)
            {
                // this block in primary
                case "fillType":
                    {
                        FillingType fType = KmPlate.StringToPlateFillType((string)value);
                        // An equal fill type returns true at once, so TryModify and
                        // UpdateAllInstances run only on a real change. Most cases below follow
                        // the same early-exit pattern.
                        if (m_fillingType == fType)
                        {
                            return true;
                        }
                        // TryModify is called before the field is written. UpdateAllInstances is
                        // skipped while KmProjAdapter.IsSyncPropsNow is set, so during a sync pass
                        // only this instance changes.
                        TryModify(true);
                        m_fillingType = fType;
                        extStoredVal = value;
                        if (!KmProjAdapter.IsSyncPropsNow)
                        {
                            UpdateAllInstances();
                        }

                        return true;
                    }

                case "typeGradientFill":
                    {
                        var gradType = KmPlate.StringToPlateGradientType((string)value);

                        if (m_gradientType == gradType)
                        {
                            return true;
                        }
                        TryModify(true);
                        m_gradientType = gradType;

                        // The hatch geometry holds the gradient by name, so the enum goes through
                        // GetGradientName. For example, Linear becomes "LINEAR", and any type
                        // without its own branch becomes "SPHERICAL".
                        string strName = GetGradientName(gradType);
                        m_hatchSettings.HatchGeom.GradientName = strName;

                        extStoredVal = value;
                        if (!KmProjAdapter.IsSyncPropsNow)
                        {
                            UpdateAllInstances();
                        }

                        return true;
                    }

                case "color1":
                    {
                        // The three colour cases accept only a boxed Color and refuse any other
                        // type without casting. They differ only in which hatch colour they write:
                        // gradient colour 1, gradient colour 2 or the background colour.
                        if (!(value is Color))
                        {
                            return false;
                        }
                        var c = (Color)value;
                        if (m_hatchSettings.HatchGeom.GradientColor1 == c)
                        {
                            return true;
                        }
                        TryModify(true);
                        m_hatchSettings.HatchGeom.GradientColor1 = c;
                        extStoredVal = value;
                        if (!KmProjAdapter.IsSyncPropsNow)
                        {
                            UpdateAllInstances();
                        }
                        return true;
                    }

                case "color2":
                    {
                        if (!(value is Color))
                        {
                            return false;
                        }
                        var c = (Color)value;
                        if (m_hatchSettings.HatchGeom.GradientColor2 == c)
                        {
                            return true;
                        }
                        TryModify(true);
                        m_hatchSettings.HatchGeom.GradientColor2 = c;
                        extStoredVal = value;
                        if (!KmProjAdapter.IsSyncPropsNow)
                        {
                            UpdateAllInstances();
                        }
                        return true;
                    }

                case "backClr":
                    {
                        if (!(value is Color))
                        {
                            return false;
                        }
                        var c = (Color)value;
                        if (m_hatchSettings.HatchGeom.BackgroundColor == c)
                        {
                            return true;
                        }
                        TryModify(true);
                        m_hatchSettings.HatchGeom.BackgroundColor = c;
                        extStoredVal = value;
                        if (!KmProjAdapter.IsSyncPropsNow)
                        {
                            UpdateAllInstances();
                        }
                        return true;
                    }

                case "hatchProp":
                    {
                        string hatch_StyleAndPropNames = (string)value;
                        // The string carries hatch style and property names. SetHatchSettings does
                        // all the parsing and applying, so this case only records the value once
                        // that call succeeds.
                        var setSucceded = SetHatchSettings(hatch_StyleAndPropNames);
                        if (!setSucceded)
                        {
                            return false;
                        }
                        extStoredVal = value;
                        return true;
                    }

                case "prtMainCentralAxes":
                    {
                        // Convert.ToBoolean accepts bools, numbers and "True"/"False" strings. The
                        // comparison reads the backing field m_bMainCentralAxes, while the write
                        // goes through the MainCentralAxes property.
                        var bVal = Convert.ToBoolean(value);
                        if (m_bMainCentralAxes == bVal)
                        {
                            return true;
                        }
                        extStoredVal = bVal;
                        MainCentralAxes = bVal;
                        return true;
                    }
                case "_plateSyncProp":
                    {
                        // There is no equality check and no TryModify here: the sync value is
                        // written in every mode.
                        var val = Convert.ToInt32(value);
                        m__iPropSyncVal = val;
                        extStoredVal = val;
                        return true;
                    }

                case "stduid":
                    {
                        // An equal UID is accepted in any mode. A different UID is accepted only
                        // during a sync pass and is written directly to StdPartUID.
                        var ulongVal = Convert.ToInt64(value);
                        if (ulongVal == StdPartUID)
                        {
                            return true;
                        }

                        //Only by sync pannel
                        if (!KmProjAdapter.IsSyncPropsNow)
                        {
                            return false;
                        }

                        StdPartUID = ulongVal;
                        extStoredVal = ulongVal;
                        return true;
                    }

                case "plateStdStandard":
                    {
                        if (!(value is string))
                        {
                            return false;
                        }
                        // During a sync pass the standard is only echoed into extStoredVal.
                        // GetStdStandard and SetStdStandard are not called, so the plate's own
                        // standard stays as it is.
                        if (KmProjAdapter.IsSyncPropsNow)
                        {
                            extStoredVal = value;
                            return true;
                        }
                        var std = value.ToString();
                        var myStd = GetStdStandard();
                        if (std == myStd)
                        {
                            return true;
                        }
                        if (SetStdStandard(std, true))
                        {
                            extStoredVal = std;
                            return true;
                        }
                        return false;
                    }

                case "plateTypeDim":
                    {
                        if (!(value is string))
                        {
                            return false;
                        }
                        if (TypeDimension == ((string)value))
                        {
                            return true;
                        }

                        // During a sync pass only TypeDimension is set. Otherwise Initialize
                        // reloads the plate from the current standard part UID with the new type
                        // dimension, and a failed reload refuses the value. On both paths
                        // extStoredVal takes TypeDimension as read back.
                        if (KmProjAdapter.IsSyncPropsNow)
                        {
                            //после локального изменения значения в aux-pannel-е пользовательское свойство будет неактуально
                            //но мы об этом скажем при его следующем запросе.
                            //поэтому если сейчас sync-процедура,
                            //то просто берем значения от aux-props и все
                            //к составам/использование не обращаемся
                            TypeDimension = ((string)value);
                        }
                        else if (!Initialize(this.m_uidStdPart, (string)value, true))
                        {
                            return false;
                        }
                        extStoredVal = TypeDimension;
                        return true;
                    }

                case "plateMaterial":
                    {
                        if (!(value is string))
                        {
                            return false;
                        }
                        if (Material == ((string)value))
                        {
                            return true;
                        }
                        // The change flag is added before _SetMaterial runs, so it is added
                        // whether or not the material is then accepted. The second argument is
                        // true only outside a sync pass.
                        DbEntity.AddChangesFlags(c_dbModifiedChanges);

                        if (!_SetMaterial((string)value, !KmProjAdapter.IsSyncPropsNow))
                        {
                            return false;
                        }
                        extStoredVal = Material;
                        return true;
                    }

                case "plateArea":
                    {
                        // Area, mass and density can be written only inside a sync pass. Outside
                        // one, these three cases return false. Equality is tested with KmUtil.Equ,
                        // not with an exact comparison.
                        if (!KmProjAdapter.IsSyncPropsNow)
                        {
                            return false;
                        }
                        double myValue = Convert.ToDouble(value);
                        double curValue = Area;
                        if (KmUtil.Equ(myValue, curValue))
                        {
                            return true;
                        }
                        Area = myValue;
                        extStoredVal = myValue;
                        return true;
                    }
                case "plateMass":
                    {
                        if (!KmProjAdapter.IsSyncPropsNow)
                        {
                            return false;
                        }
                        double myValue = Convert.ToDouble(value);
                        double curValue = Mass;
                        if (KmUtil.Equ(myValue, curValue))
                        {
                            return true;
                        }
                        Mass = myValue;
                        extStoredVal = myValue;
                        return true;
                    }
                case "plateDensity":
                    {
                        if (!KmProjAdapter.IsSyncPropsNow)
                        {
                            return false;
                        }
                        double myValue = Convert.ToDouble(value);
                        double curValue = DensityOfMaterial;
                        if (KmUtil.Equ(myValue, curValue))
                        {
                            return true;
                        }
                        DensityOfMaterial = myValue;
                        extStoredVal = myValue;
                        return true;
                    }
                case "plateLength":
                    {
                        // Length, width and thickness are checked by their setters, which get "not
                        // syncing" as their last argument. extStoredVal takes the property as read
                        // back after the call, not the raw input.
                        double myValue = Convert.ToDouble(value);
                        if (!SetLength(myValue, !KmProjAdapter.IsSyncPropsNow))
                        {
                            return false;
                        }
                        extStoredVal = Length;
                        return true;
                    }

                case "plateWidth":
                    {
                        double myValue = Convert.ToDouble(value);
                        if (!SetWidth(myValue, !KmProjAdapter.IsSyncPropsNow))
                        {
                            return false;
                        }
                        extStoredVal = Width;
                        return true;
                    }

                case "plateThickness":
                    {
                        double myValue = Convert.ToDouble(value);
                        // The thickness setter also gets a fixed true as its second argument,
                        // which the length and width setters do not take.
                        if (!SetThickness(myValue, true, !KmProjAdapter.IsSyncPropsNow))
                        {
                            return false;
                        }
                        extStoredVal = Thickness;
                        return true;
                    }

                case "rad":
                    {
                        // There is no equality check here, so every radius goes through TryModify,
                        // and a failed TryModify refuses it. A radius equal to 0 under KmUtil.Equ
                        // clears m_userRadiusChanged and any other value sets it. For example, 0
                        // gives false and 12.5 gives true.
                        double myValue = Convert.ToDouble(value);
                        if (!TryModify(true))
                        {
                            return false;
                        }
                        if (KmUtil.Equ(myValue, 0))
                        {
                            m_userRadiusChanged = false;
                        }
                        else
                        {
                            m_userRadiusChanged = true;
                        }
                        m_dRadius = myValue;
                        extStoredVal = myValue;
                        return true;
                    }
                case "lineOnProj":
                    {
                        // Only a boxed bool is accepted. Unlike prtMainCentralAxes, there is no
                        // conversion and no equality check.
                        if (!(value is bool))
                        {
                            return false;
                        }
                        ShowGeomLineOnProjection = (bool)value;
                        extStoredVal = (bool)value;
                        return true;
                    }
                case "geom":
                    {
                        // Geometry given as a string is accepted only during a sync pass, so the
                        // second argument to _SetGeomContourFromString is false whenever this call
                        // is reached.
                        if (!KmProjAdapter.IsSyncPropsNow)
                        {
                            return false;
                        }

                        string myStringGeometry = value.ToString();
                        if (!_SetGeomContourFromString(myStringGeometry, !KmProjAdapter.IsSyncPropsNow))
                        {
                            return false;
                        }
                        extStoredVal = myStringGeometry;
                        return true;
                    }

                case "plateInSpec":
                    {
                        bool bVal = Convert.ToBoolean(value);
                        if (IncludeInSpecification == bVal)
                        {
                            return true;
                        }
                        // extStoredVal takes IncludeInSpecification as read back after
                        // SetIncludeInSpecification.
                        SetIncludeInSpecification(bVal);
                        extStoredVal = IncludeInSpecification;
                        return true;
                    }

                case "sclnum":
                    {
                        if (!KmProjAdapter.IsSyncPropsNow)
                        {
                            return false;
                        }
                        int scriptListNumber = Convert.ToInt32(value);
                        ScriptListNumber = scriptListNumber;
                        extStoredVal = scriptListNumber;
                        return true;
                    }

                case "plateView":
                    {
                        // The edit has two steps: _sPropValToViewSide converts the value, then
                        // _SetViewSide applies it. A failure in either step refuses the value, and
                        // extStoredVal takes ViewSide as read back.
                        if (!_sPropValToViewSide(value, out KmPlate.OrientationType orientType))
                        {
                            return false;
                        }
                        if (!_SetViewSide(orientType))
                        {
                            return false;
                        }

                        extStoredVal = this.ViewSide;
                        return true;
                    }

                case "plateCntTyp":
                    {
                        if (!_sPropValToViewCntType(value, out KmPlate.ContourType cntType))
                        {
                            return false;
                        }

                        // Unlike plateView, extStoredVal keeps the raw input here rather than the
                        // converted contour type.
                        if (!_SetContourType(cntType, !KmProjAdapter.IsSyncPropsNow))
                        {
                            return false;
                        }

                        extStoredVal = value;
                        return true;
                    }

                case "objInsAlignType":
                    {
                        // Accepts a string, the enum itself, or an int from 1 to 14 inclusive. An
                        // int such as 0 or 15, or any other type, is refused. A string is not
                        // range-checked, so whatever StringToAlignType returns is used.
                        KmObject.KmAlignmentType alignType = KmObject.KmAlignmentType.kUndef;

                        if (value is string)
                        {
                            alignType = KmObject.StringToAlignType((string)value);
                        }
                        else if (value is KmObject.KmAlignmentType)
                        {
                            alignType = (KmObject.KmAlignmentType)value;
                        }
                        else if (value is int && (int)value > 0 && (int)value < 15)
                        {
                            alignType = (KmObject.KmAlignmentType)(int)value;
                        }
                        else
                        {
                            return false;
                        }

                        if (this.AlignType == alignType)
                        {
                            return true;
                        }

                        this.AlignType = alignType; //Изменение не требует пересборки объекта
                        extStoredVal = value;

                        return true;
                    }

                // Both names lead to the same designation update. The result of SetDesignation is
                // not checked, so any string that differs from the current Designation is reported
                // as accepted.
                case "plateDesignation":
                case "plDes": //Работа разорвана для списка деталей и редактора обозначений
                    {
                        if (!(value is string))
                        {
                            return false;
                        }

                        if (Designation == ((string)value))
                        {
                            return true;
                        }

                        SetDesignation((string)value, !KmProjAdapter.IsSyncPropsNow);

                        extStoredVal = value;
                        return true;
                    }
                case "plateName":
                    {
                        if (!(value is string))
                        {
                            return false;
                        }

                        if (Name == ((string)value))
                        {
                            return true;
                        }

                        // As with the designation, the result of SetName is not checked, and the
                        // second argument is true only outside a sync pass.
                        SetName((string)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;

                        return true;
                    }
                case "plateMarkNoteType":
                    {
                        // Same conversion rules as the alignment type, but an int must lie from 1
                        // to 4 inclusive. For example, 5 is refused.
                        KmObject.KmMarkNoteType noteType = KmObject.KmMarkNoteType.kUndef;

                        if (value is string)
                        {
                            noteType = KmObject.StringToMarkNoteType((string)value);
                        }
                        else if (value is KmObject.KmMarkNoteType)
                        {
                            noteType = (KmObject.KmMarkNoteType)value;
                        }
                        else if (value is int && (int)value > 0 && (int)value < 5)
                        {
                            noteType = (KmObject.KmMarkNoteType)(int)value;
                        }
                        else
                        {
                            return false;
                        }

                        // The early-exit test reads MarkNoteTypeDependOnStateObj, while the write
                        // goes to MarkNoteType and extStoredVal reads MarkNoteType back.
                        if (this.MarkNoteTypeDependOnStateObj == noteType)
                        {
                            return true;
                        }

                        this.MarkNoteType = noteType;
                        extStoredVal = this.MarkNoteType;

                        // The note is rebuilt only when the entity belongs to a document, that is,
                        // when DocumentID is not null. RebuildMarkNote erases the old note and
                        // creates one of the new kind.
                        if (!this.DbEntity.DocumentID.IsNull)
                        {
                            this.RebuildMarkNote();
                        }

                        return true;
                    }

                case "plateMarkContentType":
                    {
                        // An int must lie from 1 to 10 inclusive. Unlike a note type change, a
                        // content type change does not rebuild the note. It only adds the change
                        // flag when the entity is in a document.
                        KmObject.KmMarkContentType contentType = KmObject.KmMarkContentType.kUndef;

                        if (value is string)
                        {
                            contentType = KmObject.StringToMarkContentType((string)value);
                        }
                        else if (value is KmObject.KmMarkContentType)
                        {
                            contentType = (KmObject.KmMarkContentType)value;
                        }
                        else if (value is int && (int)value > 0 && (int)value < 11)
                        {
                            contentType = (KmObject.KmMarkContentType)(int)value;
                        }
                        else
                        {
                            return false;
                        }

                        if (this.MarkContentType == contentType)
                        {
                            return true;
                        }

                        this.MarkContentType = contentType;
                        extStoredVal = this.MarkContentType;

                        if (!this.DbEntity.DocumentID.IsNull)
                        {
                            this.DbEntity.AddChangesFlags(c_dbModifiedChanges);
                        }

                        return true;
                    }

                default:
                    {
                        // Names not handled above go first to the 3D cutting service. A null
                        // result means the service does not own the name. A true or false result
                        // is returned as it is, and the metaplate cases are then skipped.
                        bool? done = m_3dCuttingService.SetPropertyValue(propName, value, ref extStoredVal);
                        if (done.HasValue)
                            return done.Value;
                        KmMetaPlate metaPlate = this.MetaPlate;
                        // The names below are honoured only while the plate is linked to a
                        // metaplate. Without one, the switch is skipped and the method returns
                        // false.
                        if (metaPlate != null) //РАсширение
                        {
                            switch (propName)
                            {
                                case "prtpos":
                                    {
                                        // Without a host group, the break leads to the final
                                        // return false.
                                        var hostGroup = this.HostGroup;
                                        if (hostGroup == null)
                                        {
                                            break;
                                        }

                                        DbEntity.AddChangesFlags(c_dbModifiedChanges);
                                        string newVal = Convert.ToString(value);
                                        KmProject theProject;
                                        // A value equal to McKM.Resources.Strings.NewMark skips
                                        // all checks and goes to the two lines after this block:
                                        // TryModify, then KmGenericObjects.SetNewMark on the
                                        // current metaplate, whose result is returned.
                                        if (newVal != McKM.Resources.Strings.NewMark)
                                        {
                                            // Any other position first has its suffix removed.
                                            // When ShowPlatePrefix is set, the type id read from
                                            // the position must exist in the project; otherwise,
                                            // or when there is no project, the value is refused.
                                            newVal = KmMetaObject.RemoveSuffix(metaPlate, newVal);
                                            if (this.ShowPlatePrefix)
                                            {
                                                theProject = metaPlate.Project;
                                                if (theProject == null)
                                                {
                                                    return false;
                                                }
                                                string objTypeId = KmMetaObject.sGetObjTypeIDFromPosString(newVal, theProject);

                                                if (!theProject.HasObjectTypeByTypeID(objTypeId))
                                                {
                                                    return false;
                                                }

                                                // For the standard part whose UID equals
                                                // _sPlateUID_GOST_8568_77, the corrugation type is
                                                // cleared once a prefixed position is accepted.
                                                if (_sPlateUID_GOST_8568_77 == m_uidStdPart)
                                                {
                                                    m_strCorrugationType = string.Empty;
                                                }
                                            }

                                            // The instance is passed to KmMain.RegErasedKmObjInst
                                            // before it is rebound. The host group then looks up a
                                            // metaplate that matches both the new position and
                                            // this instance's ObjTypeID.
                                            KmMain.RegErasedKmObjInst(this);
                                            //ПОЛУЧАЕМ METAPLATE ПО ТИПУ
                                            //И Устанавливаем типу
                                            KmMetaPlate newMetaplate = hostGroup.GetContainingMetaPlateByPositionAndTypeId(newVal, this.ObjTypeID);

                                            if (newMetaplate == null)//Если не удалось получить metaplate, нет группы в списке
                                            {
                                                //то сказать деталям, что у них новая позиция
                                                metaPlate.SetPartPosition(newVal);
                                                // On this path the current metaplate takes the new
                                                // position through SetPartPosition, yet the call
                                                // still returns false and extStoredVal is left
                                                // unchanged.
                                                return false;
                                            }
                                            // The rotation is reset against the target metaplate
                                            // before binding. If the target's contour type
                                            // differs, the plate's axes are first brought to the
                                            // world axes. After a successful bind, DbEntity.Update
                                            // runs and extStoredVal takes the position with its
                                            // suffix removed.
                                            _AutoResetTfmRotation(newMetaplate);
                                            bool bBinded = KmGenericObjects.BindKmObjectInstance(newMetaplate, this, true);

                                            if (!bBinded)
                                            {
                                                return false;
                                            }
                                            DbEntity.Update();
                                            extStoredVal = newVal;
                                            return true;
                                        }

                                        //Назначить моему метаплейту новую позицию
                                        TryModify(true);
                                        return KmGenericObjects.SetNewMark(metaPlate, this);
                                    }

                                case "plateMStandard":
                                    {
                                        // Only a string is accepted. extStoredVal reads the
                                        // metaplate's StandardOfMaterial after the set, not the
                                        // input.
                                        if (!(value is string))
                                        {
                                            return false;
                                        }

                                        if (!this._SetStdOfMaterial((string)value, !KmProjAdapter.IsSyncPropsNow))
                                        {
                                            return false;
                                        }

                                        extStoredVal = metaPlate.StandardOfMaterial;
                                        return true;
                                    }

                                case "objType":
                                    {
                                        // objType adds the change flag and then hands the edit to
                                        // the metaplate. accountAsType below hands it over without
                                        // adding the flag.
                                        DbEntity.AddChangesFlags(c_dbModifiedChanges);
                                        return metaPlate._SetPropertyValue(propName, value, ref extStoredVal);
                                    }

                                case "accountAsType":
                                    {
                                        return metaPlate._SetPropertyValue(propName, value, ref extStoredVal);
                                    }

                                case "unitsMeas":
                                    {
                                        // unitsMeas casts value straight to string and stores the
                                        // raw value once SetUnitsMeasure accepts it.
                                        if (!metaPlate.SetUnitsMeasure((string)value))
                                        {
                                            return false;
                                        }
                                        extStoredVal = value;
                                        return true;
                                    }
                            }//end switch
                        }
                        break;
                    }
            }
            // Reached through the break in the default case: the name is unknown, there is no
            // metaplate, or prtpos has no host group.
            return false;
        }

        /// <summary>
        /// Compares this plate's contour type with the plateCntTyp property of the metaplate it is
        /// about to join. If they differ, it transforms the entity so that its coordinate system
        /// keeps its origin but takes the world X, Y and Z axes. The applied matrix first undoes
        /// the current placement through mCs.Inverse(), then places the plate by matReset at the
        /// old origin. A missing property, a value that cannot be converted or an equal type leaves
        /// the plate untouched.
        /// </summary>
        void _AutoResetTfmRotation(KmMetaPlate newMetaplate)
        {
            var vCurValue = this.ContourType;
            var prop_cntTypr = newMetaplate.GetProperty("plateCntTyp");
            if (prop_cntTypr == null)
            {
                return;
            }
            var newValue = prop_cntTypr.GetValue();
            if (!_sPropValToViewCntType(newValue, out var newContourType))
            {
                return;
            }
            if (newContourType == vCurValue)
            {
                return;
            }

            this.GetECS(out Matrix3d mCs);
            Point3d origin = default;
            Vector3d vAxisX = default, vAxisY = default, vAxisZ = default;
            mCs.GetCoordinateSystem(ref origin, ref vAxisX, ref vAxisY, ref vAxisZ);
            TryModify(true);
            Matrix3d matReset = Matrix3d.SetCoordinateSystem(origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
            DbEntity.Transform(mCs.Inverse().PreMultiplyBy(matReset));
        }

        static bool _sPropValToViewSide(object value, out KmPlate.OrientationType viewType)
        {
            // Front is the default. Strings and enum values are always taken. An int is used only
            // if it lies from Front to Left in enum order; otherwise Front stays and true is still
            // returned. Any other type returns false.
            viewType = KmPlate.OrientationType.Front;
            if (value is string)
            {
                viewType = KmPlate.StringToPlateViewType((string)value);
            }
            else if (value is KmPlate.OrientationType)
            {
                viewType = (KmPlate.OrientationType)value;
            }
            else if (value is int)
            {
                var asInt = (KmPlate.OrientationType)(int)value;
                if (asInt >= KmPlate.OrientationType.Front && asInt <=KmPlate.OrientationType.Left)
                {
                    viewType = (KmPlate.OrientationType)(int)value;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        static bool _sPropValToViewCntType(object value, out KmPlate.ContourType cntType)
        {
            // Custom is the default. An int is used only when it equals Rect or Curved; any other
            // int keeps Custom and still returns true. Types other than string, enum or int return
            // false.
            cntType = KmPlate.ContourType.Custom;
            if (value is string)
            {
                cntType = KmPlate.StringToPlateCntType((string)value);
            }
            else if (value is KmPlate.ContourType)
            {
                cntType = (KmPlate.ContourType)value;
            }
            else if (value is int)
            {
                var asInt = (KmPlate.ContourType)(int)value;
                if (asInt == KmPlate.ContourType.Rect || asInt == KmPlate.ContourType.Curved)
                {
                    cntType = (KmPlate.ContourType)(int)value;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        //Removes any value stored in the Area property
        void ResetArea()
        {
            // -1.0 is the marker for a value that must be worked out again. The guard skips
            // TryModify when Util.FLT reports the stored area below 0.0, so a repeated reset does
            // not mark the object modified again.
            if (!Util.FLT(m_rArea, 0.0))
            {
                TryModify(false);
                m_rArea = -1.0; // means define need
            }
        }

        //Removes any value stored in the Mass property
        public void ResetMass()
        {
            // Same marker and guard as ResetArea, applied to the stored mass.
            if (!Util.FLT(m_rMass, 0.0))
            {
                TryModify(false);
                m_rMass = -1.0; // means define need
            }
        }

        /// <summary>
        /// Returns the full surface area of the plate in square metres: both faces plus the edge
        /// band. For example, a rectangular contour of 1000 × 500 with thickness 10 and no holes
        /// gives 0.5 m² per face and a 3.0 m perimeter, so the result is 0.5 × 2 + 3.0 × 0.01 =
        /// 1.03.
        /// </summary>
        public double GetPlateArea()
        {
            var contourFromLoops = this.Loops_xy;
            double contourArea;
            // For a curved plate the face area is taken as Length × Width instead of the XY loop
            // area. Holes from Loops_xy are still subtracted from it in the loop below.
            if (ContourType == KmPlate.ContourType.Curved)
            {
                contourArea = Length * Width;
            }
            else
            {
                contourArea = contourFromLoops.External.GetArea();
            }

            foreach (var internalRect in contourFromLoops.Internal)
            {
                var innerRect = internalRect.GetArea();
                contourArea = contourArea - innerRect;
            }

            //мм2 => м2
            contourArea = contourArea / Math.Pow(1000, 2);

            // The edge band always uses the rectangle perimeter built from Length and Width,
            // whatever the contour type. Both the perimeter and the thickness are divided by 1000
            // before they are multiplied.
            var totalLength = (2 * this.Length + 2 * this.Width) / 1000.0;

            var thicknessMetr = Thickness / 1000.0;
            return contourArea * 2 + totalLength * thicknessMetr;
        }

        /// <summary>
        /// Returns the face area in the plate's own units squared, without the conversion to square
        /// metres that GetPlateArea applies. Rect and Curved give Length × Width with no holes
        /// subtracted. Other contour types give the external contour area minus each hole. For
        /// example, an external area of 200000 with two holes of 5000 gives 190000.
        /// </summary>
        double CalculateArea()
        {
            if (ContourType == KmPlate.ContourType.Rect
            || ContourType == KmPlate.ContourType.Curved)
            {
                return Length * Width;
            }
            //первоначальные данные
            double xyArea = m_polyExternalContour_xy.GetArea();
            foreach (var hole_xy in m_listPolyIntHoles_xy)
            {
                double hole_area = hole_xy.GetArea();
                xyArea -= hole_area;
            }
            return xyArea;
        }
        /// <summary>
        /// Returns the anchor point of the mark note in drawing coordinates
        /// </summary>        
        /// <returns></returns>
        private Point3d GetMarkNotePoint_dcs()
        {
            this.GetECS(out var matECS);
            // For a curved plate with a position note, seen from Top or Bottom, the anchor is the
            // midpoint of the first segment of the external contour. In every other case it is the
            // centre of the orthogonal bounds of the plate geometry. Both points are worked out in
            // the plate's ECS and then transformed by it.
            if (m_contourType == KmPlate.ContourType.Curved &&
                m_typeMarkNote == KmObject.KmMarkNoteType.kPositionNote)
            {
                if (m_viewSide == KmPlate.OrientationType.Top
                    || m_viewSide == KmPlate.OrientationType.Bottom)
                {
                    return RfUtil.GetCurveMiddlePoint(m_polyExternalContour_xy.Segments[0]).TransformBy(matECS);
                }
            }

            var geometry = MakePlateGeometry(true, true);
            return geometry
                .GetOrthoBounds(false)
                .Center
                .TransformBy(matECS);
        }

        /// <summary>
        /// перестраивает строку маркировки
        /// </summary>
        /// <returns></returns>
        public bool RebuildMarkNote()
        {
            return RebuildMarkNote(null);
        }

        /// <summary>
        /// перестраивает строку маркировки, в случае копирования плейта
        /// </summary>
        /// <param name="objInstOrigin">origin</param>
        /// <returns></returns>
        public bool RebuildMarkNote(KmPlateInstance objInstOrigin)
        {
            return RebuildMarkNote(objInstOrigin, false);
        }

        /// <summary>
        /// Replaces the mark note in stages: remove the old note, find the anchor, build or clone
        /// the new note, then link it and fill its text. It returns false during the initial edit,
        /// for a 3D instance, without a document, when adding the note to the document fails, or
        /// when a position note must be cloned and the origin's note is not a McNotePosition. When
        /// plateInstOrigin is not null, the new note is cloned from that plate's note and moved by
        /// the matrix between the two plates.
        /// </summary>
        public bool RebuildMarkNote(KmPlateInstance plateInstOrigin, bool bCopied)
        {
            if (m__bInInitialEdit || this.Is3d)
            {
                return false;
            }
            // TryModify with the change flag runs before anything is erased or added.
            this.TryModify(c_dbModifiedChanges);
            // m__bInRebuildMarkNote is true only across stage 1, while the old note may be erased,
            // and it is cleared on both exits of that stage.
            m__bInRebuildMarkNote = true;
            //stage 1
            if (!this.m_MarkNoteID.IsNull)
            {
                // For a copy whose entity already holds the note as a reactor, the note is kept.
                // It is referenced in the host view only if the view does not already contain it,
                // and the rebuild stops with true.
                if (bCopied && this.DbEntity.GetReactors().Contains(this.m_MarkNoteID))
                {
                    //один раз может быть -позиция и обозначение плейта распространяется на табло
                    KmViewInstance hostView = this.HostViewInst;
                    if (hostView != null && hostView.ContainsOtherObj(this.m_MarkNoteID) == false)
                    {
                        hostView.ReferenceDesignObject(this.m_MarkNoteID);
                    }
                    m__bInRebuildMarkNote = false;
                    return true;
                }
                // Otherwise the old note is erased and its id cleared before any new note is
                // built. From here on, m_MarkNoteID is null on every exit except a successful
                // stage 4.
                McObjectManager.Erase(this.MarkNoteID);
                this.m_MarkNoteID = McObjectId.Null;
            }
            m__bInRebuildMarkNote = false;

            // kNone stops here with true, after the old note is gone.
            if (this.MarkNoteType == KmObject.KmMarkNoteType.kNone)
            {
                return true;
            }

            McDocument rebuidDoc = this.DbEntity.Document;
            if (rebuidDoc == null)
            {
                return false;
            }


            this.GetECS(out var matECS);
            // The scale comes from the current style. When the host view is a joint instance, the
            // entity's own scale replaces it further down.
            double dScale = McObjectManager.CurrentStyle.Scale;

            //stage 2
            Point3d pointInECS = this.GetMarkNotePoint_dcs();

            McEntity noteToAdd = null;
            if (this.MarkNoteType == KmObject.KmMarkNoteType.kPositionNote)
            {
                Point3d pointBase = pointInECS;
                if (this.HostViewInst is KmJointInstance)
                {
                    dScale = this.DbEntity.Scale;
                    if (this.GetPoint4NoteInJointIns_dcs(out var inJointPlate))
                    {
                        pointBase = inJointPlate;
                    }
                }
                // The note origin is offset from the anchor by 10 units in X and Y, multiplied by
                // the scale. For example, dScale 2.5 puts it at the base point plus (25, 25, 0).
                Point3d pointNote = pointBase + new Vector3d(10.0 * dScale, 10.0 * dScale, 0.0);

                //Может производится перемещение плейта или тупо копирование вида.
                //В любом случае собъем позицию.
                McNotePosition noteInst = null;
                if (plateInstOrigin != null)
                {
                    McNotePosition origNotePos = plateInstOrigin.MarkNoteID.GetObject() as McNotePosition;
                    if (origNotePos != null)
                    {
                        //clone origin
                        McDbEntity notePosClone = origNotePos.DbEntity.Clone() as McDbEntity;
                        if (notePosClone != null)
                        {
                            // The clone is moved by GetMatrixFromTo with true. The call with false
                            // further down is used only to check whether the move mirrors the
                            // plate.
                            Matrix3d mxMatrix = KmUtil.GetMatrixFromTo(plateInstOrigin, this, true);
                            notePosClone.Transform(mxMatrix);
                            noteInst = notePosClone.Entity as McNotePosition;

                            // The first leader segment of the clone is deleted and added again so
                            // that it starts on this plate. When the matrix mirrors, the start is
                            // the origin leader's first start point transformed, and the note
                            // origin is moved by that leader's End − Start vector so it keeps the
                            // same offset. Otherwise the start is the clone's own first segment
                            // start.
                            if (noteInst.Leader.Count > 0)
                            {
                                McBLSegmentList leaderList = noteInst.Leader.Childs;
                                if (leaderList.Count > 0)
                                {
                                    Matrix3d mxMatrixAsm = KmUtil.GetMatrixFromTo(plateInstOrigin, this, false);
                                    if (mxMatrixAsm.IsMirroring())
                                    {
                                        McBLSegmentList origLeaders = origNotePos.Leader.Childs;
                                        if (origLeaders.Count > 0)
                                        {
                                            pointInECS = origLeaders[0].Start.TransformBy(mxMatrixAsm);
                                        }
                                        //Компенсиурем в зеркальном виде
                                        Vector3d vCnsmt = origLeaders[0].End - origLeaders[0].Start;
                                        noteInst.Origin = pointInECS + vCnsmt;
                                    }
                                    else
                                    {
                                        pointInECS = leaderList[0].Start;
                                    }
                                    noteInst.Leader.DelSegment(0);
                                }


                            }
                            // If the plate has a geometry parameter at the leader start, the
                            // segment is attached to it. Otherwise a free segment runs to
                            // pointNote.
                            McGeomParam geomParam = DbEntity.GetParamAtPoint(pointInECS);
                            if (geomParam != null)
                            {
                                noteInst.Leader.AddSegmentToObject(pointInECS, geomParam);
                            }
                            else
                            {
                                noteInst.Leader.AddSegment(pointInECS, pointNote);
                            }
                        }
                    }
                    else
                    {
                        // An origin whose note is not a McNotePosition ends the rebuild with
                        // false, after the old note has already been erased.
                        return false;
                    }
                }
                // When there is no clone (no origin, or Clone gave no McDbEntity), a fresh note is
                // built. Inside a joint instance it takes the entity's scale.
                if (noteInst == null)
                {
                    noteInst = new McNotePosition();
                    if (HostViewInst is KmJointInstance)
                    {
                        noteInst.DbEntity.Scale = DbEntity.Scale;
                    }
                    noteInst.Origin = pointNote;

                    McGeomParam geomParam = DbEntity.GetParamAtPoint(pointInECS);
                    if (geomParam != null)
                    {
                        noteInst.Leader.AddSegmentToObject(pointInECS, geomParam);
                    }
                    else
                    {
                        noteInst.Leader.AddSegment(pointInECS, pointNote);
                    }
                }
                if (!McObjectManager.Add2Document(noteInst.DbEntity, rebuidDoc))
                {
                    return false;
                }

                // Arrow is set to 0 only on a freshly built note. A cloned note keeps the arrow of
                // its origin.
                if (plateInstOrigin == null)
                {
                    //Может будет быть если выносные линии-лидер не изменяются  плейте
                    noteInst.Arrow = 0;
                }
                noteToAdd = noteInst;
            }
            else if (this.MarkNoteType == KmObject.KmMarkNoteType.kOnlyTextNote)
            {

                McObject mcObjectClone = null;
                // Cloning the text note is best effort: a missing origin note or a failed clone
                // falls through to building a new note.
                if (plateInstOrigin != null)
                {
                    KmOnlyTextNote origNoteInst = plateInstOrigin.MarkNoteID.GetObjectOfType<KmOnlyTextNote>();
                    if (origNoteInst != null)
                    {
                        McDbEntity notePosClone = origNoteInst.DbEntity.Clone() as McDbEntity;
                        if (notePosClone != null)
                        {
                            Matrix3d mxMatrix = KmUtil.GetMatrixFromTo(plateInstOrigin, this, true);
                            notePosClone.Transform(mxMatrix);
                            mcObjectClone = notePosClone.Entity;
                        }
                    }
                }


                //Создание TEXTA
                KmOnlyTextNote noteInst = null;
                if (mcObjectClone != null)
                {
                    noteInst = mcObjectClone as KmOnlyTextNote;
                }

                if (noteInst == null)
                {
                    noteInst = new KmOnlyTextNote();
                    noteInst.SetParrentObjectId(this.ID);

                    var borders = this.DbEntity.BoundingBox;
                    // The text is raised by the larger of the text-size offset and the plate's
                    // bounding-box height. For example, SizeUpperText 2.5 and SizeLowerText 2.5
                    // give (2.5 + 5) × 100 = 750. A bounding box 900 high then raises the text by
                    // 900 instead.
                    double dMaxOffsetY = (noteInst.SizeUpperText + noteInst.SizeLowerText * 2.0) * 100.0; // 100 - по исходному примеру
                    if (Util.FGT(borders.SizeByY, dMaxOffsetY, KmUtil.dTol))
                    {
                        dMaxOffsetY = borders.SizeByY;
                    }
                    Point3d pointBase = pointInECS + Vector3d.YAxis * dMaxOffsetY;
                    noteInst.BasePoint = pointBase;

                }
                if (!McObjectManager.Add2Document(noteInst.DbEntity, rebuidDoc))
                {
                    return false;
                }

                noteToAdd = noteInst;
            }
            //stage 4
            if (noteToAdd != null)
            {
                // Each entity registers the other as a reactor, so the plate and its note are
                // linked both ways. The text is then filled, and the note is referenced in the
                // host view when one exists.
                this.m_MarkNoteID = noteToAdd.ID;

                this.DbEntity.AddReactor(this.m_MarkNoteID, true);
                noteToAdd.DbEntity.AddReactor(this.ID, true);
                SetMarkNoteContent();
                KmViewInstance rViewInstance = HostViewInst;
                if (rViewInstance != null)
                {
                    rViewInstance.ReferenceDesignObject(this.m_MarkNoteID);
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the metaplate's assembly position, the designation and the material into a
        /// text-only note and updates its scale. The mark text is regenerated only when the note's
        /// SysParams flag is set. If the note id does not resolve to a KmOnlyTextNote, nothing
        /// happens.
        /// </summary>
        public void SetContent4OnlyTextNote()
        {
            KmOnlyTextNote noteInst = m_MarkNoteID.GetObjectOfType<KmOnlyTextNote>();
            if (noteInst == null)
            {
                return;
            }

            KmMetaPlate cMetaPLate = this.MetaPlate;
            if (cMetaPLate!=null)
            {
                noteInst.ObjPosition = cMetaPLate.AsmPosition.ToString();
            }

            noteInst.UpdateScale();

            noteInst.DimType = this.Designation;
            noteInst.Material = this.Material;

            if (noteInst.SysParams)
            {
                noteInst.UpdateMarkText();
            }
        }

        public void SetMarkNoteContent()
        {
            if (this.m_MarkNoteID.IsNull)
            {
                return;
            }

            if (this.m_typeMarkNote == KmObject.KmMarkNoteType.kOnlyTextNote)
            {
                this.SetContent4OnlyTextNote();
                return;
            }


            if (m_typeMarkNote != KmObject.KmMarkNoteType.kPositionNote)
            {
                return;
            }

            McEntity notePosition = m_MarkNoteID.GetObjectOfType<McEntity>();
            if (notePosition == null)
            {
                return;
            }

            bool isPosAndDimType = this.m_typeMarkContent == KmObject.KmMarkContentType.kPosAndDimType;

            string firstLine = "";
            string secondLine = "";
            if ((MarkContentType == KmObject.KmMarkContentType.kDenomination ||
                MarkContentType == KmObject.KmMarkContentType.kDimensionType) || isPosAndDimType)
            {
                if (isPosAndDimType)
                {
                    secondLine = this.Designation;
                }
                else
                {
                    firstLine = this.Designation;
                }

            }
            else if (MarkContentType == KmObject.KmMarkContentType.kThickness)
            {
                var prop_Delta = this._GetProperty("plateMarkNoteThickness");
                if (prop_Delta != null)
                {
                    firstLine = (prop_Delta.GetValue()).ToString();
                }
            }

            if (MarkContentType == KmObject.KmMarkContentType.kDimTypeAndMaterial)
            {
                // This case reads the m_sDesignation field, not the Designation property used by
                // the other cases.
                firstLine = this.m_sDesignation;
            }

            if (MarkContentType == KmObject.KmMarkContentType.kPosition
                || isPosAndDimType
                || MarkContentType == KmObject.KmMarkContentType.kPosAndMaterial
                || MarkContentType == KmObject.KmMarkContentType.kMark
                )
            {
                var cMetaPlates = this.MetaPlate;
                if (cMetaPlates != null)
                {
                    var cGroupForPlates = this.HostGroup;

                    if (cGroupForPlates != null && cGroupForPlates.ShowPlatesPosNum)
                    {
                        firstLine = cMetaPlates.AsmPosition.ToString();
                    }
                    else
                    {
                        var prop_myMark = this._GetProperty("plateMarkNotePosition");
                        if (prop_myMark != null)
                        {
                            firstLine = (prop_myMark.GetValue()).ToString();
                        }
                    }
                }
            }
            if (MarkContentType == KmObject.KmMarkContentType.kPosAndMaterial
                || MarkContentType == KmObject.KmMarkContentType.kDimTypeAndMaterial)
            {
                secondLine = this.Material;
            }

            // Only a McNotePosition receives the lines. Each line is assigned only when it
            // differs, so an unchanged line is not written again.
            McNotePosition noteInst = notePosition as McNotePosition;
            if (noteInst != null)
            {
                if (noteInst.FirstLine != firstLine)
                {
                    noteInst.FirstLine = firstLine;
                }

                if (noteInst.SecondLine != secondLine)
                {
                    noteInst.SecondLine = secondLine;
                }
            }
        }

        /// <summary>
        /// Finds the note anchor for a plate shown inside a joint. The joint frame and the plate
        /// geometry are both moved into drawing coordinates by their ECS, the geometry is cut by
        /// the frame, and the anchor is the centre of the bounds of the part inside it. It returns
        /// false when the host view is not a joint instance or the cutter reports a non-zero code;
        /// centerPoint_dcs then stays at the origin.
        /// </summary>
        bool GetPoint4NoteInJointIns_dcs(out Point3d centerPoint_dcs)
        {
            centerPoint_dcs = Point3d.Origin;
            KmJointInstance rVInstJoint = this.HostViewInst as KmJointInstance;
            if (rVInstJoint == null)
            {
                return false;
            }

            var contour2d = rVInstJoint.Frame.Clone() as Polyline3d;
            rVInstJoint.GetECS(out var matJoint);
            contour2d = contour2d.TransformBy(matJoint) as Polyline3d;

            var listPGeoms = this.MakePlateGeometry(true, true);
            this.GetECS(out var matPlt);

            foreach (var iPG in listPGeoms)
            {
                iPG.TransformBy(matPlt);
            }

            var rbCutter = new McCutter();
            var hrCut = rbCutter.Cut(listPGeoms, contour2d);

            if (hrCut != 0)
            {
                return false;
            }

            var cutGeom = new List<EntityGeometry>(rbCutter.GetInnerGeometry());
            BoundBlock borders = cutGeom.GetOrthoBounds(false); // flag=false - is UCS

            centerPoint_dcs = borders.Center;

            return true;
        }

        /// <summary>
        /// Maps a gradient fill type to the name stored in the hatch geometry. Any type without its
        /// own branch, including Spherical, gives "SPHERICAL".
        /// </summary>
        string GetGradientName(TypeGradientFill typeFill)
        {
            string gradient;
            gradient = "SPHERICAL";
            if (typeFill == TypeGradientFill.Linear)
            {
                gradient = "LINEAR";
            }
            else if (typeFill == TypeGradientFill.Hemispherical)
            {
                gradient = "HEMISPHERICAL";
            }
            else if (typeFill == TypeGradientFill.Cylinder)
            {
                gradient = "CYLINDER";
            }
            else if (typeFill == TypeGradientFill.Curvilinear)
            {
                gradient = "CURVED";
            }
            return gradient;
        }

        /// <summary>
        /// Set new filling type for the plate
        /// </summary>
        public void SetFillingType(FillingType fType)
        {
            // Unlike the fillType property case, this setter calls TryModify with no argument and
            // does not call UpdateAllInstances. An equal type returns without any change.
            if (m_fillingType == fType)
            {
                return;
            }
            TryModify();
            m_fillingType = fType;
        }
    }
}
