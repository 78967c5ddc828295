/*
 * View models for a dialog that builds projection views from a 3D view cube, and for a dialog that
 * saves projection setup templates. The projection tree has three levels:
 * ProjectionParamsViewModel nodes, one per view direction, hold ObjectTypeParamsViewModel nodes,
 * one per spec type, which hold ObjectParamsViewModel nodes, one per object. Check state lives in
 * CreateProjectionViews_DialogViewModel, not in the nodes. Setting IsChecked forwards to the
 * dialog's SetIsIncluded* methods. Every node re-reads its state through UpdateIsIncluded when the
 * dialog raises OnProjViewIncludedObjectsChanged. Object-type nodes rebuild their children when
 * the dialog raises OnViewCubeObjectsDataChanged, and the wrapper classes expose saved setups
 * either as editable templates or as raw streams.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Data;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Text;
using Pelvira.Wpf.Controls;

namespace McKM.UI.ViewModels;

#region класс ViewCube3DVM

/// <summary>
/// Wraps one Km3dViewCube for display. Every member tolerates a null cube and returns a placeholder
/// or false instead of throwing.
/// </summary>
public class ViewCube3DVM : Pelvira.Wpf.ViewModels.ViewModelBase {
    private Km3dViewCube m_ViewCube3D;

    public ViewCube3DVM( Km3dViewCube viewCube3D ) {
        m_ViewCube3D = viewCube3D;
    }

    public Km3dViewCube ViewCube3D { get { return m_ViewCube3D; } }

    public string Name {
        get {
            if (m_ViewCube3D != null)
                return m_ViewCube3D.ViewCubeName;
            // A missing cube is shown as the localized "Untitled" word wrapped in double angle
            // brackets.
            return "<<" + McKM.Resources.Strings.Untitled + ">>";
        }
    }

    /// <summary>
    /// Returns false when there is no cube or the cube has no database entity; otherwise returns
    /// whatever the entity's Highlight call returns.
    /// </summary>
    public bool Highlight( bool bHightlight ) {
        if (m_ViewCube3D == null)
            return false;

        McDbEntity pDbEnt = m_ViewCube3D.DbEntity;
        if (pDbEnt == null)
            return false;

        return pDbEnt.Highlight( bHightlight );
    }

    /// <summary>
    /// Asks the active view of the entity's document to bring the entity into view. Returns false
    /// if the cube, its entity, the document or the active view is missing.
    /// </summary>
    public bool Show() {
        if (m_ViewCube3D == null)
            return false;

        McDocument sheet = null;
        if (m_ViewCube3D.DbEntity != null)
            sheet = m_ViewCube3D.DbEntity.Document;

        // When DbEntity is null, sheet stays null and the method returns here, so the dereference
        // of DbEntity on the next line cannot hit null.
        if (sheet == null || (sheet.ActiveView == null))
            return false;
        return sheet.ActiveView.MakeObjectVisible( m_ViewCube3D.DbEntity.ID );
    }
}

#endregion

#region SheetViewModel

/// <summary>
/// Copies the document's ID, name and model flag once, at construction, so later changes to the
/// document do not show here. A null sheet leaves McObjectId.Null and IsModel false.
/// </summary>
public class SheetViewModel : Pelvira.Wpf.ViewModels.ViewModelBase {
    private McObjectId m_ID = McObjectId.Null;
    bool m_bIsModel = false;
    string m_strName = string.Empty;

    public SheetViewModel( McDocument sheet ) {
        if (sheet != null) {
            m_ID = sheet.ID;
            m_strName = sheet.Name;
            m_bIsModel = sheet.IsModel;
        }
        // Both a null sheet and a sheet with an empty name get the bracketed "Untitled"
        // placeholder.
        if (string.IsNullOrEmpty( m_strName ))
            m_strName = "<<" + McKM.Resources.Strings.Untitled + ">>";
    }

    public McObjectId ID { get { return m_ID; } }
    public string Name { get { return m_strName; } }
    public bool IsModel { get { return m_bIsModel; } }
}

#endregion

#region класс ViewProjectionTreeNodeBase

/// <summary>
/// Common base for the three tree levels. A top-level node has a null ParentNode. Every node
/// subscribes to the dialog's include-changed event, so a single event refreshes the whole tree.
/// </summary>
public abstract class ViewProjectionTreeNodeBase : Pelvira.Wpf.ViewModels.ViewModelBase, IPathLinesTreeNode {
    private CreateProjectionViews_DialogViewModel m_DialogVM;
    private ViewProjectionTreeNodeBase m_ParentNode;
    protected string m_DisplayName = string.Empty;
    protected ObservableCollection<ViewProjectionTreeNodeBase> m_ChildNodesColl = new ObservableCollection<ViewProjectionTreeNodeBase>();
    private bool m_bIsExpanded = false;
    private bool m_bIsSelected = false;
    protected bool m_bIsChecked = false;
    /// <summary>
    /// Protected so ProjectionParamsViewModel can add sorting to the same view.
    /// </summary>
    protected ListCollectionView m_ChildNodesCollView;

    public ViewProjectionTreeNodeBase( CreateProjectionViews_DialogViewModel dialogVM, ViewProjectionTreeNodeBase parentNode ) {
        m_DialogVM = dialogVM;
        m_ParentNode = parentNode;
        if (m_DialogVM != null)
            m_DialogVM.OnProjViewIncludedObjectsChanged += this.OnProjViewIncludedObjectsChanged;

        // The as-cast yields null if the default view is not a ListCollectionView. The index
        // helpers below return -1 in that case.
        m_ChildNodesCollView = CollectionViewSource.GetDefaultView( m_ChildNodesColl ) as ListCollectionView;
    }

    protected CreateProjectionViews_DialogViewModel DialogVM { get { return m_DialogVM; } }
    public ViewProjectionTreeNodeBase ParentNode { get { return m_ParentNode; } }
    public string DisplayName { get { return m_DisplayName; } }

    public bool IsExpanded {
        get { return m_bIsExpanded; }
        set {
            if (value != m_bIsExpanded) {
                m_bIsExpanded = value;
                NotifyPropertyChanged( () => this.IsExpanded );
            }
        }
    }

    public bool IsSelected {
        get { return m_bIsSelected; }
        set {
            if (value != m_bIsSelected) {
                m_bIsSelected = value;
                NotifyPropertyChanged( () => this.IsSelected );
            }
        }
    }

    /// <summary>
    /// The setter stores nothing itself; it asks the dialog to change the include state with
    /// addState true. m_bIsChecked changes only when UpdateIsIncluded reads the value back, so the
    /// dialog decides the final state.
    /// </summary>
    public bool IsChecked {
        get { return m_bIsChecked; }
        set {
            if (value != m_bIsChecked)
                this.SetIsIncluded( value, addState: true );
        }
    }

    /// <summary>
    /// Raised after each include-change refresh and carries the node's current check state.
    /// </summary>
    public event EventHandler<bool> OnIsCheckedChanged;

    public ListCollectionView ChildNodesCollView { get { return m_ChildNodesCollView; } }

    /// <summary>
    /// UpdateIsIncluded notifies only on a real change. The extra notification afterwards makes a
    /// bound checkbox re-read IsChecked even when the dialog left the value unchanged, so the
    /// control shows the dialog's state rather than the clicked one.
    /// </summary>
    private void OnProjViewIncludedObjectsChanged( object sender, EventArgs e ) {
        this.UpdateIsIncluded();
        NotifyPropertyChanged( () => this.IsChecked );
        // уведомить подписанные объекты об изменении состояния
        if (OnIsCheckedChanged != null) {
            OnIsCheckedChanged( this, m_bIsChecked );
        }
    }

    /// <summary>
    /// Each subclass returns itself from the method for its own level. For an ancestor level it
    /// returns that ancestor when one exists; for a level below its own it returns false with null.
    /// </summary>
    public abstract bool GetTopLevelTreeNode( out ProjectionParamsViewModel projectionVM );
    public abstract bool GetMiddleLevelTreeNode( out ObjectTypeParamsViewModel objTypeVM );
    public abstract bool GetLowerLevelTreeNode( out ObjectParamsViewModel ObjVM );

    #region Реализация интерфейса IPathLinesTreeNode

    public IPathLinesTreeNode PathLinesParentNode { get { return m_ParentNode; } }

    private ObservableCollection<eTreePathLine> m_TreePathLinesColl = new ObservableCollection<eTreePathLine>();
    public ObservableCollection<eTreePathLine> TreePathLinesCollection { get { return m_TreePathLinesColl; } }

    /// <summary>
    /// Count minus one, so a node with no children gives -1.
    /// </summary>
    public int GetLastChildViewIndex() {
        if (m_ChildNodesCollView != null)
            return m_ChildNodesCollView.Count - 1;

        return -1;
    }

    public int GetChildViewIndex( IPathLinesTreeNode childNode ) {
        if (childNode != null && m_ChildNodesCollView != null)
            return m_ChildNodesCollView.IndexOf( childNode );

        return -1;
    }

    /// <summary>
    /// No child is ever marked; -1 means none.
    /// </summary>
    public int GetMarkedChildViewIndex() {
        return -1;
    }

    /// <summary>
    /// No node draws a custom last path line, so the default line is returned together with false.
    /// </summary>
    public bool GetCustomLastPathLine( IPathLinesTreeNode childNode, out eTreePathLine childNodePathLine ) {
        childNodePathLine = eTreePathLine.eHalfVerticalHalfHorizontalLines_W;
        return false;
    }

    /// <summary>
    /// Returns a new list in insertion order of the underlying collection, not the sorted order of
    /// ChildNodesCollView.
    /// </summary>
    public List<IPathLinesTreeNode> GetPathLinesChildrenNodes() {
        if (m_ChildNodesColl != null)
            return m_ChildNodesColl.ToList<IPathLinesTreeNode>();

        return null;
    }

    public abstract void UpdateIsIncluded();
    public abstract void SetIsIncluded( bool value, bool addState );

    #endregion
}

#endregion

#region класс ProjectionParamsViewModel

/// <summary>
/// Top-level node for one view direction. Its children are the object-type nodes built from the
/// element type descriptions passed in, and the dictionary finds those children by spec type.
/// </summary>
public class ProjectionParamsViewModel : ViewProjectionTreeNodeBase {
    bool m_bIsIsometricView = false;
    private Pelvira.Mc3D.ViewDirection m_ViewDirection;
    private Dictionary<SpecTypeID, ObjectTypeParamsViewModel> m_SpecTypeIdToObjectTypeVM = new Dictionary<SpecTypeID, ObjectTypeParamsViewModel>();
    private bool m_bIsAvailable;

    public ProjectionParamsViewModel( CreateProjectionViews_DialogViewModel dialogVM, Pelvira.Mc3D.ViewDirection viewDirection, List<RfElementType> elTypeColl )
        : base( dialogVM, null ) {
        m_ViewDirection = viewDirection;
        this.SetDisplayName();

        // Exactly these four iso directions count as isometric; all other directions do not.
        if (Pelvira.Mc3D.ViewDirection.IsoTopRight == m_ViewDirection ||
            Pelvira.Mc3D.ViewDirection.IsoTopLeft == m_ViewDirection ||
            Pelvira.Mc3D.ViewDirection.IsoBottomRight == m_ViewDirection ||
            Pelvira.Mc3D.ViewDirection.IsoBottomLeft == m_ViewDirection)
            m_bIsIsometricView = true;

        // Runs before the children are built because it depends only on the direction and on the
        // dialog's selected view type.
        Recalc_IsAvailable( dialogVM );

        // GetDefaultView returns the same default view for the same collection, so this picks up
        // the view the base constructor already took. Only the two sort keys are new: first the
        // parent type's plural name, then the subtype name.
        m_ChildNodesCollView = CollectionViewSource.GetDefaultView( m_ChildNodesColl ) as ListCollectionView;
        if (m_ChildNodesCollView != null) {
            m_ChildNodesCollView.SortDescriptions.Add( new SortDescription( "ParentDisplayName", ListSortDirection.Ascending ) );
            m_ChildNodesCollView.SortDescriptions.Add( new SortDescription( "DisplayName", ListSortDirection.Ascending ) );
        }

        foreach (RfElementType type1 in elTypeColl) {
            foreach (RfElementType.RfTypeData type2 in type1.SubtypesArr) {
                // Subtypes without a parent, or whose parent has no type data, get no node.
                if (type2.Parent == null)
                    continue;

                RfElementType.RfTypeData parent = type2.Parent.TypeData;
                if (parent == null)
                    continue;

                // Every subtype whose parent ID is not "Part" gets a node. Under "Part", only
                // "MountDetail3D" does. For example, ("Part","MountDetail3D") is added and any
                // other "Part" subtype is skipped.
                if (parent.ID != "Part" ||
                    type2.ID == "MountDetail3D"
                    ) {
                    SpecTypeID specTypeID = new SpecTypeID( parent.ID, type2.ID );
                    ObjectTypeParamsViewModel vm = new ObjectTypeParamsViewModel( dialogVM, this, specTypeID, parent.m_sPluralName, type2.m_sLocalName );
                    m_ChildNodesColl.Add( vm );

                    // If two subtypes produce the same SpecTypeID, both nodes stay in the child
                    // collection, but the dictionary keeps only the last one.
                    m_SpecTypeIdToObjectTypeVM[specTypeID] = vm;
                }
            }
        }
    }

    public Pelvira.Mc3D.ViewDirection ViewDirection { get { return m_ViewDirection; } }

    public bool IsIsometricView { get { return m_bIsIsometricView; } }

    public bool IsAvailable {
        get { return m_bIsAvailable; }
        private set {
            if (value != m_bIsAvailable) {
                m_bIsAvailable = value;
                NotifyPropertyChanged( () => this.IsAvailable );
            }
        }
    }

    public Dictionary<SpecTypeID, ObjectTypeParamsViewModel> SpecTypeIdToObjectTypeVM { get { return m_SpecTypeIdToObjectTypeVM; } }

    public override bool GetTopLevelTreeNode( out ProjectionParamsViewModel projectionVM ) {
        projectionVM = this;
        return true;
    }

    public override bool GetMiddleLevelTreeNode( out ObjectTypeParamsViewModel objTypeVM ) {
        objTypeVM = null;
        return false;
    }

    public override bool GetLowerLevelTreeNode( out ObjectParamsViewModel objVM ) {
        objVM = null;
        return false;
    }

    /// <summary>
    /// Name choice order: Front uses its dedicated resource string, then ViewDirection2String is
    /// tried, and finally the enum member name is used.
    /// </summary>
    private void SetDisplayName() {
        string strDisplayName = string.Empty;

        if (m_ViewDirection == Pelvira.Mc3D.ViewDirection.Front) {
            m_DisplayName = McKM.Resources.Strings2.Projection_Front;
            return;
        }

        if (KmViewInstance.ViewDirection2String( m_ViewDirection, out strDisplayName )) {
            m_DisplayName = strDisplayName;
            return;
        }

        m_DisplayName = m_ViewDirection.ToString();
    }

    /// <summary>
    /// A view is unavailable only when it is isometric and the dialog's selected type is
    /// k2dSimpleProj. A null dialog leaves every direction available.
    /// </summary>
    public void Recalc_IsAvailable( CreateProjectionViews_DialogViewModel dialogVM ) {
        bool bIsAvailable = true;
        if (dialogVM != null) {
            if (KmView.KmViewType.k2dSimpleProj == dialogVM.SelectedViewType) {
                if (IsIsometricView)
                    bIsAvailable = false;
            }
        }

        IsAvailable = bIsAvailable;
    }

    /// <summary>
    /// DialogVM is used without a null check, so this node needs a dialog in order to refresh.
    /// </summary>
    public override void UpdateIsIncluded() {
        bool bIsIncluded = this.DialogVM.GetIsIncludedProjection( this.ViewDirection );
        if (m_bIsChecked != bIsIncluded) {
            m_bIsChecked = bIsIncluded;
            NotifyPropertyChanged( () => this.IsChecked );
        }
    }

    /// <summary>
    /// addState is passed through unchanged; the lower levels ignore it.
    /// </summary>
    public override void SetIsIncluded( bool value, bool addState ) {
        this.DialogVM.SetIsIncludedProjectionView( this.ViewDirection, value, addState );
    }
}

#endregion

#region класс ObjectTypeParamsViewModel

/// <summary>
/// Middle-level node for one spec type. ParentDisplayName holds the parent type's plural name, used
/// as the first sort key. DisplayName holds the subtype's local name.
/// </summary>
public class ObjectTypeParamsViewModel : ViewProjectionTreeNodeBase {
    private string m_ParentDisplayName = string.Empty;
    private SpecTypeID m_SpecTypeID;
    private Dictionary<McObjectId, ObjectParamsViewModel> m_McObjectIdToObjectVM = new Dictionary<McObjectId, ObjectParamsViewModel>();

    public ObjectTypeParamsViewModel(
        CreateProjectionViews_DialogViewModel dialogVM, ViewProjectionTreeNodeBase parentNode, SpecTypeID specTypeID,
        string strLocalizedPluralParentType, string strLocalizedPluralObjectType )
        : base( dialogVM, parentNode ) {
        m_SpecTypeID = specTypeID;
        m_ParentDisplayName = strLocalizedPluralParentType;
        m_DisplayName = strLocalizedPluralObjectType;

        // DialogVM is dereferenced here, so this node cannot be built without a dialog. Its
        // children are filled at once and again on every change to the objects data.
        this.DialogVM.OnViewCubeObjectsDataChanged += this.OnViewCubeObjectsDataChanged;
        this.UpdateChildNodesColl();
    }

    public string ParentDisplayName { get { return m_ParentDisplayName; } }
    public SpecTypeID SpecTypeID { get { return m_SpecTypeID; } }

    public Dictionary<McObjectId, ObjectParamsViewModel> McObjectIdToObjectVM { get { return m_McObjectIdToObjectVM; } }

    public override void UpdateIsIncluded() {
        bool bIsIncluded = false;
        ProjectionParamsViewModel vm = null;
        // A node that is not under a projection node always reads as not included.
        if (this.GetTopLevelTreeNode( out vm )) {
            bIsIncluded = this.DialogVM.GetIsIncludedObjectType( vm.ViewDirection, this.SpecTypeID );
        }

        if (m_bIsChecked != bIsIncluded) {
            m_bIsChecked = bIsIncluded;
            NotifyPropertyChanged( () => this.IsChecked );
        }
    }

    /// <summary>
    /// Only value reaches the dialog; addState is ignored at this level.
    /// </summary>
    public override void SetIsIncluded( bool value, bool addState ) {
        ProjectionParamsViewModel vm = null;
        if (this.GetTopLevelTreeNode( out vm )) {
            this.DialogVM.SetIsIncludedObjectType( vm.ViewDirection, this.SpecTypeID, value );
        }
    }

    public override bool GetTopLevelTreeNode( out ProjectionParamsViewModel projectionVM ) {
        projectionVM = null;

        if (this.ParentNode != null)
            projectionVM = this.ParentNode as ProjectionParamsViewModel;
        if (projectionVM != null)
            return true;
        return false;
    }

    public override bool GetMiddleLevelTreeNode( out ObjectTypeParamsViewModel objTypeVM ) {
        objTypeVM = this;
        return true;
    }

    public override bool GetLowerLevelTreeNode( out ObjectParamsViewModel objVM ) {
        objVM = null;
        return false;
    }

    private void OnViewCubeObjectsDataChanged( object sender, EventArgs e ) {
        this.UpdateChildNodesColl();
    }

    /// <summary>
    /// Rebuilds the children by remembering the existing object nodes, appending fresh nodes for
    /// the current data, and then removing the remembered ones. The node for every object therefore
    /// ends up new.
    /// </summary>
    public void UpdateChildNodesColl() {
        // запишеться список всех объктов, которые присутствуют дочерними в этом типе объекта
        Dictionary<McObjectId, ObjectParamsViewModel> dictExistingObjects = new Dictionary<McObjectId, ObjectParamsViewModel>();
        foreach (ViewProjectionTreeNodeBase node in m_ChildNodesColl) {
            ObjectParamsViewModel vm = node as ObjectParamsViewModel;
            if (vm != null) {
                dictExistingObjects[vm.ID] = vm;
            }
        }
        {
            // обновляем список объернных объектов
            List<ViewProjection_ViewCubeObjectData> listObjDataColl;
            // Null data, empty data or no entry for this spec type adds nothing, so the removal
            // loop below leaves the node with no children.
            if (this.DialogVM.ViewCubeObjectsData != null && this.DialogVM.ViewCubeObjectsData.Count > 0 &&
                    this.DialogVM.ViewCubeObjectsData.TryGetValue( this.SpecTypeID, out listObjDataColl )) {
                foreach (ViewProjection_ViewCubeObjectData objData in listObjDataColl) {
                    // The index passed becomes the "#n" shown in the child's display name.
                    ObjectParamsViewModel vm = new ObjectParamsViewModel( this.DialogVM, this, objData, m_ChildNodesColl.Count + 1 );
                    m_ChildNodesColl.Add( vm );
                    m_McObjectIdToObjectVM[objData.ID] = vm;
                }
            }

            // удаляем прежние объекты
            foreach (KeyValuePair<McObjectId, ObjectParamsViewModel> pair in dictExistingObjects) {
                m_ChildNodesColl.Remove( pair.Value );
                // The map entry is removed only if it still points at the old node. For example,
                // object X had node vm1 and is still in the data: the loop above wrote map[X]=vm2,
                // so here map[X] is not vm1 and the entry is kept.
                if (m_McObjectIdToObjectVM.TryGetValue( pair.Key, out ObjectParamsViewModel currentVM ) && currentVM == pair.Value)
                    m_McObjectIdToObjectVM.Remove( pair.Key );
            }
        }
    }
}

#endregion

#region класс ObjectParamsViewModel

/// <summary>
/// Leaf node for one object, identified by its McObjectId within its spec type.
/// </summary>
public class ObjectParamsViewModel : ViewProjectionTreeNodeBase {
    SpecTypeID m_SpecTypeID;
    McObjectId m_ID;
    bool m_IsOverriden = false;

    public ObjectParamsViewModel( CreateProjectionViews_DialogViewModel dialogVM, ViewProjectionTreeNodeBase parentNode, ViewProjection_ViewCubeObjectData objectData, int index )
        : base( dialogVM, parentNode ) {
        // Builds the label as "#", the index, three spaces and the object's name. For example,
        // index 2 with name "Name" gives "#2   Name".
        StringBuilder sb = new StringBuilder();
        sb.Append( "#" );
        sb.Append( index.ToString() );
        sb.Append( "   " );
        sb.Append( objectData.MetaObjInfoName );
        m_DisplayName = sb.ToString();

        m_SpecTypeID = objectData.SpecTypeID;
        m_ID = objectData.ID;
    }

    public SpecTypeID SpecTypeID { get { return m_SpecTypeID; } }
    public McObjectId ID { get { return m_ID; } }

    /// <summary>
    /// Notifies only on a real change.
    /// </summary>
    public bool IsOverriden {
        get { return m_IsOverriden; }
        set {
            if (value != m_IsOverriden) {
                m_IsOverriden = value;
                NotifyPropertyChanged( () => this.IsOverriden );
            }
        }
    }

    /// <summary>
    /// specTypeSettings is dereferenced, so a null argument throws.
    /// </summary>
    public void UpdateIsOverriden( SpecTypeSettings specTypeSettings ) {
        this.IsOverriden = specTypeSettings.IsAnyObjectPropertyOverriden( this.ID );
    }

    /// <summary>
    /// The object reads as included only when both its parent type node and its grandparent
    /// projection node exist; otherwise it is unchecked.
    /// </summary>
    public override void UpdateIsIncluded() {
        bool bIsIncluded = false;
        ProjectionParamsViewModel vm = null;
        if (this.GetTopLevelTreeNode( out vm )) {
            ObjectTypeParamsViewModel parentVM = this.ParentNode as ObjectTypeParamsViewModel;
            if (parentVM != null) {
                bIsIncluded = this.DialogVM.GetIsIncludedObject( vm.ViewDirection, parentVM.SpecTypeID, this.ID );
            }
        }

        if (m_bIsChecked != bIsIncluded) {
            m_bIsChecked = bIsIncluded;
            NotifyPropertyChanged( () => this.IsChecked );
        }
    }

    /// <summary>
    /// Nothing is sent to the dialog when either ancestor is missing, and addState is ignored.
    /// </summary>
    public override void SetIsIncluded( bool value, bool addState ) {
        ProjectionParamsViewModel vm = null;
        if (this.GetTopLevelTreeNode( out vm )) {
            ObjectTypeParamsViewModel parentVM = this.ParentNode as ObjectTypeParamsViewModel;
            if (parentVM != null) {
                this.DialogVM.SetIsIncludedObject( vm.ViewDirection, parentVM.SpecTypeID, this.ID, value );
            }
        }
    }

    /// <summary>
    /// The projection node sits two levels up, above the object-type parent.
    /// </summary>
    public override bool GetTopLevelTreeNode( out ProjectionParamsViewModel projectionVM ) {
        projectionVM = null;

        if (this.ParentNode != null)
            projectionVM = this.ParentNode.ParentNode as ProjectionParamsViewModel;
        if (projectionVM != null)
            return true;
        return false;
    }

    public override bool GetMiddleLevelTreeNode( out ObjectTypeParamsViewModel objTypeVM ) {
        objTypeVM = null;
        if (this.ParentNode != null)
            objTypeVM = this.ParentNode as ObjectTypeParamsViewModel;
        if (objTypeVM != null)
            return true;
        return false;
    }

    public override bool GetLowerLevelTreeNode( out ObjectParamsViewModel objVM ) {
        objVM = this;
        return true;
    }
}

#endregion

#region класс ViewProjection_ViewCubeObjectData

/// <summary>
/// Read-only record describing one object in the view cube: its spec type, ID, name and part
/// position. ObjectTypeParamsViewModel groups these records by spec type.
/// </summary>
public class ViewProjection_ViewCubeObjectData {
    private SpecTypeID m_SpecTypeID;
    private McObjectId m_ID;
    private string m_MetaObjInfoName;
    private string m_PartPosition = string.Empty;

    public ViewProjection_ViewCubeObjectData( SpecTypeID specTypeID, McObjectId mcObjectId, string metaObjInfoName, string partPosition ) {
        m_SpecTypeID = specTypeID;
        m_ID = mcObjectId;
        m_MetaObjInfoName = metaObjInfoName;
        m_PartPosition = partPosition;
    }

    public SpecTypeID SpecTypeID { get { return m_SpecTypeID; } }
    public McObjectId ID { get { return m_ID; } }
    public string MetaObjInfoName { get { return m_MetaObjInfoName; } }
    public string PartPosition { get { return m_PartPosition; } }
}
#endregion

#region класс ProjectionsSetupWrapper

/// <summary>
/// Editable setup bound to a database object ID. It always reports IsItProxy false and exposes its
/// template for editing.
/// </summary>
public class ProjectionsSetupWrapper : Pelvira.Wpf.ViewModels.ViewModelBase, IProjectionsSetupWrapper {
    private McObjectId m_ObjectId = McObjectId.Null;
    private ProjectionsSetupTemplate m_TemplateData = null;

    public ProjectionsSetupWrapper( McObjectId objId, ProjectionsSetupTemplate templateData ) {
        m_ObjectId = objId;
        m_TemplateData = templateData;
    }

    /// <summary>
    /// Builds a new template from the source wrapper's template and assigns a different object ID.
    /// The source wrapper must not be null.
    /// </summary>
    public ProjectionsSetupWrapper( ProjectionsSetupWrapper projectionsSetupWrapper, McObjectId objectId ) {
        m_ObjectId = objectId;
        m_TemplateData = new ProjectionsSetupTemplate( projectionsSetupWrapper.m_TemplateData );
    }

    public McObjectId ID { get { return m_ObjectId; } }

    /// <summary>
    /// Reads and writes through to the template, so TemplateData must not be null. Change
    /// notification fires only when the name actually differs.
    /// </summary>
    public string DisplayName {
        get { return this.TemplateData.DisplayName; }
        set {
            if (this.TemplateData.DisplayName != value) {
                this.TemplateData.DisplayName = value;
                NotifyPropertyChanged( () => this.DisplayName );
            }
        }
    }

    public bool IsItProxy { get { return false; } }

    public ProjectionsSetupTemplate TemplateData { get { return m_TemplateData; } }

    /// <summary>
    /// Serializes the template into a new stream on every call.
    /// </summary>
    public McStream GetStream() {
        McStream strm = new McStream();
        this.TemplateData.write( strm );

        return strm;
    }
}

#endregion

#region класс ProxyProjectionsSetup

/// <summary>
/// Setup known only as a serialized stream. TemplateData is always null, so callers must check
/// IsItProxy before using it.
/// </summary>
public class ProxyProjectionsSetup : Pelvira.Wpf.ViewModels.ViewModelBase, IProjectionsSetupWrapper {
    private McObjectId m_ObjectId = McObjectId.Null;
    private string m_DisplayName = string.Empty;
    private McStream m_StreamData;

    public ProxyProjectionsSetup( McObjectId objId, McStream streamData, string displayName ) {
        m_ObjectId = objId;
        m_StreamData = streamData;
        m_DisplayName = displayName;
    }

    public McObjectId ID { get { return m_ObjectId; } }

    /// <summary>
    /// Unlike ProjectionsSetupWrapper, setting this raises no change notification.
    /// </summary>
    public string DisplayName { get { return m_DisplayName; } set { m_DisplayName = value; } }

    public bool IsItProxy { get { return true; } }

    public ProjectionsSetupTemplate TemplateData { get { return null; } }

    /// <summary>
    /// Hands out the result of GetCopy on the stored stream rather than the stream field itself.
    /// </summary>
    public McStream GetStream() {
        return m_StreamData.GetCopy();
    }
}

#endregion

#region класс CreateProjection_SaveTemplate_DialogViewModel

/// <summary>
/// Класс вмдавляет данные для отображения в диалоге сохранения шаблона,
/// и обрабаывает ответы диалога.
/// </summary>
public class CreateProjection_SaveTemplate_DialogViewModel : Pelvira.Wpf.ViewModels.ViewModelBase {
    /// <summary>
    /// The collection feeds the list; the dictionary finds an existing template by its exact name
    /// while the user types.
    /// </summary>
    private ObservableCollection<TemplateData> m_TemplateDataColl = new ObservableCollection<TemplateData>();
    private Dictionary<string, TemplateData> m_TemplateDataDict = new Dictionary<string, TemplateData>();
    private string m_Text = string.Empty;
    private TemplateData m_SelectedItem = null;

    /// <summary>
    /// Adds one entry per wrapper, named by its DisplayName. With duplicate names, the list shows
    /// all entries but the dictionary keeps the last.
    /// </summary>
    public CreateProjection_SaveTemplate_DialogViewModel( Dictionary<McObjectId, IProjectionsSetupWrapper> projectionsSetupWrapperDict ) {
        foreach (KeyValuePair<McObjectId, IProjectionsSetupWrapper> pair in projectionsSetupWrapperDict) {
            TemplateData templateData = new TemplateData( pair.Key, pair.Value.DisplayName );
            m_TemplateDataColl.Add( templateData );
            m_TemplateDataDict[templateData.Name] = templateData;
        }
    }

    public string ReplaceTemplateWarningText { get { return "Внимание!\rВыбран существующий шаблон, он будет перезаписан."; } }
    public string TextIsEmptyWarningText { get { return "Поле имени не может быть пустым\rили состоять только из пробелов!"; } }

    /// <summary>
    /// True whenever an existing template is selected, which means saving would overwrite it.
    /// </summary>
    public bool ReplaceTemplate { get { return m_SelectedItem != null; } }

    /// <summary>
    /// The text starts empty, so this is true until a non-blank name is typed.
    /// </summary>
    public bool TextIsEmpty { get { return m_Text.IsNullOrWhiteSpace(); } }

    public string Text {
        get {
            return m_Text;
        }
        set {
            if (m_Text != value) {
                m_Text = value;
                // Typing a name that no existing template has clears the selection, so
                // ReplaceTemplate turns false. Typing an existing name (exact, case-sensitive
                // match) leaves the selection as it was. For example, with "A" selected, typing
                // "C" clears it, while typing "B" keeps "A".
                if (!m_TemplateDataDict.ContainsKey( m_Text )) {
                    if (m_SelectedItem != null)
                        this.SelectedItem = null;
                }
                NotifyPropertyChanged( () => this.Text );
                // TextIsEmpty is derived from Text, so it must be re-announced whenever Text
                // changes.
                NotifyPropertyChanged( () => this.TextIsEmpty );
            }
        }
    }

    public TemplateData SelectedItem {
        get {
            return m_SelectedItem;
        }
        set {
            if (m_SelectedItem != value) {
                m_SelectedItem = value;
                NotifyPropertyChanged( () => this.SelectedItem );
                // ReplaceTemplate is derived from the selection and is re-announced with it.
                NotifyPropertyChanged( () => this.ReplaceTemplate );
            }
        }
    }

    public ObservableCollection<TemplateData> TemplateDataColl { get { return m_TemplateDataColl; } }

    /// <summary>
    /// One row of the template list: the object ID of an existing template and its name. Instances
    /// are created only by the enclosing dialog view model.
    /// </summary>
    public class TemplateData : Pelvira.Wpf.ViewModels.ViewModelBase {
        private McObjectId m_ObjectId;
        private string m_Name;

        internal TemplateData( McObjectId objectId, string templateName ) {
            m_ObjectId = objectId;
            m_Name = templateName;
        }

        public McObjectId ObjectId { get { return m_ObjectId; } }
        public string Name {
            get { return m_Name; }
            set {
                if (m_Name != value) {
                    m_Name = value;
                    NotifyPropertyChanged( () => this.Name );
                }
            }
        }
    }
}

#endregion
