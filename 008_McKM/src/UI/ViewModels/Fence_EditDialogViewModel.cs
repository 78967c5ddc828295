/*
 * Backs a WPF dialog that edits one or more fence instances at once. Each editable attribute is
 * wrapped in a multi-object property spanning every selected object, then exposed either through a
 * view model or as one bool per enum value for radio buttons. Three fence elements, indexed 0, 1
 * and 2, share one profile panel, and exactly one of their buttons is checked at a time; that
 * choice decides which section type, profile list, material and length the generic panel
 * properties route to. Change callbacks re-raise notifications and refresh dependent values such
 * as summaries, the position list and dimensions.
 */
using Renlelia.Settings;
using McKM.Resources;
using McKM.UI.Controls;
using McKM.UI.Converters;
using McKM.UI.Interfaces;
using McKM.UI.Models;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Wpf;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows.Input;

namespace McKM.UI.ViewModels
{
	//*******************************************************************
	// ViewModel диалогового окна для указания типа объекта перегородки
	public class Fence_EditDialogViewModel : ValidatingViewModel, IPositionsCollectionSource
	{
		//*******************************************************************
		//  Коллекция комманд для инструментальной панели в левой нижней части диалогового окна
		protected List<ICommand> m_LeftBottomToolbar_Commands = new List<ICommand>();


		//*******************************************************************
		public bool DisplayOnlyMetaObjectProperties
		{
			get { return m_bDisplayOnlyMetaObjectProperties; }
			set
			{
				if (value != m_bDisplayOnlyMetaObjectProperties)
				{
					m_bDisplayOnlyMetaObjectProperties = value;
					// Rebuilding swaps the position property between the first fence's meta object
					// and all selected objects. PositionProperty gets a new view model instance,
					// and the notification raised inside CreatePositionProperty is what rebinds
					// the control; the notification below only covers the flag itself.
					CreatePositionProperty(m_objects);
					NotifyPropertyChanged(() => DisplayOnlyMetaObjectProperties);
				}
			}
		}

		//*******************************************************************
		private bool m_bDisplayOnlyMetaObjectProperties = false;

		//*******************************************************************
		//  Коллекция комманд в левой нижней части диалогового окна
		public IEnumerable<ICommand> LeftBottomToolbar_Commands { get { return m_LeftBottomToolbar_Commands; } }

		//  Коллекция комманд для инструментальной панели в левой части диалогового окна
		private List<ICommand> m_EditObjectTypes_CommandsList = new List<ICommand>();

		//  Коллекция комманд кнопок инструментальной панели в левой части диалогового окна
		public IEnumerable<ICommand> EditObjectTypes_Commands { get { return m_EditObjectTypes_CommandsList; } }

		/// <summary>
		/// Root key passed to KmDialogsUtils.GetRegStorage. Every value written by
		/// WritePropertiesToRegistry and read by ReadPropertiesFromRegistry lives under it, keyed
		/// by the property name, so renaming a persisted property orphans its saved value.
		/// </summary>
		private const string StringRegistryRootKey = "Fence_EditDialogViewModel";

		/// <summary>
		/// Shared by the HelpCommand built in the constructor and the public HelpID getter, so both
		/// point at the same help entry.
		/// </summary>
		private const string HELP_ID = "MCS_HELP_KM_FENCE_DIALOG";

		//*******************************************************************
		public string HelpID { get { return HELP_ID; } }

		//  ID диалогового окна в команде "Options Propeties"
		private const string OPTIONS_ID = "33500";

		//*******************************************************************
		protected IMcDynamicProperties[] m_objects;

		//*******************************************************************
		// 
		public IMcDynamicProperties[] Objects { get { return m_objects; } }

		//*******************************************************************
		// 
		public KmFenceInst FirstFenceInstance
		{
			get
			{
				// Null when nothing is edited or when the first entry is not a KmFenceInst. Later
				// entries are never looked at, so with several fences selected this describes only
				// the first one.
				if ((m_objects != null) && (m_objects.Count() > 0))
				{
					return m_objects[0] as KmFenceInst;
				}
				return null;
			}
		}

		//*******************************************************************
		//	Метаобъект, предназначенный для формирования позиций
		private KmMetaFence m_NewPositionMetaFence;


		//*******************************************************************
		// 
		public int EditObjectsCount { get { return m_objects != null ? m_objects.Count() : 0; } }

		//*******************************************************************
		// 
		private bool m_bIsInitialEdit;
		//
		public bool IsInitialEdit { get { return m_bIsInitialEdit; } }

		//*******************************************************************
		// 
		private bool m_IsLoopInsert = true;
		//
		public bool IsLoopInsert
		{
			get { return m_IsLoopInsert; }
			set
			{
				if (value != m_IsLoopInsert)
				{
					m_IsLoopInsert = value;
					// Turning loop insert on turns multiple insert off. The nested setter sees a
					// change to false, so it does not turn this one back off, which ends the
					// recursion. Both may be false together, but never both true. Example: loop
					// true, multiple false; setting MultipleInsert true runs IsLoopInsert = false,
					// which notifies IsLoopInsert, then MultipleInsert notifies.
					if (m_IsLoopInsert == true)
						MultipleInsert = false;
					NotifyPropertyChanged(() => IsLoopInsert);
				}
			}
		}

		//*******************************************************************
		// 
		private bool m_MultipleInsert = false;
		//
		public bool MultipleInsert
		{
			get { return m_MultipleInsert; }
			set
			{
				if (value != m_MultipleInsert)
				{
					m_MultipleInsert = value;
					// Mirror of IsLoopInsert: turning multiple insert on clears loop insert
					// through its setter, and that setter stops there because it was given false.
					if (m_MultipleInsert == true)
						IsLoopInsert = false;
					NotifyPropertyChanged(() => MultipleInsert);
				}
			}
		}

		//*******************************************************************
		public Fence_EditDialogViewModel(KmFenceInst[] fences) : this(fences, null, false)
		{
		}

		//*******************************************************************
		public Fence_EditDialogViewModel(KmFenceInst fenceInst, KmMetaFence newPositionMetaFence, bool bIsInitialEdit) : this(new KmFenceInst[] { fenceInst }, newPositionMetaFence, bIsInitialEdit)
		{
		}

