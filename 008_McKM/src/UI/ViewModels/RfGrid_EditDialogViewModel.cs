/*
 * Backs the dialog that edits the properties of one or more grid instances at once. The
 * constructor wraps each named dynamic property of the selected grids in a KmMultiObjectsProperty
 * and a matching view model, and wires a change callback to most of them. When a value changes,
 * the callback refreshes the dependent view models and raises change notifications. Most of them
 * go through _UpdateSizeProperties, and position and type changes also rebuild the Positions list
 * from the meta objects of the grids' host groups. The content history is read from the project
 * history node "rfGrid_history" and is written back by UpdateContentHistory, and the section flags
 * and insert modes go to registry storage through WritePropertiesToRegistry and
 * ReadPropertiesFromRegistry.
 */
using McKM.Resources;
using McKM.UI.Interfaces;
using McKM.UI.Models;
using Renlelia.Settings;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Units;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Wpf;
using System.Windows;


namespace McKM.UI.ViewModels
{
    /// <summary>
    /// View Model для диалога редактирования Сетка
    /// </summary>
    public class RfGrid_EditDialogViewModel : ValidatingViewModel, IPositionsCollectionSource
    {
        /// <summary>
        /// Opens the dialog on an existing selection. It passes false for bIsInitialEdit, so the
        /// new-position meta object stays null, no null entry is added to the left bottom toolbar,
        /// and the registry never touches the insert-mode flags.
        /// </summary>
        public RfGrid_EditDialogViewModel(RfGridInstance[] grids)
            : this(grids, false)
        {
        }
        /// <summary>
        /// Opens the dialog on a single grid. The grid is wrapped in a one-element array so that
        /// every later step works on the array form. Passing true marks the edit as the initial one
        /// for this grid.
        /// </summary>
        public RfGrid_EditDialogViewModel(RfGridInstance grid, bool bIsInitialEdit)
            : this(new RfGridInstance[] { grid }, bIsInitialEdit)
        {
        }

