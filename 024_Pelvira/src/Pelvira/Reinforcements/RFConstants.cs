/*
 * Six classes hold subtype names as public static strings, and their constructors do nothing, so
 * the values are read through the class name. The fields are neither readonly nor const, so any
 * code can reassign them and every later reader sees the change.
 */
namespace Pelvira.Reinforcements
{
    public class PartRodSubTypes
    {
        public PartRodSubTypes()
        {
        }
        // Fields
        public static string CATCH = "Catch";
        public static string CLAMP = "Clamp";
        public static string CLAW = "Claw";
        public static string HINGE = "Hinge";
        /// <summary>
        /// The field name and its value differ: ROD holds "PartRod", not "Rod".
        /// </summary>
        public static string ROD = "PartRod";
        public static string STUD = "Stud";
    }

    public class ProductSubTypes
    {
        public ProductSubTypes()
        {
        }

	    // Fields
		public static string EMBEDDED = "Embedded";
		public static string FRAME = "Frame";
		public static string PRODUCT = "Product";
    }

    public class BlockSubTypes
    {
        public BlockSubTypes()
        {
        }
        // Fields
        public static string BLOCK = "Block";
        public static string EDGE = "Edge";
        public static string SLAB = "Slab";
    }

    public class ElementSubTypes
    {
        public ElementSubTypes()
        {
        }
        // Fields
        public static string ELEMENT = "Element";
    }

    public class PartMRSubTypes
    {
        public PartMRSubTypes()
        {
        }
        // Fields
        public static string METALL_ROLLING = "PartMR";
    }

    public class GridSubTypes
    {
        public GridSubTypes()
        {
        }
        // Fields
        public static string GRID = "Grid";
    }
}
