namespace McKM.Resources
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The strings of Strings.resx: names of the objects, properties and commands, prompts and messages of
    /// steel structures and reinforcement.
    /// </summary>
    public class Strings
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("McKM.Resources.Strings", typeof(Strings).Assembly);
                return resourceMan;
            }
        }

        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AC_ProjectPartition
        {
            get { return ResourceManager.GetString("AC_ProjectPartition", resourceCulture); }
        }

        public static string Activate
        {
            get { return ResourceManager.GetString("Activate", resourceCulture); }
        }

        public static string AddContour
        {
            get { return ResourceManager.GetString("AddContour", resourceCulture); }
        }

        public static string AddHoles
        {
            get { return ResourceManager.GetString("AddHoles", resourceCulture); }
        }

        public static string AdditionalStep
        {
            get { return ResourceManager.GetString("AdditionalStep", resourceCulture); }
        }

        public static string AddNewGroup
        {
            get { return ResourceManager.GetString("AddNewGroup", resourceCulture); }
        }

        public static string AddVertex
        {
            get { return ResourceManager.GetString("AddVertex", resourceCulture); }
        }

        public static string AllDetails
        {
            get { return ResourceManager.GetString("AllDetails", resourceCulture); }
        }

        public static string AlongExternalEdge
        {
            get { return ResourceManager.GetString("AlongExternalEdge", resourceCulture); }
        }

        public static string AlongInternalEdge
        {
            get { return ResourceManager.GetString("AlongInternalEdge", resourceCulture); }
        }

        public static string Amount
        {
            get { return ResourceManager.GetString("Amount", resourceCulture); }
        }

        public static string Analog
        {
            get { return ResourceManager.GetString("Analog", resourceCulture); }
        }

        public static string Anchors
        {
            get { return ResourceManager.GetString("Anchors", resourceCulture); }
        }

        public static string AOMarkAsm
        {
            get { return ResourceManager.GetString("AOMarkAsm", resourceCulture); }
        }

        public static string AOMarkAsmObj
        {
            get { return ResourceManager.GetString("AOMarkAsmObj", resourceCulture); }
        }

        public static string AOTypeMark
        {
            get { return ResourceManager.GetString("AOTypeMark", resourceCulture); }
        }

        public static string ArbitraryContour
        {
            get { return ResourceManager.GetString("ArbitraryContour", resourceCulture); }
        }

        public static string Arc
        {
            get { return ResourceManager.GetString("Arc", resourceCulture); }
        }

        public static string ArcSegment
        {
            get { return ResourceManager.GetString("ArcSegment", resourceCulture); }
        }

        public static string Area
        {
            get { return ResourceManager.GetString("Area", resourceCulture); }
        }

        public static string AsmContentLeader
        {
            get { return ResourceManager.GetString("AsmContentLeader", resourceCulture); }
        }

        public static string AsmOccClsName
        {
            get { return ResourceManager.GetString("AsmOccClsName", resourceCulture); }
        }

        public static string AsmOccSelectObj
        {
            get { return ResourceManager.GetString("AsmOccSelectObj", resourceCulture); }
        }

        public static string AsmOccSrcAsm
        {
            get { return ResourceManager.GetString("AsmOccSrcAsm", resourceCulture); }
        }

        public static string AsmOccTotalMass
        {
            get { return ResourceManager.GetString("AsmOccTotalMass", resourceCulture); }
        }

        public static string AsmPosNumberBusy
        {
            get { return ResourceManager.GetString("AsmPosNumberBusy", resourceCulture); }
        }

        public static string AsmShowMark
        {
            get { return ResourceManager.GetString("AsmShowMark", resourceCulture); }
        }

        public static string AsmSrcViewName
        {
            get { return ResourceManager.GetString("AsmSrcViewName", resourceCulture); }
        }

        public static string AssemblyColor
        {
            get { return ResourceManager.GetString("AssemblyColor", resourceCulture); }
        }

        public static string AssemblyUnits
        {
            get { return ResourceManager.GetString("AssemblyUnits", resourceCulture); }
        }

        public static string AssmMark
        {
            get { return ResourceManager.GetString("AssmMark", resourceCulture); }
        }

        public static string AssocLinkAtEnd
        {
            get { return ResourceManager.GetString("AssocLinkAtEnd", resourceCulture); }
        }

        public static string AssocLinkAtStart
        {
            get { return ResourceManager.GetString("AssocLinkAtStart", resourceCulture); }
        }

        public static string AssocLinkOnAxis
        {
            get { return ResourceManager.GetString("AssocLinkOnAxis", resourceCulture); }
        }

        public static string AttachedElement
        {
            get { return ResourceManager.GetString("AttachedElement", resourceCulture); }
        }

        public static string AttachmentType
        {
            get { return ResourceManager.GetString("AttachmentType", resourceCulture); }
        }

        public static string AutoUpdate
        {
            get { return ResourceManager.GetString("AutoUpdate", resourceCulture); }
        }

        public static string AutoUpdProj
        {
            get { return ResourceManager.GetString("AutoUpdProj", resourceCulture); }
        }

        public static string Axials
        {
            get { return ResourceManager.GetString("Axials", resourceCulture); }
        }

        public static string BarsCount
        {
            get { return ResourceManager.GetString("BarsCount", resourceCulture); }
        }

        public static string BarsView
        {
            get { return ResourceManager.GetString("BarsView", resourceCulture); }
        }

        public static string BaseElement
        {
            get { return ResourceManager.GetString("BaseElement", resourceCulture); }
        }

        public static string Bend
        {
            get { return ResourceManager.GetString("Bend", resourceCulture); }
        }

        public static string BendByX
        {
            get { return ResourceManager.GetString("BendByX", resourceCulture); }
        }

        public static string BendByY
        {
            get { return ResourceManager.GetString("BendByY", resourceCulture); }
        }

        public static string Bolt
        {
            get { return ResourceManager.GetString("Bolt", resourceCulture); }
        }

        public static string BoltedConnection
        {
            get { return ResourceManager.GetString("BoltedConnection", resourceCulture); }
        }

        public static string BOM
        {
            get { return ResourceManager.GetString("BOM", resourceCulture); }
        }

        public static string Borders
        {
            get { return ResourceManager.GetString("Borders", resourceCulture); }
        }

        public static string BottomCenter
        {
            get { return ResourceManager.GetString("BottomCenter", resourceCulture); }
        }

        public static string BottomLine
        {
            get { return ResourceManager.GetString("BottomLine", resourceCulture); }
        }

        public static string ByAxis
        {
            get { return ResourceManager.GetString("ByAxis", resourceCulture); }
        }

        public static string ByElementType
        {
            get { return ResourceManager.GetString("ByElementType", resourceCulture); }
        }

        public static string ByInputPoints
        {
            get { return ResourceManager.GetString("ByInputPoints", resourceCulture); }
        }

        public static string ByMeasurementScale
        {
            get { return ResourceManager.GetString("ByMeasurementScale", resourceCulture); }
        }

        public static string ByObject
        {
            get { return ResourceManager.GetString("ByObject", resourceCulture); }
        }

        public static string ByOSnapPoint
        {
            get { return ResourceManager.GetString("ByOSnapPoint", resourceCulture); }
        }

        public static string BypassByLength
        {
            get { return ResourceManager.GetString("BypassByLength", resourceCulture); }
        }

        public static string BypassLength
        {
            get { return ResourceManager.GetString("BypassLength", resourceCulture); }
        }

        public static string BypassRods
        {
            get { return ResourceManager.GetString("BypassRods", resourceCulture); }
        }

        public static string ByRunningMeters
        {
            get { return ResourceManager.GetString("ByRunningMeters", resourceCulture); }
        }

        public static string BySegments
        {
            get { return ResourceManager.GetString("BySegments", resourceCulture); }
        }

        public static string BySelectedProfiles
        {
            get { return ResourceManager.GetString("BySelectedProfiles", resourceCulture); }
        }

        public static string BySeparatePosition
        {
            get { return ResourceManager.GetString("BySeparatePosition", resourceCulture); }
        }

        public static string BySymbolsScale
        {
            get { return ResourceManager.GetString("BySymbolsScale", resourceCulture); }
        }

        public static string ByTwoPoints
        {
            get { return ResourceManager.GetString("ByTwoPoints", resourceCulture); }
        }

        public static string CalculationParameters
        {
            get { return ResourceManager.GetString("CalculationParameters", resourceCulture); }
        }

        public static string CannotCopyMoveGroup
        {
            get { return ResourceManager.GetString("CannotCopyMoveGroup", resourceCulture); }
        }

        public static string CannotCopyPasteTheAssembly
        {
            get { return ResourceManager.GetString("CannotCopyPasteTheAssembly", resourceCulture); }
        }

        public static string CannotCopyWithoutSrcView
        {
            get { return ResourceManager.GetString("CannotCopyWithoutSrcView", resourceCulture); }
        }

        public static string CannotMoveView
        {
            get { return ResourceManager.GetString("CannotMoveView", resourceCulture); }
        }

        public static string Center
        {
            get { return ResourceManager.GetString("Center", resourceCulture); }
        }

        public static string ChainNote
        {
            get { return ResourceManager.GetString("ChainNote", resourceCulture); }
        }

        public static string ChangeBendingDirection
        {
            get { return ResourceManager.GetString("ChangeBendingDirection", resourceCulture); }
        }

        public static string ChangeLocationFrontView
        {
            get { return ResourceManager.GetString("ChangeLocationFrontView", resourceCulture); }
        }

        public static string ChannelHeight
        {
            get { return ResourceManager.GetString("ChannelHeight", resourceCulture); }
        }

        public static string Class
        {
            get { return ResourceManager.GetString("Class", resourceCulture); }
        }

        public static string Closed
        {
            get { return ResourceManager.GetString("Closed", resourceCulture); }
        }

        public static string ClosedArc
        {
            get { return ResourceManager.GetString("ClosedArc", resourceCulture); }
        }

        public static string CloseTheLoop
        {
            get { return ResourceManager.GetString("CloseTheLoop", resourceCulture); }
        }

        public static string CM_ProjectPartition
        {
            get { return ResourceManager.GetString("CM_ProjectPartition", resourceCulture); }
        }

        public static string Coefficient
        {
            get { return ResourceManager.GetString("Coefficient", resourceCulture); }
        }

        public static string CombNote
        {
            get { return ResourceManager.GetString("CombNote", resourceCulture); }
        }

        public static string CommonDenomination
        {
            get { return ResourceManager.GetString("CommonDenomination", resourceCulture); }
        }

        public static string CommonDesignation
        {
            get { return ResourceManager.GetString("CommonDesignation", resourceCulture); }
        }

        public static string CommonMark
        {
            get { return ResourceManager.GetString("CommonMark", resourceCulture); }
        }

        public static string CommonNote
        {
            get { return ResourceManager.GetString("CommonNote", resourceCulture); }
        }

        public static string Consider
        {
            get { return ResourceManager.GetString("Consider", resourceCulture); }
        }

        public static string Construction
        {
            get { return ResourceManager.GetString("Construction", resourceCulture); }
        }

        public static string ConstructionsColoringReport
        {
            get { return ResourceManager.GetString("ConstructionsColoringReport", resourceCulture); }
        }

        public static string ConstructiveElement
        {
            get { return ResourceManager.GetString("ConstructiveElement", resourceCulture); }
        }

        public static string Contour
        {
            get { return ResourceManager.GetString("Contour", resourceCulture); }
        }

        public static string ContourWithAxis
        {
            get { return ResourceManager.GetString("ContourWithAxis", resourceCulture); }
        }

        public static string CopyingViewCanceled
        {
            get { return ResourceManager.GetString("CopyingViewCanceled", resourceCulture); }
        }

        public static string CopySuffix
        {
            get { return ResourceManager.GetString("CopySuffix", resourceCulture); }
        }

        public static string CreateAssemblyOccurrence
        {
            get { return ResourceManager.GetString("CreateAssemblyOccurrence", resourceCulture); }
        }

        public static string CreateByObject
        {
            get { return ResourceManager.GetString("CreateByObject", resourceCulture); }
        }

        public static string CreateChamfer
        {
            get { return ResourceManager.GetString("CreateChamfer", resourceCulture); }
        }

        public static string CreateCopyJoint
        {
            get { return ResourceManager.GetString("CreateCopyJoint", resourceCulture); }
        }

        public static string CreateJoint_Prompt
        {
            get { return ResourceManager.GetString("CreateJoint_Prompt", resourceCulture); }
        }

        public static string CreateProjection
        {
            get { return ResourceManager.GetString("CreateProjection", resourceCulture); }
        }

        public static string CurrentPlane
        {
            get { return ResourceManager.GetString("CurrentPlane", resourceCulture); }
        }

        public static string Curved
        {
            get { return ResourceManager.GetString("Curved", resourceCulture); }
        }

        public static string Curvilinear
        {
            get { return ResourceManager.GetString("Curvilinear", resourceCulture); }
        }

        public static string Cust_production
        {
            get { return ResourceManager.GetString("Cust_production", resourceCulture); }
        }

        public static string CustomAngle
        {
            get { return ResourceManager.GetString("CustomAngle", resourceCulture); }
        }

        public static string CustomGrid
        {
            get { return ResourceManager.GetString("CustomGrid", resourceCulture); }
        }

        public static string CutCenter
        {
            get { return ResourceManager.GetString("CutCenter", resourceCulture); }
        }

        public static string CutContour
        {
            get { return ResourceManager.GetString("CutContour", resourceCulture); }
        }

        public static string CutFragment
        {
            get { return ResourceManager.GetString("CutFragment", resourceCulture); }
        }

        public static string CvtCompleted
        {
            get { return ResourceManager.GetString("CvtCompleted", resourceCulture); }
        }

        public static string CvtProject
        {
            get { return ResourceManager.GetString("CvtProject", resourceCulture); }
        }

        public static string Cylinder
        {
            get { return ResourceManager.GetString("Cylinder", resourceCulture); }
        }

        public static string DeleteCutting
        {
            get { return ResourceManager.GetString("DeleteCutting", resourceCulture); }
        }

        public static string DeleteCuttings
        {
            get { return ResourceManager.GetString("DeleteCuttings", resourceCulture); }
        }

        public static string Denomination
        {
            get { return ResourceManager.GetString("Denomination", resourceCulture); }
        }

        public static string DescrOfTheObject
        {
            get { return ResourceManager.GetString("DescrOfTheObject", resourceCulture); }
        }

        public static string Designation
        {
            get { return ResourceManager.GetString("Designation", resourceCulture); }
        }

        public static string DesiredNumberBusy
        {
            get { return ResourceManager.GetString("DesiredNumberBusy", resourceCulture); }
        }

        public static string Details
        {
            get { return ResourceManager.GetString("Details", resourceCulture); }
        }

        public static string DetailsList
        {
            get { return ResourceManager.GetString("DetailsList", resourceCulture); }
        }

        public static string Diameter
        {
            get { return ResourceManager.GetString("Diameter", resourceCulture); }
        }

        public static string Diapason
        {
            get { return ResourceManager.GetString("Diapason", resourceCulture); }
        }

        public static string DiapasonsCount
        {
            get { return ResourceManager.GetString("DiapasonsCount", resourceCulture); }
        }

        public static string DifferentValues
        {
            get { return ResourceManager.GetString("DifferentValues", resourceCulture); }
        }

        public static string Dimensions
        {
            get { return ResourceManager.GetString("Dimensions", resourceCulture); }
        }

        public static string DimensionType
        {
            get { return ResourceManager.GetString("DimensionType", resourceCulture); }
        }

        public static string DispatchBarLength
        {
            get { return ResourceManager.GetString("DispatchBarLength", resourceCulture); }
        }

        public static string Displacement
        {
            get { return ResourceManager.GetString("Displacement", resourceCulture); }
        }

        public static string DistFromRibMm
        {
            get { return ResourceManager.GetString("DistFromRibMm", resourceCulture); }
        }

        public static string Distribute
        {
            get { return ResourceManager.GetString("Distribute", resourceCulture); }
        }

        public static string Distribution
        {
            get { return ResourceManager.GetString("Distribution", resourceCulture); }
        }

        public static string DistributionPriority
        {
            get { return ResourceManager.GetString("DistributionPriority", resourceCulture); }
        }

        public static string Down
        {
            get { return ResourceManager.GetString("Down", resourceCulture); }
        }

        public static string DragTheObjectProhibited
        {
            get { return ResourceManager.GetString("DragTheObjectProhibited", resourceCulture); }
        }

        public static string Dual
        {
            get { return ResourceManager.GetString("Dual", resourceCulture); }
        }

        public static string Edit
        {
            get { return ResourceManager.GetString("Edit", resourceCulture); }
        }

        public static string EditingTypes
        {
            get { return ResourceManager.GetString("EditingTypes", resourceCulture); }
        }

        public static string ElementSize
        {
            get { return ResourceManager.GetString("ElementSize", resourceCulture); }
        }

        public static string ElementsSpecification
        {
            get { return ResourceManager.GetString("ElementsSpecification", resourceCulture); }
        }

        public static string ElementsSpecSettings
        {
            get { return ResourceManager.GetString("ElementsSpecSettings", resourceCulture); }
        }

        public static string ElementType
        {
            get { return ResourceManager.GetString("ElementType", resourceCulture); }
        }

        public static string EmbeddedPart
        {
            get { return ResourceManager.GetString("EmbeddedPart", resourceCulture); }
        }

        public static string EmbeddedProduct
        {
            get { return ResourceManager.GetString("EmbeddedProduct", resourceCulture); }
        }

        public static string EmbeddedProducts
        {
            get { return ResourceManager.GetString("EmbeddedProducts", resourceCulture); }
        }

        public static string EndIndent
        {
            get { return ResourceManager.GetString("EndIndent", resourceCulture); }
        }

        public static string Error_AtLeastOneProjectionMustBeSelected
        {
            get { return ResourceManager.GetString("Error_AtLeastOneProjectionMustBeSelected", resourceCulture); }
        }

        public static string Error_SheetIsNotSelected
        {
            get { return ResourceManager.GetString("Error_SheetIsNotSelected", resourceCulture); }
        }

        public static string Error_ViewCubeIsNotSelected
        {
            get { return ResourceManager.GetString("Error_ViewCubeIsNotSelected", resourceCulture); }
        }

        public static string ErrorsInProj
        {
            get { return ResourceManager.GetString("ErrorsInProj", resourceCulture); }
        }

        public static string ExternalDiameter
        {
            get { return ResourceManager.GetString("ExternalDiameter", resourceCulture); }
        }

        public static string FacadeGridClsName
        {
            get { return ResourceManager.GetString("FacadeGridClsName", resourceCulture); }
        }

        public static string FacadeOpeningClsName
        {
            get { return ResourceManager.GetString("FacadeOpeningClsName", resourceCulture); }
        }

        public static string FacadeRegionClsName
        {
            get { return ResourceManager.GetString("FacadeRegionClsName", resourceCulture); }
        }

        public static string FastenersReport
        {
            get { return ResourceManager.GetString("FastenersReport", resourceCulture); }
        }

        public static string FasteningDetails
        {
            get { return ResourceManager.GetString("FasteningDetails", resourceCulture); }
        }

        public static string FenceAngle
        {
            get { return ResourceManager.GetString("FenceAngle", resourceCulture); }
        }

        public static string FenceAngleOfUnequal
        {
            get { return ResourceManager.GetString("FenceAngleOfUnequal", resourceCulture); }
        }

        public static string FenceBoardElement
        {
            get { return ResourceManager.GetString("FenceBoardElement", resourceCulture); }
        }

        public static string FenceChannel
        {
            get { return ResourceManager.GetString("FenceChannel", resourceCulture); }
        }

        public static string FenceClsName
        {
            get { return ResourceManager.GetString("FenceClsName", resourceCulture); }
        }

        public static string FenceCount
        {
            get { return ResourceManager.GetString("FenceCount", resourceCulture); }
        }

        public static string FenceCount_l2
        {
            get { return ResourceManager.GetString("FenceCount_l2", resourceCulture); }
        }

        public static string FenceDragAnObject
        {
            get { return ResourceManager.GetString("FenceDragAnObject", resourceCulture); }
        }

        public static string FenceDrawingMethod
        {
            get { return ResourceManager.GetString("FenceDrawingMethod", resourceCulture); }
        }

        public static string FenceHandRail
        {
            get { return ResourceManager.GetString("FenceHandRail", resourceCulture); }
        }

        public static string FenceHeight_H
        {
            get { return ResourceManager.GetString("FenceHeight_H", resourceCulture); }
        }

        public static string FenceHeight_h1
        {
            get { return ResourceManager.GetString("FenceHeight_h1", resourceCulture); }
        }

        public static string FenceIntermediateElement
        {
            get { return ResourceManager.GetString("FenceIntermediateElement", resourceCulture); }
        }

        public static string FenceLengthInSpec
        {
            get { return ResourceManager.GetString("FenceLengthInSpec", resourceCulture); }
        }

        public static string FenceMarking
        {
            get { return ResourceManager.GetString("FenceMarking", resourceCulture); }
        }

        public static string FencePipeRectangular
        {
            get { return ResourceManager.GetString("FencePipeRectangular", resourceCulture); }
        }

        public static string FencePipeRound
        {
            get { return ResourceManager.GetString("FencePipeRound", resourceCulture); }
        }

        public static string FencePipeSquare
        {
            get { return ResourceManager.GetString("FencePipeSquare", resourceCulture); }
        }

        public static string FenceStand
        {
            get { return ResourceManager.GetString("FenceStand", resourceCulture); }
        }

        public static string FenceStandType
        {
            get { return ResourceManager.GetString("FenceStandType", resourceCulture); }
        }

        public static string FenceType
        {
            get { return ResourceManager.GetString("FenceType", resourceCulture); }
        }

        public static string FenceView
        {
            get { return ResourceManager.GetString("FenceView", resourceCulture); }
        }

        public static string FenceViewFront
        {
            get { return ResourceManager.GetString("FenceViewFront", resourceCulture); }
        }

        public static string FenceViewSide
        {
            get { return ResourceManager.GetString("FenceViewSide", resourceCulture); }
        }

        public static string FenceViewTop
        {
            get { return ResourceManager.GetString("FenceViewTop", resourceCulture); }
        }

        public static string FenceWidth
        {
            get { return ResourceManager.GetString("FenceWidth", resourceCulture); }
        }

        public static string FenceWidth_l1
        {
            get { return ResourceManager.GetString("FenceWidth_l1", resourceCulture); }
        }

        public static string FenceWidth_l3
        {
            get { return ResourceManager.GetString("FenceWidth_l3", resourceCulture); }
        }

        public static string Fill
        {
            get { return ResourceManager.GetString("Fill", resourceCulture); }
        }

        public static string FiniteBars
        {
            get { return ResourceManager.GetString("FiniteBars", resourceCulture); }
        }

        public static string Formation
        {
            get { return ResourceManager.GetString("Formation", resourceCulture); }
        }

        public static string FormworkBorder
        {
            get { return ResourceManager.GetString("FormworkBorder", resourceCulture); }
        }

        public static string FractionSize
        {
            get { return ResourceManager.GetString("FractionSize", resourceCulture); }
        }

        public static string Freely
        {
            get { return ResourceManager.GetString("Freely", resourceCulture); }
        }

        public static string FromCenter
        {
            get { return ResourceManager.GetString("FromCenter", resourceCulture); }
        }

        public static string FromObject
        {
            get { return ResourceManager.GetString("FromObject", resourceCulture); }
        }

        public static string Full
        {
            get { return ResourceManager.GetString("Full", resourceCulture); }
        }

        public static string FullView
        {
            get { return ResourceManager.GetString("FullView", resourceCulture); }
        }

        public static string Geometry
        {
            get { return ResourceManager.GetString("Geometry", resourceCulture); }
        }

        public static string GetLengthFromObject
        {
            get { return ResourceManager.GetString("GetLengthFromObject", resourceCulture); }
        }

        public static string Gradient
        {
            get { return ResourceManager.GetString("Gradient", resourceCulture); }
        }

        public static string GridDimTypeProp
        {
            get { return ResourceManager.GetString("GridDimTypeProp", resourceCulture); }
        }

        public static string GridLength
        {
            get { return ResourceManager.GetString("GridLength", resourceCulture); }
        }

        public static string Grids
        {
            get { return ResourceManager.GetString("Grids", resourceCulture); }
        }

        public static string GridStandard
        {
            get { return ResourceManager.GetString("GridStandard", resourceCulture); }
        }

        public static string GridStdProp
        {
            get { return ResourceManager.GetString("GridStdProp", resourceCulture); }
        }

        public static string GridType
        {
            get { return ResourceManager.GetString("GridType", resourceCulture); }
        }

        public static string GridWidth
        {
            get { return ResourceManager.GetString("GridWidth", resourceCulture); }
        }

        public static string GroupSpecification
        {
            get { return ResourceManager.GetString("GroupSpecification", resourceCulture); }
        }

        public static string GroupSpecificationForm8
        {
            get { return ResourceManager.GetString("GroupSpecificationForm8", resourceCulture); }
        }

        public static string Hatch
        {
            get { return ResourceManager.GetString("Hatch", resourceCulture); }
        }

        public static string HatchSettings
        {
            get { return ResourceManager.GetString("HatchSettings", resourceCulture); }
        }

        public static string HeadHeight
        {
            get { return ResourceManager.GetString("HeadHeight", resourceCulture); }
        }

        public static string Help
        {
            get { return ResourceManager.GetString("Help", resourceCulture); }
        }

        public static string Hemispherical
        {
            get { return ResourceManager.GetString("Hemispherical", resourceCulture); }
        }

        public static string HideCutGrps
        {
            get { return ResourceManager.GetString("HideCutGrps", resourceCulture); }
        }

        public static string HighStrengthBolts
        {
            get { return ResourceManager.GetString("HighStrengthBolts", resourceCulture); }
        }

        public static string HoleDiameter
        {
            get { return ResourceManager.GetString("HoleDiameter", resourceCulture); }
        }

        public static string HoleGap
        {
            get { return ResourceManager.GetString("HoleGap", resourceCulture); }
        }

        public static string Holes
        {
            get { return ResourceManager.GetString("Holes", resourceCulture); }
        }

        public static string HorizontalClearance
        {
            get { return ResourceManager.GetString("HorizontalClearance", resourceCulture); }
        }

        public static string Inclined
        {
            get { return ResourceManager.GetString("Inclined", resourceCulture); }
        }

        public static string InclInSpecCommandOptions
        {
            get { return ResourceManager.GetString("InclInSpecCommandOptions", resourceCulture); }
        }

        public static string InclInSpecCommandPrompt
        {
            get { return ResourceManager.GetString("InclInSpecCommandPrompt", resourceCulture); }
        }

        public static string IncludeInSpecification
        {
            get { return ResourceManager.GetString("IncludeInSpecification", resourceCulture); }
        }

        public static string IncludeInStatement
        {
            get { return ResourceManager.GetString("IncludeInStatement", resourceCulture); }
        }

        public static string InputOption_SelectPane_Normal
        {
            get { return ResourceManager.GetString("InputOption_SelectPane_Normal", resourceCulture); }
        }

        public static string InputOption_SelectPane_ThreePoints
        {
            get { return ResourceManager.GetString("InputOption_SelectPane_ThreePoints", resourceCulture); }
        }

        public static string InputOption_SelectPlane_PlanarFace
        {
            get { return ResourceManager.GetString("InputOption_SelectPlane_PlanarFace", resourceCulture); }
        }

        public static string iNternalPoint
        {
            get { return ResourceManager.GetString("iNternalPoint", resourceCulture); }
        }

        public static string JMCircle
        {
            get { return ResourceManager.GetString("JMCircle", resourceCulture); }
        }

        public static string JMCreateJointMarker
        {
            get { return ResourceManager.GetString("JMCreateJointMarker", resourceCulture); }
        }

        public static string JMJointCount
        {
            get { return ResourceManager.GetString("JMJointCount", resourceCulture); }
        }

        public static string JMJointLeader
        {
            get { return ResourceManager.GetString("JMJointLeader", resourceCulture); }
        }

        public static string JMMarkerSize
        {
            get { return ResourceManager.GetString("JMMarkerSize", resourceCulture); }
        }

        public static string JMMarkerType
        {
            get { return ResourceManager.GetString("JMMarkerType", resourceCulture); }
        }

        public static string JMRhomb
        {
            get { return ResourceManager.GetString("JMRhomb", resourceCulture); }
        }

        public static string JMSpecifyLocationMarker
        {
            get { return ResourceManager.GetString("JMSpecifyLocationMarker", resourceCulture); }
        }

        public static string JMSquare
        {
            get { return ResourceManager.GetString("JMSquare", resourceCulture); }
        }

        public static string JMTextSize
        {
            get { return ResourceManager.GetString("JMTextSize", resourceCulture); }
        }

        public static string JMViewName
        {
            get { return ResourceManager.GetString("JMViewName", resourceCulture); }
        }

        public static string JoinContour
        {
            get { return ResourceManager.GetString("JoinContour", resourceCulture); }
        }

        public static string Joint3d_Configuration_MessageFormat
        {
            get { return ResourceManager.GetString("Joint3d_Configuration_MessageFormat", resourceCulture); }
        }

        public static string Joint3d_CreateNewJoint_Cmd
        {
            get { return ResourceManager.GetString("Joint3d_CreateNewJoint_Cmd", resourceCulture); }
        }

        public static string Joint3d_NJointsFound
        {
            get { return ResourceManager.GetString("Joint3d_NJointsFound", resourceCulture); }
        }

        public static string Joint3d_SelectJoint_Prompt
        {
            get { return ResourceManager.GetString("Joint3d_SelectJoint_Prompt", resourceCulture); }
        }

        public static string Joint3d_SpecifyLocation_Prompt
        {
            get { return ResourceManager.GetString("Joint3d_SpecifyLocation_Prompt", resourceCulture); }
        }

        public static string Joint3dClsName
        {
            get { return ResourceManager.GetString("Joint3dClsName", resourceCulture); }
        }

        public static string Joint3dLocation
        {
            get { return ResourceManager.GetString("Joint3dLocation", resourceCulture); }
        }

        public static string Joint3dLocation_AxesIntersection
        {
            get { return ResourceManager.GetString("Joint3dLocation_AxesIntersection", resourceCulture); }
        }

        public static string Joint3dLocation_FirstProfileEnd
        {
            get { return ResourceManager.GetString("Joint3dLocation_FirstProfileEnd", resourceCulture); }
        }

        public static string Joint3dLocation_FirstProfileStart
        {
            get { return ResourceManager.GetString("Joint3dLocation_FirstProfileStart", resourceCulture); }
        }

        public static string JointBoundaryType
        {
            get { return ResourceManager.GetString("JointBoundaryType", resourceCulture); }
        }

        public static string JointCategory
        {
            get { return ResourceManager.GetString("JointCategory", resourceCulture); }
        }

        public static string JointClsLocalName
        {
            get { return ResourceManager.GetString("JointClsLocalName", resourceCulture); }
        }

        public static string JointDesignation
        {
            get { return ResourceManager.GetString("JointDesignation", resourceCulture); }
        }

        public static string JointMarkerClsName
        {
            get { return ResourceManager.GetString("JointMarkerClsName", resourceCulture); }
        }

        public static string JointName
        {
            get { return ResourceManager.GetString("JointName", resourceCulture); }
        }

        public static string Km3dViewCube
        {
            get { return ResourceManager.GetString("Km3dViewCube", resourceCulture); }
        }

        public static string KM_Object
        {
            get { return ResourceManager.GetString("KM_Object", resourceCulture); }
        }

        public static string KMD_ProjectPartition
        {
            get { return ResourceManager.GetString("KMD_ProjectPartition", resourceCulture); }
        }

        public static string KmElementClsName
        {
            get { return ResourceManager.GetString("KmElementClsName", resourceCulture); }
        }

        public static string KmLeaderPos
        {
            get { return ResourceManager.GetString("KmLeaderPos", resourceCulture); }
        }

        public static string KmNotLicensed
        {
            get { return ResourceManager.GetString("KmNotLicensed", resourceCulture); }
        }

        public static string KmThreadedFasteningName
        {
            get { return ResourceManager.GetString("KmThreadedFasteningName", resourceCulture); }
        }

        public static string LargerFlangeWidth
        {
            get { return ResourceManager.GetString("LargerFlangeWidth", resourceCulture); }
        }

        public static string Layout
        {
            get { return ResourceManager.GetString("Layout", resourceCulture); }
        }

        public static string LeftBottom
        {
            get { return ResourceManager.GetString("LeftBottom", resourceCulture); }
        }

        public static string LeftCenter
        {
            get { return ResourceManager.GetString("LeftCenter", resourceCulture); }
        }

        public static string LeftTop
        {
            get { return ResourceManager.GetString("LeftTop", resourceCulture); }
        }

        public static string Length
        {
            get { return ResourceManager.GetString("Length", resourceCulture); }
        }

        public static string LengthCoefficient
        {
            get { return ResourceManager.GetString("LengthCoefficient", resourceCulture); }
        }

        public static string LengthOfCutting
        {
            get { return ResourceManager.GetString("LengthOfCutting", resourceCulture); }
        }

        public static string Line
        {
            get { return ResourceManager.GetString("Line", resourceCulture); }
        }

        public static string Linear
        {
            get { return ResourceManager.GetString("Linear", resourceCulture); }
        }

        public static string LinearConstructionNote
        {
            get { return ResourceManager.GetString("LinearConstructionNote", resourceCulture); }
        }

        public static string LineSegment
        {
            get { return ResourceManager.GetString("LineSegment", resourceCulture); }
        }

        public static string LinesOfInvisibleContour
        {
            get { return ResourceManager.GetString("LinesOfInvisibleContour", resourceCulture); }
        }

        public static string ListOfSteel
        {
            get { return ResourceManager.GetString("ListOfSteel", resourceCulture); }
        }

        public static string LngOfTheRod
        {
            get { return ResourceManager.GetString("LngOfTheRod", resourceCulture); }
        }

        public static string Location
        {
            get { return ResourceManager.GetString("Location", resourceCulture); }
        }

        public static string LongitudinalDistrib
        {
            get { return ResourceManager.GetString("LongitudinalDistrib", resourceCulture); }
        }

        public static string LongitudinalOnTop
        {
            get { return ResourceManager.GetString("LongitudinalOnTop", resourceCulture); }
        }

        public static string LowerHeight
        {
            get { return ResourceManager.GetString("LowerHeight", resourceCulture); }
        }

        public static string MainCentralAxes
        {
            get { return ResourceManager.GetString("MainCentralAxes", resourceCulture); }
        }

        public static string MakeFilletAtPlate
        {
            get { return ResourceManager.GetString("MakeFilletAtPlate", resourceCulture); }
        }

        public static string Margin
        {
            get { return ResourceManager.GetString("Margin", resourceCulture); }
        }

        public static string Mark
        {
            get { return ResourceManager.GetString("Mark", resourceCulture); }
        }

        public static string MarkContent
        {
            get { return ResourceManager.GetString("MarkContent", resourceCulture); }
        }

        public static string MarkContentType_from_settings
        {
            get { return ResourceManager.GetString("MarkContentType_from_settings", resourceCulture); }
        }

        public static string MarkDesignation
        {
            get { return ResourceManager.GetString("MarkDesignation", resourceCulture); }
        }

        public static string Marking
        {
            get { return ResourceManager.GetString("Marking", resourceCulture); }
        }

        public static string MarkKM
        {
            get { return ResourceManager.GetString("MarkKM", resourceCulture); }
        }

        public static string MarkOrPosition
        {
            get { return ResourceManager.GetString("MarkOrPosition", resourceCulture); }
        }

        public static string Mass
        {
            get { return ResourceManager.GetString("Mass", resourceCulture); }
        }

        public static string Material
        {
            get { return ResourceManager.GetString("Material", resourceCulture); }
        }

        public static string MaterialDensity
        {
            get { return ResourceManager.GetString("MaterialDensity", resourceCulture); }
        }

        public static string Materials
        {
            get { return ResourceManager.GetString("Materials", resourceCulture); }
        }

        public static string MaterialStandard
        {
            get { return ResourceManager.GetString("MaterialStandard", resourceCulture); }
        }

        public static string MeasurementScale
        {
            get { return ResourceManager.GetString("MeasurementScale", resourceCulture); }
        }

        public static string Misc
        {
            get { return ResourceManager.GetString("Misc", resourceCulture); }
        }

        public static string MoveDown
        {
            get { return ResourceManager.GetString("MoveDown", resourceCulture); }
        }

        public static string MovePointSame
        {
            get { return ResourceManager.GetString("MovePointSame", resourceCulture); }
        }

        public static string MoveUp
        {
            get { return ResourceManager.GetString("MoveUp", resourceCulture); }
        }

        public static string Name
        {
            get { return ResourceManager.GetString("Name", resourceCulture); }
        }

        public static string NameFormatDigit
        {
            get { return ResourceManager.GetString("NameFormatDigit", resourceCulture); }
        }

        public static string NameFormatLetter
        {
            get { return ResourceManager.GetString("NameFormatLetter", resourceCulture); }
        }

        public static string NameFormatNoFormat
        {
            get { return ResourceManager.GetString("NameFormatNoFormat", resourceCulture); }
        }

        public static string NameSrcAsm
        {
            get { return ResourceManager.GetString("NameSrcAsm", resourceCulture); }
        }

        public static string NameTypeAuto
        {
            get { return ResourceManager.GetString("NameTypeAuto", resourceCulture); }
        }

        public static string NameTypeUserName
        {
            get { return ResourceManager.GetString("NameTypeUserName", resourceCulture); }
        }

        public static string NameTypeViewCube
        {
            get { return ResourceManager.GetString("NameTypeViewCube", resourceCulture); }
        }

        public static string NeedObjectForSel
        {
            get { return ResourceManager.GetString("NeedObjectForSel", resourceCulture); }
        }

        public static string NeedSpecifyBasePoint
        {
            get { return ResourceManager.GetString("NeedSpecifyBasePoint", resourceCulture); }
        }

        public static string NewMark
        {
            get { return ResourceManager.GetString("NewMark", resourceCulture); }
        }

        public static string NewPlane
        {
            get { return ResourceManager.GetString("NewPlane", resourceCulture); }
        }

        public static string NewSubType
        {
            get { return ResourceManager.GetString("NewSubType", resourceCulture); }
        }

        public static string No
        {
            get { return ResourceManager.GetString("No", resourceCulture); }
        }

        public static string None
        {
            get { return ResourceManager.GetString("None", resourceCulture); }
        }

        public static string NoRequiredDataInDB
        {
            get { return ResourceManager.GetString("NoRequiredDataInDB", resourceCulture); }
        }

        public static string NoteType
        {
            get { return ResourceManager.GetString("NoteType", resourceCulture); }
        }

        public static string NotFoundSuitableView
        {
            get { return ResourceManager.GetString("NotFoundSuitableView", resourceCulture); }
        }

        public static string NotFoundView
        {
            get { return ResourceManager.GetString("NotFoundView", resourceCulture); }
        }

        public static string NotSymmetrical
        {
            get { return ResourceManager.GetString("NotSymmetrical", resourceCulture); }
        }

        public static string NumberOfNutsBelow
        {
            get { return ResourceManager.GetString("NumberOfNutsBelow", resourceCulture); }
        }

        public static string NumberOfNutsOnTop
        {
            get { return ResourceManager.GetString("NumberOfNutsOnTop", resourceCulture); }
        }

        public static string NumberOfWashersAtTheBoltHead
        {
            get { return ResourceManager.GetString("NumberOfWashersAtTheBoltHead", resourceCulture); }
        }

        public static string NumberOfWashersBeforeNut
        {
            get { return ResourceManager.GetString("NumberOfWashersBeforeNut", resourceCulture); }
        }

        public static string NumOfObjsMoved
        {
            get { return ResourceManager.GetString("NumOfObjsMoved", resourceCulture); }
        }

        public static string Nut
        {
            get { return ResourceManager.GetString("Nut", resourceCulture); }
        }

        public static string ObjAxisRotationProp
        {
            get { return ResourceManager.GetString("ObjAxisRotationProp", resourceCulture); }
        }

        public static string ObjectData
        {
            get { return ResourceManager.GetString("ObjectData", resourceCulture); }
        }

        public static string ObjectDesignation
        {
            get { return ResourceManager.GetString("ObjectDesignation", resourceCulture); }
        }

        public static string ObjectNotFoundInDB
        {
            get { return ResourceManager.GetString("ObjectNotFoundInDB", resourceCulture); }
        }

        public static string ObjectsMovingFailed
        {
            get { return ResourceManager.GetString("ObjectsMovingFailed", resourceCulture); }
        }

        public static string ObjectType
        {
            get { return ResourceManager.GetString("ObjectType", resourceCulture); }
        }

        public static string ObjectWithoutName
        {
            get { return ResourceManager.GetString("ObjectWithoutName", resourceCulture); }
        }

        public static string ObjInstClsName
        {
            get { return ResourceManager.GetString("ObjInstClsName", resourceCulture); }
        }

        public static string ObjPresentType_Exact
        {
            get { return ResourceManager.GetString("ObjPresentType_Exact", resourceCulture); }
        }

        public static string ObjPresentType_Schematic
        {
            get { return ResourceManager.GetString("ObjPresentType_Schematic", resourceCulture); }
        }

        public static string ObjPresentType_Simple
        {
            get { return ResourceManager.GetString("ObjPresentType_Simple", resourceCulture); }
        }

        public static string ObjPropCount
        {
            get { return ResourceManager.GetString("ObjPropCount", resourceCulture); }
        }

        public static string ObjPropLenInBOM
        {
            get { return ResourceManager.GetString("ObjPropLenInBOM", resourceCulture); }
        }

        public static string ObjPropPartDesignation
        {
            get { return ResourceManager.GetString("ObjPropPartDesignation", resourceCulture); }
        }

        public static string ObjPropPartMass
        {
            get { return ResourceManager.GetString("ObjPropPartMass", resourceCulture); }
        }

        public static string ObjPropPartNumber
        {
            get { return ResourceManager.GetString("ObjPropPartNumber", resourceCulture); }
        }

        public static string ObjPropPartPosition
        {
            get { return ResourceManager.GetString("ObjPropPartPosition", resourceCulture); }
        }

        public static string Offset
        {
            get { return ResourceManager.GetString("Offset", resourceCulture); }
        }

        public static string OffsetCuttingPlane
        {
            get { return ResourceManager.GetString("OffsetCuttingPlane", resourceCulture); }
        }

        public static string OffsetEndPoint
        {
            get { return ResourceManager.GetString("OffsetEndPoint", resourceCulture); }
        }

        public static string OffsetStartPoint
        {
            get { return ResourceManager.GetString("OffsetStartPoint", resourceCulture); }
        }

        public static string Offsetting
        {
            get { return ResourceManager.GetString("Offsetting", resourceCulture); }
        }

        public static string OnCenter
        {
            get { return ResourceManager.GetString("OnCenter", resourceCulture); }
        }

        public static string OnePoint
        {
            get { return ResourceManager.GetString("OnePoint", resourceCulture); }
        }

        public static string OnePoint_Option
        {
            get { return ResourceManager.GetString("OnePoint_Option", resourceCulture); }
        }

        public static string OneProfile
        {
            get { return ResourceManager.GetString("OneProfile", resourceCulture); }
        }

        public static string Opened
        {
            get { return ResourceManager.GetString("Opened", resourceCulture); }
        }

        public static string Options
        {
            get { return ResourceManager.GetString("Options", resourceCulture); }
        }

        public static string otName_Beam
        {
            get { return ResourceManager.GetString("otName_Beam", resourceCulture); }
        }

        public static string otName_Column
        {
            get { return ResourceManager.GetString("otName_Column", resourceCulture); }
        }

        public static string otName_Farm
        {
            get { return ResourceManager.GetString("otName_Farm", resourceCulture); }
        }

        public static string otName_Girder
        {
            get { return ResourceManager.GetString("otName_Girder", resourceCulture); }
        }

        public static string otName_Girt
        {
            get { return ResourceManager.GetString("otName_Girt", resourceCulture); }
        }

        public static string otName_HalfTimbering
        {
            get { return ResourceManager.GetString("otName_HalfTimbering", resourceCulture); }
        }

        public static string otName_Link
        {
            get { return ResourceManager.GetString("otName_Link", resourceCulture); }
        }

        public static string otName_Plates
        {
            get { return ResourceManager.GetString("otName_Plates", resourceCulture); }
        }

        public static string Outline
        {
            get { return ResourceManager.GetString("Outline", resourceCulture); }
        }

        public static string OvalHoles
        {
            get { return ResourceManager.GetString("OvalHoles", resourceCulture); }
        }

        public static string OvalLength
        {
            get { return ResourceManager.GetString("OvalLength", resourceCulture); }
        }

        public static string OvalRotationAngle
        {
            get { return ResourceManager.GetString("OvalRotationAngle", resourceCulture); }
        }

        public static string Overridden
        {
            get { return ResourceManager.GetString("Overridden", resourceCulture); }
        }

        public static string PackThickness
        {
            get { return ResourceManager.GetString("PackThickness", resourceCulture); }
        }

        public static string Parameters
        {
            get { return ResourceManager.GetString("Parameters", resourceCulture); }
        }

        public static string ParametricAngleClsName
        {
            get { return ResourceManager.GetString("ParametricAngleClsName", resourceCulture); }
        }

        public static string ParametricObjectClsName
        {
            get { return ResourceManager.GetString("ParametricObjectClsName", resourceCulture); }
        }

        public static string ParametricProfileClsName
        {
            get { return ResourceManager.GetString("ParametricProfileClsName", resourceCulture); }
        }

        public static string PartsPackage
        {
            get { return ResourceManager.GetString("PartsPackage", resourceCulture); }
        }

        public static string PermanentBolts
        {
            get { return ResourceManager.GetString("PermanentBolts", resourceCulture); }
        }

        public static string Perpendicular
        {
            get { return ResourceManager.GetString("Perpendicular", resourceCulture); }
        }

        public static string Perpendicularly
        {
            get { return ResourceManager.GetString("Perpendicularly", resourceCulture); }
        }

        public static string PileAlignmentType
        {
            get { return ResourceManager.GetString("PileAlignmentType", resourceCulture); }
        }

        public static string PileBottom
        {
            get { return ResourceManager.GetString("PileBottom", resourceCulture); }
        }

        public static string PileCenter
        {
            get { return ResourceManager.GetString("PileCenter", resourceCulture); }
        }

        public static string PileClsName
        {
            get { return ResourceManager.GetString("PileClsName", resourceCulture); }
        }

        public static string PileConditional
        {
            get { return ResourceManager.GetString("PileConditional", resourceCulture); }
        }

        public static string PileConditionalType
        {
            get { return ResourceManager.GetString("PileConditionalType", resourceCulture); }
        }

        public static string PileConElemCount
        {
            get { return ResourceManager.GetString("PileConElemCount", resourceCulture); }
        }

        public static string PileConElemPlatesCount
        {
            get { return ResourceManager.GetString("PileConElemPlatesCount", resourceCulture); }
        }

        public static string PileDes
        {
            get { return ResourceManager.GetString("PileDes", resourceCulture); }
        }

        public static string PileDescription
        {
            get { return ResourceManager.GetString("PileDescription", resourceCulture); }
        }

        public static string PileDesignation
        {
            get { return ResourceManager.GetString("PileDesignation", resourceCulture); }
        }

        public static string PileElemCount
        {
            get { return ResourceManager.GetString("PileElemCount", resourceCulture); }
        }

        public static string PileFrostRes
        {
            get { return ResourceManager.GetString("PileFrostRes", resourceCulture); }
        }

        public static string PileFull
        {
            get { return ResourceManager.GetString("PileFull", resourceCulture); }
        }

        public static string PileHead
        {
            get { return ResourceManager.GetString("PileHead", resourceCulture); }
        }

        public static string PileLeft
        {
            get { return ResourceManager.GetString("PileLeft", resourceCulture); }
        }

        public static string PileLength
        {
            get { return ResourceManager.GetString("PileLength", resourceCulture); }
        }

        public static string PileMainCentralAxes
        {
            get { return ResourceManager.GetString("PileMainCentralAxes", resourceCulture); }
        }

        public static string PileMark
        {
            get { return ResourceManager.GetString("PileMark", resourceCulture); }
        }

        public static string PileMarkNotePropsName
        {
            get { return ResourceManager.GetString("PileMarkNotePropsName", resourceCulture); }
        }

        public static string PileMaterial
        {
            get { return ResourceManager.GetString("PileMaterial", resourceCulture); }
        }

        public static string PileMoving
        {
            get { return ResourceManager.GetString("PileMoving", resourceCulture); }
        }

        public static string PileName
        {
            get { return ResourceManager.GetString("PileName", resourceCulture); }
        }

        public static string PileNameProps
        {
            get { return ResourceManager.GetString("PileNameProps", resourceCulture); }
        }

        public static string PileNoNote
        {
            get { return ResourceManager.GetString("PileNoNote", resourceCulture); }
        }

        public static string PileNoteOnlyText
        {
            get { return ResourceManager.GetString("PileNoteOnlyText", resourceCulture); }
        }

        public static string PilePosition
        {
            get { return ResourceManager.GetString("PilePosition", resourceCulture); }
        }

        public static string PilePosNote
        {
            get { return ResourceManager.GetString("PilePosNote", resourceCulture); }
        }

        public static string PileRigth
        {
            get { return ResourceManager.GetString("PileRigth", resourceCulture); }
        }

        public static string Piles
        {
            get { return ResourceManager.GetString("Piles", resourceCulture); }
        }

        public static string PileShell
        {
            get { return ResourceManager.GetString("PileShell", resourceCulture); }
        }

        public static string PileShell_H
        {
            get { return ResourceManager.GetString("PileShell_H", resourceCulture); }
        }

        public static string PileShell_hh
        {
            get { return ResourceManager.GetString("PileShell_hh", resourceCulture); }
        }

        public static string PileShellMass
        {
            get { return ResourceManager.GetString("PileShellMass", resourceCulture); }
        }

        public static string PileShellThikness
        {
            get { return ResourceManager.GetString("PileShellThikness", resourceCulture); }
        }

        public static string PileStandard
        {
            get { return ResourceManager.GetString("PileStandard", resourceCulture); }
        }

        public static string PileStr
        {
            get { return ResourceManager.GetString("PileStr", resourceCulture); }
        }

        public static string PileTip
        {
            get { return ResourceManager.GetString("PileTip", resourceCulture); }
        }

        public static string PileTop
        {
            get { return ResourceManager.GetString("PileTop", resourceCulture); }
        }

        public static string PileTypeDim
        {
            get { return ResourceManager.GetString("PileTypeDim", resourceCulture); }
        }

        public static string PileView
        {
            get { return ResourceManager.GetString("PileView", resourceCulture); }
        }

        public static string PileViewDisplay
        {
            get { return ResourceManager.GetString("PileViewDisplay", resourceCulture); }
        }

        public static string PileViewFront
        {
            get { return ResourceManager.GetString("PileViewFront", resourceCulture); }
        }

        public static string PileViewTop
        {
            get { return ResourceManager.GetString("PileViewTop", resourceCulture); }
        }

        public static string PileWaterRes
        {
            get { return ResourceManager.GetString("PileWaterRes", resourceCulture); }
        }

        public static string Pin
        {
            get { return ResourceManager.GetString("Pin", resourceCulture); }
        }

        public static string PlaceAsmOcc
        {
            get { return ResourceManager.GetString("PlaceAsmOcc", resourceCulture); }
        }

        public static string PlaceJointInDraw
        {
            get { return ResourceManager.GetString("PlaceJointInDraw", resourceCulture); }
        }

        public static string PlaceJointsInDraw
        {
            get { return ResourceManager.GetString("PlaceJointsInDraw", resourceCulture); }
        }

        public static string PlaceOriginObjForJoint
        {
            get { return ResourceManager.GetString("PlaceOriginObjForJoint", resourceCulture); }
        }

        public static string PlaceSrcObjs
        {
            get { return ResourceManager.GetString("PlaceSrcObjs", resourceCulture); }
        }

        public static string PlaceViewCommands
        {
            get { return ResourceManager.GetString("PlaceViewCommands", resourceCulture); }
        }

        public static string PlaneByObject
        {
            get { return ResourceManager.GetString("PlaneByObject", resourceCulture); }
        }

        public static string PlaneByThreePoints
        {
            get { return ResourceManager.GetString("PlaneByThreePoints", resourceCulture); }
        }

        public static string PlaneOffset
        {
            get { return ResourceManager.GetString("PlaneOffset", resourceCulture); }
        }

        public static string PlateAccountAsType
        {
            get { return ResourceManager.GetString("PlateAccountAsType", resourceCulture); }
        }

        public static string PlateClsName
        {
            get { return ResourceManager.GetString("PlateClsName", resourceCulture); }
        }

        public static string PlateContourType
        {
            get { return ResourceManager.GetString("PlateContourType", resourceCulture); }
        }

        public static string PlatePosSyncWarning
        {
            get { return ResourceManager.GetString("PlatePosSyncWarning", resourceCulture); }
        }

        public static string PlateSpecifyDirection
        {
            get { return ResourceManager.GetString("PlateSpecifyDirection", resourceCulture); }
        }

        public static string PlateSpecifyFirstProfile_Prompt
        {
            get { return ResourceManager.GetString("PlateSpecifyFirstProfile_Prompt", resourceCulture); }
        }

        public static string PlateSpecifyInsertPoint
        {
            get { return ResourceManager.GetString("PlateSpecifyInsertPoint", resourceCulture); }
        }

        public static string PlateSpecifyProfileEnd_Prompt
        {
            get { return ResourceManager.GetString("PlateSpecifyProfileEnd_Prompt", resourceCulture); }
        }

        public static string PlateSpecifySecondProfile_Prompt
        {
            get { return ResourceManager.GetString("PlateSpecifySecondProfile_Prompt", resourceCulture); }
        }

        public static string PM_BottomLevel
        {
            get { return ResourceManager.GetString("PM_BottomLevel", resourceCulture); }
        }

        public static string PM_Copy
        {
            get { return ResourceManager.GetString("PM_Copy", resourceCulture); }
        }

        public static string PM_CreateCommand
        {
            get { return ResourceManager.GetString("PM_CreateCommand", resourceCulture); }
        }

        public static string PM_Cut
        {
            get { return ResourceManager.GetString("PM_Cut", resourceCulture); }
        }

        public static string PM_DeleteCommand
        {
            get { return ResourceManager.GetString("PM_DeleteCommand", resourceCulture); }
        }

        public static string PM_Designation
        {
            get { return ResourceManager.GetString("PM_Designation", resourceCulture); }
        }

        public static string PM_Mass
        {
            get { return ResourceManager.GetString("PM_Mass", resourceCulture); }
        }

        public static string PM_Paste
        {
            get { return ResourceManager.GetString("PM_Paste", resourceCulture); }
        }

        public static string PM_Position
        {
            get { return ResourceManager.GetString("PM_Position", resourceCulture); }
        }

        public static string PM_TopLevel
        {
            get { return ResourceManager.GetString("PM_TopLevel", resourceCulture); }
        }

        public static string PM_Views
        {
            get { return ResourceManager.GetString("PM_Views", resourceCulture); }
        }

        public static string Polyline
        {
            get { return ResourceManager.GetString("Polyline", resourceCulture); }
        }

        public static string Position
        {
            get { return ResourceManager.GetString("Position", resourceCulture); }
        }

        public static string PositionNote
        {
            get { return ResourceManager.GetString("PositionNote", resourceCulture); }
        }

        public static string PresentType
        {
            get { return ResourceManager.GetString("PresentType", resourceCulture); }
        }

        public static string PresentType_Schematic
        {
            get { return ResourceManager.GetString("PresentType_Schematic", resourceCulture); }
        }

        public static string PrjAdapterClsName
        {
            get { return ResourceManager.GetString("PrjAdapterClsName", resourceCulture); }
        }

        public static string ProjectedView
        {
            get { return ResourceManager.GetString("ProjectedView", resourceCulture); }
        }

        public static string Projection
        {
            get { return ResourceManager.GetString("Projection", resourceCulture); }
        }

        public static string ProjectType
        {
            get { return ResourceManager.GetString("ProjectType", resourceCulture); }
        }

        public static string PropertyDisplayName_CommonMass
        {
            get { return ResourceManager.GetString("PropertyDisplayName_CommonMass", resourceCulture); }
        }

        public static string PVBottomLeftIsometric
        {
            get { return ResourceManager.GetString("PVBottomLeftIsometric", resourceCulture); }
        }

        public static string PVBottomRightIsometric
        {
            get { return ResourceManager.GetString("PVBottomRightIsometric", resourceCulture); }
        }

        public static string PVFullName
        {
            get { return ResourceManager.GetString("PVFullName", resourceCulture); }
        }

        public static string PVNameFormat
        {
            get { return ResourceManager.GetString("PVNameFormat", resourceCulture); }
        }

        public static string PVNameType
        {
            get { return ResourceManager.GetString("PVNameType", resourceCulture); }
        }

        public static string PVShowAxisGrids
        {
            get { return ResourceManager.GetString("PVShowAxisGrids", resourceCulture); }
        }

        public static string PVShowBoltedConnection
        {
            get { return ResourceManager.GetString("PVShowBoltedConnection", resourceCulture); }
        }

        public static string PVShowHeaderText
        {
            get { return ResourceManager.GetString("PVShowHeaderText", resourceCulture); }
        }

        public static string PVShowHiddenLines
        {
            get { return ResourceManager.GetString("PVShowHiddenLines", resourceCulture); }
        }

        public static string PVShowProjectionProperties
        {
            get { return ResourceManager.GetString("PVShowProjectionProperties", resourceCulture); }
        }

        public static string PVShowWeldedSeam
        {
            get { return ResourceManager.GetString("PVShowWeldedSeam", resourceCulture); }
        }

        public static string PVTextHeight
        {
            get { return ResourceManager.GetString("PVTextHeight", resourceCulture); }
        }

        public static string PVTopLeftIsometric
        {
            get { return ResourceManager.GetString("PVTopLeftIsometric", resourceCulture); }
        }

        public static string PVTopRightIsometric
        {
            get { return ResourceManager.GetString("PVTopRightIsometric", resourceCulture); }
        }

        public static string Radius
        {
            get { return ResourceManager.GetString("Radius", resourceCulture); }
        }

        public static string ReassingView
        {
            get { return ResourceManager.GetString("ReassingView", resourceCulture); }
        }

        public static string RebuildJointContent
        {
            get { return ResourceManager.GetString("RebuildJointContent", resourceCulture); }
        }

        public static string Rectangular
        {
            get { return ResourceManager.GetString("Rectangular", resourceCulture); }
        }

        public static string RectView
        {
            get { return ResourceManager.GetString("RectView", resourceCulture); }
        }

        public static string Redo
        {
            get { return ResourceManager.GetString("Redo", resourceCulture); }
        }

        public static string Refresh
        {
            get { return ResourceManager.GetString("Refresh", resourceCulture); }
        }

        public static string ReinforceClass
        {
            get { return ResourceManager.GetString("ReinforceClass", resourceCulture); }
        }

        public static string ReinforcementBorder
        {
            get { return ResourceManager.GetString("ReinforcementBorder", resourceCulture); }
        }

        public static string ReinforceStandard
        {
            get { return ResourceManager.GetString("ReinforceStandard", resourceCulture); }
        }

        public static string ReinforcingBar
        {
            get { return ResourceManager.GetString("ReinforcingBar", resourceCulture); }
        }

        public static string RemoveAll
        {
            get { return ResourceManager.GetString("RemoveAll", resourceCulture); }
        }

        public static string RemoveCutting
        {
            get { return ResourceManager.GetString("RemoveCutting", resourceCulture); }
        }

        public static string RemoveHole
        {
            get { return ResourceManager.GetString("RemoveHole", resourceCulture); }
        }

        public static string RemovePreviousSegment
        {
            get { return ResourceManager.GetString("RemovePreviousSegment", resourceCulture); }
        }

        public static string RemoveTheOverride
        {
            get { return ResourceManager.GetString("RemoveTheOverride", resourceCulture); }
        }

        public static string Requisites
        {
            get { return ResourceManager.GetString("Requisites", resourceCulture); }
        }

        public static string Rf_Armature
        {
            get { return ResourceManager.GetString("Rf_Armature", resourceCulture); }
        }

        public static string Rf_BarUndo
        {
            get { return ResourceManager.GetString("Rf_BarUndo", resourceCulture); }
        }

        public static string Rf_BendingRadius
        {
            get { return ResourceManager.GetString("Rf_BendingRadius", resourceCulture); }
        }

        public static string Rf_BendingRadiusOnVertex
        {
            get { return ResourceManager.GetString("Rf_BendingRadiusOnVertex", resourceCulture); }
        }

        public static string Rf_BottomOverhang
        {
            get { return ResourceManager.GetString("Rf_BottomOverhang", resourceCulture); }
        }

        public static string Rf_CalculationParameters
        {
            get { return ResourceManager.GetString("Rf_CalculationParameters", resourceCulture); }
        }

        public static string Rf_ClampBar
        {
            get { return ResourceManager.GetString("Rf_ClampBar", resourceCulture); }
        }

        public static string Rf_ContourWithoutAxis
        {
            get { return ResourceManager.GetString("Rf_ContourWithoutAxis", resourceCulture); }
        }

        public static string Rf_DegSign
        {
            get { return ResourceManager.GetString("Rf_DegSign", resourceCulture); }
        }

        public static string Rf_DiameterClass
        {
            get { return ResourceManager.GetString("Rf_DiameterClass", resourceCulture); }
        }

        public static string Rf_DiameterClassLength
        {
            get { return ResourceManager.GetString("Rf_DiameterClassLength", resourceCulture); }
        }

        public static string Rf_DiameterSign
        {
            get { return ResourceManager.GetString("Rf_DiameterSign", resourceCulture); }
        }

        public static string Rf_ExclusiveNone
        {
            get { return ResourceManager.GetString("Rf_ExclusiveNone", resourceCulture); }
        }

        public static string Rf_FrostResistant
        {
            get { return ResourceManager.GetString("Rf_FrostResistant", resourceCulture); }
        }

        public static string Rf_Grid
        {
            get { return ResourceManager.GetString("Rf_Grid", resourceCulture); }
        }

        public static string Rf_IncludeInSpecification
        {
            get { return ResourceManager.GetString("Rf_IncludeInSpecification", resourceCulture); }
        }

        public static string Rf_LeftAnchor
        {
            get { return ResourceManager.GetString("Rf_LeftAnchor", resourceCulture); }
        }

        public static string Rf_LeftAnchorLength
        {
            get { return ResourceManager.GetString("Rf_LeftAnchorLength", resourceCulture); }
        }

        public static string Rf_LeftAnchorRadius
        {
            get { return ResourceManager.GetString("Rf_LeftAnchorRadius", resourceCulture); }
        }

        public static string Rf_LeftOverhang
        {
            get { return ResourceManager.GetString("Rf_LeftOverhang", resourceCulture); }
        }

        public static string Rf_LockingBar
        {
            get { return ResourceManager.GetString("Rf_LockingBar", resourceCulture); }
        }

        public static string Rf_MountingLoop
        {
            get { return ResourceManager.GetString("Rf_MountingLoop", resourceCulture); }
        }

        public static string Rf_MP
        {
            get { return ResourceManager.GetString("Rf_MP", resourceCulture); }
        }

        public static string RF_Object
        {
            get { return ResourceManager.GetString("RF_Object", resourceCulture); }
        }

        public static string Rf_OverhangOfBars
        {
            get { return ResourceManager.GetString("Rf_OverhangOfBars", resourceCulture); }
        }

        public static string Rf_Presentation
        {
            get { return ResourceManager.GetString("Rf_Presentation", resourceCulture); }
        }

        public static string RF_ProjectPartition
        {
            get { return ResourceManager.GetString("RF_ProjectPartition", resourceCulture); }
        }

        public static string Rf_ProtectiveLayer
        {
            get { return ResourceManager.GetString("Rf_ProtectiveLayer", resourceCulture); }
        }

        public static string Rf_ProtLayerFromCenter
        {
            get { return ResourceManager.GetString("Rf_ProtLayerFromCenter", resourceCulture); }
        }

        public static string Rf_ReinforsPart
        {
            get { return ResourceManager.GetString("Rf_ReinforsPart", resourceCulture); }
        }

        public static string Rf_RemoveSourceObject
        {
            get { return ResourceManager.GetString("Rf_RemoveSourceObject", resourceCulture); }
        }

        public static string Rf_RightAnchor
        {
            get { return ResourceManager.GetString("Rf_RightAnchor", resourceCulture); }
        }

        public static string Rf_RightAnchorLength
        {
            get { return ResourceManager.GetString("Rf_RightAnchorLength", resourceCulture); }
        }

        public static string Rf_RightAnchorRadius
        {
            get { return ResourceManager.GetString("Rf_RightAnchorRadius", resourceCulture); }
        }

        public static string Rf_RightOverhang
        {
            get { return ResourceManager.GetString("Rf_RightOverhang", resourceCulture); }
        }

        public static string Rf_RotateObjsPerpToTraj
        {
            get { return ResourceManager.GetString("Rf_RotateObjsPerpToTraj", resourceCulture); }
        }

        public static string Rf_SelectDistribElement
        {
            get { return ResourceManager.GetString("Rf_SelectDistribElement", resourceCulture); }
        }

        public static string Rf_SelectSourceObject
        {
            get { return ResourceManager.GetString("Rf_SelectSourceObject", resourceCulture); }
        }

        public static string Rf_SelectViewType
        {
            get { return ResourceManager.GetString("Rf_SelectViewType", resourceCulture); }
        }

        public static string Rf_ShowProtectiveLayer
        {
            get { return ResourceManager.GetString("Rf_ShowProtectiveLayer", resourceCulture); }
        }

        public static string Rf_SpecifyBarContour
        {
            get { return ResourceManager.GetString("Rf_SpecifyBarContour", resourceCulture); }
        }

        public static string Rf_SpecifyBarPoint
        {
            get { return ResourceManager.GetString("Rf_SpecifyBarPoint", resourceCulture); }
        }

        public static string Rf_SpecifyProtectiveLayer
        {
            get { return ResourceManager.GetString("Rf_SpecifyProtectiveLayer", resourceCulture); }
        }

        public static string Rf_SpecNextNode
        {
            get { return ResourceManager.GetString("Rf_SpecNextNode", resourceCulture); }
        }

        public static string Rf_StrengthClass
        {
            get { return ResourceManager.GetString("Rf_StrengthClass", resourceCulture); }
        }

        public static string Rf_StressArmature
        {
            get { return ResourceManager.GetString("Rf_StressArmature", resourceCulture); }
        }

        public static string Rf_TopOverhang
        {
            get { return ResourceManager.GetString("Rf_TopOverhang", resourceCulture); }
        }

        public static string Rf_TypeOfDesignation
        {
            get { return ResourceManager.GetString("Rf_TypeOfDesignation", resourceCulture); }
        }

        public static string Rf_WaterResistant
        {
            get { return ResourceManager.GetString("Rf_WaterResistant", resourceCulture); }
        }

        public static string Rf_Workability
        {
            get { return ResourceManager.GetString("Rf_Workability", resourceCulture); }
        }

        public static string RfAppName
        {
            get { return ResourceManager.GetString("RfAppName", resourceCulture); }
        }

        public static string RfAppNameNano
        {
            get { return ResourceManager.GetString("RfAppNameNano", resourceCulture); }
        }

        public static string RfAreaClsName
        {
            get { return ResourceManager.GetString("RfAreaClsName", resourceCulture); }
        }

        public static string RfBarClsName
        {
            get { return ResourceManager.GetString("RfBarClsName", resourceCulture); }
        }

        public static string RfContourClsName
        {
            get { return ResourceManager.GetString("RfContourClsName", resourceCulture); }
        }

        public static string RfDistrClassName
        {
            get { return ResourceManager.GetString("RfDistrClassName", resourceCulture); }
        }

        public static string RfFrameClsName
        {
            get { return ResourceManager.GetString("RfFrameClsName", resourceCulture); }
        }

        public static string RfGridClsName
        {
            get { return ResourceManager.GetString("RfGridClsName", resourceCulture); }
        }

        public static string RfNotLicensed
        {
            get { return ResourceManager.GetString("RfNotLicensed", resourceCulture); }
        }

        public static string RightBottom
        {
            get { return ResourceManager.GetString("RightBottom", resourceCulture); }
        }

        public static string RightCenter
        {
            get { return ResourceManager.GetString("RightCenter", resourceCulture); }
        }

        public static string RightTop
        {
            get { return ResourceManager.GetString("RightTop", resourceCulture); }
        }

        public static string Rivet
        {
            get { return ResourceManager.GetString("Rivet", resourceCulture); }
        }

        public static string RotateCuttingPlaneAroundBasePoint
        {
            get { return ResourceManager.GetString("RotateCuttingPlaneAroundBasePoint", resourceCulture); }
        }

        public static string Rotation
        {
            get { return ResourceManager.GetString("Rotation", resourceCulture); }
        }

        public static string RotationAngle
        {
            get { return ResourceManager.GetString("RotationAngle", resourceCulture); }
        }

        public static string RotationAroundAxis
        {
            get { return ResourceManager.GetString("RotationAroundAxis", resourceCulture); }
        }

        public static string RoundBreak
        {
            get { return ResourceManager.GetString("RoundBreak", resourceCulture); }
        }

        public static string RoundedSquareBreak
        {
            get { return ResourceManager.GetString("RoundedSquareBreak", resourceCulture); }
        }

        public static string SaveChangesQuestion
        {
            get { return ResourceManager.GetString("SaveChangesQuestion", resourceCulture); }
        }

        public static string Scale
        {
            get { return ResourceManager.GetString("Scale", resourceCulture); }
        }

        public static string ScaleInNote
        {
            get { return ResourceManager.GetString("ScaleInNote", resourceCulture); }
        }

        public static string SchematicProfile_Diameter
        {
            get { return ResourceManager.GetString("SchematicProfile_Diameter", resourceCulture); }
        }

        public static string SchematicProfile_FlangeWidth
        {
            get { return ResourceManager.GetString("SchematicProfile_FlangeWidth", resourceCulture); }
        }

        public static string SchematicProfile_Height
        {
            get { return ResourceManager.GetString("SchematicProfile_Height", resourceCulture); }
        }

        public static string SchematicProfile_WallHeight
        {
            get { return ResourceManager.GetString("SchematicProfile_WallHeight", resourceCulture); }
        }

        public static string SchematicProfile_Width
        {
            get { return ResourceManager.GetString("SchematicProfile_Width", resourceCulture); }
        }

        public static string SchematicProfileTurnAngle
        {
            get { return ResourceManager.GetString("SchematicProfileTurnAngle", resourceCulture); }
        }

        public static string SchematicView
        {
            get { return ResourceManager.GetString("SchematicView", resourceCulture); }
        }

        public static string SecAreaSM_SQ
        {
            get { return ResourceManager.GetString("SecAreaSM_SQ", resourceCulture); }
        }

        public static string Section
        {
            get { return ResourceManager.GetString("Section", resourceCulture); }
        }

        public static string SectionType
        {
            get { return ResourceManager.GetString("SectionType", resourceCulture); }
        }

        public static string SelectBreakPoint
        {
            get { return ResourceManager.GetString("SelectBreakPoint", resourceCulture); }
        }

        public static string SelectContourType
        {
            get { return ResourceManager.GetString("SelectContourType", resourceCulture); }
        }

        public static string SelectDrawingMethod
        {
            get { return ResourceManager.GetString("SelectDrawingMethod", resourceCulture); }
        }

        public static string SelectElementsAtDrawing
        {
            get { return ResourceManager.GetString("SelectElementsAtDrawing", resourceCulture); }
        }

        public static string SelectFirstProfile
        {
            get { return ResourceManager.GetString("SelectFirstProfile", resourceCulture); }
        }

        public static string SelectHole
        {
            get { return ResourceManager.GetString("SelectHole", resourceCulture); }
        }

        public static string SelectLocationFrontView
        {
            get { return ResourceManager.GetString("SelectLocationFrontView", resourceCulture); }
        }

        public static string SelectMarksProfile
        {
            get { return ResourceManager.GetString("SelectMarksProfile", resourceCulture); }
        }

        public static string SelectObjects
        {
            get { return ResourceManager.GetString("SelectObjects", resourceCulture); }
        }

        public static string SelectObjectsDrawning
        {
            get { return ResourceManager.GetString("SelectObjectsDrawning", resourceCulture); }
        }

        public static string SelectObjectsToView
        {
            get { return ResourceManager.GetString("SelectObjectsToView", resourceCulture); }
        }

        public static string SelectObjsToIncludeInAsmOcc
        {
            get { return ResourceManager.GetString("SelectObjsToIncludeInAsmOcc", resourceCulture); }
        }

        public static string SelectObjToGetLenFrom
        {
            get { return ResourceManager.GetString("SelectObjToGetLenFrom", resourceCulture); }
        }

        public static string SelectOffsetOfPrimitive
        {
            get { return ResourceManager.GetString("SelectOffsetOfPrimitive", resourceCulture); }
        }

        public static string SelectPlate
        {
            get { return ResourceManager.GetString("SelectPlate", resourceCulture); }
        }

        public static string SelectPosition
        {
            get { return ResourceManager.GetString("SelectPosition", resourceCulture); }
        }

        public static string SelectProfiles
        {
            get { return ResourceManager.GetString("SelectProfiles", resourceCulture); }
        }

        public static string SelectProfilesToCutOrExtend
        {
            get { return ResourceManager.GetString("SelectProfilesToCutOrExtend", resourceCulture); }
        }

        public static string SelectProfileToCutFrag
        {
            get { return ResourceManager.GetString("SelectProfileToCutFrag", resourceCulture); }
        }

        public static string SelectSecondProfile
        {
            get { return ResourceManager.GetString("SelectSecondProfile", resourceCulture); }
        }

        public static string SelectSnapPoint
        {
            get { return ResourceManager.GetString("SelectSnapPoint", resourceCulture); }
        }

        public static string SelectThirdPoint
        {
            get { return ResourceManager.GetString("SelectThirdPoint", resourceCulture); }
        }

        public static string SelectVertex
        {
            get { return ResourceManager.GetString("SelectVertex", resourceCulture); }
        }

        public static string SelectVewCube
        {
            get { return ResourceManager.GetString("SelectVewCube", resourceCulture); }
        }

        public static string SelectView
        {
            get { return ResourceManager.GetString("SelectView", resourceCulture); }
        }

        public static string SelfTappingBolts
        {
            get { return ResourceManager.GetString("SelfTappingBolts", resourceCulture); }
        }

        public static string SelObjHasZeroLen
        {
            get { return ResourceManager.GetString("SelObjHasZeroLen", resourceCulture); }
        }

        public static string SelPosOrInputDist
        {
            get { return ResourceManager.GetString("SelPosOrInputDist", resourceCulture); }
        }

        public static string SendingElementsReport
        {
            get { return ResourceManager.GetString("SendingElementsReport", resourceCulture); }
        }

        public static string SendingElementsSpecification
        {
            get { return ResourceManager.GetString("SendingElementsSpecification", resourceCulture); }
        }

        public static string SetCuttingPlanePosition_Prompt
        {
            get { return ResourceManager.GetString("SetCuttingPlanePosition_Prompt", resourceCulture); }
        }

        public static string SetFilletRadius
        {
            get { return ResourceManager.GetString("SetFilletRadius", resourceCulture); }
        }

        public static string SetFollowingOffset
        {
            get { return ResourceManager.GetString("SetFollowingOffset", resourceCulture); }
        }

        public static string SetOffset
        {
            get { return ResourceManager.GetString("SetOffset", resourceCulture); }
        }

        public static string ShowCutGrps
        {
            get { return ResourceManager.GetString("ShowCutGrps", resourceCulture); }
        }

        public static string ShowDimType
        {
            get { return ResourceManager.GetString("ShowDimType", resourceCulture); }
        }

        public static string ShowElementsIncludedInSpecification
        {
            get { return ResourceManager.GetString("ShowElementsIncludedInSpecification", resourceCulture); }
        }

        public static string ShowHoles
        {
            get { return ResourceManager.GetString("ShowHoles", resourceCulture); }
        }

        public static string ShowObjFromWhichLengthIsTaken
        {
            get { return ResourceManager.GetString("ShowObjFromWhichLengthIsTaken", resourceCulture); }
        }

        public static string ShowPlatePrefix
        {
            get { return ResourceManager.GetString("ShowPlatePrefix", resourceCulture); }
        }

        public static string ShowPositionNum
        {
            get { return ResourceManager.GetString("ShowPositionNum", resourceCulture); }
        }

        public static string ShowScale
        {
            get { return ResourceManager.GetString("ShowScale", resourceCulture); }
        }

        public static string ShowSteelMaterial
        {
            get { return ResourceManager.GetString("ShowSteelMaterial", resourceCulture); }
        }

        public static string ShowTangentEdges
        {
            get { return ResourceManager.GetString("ShowTangentEdges", resourceCulture); }
        }

        public static string ShowText
        {
            get { return ResourceManager.GetString("ShowText", resourceCulture); }
        }

        public static string SideView
        {
            get { return ResourceManager.GetString("SideView", resourceCulture); }
        }

        public static string Simple
        {
            get { return ResourceManager.GetString("Simple", resourceCulture); }
        }

        public static string Single
        {
            get { return ResourceManager.GetString("Single", resourceCulture); }
        }

        public static string SizeLowerText
        {
            get { return ResourceManager.GetString("SizeLowerText", resourceCulture); }
        }

        public static string SizeUpperText
        {
            get { return ResourceManager.GetString("SizeUpperText", resourceCulture); }
        }

        public static string SmallerFlangeWidth
        {
            get { return ResourceManager.GetString("SmallerFlangeWidth", resourceCulture); }
        }

        public static string SourceObject
        {
            get { return ResourceManager.GetString("SourceObject", resourceCulture); }
        }

        public static string Spec1stObjPt
        {
            get { return ResourceManager.GetString("Spec1stObjPt", resourceCulture); }
        }

        public static string Spec2ndObjPt
        {
            get { return ResourceManager.GetString("Spec2ndObjPt", resourceCulture); }
        }

        public static string SpecColumnInsPoint
        {
            get { return ResourceManager.GetString("SpecColumnInsPoint", resourceCulture); }
        }

        public static string Specification
        {
            get { return ResourceManager.GetString("Specification", resourceCulture); }
        }

        public static string Specifications
        {
            get { return ResourceManager.GetString("Specifications", resourceCulture); }
        }

        public static string SpecificationsEditor
        {
            get { return ResourceManager.GetString("SpecificationsEditor", resourceCulture); }
        }

        public static string SpecificationsSettings
        {
            get { return ResourceManager.GetString("SpecificationsSettings", resourceCulture); }
        }

        public static string Specify1stPoint_Prompt
        {
            get { return ResourceManager.GetString("Specify1stPoint_Prompt", resourceCulture); }
        }

        public static string Specify1stPointOf1stVector_Prompt
        {
            get { return ResourceManager.GetString("Specify1stPointOf1stVector_Prompt", resourceCulture); }
        }

        public static string Specify1stPointOf2ndVector_Prompt
        {
            get { return ResourceManager.GetString("Specify1stPointOf2ndVector_Prompt", resourceCulture); }
        }

        public static string Specify1stPointOfThePlain_Prompt
        {
            get { return ResourceManager.GetString("Specify1stPointOfThePlain_Prompt", resourceCulture); }
        }

        public static string Specify2ndPoint_Prompt
        {
            get { return ResourceManager.GetString("Specify2ndPoint_Prompt", resourceCulture); }
        }

        public static string Specify2ndPointOf1stVector_Prompt
        {
            get { return ResourceManager.GetString("Specify2ndPointOf1stVector_Prompt", resourceCulture); }
        }

        public static string Specify2ndPointOf2ndVector_Prompt
        {
            get { return ResourceManager.GetString("Specify2ndPointOf2ndVector_Prompt", resourceCulture); }
        }

        public static string Specify2ndPointOfThePlain_Prompt
        {
            get { return ResourceManager.GetString("Specify2ndPointOfThePlain_Prompt", resourceCulture); }
        }

        public static string Specify3rdPoint_Prompt
        {
            get { return ResourceManager.GetString("Specify3rdPoint_Prompt", resourceCulture); }
        }

        public static string Specify3rdPointOfThePlain_Prompt
        {
            get { return ResourceManager.GetString("Specify3rdPointOfThePlain_Prompt", resourceCulture); }
        }

        public static string SpecifyAmount
        {
            get { return ResourceManager.GetString("SpecifyAmount", resourceCulture); }
        }

        public static string SpecifyAnkersDirection
        {
            get { return ResourceManager.GetString("SpecifyAnkersDirection", resourceCulture); }
        }

        public static string SpecifyBasePoint
        {
            get { return ResourceManager.GetString("SpecifyBasePoint", resourceCulture); }
        }

        public static string SpecifyBasePointOfPlane
        {
            get { return ResourceManager.GetString("SpecifyBasePointOfPlane", resourceCulture); }
        }

        public static string SpecifyContour
        {
            get { return ResourceManager.GetString("SpecifyContour", resourceCulture); }
        }

        public static string SpecifyCutLocation
        {
            get { return ResourceManager.GetString("SpecifyCutLocation", resourceCulture); }
        }

        public static string SpecifyCuttingContours
        {
            get { return ResourceManager.GetString("SpecifyCuttingContours", resourceCulture); }
        }

        public static string SpecifyDirection
        {
            get { return ResourceManager.GetString("SpecifyDirection", resourceCulture); }
        }

        public static string SpecifyFirstPoint
        {
            get { return ResourceManager.GetString("SpecifyFirstPoint", resourceCulture); }
        }

        public static string SpecifyGridForCutting
        {
            get { return ResourceManager.GetString("SpecifyGridForCutting", resourceCulture); }
        }

        public static string SpecifyJointAreaSize
        {
            get { return ResourceManager.GetString("SpecifyJointAreaSize", resourceCulture); }
        }

        public static string SpecifyJointBasePoint
        {
            get { return ResourceManager.GetString("SpecifyJointBasePoint", resourceCulture); }
        }

        public static string SpecifyJointPosition
        {
            get { return ResourceManager.GetString("SpecifyJointPosition", resourceCulture); }
        }

        public static string SpecifyLength
        {
            get { return ResourceManager.GetString("SpecifyLength", resourceCulture); }
        }

        public static string SpecifyMountingSurface_Prompt
        {
            get { return ResourceManager.GetString("SpecifyMountingSurface_Prompt", resourceCulture); }
        }

        public static string SpecifyNextPoint
        {
            get { return ResourceManager.GetString("SpecifyNextPoint", resourceCulture); }
        }

        public static string SpecifyPlanarFace_Prompt
        {
            get { return ResourceManager.GetString("SpecifyPlanarFace_Prompt", resourceCulture); }
        }

        public static string SpecifyPoint
        {
            get { return ResourceManager.GetString("SpecifyPoint", resourceCulture); }
        }

        public static string SpecifyProfileEnd
        {
            get { return ResourceManager.GetString("SpecifyProfileEnd", resourceCulture); }
        }

        public static string SpecifyRadius
        {
            get { return ResourceManager.GetString("SpecifyRadius", resourceCulture); }
        }

        public static string SpecifyRotationAngle
        {
            get { return ResourceManager.GetString("SpecifyRotationAngle", resourceCulture); }
        }

        public static string SpecifySecondPoint
        {
            get { return ResourceManager.GetString("SpecifySecondPoint", resourceCulture); }
        }

        public static string SpecifyStartPoint
        {
            get { return ResourceManager.GetString("SpecifyStartPoint", resourceCulture); }
        }

        public static string SpecifyStep
        {
            get { return ResourceManager.GetString("SpecifyStep", resourceCulture); }
        }

        public static string SpecViewOrigin
        {
            get { return ResourceManager.GetString("SpecViewOrigin", resourceCulture); }
        }

        public static string SpecViewPosition
        {
            get { return ResourceManager.GetString("SpecViewPosition", resourceCulture); }
        }

        public static string SpecViewXDir
        {
            get { return ResourceManager.GetString("SpecViewXDir", resourceCulture); }
        }

        public static string Spherical
        {
            get { return ResourceManager.GetString("Spherical", resourceCulture); }
        }

        public static string Square
        {
            get { return ResourceManager.GetString("Square", resourceCulture); }
        }

        public static string Standard
        {
            get { return ResourceManager.GetString("Standard", resourceCulture); }
        }

        public static string Staple
        {
            get { return ResourceManager.GetString("Staple", resourceCulture); }
        }

        public static string StartIndent
        {
            get { return ResourceManager.GetString("StartIndent", resourceCulture); }
        }

        public static string Statement
        {
            get { return ResourceManager.GetString("Statement", resourceCulture); }
        }

        public static string Step
        {
            get { return ResourceManager.GetString("Step", resourceCulture); }
        }

        public static string StepsCount
        {
            get { return ResourceManager.GetString("StepsCount", resourceCulture); }
        }

        public static string Straight
        {
            get { return ResourceManager.GetString("Straight", resourceCulture); }
        }

        public static string StrName
        {
            get { return ResourceManager.GetString("StrName", resourceCulture); }
        }

        public static string Stud
        {
            get { return ResourceManager.GetString("Stud", resourceCulture); }
        }

        public static string SurfaceAreaSquareMeters
        {
            get { return ResourceManager.GetString("SurfaceAreaSquareMeters", resourceCulture); }
        }

        public static string SymbolsScale
        {
            get { return ResourceManager.GetString("SymbolsScale", resourceCulture); }
        }

        public static string SymmetricalChamfer
        {
            get { return ResourceManager.GetString("SymmetricalChamfer", resourceCulture); }
        }

        public static string SyncDistrib
        {
            get { return ResourceManager.GetString("SyncDistrib", resourceCulture); }
        }

        public static string SyncGeom
        {
            get { return ResourceManager.GetString("SyncGeom", resourceCulture); }
        }

        public static string SyncPlatePositions
        {
            get { return ResourceManager.GetString("SyncPlatePositions", resourceCulture); }
        }

        public static string SysParams
        {
            get { return ResourceManager.GetString("SysParams", resourceCulture); }
        }

        public static string Tbl_AllProfiles
        {
            get { return ResourceManager.GetString("Tbl_AllProfiles", resourceCulture); }
        }

        public static string Tbl_CmnMass
        {
            get { return ResourceManager.GetString("Tbl_CmnMass", resourceCulture); }
        }

        public static string Tbl_Designation
        {
            get { return ResourceManager.GetString("Tbl_Designation", resourceCulture); }
        }

        public static string Tbl_ElementsMass
        {
            get { return ResourceManager.GetString("Tbl_ElementsMass", resourceCulture); }
        }

        public static string Tbl_InTotal
        {
            get { return ResourceManager.GetString("Tbl_InTotal", resourceCulture); }
        }

        public static string Tbl_MassByMetal
        {
            get { return ResourceManager.GetString("Tbl_MassByMetal", resourceCulture); }
        }

        public static string Tbl_MetalInTotal
        {
            get { return ResourceManager.GetString("Tbl_MetalInTotal", resourceCulture); }
        }

        public static string Tbl_MetalName
        {
            get { return ResourceManager.GetString("Tbl_MetalName", resourceCulture); }
        }

        public static string Tbl_mm
        {
            get { return ResourceManager.GetString("Tbl_mm", resourceCulture); }
        }

        public static string Tbl_ProfileName
        {
            get { return ResourceManager.GetString("Tbl_ProfileName", resourceCulture); }
        }

        public static string Tbl_Select_table_position
        {
            get { return ResourceManager.GetString("Tbl_Select_table_position", resourceCulture); }
        }

        public static string Tbl_Sheets
        {
            get { return ResourceManager.GetString("Tbl_Sheets", resourceCulture); }
        }

        public static string Tbl_Specification
        {
            get { return ResourceManager.GetString("Tbl_Specification", resourceCulture); }
        }

        public static string Tbl_StrokeIndex
        {
            get { return ResourceManager.GetString("Tbl_StrokeIndex", resourceCulture); }
        }

        public static string Tbl_Ton
        {
            get { return ResourceManager.GetString("Tbl_Ton", resourceCulture); }
        }

        public static string TechParameters
        {
            get { return ResourceManager.GetString("TechParameters", resourceCulture); }
        }

        public static string TechParams
        {
            get { return ResourceManager.GetString("TechParams", resourceCulture); }
        }

        public static string TemporaryBolts
        {
            get { return ResourceManager.GetString("TemporaryBolts", resourceCulture); }
        }

        public static string TextStyle
        {
            get { return ResourceManager.GetString("TextStyle", resourceCulture); }
        }

        public static string Thickness
        {
            get { return ResourceManager.GetString("Thickness", resourceCulture); }
        }

        public static string ThreadDiameter
        {
            get { return ResourceManager.GetString("ThreadDiameter", resourceCulture); }
        }

        public static string ThreadLength
        {
            get { return ResourceManager.GetString("ThreadLength", resourceCulture); }
        }

        public static string ThreePnt
        {
            get { return ResourceManager.GetString("ThreePnt", resourceCulture); }
        }

        public static string ThreePoints
        {
            get { return ResourceManager.GetString("ThreePoints", resourceCulture); }
        }

        public static string ThreePoints_Option
        {
            get { return ResourceManager.GetString("ThreePoints_Option", resourceCulture); }
        }

        public static string Title
        {
            get { return ResourceManager.GetString("Title", resourceCulture); }
        }

        public static string ToLeft
        {
            get { return ResourceManager.GetString("ToLeft", resourceCulture); }
        }

        public static string TopCenter
        {
            get { return ResourceManager.GetString("TopCenter", resourceCulture); }
        }

        public static string TopLine
        {
            get { return ResourceManager.GetString("TopLine", resourceCulture); }
        }

        public static string ToRight
        {
            get { return ResourceManager.GetString("ToRight", resourceCulture); }
        }

        public static string Torsion
        {
            get { return ResourceManager.GetString("Torsion", resourceCulture); }
        }

        public static string TotalSecArea
        {
            get { return ResourceManager.GetString("TotalSecArea", resourceCulture); }
        }

        public static string TransverseDistrib
        {
            get { return ResourceManager.GetString("TransverseDistrib", resourceCulture); }
        }

        public static string TransverseOnTop
        {
            get { return ResourceManager.GetString("TransverseOnTop", resourceCulture); }
        }

        public static string TurnKeySize
        {
            get { return ResourceManager.GetString("TurnKeySize", resourceCulture); }
        }

        public static string TwoPoints
        {
            get { return ResourceManager.GetString("TwoPoints", resourceCulture); }
        }

        public static string Type
        {
            get { return ResourceManager.GetString("Type", resourceCulture); }
        }

        public static string TypeAssm
        {
            get { return ResourceManager.GetString("TypeAssm", resourceCulture); }
        }

        public static string TypeMark
        {
            get { return ResourceManager.GetString("TypeMark", resourceCulture); }
        }

        public static string TypePos
        {
            get { return ResourceManager.GetString("TypePos", resourceCulture); }
        }

        public static string Undo
        {
            get { return ResourceManager.GetString("Undo", resourceCulture); }
        }

        public static string UniqForBoE
        {
            get { return ResourceManager.GetString("UniqForBoE", resourceCulture); }
        }

        public static string Units_kg
        {
            get { return ResourceManager.GetString("Units_kg", resourceCulture); }
        }

        public static string Units_unit
        {
            get { return ResourceManager.GetString("Units_unit", resourceCulture); }
        }

        public static string UnitWeightKg
        {
            get { return ResourceManager.GetString("UnitWeightKg", resourceCulture); }
        }

        public static string UnsuppKmPrjVer
        {
            get { return ResourceManager.GetString("UnsuppKmPrjVer", resourceCulture); }
        }

        public static string Untitled
        {
            get { return ResourceManager.GetString("Untitled", resourceCulture); }
        }

        public static string Up
        {
            get { return ResourceManager.GetString("Up", resourceCulture); }
        }

        public static string UpperHeight
        {
            get { return ResourceManager.GetString("UpperHeight", resourceCulture); }
        }

        public static string UseCutInSpec
        {
            get { return ResourceManager.GetString("UseCutInSpec", resourceCulture); }
        }

        public static string Vertical
        {
            get { return ResourceManager.GetString("Vertical", resourceCulture); }
        }

        public static string VerticalClearance
        {
            get { return ResourceManager.GetString("VerticalClearance", resourceCulture); }
        }

        public static string View
        {
            get { return ResourceManager.GetString("View", resourceCulture); }
        }

        public static string View2dSchematic
        {
            get { return ResourceManager.GetString("View2dSchematic", resourceCulture); }
        }

        public static string View2dSimple
        {
            get { return ResourceManager.GetString("View2dSimple", resourceCulture); }
        }

        public static string View3d
        {
            get { return ResourceManager.GetString("View3d", resourceCulture); }
        }

        public static string ViewAlign
        {
            get { return ResourceManager.GetString("ViewAlign", resourceCulture); }
        }

        public static string ViewClsLocalName
        {
            get { return ResourceManager.GetString("ViewClsLocalName", resourceCulture); }
        }

        public static string ViewCubeDepth
        {
            get { return ResourceManager.GetString("ViewCubeDepth", resourceCulture); }
        }

        public static string ViewCubeSection
        {
            get { return ResourceManager.GetString("ViewCubeSection", resourceCulture); }
        }

        public static string ViewCubeType
        {
            get { return ResourceManager.GetString("ViewCubeType", resourceCulture); }
        }

        public static string ViewDirBottom
        {
            get { return ResourceManager.GetString("ViewDirBottom", resourceCulture); }
        }

        public static string ViewDirection
        {
            get { return ResourceManager.GetString("ViewDirection", resourceCulture); }
        }

        public static string ViewDirFront
        {
            get { return ResourceManager.GetString("ViewDirFront", resourceCulture); }
        }

        public static string ViewDirLeft
        {
            get { return ResourceManager.GetString("ViewDirLeft", resourceCulture); }
        }

        public static string ViewDirRight
        {
            get { return ResourceManager.GetString("ViewDirRight", resourceCulture); }
        }

        public static string ViewDirTop
        {
            get { return ResourceManager.GetString("ViewDirTop", resourceCulture); }
        }

        public static string ViewGraphicType
        {
            get { return ResourceManager.GetString("ViewGraphicType", resourceCulture); }
        }

        public static string ViewLock
        {
            get { return ResourceManager.GetString("ViewLock", resourceCulture); }
        }

        public static string ViewLocked
        {
            get { return ResourceManager.GetString("ViewLocked", resourceCulture); }
        }

        public static string ViewOrientName_Bottom
        {
            get { return ResourceManager.GetString("ViewOrientName_Bottom", resourceCulture); }
        }

        public static string ViewOrientName_Custom
        {
            get { return ResourceManager.GetString("ViewOrientName_Custom", resourceCulture); }
        }

        public static string ViewOrientName_Front
        {
            get { return ResourceManager.GetString("ViewOrientName_Front", resourceCulture); }
        }

        public static string ViewOrientName_Left
        {
            get { return ResourceManager.GetString("ViewOrientName_Left", resourceCulture); }
        }

        public static string ViewOrientName_Rear
        {
            get { return ResourceManager.GetString("ViewOrientName_Rear", resourceCulture); }
        }

        public static string ViewOrientName_Right
        {
            get { return ResourceManager.GetString("ViewOrientName_Right", resourceCulture); }
        }

        public static string ViewOrientName_Top
        {
            get { return ResourceManager.GetString("ViewOrientName_Top", resourceCulture); }
        }

        public static string ViewPresentType
        {
            get { return ResourceManager.GetString("ViewPresentType", resourceCulture); }
        }

        public static string ViewProjUpd
        {
            get { return ResourceManager.GetString("ViewProjUpd", resourceCulture); }
        }

        public static string ViewUnlock
        {
            get { return ResourceManager.GetString("ViewUnlock", resourceCulture); }
        }

        public static string Volume
        {
            get { return ResourceManager.GetString("Volume", resourceCulture); }
        }

        public static string VPFromModel
        {
            get { return ResourceManager.GetString("VPFromModel", resourceCulture); }
        }

        public static string VPFromObject
        {
            get { return ResourceManager.GetString("VPFromObject", resourceCulture); }
        }

        public static string VPFromSheet
        {
            get { return ResourceManager.GetString("VPFromSheet", resourceCulture); }
        }

        public static string VPFromUser
        {
            get { return ResourceManager.GetString("VPFromUser", resourceCulture); }
        }

        public static string Washer
        {
            get { return ResourceManager.GetString("Washer", resourceCulture); }
        }

        public static string Welded
        {
            get { return ResourceManager.GetString("Welded", resourceCulture); }
        }

        public static string WeldedSeam3dClsName
        {
            get { return ResourceManager.GetString("WeldedSeam3dClsName", resourceCulture); }
        }

        public static string Width
        {
            get { return ResourceManager.GetString("Width", resourceCulture); }
        }

        public static string WithoutViews
        {
            get { return ResourceManager.GetString("WithoutViews", resourceCulture); }
        }

        public static string WithViews
        {
            get { return ResourceManager.GetString("WithViews", resourceCulture); }
        }

        public static string XAlignment
        {
            get { return ResourceManager.GetString("XAlignment", resourceCulture); }
        }

        public static string XOffset
        {
            get { return ResourceManager.GetString("XOffset", resourceCulture); }
        }

        public static string XRotation
        {
            get { return ResourceManager.GetString("XRotation", resourceCulture); }
        }

        public static string YAlignment
        {
            get { return ResourceManager.GetString("YAlignment", resourceCulture); }
        }

        public static string Yes
        {
            get { return ResourceManager.GetString("Yes", resourceCulture); }
        }

        public static string YOffset
        {
            get { return ResourceManager.GetString("YOffset", resourceCulture); }
        }

        public static string YRotation
        {
            get { return ResourceManager.GetString("YRotation", resourceCulture); }
        }

        public static string ZAlignment
        {
            get { return ResourceManager.GetString("ZAlignment", resourceCulture); }
        }

        public static string ZRotation
        {
            get { return ResourceManager.GetString("ZRotation", resourceCulture); }
        }

        public static string AttachmentType_ObjectEnd
        {
            get { return ResourceManager.GetString("AttachmentType_ObjectEnd", resourceCulture); }
        }

        public static string AttachmentType_ObjectSide
        {
            get { return ResourceManager.GetString("AttachmentType_ObjectSide", resourceCulture); }
        }

        public static string AttachmentType_AxesIntersection
        {
            get { return ResourceManager.GetString("AttachmentType_AxesIntersection", resourceCulture); }
        }

        public static string ObjectAlignment_Left
        {
            get { return ResourceManager.GetString("ObjectAlignment_Left", resourceCulture); }
        }

        public static string ObjectAlignment_Right
        {
            get { return ResourceManager.GetString("ObjectAlignment_Right", resourceCulture); }
        }
    }
}
