/*
 * A WPF window base class that saves and restores its placement, tracks validation errors and
 * answers native window messages. On initialisation it loads the placement flags given by
 * PersistedParameters and then lets LoadFromRegistryStorage subscribers read more values; on
 * closing it saves the same way through SaveToRegistryStorage. Validation.Error events from child
 * bindings update an error count, which drives DataIsValid and HasValidationErrors; the latter is
 * pushed into a ValidatingViewModel data context. A native hook handles the help message and a
 * host keep-focus message. Static Loaded and Closing handlers give other windows a fixed minimum
 * size and no maximise or minimise buttons.
 */
using Pelvira.AplicationServices;

using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Controls;
using Pelvira.Wpf.Extensions;
using Pelvira.Wpf.ViewModels;
using System.Runtime.InteropServices;
using System.Windows.Data;

namespace Pelvira.Wpf {
	public class McWindow : Window {

		/// <summary>
		/// Chooses how WndProc answers the host keep-focus message: Ignore leaves it unhandled,
		/// GiveFocusToPlatform answers 0 and KeepFocus answers 1.
		/// </summary>
		public enum wmHostKeepFocus : int { Ignore, GiveFocusToPlatform, KeepFocus }

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern bool IsWindow(IntPtr hWnd);

		/// <summary>
		/// Validation.Error bubbles only from bindings with NotifyOnValidationError set, so the
		/// error count covers every such binding in the window.
		/// </summary>
		public McWindow() {
			// Set as a local value, so each McWindow starts with it on whatever the shared
			// attached property's default is.
			SpecialCloseBehaviorEnabled = true;

			AddHandler(Validation.ErrorEvent, new RoutedEventHandler(OnValidationError));
			DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
		}

		/// <summary>
		/// Read-only outside this class; OnValidationError sets it through its key, and it starts
		/// as true.
		/// </summary>
		public bool DataIsValid { get { return (bool)GetValue(DataIsValidProperty); } }

		public bool HasValidationErrors {
			get { return (bool)GetValue(HasValidationErrorsProperty); }
			set { SetValue(HasValidationErrorsProperty, value); }
		}

		public ICommand HelpCommand {
			get { return (ICommand)GetValue(HelpCommandProperty); }
			set { SetValue(HelpCommandProperty, value); }
		}

		public object HelpCommandParameter {
			get { return GetValue(HelpCommandParameterProperty); }
			set { SetValue(HelpCommandParameterProperty, value); }
		}

		public string HelpID {
			get { return (string)GetValue(HelpIDProperty); }
			set { SetValue(HelpIDProperty, value); }
		}

		public bool HelpEnabled {
			get { return (bool)GetValue(HelpEnabledProperty); }
			set { SetValue(HelpEnabledProperty, value); }
		}

		public bool SpecialCloseBehaviorEnabled {
			get { return (bool)GetValue(SpecialCloseBehaviorEnabledProperty); }
			set { SetValue(SpecialCloseBehaviorEnabledProperty, value); }
		}

		/// <summary>
		/// Counts the errors currently reported: Added raises it by one, Removed lowers it by one.
		/// </summary>
		private int ValidationErrorCount { get { return (int)GetValue(ValidationErrorCountProperty); } }

		/// <summary>
		/// Flags passed to WindowExtensions on both load and save; derived windows override this to
		/// choose which placement values persist.
		/// </summary>
		virtual protected WindowPersistedParameters PersistedParameters { get { return WindowPersistedParameters.None; } }

		/// <summary>Raised when the window closes, after its placement is saved: more values to save with it.</summary>
		public event EventHandler<RegistryStorageOperationEventArgs> SaveToRegistryStorage;

		/// <summary>Raised when the window is initialised, after its placement is loaded: more values to load.</summary>
		public event EventHandler<RegistryStorageOperationEventArgs> LoadFromRegistryStorage;

		/// <summary>
		/// Derived windows override this to take part in the host keep-focus message; the default
		/// leaves it to other handlers.
		/// </summary>
		virtual protected wmHostKeepFocus HostKeepFocusMessage { get { return wmHostKeepFocus.Ignore; } }

