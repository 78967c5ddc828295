/*
 * Holds the state of a WPF dialog that gathers view cubes and sheets from a document, lets the
 * user check projection directions, pick a view type and a scale, and edit the properties of the
 * projections. All chosen values live in one ProjectionsSetupTemplate. The view type, scale and
 * per-direction settings are read from and written to it, and CheckedProjParamsList pulls the
 * settings of checked, available directions out of it. Selecting a tree node derives a
 * PropertySourceID, which rebuilds the property list. Undo and redo serialize the template into
 * streams held by a StateManager and read the current stream back whenever the manager reports a
 * state change.
 */
#region Using directives

using Pelvira;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

#endregion

namespace McKM.UI.ViewModels {
  /// <summary>
  /// Validation comes from the ValidatingViewModel base: each rule registered in the constructor
  /// returns an error text when the value is invalid and null when it is valid.
  /// </summary>
  public  class ViewProjections_DialogViewModel : Pelvira.Wpf.ViewModels.ValidatingViewModel, IPropertyVMSupport {
    #region Константы

    /// <summary>
    /// Наименование корневой папки в реестре Microsoft Windows, в которой сохраняются значения параметров диалога для текущего пользователя
    /// </summary>
    private const string StringRegistryRootKey = "ViewProjections_DialogViewModel";

    /// <summary>
    /// Help topic key, passed to the help command of the lower left toolbar and also exposed
    /// through HelpID.
    /// </summary>
    private const string HELP_ID = "MCS_HELP_VIEW_PROJECTIONS_DIALOG";

    #endregion Константы

    // 'LeftBottomToolbar'
    #region Fields: 'LeftBottomToolbar'

    protected List<ICommand> m_LeftBottomToolbar_Commands = new List<ICommand>();

    #endregion Fields: 'LeftBottomToolbar'

    // 'Document'
    #region Fields: 'Document'

    private Pelvira.DatabaseServices.McDocument m_Document = null;

    #endregion Fields: 'Document'

    // 'ViewCubes'
    #region Fields: 'ViewCubes'

    private readonly ObservableCollection<ViewCube3DVM> m_ViewCubesCollection = new ObservableCollection<ViewCube3DVM>();
    /// <summary>
    /// Default view over m_ViewCubesCollection, sorted by Name; stays null if the default view is
    /// not a ListCollectionView, which is why every use is null-checked.
    /// </summary>
    private ListCollectionView m_ViewCubesCollView = null;
    /// <summary>
    /// Currently chosen cube; the setter turns the highlight off on the previous cube and on for
    /// the new one, so at most this cube is highlighted by this class.
    /// </summary>
    private ViewCube3DVM m_SelectedViewCube = null;

    /// <summary>
    /// Objects found inside the selected view cube, grouped by type identifier and sorted by part
    /// position within each group; an empty dictionary when no cube is selected.
    /// </summary>
    private Dictionary<SpecTypeID, List<ViewProjection_ViewCubeObjectData>> m_ViewCubeObjectsData = new Dictionary<SpecTypeID, List<ViewProjection_ViewCubeObjectData>>();

    #endregion Fields: 'ViewCubes'

    // 'Sheets'
    #region Fields: 'Sheets'

    private readonly ObservableCollection<SheetViewModel> m_SheetsCollection = new ObservableCollection<SheetViewModel>();
    /// <summary>
    /// View over the sheets, sorted by Name.
    /// </summary>
    private ListCollectionView m_SheetsCollView = null;
    private SheetViewModel m_SelectedSheet = null;

    #endregion Fields: 'Sheets'

    // 'InsertProjectionsRelativeToFrontProj'
    #region Fields: 'InsertProjectionsRelativeToFrontProj'

    private bool m_bInsertProjectionsRelativeToFrontProj = false;

    #endregion Fields: 'InsertProjectionsRelativeToFrontProj'

    // 'Scales'
    #region Fields: 'Scales'

    private bool m_bCalcScaleInDoc = true;
    /// <summary>
    /// Scale names from the current style, plus any name accepted by SetScale that was not yet
    /// listed.
    /// </summary>
    private readonly ObservableCollection<string> m_ScalesCollection = new ObservableCollection<string>();
    /// <summary>
    /// Sorted by ScalesComparator through CustomSort rather than by plain text order.
    /// </summary>
    private ListCollectionView m_ScalesCollView = null;
    /// <summary>
    /// Last scale name accepted by SetScale; the SelectedScale setter compares against this, while
    /// the getter reads the template.
    /// </summary>
    private string m_SelectedScale = string.Empty;

    #endregion Fields: 'Scales'

    // 'Projections'
    #region Fields: 'Projections'

    Dictionary<Pelvira.Mc3D.ViewDirection, ProjectionParamsViewModel> m_ViewDirToViewModelDict = new Dictionary<Pelvira.Mc3D.ViewDirection, ProjectionParamsViewModel>();
    /// <summary>
    /// One view model per projection direction; these are the top-level nodes of the projections
    /// tree that SelectedNode points into.
    /// </summary>
    private readonly ObservableCollection<ProjectionParamsViewModel> m_ProjectionParamsColl = new ObservableCollection<ProjectionParamsViewModel>();
    private ListCollectionView m_ProjectionParamsCollView = null;

    #endregion Fields: 'Projections'

    // 'TopToolbar'
    #region Fields: 'TopToolbar'

    protected List<ICommand> m_TopToolbarCommands = new List<ICommand>();

    #endregion Fields: 'TopToolbar'

    // 'PropSource'
    #region Fields: 'PropSource'

    private ViewProjectionTreeNodeBase m_SelectedNode = null;
    /// <summary>
    /// Identifies whose properties the grid shows; derived from m_SelectedNode by
    /// Update_PropSourceID and null when no projection node is selected.
    /// </summary>
    private PropertySourceID m_PropSourceID = null;

    #endregion Fields: 'PropSource'

    // 'PropHeader'
    #region Fields: 'PropHeader'

    private string m_PropHeader = string.Empty;

