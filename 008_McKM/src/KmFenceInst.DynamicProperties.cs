/*
 * Builds the dynamic property that the property panel shows for one named fence property, or
 * returns null when that name has no property here. Element properties are handed off first. The
 * first switch then covers every name that needs no meta fence. Only the part position and
 * Name/Info entries need MetaFence, so those are reached only after a null check. Many cases fill
 * a list of choices only when KmProjAdapter.IsSyncPropsNow is false, and sometimes only when no
 * template update is running, so during a sync the property carries just its current value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Pelvira.Geometry;
using Pelvira.CustomObjectBase;
using Pelvira;
using Pelvira.Runtime;
using Strings = McKM.Resources.Strings;

namespace McKM
{
	public
	partial class KmFenceInst : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst, IMcStreamSerializable
	{
		#region Динамические свойства
		/// <summary>
		/// Extra attribute set on properties whose change should rebuild the property list, such as
		/// view, board standard, thickness and board flag.
		/// </summary>
		private const Pelvira.ExAttributesProperties c_exAttrRefresh = Pelvira.ExAttributesProperties.RefreshListAfterChange;
		/// <summary>
		/// Standard value type applied only to the part position property in the meta-dependent
		/// switch.
		/// </summary>
		private const Pelvira.McDynamicProperty.StandardValueTypeEnum c_stdValTypeList = Pelvira.McDynamicProperty.StandardValueTypeEnum.NonExclusive;
		/// <summary>
		/// UID compared with the UID of the current board standard in the boardMaterial case; on a
		/// match that property's browsable and read-only flags change.
		/// </summary>
		private const long c_noMaterialStandardUID = 5760438453484717746L;

		/// <summary>
		/// Returns a new FenceDynamicPropertyImpl built from the current field values, so each call
		/// reflects the fence's present state.
		/// </summary>
		public McDynamicProperty GetProperty(string name)
		{
			// Element property names are resolved first, so they never reach the switches below.
			if (IsElementsProps(name))
				return GetElementsProps(name);

			// Local helper that turns mark content types into display strings in the order given;
			// for example MarkValues(None, Mark) yields a two-item list.
			List<string> MarkValues(params FenceMarkContentType[] types)
			{
				List<string> list = new List<string>();
				foreach (FenceMarkContentType type in types)
					list.Add(MarkContentTypeToString(type));
				return list;
			}

			// Stays null only in cases that may skip creating a property, such as fe_elmntSize
			// outside its allowed view.
			FenceDynamicPropertyImpl prop = null;
			List<string> values;
			string category;
			// Read once here and used by the fenceInSpec case and the meta-dependent switch.
			KmMetaFence meta = MetaFence;

			switch (name)
			{
				case "objType":
					{
						// During a property sync the raw ObjTypeID is stored instead of the
						// localized type name.
						if (KmProjAdapter.IsSyncPropsNow)
							prop = new FenceDynamicPropertyImpl(this, Strings.BOM, name, Strings.ConstructiveElement, ObjTypeID);
						else
							prop = new FenceDynamicPropertyImpl(this, Strings.BOM, name, Strings.ConstructiveElement, LocalisedObjTypeName);
						KmProject proj = KmProj;
						// Without a project, no choice list, read-only flag or refresh attribute
						// is set, but the browsable flag below still is.
						if (proj != null)
						{
							if (!KmProjAdapter.IsSyncPropsNow && !KmMetaFence.IsUpdateByTemplateFence)
							{
								values = proj.GetLocalizedObjectTypesNamesByTypeID("PartKM", "Fence", false);
								prop.SetValues(values);
							}
							prop.SetReadOnly(-1);
							prop.SetExAttributes(c_exAttrRefresh);
						}
						prop.SetBrowsable(-1);
						return prop;
					}
				case "boardStndrt":
					{
						prop = new FenceDynamicPropertyImpl(this, Strings.FenceBoardElement, name, Strings.Standard, m_sBoardStandard);
						// The choices are the descriptions of the elements in the parametric cache
						// section at KmPlateInstance.TechFilterIndex. They are skipped during sync
						// or while KmMetaPlate.IsUpdateByTemplatePlate is set.
						if (!KmProjAdapter.IsSyncPropsNow && !KmMetaPlate.IsUpdateByTemplatePlate)
						{
							Dictionary<long, KmDbElementInfo> elements = KmMain.ParametricCache.GetElements4Section(KmPlateInstance.TechFilterIndex, false);
							values = new List<string>();
							foreach (KmDbElementInfo info in elements.Values)
								values.Add(info.Description);
							prop.SetValues(values);
						}
						prop.SetReadOnly(-1);
						prop.SetExAttributes(c_exAttrRefresh);
						return prop;
					}
				case "boardMaterial":
					prop = new FenceDynamicPropertyImpl(this, Strings.FenceBoardElement, name, Strings.Material, m_sBoardMaterial);
					if (!KmProjAdapter.IsSyncPropsNow)
					{
						values = McKM.UI.MaterialStore.MaterialListForCurrentStandard;
						// The material names are sorted with the default string comparer before
						// they are offered.
						values.Sort();
						prop.SetValues(values);
					}
					prop.SetReadOnly(-1);
					// When the board standard resolves to c_noMaterialStandardUID, the browsable
					// flag is set to -1 and the read-only flag to 1.
					if (GetUIDForStandart(m_sBoardStandard) == c_noMaterialStandardUID)
					{
						prop.SetBrowsable(-1);
						prop.SetReadOnly(1);
					}
					return prop;
				case "boardThcknss":
					// The thickness is passed as text, and its choices come from the board
					// standard. Unlike its neighbours, this list is set even during sync.
					prop = new FenceDynamicPropertyImpl(this, Strings.FenceBoardElement, name, Strings.Thickness, m_boardThickness.ToString());
					prop.SetValues(GetThicknessValues(m_sBoardStandard));
					prop.SetBrowsable(1);
					prop.SetReadOnly(-1);
					prop.SetExAttributes(c_exAttrRefresh);
					return prop;
				case "fe_elmntSize":
					// Created only for the schematic presentation in a view other than Top; in
					// every other state the method returns null for this name.
					if (m_presentType == KmObject.KmPresentType.kSchematic && m_CurrentView != ViewType.Top)
					{
						prop = new FenceDynamicPropertyImpl(this, Strings.FenceView, name, Strings.ElementSize, m_dElementSize);
						prop.SetReadOnly(-1);
					}
					return prop;
				case "fe_prsntType":
					prop = new FenceDynamicPropertyImpl(this, Strings.FenceView, name, Strings.Rf_Presentation, KmObject.PresentTypeToString(m_presentType));
					if (!KmProjAdapter.IsSyncPropsNow)
					{
						values = new List<string>();
						values.Add(KmObject.PresentTypeToString(KmObject.KmPresentType.kSchematic));
						// The exact presentation is offered only when IsFullViewAvailable;
						// schematic is always offered.
						if (IsFullViewAvailable)
							values.Add(KmObject.PresentTypeToString(KmObject.KmPresentType.kExact));
						prop.SetValues(values);
					}
					prop.SetReadOnly(-1);
					return prop;
				case "fe_standType":
					{
						// Any stand type other than Vertical is shown as Perpendicular.
						string standStr = m_standType == StandTypes.Vertical ? Strings.Vertical : Strings.Perpendicular;
						prop = new FenceDynamicPropertyImpl(this, Strings.FenceView, "fe_standType", Strings.FenceStandType, standStr);
						if (!KmProjAdapter.IsSyncPropsNow)
						{
							values = new List<string>();
							values.Add(Strings.Vertical);
							values.Add(Strings.Perpendicular);
							prop.SetValues(values);
						}
						// The browsable flag is 1 in the Top view and -1 in every other view.
						prop.SetBrowsable(m_CurrentView == ViewType.Top ? 1 : -1);
						prop.SetReadOnly(-1);
						return prop;
					}
				case "fe_condType":
					{
						string condStr;
						KmPileInst.TypeConditionalConvertToString(m_typeCondDisplay, out condStr);
						prop = new FenceDynamicPropertyImpl(this, Strings.FenceView, "fe_condType", Strings.PileConditional, condStr);
						if (!KmProjAdapter.IsSyncPropsNow)
						{
							values = new List<string>();
							// The choices are the strings for the four display types, in enum
							// order.
							KmPileInst.TypeConditionalDisplay[] condTypes =
							{
								KmPileInst.TypeConditionalDisplay.type_1,
								KmPileInst.TypeConditionalDisplay.type_2,
								KmPileInst.TypeConditionalDisplay.type_3,
								KmPileInst.TypeConditionalDisplay.type_4
							};
							foreach (KmPileInst.TypeConditionalDisplay condType in condTypes)
							{
								KmPileInst.TypeConditionalConvertToString(condType, out condStr);
								values.Add(condStr);
							}
							prop.SetValues(values);
						}
						// The flag depends on the presentation: -1 for exact, 1 otherwise.
						prop.SetBrowsable(m_presentType == KmObject.KmPresentType.kExact ? -1 : 1);
						prop.SetReadOnly(-1);
						return prop;
					}
				case "feMarkT":
					prop = new FenceDynamicPropertyImpl(this, Strings.Marking, name, Strings.FenceMarking, MarkContentTypeToString(m_fenceMarkContentType));
					if (!KmProjAdapter.IsSyncPropsNow)
						prop.SetValues(MarkValues(FenceMarkContentType.None, FenceMarkContentType.Mark));
					prop.SetReadOnly(-1);
					return prop;
				case "hrMarkT":
					prop = new FenceDynamicPropertyImpl(this, Strings.Marking, name, Strings.FenceHandRail, MarkContentTypeToString(m_HandRail.MarkContentType));
					if (!KmProjAdapter.IsSyncPropsNow)
						prop.SetValues(MarkValues(FenceMarkContentType.None, FenceMarkContentType.Position, FenceMarkContentType.DimensionType,
							FenceMarkContentType.Position_Material, FenceMarkContentType.DimensionType_Material));
					prop.SetReadOnly(-1);
					return prop;
				case "stMarkT":
					prop = new FenceDynamicPropertyImpl(this, Strings.Marking, name, Strings.FenceStand, MarkContentTypeToString(m_Stand.MarkContentType));
					if (!KmProjAdapter.IsSyncPropsNow)
						prop.SetValues(MarkValues(FenceMarkContentType.None, FenceMarkContentType.Position, FenceMarkContentType.DimensionType,
							FenceMarkContentType.Position_Material, FenceMarkContentType.DimensionType_Material));
					prop.SetReadOnly(-1);
					return prop;
				case "ieMarkT":
					prop = new FenceDynamicPropertyImpl(this, Strings.Marking, name, Strings.FenceIntermediateElement, MarkContentTypeToString(m_InterElement.MarkContentType));
					if (!KmProjAdapter.IsSyncPropsNow)
						prop.SetValues(MarkValues(FenceMarkContentType.None, FenceMarkContentType.Position, FenceMarkContentType.DimensionType,
							FenceMarkContentType.Position_Material, FenceMarkContentType.DimensionType_Material));
					prop.SetReadOnly(-1);
					// The browsable flag becomes -1 when the FLE check of m_h1 against 0 with
					// KmUtil.dTol holds, or when the intermediate element is off; otherwise it is
					// 1.
					prop.SetBrowsable(Pelvira.Util.FLE(m_h1, 0d, KmUtil.dTol) || !IsIntermediateElementOn ? -1 : 1);
					return prop;
				case "brdMarkT":
					prop = new FenceDynamicPropertyImpl(this, Strings.Marking, name, Strings.FenceBoardElement, MarkContentTypeToString(m_boardMarkContentType));
					// Board marking adds Position_DimType, which the handrail, stand and
					// intermediate element lists do not offer.
					if (!KmProjAdapter.IsSyncPropsNow)
						prop.SetValues(MarkValues(FenceMarkContentType.None, FenceMarkContentType.Position, FenceMarkContentType.DimensionType,
							FenceMarkContentType.Position_DimType, FenceMarkContentType.Position_Material, FenceMarkContentType.DimensionType_Material));
					prop.SetExAttributes(c_exAttrRefresh);
					prop.SetReadOnly(-1);
					prop.SetBrowsable(IsBoard ? 1 : -1);
					return prop;
				case "fe_View":
					{
						category = Strings.FenceView;
						string viewStr;
						// The current view is converted to its display string. When there is no
						// sync and no template update, the choices come from
						// GetStrViewTypesForProps.
						ViewTypeConvertToString(m_CurrentView, out viewStr);
						prop = new FenceDynamicPropertyImpl(this, category, name, Strings.FenceView, viewStr);
						if (!KmProjAdapter.IsSyncPropsNow && !KmMetaFence.IsUpdateByTemplateFence)
						{
							values = GetStrViewTypesForProps();
							prop.SetValues(values);
						}
						prop.SetBrowsable(1);
						prop.SetReadOnly(-1);
						prop.SetExAttributes(c_exAttrRefresh);
						return prop;
					}
				case "isBoard":
					category = Strings.FenceBoardElement;
					prop = new FenceDynamicPropertyImpl(this, category, name, Strings.FenceBoardElement, m_isBoard);
					prop.SetBrowsable(1);
					prop.SetReadOnly(-1);
					prop.SetExAttributes(c_exAttrRefresh);
					return prop;
				case "board_L":
					category = Strings.FenceBoardElement;
					// Board_L is shown with the read-only flag 1, like the other computed values
					// fe_Mass and Info.
					prop = new FenceDynamicPropertyImpl(this, category, name, Strings.FenceLengthInSpec, Board_L);
					prop.SetBrowsable(1);
					prop.SetReadOnly(1);
					prop.SetExAttributes(c_exAttrRefresh);
					return prop;
				case "brdUserT":
					// The display name is the internal name itself, and the browsable flag is -1.
					prop = new FenceDynamicPropertyImpl(this, Strings.FenceBoardElement, name, name, m_BoardTypedByUser);
					prop.SetBrowsable(-1);
					prop.SetReadOnly(1);
					return prop;
				case "fe_Mass":
					prop = new FenceDynamicPropertyImpl(this, Strings.BOM, "fe_Mass", Strings.Mass, FenceMass);
					prop.SetBrowsable(1);
					prop.SetReadOnly(1);
					return prop;
				case "_fenceSyncProp":
					// Has an empty category and carries m__iPropSyncVal with the browsable flag
					// -1.
					prop = new FenceDynamicPropertyImpl(this, "", name, name, m__iPropSyncVal);
					prop.SetBrowsable(-1);
					prop.SetReadOnly(1);
					return prop;
				case "fenceInSpec":
					prop = new FenceDynamicPropertyImpl(this, Strings.BOM, name, Strings.IncludeInSpecification, IncludeInSpecification);
					prop.SetBrowsable(1);
					prop.SetReadOnly(-1);
					// With a meta fence, IsCountOverriden replaces the browsable flag just set: -1
					// if overridden, otherwise 1.
					if (meta != null)
						prop.SetBrowsable(meta.IsCountOverriden ? -1 : 1);
					return prop;
				case "L":
					// The cast requires _GetGeomDoubleProp to return a FenceDynamicPropertyImpl;
					// any other type throws InvalidCastException. In the Top view with the
					// Arbitrary drawing method, L gets the read-only flag 1, the same rule used
					// for n.
					prop = (FenceDynamicPropertyImpl)_GetGeomDoubleProp(name, Strings.Geometry, name, Len_L);
					if (m_CurrentView == ViewType.Top && m_drawingMethod == DrawingMethods.Arbitrary)
						prop.SetReadOnly(1);
					return prop;
				case "l1":
					return _GetGeomDoubleProp(name, Strings.Geometry, name, m_l1);
				case "l2":
					return _GetGeomDoubleProp(name, Strings.Geometry, name, m_l2);
				case "l3":
					return _GetGeomDoubleProp(name, Strings.Geometry, name, m_l3);
				case "l4":
					return _GetGeomDoubleProp(name, Strings.Geometry, name, m_l4);
				case "l5":
					return _GetGeomDoubleProp(name, Strings.Geometry, name, m_l5);
				case "l6":
					prop = (FenceDynamicPropertyImpl)_GetGeomDoubleProp(name, Strings.Geometry, name, m_l6);
					// l6, l7 and h1 are locked while the intermediate element is off; l8, l9 and
					// hk are locked while the board is off.
					if (!m_bIsIntermediateElementOn)
						prop.SetReadOnly(1);
					return prop;
				case "l7":
					prop = (FenceDynamicPropertyImpl)_GetGeomDoubleProp(name, Strings.Geometry, name, m_l7);
					if (!m_bIsIntermediateElementOn)
						prop.SetReadOnly(1);
					return prop;
				case "l8":
					prop = (FenceDynamicPropertyImpl)_GetGeomDoubleProp(name, Strings.Geometry, name, m_l8);
					if (!m_isBoard)
						prop.SetReadOnly(1);
					return prop;
				case "l9":
					prop = (FenceDynamicPropertyImpl)_GetGeomDoubleProp(name, Strings.Geometry, name, m_l9);
					if (!m_isBoard)
						prop.SetReadOnly(1);
					return prop;
				case "H":
					return _GetGeomDoubleProp(name, Strings.Geometry, name, m_H);
				case "h1":
					prop = (FenceDynamicPropertyImpl)_GetGeomDoubleProp(name, Strings.Geometry, name, m_h1);
					if (!m_bIsIntermediateElementOn)
						prop.SetReadOnly(1);
					return prop;
				case "hk":
					prop = (FenceDynamicPropertyImpl)_GetGeomDoubleProp(name, Strings.Geometry, name, m_hk);
					if (!m_isBoard)
						prop.SetReadOnly(1);
					return prop;
				case "board_H":
					// Unlike the other geometry sizes, board_H sits in the board category and is
					// labelled with FenceWidth.
					return _GetGeomDoubleProp(name, Strings.FenceBoardElement, Strings.FenceWidth, m_board_H);
				case "n":
					{
						category = "n";
						// During the initial edit, -1 is reported until the initial count has been
						// set. For example, with m__bInInitialEdit true and
						// m__bInitial_nCount_IsSet false, n reads -1; in any other state it reads
						// Count_n.
						int count = m__bInInitialEdit && !m__bInitial_nCount_IsSet ? -1 : Count_n;
						prop = new FenceDynamicPropertyImpl(this, category, name, "n", count);
						prop.SetBrowsable(-1);
						if (m_CurrentView == ViewType.Top && m_drawingMethod == DrawingMethods.Arbitrary)
							prop.SetReadOnly(1);
						else
							prop.SetReadOnly(-1);
						return prop;
					}
				case "fe_drawMethod":
					{
						category = "fe_drawMethod";
						string methodStr;
						// The drawing method is converted to its display string; no choice list is
						// attached here.
						DrawingMethodConvertToString(m_drawingMethod, out methodStr);
						prop = new FenceDynamicPropertyImpl(this, category, name, Strings.FenceDrawingMethod, methodStr);
						prop.SetBrowsable(1);
						prop.SetReadOnly(-1);
						return prop;
					}
				case "fe_isIntermediateElementOn":
					{
						category = Strings.FenceIntermediateElement;
						string onStr = m_bIsIntermediateElementOn ? Strings.Yes : Strings.No;
						// The Yes/No choices are set on every call, including during sync.
						List<string> yesNo = new List<string>() { Strings.Yes, Strings.No };
						prop = new FenceDynamicPropertyImpl(this, category, name, Strings.FenceIntermediateElement, onStr);
						prop.SetValues(yesNo);
						prop.SetBrowsable(1);
						prop.SetReadOnly(-1);
						return prop;
					}
			}

			// Names that the first switch does not handle, including unknown ones, return null
			// when there is no meta fence.
			if (meta == null)
				return null;

			switch (name)
			{
				case "prtpos":
					prop = new FenceDynamicPropertyImpl(this, Strings.BOM, name, Strings.ObjPropPartPosition, meta.PartPosition);
					prop.SetReadOnly(-1);
					prop.SetExAttributes(c_exAttrRefresh);
					if (!KmProjAdapter.IsSyncPropsNow && !KmMetaFence.IsUpdateByTemplateFence)
					{
						prop.SetStdValType(c_stdValTypeList);
						// Collects the part positions of the meta fences in the host group that
						// share this ObjTypeID and sorts them, then appends NewMark so it always
						// comes last. For example, positions "2" and "1" give "1", "2", NewMark.
						List<IKmGenericMetaObj> metaObjs = meta.HostGroup.GetContainingKmMetaObjects("metafences", "metafence", ObjTypeID);
						values = new List<string>();
						foreach (IKmGenericMetaObj metaObj in metaObjs)
							values.Add(metaObj.PartPosition);
						values.Sort();
						values.Add(Strings.NewMark);
						prop.SetValues(values);
					}
					return prop;
				case "Name":
				case "Info":
					// Name and Info share one read-only property whose value is
					// meta.GetInfoName().
					prop = new FenceDynamicPropertyImpl(this, Strings.BOM, name, name, meta.GetInfoName());
					prop.SetReadOnly(1);
					return prop;
			}
			// Any name not matched by either switch returns null.
			return null;
		}
		#endregion

	}
}