		/// <summary>
		/// The owner is set before the modal loop starts; if the handle is not a live window, the
		/// dialog opens without an owner.
		/// </summary>
		public Nullable<Boolean> ShowDialog(IntPtr hWndOwner) {
			SetWin32Owner(hWndOwner);
			return base.ShowDialog();
		}

		/// <summary>
		/// Makes a native window the owner. An owner handle that is not a live window is skipped,
		/// and the window then has no owner.
		/// </summary>
		public void SetWin32Owner(IntPtr hWndOwner) {
			if (IsWindow(hWndOwner))
				new WindowInteropHelper(this).Owner = hWndOwner;
		}

		protected override void OnClosing(CancelEventArgs e) {
			base.OnClosing(e);
			// Placement is written first, then subscribers add their own values to the same
			// storage object that GetStorage returns.
			WindowExtensions.SaveParameters(this, PersistedParameters);
			SaveToRegistryStorage?.Invoke(this, new RegistryStorageOperationEventArgs(WindowExtensions.GetStorage(this)));
		}

		/// <summary>
		/// Runs after markup values are applied, so whatever LoadParameters sets lands over them.
		/// </summary>
		protected override void OnInitialized(EventArgs e) {
			base.OnInitialized(e);

			bool widthPersistent = (PersistedParameters & WindowPersistedParameters.Width) != 0;
			bool heightPersistent = (PersistedParameters & WindowPersistedParameters.Height) != 0;

			WindowExtensions.LoadParameters(this, PersistedParameters);
			LoadFromRegistryStorage?.Invoke(this, new RegistryStorageOperationEventArgs(WindowExtensions.GetStorage(this)));
		}

		/// <summary>
		/// The hook is added before the base call. Without an HwndSource, WndProc never runs, so
		/// help and keep-focus messages go unanswered and only a debug message is written.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e) {
			HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
			if (source != null) {
				source.AddHook(new HwndSourceHook(WndProc));
			} else {
				StringBuilder warning = new StringBuilder();
				warning.Append("Can't get HwndSource for \"");
				warning.Append(this.ToString());
				warning.Append("\" dialog, help button may not work.");
				McContext.DebugOutputMessage(warning.ToString());
			}

			base.OnSourceInitialized(e);
		}