        /// <summary>
        /// Every public constructor ends here. The steps run in order: property view models first,
        /// then CreateMarkProperty (while m_bDisplayOnlyMetaObjectProperties is still false), then
        /// the history and registry reads, and last the positions view and Update_Positions.
        /// Update_Positions reads m_NewPositionRfMetaObject and MarkProperty_VM, so both must
        /// already be set.
        /// </summary>
        private RfGrid_EditDialogViewModel(RfGridInstance[] grids, bool bIsInitialEdit)
        {
            this.m_RfGridInstances = grids;
            this.m_bIsInitialEdit = bIsInitialEdit;
            // On the initial edit the first grid's meta object is remembered as the new-position
            // one. Update_Positions leaves it out of the list of existing positions and hands it
            // to the single NewPositionComboboxItemViewModel entry instead.
            if (this.m_bIsInitialEdit)
            {
                RfGridInstance gridInstatbce = null;
                if (this.m_RfGridInstances != null && this.m_RfGridInstances.Count() > 0)
                {
                    // The array is typed IMcDynamicProperties[], so an element of another type
                    // casts to null and the new-position meta object stays null.
                    gridInstatbce = this.m_RfGridInstances[0] as RfGridInstance;
                }
                if (gridInstatbce != null)
                {
                    m_NewPositionRfMetaObject = gridInstatbce.RfMetaObj;
                }
            }

            this.WindowTitle = McKM.Resources.Strings.Rf_Grid;

            // The left bottom toolbar list gets two commands on a normal edit and three entries on
            // the initial edit, the third being null.
            m_LeftBottomToolbar_Commands.Add(new HelpCommand(HELP_ID));
            m_LeftBottomToolbar_Commands.Add(new OptionsCommand(OPTIONS_ID));
            if (bIsInitialEdit)
            {
                m_LeftBottomToolbar_Commands.Add(null);
            }


            //==========================
            // Тип
            //==========================
            {
                // The only command in the object-types list. It runs EditObjectTypes_Execute,
                // which opens the specification settings dialog and then refreshes the object type
                // and the positions.
                CommandItem EditObjectTypes = new CommandItem(McKM.Resources.Strings.EditingTypes, this.EditObjectTypes_Execute, -1);
                EditObjectTypes.Image = ImageStore.Schedule_Dark_16x16;
                EditObjectTypes.DisabledImage = ImageStore.Schedule_Dark_16x16;

                m_EditObjectTypes_CommandsList.Add(EditObjectTypes);
            }

            // The property objects are built only when there is at least one grid. With a null or
            // empty array every *_VM property stays null, which is why each later use of them is
            // null-checked.
            if (m_RfGridInstances != null && m_RfGridInstances.Count() > 0)
            {
                this.m_GridStandardProperty = new KmMultiObjectsProperty(m_RfGridInstances, "gridStandard");
                if (this.m_GridStandardProperty != null)
                {
                    GridStandardProperty_VM = new KmMultiObjectsPropertyViewModel(this.m_GridStandardProperty, On_GridStandard_Changed, string.Empty);

                    // The standard values are copied once, as strings and without nulls, into
                    // GridStandardsCollection. Nothing in this class refills that collection
                    // afterwards.
                    ICollection c = this.m_GridStandardProperty.StandardValues;
                    if (c != null)
                    {
                        foreach (object str in c)
                        {
                            if (str != null)
                            {
                                m_GridStandardsCollection.Add(str.ToString());
                            }
                        }
                    }
                }


                this.m_GridTypeProperty = new KmMultiObjectsProperty(m_RfGridInstances, "gridTypeStr");
                if (this.m_GridTypeProperty != null)
                {
                    GridTypeProperty_VM = new KmMultiObjectsPropertyViewModel(this.m_GridTypeProperty, On_GridType_Changed, string.Empty);
                }

                // The two bar groups differ only in the index suffix. "barStandard" + 0.ToString()
                // gives "barStandard0" for the *1 fields, and index 1 gives "barStandard1" for the
                // *2 fields. The same pattern holds for barDiameter, barClass, rfStepLng and
                // rfAddStep.
                this.m_BarStandard1Property = new KmMultiObjectsProperty(m_RfGridInstances, "barStandard" + 0.ToString());
                if (this.m_BarStandard1Property != null)
                {
                    BarStandard1Property = new KmMultiObjectsPropertyViewModel(this.m_BarStandard1Property, On_BarStandard1_Changed, string.Empty);
                }
                this.m_Diametr1Property = new KmMultiObjectsProperty(m_RfGridInstances, "barDiameter" + 0.ToString());
                if (this.m_Diametr1Property != null)
                {
                    Diametr1Property_VM = new KmMultiObjectsPropertyViewModel(this.m_Diametr1Property, On_Diameter1_Changed, string.Empty);
                }
                this.m_Class1Property = new KmMultiObjectsProperty(m_RfGridInstances, "barClass" + 0.ToString());
                if (this.m_Class1Property != null)
                {
                    Class1Property_VM = new KmMultiObjectsPropertyViewModel(this.m_Class1Property, On_Class1_Changed, string.Empty);
                }
                this.m_Step1Property = new KmMultiObjectsProperty(m_RfGridInstances, "rfStepLng" + 0.ToString());
                if (this.m_Step1Property != null)
                {
                    Step1Property_VM = new KmMultiObjectsPropertyViewModel(this.m_Step1Property, On_Step1_Changed, string.Empty);
                }
                this.m_AdditionStep1Property = new KmMultiObjectsProperty(m_RfGridInstances, "rfAddStep" + 0.ToString());
                if (this.m_AdditionStep1Property != null)
                {
                    AdditionStep1Property_VM = new KmMultiObjectsPropertyViewModel(this.m_AdditionStep1Property, On_AdditionStep1_Changed, string.Empty);
                }

                this.m_BarStandard2Property = new KmMultiObjectsProperty(m_RfGridInstances, "barStandard" + 1.ToString());
                if (this.m_BarStandard2Property != null)
                {
                    BarStandard2Property = new KmMultiObjectsPropertyViewModel(this.m_BarStandard2Property, On_BarStandard2_Changed, string.Empty);
                }
                this.m_Diametr2Property = new KmMultiObjectsProperty(m_RfGridInstances, "barDiameter" + 1.ToString());
                if (this.m_Diametr2Property != null)
                {
                    Diametr2Property_VM = new KmMultiObjectsPropertyViewModel(this.m_Diametr2Property, On_Diameter2_Changed, string.Empty);
                }
                this.m_Class2Property = new KmMultiObjectsProperty(m_RfGridInstances, "barClass" + 1.ToString());
                if (this.m_Class2Property != null)
                {
                    Class2Property_VM = new KmMultiObjectsPropertyViewModel(this.m_Class2Property, On_Class2_Changed, string.Empty);
                }
                this.m_Step2Property = new KmMultiObjectsProperty(m_RfGridInstances, "rfStepLng" + 1.ToString());
                if (this.m_Step2Property != null)
                {
                    Step2Property_VM = new KmMultiObjectsPropertyViewModel(this.m_Step2Property, On_Step2_Changed, string.Empty);
                }
                this.m_AdditionStep2Property = new KmMultiObjectsProperty(m_RfGridInstances, "rfAddStep" + 1.ToString());
                if (this.m_AdditionStep2Property != null)
                {
                    AdditionStep2Property_VM = new KmMultiObjectsPropertyViewModel(this.m_AdditionStep2Property, On_AdditionStep2_Changed, string.Empty);
                }


                // The overhangs reuse two names with an index: rfLOverh0 is top, rfROverh0 is
                // bottom, rfLOverh1 is left and rfROverh1 is right. A maintainer swapping a side
                // must change the suffix, not only the field.
                this.m_TopOverhangProperty = new KmMultiObjectsProperty(m_RfGridInstances, "rfLOverh" + 0.ToString());
                if (this.m_TopOverhangProperty != null)
                {
                    TopOverhangProperty_VM = new KmMultiObjectsPropertyViewModel(this.m_TopOverhangProperty, On_TopOverhang_Changed, string.Empty);
                }
                this.m_BotOverhangProperty = new KmMultiObjectsProperty(m_RfGridInstances, "rfROverh" + 0.ToString());
                if (this.m_BotOverhangProperty != null)
                {
                    BotOverhangProperty_VM = new KmMultiObjectsPropertyViewModel(this.m_BotOverhangProperty, On_BotOverhang_Changed, string.Empty);
                }
                this.m_LeftOverhangProperty = new KmMultiObjectsProperty(m_RfGridInstances, "rfLOverh" + 1.ToString());
                if (this.m_LeftOverhangProperty != null)
                {
                    LeftOverhangProperty_VM = new KmMultiObjectsPropertyViewModel(this.m_LeftOverhangProperty, On_LeftOverhang_Changed, string.Empty);
                }
                this.m_RightOverhangProperty = new KmMultiObjectsProperty(m_RfGridInstances, "rfROverh" + 1.ToString());
                if (this.m_RightOverhangProperty != null)
                {
                    RightOverhangProperty_VM = new KmMultiObjectsPropertyViewModel(this.m_RightOverhangProperty, On_RightOverhang_Changed, string.Empty);
                }

                // Length and height get dedicated view models that also receive this dialog view
                // model. Their callbacks feed _UpdateSizeProperties like every other geometry
                // value.
                this.m_LengthProperty = new KmMultiObjectsProperty(m_RfGridInstances, "gridSizeX");
                if (this.m_LengthProperty != null)
                {
                    LengthProperty_VM = new KmGridLength_PropertyViewModel(this, this.m_LengthProperty, On_Length_Changed);
                }
                this.m_HeightProperty = new KmMultiObjectsProperty(m_RfGridInstances, "gridSizeY");
                if (this.m_HeightProperty != null)
                {
                    HeightProperty_VM = new KmGridHeight_PropertyViewModel(this, this.m_HeightProperty, On_Height_Changed);
                }
                // ShowDims and UseInSpec have no change callback, so editing them triggers no
                // refresh. ShowDimensionsProperty_VM is still refreshed whenever
                // _UpdateSizeProperties runs.
                this.m_ShowDimensionsProperty = new KmMultiObjectsProperty(m_RfGridInstances, "ShowDimsProp");
                if (this.m_ShowDimensionsProperty != null)
                {
                    ShowDimensionsProperty_VM = new KmMultiObjectsPropertyViewModel(this.m_ShowDimensionsProperty, null);
                }

                this.m_UseInSpecProperty = new KmMultiObjectsProperty(m_RfGridInstances, "rfUseInSpec");
                if (this.m_UseInSpecProperty != null)
                {
                    UseInSpecProperty_VM = new KmMultiObjectsPropertyViewModel(this.m_UseInSpecProperty, null);
                }

                // Changing the object type rebuilds the position list, because Update_Positions
                // picks meta objects by the grid meta object's base and sub type IDs.
                this.m_ObjectTypeProperty = new KmMultiObjectsProperty(m_RfGridInstances, "rfObjType");
                if (this.m_ObjectTypeProperty != null)
                {
                    ObjectTypeProperty_VM = new KmMultiObjectsPropertyViewModel(this.m_ObjectTypeProperty, On_ObjectType_Changed, string.Empty);
                }
                this.m_MarkTypeProperty = new KmMultiObjectsProperty(m_RfGridInstances, "rfMarkType");
                if (this.m_MarkTypeProperty != null)
                {
                    MarkTypeProperty_VM = new KmMultiObjectsPropertyViewModel(this.m_MarkTypeProperty, string.Empty);
                }

                // The mark property is built through CreateMarkProperty so that the
                // DisplayOnlyMetaObjectProperties setter can rebuild it with the same logic.
                this.CreateMarkProperty(m_RfGridInstances);

                this.m_BarViewProperty = new KmMultiObjectsProperty(m_RfGridInstances, "BarViewsProp");
                if (this.m_BarViewProperty != null)
                {
                    BarViewProperty_VM = new KmMultiObjectsPropertyViewModel(this.m_BarViewProperty, string.Empty);
                }
                this.m_PresentationProperty = new KmMultiObjectsProperty(m_RfGridInstances, "PresentationProp");
                if (this.m_PresentationProperty != null)
                {
                    // The three presentation options wrap one shared property, each with its own
                    // option string. The IsFullViewPresentation, IsFiniteBarsPresentation and
                    // IsSchematicPresentation flags read and write through them.
                    this.m_IsFullViewPresentation_Property = new KmMultiObjects_EnumProperty(this.m_PresentationProperty, McKM.Resources.Strings.FullView, false);
                    this.m_IsFiniteBarsPresentation_Property = new KmMultiObjects_EnumProperty(this.m_PresentationProperty, McKM.Resources.Strings.FiniteBars, false);
                    this.m_IsSchematicPresentation_Property = new KmMultiObjects_EnumProperty(this.m_PresentationProperty, McKM.Resources.Strings.PresentType_Schematic, false);

                    PresentationProperty_VM = new KmMultiObjectsPropertyViewModel(this.m_PresentationProperty, null);
                }
                this.m_ProjectionProperty = new KmMultiObjectsProperty(m_RfGridInstances, "Projection");
                if (this.m_ProjectionProperty != null)
                {
                    // The five projection options wrap the shared Projection property in the same
                    // way, one option string per orientation.
                    this.m_IsLeftProjection_Property = new KmMultiObjects_EnumProperty(this.m_ProjectionProperty, McKM.Resources.Strings.ViewOrientName_Left, false);
                    this.m_IsRightProjection_Property = new KmMultiObjects_EnumProperty(this.m_ProjectionProperty, McKM.Resources.Strings.ViewOrientName_Right, false);
                    this.m_IsTopProjection_Property = new KmMultiObjects_EnumProperty(this.m_ProjectionProperty, McKM.Resources.Strings.ViewOrientName_Top, false);
                    this.m_IsBotProjection_Property = new KmMultiObjects_EnumProperty(this.m_ProjectionProperty, McKM.Resources.Strings.ViewOrientName_Bottom, false);
                    this.m_IsFrontProjection_Property = new KmMultiObjects_EnumProperty(this.m_ProjectionProperty, McKM.Resources.Strings.ViewOrientName_Front, false);

                    ProjectionProperty_VM = new KmMultiObjectsPropertyViewModel(this.m_ProjectionProperty, null);
                }

                this.m_AlignmentProperty = new KmMultiObjectsProperty(m_RfGridInstances, "FormationProp");
                if (this.m_AlignmentProperty != null)
                {
                    // Alignment gets its own view model and no change callback from this class.
                    AlignmentProperty_VM = new RfGridAlignment_PropertyViewModel(this.m_AlignmentProperty);
                }
            }

            // Clears and refills ContentHistory. This runs before anything reads SelectedContent,
            // which can insert an entry at index 0.
            ReadContentHistory();

            // Goes through the setters, so each restored flag raises its change notification. The
            // insert-mode flags are restored only for a single-grid initial edit.
            ReadPropertiesFromRegistry();

            // Sorting is left to KmPositionComparer, so Update_Positions can add items in any
            // order. If the default view is not a ListCollectionView, the cast gives null and no
            // sort is set.
            this.m_Positions_View = CollectionViewSource.GetDefaultView(this.m_Positions) as ListCollectionView;
            if (this.m_Positions_View != null)
            {
                this.m_Positions_View.CustomSort = new KmPositionComparer();
            }

            // Fills the position list for the first time, once MarkProperty_VM and the
            // new-position meta object are known.
            Update_Positions();
        }

