using System;

namespace Pelvira.Wpf
{
    /// <summary>
    /// Interaction logic for McDialogPrototype.xaml
    /// </summary>
    public partial class McDialogPrototype : McWindow
    {
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public McDialogPrototype() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Конструктор, использующий указанные параметры.
        /// </summary>
        /// <param name="handle">Хэндл окна для установки в качестве владельца.</param>
        /// <param name="model">Модель данных окна.</param>
        public McDialogPrototype(IntPtr handle, Object model)
            : base()
        {
            InitializeComponent();

            //- Установка владельца
            System.Windows.Interop.WindowInteropHelper windowInteropHelper = new System.Windows.Interop.WindowInteropHelper(this);
            // Makes the host window identified by the native handle the owner, which keeps this
            // dialog in front of that window.
            windowInteropHelper.Owner = handle;

            //- Установка модели данных
            this.DataContext = model;
            // This handler is attached only in this constructor, not in the default one.
            this.Loaded += new System.Windows.RoutedEventHandler(McWindow.CommonWindow_Loaded);
        }

        /// <summary>
        /// Параметры сохраняемы при использовании.
        /// </summary>
        protected override Extensions.WindowPersistedParameters PersistedParameters
        {
            get
            {
                // Both the window size and its location are persisted.
                return Extensions.WindowPersistedParameters.SizeAndLocation;
            }
        }
    }
}