		//*******************************************************************
		// 
		private Fence_EditDialogViewModel(KmFenceInst[] fences, KmMetaFence newPositionMetaFence, bool bIsInitialEdit)
		{
			// m_objects holds the caller's array reference itself, and every multi-object property
			// below is built over it, so the wrappers and this view model all see the same
			// objects.
			m_objects = fences;
			m_bIsInitialEdit = bIsInitialEdit;

			// Help and options come first in the bottom toolbar; during an initial edit a third,
			// null entry is appended after them.
			m_LeftBottomToolbar_Commands.Add(new HelpCommand(HELP_ID));
			m_LeftBottomToolbar_Commands.Add(new OptionsCommand(OPTIONS_ID));
			if (m_bIsInitialEdit)
				m_LeftBottomToolbar_Commands.Add(null);

			// Selection rules are read once here and handed to every profile row through
			// GetRulesDelegate. When there is no current project, m_rules stays null and the rows
			// get null from that delegate.
			if (KmProject.TryGetCurrent() != null)
			{
				m_rules = KmObject.SelRules.ReadFromTechCache();
			}

			// коллекция команд панели в левой части диалогового окна
			CommandItem cmdEditingTypesCommand = new CommandItem(Strings.EditingTypes, EditObjectTypes_Execute);
			// One image serves both enabled and disabled states. Executing the command runs
			// EditObjectTypes_Execute with the command parameter, which that method treats as the
			// owner window.
			cmdEditingTypesCommand.Image = ImageStore.Schedule_Dark_16x16;
			cmdEditingTypesCommand.DisabledImage = ImageStore.Schedule_Dark_16x16;
			m_EditObjectTypes_CommandsList.Add(cmdEditingTypesCommand);


			// Stored before any property is built so that Update_Positions, called further down,
			// leaves this meta fence out of the existing positions and hands it to the
			// new-position item.
			m_NewPositionMetaFence = newPositionMetaFence;


			// Wrappers are built only for a non-empty selection. With null or empty input every
			// *_Property view model stays null, so the bool getters below read false and the
			// routing getters return null.
			if ((m_objects != null) && (m_objects.Count() > 0))
			{
				//***********************************************************************************************
				m_L_Property = new KmMultiObjectsProperty(m_objects, "L");
				if (m_L_Property != null)
				{
					// Every dimension view model gets On_DimProp_Changed, so an edit to any one of
					// L, l1 to l9, n, H, h1 or hk re-reads all of them through
					// UpdateDimensionProperties.
					L_Property = new KmMultiObjectsPropertyViewModel(m_L_Property, On_DimProp_Changed, String.Empty);
				}

				m_l1_Property = new KmMultiObjectsProperty(m_objects, "l1");
				if (m_l1_Property != null)
				{
					l1_Property = new KmMultiObjectsPropertyViewModel(m_l1_Property, On_DimProp_Changed, String.Empty);
				}

				m_l2_Property = new KmMultiObjectsProperty(m_objects, "l2");
				if (m_l2_Property != null)
				{
					l2_Property = new KmMultiObjectsPropertyViewModel(m_l2_Property, On_DimProp_Changed, String.Empty);
				}

				m_l3_Property = new KmMultiObjectsProperty(m_objects, "l3");
				if (m_l3_Property != null)
				{
					l3_Property = new KmMultiObjectsPropertyViewModel(m_l3_Property, On_DimProp_Changed, String.Empty);
				}

				m_l4_Property = new KmMultiObjectsProperty(m_objects, "l4");
				if (m_l4_Property != null)
				{
					l4_Property = new KmMultiObjectsPropertyViewModel(m_l4_Property, On_DimProp_Changed, String.Empty);
				}

				m_l5_Property = new KmMultiObjectsProperty(m_objects, "l5");
				if (m_l5_Property != null)
				{
					l5_Property = new KmMultiObjectsPropertyViewModel(m_l5_Property, On_DimProp_Changed, String.Empty);
				}

				m_l6_Property = new KmMultiObjectsProperty(m_objects, "l6");
				if (m_l6_Property != null)
				{
					l6_Property = new KmMultiObjectsPropertyViewModel(m_l6_Property, On_DimProp_Changed, String.Empty);
				}

				m_l7_Property = new KmMultiObjectsProperty(m_objects, "l7");
				if (m_l7_Property != null)
				{
					l7_Property = new KmMultiObjectsPropertyViewModel(m_l7_Property, On_DimProp_Changed, String.Empty);
				}

				m_l8_Property = new KmMultiObjectsProperty(m_objects, "l8");
				if (m_l8_Property != null)
				{
					l8_Property = new KmMultiObjectsPropertyViewModel(m_l8_Property, On_DimProp_Changed, String.Empty);
				}

				m_l9_Property = new KmMultiObjectsProperty(m_objects, "l9");
				if (m_l9_Property != null)
				{
					l9_Property = new KmMultiObjectsPropertyViewModel(m_l9_Property, On_DimProp_Changed, String.Empty);
				}

				m_n_Property = new KmFences_n_Property(m_objects);
				if (m_n_Property != null)
				{
					// n uses its own property and view model types instead of
					// KmMultiObjectsProperty, but shares the same refresh callback as the other
					// dimensions.
					n_Property = new KmFence_n_PropertyViewModel(m_n_Property, On_DimProp_Changed);
				}

				m_H_Property = new KmMultiObjectsProperty(m_objects, "H");
				if (m_H_Property != null)
				{
					H_Property = new KmMultiObjectsPropertyViewModel(m_H_Property, On_DimProp_Changed, String.Empty);
				}

				m_h1_Property = new KmMultiObjectsProperty(m_objects, "h1");
				if (m_h1_Property != null)
				{
					h1_Property = new KmMultiObjectsPropertyViewModel(m_h1_Property, On_DimProp_Changed, String.Empty);
				}

				m_hk_Property = new KmMultiObjectsProperty(m_objects, "hk");
				if (m_hk_Property != null)
				{
					hk_Property = new KmMultiObjectsPropertyViewModel(m_hk_Property, On_DimProp_Changed, String.Empty);
				}

				//***********************************************************************************************
				m_ContourType_Property = new KmMultiObjectsProperty(m_objects, "fe_drawMethod");
				if (m_ContourType_Property != null)
				{
					// DrawingMethodConvertToString supplies the stored text for each drawing
					// method. The two enum wrappers share m_ContourType_Property, and each reports
					// true only when the common value equals its own text.
					string strContourType_Linear = String.Empty;
					KmFenceInst.DrawingMethodConvertToString(KmFenceInst.DrawingMethods.Linear, out strContourType_Linear);
					string strContourType_Arbitrary = String.Empty;
					KmFenceInst.DrawingMethodConvertToString(KmFenceInst.DrawingMethods.Arbitrary, out strContourType_Arbitrary);

					m_StraightCntrType_Property = new KmMultiObjects_EnumProperty(m_ContourType_Property, strContourType_Linear);
					m_CustomCntrType_Property = new KmMultiObjects_EnumProperty(m_ContourType_Property, strContourType_Arbitrary);

					// No change callback here; contour changes are signalled by the
					// Is_Straight_Contour and Is_Custom_Contour setters, which notify and refresh
					// dimensions themselves.
					ContourTypeProperty = new KmMultiObjectsPropertyViewModel(m_ContourType_Property, String.Empty);
				}

				//***********************************************************************************************
				// "Вид (внешний вид)"
				m_View_Property = new KmMultiObjectsProperty(m_objects, "fe_View");
				if (m_View_Property != null)
				{
					// The three view flags share m_View_Property and m_ViewTypeConverter. That
					// converter is a field initializer and so already exists when this constructor
					// body runs; the same holds for m_PresentType_Converter and
					// m_PileTypeConditionalDisplayConverter below.
					m_IsTopView_Property = new KmMultiObjects_EnumProperty(m_View_Property, KmFenceInst.ViewType.Top, false, m_ViewTypeConverter);
					m_IsSideView_Property = new KmMultiObjects_EnumProperty(m_View_Property, KmFenceInst.ViewType.Side, false, m_ViewTypeConverter);
					m_IsFrontView_Property = new KmMultiObjects_EnumProperty(m_View_Property, KmFenceInst.ViewType.Front, false, m_ViewTypeConverter);
					ViewProperty = new KmMultiObjectsPropertyViewModel(m_View_Property, On_ViewType_Changed, String.Empty);
				}


				//***********************************************************************************************
				// "Тип представления"
				m_PresentType_Property = new KmMultiObjectsProperty(m_objects, "fe_prsntType");
				if (m_PresentType_Property != null)
				{
					// Two wrappers over one present-type value, one per KmPresentType member, give
					// the schematic and exact radio buttons their bool state.
					m_IsSchematicPresentType_Property = new KmMultiObjects_EnumProperty(m_PresentType_Property, KmObject.KmPresentType.kSchematic, false, m_PresentType_Converter);
					m_IsExactPresentType_Property = new KmMultiObjects_EnumProperty(m_PresentType_Property, KmObject.KmPresentType.kExact, false, m_PresentType_Converter);
					PresentTypeProperty = new KmMultiObjectsPropertyViewModel(m_PresentType_Property, On_PresentType_Changed, String.Empty);
				}


				//***********************************************************************************************
				// "Тип (полный вид)"
				m_CondType_Property = new KmMultiObjectsProperty(m_objects, "fe_condType");
				if (m_CondType_Property != null)
				{
					// The conditional display type reuses the pile enum
					// KmPileInst.TypeConditionalDisplay with its converter; four wrappers give one
					// bool per value from type_1 to type_4.
					m_IsCondType1_Property = new KmMultiObjects_EnumProperty(m_CondType_Property, KmPileInst.TypeConditionalDisplay.type_1, false, m_PileTypeConditionalDisplayConverter);
					m_IsCondType2_Property = new KmMultiObjects_EnumProperty(m_CondType_Property, KmPileInst.TypeConditionalDisplay.type_2, false, m_PileTypeConditionalDisplayConverter);
					m_IsCondType3_Property = new KmMultiObjects_EnumProperty(m_CondType_Property, KmPileInst.TypeConditionalDisplay.type_3, false, m_PileTypeConditionalDisplayConverter);
					m_IsCondType4_Property = new KmMultiObjects_EnumProperty(m_CondType_Property, KmPileInst.TypeConditionalDisplay.type_4, false, m_PileTypeConditionalDisplayConverter);
					CondTypeProperty = new KmMultiObjectsPropertyViewModel(m_CondType_Property, On_CondType_Changed, String.Empty);
				}

				//***********************************************************************************************
				m_FencingType_Property = new KmMultiObjectsProperty(m_objects, "fe_standType");
				if (m_FencingType_Property != null)
				{
					// Fencing type is matched against the localized resource texts
					// Strings.Perpendicular and Strings.Vertical, so the stored value must equal
					// the current resource text for either flag to read true.
					m_PerpendicularFencingType_Property = new KmMultiObjects_EnumProperty(m_FencingType_Property, Strings.Perpendicular);
					m_VerticalFencingType_Property = new KmMultiObjects_EnumProperty(m_FencingType_Property, Strings.Vertical);
					FencingType_Property = new KmMultiObjectsPropertyViewModel(m_FencingType_Property, String.Empty);
				}

				//***********************************************************************************************
				//  Плита
				m_IsBoardElementIncluded_Property = new KmMultiObjectsProperty(m_objects, "isBoard");
				if (m_IsBoardElementIncluded_Property != null)
				{
					// Toggling whether the board is included refreshes all dimension view models
					// through On_IsBoardElementIncluded_Changed.
					IsBoardElementIncluded_Property = new KmMultiObjectsPropertyViewModel(m_IsBoardElementIncluded_Property, On_IsBoardElementIncluded_Changed, false);
				}

				m_BoardElementH_Property = new KmMultiObjectsProperty(m_objects, "board_H");
				if (m_BoardElementH_Property != null)
				{
					BoardElementH_Property = new KmMultiObjectsPropertyViewModel(m_BoardElementH_Property, String.Empty);
				}

				m_BoardElementThickness_Property = new KmMultiObjectsProperty(m_objects, "boardThcknss");
				if (m_BoardElementThickness_Property != null)
				{
					BoardElementThickness_Property = new KmMultiObjectsPropertyViewModel(m_BoardElementThickness_Property, String.Empty);
				}

				m_BoardElementStandard_Property = new KmMultiObjectsProperty(m_objects, "boardStndrt");
				if (m_BoardElementStandard_Property != null)
				{
					// A changed board standard re-reads the board material and thickness through
					// On_Standart_Changed; the other board values have no callback.
					BoardElementStandard_Property = new KmMultiObjectsPropertyViewModel(m_BoardElementStandard_Property, On_Standart_Changed, String.Empty);
				}

				m_BoardElementMaterial_Property = new KmMultiObjectsProperty(m_objects, "boardMaterial");
				if (m_BoardElementMaterial_Property != null)
				{
					BoardElementMaterial_Property = new KmMultiObjectsPropertyViewModel(m_BoardElementMaterial_Property, String.Empty);
				}

				m_BoardElementL_Property = new KmMultiObjectsProperty(m_objects, "board_L");
				if (m_BoardElementL_Property != null)
				{
					BoardElementL_Property = new KmMultiObjectsPropertyViewModel(m_BoardElementL_Property, String.Empty);
				}

				m_BoardElementMarkType_Property = new KmMultiObjectsProperty(m_objects, "brdMarkT");
				if (m_BoardElementMarkType_Property != null)
				{
					BoardElementMarkType_Property = new KmMultiObjectsPropertyViewModel(m_BoardElementMarkType_Property, String.Empty);
				}
						
				//***********************************************************************************************
				m_FenceMarkType_Property = new KmMultiObjectsProperty(m_objects, "feMarkT");
				if (m_FenceMarkType_Property != null)
				{
					FenceMarkType_Property = new KmMultiObjectsPropertyViewModel(m_FenceMarkType_Property, String.Empty);
				}

				//***********************************************************************************************
				// Поручень

				//  Тип профиля поручня
				m_HandRail_SectionType = new KmMultiObjectsProperty(m_objects, "fe_ST_" + INDEX_HAND_RAIL.ToString());

				//  Свойство выбора профиля поручня
				m_HandRailContent_Property = new KmFence_ContentProperty(m_objects, INDEX_HAND_RAIL);

				//  Свойство материала поручня
				m_HandRailMaterial_Property = new KmMultiObjectsProperty(m_objects, "fe_M_" + INDEX_HAND_RAIL.ToString());
				// Keys are built from the element index: with INDEX_HAND_RAIL = 0 they are
				// fe_ST_0, fe_M_0 and fe_Len_0; the stand uses 1 and the intermediate element 2.
				// The section type and content wrappers get no view model, because the radio
				// properties and GetProfileInfo read them directly.
				if (m_HandRailMaterial_Property != null)
				{
					HandRailMaterial_Property = new KmMultiObjectsPropertyViewModel(m_HandRailMaterial_Property, On_HandRail_MaterialChanged, String.Empty);
				}

				//  Свойство длины поручня
				m_HandRailLength_Property = new KmMultiObjectsProperty(m_objects, "fe_Len_" + INDEX_HAND_RAIL.ToString());
				if (m_HandRailLength_Property != null)
				{
					// Material and length callbacks only rebuild HandRailInfo, which keeps the
					// one-line hand rail summary in step with edits made in the panel.
					HandRailLength_Property = new KmMultiObjectsPropertyViewModel(m_HandRailLength_Property, On_HandRail_LengthChanged, String.Empty);
				}

				m_HandRailMarkType_Property = new KmMultiObjectsProperty(m_objects, "hrMarkT");
				if (m_HandRailMarkType_Property != null)
				{
					HandRailMarkType_Property = new KmMultiObjectsPropertyViewModel(m_HandRailMarkType_Property, String.Empty);
				}

				//***********************************************************************************************
				// Стойка

				//  Тип профиля стойки
				m_Stand_SectionType = new KmMultiObjectsProperty(m_objects, "fe_ST_" + INDEX_STAND.ToString());

				//  Свойство выбора профиля стойки
				m_StandContent_Property = new KmFence_ContentProperty(m_objects, INDEX_STAND);

				//  Свойство материала стойки
				m_StandMaterial_Property = new KmMultiObjectsProperty(m_objects, "fe_M_" + INDEX_STAND.ToString());
				if (m_StandMaterial_Property != null)
				{
					// Stand material and length use the same pattern, rebuilding StandInfo through
					// their callbacks.
					StandMaterial_Property = new KmMultiObjectsPropertyViewModel(m_StandMaterial_Property, On_Stand_MaterialChanged, String.Empty);
				}

				//  Свойство длины стойки
				m_StandLength_Property = new KmMultiObjectsProperty(m_objects, "fe_Len_" + INDEX_STAND.ToString());
				if (m_StandLength_Property != null)
				{
					StandLength_Property = new KmMultiObjectsPropertyViewModel(m_StandLength_Property, On_Stand_LengthChanged, String.Empty);
				}

				m_StandMarkType_Property = new KmMultiObjectsProperty(m_objects, "stMarkT");
				if (m_StandMarkType_Property != null)
				{
					StandMarkType_Property = new KmMultiObjectsPropertyViewModel(m_StandMarkType_Property, String.Empty);
				}

				//***********************************************************************************************
				// Промежуточный элемент

				//  Тип профиля промежуточного элемента
				m_IntermediateElement_SectionType = new KmMultiObjectsProperty(m_objects, "fe_ST_" + INDEX_INTERMEDIATE_ELEMENT.ToString());

				//  Свойство выбора профиля промежуточного элемента
				m_IntermediateElementContent_Property = new KmFence_ContentProperty(m_objects, INDEX_INTERMEDIATE_ELEMENT);

				//  Свойство материала промежуточного элемента
				m_IntermediateElementMaterial_Property = new KmMultiObjectsProperty(m_objects, "fe_M_" + INDEX_INTERMEDIATE_ELEMENT.ToString());
				if (m_IntermediateElementMaterial_Property != null)
				{
					// Intermediate element material and length callbacks rebuild IntermidElemInfo
					// in the same way.
					IntermediateElementMaterial_Property = new KmMultiObjectsPropertyViewModel(m_IntermediateElementMaterial_Property, On_IntermidElement_MaterialChanged, String.Empty);
				}

				//  Свойство длины промежуточного элемента
				m_IntermediateElementLength_Property = new KmMultiObjectsProperty(m_objects, "fe_Len_" + INDEX_INTERMEDIATE_ELEMENT.ToString());
				if (m_IntermediateElementLength_Property != null)
				{
					IntermediateElementLength_Property = new KmMultiObjectsPropertyViewModel(m_IntermediateElementLength_Property, On_IntermidElement_LengthChanged, String.Empty);
				}

				m_IntermediateElementMarkType_Property = new KmMultiObjectsProperty(m_objects, "ieMarkT");
				if (m_IntermediateElementMarkType_Property != null)
				{
					IntermediateElementMarkType_Property = new KmMultiObjectsPropertyViewModel(m_IntermediateElementMarkType_Property, String.Empty);
				}

				//***********************************************************************************************
				m_IncludeInSpec_Property = new KmMultiObjectsProperty(m_objects, "fenceInSpec");
				if (m_IncludeInSpec_Property != null)
				{
					IncludeInSpec_Property = new KmMultiObjectsPropertyViewModel(m_IncludeInSpec_Property, false);
				}

				//***********************************************************************************************
				// позиция
				CreatePositionProperty(m_objects);

				m_ObjectType_Property = new KmMultiObjectsProperty(m_objects, "objType");
				if (m_ObjectType_Property != null)
				{
					// A changed object type reruns Update_Positions, which gathers meta fences by
					// each fence's ObjTypeID, so the position list follows the new type.
					ObjectTypeProperty = new KmMultiObjectsPropertyViewModel(m_ObjectType_Property, On_ObjectType_Changed, String.Empty);
				}
			}
			//***********************************************************************************************
			m_Positions_View = CollectionViewSource.GetDefaultView(m_Positions) as ListCollectionView;
			// GetDefaultView returns the shared default view of m_Positions; if it is not a
			// ListCollectionView the cast yields null and no sort is set. KmPositionComparer
			// orders items only in the view, while m_Positions keeps insertion order.
			if (m_Positions_View != null)
			{
				m_Positions_View.CustomSort = new KmPositionComparer();
			}
			// Positions are filled before saved settings are read. Reading stored button states
			// runs UpdateProfileRadioButtons, which loads profiles for whichever element ends up
			// checked.
			Update_Positions();

			ReadPropertiesFromRegistry();

			// All three summaries are computed, not just the checked element's, because each has
			// its own bound string.
			Update_HandRailInfo();
			Update_StandInfo();
			Update_IntermidElemInfo();

			// Runs again after the settings read so that exactly one element is checked even when
			// nothing was stored; with no stored value, hand rail becomes the checked one.
			UpdateProfileRadioButtons();

			// Runs last so that a disabled intermediate element moves a restored selection away
			// from it, to hand rail.
			UpdateIntermElemBtn_Enabled();
			
		}

		//  Контур
		//*******************************************************************
		public KmMultiObjectsPropertyViewModel ContourTypeProperty { get; protected set; }

		//*******************************************************************
		private KmMultiObjectsProperty m_ContourType_Property;
		private KmMultiObjects_EnumProperty m_StraightCntrType_Property;
		private KmMultiObjects_EnumProperty m_CustomCntrType_Property;
		//
		public bool Is_Straight_Contour
		{
			// False for an empty selection, since the wrapper is then null; otherwise follows the
			// shared contour property through the wrapper.
			get { return m_StraightCntrType_Property != null ? m_StraightCntrType_Property.Value : false; }
			set
			{
				if (m_StraightCntrType_Property != null)
				{
					m_StraightCntrType_Property.Value = value;
				}

				// Both contour flags share one underlying value, so both are re-notified after a
				// write, together with ContourTypeProperty and every dimension view model.
				Notify_ContourTypeChanged();
			}
		}
		public bool Is_Custom_Contour
		{
			get { return m_CustomCntrType_Property != null ? m_CustomCntrType_Property.Value : false; }
			set
			{
				if (m_CustomCntrType_Property != null)
				{
					m_CustomCntrType_Property.Value = value;
					//  Переключаем на вид "сверху", если тип отрисовки контура изменён и установлен "произвольный"
					if (IsInitialEdit && m_CustomCntrType_Property.Value)
					{
						// Going through IsTopViewType instead of the wrapper also raises the three
						// view-type notifications.
						IsTopViewType = true;
					}
				}

				Notify_ContourTypeChanged();
			}
		}

