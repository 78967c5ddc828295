/*
 * Runs the edit dialog for one or more KM object instances. For each editable parameter it builds
 * a multi-object property over all edited objects, wrapped in a view model whose change callback
 * routes edits to an On_*_Changed handler. Each handler refreshes the properties that depend on
 * the edit and updates the objects in the drawing. CreateProperties sets Is3D, IsSingleColumnEdit
 * and Title before it builds any property, because some properties depend on them. The class also
 * keeps the list of positions to choose from, the mutually exclusive loop and multiple insert
 * switches, the section expander states saved to a registry storage, and per-object cutting view
 * models held in a collection and a dictionary that are cleared and filled together.
 */
using Renlelia.Settings;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Wpf;
using Pelvira.Wpf.ViewModels.Commands;
using McKM.Resources;
using McKM.UI.Converters;
using McKM.UI.Interfaces;
using McKM.UI.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using ParametricViewType = Pelvira.Objects.McParametricObject.ViewType;

namespace McKM.UI.ViewModels
{
    public partial class KmObjectInstance_EditDialogViewModel : KmObjectWithSectionType_EditDialogViewModel, IPositionsCollectionSource, ICuttingsVMSupport
    {
        #region private members
        /// <summary>
        /// Transient graphics exposed through TransientGraphics; nothing in this part of the class
        /// sets or draws it.
        /// </summary>
        private Pelvira.Graphics.McTransientGraphics m_TransientGraphics;

        // Используется для группирования по объекту
        private Dictionary<McObjectId, CuttingsKMObjectViewModel> m_IDToViewModelDict;
        /// <summary>
        /// One view model per edited object that has a cutting service. It is cleared and refilled
        /// together with m_IDToViewModelDict, so the two always describe the same objects.
        /// </summary>
        private ObservableCollection<CuttingsKMObjectViewModel> m_KMObjectColl;
        /// <summary>
        /// View over the cutting view models, exposed as KMObjectCollView for binding.
        /// </summary>
        private ListCollectionView m_KMObjectCollView;

        /// <summary>
        /// When set, the position is edited on the first instance's meta object instead of on the
        /// instances themselves, and the toolbar leaves out its extra entry.
        /// </summary>
        private bool m_bDisplayOnlyMetaObjectProperties;
        /// <summary>
        /// Result of Calc_DisplayLoopInsertButton. When it becomes false, IsLoopInsert is forced
        /// off.
        /// </summary>
        private bool m_bDisplayLoopInsertButton;

        /// <summary>
        /// Meta object that the "new position" choice stands for. Update_Positions leaves it out of
        /// the list of existing positions, so it is not offered twice.
        /// </summary>
        private KmMetaObject m_NewPositionMetaObject;

        /// <summary>
        /// Raw multi-object properties, one per dynamic property name, created in CreateProperties.
        /// Handlers read them directly through GetValue and AreValuesDifferent; the matching view
        /// model properties are what the dialog binds to.
        /// </summary>
        private KmMultiObjectsProperty m_AlignmentProperty;
        private KmMultiObjectsProperty m_ViewType_Property;
        /// <summary>
        /// Converter passed to the six view-side enum properties. Selected_ViewType uses it to turn
        /// the current view type into display text, and reports DifferentValues when it is null.
        /// </summary>
        private ParametricViewType_Converter m_ViewType_Converter;
        private KmMultiObjects_EnumProperty m_TopViewType_Property;
        private KmMultiObjects_EnumProperty m_LeftViewType_Property;
        private KmMultiObjects_EnumProperty m_FrontViewType_Property;
        private KmMultiObjects_EnumProperty m_RightViewType_Property;
        private KmMultiObjects_EnumProperty m_RearViewType_Property;
        private KmMultiObjects_EnumProperty m_BottomViewType_Property;
        private KmMultiObjectsProperty m_PresentType_Property;
        private PresentType_Converter m_PresentType_Converter;
        private KmMultiObjects_EnumProperty m_SchematicPresentType_Property;
        private KmMultiObjects_EnumProperty m_SimplePresentType_Property;
        private KmMultiObjects_EnumProperty m_ExactPresentType_Property;
        private KmMultiObjectsProperty m_Rotate_Property;
        private KmMultiObjectsProperty m_Length_Property;
        private KmMultiObjectsProperty m_HorizClearance_Property;
        private KmMultiObjectsProperty m_VertClearance_Property;
        private KmMultiObjectsProperty m_BottomLevel_Property;
        private KmMultiObjectsProperty m_TopLevel_Property;
        private KmMultiObjectsProperty m_UseSyncLengthProfile_Property;
        private KmMultiObjectsProperty m_MarkNoteType_Property;
        private KmMultiObjectsProperty m_MarkContentType_Property;
        private KmMultiObjectsProperty m_IncludeInSpec_Property;
        private KmMultiObjectsProperty m_IsUniqForBoE_Property;
        private KmMultiObjectsProperty m_ObjectType_Property;
        private KmMultiObjectsProperty m_Designation_Property;
        private KmMultiObjectsProperty m_Denomination_Property;
        private KmMultiObjectsProperty m_PartPosition_Property;
        private KmMultiObjectsProperty m_IsColumn_Property;
        private KmMultiObjectsProperty m_ShowMainCentralAxes_Property;
        private KmMultiObjectsProperty m_ShowHatch_Property;
        private KmMultiObjectsProperty m_IsTotalLength_Property;
        private KmMultiObjectsProperty m_BendByX_Property;
        private KmMultiObjectsProperty m_BendByY_Property;
        private KmMultiObjectsProperty m_CreateByPrimitive_Property;

        /// <summary>
        /// Dialog caption, set by Calc_Title from the first instance's localised type name.
        /// </summary>
        private string m_strDialogTitle;

        /// <summary>
        /// Items for the position combo box, rebuilt by Update_Positions: existing meta objects
        /// first, then a "new position" entry for a single edit.
        /// </summary>
        private ObservableCollection<PositionComboboxItemViewModel> m_Positions;
        private ListCollectionView m_Positions_View;
        /// <summary>
        /// Built lazily on first read of EditObjectTypes_Commands and reused afterwards.
        /// </summary>
        private List<ICommand> m_EditObjectTypes_CommandsList;

        /// <summary>
        /// Loop insert and multiple insert exclude each other; the property setters keep at most
        /// one of them true.
        /// </summary>
        private bool m_IsLoopInsert;
        private bool m_MultipleInsert;

        /// <summary>
        /// True only when exactly one object is edited and it is a column; see
        /// Calc_IsSingleColumnEdit.
        /// </summary>
        private bool m_bIsSingleColumnEdit;
        /// <summary>
        /// True when every edited object is a 3D instance; see Calc_Is3D. It decides which rotation
        /// property is bound and whether rotation is refreshed on a view change.
        /// </summary>
        private bool m_bIs3D;

        /// <summary>
        /// Expander states of the dialog sections. Six of them are read from and written to the
        /// registry storage under their own property names.
        /// </summary>
        private bool m_IsProfileSectionExpanded;
        private bool m_IsViewSectionExpanded;
        private bool m_IsGeometrySectionExpanded;
        private bool m_IsAxisOffsetSectionExpanded;
        private bool m_IsMarkingSectionExpanded;
        private bool m_IsStatementSectionExpanded;
        private bool m_IsCuttingsSectionExpanded;
        #endregion //private members

        #region public properties

        public Pelvira.Graphics.McTransientGraphics TransientGraphics { get { return m_TransientGraphics; } }
        public ListCollectionView KMObjectCollView { get { return m_KMObjectCollView; } }
        /// <summary>
        /// True once every cutting view model has been removed, either one by one through
        /// DeleteObjectFromCollection or all at once by DeleteAllCuttings.
        /// </summary>
        public bool NoObjectsWithCuttings { get { return m_KMObjectColl.Count == 0; } }

