namespace Pelvira.Architecture.Controls
{
    using Pelvira;
    using Pelvira.DatabaseServices;
    using Pelvira.Geometry;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0"), DebuggerNonUserCode, CompilerGenerated]
    internal class RoomsTableResources
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal RoomsTableResources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new System.Resources.ResourceManager("Multicad.Architecture.Controls.Rooms_Table_Dialog.RoomsTableResources", typeof(RoomsTableResources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string Area_m
        {
            get
            {
                return ResourceManager.GetString("Area_m", resourceCulture);
            }
        }

        internal static string EditTableConfiguration
        {
            get
            {
                return ResourceManager.GetString("EditTableConfiguration", resourceCulture);
            }
        }

        internal static string Floor
        {
            get
            {
                return ResourceManager.GetString("Floor", resourceCulture);
            }
        }

        internal static string Lenght_m
        {
            get
            {
                return ResourceManager.GetString("Lenght_m", resourceCulture);
            }
        }

        internal static string Message_NoSelectedFinishingItems
        {
            get
            {
                return ResourceManager.GetString("Message_NoSelectedFinishingItems", resourceCulture);
            }
        }

        internal static string NamesOfRooms
        {
            get
            {
                return ResourceManager.GetString("NamesOfRooms", resourceCulture);
            }
        }

        internal static string Plinths
        {
            get
            {
                return ResourceManager.GetString("Plinths", resourceCulture);
            }
        }

        internal static string RoomNumber
        {
            get
            {
                return ResourceManager.GetString("RoomNumber", resourceCulture);
            }
        }

        internal static string RoomNumberAndName
        {
            get
            {
                return ResourceManager.GetString("RoomNumberAndName", resourceCulture);
            }
        }

        internal static string SelectTable_Prompt
        {
            get
            {
                return ResourceManager.GetString("SelectTable_Prompt", resourceCulture);
            }
        }
    }
}