		//*******************************************************************
		private KmMultiObjectsProperty m_L_Property;
		/// <summary>
		/// Raw multi-object wrappers for the geometry values; the public view models below are what
		/// the view binds, and UpdateDimensionProperties refreshes those.
		/// </summary>
		private KmMultiObjectsProperty m_l1_Property;
		private KmMultiObjectsProperty m_l2_Property;
		private KmMultiObjectsProperty m_l3_Property;
		private KmMultiObjectsProperty m_l4_Property;
		private KmMultiObjectsProperty m_l5_Property;
		private KmMultiObjectsProperty m_l6_Property;
		private KmMultiObjectsProperty m_l7_Property;
		private KmMultiObjectsProperty m_l8_Property;
		private KmMultiObjectsProperty m_l9_Property;
		private KmFences_n_Property m_n_Property;
		private KmMultiObjectsProperty m_H_Property;
		private KmMultiObjectsProperty m_h1_Property;
		private KmMultiObjectsProperty m_hk_Property;

		//*******************************************************************
		//	L
		public KmMultiObjectsPropertyViewModel L_Property { get; protected set; }

		//  l1
		public KmMultiObjectsPropertyViewModel l1_Property { get; protected set; }

		//  l2
		public KmMultiObjectsPropertyViewModel l2_Property { get; protected set; }

		//  l3
		public KmMultiObjectsPropertyViewModel l3_Property { get; protected set; }

		//  l4
		public KmMultiObjectsPropertyViewModel l4_Property { get; protected set; }

		//  l5
		public KmMultiObjectsPropertyViewModel l5_Property { get; protected set; }

		//  l6
		public KmMultiObjectsPropertyViewModel l6_Property { get; protected set; }

		//  l7
		public KmMultiObjectsPropertyViewModel l7_Property { get; protected set; }

		//  l8
		public KmMultiObjectsPropertyViewModel l8_Property { get; protected set; }

		//  l9
		public KmMultiObjectsPropertyViewModel l9_Property { get; protected set; }

		//	n
		public KmFence_n_PropertyViewModel n_Property { get; protected set; }

		//  H
		public KmMultiObjectsPropertyViewModel H_Property { get; protected set; }

		//  h1
		public KmMultiObjectsPropertyViewModel h1_Property { get; protected set; }

		//  hk
		public KmMultiObjectsPropertyViewModel hk_Property { get; protected set; }

		//*******************************************************************
		//  вид (внешний вид)
		public KmMultiObjectsPropertyViewModel ViewProperty { get; protected set; }

		//*******************************************************************
		private KmMultiObjectsProperty m_View_Property;
		/// <summary>
		/// Three wrappers over the single m_View_Property, one per KmFenceInst.ViewType value.
		/// </summary>
		private KmMultiObjects_EnumProperty m_IsTopView_Property;
		private KmMultiObjects_EnumProperty m_IsSideView_Property;
		private KmMultiObjects_EnumProperty m_IsFrontView_Property;
		//
		public bool IsTopViewType
		{
			get { return m_IsTopView_Property != null ? m_IsTopView_Property.Value : false; }
			set
			{
				if (m_IsTopView_Property != null)
				{
					m_IsTopView_Property.Value = value;
				}
				// The callback fires on true and false writes alike, so all three view radio
				// states are re-read after any write to one of them.
				On_ViewType_Changed();
			}
		}
		public bool IsSideViewType
		{
			get { return m_IsSideView_Property != null ? m_IsSideView_Property.Value : false; }
			set
			{
				if (m_IsSideView_Property != null)
				{
					m_IsSideView_Property.Value = value;
				}
				On_ViewType_Changed();
			}
		}
		public bool IsFrontViewType
		{
			get { return m_IsFrontView_Property != null ? m_IsFrontView_Property.Value : false; }
			set
			{
				if (m_IsFrontView_Property != null)
				{
					m_IsFrontView_Property.Value = value;
				}
				On_ViewType_Changed();
			}
		}

		/// <summary>
		/// Converter shared by the three view-type wrappers.
		/// </summary>
		private FenceViewTypeConverter m_ViewTypeConverter = new FenceViewTypeConverter();

		//*******************************************************************
		// тип представления ("упрощенный" / "полнотельный")
		public KmMultiObjectsPropertyViewModel PresentTypeProperty { get; protected set; }

		//*******************************************************************
		private KmMultiObjectsProperty m_PresentType_Property;
		private KmMultiObjects_EnumProperty m_IsSchematicPresentType_Property;
		private KmMultiObjects_EnumProperty m_IsExactPresentType_Property;
		//
		public bool IsSchematicPresentType
		{
			//  Упрощенный
			get { return m_IsSchematicPresentType_Property != null ? m_IsSchematicPresentType_Property.Value : false; }
			set
			{
				if (m_IsSchematicPresentType_Property != null)
				{
					m_IsSchematicPresentType_Property.Value = value;
				}
				// Both present-type flags read one shared value, so both are re-notified, along
				// with CondTypeProperty.
				On_PresentType_Changed();
			}
		}
		public bool IsExactPresentType
		{
			//  Полнотельный
			get { return m_IsExactPresentType_Property != null ? m_IsExactPresentType_Property.Value : false; }
			set
			{
				if (m_IsExactPresentType_Property != null)
				{
					m_IsExactPresentType_Property.Value = value;
				}
				On_PresentType_Changed();
			}
		}