        /// <summary>
        /// Switching the editing mode rebuilds the position property, because it is bound to a
        /// different target, and rebuilds the toolbar, whose contents depend on the mode. Setting
        /// the same value again does nothing.
        /// </summary>
        public bool DisplayOnlyMetaObjectProperties
        {
            get { return m_bDisplayOnlyMetaObjectProperties; }
            set
            {
                if (value != m_bDisplayOnlyMetaObjectProperties)
                {
                    m_bDisplayOnlyMetaObjectProperties = value;

                    CreatePositionProperty(m_objects);
                    CreateCommandsForLeftBottomToolbar();

                    NotifyPropertyChanged(() => DisplayOnlyMetaObjectProperties);
                }
            }
        }

        public bool DisplayLoopInsertButton
        {
            get { return m_bDisplayLoopInsertButton; }
            set
            {
                if (value != m_bDisplayLoopInsertButton)
                {
                    m_bDisplayLoopInsertButton = value;
                    // Hiding the loop insert button resets loop insert, so it does not stay on
                    // unseen. Showing the button leaves the value as it is.
                    if (!m_bDisplayLoopInsertButton)
                    {
                        IsLoopInsert = false;
                    }
                    NotifyPropertyChanged(() => DisplayLoopInsertButton);
                }
            }
        }

        public KmMultiObjectsProperty AlignmentProperty
        {
            get { return m_AlignmentProperty; }
        }

        public KmMultiObjectsPropertyViewModel ViewTypeProperty { get; protected set; }

        /// <summary>
        /// Each of the six view-side flags is an enum property over the single view type property.
        /// The getter is false when that enum property does not exist. The setter writes through,
        /// and then NotifyChanged_ViewTypes re-raises all six flags, because selecting one side
        /// changes what the others report.
        /// </summary>
        public bool Is_Top_ViewType
        {
            get { return m_TopViewType_Property != null && m_TopViewType_Property.Value; }
            set
            {
                if (m_TopViewType_Property != null)
                {
                    m_TopViewType_Property.Value = value;
                }
                // Raised even when the enum property is null, so the bound checkbox falls back to
                // false.
                NotifyChanged_ViewTypes();
            }
        }

        public bool Is_Left_ViewType
        {
            get { return m_LeftViewType_Property != null && m_LeftViewType_Property.Value; }
            set
            {
                if (m_LeftViewType_Property != null)
                {
                    m_LeftViewType_Property.Value = value;
                }
                NotifyChanged_ViewTypes();
            }
        }

        public bool Is_Front_ViewType
        {
            get { return m_FrontViewType_Property != null && m_FrontViewType_Property.Value; }
            set
            {
                if (m_FrontViewType_Property != null)
                {
                    m_FrontViewType_Property.Value = value;
                }
                NotifyChanged_ViewTypes();
            }
        }

        public bool Is_Right_ViewType
        {
            get { return m_RightViewType_Property != null && m_RightViewType_Property.Value; }
            set
            {
                if (m_RightViewType_Property != null)
                {
                    m_RightViewType_Property.Value = value;
                }
                NotifyChanged_ViewTypes();
            }
        }

        public bool Is_Rear_ViewType
        {
            get { return m_RearViewType_Property != null && m_RearViewType_Property.Value; }
            set
            {
                if (m_RearViewType_Property != null)
                {
                    m_RearViewType_Property.Value = value;
                }
                NotifyChanged_ViewTypes();
            }
        }

        public bool Is_Bottom_ViewType
        {
            get { return m_BottomViewType_Property != null && m_BottomViewType_Property.Value; }
            set
            {
                if (m_BottomViewType_Property != null)
                {
                    m_BottomViewType_Property.Value = value;
                }
                NotifyChanged_ViewTypes();
            }
        }

        /// <summary>
        /// Text for the chosen view type. It is shown only when a view type property and a
        /// converter exist and the objects do not report different values; otherwise, or if the
        /// conversion throws, the DifferentValues text is returned.
        /// </summary>
        public string Selected_ViewType
        {
            get
            {
                if (m_ViewType_Property != null && !m_ViewType_Property.AreValuesDifferent && m_ViewType_Converter != null)
                {
                    try
                    {
                        object result = m_ViewType_Converter.ConvertTo(GetViewTypeValue(), typeof(string));
                        if (result != null)
                        {
                            return result.ToString();
                        }
                        else
                        {
                            McContext.DebugOutputMessage("Warning: cant convert selected ViewType to string.");
                            // A converter that returns null yields an empty caption, not the
                            // DifferentValues text.
                            return string.Empty;
                        }
                    }
                    catch (Exception ex)
                    {
                        McContext.DebugOutputMessage(ex);
                    }
                }

                return Strings.DifferentValues;
            }
        }

        public KmMultiObjectsPropertyViewModel PresentTypeProperty { get; protected set; }

        /// <summary>
        /// The three presentation flags work like the view-side flags. They share the present type
        /// property, and every setter goes through On_PresentType_Changed, which re-raises all
        /// three.
        /// </summary>
        public bool Is_Schematic_PresentType
        {
            get { return m_SchematicPresentType_Property != null && m_SchematicPresentType_Property.Value; }
            set
            {
                if (m_SchematicPresentType_Property != null)
                {
                    m_SchematicPresentType_Property.Value = value;
                }
                On_PresentType_Changed();
            }
        }

        public bool Is_Simple_PresentType
        {
            get { return m_SimplePresentType_Property != null && m_SimplePresentType_Property.Value; }
            set
            {
                if (m_SimplePresentType_Property != null)
                {
                    m_SimplePresentType_Property.Value = value;
                }
                On_PresentType_Changed();
            }
        }

        public bool Is_Exact_PresentType
        {
            get { return m_ExactPresentType_Property != null && m_ExactPresentType_Property.Value; }
            set
            {
                if (m_ExactPresentType_Property != null)
                {
                    m_ExactPresentType_Property.Value = value;
                }
                On_PresentType_Changed();
            }
        }

        /// <summary>
        /// Returns the present type view model's value only when it is a string, and null
        /// otherwise. Without a present type property it returns the DifferentValues text.
        /// </summary>
        public string Selected_PresentType
        {
            get
            {
                if (PresentTypeProperty != null)
                {
                    return PresentTypeProperty.Value as string;
                }

                return Strings.DifferentValues;
            }
        }

        public KmMultiObjectsPropertyViewModel RotateProperty { get; protected set; }

        public KmMultiObjectsPropertyViewModel LengthProperty { get; protected set; }

        public KmMultiObjectsPropertyViewModel HorizClearanceProperty { get; protected set; }
        public KmMultiObjectsPropertyViewModel VertClearanceProperty { get; protected set; }

        public KmMultiObjectsPropertyViewModel BottomLevelProperty { get; protected set; }
        public KmMultiObjectsPropertyViewModel TopLevelProperty { get; protected set; }
        public KmMultiObjectsPropertyViewModel UseSyncLengthProfileProperty { get; protected set; }

        public KmMultiObjectsPropertyViewModel MarkNoteTypeProperty { get; protected set; }
        public KmMultiObjectsPropertyViewModel MarkContentTypeProperty { get; protected set; }
        public KmMultiObjectsPropertyViewModel IncludeInSpecProperty { get; protected set; }
        public KmMultiObjectsPropertyViewModel IsUniqForBoEProperty { get; protected set; }

        public KmMultiObjectsPropertyViewModel ObjectTypeProperty { get; protected set; }
        public KmMultiObjectsPropertyViewModel DesignationProperty { get; protected set; }
        public KmMultiObjectsPropertyViewModel DenominationProperty { get; protected set; }

        public KmMultiObjectsPropertyBaseViewModel PositionProperty { get; protected set; }

        public KmMultiObjectsPropertyViewModel IsColumnProperty { get; protected set; }
        public KmMultiObjectsPropertyViewModel ShowCentralAxesProperty { get; protected set; }
        public KmMultiObjectsPropertyViewModel ShowHatchProperty { get; protected set; }
        public KmMultiObjectsPropertyViewModel IsTotalLengthProperty { get; protected set; }

