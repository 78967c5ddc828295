/*
 * Routes edits from a property grid to a fence instance and its meta fence. A
 * FenceDynamicPropertyImpl holds one named value and, in SetValue, passes its system name and the
 * new value to the owner's SetPropertyValue. It passes its own stored value by reference, so an
 * accepted edit can replace what the grid shows. _SetPropertyValue checks three groups in turn:
 * per-element names ending in an element index, then position and type edits that need a meta
 * fence, then fence-wide parameters; false means the value was rejected. TypeElement holds the
 * section, standard, size, material, length, position and mark note of one fence element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase;
using Pelvira.Geometry;
using Pelvira.Runtime;

namespace McKM
{
	/// <summary>
	/// Экземпляр ограждения
	/// 
	/// </summary>
	public partial class KmFenceInst: McOverlappedBase, Pelvira.IMcDynamicProperties, IKmGenericObjInst, Pelvira.IMcStreamSerializable
	{
		#region Формат нового экземпляра

        /// <summary>
        /// Display names of the three fence element categories, in the order handrail, stand,
        /// intermediate element.
        /// </summary>
        private static List<string> s_nameCategory = new List<string>() { Resources.Strings.FenceHandRail, Resources.Strings.FenceStand, Resources.Strings.FenceIntermediateElement };

        /// <summary>
        /// Тип опоры (вертикальная, перпендикулярная)
        /// </summary>
        public enum StandTypes
        {
            Perpendicular,
            Vertical
        }

        /// <summary>
        /// Groups the nine lengths l1 to l9 with the overall length len in a single value.
        /// </summary>
        private struct FenceLengths
		{
			public double l1;
			public double l2;
			public double l3;
			public double l4;
			public double l5;
			public double l6;
			public double l7;
			public double l8;
			public double l9;
			public double len; // общая длина
		}
        /// <summary>
        /// Способ построения ограждения
        /// </summary>
        public enum DrawingMethods : int
        {
            //Простой участок ограждения с опорами
            Linear = 1,
            // Произвольный участок ограждения с опорами
            Arbitrary = 2
        }
        /// <summary>
        /// Содержимое маркировки
        /// </summary>
        public enum FenceMarkContentType : int
        {
            None = 0,
            Position = 1,
            DimensionType = 2,
            Material = 3,
            /// <summary>
            /// Values 4 to 6 each join two of the single contents 1 to 3, for example
            /// Position_Material joins Position and Material.
            /// </summary>
            Position_DimType = 4,
            Position_Material = 5,
            DimensionType_Material = 6,
            Name = 7,
            Mark = 8
        }
        /// <summary>
        /// Параметры боковой проекции.
        /// </summary>
        public enum ViewType : int
        {
            Front = 0, //спереди
            Side = 1, // с боку
            Top = 2 // сверху
        }
        /// <summary>
        /// Сохранение значения свойства
        /// </summary>
        /// <param name="sysPropName"></param>
        /// <param name="propValue"></param>
        /// <param name="extStoredVal"></param>
        /// <returns></returns>
        private bool _SetPropertyValue(string sysPropName, object propValue, ref object extStoredVal)
		{
            // Per-element property names carry the suffix "_" plus the element's index in
            // NameCategory. For index 1 the section-type name is "fe_ST_1", and the edit goes to
            // m_PropsElements[nmCat[1]]. The loop returns on the first name that matches, so only
            // names that match no element reach the switches below.
            List<string> nmCat = this.NameCategory;
            string  s = "";
            for (int i=0; i < nmCat.Count; i= i+1)
            {
                s = "_" + i.ToString();
                //Вид профиля
                if (sysPropName == "fe_ST" + s)
                {
                    // A value that cannot be mapped to a section type comes back as kUndef and is
                    // rejected before the element changes.
                    KmObject.KmCompositeSectionType sectType = KmObject.ObjectToSectionType(propValue);
                    if (sectType == KmObject.KmCompositeSectionType.kUndef)
                        return false;
                    // Every setter in this method gets !KmProjAdapter.IsSyncPropsNow as its last
                    // argument. It is true for a direct edit and false while properties are being
                    // synchronized.
                    this._SetSectionType(m_PropsElements[nmCat[i]], sectType, !KmProjAdapter.IsSyncPropsNow);
                    // The stored value becomes the converted enum, not the raw input, so the grid
                    // then holds a section type.
                    extStoredVal = sectType;
                    return true;
                }
                //Материал
                else if (sysPropName == "fe_M" + s)
                {
                   // Only a string is accepted. Any other type is rejected and the element's
                   // material stays as it was.
                   string newStringVal = propValue as string;
                    if (newStringVal == null)
                        return false;
                    this._SetMaterial(m_PropsElements[nmCat[i]], newStringVal, !KmProjAdapter.IsSyncPropsNow);
                    extStoredVal = newStringVal;
                    return true;
                }
                //Стандарт
                else if (sysPropName == "fe_SD" + s)
                {
                    string newStringVal = propValue as string;
                    if (newStringVal == null)
                        return false;
                    // The raw value is stored before the standard is applied. The string check
                    // above guarantees that the conversion only copies the text.
                    string standard = System.Convert.ToString(propValue);
                    extStoredVal = propValue;
                    this._SetStandard(m_PropsElements[nmCat[i]], standard, !KmProjAdapter.IsSyncPropsNow);
                    return true;
                }
                //Размеры
                else if (sysPropName == "fe_DTP" + s)
                {
                    string newStringVal = propValue as string;
                    if (newStringVal == null)
                        return false;
                    this._SetTypeDim(m_PropsElements[nmCat[i]], newStringVal, !KmProjAdapter.IsSyncPropsNow);
                    extStoredVal = newStringVal;
                    return true;
                }
                else if (sysPropName == "fe_Len" + s)
                {
                    // No type check is made here. The raw object goes to SetlenElement, and the
                    // edit always reports success.
                    SetlenElement(nmCat[i], propValue, !KmProjAdapter.IsSyncPropsNow);
                    extStoredVal = propValue;
                    return true;
                }
                //свойство расчетной линии
                else if (sysPropName == "ctElem" + s)
                {
                    // The calculation-line property is accepted with no change, so the grid treats
                    // the edit as done.
                    return true;
                }
                //Флаг указывающий, что Длина была изменена пользователем.
                else if (sysPropName == "userT" + s)
                {
                    // The value must be a boxed bool. If it equals the current flag, the method
                    // succeeds without touching the element or the stored value.
                    bool bPropVal = (bool)propValue;
                    if (bPropVal != m_PropsElements[nmCat[i]].LenTypedByUser)
                    {
                        // Outside synchronization a change of the user-typed flag is refused, so a
                        // direct edit can never flip it.
                        if (!KmProjAdapter.IsSyncPropsNow)
                            return false; // без синхронизации нельзя
                        m_PropsElements[nmCat[i]].LenTypedByUser = bPropVal;
                        extStoredVal = propValue;
                    }
                    return true;
                }
            }


            // The position and type names are handled only when a meta fence exists. Without one
            // they match nothing in the final switch and return false.
            KmMetaFence mf = MetaFence;
            if (mf != null)
            {

                switch (sysPropName)
                {
                    case "prtpos":
                        // Изменяем позицию в ограждении
                        KmGroup hgrp = HostGroup;
                        if (hgrp == null)
                            return false;

                        // Changes are flagged on the entity before the position is examined, so
                        // the flag stays set even when the rebinding below fails.
                        DbEntity.AddChangesFlags(256u);

                        string strPartPosition = System.Convert.ToString(propValue);
                        // Choosing the NewMark entry gives this instance a new mark through
                        // SetNewMark. TryModify(false) is called first.
                        if (strPartPosition == Resources.Strings.NewMark)
                        {
                            TryModify(false);
                            return KmGenericObjects.SetNewMark(mf, this);
                        }
                        else // Редактирование позиции в группе
                        {
                            // The suffix is removed before the lookup. The instance is registered
                            // as erased, and the host group is searched for a meta fence with the
                            // same position and object type id.
                            strPartPosition = KmMetaObject.RemoveSuffix(mf, strPartPosition);
                            KmMain.RegErasedKmObjInst(this);
                            KmMetaFence newMf = hgrp.GetContainingMetaFenceByPositionAndTypeId(strPartPosition, this.ObjTypeID);
                            // If no meta fence has that position, the current meta fence takes the
                            // new position itself. The edit still returns false, so the grid's
                            // stored value is not replaced.
                            if (newMf == null)
                            {
                                mf.SetPartPosition(strPartPosition);
                                return false;
                            }
                            // The instance is rebound to the matching meta fence. Only after that
                            // succeeds is the entity updated and the cleaned position stored.
                            if (!KmGenericObjects.BindKmObjectInstance(newMf, this))
                                return false;
                            DbEntity.Update();
                            extStoredVal = strPartPosition;
                            return true;
                        }
                    case "objType":
                        // The object type is handled by the meta fence's own _SetPropertyValue,
                        // with the same reference to the stored value.
                        return mf._SetPropertyValue(sysPropName, propValue, ref extStoredVal);
                }
            }
            // Проверяем на то, что свойство является ом равно одному из параметров конструкции
            switch (sysPropName)
            {
                // Only the Yes and No strings change the switch. A non-string value returns true
                // with no change. An unknown string still resets the mass and then returns false.
                case "fe_isIntermediateElementOn":
                    string newVal = propValue as string;
                    if (newVal != null)
                    {
                        ResetMass();
                        if (newVal == Resources.Strings.Yes)
                            this.IsIntermediateElementOn = true;
                        else if (newVal == Resources.Strings.No)
                        {
                            // Turning the intermediate element off also clears its mark content
                            // type and rebuilds its mark note, so no mark stays behind for a
                            // hidden element.
                            this.IsIntermediateElementOn = false;
                            SetMarkNoteTypeForElement(KmFenceInst.FenceMarkContentType.None, m_InterElement, false);
                            RebuildMarkNoteForElement(Resources.Strings.FenceIntermediateElement);
                        }
                        else
                            return false;

                    }
                    return true;
                case "fe_drawMethod":
                    string strNew = propValue as string;
                    if (strNew != null)
                    {
                        // The parsed method is written straight into m_drawingMethod. Any string
                        // is reported as success, and the stored value is left as it was.
                        DrawingMethodConvertToEnum(strNew, out m_drawingMethod);
                        return true;
                    }
                    return false;
                case "fe_elmntSize":
                    double newSize = System.Convert.ToDouble(propValue);
                    // A size equal to the current one within KmUtil.Equ's tolerance succeeds
                    // without calling TryModify. Otherwise TryModify must succeed before the field
                    // changes.
                    if (KmUtil.Equ(newSize, m_dElementSize))
                        return true;
                    if (!TryModify())
                        return false;
                    m_dElementSize = newSize;
                    extStoredVal = newSize;
                    return true;
                //Условное отображение
                case "fe_condType":
                    // Both the enum itself and its string form are accepted. A string that does
                    // not convert is rejected.
                    KmPileInst.TypeConditionalDisplay newTypeValue;
                    if (propValue is KmPileInst.TypeConditionalDisplay)
                        newTypeValue = (KmPileInst.TypeConditionalDisplay)propValue;
                    else if (!KmPileInst.TypeConditionalConvertToEnum(propValue as string, out newTypeValue))
                        return false;
                    this.ConditionalType = newTypeValue;
                    extStoredVal = propValue;
                    return true;
                // Тип представления объекта графическая/схема
                case "fe_prsntType":
                    // The present type can come as a string or as the enum. Any other type, or a
                    // value that maps to kUndef, is rejected.
                    KmObject.KmPresentType newPresentType = KmObject.KmPresentType.kUndef;
                    if (propValue is string)
                        newPresentType = KmObject.StringToPresentType((string)propValue);
                    else if (propValue is KmObject.KmPresentType)
                        newPresentType = (KmObject.KmPresentType)propValue;
                    else
                        return false;
                    if (KmObject.KmPresentType.kUndef == newPresentType)
                        return false;
                    // When full view is not available, any request becomes schematic. For example,
                    // asking for graphics then gives kSchematic, and if the fence is already
                    // schematic the method returns true without storing anything.
                    if (!this.IsFullViewAvailable) // Недопустима графика для какого-либо из объектов
                        newPresentType = KmObject.KmPresentType.kSchematic;
                    if (this.m_presentType == newPresentType)
                        return true;
                    this.PresentType = newPresentType;
                    extStoredVal = propValue;
                    return true;
                // The view type can come as the enum or as its string form, and it is applied
                // through _SetViewType.
                case "fe_View":
                    KmFenceInst.ViewType newViewType;
                    if (propValue is KmFenceInst.ViewType)
                        newViewType = (KmFenceInst.ViewType)propValue;
                    else if (!ViewTypeConvertToEnum(propValue as string, out newViewType))
                        return false;
                    _SetViewType(newViewType, !KmProjAdapter.IsSyncPropsNow);
                    extStoredVal = propValue;
                    return true;
                case "fe_standType":
                    string newStand = propValue as string;
                    if (newStand != null)
                    {
                        // Any string other than the Vertical resource selects Perpendicular. A
                        // non-string value returns true and leaves the stand type unchanged.
                        FenceStandType = newStand == Resources.Strings.Vertical ? StandTypes.Vertical : StandTypes.Perpendicular;
                        extStoredVal = propValue;
                    }
                    return true;
                // The whole fence's mark content is set, and its mark note is rebuilt. The stored
                // value is not updated here.
                case "feMarkT":
                    string mark;
                    mark = propValue as string;
                    if (mark != null)
                        this.m_fenceMarkContentType = StringToMarkContentType(mark);
                    else
                        return false;
                    RebuildMarkNoteForFence();
                    return true;
                case "hrMarkT":
                    FenceMarkContentType mct = FenceMarkContentType.None;
                    if (propValue is string)
                    {
                        mct = StringToMarkContentType((string)propValue);
                    }
                    else
                        return false;
                    // Only the handrail checks the result of SetMarkNoteTypeForElement. If it
                    // fails, the mark note is not rebuilt and the stored value is not updated.
                    if (!SetMarkNoteTypeForElement(mct, m_HandRail))
                        return false;
                    extStoredVal = propValue;
                    RebuildMarkNoteForElement(Resources.Strings.FenceHandRail);
                    return true;
                case "stMarkT":
                    FenceMarkContentType mct2 = FenceMarkContentType.None;
                    if (propValue is string)
                    {
                        mct2 = StringToMarkContentType((string)propValue);
                    }
                    else
                        return false;
                    // In top view the stand accepts only None as mark content, and any other
                    // content is refused.
                    if ( (m_CurrentView == ViewType.Top) && (mct2 != FenceMarkContentType.None))
                      return false;
                    SetMarkNoteTypeForElement(mct2, m_Stand);
                    extStoredVal = propValue;
                    RebuildMarkNoteForElement(Resources.Strings.FenceStand);
                    return true;
                case "ieMarkT":
                    FenceMarkContentType mct3 = FenceMarkContentType.None;
                    if (propValue is string)
                    {
                        mct3 = StringToMarkContentType((string)propValue);
                    }
                    else
                        return false;
                    if ((m_CurrentView == ViewType.Top) && (mct3 != FenceMarkContentType.None))
                        return false;
                    SetMarkNoteTypeForElement(mct3, m_InterElement);
                    extStoredVal = propValue;
                    RebuildMarkNoteForElement(Resources.Strings.FenceIntermediateElement);
                    return true;
                case "brdMarkT":
                    // With no board element, the board mark content is forced to None and the edit
                    // is reported as done, whatever value was given.
                    if (!m_isBoard)
                    {
                        m_boardMarkContentType = FenceMarkContentType.None;
                        return true;
                    }
                    FenceMarkContentType mct4 = FenceMarkContentType.None;
                    if (propValue is string)
                    {
                        mct4 = StringToMarkContentType((string)propValue);
                    }
                    else
                        return false;
                    // An unchanged content returns early without rebuilding. In top view the
                    // content is forced to None instead of being refused.
                    if (m_boardMarkContentType == mct4) return true;
                    if (m_CurrentView == ViewType.Top ) mct4 = FenceMarkContentType.None;
                    this.BoardMarkContentType = mct4;
                    extStoredVal = propValue;
                    RebuildMarkNoteForBoardElement();
                    return true;
                case "isBoard":
                    // The value is converted with Convert.ToBoolean, so both a bool and the
                    // strings "True" and "False" are accepted.
                    bool bIsBoard = System.Convert.ToBoolean(propValue);
                    this._SetHasBoardElement(bIsBoard, !KmProjAdapter.IsSyncPropsNow);
                    extStoredVal = propValue; // Информация о том, что понадобится обновление
                    return true;
                case "board_L":
                    this.SetLenBoard_L(propValue, !KmProjAdapter.IsSyncPropsNow); // Информация о том, что понадобится обновление
                    extStoredVal = propValue; // Информация о том, что понадобится обновление
                    return true;
                case "boardThcknss":
                    // Изменение толщины
                    string str = propValue as string;
                    if (str == null)
                        return false;
                    double bthini;
                    // The thickness must be a string that parses as a double and is greater than
                    // zero beyond KmUtil.dTol. "0" is rejected, while "4" is stored as the double
                    // 4.
                    if ( !double.TryParse(str, out bthini))
                        return false;
                    if (Pelvira.Util.FLE(bthini, 0, KmUtil.dTol))
                        return false; // Неверное число
                    SetBoardThickness(bthini, !KmProjAdapter.IsSyncPropsNow);
                    extStoredVal = bthini;
                    return true;
                case "boardStndrt":
                    if (!(propValue is string))
                        return false;
                    string Answer = System.Convert.ToString(propValue);
                    SetBoardStandard(Answer, !KmProjAdapter.IsSyncPropsNow);
                    extStoredVal = propValue;
                    return true;
                case "boardMaterial":
                    if (!(propValue is string))
                        return false;
                    string BoardMaterial = System.Convert.ToString(propValue);
                    SetBoardMaterial(BoardMaterial, !KmProjAdapter.IsSyncPropsNow);
                    extStoredVal = propValue;
                    return true;
                case "brdUserT":
                    this.SetLenBoardUserTyped(propValue, !KmProjAdapter.IsSyncPropsNow); // Информация о том, что понадобится обновление
                    extStoredVal = propValue; // Информация о том, что понадобится обновление
                    return true;
                //Синхронизация
                case "_fenceSyncProp":
                    // This sets the sync counter directly, but SetPropertyValue adds one after
                    // this returns. Setting 5 leaves the counter at 6, while the stored value
                    // stays 5.
                    this.m__iPropSyncVal = Convert.ToInt32(propValue);
                    extStoredVal = this.m__iPropSyncVal;
                    return true;
                case "fenceInSpec":
                    //Учитывать в спецификации
                    bool bIsbInSpec = Convert.ToBoolean(propValue);
                    // An unchanged flag returns true without calling SetIncludeInSpecification.
                    // Otherwise the stored value is read back from the property after the change.
                    if (this.IncludeInSpecification == bIsbInSpec)
                        return true;
                    this.SetIncludeInSpecification(bIsbInSpec);
                    extStoredVal = this.IncludeInSpecification;
                    return true;

                case "L":
                    // Длина ограждения
                    double dValL;
                    dValL = Convert.ToDouble(propValue);
                    // Overall lengths below 100 are rejected, so 99.9 fails. From 100 up, SetLen_L
                    // decides the result and the stored value.
                    if (dValL < 100)
                        return false; // Неверное число
                    return SetLen_L(dValL, ref extStoredVal, !KmProjAdapter.IsSyncPropsNow);
                case "l1":
                    // A successful change to l1 or l2 is followed by UpdateLen_L, so the overall
                    // length is recomputed from the changed part.
                    if (_SetLenDouble(ref m_l1, propValue, ref extStoredVal, !KmProjAdapter.IsSyncPropsNow))
                    {
                        UpdateLen_L();
                        return true;
                    }
                    return false;
                case "l2":
                    if (_SetLenDouble(ref m_l2, propValue, ref extStoredVal, !KmProjAdapter.IsSyncPropsNow))
                    {
                        UpdateLen_L();
                        return true;
                    }
                    return false;
                case "l3":
                    // bWasZero is true when m_l3 was positive before the edit. Only the Arbitrary
                    // drawing method passes it to ChangeL3 along with the base polyline.
                    bool bWasZero = m_l3 > 0;
                    if (_SetLenDouble(ref m_l3, propValue, ref extStoredVal, !KmProjAdapter.IsSyncPropsNow))
                    {                            
                        if(m_drawingMethod == DrawingMethods.Arbitrary)
                            ChangeL3(ref m_basePolyline, -1, bWasZero);
                        UpdateLen_L();
                        return true;
                    }
                    return false;
                case "l4":
                    // l4 to l9 are stored through _SetLenDouble alone, without UpdateLen_L, so
                    // they do not trigger a recomputation of the overall length here.
                    return _SetLenDouble(ref m_l4, propValue, ref extStoredVal, !KmProjAdapter.IsSyncPropsNow);
                case "l5":
                    return _SetLenDouble(ref m_l5, propValue, ref extStoredVal, !KmProjAdapter.IsSyncPropsNow);
                case "l6":
                    return _SetLenDouble(ref m_l6, propValue, ref extStoredVal, !KmProjAdapter.IsSyncPropsNow);
                case "l7":
                    return _SetLenDouble(ref m_l7, propValue, ref extStoredVal, !KmProjAdapter.IsSyncPropsNow);
                case "l8":
                    return _SetLenDouble(ref m_l8, propValue, ref extStoredVal, !KmProjAdapter.IsSyncPropsNow);
                case "l9":
                    return _SetLenDouble(ref m_l9, propValue, ref extStoredVal, !KmProjAdapter.IsSyncPropsNow);
                case "H":
                    // The height is converted to a double, and SetHeight_H decides whether it is
                    // accepted.
                    double H = Convert.ToDouble(propValue);
                    return SetHeight_H(H, ref extStoredVal, !KmProjAdapter.IsSyncPropsNow);
                case "h1":
                    return _SetLenDouble(ref m_h1, propValue, ref extStoredVal, !KmProjAdapter.IsSyncPropsNow);
                case "hk":
                    return _SetLenDouble(ref m_hk, propValue, ref extStoredVal, !KmProjAdapter.IsSyncPropsNow);
                case "board_H":
                    return _SetLenDouble(ref m_board_H, propValue, ref extStoredVal, !KmProjAdapter.IsSyncPropsNow);
                //Масса метра
                case "fe_Mass":
                    // The mass per metre can change only during synchronization. A value equal to
                    // the current one within tolerance succeeds without being stored.
                    if (!KmProjAdapter.IsSyncPropsNow)
                        return false; // без синхронизации нельзя
                    double dNewVal = Convert.ToDouble(propValue);
                    double oldMass = this.FenceMass;
                    if (KmUtil.Equ(dNewVal, oldMass))
                        return true;
                    this.FenceMass = dNewVal;
                    extStoredVal = dNewVal;
                    return true;
                // число секций ограждения
                case "n":
                    // The fence is stretched by the change in section count times l2. With m_n =
                    // 4, m_l2 = 1500 and a new count of 6, dLen is 3000, and a new count of 3
                    // gives -1500.
                    int nNewVal = System.Convert.ToInt32(propValue);
                    double dLen = (nNewVal - this.m_n)* this.m_l2;
                    _Stretch(dLen);
                    // During the initial edit, any count of zero or more marks the initial section
                    // count as set.
                    if (this.m__bInInitialEdit)
                        if (nNewVal >= 0)
                            this.m__bInitial_nCount_IsSet = true;

                    extStoredVal = nNewVal;
                    return true;
                default:
                    break;
            }
			// Any name not matched by the loop or by either switch is rejected.
			return false;
		}

		/// <summary>
		/// Сохранение значения свойства
		/// </summary>
		/// <param name="sysPropName"></param>
		/// <param name="propValue"></param>
		/// <param name="extStoredVal"></param>
		/// <returns></returns>
		public bool SetPropertyValue(string sysPropName, object propValue, ref object extStoredVal)
		{
			// The sync counter is bumped after every attempt, whether or not the edit was
			// accepted.
			bool res = _SetPropertyValue(sysPropName, propValue, ref extStoredVal);
			this.m__iPropSyncVal += 1;
			return res;
		}

		/// <summary>
		/// The mark note is tied to the position property, the same "prtpos" name handled in the
		/// position branch.
		/// </summary>
		public string PropNameForMarkNote
		{
			get { return "prtpos"; }
		}

		public McObjectId MarkNoteID
		{
			// Always returns a null id, and the setter discards what it is given.
			get
			{
				return McObjectId.Null;
			}
			set
			{
			}
		}

        #endregion

        #region Dynamic Propertys - построение имени объекта

        private static List<string> s_propNames = null;

        #endregion
    }

    #region Dynamic Properties - Сам класс
    /// <summary>
    /// Exposes one named fence value to the property grid. Each constructor sets exactly one owner,
    /// an instance or a meta fence, and SetValue sends the edit to that owner.
    /// </summary>
    public class FenceDynamicPropertyImpl : McDynamicProperty
    {

        protected string m_SystemName;
        protected string m_DisplayName;
        protected string m_CategoryName;
        protected object m_Value;
        private List<string> m_SValuesList;
        protected KmFenceInst m_FenceInst;
        protected KmMetaFence m_MetaFence;
        ExAttributesProperties m_exAttr;
        /// <summary>
        /// Three-state overrides: a negative m_iBrowsable hides the property and a positive one
        /// shows it. A positive m_iRO forces read-only and a negative one forces editable. Zero
        /// leaves the default rules in place.
        /// </summary>
        private int m_iBrowsable = 0;
        private int m_iRO = 0;
        private int m_IdSubObj = -1;

        private McProperty m_ExtProp;
        private McDynamicProperty.StandardValueTypeEnum m_ValType = McDynamicProperty.StandardValueTypeEnum.None;

        public FenceDynamicPropertyImpl(KmFenceInst owner, string CategoryName,
            string SystemName, string DisplayName, object Value)
        {
            m_SystemName = SystemName;
            m_DisplayName = DisplayName;
            m_Value = Value;
            m_CategoryName = CategoryName;

            m_FenceInst = owner;
        }

        public FenceDynamicPropertyImpl(KmMetaFence owner, string CategoryName,
            string SystemName, string DisplayName, object Value)
         {
            m_SystemName = SystemName;
            m_DisplayName = DisplayName;
            m_Value = Value;
            m_CategoryName = CategoryName;

            m_MetaFence = owner;
        }

        private object Object
        {
            get
            {
                if (m_FenceInst != null)
                    return m_FenceInst;
                else if (m_MetaFence != null)
                    return m_MetaFence;
                return null;
            }
        }

        public override bool IsBrowsable
        {
            get
            {
                // An explicit browsable setting wins. Otherwise, with an owner, the property is
                // shown only while m_IdSubObj is negative, which holds for its initial -1.
                if (m_iBrowsable < 0) return false;
                if (m_iBrowsable > 0) return true;

                if (this.Object != null)
                    return this.m_IdSubObj < 0;
                else
                    return m_ExtProp != null && m_ExtProp.IsBrowsable;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                // An unlicensed state makes every property read-only before the m_iRO override is
                // checked, so even a forced-editable property stays read-only.
                if (!KmMain.IsKmLicensed()) // Не важно, в режиме ограниченного просмотра или полного
                    return true;

                if (m_iRO > 0) return true; // Принудительно запретить редактирование
                if (m_iRO < 0) return false; // Принудительно разрешить редактирование

                // Without an external property, the result is read-only unless m_iRO forced it
                // editable above.
                if (m_ExtProp == null)
                {
                    if (this.m_IdSubObj < 0)
                    {
                        return true;
                    }

                    return true;
                }

                return m_ExtProp.IsReadOnly;
            }
        }

        public void SetBrowsable(int iBrowsable)
        {
            m_iBrowsable = iBrowsable;
        }

        public void SetReadOnly(int iRO)
        {
            m_iRO = iRO;
        }

        public void SetExAttributes(ExAttributesProperties exAttr)
        {
            m_exAttr = exAttr;
        }

        public void SetValues(List<string> vals)
        {
            m_SValuesList = vals;
        }

        public override ICollection GetStandardValues()
        {
            if (m_SValuesList != null)
                return m_SValuesList;
            else
                return null;
        }

        public override bool SetValue(object val)
        {
            // The instance owner takes precedence. m_Value is passed by reference, so the owner
            // can replace what GetValue later returns, and with no owner the edit fails.
            if (m_FenceInst != null)
                return m_FenceInst.SetPropertyValue(m_SystemName, val, ref this.m_Value);
            else if (m_MetaFence != null)
                return m_MetaFence.SetPropertyValue(m_SystemName, val, ref this.m_Value);
            return false;
        }

        public override Type PropertyType
        {
            // The type comes from the current stored value at run time. It can therefore change
            // after an edit, for example when fe_ST stores the section type enum in place of the
            // value given.
            get { return m_Value.GetType(); }
        }

        public override object GetValue()
        {
            return m_Value;
        }

        public void SetStdValType(McDynamicProperty.StandardValueTypeEnum stdValType)
        {
            m_ValType = stdValType;
        }

        public override McDynamicProperty.StandardValueTypeEnum GetStandardValueType()
        {
            // An explicitly set value type wins. Otherwise a supplied value list makes the values
            // exclusive, and without one there are no standard values.
            if (m_ValType != McDynamicProperty.StandardValueTypeEnum.None)
                return m_ValType;
            if (m_SValuesList != null)
                return StandardValueTypeEnum.Exclusive;

            return StandardValueTypeEnum.None;
        }

        public override string Name
        {
            get { return m_SystemName; }
        }

        public override ExAttributesProperties ExtendedAtributes
        {
            get
            {
                if (this.IsBrowsable)
                    return m_exAttr | ExAttributesProperties.None;
                else
                    return m_exAttr;
            }
        }


        public override Pelvira.Units.MeasureCategory UnitCategory
        {
            get { return Pelvira.Units.MeasureCategory.Undefined; }
        }

        public override Pelvira.Units.Name UnitName
        {
            get { return Pelvira.Units.Name.Undefined; }
        }

        public override string Description
        {
            get
            {
                return string.Empty;
            }
        }

        public override string DisplayName
        {
            get { return m_DisplayName; }
        }

        public override string Category
        {
            get { return m_CategoryName; }
        }

        public override TypeConverter Converter
        {
            get { return null; }
        }

        public override IMcDynamicPropertyEditor GetEditor()
        {
            return null;
        }
    }
    #endregion
    /// <summary>
    /// Describes one fence element: section type, standard, size designation, material, part ids,
    /// length, position and mark note.
    /// </summary>
    public class TypeElement
    {
        #region Конструкторы

        public TypeElement()
        {
         }

        public TypeElement(KmObject.KmCompositeSectionType sectionType, string standard, string typeDim, string material, long uidStdPart, string parCode, int position)
        {
            this.m_sectionType = sectionType;
            this.m_standard = standard;
            this.m_typeDim = typeDim;
            this.m_material = material;
            this.m_uidStdPart = uidStdPart;
            this.m_parCode = parCode;
            // A new element starts with zero length and with its length not marked as typed by the
            // user.
            this.m_len = 0;
            this.m_lenTypedByUser = false;
            this.m_Position = position;

        }
        #endregion
        #region Свойства

        /// <summary>
        /// Удаление маркировки для элемента.
        /// </summary>
        public void ResetMarkNote(bool bDeleteMark = false)
        {
            // The mark note object is erased only when asked. The id and content type are reset
            // either way, so without erasing, the note object stays but is no longer referenced by
            // the element.
            if (bDeleteMark)
                McObjectManager.Erase(this.m_markNoteId);
            m_markContentType = KmFenceInst.FenceMarkContentType.None;
            this.m_markNoteId = McObjectId.Null;
        }

        public McObjectId MarkNoteId { get { return m_markNoteId; } set { this.m_markNoteId = value; } }
        protected McObjectId m_markNoteId = McObjectId.Null;
        public KmFenceInst.FenceMarkContentType MarkContentType { get { return m_markContentType; } set { m_markContentType = value; }}
        protected KmFenceInst.FenceMarkContentType m_markContentType;

        public string ParCode { get { return m_parCode; } set { m_parCode = value; } }
        public long UidStdPart { get { return m_uidStdPart; } set { m_uidStdPart = value; } }
        public string Material { get { return m_material; } set { m_material = value; } }
        public string TypeDim { get { return m_typeDim; } set { m_typeDim = value; } }
        public string Standard { get { return m_standard; } set { m_standard = value; } }
        public KmObject.KmCompositeSectionType SectionType { get { return m_sectionType; } set { m_sectionType = value; } }
        protected KmObject.KmCompositeSectionType m_sectionType;
        protected string m_standard;
        protected string m_typeDim;
        protected string m_material;
        protected long m_uidStdPart;
        protected string m_parCode;
        private double m_len;
        private bool m_lenTypedByUser;
        public double Len { get { return m_len; } set { m_len = value; } }
		public bool LenTypedByUser { get { return m_lenTypedByUser; } set { m_lenTypedByUser = value; } }
		private int m_Position;
		public int Position { get { return m_Position; } set { m_Position = value; } }



        #endregion
    }

}
