using System.ComponentModel;
using System.Windows.Media;
using Pelvira.Wpf.Media;

namespace Pelvira.Wpf.ViewModels.Commands
{
    /// <summary>
    /// A DelegateCommand with what a menu or a button shows: caption, description and images
    /// (given directly or by the host's common image number).
    /// </summary>
    public class UICommand : DelegateCommand, INotifyPropertyChanged
    {
        private string _name;
        private string _description;
        private ImageSource _enabledImage;
        private ImageSource _disabledImage;
        private int _commonImageIdentifier = -1;

        public UICommand(string name) : base(name)
        {
            _name = name;
        }

        public UICommand(ExecuteCallback execute) : base(execute)
        {
        }

        public UICommand(ExecuteCallback execute, CanExecuteCallback canExecute) : base(execute, canExecute)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public override string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged(nameof(Name)); OnPropertyChanged(nameof(DisplayName)); }
        }

        /// <summary>
        /// The caption shown: the name.
        /// </summary>
        public string DisplayName
        {
            get { return _name; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged(nameof(Description)); }
        }

        /// <summary>
        /// Number of the image in the host's common image list; setting it loads both images.
        /// </summary>
        public int CommonImageIdentifier
        {
            get { return _commonImageIdentifier; }
            set
            {
                _commonImageIdentifier = value;
                EnabledImage = McImageService.GetCommonImage(value);
                DisabledImage = McImageService.GetCommonGrayedOutImage(value);
                OnPropertyChanged(nameof(CommonImageIdentifier));
            }
        }

        public ImageSource EnabledImage
        {
            get { return _enabledImage; }
            set { _enabledImage = value; OnPropertyChanged(nameof(EnabledImage)); }
        }

        public ImageSource DisabledImage
        {
            get { return _disabledImage; }
            set { _disabledImage = value; OnPropertyChanged(nameof(DisabledImage)); }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