    #endregion Fields: 'PropHeader'

    // 'State'
    #region Fields: 'State'

    private StateManager m_StateManager = new StateManager();

    /// <summary>
    /// Undo position shown as "current/total", written only by OnStateChanged.
    /// </summary>
    private string m_strStatesCount = string.Empty;

    #endregion Fields: 'State'

    // 'Properties'
    #region Fields: 'Properties'

    private readonly ObservableCollection<KmProjectionPropertyViewModel> m_PropVMColl = new ObservableCollection<KmProjectionPropertyViewModel>();
    /// <summary>
    /// View over the property view models, grouped and sorted by GroupName.
    /// </summary>
    private ListCollectionView m_PropVMCollView = null;

    #endregion Fields: 'Properties'

    // 'Template'
    #region Fields: 'Template'

    private ProjectionsSetupTemplate m_ProjectionSetupTemplate = null;

    #endregion Fields: 'Template'

    // 'ViewInstanceDict'
    #region Fields: 'ViewInstanceDict'

    private Dictionary<Pelvira.Mc3D.ViewDirection, KmViewInstance> m_ViewInstanceDict = new Dictionary<Pelvira.Mc3D.ViewDirection, KmViewInstance>();

    #endregion Fields: 'ViewInstanceDict'

    // 'ProjSettings'
    #region Fields: 'ProjSettings'

    private Dictionary<Pelvira.Mc3D.ViewDirection, ProjectionSettings> m_ProjSettingsDict = new Dictionary<Pelvira.Mc3D.ViewDirection, ProjectionSettings>();

    #endregion Fields: 'ProjSettings'

    /// <summary>
    /// Order matters here: the views and the default template must exist before Document is
    /// assigned. That assignment fills the cube and sheet lists and may select a sheet, and the
    /// first selected sheet runs CalcScaleInDoc, which writes the scale into the template and the
    /// scales list.
    /// </summary>
    public ViewProjections_DialogViewModel(Pelvira.DatabaseServices.McDocument doc) {
      //
      // 'TopToolbar'
      //
      m_TopToolbarCommands.Add(new KmProjectionViewUndoCommand());
      m_TopToolbarCommands.Add(new KmProjectionViewRedoCommand());
      // A null item follows undo and redo, so any code walking this list, such as
      // RaiseCmdsCanExecute, has to skip nulls.
      m_TopToolbarCommands.Add(null);

      // 'ViewCubes'
      m_ViewCubesCollView = CollectionViewSource.GetDefaultView(m_ViewCubesCollection) as ListCollectionView;
      if (m_ViewCubesCollView != null) {
        m_ViewCubesCollView.SortDescriptions.Add(new SortDescription(propertyName: "Name", direction: ListSortDirection.Ascending));
      }

      // 'Sheets'
      m_SheetsCollView = CollectionViewSource.GetDefaultView(m_SheetsCollection) as ListCollectionView;
      if (m_SheetsCollView != null) {
        m_SheetsCollView.SortDescriptions.Add(new SortDescription(propertyName: "Name", direction: ListSortDirection.Ascending));
      }

      // 'Projections'
      #region 'Projections'

      m_ProjectionParamsCollView = CollectionViewSource.GetDefaultView(m_ProjectionParamsColl) as ListCollectionView;
      if (m_ProjectionParamsCollView != null) {
        m_ProjectionParamsCollView.SortDescriptions.Add(new SortDescription(propertyName: "DisplayName", direction: ListSortDirection.Ascending));
        // Projections are grouped by whether they are isometric, and ProjectionsCollectionFilter
        // hides those whose IsAvailable is false.
        m_ProjectionParamsCollView.GroupDescriptions.Add(new PropertyGroupDescription(propertyName: "IsIsometricView"));
        m_ProjectionParamsCollView.Filter = ProjectionsCollectionFilter;
      }

      // With live filtering on IsAvailable, the view re-filters by itself when an item reports a
      // change of that property. SelectedViewType relies on this to skip a manual Refresh.
      var prjLiveShaping = m_ProjectionParamsCollView as ICollectionViewLiveShaping;
      if (prjLiveShaping != null) {
        prjLiveShaping.IsLiveFiltering = true;
        prjLiveShaping.LiveFilteringProperties.Add(item: "IsAvailable");
      }

      // Starts as simple 2D projections with one settings entry per added direction.
      // SelectedViewType, SelectedScale and SetScale dereference this object without a null check,
      // so it has to be set before any of them runs.
      m_ProjectionSetupTemplate = GetDefaultProjectionSetupTemplate();

      #endregion 'Projections'

      // 'Scales'
      #region 'Scales'

      m_ScalesCollView = CollectionViewSource.GetDefaultView(m_ScalesCollection) as ListCollectionView;      
      if (m_ScalesCollView != null) {
        #region IComparer scalesComparer

        System.Collections.IComparer scalesComparer = new ScalesComparator();
        m_ScalesCollView.CustomSort = scalesComparer;

        #endregion IComparer scalesComparer
      }

      #endregion 'Scales'

      // 'LeftBottomToolbar'
      #region LeftBottomToolbar_Commands

      m_LeftBottomToolbar_Commands.Add(new HelpCommand(HELP_ID));
      #endregion 'LeftBottomToolbar'

      // Document
      //
      Document = doc;

      // ViewCubes
      // Sheets
      // InsertProjectionsRelativeToFrontProj
      //
      // 'ViewCubes', 'Sheets', 'InsertProjectionsRelativeToFrontProj' - первичная инициалищация
      // производится в вызове 'Document = doc;'

      #region 'ViewCubes'

      m_ViewCubeObjectsData = GetObjectsDataFromViewCube();
      #endregion 'ViewCubes'

      #region Projections list

      // Element type named "PartKM" from the current project, handed to every projection view
      // model; GetViewCubeObjectData builds its SpecTypeIDs with the same "PartKM" name.
      RfElementType elementPartKm = KmProject.GetCurrent().GetRfElement("PartKM");
      m_ProjectionParamsColl.Add(new ProjectionParamsViewModel(this, viewDirection: Pelvira.Mc3D.ViewDirection.Front, elementPartKm));
      m_ProjectionParamsColl.Add(new ProjectionParamsViewModel(this, viewDirection: Pelvira.Mc3D.ViewDirection.Right, elementPartKm));
      m_ProjectionParamsColl.Add(new ProjectionParamsViewModel(this, viewDirection: Pelvira.Mc3D.ViewDirection.Left, elementPartKm));
      m_ProjectionParamsColl.Add(new ProjectionParamsViewModel(this, viewDirection: Pelvira.Mc3D.ViewDirection.Back, elementPartKm));
      m_ProjectionParamsColl.Add(new ProjectionParamsViewModel(this, viewDirection: Pelvira.Mc3D.ViewDirection.Bottom, elementPartKm));
      m_ProjectionParamsColl.Add(new ProjectionParamsViewModel(this, viewDirection: Pelvira.Mc3D.ViewDirection.IsoTopRight, elementPartKm));
      m_ProjectionParamsColl.Add(new ProjectionParamsViewModel(this, viewDirection: Pelvira.Mc3D.ViewDirection.IsoTopLeft, elementPartKm));
      m_ProjectionParamsColl.Add(new ProjectionParamsViewModel(this, viewDirection: Pelvira.Mc3D.ViewDirection.IsoTopRight, elementPartKm));
      m_ProjectionParamsColl.Add(new ProjectionParamsViewModel(this, viewDirection: Pelvira.Mc3D.ViewDirection.IsoTopLeft, elementPartKm));
      // Each non-null projection gets the check-change handler and its tree path lines; null
      // entries are skipped.
      foreach (var prj in m_ProjectionParamsColl) {
        if (prj != null) {
          // Every check change re-notifies IsAnyProjectionChecked, the value that one of the
          // validation rules reads.
          prj.OnIsCheckedChanged += ProjParams_OnIsCheckedChanged;

          #region Built Path Lines

          Pelvira.Wpf.Controls.IPathLinesUtils.BuildPathLines(rootNode: prj);

          #endregion Built Path Lines
        }
      }
      #endregion Projections list

      #region Scales list

      // Null or empty names from the style are dropped. This runs after Document is assigned, so a
      // scale added earlier by CalcScaleInDoc already sits in the list.
      var lstScales = Pelvira.DatabaseServices.McObjectManager.CurrentStyle.GetScales();
      if (lstScales != null) {
        foreach (var strName in lstScales) {
          if (!string.IsNullOrEmpty(strName)) {
            m_ScalesCollection.Add(strName);
          }
        }
      }
      #endregion Scales list

      #region Validation rules
      // Three rules: a view cube must be selected, a sheet must be selected, and at least one
      // projection must be checked.
      AddPropertyValidationRule(() => SelectedViewCube, SelectedViewCube_ValidationRule);
      AddPropertyValidationRule(() => SelectedSheet, SelectedSheet_ValidationRule);
      AddPropertyValidationRule(() => IsAnyProjectionChecked, IsAnyProjectionChecked_ValidationRule);
      #endregion Validation rules

      // 'State'
      #region State

      m_StateManager.StateChanged += OnStateChanged;
      #endregion State

      #region PropVMColl

      // Grouping and sorting both use GroupName, so groups appear in alphabetical order.
      m_PropVMCollView = CollectionViewSource.GetDefaultView(m_PropVMColl) as ListCollectionView;
      if (m_PropVMCollView != null) {
        m_PropVMCollView.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
        m_PropVMCollView.SortDescriptions.Add(new SortDescription(propertyName: "GroupName", direction: ListSortDirection.Ascending));
      }
      #endregion PropVMColl

      // 'PropHeader'

      // 'PropSource'

      Update_PropSourceID(bCallUpdate: false);
      // No node is selected yet, so the source update above runs without rebuilding the property
      // list, and the header gets its bare form.
      Update_PropHeader();

      // 'Registry'
      ReadFromRegistry();
      // Records the initial template as the first undo state; OnStateChanged is already subscribed
      // by this point.
      AddState();
    }

