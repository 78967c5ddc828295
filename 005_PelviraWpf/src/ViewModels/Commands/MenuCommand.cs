namespace Pelvira.Wpf.ViewModels.Commands
{
    /// <summary>A command of a menu: a UI command with the header that its menu item shows.</summary>
    public class MenuCommand : UICommand
    {
        private string _header;

        public MenuCommand(string name) : base(name)
        {
        }

        public string Header
        {
            get { return _header; }
            set { _header = value; OnPropertyChanged(nameof(Header)); }
        }
    }
}
