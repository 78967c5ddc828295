/*
 * Holds an enum of common IFC categories alongside lowercase string constants for IFC entity names
 * and short element names. IfcDefault comes first, so it is the enum's zero and default value. The
 * class itself does not link any constant to an enum member.
 */
namespace McBimChecking {
    public class IfcCommonTypeMapping {
        public enum IfcCommonType {
            IfcDefault,
            IfcBuilding,
            IfcColumn,
            IfcDoor,
            IfcProject,
            IfcRoof,
            IfcSite,
            IfcSlab,
            IfcSpace,
            IfcStair,
            IfcStorey,
            IfcWall,
            IfcWindow
        }

        public const string IfcProject = "ifcproject";
        public const string IfcSite = "ifcsite";
        public const string IfcBuilding = "ifcbuilding";
        public const string IfcStorey = "ifcbuildingstorey";
        public const string IfcSpace = "ifcspace";
        /// <summary>
        /// Unlike the others, this constant and the next have no matching enum member.
        /// </summary>
        public const string IfcSpaceBoundary = "ifcrelspaceboundary";
        public const string IfcOpeningElement = "ifcopeningelement";
        public const string Window = "window";
        public const string Door = "door";
        public const string Column = "column";
        public const string Slab = "slab";
        public const string Wall = "wall";
        public const string Stair = "stair";
        public const string Space = "space";
        public const string Roof = "roof";
    }
}