    #region LeftBottomToolbar_Commands

    public string HelpID {
      get {
        return HELP_ID;
      }
    }

    public IEnumerable<ICommand> LeftBottomToolbar_Commands {
      get {
        return m_LeftBottomToolbar_Commands;
      }
    }

    #endregion LeftBottomToolbar_Commands

    #region Document

    /// <summary>
    /// The cube list is reloaded before the sheet list. A single cube is therefore auto-selected
    /// before sheet selection can compute a scale from it.
    /// </summary>
    public Pelvira.DatabaseServices.McDocument Document {
      get {
        return m_Document;
      }
      private set {
        if (value != m_Document) {
          m_Document = value;
          UpdateViewCubesColl(doc: m_Document);
          UpdateSheetsColl(doc: m_Document);
        }
      }
    }

    #endregion Document

    #region ViewCubesColl

    public ListCollectionView ViewCubesCollView {
      get {
        return m_ViewCubesCollView;
      }
    }

    #endregion ViewCubesColl

    #region SelectedViewCube

    public ViewCube3DVM SelectedViewCube {
      get {
        return m_SelectedViewCube;
      }
      // After the highlight swap, the object data is recomputed for the new cube, which raises
      // OnViewCubeObjectsDataChanged; setting the same cube again does nothing.
      set {
        if (value != m_SelectedViewCube) {
          #region m_SelectedViewCube.IsSelected = false

          if (m_SelectedViewCube != null) {
            m_SelectedViewCube.Highlight(false);
          }
          #endregion m_SelectedViewCube.IsSelected = false

          #region Install m_SelectedViewCube

          m_SelectedViewCube = value;
          #endregion Install m_SelectedViewCube

          #region m_SelectedViewCube.IsSelected = true

          if (m_SelectedViewCube != null) {
            m_SelectedViewCube.Highlight(true);
          }
          #endregion m_SelectedViewCube.IsSelected = true

          ViewCubeObjectsData = GetObjectsDataFromViewCube();

          NotifyPropertyChanged(() => SelectedViewCube);
        }
      }
    }

