using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Renlelia.Gate
{
    /// <summary>
    /// The gate through which the controls of the libraries and the plug-ins reach the host: its
    /// platform, culture, images, services, data paths, layers, line types and colours. The core
    /// puts its implementation (Renlelia.IMGateImpl) in Gate when it starts.
    /// </summary>
    public abstract class IMGate
    {
        /// <summary>The host's context services that CallService opens.</summary>
        public enum ContextServiceType
        {
            Help,
            Options
        }

        /// <summary>The gate of the running host.</summary>
        public static IMGate Gate;

        public abstract int GetPlatformId();

        public abstract bool IsFieldsEnabled();

        public abstract CultureInfo GetCulture();

        public abstract Image GetCommonImage(int image);

        public abstract Image GetCommonDisabledImage(int image);

        public abstract void CallService(ContextServiceType service, string id, IntPtr parent);

        public abstract string GetDataPath(int index);

        public abstract Icon GetAppIcon();

        /// <summary>The text of a colour that has no name of its own.</summary>
        public abstract string FormatColorValue(Color color);

        /// <summary>The names of the layers of the active drawing.</summary>
        public abstract ICollection<string> GetLayers();

        /// <summary>The names of the line types of the drawing style.</summary>
        public abstract ICollection<string> GetLinetypes();

        /// <summary>Lets the user pick a colour in the host's colour dialog, starting from a colour.</summary>
        public abstract Color ShowNativeColorDialog(Color color, IWin32Window owner);
    }
}