		/// <summary>
		/// The binding path is relative to the new data context, and OneWayToSource copies the
		/// window's flag into ViewHasValidationErrors. Any other context clears the binding, so a
		/// previous view model stops receiving updates.
		/// </summary>
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
			if (e.NewValue is ValidatingViewModel)
				SetBinding(HasValidationErrorsProperty, new Binding("ViewHasValidationErrors") { Mode = BindingMode.OneWayToSource });
			else
				BindingOperations.ClearBinding(this, HasValidationErrorsProperty);
		}

		/// <summary>
		/// Example: two Added events give count 2 and DataIsValid false; one Removed leaves 1,
		/// still invalid; a second Removed gives 0, which clears HasValidationErrors and sets
		/// DataIsValid true.
		/// </summary>
		private void OnValidationError(object sender, RoutedEventArgs e) {
			ValidationErrorEventAction action = ((ValidationErrorEventArgs)e).Action;

			switch (action) {
				case ValidationErrorEventAction.Added:
					SetValue(ValidationErrorCountPropertyKey, ValidationErrorCount + 1);
					break;
				case ValidationErrorEventAction.Removed:
					SetValue(ValidationErrorCountPropertyKey, ValidationErrorCount - 1);
					break;
			}

			bool hasErrors = (ValidationErrorCount > 0);
			HasValidationErrors = hasErrors;
			SetValue(DataIsValidPropertyKey, !hasErrors);
		}

		/// <summary>
		/// For the help message, a disabled HelpEnabled swallows it. A HelpCommand takes precedence
		/// over HelpID and marks the message handled even when CanExecute is false. With neither
		/// set, it passes on unhandled. Every path except keep-focus returns zero.
		/// </summary>
		virtual protected IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled) {
			if (McWindow.WM_HELP == msg) {
				if (HelpEnabled) {
					if (HelpCommand != null) {
						if (HelpCommand.CanExecute(HelpCommandParameter))
							HelpCommand.Execute(HelpCommandParameter);
						handled = true;
					} else if (!String.IsNullOrEmpty(HelpID)) {
						McContext.CallHelp(HelpID, hWnd);
						handled = true;
					}
				} else
					handled = true;
			} else if (McWindow.WM_HOST_KEEP_FOCUS == msg) {
				// With Ignore, both branches are skipped, and the message falls through unhandled
				// with zero.
				if ((wmHostKeepFocus.GiveFocusToPlatform == HostKeepFocusMessage)) {
					handled = true;
					return new IntPtr(0);
				} else if ((wmHostKeepFocus.KeepFocus == HostKeepFocusMessage)) {
					handled = true;
					return new IntPtr(1);
				}
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// Removes both shared handlers, so a closed window keeps no subscription to them; Closing
		/// was added by CommonWindow_Loaded.
		/// </summary>
		public static void CommonWindow_Closing(object sender, CancelEventArgs e) {
			Window oWindow = sender as Window;
			if (oWindow != null) {
				oWindow.Loaded -= CommonWindow_Loaded;
				oWindow.Closing -= CommonWindow_Closing;
			}
		}

		/// <summary>
		/// A caller attaches this to a window's Loaded event. For a window sized to content in both
		/// directions, its first laid-out size becomes its minimum: a window that loads at 400 by
		/// 300 cannot then be shrunk below that.
		/// </summary>
		public static void CommonWindow_Loaded(object sender, RoutedEventArgs e) {
			Window oWindow = sender as Window;
			if (oWindow != null) {
				oWindow.RemoveMaxMinButtons();
				oWindow.Closing += new CancelEventHandler(CommonWindow_Closing);


				if (SizeToContent.WidthAndHeight == oWindow.SizeToContent) {
					oWindow.MinHeight = oWindow.ActualHeight;
					oWindow.MinWidth = oWindow.ActualWidth;
				}
			}
		}

		private static readonly DependencyPropertyKey DataIsValidPropertyKey = DependencyProperty.RegisterReadOnly("DataIsValid", typeof(Boolean), typeof(McWindow), new PropertyMetadata(true));
		private static readonly DependencyPropertyKey ValidationErrorCountPropertyKey = DependencyProperty.RegisterReadOnly("ValidationErrorCount", typeof(int), typeof(McWindow), new PropertyMetadata(0));

        public static readonly DependencyProperty DataIsValidProperty = DataIsValidPropertyKey.DependencyProperty;
		public static readonly DependencyProperty HasValidationErrorsProperty = DependencyProperty.Register("HasValidationErrors", typeof(Boolean), typeof(McWindow), new PropertyMetadata(false));
		public static readonly DependencyProperty HelpCommandProperty = DependencyProperty.Register("HelpCommand", typeof(ICommand), typeof(McWindow), new PropertyMetadata(null));
		public static readonly DependencyProperty HelpCommandParameterProperty = DependencyProperty.Register("HelpCommandParameter", typeof(Object), typeof(McWindow), new PropertyMetadata(null));
		public static readonly DependencyProperty HelpIDProperty = DependencyProperty.Register("HelpID", typeof(String), typeof(McWindow), new PropertyMetadata(null));
		public static readonly DependencyProperty HelpEnabledProperty = DependencyProperty.Register("HelpEnabled", typeof(Boolean), typeof(McWindow), new PropertyMetadata(true));
		public static readonly DependencyProperty SpecialCloseBehaviorEnabledProperty = Pelvira.Wpf.AttachedProperties.WindowAttached.SpecialCloseBehaviorEnabledProperty.AddOwner(typeof(McWindow));

		public static readonly DependencyProperty ValidationErrorCountProperty = ValidationErrorCountPropertyKey.DependencyProperty;
		
		/// <summary>
		/// The standard Windows help message, sent when the user presses F1; the field is protected
		/// so derived WndProc overrides can compare against it.
		/// </summary>
		protected static int WM_HELP = 0x0053;
		/// <summary>
		/// Message id answered in WndProc according to HostKeepFocusMessage.
		/// </summary>
		protected static int WM_HOST_KEEP_FOCUS = 0x7101;

	}
}