    #endregion SelectedViewCube

    #region 'ViewCubeObjectsData'

    public Dictionary<SpecTypeID, List<ViewProjection_ViewCubeObjectData>> ViewCubeObjectsData {
      get {
        return m_ViewCubeObjectsData;
      }
      // Raises OnViewCubeObjectsDataChanged on every assignment, even when the same dictionary is
      // set, with this as sender and null arguments.
      private set {
        m_ViewCubeObjectsData = value;
        if (OnViewCubeObjectsDataChanged != null) {
          OnViewCubeObjectsDataChanged.Invoke(this, null);
        }
      }
    }

    public event EventHandler OnViewCubeObjectsDataChanged;

    #endregion 'ViewCubeObjectsData'

    #region 'SheetsCollView'

    public ListCollectionView SheetsCollView {
      get {
        return m_SheetsCollView;
      }
    }

    #endregion 'SheetsCollView'

    #region SelectedSheet

    public SheetViewModel SelectedSheet {
      get {
        return m_SelectedSheet;
      }
      // The first time a non-null sheet is chosen, the scale is computed for it from the selected
      // cube. The flag is cleared before the call, so even if CalcScaleInDoc finds no cube, later
      // sheet changes never recompute and the user's scale is kept.
      set {
        if (value != m_SelectedSheet) {
          m_SelectedSheet = value;

          NotifyPropertyChanged(() => SelectedSheet);

          if (m_SelectedSheet != null && m_bCalcScaleInDoc) {
            m_bCalcScaleInDoc = false;
            CalcScaleInDoc();
          }
        }
      }
    }

    #endregion SelectedSheet

    #region InsertProjectionsRelativeToFrontProj

    public bool InsertProjectionsRelativeToFrontProj {
      get {
        return m_bInsertProjectionsRelativeToFrontProj;
      }
      // OnInsertProjectionsChanged runs before the notification, so the projections are already
      // checked when bindings re-read this property.
      set {
        if (value != m_bInsertProjectionsRelativeToFrontProj) {
          m_bInsertProjectionsRelativeToFrontProj = value;

          OnInsertProjectionsChanged();

          NotifyPropertyChanged(() => InsertProjectionsRelativeToFrontProj);
        }
      }
    }

    #endregion InsertProjectionsRelativeToFrontProj

    #region Projections

    /// <summary>
    /// Static map of the two offered view types to their display names, built from KmView's own
    /// naming.
    /// </summary>
    public static Dictionary<KmView.KmViewType, string> sViewTypeTypeToNameDict {
      get {
        return m_sViewTypeTypeToNameDict;
      }
    }

    public KmView.KmViewType SelectedViewType {
      get {
        return m_ProjectionSetupTemplate.ViewType;
      }
      // The new view type is stored in the template first, because each projection recomputes
      // IsAvailable against this view model.
      set {
        if (value != m_ProjectionSetupTemplate.ViewType) {
          m_ProjectionSetupTemplate.ViewType = value;

          NotifyPropertyChanged(() => SelectedViewType);

          foreach (var proj in m_ProjectionParamsColl) {
            if (proj != null) {
              proj.Recalc_IsAvailable(this);
            }
          }
          if (ProjectionParamsCollView != null) {
            var prjLiveShaping = ProjectionParamsCollView as ICollectionViewLiveShaping;
            // Refreshes only when live filtering is missing or switched off; with it on, the
            // IsAvailable changes already re-filter the view.
            if (prjLiveShaping == null || (prjLiveShaping != null && (prjLiveShaping.IsLiveFiltering.GetValueOrDefault(false) == false))) {
              ProjectionParamsCollView.Refresh();
            }
          }
        }
      }
    }
    
    #endregion Projections

    #region Scales

    public ListCollectionView ScalesCollView {
      get {
        return m_ScalesCollView;
      }
    }

    /// <summary>
    /// The getter reads the template, not m_SelectedScale; the setter skips only a value equal to
    /// the last accepted name and otherwise goes through SetScale.
    /// </summary>
    public string SelectedScale {
      get {
        return m_ProjectionSetupTemplate.Scale;
      }
      set {
        if (value != m_SelectedScale) {
          SetScale(strNewScale: value);
        }
      }
    }

    #endregion Scales

    #region Projections

    public ListCollectionView ProjectionParamsCollView {
      get {
        return m_ProjectionParamsCollView;
      }
    }

