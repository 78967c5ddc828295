/*
 * Supplies the display names for the kinds of reinforcement objects, such as bars, loops, staples,
 * pins and grids, as read-only static properties. Most of the names are read from
 * Resources.Strings each time they are accessed. Two of them are fixed literals in the code. The
 * class holds no state, so callers can read any property at any time.
 */
using Pelvira;
using Pelvira.Runtime;
using Pelvira.Wpf;
using Pelvira.Wpf.Controls;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.DatabaseServices;
using McKM;

namespace McKM
{
    /// <summary>
    /// Названия типов арматурных объектов
    /// </summary>
    public static class RfObjectsTypes
    {


        public static string ReinforsPart
        {
            get
            {
                return Resources.Strings.Rf_ReinforsPart;
            }
        }

        public static string StressArmature
        {
            get
            {
                return Resources.Strings.Rf_StressArmature;
            }
        }

        public static string MountingLoop
        {
            get
            {
                return Resources.Strings.Rf_MountingLoop;
            }
        }

        /// <summary>
        /// Staple and Pin read resource keys without the Rf_ prefix that the other resource-backed
        /// names use.
        /// </summary>
        public static string Staple
        {
            get
            {
                return Resources.Strings.Staple;
            }
        }

        public static string LockingBar
        {
            get
            {
                return Resources.Strings.Rf_LockingBar;
            }
        }

        public static string ClampBar
        {
            get
            {
                return Resources.Strings.Rf_ClampBar;
            }
        }

        public static string Pin
        {
            get
            {
                return Resources.Strings.Pin;
            }
        }
        /// <summary>
        /// This name and ReinforcementProduct are fixed literals and do not go through
        /// Resources.Strings, so they stay the same whatever resources are loaded.
        /// </summary>
        public static string EmbeddedProducts
        {
            get
            {
                return "Закладные изделия";
            }
        }
        public static string ReinforcementProduct
        {
            get
            {
                return "Арматурное изделие";
            }
        }
        public static string Grid
        {
            get
            {
                return Resources.Strings.Rf_Grid;
            }
        }
    }
}