        public KmMultiObjectsPropertyViewModel BendByX_Property { get; protected set; }
        public KmMultiObjectsPropertyViewModel BendByY_Property { get; protected set; }
        public KmMultiObjectsPropertyViewModel CreateByPrimitive_Property { get; protected set; }

        public string Title
        {
            get { return m_strDialogTitle; }
            private set
            {
                if (value != m_strDialogTitle)
                {
                    m_strDialogTitle = value;
                    NotifyPropertyChanged(() => Title);
                }
            }
        }

        /// <summary>
        /// Help key handed to the HelpCommand built in CreateCommandsForLeftBottomToolbar.
        /// </summary>
        public override string HelpID
        {
            get { return "MCS_HELP_KM_OBJECT_INSTANCE_DLG"; }
        }

        /// <summary>
        /// Options key handed to the OptionsCommand on the same toolbar.
        /// </summary>
        public override string OptionsID
        {
            get { return "33000"; }
        }

        public ObservableCollection<PositionComboboxItemViewModel> Positions
        {
            get { return m_Positions; }
        }

        public ListCollectionView Positions_View
        {
            get
            {
                return m_Positions_View;
            }
        }

        /// <summary>
        /// Holds a single "editing types" command, which runs EditObjectTypes_Execute with the
        /// command parameter.
        /// </summary>
        public IEnumerable<ICommand> EditObjectTypes_Commands
        {
            get
            {
                if (m_EditObjectTypes_CommandsList == null)
                {
                    m_EditObjectTypes_CommandsList = new List<ICommand>();
                    CommandItem cmdEditTypes = new CommandItem(Strings.EditingTypes, EditObjectTypes_Execute);
                    cmdEditTypes.Image = ImageStore.Schedule_Dark_16x16;
                    cmdEditTypes.DisabledImage = ImageStore.Schedule_Dark_16x16;
                    m_EditObjectTypes_CommandsList.Add(cmdEditTypes);
                }
                return m_EditObjectTypes_CommandsList;
            }
        }