		/// <summary>
		/// True only when every selected fence reports IsFullViewAvailable; the loop stops at the
		/// first that does not and returns its false. An empty array gives true, and the foreach
		/// casts each entry to KmFenceInst.
		/// </summary>
		public bool IsFullViewAvailable
		{
			get
			{
				foreach (KmFenceInst fence in m_objects)
				{
					if (!fence.IsFullViewAvailable)
					{
						return fence.IsFullViewAvailable;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Converter used by the schematic and exact present-type wrappers.
		/// </summary>
		private McKM.UI.Converters.PresentType_Converter m_PresentType_Converter = new McKM.UI.Converters.PresentType_Converter();
		//*******************************************************************
		// 
		public KmMultiObjectsPropertyViewModel CondTypeProperty { get; protected set; }

		//*******************************************************************
		private KmMultiObjectsProperty m_CondType_Property;
		/// <summary>
		/// Four wrappers over m_CondType_Property, one per conditional display type.
		/// </summary>
		private KmMultiObjects_EnumProperty m_IsCondType1_Property;
		private KmMultiObjects_EnumProperty m_IsCondType2_Property;
		private KmMultiObjects_EnumProperty m_IsCondType3_Property;
		private KmMultiObjects_EnumProperty m_IsCondType4_Property;
		//
		public bool IsCondType1
		{
			get { return m_IsCondType1_Property != null ? m_IsCondType1_Property.Value : false; }
			set
			{
				if (m_IsCondType1_Property != null)
				{
					m_IsCondType1_Property.Value = value;
				}
				// Any write re-notifies all four flags, since they share one underlying value.
				On_CondType_Changed();
			}
		}
		public bool IsCondType2
		{
			get { return m_IsCondType2_Property != null ? m_IsCondType2_Property.Value : false; }
			set
			{
				if (m_IsCondType2_Property != null)
				{
					m_IsCondType2_Property.Value = value;
				}
				On_CondType_Changed();
			}
		}
		public bool IsCondType3
		{
			get { return m_IsCondType3_Property != null ? m_IsCondType3_Property.Value : false; }
			set
			{
				if (m_IsCondType3_Property != null)
				{
					m_IsCondType3_Property.Value = value;
				}
				On_CondType_Changed();
			}
		}
		public bool IsCondType4
		{
			get { return m_IsCondType4_Property != null ? m_IsCondType4_Property.Value : false; }
			set
			{
				if (m_IsCondType4_Property != null)
				{
					m_IsCondType4_Property.Value = value;
				}
				On_CondType_Changed();
			}
		}

		/// <summary>
		/// Converter used by the four conditional display wrappers.
		/// </summary>
		private PileTypeConditionalDisplayTypeConverter m_PileTypeConditionalDisplayConverter = new PileTypeConditionalDisplayTypeConverter();

		//*******************************************************************
		// 
		public KmMultiObjectsPropertyViewModel FencingType_Property { get; protected set; }

		//*******************************************************************
		private KmMultiObjectsProperty m_FencingType_Property;
		/// <summary>
		/// Two wrappers over m_FencingType_Property, matched by resource text.
		/// </summary>
		private KmMultiObjects_EnumProperty m_PerpendicularFencingType_Property;
		private KmMultiObjects_EnumProperty m_VerticalFencingType_Property;
		//
		public bool Is_Perpendicular_Type
		{
			get { return m_PerpendicularFencingType_Property != null ? m_PerpendicularFencingType_Property.Value : false; }
			set
			{
				if (m_PerpendicularFencingType_Property != null)
				{
					m_PerpendicularFencingType_Property.Value = value;
				}

				// Refreshes both fencing flags and FencingType_Property; no dimension refresh is
				// needed here, unlike the contour flags.
				Notify_FencingTypeChanged();
			}
		}
		public bool Is_Vertical_Type
		{
			get { return m_VerticalFencingType_Property != null ? m_VerticalFencingType_Property.Value : false; }
			set
			{
				if (m_VerticalFencingType_Property != null)
				{
					m_VerticalFencingType_Property.Value = value;
				}

				Notify_FencingTypeChanged();
			}
		}

		//*******************************************************************
		// учитывать в спецификации
		private KmMultiObjectsProperty m_IncludeInSpec_Property;
		//
		public KmMultiObjectsPropertyViewModel IncludeInSpec_Property { get; protected set; }

		//*******************************************************************
		// тип объекта
		private KmMultiObjectsProperty m_ObjectType_Property;
		//
		public KmMultiObjectsPropertyViewModel ObjectTypeProperty { get; protected set; }

		//*******************************************************************
		// "Позиция"
		private KmMultiObjectsProperty m_PartPosition_Property;
		//
		public KmMultiObjectsPropertyBaseViewModel PositionProperty { get; protected set; }
		//
		private ObservableCollection<PositionComboboxItemViewModel> m_Positions = new ObservableCollection<PositionComboboxItemViewModel>();
		//
		public ObservableCollection<PositionComboboxItemViewModel> Positions { get { return m_Positions; } }
		//
		private System.Windows.Data.ListCollectionView m_Positions_View;
		//
		public System.Windows.Data.ListCollectionView Positions_View { get { return m_Positions_View; } }

		//*******************************************************************
		// плита
		private KmMultiObjectsProperty m_IsBoardElementIncluded_Property;
		/// <summary>
		/// Raw board wrappers; only the included flag and the standard carry change callbacks.
		/// </summary>
		private KmMultiObjectsProperty m_BoardElementH_Property;
		private KmMultiObjectsProperty m_BoardElementL_Property;
		private KmMultiObjectsProperty m_BoardElementThickness_Property;
		private KmMultiObjectsProperty m_BoardElementStandard_Property;
		private KmMultiObjectsProperty m_BoardElementMaterial_Property;
		private KmMultiObjectsProperty m_BoardElementMarkType_Property;
		//
		public KmMultiObjectsPropertyViewModel IsBoardElementIncluded_Property { get; protected set; }
		//
		public KmMultiObjectsPropertyViewModel BoardElementH_Property { get; protected set; }
		//
		public KmMultiObjectsPropertyViewModel BoardElementL_Property { get; protected set; }
		//
		public KmMultiObjectsPropertyViewModel BoardElementThickness_Property { get; protected set; }
		//
		public KmMultiObjectsPropertyViewModel BoardElementStandard_Property { get; protected set; }
		//
		public KmMultiObjectsPropertyViewModel BoardElementMaterial_Property { get; protected set; }
		//
		public KmMultiObjectsPropertyViewModel BoardElementMarkType_Property { get; protected set; }

		//*******************************************************************
		// Параметры для перегородки
		private KmMultiObjectsProperty m_FenceMarkType_Property;
		//
		public KmMultiObjectsPropertyViewModel FenceMarkType_Property { get; protected set; }

		//*******************************************************************
		// поручень

		//
		private const int INDEX_HAND_RAIL = 0;
		//
		// 	тип профиля
		private KmMultiObjectsProperty m_HandRail_SectionType;
		//
		private KmFence_ContentProperty m_HandRailContent_Property;
		/// <summary>
		/// Hand rail content, material, length and mark wrappers; the content wrapper holds the
		/// chosen profile as element ID plus parameter code.
		/// </summary>
		private KmMultiObjectsProperty m_HandRailMaterial_Property;
		private KmMultiObjectsProperty m_HandRailLength_Property;
		private KmMultiObjectsProperty m_HandRailMarkType_Property;
		//
		public bool HandRail_Chanel_SectionType
		{
			get
			{
				// True only when every selected object has the same hand rail section type and it
				// equals Strings.FenceChannel. Mixed values make all six hand rail section flags
				// false, so no radio button shows as checked.
				if ((m_HandRail_SectionType != null) &&
					(m_HandRail_SectionType.AreValuesDifferent == false) &&
					(Strings.FenceChannel == (m_HandRail_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				// The assigned bool is not consulted: any write asks the section property to take
				// the channel text, and the TryToSetValue result is not checked. The six hand rail
				// flags are then re-notified so the radio group redraws.
				if (m_HandRail_SectionType != null)
				{
					m_HandRail_SectionType.TryToSetValue(Strings.FenceChannel);
				}

				On_HandRail_SectionType_Changed();
			}
		}
		public bool HandRail_AngleOfUnequal_SectionType
		{
			get
			{
				// Same test as the channel flag, against Strings.FenceAngleOfUnequal.
				if ((m_HandRail_SectionType != null) &&
					(m_HandRail_SectionType.AreValuesDifferent == false) &&
					(Strings.FenceAngleOfUnequal == (m_HandRail_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_HandRail_SectionType != null)
				{
					m_HandRail_SectionType.TryToSetValue(Strings.FenceAngleOfUnequal);
				}

				On_HandRail_SectionType_Changed();
			}
		}
		public bool HandRail_Angle_SectionType
		{
			get
			{
				// Same test against Strings.FenceAngle.
				if ((m_HandRail_SectionType != null) &&
					(m_HandRail_SectionType.AreValuesDifferent == false) &&
					(Strings.FenceAngle == (m_HandRail_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_HandRail_SectionType != null)
				{
					m_HandRail_SectionType.TryToSetValue(Strings.FenceAngle);
				}

				On_HandRail_SectionType_Changed();
			}
		}
		public bool HandRail_PipeRound_SectionType
		{
			get
			{
				if ((m_HandRail_SectionType != null) &&
					(m_HandRail_SectionType.AreValuesDifferent == false) &&
					(Strings.FencePipeRound == (m_HandRail_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_HandRail_SectionType != null)
				{
					m_HandRail_SectionType.TryToSetValue(Strings.FencePipeRound);
				}

				On_HandRail_SectionType_Changed();
			}
		}
		public bool HandRail_PipeSquare_SectionType
		{
			get
			{
				if ((m_HandRail_SectionType != null) &&
					(m_HandRail_SectionType.AreValuesDifferent == false) &&
					(Strings.FencePipeSquare == (m_HandRail_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_HandRail_SectionType != null)
				{
					m_HandRail_SectionType.TryToSetValue(Strings.FencePipeSquare);
				}

				On_HandRail_SectionType_Changed();
			}
		}
		public bool HandRail_PipeRectangular_SectionType
		{
			get
			{
				if ((m_HandRail_SectionType != null) &&
					(m_HandRail_SectionType.AreValuesDifferent == false) &&
					(Strings.FencePipeRectangular == (m_HandRail_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_HandRail_SectionType != null)
				{
					m_HandRail_SectionType.TryToSetValue(Strings.FencePipeRectangular);
				}

				On_HandRail_SectionType_Changed();
			}
		}

		//
		public KmMultiObjectsPropertyViewModel HandRailMaterial_Property { get; protected set; }

		//
		public KmMultiObjectsPropertyViewModel HandRailLength_Property { get; protected set; }

		//
		public KmMultiObjectsPropertyViewModel HandRailMarkType_Property { get; protected set; }


		//*******************************************************************
		// стойка

		//
		private const int INDEX_STAND = 1;
		//
		private KmMultiObjectsProperty m_Stand_SectionType;
		/// <summary>
		/// Stand wrappers, keyed with INDEX_STAND = 1, so the section key is fe_ST_1.
		/// </summary>
		private KmFence_ContentProperty m_StandContent_Property;
		private KmMultiObjectsProperty m_StandMaterial_Property;
		private KmMultiObjectsProperty m_StandLength_Property;
		private KmMultiObjectsProperty m_StandMarkType_Property;
		//
		public bool Stand_Chanel_SectionType
		{
			get
			{
				// Stand version of the section test: true only for a uniform value equal to
				// Strings.FenceChannel.
				if ((m_Stand_SectionType != null) &&
					(m_Stand_SectionType.AreValuesDifferent == false) &&
					(Strings.FenceChannel == (m_Stand_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_Stand_SectionType != null)
				{
					// Any write sets the channel text on fe_ST_1 and re-notifies the six stand
					// flags.
					m_Stand_SectionType.TryToSetValue(Strings.FenceChannel);
				}

				On_Stand_SectionType_Changed();
			}
		}
		public bool Stand_AngleOfUnequal_SectionType
		{
			get
			{
				if ((m_Stand_SectionType != null) &&
					(m_Stand_SectionType.AreValuesDifferent == false) &&
					(Strings.FenceAngleOfUnequal == (m_Stand_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_Stand_SectionType != null)
				{
					m_Stand_SectionType.TryToSetValue(Strings.FenceAngleOfUnequal);
				}

				On_Stand_SectionType_Changed();
			}
		}
		public bool Stand_Angle_SectionType
		{
			get
			{
				if ((m_Stand_SectionType != null) &&
					(m_Stand_SectionType.AreValuesDifferent == false) &&
					(Strings.FenceAngle == (m_Stand_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_Stand_SectionType != null)
				{
					m_Stand_SectionType.TryToSetValue(Strings.FenceAngle);
				}

				On_Stand_SectionType_Changed();
			}
		}
		public bool Stand_PipeRound_SectionType
		{
			get
			{
				if ((m_Stand_SectionType != null) &&
					(m_Stand_SectionType.AreValuesDifferent == false) &&
					(Strings.FencePipeRound == (m_Stand_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_Stand_SectionType != null)
				{
					m_Stand_SectionType.TryToSetValue(Strings.FencePipeRound);
				}

				On_Stand_SectionType_Changed();
			}
		}
		public bool Stand_PipeSquare_SectionType
		{
			get
			{
				if ((m_Stand_SectionType != null) &&
					(m_Stand_SectionType.AreValuesDifferent == false) &&
					(Strings.FencePipeSquare == (m_Stand_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_Stand_SectionType != null)
				{
					m_Stand_SectionType.TryToSetValue(Strings.FencePipeSquare);
				}

				On_Stand_SectionType_Changed();
			}
		}
		public bool Stand_PipeRectangular_SectionType
		{
			get
			{
				if ((m_Stand_SectionType != null) &&
					(m_Stand_SectionType.AreValuesDifferent == false) &&
					(Strings.FencePipeRectangular == (m_Stand_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_Stand_SectionType != null)
				{
					m_Stand_SectionType.TryToSetValue(Strings.FencePipeRectangular);
				}

				On_Stand_SectionType_Changed();
			}
		}

		//
		public KmMultiObjectsPropertyViewModel StandMaterial_Property { get; protected set; }

		//
		public KmMultiObjectsPropertyViewModel StandLength_Property { get; protected set; }

		//
		public KmMultiObjectsPropertyViewModel StandMarkType_Property { get; protected set; }

		//*******************************************************************
		// промежуточный элемент

		//
		private const int INDEX_INTERMEDIATE_ELEMENT = 2;
		//
		private KmMultiObjectsProperty m_IntermediateElement_SectionType;
		/// <summary>
		/// Intermediate element wrappers, keyed with INDEX_INTERMEDIATE_ELEMENT = 2.
		/// </summary>
		private KmFence_ContentProperty m_IntermediateElementContent_Property;
		private KmMultiObjectsProperty m_IntermediateElementMaterial_Property;
		private KmMultiObjectsProperty m_IntermediateElementLength_Property;
		private KmMultiObjectsProperty m_IntermediateElementMarkType_Property;
		//
		public bool IntermediateElement_Chanel_SectionType
		{
			get
			{
				// Intermediate element version of the section test, against Strings.FenceChannel.
				if ((m_IntermediateElement_SectionType != null) &&
					(m_IntermediateElement_SectionType.AreValuesDifferent == false) &&
					(Strings.FenceChannel == (m_IntermediateElement_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_IntermediateElement_SectionType != null)
				{
					m_IntermediateElement_SectionType.TryToSetValue(Strings.FenceChannel);
				}

				On_IntermediateElement_SectionType_Changed();
			}
		}
		public bool IntermediateElement_AngleOfUnequal_SectionType
		{
			get
			{
				if ((m_IntermediateElement_SectionType != null) &&
					(m_IntermediateElement_SectionType.AreValuesDifferent == false) &&
					(Strings.FenceAngleOfUnequal == (m_IntermediateElement_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_IntermediateElement_SectionType != null)
				{
					m_IntermediateElement_SectionType.TryToSetValue(Strings.FenceAngleOfUnequal);
				}

				On_IntermediateElement_SectionType_Changed();
			}
		}
		public bool IntermediateElement_Angle_SectionType
		{
			get
			{
				if ((m_IntermediateElement_SectionType != null) &&
					(m_IntermediateElement_SectionType.AreValuesDifferent == false) &&
					(Strings.FenceAngle == (m_IntermediateElement_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_IntermediateElement_SectionType != null)
				{
					m_IntermediateElement_SectionType.TryToSetValue(Strings.FenceAngle);
				}

				On_IntermediateElement_SectionType_Changed();
			}
		}
		public bool IntermediateElement_PipeRound_SectionType
		{
			get
			{
				if ((m_IntermediateElement_SectionType != null) &&
					(m_IntermediateElement_SectionType.AreValuesDifferent == false) &&
					(Strings.FencePipeRound == (m_IntermediateElement_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_IntermediateElement_SectionType != null)
				{
					m_IntermediateElement_SectionType.TryToSetValue(Strings.FencePipeRound);
				}

				On_IntermediateElement_SectionType_Changed();
			}
		}
		public bool IntermediateElement_PipeSquare_SectionType
		{
			get
			{
				if ((m_IntermediateElement_SectionType != null) &&
					(m_IntermediateElement_SectionType.AreValuesDifferent == false) &&
					(Strings.FencePipeSquare == (m_IntermediateElement_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_IntermediateElement_SectionType != null)
				{
					m_IntermediateElement_SectionType.TryToSetValue(Strings.FencePipeSquare);
				}

				On_IntermediateElement_SectionType_Changed();
			}
		}
		public bool IntermediateElement_PipeRectangular_SectionType
		{
			get
			{
				if ((m_IntermediateElement_SectionType != null) &&
					(m_IntermediateElement_SectionType.AreValuesDifferent == false) &&
					(Strings.FencePipeRectangular == (m_IntermediateElement_SectionType.GetValue() as string)))
				{
					return true;
				}
				return false;
			}
			set
			{
				if (m_IntermediateElement_SectionType != null)
				{
					m_IntermediateElement_SectionType.TryToSetValue(Strings.FencePipeRectangular);
				}

				On_IntermediateElement_SectionType_Changed();
			}
		}

		//
		public KmMultiObjectsPropertyViewModel IntermediateElementMaterial_Property { get; protected set; }

		//
		public KmMultiObjectsPropertyViewModel IntermediateElementLength_Property { get; protected set; }

		//
		public KmMultiObjectsPropertyViewModel IntermediateElementMarkType_Property { get; protected set; }

		//*******************************************************************
		//  Коллекция профилей
		private ObservableCollection<dbElementViewModel> m_ProfilesColl = new ObservableCollection<dbElementViewModel>();
		//
		public ObservableCollection<dbElementViewModel> ProfilesColl { get { return m_ProfilesColl; } }

		//*******************************************************************
		//  Элементы списка профилей
		private ObservableCollection<DBElement_ListViewItem> m_Profiles_ListViewItems = new ObservableCollection<DBElement_ListViewItem>();
		//
		public ObservableCollection<DBElement_ListViewItem> Profiles_ListViewItems
		{
			get
			{
				// Each read clears the same collection and wraps every ProfilesColl row in a new
				// DBElement_ListViewItem whose DataContext is that row. Update_Profiles raises
				// this property's notification after rebuilding ProfilesColl, so bindings fetch
				// freshly wrapped items.
				m_Profiles_ListViewItems.Clear();
				foreach (dbElementViewModel profileVM in ProfilesColl)
				{
					DBElement_ListViewItem listViewItem = new DBElement_ListViewItem();
					listViewItem.DataContext = profileVM;
					m_Profiles_ListViewItems.Add(listViewItem);
				}
				return m_Profiles_ListViewItems;
			}
		}

		/// <summary>
		/// Выбранный профиль
		/// </summary>
		private dbElementViewModel m_SelectedProfile;
		//
		public dbElementViewModel SelectedProfile
		{
			get { return m_SelectedProfile; }
			set
			{
				// Set by the three *_SetSelectedDbElemViewModelDelegate callbacks, which profile
				// rows receive at construction.
				if (value != m_SelectedProfile)
				{
					m_SelectedProfile = value;
					NotifyPropertyChanged(() => SelectedProfile);
				}
			}
		}

		//*******************************************************************
		//  Свойство длины выбранного элемента ограждения.
		//  
		public KmMultiObjectsPropertyViewModel ProfileLength_Property
		{
			get
			{
				// Checks run in the order hand rail, intermediate element, stand, as in
				// UpdateProfileRadioButtons. Null when no element is checked, which that method
				// prevents once it has run.
				if (Is_HandRailBtn_Checked)
				{
					return HandRailLength_Property;
				}
				if (Is_IntermElemBtn_Checked)
				{
					return IntermediateElementLength_Property;
				}
				if (Is_StandBtn_Checked)
				{
					return StandLength_Property;
				}
				return null;
			}
		}

		//*******************************************************************
		//  Свойство материала выбранного элемента ограждения.
		//  
		public KmMultiObjectsPropertyViewModel ProfileMaterial_Property
		{
			get
			{
				// Same routing as ProfileLength_Property, returning the checked element's material
				// view model.
				if (Is_HandRailBtn_Checked)
				{
					return HandRailMaterial_Property;
				}
				if (Is_IntermElemBtn_Checked)
				{
					return IntermediateElementMaterial_Property;
				}
				if (Is_StandBtn_Checked)
				{
					return StandMaterial_Property;
				}
				return null;
			}
		}

		//*******************************************************************
		public bool Chanel_SectionType
		{
			get
			{
				// Reads the checked element's own channel flag; false when none is checked.
				if (Is_HandRailBtn_Checked)
				{
					return HandRail_Chanel_SectionType;
				}
				if (Is_IntermElemBtn_Checked)
				{
					return IntermediateElement_Chanel_SectionType;
				}
				if (Is_StandBtn_Checked)
				{
					return Stand_Chanel_SectionType;
				}

				return false;
			}
			set
			{
				if (Is_HandRailBtn_Checked)
				{
					// Writes through the checked element's flag, which notifies that element's six
					// flags; On_SectionType_Changed then refreshes the generic flags, the element
					// summary, the profile list and the selected row. Example: stand checked,
					// Chanel_SectionType = true writes Strings.FenceChannel to fe_ST_1 and reloads
					// profiles for that section.
					HandRail_Chanel_SectionType = value;
				}
				else
				if (Is_IntermElemBtn_Checked)
				{
					IntermediateElement_Chanel_SectionType = value;
				}
				else
				if (Is_StandBtn_Checked)
				{
					Stand_Chanel_SectionType = value;
				}

				On_SectionType_Changed();
			}
		}
		/// <summary>
		/// Same routing as Chanel_SectionType, for the unequal angle section.
		/// </summary>
		public bool AngleOfUnequal_SectionType
		{
			get
			{
				if (Is_HandRailBtn_Checked)
				{
					return HandRail_AngleOfUnequal_SectionType;
				}
				if (Is_IntermElemBtn_Checked)
				{
					return IntermediateElement_AngleOfUnequal_SectionType;
				}
				if (Is_StandBtn_Checked)
				{
					return Stand_AngleOfUnequal_SectionType;
				}

				return false;
			}
			set
			{
				if (Is_HandRailBtn_Checked)
				{
					HandRail_AngleOfUnequal_SectionType = value;
				}
				else
				if (Is_IntermElemBtn_Checked)
				{
					IntermediateElement_AngleOfUnequal_SectionType = value;
				}
				else
				if (Is_StandBtn_Checked)
				{
					Stand_AngleOfUnequal_SectionType = value;
				}

				On_SectionType_Changed();
			}
		}
		/// <summary>
		/// Same routing, for the equal angle section.
		/// </summary>
		public bool Angle_SectionType
		{
			get
			{
				if (Is_HandRailBtn_Checked)
				{
					return HandRail_Angle_SectionType;
				}
				if (Is_IntermElemBtn_Checked)
				{
					return IntermediateElement_Angle_SectionType;
				}
				if (Is_StandBtn_Checked)
				{
					return Stand_Angle_SectionType;
				}

				return false;
			}
			set
			{
				if (Is_HandRailBtn_Checked)
				{
					HandRail_Angle_SectionType = value;
				}
				else
				if (Is_IntermElemBtn_Checked)
				{
					IntermediateElement_Angle_SectionType = value;
				}
				else
				if (Is_StandBtn_Checked)
				{
					Stand_Angle_SectionType = value;
				}

				On_SectionType_Changed();
			}
		}
		/// <summary>
		/// Same routing, for the round pipe section.
		/// </summary>
		public bool PipeRound_SectionType
		{
			get
			{
				if (Is_HandRailBtn_Checked)
				{
					return HandRail_PipeRound_SectionType;
				}
				if (Is_IntermElemBtn_Checked)
				{
					return IntermediateElement_PipeRound_SectionType;
				}
				if (Is_StandBtn_Checked)
				{
					return Stand_PipeRound_SectionType;
				}

				return false;
			}
			set
			{
				if (Is_HandRailBtn_Checked)
				{
					HandRail_PipeRound_SectionType = value;
				}
				else
				if (Is_IntermElemBtn_Checked)
				{
					IntermediateElement_PipeRound_SectionType = value;
				}
				else
				if (Is_StandBtn_Checked)
				{
					Stand_PipeRound_SectionType = value;
				}

				On_SectionType_Changed();
			}
		}
		/// <summary>
		/// Same routing, for the square pipe section.
		/// </summary>
		public bool PipeSquare_SectionType
		{
			get
			{
				if (Is_HandRailBtn_Checked)
				{
					return HandRail_PipeSquare_SectionType;
				}
				if (Is_IntermElemBtn_Checked)
				{
					return IntermediateElement_PipeSquare_SectionType;
				}
				if (Is_StandBtn_Checked)
				{
					return Stand_PipeSquare_SectionType;
				}

				return false;
			}
			set
			{
				if (Is_HandRailBtn_Checked)
				{
					HandRail_PipeSquare_SectionType = value;
				}
				else
				if (Is_IntermElemBtn_Checked)
				{
					IntermediateElement_PipeSquare_SectionType = value;
				}
				else
				if (Is_StandBtn_Checked)
				{
					Stand_PipeSquare_SectionType = value;
				}

				On_SectionType_Changed();
			}
		}
		/// <summary>
		/// Same routing, for the rectangular pipe section.
		/// </summary>
		public bool PipeRectangular_SectionType
		{
			get
			{
				if (Is_HandRailBtn_Checked)
				{
					return HandRail_PipeRectangular_SectionType;
				}
				if (Is_IntermElemBtn_Checked)
				{
					return IntermediateElement_PipeRectangular_SectionType;
				}
				if (Is_StandBtn_Checked)
				{
					return Stand_PipeRectangular_SectionType;
				}

				return false;
			}
			set
			{
				if (Is_HandRailBtn_Checked)
				{
					HandRail_PipeRectangular_SectionType = value;
				}
				else
				if (Is_IntermElemBtn_Checked)
				{
					IntermediateElement_PipeRectangular_SectionType = value;
				}
				else
				if (Is_StandBtn_Checked)
				{
					Stand_PipeRectangular_SectionType = value;
				}

				On_SectionType_Changed();
			}
		}
		//*******************************************************************
		//  Свойство короткого описания данных о выбранном профиле.
		//  Далее можно вывести в однострочный текствый блок.
		//  
		private string m_strHandRailInfo = String.Empty;
		//
		public string HandRailInfo
		{
			get { return m_strHandRailInfo; }
			protected set
			{
				// Filled only by Update_HandRailInfo from GetProfileInfo; notifies only when the
				// text changes.
				if (value != m_strHandRailInfo)
				{
					m_strHandRailInfo = value;
					NotifyPropertyChanged(() => HandRailInfo);
				}
			}
		}

		//*******************************************************************
		//  Свойство короткого описания данных о выбранном профиле.
		//  Далее можно вывести в однострочный текствый блок.
		//  
		private string m_strIntermidElemInfo = String.Empty;
		//
		public string IntermidElemInfo
		{
			get { return m_strIntermidElemInfo; }
			protected set
			{
				// Filled only by Update_IntermidElemInfo.
				if (value != m_strIntermidElemInfo)
				{
					m_strIntermidElemInfo = value;
					NotifyPropertyChanged(() => IntermidElemInfo);
				}
			}
		}

		//*******************************************************************
		//  Свойство короткого описания данных о выбранном профиле.
		//  Далее можно вывести в однострочный текствый блок.
		//  
		private string m_strStandInfo = String.Empty;
		//
		public string StandInfo
		{
			get { return m_strStandInfo; }
			protected set
			{
				// Filled only by Update_StandInfo.
				if (value != m_strStandInfo)
				{
					m_strStandInfo = value;
					NotifyPropertyChanged(() => StandInfo);
				}
			}
		}

		//*******************************************************************
		//  секции в диалоге
		//  раскрыта ли секция Профиль
		private bool m_IsProfileSectionExpanded = false;
		//
		public bool IsProfileSectionExpanded
		{
			get { return m_IsProfileSectionExpanded; }
			set
			{
				// This and the five section flags below are saved by WritePropertiesToRegistry and
				// restored on construction.
				if (value != m_IsProfileSectionExpanded)
				{
					m_IsProfileSectionExpanded = value;
					NotifyPropertyChanged(() => IsProfileSectionExpanded);
				}
			}
		}
		//  Раскрыта ли секция "Плита"
		private bool m_IsBoardElementSectionExpanded = false;
		//
		public bool IsBoardElementSectionExpanded
		{
			get { return m_IsBoardElementSectionExpanded; }
			set
			{
				if (value != m_IsBoardElementSectionExpanded)
				{
					m_IsBoardElementSectionExpanded = value;
					NotifyPropertyChanged(() => IsBoardElementSectionExpanded);
				}
			}
		}
		//  Раскрыта ли секция "Геометрия" => L, H
		private bool m_IsGeometrySectionExpanded = false;
		//
		public bool IsGeometrySectionExpanded
		{
			get { return m_IsGeometrySectionExpanded; }
			set
			{
				if (value != m_IsGeometrySectionExpanded)
				{
					m_IsGeometrySectionExpanded = value;
					NotifyPropertyChanged(() => IsGeometrySectionExpanded);
				}
			}
		}
		//  Раскрыта ли секция "Вид" => type, presentType(Схематичное, Полнотельное, полный вид)
		private bool m_IsViewSectionExpanded = false;
		//
		public bool IsViewSectionExpanded
		{
			get { return m_IsViewSectionExpanded; }
			set
			{
				if (value != m_IsViewSectionExpanded)
				{
					m_IsViewSectionExpanded = value;
					NotifyPropertyChanged(() => IsViewSectionExpanded);
				}
			}
		}

		//  Раскрыта ли секция "Ведомость" => учитывать в спецификации (очень нужно), позиция (заинтересует только для ведомости)
		private bool m_IsStatementSectionExpanded = false;
		//
		public bool IsStatementSectionExpanded
		{
			get { return m_IsStatementSectionExpanded; }
			set
			{
				if (value != m_IsStatementSectionExpanded)
				{
					m_IsStatementSectionExpanded = value;
					NotifyPropertyChanged(() => IsStatementSectionExpanded);
				}
			}
		}

		//  Раскрыта ли секция "Маркировка" => маркировка при выводе на печать
		private bool m_IsMarkTypeSectionExpanded = false;
		//
		public bool IsMarkTypeSectionExpanded
		{
			get { return m_IsMarkTypeSectionExpanded; }
			set
			{
				if (value != m_IsMarkTypeSectionExpanded)
				{
					m_IsMarkTypeSectionExpanded = value;
					NotifyPropertyChanged(() => IsMarkTypeSectionExpanded);
				}
			}
		}

		//*******************************************************************
		private bool m_Is_HandRailBtn_Checked = false;
		//
		public bool Is_HandRailBtn_Checked
		{
			get { return m_Is_HandRailBtn_Checked; }
			set
			{
				if (value != m_Is_HandRailBtn_Checked)
				{
					m_Is_HandRailBtn_Checked = value;

					// The other two fields are cleared directly, not through their setters, so
					// their setters do not each recurse into UpdateProfileRadioButtons. Unchecking
					// also goes there: turning hand rail off while it is the only checked element
					// switches it straight back on.
					if(m_Is_HandRailBtn_Checked)
					{
						m_Is_IntermElemBtn_Checked = false;
						m_Is_StandBtn_Checked = false;
					}

					UpdateProfileRadioButtons();
				}
			}
		}
		//
		private bool m_Is_IntermElemBtn_Checked = false;
		//
		public bool Is_IntermElemBtn_Checked
		{
			get { return m_Is_IntermElemBtn_Checked; }
			set
			{
				if (value != m_Is_IntermElemBtn_Checked)
				{
					m_Is_IntermElemBtn_Checked = value;

					// Checking the intermediate element clears hand rail and stand fields, then
					// normalizes and notifies all three.
					if (m_Is_IntermElemBtn_Checked)
					{
						m_Is_HandRailBtn_Checked = false;
						m_Is_StandBtn_Checked = false;
					}

					UpdateProfileRadioButtons();
				}
			}
		}

		//*******************************************************************
		private bool m_Is_IntermElemBtn_Enabled = false;
		//
		public bool Is_IntermElemBtn_Enabled
		{
			get { return m_Is_IntermElemBtn_Enabled; }
			private set
			{
				if (value != m_Is_IntermElemBtn_Enabled)
				{
					m_Is_IntermElemBtn_Enabled = value;

					// When the button becomes disabled while checked, the selection moves to hand
					// rail by field writes. The refresh below then notifies all three buttons,
					// reloads profiles for hand rail and re-reads the dimensions.
					if (m_Is_IntermElemBtn_Enabled == false)
					{
						if (this.Is_IntermElemBtn_Checked == true)
						{
							m_Is_HandRailBtn_Checked = true;
							m_Is_IntermElemBtn_Checked = false;
						}
					}

					UpdateProfileRadioButtons();
					UpdateDimensionProperties();

					NotifyPropertyChanged(() => Is_IntermElemBtn_Enabled);
				}
			}
		}

		//*******************************************************************
		private bool m_Is_StandBtn_Checked = false;
		//
		public bool Is_StandBtn_Checked
		{
			get { return m_Is_StandBtn_Checked; }
			set
			{
				if (value != m_Is_StandBtn_Checked)
				{
					m_Is_StandBtn_Checked = value;

					// Checking the stand clears the other two fields; unchecking it while it is
					// the only one checked ends with hand rail checked.
					if (m_Is_StandBtn_Checked)
					{
						m_Is_HandRailBtn_Checked = false;
						m_Is_IntermElemBtn_Checked = false;
					}

					UpdateProfileRadioButtons();
				}
			}
		}

		//*******************************************************************
		private void Notify_FencingTypeChanged()
		{
			NotifyPropertyChanged(() => Is_Perpendicular_Type);
			NotifyPropertyChanged(() => Is_Vertical_Type);
			NotifyPropertyChanged(() => FencingType_Property);
		}


		//*******************************************************************
		private void Notify_ContourTypeChanged()
		{
			// Unlike the fencing type notifier, this also refreshes dimensions after a contour
			// change.
			NotifyPropertyChanged(() => Is_Straight_Contour);
			NotifyPropertyChanged(() => Is_Custom_Contour);
			NotifyPropertyChanged(() => ContourTypeProperty);
			UpdateDimensionProperties();
		}


		//*******************************************************************
		//  Получить реестровые ключи, в которых сохраняются настройки данного диалога.
		private Renlelia.Settings.RegStorage GetRegStorage()
		{
			// Storage for this dialog, located by StringRegistryRootKey; may be null, which both
			// read and write handle by returning.
			return KmDialogsUtils.GetRegStorage(StringRegistryRootKey);
		}


		//*******************************************************************
		//  Сохранить значения настроек в реестр
		public void WritePropertiesToRegistry()
		{
			// Nothing is saved when no storage is returned. Values are bool.ToString(), so True or
			// False, under keys equal to the property names produced by Util.GetNameOf.
			Renlelia.Settings.RegStorage regStorage = GetRegStorage();
			if (regStorage == null)
			{
				return;
			}
			//  Раскрыта ли секция "Профиль"
			regStorage[Util.GetNameOf(() => IsProfileSectionExpanded)] = IsProfileSectionExpanded.ToString();
			//  Раскрыта ли секция "Плита"
			regStorage[Util.GetNameOf(() => IsBoardElementSectionExpanded)] = IsBoardElementSectionExpanded.ToString();
			//  Раскрыта ли секция "Геометрия"
			regStorage[Util.GetNameOf(() => IsGeometrySectionExpanded)] = IsGeometrySectionExpanded.ToString();
			//  Раскрыта ли секция "Вид"
			regStorage[Util.GetNameOf(() => IsViewSectionExpanded)] = IsViewSectionExpanded.ToString();
			//  Раскрыта ли секция "Ведомость"
			regStorage[Util.GetNameOf(() => IsStatementSectionExpanded)] = IsStatementSectionExpanded.ToString();
			//  Раскрыта ли секция "Маркировка"
			regStorage[Util.GetNameOf(() => IsMarkTypeSectionExpanded)] = IsMarkTypeSectionExpanded.ToString();


			//  Выбрано ли положение Поручня
			regStorage[Util.GetNameOf(() => Is_HandRailBtn_Checked)] = Is_HandRailBtn_Checked.ToString();
			//  Выбрано ли положение Стойка
			regStorage[Util.GetNameOf(() => Is_StandBtn_Checked)] = Is_StandBtn_Checked.ToString();
			//  Выбрано ли положение Промежуточный элемент
			regStorage[Util.GetNameOf(() => Is_IntermElemBtn_Checked)] = Is_IntermElemBtn_Checked.ToString();
				   			 
			// Insert modes are saved for any initial edit, while ReadPropertiesFromRegistry
			// restores them only when an initial edit has exactly one object.
			if(IsInitialEdit)
			{
				regStorage[Util.GetNameOf(() => IsLoopInsert)] = IsLoopInsert.ToString();
				regStorage[Util.GetNameOf(() => MultipleInsert)] = MultipleInsert.ToString();
			}

		}
		//*******************************************************************
		//  Прочитать значения настроек в реестра
		public void ReadPropertiesFromRegistry()
		{
			try
			{
				// Any exception is swallowed, so a failed read keeps the values applied before it
				// and defaults for the rest.
				Renlelia.Settings.RegStorage regStorage = GetRegStorage();
				if (regStorage == null)
				{
					return;
				}
				//  Прочитать значения параметров (без предварительных сравнений - если значения совпадают с имющимися, значит происходит только прочтение регистра)
				bool bTemp = false;

				//  Раскрыта ли секция "Профиль"
				string nameLocal = Util.GetNameOf(() => IsProfileSectionExpanded);
				// A value is applied only when RegRead_bool succeeds; the setters then skip values
				// equal to the current ones.
				if (KmDialogsUtils.RegRead_bool(regStorage, nameLocal, out bTemp))
				{
					IsProfileSectionExpanded = bTemp;
				}

				//  Раскрыта ли секция "Плита"
				nameLocal = Util.GetNameOf(() => IsBoardElementSectionExpanded);
				if (KmDialogsUtils.RegRead_bool(regStorage, nameLocal, out bTemp))
				{
					IsBoardElementSectionExpanded = bTemp;
				}

				//  Раскрыта ли секция "Геометрия"
				nameLocal = Util.GetNameOf(() => IsGeometrySectionExpanded);
				if (KmDialogsUtils.RegRead_bool(regStorage, nameLocal, out bTemp))
				{
					IsGeometrySectionExpanded = bTemp;
				}

				//  Раскрыта ли секция "Вид"
				nameLocal = Util.GetNameOf(() => IsViewSectionExpanded);
				if (KmDialogsUtils.RegRead_bool(regStorage, nameLocal, out bTemp))
				{
					IsViewSectionExpanded = bTemp;
				}

				//  Раскрыта ли секция "Ведомость"
				nameLocal = Util.GetNameOf(() => IsStatementSectionExpanded);
				if (KmDialogsUtils.RegRead_bool(regStorage, nameLocal, out bTemp))
				{
					IsStatementSectionExpanded = bTemp;
				}

				//  Раскрыта ли секция "Маркировка"
				nameLocal = Util.GetNameOf(() => IsMarkTypeSectionExpanded);
				if (KmDialogsUtils.RegRead_bool(regStorage, nameLocal, out bTemp))
				{
					IsMarkTypeSectionExpanded = bTemp;
				}

				//  Выбрано ли положение Поручня
				nameLocal = Util.GetNameOf(() => Is_HandRailBtn_Checked);
				if (KmDialogsUtils.RegRead_bool(regStorage, nameLocal, out bTemp))
				{
					// Button states go through their public setters, so a stored True clears the
					// other two and runs UpdateProfileRadioButtons. Reads go hand rail, stand,
					// intermediate element, so a later stored True wins: stored hand rail True and
					// stand True end with stand checked.
					Is_HandRailBtn_Checked = bTemp;
				}

				//  Выбрано ли положение Стойка
				nameLocal = Util.GetNameOf(() => Is_StandBtn_Checked);
				if (KmDialogsUtils.RegRead_bool(regStorage, nameLocal, out bTemp))
				{
					Is_StandBtn_Checked = bTemp;
				}

				//  Выбрано ли положение Промежуточный элемент
				nameLocal = Util.GetNameOf(() => Is_IntermElemBtn_Checked);
				if (KmDialogsUtils.RegRead_bool(regStorage, nameLocal, out bTemp))
				{
					Is_IntermElemBtn_Checked = bTemp;
				}

				// Through the setters, the stronger rule holds: reading MultipleInsert True after
				// IsLoopInsert True leaves loop insert off.
				if(EditObjectsCount == 1 && IsInitialEdit)
				{
					nameLocal = Util.GetNameOf(() => IsLoopInsert);
					if (KmDialogsUtils.RegRead_bool(regStorage, nameLocal, out bTemp))
					{
						IsLoopInsert = bTemp;
					}

					nameLocal = Util.GetNameOf(() => MultipleInsert);
					if (KmDialogsUtils.RegRead_bool(regStorage, nameLocal, out bTemp))
					{
						MultipleInsert = bTemp;
					}
				}
			}
			catch
			{
			}
		}


		//*******************************************************************
		private KmObject.SelRules m_rules;
		//
		private KmObject.SelRules GetRulesDelegate()
		{
			// Handed to every dbElementViewModel row built in UpdateProfilesCollection; returns
			// the rules read in the constructor, or null if none were read.
			return m_rules;
		}
		/// <summary>
		/// Passed to every hand rail profile row; the stand and intermediate element versions below
		/// make the same assignment.
		/// </summary>
		private void HandRail_SetSelectedDbElemViewModelDelegate(dbElementViewModel selectedDbElemVM)
		{
			SelectedProfile = selectedDbElemVM;
		}

		//*******************************************************************
		private void On_ViewType_Changed()
		{
			// The three flags share one value, so all are re-notified together.
			NotifyPropertyChanged(() => IsTopViewType);
			NotifyPropertyChanged(() => IsSideViewType);
			NotifyPropertyChanged(() => IsFrontViewType);
		}

		//*******************************************************************
		private void On_PresentType_Changed()
		{
			NotifyPropertyChanged(() => IsSchematicPresentType);
			NotifyPropertyChanged(() => IsExactPresentType);

			// CondTypeProperty is re-notified too, so controls bound to it re-evaluate after the
			// present type changes.
			NotifyPropertyChanged(() => CondTypeProperty);
		}
		//*******************************************************************
		private void On_CondType_Changed()
		{
			// Re-notifies all four conditional display flags after any one is written.
			NotifyPropertyChanged(() => IsCondType1);
			NotifyPropertyChanged(() => IsCondType2);
			NotifyPropertyChanged(() => IsCondType3);
			NotifyPropertyChanged(() => IsCondType4);
		}


		//*******************************************************************
		//  секции - таблицы профилей
		private void On_SectionType_Changed()
		{
			// The six generic flags route by the checked element, so they are re-read whenever the
			// section type or the checked element changes.
			NotifyPropertyChanged(() => Chanel_SectionType);
			NotifyPropertyChanged(() => AngleOfUnequal_SectionType);
			NotifyPropertyChanged(() => Angle_SectionType);
			NotifyPropertyChanged(() => PipeRound_SectionType);
			NotifyPropertyChanged(() => PipeSquare_SectionType);
			NotifyPropertyChanged(() => PipeRectangular_SectionType);

			// Only the checked element's summary is rebuilt here; the other two keep their last
			// text.
			if (Is_HandRailBtn_Checked)
			{
				Update_HandRailInfo();
			}
			else if (Is_IntermElemBtn_Checked)
			{
				Update_IntermidElemInfo();
			}
			else if (Is_StandBtn_Checked)
			{
				Update_StandInfo();
			}

			// Profiles are reloaded before the selection sync so UpdateSelectedProfile searches
			// the fresh rows.
			Update_Profiles();
			Update_SelectedProfile();
		}

		//*******************************************************************
		//  Доступность кнопки промежуточного элемента
		private void UpdateIntermElemBtn_Enabled()
		{
			if ((m_objects != null) && (m_objects.Count() > 0))
			{
				// The button is disabled when any selected object stores Strings.No under
				// fe_isIntermediateElementOn. A missing property, a non-string value or any other
				// text counts as enabled; a null or empty selection leaves the state unchanged.
				bool bEnabled = true;
				foreach (IMcDynamicProperties objWithProperty in m_objects)
				{
					McDynamicProperty property = objWithProperty.GetProperty("fe_isIntermediateElementOn");
					if (property != null)
					{
						string strValue = property.GetValue() as string;
						if ((strValue != null) && (strValue == Strings.No))
						{
							bEnabled = false;
							break;
						}
					}
				}
				Is_IntermElemBtn_Enabled = bEnabled;
				// The setter moves the selection only when the enabled state changes. This check
				// covers the case where it was already false, as it is on construction, so the
				// setter did nothing.
				if ((bEnabled == false) && m_Is_IntermElemBtn_Checked)
				{
					Is_HandRailBtn_Checked = true;
				}
			}
		}

		//*******************************************************************
		//  Включить/выключить промежуточный элемент у всех редактируемых объектов
		public void SetIsIntermediateElementOn(bool val)
		{
			if ((m_objects != null) && (m_objects.Count() > 0))
			{
				// Writes Strings.Yes or Strings.No to each object that has the property with a
				// string value, skipping objects already holding the target text.
				foreach (IMcDynamicProperties objWithProperty in m_objects)
				{
					McDynamicProperty property = objWithProperty.GetProperty("fe_isIntermediateElementOn");
					if (property != null)
					{
						string strValue = property.GetValue() as string;
						if (strValue != null)
						{
							string strNewValue = val ? Strings.Yes : Strings.No;
							if (strValue != strNewValue)
							{
								property.SetValue(strNewValue);
							}
						}
					}
				}
			}
			// Recomputed even when nothing was written, so the button state follows the objects.
			UpdateIntermElemBtn_Enabled();
		}

		//*******************************************************************
		//  Согласование состояния кнопок выбора элемента ограждения (выбрана ровно одна)
		private void UpdateProfileRadioButtons()
		{
			// Enforces exactly one checked element with priority hand rail, intermediate element,
			// stand: later checked ones are cleared, and if none is checked hand rail is checked.
			// Example: intermediate and stand both true gives intermediate only; all false gives
			// hand rail.
			bool bAnyChecked = false;
			if (m_Is_HandRailBtn_Checked)
			{
				bAnyChecked = true;
			}
			if (m_Is_IntermElemBtn_Checked)
			{
				if (bAnyChecked)
				{
					m_Is_IntermElemBtn_Checked = false;
				}
				else
				{
					bAnyChecked = true;
				}
			}
			if (m_Is_StandBtn_Checked)
			{
				if (bAnyChecked)
				{
					m_Is_StandBtn_Checked = false;
				}
				else
				{
					bAnyChecked = true;
				}
			}
			if (bAnyChecked == false)
			{
				m_Is_HandRailBtn_Checked = true;
			}

			NotifyPropertyChanged(() => Is_HandRailBtn_Checked);
			NotifyPropertyChanged(() => Is_IntermElemBtn_Checked);
			NotifyPropertyChanged(() => Is_StandBtn_Checked);

			// Runs on every call, so even a no-op normalization reloads the profile list and
			// summary.
			On_SectionType_Changed();

			NotifyPropertyChanged(() => ProfileLength_Property);
			// The routed length and material view models change with the checked element, so after
			// the notification each is also re-read from its objects.
			if (ProfileLength_Property != null)
			{
				ProfileLength_Property.Update(false);
			}
			NotifyPropertyChanged(() => ProfileMaterial_Property);
			if (ProfileMaterial_Property != null)
			{
				ProfileMaterial_Property.Update(false);
			}
		}

		//*******************************************************************
		// 
		private void EditObjectTypes_Execute(object parameter)
		{
			try
			{
				// rfTypeDat preselects the object type in the specification settings dialog. It
				// stays null when the object type differs across objects, the first entry is not a
				// fence with a project, or no matching PartKM subtype is found.
				RfElementType.RfTypeData rfTypeDat = null;
				KmMultiObjectsPropertyViewModel pVM = this.ObjectTypeProperty;
				if ((pVM != null) && (pVM.AreValuesDifferent == false) && (m_objects != null) && (m_objects.Count() > 0))
				{
					KmFenceInst fence = m_objects[0] as KmFenceInst;
					if ((fence != null) && (fence.MetaFence != null) && (fence.MetaFence.Project != null))
					{
						RfElementType.RfTypeData rfTypeDat2 = null;
						RfElementType rfT = fence.MetaFence.Project.GetRfElement("PartKM");
						if ((rfT != null) && rfT.GetSubTypeByID(fence.MetaFence.ObjectTypeID, out rfTypeDat2))
						{
							rfTypeDat = rfTypeDat2;
						}
					}
				}

				// parameter as McWindow is null when the command parameter is another type; the
				// dialog gets rfTypeDat and true as its other arguments.
				KmPMHelper.RunSpecificationSettingsDialog(parameter as McWindow, rfTypeDat, true);

				// The dialog may change type data, so the object type is re-read and the position
				// list rebuilt; any exception in the whole sequence is swallowed.
				if (pVM != null)
				{
					pVM.Update(false);
				}
				NotifyPropertyChanged(() => ObjectTypeProperty);

				Update_Positions();
			}
			catch
			{
			}
		}

		//*******************************************************************
		public void UpdateNewPositionMetaObject(string strNewPositionValue)
		{
			// Only the new-position text, a single edited object and full (not meta-only) mode
			// keep the first fence's meta fence here. Any other case resets it to null, which
			// returns that meta fence to the existing list at the next Update_Positions; this
			// method does not call it.
			KmMetaFence newPositionMetaFence = null;
			if ((m_bDisplayOnlyMetaObjectProperties == false) &&
				(EditObjectsCount == 1) &&
				(Strings.NewMark == strNewPositionValue))
			{
				KmFenceInst fence = FirstFenceInstance;
				if (fence != null)
				{
					newPositionMetaFence = fence.MetaFence;
				}
			}
			m_NewPositionMetaFence = newPositionMetaFence;
		}

		//*******************************************************************
		private void Update_Positions()
		{
			//***********************************************************************************************
			//   обновление коллекции позиций
			Positions.Clear();
			// Rebuilds the position list from the meta fences in each fence's host group. A null
			// m_objects leaves it empty, but PositionProperty is still refreshed.
			if (m_objects != null)
			{
				List<KmMetaFence> uniqueMetaFences = new List<KmMetaFence>();

				foreach (IMcDynamicProperties objWithProperty in m_objects)
				{
					KmFenceInst fence = objWithProperty as KmFenceInst;
					if (fence != null)
					{
						KmGroup hostGroup = null;
						KmMetaFence metaFence = fence.MetaFence;
						if (metaFence != null)
						{
							hostGroup = metaFence.HostGroup;
						}

						// Fences without a meta fence or host group fall back to the current
						// project's working group; with no current project they contribute
						// nothing.
						if (hostGroup == null)
						{
							KmProject currentPrj = KmProject.TryGetCurrent();
							if (currentPrj != null)
							{
								hostGroup = currentPrj.GetWorkingGroup(true, KmProject.PrjType.KM);
							}
						}

						if (hostGroup != null)
						{
							// Meta fences are gathered by each fence's own ObjTypeID, so a mixed
							// selection pools the types of all fences.
							List<IKmGenericMetaObj> metaFenceObjs = hostGroup.GetContainingKmMetaObjects("metafences", "metafence", fence.ObjTypeID);

							if (metaFenceObjs != null)
							{
								foreach (KmMetaFence mf in metaFenceObjs)
								{
									if (m_NewPositionMetaFence != null)
									{
										// The meta fence reserved for a new position is left out
										// of the existing entries, so it appears only once, in the
										// new-position item.
										if (m_NewPositionMetaFence.ID == mf.ID)
										{
											continue;
										}
									}
									// Duplicates are dropped by ID with a linear scan. Example:
									// two fences in one group with meta fences A and B give A and
									// B once each, in first-seen order.
									if (uniqueMetaFences.FirstOrDefault(x => { return x.ID == mf.ID; }) == null)
									{
										uniqueMetaFences.Add(mf);
									}
								}
							}
						}
					}
				}

				//**************************************************
				foreach (KmMetaFence mf in uniqueMetaFences)
				{
					Positions.Add(new PositionComboboxItemViewModel(mf));
				}

				//**************************************************
				if (EditObjectsCount == 1)
				{
					// Only a single-object edit offers the new-position item, which carries
					// m_NewPositionMetaFence, possibly null.
					Positions.Add(new NewPositionComboboxItemViewModel(m_NewPositionMetaFence));
				}
			}

			KmMultiObjectsPropertyBaseViewModel posProp = this.PositionProperty;
			if (posProp != null)
			{
				// The position view model may hold a value tied to the old list, so it is re-read
				// after the rebuild.
				posProp.Update(false);
			}
			NotifyPropertyChanged(() => PositionProperty);
		}


		//*******************************************************************
		private void Update_Profiles()
		{
			// Rebuilds ProfilesColl for the checked element's section type, handing each row that
			// element's select and set-content delegates.
			if(Is_HandRailBtn_Checked)
			{
				UpdateProfilesCollection
				(
					m_ProfilesColl,
					m_HandRail_SectionType,
					HandRail_SetSelectedDbElemViewModelDelegate,
					HandRail_SetContentStdItem
				);
			}
			else if(Is_IntermElemBtn_Checked)
			{
				UpdateProfilesCollection
				(
					m_ProfilesColl,
					m_IntermediateElement_SectionType,
					IntermediateElement_SetSelectedDbElemViewModelDelegate,
					IntermediateElement_SetContentStdItem
				);
			}
			else if(Is_StandBtn_Checked)
			{
				UpdateProfilesCollection
				(
					m_ProfilesColl,
					m_Stand_SectionType,
					Stand_SetSelectedDbElemViewModelDelegate,
					Stand_SetContentStdItem
				);
			}

			// Raised even when no element is checked, so the list view re-wraps whatever
			// ProfilesColl holds.
			NotifyPropertyChanged(() => Profiles_ListViewItems);
		}

		//*******************************************************************
		private void Update_SelectedProfile()
		{
			// Selects the row matching the checked element's stored profile, without showing a
			// popup.
			if(Is_HandRailBtn_Checked)
			{
				UpdateSelectedProfile
				(
					false,
					m_HandRailContent_Property,
					ProfilesColl
				);
			}
			else if(Is_IntermElemBtn_Checked)
			{
				UpdateSelectedProfile
				(
					false,
					m_IntermediateElementContent_Property,
					ProfilesColl
				);
			}
			else if(Is_StandBtn_Checked)
			{
				UpdateSelectedProfile
				(
					false,
					m_StandContent_Property,
					ProfilesColl
				);
			}
		}

		//*******************************************************************
		private void Update_HandRailInfo()
		{
			// Builds the hand rail summary from its four wrappers.
			string strHandRailInfo = GetProfileInfo
			(
				m_HandRail_SectionType, 
				m_HandRailContent_Property, 
				m_HandRailMaterial_Property,
				m_HandRailLength_Property
			);

			HandRailInfo = strHandRailInfo;
		}
		//
		private void Update_IntermidElemInfo()
		{
			string strIntermidElemInfo = GetProfileInfo
			(
				m_IntermediateElement_SectionType,
				m_IntermediateElementContent_Property,
				m_IntermediateElementMaterial_Property,
				m_IntermediateElementLength_Property
			);

			IntermidElemInfo = strIntermidElemInfo;
		}
		//
		private void Update_StandInfo()
		{
			string strStandInfo = GetProfileInfo
			(
				m_Stand_SectionType,
				m_StandContent_Property,
				m_StandMaterial_Property,
				m_StandLength_Property
			);

			StandInfo = strStandInfo;
		}

		//*******************************************************************
		private string GetProfileInfo(KmMultiObjectsProperty sectionTypeProp, KmFence_ContentProperty profileContentProp, KmMultiObjectsProperty materialProp, KmMultiObjectsProperty lengthProp)
		{
			// Builds one line: symbol, standard and type size, then M= material and L= length.
			// Example: uniform section with symbol c, standard S, size T, material X, length 1200
			// gives c S T, M=X, L=1200. Mixed section types give Strings.DifferentValues, M=X,
			// L=1200.
			StringBuilder strResult = new StringBuilder();

			char symbol = '\0';
			bool symbolOk = false;

			if (sectionTypeProp != null)
			{
				if (sectionTypeProp.AreValuesDifferent)
				{
					strResult.Append(Strings.DifferentValues);
				}
				else
				{
					KmObject.KmCompositeSectionType compositeSectionType = KmObject.KmCompositeSectionType.kUndef;

					object propObj = sectionTypeProp.GetValue();
					// The section value may arrive as text or as the enum; text is converted with
					// StringToSectionType, and anything else leaves kUndef.
					if (propObj is string)
					{
						compositeSectionType = KmObject.StringToSectionType((string)propObj);
					}
					else
						if (propObj is KmObject.KmCompositeSectionType)
					{
						compositeSectionType = (KmObject.KmCompositeSectionType)propObj;
					}

					if (compositeSectionType != KmObject.KmCompositeSectionType.kUndef)
					{
						symbol = KmObjectWithSectionType_EditDialogViewModel.GetSymbolByCompositeSectionType(compositeSectionType);

						symbolOk = true;
					}
				}
			}

			// Standard and type size appear only after a valid symbol; with mixed or undefined
			// section types the content part is skipped. An empty type size adds no trailing
			// space.
			if (symbolOk && (profileContentProp != null))
			{
				if (profileContentProp.AreValuesDifferent)
				{
					strResult.Append(Strings.DifferentValues);
				}
				else
				{
					strResult.Append(symbol);
					strResult.Append(" ");
					strResult.Append(profileContentProp.strSelectedStandard);
					string typeDim = profileContentProp.strSelectedTypeDim;
					if (String.IsNullOrEmpty(typeDim) == false)
					{
						strResult.Append(" ");
						strResult.Append(typeDim);
					}
				}
			}

			if (materialProp != null)
			{
				string materialValStr = String.Empty;
				if (materialProp.AreValuesDifferent)
				{
					materialValStr = Strings.DifferentValues;
				}
				else
				{
					materialValStr = materialProp.GetValue() as string;
					if (materialValStr == null)
					{
						materialValStr = string.Empty;
					}
				}

				// The separator is added only after earlier text, so an undefined section makes
				// the line start with M=.
				if (strResult.Length > 0)
				{
					strResult.Append(", ");
				}

				strResult.Append("M=");
				strResult.Append(materialValStr);
			}

			if (lengthProp != null)
			{
				string lengthStr = String.Empty;
				if (lengthProp.AreValuesDifferent)
				{
					lengthStr = Strings.DifferentValues;
				}
				else
				{
					// A null length leaves L= empty. ToString runs inside try, and a failure
					// leaves an empty string.
					object lengthObj = lengthProp.GetValue();
					if (lengthObj != null)
					{
						try
						{
							lengthStr = lengthObj.ToString();
						}
						catch
						{
						}

						if (lengthStr == null)
						{
							lengthStr = string.Empty;
						}
					}
				}

				if (strResult.Length > 0)
				{
					strResult.Append(", ");
				}

				strResult.Append("L=");
				strResult.Append(lengthStr);
			}

			return strResult.ToString();
		}

		//*******************************************************************
		private void On_HandRail_SectionType_Changed()
		{
			// Re-notifies the six hand rail section flags, used here and after a position change.
			NotifyPropertyChanged(() => HandRail_Chanel_SectionType);
			NotifyPropertyChanged(() => HandRail_AngleOfUnequal_SectionType);
			NotifyPropertyChanged(() => HandRail_Angle_SectionType);
			NotifyPropertyChanged(() => HandRail_PipeRound_SectionType);
			NotifyPropertyChanged(() => HandRail_PipeSquare_SectionType);
			NotifyPropertyChanged(() => HandRail_PipeRectangular_SectionType);
		}

		//*******************************************************************
		public void HandRail_SetContentStdItem(long elemID, string strParamCode)
		{
			// Called by a profile row through its set-content delegate. It writes the profile only
			// if changed, syncs the row selection with popup, then rebuilds the hand rail summary.
			SetProfile(elemID, strParamCode, m_HandRailContent_Property);
			UpdateSelectedProfile(true, m_HandRailContent_Property, ProfilesColl);
			Update_HandRailInfo();
		}
		//
		private void On_HandRail_MaterialChanged()
		{
			Update_HandRailInfo();
		}
		//
		private void On_HandRail_LengthChanged()
		{
			Update_HandRailInfo();
		}
		//
		private void On_IsBoardElementIncluded_Changed()
		{
			// Including or excluding the board refreshes all dimensions.
			UpdateDimensionProperties();
		}

		//*******************************************************************
		private void On_Stand_SectionType_Changed()
		{
			// Re-notifies the six stand section flags.
			NotifyPropertyChanged(() => Stand_Chanel_SectionType);
			NotifyPropertyChanged(() => Stand_AngleOfUnequal_SectionType);
			NotifyPropertyChanged(() => Stand_Angle_SectionType);
			NotifyPropertyChanged(() => Stand_PipeRound_SectionType);
			NotifyPropertyChanged(() => Stand_PipeSquare_SectionType);
			NotifyPropertyChanged(() => Stand_PipeRectangular_SectionType);
		}

		//*******************************************************************
		private void Stand_SetSelectedDbElemViewModelDelegate(dbElementViewModel selectedDbElemVM)
		{
			SelectedProfile = selectedDbElemVM;
		}

		//*******************************************************************
		public void Stand_SetContentStdItem(long elemID, string strParamCode)
		{
			// Stand version: writes the chosen profile, selects its row with popup, rebuilds
			// StandInfo.
			SetProfile(elemID, strParamCode, m_StandContent_Property);
			UpdateSelectedProfile(true, m_StandContent_Property, ProfilesColl);
			Update_StandInfo();
		}
		//
		private void On_Stand_MaterialChanged()
		{
			Update_StandInfo();
		}
		//
		private void On_Stand_LengthChanged()
		{
			Update_StandInfo();
		}

		//*******************************************************************
		private void On_IntermediateElement_SectionType_Changed()
		{
			// Re-notifies the six intermediate element section flags.
			NotifyPropertyChanged(() => IntermediateElement_Chanel_SectionType);
			NotifyPropertyChanged(() => IntermediateElement_AngleOfUnequal_SectionType);
			NotifyPropertyChanged(() => IntermediateElement_Angle_SectionType);
			NotifyPropertyChanged(() => IntermediateElement_PipeRound_SectionType);
			NotifyPropertyChanged(() => IntermediateElement_PipeSquare_SectionType);
			NotifyPropertyChanged(() => IntermediateElement_PipeRectangular_SectionType);
		}

		//*******************************************************************
		private void IntermediateElement_SetSelectedDbElemViewModelDelegate(dbElementViewModel selectedDbElemVM)
		{
			SelectedProfile = selectedDbElemVM;
		}

		//*******************************************************************
		public void IntermediateElement_SetContentStdItem(long elemID, string strParamCode)
		{
			// Intermediate element version of the set-content sequence, ending with
			// IntermidElemInfo.
			SetProfile(elemID, strParamCode, m_IntermediateElementContent_Property);
			UpdateSelectedProfile(true, m_IntermediateElementContent_Property, ProfilesColl);
			Update_IntermidElemInfo();
		}
		//
		private void On_IntermidElement_MaterialChanged()
		{
			Update_IntermidElemInfo();
		}
		//
		private void On_IntermidElement_LengthChanged()
		{
			Update_IntermidElemInfo();
		}


		//*******************************************************************
		private void SetProfile(long elemID, string strParamCode, KmFence_ContentProperty contentProperty)
		{
			// Writes only when the profile would change. Mixed values across objects, or a failed
			// GetValue, always write. Example: stored 42 with code A and new 42 with code A skips;
			// new 42 with code B writes.
			if (contentProperty == null)
			{
				return;
			}

			bool wasChanged = contentProperty.AreValuesDifferent;

			if (wasChanged == false) // если текущие настройки прз до нажатия кнопки ОК не потерпели изменений
			{
				long currElemID = 0;
				string currStrStdItem = String.Empty;

				string currStrParamCode = String.Empty;

				if (contentProperty.GetValue(out currElemID, out currStrStdItem, out currStrParamCode))
				{
					wasChanged = ((elemID != currElemID) || (strParamCode != currStrParamCode));
				}
				else
				{
					wasChanged = true;
				}
			}

			if (wasChanged == false)
			{
				return;
			}

			contentProperty.TryToSetValue(elemID, strParamCode);
		}
		//*******************************************************************
		//  Синхронизация выделения профиля в таблице
		private void UpdateSelectedProfile
		(
			bool bShowPopup,
			KmFence_ContentProperty contentProperty,
			ObservableCollection<dbElementViewModel> profilesColl
		)
		{
			// Nothing is selected when the content wrapper is null or GetValue reports failure.
			if (contentProperty == null)
			{
				return;
			}

			long elemID = 0;
			string strStdItem = String.Empty;
			string strParamCode = String.Empty;

			if (contentProperty.GetValue(out elemID, out strStdItem, out strParamCode) == false)
			{
				return;
			}

			if (profilesColl != null)
			{
				foreach (dbElementViewModel vm in profilesColl)
				{
					// The first row with the stored element ID is selected: IsSelected when a
					// popup is wanted, SelectWithoutShowPopup(false) otherwise, and the stored
					// parameter code is pushed to it.
					if (vm.ElementID == elemID)
					{
						if (bShowPopup)
						{
							vm.IsSelected = true;
						}
						else
						{
							vm.SelectWithoutShowPopup(false);
						}
						vm.SetParamCode(strParamCode);
						break;
					}
				}
			}
		}
		//*******************************************************************
		//  Обновление выбордки профилей (параметрических - по константноому, в т.ч. входящих во множ. параметрических - для отчётов)
		private void UpdateProfilesCollection
		(
			ObservableCollection<dbElementViewModel> profilesColl,
			KmMultiObjectsProperty sectionProperty,
			dbElementViewModel.SetSelectedDBElementViewModelDelegate setSelectedDBElementViewModelDelegate,
			dbElementViewModel.SetContentStdItemDelegate setContentStdItemDelegate
		)
		{
			// Any null argument leaves the collection untouched; past the guards it is always
			// cleared.
			if (profilesColl == null)
			{
				return;
			}
			if (sectionProperty == null)
			{
				return;
			}
			if (setSelectedDBElementViewModelDelegate == null)
			{
				return;
			}
			if (setContentStdItemDelegate == null)
			{
				return;
			}

			// Cleared before the section is resolved, so a mixed or unrecognized section type
			// leaves the list empty.
			profilesColl.Clear();

			//  Сечение
			KmObject.KmCompositeSectionType compositeSectionType = KmObject.KmCompositeSectionType.kUndef;
			if ((sectionProperty != null) &&
				(sectionProperty.AreValuesDifferent == false)
			   )
			{
				object propObj = sectionProperty.GetValue();

				if (propObj is KmObject.KmCompositeSectionType)
				{
					compositeSectionType = (KmObject.KmCompositeSectionType)propObj;
				}
				else
				if (propObj is string)
				{
					compositeSectionType = KmObject.StringToSectionType((string)propObj);
				}
			}

			if (compositeSectionType != KmObject.KmCompositeSectionType.kUndef)
			{
				// Profiles come from KmMain.ParametricCache for the resolved section type; rows
				// follow the dictionary's enumeration order.
				Dictionary<long, KmDbElementInfo> dbElements = KmMain.ParametricCache.GetElements4Section(compositeSectionType, true);

				if (dbElements != null)
				{
					char symbol = KmObjectWithSectionType_EditDialogViewModel.GetSymbolByCompositeSectionType(compositeSectionType);

					foreach (var item in dbElements)
					{
						// Each row gets the element ID, name, description, the shared rules getter
						// and the element's two delegates.
						profilesColl.Add
						(
							new dbElementViewModel
							(
								item.Key,
								item.Value.Name,
								item.Value.Description,
								GetRulesDelegate,
								setSelectedDBElementViewModelDelegate,
								setContentStdItemDelegate
							)
						);
					}
				}
			}
		}


		//*******************************************************************
		private void On_Position_Changed()
		{
			// McObjectManager.UpdateAll runs first so the refreshes below read values updated for
			// the new position.
			McObjectManager.UpdateAll();


			// Positions, then each element's section flags, material and length are refreshed; the
			// summaries and profile list are not rebuilt here.
			Update_Positions();

			//******************************************************
			//  поручень, тип профиля
			On_HandRail_SectionType_Changed();
			//******************************************************
			//  поручень, материал
			KmMultiObjectsPropertyViewModel handRailMaterial_PropertyVM = HandRailMaterial_Property;
			if (handRailMaterial_PropertyVM != null)
			{
				handRailMaterial_PropertyVM.Update(false);
			}
			NotifyPropertyChanged(() => HandRailMaterial_Property);
			//******************************************************
			//  поручень, длина
			KmMultiObjectsPropertyViewModel handRailLength_PropertyVM = HandRailLength_Property;
			if (handRailLength_PropertyVM != null)
			{
				handRailLength_PropertyVM.Update(false);
			}
			NotifyPropertyChanged(() => HandRailLength_Property);


			//******************************************************
			//  стойка, тип профиля
			On_Stand_SectionType_Changed();
			//******************************************************
			//  стойка, материал
			KmMultiObjectsPropertyViewModel standMaterial_PropertyVM = StandMaterial_Property;
			if (standMaterial_PropertyVM != null)
			{
				standMaterial_PropertyVM.Update(false);
			}
			NotifyPropertyChanged(() => StandMaterial_Property);
			//******************************************************
			//  стойка, длина
			KmMultiObjectsPropertyViewModel standLength_PropertyVM = StandLength_Property;
			if (standLength_PropertyVM != null)
			{
				standLength_PropertyVM.Update(false);
			}
			NotifyPropertyChanged(() => StandLength_Property);


			//******************************************************
			//  промежуточный элемент, тип профиля
			On_IntermediateElement_SectionType_Changed();
			//******************************************************
			//  промежуточный элемент, материал
			KmMultiObjectsPropertyViewModel intermediateElementMaterial_PropertyVM = IntermediateElementMaterial_Property;
			if (intermediateElementMaterial_PropertyVM != null)
			{
				intermediateElementMaterial_PropertyVM.Update(false);
			}
			NotifyPropertyChanged(() => IntermediateElementMaterial_Property);
			//******************************************************
			//  промежуточный элемент, длина
			KmMultiObjectsPropertyViewModel intermediateElementLength_PropertyVM = IntermediateElementLength_Property;
			if (intermediateElementLength_PropertyVM != null)
			{
				intermediateElementLength_PropertyVM.Update(false);
			}
			NotifyPropertyChanged(() => IntermediateElementLength_Property);

			//******************************************************
			//  плита
			KmMultiObjectsPropertyViewModel isBoardElementIncluded_PropertyVM = IsBoardElementIncluded_Property;
			if (isBoardElementIncluded_PropertyVM != null)
			{
				isBoardElementIncluded_PropertyVM.Update(true);  //  т.к. параметры плиты меняются в зависимости от выбранного "исполнения", при изменении позиции они могут не совпадать и при обновлении значения пропадают - поэтому все обновляем
			}
			NotifyPropertyChanged(() => IsBoardElementIncluded_Property);

			//******************************************************
			//  геометрия
			UpdateDimensionProperties();
		}

		//*******************************************************************
		//  геометрия
		private void On_DimProp_Changed()
		{
			// Any dimension edit re-reads all dimension view models.
			UpdateDimensionProperties();
		}

		//*******************************************************************
		//  плита
		private void On_Standart_Changed()
		{
			// A new board standard re-reads material and thickness; each notification is raised
			// even if its view model is null.
			if (BoardElementMaterial_Property != null)
			{
				BoardElementMaterial_Property.Update(false);
			}
			NotifyPropertyChanged(() => BoardElementMaterial_Property);

			if (BoardElementThickness_Property != null)
			{
				BoardElementThickness_Property.Update(false);
			}
			NotifyPropertyChanged(() => BoardElementThickness_Property);
		}

		//*******************************************************************
		//  геометрия
		private void UpdateDimensionProperties()
		{
			//  L
			KmMultiObjectsPropertyViewModel l_propertyVM = L_Property;
			// Each view model is read into a local, updated if present, and notified regardless,
			// so bindings re-query even a null property.
			if (l_propertyVM != null)
			{
				l_propertyVM.Update(false);
			}
			NotifyPropertyChanged(() => L_Property);

			//  l1
			KmMultiObjectsPropertyViewModel l1_propertyVM = l1_Property;
			if (l1_propertyVM != null)
			{
				l1_propertyVM.Update(false);
			}
			NotifyPropertyChanged(() => l1_Property);

			//  l2
			KmMultiObjectsPropertyViewModel l2_propertyVM = l2_Property;
			if (l2_propertyVM != null)
			{
				l2_propertyVM.Update(false);
			}
			NotifyPropertyChanged(() => l2_Property);

			//  l3
			KmMultiObjectsPropertyViewModel l3_propertyVM = l3_Property;
			if (l3_propertyVM != null)
			{
				l3_propertyVM.Update(false);
			}
			NotifyPropertyChanged(() => l3_Property);

			//  l4
			KmMultiObjectsPropertyViewModel l4_propertyVM = l4_Property;
			if (l4_propertyVM != null)
			{
				l4_propertyVM.Update(false);
			}
			NotifyPropertyChanged(() => l4_Property);

			//  l5
			KmMultiObjectsPropertyViewModel l5_propertyVM = l5_Property;
			if (l5_propertyVM != null)
			{
				l5_propertyVM.Update(false);
			}
			NotifyPropertyChanged(() => l5_Property);

			//  l6
			KmMultiObjectsPropertyViewModel l6_propertyVM = l6_Property;
			if (l6_propertyVM != null)
			{
				l6_propertyVM.Update(false);
			}
			NotifyPropertyChanged(() => l6_Property);

			//  l7
			KmMultiObjectsPropertyViewModel l7_propertyVM = l7_Property;
			if (l7_propertyVM != null)
			{
				l7_propertyVM.Update(false);
			}
			NotifyPropertyChanged(() => l7_Property);

			//  l8
			KmMultiObjectsPropertyViewModel l8_propertyVM = l8_Property;
			if (l8_propertyVM != null)
			{
				l8_propertyVM.Update(false);
			}
			NotifyPropertyChanged(() => l8_Property);

			//  l9
			KmMultiObjectsPropertyViewModel l9_propertyVM = l9_Property;
			if (l9_propertyVM != null)
			{
				l9_propertyVM.Update(false);
			}
			NotifyPropertyChanged(() => l9_Property);

			//  n
			KmFence_n_PropertyViewModel n_propertyVM = n_Property;
			if (n_propertyVM != null)
			{
				n_propertyVM.Update(false);
			}
			NotifyPropertyChanged(() => n_Property);

			//  H
			KmMultiObjectsPropertyViewModel H_propertyVM = H_Property;
			if (H_propertyVM != null)
			{
				H_propertyVM.Update(false);
			}
			NotifyPropertyChanged(() => H_Property);

			//  h1
			KmMultiObjectsPropertyViewModel h1_propertyVM = h1_Property;
			if (h1_propertyVM != null)
			{
				h1_propertyVM.Update(false);
			}
			NotifyPropertyChanged(() => h1_Property);

			//  hk
			KmMultiObjectsPropertyViewModel hk_propertyVM = hk_Property;
			if (hk_propertyVM != null)
			{
				hk_propertyVM.Update(false);
			}
			NotifyPropertyChanged(() => hk_Property);
		}

		//*******************************************************************
		private void On_ObjectType_Changed()
		{
			// Object type changes reach the position list only through this rebuild.
			Update_Positions();
		}

		//*******************************************************************
		//  
		private void CreatePositionProperty(IMcDynamicProperties[] objects)
		{
			// Both fields are cleared first, so in meta-only mode without a fence or meta fence
			// PositionProperty stays null.
			m_PartPosition_Property = null;
			PositionProperty = null;

			if (m_bDisplayOnlyMetaObjectProperties)
			{
				// Meta-only mode binds prtpos of the first fence's meta fence alone and ignores
				// the objects argument; full mode binds prtpos across all of m_objects.
				KmFenceInst fence = m_objects[0] as KmFenceInst;
				if ((fence != null) && (fence.MetaFence != null))
				{
					KmMetaFence[] mfArr = new KmMetaFence[] { fence.MetaFence };
					m_PartPosition_Property = new KmMultiObjectsProperty(mfArr, "prtpos");
				}
			}
			else
			{
				m_PartPosition_Property = new KmMultiObjectsProperty(m_objects, "prtpos");
			}

			if (m_PartPosition_Property != null)
			{
				if (m_bDisplayOnlyMetaObjectProperties)
				{
					PositionProperty = new KmMultiObjectsPropertyViewModel(m_PartPosition_Property, On_Position_Changed, String.Empty);
				}
				else
				{
					// Full mode passes this view model, which implements
					// IPositionsCollectionSource, into Position_PropertyViewModel along with
					// On_Position_Changed.
					PositionProperty = new Position_PropertyViewModel(this, m_PartPosition_Property, On_Position_Changed);
				}
			}
			// Raised even when the property stays null, so bindings drop any old position view
			// model.
			NotifyPropertyChanged(() => PositionProperty);
		}
	}
}