        /// <summary>
        /// This and the view model properties that follow are set only in the constructor, except
        /// MarkProperty_VM, which CreateMarkProperty sets. They stay null when the dialog was
        /// opened with no grids.
        /// </summary>
        public KmMultiObjectsPropertyViewModel GridStandardProperty_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel GridTypeProperty_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel BarStandard1Property
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel Diametr1Property_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel Class1Property_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel Step1Property_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel AdditionStep1Property_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel BarStandard2Property
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel Diametr2Property_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel Class2Property_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel Step2Property_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel AdditionStep2Property_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel TopOverhangProperty_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel BotOverhangProperty_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel LeftOverhangProperty_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel RightOverhangProperty_VM
        {
            get;
            protected set;
        }
        public KmGridLength_PropertyViewModel LengthProperty_VM
        {
            get;
            protected set;
        }
        public KmGridHeight_PropertyViewModel HeightProperty_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel ShowDimensionsProperty_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel UseInSpecProperty_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel ObjectTypeProperty_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel MarkTypeProperty_VM
        {
            get;
            protected set;
        }
        /// <summary>
        /// Typed as the base view model because it holds either a KmMultiObjectsPropertyViewModel
        /// (meta-object-only mode) or a Position_PropertyViewModel, as chosen in
        /// CreateMarkProperty.
        /// </summary>
        public KmMultiObjectsPropertyBaseViewModel MarkProperty_VM
        {
            get;
            protected set;
        }
        public ObservableCollection<PositionComboboxItemViewModel> Positions
        {
            get { return m_Positions;}
        }
        public ListCollectionView Positions_View
        {
            get { return m_Positions_View; }
        }
        public KmMultiObjectsPropertyViewModel BarViewProperty_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel PresentationProperty_VM
        {
            get;
            protected set;
        }
        public KmMultiObjectsPropertyViewModel ProjectionProperty_VM
        {
            get;
            protected set;
        }
        public RfGridAlignment_PropertyViewModel AlignmentProperty_VM
        {
            get;
            protected set;
        }
        /// <summary>
        /// Changing this flag rebuilds m_MarkProperty and MarkProperty_VM. True edits "prtpos" on
        /// the first grid's meta object only, and false edits it across all grids. Setting the
        /// current value again does nothing.
        /// </summary>
        public bool DisplayOnlyMetaObjectProperties
        {
            get { return this.m_bDisplayOnlyMetaObjectProperties; }
            set
            {
                if (value != this.m_bDisplayOnlyMetaObjectProperties)
                {
                    this.m_bDisplayOnlyMetaObjectProperties = value;

                    CreateMarkProperty(m_RfGridInstances);

                    this.NotifyPropertyChanged(() => DisplayOnlyMetaObjectProperties);
                }
            }
        }
        /// <summary>
        /// Exposes the same array the dialog edits. Writes through property objects therefore reach
        /// these instances.
        /// </summary>
        public IMcDynamicProperties[] RfGridInstances
        {
            get { return m_RfGridInstances; }
        }
        /// <summary>
        /// Returns null when the array is null or empty, or when its first element is not an
        /// RfGridInstance. Later elements are never tried.
        /// </summary>
        public RfGridInstance FirstGridInstance
        {
            get
            {
                if (m_RfGridInstances != null && m_RfGridInstances.Count() > 0)
                {
                    return m_RfGridInstances[0] as RfGridInstance;
                }
                return null;
            }
        }
        public bool IsInitialEdit
        {
            get { return m_bIsInitialEdit; }
        }
        public string WindowTitle
        {
            get;
            protected set;
        }
        public IEnumerable<ICommand> TopToolbar_Commands
        {
            get { return m_TopToolbar_Commands; }
        }
        public IEnumerable<ICommand> LeftBottomToolbar_Commands
        {
            get { return m_LeftBottomToolbar_Commands; }
        }
        public IEnumerable<ICommand> EditObjectTypes_Commands
        {
            get { return m_EditObjectTypes_CommandsList; }
        }
        #region Добавление положений
        //==========================
        // Добавление положений
        //==========================
        public bool IsLoopInsert
        {
            get { return m_IsLoopInsert; }
            // Loop insert and multiple insert exclude each other. Turning one on clears the other
            // through its setter, while turning one off leaves the other as it is. For example,
            // with loop on, setting MultipleInsert to true sets IsLoopInsert to false. That setter
            // stops because it only clears when the value is true, so notifications follow for
            // IsLoopInsert and then MultipleInsert.
            set
            {
                if (value != m_IsLoopInsert)
                {
                    m_IsLoopInsert = value;
                    if (m_IsLoopInsert)
                    {
                        MultipleInsert = false;
                    }
                    NotifyPropertyChanged(() => IsLoopInsert);
                }
            }
        }
        public bool MultipleInsert
        {
            get { return m_MultipleInsert; }
            // Mirrors IsLoopInsert, and for the same reason the mutual calls cannot loop.
            set
            {
                if (value != m_MultipleInsert)
                {
                    m_MultipleInsert = value;

                    if (m_MultipleInsert)
                    {
                        IsLoopInsert = false;
                    }

                    NotifyPropertyChanged(() => MultipleInsert);
                }
            }
        }
        #endregion
        //==========================
        // Контент
        //==========================
        public ObservableCollection<string> GridStandardsCollection
        {
            get { return m_GridStandardsCollection; }
        }
        public ObservableCollection<RfGridContent_ViewModel> ContentHistory
        {
            get { return m_ContentHistory; }
        }
        public RfGridContent_ViewModel SelectedContent
        {
            // Returns content only when every grid has the same standard and the same type.
            // Otherwise it returns null. Reading it calls GetContentFromHistory, which may insert
            // or update the entry at index 0 of ContentHistory, so a binding read can change the
            // history list.
            get
            {
                if (m_GridStandardProperty != null && m_GridTypeProperty != null && !m_GridStandardProperty.AreValuesDifferent && !m_GridTypeProperty.AreValuesDifferent)
                {
                    string standard = m_GridStandardProperty.GetValue() as string;
                    string strGridType = m_GridTypeProperty.GetValue() as string;

                    return GetContentFromHistory(standard, strGridType);
                }

                return null;
            }
            // A null value, or missing standard or type properties, skips the write but still
            // raises every notification. A null Standard or Type is written as an empty string,
            // and the result of TryToSetValue is ignored. The type view model is refreshed after
            // both writes so it shows the value that was applied.
            set
            {
                if (value != null && m_GridStandardProperty != null && m_GridTypeProperty != null)
                {
                    string strStandard = value.Standard;
                    if (strStandard == null)
                        strStandard = string.Empty;
                    string strGridType = value.Type;
                    if (strGridType == null)
                        strGridType = string.Empty;

                    m_GridStandardProperty.TryToSetValue(strStandard);
                    m_GridTypeProperty.TryToSetValue(strGridType);
                }

                NotifyPropertyChanged(() => GridStandardProperty_VM);
                NotifyPropertyChanged(() => GridTypeProperty_VM);

                if (GridTypeProperty_VM != null)
                {
                    GridTypeProperty_VM.Update(false);
                }


                NotifyPropertyChanged(() => SelectedContent);
                NotifyPropertyChanged(() => DisplayGridTypeBPicture);
            }
        }
        //==========================
        // Вид
        //==========================
        /// <summary>
        /// Вид: весь
        /// </summary>
        public bool IsFullViewPresentation
        {
            // Reads false when the option property was never built, which happens when there are
            // no grids. The setter raises changes for all three flags because they share one
            // presentation property, so writing one option can change what the other two read.
            get { return (m_IsFullViewPresentation_Property != null && m_IsFullViewPresentation_Property.Value); }
            set
            {
                if (m_IsFullViewPresentation_Property != null)
                {
                    m_IsFullViewPresentation_Property.Value = value;
                }

                this._UpdatePresentationProperties();
            }
        }
        /// <summary>
        /// Вид: конечные стержни
        /// </summary>
        public bool IsFiniteBarsPresentation
        {
            // Same pattern as the full-view flag. Only the option string it wraps differs.
            get { return (m_IsFiniteBarsPresentation_Property != null && m_IsFiniteBarsPresentation_Property.Value); }
            set
            {
                if (m_IsFiniteBarsPresentation_Property != null)
                {
                    m_IsFiniteBarsPresentation_Property.Value = value;
                }

                this._UpdatePresentationProperties();
            }
        }
        /// <summary>
        /// Вид: схематично
        /// </summary>
        public bool IsSchematicPresentation
        {
            // Same pattern as the full-view flag, for the schematic option.
            get { return (m_IsSchematicPresentation_Property != null && m_IsSchematicPresentation_Property.Value); }
            set
            {
                if (m_IsSchematicPresentation_Property != null)
                {
                    m_IsSchematicPresentation_Property.Value = value;
                }

                this._UpdatePresentationProperties();
            }
        }