        /// <summary>
        /// Turning loop insert on turns multiple insert off, and the reverse. The recursion stops
        /// because each setter only reacts when the value actually changes, and it only clears the
        /// other flag when its own flag becomes true.
        /// </summary>
        public bool IsLoopInsert
        {
            get { return m_IsLoopInsert; }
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

        /// <summary>
        /// First edited object as a KM instance. It is null when there are no objects or when the
        /// first one is not a KmObjectInstance.
        /// </summary>
        public KmObjectInstance FirstObjectInstance
        {
            get
            {
                if (m_objects != null && m_objects.Count() > 0)
                {
                    return m_objects[0] as KmObjectInstance;
                }
                return null;
            }
        }

        public bool IsSingleColumnEdit
        {
            get { return m_bIsSingleColumnEdit; }
            private set
            {
                if (value != m_bIsSingleColumnEdit)
                {
                    m_bIsSingleColumnEdit = value;
                    NotifyPropertyChanged(() => IsSingleColumnEdit);
                }
            }
        }

        public bool Is3D
        {
            get { return m_bIs3D; }
            private set
            {
                if (value != m_bIs3D)
                {
                    m_bIs3D = value;
                    NotifyPropertyChanged(() => Is3D);
                }
            }
        }

        // Сворачивание секций

        public bool IsProfileSectionExpanded
        {
            // Plain two-way state for the section expanders; only
            // _Read/_WriteExpandersStateToRegistry give these states meaning outside the dialog.
            get { return m_IsProfileSectionExpanded; }
            set
            {
                if (value != m_IsProfileSectionExpanded)
                {
                    m_IsProfileSectionExpanded = value;
                    NotifyPropertyChanged(() => IsProfileSectionExpanded);
                }
            }
        }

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

        public bool IsAxisOffsetSectionExpanded
        {
            get { return m_IsAxisOffsetSectionExpanded; }
            set
            {
                if (value != m_IsAxisOffsetSectionExpanded)
                {
                    m_IsAxisOffsetSectionExpanded = value;
                    NotifyPropertyChanged(() => IsAxisOffsetSectionExpanded);
                }
            }
        }

        public bool IsMarkingSectionExpanded
        {
            get { return m_IsMarkingSectionExpanded; }
            set
            {
                if (value != m_IsMarkingSectionExpanded)
                {
                    m_IsMarkingSectionExpanded = value;
                    NotifyPropertyChanged(() => IsMarkingSectionExpanded);
                }
            }
        }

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

        public bool IsCuttingsSectionExpanded
        {
            get { return m_IsCuttingsSectionExpanded; }
            set
            {
                if (value != m_IsCuttingsSectionExpanded)
                {
                    m_IsCuttingsSectionExpanded = value;
                    NotifyPropertyChanged(() => IsCuttingsSectionExpanded);
                }
            }
        }

        #endregion //public properties

        #region constructor

        /// <summary>
        /// Edits several existing instances: no new-position meta object, not an initial edit,
        /// empty registry folder, and the object type read from the registry.
        /// </summary>
        public KmObjectInstance_EditDialogViewModel(KmObjectInstance[] objects) :
            this(objects, null, false, string.Empty, true)
        {
        }

        /// <summary>
        /// Single-instance form. It wraps the instance in a one-element array so that all later
        /// code handles one or many objects the same way.
        /// </summary>
        public KmObjectInstance_EditDialogViewModel(KmObjectInstance objInst,
            KmMetaObject newPositionMetaobject, bool bInitialEdit, string strRegistryFolder,
            bool bReadObjectTypeFromRegistry = true) :
            this(new KmObjectInstance[] { objInst }, newPositionMetaobject, bInitialEdit, strRegistryFolder, bReadObjectTypeFromRegistry)
        {
        }

        #endregion //constructor

        #region public methods

        /// <summary>
        /// Deletes the cuttings of every listed object, then refreshes the drawing once with
        /// UpdateAll instead of once per object. Afterwards the list and the dictionary are emptied
        /// and NoObjectsWithCuttings becomes true.
        /// </summary>
        public void DeleteAllCuttings()
        {
            foreach (CuttingsKMObjectViewModel vm in m_KMObjectColl)
            {
                // Both flags are passed as false for each object; the single UpdateAll below
                // follows the loop.
                vm.DeleteAllCuttings(false, false);
            }

            McObjectManager.UpdateAll();

            m_IDToViewModelDict.Clear();
            m_KMObjectColl.Clear();
            NotifyPropertyChanged(() => NoObjectsWithCuttings);
        }

        /// <summary>
        /// Removes one object's cutting view model from both the collection and the ID dictionary,
        /// so the two stay in step.
        /// </summary>
        public void DeleteObjectFromCollection(CuttingsKMObjectViewModel objectVM)
        {
            m_KMObjectColl.Remove(objectVM);
            m_IDToViewModelDict.Remove(objectVM.ID);
            NotifyPropertyChanged(() => NoObjectsWithCuttings);
        }
        #endregion //public methods

        #region private methods
        /// <summary>
        /// Заполнение содержимого вида
        /// группировки по объектам.
        /// </summary>
        private void GetAllCuttingsFromObjects()
        {
            // Starts from empty, so repeated calls do not duplicate entries.
            m_IDToViewModelDict.Clear();
            m_KMObjectColl.Clear();
            foreach (KmObjectInstance kmObj in m_objects)
            {
                // Objects without a cutting service get no view model and do not show up in the
                // cuttings list.
                Km3dCuttingService cuttingService = Km3dCuttingService.GetFromObject(kmObj);
                if (cuttingService != null)
                {
                    CuttingsKMObjectViewModel vm = new CuttingsKMObjectViewModel(this,
                        cuttingService, kmObj.ID, kmObj.LocalisedObjTypeName);

                    foreach (Km3dCuttingExtendedData data in cuttingService.GetCuttingsExtendedData())
                    {
                        string instrumentName = data.CuttingTool.Name;
                        McObjectId toolID = data.CuttingTool.ID;
                        List<Pelvira.Geometry.EntityGeometry> allGraphics = data.AllGraphics;
                        // The last argument numbers the cuttings from 1 within each object. With
                        // two cuttings already added, the next one gets 3.
                        CuttingViewModel cuttingVM = new CuttingViewModel(this, cuttingService, vm,
                            toolID, instrumentName, allGraphics, vm.ChildNodesColl.Count + 1);

                        vm.AddChildNode(cuttingVM);
                    }

                    m_KMObjectColl.Add(vm);
                    // Keyed by object ID; a later view model for the same ID replaces the earlier
                    // entry in the dictionary.
                    m_IDToViewModelDict[vm.ID] = vm;
                }
            }
        }

        /// <summary>
        /// Decides which meta object the "new position" entry stands for. It is the first
        /// instance's own meta object only when positions are edited on the instances, exactly one
        /// object is edited and the chosen text equals Strings.NewMark; in every other case it is
        /// reset to null.
        /// </summary>
        public void UpdateNewPositionMetaObject(string strNewPositionValue)
        {
            KmMetaObject newmo = null;
            if (!m_bDisplayOnlyMetaObjectProperties &&
                EditObjectsCount == 1 && Strings.NewMark == strNewPositionValue)
            {
                KmObjectInstance objInst = FirstObjectInstance;
                if (objInst != null)
                {
                    newmo = objInst.MetaObject;
                }
            }

            m_NewPositionMetaObject = newmo;
        }

        /// <summary>
        /// Rebuilds the position choices. For each instance it looks for a host group: the meta
        /// object's own host group, or else the project's working KM group. From that group it
        /// takes the meta objects of the instance's object type, without duplicates by ID and
        /// without the new-position meta object. Example: two instances in one group with meta
        /// objects A and B of their type produce A and B once each.
        /// </summary>
        private void Update_Positions()
        {
            Positions.Clear();
            if (m_objects != null)
            {
                // Uniqueness is checked by ID, not by reference, so the same meta object reached
                // through several instances is listed once.
                List<KmMetaObject> unicMetaObjects = new List<KmMetaObject>();
                foreach (IMcDynamicProperties obj in m_objects)
                {
                    KmObjectInstance objInst = obj as KmObjectInstance;
                    if (objInst != null)
                    {
                        KmGroup hostGroup = null;

                        KmMetaObject mo = objInst.MetaObject;
                        if (mo != null)
                        {
                            hostGroup = mo.HostGroup;
                        }

                        // A working group is asked for only when no host group came from the meta
                        // object.
                        if (hostGroup == null)
                        {
                            KmProject prj = objInst.KmProj;
                            if (prj != null)
                            {
                                hostGroup = prj.GetWorkingGroup(true, KmProject.PrjType.KM);
                            }
                        }

                        if (hostGroup != null)
                        {
                            List<KmMetaObject> mosWithKindOfKm = hostGroup.GetContainingMetaObjects(objInst.ObjTypeID);
                            if (mosWithKindOfKm != null)
                            {
                                foreach (KmMetaObject kindMo in mosWithKindOfKm)
                                {
                                    if (m_NewPositionMetaObject != null && m_NewPositionMetaObject.ID == kindMo.ID)
                                    {
                                        continue;
                                    }

                                    if (unicMetaObjects.FirstOrDefault(x => x.ID == kindMo.ID) == null)
                                    {
                                        unicMetaObjects.Add(kindMo);
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (KmMetaObject mo in unicMetaObjects)
                {
                    Positions.Add(new PositionComboboxItemViewModel(mo));
                }

                // The "new position" entry is offered only when a single object is edited. It sits
                // after all existing positions.
                if (EditObjectsCount == 1)
                {
                    Positions.Add(new NewPositionComboboxItemViewModel(m_NewPositionMetaObject));
                }
            }

            // The position view model is refreshed after the list changes so that it matches the
            // new items.
            PositionProperty?.Update();
            NotifyPropertyChanged(() => PositionProperty);
        }

        /// <summary>
        /// Reads six expander states from the storage. A state is applied only when RegRead_bool
        /// reports success, so missing or unreadable entries keep the current value. Nothing
        /// happens without a storage.
        /// </summary>
        void _ReadExpandersStateFromRegistry()
        {
            RegStorage regStorage = _GetRegStorage();
            if (regStorage == null)
            {
                return;
            }

            bool value;
            string strRegName = Util.GetNameOf(() => IsProfileSectionExpanded);
            if (KmDialogsUtils.RegRead_bool(regStorage, strRegName, out value))
            {
                IsProfileSectionExpanded = value;
            }

            strRegName = Util.GetNameOf(() => IsAxisOffsetSectionExpanded);
            if (KmDialogsUtils.RegRead_bool(regStorage, strRegName, out value))
            {
                IsAxisOffsetSectionExpanded = value;
            }

            strRegName = Util.GetNameOf(() => IsViewSectionExpanded);
            if (KmDialogsUtils.RegRead_bool(regStorage, strRegName, out value))
            {
                IsViewSectionExpanded = value;
            }

            strRegName = Util.GetNameOf(() => IsMarkingSectionExpanded);
            if (KmDialogsUtils.RegRead_bool(regStorage, strRegName, out value))
            {
                IsMarkingSectionExpanded = value;
            }

            strRegName = Util.GetNameOf(() => IsStatementSectionExpanded);
            if (KmDialogsUtils.RegRead_bool(regStorage, strRegName, out value))
            {
                IsStatementSectionExpanded = value;
            }

            strRegName = Util.GetNameOf(() => IsGeometrySectionExpanded);
            if (KmDialogsUtils.RegRead_bool(regStorage, strRegName, out value))
            {
                IsGeometrySectionExpanded = value;
            }
        }

        /// <summary>
        /// Insert modes are restored only for an initial edit, where new objects are being placed.
        /// </summary>
        private void _ReadProperiesFromRegistry()
        {
            if (!IsInitialEdit)
            {
                return;
            }

            RegStorage regStorage = _GetRegStorage();
            if (regStorage == null)
            {
                return;
            }

            bool value = false;
            string strRegName = Util.GetNameOf(() => IsLoopInsert);
            if (KmDialogsUtils.RegRead_bool(regStorage, strRegName, out value))
            {
                // The order matters: if both stored values are true, the later MultipleInsert
                // assignment switches IsLoopInsert back off, so MultipleInsert wins. A stored
                // loop insert is taken only while its button is shown.
                IsLoopInsert = value && DisplayLoopInsertButton;
            }

            strRegName = Util.GetNameOf(() => MultipleInsert);
            if (KmDialogsUtils.RegRead_bool(regStorage, strRegName, out value))
            {
                MultipleInsert = value;
            }
        }

        /// <summary>
        /// Writes the six expander states as the bool's ToString text ("True" or "False"), under
        /// the same names that _ReadExpandersStateFromRegistry reads.
        /// </summary>
        void _WriteExpandersStateToRegistry()
        {
            RegStorage regStorage = _GetRegStorage();
            if (regStorage == null)
            {
                return;
            }

            regStorage[Util.GetNameOf(() => IsProfileSectionExpanded)] = IsProfileSectionExpanded.ToString();
            regStorage[Util.GetNameOf(() => IsAxisOffsetSectionExpanded)] = IsAxisOffsetSectionExpanded.ToString();
            regStorage[Util.GetNameOf(() => IsViewSectionExpanded)] = IsViewSectionExpanded.ToString();
            regStorage[Util.GetNameOf(() => IsMarkingSectionExpanded)] = IsMarkingSectionExpanded.ToString();
            regStorage[Util.GetNameOf(() => IsStatementSectionExpanded)] = IsStatementSectionExpanded.ToString();
            regStorage[Util.GetNameOf(() => IsGeometrySectionExpanded)] = IsGeometrySectionExpanded.ToString();
        }

        /// <summary>
        /// Insert modes are saved only for an initial edit of a single object. Editing several
        /// objects leaves the stored values unchanged.
        /// </summary>
        private void _WritePropertiesToRegistry()
        {
            if (EditObjectsCount != 1)
            {
                return;
            }

            if (!IsInitialEdit)
            {
                return;
            }

            RegStorage regStorage = _GetRegStorage();
            if (regStorage == null)
            {
                return;
            }

            regStorage[Util.GetNameOf(() => IsLoopInsert)] = IsLoopInsert.ToString();
            regStorage[Util.GetNameOf(() => MultipleInsert)] = MultipleInsert.ToString();
        }

        /// <summary>
        /// Common handler for any view type change, whether made through the combo box view model
        /// or through a side flag. It re-raises every dependent binding and then applies the change
        /// to the objects.
        /// </summary>
        private void NotifyChanged_ViewTypes()
        {
            NotifyPropertyChanged(() => Is_Top_ViewType);
            NotifyPropertyChanged(() => Is_Left_ViewType);
            NotifyPropertyChanged(() => Is_Front_ViewType);
            NotifyPropertyChanged(() => Is_Right_ViewType);
            NotifyPropertyChanged(() => Is_Rear_ViewType);
            NotifyPropertyChanged(() => Is_Bottom_ViewType);
            NotifyPropertyChanged(() => Selected_ViewType);
            On_ViewType_Changed();
        }

        /// <summary>
        /// Re-raises the presentation bindings and refreshes the central axes and hatch properties,
        /// which are refreshed whenever the presentation changes.
        /// </summary>
        private void On_PresentType_Changed()
        {
            NotifyPropertyChanged(() => Is_Schematic_PresentType);
            NotifyPropertyChanged(() => Is_Simple_PresentType);
            NotifyPropertyChanged(() => Is_Exact_PresentType);
            NotifyPropertyChanged(() => Selected_PresentType);
            NotifyPropertyChanged(() => PresentTypeProperty);

            ShowCentralAxesProperty?.Update();
            ShowHatchProperty?.Update();
        }

        /// <summary>
        /// Bending changes only redraw the objects; no other property is refreshed.
        /// </summary>
        private void On_BendByX_Changed()
        {
            UpdateObjects();
        }

        private void On_BendByY_Changed()
        {
            UpdateObjects();
        }

        /// <summary>
        /// Changing create-by-primitive refreshes both bend properties and re-evaluates whether the
        /// loop insert button is shown. Hiding the button turns loop insert off.
        /// </summary>
        private void On_CreateByPrimitive_Changed()
        {
            BendByX_Property?.Update();
            NotifyPropertyChanged(() => BendByX_Property);

            BendByY_Property?.Update();
            NotifyPropertyChanged(() => BendByY_Property);

            Calc_DisplayLoopInsertButton();
        }

        /// <summary>
        /// A new object type changes which meta objects qualify as positions, so the list is
        /// rebuilt. The title binding is re-raised as well.
        /// </summary>
        private void On_ObjectType_Changed()
        {
            Update_Positions();
            NotifyPropertyChanged(() => Title);
        }

        /// <summary>
        /// A position change refreshes the drawing first, so the objects carry the new position's
        /// data. Then the position list, section type and standard parts are rebuilt, and every
        /// property that reads position-dependent data is refreshed and re-raised.
        /// </summary>
        private void On_Position_Changed()
        {
            McObjectManager.UpdateAll();
            Update_Positions();
            NotifySectionTypeChanged();

            // The filtered standard parts are updated before the content is re-read, because
            // ReadContentStdParts works on that filtered set.
            UpdateFilterdStdParts();
            ReadContentStdParts(false);
            ContentProperty?.Update();
            NotifyPropertyChanged(() => ContentProperty);

            PositionProperty?.Update();
            NotifyPropertyChanged(() => PositionProperty);
            NotifyPropertyChanged(() => Title);
            IsUniqForBoEProperty?.Update();
            NotifyPropertyChanged(() => IsUniqForBoEProperty);
            DenominationProperty?.Update();
            NotifyPropertyChanged(() => DenominationProperty);
            DesignationProperty?.Update();
            NotifyPropertyChanged(() => DesignationProperty);
            MaterialProperty?.Update();
            NotifyPropertyChanged(() => MaterialProperty);
            HorizClearanceProperty?.Update(true);
            NotifyPropertyChanged(() => HorizClearanceProperty);
            VertClearanceProperty?.Update(true);
            NotifyPropertyChanged(() => VertClearanceProperty);
            IsTotalLengthProperty?.Update();
            NotifyPropertyChanged(() => IsTotalLengthProperty);
            UseSyncLengthProfileProperty?.Update();
            NotifyPropertyChanged(() => UseSyncLengthProfileProperty);
        }

        /// <summary>
        /// Refreshes the mark note and hatch properties after a view change. Rotation is refreshed
        /// only in 2D, where it is bound to the schema turn angle rather than the 3D rotation. Then
        /// all objects are updated.
        /// </summary>
        private void On_ViewType_Changed()
        {
            MarkNoteTypeProperty?.Update();
            ShowHatchProperty?.Update();

            if (!Is3D)
            {
                RotateProperty?.Update();
            }

            UpdateObjects();
        }

        private void On_BottomLevel_Changed()
        {
            CalcLengthBasedOnLevels();
        }

        private void On_TopLevel_Changed()
        {
            CalcLengthBasedOnLevels();
        }

        /// <summary>
        /// Keeps a column's length equal to top level minus bottom level. It acts only when the
        /// isColumn property holds the same true bool for every object, both level properties exist
        /// and hold one common value each, and a length view model exists. Example: bottom 0.5 and
        /// top 3.7 give a length of 3.2.
        /// </summary>
        private void CalcLengthBasedOnLevels()
        {
            if (m_IsColumn_Property == null || m_IsColumn_Property.AreValuesDifferent)
            {
                return;
            }

            // A value that is not a bool, for example when the property is not set, stops the
            // calculation.
            object oValue = m_IsColumn_Property.GetValue();
            if (oValue is bool == false)
            {
                return;
            }

            if ((bool)oValue == false)
            {
                return;
            }

            if (m_BottomLevel_Property == null || m_TopLevel_Property == null)
            {
                return;
            }

            if (m_BottomLevel_Property.AreValuesDifferent || m_TopLevel_Property.AreValuesDifferent)
            {
                return;
            }

            if (LengthProperty == null)
            {
                return;
            }

            // Values that cannot be converted to double throw. The error is logged and the length
            // is left as it was.
            try
            {
                double dBottomLevel = System.Convert.ToDouble(m_BottomLevel_Property.GetValue());
                double dTopLevel = System.Convert.ToDouble(m_TopLevel_Property.GetValue());

                LengthProperty.Value = dTopLevel - dBottomLevel;
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
                return;
            }
        }

        /// <summary>
        /// Opens the specification settings dialog. It preselects the current type only when all
        /// objects share one object type and the first instance has a meta object with a project.
        /// Afterwards the object type property and the position list are refreshed, since the types
        /// may have changed.
        /// </summary>
        void EditObjectTypes_Execute(object parameter)
        {
            try
            {
                RfElementType.RfTypeData currentType = null;

                KmMultiObjectsPropertyViewModel prop = ObjectTypeProperty;
                KmObjectInstance poe = FirstObjectInstance;
                if (prop != null && !prop.AreValuesDifferent &&
                    poe != null && poe.MetaObject != null && poe.MetaObject.Project != null)
                {
                    RfElementType.RfTypeData type = null;
                    // The subtype is looked up by the meta object's ObjectTypeID under the element
                    // named "PartKM"; if that fails, null is passed and nothing is preselected.
                    RfElementType el = poe.MetaObject.Project.GetRfElement("PartKM");

                    if (el != null && el.GetSubTypeByID(poe.MetaObject.ObjectTypeID, out type))
                    {
                        currentType = type;
                    }
                }

                // The command parameter is used as the owner window; if it is not an McWindow,
                // null is passed.
                KmPMHelper.RunSpecificationSettingsDialog(parameter as McWindow, currentType, true);

                prop?.Update();
                NotifyPropertyChanged(() => ObjectTypeProperty);
                Update_Positions();
            }
            catch
            {
            }
        }

        private void On_Rotate_Changed()
        {
            NotifyPropertyChanged(() => RotateProperty);
        }

        private void On_HorizClearance_Changed()
        {
            NotifyPropertyChanged(() => HorizClearanceProperty);
        }
        private void On_VertClearance_Changed()
        {
            NotifyPropertyChanged(() => VertClearanceProperty);
        }

        /// <summary>
        /// Changing the mark note type refreshes the mark content type, whose choices follow from
        /// it.
        /// </summary>
        private void On_MarkNoteType_Changed()
        {
            MarkContentTypeProperty?.Update(true);
            NotifyPropertyChanged(() => MarkContentTypeProperty);
        }

        /// <summary>
        /// Updates each KM instance's database entity so that the drawing reflects edited values.
        /// When asked to, it also rebuilds the mark note of every instance whose current mark note
        /// type is not kNone. Non-instances are skipped.
        /// </summary>
        private void UpdateObjects(bool bCallMarkNoteRebuild = false)
        {
            if (m_objects != null)
            {
                foreach (IMcDynamicProperties obj in m_objects)
                {
                    KmObjectInstance obInst = obj as KmObjectInstance;
                    if (obInst != null)
                    {
                        obInst.DbEntity.Update();
                        if (bCallMarkNoteRebuild && obInst.MarkNoteTypeDependOnStateObj != KmObject.KmMarkNoteType.kNone)
                        {
                            obInst.RebuildMarkNote();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the position property for the current mode. In metaobject-only mode it wraps just
        /// the first instance's meta object with a plain view model. Otherwise it wraps all objects
        /// with Position_PropertyViewModel, which receives this dialog model. Both forms report
        /// changes to On_Position_Changed.
        /// </summary>
        private void CreatePositionProperty(IMcDynamicProperties[] objects)
        {
            // If the first instance has no meta object in this mode, no new property is built and
            // the previous one is kept.
            if (m_bDisplayOnlyMetaObjectProperties)
            {
                KmObjectInstance kmObjInst = FirstObjectInstance;
                if (kmObjInst != null && kmObjInst.MetaObject != null)
                {
                    m_PartPosition_Property = new KmMultiObjectsProperty(new KmMetaObject[] { kmObjInst.MetaObject }, "prtpos");
                }
            }
            else
            {
                m_PartPosition_Property = new KmMultiObjectsProperty(objects, "prtpos");
            }

            if (m_PartPosition_Property != null)
            {
                if (m_bDisplayOnlyMetaObjectProperties)
                {
                    PositionProperty = new KmMultiObjectsPropertyViewModel(m_PartPosition_Property,
                        new KmMultiObjectsPropertyBaseViewModel.OnValueChangedCallback(On_Position_Changed), string.Empty);
                }
                else
                {
                    PositionProperty = new Position_PropertyViewModel(this, m_PartPosition_Property,
                        new KmMultiObjectsPropertyBaseViewModel.OnValueChangedCallback(On_Position_Changed));
                }
            }

            NotifyPropertyChanged(() => PositionProperty);
        }

        /// <summary>
        /// Rebuilds the toolbar list from scratch each time, so switching modes never leaves stale
        /// entries. Help and options always come first.
        /// </summary>
        private void CreateCommandsForLeftBottomToolbar()
        {
            if (m_LeftBottomToolbar_Commands == null)
            {
                m_LeftBottomToolbar_Commands = new List<ICommand>();
            }

            m_LeftBottomToolbar_Commands.Clear();
            m_LeftBottomToolbar_Commands.Add(new HelpCommand(HelpID));
            m_LeftBottomToolbar_Commands.Add(new OptionsCommand(OptionsID));

            // A null entry is appended only when editing instances during an initial edit.
            if (!m_bDisplayOnlyMetaObjectProperties && IsInitialEdit)
            {
                m_LeftBottomToolbar_Commands.Add(null);
            }

            NotifyPropertyChanged(() => LeftBottomToolbar_Commands);
        }

        // Logic

        internal ParametricViewType GetViewTypeValue()
        {
            // Reads the view type as either its string form or the enum itself. Front is returned
            // when there is no property or when the value is neither of the two.
            ParametricViewType value = ParametricViewType.Front;
            if (m_ViewType_Property != null)
            {
                object oValue = m_ViewType_Property.GetValue();
                if (oValue is string)
                {
                    value = KmObject.StringToParametricViewType((string)oValue);
                }
                else if (oValue is ParametricViewType)
                {
                    value = (ParametricViewType)oValue;
                }
            }

            return value;
        }

        /// <summary>
        /// Same pattern as GetViewTypeValue, with kUndef as the fallback.
        /// </summary>
        internal KmObject.KmPresentType GetPresentTypeValue()
        {
            KmObject.KmPresentType value = KmObject.KmPresentType.kUndef;
            if (m_PresentType_Property != null)
            {
                object oValue = m_PresentType_Property.GetValue();
                if (oValue is string)
                {
                    value = KmObject.StringToPresentType((string)oValue);
                }
                else if (oValue is KmObject.KmPresentType)
                {
                    value = (KmObject.KmPresentType)oValue;
                }
            }

            return value;
        }

        /// <summary>
        /// Same pattern for the mark note type, with kUndef as the fallback.
        /// </summary>
        internal KmObject.KmMarkNoteType GetMarkNoteTypeValue()
        {
            KmObject.KmMarkNoteType value = KmObject.KmMarkNoteType.kUndef;
            if (m_MarkNoteType_Property != null)
            {
                object oValue = m_MarkNoteType_Property.GetValue();
                if (oValue is string)
                {
                    value = KmObject.StringToMarkNoteType((string)oValue);
                }
                else if (oValue is KmObject.KmMarkNoteType)
                {
                    value = (KmObject.KmMarkNoteType)oValue;
                }
            }

            return value;
        }

        /// <summary>
        /// Same pattern for the mark content type, with kUndef as the fallback.
        /// </summary>
        internal KmObject.KmMarkContentType GetMarkContentType()
        {
            KmObject.KmMarkContentType value = KmObject.KmMarkContentType.kUndef;
            if (m_MarkContentType_Property != null)
            {
                object oValue = m_MarkContentType_Property.GetValue();
                if (oValue is string)
                {
                    value = KmObject.StringToMarkContentType((string)oValue);
                }
                else if (oValue is KmObject.KmMarkContentType)
                {
                    value = (KmObject.KmMarkContentType)oValue;
                }
            }

            return value;
        }
        #endregion //private methods

        #region Override methods

        /// <summary>
        /// Expander states are read first, then the insert modes, then the base class values.
        /// </summary>
        public override void ReadPropertiesFromRegistry()
        {
            _ReadExpandersStateFromRegistry();
            _ReadProperiesFromRegistry();
            base.ReadPropertiesFromRegistry();
        }

        /// <summary>
        /// Writes in the same order as ReadPropertiesFromRegistry reads.
        /// </summary>
        public override void WritePropertiesToRegistry()
        {
            _WriteExpandersStateToRegistry();
            _WritePropertiesToRegistry();
            base.WritePropertiesToRegistry();
        }

        /// <summary>
        /// After the base handler, copies the chosen content item's Standard into
        /// DesignationProperty and its Designation into DenominationProperty. When no item is
        /// chosen, both get empty strings. The objects are then updated.
        /// </summary>
        protected override void On_Content_Changed()
        {
            base.On_Content_Changed();

            StdItemViewModel item = null;

            Multi_IMcDynamicProperties_Objects_ContentProperty_ViewModel contentProp = ContentProperty;
            if (contentProp != null)
            {
                item = contentProp.Value;
            }

            string strStandard = string.Empty;
            if (item != null)
            {
                strStandard = item.Standard;
            }
            if (DesignationProperty != null)
            {
                DesignationProperty.Value = strStandard;
            }

            string strDesignation = string.Empty;
            if (item != null)
            {
                strDesignation = item.Designation;
            }
            if (DenominationProperty != null)
            {
                DenominationProperty.Value = strDesignation;
            }

            // The objects are updated last so that the drawing shows the copied values.
            UpdateObjects();
        }

        /// <summary>
        /// Clearances are refreshed after the section type changes, since the base handler has
        /// already applied the new section.
        /// </summary>
        protected override void On_SectionType_Changed()
        {
            base.On_SectionType_Changed();

            HorizClearanceProperty?.Update(true);
            NotifyPropertyChanged(() => HorizClearanceProperty);

            VertClearanceProperty?.Update(true);
            NotifyPropertyChanged(() => VertClearanceProperty);
        }
        
        /// <summary>
        /// Returns null when there are no objects. The view model's callback ignores the value it
        /// receives and always runs On_Content_Changed.
        /// </summary>
        protected override Multi_IMcDynamicProperties_Objects_ContentProperty_ViewModel GetContentProperty_ViewModel()
        {
            if (m_objects != null && m_objects.Count() > 0)
            {
                var contentProperty = new Multi_IMcDynamocProperties_IKmCompoundParametricObjects_ContentProperty(m_objects);
                if (contentProperty != null)
                {
                    return new Multi_IMcDynamicProperties_IKmCompoundParametricObject_ContentProperty_ViewModel(this,
                                contentProperty, value => On_Content_Changed());
                }
            }
            return null;
        }

        /// <summary>
        /// Material is read through the "prtmat" dynamic property of all objects; null when there
        /// are none.
        /// </summary>
        protected override KmMultiObjectsProperty GetMaterialProperty()
        {
            if (m_objects != null && m_objects.Count() > 0)
            {
                return new KmMultiObjectsProperty(m_objects, "prtmat");
            }

            return null;
        }

        /// <summary>
        /// Builds every property view model from the edited objects. The base properties come
        /// first. Nothing else is built for a null or empty array.
        /// </summary>
        protected override void CreateProperties(IMcDynamicProperties[] objects)
        {
            base.CreateProperties(objects);

            if (objects == null)
            {
                return;
            }

            if (objects.Count() == 0)
            {
                return;
            }

            // These must run before any property is built: the rotation property depends on Is3D.
            Calc_Is3D();
            Calc_IsSingleColumnEdit();

            Calc_Title();

            // Each multi-object property is bound to one dynamic property name shared by all
            // objects. A view model with a callback forwards edits to the matching handler.
            m_AlignmentProperty = new KmMultiObjectsProperty(objects, "objInsAlignType");
            m_ViewType_Property = new KmMultiObjectsProperty(objects, "objInsViewSide");
            if (m_ViewType_Property != null)
            {
                ViewTypeProperty = new KmMultiObjectsPropertyViewModel(m_ViewType_Property,
                    new KmMultiObjectsPropertyBaseViewModel.OnValueChangedCallback(NotifyChanged_ViewTypes), string.Empty);

                // Six enum properties view the same view type property, each tied to one side.
                // Rear is tied to ParametricViewType.Back.
                m_TopViewType_Property = new KmMultiObjects_EnumProperty(m_ViewType_Property,
                            ParametricViewType.Top, false, m_ViewType_Converter);

                m_LeftViewType_Property = new KmMultiObjects_EnumProperty(m_ViewType_Property,
                            ParametricViewType.Left, false, m_ViewType_Converter);

                m_FrontViewType_Property = new KmMultiObjects_EnumProperty(m_ViewType_Property,
                            ParametricViewType.Front, false, m_ViewType_Converter);

                m_RightViewType_Property = new KmMultiObjects_EnumProperty(m_ViewType_Property,
                            ParametricViewType.Right, false, m_ViewType_Converter);

                m_RearViewType_Property = new KmMultiObjects_EnumProperty(m_ViewType_Property,
                            ParametricViewType.Back, false, m_ViewType_Converter);

                m_BottomViewType_Property = new KmMultiObjects_EnumProperty(m_ViewType_Property,
                            ParametricViewType.Bottom, false, m_ViewType_Converter);
            }

            // The three presentation enum properties share the present type property in the same
            // way.
            m_PresentType_Property = new KmMultiObjectsProperty(objects, "objInsPresentType");
            if (m_PresentType_Property != null)
            {
                PresentTypeProperty = new KmMultiObjectsPropertyViewModel(m_PresentType_Property,
                    new KmMultiObjectsPropertyBaseViewModel.OnValueChangedCallback(On_PresentType_Changed), string.Empty);

                m_SchematicPresentType_Property = new KmMultiObjects_EnumProperty(m_PresentType_Property,
                            KmObject.KmPresentType.kSchematic, false, m_PresentType_Converter);

                m_SimplePresentType_Property = new KmMultiObjects_EnumProperty(m_PresentType_Property,
                            KmObject.KmPresentType.kSimple, false, m_PresentType_Converter);

                m_ExactPresentType_Property = new KmMultiObjects_EnumProperty(m_PresentType_Property,
                            KmObject.KmPresentType.kExact, false, m_PresentType_Converter);
            }

            // In 3D the rotation maps to "Rotation"; otherwise it maps to "prtSchemaTurnAngle".
            if (Is3D)
            {
                m_Rotate_Property = new KmMultiObjectsProperty(objects, "Rotation");
            }
            else
            {
                m_Rotate_Property = new KmMultiObjectsProperty(objects, "prtSchemaTurnAngle");
            }
            if (m_Rotate_Property != null)
            {
                RotateProperty = new KmMultiObjectsPropertyViewModel(m_Rotate_Property,
                    new KmMultiObjectsPropertyBaseViewModel.OnValueChangedCallback(On_Rotate_Changed), string.Empty);
            }

            // The length uses its own property class, which also receives whether this is an
            // initial edit.
            m_Length_Property = new Multi_IMcDynamicProperties_KmObjectInstances_LengthProperty(objects, IsInitialEdit);
            if (m_Length_Property != null)
            {
                LengthProperty = new KmMultiObjectsPropertyViewModel(m_Length_Property, string.Empty);
            }

            m_HorizClearance_Property = new KmMultiObjectsProperty(objects, "hClrnc");
            if (m_HorizClearance_Property != null)
            {
                HorizClearanceProperty = new KmMultiObjectsPropertyViewModel(m_HorizClearance_Property,
                    new KmMultiObjectsPropertyBaseViewModel.OnValueChangedCallback(On_HorizClearance_Changed), string.Empty);
            }

            m_VertClearance_Property = new KmMultiObjectsProperty(objects, "vClrnc");
            if (m_VertClearance_Property != null)
            {
                VertClearanceProperty = new KmMultiObjectsPropertyViewModel(m_VertClearance_Property,
                    new KmMultiObjectsPropertyBaseViewModel.OnValueChangedCallback(On_VertClearance_Changed), string.Empty);
            }

            // Bottom and top level edits both recompute the length through
            // CalcLengthBasedOnLevels.
            m_BottomLevel_Property = new KmMultiObjectsProperty(objects, "BtmLevel");
            if (m_BottomLevel_Property != null)
            {
                BottomLevelProperty = new KmMultiObjectsPropertyViewModel(m_BottomLevel_Property,
                    new KmMultiObjectsPropertyBaseViewModel.OnValueChangedCallback(On_BottomLevel_Changed), string.Empty);
            }

            m_TopLevel_Property = new KmMultiObjectsProperty(objects, "TopLevel");
            if (m_TopLevel_Property != null)
            {
                TopLevelProperty = new KmMultiObjectsPropertyViewModel(m_TopLevel_Property,
                    new KmMultiObjectsPropertyBaseViewModel.OnValueChangedCallback(On_TopLevel_Changed), string.Empty);
            }

            // Several view models here are built without a change callback; they take their value
            // type or default argument instead.
            m_UseSyncLengthProfile_Property = new KmMultiObjectsProperty(objects, "useSyncLength");
            if (m_UseSyncLengthProfile_Property != null)
            {
                UseSyncLengthProfileProperty = new KmMultiObjectsPropertyViewModel(m_UseSyncLengthProfile_Property, false);
            }

            // Edits to the mark note type refresh the mark content type through
            // On_MarkNoteType_Changed.
            m_MarkNoteType_Property = new KmMultiObjectsProperty(objects, "objInsMarkNoteType");
            if (m_MarkNoteType_Property != null)
            {
                MarkNoteTypeProperty = new KmMultiObjectsPropertyViewModel(m_MarkNoteType_Property,
                    new KmMultiObjectsPropertyBaseViewModel.OnValueChangedCallback(On_MarkNoteType_Changed), string.Empty);
            }

            m_MarkContentType_Property = new KmMultiObjectsProperty(objects, "objInsMarkContentType");
            if (m_MarkContentType_Property != null)
            {
                MarkContentTypeProperty = new KmMultiObjectsPropertyViewModel(m_MarkContentType_Property, string.Empty);
            }

            m_IncludeInSpec_Property = new KmMultiObjectsProperty(objects, "IncludeInCalc");
            if (m_IncludeInSpec_Property != null)
            {
                IncludeInSpecProperty = new KmMultiObjectsPropertyViewModel(m_IncludeInSpec_Property, null);
            }

            m_IsUniqForBoE_Property = new KmMultiObjectsProperty(objects, "UniqBoE");
            if (m_IsUniqForBoE_Property != null)
            {
                IsUniqForBoEProperty = new KmMultiObjectsPropertyViewModel(m_IsUniqForBoE_Property, null);
            }

            // Object type edits rebuild the position list.
            m_ObjectType_Property = new KmMultiObjectsProperty(objects, "objType");
            if (m_ObjectType_Property != null)
            {
                ObjectTypeProperty = new KmMultiObjectsPropertyViewModel(m_ObjectType_Property,
                    new KmMultiObjectsPropertyBaseViewModel.OnValueChangedCallback(On_ObjectType_Changed), string.Empty);
            }

            // The position property is built in the middle of the sequence, after the object type
            // property and before designation and denomination.
            CreatePositionProperty(objects);

            m_Designation_Property = new KmMultiObjectsProperty(objects, "prtdsgn");
            if (m_Designation_Property != null)
            {
                DesignationProperty = new KmMultiObjectsPropertyViewModel(m_Designation_Property, string.Empty);
            }

            m_Denomination_Property = new KmMultiObjectsProperty(objects, "prtnumber");
            if (m_Denomination_Property != null)
            {
                DenominationProperty = new KmMultiObjectsPropertyViewModel(m_Denomination_Property, string.Empty);
            }

            // The isColumn property is read by CalcLengthBasedOnLevels to decide whether the
            // length follows the levels.
            m_IsColumn_Property = new KmMultiObjectsProperty(objects, "isColumn");
            if (m_IsColumn_Property != null)
            {
                IsColumnProperty = new KmMultiObjectsPropertyViewModel(m_IsColumn_Property, false);
            }

            m_ShowMainCentralAxes_Property = new KmMultiObjectsProperty(objects, "prtMainCentralAxes");
            if (m_ShowMainCentralAxes_Property != null)
            {
                ShowCentralAxesProperty = new KmMultiObjectsPropertyViewModel(m_ShowMainCentralAxes_Property, false);
            }

            m_ShowHatch_Property = new KmMultiObjectsProperty(objects, "showHatch");
            if (m_ShowHatch_Property != null)
            {
                ShowHatchProperty = new KmMultiObjectsPropertyViewModel(m_ShowHatch_Property, false);
            }

            m_IsTotalLength_Property = new KmMultiObjectsProperty(objects, "isTotalLen");
            if (m_IsTotalLength_Property != null)
            {
                IsTotalLengthProperty = new KmMultiObjectsPropertyViewModel(m_IsTotalLength_Property, string.Empty);
            }

            // Bend edits only redraw the objects.
            m_BendByX_Property = new KmMultiObjectsProperty(objects, "bend_X");
            if (m_BendByX_Property != null)
            {
                BendByX_Property = new KmMultiObjectsPropertyViewModel(m_BendByX_Property,
                    new KmMultiObjectsPropertyBaseViewModel.OnValueChangedCallback(On_BendByX_Changed), string.Empty);
            }

            m_BendByY_Property = new KmMultiObjectsProperty(objects, "bend_Y");
            if (m_BendByY_Property != null)
            {
                BendByY_Property = new KmMultiObjectsPropertyViewModel(m_BendByY_Property,
                    new KmMultiObjectsPropertyBaseViewModel.OnValueChangedCallback(On_BendByY_Changed), string.Empty);
            }

            // Create-by-primitive edits refresh the bends and the loop insert button.
            m_CreateByPrimitive_Property = new KmMultiObjectsProperty(objects, "createByObj");
            if (m_CreateByPrimitive_Property != null)
            {
                CreateByPrimitive_Property = new KmMultiObjectsPropertyViewModel(m_CreateByPrimitive_Property,
                    new KmMultiObjectsPropertyBaseViewModel.OnValueChangedCallback(On_CreateByPrimitive_Changed), false);
            }

            // Must come last: it reads m_CreateByPrimitive_Property, which is built just above.
            Calc_DisplayLoopInsertButton();
        }

        /// <summary>
        /// Counts 3D instances from the start and stops at the first object that is not a 3D
        /// instance. The result is true only when the count reaches the total. Example: three
        /// objects with the second in 2D stop at a count of 1, which is not 3, so the result is
        /// false. An empty array gives 0 == 0, which is true.
        /// </summary>
        private void Calc_Is3D()
        {
            bool result = false;

            int columnsCount = 0;
            if (m_objects != null)
            {
                foreach (IMcDynamicProperties obj in m_objects)
                {
                    KmObjectInstance kmInst = obj as KmObjectInstance;
                    if (kmInst == null || kmInst.Is3d == false)
                    {
                        break;
                    }
                    ++columnsCount;
                }

                if (columnsCount == m_objects.Count())
                {
                    result = true;
                }
            }

            Is3D = result;
        }

        /// <summary>
        /// True only for a single edited instance whose IsColumn is set.
        /// </summary>
        private void Calc_IsSingleColumnEdit()
        {
            bool result = false;

            if (EditObjectsCount == 1)
            {
                KmObjectInstance objInst = FirstObjectInstance;
                if (objInst != null && objInst.IsColumn)
                {
                    result = true;
                }
            }

            IsSingleColumnEdit = result;
        }

        /// <summary>
        /// The title is empty when there is no first instance.
        /// </summary>
        private void Calc_Title()
        {
            string strTitle = string.Empty;

            KmObjectInstance objInst = FirstObjectInstance;
            if (objInst != null)
            {
                strTitle = objInst.LocalisedObjTypeName;
            }

            Title = strTitle;
        }

        /// <summary>
        /// The button is shown by default. It is hidden only when editing instances in 3D during an
        /// initial edit of one object whose create-by-primitive value is one common true bool.
        /// </summary>
        private void Calc_DisplayLoopInsertButton()
        {
            bool bValue = true;

            if (!DisplayOnlyMetaObjectProperties && Is3D && IsInitialEdit && EditObjectsCount == 1)
            {
                if (m_CreateByPrimitive_Property != null && !m_CreateByPrimitive_Property.AreValuesDifferent)
                {
                    object createByPrimitive = m_CreateByPrimitive_Property.GetValue();
                    if (createByPrimitive is bool && (bool)createByPrimitive)
                    {
                        bValue = false;
                    }
                }
            }

            // Setting false here also turns IsLoopInsert off through the property setter.
            DisplayLoopInsertButton = bValue;
        }
        #endregion //Override methods
    }
}