    /// <summary>
    /// True as soon as one projection is checked, whether or not it is available;
    /// CheckedProjParamsList, by contrast, also requires IsAvailable.
    /// </summary>
    public bool IsAnyProjectionChecked {
      get {
        if (m_ProjectionParamsColl != null) {
          foreach (var prj in m_ProjectionParamsColl) {
            if (prj != null && prj.IsChecked) {
              return true;
            }
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Builds a new list on each read, in collection order: the template's settings for every
    /// projection that is both checked and available. Directions the template has no settings for
    /// are skipped, and a null template yields an empty list.
    /// </summary>
    public List<ProjectionSettings> CheckedProjParamsList {
      get {
        var lst = new List<ProjectionSettings>();

        if (m_ProjectionParamsColl != null) {
          foreach (var prj in m_ProjectionParamsColl) {
            if (prj != null && prj.IsChecked && prj.IsAvailable) {
              if (m_ProjectionSetupTemplate == null) {
                break;
              }
              ProjectionSettings prjSettings;
              if (m_ProjectionSetupTemplate.GetProjectionSettings(prj.ViewDirection, out prjSettings)) {
                lst.Add(item: prjSettings);
              }
            }
          }
        }
        return lst;
      }
    }

    #endregion Projections

    #region TopToolbar_Commands

    public IEnumerable<ICommand> TopToolbarCommands {
      get {
        return m_TopToolbarCommands;
      }
    }

    #endregion TopToolbar_Commands

    #region PropSource

    public ViewProjectionTreeNodeBase SelectedNode {
      get {
        return m_SelectedNode;
      }
      set {
        // Goes through SetSelectedNode with updates enabled, so a UI selection change also
        // rebuilds the property list.
        SetSelectedNode(newSelectedNode: value, bCallUpdate: true);
      }
    }

    private PropertySourceID PropSourceID {
      get {
        return m_PropSourceID;
      }
      set {
        SetPropSourceID(newVal: value, bCallUpdate: true);
      }
    }

    #region Set

    /// <summary>
    /// Moves the IsSelected flag from the old node to the new one; the source ID and header are
    /// recomputed only when the node actually changes.
    /// </summary>
    private void SetSelectedNode(ViewProjectionTreeNodeBase newSelectedNode, bool bCallUpdate) {
      if (m_SelectedNode != newSelectedNode) {
        #region m_oldSelectedNode.IsSelected = false

        if (m_SelectedNode != null) {
          m_SelectedNode.IsSelected = false;
        }
        #endregion m_SelectedNode.IsSelected = false

        m_SelectedNode = newSelectedNode;

        #region m_newSelectedNode.IsSelected = true

        if (m_SelectedNode != null) {
          m_SelectedNode.IsSelected = true;
        }
        #endregion m_newSelectedNode.IsSelected = true

        // Обновляем зависимые свойства:

        // - 'PropSourceID'
        Update_PropSourceID(bCallUpdate);

        // - 'PropHeader'
        Update_PropHeader();
      }
    }

    /// <summary>
    /// Example: selecting an object node under the Back projection yields a SpecTypeSourceID built
    /// from ProjectionSourceID(Back), the object's SpecTypeID and its ID. Selecting the Back node
    /// itself yields ProjectionSourceID(Back). A node with no top-level projection, or no node at
    /// all, yields null.
    /// </summary>
    private void Update_PropSourceID(bool bCallUpdate = true) {
      PropertySourceID propSourceID = null;
      if (m_SelectedNode != null) {
        ProjectionParamsViewModel prjParamsVM;
        if (m_SelectedNode.GetTopLevelTreeNode(out prjParamsVM)) {
          var prjSourceID = new ProjectionSourceID(prjParamsVM.ViewDirection);

          propSourceID = prjSourceID;

          ObjectTypeParamsViewModel objTypeParamsVM = m_SelectedNode as ObjectTypeParamsViewModel;
          if (objTypeParamsVM != null) {
            propSourceID = new SpecTypeSourceID(prjSourceID, objTypeParamsVM.SpecTypeID);
          }
          // Checked after the object-type case, so a node that is an ObjectParamsViewModel ends up
          // with the ID-bearing source.
          ObjectParamsViewModel objParamsVM = m_SelectedNode as ObjectParamsViewModel;
          if (objParamsVM != null) {
            propSourceID = new SpecTypeSourceID(prjSourceID, objParamsVM.SpecTypeID, objParamsVM.ID);
          }
        }
      }
      SetPropSourceID(newVal: propSourceID, bCallUpdate: bCallUpdate);
    }

    /// <summary>
    /// Stores only a value that differs from the current one. With bCallUpdate false, the property
    /// list is left untouched, as during construction.
    /// </summary>
    private void SetPropSourceID(PropertySourceID newVal, bool bCallUpdate) {
      if (newVal != m_PropSourceID) {
        m_PropSourceID = newVal;

        // Обновляем зависимые свойства:
        if (bCallUpdate) {
          #region Update 'PropVMColl'

          Update_PropVMCollection();
          #endregion Update 'PropVMColl'
        }
      }
    }
    
    #endregion Set

    #endregion PropSource

    #region ProjHeader

    public string PropHeader {
      get {
        return m_PropHeader;
      }
      set {
        if (value != m_PropHeader) {
          m_PropHeader = value;

          NotifyPropertyChanged(() => PropHeader);
        }
      }
    }

    /// <summary>
    /// Produces "Свойства:" with no node selected, or "Свойства: " followed by the node's
    /// DisplayName.
    /// </summary>
    private void Update_PropHeader() {
      var header = string.Empty;

      if (SelectedNode == null) {
        header = "Свойства:";
      } else {
        header = "Свойства: " + SelectedNode.DisplayName;
      }
      PropHeader = header;
    }

    #endregion PropHeader

    #region State

    public StateManager StateManager {
      get {
        return m_StateManager;
      }
    }

    public string StatesCount {
      get {
        return m_strStatesCount;
      }
      // Notifies on every assignment, even when the text is unchanged.
      private set {
        m_strStatesCount = value;
        NotifyPropertyChanged(() => StatesCount);
      }
    }

    #endregion State

    #region Properties

    public ObservableCollection<KmProjectionPropertyViewModel> PropVMColl {
      get {
        return m_PropVMColl;
      }
    }
    public ListCollectionView PropVMCollView {
      get {
        return m_PropVMCollView;
      }
    }

    #region Set

    /// <summary>
    /// Existing view models are kept and updated when the source is unchanged. Example: moving from
    /// the Front node to the Back node changes the source, so new view models for Back's property
    /// IDs are added and then every old Front view model is removed.
    /// </summary>
    private void Update_PropVMCollection() {
      var dict_OldPropID_PropVM = new Dictionary<PropertyID, KmProjectionPropertyViewModel>();
      foreach (var propVM in m_PropVMColl) {
        // Dictionary.Add throws if two view models share a PropID.
        dict_OldPropID_PropVM.Add(key: propVM.PropID, value: propVM);
      }

      if (PropSourceID != null) {
        // Only the first item's source is compared. After each rebuild, all items come from one
        // source, since a batch is added together and every older item is removed below.
        if (m_PropVMColl.Count > 0 && PropSourceID.Equals(m_PropVMColl.First().PropID.PropSourceID)) {
          foreach (var propVM in m_PropVMColl) {
            propVM.Update();
            dict_OldPropID_PropVM.Remove(key: propVM.PropID);
          }
        } else {
          foreach (var qPropID in PropSourceID.GetPropIDList()) {
            var propVM = new KmProjectionPropertyViewModel(this, qPropID);
            m_PropVMColl.Add(propVM);
          }
        }
      }
      // Whatever was not updated is removed: every old item after a source change, or every item
      // when the source is null.
      foreach (var KVPair_PropID_PropVM in dict_OldPropID_PropVM) {
        m_PropVMColl.Remove(KVPair_PropID_PropVM.Value);
      }

      // Property edits can change what undo and redo allow, so their commands are asked to
      // re-query CanExecute.
      RaiseCmdsCanExecute();
    }
    #endregion Set

    #endregion Properties

    #region Registry
    private Renlelia.Settings.RegStorage GetRegStorage() {
      var appRegKeyNames = KmDialogsUtils.GetRegStorage(StringRegistryRootKey);
      return appRegKeyNames;
    }
    public void WriteToRegistry() {
    }
    public void ReadFromRegistry() {
    }

    #endregion Registry

    #region ViewInstance

    public KmViewInstance ViewInstance {
      get {
        // Returns null when no instance is stored, otherwise the first value of the dictionary.
        if (m_ViewInstanceDict.Count <= 0) {
          return null;
        }
        return m_ViewInstanceDict.Values.First();
      }
    }

    public Dictionary<Pelvira.Mc3D.ViewDirection, KmViewInstance> ViewInstanceDict {
      get {
        return m_ViewInstanceDict;
      }
    }

    #endregion ViewInstance

    #region ProjSettings

    /// <summary>
    /// Settings of the projection that owns the selected node, looked up by its direction in the
    /// template; null when no node or no top-level projection is selected.
    /// </summary>
    public ProjectionSettings ProjSettings {
      get {
        ProjectionSettings prjSettings = null;

        ProjectionParamsViewModel prjParamsVM;
        if (SelectedNode != null && SelectedNode.GetTopLevelTreeNode(out prjParamsVM)) {
          m_ProjectionSetupTemplate.GetProjectionSettings(prjParamsVM.ViewDirection, out prjSettings);
        }

        return prjSettings;
      }
    }

    public Dictionary<Pelvira.Mc3D.ViewDirection, ProjectionSettings> ProjSettingsDict {
      get {
        return m_ProjSettingsDict;
      }
    }

    #endregion ProjSettings

    #region ViewCube3DVM IViewCubeOperations Members

    /// <summary>
    /// Asks the selected cube for the objects inside it and groups their data by SpecTypeID.
    /// Objects for which GetViewCubeObjectData returns null or a null type are left out.
    /// </summary>
    private Dictionary<SpecTypeID, List<ViewProjection_ViewCubeObjectData>> GetObjectsDataFromViewCube() {
      var dict = new Dictionary<SpecTypeID, List<ViewProjection_ViewCubeObjectData>>();

      if (SelectedViewCube != null) {
        var arrMcObjId = SelectedViewCube.ViewCube3D.GetObjectsInViewCube();
        foreach (var mcObjId in arrMcObjId) {
          var objData = GetViewCubeObjectData(mcObjectId: mcObjId);
          if (objData != null && objData.SpecTypeID != null) {
            // Creates the list on the first object of each type, or replaces a null list stored
            // under that key.
            if (!dict.ContainsKey(objData.SpecTypeID) || dict[objData.SpecTypeID] == null) {
              dict[objData.SpecTypeID] = new List<ViewProjection_ViewCubeObjectData>();
            }
            dict[objData.SpecTypeID].Add(item: objData);
          }
        }
        // сортировка
        foreach (var specTypeID in dict.Keys) {
          if (specTypeID != null) {
            if (dict[specTypeID] != null) {
              // Each group is ordered by PartPosition using AlphanumComparatorFast.
              dict[specTypeID].Sort(new Comparison<ViewProjection_ViewCubeObjectData>(
                (x, y) => AlphanumComparatorFast.Compare(x.PartPosition, y.PartPosition))
              );
            }
          }
        }
      }

      return dict;
    }
    /// <summary>
    /// Returns null when the object is not an IKmGenericObjInst or has no meta object; otherwise
    /// records its type identifier, info name and part position.
    /// </summary>
    private ViewProjection_ViewCubeObjectData GetViewCubeObjectData(Pelvira.McObjectId mcObjectId) {
      IKmGenericObjInst kmGenObjInst = Pelvira.DatabaseServices.McObjectManager.GetObject(mcObjectId) as IKmGenericObjInst;
      if (kmGenObjInst == null) {
        return null;
      }

      IKmGenericMetaObj kmGenMetaObj = null;
      if (kmGenObjInst.KmO != null) {
        kmGenMetaObj = kmGenObjInst.KmO.MetaObj;
      }
      if (kmGenMetaObj == null) {
        return null;
      }

      SpecTypeID specTypeID = new SpecTypeID("PartKM", kmGenMetaObj.ObjectTypeID);
      string strObjType = kmGenMetaObj.GetInfoName();
      string strPartPosition = kmGenMetaObj.PartPosition;
      return new ViewProjection_ViewCubeObjectData(specTypeID, mcObjectId, strObjType, strPartPosition);
    }

    #endregion ViewCube3DVM IViewCubeOperations Members

    #region ProjectionsSetupTemplate

    /// <summary>
    /// Default template: simple 2D projection view type and one ProjectionSettings per direction
    /// added.
    /// </summary>
    private ProjectionsSetupTemplate GetDefaultProjectionSetupTemplate() {
      var projSetupTmpl = new ProjectionsSetupTemplate();
      projSetupTmpl.ViewType = KmView.KmViewType.k2dSimpleProj;

      projSetupTmpl.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.Front));
      projSetupTmpl.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.Right));
      projSetupTmpl.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.Left));
      projSetupTmpl.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.Back));
      projSetupTmpl.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.Bottom));
      projSetupTmpl.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.IsoTopRight));
      projSetupTmpl.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.IsoTopLeft));
      projSetupTmpl.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.IsoTopRight));
      projSetupTmpl.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.IsoTopLeft));

      return projSetupTmpl;
    }

    /// <summary>
    /// Returns e_Fail when there is no template, otherwise the template's own write result;
    /// AddState keeps the stream only on success.
    /// </summary>
    private hresult write(Pelvira.McStream stream) {
      var hResMain = hresult.e_Fail;

      if (m_ProjectionSetupTemplate != null) {
        hResMain = m_ProjectionSetupTemplate.write(stream);
        if (hResMain.IsSuccess() == false) {
          return hResMain;
        }
      }
      return hResMain;
    }
    /// <summary>
    /// Returns the template's failure if reading fails, and s_Ok otherwise, including when there is
    /// no template.
    /// </summary>
    private hresult read(Pelvira.McStream stream) {
      var hResMain = hresult.e_Fail;

      if (m_ProjectionSetupTemplate != null) {
        hResMain = m_ProjectionSetupTemplate.read(stream);
        if (hResMain.IsSuccess() == false) {
          return hResMain;
        }
      }
      return hresult.s_Ok;
    }

    #endregion ProjectionsSetupTemplate

    #region [RaiseCmdsCanExecute]

    /// <summary>
    /// Only CommandItem instances get RaiseCanExecuteChanged; null separators and other command
    /// types are passed over.
    /// </summary>
    private  void RaiseCmdsCanExecute() {
      if (m_TopToolbarCommands != null) {
        foreach (ICommand cmd in m_TopToolbarCommands) {
          if (cmd != null) {
            if (cmd is Pelvira.Wpf.ViewModels.Commands.CommandItem) {
              Pelvira.Wpf.ViewModels.Commands.CommandItem cmdItem = cmd as Pelvira.Wpf.ViewModels.Commands.CommandItem;
              if (cmdItem != null) {
                cmdItem.RaiseCanExecuteChanged();
              }
            }
          }
        }
      }
    }

    #endregion [RaiseCmdsCanExecute]

    #region UpdateViewCubesColl

    /// <summary>
    /// Clearing the selection first also unhighlights the previous cube and empties the object
    /// data. A null document or an empty cube list leaves the list empty with nothing selected.
    /// </summary>
    private void UpdateViewCubesColl(Pelvira.DatabaseServices.McDocument doc) {
      m_ViewCubesCollection.Clear();
      SelectedViewCube = null;
      if (doc == null) {
        return;
      }
      // получаем все ViewCube3D
      List<Km3dViewCube> viewCubeList = KmUtil.GetAllViewCubesInDoc(doc: doc);

      if (viewCubeList == null) {
        return;
      }
      if (viewCubeList.Count == 0) {
        return;
      }

      foreach (var viewCube in viewCubeList) {
        if (viewCube != null) {
          m_ViewCubesCollection.Add(item: new ViewCube3DVM(viewCube));
        }
      }
      // A cube is chosen automatically only when there is exactly one; with two or more, the
      // selection stays null until the user picks one, and the validation rule reports it.
      if (m_ViewCubesCollection.Count == 1) {
        SelectedViewCube = m_ViewCubesCollection[0];
      }
    }

    #endregion UpdateViewCubesColl

    #region UpdateSheetColl

    /// <summary>
    /// Lists every sheet the document reports, skipping null IDs and IDs that resolve to no
    /// document, then selects the first sheet in that order whose IsModel is false.
    /// </summary>
    private void UpdateSheetsColl(Pelvira.DatabaseServices.McDocument doc) {
      m_SheetsCollection.Clear();
      SelectedSheet = null;
      if (doc == null) {
        return;
      }
      // получаем все Sheet
      var sheets = doc.GetSheets();
      if (sheets == null) {
        return;
      }
      if (sheets.Count == 0) {
        return;
      }

      SheetViewModel firstSheet = null;
      foreach (var sheetId in sheets) {
        if (sheetId.IsNull == false) {
          Pelvira.DatabaseServices.McDocument sheet = Pelvira.DatabaseServices.McDocumentsManager.GetDocument(id: sheetId);
          if (sheet != null) {
            var sheetVM = new SheetViewModel(sheet);
            m_SheetsCollection.Add(item: sheetVM);
            if (firstSheet == null && sheetVM.IsModel == false) {
              firstSheet = sheetVM;
            }
          }
        }
      }
      // Stays null when every sheet is a model sheet; a non-null choice may trigger the one-time
      // scale calculation.
      SelectedSheet = firstSheet;
    }

    #endregion UpdateSheetColl

    #region SelectViewCube

    /// <summary>
    /// Matches cube view models by ID, and the last match wins. It returns false only for a null
    /// argument; when no view model matches, the selection is cleared and true is still returned.
    /// </summary>
    public bool SelectViewCube(Km3dViewCube viewCubeForSelection) {
      if (viewCubeForSelection == null) {
        return false;
      }

      if (m_ViewCubesCollection == null) {
        return false;
      }

      ViewCube3DVM viewCubeVM = null;
      foreach (var viewCubeVMItem in m_ViewCubesCollection) {
        if (viewCubeVMItem != null) {
          if (viewCubeVMItem.ViewCube3D != null) {
            if (viewCubeVMItem.ViewCube3D.ID == viewCubeForSelection.ID) {
              viewCubeVM = viewCubeVMItem;
            }
          }
        }
      }
      SelectedViewCube = viewCubeVM;
      return true;
    }

    #endregion SelectViewCube

    #region InsertProjectionsRelativeToFrontProj

    /// <summary>
    /// Only switching the option on has an effect, checking every unchecked projection; switching
    /// it off leaves the check marks as they are.
    /// </summary>
    private void OnInsertProjectionsChanged() {
      if (m_bInsertProjectionsRelativeToFrontProj == false) {
        return;
      }
      if (m_ProjectionParamsColl != null) {
        foreach (var prjParams in m_ProjectionParamsColl) {
          if (prjParams != null) {
            if (prjParams.IsChecked == false) {
              prjParams.IsChecked = true;
            }
          }
        }
      }
    }

    /// <summary>
    /// Re-notifies IsAnyProjectionChecked so bindings, and the rule that reads it, see the new
    /// state.
    /// </summary>
    private void ProjParams_OnIsCheckedChanged(object sender, Boolean e) {
      NotifyPropertyChanged(() => IsAnyProjectionChecked);
    }

    #endregion InsertProjectionsRelativeToFrontProj

    #region SelectedViewCube ValidationRule

    /// <summary>
    /// Error text when no cube is selected, null otherwise.
    /// </summary>
    private string SelectedViewCube_ValidationRule() {
      if (SelectedViewCube == null) {
        return McKM.Resources.Strings.Error_ViewCubeIsNotSelected;
      }
      return null;
    }

    #endregion SelectedViewCube ValidationRule

    #region SelectedSheet ValidationRule

    /// <summary>
    /// Error text when no sheet is selected, null otherwise.
    /// </summary>
    private string SelectedSheet_ValidationRule() {
      if (SelectedSheet == null) {
        return McKM.Resources.Strings.Error_SheetIsNotSelected;
      }
      return null;
    }

    #endregion SelectedSheet ValidationRule

    #region IsAnyProjectionChecked ValidationRule

    /// <summary>
    /// Error text when no projection is checked, null otherwise.
    /// </summary>
    private string IsAnyProjectionChecked_ValidationRule() {
      if (IsAnyProjectionChecked == false) {
        return McKM.Resources.Strings.Error_AtLeastOneProjectionMustBeSelected;
      }
      return null;
    }

    #endregion IsAnyProjectionChecked ValidationRule

    #region CalcScaleInDoc

    /// <summary>
    /// Gives up silently when the cube, the sheet, the sheet ID or the cube object is missing, or
    /// when the computed text is empty. Only the text result is used, and it goes through the
    /// SelectedScale setter, so SetScale normalizes it.
    /// </summary>
    private void CalcScaleInDoc() {
      if (m_SelectedViewCube == null) {
        return;
      }
      if (m_SelectedSheet == null) {
        return;
      }
      if (m_SelectedSheet.ID.IsNull) {
        return;
      }
      Km3dViewCube viewCubeVM = m_SelectedViewCube.ViewCube3D;
      if (viewCubeVM == null) {
        return;
      }

      double dScale;
      string strScale;
      viewCubeVM.CalculateScaleInDoc(m_SelectedSheet.ID, out dScale, out strScale);
      if (string.IsNullOrEmpty(strScale)) {
        return;
      }
      SelectedScale = strScale;
    }

    #endregion CalcScaleInDoc

    #region SetScale

    /// <summary>
    /// Parses the text into a number, then stores the current style's name for that number, so the
    /// stored scale is the style's spelling. Empty or unparsable text returns before the
    /// notification; an exception is swallowed, and the notification still follows.
    /// </summary>
    private void SetScale(string strNewScale) {
      try {
        if (string.IsNullOrEmpty(strNewScale)) {
          return;
        }
        double dNewVal;
        if (KmViewInstance.sTryGetScaleFromString(strNewScale, out dNewVal) == false) {
          return;
        }
        m_ProjectionSetupTemplate.Scale = Pelvira.DatabaseServices.McObjectManager.CurrentStyle.ScaleToName(scale: dNewVal);
        m_SelectedScale = m_ProjectionSetupTemplate.Scale;
        // A style name not yet in the list is added, so the combo box can show it.
        if (!string.IsNullOrEmpty(m_SelectedScale) && m_ScalesCollection.Contains(m_SelectedScale) == false) {
          m_ScalesCollection.Add(m_SelectedScale);
        }
      } catch {}
      NotifyPropertyChanged(() => SelectedScale);
    }

    #endregion SetScale

    #region ProjectionsCollectionFilter

    /// <summary>
    /// Keeps only ProjectionParamsViewModel items whose IsAvailable is true; null and foreign items
    /// are hidden.
    /// </summary>
    private bool ProjectionsCollectionFilter(object collectionItem) {
      if (collectionItem == null) {
        return false;
      }
      ProjectionParamsViewModel prjParamsVM = collectionItem as ProjectionParamsViewModel;
      if (prjParamsVM == null) {
        return false;
      }
      if (prjParamsVM.IsAvailable == false) {
        return false;
      }

      return true;
    }

    #endregion ProjectionsCollectionFilter

    #region 'State'

    private void OnStateChanged(object sender, EventArgs e) {
      var stream = m_StateManager.CurrentState;
      // The stream is rewound so reading starts at the beginning of the saved template, whatever
      // position earlier use left behind.
      stream.SeekStart();
      if (read(stream).IsSuccess()) {
        Update_PropVMCollection();
      }

      // The index is zero-based, so index 1 with 3 states in total shows "2/3".
      StatesCount = string.Format($"{m_StateManager.CurrentStateIndex + 1}/{m_StateManager.TotalStatesCount}");
    }

    /// <summary>
    /// Snapshots the current template into a fresh stream; nothing is recorded if writing fails.
    /// </summary>
    public void AddState() {
      var stream = new Pelvira.McStream();
      if (write(stream).IsSuccess()) {
        m_StateManager.AddState(stream: stream);
      }
    }

    #endregion 'State'

    #region ViewType_name

    /// <summary>
    /// Static map that backs sViewTypeTypeToNameDict, with one entry for each of the two 2D
    /// projection types.
    /// </summary>
    private static Dictionary<KmView.KmViewType, string> m_sViewTypeTypeToNameDict = new Dictionary<KmView.KmViewType, string>() {
      { KmView.KmViewType.k2dSimpleProj, KmView._cvtViewTypeToDisplayName(KmView.KmViewType.k2dSimpleProj) },
      { KmView.KmViewType.k2dExactProj, KmView._cvtViewTypeToDisplayName(KmView.KmViewType.k2dExactProj) },
    };

    #endregion ViewType_name
  }
}
