namespace McKM.UI.ViewModels
{
    public class ColorItemViewModel : Pelvira.Wpf.ViewModels.ViewModelBase
    {
        /// <summary>
        /// White is only a field initializer; the constructor always replaces it with the passed
        /// color.
        /// </summary>
        private System.Drawing.Color m_Color = System.Drawing.Color.White;

        public ColorItemViewModel(System.Drawing.Color color)
        {
            m_Color = color;
        }

        public System.Drawing.Color Color
        {
            get { return m_Color; }
        }

        /// <summary>
        /// Name display
        /// </summary>
        public string DisplayName
        {
            // Recomputed from the color on each read; no change notification is needed because the
            // color has no setter.
            get { return Renlelia.Gate.IMGate.Gate.FormatColorValue(m_Color); }
             
        }
    }
}
