namespace Renlelia.GUI.WPF.Themes {
    
    
    /// <summary>
    /// defaultMcPropertyGrid
    /// </summary>
    public partial class defaultMcPropertyGrid : System.Windows.ResourceDictionary {
        
        public defaultMcPropertyGrid() {
            InitializeComponent();
        }
        
        public void McTextBox_LostKeyboardFocus(object sender, System.Windows.RoutedEventArgs e) {
            Renlelia.WPF.Controls.McTextBox tb = sender as Renlelia.WPF.Controls.McTextBox;
            
            if ((tb != null)) {
                tb.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
            }
        }
    }
}
