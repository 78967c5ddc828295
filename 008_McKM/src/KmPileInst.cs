/*
 * Implements a pile drawing object that stores its catalog parameters and draws either a
 * conditional plan symbol or the exploded geometry of a parametric catalog object. It ties itself
 * to a host view instance, its project nodes, a meta pile and an optional position note or text.
 * Property grid reads go through GetProperty. Writes go through SetPropertyValue into private
 * setters that call TryModify before changing a field and, when asked, hand the change to the meta
 * pile's UpdateByTemplate. PlaceObject runs insertion: project binding, edit dialog, jig picking,
 * then host view, specification flag and note. State persists through two serializers and the
 * registry.
 */
namespace McKM
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Pelvira;
    using Pelvira.AplicationServices;
    using Pelvira.CustomObjectBase;
    using Pelvira.DatabaseServices;
    using Pelvira.DatabaseServices.StandardObjects;
    using Pelvira.Geometry;
    using Pelvira.Graphics;
    using Pelvira.Objects;
    using Pelvira.Projects;
    using Pelvira.Runtime;
    using Pelvira.Services;
    using Pelvira.Symbols;
    using Pelvira.Text;
using Constants = Pelvira.Constants;
    
    /// <summary>
    /// Registers the class as a custom entity under a fixed GUID and the type name KmPile; the
    /// third argument is a resource path for the displayed class name. The class is a drawing
    /// entity with overlap contours, a dynamic property source, a generic object instance and a
    /// stream-serializable object at once.
    /// </summary>
    [CustomEntity("{3310A23F-3487-4774-AC8D-2F74609F0FFF}", "KmPile", "McKM.Resources.Strings.resources/PileClsName")]
    public class KmPileInst : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst, IMcStreamSerializable
    {
        /// <summary>
        /// Projection being drawn. Front draws the pile along its length downward from the
        /// insertion point; Top draws the plan symbol or plan geometry. Both serializers store the
        /// value as an int, so the explicit numbers must stay fixed.
        /// </summary>
        public enum ViewType
        {
            Front = 0,
            Top = 1
        }

        /// <summary>
        /// Conditional draws the symbol built by DrawTopCond, and only in Top view; Full draws the
        /// exploded parametric object. Stored as an int by both serializers.
        /// </summary>
        public enum TypeDisplay
        {
            Conditional = 0,
            Full = 1
        }

        /// <summary>
        /// Chooses the catalog branch. Reinforced piles take element IDs and names from the
        /// parametric cache section TechFilterIndex_Pile_RF; Metal piles use the single element
        /// c_uidMetallPile. Serialized as an int, so the member order must not change.
        /// </summary>
        public enum PileType
        {
            Metal,
            Reinforced
        }

        /// <summary>
        /// Shift applied to the drawn geometry relative to the insertion point, computed by the two
        /// GetAlignVector overloads. Bottom and Top have no effect in Front view because both
        /// overloads skip them there.
        /// </summary>
        public enum AlignmentType
        {
            Center,
            Left,
            Right,
            Bottom,
            Top
        }

        /// <summary>
        /// Kind of annotation kept with the pile. PositionNote is a McNotePosition leader note
        /// referenced by m_MarkNoteID, OnlyTextNote is a standalone text geometry referenced by
        /// m_MarkTextID, and None makes RebuildMarkNote erase both.
        /// </summary>
        public enum PileMarkNoteType
        {
            PositionNote,
            OnlyTextNote,
            None
        }

        /// <summary>
        /// What the annotation shows: the instance position number (Position) or the meta pile part
        /// position (Mark).
        /// </summary>
        public enum MarkContentType
        {
            Position,
            Mark
        }

        /// <summary>
        /// Nine conditional plan symbols drawn by DrawTopCond. GetConditionalNames makes one
        /// display name per member from the enum length, so adding a member adds a name. Members
        /// after type_5 share a square outline; the numeric values are serialized, so the order
        /// must stay.
        /// </summary>
        public enum TypeConditionalDisplay
        {
            type_1 = 0,
            type_2,
            type_3,
            type_4,
            type_5,
            type_6,
            type_7,
            type_8,
            type_9
        }

        /// <summary>
        /// Tri-state cache of the pileInSpec flag. _IncludeInSpecInternal returns it when the
        /// entity has no project node, and PlaceObject passes its sign to SetIncludeInSpecification
        /// after binding. A new pile starts at 1, so it is included unless told otherwise.
        /// </summary>
        public int m__iIncludeInSpec = 1; // 1 - true; -1 - false; 0 - value is undefined.            
        /// <summary>
        /// View instances the placement jig may attach the pile to. PlaceObject fills it from the
        /// host group before picking, and OnPlace_1stPoint fills it from the working group if it is
        /// still null or empty.
        /// </summary>
        private List<KmViewInstance> m__targetViewInstancesCandidates = null;
        /// <summary>
        /// True only between the start of PlaceObject and the end of the first point pick. While
        /// set, HostViewInst prefers the temporary target m__IdTempHostView, InPlaceMode reports
        /// true and RebuildMarkNote returns without doing anything.
        /// </summary>
        private bool m__bInHostViewSelMode = false;
        /// <summary>
        /// Counter exposed as the hidden property _pileSyncProp. SetPropertyValue increments it
        /// after every write that does not throw, whatever the write returned, and a write of
        /// _pileSyncProp itself replaces it. Both serializers store it.
        /// </summary>
        private int m__iPropSyncVal = 0;
        /// <summary>
        /// The attribute excludes the field from .NET serialization, yet OnMcSerialization and
        /// write still store it explicitly. Both readers replace it with the current ID when the
        /// only active command mode is MoveCopy, and OnUpdate, OnEvent and OnEventEx refresh it as
        /// well.
        /// </summary>
        [NonSerialized]
        private string m__strID = null; // A lazily loaded copy of "this.ID.ToString()" used in the "OnEventEx" and "OnEvent" handlers.

        /// <summary>
        /// Current projection, display mode and conditional symbol. The fields are public, but
        /// changes made through SetViewType, SetTypeDisplay and SetConditionalType also move the
        /// note and can propagate, which a direct assignment skips.
        /// </summary>
        public ViewType m_CurrentViewType = ViewType.Front;
        public TypeDisplay m_CurrentViewDisplay = TypeDisplay.Conditional;
        public TypeConditionalDisplay m_CrrntTClDisplay;
        /// <summary>
        /// Pile length in local drawing units; GetCentralAxis divides it by DScale. SetLength
        /// clamps it only for metal piles and only when the change propagates; reinforced piles
        /// take it from the catalog L value in SetTypeDim.
        /// </summary>
        private double m_Length;
        private string m_material;
        private string m_standard;
        private string m_typeDim;
        private string m_pileName;

        /// <summary>
        /// Radius of the conditional circle, half side of the conditional square and default half
        /// length of the turned cross. GetPointForOnlyTextNote and GetAlignGeometry use it as the
        /// offset for notes and alignment in conditional display.
        /// </summary>
        private const double c_CirckleRadius = 150.0;
        /// <summary>
        /// Full length of the axis-parallel cross that AddCrossGeom draws for the central axes in
        /// conditional display. Type_4 also passes it, but its turned cross uses the circle radius
        /// as half length instead.
        /// </summary>
        private const double c_LengthLine = 600.0;

        /// <summary>
        /// Process-wide caches shared by every instance and filled on first use. The UID and name
        /// lists are rebuilt while empty and come from the same section enumeration; SetStandard
        /// pairs them by index, so a name at index i must belong to the UID at index i.
        /// </summary>
        private static List<long> s_RfUidList = null;
        private static List<string> s_RfNamePileList = null;
        private static List<string> s_TypePileList = null;

        private PileType m_currentPileType;
        private AlignmentType m_currentAlignmentType;
        private PileMarkNoteType m_typeMarkNote;
        private MarkContentType m_typeMarkContent;
        /// <summary>
        /// Cached total mass. GetPileMass fills it through the PileMass getter and ResetMass
        /// replaces it with -1.0; the pe_mass property can overwrite it, but only during property
        /// synchronization.
        /// </summary>
        private double m_pileMass;
        /// <summary>
        /// Shell data for metal piles. m_isShell switches the shell on; m_shell_H and m_shell_h are
        /// the two shell heights clamped against the length by their setters. ChangeObjParameters
        /// copies them into the catalog overrides as obolochkasw, HO and hho.
        /// </summary>
        private bool m_isShell;
        private int m_connectElementCount;
        private string m_tip;
        private string m_head;
        private string m_shellStd;
        private double m_shellThikness;
        private double m_shell_H;
        private double m_shell_h;
        private string m_description;
        private string m_designation;
        private double m_shellMass;

        /// <summary>
        /// Section indexes in the parametric cache. Only TechFilterIndex_Pile_RF is read in this
        /// class, to list reinforced pile elements; both are public statics, so other code can read
        /// or change them.
        /// </summary>
        public static int TechFilterIndex_Pile_M = 102;
        public static int TechFilterIndex_Pile_RF = 103;
        /// <summary>
        /// Catalog element ID that SetPileType assigns to every metal pile.
        /// </summary>
        private const long c_uidMetallPile = 5446455685998368018;
        /// <summary>
        /// Standard name that SetPileConElementStd puts in place of an empty string. onCreate also
        /// assigns it to new piles.
        /// </summary>
        private const string c_conElmntStd = "ГОСТ 19903-2015";

        /// <summary>
        /// Connection element data for metal piles. SetTypeDim fills the designation from conPlate
        /// and the plate count from nn. GetPileMass fills the mass from conPlateMass, and SetLength
        /// fills m_connectElementCount from m.
        /// </summary>
        private string m_conElementStd;
        private double m_conElementMass;
        private string m_conElementDesignation;
        private int m_conElementPlatesCount;
        /// <summary>
        /// Reference to the parametric catalog object: element ID, parameter codes and the override
        /// values named by GetListParamsNames. InitParamObjRef replaces it whenever the element
        /// changes, so overrides set on the old reference are not kept. GetParamObj also rewrites
        /// its view settings before each lookup.
        /// </summary>
        private McParametricObjectRef m_paramObjectRef;
        /// <summary>
        /// Set only for the duration of initialEdit. OnEdit then checks the profile folder instead
        /// of the element, applies registry settings and passes the meta pile to the dialog.
        /// </summary>
        private bool m__bInInitialEdit = false;

        /// <summary>
        /// Insertion choices copied from the dialog model after OnEdit, for the caller to read.
        /// m_IsEditDialogClosed records that the dialog closed itself, so OnEdit does not close it
        /// a second time.
        /// </summary>
        private bool m_IsCycleInsertion = false;
        private bool m_IsMultipleInsertion = false;
        private bool m_IsEditDialogClosed = false;

        /// <summary>
        /// Rotation in radians of the full plan geometry about the local origin. The turn grip sets
        /// it and OnTransform mirrors it. It is kept apart from m_tfm, and only the stream format
        /// saves it.
        /// </summary>
        private double m_turnAngle;
        private static List<string> s_typeCondNames;
        private static List<string> s_listMetalPileParamsName;
        private static List<string> s_listReinForcedPileParamsName;
        /// <summary>
        /// Jig that keeps the command loop waiting while the modeless edit dialog is open.
        /// EditDialog_Closed terminates it, and OnEdit disposes of it and clears the field
        /// afterwards.
        /// </summary>
        private InputJig m_jig;
        /// <summary>
        /// Cached ordered list of property names for GetProperties; built once per process.
        /// </summary>
        private static List<string> s_propNames = null;

        /// <summary>
        /// Set by OnEdit from the dialog model. OnEdit resets it to false before showing the dialog
        /// and assigns the model's loop-insert choice afterwards, even when the changes are
        /// discarded.
        /// </summary>
        internal bool IsCycleInsertion
        {
            get { return m_IsCycleInsertion; }
            set { m_IsCycleInsertion = value; }
        }

        internal bool IsMultipleInsertion
        {
            get { return m_IsMultipleInsertion; }
            set { m_IsMultipleInsertion = value; }
        }

        /// <summary>
        /// Resolves the project from the entity's project node. Without a node, it tries the object
        /// found by the saved ID string m__strID and takes that object's node. The result is null
        /// when there is no database entity or when neither route gives a node.
        /// </summary>
        public KmProject KmProj
        {
            get
            {
                if (null == DbEntity) return null;

                McObjNode objNode = DbEntity.ProjectNode;

                if (null == objNode)
                {
                    if (null != m__strID)
                    {
                        McObject mcObj = McObjectManager.GetObject(McObjectId.Parse(m__strID));
                        McDbEntity dbPileInst = (null != mcObj) ? mcObj.Cast<McDbEntity>() : null;

                        if (null != dbPileInst) objNode = dbPileInst.ProjectNode;
                    }

                    if (null == objNode) return null;
                }

                return KmProject.ProjectFromNode(objNode.Cast<McPrjNode>());
            }
        }

        /// <summary>
        /// Whether the central axes are drawn. The setter returns early on an unchanged value so
        /// that TryModify is called only for a real change.
        /// </summary>
        public bool MainCentralAxes
        {
            get { return m_bMainCentralAxes; }
            set
            {
                if (m_bMainCentralAxes == value) return;

                TryModify();

                m_bMainCentralAxes = value;
            }
        }

        public int PositionNum
        {
            get { return m_iPosNum; }
        }

        /// <summary>
        /// Sets the position number and returns whether it changed. Values of zero or below, and
        /// the current value, are refused. With bCheckNums, a pile in the same group that already
        /// holds iNewNum receives this pile's old number, so the two swap. The inner call passes
        /// false, which stops the recursion. Example: this pile holds 3 and another holds 5;
        /// SetPositionNum(5, true) gives the other pile 3 and this one 5. A pile still at the
        /// initial -1 cannot take a used number, because the swap call refuses -1.
        /// </summary>
        public bool SetPositionNum(int iNewNum, bool bCheckNums)
        {
            if ((0 >= iNewNum) || (m_iPosNum == iNewNum)) return false;

            bool bRet = true;
            if (bCheckNums)
            {
                var myM = this.HostGroup;
                if (myM != null)
                {
                    var pileInst = myM.GetPileInstByPosNum(iNewNum, false);
                    if (null != pileInst)
                        bRet = pileInst.SetPositionNum(m_iPosNum, false);
                }
            }
            if (bRet)
            {
                // The change mask is passed explicitly before m_iPosNum is written, so the
                // platform learns of the change before the field moves.
                this.TryModify(256U);
                m_iPosNum = iNewNum;
            }
            return bRet;
        }
        
        /// <summary>
        /// Finds a position number for this pile among the other instances of its host group. Every
        /// instance of every pile in the group counts except this one and clones inside joints. The
        /// result is iNeedNum when it is not negative and not taken, otherwise the smallest free
        /// number from KmUtil.FindMinFreePosNumber, and -1 without a host group. Example: taken {1,
        /// 2, 4}; iNeedNum 7 gives 7, while iNeedNum 2 or the default -1 gives the helper's result.
        /// </summary>
        public int FindFreePosNum(int iNeedNum = -1)
        {
            int iRet = -1;

            KmGroup kMGroup = HostGroup;
            if (kMGroup == null) return iRet;

            List<int> positionsList = new List<int>();
            
            foreach (KmPile pile in kMGroup.GetAllPiles(false, true))
            {
                foreach (KmPileInst pileInst in pile.GetInstances(true))
                    if (pileInst.ID != this.ID)
                        if (!pileInst.IsCloneInJoint)
                            positionsList.Add(pileInst.PositionNum);
            }

            // A negative request, including the default -1, always goes to the helper.
            if (positionsList.Contains(iNeedNum) || iNeedNum < 0)
                iRet = KmUtil.FindMinFreePosNumber(positionsList);
            else
                iRet = iNeedNum;

            return iRet;
        }

        /// <summary>
        /// Lazily computed mass. The getter recomputes through GetPileMass when the Util.FLE test
        /// against zero holds and stores the result without TryModify. The setter accepts only a
        /// value that differs and passes the Util.FGE test against zero; it is reached through the
        /// pe_mass property during synchronization.
        /// </summary>
        public double PileMass
        {
            get
            {
                if (Util.FLE(m_pileMass, 0.0))
                    m_pileMass = GetPileMass();
                return m_pileMass;
            }
            set
            {
                if (Util.FNE(m_pileMass, value) && Util.FGE(value, 0.0))
                {
                    TryModify();
                    m_pileMass = value;
                }
            }
        }

        /// <summary>
        /// Returns the cached description and rebuilds it through SetPileDescription when it is
        /// empty. The rebuild does not propagate to other instances while project properties are
        /// being synchronized.
        /// </summary>
        public string PileDescription
        {
            get
            {
                if (m_description == "")
                {
                    SetPileDescription("", !KmProjAdapter.IsSyncPropsNow);
                }
                return m_description;
            }
        }

        /// <summary>
        /// Stores a description and returns whether it changed. Null is refused; an empty string
        /// means the text is generated by GetPileDescription. The comparison is made after that
        /// substitution, so asking to regenerate a text that is already current returns false,
        /// which the peDescr property write reports as failure.
        /// </summary>
        public bool SetPileDescription(string strValue, bool bUpdateAllInstances)
        {
            if (strValue == null) return false;

            if (strValue == "")
                strValue = this.GetPileDescription();

            if (strValue == m_description)
                return false;

            TryModify();
            m_description = strValue;
            UpdateByTemplate(bUpdateAllInstances);
            return true;
        }

        /// <summary>
        /// Falls back to the standard name when the designation is empty and caches that fallback
        /// without TryModify.
        /// </summary>
        public string PileDesignation
        {
            get
            {
                if (m_designation == "")
                {
                    m_designation = m_standard;
                }
                return m_designation;
            }
        }

        /// <summary>
        /// Stores a designation and returns whether it changed. The comparison runs before an empty
        /// string is replaced by m_standard. An empty request therefore always goes on to TryModify
        /// and UpdateByTemplate, even when the designation already equals the standard.
        /// </summary>
        public bool SetPileDesignation(string strValue, bool bUpdateAllInstances)
        {
            if (strValue == null) return false;

            if (strValue == m_designation)
                return false;

            if (strValue == "")
                strValue = m_standard;

            TryModify();
            m_designation = strValue;
            UpdateByTemplate(bUpdateAllInstances);
            return true;
        }

        /// <summary>
        /// Prefers the group of the host view instance. Without a host view it uses the group of
        /// the pile object; null when neither exists.
        /// </summary>
        public KmGroup HostGroup
        {
            get
            {
                KmViewInstance viewInst = HostViewInst;
                if (viewInst == null)
                {
                    var pile = this.PileObj;
                    if (pile == null) return null;

                    return pile.HostGroup;
                }
                return viewInst.HostKmGroup;
            }
        }

        /// <summary>
        /// Finds the meta pile bound to this pile. From the object node it goes two levels up, to
        /// the insertion node's parent, the same node PileObj wraps. It reads that node's
        /// BoundPiles grouping, which must hold exactly one entry, and wraps that entry's parent.
        /// Any exception while walking the nodes gives null.
        /// </summary>
        public KmMetaPile MetaPile
        {
            get
            {
                try
                {
                    McObjNode objNode = this.DbEntity.ProjectNode;
                    if (objNode == null) return null;

                    var grp = objNode.Parent.Parent.GroupedBy("BoundPiles");
                    if ((null == grp) || (1 != grp.Count)) return null;

                    return new KmMetaPile(grp[0].Parent);
                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// Maps the content type to the property whose value the annotation shows: pe_pos for the
        /// position number, prtpos for the part position. An undefined content value gives an empty
        /// name.
        /// </summary>
        public string PropNameForMarkNote
        {
            get
            {
                string propName = "";
                if (m_typeMarkContent == MarkContentType.Position)
                    propName = "pe_pos";
                if (m_typeMarkContent == MarkContentType.Mark)
                    propName = "prtpos";
                return propName;
            }
        }

        public PileMarkNoteType MarkNoteType
        {
            get { return m_typeMarkNote; }
        }

        /// <summary>
        /// Note object ID. An unchanged value is ignored; the TryModify guard never blocks here,
        /// because TryModify() in this class always returns true.
        /// </summary>
        public McObjectId MarkNoteID
        {
            get { return m_MarkNoteID; }
            set
            {
                if (m_MarkNoteID == value) return;

                if (!TryModify()) return;

                m_MarkNoteID = value;
            }
        }

        public McObjectId MarkTextID
        {
            get { return m_MarkTextID; }
            set
            {
                if (m_MarkTextID == value) return;

                if (!TryModify()) return;

                m_MarkTextID = value;
            }
        }

        public PileType CurrPileType
        { 
            get { return m_currentPileType; }
        }

        /// <summary>
        /// Exposes the underlying database entity through the generic object instance interface.
        /// </summary>
        public McDbEntity GetDbEntity()
        {
            return this.DbEntity;
        }

        /// <summary>
        /// Returns the entity's exploded geometry, which reflects whatever OnDraw produced last.
        /// </summary>
        public List<EntityGeometry> GetEditGeoms()
        {
            return this.DbEntity.Explode();
        }

        /// <summary>
        /// Generic-interface view of PileObj; null when the pile has no project node.
        /// </summary>
        public IKmGenericObj KmO
        {
            get { return PileObj; }
        }

        /// <summary>
        /// Wraps the node two levels above the object node (the insertion node's parent) as the
        /// pile object. Null when there is no project node or when walking the nodes throws.
        /// </summary>
        public KmPile PileObj
        {
            get
            {
                try
                {
                    McObjNode objNode = this.DbEntity.ProjectNode;
                    if (objNode == null) return null;

                    return new KmPile(objNode.Parent.Parent);
                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// The pile is a 2D object only; Make2D has nothing to convert and returns false.
        /// </summary>
        public bool Is3d
        {
            get { return false; }
        }

        /// <summary>
        /// Reports whether the pile's project can be resolved. An object not yet in the database,
        /// or one without a project node, counts as fine. It fails only when a node exists but
        /// KmProject.ProjectFromNode returns null. OnTransform and OnErase return early when this
        /// is false.
        /// </summary>
        public bool IsProjectOk
        {
            get
            {
                if (this.ID.IsNull) return true;

                McObjNode objNode = this.DbEntity.ProjectNode;

                if ((null != objNode) && (null == KmProject.ProjectFromNode(objNode)))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// True only when the host view instance is a joint and lists this pile's ID among its
        /// cloned objects. Such clones are skipped by FindFreePosNum and get a different read-only
        /// flag on pe_pos.
        /// </summary>
        public bool IsCloneInJoint
        {
            get
            {
                KmJointInstance hostJnt = HostViewInst as KmJointInstance;
                return (null != hostJnt) && hostJnt.ClonedObjectsIds.Contains(this.ID);
            }
        }

        /// <summary>
        /// Looks up the display name by enum value in the generated list. The value must be a
        /// defined member, because the int is used directly as the list index. Returns false only
        /// for an empty name.
        /// </summary>
        public static bool TypeConditionalConvertToString(TypeConditionalDisplay condType, out string strCondType)
        {
            strCondType = GetConditionalNames()[(int)condType];
            if (strCondType != "")
                return true;
            return false;
        }

        public static bool TypeConditionalConvertToEnum(string strCondType, out TypeConditionalDisplay condType)
        {
            // An unknown name gives IndexOf -1. The method then returns false.
            int idx = GetConditionalNames().IndexOf(strCondType);
            // Math.Max clamps the out value to type_1 for an unknown name, so callers always
            // receive a defined member even when false is returned.
            condType = (TypeConditionalDisplay)Math.Max(idx, 0);
            return 0 <= idx;
        }
        
        /// <summary>
        /// Converts an alignment to its localized text. The out value starts as the Center text, so
        /// it is a valid display string even when an undefined enum value makes the method return
        /// false.
        /// </summary>
        public static bool AlignmentTypeConvertToString(AlignmentType altType, out string strAltType)
        {
            strAltType = McKM.Resources.Strings.PileCenter;
            if (altType == AlignmentType.Center)
                return true;
            if (altType == AlignmentType.Left)
            {
                strAltType = McKM.Resources.Strings.PileLeft;
                return true;
            }
            if (altType == AlignmentType.Right)
            {
                strAltType = McKM.Resources.Strings.PileRigth;
                return true;
            }
            if (altType == AlignmentType.Bottom)
            {
                strAltType = McKM.Resources.Strings.PileBottom;
                return true;
            }
            if (altType == AlignmentType.Top)
            {
                strAltType = McKM.Resources.Strings.PileTop;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Inverse of AlignmentTypeConvertToString by exact string comparison against the localized
        /// resources. Unknown text leaves Center and returns false, and pe_AlgType then refuses the
        /// write.
        /// </summary>
        public static bool AlignmentTypeConvertToEnum(string strAltType, out AlignmentType altType)
        {
            altType = AlignmentType.Center;
            if (strAltType == McKM.Resources.Strings.PileCenter)
                return true;
            if (strAltType == McKM.Resources.Strings.PileLeft)
            {
                altType = AlignmentType.Left;
                return true;
            }
            if (strAltType == McKM.Resources.Strings.PileRigth)
            {
                altType = AlignmentType.Right;
                return true;
            }
            if (strAltType == McKM.Resources.Strings.PileBottom)
            {
                altType = AlignmentType.Bottom;
                return true;
            }
            if (strAltType == McKM.Resources.Strings.PileTop)
            {
                altType = AlignmentType.Top;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts a note type to its localized text. OnlyTextNote is the preset fallback, so an
        /// undefined value still yields its text while returning false.
        /// </summary>
        private bool MarkNoteTypeConvertToString(PileMarkNoteType typeNote, out string strTypeNote)
        {
            strTypeNote = McKM.Resources.Strings.PileNoteOnlyText;
            if (typeNote == PileMarkNoteType.OnlyTextNote)
                return true;
            if (typeNote == PileMarkNoteType.PositionNote)
            {
                strTypeNote = McKM.Resources.Strings.PilePosNote;
                return true;
            }
            if (typeNote == PileMarkNoteType.None)
            {
                strTypeNote = McKM.Resources.Strings.PileNoNote;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exact-match inverse of MarkNoteTypeConvertToString. Unknown text leaves OnlyTextNote and
        /// returns false.
        /// </summary>
        private bool MarkNoteTypeConvertToEnum(string strTypeContent, out PileMarkNoteType typeContent)
        {
            typeContent = PileMarkNoteType.OnlyTextNote;
            if (strTypeContent == McKM.Resources.Strings.PileNoteOnlyText)
                return true;
            if (strTypeContent == McKM.Resources.Strings.PilePosNote)
            {
                typeContent = PileMarkNoteType.PositionNote;
                return true;
            }
            if (strTypeContent == McKM.Resources.Strings.PileNoNote)
            {
                typeContent = PileMarkNoteType.None;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts the note content type to its localized text. Position is the preset fallback.
        /// </summary>
        private bool MarkContentTypeConvertToString(MarkContentType typeContent, out string strTypeContent)
        {
            strTypeContent = McKM.Resources.Strings.PilePosition;
            if (typeContent == MarkContentType.Position)
                return true;
            if (typeContent == MarkContentType.Mark)
            {
                strTypeContent = McKM.Resources.Strings.PileMark;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exact-match inverse with Position as the fallback. pe_contT ignores the return value, so
        /// unknown text becomes Position.
        /// </summary>
        private bool MarkContentTypeConvertToEnum(string strTypeContent, out MarkContentType typeContent)
        {
            typeContent = MarkContentType.Position;
            if (strTypeContent == McKM.Resources.Strings.PilePosition)
                return true;
            if (strTypeContent == McKM.Resources.Strings.PileMark)
            {
                typeContent = MarkContentType.Mark;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts a display mode to its localized text. Full is the preset fallback.
        /// </summary>
        public static bool TypeDisplayConvertToString(TypeDisplay typeDisplay, out string strTypeDisplay)
        {
            strTypeDisplay = McKM.Resources.Strings.PileFull;
            if (typeDisplay == TypeDisplay.Full)
                return true;
            if (typeDisplay == TypeDisplay.Conditional)
            {
                strTypeDisplay = McKM.Resources.Strings.PileConditional;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exact-match inverse with Full as the fallback. pe_VwDisplay also accepts a TypeDisplay
        /// value directly and uses this method only for strings.
        /// </summary>
        public static bool TypeDisplayConvertToEnum(string strTypeDisplay, out TypeDisplay typeDisplay)
        {
            typeDisplay = TypeDisplay.Full;
            if (strTypeDisplay == McKM.Resources.Strings.PileFull)
                return true;
            if (strTypeDisplay == McKM.Resources.Strings.PileConditional)
            {
                typeDisplay = TypeDisplay.Conditional;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts a view type to its localized text. Front is the preset fallback.
        /// </summary>
        public static bool ViewTypeConvertToString(ViewType viewType, out string strViewType)
        {
            strViewType = McKM.Resources.Strings.PileViewFront;
            if (viewType == ViewType.Front)
                return true;
            if (viewType == ViewType.Top)
            {
                strViewType = McKM.Resources.Strings.PileViewTop;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exact-match inverse with Front as the fallback. pe_View uses it for string values.
        /// </summary>
        public static bool ViewTypeConvertToEnum(string strViewType, out ViewType viewType)
        {
            viewType = ViewType.Front;
            if (strViewType == McKM.Resources.Strings.PileViewFront)
                return true;
            if (strViewType == McKM.Resources.Strings.PileViewTop)
            {
                viewType = ViewType.Top;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resolves the host view instance. When neither host ID is set and the entity is in the
        /// database, it reads the insertion node's InclKmIns grouping, takes the first object of
        /// that group's parent node and caches its ID in m_IdHostView without TryModify, so later
        /// reads skip the lookup. Failures in the lookup are swallowed. During placement the
        /// temporary target wins over the stored host; the result is null when the ID does not
        /// resolve to a KmViewInstance.
        /// </summary>
        public KmViewInstance HostViewInst
        { 
            get
            {
                // The lookup runs only while both IDs are null; after placement or after
                // SetHostView, the stored ID is used as it is.
                if (m_IdHostView.IsNull && m__IdTempHostView.IsNull)
                {
                    if (!ID.IsNull)
                    {
                        try
                        {
                            McObjNode objNode = this.DbEntity.ProjectNode;
                            if (null != objNode)
                            {
                                McInsertionNode insNode = objNode.Parent;
                                if (null != insNode)
                                {
                                    List<McNodeGroup> grpList = insNode.GroupedBy("InclKmIns");
                                    if ((null != grpList) && (0 < grpList.Count))
                                    {
                                        McPrjNode prjNode = grpList[0].Parent;
                                        if (null != prjNode)
                                        {
                                            McObjNode objNode1 = prjNode.GetFirstObjectNode(0);
                                            if (null != objNode1) m_IdHostView = objNode1.GetDBObjectID(false);
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                McObjectId id = m_IdHostView;
                // The temporary host set by OnPlace_1stPoint counts only while placement mode is
                // on, so a target left over after placement is ignored.
                if (m__bInHostViewSelMode && !m__IdTempHostView.IsNull) id = m__IdTempHostView;

                return id.GetObject() as McEntity as KmViewInstance;
            }   
        }
        /// <summary>
        /// The pile has no 3D form to flatten, so nothing is converted.
        /// </summary>
        public bool Make2D()
        {
            return false;
        }

        /// <summary>
        /// Reassigning the view goes through the same path as any host change, including moving the
        /// note reference.
        /// </summary>
        public bool ChangeView(KmViewInstance viewInst)
        {
            return SetHostView(viewInst);
        }

        /// <summary>
        /// Changes the host view and returns whether the host is now set. A null argument clears
        /// both host IDs, but only while KmMain reports this object as being copied. For a real
        /// view the call is a no-op returning true when that view is already the host and its view
        /// object is absent or contains the pile. Otherwise the pile ID moves from the old host's
        /// view to the new one, and the reference of the existing annotation moves with it.
        /// </summary>
        public bool SetHostView(KmViewInstance viewInst)
        {
            if (null == viewInst)
            {
                if (!KmMain.IsObjectInCopyProcessing(ID)) return false; // Clearing the host view is only allowed while the object is being copied.

                TryModify();
                m__IdTempHostView = McObjectId.Null;
                m_IdHostView = McObjectId.Null;
                
                return true;
            }

            KmPile pile = this.PileObj;
            KmViewInstance oldHostView = this.HostViewInst;
            KmView vieww = viewInst.KmV;

            // Same host with a view that does not contain the pile falls through, so the pile ID
            // is added again to repair the view's list.
            if ((null != oldHostView) && (oldHostView.ID == viewInst.ID))
                if ((null == vieww) || ((null != vieww) && (vieww.Contains(pile) > 0))) return true;

            if (!TryModify()) return false;

            // The old view must drop the ID before m_IdHostView changes, because the removal is
            // keyed by the old host instance.
            if (null != oldHostView) oldHostView.KmV.RemoveKmObjectById(ID, oldHostView);

            m_IdHostView = viewInst.ID;

            vieww?.AddKmObjectById(ID);

            // The position note is moved if present; the text is considered only when there is no
            // position note.
            if (!m_MarkNoteID.IsNull) viewInst.RefDerefDesignObject(m_MarkNoteID, oldHostView);
            else if (!m_MarkTextID.IsNull) viewInst.RefDerefDesignObject(m_MarkTextID, oldHostView);
            return true;
        }

        /// <summary>
        /// True when the stored tri-state is 1 or 0, so an undefined flag counts as included. False
        /// only for -1 or when reading throws.
        /// </summary>
        public bool IncludeInSpecification
        {
            get
            {
                try
                {
                    return 0 <= _IncludeInSpecInternal;
                }
                catch
                {
                }
                return false;
            }
        }

        /// <summary>
        /// Placement state is not tracked: the pile always reports itself as placed, and
        /// SetIsPlaced ignores its argument.
        /// </summary>
        public bool IsPlaced
        {
            get { return true; }
        }

        public void SetIsPlaced(bool newVal)
        {
        }

        /// <summary>
        /// Exposes placement mode (m__bInHostViewSelMode) to other code.
        /// </summary>
        public bool InPlaceMode
        {
            get { return m__bInHostViewSelMode; }
        }

        /// <summary>
        /// Reads pileInSpec from the insertion node. Bool true gives 1 and false gives -1, and both
        /// are cached in m__iIncludeInSpec. An int value, including the default 0 returned for an
        /// absent property, or any other type gives 0 without touching the cache. Without a project
        /// node the cached value is returned, and an exception gives 0.
        /// </summary>
        private int _IncludeInSpecInternal
        {
            get
            {
                try
                {
                    McObjNode objNode = this.DbEntity.ProjectNode;
                    if (null == objNode) return m__iIncludeInSpec;

                    // The default 0 is an int, so an absent property falls into the int branch
                    // below and reads as undefined.
                    object val = objNode.Parent.ObjectProperties.GetValueEx("pileInSpec", 0);
                    if (val is int)
                        return 0;

                    if (!(val is bool))
                        return 0;

                    m__iIncludeInSpec = ((bool)val) ? 1 : -1;

                    return m__iIncludeInSpec;
                }
                catch
                {
                }
                return 0;
            }
        }

        /// <summary>
        /// Sets the specification flag on this insertion. It returns early when the stored value
        /// already matches; an undefined stored value always proceeds, so the node gets an explicit
        /// bool. The cache is updated even when there is no insertion node. Setting true also
        /// clears the flag on every other insertion of the same pile, so after that call only this
        /// insertion of the pile is marked included. Every failure is swallowed.
        /// </summary>
        public void SetIncludeInSpecification(bool newVal)
        {
            try
            {
                int val = _IncludeInSpecInternal;
                // Example: stored 1 and newVal true returns at once; stored 0 and newVal true goes
                // on and writes true.
                if ((0 != val) && (((0 < val) && newVal) || ((0 > val) && !newVal))) return;

                McInsertionNode objNode = null;
                if ((null != this.DbEntity.ProjectNode)) objNode = this.DbEntity.ProjectNode.Parent;

                m__iIncludeInSpec = newVal ? 1 : -1;

                if (null == objNode) return;

                objNode.ObjectProperties["pileInSpec"] = newVal;

                // Clearing the flag affects only this insertion; the loop below runs only for
                // true.
                if (!newVal) return;

                KmPile pile = PileObj;
                if (null == pile) return;

                // Clear the value for all other insertions of the pile so that only one insertion is included in the specification.
                foreach (McInsertionNode insNode in pile.GetInsertions())
                {
                    try
                    {
                        if (insNode.ID == objNode.ID) continue;

                        // An insertion with no objects is skipped, because no pile instance can be
                        // looked up in it.
                        if (0 == insNode.GetObjects().Count) continue;

                        McDbEntity dbEnt = insNode.GetObjects()[0].GetObject(false);

                        if (null != dbEnt)
                        {
                            KmPileInst pileInst = dbEnt.Entity as KmPileInst;
                            if (null != pileInst)
                            {
                                // Recursing through the instance keeps its own cache in step; it
                                // passes false, so it cannot start another loop.
                                pileInst.SetIncludeInSpecification(false);
                                continue;
                            }
                        }

                        // Insertions whose object is not a pile instance get the node property
                        // written directly.
                        insNode.ObjectProperties["pileInSpec"] = false;
                    }
                    catch
                    {
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Invalidates the cached mass only when Util.FGT reports it above zero within tolerance,
        /// so repeated resets do not call TryModify again. It stores -1.0 and raises the Geom
        /// change flag on the entity.
        /// </summary>
        private void ResetMass()
        {
            if (Util.FGT(m_pileMass, 0.0, KmUtil.dTol))
            {
                TryModify();
                m_pileMass = -1.0;

                this.DbEntity.AddChangesFlags((uint)McDbObject.ObjChangesType.Geom);
            }
        }

        /// <summary>
        /// Computes the mass from the catalog. Reinforced: a cache copy of the element receives the
        /// stored parameter codes, then massa is read, public first and protected second. The
        /// result is 1 when the copy or the value is absent. Metal: the configured detailed copy
        /// supplies massa, or 0. As side effects, massa_cover is stored as shell mass and
        /// conPlateMass as connection element mass, both without propagation, so reading PileMass
        /// can mark the entity modified.
        /// </summary>
        private double GetPileMass()
        {
            if (m_currentPileType == PileType.Reinforced)
            {
                McParametricObject stdObjInCache = KmMain.ParametricCache.GetCopy(m_paramObjectRef.m_ElementID);
                if (null != stdObjInCache)
                {
                    // The cache copy does not carry this pile's row selection until PrmCodes is
                    // written onto it.
                    stdObjInCache.DbEntity.ObjectProperties["PrmCodes"] = m_paramObjectRef.m_ParamCodes;
                    ExValue val = stdObjInCache.Public.GetOrDefault("massa");
                    if (val.IsUndefined)
                        val = stdObjInCache.Protected.GetOrDefault("massa");
                    if (!val.IsUndefined)
                        return val.AsNumber;
                }
            }
            else
            {
                // The metal branch uses the detailed object built by GetParamObj, so the current
                // view and overrides already apply.
                McParametricObject stdObj = GetParamObj(m_paramObjectRef, true);
                double dPileMass = 0.0;
                if (null == stdObj)
                    return dPileMass;

                ExValue val = stdObj.Public.GetOrDefault("massa");
                if (val.IsUndefined)
                    val = stdObj.Protected.GetOrDefault("massa");
                if (!val.IsUndefined)
                    dPileMass += val.AsNumber;
                val = stdObj.Public.GetOrDefault("massa_cover");
                if (val.IsUndefined)
                    val = stdObj.Protected.GetOrDefault("massa_cover");
                if (!val.IsUndefined)
                    this.SetPileShellMass(val.AsNumber, false);
                val = stdObj.Public.GetOrDefault("conPlateMass");
                if (val.IsUndefined)
                    val = stdObj.Protected.GetOrDefault("conPlateMass");
                if (!val.IsUndefined)
                    this.SetPileConElementMass(val.AsNumber, false);

                return dPileMass;
            }
            // Reached only by a reinforced pile whose catalog copy or massa value is absent.
            return 1;
        }

        /// <summary>
        /// Reads a numeric parameter, public first and protected second. An undefined value gives
        /// 0.0, so callers cannot tell an absent parameter from a zero one.
        /// </summary>
        private double GetParam(McParametricObject stdObj, string sParameterName)
        {
            double d = 0.0;
            ExValue val = stdObj.Public.GetOrDefault(sParameterName);
            if (val.IsUndefined)
                val = stdObj.Protected.GetOrDefault(sParameterName);
            if (!val.IsUndefined) d += val.AsNumber;
            return d;
        }

        // Returns the mass of the tube.
        public double GetTubeMass()
        {
            // Reinforced piles have no tube data, so the mass is zero for them; the same guard
            // opens the other metal part getters below.
            if (this.m_currentPileType == PileType.Reinforced)
                return 0;

            McParametricObject stdObj = GetParamObj(m_paramObjectRef, true);

            if (null == stdObj) return 0.0;
            
            // mas1 times L divided by 1000; for example mas1 50 and L 12000 give 50 × 12000 / 1000
            // = 600.
            double dTubeMass = GetParam(stdObj, "mas1");
            double dLength = GetParam(stdObj, "L");
            return dTubeMass * dLength / 1000.0;
        }

        // Returns the total mass of the connection plates.
        public double GetSumConPlatesMass()
        {
            if (this.m_currentPileType == PileType.Reinforced)
                return 0;

            McParametricObject stdObj = GetParamObj(m_paramObjectRef, true);

            if (null == stdObj) return 0.0;
            
            return GetParam(stdObj, "massa_plates");
        }

        // Returns the head plate thickness.
        public double GetHeadPlateThickness()
        {
            if (this.m_currentPileType == PileType.Reinforced)
                return 0;

            McParametricObject stdObj = GetParamObj(m_paramObjectRef, true);
            if (null == stdObj) return 0.0;
            
            return GetParam(stdObj, "h2");
        }

        // Returns the head plate mass.
        public double GetHeadPlateMass()
        {
            if (this.m_currentPileType == PileType.Reinforced)
                return 0;

            McParametricObject stdObj = GetParamObj(m_paramObjectRef, true);
            if (null == stdObj) return 0.0;
            
            return GetParam(stdObj, "massa2");
        }

        // Returns a pile end plate mass.
        public double GetThinEndMass()
        {
            if (this.m_currentPileType == PileType.Reinforced)
                return 0;

            McParametricObject stdObj = GetParamObj(m_paramObjectRef, true);
            if (null == stdObj) return 0.0;
            
            return GetParam(stdObj, "massan");
        }

        /// <summary>
        /// Clearing the cached text makes the PileDescription getter build it again on the next
        /// read. The setters call this whenever a field that goes into the text changes.
        /// </summary>
        private void ResetDescription()
        {
            if (m_description != "")
            {
                TryModify();
                m_description = "";
            }
        }

        /// <summary>
        /// Builds the description text. Metal: the catalog Designation value when present; the text
        /// is empty when no detailed object can be built. Reinforced: the type dimension unchanged.
        /// Only a metal pile whose object lacks Designation reaches the composed text below.
        /// </summary>
        private string GetPileDescription()
        {
            if (m_currentPileType == PileType.Metal)
            {
                McParametricObject stdObj = GetParamObj(m_paramObjectRef, true);
                if (null == stdObj)
                    return string.Empty;

                ExValue val = stdObj.Public.GetOrDefault("Designation");
                if (val.IsUndefined)
                    val = stdObj.Protected.GetOrDefault("Designation");
                if (!val.IsUndefined)
                    return val.AsString;
            }
            else
                return m_typeDim;

            // Composed form: fixed literal parts joined with type dimension, length / 1000, a
            // letter chosen by comparing m_standard with one fixed standard name, head, tip, a
            // shell marker, both shell heights / 1000 and material. Example: length 12000 and
            // shell heights 500 and 1000 give -12 in the length slot and /0.5/1 after the shell
            // marker.
            McStringBuilder sb = new McStringBuilder();
            sb.Append("СМОТ");
            sb.Append("-" + m_typeDim);
            sb.Append("-" + (m_Length / 1000).ToString());
            sb.Append("-" + (m_standard == "ГОСТ 10704-91" ? "Э" : "Б"));
            sb.Append("-" + m_head);
            sb.Append("-" + m_tip);
            sb.Append("-П");
            sb.Append("-" + (m_isShell ? "ОП" : "БОП"));
            sb.Append("/" + (m_shell_H / 1000).ToString());
            sb.Append("/" + (m_shell_h / 1000).ToString());
            sb.Append("-" + m_material);
            return sb.Text;
        }

        /// <summary>
        /// Single-entry list of pile names that SetPileType treats as reinforced; any other name
        /// makes the pile metal. It also feeds the pe_name choice list. GetDefaultPropertyValue
        /// asks for index 1, so with one entry the pe_name default stays empty.
        /// </summary>
        private List<string> GetPileTypeList()
        {
            if (s_TypePileList != null) return s_TypePileList;

            s_TypePileList = new List<string>
            {
                "Железобетонная свая по Серии 1.011.1-10"
            };

            return s_TypePileList;
        }

        /// <summary>
        /// Element IDs of the reinforced pile section, cached once the list is non-empty. A missing
        /// or empty section is queried again on the next call.
        /// </summary>
        private List<long> GetRFListUID()
        {
            if ((null != s_RfUidList) && (0 < s_RfUidList.Count)) return s_RfUidList;

            Dictionary<long, KmDbElementInfo> section = KmMain.ParametricCache.GetElements4Section(TechFilterIndex_Pile_RF, false);
            s_RfUidList = new List<long>();
            if (section != null)
            	foreach (KeyValuePair<long, KmDbElementInfo> element in section)
                    s_RfUidList.Add(element.Key);
            return s_RfUidList;
        }

        /// <summary>
        /// Element names of the reinforced section, in the same enumeration order as GetRFListUID,
        /// so SetStandard can map a name index to a UID. Also cached only once non-empty.
        /// </summary>
        private List<string> GetRFListNamePile()
        {
            if ((null != s_RfNamePileList) && (0 < s_RfNamePileList.Count)) return s_RfNamePileList;

            s_RfNamePileList = new List<string>();
            Dictionary<long, KmDbElementInfo> section = KmMain.ParametricCache.GetElements4Section(TechFilterIndex_Pile_RF, false);

            if (null != section)
            {
                foreach (KeyValuePair<long, KmDbElementInfo> element in section)
                    s_RfNamePileList.Add(element.Value.Name);
            }

            return s_RfNamePileList;
        }

        /// <summary>
        /// Builds one display name per enum member as the resource prefix followed by 1 to N, so
        /// list index i matches enum value i. With nine members the names end in 1 through 9. The
        /// list is static, so the prefix is read from resources only once per process.
        /// </summary>
        private static List<string> GetConditionalNames()
        {
            if (s_typeCondNames != null) return s_typeCondNames;

            s_typeCondNames = new List<string>();
            string prefix = McKM.Resources.Strings.PileConditionalType;
            int length = Enum.GetNames(typeof(TypeConditionalDisplay)).Length;
            for (int i = 1; i <= length; i++)
                s_typeCondNames.Add(prefix + i.ToString());
            return s_typeCondNames;
        }

        /// <summary>
        /// Changes the conditional symbol, moves the note to the new geometry and propagates when
        /// asked.
        /// </summary>
        private void SetConditionalType(TypeConditionalDisplay newVal, bool bUpdateAllInstances)
        {
            if (m_CrrntTClDisplay == newVal) return;
            TryModify();
            m_CrrntTClDisplay = newVal;
            ReattachMarkNote();
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Changes the note type. When the entity is in a document, RebuildMarkNote(null) then
        /// creates, replaces or erases the note objects to match. A pile not yet in a document only
        /// stores the type; PlaceObject builds the note later.
        /// </summary>
        private void SetMarkNoteType(PileMarkNoteType newVal, bool bUpdateAllInstances)
        {
            if (m_typeMarkNote == newVal) return;

            TryModify();
            m_typeMarkNote = newVal;
            if (!DbEntity.DocumentID.IsNull)
            {
                RebuildMarkNote(null);
            }
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Changes what the annotation shows. It does not rebuild the note; it raises the Color
        /// change flag, and OnUpdate reacts to that flag by calling SetMarkNoteContent, which
        /// rewrites the text.
        /// </summary>
        private void SetMarkContentType(MarkContentType newVal, bool bUpdateAllInstances)
        {
            if (this.m_typeMarkContent == newVal) return;

            this.TryModify();
            this.m_typeMarkContent = newVal;
            this.DbEntity.AddChangesFlags((uint)McDbObject.ObjChangesType.Color);

            this.UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Changes the alignment and raises the Geom change flag so the shifted geometry is
        /// redrawn. Propagation happens before the flag is set on this entity.
        /// </summary>
        private void SetAligmentType(AlignmentType newVal, bool bUpdateAllInstances)
        {
            if (m_currentAlignmentType == newVal) return;
            TryModify();
            m_currentAlignmentType = newVal;
            UpdateByTemplate(bUpdateAllInstances);
            this.DbEntity.AddChangesFlags((uint)McDbObject.ObjChangesType.Geom);
        }

        /// <summary>
        /// Changes the projection. Switching to Front forces Full display first, because OnDraw
        /// draws the conditional symbol only in Top view, and Conditional with Front would draw
        /// nothing. The note is moved only when the entity is in a document; clearing SelfContours
        /// drops contours built for the old view.
        /// </summary>
        private void SetViewType(ViewType newVal, bool bUpdateAllInstances)
        {
            if (m_CurrentViewType == newVal) return;

            if ((newVal == ViewType.Front) && (m_CurrentViewDisplay == TypeDisplay.Conditional))
                SetTypeDisplay(TypeDisplay.Full, false);

            TryModify();
            m_CurrentViewType = newVal;
            if (!this.DbEntity.DocumentID.IsNull)
            {
                ReattachMarkNote();
            }
            UpdateByTemplate(bUpdateAllInstances);

            SelfContours.Clear();
        }

        /// <summary>
        /// Changes between symbol and full geometry, then moves the note to the new outline.
        /// </summary>
        private void SetTypeDisplay(TypeDisplay newVal, bool bUpdateAllInstances)
        {
            if (m_CurrentViewDisplay == newVal) return;
            TryModify();
            m_CurrentViewDisplay = newVal;
            ReattachMarkNote();
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Changes the pile name and, through it, the pile kind. A name from GetPileTypeList makes
        /// the pile reinforced and switches to the first reinforced UID and the first reinforced
        /// name. Any other name makes it metal and switches to c_uidMetallPile. Only when
        /// propagating, the first unique catalog values seed type dimension, tip, head, standard
        /// and material, and the shell is reset to off with heights 500 and 1000.
        /// </summary>
        private void SetPileType(string sNewVal, bool bUpdateAllInstances)
        {
            if (m_pileName == sNewVal) return;
            TryModify();
            m_pileName = sNewVal;

            // A name found in the type list is reinforced. Any other name is taken as metal.
            if (this.GetPileTypeList().IndexOf(sNewVal) >= 0)
            {
                m_currentPileType = PileType.Reinforced;
                // The pile type must already be Reinforced when SetUid runs, because SetUid calls
                // SetStandard, which refuses names outside the reinforced list for non-metal
                // piles.
                SetUid(this.GetRFListUID()[0], false);
                m_currentPileType = PileType.Reinforced;
                SetStandard(this.GetRFListNamePile()[0], false);
            }
            else
            {
                m_currentPileType = PileType.Metal;
                SetUid(KmPileInst.c_uidMetallPile, false);
                // Each list below holds unique catalog values in catalog order; the first entry is
                // taken as the new default.
                if (bUpdateAllInstances)
                {
                    McParametricObject stdObjInCache = KmMain.ParametricCache.GetCopy(m_paramObjectRef.m_ElementID);
                    List<string> list = KmMain.ParametricCache.GetElementParamValuesList(m_paramObjectRef.m_ElementID, "Designation2", McParametricCache.ListMode.Unique_NoSort);
                    if (list != null) this.SetTypeDim(list[0], false);
                    list = KmMain.ParametricCache.GetElementParamValuesList(m_paramObjectRef.m_ElementID, "strTip1", McParametricCache.ListMode.Unique_NoSort);
                    if (list != null) this.SetPileTip(list[0], false);
                    list = KmMain.ParametricCache.GetElementParamValuesList(m_paramObjectRef.m_ElementID, "strHead1", McParametricCache.ListMode.Unique_NoSort);
                    if (list != null) this.SetPileHead(list[0], false);
                    list = KmMain.ParametricCache.GetElementParamValuesList(m_paramObjectRef.m_ElementID, "StandardMaterial", McParametricCache.ListMode.Unique_NoSort);
                    if (list != null) this.SetStandard(list[0], false);
                    list = KmMain.ParametricCache.GetElementParamValuesList(m_paramObjectRef.m_ElementID, "MarkTube", McParametricCache.ListMode.Unique_NoSort);
                    if (list != null) this.SetMaterial(list[0], false);
                    // The shell height setters clamp against the current length, so the requested
                    // 500 and 1000 may be reduced for short piles.
                    this.SetPileShell(false, false);
                    this.SetPileShell_H(500, false);
                    this.SetPileShell_h(1000, false);
                    this.SetLength(m_Length, false);
                }
            }
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Shared setter for plain string fields: returns on an unchanged value, otherwise marks
        /// the change, stores the value and propagates when asked.
        /// </summary>
        private void SetNewStringValue(ref string strField, string strNewVal, bool bUpdateAllInstances)
        {
            if (strField == strNewVal) return;
            TryModify();
            strField = strNewVal;
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Toggles the shell. The description and mass go stale because both depend on the shell,
        /// so both are reset.
        /// </summary>
        private void SetPileShell(bool bNewVal, bool bUpdateAllInstances)
        {
            if (m_isShell == bNewVal) return;
            TryModify();
            m_isShell = bNewVal;
            ResetDescription();
            ResetMass();
            UpdateByTemplate(bUpdateAllInstances);
        }
        
        /// <summary>
        /// Sets the upper shell height. When the Util.FGE test finds h + H at or above length -
        /// 210, H is cut to length - 210 - h. A value that then fails the Util.FLT test against 210
        /// is raised to 210. Example: length 3000, h 1000 and a request of 2000 become 3000 - 210 -
        /// 1000 = 1790. The floor is applied last, so it wins over the length limit for short
        /// piles.
        /// </summary>
        private void SetPileShell_H(double dNewVal, bool bUpdateAllInstances)
        {
            if (KmUtil.Equ(m_shell_H, dNewVal)) return;
            TryModify();
            if (Util.FGE(m_shell_h + dNewVal, m_Length - 210, KmUtil.dTol))
                dNewVal = m_Length - 210 - m_shell_h;
            if (Util.FLT(dNewVal, 210))
                dNewVal = 210;
            m_shell_H = dNewVal;
            ResetDescription();
            ResetMass();
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Sets the lower shell height with the same length limit as SetPileShell_H, but with a
        /// floor of 0 instead of 210. Example: length 3000, H 500 and a request of 2500 become 3000
        /// - 210 - 500 = 2290.
        /// </summary>
        private void SetPileShell_h(double dNewVal, bool bUpdateAllInstances)
        {
            if (KmUtil.Equ(m_shell_h, dNewVal)) return;
            TryModify();
            if (Util.FGE(m_shell_H + dNewVal, m_Length - 210, KmUtil.dTol))
                dNewVal = m_Length - 210 - m_shell_H;
            if (Util.FLT(dNewVal, 0))
                dNewVal = 0;
            m_shell_h = dNewVal;
            ResetDescription();
            ResetMass();
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Stores the shell mass. GetPileMass also calls this with propagation off.
        /// </summary>
        private void SetPileShellMass(double dNewVal, bool bUpdateAllInstances)
        {
            if (KmUtil.Equ(m_shellMass, dNewVal)) return;
            TryModify();
            m_shellMass = dNewVal;
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Stores the parameter codes from the hidden peParCod property; same logic as
        /// SetParamCodes.
        /// </summary>
        private void SetPileParCode(string strNewVal, bool bUpdateAllInstances)
        {
            if (m_paramObjectRef.m_ParamCodes == strNewVal) return;
            TryModify();
            m_paramObjectRef.m_ParamCodes = strNewVal;
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Stores the connection element mass. GetPileMass also calls this with propagation off.
        /// </summary>
        private void SetPileConElementMass(double dNewVal, bool bUpdateAllInstances)
        {
            if (KmUtil.Equ(m_conElementMass, dNewVal)) return;
            TryModify();
            m_conElementMass = dNewVal;
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Stores the connection element standard. The equality test runs before an empty string
        /// becomes c_conElmntStd, so clearing the property always restores that default.
        /// </summary>
        private void SetPileConElementStd(string strNewVal, bool bUpdateAllInstances)
        {
            if (m_conElementStd == strNewVal) return;
            if (strNewVal == "")
                strNewVal = KmPileInst.c_conElmntStd;
            TryModify();
            m_conElementStd = strNewVal;
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Stores the shell thickness with an exact comparison, unlike the tolerance-based setters,
        /// and invalidates the mass.
        /// </summary>
        private void SetPileShellThikness(double dNewVal, bool bUpdateAllInstances)
        {
            if (m_shellThikness == dNewVal) return;
            TryModify();
            m_shellThikness = dNewVal;
            ResetMass();
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Changes the pile tip. When propagating, strTip1 is pushed into a detailed copy of the
        /// catalog object. If the object rejects the value, the method returns after TryModify
        /// without storing the tip. On success the resulting PrmCodes, "0:0" when absent, replace
        /// the stored parameter codes, so the selected catalog row follows the tip.
        /// </summary>
        private void SetPileTip(string sNewVal, bool bUpdateAllInstances)
        {
            if (m_tip == sNewVal) return;
            TryModify();
            if (bUpdateAllInstances)
            {
                McParametricObject stdObj = GetParamObj(m_paramObjectRef, true);
                if (null != stdObj)
                {
                    ExValue val = new ExValue("strTip1", sNewVal);
                    if (!stdObj.Change(val, false)) return;

                    stdObj.DbEntity.Update();

                    string prmCodes = (string)stdObj.DbEntity.ObjectProperties.GetValueEx("PrmCodes", "0:0");
                    SetParamCodes(prmCodes, false);
                }
            }
            m_tip = sNewVal;
            ResetDescription();
            ResetMass();
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Changes the pile head the same way SetPileTip changes the tip, using strHead1. A
        /// rejected value leaves the head unchanged.
        /// </summary>
        private void SetPileHead(string sNewVal, bool bUpdateAllInstances)
        {
            if (m_head == sNewVal) return;
            TryModify();
            if (bUpdateAllInstances)
            {
                McParametricObject stdObj = GetParamObj(m_paramObjectRef, true);
                if (null != stdObj)
                {
                    ExValue val = new ExValue("strHead1", sNewVal);
                    if (!stdObj.Change(val, false)) return;

                    stdObj.DbEntity.Update();

                    string prmCodes = (string)stdObj.DbEntity.ObjectProperties.GetValueEx("PrmCodes", "0:0");
                    SetParamCodes(prmCodes, false);
                }
            }

            m_head = sNewVal;
            ResetDescription();
            ResetMass();
            UpdateByTemplate(bUpdateAllInstances);
        }

        private void SetStandard(string sNewVal, bool bUpdateAllInstances)
        {
            if (m_standard == sNewVal) return;
            // For reinforced piles only names found in the reinforced catalog list are accepted.
            // Anything else is ignored.
            int idx = this.GetRFListNamePile().IndexOf(sNewVal);
            if ((-1 == idx) && (m_currentPileType != PileType.Metal)) return;
            TryModify();
            m_standard = sNewVal;

            // The name index is reused as a UID index, which relies on both lists coming from the
            // same section order. A found name switches the catalog element and then takes the
            // first value of Mark, Mark1 or Mark2, in that order, as the type dimension. Metal
            // piles store names that are not in the reinforced list without switching the element.
            var myList = GetRFListUID();
            if ((0 <= idx) && (idx < myList.Count))
            {
                long id = myList[idx];
                SetUid(id, false);

                var strList = KmMain.ParametricCache.GetElementParamValuesList(id, "Mark", McParametricCache.ListMode.Unique_NoSort);
                if (null == strList)
                    strList = KmMain.ParametricCache.GetElementParamValuesList(id, "Mark1", McParametricCache.ListMode.Unique_NoSort);
                if (null == strList)
                    strList = KmMain.ParametricCache.GetElementParamValuesList(id, "Mark2", McParametricCache.ListMode.Unique_NoSort);
                if (null != strList) SetTypeDim(strList[0], bUpdateAllInstances);
            }

            // The designation follows the standard on every accepted change; its propagation is
            // left to the UpdateByTemplate below.
            SetPileDesignation(sNewVal, false);
            ResetDescription();
            ResetMass();
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Changes the type dimension. The field is stored first, then the value is written into a
        /// detailed copy under Mark for reinforced piles or Designation2 for metal ones. If no copy
        /// can be built or the copy rejects the value, the method stops there with only the field
        /// changed. On success the parameter codes are refreshed from the copy.
        /// </summary>
        private void SetTypeDim(string sNewVal, bool bUpdateAllInstances)
        {
            if (m_typeDim == sNewVal) return;
            TryModify();
            m_typeDim = sNewVal;
            bool bIsMetalPile = (m_currentPileType == PileType.Metal);
            string sName = "Mark";
            if (bIsMetalPile)
                sName = "Designation2";

            McParametricObject stdObj = GetParamObj(m_paramObjectRef, true);
            if (null == stdObj) return;

            ExValue val = new ExValue(sName, sNewVal);
            if (!stdObj.Change(val, false)) return;

            stdObj.DbEntity.Update();
            
            string prmCodes = (string)stdObj.DbEntity.ObjectProperties.GetValueEx("PrmCodes", "0:0");
            this.SetParamCodes(prmCodes, false);
            
            // Reinforced piles take their length from the catalog row. Metal piles take tube
            // material, connection plate designation and plate count from a fresh copy that
            // already uses the refreshed codes.
            if (!bIsMetalPile)
            {
                // Replace the standard length if this is a reinforced pile.
                val = stdObj.Public.GetOrDefault("L");
                if (val.IsUndefined)
                    val = stdObj.Protected.GetOrDefault("L");
                
                if (!val.IsUndefined)
                    this.SetLength(val.AsNumber, false);
            }
            else
            {
                // Get some specific metal pile parameters.
                stdObj = GetParamObj(m_paramObjectRef, true);
                if (null == stdObj) return;

                val = stdObj.Public.GetOrDefault("MarkTube");
                if (val.IsUndefined)
                    val = stdObj.Protected.GetOrDefault("MarkTube");
                
                if (!val.IsUndefined)
                    this.SetMaterial(val.AsString, false);

                val = stdObj.Public.GetOrDefault("conPlate");
                if (val.IsUndefined)
                    val = stdObj.Protected.GetOrDefault("conPlate");
                if (!val.IsUndefined)
                    this.SetNewStringValue(ref m_conElementDesignation, val.AsString, false);

                val = stdObj.Public.GetOrDefault("nn");
                if (val.IsUndefined)
                    val = stdObj.Protected.GetOrDefault("nn");
                if (!val.IsUndefined)
                    this.SetConElementPlatesCount((int)val.AsNumber, false);
            }

            // These steps run only after a successful catalog update, so a rejected value does not
            // move the note or reset description and mass.
            ResetDescription();
            ResetMass();
            ReattachMarkNote();
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Public setter for the parameter codes. The tip, head and type dimension setters call it
        /// with propagation off after a catalog change.
        /// </summary>
        public void SetParamCodes(string sNewVal, bool bUpdateAllInstances)
        {
            if (m_paramObjectRef.m_ParamCodes == sNewVal) return;

            TryModify();
            m_paramObjectRef.m_ParamCodes = sNewVal;
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Stores the connection element count; SetLength also sets it from the catalog parameter
        /// m.
        /// </summary>
        private void SetConElementCount(int iNewVal, bool bUpdateAllInstances)
        {
            if (m_connectElementCount == iNewVal) return;
            TryModify();
            m_connectElementCount = iNewVal;
            ResetMass();
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Stores the plate count; SetTypeDim also sets it from the catalog parameter nn.
        /// </summary>
        private void SetConElementPlatesCount(int iNewVal, bool bUpdateAllInstances)
        {
            if (m_conElementPlatesCount == iNewVal) return;
            TryModify();
            m_conElementPlatesCount = iNewVal;
            ResetMass();
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// Changes the length. Only a metal pile with propagation on is clamped and pushed into the
        /// catalog; reinforced piles and non-propagating calls store the value as given. The metal
        /// branch returns without storing anything when no detailed copy can be built.
        /// </summary>
        private void SetLength(double dNewVal, bool bUpdateAllInstances)
        {
            if (KmUtil.Equ(m_Length, dNewVal)) return;
            bool bMetalPile = (this.m_currentPileType == PileType.Metal);
            TryModify();
            if (bMetalPile && bUpdateAllInstances)
            {
                // Lower limit 500 without shell, 1210 with shell, upper limit 34500; the Util.FLT
                // and Util.FGT tests compare within KmUtil.dTol. Example: 400 without shell
                // becomes 500, and 40000 becomes 34500.
                if (!m_isShell && Util.FLT(dNewVal, 500, KmUtil.dTol))
                    dNewVal = 500;
                if (m_isShell && Util.FLT(dNewVal, 1210, KmUtil.dTol))
                    dNewVal = 1210;
                if (Util.FGT(dNewVal, 34500, KmUtil.dTol))
                    dNewVal = 34500;

                McParametricObject stdObj = GetParamObj(m_paramObjectRef, true);
                if (null == stdObj) return;

                // L is written both into the catalog copy, so derived values such as m refresh,
                // and into the reference overrides that OnDraw uses.
                stdObj.Change(new ExValue("L", dNewVal), true);
                stdObj.DbEntity.Update();
                m_paramObjectRef.m_params["L"] = dNewVal;
                ExValue val = stdObj.Public.GetOrDefault("m");
                if (val.IsUndefined)
                    val = stdObj.Protected.GetOrDefault("m");
                if (!val.IsUndefined)
                    this.SetConElementCount((int)val.AsNumber, false);
                // When the shell no longer fits, both shell setters run with each height plus 210,
                // so their clamps take effect; m_Length is assigned only after these calls.
                if (Util.FGT(m_shell_H + m_shell_h + 210, dNewVal, KmUtil.dTol))
                {
                    this.SetPileShell_h(m_shell_h + 210, false);
                    this.SetPileShell_H(m_shell_H + 210, false);
                }

                this.ResetDescription();
            }
            m_Length = dNewVal;
            ResetMass();
            UpdateByTemplate(bUpdateAllInstances);
        }

        public string PileMaterial
        {
            get { return m_material; }
        }

        /// <summary>
        /// Changes the material. A blank or whitespace value is replaced by the catalog default:
        /// the concrete class, tried under two spellings and both visibilities, for reinforced
        /// piles, and MarkTube for metal piles. When the catalog has none, the blank value is
        /// stored. The equality test runs before the substitution.
        /// </summary>
        private void SetMaterial(string sNewVal, bool bUpdateAllInstances)
        {
            if (m_material == sNewVal)
                return;
            McParametricObject stdObjInCache = KmMain.ParametricCache.GetCopy(m_paramObjectRef.m_ElementID);
            stdObjInCache.DbEntity.ObjectProperties["PrmCodes"] = m_paramObjectRef.m_ParamCodes;
            // IsNullOrWhiteSpace already covers null and empty strings, so the two calls give the
            // same result as IsNullOrWhiteSpace alone.
            bool bUseDfltSet = string.IsNullOrEmpty(sNewVal) || string.IsNullOrWhiteSpace(sNewVal);

            TryModify();
            if (bUseDfltSet && (m_currentPileType == PileType.Reinforced))
            {
                ExValue val = stdObjInCache.Public.GetOrDefault("Concrete_Class");
                if (val.IsUndefined)
                    val = stdObjInCache.Protected.GetOrDefault("Concrete_Class");
                if (val.IsUndefined)
                    val = stdObjInCache.Public.GetOrDefault("concrete_class");
                if (val.IsUndefined)
                    val = stdObjInCache.Protected.GetOrDefault("concrete_class");
                
                if (!val.IsUndefined)
                    sNewVal = val.AsString;
            }
            else if (bUseDfltSet && (this.m_currentPileType == PileType.Metal))
            {
                ExValue val = stdObjInCache.Public.GetOrDefault("MarkTube");
                if (val.IsUndefined)
                    val = stdObjInCache.Protected.GetOrDefault("MarkTube");
                
                if (!val.IsUndefined)
                    sNewVal = val.AsString;
            }

            m_material = sNewVal;
            ResetDescription();
            UpdateByTemplate(bUpdateAllInstances);
        }
        
        /// <summary>
        /// Switches the catalog element. It rebuilds the parameter reference and sets the standard
        /// from the catalog object's name. SetStandard can call SetUid again with the UID at the
        /// name's index; the equality check at the top ends that recursion when the UID matches.
        /// </summary>
        public void SetUid(long iNewVal, bool bUpdateAllInstances)
        {
            if (m_paramObjectRef.m_ElementID == iNewVal) return;
            TryModify();
            InitParamObjRef(iNewVal);
            McParametricObject stdObj = KmMain.ParametricCache.GetCopy(iNewVal);
            if (stdObj != null)
                SetStandard(stdObj.Name, false);
            UpdateByTemplate(bUpdateAllInstances);
        }

        /// <summary>
        /// With propagation, the meta pile updates itself from this instance through its own
        /// UpdateByTemplate; without a meta pile or with false, nothing happens. Setters pass false
        /// for nested calls, so only the outermost setter propagates.
        /// </summary>
        private void UpdateByTemplate(bool bUpdateAllInstances)
        {
            if (bUpdateAllInstances)
            {
                KmMetaPile metaObj = this.MetaPile;
                if (metaObj != null)
                {
                    metaObj.UpdateByTemplate(this, true);
                }
            }
        }

        /// <summary>
        /// GUID registered for this entity type.
        /// </summary>
        public static Guid TypeID { get { return GetTypeID(typeof(KmPileInst)); } }

        /// <summary>
        /// Catalog element ID from the parameter reference, or -1 before a reference exists.
        /// </summary>
        public long ElementID
        {
            get
            {
                if (null != m_paramObjectRef) return m_paramObjectRef.m_ElementID;
                return -1;
            }
        }

        /// <summary>
        /// Localized name of ObjTypeID; empty when no project can be resolved.
        /// </summary>
        public String LocalisedObjTypeName
        {
            get
            {
                KmProject cKmProj = KmProj;
                if (null == cKmProj) return "";

                return cKmProj.GetLocalizedObjectTypeByObjTypeID(ObjTypeID, false);
            }
        }

        /// <summary>
        /// Object type identifier. Pile by default, the meta pile's own type when the pile has one,
        /// and empty only when the lookup throws.
        /// </summary>
        public String ObjTypeID
        {
            get
            {
                try
                {
                    string strRet = "Pile";
                    KmPile pile = PileObj;
                    if (null != pile)
                    {
                        KmMetaPile metaPile = pile.MetaPile;
                        if (null != metaPile) strRet = metaPile.ObjectTypeID;
                    }
                    return strRet;
                }
                catch
                {
                }
                return "";
            }
        }

        /// <summary>
        /// Frost resistance from the meta pile, with F100 as the fallback when there is none;
        /// GetDefaultPropertyValue uses the same literal.
        /// </summary>
        public string FrostResist
        {
            get
            {
                string frostRes = "F100";
                KmMetaPile metaObj = this.MetaPile;
                if (metaObj != null)
                {
                    frostRes = metaObj.FrostResist;
                }
                return frostRes;
            }
        }

        /// <summary>
        /// Water resistance from the meta pile, with W2 as the fallback when there is none.
        /// </summary>
        public string WaterResist
        {
            get
            {
                string waterRes = "W2";
                KmMetaPile metaObj = this.MetaPile;
                if (metaObj != null)
                {
                    waterRes = metaObj.WaterResist;
                }
                return waterRes;
            }
        }

        /// <summary>
        /// Both short constructors chain to the three-argument constructor, which already runs
        /// onCreate, and then run onCreate again with the same flags, so the defaults are assigned
        /// twice.
        /// </summary>
        public KmPileInst() : this(CreateObjectFlags.None, Constants.ObjectOverlays.OverlayModeEnum.FollowContours)
        {
            onCreate(CreateObjectFlags.None);
        }

        public KmPileInst(CreateObjectFlags flags) : this(flags, Constants.ObjectOverlays.OverlayModeEnum.FollowContours)
        {
            this.onCreate(flags);
        }

        /// <summary>
        /// Stored host view instance; HostViewInst fills it lazily from the project nodes.
        /// </summary>
        private Pelvira.McObjectId m_IdHostView = Pelvira.McObjectId.Null;
        /// <summary>
        /// Host target chosen during placement; HostViewInst uses it only while placement mode is
        /// on, and PlaceObject turns it into the real host at the end.
        /// </summary>
        private Pelvira.McObjectId m__IdTempHostView = Pelvira.McObjectId.Null;
        /// <summary>
        /// Entity coordinate system returned by GetECS; OnTransform accumulates into it and
        /// placement rebuilds it.
        /// </summary>
        protected Matrix3d m_tfm = Matrix3d.Identity;
        /// <summary>
        /// Local base line. Its start point is the insertion point in local coordinates and the
        /// anchor for grips, symbols and notes; placement resets both ends to the origin and then
        /// sets the end.
        /// </summary>
        private LineSeg3d m_baseLine = new LineSeg3d();
        /// <summary>
        /// IDs of the position note and the standalone text. Each refers to a separate document
        /// object tied to the pile by reactors in both directions.
        /// </summary>
        private Pelvira.McObjectId m_MarkNoteID = Pelvira.McObjectId.Null;
        private Pelvira.McObjectId m_MarkTextID = Pelvira.McObjectId.Null;
        private bool m_bMainCentralAxes = true;
        /// <summary>
        /// Position number; -1 until PlaceObject assigns one, and also after reading a stream older
        /// than minor version 3.
        /// </summary>
        private int m_iPosNum = -1;
        /// <summary>
        /// Last known origin of the standalone text, stored so OnPersistentReactor can detect that
        /// the user moved it.
        /// </summary>
        private Point3d m_markTextPnt_dcs = Point3d.Origin;

        /// <summary>
        /// Main constructor; the overlay mode goes to the base class and onCreate sets up the
        /// instance.
        /// </summary>
        public KmPileInst(CreateObjectFlags flags, Constants.ObjectOverlays.OverlayModeEnum mode)
        : base(mode)
        {
            this.onCreate(flags);
        }

        /// <summary>
        /// Common initialization. Drawing order and transparent overlay background are set on every
        /// creation. Defaults are assigned only when the flags do not include Loading, because when
        /// loading, read or OnMcDeserialization fills the fields. A new pile is reinforced, drawn
        /// in Top view with the conditional type_6 symbol and 3000 long.
        /// </summary>
        private void onCreate(Pelvira.DatabaseServices.CreateObjectFlags flags)
        {
            ZOrder = 7100.0;
            OverlayOptions = Constants.ObjectOverlays.OverlayOptionsEnum.TransparentBackground;

            if ((flags & Pelvira.DatabaseServices.CreateObjectFlags.Loading) == 0)
            {
                m_standard = "Серия 1.011.1-10 Выпуск 1";
                m_typeDim = "С30.20-1";
                m_material = "В15";
                m_pileName = "Железобетонная свая по Серии 1.011.1-10";
                m_currentPileType = PileType.Reinforced;

                m_CurrentViewDisplay = TypeDisplay.Conditional;
                m_CurrentViewType = ViewType.Top;
                m_CrrntTClDisplay = TypeConditionalDisplay.type_6;
                m_currentAlignmentType = AlignmentType.Center;
                m_Length = 3000.0;
                m_typeMarkNote = PileMarkNoteType.OnlyTextNote;
                m_typeMarkContent = MarkContentType.Position;
                m_tip = "Т";
                m_head = "1";
                m_connectElementCount = 0;
                m_conElementPlatesCount = 0;
                m_isShell = false;
                m_shellThikness = 2.5;
                m_shellStd = "Серия 1.411.3-11";
                m_shell_H = 500.0;
                m_shell_h = 1000.0;
                m_description = "";
                m_designation = m_standard;
                m_conElementDesignation = "8x180x60";
                m_conElementStd = KmPileInst.c_conElmntStd;
                m_conElementMass = -1.0;

                // New piles start on a fixed catalog element with parameter codes 0:5.
                InitParamObjRef(4926373832101357053L);
                this.SetParamCodes("0:5", false);

                if ((flags & Pelvira.DatabaseServices.CreateObjectFlags.Loading) == 0)
                {
                    // Scale and measure scale come from the current style; layer, color and
                    // lineweight come from application parameters with fallbacks. OnEdit restores
                    // the same three values after an accepted dialog.
                    DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
                    DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;

                    DbEntity.Layer = RfUtil.GetPMStringParamOrDefault(33201, McKM.Resources.Strings.Piles);
                    DbEntity.Color = RfUtil.GetPMColorParamOrDefault(33202, Constants.Colors.ByObject);
                    DbEntity.LineWeight = RfUtil.GetPMInt32ParamOrDefault(33203, 40);
                }
            }
        }

        /// <summary>
        /// Copies the current overrides into the reference before OnDraw builds the object. Metal
        /// piles get the shell switch as 1 or 0, plus both heights when the shell is on; every pile
        /// gets L.
        /// </summary>
        private void ChangeObjParameters(McParametricObjectRef stdObjRef)
        {
            if (m_currentPileType == PileType.Metal)
            {
                if (m_isShell)
                {
                    stdObjRef.m_params["obolochkasw"] = 1;
                    stdObjRef.m_params["HO"] = m_shell_H;
                    stdObjRef.m_params["hho"] = m_shell_h;
                }
                else
                    stdObjRef.m_params["obolochkasw"] = 0;
            }
            stdObjRef.m_params["L"] = m_Length;
        }

        /// <summary>
        /// Names of the parameters the reference may override, one cached list per pile kind.
        /// InitParamObjRef reads this, so the current pile type must be set before the reference is
        /// rebuilt.
        /// </summary>
        private List<string> GetListParamsNames()
        {
            if (m_currentPileType == PileType.Metal)
            {
                if (s_listMetalPileParamsName != null) return s_listMetalPileParamsName;

                s_listMetalPileParamsName = new List<string>
                {
                    "L", "obolochkasw", "hho", "HO"
                };

                return s_listMetalPileParamsName;
            }
            else
            {
                if (s_listReinForcedPileParamsName != null) return s_listReinForcedPileParamsName;

                s_listReinForcedPileParamsName = new List<string>
                {
                    "L"
                };

                return s_listReinForcedPileParamsName;
            }
        }

        /// <summary>
        /// Cross-section size for the Top view central axes. It first takes b from the catalog row
        /// whose Mark equals the type dimension; both lists use Total mode, so their rows line up.
        /// If that gives 0, it parses the two characters after the first dot of the type dimension
        /// and multiplies by 10. Example: the default type dimension has 20 after its dot, giving
        /// 200. That fallback expects at least two digits after the dot.
        /// </summary>
        private double GetCrossSection()
        {
            double dCrossSection = 0.0;
            List<string> list1 = KmMain.ParametricCache.GetElementParamValuesList(m_paramObjectRef.m_ElementID, "b", McParametricCache.ListMode.Total_NoSort);
            List<string> list2 = KmMain.ParametricCache.GetElementParamValuesList(m_paramObjectRef.m_ElementID, "Mark", McParametricCache.ListMode.Total_NoSort);
            if (list1 != null && list2 != null && list1.Count == list2.Count)
            {
                int iIndex = -1;
                iIndex = list2.FindIndex((string v) => string.Compare(v, m_typeDim) == 0);
                if (iIndex >= 0 && iIndex < list1.Count)
                    dCrossSection = Convert.ToDouble(list1[iIndex]);
            }
            if (KmUtil.Equ(dCrossSection, 0))
            {
                int iIndex = m_typeDim.IndexOf('.');
                if (iIndex >= 0)
                {
                    dCrossSection = Convert.ToDouble(m_typeDim.Substring(iIndex + 1, 2));
                    dCrossSection *= 10;
                }
            }
            return dCrossSection;
        }

        /// <summary>
        /// Central axis lines in local space, with lengths divided by DScale. Top: a horizontal and
        /// a vertical segment, each one cross-section long and centred on the origin. Front: one
        /// vertical segment from the origin down by length / DScale. Example: length 3000 and
        /// DScale 1 give (0, 0) to (0, -3000). OnDraw then applies the same transform as the body.
        /// </summary>
        private List<EntityGeometry> GetCentralAxis()
        {
            List<EntityGeometry> axisGeom = new List<EntityGeometry>();
            Point3d ptCrossing = Point3d.Origin;
            Point3d ptUpper = Point3d.Origin;
            Point3d ptLower = Point3d.Origin;
            double dDscale = DbEntity.DScale;
            double dLen = m_Length * 1.0 / dDscale;
            Vector3d vecAxisBase = Vector3d.YAxis * dLen;

            if (m_CurrentViewType == ViewType.Top)
            {
                double dHalf = GetCrossSection();
                dHalf /= 2.0;
                dHalf *= 1.0 / dDscale;
                Point3d ptTempL = ptCrossing - (Vector3d.XAxis * dHalf);
                Point3d ptTempR = ptCrossing + (Vector3d.XAxis * dHalf);
                axisGeom.Add(new LineSeg3d(ptTempL, ptTempR));
                vecAxisBase = Vector3d.YAxis * dHalf;
                ptUpper = ptCrossing + vecAxisBase;
                ptLower = ptCrossing - vecAxisBase;
            }
            else
            {
                ptUpper = Point3d.Origin;
                ptLower = ptUpper - vecAxisBase;
            }
            axisGeom.Add(new LineSeg3d(ptUpper, ptLower));
            return axisGeom;
        }

        /// <summary>
        /// No 3D image is attached: the ID is always 0 and _Set3dImage ignores its input.
        /// </summary>
        public int _3D_ImageID
        {
            get { return 0; }
        }

        public void _Set3dImage(int id, McCxImage image)
        {
        }

        /// <summary>
        /// Redraws from scratch on each call, clearing overlap contours and builder output.
        /// Conditional display is drawn only in Top view. Full display applies the overrides,
        /// fetches a detailed object without copying, explodes it, shifts it by the bounds
        /// alignment vector and, in Top view, rotates it by m_turnAngle about the origin. It then
        /// draws it, records its bounding rectangle as overlap contour and adds the central axes in
        /// a dashed by-linetype style.
        /// </summary>
        public override void OnDraw(GeometryBuilder dc)
        {
            Contours.Clear();
            dc.Clear();

            dc.LineWidth = Pelvira.Constants.LineWeights.ByObject;
            dc.LineType = Pelvira.Constants.LineTypes.ByObject;
            dc.Color = Pelvira.Constants.Colors.ByObject;

            if ((m_CurrentViewDisplay == TypeDisplay.Conditional) && (m_CurrentViewType == ViewType.Top))
                DrawTopCond(dc);

            if (m_CurrentViewDisplay == TypeDisplay.Full)
            {
                ChangeObjParameters(m_paramObjectRef);
                // A null detailed object leaves the entity drawn empty, since both the builder and
                // the contours were cleared above.
                McParametricObject stdObj = GetParamObj(m_paramObjectRef, false);
                if (null == stdObj) return;

                List<EntityGeometry> geom = stdObj.DbEntity.Explode();
                BoundBlock totalBound = KmUtil.GetOrthoBounds(geom, false);
                Matrix3d tfm = Matrix3d.Displacement(GetAlignVector(totalBound));

                if (m_CurrentViewType == ViewType.Top)
                {
                    Matrix3d matECS;
                    GetECS(out matECS);
                    double angle = m_turnAngle;
                    // Under a mirroring ECS the angle is negated before the rotation is built.
                    if (matECS.IsMirroring())
                        angle = -angle;
                    Matrix3d turnMat = Matrix3d.Rotation(angle, Vector3d.ZAxis, Point3d.Origin);
                    tfm = tfm.PreMultiplyBy(turnMat);
                }

                foreach (EntityGeometry geomElem in geom)
                    geomElem.TransformBy(tfm);

                foreach (EntityGeometry geomElem in geom)
                    dc.DrawGeometry(geomElem);

                // The overlap contour is taken after the transform, so it follows alignment and
                // turn; the axes are drawn afterwards and do not enlarge it.
                AddOverlapContours(KmUtil.GetOrthoBounds(geom, false));

                if (m_bMainCentralAxes)
                {
                    List<EntityGeometry> listCentralAxisGeom = GetCentralAxis();
                    foreach (EntityGeometry geomElem in listCentralAxisGeom)
                        geomElem.TransformBy(tfm);
                    dc.LineType = 4;
                    dc.Color = Constants.Colors.ByLineType;
                    dc.LineWidth = Constants.LineWeights.ByLineType;
                    dc.LineTypeScale = DbEntity.Scale;
                    foreach (EntityGeometry geomElem in listCentralAxisGeom)
                        dc.DrawGeometry(geomElem);
                }
            }
        }

        /// <summary>
        /// Adds the closed four-corner rectangle of the given bounds to the entity's overlap
        /// contours.
        /// </summary>
        private void AddOverlapContours(BoundBlock bounds)
        {
            List<Polyline3d> contourPolys = new List<Polyline3d>();
            Polyline3d baseContourPoly = new Polyline3d();
            baseContourPoly.Vertices.AddVertex(bounds.BasePoint);
            baseContourPoly.Vertices.AddVertex(bounds.BasePoint + bounds.Direction1);
            baseContourPoly.Vertices.AddVertex(bounds.BasePoint + bounds.Direction1 + bounds.Direction2);
            baseContourPoly.Vertices.AddVertex(bounds.BasePoint + bounds.Direction2);
            baseContourPoly.SetClosed(true);
            contourPolys.Add(baseContourPoly);

            Contours.AddRange(contourPolys);
        }

        /// <summary>
        /// Alignment shift for the conditional symbol: the base start point as a vector, moved by
        /// len along X (Left +, Right -) or along Y (Bottom +, Top -, skipped in Front view).
        /// Example: Left with len 150 moves the circle right by its radius, so its left edge lands
        /// on the insertion point.
        /// </summary>
        private Vector3d GetAlignVector(double len)
        {
            Vector3d toAlignVec = m_baseLine.StartPoint.GetAsVector();
            if (m_CurrentViewType == ViewType.Top && m_currentAlignmentType == AlignmentType.Center)
                return toAlignVec;
            if (m_currentAlignmentType == AlignmentType.Left)
                return toAlignVec = toAlignVec + Vector3d.XAxis * len;
            if (m_currentAlignmentType == AlignmentType.Right)
                return toAlignVec = toAlignVec - Vector3d.XAxis * len;
            if (m_currentAlignmentType == AlignmentType.Bottom && m_CurrentViewType != ViewType.Front)
                return toAlignVec = toAlignVec + Vector3d.YAxis * len;
            if (m_currentAlignmentType == AlignmentType.Top && m_CurrentViewType != ViewType.Front)
                return toAlignVec = toAlignVec - Vector3d.YAxis * len;
            return toAlignVec;
        }

        /// <summary>
        /// Alignment shift for full geometry, computed from the bounds. Left and Right add or
        /// subtract half the width. Bottom moves the bottom edge's midpoint to the origin and Top
        /// moves the top edge's midpoint there; both are skipped in Front view. Example: bounds X
        /// -100..100 and Y -100..100 give (0, 100) for Bottom and (0, -100) for Top.
        /// </summary>
        private Vector3d GetAlignVector(BoundBlock totalBound)
        {
            Vector3d toAlignVec = Vector3d.Identity;
            if (m_currentAlignmentType == AlignmentType.Center)
                return toAlignVec;
            Point3d[] ptMinMax = totalBound.GetMinMaxPoints();
            Vector3d dirU = new Vector3d(ptMinMax[1].X - ptMinMax[0].X, 0, 0);
            Vector3d dirV = new Vector3d(0, ptMinMax[1].Y - ptMinMax[0].Y, 0);
            if (m_currentAlignmentType == AlignmentType.Left)
                return toAlignVec = toAlignVec + dirU / 2;
            if (m_currentAlignmentType == AlignmentType.Right)
                return toAlignVec = toAlignVec - dirU / 2;
            if (m_currentAlignmentType == AlignmentType.Bottom && m_CurrentViewType != ViewType.Front)
                return toAlignVec = -(ptMinMax[0].GetAsVector() + dirU / 2);
            if (m_currentAlignmentType == AlignmentType.Top && m_CurrentViewType != ViewType.Front)
                return toAlignVec = -(ptMinMax[0].GetAsVector() + dirU / 2 + Vector3d.YAxis * dirV.Y);
            return toAlignVec;
        }

        /// <summary>
        /// Fetches the detailed catalog object for the current view. It first rewrites the
        /// reference's real and XY views to Front or Top, turns off simple view and hides hidden
        /// lines, so it changes the shared m_paramObjectRef. bCopy asks for a copy; the setters use
        /// copies because they change parameter values. The result's DScale is set to this
        /// entity's.
        /// </summary>
        private McParametricObject GetParamObj(McParametricObjectRef stdRef, bool bCopy)
        {
            stdRef.m_RealView = McParametricObject.ViewType.Front;
            stdRef.m_ViewInXY = McParametricObject.ViewType.Front;
            if (m_CurrentViewType == ViewType.Top)
            {
                stdRef.m_RealView = McParametricObject.ViewType.Top;
                stdRef.m_ViewInXY = McParametricObject.ViewType.Top;
            }
            stdRef.m_IsSimpleView = false;
            stdRef.m_HideHiddenLines = true;

            McParametricObject result = McParametricDetailedCache.Get(stdRef, bCopy);
            if (result == null) return null;
            result.DbEntity.DScale = this.DbEntity.DScale;
            return result;
        }

        /// <summary>
        /// Rebuilds the parameter reference for a catalog element with the override names of the
        /// current pile type; earlier override values are not carried over.
        /// </summary>
        private void InitParamObjRef(Int64 uid)
        {
            m_paramObjectRef = new McParametricObjectRef(KmMain.ParametricCache.GetObject(uid), GetListParamsNames());
        }

        /// <summary>
        /// Text geometry of the standalone annotation; null when the ID does not resolve to a
        /// DbGeometry or it has no geometry.
        /// </summary>
        private TextGeom GetTextGeom()
        {
            DbGeometry mcDbGeom = this.m_MarkTextID.GetObjectOfType<DbGeometry>();
            if (null == mcDbGeom) return null;

            EntityGeometry myGeom = mcDbGeom.Geometry;
            if (null == myGeom) return null;

            return myGeom.Text;
        }

        /// <summary>
        /// Origin of the standalone text, or the origin point when there is no text, as after
        /// reading old streams.
        /// </summary>
        private Point3d GetCurrentPointOnlyTextNote_dcs()
        {
            Point3d resultPoint = Point3d.Origin;
            TextGeom textGeom = this.GetTextGeom();
            if (null != textGeom) resultPoint = textGeom.Origin;

            return resultPoint;
        }

        /// <summary>
        /// Computes where new standalone text goes, in document coordinates; the argument's value
        /// is not used. Mirroring is removed from the ECS first. Conditional display: the diagonal
        /// (150, 150) turned by that ECS, plus the conditional alignment shift. Full display: half
        /// the object width, plus the same amount upward in Top view, plus the bounds alignment,
        /// all turned by the ECS. Example: a full object 400 wide in Top view gives (200, 200)
        /// before the ECS. Without a detailed object the result is the origin.
        /// </summary>
        private Point3d GetPointForOnlyTextNote(Point3d pntToChange)
        {
            Vector3d toNotevec = Vector3d.Identity;
            Matrix3d ecsMat;
            GetECS(out ecsMat);
            if (ecsMat.IsMirroring())
                KmUtil.RemoveMirroringFromTfm(ref ecsMat);

            if (m_CurrentViewDisplay == TypeDisplay.Conditional)
            {
                toNotevec = (Vector3d.XAxis * c_CirckleRadius + Vector3d.YAxis * c_CirckleRadius).TransformBy(ecsMat);
                Vector3d alignVec = GetAlignVector(c_CirckleRadius);
                toNotevec += alignVec;
            }
            else
            {
                McParametricObject stdObj = GetParamObj(m_paramObjectRef, true);
                if (null == stdObj) return Point3d.Origin;

                BoundBlock totalBound = KmUtil.GetOrthoBounds(stdObj.DbEntity.Explode(), false);
                Point3d[] ptMinMax = totalBound.GetMinMaxPoints();
                Vector3d dir = new Vector3d(ptMinMax[1].X - ptMinMax[0].X, 0, 0);
                dir /= 2;
                if (m_CurrentViewType == ViewType.Top)
                {
                    dir += Vector3d.YAxis * dir.Length;
                }
                Vector3d alignVec = GetAlignVector(totalBound);

                dir += alignVec;
                toNotevec = dir.TransformBy(ecsMat);
            }
            pntToChange = Point3d.Origin.TransformBy(ecsMat) + toNotevec;
            return pntToChange;
        }

        // Gets the center of the part of this pile's bounds
        // that lies inside the frame of the host joint instance.
        // Returns false if the point cannot be found.
        private bool GetPoint4NoteInJointIns_dcs(out Point3d centerPoint_dcs)
        {
            centerPoint_dcs = Point3d.Origin;

            KmJointInstance hostJnt = HostViewInst as KmJointInstance;
            if (null == hostJnt) return false;

            // The joint frame is cloned before it is transformed, so the joint's own frame is not
            // changed.
            Polyline3d contour = hostJnt.Frame.Clone() as Polyline3d;
            Matrix3d frameEcsMat;
            hostJnt.GetECS(out frameEcsMat);
            contour = contour.TransformBy(frameEcsMat) as Polyline3d;
            
            BoundBlock myBound = this.DbEntity.BoundingBox;
            Polyline3d myContour = new Polyline3d();
            myContour.Vertices.AddVertex(myBound.BasePoint);
            myContour.Vertices.AddVertex(myBound.BasePoint + myBound.Direction1);
            myContour.Vertices.AddVertex(myBound.BasePoint + myBound.Direction1 + myBound.Direction2);
            myContour.Vertices.AddVertex(myBound.BasePoint + myBound.Direction2);
            myContour.SetClosed(true);
            List<EntityGeometry> myContourList = new List<EntityGeometry> { myContour };
            McCutter cutter = new McCutter();
            // Any non-zero result from McCutter.Cut counts as failure. On success the inner
            // geometry is this pile's bounding rectangle clipped to the frame, and its bounds'
            // centre is the result.
            if (cutter.Cut(myContourList, contour) != 0)
                return false;

            BoundBlock cutBound = KmUtil.GetOrthoBounds(new List<EntityGeometry>(cutter.GetInnerGeometry()), false);
            centerPoint_dcs = cutBound.Center;
            return true;
        }

        /// <summary>
        /// Keeps an existing position note attached after the pile's geometry changes. Pending
        /// changes are flushed first, so GetParamAtPoint sees the current geometry. The nearest
        /// leader segment supplies the anchor and note point, defaulting to a 10 × scale diagonal
        /// from the insertion point. The first segment is then replaced by one bound to the
        /// geometry parameter at that anchor. When no parameter is found, the whole note is
        /// rebuilt. Text-only annotations are left alone.
        /// </summary>
        private void ReattachMarkNote()
        {
            Pelvira.Symbols.McNotePosition myNotePos = this.m_MarkNoteID.GetObjectOfType<Pelvira.Symbols.McNotePosition>();
            if (null == myNotePos) return;
            
            // Update runs only when there is something pending, so an unmodified entity is not
            // rewritten.
            if (this.DbEntity.IsModified)
                this.DbEntity.Update();
            
            Matrix3d matECS;
            this.GetECS(out matECS);
            Point3d dragPoint = this.m_baseLine.StartPoint.TransformBy(matECS);
            double scale = McObjectManager.CurrentStyle.Scale;
            Point3d dragNotePoint = dragPoint + new Vector3d(10 * scale, 10 * scale, 0);

            if (myNotePos.Leader.Count > 0)
            {
                McBLSegment mySegment = myNotePos.Leader.GetNearestSegment(dragPoint);
                if (null != mySegment)
                {
                    dragPoint = mySegment.Start;
                    dragNotePoint = mySegment.End;
                }
                myNotePos.Leader.DelSegment(0);
            }

            McGeomParam myParam = this.DbEntity.GetParamAtPoint(dragPoint);
            if (null != myParam)
            {
                myNotePos.Leader.AddSegmentToObject(dragPoint, myParam);
                McBLSegment mySegment = myNotePos.Leader.GetNearestSegment(dragPoint);
                if (null != mySegment)
                {
                    mySegment.End = dragNotePoint;
                }
            }
            else
                this.RebuildMarkNote(null);
        }

        /// <summary>
        /// Recreates the annotation to match MarkNoteType and returns false when it cannot add the
        /// result to the document. It does nothing during placement. None erases note and text.
        /// Otherwise the anchor is the insertion point, or the centre of the part inside a host
        /// joint's frame. With a source pile, that pile's note or text is cloned and moved by the
        /// transform between the two piles; without one, a new note or text is built. The note is
        /// then tied both ways by persistent reactors, filled and referenced by the host view.
        /// </summary>
        public bool RebuildMarkNote(KmPileInst pileInst)
        {
            if (m__bInHostViewSelMode) return false;

            if (MarkNoteType == PileMarkNoteType.None)
            {
                if (!MarkNoteID.IsNull)
                {
                    McObjectManager.Erase(MarkNoteID);
                    MarkNoteID = McObjectId.Null;
                }
                if (!MarkTextID.IsNull)
                {
                    McObjectManager.Erase(MarkTextID);
                    MarkTextID = McObjectId.Null;
                }
                return true;
            }

            McNotePosition mcNotePos = null;
            Matrix3d ecs_matrix;
            this.GetECS(out ecs_matrix);
            Point3d pnt2 = Point3d.Origin;
            Point3d pnt = this.m_baseLine.StartPoint.TransformBy(ecs_matrix);
            double scale = McObjectManager.CurrentStyle.Scale;
            // Inside a joint the note uses the entity's scale instead of the current style's, and
            // the anchor moves into the joint frame when GetPoint4NoteInJointIns_dcs succeeds.
            if (HostViewInst is KmJointInstance)
            {
                scale = this.DbEntity.Scale;
                Point3d resPoint;
                if (GetPoint4NoteInJointIns_dcs(out resPoint))
                    pnt = resPoint;
            }

            pnt2 = pnt + new Vector3d(10 * scale, 10 * scale, 0);
            // The Color flag makes OnUpdate refresh the note text after this rebuild.
            TryModify((uint)McDbObject.ObjChangesType.Color);

            // The old position note is erased before any new one exists, so every later path
            // creates a fresh note object.
            if (!m_MarkNoteID.IsNull)
            {
                McObjectManager.Erase(MarkNoteID);
                m_MarkNoteID = McObjectId.Null;
            }
            if (MarkNoteType == PileMarkNoteType.OnlyTextNote)
                pnt2 = GetPointForOnlyTextNote(pnt);

            // Copy path: the note type decides whether the source's text or note is cloned; its
            // first leader segment is replaced so it points at this pile.
            if (pileInst != null)
            {
                if (MarkNoteType == PileMarkNoteType.None) return true;
                if (MarkNoteType == PileMarkNoteType.OnlyTextNote)
                    return RebuildMarkNoteOnlyText(pnt2, pileInst);

                McNotePosition srcNotePos = pileInst.MarkNoteID.GetObject() as McNotePosition;
                if (null != srcNotePos)
                {
                    McDbEntity mcDbEnt = srcNotePos.DbEntity.Clone() as McDbEntity;
                    if (null != mcDbEnt)
                    {
                        // The transform maps the source pile onto this one, so the cloned note
                        // keeps its offset relative to the pile.
                        Matrix3d tfm = KmUtil.GetMatrixFromTo(pileInst, this, true);
                        mcDbEnt.Transform(tfm);
                        mcNotePos = mcDbEnt.Entity as McNotePosition;
                        if (mcNotePos.Leader.Count > 0)
                            mcNotePos.Leader.DelSegment(0);
                        McGeomParam  parama= this.DbEntity.GetParamAtPoint(pnt);
                        if (null != parama)
                        {
                            mcNotePos.Leader.AddSegmentToObject(pnt, parama);
                        }
                        else
                            mcNotePos.Leader.AddSegment(pnt, pnt2);
                    }
                }
            }
            // No clone was made: build a new note. Outside joints the anchor is reset to the
            // insertion point, dropping the joint centre computed above.
            if (null == mcNotePos)
            {
                mcNotePos = new McNotePosition();
                // A new note in a joint takes the joint scale chosen above.
                if (!(this.HostViewInst is KmJointInstance))
                    pnt = this.m_baseLine.StartPoint.TransformBy(ecs_matrix);
                else
                    mcNotePos.DbEntity.Scale = scale;

                if (MarkNoteType == PileMarkNoteType.PositionNote)
                {
                    if (!MarkNoteID.IsNull)
                    {
                        McNotePosition mp = MarkNoteID.GetObject() as McNotePosition;
                        if (null != mp)
                        {
                            if (mcNotePos.Leader.Count > 0)
                                mcNotePos.Leader.DelSegment(0);
                            mcNotePos = mp;
                        }
                    }
                    if (!MarkTextID.IsNull)
                    {
                        McObjectManager.Erase(MarkTextID);
                        MarkTextID = McObjectId.Null;
                    }
                }
                else if (MarkNoteType == PileMarkNoteType.OnlyTextNote)
                {
                    if (!MarkNoteID.IsNull)
                    {
                        McObjectManager.Erase(MarkNoteID);
                        MarkNoteID = McObjectId.Null;
                    }
                    return RebuildMarkNoteOnlyText(pnt2, null);
                }

                // The note text sits at pnt2, which is the 10 × scale diagonal from the anchor;
                // the leader is bound to the pile's geometry parameter when there is one, else
                // drawn as a plain segment.
                mcNotePos.Origin = pnt2;
                McGeomParam param = this.DbEntity.GetParamAtPoint(pnt);
                if (null != param)
                    mcNotePos.Leader.AddSegmentToObject(pnt, param);
                else
                    mcNotePos.Leader.AddSegment(pnt, pnt2);

                mcNotePos.Arrow = Arrows.None;
            }

            // Adding to the document is the only failure this method reports after the early
            // checks.
            if (!McObjectManager.Add2Document(mcNotePos.DbEntity)) return false;
            if (null != mcNotePos)
            {
                // Reactors in both directions: the pile hears about note edits and erasure through
                // OnPersistentReactor, and the note hears about pile changes.
                MarkNoteID = mcNotePos.ID;
                DbEntity.AddReactor(MarkNoteID, true);
                mcNotePos.DbEntity.AddReactor(this.ID, true);
                SetMarkNoteContent();

                KmViewInstance viewInst = this.HostViewInst;
                if (null != viewInst) viewInst.ReferenceDesignObject(MarkNoteID);
            }
            else return false;
            return true;
        }

        /// <summary>
        /// Creates the standalone text and returns false only when the document refuses it. With a
        /// source pile, its text is cloned and moved by the pile-to-pile transform. The old text of
        /// this pile is erased in every case. Without a source, new text is built at pntStart with
        /// content from m_typeMarkContent and a height equal to an application parameter times the
        /// entity scale.
        /// </summary>
        private bool RebuildMarkNoteOnlyText(Point3d pntStart, KmPileInst pileInst)
        {
            DbGeometry mcDbGeom = new DbGeometry();

            TextGeom mcTextGeom = null;
            if (pileInst != null)
            {
                DbGeometry dbGeomInst = pileInst.MarkTextID.GetObject() as DbGeometry;
                if (null != dbGeomInst)
                {
                    McObject mcCloneObj = dbGeomInst.DbEntity.Clone() as McObject;
                    if (null != mcCloneObj)
                    {
                        Matrix3d tfm = KmUtil.GetMatrixFromTo(pileInst, this, true);
                        mcDbGeom = mcCloneObj.Cast<DbGeometry>();
                        mcDbGeom.DbEntity.Transform(tfm);
                        mcTextGeom = mcDbGeom.Geometry.Text;
                    }
                }
            }
            if (!MarkTextID.IsNull)
            {
                DbGeometry markTextDbGeom = MarkTextID.GetObject() as DbGeometry;
                if (null != markTextDbGeom)
                    markTextDbGeom.DbEntity.Erase();
            }

            // A Mark content without a meta pile gives an empty text, while a Position content
            // always shows m_iPosNum.
            if (pileInst == null)
            {
                mcTextGeom = new TextGeom();
                string strText = "";
                KmMetaPile metaObj = MetaPile;
                if (metaObj != null)
                {
                    if (m_typeMarkContent == MarkContentType.Mark)
                        strText = metaObj.PartPosition;
                    else
                        strText = this.PositionNum.ToString();
                }
                if (m_typeMarkContent == MarkContentType.Position)
                    strText = m_iPosNum.ToString();
                mcTextGeom.Text = strText;
                mcTextGeom.Origin = pntStart;
                mcTextGeom.Height = McParamManager.GetDoubleParam(6137) * this.DbEntity.Scale;
                mcDbGeom.Geometry = mcTextGeom;
                mcDbGeom.DbEntity.LineTypeScale = this.DbEntity.LineTypeScale;
            }

            if (null != mcDbGeom)
            {
                if (!DbEntity.Document.AddObject(mcDbGeom.DbEntity)) return false;

                // Only the text-to-pile reactor is added here, so OnPersistentReactor sees text
                // edits and erasure.
                mcDbGeom.DbEntity.AddReactor(this.ID, true);

                TryModify();
                // The stored origin lets OnPersistentReactor tell a user move from an edit of the
                // content.
                if (null != mcTextGeom)
                    m_markTextPnt_dcs = mcDbGeom.Geometry.Text.Origin;

                MarkTextID = mcDbGeom.ID;

                SetOnlyTextNoteContent();
            }

            // The host view references the text so its ownership follows the view.
            KmViewInstance viewInst = this.HostViewInst;
            if (null != viewInst) viewInst.ReferenceDesignObject(MarkTextID);
            return true;
        }

        /// <summary>
        /// Refreshes the standalone text. It needs an existing text, the OnlyTextNote type and a
        /// meta pile, even when the content is the position number. The geometry is written back
        /// only when the text differs, so an unchanged text is not rewritten.
        /// </summary>
        public void SetOnlyTextNoteContent()
        {
            if (m_MarkTextID.IsNull) return;
            if (MarkNoteType != PileMarkNoteType.OnlyTextNote) return;
            KmMetaPile metaObj = this.MetaPile;
            if (metaObj == null) return;

            string strText = "";
            if (m_typeMarkContent == MarkContentType.Mark)
                strText = metaObj.PartPosition;
            else
                strText = this.PositionNum.ToString();

            TextGeom mcTextGeom = GetTextGeom();
            if (null != mcTextGeom)
            {
                if (mcTextGeom.Text != strText)
                {
                    mcTextGeom.Text = strText;

                    DbGeometry markTextDbGeom = m_MarkTextID.GetObjectOfType<DbGeometry>();
                    if (null != markTextDbGeom)
                        markTextDbGeom.Geometry = mcTextGeom;
                }
            }
        }

        /// <summary>
        /// Refreshes whichever annotation exists. Other types go to the text routine; position
        /// notes get FirstLine set to the position number or part position when it differs.
        /// OnUpdate calls this on the Color flag, RebuildMarkNote after creating a note and
        /// OnPersistentReactor when a user edit cannot be applied.
        /// </summary>
        public void SetMarkNoteContent()
        {
            if (MarkNoteType != PileMarkNoteType.PositionNote) SetOnlyTextNoteContent();
            if (m_MarkNoteID.IsNull) return;
            if (MarkNoteType != PileMarkNoteType.PositionNote) return;
            McEntity dbEnt = m_MarkNoteID.GetObjectOfType<McEntity>();
            if (null == dbEnt) return;
            KmMetaPile metaObj = this.MetaPile;
            if (metaObj == null) return;

            string sContent = "";
            if (m_typeMarkContent == MarkContentType.Mark)
                sContent = metaObj.PartPosition;
            else
                sContent = this.PositionNum.ToString();

            McNotePosition mcNotePos = dbEnt as McNotePosition;
            if ((null != mcNotePos) && (mcNotePos.FirstLine != sContent))
                mcNotePos.FirstLine = sContent;
        }

        /// <summary>
        /// Builds and draws the conditional plan symbol around the base start point. Type_1 to
        /// type_5 combine the 150 radius circle with solid half discs or a diagonal cross. Type_6
        /// to type_9 share a 300 wide square, with a solid corner triangle for type_7, corner
        /// diagonals for type_8 and two solid triangles for type_9. Everything is shifted by the
        /// conditional alignment vector. The overlap contour comes from the symbol alone, axes
        /// excluded.
        /// </summary>
        private void DrawTopCond(GeometryBuilder dc)
        {
            EntityGeometry entGeom;
            List<EntityGeometry> listGeom = new List<EntityGeometry>();
            // Type_2 adds two half discs that start at opposite directions, so together they fill
            // the whole circle.
            if (m_CrrntTClDisplay == TypeConditionalDisplay.type_1)
            {
                listGeom.Add(GetCircleGeom(Vector3d.XAxis));
                listGeom.Add(new CircArc3d(m_baseLine.StartPoint, Vector3d.ZAxis, c_CirckleRadius));
            }
            else if (m_CrrntTClDisplay == TypeConditionalDisplay.type_2)
            {
                listGeom.Add(new CircArc3d(m_baseLine.StartPoint, Vector3d.ZAxis, c_CirckleRadius));
                listGeom.Add(GetCircleGeom(-Vector3d.XAxis));
                listGeom.Add(GetCircleGeom(Vector3d.XAxis));
            }
            else if (m_CrrntTClDisplay == TypeConditionalDisplay.type_3)
                listGeom.Add(new CircArc3d(m_baseLine.StartPoint, Vector3d.ZAxis, c_CirckleRadius));
            else if (m_CrrntTClDisplay == TypeConditionalDisplay.type_4)
            {
                listGeom.Add(new CircArc3d(m_baseLine.StartPoint, Vector3d.ZAxis, c_CirckleRadius));
                AddCrossGeom(listGeom, c_LengthLine, false, true);
            }
            else if (m_CrrntTClDisplay == TypeConditionalDisplay.type_5)
            {
                listGeom.Add(new CircArc3d(m_baseLine.StartPoint, Vector3d.ZAxis, c_CirckleRadius));
                listGeom.Add(GetCircleGeom(-Vector3d.YAxis));
            }


            // The enum comparison is by value, so every member after type_5 gets the square.
            if (m_CrrntTClDisplay > TypeConditionalDisplay.type_5)
                listGeom.Add(GetSquarePoly());
            if (m_CrrntTClDisplay != TypeConditionalDisplay.type_6)
            {
                if (m_CrrntTClDisplay == TypeConditionalDisplay.type_7)
                {
                    // The triangle runs through corners (150, 150), (-150, 150) and (-150, -150)
                    // relative to the centre, filling the upper left half of the square.
                    Point3d pnt1 = m_baseLine.StartPoint + Vector3d.XAxis * c_CirckleRadius;
                    pnt1 += Vector3d.YAxis * c_CirckleRadius;
                    Point3d pnt2 = pnt1 - Vector3d.XAxis * 300;
                    Point3d pnt3 = pnt2 - Vector3d.YAxis * 300;
                    Polyline3d baseCont = new Polyline3d();
                    baseCont.Vertices.AddVertex(pnt1);
                    baseCont.Vertices.AddVertex(pnt2);
                    baseCont.Vertices.AddVertex(pnt3);
                    baseCont.SetClosed(true);
                    Hatch newHatch = new Hatch(new List<Polyline3d>() { baseCont }, "SOLID", 0.0, 0.0, false, HatchStyle.Normal, PatternType.PreDefined, 1.0);
                    entGeom = new EntityGeometry();
                    entGeom = newHatch;
                    entGeom.Color = System.Drawing.Color.FromArgb(0, 0, 0);
                    listGeom.Add(entGeom);
                }
                else if (m_CrrntTClDisplay == TypeConditionalDisplay.type_8)
                {
                    // 300 × √2 ≈ 424.26, so each diagonal's half length 212.13 times cos 45° puts
                    // its ends at (±150, ±150), the square's corners.
                    double dLeng = 300 * Math.Sqrt(2);
                    AddCrossGeom(listGeom, dLeng, false, true);
                }
                else if (m_CrrntTClDisplay == TypeConditionalDisplay.type_9)
                {
                    // Two triangles share the centre as apex, one reaching the top edge and one
                    // the bottom edge of the square.
                    Vector3d vec = Vector3d.YAxis * c_CirckleRadius;
                    listGeom.Add(GetTriangleGeom(vec));
                    listGeom.Add(GetTriangleGeom(-vec));
                }
            }

            GetAlignGeometry(listGeom);
            foreach (EntityGeometry geom in listGeom)
                dc.DrawGeometry(geom);

            // The axes are only built here when enabled, and AddCrossGeom checks the same flag
            // again for the axis mode.
            if (m_bMainCentralAxes)
            {
                List<EntityGeometry> listCentralAxis = new List<EntityGeometry>();
                AddCrossGeom(listCentralAxis, c_LengthLine, true, false);
                GetAlignGeometry(listCentralAxis);
                dc.LineType = 4;
                dc.Color = Constants.Colors.ByLineType;
                dc.LineWidth = Constants.LineWeights.ByLineType;
                dc.LineTypeScale = 10;
                foreach (EntityGeometry geom in listCentralAxis)
                    dc.DrawGeometry(geom);
            }
            AddOverlapContours(KmUtil.GetOrthoBounds(listGeom, false));
        }

        /// <summary>
        /// Moves every given geometry by the conditional alignment vector, so symbol and axes line
        /// up.
        /// </summary>
        private void GetAlignGeometry(List<EntityGeometry> listGeom)
        {
            Matrix3d tfm = Matrix3d.Displacement(GetAlignVector(c_CirckleRadius));
            foreach (EntityGeometry geom in listGeom)
            {
                geom.TransformBy(tfm);
            }
        }

        /// <summary>
        /// Square of half side 150 centred on the base start point and aligned to the base line
        /// direction.
        /// </summary>
        private Polyline3d GetSquarePoly()
        {
            Vector3d vect = m_baseLine.Direction * c_CirckleRadius;
            Vector3d vec = Vector3d.ZAxis.CrossProduct(vect);
            Polyline3d newCont = new Polyline3d();
            newCont.Vertices.AddVertex(m_baseLine.StartPoint - vect - vec);
            newCont.Vertices.AddVertex(m_baseLine.StartPoint + vect - vec);
            newCont.Vertices.AddVertex(m_baseLine.StartPoint + vect + vec);
            newCont.Vertices.AddVertex(m_baseLine.StartPoint - vect + vec);
            newCont.SetClosed(true);
            return newCont;
        }

        private EntityGeometry GetTriangleGeom(Vector3d vector)
        {
            Point3d pnt1 = m_baseLine.StartPoint + Vector3d.XAxis * c_CirckleRadius;
            pnt1 += vector;
            Point3d pnt2 = pnt1 - Vector3d.XAxis * 300;
            Polyline3d baseCont = new Polyline3d();
            baseCont.Vertices.AddVertex(m_baseLine.StartPoint);
            baseCont.Vertices.AddVertex(pnt1);
            baseCont.Vertices.AddVertex(pnt2);
            baseCont.SetClosed(true);
            Hatch newHatch = new Pelvira.Geometry.Hatch(new List<Polyline3d>() { baseCont }, "SOLID", 0.0, 0.0, false, HatchStyle.Normal, PatternType.PreDefined, 1.0);
            EntityGeometry entGeom = new EntityGeometry();
            entGeom = newHatch;
            entGeom.Color = System.Drawing.Color.FromArgb(0, 0, 0);
            return entGeom;
        }

        /// <summary>
        /// Solid black half disc of radius 150 on the base start point, starting at the given
        /// reference direction and spanning π.
        /// </summary>
        private EntityGeometry GetCircleGeom(Vector3d vector)
        {
            Polyline3d contPoly = new Polyline3d();
            contPoly.AddGeometry(new CircArc3d(this.m_baseLine.StartPoint, Vector3d.ZAxis, vector, c_CirckleRadius, 0, Math.PI));
            contPoly.SetClosed(true);
            Hatch newHatch = new Pelvira.Geometry.Hatch(new List<Polyline3d>() { contPoly }, "SOLID", 0.0, 0.0, false, HatchStyle.Normal, PatternType.PreDefined, 1.0);
            EntityGeometry entGeom = new EntityGeometry();
            entGeom = newHatch;
            entGeom.Color = System.Drawing.Color.FromArgb(0, 0, 0);
            return entGeom;
        }

        /// <summary>
        /// Adds a cross at the base start point. Axis mode (bCrossTurn false) adds horizontal and
        /// vertical lines of full length dLengthLine in line type 4, and only when central axes are
        /// on. Turned mode adds the two diagonals with half length c_CirckleRadius, or half of
        /// dLengthLine for type_8. Example: type_4 gives diagonals from (±106.07, ±106.07) through
        /// the centre.
        /// </summary>
        private void AddCrossGeom(List<EntityGeometry> listGeom, double dLengthLine, bool bInterSegment, bool bCrossTurn)
        {
            if ((!m_bMainCentralAxes) && !bCrossTurn) return;
            Point3d ptCentre = m_baseLine.StartPoint;
            Point3d ptUp = ptCentre - Vector3d.YAxis * (dLengthLine / 2);
            Point3d ptLeft = ptCentre - Vector3d.XAxis * (dLengthLine / 2);
            LineSeg3d lsUpDown = new LineSeg3d();
            LineSeg3d lsLeftRight = new LineSeg3d();
            EntityGeometry entGeom;
            if (!bCrossTurn)
            {
                Point3d ptDown = ptUp + Vector3d.YAxis * dLengthLine;
                Point3d ptRight = ptLeft + Vector3d.XAxis * dLengthLine;
                lsUpDown.EndPoint = ptDown;
                lsUpDown.StartPoint = ptUp;
                lsLeftRight.EndPoint = ptRight;
                lsLeftRight.StartPoint = ptLeft;
                entGeom = new EntityGeometry(lsUpDown);
                entGeom.LineType = 4;
                entGeom.LineTypeScale = 10;
                listGeom.Add(entGeom);
                entGeom = new EntityGeometry(lsLeftRight);
                entGeom.LineType = 4;
                entGeom.LineTypeScale = 10;
                listGeom.Add(entGeom);
                return;
            }
            double dAngle = Math.PI / 4;
            double dHalfLengthCir = c_CirckleRadius;
            if (m_CrrntTClDisplay == TypeConditionalDisplay.type_8)
                dHalfLengthCir = dLengthLine / 2;
            Vector3d turnVector = new Vector3d(Math.Cos(dAngle), Math.Sin(dAngle), 0) * dHalfLengthCir;
            Vector3d turnVector2 = new Vector3d(-turnVector.X, turnVector.Y, 0);
            Point3d pointStart1 = ptCentre + turnVector;
            Point3d pointStart2 = ptCentre + turnVector2;
            Point3d pointEnd1 = ptCentre - turnVector;
            Point3d pointEnd2 = ptCentre - turnVector2;
            lsUpDown.StartPoint = pointStart1;
            lsUpDown.EndPoint = pointEnd1;
            lsLeftRight.StartPoint = pointStart2;
            lsLeftRight.EndPoint = pointEnd2;
            entGeom = new EntityGeometry(lsUpDown);
            listGeom.Add(entGeom);
            entGeom = new EntityGeometry(lsLeftRight);
            listGeom.Add(entGeom);
        }

        /// <summary>
        /// Refuses changes when a particular bit of McContext.ConfigurationID is set. Property
        /// writes, grips and transforms all check this first.
        /// </summary>
        private bool CanBeChanged()
        {
            if (((uint)McContext.ConfigurationID & 0x01000000U) != 0)
                return false;

            return true;
        }

        /// <summary>
        /// Reacts to the note or text objects. When either is erased, the note type becomes None,
        /// which also erases the other one through RebuildMarkNote. When either is edited, the note
        /// Name or the text Contents is read; a number different from the position is applied with
        /// swapping. If the value is not a number or the swap fails, the annotation is rewritten
        /// from the pile's data. For the text, a moved origin is stored.
        /// </summary>
        public override void OnPersistentReactor(McDbObject ent, bool Erased)
        {
            if (Erased)
            {
                if (ent.ID == m_MarkNoteID || ent.ID == m_MarkTextID)
                    SetMarkNoteType(PileMarkNoteType.None, false);
                return;
            }

            if (ent.ID == m_MarkTextID || ent.ID == m_MarkNoteID)
            {
                // change position number
                bool bPos = true;
                bool bNote = ent.ID == m_MarkNoteID;
                string strVal = "Contents";
                if (bNote) strVal = "Name";
                McProperties mcProps = ent.ObjectProperties;
                Object s = null;
                McProperty mcProp = mcProps.GetProperty(strVal);
                if (null != mcProp) s = mcProp.GetValue();
                int iNewPosNum = 0;
                // An equal number leaves bPos true, so nothing is rewritten.
                if ((null != s) && Int32.TryParse(s.ToString(), out iNewPosNum))
                {
                    if (iNewPosNum != m_iPosNum)
                    {
                        if (!SetPositionNum(iNewPosNum, true))
                            bPos = false;
                    }
                }
                else
                    bPos = false;

                // A failed edit is overwritten with the pile's own content, so the annotation
                // cannot show a position the pile does not have.
                if (!bPos)
                    SetMarkNoteContent();

                if (ent.ID == m_MarkTextID)
                {
                    Point3d ptByCmd = GetCurrentPointOnlyTextNote_dcs();
                    if (!m_markTextPnt_dcs.IsEqualTo(ptByCmd, KmUtil.Tol))
                    {
                        TryModify();
                        m_markTextPnt_dcs = ptByCmd;
                    }
                }
            }
        }

        /// <summary>
        /// Always marks a geometry change and returns true; callers that guard on the result never
        /// see a failure.
        /// </summary>
        public bool TryModify()
        {
            TryModify(true);
            return true;
        }

        /// <summary>
        /// Chooses the Geom change mask or an empty mask and always returns true.
        /// </summary>
        public bool TryModify(bool bGeomChanged)
        {
            if (bGeomChanged)
                TryModify((uint)McDbObject.ObjChangesType.Geom);
            else
                TryModify(0U);
            return true;
        }

        /// <summary>
        /// Passes the mask to the base implementation.
        /// </summary>
        public override void TryModify(uint changesMask)
        {
            base.TryModify(changesMask);
        }

        /// <summary>
        /// Applies an entity transform. It is ignored when the project cannot be resolved or
        /// changes are blocked. A transform that is not uniformly scaled and orthogonal is replaced
        /// by identity and not applied. Otherwise it is accumulated into m_tfm, the standalone text
        /// is moved along unless it is in the current group operation, and mirroring is carried
        /// into the turn angle. The resulting transform is always reported to KmMain for copy
        /// tracking, even after an exception.
        /// </summary>
        public override void OnTransform(Matrix3d tfm_arg)
        {
            if (!this.IsProjectOk) return;

            if (!CanBeChanged()) return;
            Matrix3d tfm = tfm_arg;

            try
            {
                if (!tfm.IsIdentity(KmUtil.Tol))
                {
                    // Identity here also means that KmMain receives identity for such transforms.
                    if (!tfm.IsUniscaledOrtho(KmUtil.Tol))
                        tfm = Matrix3d.Identity;
                    else
                    {
                        TryModify();
                        // PreMultiplyBy applies the new transform after the existing ECS.
                        m_tfm = m_tfm.PreMultiplyBy(tfm);
                        KmViewInstance myv = this.HostViewInst;
                        if (!ID.IsNull && null != myv && (MarkNoteType == PileMarkNoteType.OnlyTextNote))
                        {
                            if (!MarkTextID.IsNull && !McObjectManager.IsInGroupOperation(MarkTextID))
                            {
                                DbGeometry dbText = MarkTextID.GetObject() as DbGeometry;
                                if (null != dbText)
                                {
                                    dbText.DbEntity.Transform(tfm);
                                    TryModify();
                                    m_markTextPnt_dcs = GetCurrentPointOnlyTextNote_dcs();
                                }
                            }
                        }

                        // The turn direction is transformed and its angle measured again in the XY
                        // plane; for example mirroring across the Y axis takes 30° to 150°.
                        if (tfm.IsMirroring())
                        {
                            Vector3d vec = Vector3d.XAxis.RotateBy(m_turnAngle, Vector3d.ZAxis);
                            vec = vec.TransformBy(tfm);
                            m_turnAngle = vec.AngleOnPlane(Plane3d.XYPlane);
                        }
                    }
                }
            }
            catch
            {
            }
            KmMain.ReportNewTfmForCopiedObject(ID, ref tfm);
        }

        /// <summary>
        /// The ECS is the accumulated m_tfm; always succeeds.
        /// </summary>
        public override bool GetECS(out Matrix3d tfm)
        {
            tfm = m_tfm;
            return true;
        }

        /// <summary>
        /// Caches the ID string on the first update after the object gets an ID and redraws the
        /// host view. When the Color change flag is set, it refreshes the annotation text; setters
        /// raise that flag when only the content changes. Always returns success.
        /// </summary>
        public override hresult OnUpdate()
        {
            if (!ID.IsNull && (null == m__strID)) m__strID = ID.ToString();

            if (!ID.IsNull)
            {
                KmViewInstance kmvInst = this.HostViewInst;
                if (kmvInst != null)
                    kmvInst.Redraw(false);
            }

            uint changes = this.DbEntity.ChangesMask;
            if (0 != (changes & (uint)McDbObject.ObjChangesType.Color))
            {
                SetMarkNoteContent();
            }

            return hresult.s_Ok;
        }

        /// <summary>
        /// Interface entry that forwards to GetGripPoints.
        /// </summary>
        public void GetGrips(GripPointsInfo info)
        {
            GetGripPoints(info);
        }

        /// <summary>
        /// Adds grips by view: Front gets the move grip plus, for metal piles, the length grip; Top
        /// gets the move grip plus the turn grip. No grips are added when changes are blocked.
        /// </summary>
        public override bool GetGripPoints(GripPointsInfo info)
        {
            if (!CanBeChanged()) return false;
            switch (m_CurrentViewType)
            {
                case ViewType.Front:
                    {
                        MoveGrip(info);
                        if (m_currentPileType == PileType.Metal)
                            LengthChangeGrip(info);
                    }
                    break;
                case ViewType.Top:
                    {
                        MoveGrip(info);
                        TurnGripsForTopView(info);
                    }
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Adds the turn grip for Top view full display; the conditional symbol has no turn grip.
        /// The grip sits along the turned X axis from the insertion point at a distance of the
        /// object width, times 1.5 for Left and 0.5 for Right. Example: width 400 gives 400 for
        /// Center, 600 for Left and 200 for Right. Without a detailed object no grip is added.
        /// </summary>
        private void TurnGripsForTopView(GripPointsInfo info)
        {
            if (m_CurrentViewDisplay == TypeDisplay.Conditional)
                return;

            System.Drawing.Color colorTurnGrip = Renlelia.GUI.Controls.McsPropertyGrid.Secondary.McEntityComboBox.ColorGreen;
            Matrix3d matECS;
            GetECS(out matECS);
            Point3d pointStart = m_baseLine.StartPoint.TransformBy(matECS);
            Matrix3d turnMat;
            McParametricObject param = GetParamObj(m_paramObjectRef, false);
            if (param == null) return;
            BoundBlock bbTotal = KmUtil.GetOrthoBounds(param.DbEntity.Explode(), false);
            double dGripOffset = bbTotal.Direction1.X;
            switch (m_currentAlignmentType)
            {
                case AlignmentType.Left:
                    dGripOffset = dGripOffset + dGripOffset / 2;
                    break;
                case AlignmentType.Right:
                    dGripOffset = dGripOffset - dGripOffset / 2;
                    break;
                default:
                    break;
            }
            turnMat = Matrix3d.Rotation(m_turnAngle, Vector3d.ZAxis, Point3d.Origin);

            Vector3d vec = Vector3d.XAxis * dGripOffset;
            vec = vec.TransformBy(turnMat);
            pointStart += vec;

            McSmartGrip<KmPileInst> gripArrowPoint = new McSmartGrip<KmPileInst>(pointStart, McBaseGrip.GripAppearance.Plus, 0, "", colorTurnGrip, (KmPileInst obj, McBaseGrip grp, Vector3d offset) =>
            {
                ModifyDirectionGrip(obj, grp, offset);
            });

            // The alternative position at the insertion point is the origin of the rubber band
            // drawn while dragging.
            gripArrowPoint.AltPosition = m_baseLine.StartPoint.TransformBy(matECS);
            gripArrowPoint.DrawRubber = true;
            gripArrowPoint.AlignCamera = true;
            info.AppendGrip(gripArrowPoint);
        }

        /// <summary>
        /// Sets the turn angle from the drag offset measured from X about Z and keeps it no larger
        /// than 2π by subtracting one turn. Zero-length drags are ignored; Update redraws at once.
        /// </summary>
        private void ModifyDirectionGrip(KmPileInst pileInst, McBaseGrip grip, Vector3d offset)
        {
            if (offset.IsZeroLength())
                return;

            double angle = Vector3d.XAxis.GetAngleTo(offset, Vector3d.ZAxis);
            pileInst.TryModify();
            pileInst.m_turnAngle = angle;
            if (Util.FGT(pileInst.m_turnAngle, 2 * Math.PI, KmUtil.dTol))
                pileInst.m_turnAngle -= 2 * Math.PI;
            pileInst.DbEntity.Update();
        }

        /// <summary>
        /// Adds the length grip at the far end of the pile, length below the start along local -Y.
        /// The grip and the inverse ECS are captured when the grips are built.
        /// </summary>
        private void LengthChangeGrip(GripPointsInfo info)
        {
            object dummy;

            Point3d pointForLen = m_baseLine.StartPoint - Vector3d.YAxis * m_Length;
            Point3d transPointForLen = pointForLen.TransformBy(m_tfm);
            double dNewLen = 0.0;
            Matrix3d invTfm = m_tfm.Inverse();
            McSmartGrip<KmPileInst> fromChangeLengtGrip = new McSmartGrip<KmPileInst>(transPointForLen, McBaseGrip.GripAppearance.Plus, 0, McKM.Resources.Strings.PileLength, System.Drawing.Color.Cyan,
                (KmPileInst obj, McBaseGrip grip, Vector3d offset) =>
                {

                    if (obj.TryModify())
                    {
                        dNewLen = obj.m_Length;
                        // The world offset becomes local through the inverse ECS, and its Y is
                        // subtracted: a drag 500 local units downward makes a 3000 pile 3500 long.
                        Vector3d newVec = offset.TransformBy(invTfm);
                        dNewLen -= newVec.Y;
                        dummy = null;

                        if (Util.FGT(dNewLen, 34500, KmUtil.dTol))
                            dNewLen = 34500;

                        // The new length goes through pe_Len, so SetLength's metal clamps and
                        // propagation apply beyond the 34500 cap set here.
                        obj.SetPropertyValue("pe_Len", dNewLen, ref dummy);
                        obj.DbEntity.Update();
                    }
                });
            info.AppendGrip(fromChangeLengtGrip);
        }

        /// <summary>
        /// Adds the move grip at the insertion point; dragging moves the whole entity by the world
        /// offset and updates it at once.
        /// </summary>
        private void MoveGrip(GripPointsInfo info)
        {
            Point3d basePoint = m_baseLine.StartPoint.TransformBy(m_tfm);
            info.AppendGrip(new McSmartGrip<KmPileInst>(basePoint, McBaseGrip.GripAppearance.Square, 0, McKM.Resources.Strings.PileMoving, System.Drawing.Color.Cyan, (KmPileInst obj, McBaseGrip grip, Vector3d offset_wcs) =>
            {
                if (obj.TryModify())
                {
                    grip.AlignCamera = true;
                    Matrix3d tfm2 = Matrix3d.Displacement(offset_wcs);
                    obj.DbEntity.Transform(tfm2);
                    obj.DbEntity.Update();
                }
            }));
        }

        /// <summary>
        /// The Rebuild event only refreshes the cached ID string; every other event goes to the
        /// base class.
        /// </summary>
        public override hresult OnEvent(McEntity.Events ev, object param)
        {
            if (McEntity.Events.Rebuild == ev)
            {
                m__strID = ID.ToString();
                return hresult.s_Ok;
            }

            return base.OnEvent(ev, param);
        }

        /// <summary>
        /// Handles ModifyContoursChanged; param1 is taken as a map from object IDs to object IDs.
        /// Projects that differ between the current document and the object's source register the
        /// object for erasing and return E_ABORT. Except for a cut/copy into a sheet other than the
        /// active one, note and text IDs absent from the map's values are dropped. The pile then
        /// either loses its project binding or keeps its host. The ID string is refreshed at the
        /// end.
        /// </summary>
        public override hresult OnEventEx(McEntity.EventsEx evEx, object param1, object param2)
        {
            if (McEntity.EventsEx.ModifyContoursChanged == evEx)
            {
                if (!KmUtil.AreProjectsOk_CurAndFromObject(m__strID))
                {
                    KmMain.RegObjectToEnsureErasing(this.ID);
                    return unchecked((hresult)0x80004004);
                }

                if ((McObjectManager.CommandMode.CopyCut != McObjectManager.CurrentCommandMode) ||
                    (McDocumentsManager.GetActiveSheet() == this.DbEntity.Document))
                {
                    Dictionary<McObjectId, McObjectId> dict = (Dictionary<McObjectId, McObjectId>)param1;
                    if (!dict.ContainsValue(this.m_MarkNoteID))
                        m_MarkNoteID = McObjectId.Null;
                    if (!dict.ContainsValue(m_MarkTextID))
                        m_MarkTextID = McObjectId.Null;

                    // A missing project node counts as an erased host; a pile without a stored
                    // host ID also counts as one when the resolved host is null or lives in
                    // another document.
                    bool bHostViewErased = (null == this.DbEntity.ProjectNode);
                    bool bHostViewIdSet = false;
                    KmViewInstance kmViewInst = null;

                    if (!bHostViewErased)
                    {
                        if (!m_IdHostView.IsNull)
                            bHostViewIdSet = true;
                        else
                        {
                            kmViewInst = HostViewInst;
                            if ((null == kmViewInst) || (kmViewInst.DbEntity.DocumentID != this.DbEntity.DocumentID))
                                bHostViewErased = true;
                        }
                    }

                    // Without a usable host, the insertion node, or the object node when there is
                    // none, is erased, both host IDs are cleared and KmMain registers the object
                    // as copied with an identity transform.
                    if (bHostViewErased)
                    {
                        if (this.DbEntity.ProjectNode != null)
                        {
                            McInsertionNode objNode = this.DbEntity.ProjectNode.Parent;
                            if (objNode != null)
                                objNode.Erase(false);
                            else
                                this.DbEntity.ProjectNode.Erase(false);
                        }

                        m__IdTempHostView = McObjectId.Null;
                        m_IdHostView = McObjectId.Null;

                        Matrix3d tfm_identity = Matrix3d.Identity;
                        KmMain.RegCopiedObject(m__strID, this.ID, ref tfm_identity);
                    }
                    else
                    {
                        // A stored host only needs the modification mark; a resolved host is
                        // redrawn.
                        if (bHostViewIdSet)
                            TryModify();
                        else
                            kmViewInst.Redraw(false);

                        KmMain.RegCutObject(m__strID, this.ID);

                        // On the web platform the note is rebuilt right away.
                        if ((int)McContext.PlatformID == (int)Pelvira.PlatformID.Web)
                            RebuildMarkNote(null);
                    }

                    m__strID = this.ID.ToString();

                    return hresult.s_Ok;
                }
            }

            return base.OnEventEx(evEx, param1, param2);
        }

        /// <summary>
        /// Erases the pile's companions. It first registers the erase with KmMain, and in
        /// unit-change command mode it stops there, so host view and annotations stay. Otherwise it
        /// redraws the host view and removes the pile from it. Note and text are erased unless they
        /// are in the current group operation; both IDs are cleared either way.
        /// </summary>
        public override void OnErase()
        {
            if (!IsProjectOk) return;
            KmMain.RegErasedKmObjInst(this);
            if (McObjectManager.CommandMode.CommandMode_UnitChange == (McObjectManager.CurrentCommandMode & McObjectManager.CommandMode.CommandMode_UnitChange)) return;

            KmViewInstance viewInst = this.HostViewInst;
            if (null != viewInst)
            {
                viewInst.Redraw(false);
                KmView viewOfInst = viewInst.KmV;

                if (null != viewOfInst) viewOfInst.RemoveKmObjectById(this.ID, viewInst);
            }

            if (!m_MarkNoteID.IsNull)
            {
                if (!McObjectManager.IsInGroupOperation(m_MarkNoteID))
                {
                    McEntity dbe = m_MarkNoteID.GetObjectOfType<McEntity>();
                    if (null != dbe) dbe.DbEntity.Erase();
                }
                m_MarkNoteID = McObjectId.Null;
            }
            if (!m_MarkTextID.IsNull)
            {
                if (!McObjectManager.IsInGroupOperation(m_MarkTextID))
                {
                    McEntity dbe = m_MarkTextID.GetObjectOfType<McEntity>();
                    if (null != dbe) dbe.DbEntity.Erase();
                }
                m_MarkTextID = McObjectId.Null;
            }
        }

        /// <summary>
        /// Returns the before-cut geometry transformed in place into document coordinates by the
        /// ECS.
        /// </summary>
        private List<EntityGeometry> GetCachedBeforeCutGeometry_dcs()
        {
            List<EntityGeometry> bcg = this.BeforeCutGeometry;
            Matrix3d ecs;
            this.GetECS(out ecs);
            foreach (EntityGeometry eg in bcg)
                eg.TransformBy(ecs);
            return bcg;
        }

        /// <summary>
        /// Maps a point to a geometry parameter. It searches the before-cut geometry for the first
        /// piece containing the point and encodes that piece's index as Data = 1000 + index with
        /// the local parameter. If none matches, a joint host gets a marker (Data 0, Param 2.0) and
        /// any other host gets a fallback (Data 1), with GSMarker 1 in Front view. Every path sets
        /// this entity's ID, so the result is never empty.
        /// </summary>
        public override McGeomParam OnGetParamAtPoint(Point3d pnt)
        {
            Matrix3d ecs;
            this.GetECS(out ecs);
            Matrix3d inv = ecs.Inverse();
            pnt.TransformBy(inv);

            McGeomParam result = new McGeomParam();

            if (result.ID.IsNull)
            {
                List<EntityGeometry> bcg = this.GetCachedBeforeCutGeometry_dcs();
                double param = 0.0;
                for (int i = 0; i < bcg.Count; i++)
                {
                    if (bcg[i].GetParamAtPoint(pnt, out param))
                    {
                        result.ID = ID;
                        result.Data = i + 1000;
                        result.Param = param;
                        result.GSMarker = bcg[i].GSMarker;
                        break;
                    }
                }
            }

            // For inviting pile into joint.
            if (result.ID.IsNull && HostViewInst is KmJointInstance)
            {
                result.ID = ID;
                result.Param = 2.0;
                result.Data = 0;
                result.GSMarker = -1;
            }
            else if (result.ID.IsNull)
            {
                result.ID = ID;
                result.Param = 0.0;
                result.Data = 1;
                result.GSMarker = -1;

                if (m_CurrentViewType == ViewType.Front)
                    result.GSMarker = 1;
            }

            return result;
        }

        /// <summary>
        /// Inverse of OnGetParamAtPoint. It returns E_FAIL for another entity's ID. Data 1 gives
        /// the insertion point plus half a unit along X. The joint marker gives the centre inside
        /// the joint frame, or the insertion point when that fails. Data 1000 + i gives the point
        /// on piece i, and the piece is cloned for the caller. Any other parameter gives E_FAIL.
        /// </summary>
        public override hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
        {
            if (param.ID != ID) return unchecked((hresult)0x80004005);

            Matrix3d ecs;
            GetECS(out ecs);

            McParametricObject _mpo = GetParamObj(m_paramObjectRef, false);

            List<EntityGeometry> bcg = GetCachedBeforeCutGeometry_dcs();
            Vector3d vecX = Vector3d.XAxis;
            Point3d resmd = m_baseLine.StartPoint.TransformBy(ecs);

            // Checked first, so a Front view fallback with GSMarker 1 lands here rather than in
            // the geometry branch.
            if (param.Data == 1)
            {
                pnt = resmd + vecX / 2;

                if (null != geom) geom.Set(pnt);
            }
            else if ((param.Data == 0) && (param.Param == 2.0) && (HostViewInst is KmJointInstance))
            {
                if (!GetPoint4NoteInJointIns_dcs(out pnt))
                    pnt = resmd;

                if (null != geom) geom.Set(pnt);
            }
            else if ((-1 != param.GSMarker) || (param.Data >= 1000))
            {
                Point3d onl_pnt = Point3d.Origin;
                for (int i = 0; i < bcg.Count; i++)
                {
                    if ((i + 1000 == param.Data) && bcg[i].GetPointAtParam(param.Param, ref onl_pnt))
                    {
                        pnt = onl_pnt;
                        if (null != geom) geom = (EntityGeometry)bcg[i].Clone();
                        break;
                    }
                }
            }
            else return unchecked((hresult)0x80004005);
            return hresult.s_Ok;
        }

        /// <summary>
        /// Mouse-move handler for the first placement point. It fills the candidate views when
        /// needed, asks the project for the working view under the cursor and, when that differs
        /// from the current host, highlights it and stores it as the temporary host. Exceptions in
        /// that search are swallowed. The pile then always follows the cursor: m_tfm becomes a pure
        /// translation to it, and the property inspector is refreshed.
        /// </summary>
        private void OnPlace_1stPoint(object _em, InputEventArgs args)
        {
            try
            {
                KmViewInstance prevTargetView = HostViewInst;
                KmViewInstance newTargetView = null;
                McObjectId idTargetView = McObjectId.Null;

                if ((null == m__targetViewInstancesCandidates) || (0 == m__targetViewInstancesCandidates.Count))
                {
                    KmGroup kmGrp = KmProject.TryGetCurrent().GetWorkingGroup(true, KmProject.TryGetCurrent().CorrectProjType(KmProject.PrjType.KM));
                    m__targetViewInstancesCandidates = kmGrp.GetViewsInstancesByDoc(null, true);
                }

                newTargetView = KmProj.GetOrCreateWorkingViewInstance(null, args.Point, false, true, m__targetViewInstancesCandidates, KmProj.CorrectProjType(KmProject.PrjType.KM));

                if (null != newTargetView)
                    idTargetView = newTargetView.ID;

                if (!idTargetView.IsNull && (prevTargetView.ID != idTargetView))
                {
                    KmViewInstance newTargetViewInst = (idTargetView.GetObject() as McEntity) as KmViewInstance;
                    if (null != newTargetViewInst)
                    {
                        if (null != prevTargetView)
                        {
                            prevTargetView.DbEntity.Highlight(false);
                        }
                        m__IdTempHostView = idTargetView;
                        newTargetViewInst.DbEntity.Highlight(true);
                    }
                }
                else if (idTargetView != m__IdTempHostView)
                    m__IdTempHostView = idTargetView;
            }
            catch
            {
            }

            // The move happens outside the try block, so a failed view search does not stop the
            // preview.
            TryModify();
            m_tfm = Matrix3d.Displacement(args.Point.GetAsVector());
            this.DbEntity.Update();
            InputJig.PropertyInpector.UpdateProperties();
        }

        /// <summary>
        /// Runs OnEdit in initial mode and turns a cancelled dialog (S_FALSE) into E_ABORT, so
        /// PlaceObject stops.
        /// </summary>
        internal hresult initialEdit()
        {
            m__bInInitialEdit = true;
            hresult result = OnEdit(Point3d.Origin, McEntity.EditFlags.EditByDialog);
            m__bInInitialEdit = false;
            if (result == hresult.s_False)
                result = unchecked((hresult)0x80004004);
            return result;
        }

        /// <summary>
        /// Interactive insertion. The entity is added to a document and bound to meta pile, pile
        /// and insertion node before SetHostView and position numbering, which need those nodes.
        /// The edit dialog runs before point picking, so the preview already uses the chosen
        /// parameters. Cancelling a point pick erases the pile and returns E_FAIL, and binding
        /// failures return E_ABORT.
        /// </summary>
        public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
        {
            if (this.DbEntity.DocumentID.IsNull) this.DbEntity.AddToCurrentDocument();
            if (!TryModify()) return unchecked((hresult)0x80004005);
            bool bIsMetalPile = false;
            if (m_currentPileType == PileType.Metal) bIsMetalPile = true;

            // Placement mode starts hidden (visibility 0) with the geometry reset to the origin,
            // and HostViewInst now prefers the temporary target.
            m__bInHostViewSelMode = true;
            m_baseLine.StartPoint = Point3d.Origin;
            m_baseLine.EndPoint = Point3d.Origin;
            m_tfm = Matrix3d.Identity;
            this.DbEntity.Visibility = 0;
            this.DbEntity.Update();
            KmViewInstance viewInst = null;
            Point3d pnt = m_baseLine.StartPoint.TransformBy(m_tfm);
            KmProject prj = KmProject.GetCurrent();
            // A working view is looked up or created at the origin to supply a group before any
            // point is known.
            viewInst = prj.GetOrCreateWorkingViewInstance(null, pnt, false, true, null, prj.CorrectProjType(KmProject.PrjType.KM));

            KmGroup kmGrp = HostGroup;
            bool bIsBoundToGroup = (null != kmGrp);

            // A pile already bound to a group must be placed in a view of that group; otherwise
            // insertion aborts.
            if (null == kmGrp)
                kmGrp = viewInst.HostKmGroup;
            else if (kmGrp != viewInst.HostKmGroup)
            {
                KmUtil.DbgErrMsg("Pile.PlaceObject: The active group isn't the same as the piles's group that it's bound to");
                return unchecked((hresult)0x80004004);
            }

            // Reuses the existing meta pile and pile object and creates only what is absent.
            IKmGenericMetaObj metaObj = MetaPile;
            if (null == metaObj)
                metaObj = kmGrp.Project.CreateKmGenericMetaObject("metapiles", "metapile", kmGrp, "Pile");

            if (null == metaObj) return unchecked((hresult)0x80004004);

            KmPile pileObj = PileObj;
            if (null == pileObj) pileObj = kmGrp.Project.CreatePileInGroup(kmGrp);
            if (null == pileObj) return unchecked((hresult)0x80004004);

            // A pile without a project node gets a new insertion node under its pile node, and the
            // entity becomes that node's object.
            if (null == this.DbEntity.ProjectNode)
            {
                var strKey = "pri";
                McInsertionNode newInsNode = pileObj.PrjNode.CreateInsertion(this.DbEntity.Document, strKey);
                if ((null == newInsNode)) return unchecked((hresult)0x80004004);
                if (!newInsNode.SetObject(this.DbEntity)) return unchecked((hresult)0x80004004);
            }

            // Binding happens only for a pile that was not yet in a group; an already bound pile
            // keeps its meta pile.
            if (!bIsBoundToGroup)
            {
                // Bind the pile instance to the meta pile and the meta pile to the pile.
                if (!metaObj.UpdateByTemplate(this, false))
                    return unchecked((hresult)0x80004004);

                if (!KmGenericObjects.BindKmObject(metaObj, pileObj, false))
                    return unchecked((hresult)0x80004004);
            }
            this.SetHostView(viewInst);

            // The first free number in the group; SetPositionNum refuses -1, so a pile without a
            // group keeps -1.
            int newPosNum = this.FindFreePosNum();
            this.SetPositionNum(newPosNum, false);

            // A repeated insertion (a copy of the pile placed before) skips the edit dialog.
            if ((lInsertType != McEntity.PlaceFlags.Undo) && (initialEdit() != hresult.s_Ok)) return unchecked((hresult)0x80004005);

            if (null != this.HostViewInst)
                this.HostViewInst.DbEntity.Highlight(true);

            InputJig jig = new InputJig();

            jig.MouseMove = OnPlace_1stPoint;
            jig.SnapOverrideMode = InputJig.OsnapOverrideMode.Override;

            // The candidate views and the pile itself are excluded from the jig, so the cursor
            // does not pick them.
            m__targetViewInstancesCandidates = this.HostGroup.GetViewsInstancesByDoc(null, true, true);

            List<McObjectId> sourceObjs = new List<McObjectId>();
            foreach (KmViewInstance viewInstance in m__targetViewInstancesCandidates)
            {
                sourceObjs.Add(viewInstance.ID);
            }
            sourceObjs.Add(ID);

            jig.ExcludeObjects(sourceObjs);

            // The pile becomes visible before the first pick so it can be previewed under the
            // cursor.
            if (Util.FLT(this.DbEntity.Visibility, 1.0))
                this.DbEntity.Visibility = 1.0;

            InputJig.PropertyInpector.SetSource(this);

            // The first pick places the insertion point through OnPlace_1stPoint; cancelling
            // erases the pile.
            if (jig.GetPoint(McKM.Resources.Strings.SpecifyFirstPoint).Result != InputResult.ResultCode.Normal)
            {
                this.DbEntity.Erase();
                return unchecked((hresult)0x80004005);
            }

            if (Util.FLT(this.DbEntity.Visibility, 1.0))
                this.DbEntity.Visibility = 1.0;

            // Placement mode ends here, so HostViewInst no longer prefers the temporary target,
            // although PlaceObject still uses that ID below.
            m__bInHostViewSelMode = false;
            this.DbEntity.Update();
            if (null != this.HostViewInst)
                this.HostViewInst.DbEntity.Highlight(false);

            // Front view asks for a second point giving direction and, for metal piles, length.
            // The base line end becomes (0, distance) locally, and the ECS becomes a translation
            // to the first point followed by a rotation about it. Example: first point (0, 0) and
            // cursor (0, -4000) give distance 4000 and angle 0, so the pile runs down to the
            // cursor, and a metal pile becomes 4000 long.
            if (m_CurrentViewType != ViewType.Top)
            {
                jig.MouseMove = ((object s, InputEventArgs a) =>
                {
                    TryModify();
                    Point3d pntResult = m_baseLine.StartPoint.TransformBy(m_tfm);
                    double dLength = a.Point.DistanceTo(pntResult);
                    m_baseLine.EndPoint = new Point3d(0, dLength, 0);

                    double angle = Vector3d.YAxis.GetAngleTo(pntResult - a.Point, Vector3d.ZAxis);

                    Vector3d vectorResult = pntResult.GetAsVector();

                    m_tfm = Matrix3d.Displacement(vectorResult).PreMultiplyBy(Matrix3d.Rotation(angle, Vector3d.ZAxis, pntResult));

                    if (bIsMetalPile)
                    {
                        m_Length = dLength;
                    }

                    this.DbEntity.Update();
                });
                Matrix3d matECS;
                GetECS(out matECS);
                if (jig.GetPoint(McKM.Resources.Strings.SpecifySecondPoint, m_baseLine.StartPoint.TransformBy(matECS)).Result != InputResult.ResultCode.Normal)
                {
                    this.DbEntity.Erase();
                    return unchecked((hresult)0x80004005);
                }
            }
            else
            {
                // Top view has no second point; the base line end is placed the pile length along
                // local Y.
                m_baseLine.StartPoint.TransformBy(m_tfm);
                m_baseLine.EndPoint = m_baseLine.StartPoint + Vector3d.YAxis * m_Length;
                m_baseLine.EndPoint.TransformBy(m_tfm);
            }

            // The view chosen during the first pick becomes the real host. Inside a joint the pile
            // is also registered as an addon object and takes the joint's object scale.
            KmViewInstance newTargetViewInst = (m__IdTempHostView.GetObject() as McEntity) as KmViewInstance;

            if (null != newTargetViewInst)
            {
                this.SetHostView(newTargetViewInst);
                KmJointInstance newTargetJointViewInst = newTargetViewInst as KmJointInstance;
                if (null != newTargetJointViewInst)
                {
                    newTargetJointViewInst.AppendAddonObject(this.ID);
                    this.DbEntity.Scale = newTargetJointViewInst.ObjectScale;
                }
            }
            // Placement ends by storing the specification flag, building the annotation and
            // remembering the settings for the next insertion.
            SetIncludeInSpecification(0 < m__iIncludeInSpec);
            RebuildMarkNote(null);
            WriteToRegistry();
            return hresult.s_Ok;
        }

        /// <summary>
        /// Context menu: reassign the host view for one object, or build an assembly occurrence
        /// from all selected objects.
        /// </summary>
        public override List<ContextMenuItem> GetContextMenu()
        {
            return new List<ContextMenuItem>
            {
                new ContextMenuItem(McKM.Resources.Strings.ReassingView, "stChangeView", Pelvira.DatabaseServices.ObjectVerb.Type.OneObject),
                new ContextMenuItem(McKM.Resources.Strings.CreateAssemblyOccurrence, "stMakeAsmOccFromObjs", Pelvira.DatabaseServices.ObjectVerb.Type.AllObjects)
            };
        }

        /// <summary>
        /// Runs the edit dialog. It returns E_ACCESSDENIED while an external editor is active or
        /// without a license, and E_FAIL when the data source check fails. On the first edit it
        /// applies the registry settings and returns success without a dialog unless a boolean
        /// application parameter is set. Changes are made inside an undo point and are rolled back,
        /// with S_FALSE returned, unless they are kept.
        /// </summary>
        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lInsertType)
        {
            if (Pelvira.AplicationServices.McNativeGate.IsExternalEditorActive()) return unchecked((hresult)0x80070005);

            // Check the license and the data sources.
            if (!KmMain.IsRfLicensed(true)) return unchecked((hresult)0x80070005);

            // The first edit checks the profile folder, since no element is chosen yet; later
            // edits check this pile's catalog entry.
            bool bIsDBok = true;
            if (this.m__bInInitialEdit)
                bIsDBok = KmUtil.CheckFolderInDB("DB\\Profiles\\", true);
            else if (null != this.m_paramObjectRef)
                bIsDBok = KmUtil.CheckObjInDB(this.m_paramObjectRef.m_ElementID, m_paramObjectRef.m_Designation, m_paramObjectRef.m_Implementation, true);

            if (!bIsDBok) return unchecked((hresult)0x80004005);

            if (m__bInInitialEdit)
            {
                ReadFromRegistry();
                if (!Pelvira.AplicationServices.McParamManager.GetBoolParam(33207)) return hresult.s_Ok;
            }

            // Every change the dialog makes is recorded after this undo point, so Undo below can
            // discard it all.
            using (Pelvira.DatabaseServices.McUndoPoint undoPoint = new Pelvira.DatabaseServices.McUndoPoint())
            {
                undoPoint.Start();  // Registers a new undo point so that the changes can be rolled back.

                KmMetaPile metaObj = null;
                if (m__bInInitialEdit)
                    metaObj = MetaPile;

                // The dialog model receives the meta pile only on the first edit.
                var dataModel = new McKM.UI.ViewModels.Pile_EditDialogViewModel(this, metaObj, m__bInInitialEdit);
                using (var settingsDlg = new McKM.UI.Views.Pile_EditDialog(Pelvira.AplicationServices.McContext.MainWindow().Handle, dataModel))
                {
                    if (null == m_jig) m_jig = new InputJig();

                    settingsDlg.Closed += new EventHandler(EditDialog_Closed);
                    InputJig.PropertyInpector.SetSource(this);
                    InputJig.PropertyInpector.UpdateProperties();
                    m_IsEditDialogClosed = false;
                    this.IsCycleInsertion = false;
                    this.IsMultipleInsertion = false;
                    settingsDlg.Show();
                    InputResult result;
                    // The dialog is modeless; this loop keeps the command waiting until the jig
                    // returns a command, a cancel or a point. Closing the dialog terminates the
                    // jig and ends the loop.
                    do
                    {
                        result = m_jig.GetPoint();
                    } while ((result.Result != InputResult.ResultCode.Command) &&
                             (result.Result != InputResult.ResultCode.Cancel) &&
                             (result.Result != InputResult.ResultCode.Normal));

                    // The dialog is closed only when it did not close itself, as recorded by
                    // EditDialog_Closed.
                    if (!m_IsEditDialogClosed) settingsDlg.Close();
                    settingsDlg.Closed -= new EventHandler(EditDialog_Closed);

                    m_jig.Dispose();
                    m_jig = null;

                    // Changes are kept when the model's data is valid and the dialog closed with
                    // Enter or the user picked a point.
                    bool bKeepChanges = dataModel.DataIsValid &&
                        (settingsDlg.IsClosedOnEnter || (result.Result == InputResult.ResultCode.Normal));

                    // When the dialog rebound the pile to another meta pile during the first edit,
                    // the initial one is deleted; the current meta pile then updates from this
                    // instance.
                    KmMetaPile curMetaObj = MetaPile;
                    if (null != curMetaObj)
                    {
                        if (null != metaObj && curMetaObj.ID != metaObj.ID)
                            metaObj.Delete();
                        curMetaObj.UpdateByTemplate(this, true);
                    }

                    if (bKeepChanges)
                    {
                        // Restore the standard pile layer properties.
                        this.DbEntity.Layer = RfUtil.GetPMStringParamOrDefault(33201, McKM.Resources.Strings.Piles);
                        this.DbEntity.Color = RfUtil.GetPMColorParamOrDefault(33202, Constants.Colors.ByObject);
                        this.DbEntity.LineWeight = RfUtil.GetPMInt32ParamOrDefault(33203, 40);
                    }

                    // The insertion choices are copied even when the changes are discarded.
                    this.IsCycleInsertion = dataModel.IsLoopInsert;
                    this.IsMultipleInsertion = dataModel.MultipleInsert;

                    if (!bKeepChanges) undoPoint.Undo();

                    return bKeepChanges ? hresult.s_Ok : hresult.s_False;
                }
            }
        }

        /// <summary>
        /// Records that the dialog closed itself and ends the waiting jig loop in OnEdit.
        /// </summary>
        private void EditDialog_Closed(object sender, EventArgs e)
        {
            m_IsEditDialogClosed = true;
            if (null != m_jig)
                m_jig.Terminate();
        }

        /// <summary>
        /// Ordered property names for GetProperties. posNum, Name and Info are not listed, so only
        /// direct GetProperty calls reach them.
        /// </summary>
        private List<string> GetPropNames()
        {
            if (s_propNames != null) return s_propNames;

            s_propNames = new List<string>();

            s_propNames.Add("objType");
            s_propNames.Add("pe_name");
            s_propNames.Add("pe_SD");
            s_propNames.Add("pe_DTP");
            s_propNames.Add("pe_M");
            s_propNames.Add("frostRes");
            s_propNames.Add("waterRes");
            s_propNames.Add("pe_Len");
            s_propNames.Add("peTip");
            s_propNames.Add("peHead");
            s_propNames.Add("peIsShell");
            s_propNames.Add("peShellStd");
            s_propNames.Add("peShellTs");
            s_propNames.Add("peShell_H");
            s_propNames.Add("peShell_h");
            s_propNames.Add("peShellMass");
            s_propNames.Add("peCnEtCt");
            s_propNames.Add("peCnEtStd");
            s_propNames.Add("peCnEtDes");
            s_propNames.Add("peCnEtPlatesCt");
            s_propNames.Add("peCnEtMass");
            s_propNames.Add("pe_pos");
            s_propNames.Add("prtpos");
            s_propNames.Add("peDesign");
            s_propNames.Add("peDescr");
            s_propNames.Add("pe_mass");
            s_propNames.Add("pileInSpec");
            s_propNames.Add("pe_View");
            s_propNames.Add("pe_VwDisplay");
            s_propNames.Add("peCondType");
            s_propNames.Add("pe_AlgType");
            s_propNames.Add("prtMainCentralAxes");
            s_propNames.Add("pe_noteT");
            s_propNames.Add("pe_contT");
            s_propNames.Add("_pileSyncProp");
            s_propNames.Add("peParCod");
            return s_propNames;
        }

        /// <summary>
        /// Builds every listed property; names that return null, such as metal-only properties of a
        /// reinforced pile, are left out. exclusive is always true.
        /// </summary>
        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            exclusive = true;
            List<Pelvira.McDynamicProperty> props = new List<Pelvira.McDynamicProperty>();

            foreach (string propName in GetPropNames())
            {
                McDynamicProperty prop = GetProperty(propName);
                if (null != prop) props.Add(prop);
            }

            return props;
        }

        /// <summary>
        /// Builds one property descriptor by name, or null when the name is unknown or the property
        /// does not apply. Metal-only properties return null for reinforced piles. SetReadOnly and
        /// SetBrowsable take the ints 1 and -1. Choice lists are attached only outside property
        /// synchronization and template updates, so bulk operations do not query the catalog.
        /// </summary>
        public McDynamicProperty GetProperty(string name)
        {
            PilePropertyImpl mainProp;
            List<string> strList;
            bool bIsMetalPile = (m_currentPileType == PileType.Metal);

            switch (name)
            {
                case "pe_pos":
                    {
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.BOM, name, McKM.Resources.Strings.PilePosition, PositionNum);
                        mainProp.SetBrowsable(1);
                        // Clones inside joints get the opposite read-only flag from other
                        // instances.
                        mainProp.SetReadOnly(this.IsCloneInJoint ? 1 : -1);
                        return mainProp;
                    }

                // Plain position number; reachable only by name, since it is not in GetPropNames.
                case "posNum":
                    {
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileView, name, "Порядковый номер", m_iPosNum);
                        mainProp.SetReadOnly(-1);
                        mainProp.SetBrowsable(1);
                        return mainProp;
                    }

                case "prtMainCentralAxes":
                    {
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileView, name, McKM.Resources.Strings.PileMainCentralAxes, m_bMainCentralAxes);
                        mainProp.SetReadOnly(-1);
                        mainProp.SetBrowsable(1);
                        return mainProp;
                    }

                case "frostRes":
                    {
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileNameProps, name, McKM.Resources.Strings.PileFrostRes, FrostResist);
                        // Frost and water resistance carry a different browsable flag for metal
                        // piles.
                        mainProp.SetBrowsable(bIsMetalPile ? -1 : 1);
                        mainProp.SetReadOnly(-1);
                        return mainProp;
                    }

                case "waterRes":
                    {
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileNameProps, name, McKM.Resources.Strings.PileWaterRes, WaterResist);
                        mainProp.SetBrowsable(bIsMetalPile ? -1 : 1);
                        mainProp.SetReadOnly(-1);
                        return mainProp;
                    }

                case "objType":
                    {
                        // During synchronization the raw type ID is exchanged; otherwise the
                        // localized name is shown.
                        if (KmProjAdapter.IsSyncPropsNow)
                            mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.BOM, name, McKM.Resources.Strings.ConstructiveElement, ObjTypeID);
                        else
                            mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.BOM, name, McKM.Resources.Strings.ConstructiveElement, LocalisedObjTypeName);

                        KmProject cKmProj = KmProj;
                        if (null != cKmProj)
                        {
                            // The full list of localized pile types is attached only for the user
                            // interface.
                            if (!KmProjAdapter.IsSyncPropsNow && !KmMetaPile.IsUpdateByTemplatePile)
                            {
                                strList = cKmProj.GetLocalizedObjectTypesNamesByTypeID("PartKM", "Pile", false);
                                mainProp.SetValues(strList); // Full list for user interface only.
                            }

                            mainProp.SetReadOnly(-1);
                            mainProp.SetExAttributes(Pelvira.ExAttributesProperties.RefreshListAfterChange);
                        }
                        mainProp.SetBrowsable(1);
                        return mainProp;
                    }

                case "peParCod":
                    {
                        // Parameter codes travel as a hidden property, so synchronization carries
                        // the catalog row selection along.
                        mainProp = new PilePropertyImpl(this, "", name, "peParCod", m_paramObjectRef.m_ParamCodes);
                        mainProp.SetBrowsable(-1);
                        return mainProp;
                    }

                case "peDesign":
                    {
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.BOM, name, McKM.Resources.Strings.PileDesignation, m_designation);
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(-1);
                        return mainProp;
                    }

                case "peDescr":
                    {
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.BOM, name, McKM.Resources.Strings.PileDescription, PileDescription);
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(-1);
                        return mainProp;
                    }

                case "peIsShell":
                    {
                        // Shell properties exist only for metal piles.
                        if (!bIsMetalPile) return null;
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileShell, name, McKM.Resources.Strings.PileShell, m_isShell);
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(-1);
                        mainProp.SetExAttributes(Pelvira.ExAttributesProperties.RefreshListAfterChange);
                        return mainProp;
                    }

                case "peShellStd":
                    {
                        if (!bIsMetalPile) return null;
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileShell, name, McKM.Resources.Strings.PileStandard, m_shellStd);
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(1);
                        return mainProp;
                    }

                case "peShellTs":
                    {
                        if (!bIsMetalPile) return null;
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileShell, name, McKM.Resources.Strings.PileShellThikness, m_shellThikness);
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(1);
                        return mainProp;
                    }

                case "peShell_H":
                    {
                        if (!bIsMetalPile) return null;
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileShell, name, McKM.Resources.Strings.PileShell_H, m_shell_H);
                        mainProp.SetBrowsable(1);
                        // Shell heights get a different read-only flag when the shell is on.
                        mainProp.SetReadOnly(m_isShell ? -1 : 1);
                        mainProp.SetExAttributes(Pelvira.ExAttributesProperties.RefreshListAfterChange);
                        return mainProp;
                    }

                case "peShell_h":
                    {
                        if (!bIsMetalPile) return null;
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileShell, name, McKM.Resources.Strings.PileShell_hh, m_shell_h);
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(m_isShell ? -1 : 1);
                        mainProp.SetExAttributes(Pelvira.ExAttributesProperties.RefreshListAfterChange);
                        return mainProp;
                    }

                case "peShellMass":
                    {
                        if (!bIsMetalPile) return null;
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileShell, name, McKM.Resources.Strings.UnitWeightKg, m_shellMass);
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(1);
                        return mainProp;
                    }

                case "pe_View":
                    {
                        ViewTypeConvertToString(m_CurrentViewType, out string sName);
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileView, "pe_View", McKM.Resources.Strings.PileView, sName);
                        // Choice lists use the same localized resource strings that the Convert
                        // methods compare against, so a picked value always converts back.
                        if (!KmProjAdapter.IsSyncPropsNow && !KmMetaPile.IsUpdateByTemplatePile)
                        {
                            strList = new List<string>();
                            strList.Add(McKM.Resources.Strings.PileViewFront);
                            strList.Add(McKM.Resources.Strings.PileViewTop);
                            mainProp.SetValues(strList);
                        }
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(-1);
                        mainProp.SetExAttributes(Pelvira.ExAttributesProperties.RefreshListAfterChange);
                        return mainProp;
                    }

                case "pe_AlgType":
                    {
                        AlignmentTypeConvertToString(m_currentAlignmentType, out string sName);
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileView, "pe_AlgType", McKM.Resources.Strings.PileAlignmentType, sName);
                        if (!KmProjAdapter.IsSyncPropsNow && !KmMetaPile.IsUpdateByTemplatePile)
                        {
                            strList = new List<string>();
                            strList.Add(McKM.Resources.Strings.PileCenter);
                            strList.Add(McKM.Resources.Strings.PileLeft);
                            strList.Add(McKM.Resources.Strings.PileRigth);
                            strList.Add(McKM.Resources.Strings.PileBottom);
                            strList.Add(McKM.Resources.Strings.PileTop);
                            mainProp.SetValues(strList);
                        }
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(-1);
                        return mainProp;
                    }

                case "pe_VwDisplay":
                    {
                        TypeDisplayConvertToString(m_CurrentViewDisplay, out string sName);
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileView, "pe_VwDisplay", McKM.Resources.Strings.PileViewDisplay, sName);
                        if (!KmProjAdapter.IsSyncPropsNow && !KmMetaPile.IsUpdateByTemplatePile)
                        {
                            strList = new List<string>();
                            strList.Add(McKM.Resources.Strings.PileFull);
                            strList.Add(McKM.Resources.Strings.PileConditional);
                            mainProp.SetValues(strList);
                        }
                        mainProp.SetBrowsable(1);
                        // The display mode gets a different read-only flag in Front view, where
                        // SetViewType forces Full display.
                        mainProp.SetReadOnly(m_CurrentViewType == ViewType.Front ? 1 : -1);
                        mainProp.SetExAttributes(Pelvira.ExAttributesProperties.RefreshListAfterChange);
                        return mainProp;
                    }

                case "pe_name":
                    {
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileNameProps, "pe_name", McKM.Resources.Strings.PileName, m_pileName);
                        if (!KmProjAdapter.IsSyncPropsNow && !KmMetaPile.IsUpdateByTemplatePile)
                        {
                            strList = this.GetPileTypeList();
                            mainProp.SetValues(strList);
                        }
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(-1);
                        mainProp.SetExAttributes(Pelvira.ExAttributesProperties.RefreshListAfterChange);
                        return mainProp;
                    }

                case "pe_SD":
                    {
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileNameProps, "pe_SD", McKM.Resources.Strings.PileStandard, m_standard);
                        if (!KmProjAdapter.IsSyncPropsNow && !KmMetaPile.IsUpdateByTemplatePile)
                        {
                            // Metal piles list the Mark values of their element; reinforced piles
                            // list the reinforced section names. The read-only flag differs
                            // between the two kinds as well.
                            if (bIsMetalPile)
                                strList = KmMain.ParametricCache.GetElementParamValuesList(m_paramObjectRef.m_ElementID, "Mark", McParametricCache.ListMode.Unique_NoSort);
                            else
                                strList = this.GetRFListNamePile();
                            if (null != strList)
                                mainProp.SetValues(strList);
                        }
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(bIsMetalPile ? 1 : -1);
                        mainProp.SetExAttributes(Pelvira.ExAttributesProperties.RefreshListAfterChange);
                        return mainProp;
                    }

                case "pe_DTP":
                    {
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileNameProps, "pe_DTP", McKM.Resources.Strings.PileTypeDim, m_typeDim);
                        if (!KmProjAdapter.IsSyncPropsNow && !KmMetaPile.IsUpdateByTemplatePile)
                        {
                            // The type dimension list comes from the same parameter that
                            // SetTypeDim writes: Designation2 for metal, Mark for reinforced.
                            string name1 = "Mark";
                            if (bIsMetalPile)
                                name1 = "Designation2";
                            strList = KmMain.ParametricCache.GetElementParamValuesList(m_paramObjectRef.m_ElementID, name1, McParametricCache.ListMode.Unique_NoSort);
                            if (null != strList)
                                mainProp.SetValues(strList);
                        }
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(-1);
                        mainProp.SetExAttributes(Pelvira.ExAttributesProperties.RefreshListAfterChange);
                        return mainProp;
                    }

                case "peTip":
                    {
                        if (!bIsMetalPile) return null;
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileNameProps, "peTip", McKM.Resources.Strings.PileTip, m_tip);
                        if (!KmProjAdapter.IsSyncPropsNow && !KmMetaPile.IsUpdateByTemplatePile)
                        {
                            strList = KmMain.ParametricCache.GetElementParamValuesList(this.m_paramObjectRef.m_ElementID, "strTip1", McParametricCache.ListMode.Unique_NoSort);
                            if (null != strList)
                                mainProp.SetValues(strList);
                        }
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(-1);
                        return mainProp;
                    }

                case "peHead":
                    {
                        if (!bIsMetalPile) return null;
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileNameProps, "peHead", McKM.Resources.Strings.PileHead, m_head);
                        if (!KmProjAdapter.IsSyncPropsNow && !KmMetaPile.IsUpdateByTemplatePile)
                        {
                            strList = KmMain.ParametricCache.GetElementParamValuesList(m_paramObjectRef.m_ElementID, "strHead1", McParametricCache.ListMode.Unique_NoSort);
                            if (null != strList)
                                mainProp.SetValues(strList);
                        }
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(-1);
                        return mainProp;
                    }

                case "peCnEtStd":
                    {
                        if (!bIsMetalPile) return null;
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileConElemCount, "peCnEtStd", McKM.Resources.Strings.PileStandard, m_conElementStd);
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(-1);
                        return mainProp;
                    }

                case "peCnEtDes":
                    {
                        if (!bIsMetalPile) return null;
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileConElemCount, "peCnEtDes", McKM.Resources.Strings.PileDescription, m_conElementDesignation);
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(1);
                        return mainProp;
                    }

                case "peCnEtMass":
                    {
                        if (!bIsMetalPile) return null;
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileConElemCount, "peCnEtMass", McKM.Resources.Strings.UnitWeightKg, m_conElementMass);
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(1);
                        return mainProp;
                    }

                case "peCnEtCt":
                    {
                        if (!bIsMetalPile) return null;
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileConElemCount, "peCnEtCt", McKM.Resources.Strings.PileElemCount, m_connectElementCount);
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(1);
                        return mainProp;
                    }

                case "peCnEtPlatesCt":
                    {
                        if (!bIsMetalPile) return null;
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileConElemCount, "peCnEtPlatesCt", McKM.Resources.Strings.PileConElemPlatesCount, m_conElementPlatesCount);
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(1);
                        return mainProp;
                    }

                case "pe_M":
                    {
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileNameProps, "pe_M", McKM.Resources.Strings.PileMaterial, m_material);
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(-1);
                        return mainProp;
                    }

                case "pe_Len":
                    {
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileNameProps, "pe_Len", McKM.Resources.Strings.PileLength, m_Length);
                        mainProp.SetBrowsable(1);
                        // Length gets a different read-only flag for reinforced piles, whose
                        // length comes from the catalog row.
                        mainProp.SetReadOnly(bIsMetalPile ? -1 : 1);
                        mainProp.SetExAttributes(Pelvira.ExAttributesProperties.RefreshListAfterChange);
                        return mainProp;
                    }

                case "pe_noteT":
                    {
                        MarkNoteTypeConvertToString(MarkNoteType, out string sName);
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileMarkNotePropsName, "pe_noteT", McKM.Resources.Strings.PileDes, sName);
                        if (!KmProjAdapter.IsSyncPropsNow && !KmMetaPile.IsUpdateByTemplatePile)
                        {
                            strList = new List<string>();
                            strList.Add(McKM.Resources.Strings.PilePosNote);
                            strList.Add(McKM.Resources.Strings.PileNoteOnlyText);
                            strList.Add(McKM.Resources.Strings.PileNoNote);
                            mainProp.SetValues(strList);
                        }
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(-1);
                        mainProp.SetExAttributes(Pelvira.ExAttributesProperties.RefreshListAfterChange);
                        return mainProp;
                    }

                case "pe_contT":
                    {
                        MarkContentTypeConvertToString(m_typeMarkContent, out string sName);
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileMarkNotePropsName, "pe_contT", McKM.Resources.Strings.PileStr, sName);
                        if (!KmProjAdapter.IsSyncPropsNow && !KmMetaPile.IsUpdateByTemplatePile)
                        {
                            strList = new List<string>();
                            strList.Add(McKM.Resources.Strings.PilePosition);
                            strList.Add(McKM.Resources.Strings.PileMark);
                            mainProp.SetValues(strList);
                        }
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(-1);
                        mainProp.SetExAttributes(Pelvira.ExAttributesProperties.RefreshListAfterChange);
                        return mainProp;
                    }

                case "_pileSyncProp":
                    {
                        // Hidden counter property that synchronization reads and writes.
                        mainProp = new PilePropertyImpl(this, "", "_pileSyncProp", name, m__iPropSyncVal);
                        mainProp.SetBrowsable(-1);
                        mainProp.SetReadOnly(1);
                        return mainProp;
                    }

                case "pileInSpec":
                    {
                        // Shows the tri-state flag as a bool, so an undefined flag shows as
                        // included.
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.BOM, name, McKM.Resources.Strings.IncludeInSpecification, IncludeInSpecification);
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(-1);
                        return mainProp;
                    }

                case "pe_mass":
                    {
                        // Reading this property can trigger GetPileMass through the PileMass
                        // getter.
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.BOM, name, McKM.Resources.Strings.UnitWeightKg, PileMass);
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(1);
                        return mainProp;
                    }

                case "peCondType":
                    {
                        // The conditional symbol list uses GetConditionalNames, so list index
                        // equals enum value.
                        TypeConditionalConvertToString(m_CrrntTClDisplay, out string sName);
                        mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.PileView, "peCondType", McKM.Resources.Strings.PileConditional, sName);
                        if (!KmProjAdapter.IsSyncPropsNow && !KmMetaPile.IsUpdateByTemplatePile)
                        {
                            strList = GetConditionalNames();
                            mainProp.SetValues(strList);
                        }
                        mainProp.SetBrowsable(1);
                        mainProp.SetReadOnly(-1);
                        return mainProp;
                    }
            }

            // Properties below need a meta pile; without one, these names return null like unknown
            // names.
            KmMetaPile metaObj = MetaPile;
            if (null != metaObj)
            {
                switch (name)
                {
                    case "prtpos":
                        {
                            mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.BOM, name, McKM.Resources.Strings.PileMark, metaObj.PartPosition);
                            mainProp.SetBrowsable(1);
                            mainProp.SetReadOnly(-1);
                            mainProp.SetExAttributes(Pelvira.ExAttributesProperties.RefreshListAfterChange);

                            if (KmProjAdapter.IsSyncPropsNow || KmMetaPile.IsUpdateByTemplatePile) return mainProp;
                            mainProp.SetStdValType(Pelvira.McDynamicProperty.StandardValueTypeEnum.NonExclusive);
                            // The choice list holds the part positions of meta piles of the same
                            // type in the group, sorted, with a NewMark entry appended last.
                            var metaPilesList = metaObj.HostGroup.GetContainingKmMetaObjects("metapiles", "metapile", this.ObjTypeID);

                            strList = new List<string>();
                            foreach (IKmGenericMetaObj obj in metaPilesList)
                                strList.Add(obj.PartPosition);

                            strList.Sort();
                            strList.Add(McKM.Resources.Strings.NewMark);
                            mainProp.SetValues(strList);

                            return mainProp;
                        }

                    // Name and Info both expose the meta pile's info name as a read-only text.
                    case "Name":
                    case "Info":
                        {
                            String name1 = metaObj.GetInfoName();
                            mainProp = new PilePropertyImpl(this, McKM.Resources.Strings.BOM,
                                name, name, name1);
                            mainProp.SetReadOnly(1);
                            return mainProp;
                        }
                }
            }

            // If none of the properties match the heading then return null.
            return null;
        }

        /// <summary>
        /// Public write entry. It returns false when changes are blocked or the write throws. Casts
        /// such as (double)value or (int)value need exactly that boxed type, so passing another
        /// numeric type throws and yields false.
        /// </summary>
        public bool SetPropertyValue(string propName, object value, ref object extStoredVal)
        {
            if (!CanBeChanged())
            {
                return false;
            }

            bool bResSPV = false;

            try
            {
                bResSPV = _SetPropertyValue(propName, value, ref extStoredVal);

                // The counter advances after every write that did not throw, whether it returned
                // true or false.
                m__iPropSyncVal++;
            }
            catch
            {
                bResSPV = false;
            }

            return bResSPV;
        }

        /// <summary>
        /// Applies a property write and returns whether it was accepted; extStoredVal receives the
        /// value to remember. Most setters propagate unless synchronization is running; view,
        /// display, alignment and note type never propagate. Many cases return true even when the
        /// setter ignored the value.
        /// </summary>
        public bool _SetPropertyValue(string propName, object value, ref object extStoredVal)
        {
            switch (propName)
            {
                case "pe_pos":
                    {
                        // Position writes swap numbers with a pile that already holds the new one.
                        if (!SetPositionNum(Convert.ToInt32(value), true))
                        {
                            return false;
                        }
                        extStoredVal = m_iPosNum;
                        return true;
                    }

                case "prtMainCentralAxes":
                    {
                        bool neVal = Convert.ToBoolean(value);
                        if (m_bMainCentralAxes == neVal)
                        {
                            return true;
                        }

                        if (!TryModify())
                        {
                            return false;
                        }

                        extStoredVal = neVal;
                        m_bMainCentralAxes = neVal;
                        
                        // Turning the axes off moves the note, since the anchor geometry changed.
                        if (!m_bMainCentralAxes) ReattachMarkNote();

                        return true;
                    }

                case "peParCod":
                    {
                        this.SetPileParCode((string)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "peCnEtStd":
                    {
                        this.SetPileConElementStd((string)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "peCnEtDes":
                    {
                        this.SetNewStringValue(ref m_conElementDesignation, (string)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "peCnEtMass":
                    {
                        this.SetPileConElementMass((double)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "peCnEtCt":
                    {
                        this.SetConElementCount((int)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "peCnEtPlatesCt":
                    {
                        this.SetConElementPlatesCount((int)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "peDescr":
                    {
                        if (!SetPileDescription((string)value, !KmProjAdapter.IsSyncPropsNow))
                        {
                            return false;
                        }

                        extStoredVal = value;
                        return true;
                    }

                case "peDesign":
                    {
                        if (!SetPileDesignation((string)value, !KmProjAdapter.IsSyncPropsNow))
                        {
                            return false;
                        }

                        extStoredVal = value;
                        return true;
                    }

                case "peIsShell":
                    {
                        this.SetPileShell((bool)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "peShellStd":
                    {
                        this.SetNewStringValue(ref m_shellStd, (string)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "peShellTs":
                    {
                        this.SetPileShellThikness((double)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "peShell_H":
                    {
                        this.SetPileShell_H((double)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "peShell_h":
                    {
                        this.SetPileShell_h((double)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "peShellMass":
                    {
                        this.SetPileShellMass((double)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "peTip":
                    {
                        this.SetPileTip((string)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "peHead":
                    {
                        this.SetPileHead((string)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "pe_SD":
                    {
                        this.SetStandard((string)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "pe_DTP":
                    {
                        this.SetTypeDim((string)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "pe_M":
                    {
                        this.SetMaterial((string)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "pe_Len":
                    {
                        this.SetLength(Convert.ToDouble(value), !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "pe_name":
                    {
                        this.SetPileType((string)value, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }

                case "pe_View":
                    {
                        ViewType myVType;
                        // The view accepts either the enum value or its localized text.
                        if (value is ViewType) myVType = (ViewType)value;
                        else if (!ViewTypeConvertToEnum(value as string, out myVType))
                        {
                            return false;
                        }

                        // View changes stay local to this instance.
                        this.SetViewType(myVType, false);
                        extStoredVal = value;
                        return true;
                    }

                case "pe_VwDisplay":
                    {
                        TypeDisplay myDisplay;
                        if (value is TypeDisplay) myDisplay = (TypeDisplay)value;
                        else if (!TypeDisplayConvertToEnum(value as string, out myDisplay))
                        {
                            return false;
                        }

                        this.SetTypeDisplay(myDisplay, false);
                        extStoredVal = value;
                        return true;
                    }

                case "pe_AlgType":
                    {
                        AlignmentType altType;
                        // Alignment accepts only its localized text; a non-string value becomes
                        // null and is refused.
                        if (!AlignmentTypeConvertToEnum(value as string, out altType))
                        {
                            return false;
                        }
                        this.SetAligmentType(altType, false);
                        extStoredVal = value;
                        return true;
                    }

                case "pe_noteT":
                    {
                        PileMarkNoteType typeMark = PileMarkNoteType.None;
                        // The note type must arrive as localized text; anything else is refused.
                        if (value is string)
                        {
                            if (!MarkNoteTypeConvertToEnum((string)value, out typeMark))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                        this.SetMarkNoteType(typeMark, false);
                        extStoredVal = value;
                        return true;
                    }

                case "pe_contT":
                    {
                        MarkContentType typeContent;
                        // The conversion result is not checked, so an unknown string selects
                        // Position.
                        if (value is string)
                            this.MarkContentTypeConvertToEnum((string)value, out typeContent);
                        else
                        {
                            return false;
                        }
                        this.SetMarkContentType(typeContent, !KmProjAdapter.IsSyncPropsNow);
                        
                        extStoredVal = value;
                        return true;
                    }

                case "_pileSyncProp":
                    {
                        // Direct assignment without TryModify; the counter is bookkeeping, not
                        // drawing state.
                        int neVal = Convert.ToInt32(value);
                        m__iPropSyncVal = neVal;
                        extStoredVal = neVal;
                        return true;
                    }

                case "pileInSpec":
                    {
                        // The stored value is read back from IncludeInSpecification after the
                        // write.
                        bool neVal = Convert.ToBoolean(value);
                        if (IncludeInSpecification == neVal)
                        {
                            return true;
                        }

                        SetIncludeInSpecification(neVal);
                        extStoredVal = IncludeInSpecification;
                        return true;
                    }

                case "pe_mass":
                    {
                        // Mass can be written only during synchronization; user edits are refused.
                        if (!KmProjAdapter.IsSyncPropsNow)
                        {
                            return false;
                        }

                        double neVal = Convert.ToDouble(value);
                        double oldVal = this.PileMass;

                        if (KmUtil.Equ(neVal, oldVal))
                        {
                            return true;
                        }

                        this.PileMass = neVal;
                        extStoredVal = value;
                        return true;
                    }

                case "peCondType":
                    {
                        TypeConditionalDisplay condType;
                        // The conditional symbol accepts the enum value or its generated name.
                        if (value is TypeConditionalDisplay) condType = (TypeConditionalDisplay)value;
                        else if (!TypeConditionalConvertToEnum(value as string, out condType))
                        {
                            return false;
                        }

                        this.SetConditionalType(condType, !KmProjAdapter.IsSyncPropsNow);
                        extStoredVal = value;
                        return true;
                    }
            }

            // Meta-dependent properties: part position, object type and resistances go to the meta
            // pile.
            KmMetaPile metaObj = MetaPile;
            if (null != metaObj)
            {
                switch (propName)
                {
                    case "prtpos":
                        {
                            String strPropVal = Convert.ToString(value);
                            // NewMark asks KmGenericObjects for a fresh mark; the Color flag makes
                            // OnUpdate refresh the annotation text.
                            if (strPropVal == McKM.Resources.Strings.NewMark)
                            {
                                this.DbEntity.AddChangesFlags((uint)McDbObject.ObjChangesType.Color);
                                TryModify();
                                return KmGenericObjects.SetNewMark(metaObj, this);
                            }

                            // The suffix is removed before the position is looked up.
                            strPropVal = KmMetaObject.RemoveSuffix(metaObj, strPropVal);
                            return SetMetaPilePartPosition(propName, metaObj, strPropVal, ref extStoredVal);
                        }

                    case "objType":
                        // Object type and both resistances belong to the meta pile and are
                        // delegated unchanged.
                        return metaObj._SetPropertyValue(propName, value, ref extStoredVal);
                    case "frostRes":
                        return metaObj._SetPropertyValue(propName, value, ref extStoredVal);
                    case "waterRes":
                        return metaObj._SetPropertyValue(propName, value, ref extStoredVal);
                }
            }

            return false;
        }

        /// <summary>
        /// Applies a part position. For prtpos the text must map to an object type the project
        /// knows; other names get a fixed literal prefix. If another meta pile in the group already
        /// has that position and this type, the instance is rebound to it and true is returned.
        /// Otherwise the current meta pile is renamed and false is returned, leaving extStoredVal
        /// unchanged. Without a host group nothing happens.
        /// </summary>
        private bool SetMetaPilePartPosition(string strPropName, KmMetaPile kmp,
            string strPropVal, ref object extStoredVal)
        {
            KmGroup grp = HostGroup;
            if (null != grp)
            {
                this.TryModify((uint)McDbObject.ObjChangesType.Color);

                if (strPropName == "prtpos")
                {
                    string objTypeID = KmMetaObject.sGetObjTypeIDFromPosString(strPropVal, kmp.Project);
                    if (!kmp.Project.HasObjectTypeByTypeID(objTypeID))
                    {
                        return false;
                    }
                }
                else
                {
                    strPropVal = "Св" + strPropVal;
                }
                // The instance is registered with KmMain before any rebinding.
                KmMain.RegErasedKmObjInst(this);
                KmMetaPile existPileInGrp = grp.GetContainingMetaPileByPositionAndTypeId(strPropVal, ObjTypeID);

                if (null == existPileInGrp)
                {
                    kmp.SetPartPosition(strPropVal);
                }
                else if (KmGenericObjects.BindKmObjectInstance(existPileInGrp, this, true))
                {
                    this.DbEntity.Update();
                    extStoredVal = strPropVal;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Named-value serializer, format 1.0. It writes the main fields, the note and text IDs and
        /// the host ID. Turn angle, axes flag, position number and text point are written only by
        /// the stream format. The text ID is saved from a copy with IsHardRef set; the note and
        /// host IDs are saved as they are.
        /// </summary>
        public override hresult OnMcSerialization(McSerializationInfo info)
        {
            if (null == info) return unchecked((hresult)0x80070057);

            info.Add("Major", 1);
            info.Add("Minor", 0);
            info.Add("paramObjectRef", m_paramObjectRef);
            info.Add("cnEtPlatesCt", m_conElementPlatesCount);
            info.Add("cnEltStd", m_conElementStd);
            info.Add("cnEltMass", m_conElementMass);
            info.Add("cnEltDes", m_conElementDesignation);
            info.Add("tip", m_tip);
            info.Add("head", m_head);
            info.Add("ctEtCount", m_connectElementCount);
            info.Add("isShell", m_isShell);
            info.Add("shellTs", m_shellThikness);
            info.Add("shellStd", m_shellStd);
            info.Add("shell_H", m_shell_H);
            info.Add("shell_h", m_shell_h);
            info.Add("shellMass", m_shellMass);
            info.Add("description", m_description);
            info.Add("designation", m_designation);
            info.Add("pileMass", m_pileMass);
            info.Add("strID", m__strID);
            info.Add("pileName", m_pileName);
            info.Add("typeDim", m_typeDim);
            info.Add("material", m_material);
            info.Add("tfm", m_tfm);
            info.Add("standard", m_standard);
            info.Add("Length", m_Length);

            info.Add("MarkNoteID", m_MarkNoteID);

            // Only the copy gets the hard-reference flag; m_MarkTextID itself is unchanged.
            McObjectId tmpMarkTextID = m_MarkTextID;
            tmpMarkTextID.IsHardRef = true;
            info.Add("MarkTextID", tmpMarkTextID);

            info.Add("iPropSyncVal", m__iPropSyncVal);

            info.Add("IdHostView", m_IdHostView);

            info.Add("typeMarkNote", (int)m_typeMarkNote);
            info.Add("typeMarkContent", (int)m_typeMarkContent);
            info.Add("AlignmentType", (int)m_currentAlignmentType);
            info.Add("currentPileType", (int)m_currentPileType);
            info.Add("CurrentViewType", (int)m_CurrentViewType);
            info.Add("ViewDisplay", (int)m_CurrentViewDisplay);
            info.Add("CrrntTClDisplay", (int)m_CrrntTClDisplay);
            info.Add("baseLine", m_baseLine);
            return hresult.s_Ok;
        }

        /// <summary>
        /// Reads the named format. It returns E_INVALIDARG for null info and refuses any major
        /// value other than 1. Any absent key returns E_FAIL, and fields read before it stay
        /// assigned. Fields this format does not carry keep whatever the loading constructor left.
        /// </summary>
        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            if (null == info) return unchecked((hresult)0x80070057);

            int iMajor;
            if (!info.GetValue("Major", out iMajor)) return unchecked((hresult)0x80004005);

            int iMinor;
            if (!info.GetValue("Minor", out iMinor)) return unchecked((hresult)0x80004005);
            if (iMajor != 1) return unchecked((hresult)0x8004BA10);

            // A loading constructor creates no reference, so one is created here before it is
            // filled.
            if (null == m_paramObjectRef) m_paramObjectRef = new McParametricObjectRef();
            if (!info.GetObject("paramObjectRef", m_paramObjectRef)) return unchecked((hresult)0x80004005);

            if (!info.GetValue("cnEtPlatesCt", out m_conElementPlatesCount)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("cnEltStd", out m_conElementStd)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("cnEltMass", out m_conElementMass)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("cnEltDes", out m_conElementDesignation)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("designation", out m_designation)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("description", out m_description)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("shellMass", out m_shellMass)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("shell_h", out m_shell_h)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("shell_H", out m_shell_H)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("shellStd", out m_shellStd)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("shellTs", out m_shellThikness)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("isShell", out m_isShell)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("ctEtCount", out m_connectElementCount)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("head", out m_head)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("tip", out m_tip)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("pileMass", out m_pileMass)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("strID", out m__strID)) return unchecked((hresult)0x80004005);

            // The OR of MoveCopy with itself is MoveCopy, so this runs only when MoveCopy is the
            // only current command mode; the saved ID string is then replaced by the current ID.
            if ((McObjectManager.CommandMode.MoveCopy | McObjectManager.CommandMode.MoveCopy) == McObjectManager.AllCurrentCommandModes)
            {
                if (!ID.IsNull) m__strID = ID.ToString();
            }

            if (!info.GetValue("pileName", out m_pileName)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("material", out m_material)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("typeDim", out m_typeDim)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("tfm", out m_tfm)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("standard", out m_standard)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("Length", out m_Length)) return unchecked((hresult)0x80004005);

            if (!info.GetValue("MarkNoteID", out m_MarkNoteID)) return unchecked((hresult)0x80004005);
            if (!info.GetValue("MarkTextID", out m_MarkTextID)) return unchecked((hresult)0x80004005);

            if (!info.GetValue("iPropSyncVal", out m__iPropSyncVal)) return unchecked((hresult)0x80004005);

            if (!info.GetValue("IdHostView", out m_IdHostView)) return unchecked((hresult)0x80004005);


            int iVal;

            if (!info.GetValue("CurrentViewType", out iVal)) return unchecked((hresult)0x80004005);
            m_CurrentViewType = (ViewType)iVal;

            if (!info.GetValue("ViewDisplay", out iVal)) return unchecked((hresult)0x80004005);
            m_CurrentViewDisplay = (TypeDisplay)iVal;

            if (!info.GetValue("CrrntTClDisplay", out iVal)) return unchecked((hresult)0x80004005);
            m_CrrntTClDisplay = (TypeConditionalDisplay)iVal;

            if (!info.GetValue("currentPileType", out iVal)) return unchecked((hresult)0x80004005);
            m_currentPileType = (PileType)iVal;

            if (!info.GetValue("AlignmentType", out iVal)) return unchecked((hresult)0x80004005);
            m_currentAlignmentType = (AlignmentType)iVal;

            if (!info.GetValue("typeMarkNote", out iVal)) return unchecked((hresult)0x80004005);
            m_typeMarkNote = (PileMarkNoteType)iVal;

            if (!info.GetValue("typeMarkContent", out iVal)) return unchecked((hresult)0x80004005);
            m_typeMarkContent = (MarkContentType)iVal;

            if (!info.GetObject("baseLine", m_baseLine)) return unchecked((hresult)0x80004005);
            
            return hresult.s_Ok;
        }
        
        /// <summary>
        /// Stream format 2.4. The field order is the contract with read. read accepts minor
        /// versions below 4 and fills the trailing fields (turn angle from 1, axes flag from 2,
        /// position number from 3, text point from 4) with defaults. New fields therefore go at the
        /// end together with a higher minor version.
        /// </summary>
        public override hresult write(McStream S)
        {
            S.PutVersion(2, 4); // Stream major and minor versions

            // The parameter reference writes itself first, and read expects it first.
            m_paramObjectRef.write(S);

            S.PutInt(m_conElementPlatesCount);
            S.PutString(m_conElementStd);
            S.PutDouble(m_conElementMass);
            S.PutString(m_conElementDesignation);
            S.PutString(m_tip);
            S.PutString(m_head);
            S.PutInt(m_connectElementCount);
            S.PutBool(m_isShell);
            S.PutDouble(m_shellThikness);
            S.PutString(m_shellStd);
            S.PutDouble(m_shell_H);
            S.PutDouble(m_shell_h);
            S.PutDouble(m_shellMass);
            S.PutString(m_description);
            S.PutString(m_designation);
            S.PutDouble(m_pileMass);
            S.PutString(m__strID);
            S.PutString(m_pileName);
            S.PutString(m_typeDim);
            S.PutString(m_material);
            S.PutMatrix(m_tfm);
            S.PutString(m_standard);
            S.PutDouble(m_Length);

            S.PutId(m_MarkNoteID);
            S.PutId(m_MarkTextID);

            S.PutInt(m__iPropSyncVal);

            S.PutId(m_IdHostView);

            S.PutInt((int)m_typeMarkNote);
            S.PutInt((int)m_typeMarkContent);
            S.PutInt((int)m_currentAlignmentType);
            S.PutInt((int)m_currentPileType);
            S.PutInt((int)m_CurrentViewType);
            S.PutInt((int)m_CurrentViewDisplay);
            S.PutInt((int)m_CrrntTClDisplay);

            // Fields from here on are read only when the stream's minor version is high enough.
            m_baseLine.write(S);
            S.PutDouble(m_turnAngle);
            S.PutBool(m_bMainCentralAxes);
            S.PutInt(m_iPosNum);
            S.PutPoint(m_markTextPnt_dcs);

            // Closes the version block that PutVersion opened; read checks it with
            // ReadVersionBlockEnd.
            S.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        /// <summary>
        /// Reads the stream format and refuses any major version other than 2. Fields are read in
        /// exactly the order write puts them. A failed read returns E_FAIL, leaving earlier fields
        /// assigned.
        /// </summary>
        public override hresult read(McStream S)
        {
            short siVersion, siSubver;
            if (!S.GetVersion(out siVersion, out siSubver)) return unchecked((hresult)0x8004BA10);
            if (2 != siVersion) return unchecked((hresult)0x8004BA10);

            // As in OnMcDeserialization, a loading constructor leaves the reference null, so one
            // is created before it reads itself.
            if (null == m_paramObjectRef) m_paramObjectRef = new McParametricObjectRef();
            if (unchecked((hresult)0x80004005) == m_paramObjectRef.read(S)) return unchecked((hresult)0x80004005);
            if (!S.GetInt(out m_conElementPlatesCount)) return unchecked((hresult)0x80004005);
            if (!S.GetString(out m_conElementStd)) return unchecked((hresult)0x80004005);
            if (!S.GetDouble(out m_conElementMass)) return unchecked((hresult)0x80004005);
            if (!S.GetString(out m_conElementDesignation)) return unchecked((hresult)0x80004005);
            if (!S.GetString(out m_tip)) return unchecked((hresult)0x80004005);
            if (!S.GetString(out m_head)) return unchecked((hresult)0x80004005);
            if (!S.GetInt(out m_connectElementCount)) return unchecked((hresult)0x80004005);
            if (!S.GetBool(out m_isShell)) return unchecked((hresult)0x80004005);
            if (!S.GetDouble(out m_shellThikness)) return unchecked((hresult)0x80004005);
            if (!S.GetString(out m_shellStd)) return unchecked((hresult)0x80004005);
            if (!S.GetDouble(out m_shell_H)) return unchecked((hresult)0x80004005);
            if (!S.GetDouble(out m_shell_h)) return unchecked((hresult)0x80004005);
            if (!S.GetDouble(out m_shellMass)) return unchecked((hresult)0x80004005);
            if (!S.GetString(out m_description)) return unchecked((hresult)0x80004005);
            if (!S.GetString(out m_designation)) return unchecked((hresult)0x80004005);
            if (!S.GetDouble(out m_pileMass)) return unchecked((hresult)0x80004005);
            if (!S.GetString(out m__strID)) return unchecked((hresult)0x80004005);

            // Same rule as in OnMcDeserialization: under a pure MoveCopy command the saved ID
            // string gives way to the current ID.
            if ((McObjectManager.CommandMode.MoveCopy | McObjectManager.CommandMode.MoveCopy) == McObjectManager.AllCurrentCommandModes)
            {
                if (!ID.IsNull) m__strID = ID.ToString();
            }

            if (!S.GetString(out m_pileName)) return unchecked((hresult)0x80004005);
            if (!S.GetString(out m_typeDim)) return unchecked((hresult)0x80004005);
            if (!S.GetString(out m_material)) return unchecked((hresult)0x80004005);
            if (!S.GetMatrix(ref m_tfm)) return unchecked((hresult)0x80004005);
            if (!S.GetString(out m_standard)) return unchecked((hresult)0x80004005);
            if (!S.GetDouble(out m_Length)) return unchecked((hresult)0x80004005);

            if (!S.GetId(ref m_MarkNoteID)) return unchecked((hresult)0x80004005);
            if (!S.GetId(ref m_MarkTextID)) return unchecked((hresult)0x80004005);

            if (!S.GetInt(out m__iPropSyncVal)) return unchecked((hresult)0x80004005);
            if (!S.GetId(ref m_IdHostView)) return unchecked((hresult)0x80004005);

            int iVal;

            // Defaults are assigned before each enum is read; every read either overwrites its
            // default or ends the method.
            m_typeMarkNote = PileMarkNoteType.None;
            m_typeMarkContent = MarkContentType.Mark;
            m_currentAlignmentType = AlignmentType.Center;
            m_currentPileType = PileType.Reinforced;
            m_CurrentViewType = ViewType.Front;
            m_CurrentViewDisplay = TypeDisplay.Full;
            m_CrrntTClDisplay = TypeConditionalDisplay.type_1;
            if (!S.GetInt(out iVal)) return unchecked((hresult)0x80004005);
            m_typeMarkNote = (PileMarkNoteType)iVal;

            if (!S.GetInt(out iVal)) return unchecked((hresult)0x80004005);
            m_typeMarkContent = (MarkContentType)iVal;

            if (!S.GetInt(out iVal)) return unchecked((hresult)0x80004005);
            m_currentAlignmentType = (AlignmentType)iVal;

            if (!S.GetInt(out iVal)) return unchecked((hresult)0x80004005);
            m_currentPileType = (PileType)iVal;

            if (!S.GetInt(out iVal)) return unchecked((hresult)0x80004005);
            m_CurrentViewType = (ViewType)iVal;

            if (!S.GetInt(out iVal)) return unchecked((hresult)0x80004005);
            m_CurrentViewDisplay = (TypeDisplay)iVal;
            if (!S.GetInt(out iVal)) return unchecked((hresult)0x80004005);
            m_CrrntTClDisplay = (TypeConditionalDisplay)iVal;

            m_baseLine.read(S);

            // Streams before minor version 1 have no turn angle, so the geometry is drawn
            // unrotated.
            m_turnAngle = 0.0;
            if (1 <= siSubver)
                if (!S.GetDouble(out m_turnAngle)) return unchecked((hresult)0x80004005);

            // Before minor version 2 the central axes default to on.
            m_bMainCentralAxes = true;
            if (2 <= siSubver)
                if (!S.GetBool(out m_bMainCentralAxes)) return unchecked((hresult)0x80004005);
            // Before minor version 3 there is no position number, so the pile keeps -1 until
            // something assigns one.
            m_iPosNum = -1;

            if (3 <= siSubver)
                if (!S.GetInt(out m_iPosNum)) return unchecked((hresult)0x80004005);
            
            m_markTextPnt_dcs = Point3d.Origin;
            if (4 <= siSubver)
            {
                if (!S.GetPoint(ref m_markTextPnt_dcs))
                    return unchecked((hresult)0x80004005);
            }
            else
            {
                // Old streams have no stored text point, so it is taken from the text object when
                // that already resolves.
                m_markTextPnt_dcs = GetCurrentPointOnlyTextNote_dcs();
            }

            if (!S.ReadVersionBlockEnd())
                return unchecked((hresult)0x80004005);
            
            return hresult.s_Ok;
        }

        /// <summary>
        /// Tells the platform to use write and read for this entity.
        /// </summary>
        public override bool SupportMcStreamSerialization()
        {
            return true;
        }

        /// <summary>
        /// Properties remembered between insertions. ReadFromRegistry applies them in list order,
        /// and pe_name comes before pe_DTP and pe_M; SetPileType can overwrite those when it
        /// propagates.
        /// </summary>
        public List<string> GetPropertyNamesFromRegistry()
        {
            return new List<string>
            {
                "pe_name",
                "pe_DTP",
                "pe_M",
                "frostRes",
                "waterRes",
                "pe_VwDisplay",
                "prtMainCentralAxes",
                "pe_View",
                "peCondType",
                "pe_AlgType",
                "pe_noteT",
                "pe_contT",
                "peDesign",
                "peDescr",
                "pileInSpec",
                "objType"
            };
        }

        /// <summary>
        /// Fallback value for a registry read. It returns false only for an empty name, or for
        /// objType when no project can be resolved. Any other name returns true, with an empty
        /// value for names not handled here. Several defaults repeat the current value, so a
        /// missing registry entry writes the same value back and the setter does nothing.
        /// </summary>
        public bool GetDefaultPropertyValue(string strPropName, out string strDefPropValue)
        {
            strDefPropValue = string.Empty;

            if (string.IsNullOrEmpty(strPropName)) return false;

            switch (strPropName)
            {
                case "pe_M":
                    {
                        strDefPropValue = m_material;
                        break;
                    }

                case "pe_name":
                    {
                        // GetPileTypeList has a single entry, so this default stays empty and a
                        // missing registry value leaves pe_name unchanged.
                        strDefPropValue = "";
                        List<string> propListType = this.GetPileTypeList();
                        if (propListType.Count <= 1)
                            break;

                        strDefPropValue = propListType[1];
                        break;
                    }

                case "pe_DTP":
                    {
                        strDefPropValue = m_typeDim;
                        break;
                    }

                case "frostRes":
                    {
                        strDefPropValue = "F100";
                        break;
                    }

                case "waterRes":
                    {
                        strDefPropValue = "W2";
                        break;
                    }

                case "pe_VwDisplay":
                    {
                        TypeDisplayConvertToString(m_CurrentViewDisplay, out strDefPropValue);
                        break;
                    }

                case "prtMainCentralAxes":
                    {
                        // The central axes default to off when the registry holds no value, unlike
                        // a new pile, which starts with them on.
                        strDefPropValue = Boolean.FalseString;
                        break;
                    }

                case "pe_View":
                    {
                        ViewTypeConvertToString(m_CurrentViewType, out strDefPropValue);
                        break;
                    }

                case "peCondType":
                    {
                        TypeConditionalConvertToString(m_CrrntTClDisplay, out strDefPropValue);
                        break;
                    }

                case "pe_AlgType":
                    {
                        AlignmentTypeConvertToString(AlignmentType.Center, out strDefPropValue);
                        break;
                    }

                case "pe_noteT":
                    {
                        MarkNoteTypeConvertToString(PileMarkNoteType.OnlyTextNote, out strDefPropValue);
                        break;
                    }

                case "pe_contT":
                    {
                        MarkContentTypeConvertToString(MarkContentType.Position, out strDefPropValue);
                        break;
                    }

                case "peDesign":
                    {
                        strDefPropValue = PileDesignation;
                        break;
                    }

                case "peDescr":
                    {
                        strDefPropValue = PileDescription;
                        break;
                    }

                case "pileInSpec":
                    {
                        strDefPropValue = Boolean.TrueString;
                        break;
                    }

                // objType falls back to the localized name of the plain Pile type.
                case "objType":
                    {
                        KmProject prj = KmProj;
                        if (null == prj) return false;
                        String strObjType = "Pile";
                        strDefPropValue = prj.GetLocalizedObjectTypeByObjTypeID(strObjType, false);
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// Saves the current values of the remembered properties, plus element ID and parameter
        /// codes, under the Pile settings key. Properties that return null or have a null value are
        /// skipped.
        /// </summary>
        public void WriteToRegistry()
        {
            Renlelia.Settings.RegStorage rs = McKM.UI.KmDialogsUtils.GetRegStorage("Pile");
            if (null == rs) return;

            var fldNames = GetPropertyNamesFromRegistry();

            foreach (string preferedPropName in fldNames)
            {
                var prop = this.GetProperty(preferedPropName);
                if (null == prop) continue;

                var propValue = prop.GetValue();
                if (null == propValue) continue;

                rs[preferedPropName] = propValue;
            }

            // The element is saved separately because ReadFromRegistry switches it before applying
            // any property.
            if (null != this.m_paramObjectRef)
            {
                rs["elementID"] = this.m_paramObjectRef.m_ElementID;
                rs["PrmCodes"] = this.m_paramObjectRef.m_ParamCodes;
            }
        }

        /// <summary>
        /// Restores remembered settings. The catalog element is switched first, with propagation,
        /// so the property choice lists and setters work on that element; then each listed property
        /// is applied in order. The stored element ID must be a valid Int64 string, because
        /// Convert.ToInt64 throws otherwise.
        /// </summary>
        public void ReadFromRegistry()
        {
            Renlelia.Settings.RegStorage rs = McKM.UI.KmDialogsUtils.GetRegStorage("Pile");
            if (null == rs) return;

            string elementIDVal = rs.GetStringOrDefault("elementID", string.Empty);
            if (!string.IsNullOrEmpty(elementIDVal))
            {
                var elmntId = Convert.ToInt64(elementIDVal);
                this.SetUid(elmntId, true);
            }

            var fldNames = GetPropertyNamesFromRegistry();

            foreach (string preferedPropName in fldNames)
                this.SetPropFromRegistry(rs, preferedPropName);
        }

        /// <summary>
        /// Applies one remembered property. Names that give no property are skipped; the registry
        /// value, or the default when it is absent, is passed to the property's SetValue. An empty
        /// result changes nothing.
        /// </summary>
        public void SetPropFromRegistry(Renlelia.Settings.RegStorage rs, string strPropName)
        {
            var prop = this.GetProperty(strPropName);
            if (null == prop) return;

            string strDefPropVal;
            this.GetDefaultPropertyValue(strPropName, out strDefPropVal);

            var strVal = rs.GetStringOrDefault(strPropName, strDefPropVal);
            if (string.IsNullOrEmpty(strVal)) return;

            prop.SetValue(strVal);
        }
    }
}
