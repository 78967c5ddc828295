namespace Pelvira.Architecture.Controls {
    /// <summary>
    ///   The culture of the room dialogs' strings, which the architecture's start sets; the dialogs that read them are built from renlelia's copies.
    /// </summary>
    internal class RoomDialogResources {

        private static global::System.Globalization.CultureInfo resourceCulture;

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
    }
}