        /// <summary>
        /// Ориентация: Слева
        /// </summary>
        public bool IsLeftProjection
        {
            // Reads false when the option property was never built. The setter raises changes for
            // all five orientation flags because they share the one Projection property.
            get { return (m_IsLeftProjection_Property != null && m_IsLeftProjection_Property.Value); }
            set
            {
                if (m_IsLeftProjection_Property != null)
                {
                    m_IsLeftProjection_Property.Value = value;
                }

                this._UpdateProjectionProperties();
            }
        }
        /// <summary>
        /// Ориентация: Справа
        /// </summary>
        public bool IsRightProjection
        {
            // Same pattern as IsLeftProjection, for the right orientation.
            get { return (m_IsRightProjection_Property != null && m_IsRightProjection_Property.Value); }
            set
            {
                if (m_IsRightProjection_Property != null)
                {
                    m_IsRightProjection_Property.Value = value;
                }

                this._UpdateProjectionProperties();
            }
        }
        /// <summary>
        /// Ориентация: Сверху
        /// </summary>
        public bool IsTopProjection
        {
            // Same pattern as IsLeftProjection, for the top orientation.
            get { return (m_IsTopProjection_Property != null && m_IsTopProjection_Property.Value); }
            set
            {
                if (m_IsTopProjection_Property != null)
                {
                    m_IsTopProjection_Property.Value = value;
                }

                this._UpdateProjectionProperties();
            }
        }
        /// <summary>
        /// Ориентация: Снизу
        /// </summary>
        public bool IsBotProjection
        {
            // Same pattern as IsLeftProjection, for the bottom orientation.
            get { return (m_IsBotProjection_Property != null && m_IsBotProjection_Property.Value); }
            set
            {
                if (m_IsBotProjection_Property != null)
                {
                    m_IsBotProjection_Property.Value = value;
                }

                this._UpdateProjectionProperties();
            }
        }
        /// <summary>
        /// Ориентация: Спереди
        /// </summary>
        public bool IsFrontProjection
        {
            // Same pattern as IsLeftProjection, for the front orientation.
            get { return (m_IsFrontProjection_Property != null && m_IsFrontProjection_Property.Value); }
            set
            {
                if (m_IsFrontProjection_Property != null)
                {
                    m_IsFrontProjection_Property.Value = value;
                }

                this._UpdateProjectionProperties();
            }
        }
        //==========================
        //  Секции: Области внешного вида диалога
        //==========================
        public bool Is_ContentSection_Expanded
        {
            get { return m_Is_ContentSection_Expanded; }
            // The section expansion flags start false. They are restored in the constructor and
            // saved by WritePropertiesToRegistry under their property names.
            set
            {
                if (value != m_Is_ContentSection_Expanded)
                {
                    m_Is_ContentSection_Expanded = value;
                    NotifyPropertyChanged(() => Is_ContentSection_Expanded);
                }
            }
        }
        public bool Is_ViewSection_Expanded
        {
            get { return m_Is_ViewSection_Expanded; }
            set
            {
                if (value != m_Is_ViewSection_Expanded)
                {
                    m_Is_ViewSection_Expanded = value;
                    NotifyPropertyChanged(() => Is_ViewSection_Expanded);
                }
            }
        }
        public bool Is_GeometrySection_Expanded
        {
            get { return m_Is_GeometrySection_Expanded; }
            set
            {
                if (value != m_Is_GeometrySection_Expanded)
                {
                    m_Is_GeometrySection_Expanded = value;
                    NotifyPropertyChanged(() => Is_GeometrySection_Expanded);
                }
            }
        }
        public bool Is_RequisitesSection_Expanded
        {
            get { return m_Is_RequisitesSection_Expanded; }
            set
            {
                if (value != m_Is_RequisitesSection_Expanded)
                {
                    m_Is_RequisitesSection_Expanded = value;
                    NotifyPropertyChanged(() => Is_RequisitesSection_Expanded);
                }
            }
        }
        public bool Is_AxisOffset_SectionExpanded
        {
            get { return m_Is_AxisOffset_SectionExpanded; }
            set
            {
                if (value != m_Is_AxisOffset_SectionExpanded)
                {
                    m_Is_AxisOffset_SectionExpanded = value;
                    NotifyPropertyChanged(() => Is_AxisOffset_SectionExpanded);
                }
            }
        }
        /// <summary>
        /// Картинка b
        /// </summary>
        public bool DisplayGridTypeBPicture
        {
            // Decides from the first non-null RfGridInstance only and returns at once. A mixed
            // selection is therefore judged by its first grid, and the result is false when no
            // grid qualifies.
            get
            {
                if (this.m_RfGridInstances != null && this.m_RfGridInstances.Count() > 0)
                {
                    foreach (IMcDynamicProperties gridInstance in this.m_RfGridInstances)
                    {
                        if (gridInstance != null)
                        {
                            RfGridInstance grid = gridInstance as RfGridInstance;
                            if (grid != null)
                            {
                                return grid.GridType == RfGridType.LightOffset;
                            }
                        }
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// Количество редактируемых объектов
        /// </summary>
        public int EditObjectsCount
        {
            // Counts every array element, nulls included. This is the count that the single-object
            // checks elsewhere use.
            get
            {
                if (m_RfGridInstances != null)
                {
                    return m_RfGridInstances.Count();
                }
                return 0;
            }
        }
        /// <summary>
        /// Длина сетки выделена цветом, т.к. создается диалогом
        /// </summary>
        public bool SetLengthOnTheDrawing
        {
            get
            {
                // True only for the initial edit of exactly one grid whose length was not set by
                // the user, read from the static RfGridInstance flag. _UpdateSizeProperties raises
                // its change notification.
                if (IsInitialEdit && EditObjectsCount == 1 && !RfGridInstance.s_bLengthInitByUser)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Высота сетки выделена цветом, т.к. создается диалогом
        /// </summary>
        public bool SetHeightOnTheDrawing
        {
            get
            {
                // Same rule as the length flag, but the height reads the static width flag
                // s_bWidthInitByUser.
                if (IsInitialEdit && EditObjectsCount == 1 && !RfGridInstance.s_bWidthInitByUser)
                {
                    return true;
                }
                return false;
            }
        }
        public string HelpID
        {
            get { return HELP_ID; }
        }
        /// <summary>
        /// A new standard changes the standard and type pair, so SelectedContent is re-read, which
        /// can update the history entry at index 0. The type view model and all size view models
        /// are then refreshed.
        /// </summary>
        private void On_GridStandard_Changed()
        {
            this.NotifyPropertyChanged(() => SelectedContent);

            //Обновляем тип
            if (GridTypeProperty_VM != null)
            {
                GridTypeProperty_VM.Update(false);
            }

            this._UpdateSizeProperties();
        }
        /// <summary>
        /// A new type changes both the selected content and the picture flag before the size view
        /// models are refreshed.
        /// </summary>
        private void On_GridType_Changed()
        {
            this.NotifyPropertyChanged(() => SelectedContent);
            this.NotifyPropertyChanged(() => DisplayGridTypeBPicture);

            this._UpdateSizeProperties();
        }
        /// <summary>
        /// The position list depends on the object type, so it is rebuilt from scratch.
        /// </summary>
        private void On_ObjectType_Changed()
        {
            Update_Positions();
        }
        /// <summary>
        /// This and every geometry callback that follows only forward to _UpdateSizeProperties. A
        /// change to any bar, step, overhang, length or height value therefore refreshes all of
        /// them together.
        /// </summary>
        private void On_TopOverhang_Changed()
        {
            this._UpdateSizeProperties();
        }
        private void On_BotOverhang_Changed()
        {
            this._UpdateSizeProperties();
        }
        private void On_LeftOverhang_Changed()
        {
            this._UpdateSizeProperties();
        }
        private void On_RightOverhang_Changed()
        {
            this._UpdateSizeProperties();
        }
        private void On_BarStandard1_Changed()
        {
            this._UpdateSizeProperties();
        }
        private void On_Diameter1_Changed()
        {
            this._UpdateSizeProperties();
        }
        private void On_Class1_Changed()
        {
            this._UpdateSizeProperties();
        }
        private void On_Step1_Changed()
        {
            this._UpdateSizeProperties();
        }
        private void On_AdditionStep1_Changed()
        {
            this._UpdateSizeProperties();
        }
        private void On_BarStandard2_Changed()
        {
            this._UpdateSizeProperties();
        }
        private void On_Diameter2_Changed()
        {
            this._UpdateSizeProperties();
        }
        private void On_Class2_Changed()
        {
            this._UpdateSizeProperties();
        }
        private void On_Step2_Changed()
        {
            this._UpdateSizeProperties();
        }
        private void On_AdditionStep2_Changed()
        {
            this._UpdateSizeProperties();
        }
        private void On_Length_Changed()
        {
            this._UpdateSizeProperties();
        }
        private void On_Height_Changed()
        {
            this._UpdateSizeProperties();
        }
        /// <summary>
        /// Refreshes each geometry view model with Update(false) and raises its change
        /// notification, even when that view model is null. The order is bar group 1, bar group 2,
        /// the four overhangs, length, height and show dimensions, and last the two highlight
        /// flags.
        /// </summary>
        private void _UpdateSizeProperties()
        {
            //рабочая область и внахлёст
            if (BarStandard1Property != null)
            {
                BarStandard1Property.Update(false);
            }
            NotifyPropertyChanged(() => BarStandard1Property);

            if (Diametr1Property_VM != null)
            {
                Diametr1Property_VM.Update(false);
            }
            NotifyPropertyChanged(() => Diametr1Property_VM);

            if (Class1Property_VM != null)
            {
                Class1Property_VM.Update(false);
            }
            NotifyPropertyChanged(() => Class1Property_VM);

            if (Step1Property_VM != null)
            {
                Step1Property_VM.Update(false);
            }
            NotifyPropertyChanged(() => Step1Property_VM);

            if (AdditionStep1Property_VM != null)
            {
                AdditionStep1Property_VM.Update(false);
            }
            NotifyPropertyChanged(() => AdditionStep1Property_VM);


            if (BarStandard2Property != null)
            {
                BarStandard2Property.Update(false);
            }
            NotifyPropertyChanged(() => BarStandard2Property);

            if (Diametr2Property_VM != null)
            {
                Diametr2Property_VM.Update(false);
            }
            NotifyPropertyChanged(() => Diametr2Property_VM);

            if (Class2Property_VM != null)
            {
                Class2Property_VM.Update(false);
            }
            NotifyPropertyChanged(() => Class2Property_VM);

            if (Step2Property_VM != null)
            {
                Step2Property_VM.Update(false);
            }
            NotifyPropertyChanged(() => Step2Property_VM);

            if (AdditionStep2Property_VM != null)
            {
                AdditionStep2Property_VM.Update(false);
            }
            NotifyPropertyChanged(() => AdditionStep2Property_VM);

            //Свесы
            if (TopOverhangProperty_VM != null)
            {
                TopOverhangProperty_VM.Update(false);
            }
            NotifyPropertyChanged(() => TopOverhangProperty_VM);

            if (BotOverhangProperty_VM != null)
            {
                BotOverhangProperty_VM.Update(false);
            }
            NotifyPropertyChanged(() => BotOverhangProperty_VM);

            if (LeftOverhangProperty_VM != null)
            {
                LeftOverhangProperty_VM.Update(false);
            }
            NotifyPropertyChanged(() => LeftOverhangProperty_VM);

            if (RightOverhangProperty_VM != null)
            {
                RightOverhangProperty_VM.Update(false);
            }
            NotifyPropertyChanged(() => RightOverhangProperty_VM);
            
            if (LengthProperty_VM != null)
            {
                LengthProperty_VM.Update(false);
            }
            NotifyPropertyChanged(() => LengthProperty_VM);

            if (HeightProperty_VM != null)
            {
                HeightProperty_VM.Update(false);
            }
            NotifyPropertyChanged(() => HeightProperty_VM);

            if (ShowDimensionsProperty_VM != null)
            {
                ShowDimensionsProperty_VM.Update(false);
            }
            NotifyPropertyChanged(() => ShowDimensionsProperty_VM);

            this.NotifyPropertyChanged(() => SetHeightOnTheDrawing);
            this.NotifyPropertyChanged(() => SetLengthOnTheDrawing);
        }
        /// <summary>
        /// Runs when the mark or position changes. McObjectManager.UpdateAll is called first,
        /// before the dialog rebuilds positions and reads values back. Standard, type and size view
        /// models are then refreshed because values tied to the position may have changed.
        /// </summary>
        private void On_Position_Changed()
        {
            McObjectManager.UpdateAll();

            //Выставляем связанные со значением позиции свойства
            Update_Positions();
            this.NotifyPropertyChanged(() => SelectedContent);
            this.NotifyPropertyChanged(() => DisplayGridTypeBPicture);

            if (GridStandardProperty_VM != null)
            {
                GridStandardProperty_VM.Update(false);
            }
            if (GridTypeProperty_VM != null)
            {
                GridTypeProperty_VM.Update(false);
            }

            this._UpdateSizeProperties();
        }
        private void EditObjectTypes_Execute(object parameter)
        {
            // Any exception ends the command silently, and the refresh steps after the failing
            // call are then skipped.
            try
            {
                RfElementType.RfTypeData typeData = null;
                // A subtype is passed only when all grids share one object type and the first
                // grid's meta object reports a subtype. Otherwise typeData stays null.
                if (ObjectTypeProperty_VM != null && !ObjectTypeProperty_VM.AreValuesDifferent && m_RfGridInstances != null && m_RfGridInstances.Count() > 0)
                {
                    RfElementType.RfTypeData subType;
                    var gridInstance = m_RfGridInstances[0] as RfGridInstance;
                    if (gridInstance != null && gridInstance.RfMetaObj != null && gridInstance.RfMetaObj.TryGetSubType(out subType))
                    {
                        typeData = subType;
                    }
                }

                // The parameter is cast to McWindow and becomes null for any other type.
                // Afterwards the object type view model and the position list are refreshed
                // because the dialog may have changed the available types.
                KmPMHelper.RunSpecificationSettingsDialog(parameter as McWindow, typeData, true);

                if (ObjectTypeProperty_VM != null)
                {
                    ObjectTypeProperty_VM.Update(false);
                }

                NotifyPropertyChanged(() => ObjectTypeProperty_VM);

                //Выставляем связанные со значением типа свойства
                Update_Positions();
            }
            catch { }
        }
        /// <summary>
        /// Records the current standard and type pair in the project history so the next dialog can
        /// offer it. Nothing is written when the grids disagree (SelectedContent is null), when the
        /// standard is empty, or when there is no project or history node.
        /// </summary>
        public void UpdateContentHistory()
        {
            RfGridContent_ViewModel contentVM = this.SelectedContent;
            if (contentVM == null)
            {
                return;
            }

            string standard = contentVM.Standard;
            if (string.IsNullOrEmpty(standard))
            {
                return;
            }

            string typeGrid = contentVM.Type;
            if (typeGrid == null)
                typeGrid = string.Empty;

            KmProject prj = KmProject.TryGetCurrent();
            if (prj == null)
                return;

            KmHistoryNode hist = prj.GetHistory("rfGrid_history");
            if (hist == null)
                return;

            // A two-item list, standard then type, with a null type stored as an empty string.
            // ReadContentHistory reads an item back only when SplitString yields exactly these two
            // parts.
            List<string> histItems = new List<string>();
            histItems.Add(standard);
            histItems.Add(typeGrid);
            hist.AddItemToHistory(histItems);
        }
        /// <summary>
        /// Sets m_NewPositionRfMetaObject to the first grid's meta object only when
        /// meta-object-only mode is off, exactly one object is edited and the value equals the
        /// NewMark resource string. In every other case it is set to null. The position list is not
        /// rebuilt here, so the next Update_Positions picks up the change.
        /// </summary>
        public void UpdateNewPositionMetaObject(string strNewPositionValue)
        {

            RfMetaObject newPositionRfMetaObject = null;

            if (!m_bDisplayOnlyMetaObjectProperties)
            {
                if (this.EditObjectsCount == 1)
                {
                    if (McKM.Resources.Strings.NewMark == strNewPositionValue)
                    {
                        RfGridInstance gridInstance = this.FirstGridInstance;
                        if (gridInstance != null)
                        {
                            newPositionRfMetaObject = gridInstance.RfMetaObj;
                        }
                    }
                }
            }

            this.m_NewPositionRfMetaObject = newPositionRfMetaObject;
        }
        #region Приватное

        /// <summary>
        /// All three flags wrap one presentation value, so they are always notified together.
        /// </summary>
        private void _UpdatePresentationProperties()
        {
            this.NotifyPropertyChanged(() => IsFullViewPresentation);
            this.NotifyPropertyChanged(() => IsFiniteBarsPresentation);
            this.NotifyPropertyChanged(() => IsSchematicPresentation);
        }
        /// <summary>
        /// All five orientation flags wrap one Projection value, so they are always notified
        /// together.
        /// </summary>
        private void _UpdateProjectionProperties()
        {
            this.NotifyPropertyChanged(() => IsLeftProjection);
            this.NotifyPropertyChanged(() => IsRightProjection);
            this.NotifyPropertyChanged(() => IsTopProjection);
            this.NotifyPropertyChanged(() => IsBotProjection);
            this.NotifyPropertyChanged(() => IsFrontProjection);
        }
        /// <summary>
        /// Always clears the list first, so with no project or history it ends empty. Items that
        /// are empty, that do not split into exactly two parts, or that have an empty standard are
        /// skipped. Duplicates are kept. An exception on one item is logged and skips only that
        /// item, while an outer exception stops the read.
        /// </summary>
        protected void ReadContentHistory()
        {
            this.ContentHistory.Clear();

            KmProject prj = KmProject.TryGetCurrent();
            if (prj == null)
                return;

            try
            {
                KmHistoryNode hist = prj.GetHistory("rfGrid_history");
                if (hist == null)
                    return;

                List<string> histItems = hist.GetHistoryItems();
                if (histItems == null)
                    return;

                foreach (string histItem in histItems)
                {
                    if (string.IsNullOrEmpty(histItem))
                        continue;

                    try
                    {
                        string[] strParts = KmHistoryNode.SplitString(histItem);
                        if (strParts.Count() == 2)
                        {
                            string standard = strParts[0];
                            string gridType = strParts[1];
                            if (string.IsNullOrEmpty(standard))
                                continue;

                            this.ContentHistory.Add(new RfGridContent_ViewModel(standard, gridType));
                        }
                    }
                    catch (Exception exc) { McContext.DebugOutputMessage(exc); }
                }
            }
            catch { }
        }
        /// <summary>
        /// Вернуть Content по заданным значениям параметров
        /// </summary>
        /// <param name="strStandard">Тип исполнения</param>
        /// <param name="strType">Тип сетки</param>
        /// <returns>Content</returns>
        public RfGridContent_ViewModel GetContentFromHistory(string strStandard, string strType)
        {
            // Returns null for an empty standard. Otherwise it returns a saved entry with the same
            // standard and type, or the entry at index 0 after placing a new or updated one there.
            if (string.IsNullOrEmpty(strStandard))
            {
                return null;
            }

            try
            {
                if (m_ContentHistory == null)
                {
                    return null;
                }

                // Matches only entries that are not temporary. The comparison is case-sensitive,
                // and the types match when both are null or both are equal strings. A saved type
                // of "" therefore does not match a null type.
                RfGridContent_ViewModel contentFromHistory = m_ContentHistory.FirstOrDefault((RfGridContent_ViewModel item) =>
                {
                    return !item.IsTemp
                        && string.Compare(item.Standard, strStandard) == 0
                        && ((strType != null && item.Type != null && string.Compare(item.Type, strType) == 0) || (strType == null && item.Type == null));
                });
                if (contentFromHistory != null)
                {
                    return contentFromHistory;
                }

                //добавляем или присваиваем новый контент
                RfGridContent_ViewModel tempContent = m_ContentHistory.FirstOrDefault((RfGridContent_ViewModel item) =>
                {
                    return item.IsTemp;
                });
                // When nothing matches, index 0 is made to hold the current values. A new item is
                // inserted when no temporary item exists. A temporary item found elsewhere is
                // removed and replaced at the front, and one already at index 0 is refreshed with
                // UpdateValues. For example, [A, B] with no match becomes [new, A, B], and the
                // next miss updates that first item in place.
                if (tempContent == null)
                {
                    m_ContentHistory.Insert(0, new RfGridContent_ViewModel(this));
                }
                else
                {
                    if (m_ContentHistory.IndexOf(tempContent) != 0)
                    {
                        m_ContentHistory.Remove(tempContent);
                        m_ContentHistory.Insert(0, new RfGridContent_ViewModel(this));
                    }
                    else
                    {
                        tempContent.UpdateValues();
                    }
                }

                // Index 0 is the item just inserted or refreshed, so this path returns the
                // current-values entry and never a saved one.
                return m_ContentHistory[0];
            }
            catch
            { }

            return null;
        }
        private RegStorage _GetRegStorage()
        {

            // The storage is addressed by the single root key StringRegistryRootKey, shared by the
            // read and write methods.
            return KmDialogsUtils.GetRegStorage(new[] { StringRegistryRootKey });
        }
        /// <summary>
        /// Nothing in this class calls this method. Each value is stored under its property name as
        /// bool.ToString, so the stored text is "True" or "False".
        /// </summary>
        public void WritePropertiesToRegistry()
        {
            RegStorage storage = _GetRegStorage();
            if (storage == null)
                return;

            storage[Pelvira.Util.GetNameOf(() => Is_ContentSection_Expanded)] = Is_ContentSection_Expanded.ToString();
            storage[Pelvira.Util.GetNameOf(() => Is_ViewSection_Expanded)] = Is_ViewSection_Expanded.ToString();
            storage[Pelvira.Util.GetNameOf(() => Is_GeometrySection_Expanded)] = Is_GeometrySection_Expanded.ToString();
            storage[Pelvira.Util.GetNameOf(() => Is_RequisitesSection_Expanded)] = Is_RequisitesSection_Expanded.ToString();
            storage[Pelvira.Util.GetNameOf(() => Is_AxisOffset_SectionExpanded)] = Is_AxisOffset_SectionExpanded.ToString();

            // This uses the same condition as ReadPropertiesFromRegistry. The insert modes are
            // saved and restored only for a single-grid initial edit, so editing an existing
            // selection never overwrites them.
            if ((m_RfGridInstances != null && m_RfGridInstances.Count() == 1) && (IsInitialEdit))
            {
                storage[Pelvira.Util.GetNameOf(() => IsLoopInsert)] = IsLoopInsert.ToString();
                storage[Pelvira.Util.GetNameOf(() => MultipleInsert)] = MultipleInsert.ToString();
            }
        }
        /// <summary>
        /// A missing or unreadable key leaves the field at its default. Any exception stops the
        /// read, and the values after it keep their defaults.
        /// </summary>
        public void ReadPropertiesFromRegistry()
        {
            try
            {
                RegStorage storage = _GetRegStorage();
                if (storage == null)
                    return;

                bool bVal;

                string strKey = Pelvira.Util.GetNameOf(() => Is_ContentSection_Expanded);
                if (KmDialogsUtils.RegRead_bool(storage, strKey, out bVal))
                {
                    Is_ContentSection_Expanded = bVal;
                }
                strKey = Pelvira.Util.GetNameOf(() => Is_ViewSection_Expanded);
                if (KmDialogsUtils.RegRead_bool(storage, strKey, out bVal))
                {
                    Is_ViewSection_Expanded = bVal;
                }
                strKey = Pelvira.Util.GetNameOf(() => Is_GeometrySection_Expanded);
                if (KmDialogsUtils.RegRead_bool(storage, strKey, out bVal))
                {
                    Is_GeometrySection_Expanded = bVal;
                }
                strKey = Pelvira.Util.GetNameOf(() => Is_RequisitesSection_Expanded);
                if (KmDialogsUtils.RegRead_bool(storage, strKey, out bVal))
                {
                    Is_RequisitesSection_Expanded = bVal;
                }
                strKey = Pelvira.Util.GetNameOf(() => Is_AxisOffset_SectionExpanded);
                if (KmDialogsUtils.RegRead_bool(storage, strKey, out bVal))
                {
                    Is_AxisOffset_SectionExpanded = bVal;
                }

                // IsLoopInsert is applied before MultipleInsert. If both were stored as True, the
                // MultipleInsert setter clears IsLoopInsert, so multiple insert wins.
                if ((m_RfGridInstances != null && m_RfGridInstances.Count() == 1) && (IsInitialEdit))
                {
                    strKey = Pelvira.Util.GetNameOf(() => IsLoopInsert);
                    if (KmDialogsUtils.RegRead_bool(storage, strKey, out bVal))
                    {
                        IsLoopInsert = bVal;
                    }
                    strKey = Pelvira.Util.GetNameOf(() => MultipleInsert);
                    if (KmDialogsUtils.RegRead_bool(storage, strKey, out bVal))
                    {
                        MultipleInsert = bVal;
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Rebuilds the mark property and its view model for the current mode. It runs from the
        /// constructor and whenever DisplayOnlyMetaObjectProperties changes.
        /// </summary>
        private void CreateMarkProperty(IMcDynamicProperties[] objects)
        {
            // In meta-object-only mode "prtpos" is edited on the first grid's meta object alone.
            // If that grid or its meta object is missing, m_MarkProperty keeps its previous value,
            // which is null on the first call.
            if (m_bDisplayOnlyMetaObjectProperties)
            {
                //Дадим возможность отредактировать метаобъект сетки(при условии, что он один)
                RfGridInstance gridInstance = null;
                if (objects != null && objects.Count() > 0)
                {
                    gridInstance = objects[0] as RfGridInstance;
                }

                if (gridInstance != null && gridInstance.RfMetaObj != null)
                {
                    RfMetaObject[] rfMetaObjects = new RfMetaObject[] { gridInstance.RfMetaObj };


                    //редактирование метаобъекта
                    m_MarkProperty = new KmMultiObjectsProperty(rfMetaObjects, "prtpos");
                }
            }
            else
            {
                m_MarkProperty = new KmMultiObjectsProperty(objects, "prtpos");
            }

            // Both view model kinds report changes through On_Position_Changed. Only the full mode
            // uses Position_PropertyViewModel, which receives this dialog view model.
            if (this.m_MarkProperty != null)
            {
                if (m_bDisplayOnlyMetaObjectProperties)
                {
                    MarkProperty_VM = new KmMultiObjectsPropertyViewModel(this.m_MarkProperty, On_Position_Changed, string.Empty);
                }
                else
                {
                    MarkProperty_VM = new Position_PropertyViewModel(this, m_MarkProperty, On_Position_Changed);
                }
            }

            NotifyPropertyChanged(() => MarkProperty_VM);
        }
        /// <summary>
        /// Rebuilds Positions from scratch. For each grid it takes the meta objects of the same
        /// base and sub type from the host group, drops the new-position meta object and any ID
        /// already collected, and keeps the first occurrence. For example, grids yielding IDs {1,2}
        /// and {2,3} give 1, 2, 3, and with 3 as the new-position meta object they give 1, 2.
        /// </summary>
        private void Update_Positions()
        {
            Positions.Clear();

            if (this.m_RfGridInstances != null)
            {
                //Для всех новых объектов(набираем уникальный список в любом случае)
                List<RfMetaObject> rfMetaObject_List = new List<RfMetaObject>();
                foreach (IMcDynamicProperties item in m_RfGridInstances)
                {
                    RfGridInstance gridInstance = item as RfGridInstance;
                    if (gridInstance == null)
                        continue;

                    KmGroup rfMetaObject_New_HostGroup = null;
                    RfMetaObject rfMetaObject_New = gridInstance.RfMetaObj;
                    if (rfMetaObject_New != null)
                        rfMetaObject_New_HostGroup = rfMetaObject_New.HostGroup;

                    // The project working group is used only when the meta object exists but has
                    // no host group. A grid without a meta object is skipped on the next check
                    // anyway.
                    if (rfMetaObject_New_HostGroup == null)
                    {
                        KmProject prj = KmProject.TryGetCurrent();
                        if (prj != null)
                            rfMetaObject_New_HostGroup = prj.GetWorkingGroup(true, KmProject.PrjType.RF);
                    }

                    if (rfMetaObject_New_HostGroup == null || rfMetaObject_New == null)
                        continue;

                    //Выставляем положения
                    List<RfMetaObject> rfMetaObject_Group = rfMetaObject_New_HostGroup.GetContainedRfMetaObjects(rfMetaObject_New.BaseTypeID, rfMetaObject_New.SubTypeID);
                    if (rfMetaObject_Group != null)
                    {
                        foreach (RfMetaObject metaObj in rfMetaObject_Group)
                        {
                            if (m_NewPositionRfMetaObject != null && m_NewPositionRfMetaObject.ID == metaObj.ID)
                            {
                                continue;
                            }
                            if (rfMetaObject_List.FirstOrDefault(x => x.ID == metaObj.ID) != null)
                            {
                                continue;
                            }
                            rfMetaObject_List.Add(metaObj);
                        }
                    }
                }

                //Выставляем положения
                foreach (RfMetaObject rfMetaObject_Current in rfMetaObject_List)
                {
                    Positions.Add(new PositionComboboxItemViewModel(rfMetaObject_Current));
                }

                // The entry for a new position is added only when exactly one object is edited. It
                // carries m_NewPositionRfMetaObject, which may be null.
                if (EditObjectsCount == 1)
                {
                    //Выставляем НОВОЕ положения
                    Positions.Add(new NewPositionComboboxItemViewModel(m_NewPositionRfMetaObject));
                }
            }

            // The mark view model is refreshed after the list changes so that its value is re-read
            // against the new items.
            if (MarkProperty_VM != null)
            {
                MarkProperty_VM.Update(false);
            }

            NotifyPropertyChanged(() => MarkProperty_VM);
        }
        #endregion
        #region Глобальная переменная

        /// <summary>
        /// The root key for this dialog's registry storage. HELP_ID feeds HelpCommand and HelpID,
        /// and OPTIONS_ID feeds OptionsCommand.
        /// </summary>
        private const string StringRegistryRootKey = "RfGrid_EditDialogViewModel";
        private const string HELP_ID = "MCS_HELP_RF_GRID_DIALOG";
        private const string OPTIONS_ID = "RF_GRID";

        #endregion
        #region Поля

        /// <summary>
        /// Each property object here is created in the constructor for all selected grids and backs
        /// the view model of the same name.
        /// </summary>
        KmMultiObjectsProperty m_GridStandardProperty;
        KmMultiObjectsProperty m_GridTypeProperty;
        KmMultiObjectsProperty m_BarStandard1Property;
        KmMultiObjectsProperty m_Diametr1Property;
        KmMultiObjectsProperty m_Class1Property;
        KmMultiObjectsProperty m_Step1Property;
        KmMultiObjectsProperty m_AdditionStep1Property;
        KmMultiObjectsProperty m_BarStandard2Property;
        KmMultiObjectsProperty m_Diametr2Property;
        KmMultiObjectsProperty m_Class2Property;
        KmMultiObjectsProperty m_Step2Property;
        KmMultiObjectsProperty m_AdditionStep2Property;
        KmMultiObjectsProperty m_TopOverhangProperty;
        KmMultiObjectsProperty m_BotOverhangProperty;
        KmMultiObjectsProperty m_LeftOverhangProperty;
        KmMultiObjectsProperty m_RightOverhangProperty;
        KmMultiObjectsProperty m_LengthProperty;
        KmMultiObjectsProperty m_HeightProperty;
        KmMultiObjectsProperty m_ShowDimensionsProperty;
        KmMultiObjectsProperty m_UseInSpecProperty;
        KmMultiObjectsProperty m_ObjectTypeProperty;
        KmMultiObjectsProperty m_MarkTypeProperty;
        KmMultiObjectsProperty m_MarkProperty;
        ListCollectionView m_Positions_View;
        KmMultiObjectsProperty m_BarViewProperty;
        KmMultiObjectsProperty m_PresentationProperty;
        KmMultiObjects_EnumProperty m_IsFullViewPresentation_Property;
        KmMultiObjects_EnumProperty m_IsFiniteBarsPresentation_Property;
        KmMultiObjects_EnumProperty m_IsSchematicPresentation_Property;
        KmMultiObjectsProperty m_ProjectionProperty;
        KmMultiObjects_EnumProperty m_IsLeftProjection_Property;
        KmMultiObjects_EnumProperty m_IsRightProjection_Property;
        KmMultiObjects_EnumProperty m_IsTopProjection_Property;
        KmMultiObjects_EnumProperty m_IsBotProjection_Property;
        KmMultiObjects_EnumProperty m_IsFrontProjection_Property;
        KmMultiObjectsProperty m_AlignmentProperty;

        /// <summary>
        /// Starts false, so the constructor builds the mark property for all grids.
        /// </summary>
        private bool m_bDisplayOnlyMetaObjectProperties;
        /// <summary>
        /// Set in the constructor on the initial edit and by UpdateNewPositionMetaObject.
        /// Update_Positions reads it.
        /// </summary>
        private RfMetaObject m_NewPositionRfMetaObject;
        private ObservableCollection<PositionComboboxItemViewModel> m_Positions = new ObservableCollection<PositionComboboxItemViewModel>();

        protected IMcDynamicProperties[] m_RfGridInstances;
        private bool m_bIsInitialEdit;

        protected List<ICommand> m_TopToolbar_Commands = new List<ICommand>();
        protected List<ICommand> m_LeftBottomToolbar_Commands = new List<ICommand>();
        private List<ICommand> m_EditObjectTypes_CommandsList = new List<ICommand>();

        /// <summary>
        /// Loop insert starts on, so a first initial edit without stored values uses loop insert.
        /// </summary>
        private bool m_IsLoopInsert = true;
        private bool m_MultipleInsert;

        private ObservableCollection<string> m_GridStandardsCollection = new ObservableCollection<string>();
        /// <summary>
        /// Filled by ReadContentHistory. GetContentFromHistory may insert or refresh the entry at
        /// index 0.
        /// </summary>
        private ObservableCollection<RfGridContent_ViewModel> m_ContentHistory = new ObservableCollection<RfGridContent_ViewModel>();

        private bool m_Is_ContentSection_Expanded;
        private bool m_Is_ViewSection_Expanded;
        private bool m_Is_GeometrySection_Expanded;
        private bool m_Is_RequisitesSection_Expanded;
        private bool m_Is_AxisOffset_SectionExpanded;
        #endregion
    }
}
