using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Media;
using Pelvira.Wpf.Media;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Wpf.Menus
{
	/// <summary>
	/// <para>Интерфейс класса, предоставляющего доступ к
	///     данным для управления пунктом меню.</para>
	/// <para>Interface of the menu item data context class.</para>
	/// </summary>
	public class MenuItemViewModel : ViewModelBase
	{
		#region PRIVATE FIELDS

		private ICommand _command;
		private object _commandParameter;
		private object _header;
		private ImageSource _normalImage;
		private ImageSource _grayedImage;
		private string _inputGestureText;
	    private bool _checkable;
		private bool _checked;
		/// <summary>
		/// -1 means no common image is set. Any value of 0 or more picks an image by id.
		/// </summary>
		private int _commonImageIdentifier = -1;
		private MenuItemCollection _items;
		private object _tag;
		private bool _sealed;

		#endregion PRIVATE FIELDS

		#region CONSTRUCTORS

		/// <summary>
		/// <para>Конструктор по умолчанию.</para>
		/// <para>Default constructor.</para>
		/// </summary>
		public MenuItemViewModel( )
		{
			// Nothing
		}
		
		/// <summary>
		/// <para>Универсальный конструктор.</para>
		/// <para>Generic constructor.</para>
		/// </summary>
		/// <param name="command">
		/// <para>Команда пункта меню.</para>
		/// <para>Command of the menu item.</para>
		/// </param>
		public MenuItemViewModel( ICommand command )
		{
			_command = command;
		}
		
		/// <summary>
		/// <para>Универсальный конструктор.</para>
		/// <para>Generic constructor.</para>
		/// </summary>
		/// <param name="command">
		/// <para>Команда пункта меню.</para>
		/// <para>Command of the menu item.</para>
		/// </param>
		/// <param name="parameter">
		/// <para>Параметр команды пункта меню.</para>
		/// <para>Command parameter of the menu item.</para>
		/// </param>
		public MenuItemViewModel( ICommand command, object parameter )
			: this( command )
		{
			_commandParameter = parameter;
		}
		
		/// <summary>
		/// <para>Универсальный конструктор.</para>
		/// <para>Generic constructor.</para>
		/// </summary>
		/// <param name="header">
		/// <para>Заголовок пункта меню.</para>
		/// <para>Header (text) of the menu item.</para>
		/// </param>
		public MenuItemViewModel( object header )
		{
			_header = header;
		}
		
		/// <summary>
		/// <para>Универсальный конструктор.</para>
		/// <para>Generic constructor.</para>
		/// </summary>
		/// <param name="header">
		/// <para>Заголовок пункта меню.</para>
		/// <para>Header (text) of the menu item.</para>
		/// </param>
		/// <param name="items">
		/// <para>Элементы подменю.</para>
		/// <para>Sub-items.</para>
		/// </param>
		public MenuItemViewModel( object header, MenuItemCollection items )
			: this( header )
		{
			_items = items;
		}
		
		/// <summary>
		/// <para>Универсальный конструктор.</para>
		/// <para>Generic constructor.</para>
		/// </summary>
		/// <param name="header">
		/// <para>Заголовок пункта меню.</para>
		/// <para>Header (text) of the menu item.</para>
		/// </param>
		/// <param name="image">
		/// <para>Изображение пункта меню в обычном состоянии.</para>
		/// <para>Image of the menu item in the normal state.</para>
		/// </param>
		/// <param name="grayedImage">
		/// <para>Изображение пункта меню в неактивном состоянии.</para>
		/// <para>Image of the menu item in the disabled state.</para>
		/// </param>
		public MenuItemViewModel( object header, ImageSource image, ImageSource grayedImage )
			: this( header )
		{
			_normalImage = image;
			_grayedImage = grayedImage;
		}

		#endregion CONSTRUCTORS

		#region PUBLIC METHODS

		#region Events management
		
		/// <summary>
		/// <para>Событие, возникающее в случае присваивания
        ///     значения <c>true</c> свойству управления
        ///     состоянием выбора пункта меню.</para>
		/// <para>Event which occurs when the
        ///     <c>true</c> value is set to the menu item
        ///     check state property.</para>
		/// </summary>
		public event EventHandler Checked;
		
		/// <summary>
		/// <para>Вызывает событие "Checked".</para>
		/// <para>Raises the "Checked" event.</para>
		/// </summary>
		protected virtual void OnChecked( )
		{
			if ( Checked != null )
			{
				Checked( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// <para>Событие, возникающее в случае присваивания
        ///     значения <c>false</c> свойству управления
        ///     состоянием выбора пункта меню.</para>
		/// <para>Event which occurs when the
        ///     <c>false</c> value is set to the menu item
        ///     check state property.</para>
		/// </summary>
		public event EventHandler Unchecked;

		/// <summary>
		/// <para>Вызывает событие "Unchecked".</para>
		/// <para>Raises the "Unchecked" event.</para>
		/// </summary>
		protected virtual void OnUnchecked( )
		{
			if ( Unchecked != null )
			{
				Unchecked( this, EventArgs.Empty );
			}
		}

		#endregion Events management

		/// <summary>
		/// <para>Запирает настройки пункта меню, что
        ///     предотвращает дальнейшие исправления.</para>
		/// <para>Locks the menu item resources so
        ///     further modifications are no longer permitted.</para>
		/// </summary>
		public virtual void Seal( )
		{
			// Sealing is one-way; no member ever clears it. IsChecked stays writable and does not
			// check the seal, and reading Items may still create a collection lazily.
			_sealed = true;
		}

		#endregion PUBLIC METHODS

		#region PROTECTED METHODS
		
		/// <summary>
		/// <para>Извлекает заголовок пункта меню из команды.</para>
		/// <para>Gets the menu item header from the command.</para>
		/// </summary>
		protected virtual object GetHeaderFromCommand( )
		{
			ICommand command = this.Command;
			// RoutedUICommand is tested first, so its Text wins for a command that matches both
			// checks. Other command types give no header.
			return ( command is RoutedUICommand ? ((RoutedUICommand)command).Text :
					 ( command is UICommand ? ((UICommand)command).DisplayName : null ) );
		}

		/// <summary>
		/// <para>Извлекает изображение пункта меню
        ///     в обычном состоянии из команды.</para>
		/// <para>Gets the menu item image in the normal
        ///     state from the command.</para>
		/// </summary>
		protected virtual ImageSource GetImageFromCommand( )
		{
			ICommand command = this.Command;
			return ( command is UICommand ? ((UICommand)command).EnabledImage : null );
		}

		/// <summary>
		/// <para>Извлекает изображение пункта меню
        ///     в неактивном состоянии из команды.</para>
		/// <para>Gets the menu item image in the disabled
        ///     state from the command.</para>
		/// </summary>
		protected virtual ImageSource GetGrayedImageFromCommand( )
		{
			ICommand command = this.Command;
			return ( command is UICommand ? ((UICommand)command).DisabledImage : null );
		}

		/// <summary>
		/// <para>Извлекает вспомогательный текст, описывающий
        ///     символы быстрого доступа пункта меню.</para>
		/// <para>Gets the descriptive text for the key gestures
        ///     for this menu item.</para>
		/// </summary>
		protected virtual string GetInputGestureTextFromCommand( )
		{
			InputGestureCollection gestures = null;
			
			ICommand command = this.Command;
			if ( command is RoutedCommand )
			{
				gestures = ((RoutedCommand)command).InputGestures;
			}
			else
			if ( command is DelegateCommand )
			{
				gestures = ((DelegateCommand)command).InputGestures;
			}
			
			if ( gestures != null )
			{
				// Only the first KeyGesture is shown; mouse and other gestures are ignored. With
				// no key gesture the text is null.
				foreach ( InputGesture gesture in gestures )
				{
					if ( gesture is KeyGesture )
					{
						// A null culture asks WPF for the display string in the current culture's
						// format.
						return ( ( KeyGesture)gesture ).GetDisplayStringForCulture(null);
					}
				}
			}
			
			return null;
		}

		/// <summary>
		/// <para>Проверяет, запрещено ли обновление свойств пункта меню.</para>
		/// <para>Checks whether the menu item modification is prohibited.</para>
		/// </summary>
		/// <exception cref="InvalidOperationException">
		/// <para>Обновление свойств пункта меню запрещено.</para>
		/// <para>The menu item modification is prohibited.</para>
		/// </exception>
		protected virtual void VerifyWriteAccess( )
		{
			if ( IsSealed )
			{
				throw new InvalidOperationException( "Cannot modify sealed menu item." );
			}
		}

		#endregion

		#region PRIVATE METHODS

		/// <summary>
        /// <para>Выполняет операции, которые необходимо выполнить в
        ///     ответ на изменение свойств объекта, к которому
        ///     присоединена функция-обработчик. Это изменение инициировано
        ///     другим объектом в результате выполнения операций - источников
        ///     событий "PropertyChanged".</para>
        /// <para>Includes operations which must be executed in response to
        ///     respective changes in the object, to which the handler belongs.
        ///     The changes are initiated by the return in result of "PropertyChanged".</para>
		/// </summary>
		/// <param name="sender">
		/// <para>Объект, в котором произошло событие.</para>
		/// <para>Fires the event.</para>
		/// </param>
		/// <param name="e">
		/// <para>Данные об источниках событий "PropertyChanged".</para>
		/// <para>Source data related to "PropertyChanged".</para>
		/// </param>
		private void OnUICommandPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			// Maps UICommand property names to this item's properties that fall back to them.
			// Their getters read the command when no local value is set, so the UI must re-query
			// them.
			switch ( e.PropertyName )
			{
				case "DisplayName":
					// Cause menu item refreshing
					//
					NotifyPropertyChanged( "Header" );
					break;

				case "DisabledImage":
					// Cause menu item refreshing
					//
					NotifyPropertyChanged( "GrayedImage" );
					break;

				case "EnabledImage":
					// Cause menu item refreshing
					//
					NotifyPropertyChanged( "NormalImage" );
					break;

				default:
					// Nothing
					break;
			}
		}
		
		#endregion PRIVATE METHODS

		#region PUBLIC PROPERTIES

		/// <summary>
		/// <para>Возвращает или устанавливает команду пункта меню.</para>
		/// <para>Gets or sets the command of the menu item.</para>
		/// </summary>
		public virtual ICommand Command
		{
			get
			{
				return _command;
			}
			set
			{
				// The seal check comes before the equality check, so assigning the same command to
				// a sealed item still throws.
				VerifyWriteAccess();
				
				if ( _command != value )
				{
					// Unsubscribes from the old command so the item does not keep handling its
					// changes.
					if ( _command is UICommand )
					{
						((UICommand)_command).PropertyChanged -= OnUICommandPropertyChanged;
					}
					
					_command = value;
					NotifyPropertyChanged( "Command" );
					
					// The handler is attached only by this setter. A command passed to a
					// constructor is stored directly and its property changes are not forwarded.
					if ( _command is UICommand )
					{
						((UICommand)_command).PropertyChanged += OnUICommandPropertyChanged;
					}
				}
			}
		}
		
		/// <summary>
		/// <para>Возвращает или устанавливает параметр команды
        ///     пункта меню.</para>
		/// <para>Gets or sets the command parameter.</para>
		/// </summary>
		public virtual object CommandParameter
		{
			get
			{
				return _commandParameter;
			}
			set
			{
				VerifyWriteAccess();
				
				// Compares by reference, so an equal but separate object, such as a boxed value,
				// still counts as a change.
				if ( _commandParameter != value )
				{
					_commandParameter = value;
					NotifyPropertyChanged( "CommandParameter" );
					
					// Refresh menu item state
					//
					ICommand command = this.Command;
					// A changed parameter can change CanExecute, so the state is asked for again.
					// Routed commands use the global requery; DelegateCommand raises its own
					// event.
					if ( command is RoutedCommand )
					{
						CommandManager.InvalidateRequerySuggested( );
					}
					else
					if ( command is DelegateCommand )
					{
						((DelegateCommand)command).RaiseCanExecuteChanged( );
					}
				}
            }
        }
		
		/// <summary>
		/// <para>Возвращает или устанавливает заголовок пункта меню.</para>
		/// <para>Gets or sets the menu item header.</para>
		/// </summary>
		public virtual object Header
		{
			get
			{
				// A local header overrides the command's text. Setting it to null falls back to
				// the command again.
				return _header ?? GetHeaderFromCommand( );
			}
			set
			{
				VerifyWriteAccess();
				
				if ( _header != value )
				{
					_header = value;
					NotifyPropertyChanged( "Header" );
				}
			}
		}

		/// <summary>
		/// <para>Возвращает или устанавливает идентификатор изображения пункта меню,
        ///     находящийся в общей иконке PelviRa. Если этот идентификатор установлен,
        ///     свойства "NormalImage" и "GrayedImage" получают соответствующие значения из
        ///     иконки PelviRa.</para>
		/// <para>Gets or sets the common image identifier for the menu item.
        ///     This sets the appropriate value of "NormalImage" and "GrayedImage".</para>
		/// </summary>
		public virtual int CommonImageIdentifier
		{
			get
			{
				return _commonImageIdentifier;
			}
			set
			{
    			// Unlike the other setters, this one always notifies and reassigns both images,
    			// even when the value is unchanged.
    			VerifyWriteAccess();

				_commonImageIdentifier = value;
				NotifyPropertyChanged( "CommonImageIdentifier" );
				
				if ( _commonImageIdentifier >= 0 )
				{
					NormalImage  = McImageService.GetCommonImage( _commonImageIdentifier );
					GrayedImage  = McImageService.GetCommonGrayedOutImage( _commonImageIdentifier );
				}
				else
				{
					// Clearing the local images makes the getters fall back to the command's
					// images, not to none.
					NormalImage = null;
					GrayedImage = null;
				}
			}
		}

		/// <summary>
		/// <para>Возвращает или устанавливает изображение пункта меню в обычном состоянии.</para>
		/// <para>Gets or sets the menu item image in the normal state.</para>
		/// </summary>
		public virtual ImageSource NormalImage
		{
			get
			{
				// A null local image means the command's EnabledImage is used.
				return _normalImage ?? GetImageFromCommand( );
			}
			set
			{
				VerifyWriteAccess();

                if ( _normalImage != value )
                {
					_normalImage = value;
					NotifyPropertyChanged( "NormalImage" );
				}
			}
		}

		/// <summary>
		/// <para>Возвращает или устанавливает изображение пункта меню в неактивное состояние.</para>
		/// <para>Gets or sets the menu item image in the disabled state.</para>
		/// </summary>
		public virtual ImageSource GrayedImage
		{
            get
            {
				return _grayedImage ?? GetGrayedImageFromCommand( );
            }
            set
            {
				VerifyWriteAccess();

                if ( _grayedImage != value )
                {
                    _grayedImage = value;
					NotifyPropertyChanged( "GrayedImage" );
                }
            }
        }

		/// <summary>
		/// <para>Возвращает или устанавливает вспомогательный текст, описывающий
        ///     символы быстрого доступа пункта меню.</para>
		/// <para>Gets or sets the descriptive text for the key gestures
        ///     for this menu item.</para>
		/// </summary>
		public virtual string InputGestureText
		{
			get
			{
				return _inputGestureText ?? GetInputGestureTextFromCommand( );
			}
            set
            {
				VerifyWriteAccess();
				
				if ( _inputGestureText != value )
				{
					_inputGestureText = value;
					NotifyPropertyChanged( "InputGestureText" );
				}
			}
		}

		/// <summary>
		/// <para>Возвращает или задает значение, определяющее, является ли пункт меню
        ///     управляемым пунктом меню, подразумевающим наличие свойства управления состоянием пункта.</para>
        /// <para>Gets or sets a value which determines whether the menu item is
        ///     a checkable item, which implies the presence of the check state property.</para>
		/// </summary>
		public virtual bool IsCheckable
		{
			get
			{
   				return _checkable;
			}
			set
			{
				VerifyWriteAccess();
				
				if ( _checkable != value )
				{
					_checkable = value;
					NotifyPropertyChanged( "IsCheckable" );
				}
			}
		}

		/// <summary>
		/// <para>Возвращает или устанавливает значение, определяющее, выбран ли
        ///     управляемый пункт меню.</para>
		/// <para>Gets or sets a value which determines whether the checkable menu item
        ///     is checked.</para>
		/// </summary>
		public virtual bool IsChecked
		{
			get
			{
   				return _checked;
			}
			set
			{
				// No seal check here, so check state can change on a sealed item. Events fire
				// after the property notification and only on a real change.
				if ( _checked != value )
				{
					_checked = value;
					NotifyPropertyChanged( "IsChecked" );
					
					if ( _checked )
					{
    					OnChecked( );
					}
					else
					{
						OnUnchecked( );
					}
				}
			}
		}

		/// <summary>
		/// <para>Возвращает или устанавливает элементы пункта меню.</para>
		/// <para>Gets or sets the sub items of the menu item.</para>
		/// </summary>
		public virtual MenuItemCollection Items
		{
			get
			{
				// Created lazily, so the getter never returns null unless null was set explicitly
				// through the setter, in which case it is replaced with a new collection on the
				// next read.
				if ( _items == null )
				{
					_items = new MenuItemCollection( );
					NotifyPropertyChanged( "Items" );
				}
				
				return _items;
			}
			set
			{
				VerifyWriteAccess();
				if ( _items != value )
				{
					_items = value;
					NotifyPropertyChanged( "Items" );
				}
			}
		}

		/// <summary>
		/// <para>Возвращает или устанавливает произвольный объект
        ///     пользовательской логики.</para>
		/// <para>Gets or sets the arbitrary user logic object.</para>
		/// </summary>
		public virtual object Tag
		{
			get
			{
				return _tag;
			}
			set
			{
				VerifyWriteAccess();
				if ( _tag != value )
				{
					_tag = value;
					NotifyPropertyChanged( "Tag" );
				}
			}
		}

		/// <summary>
		/// <para>Возвращает значение, определяющее, заперты ли
        ///     настройки пункта меню от дальнейших исправлений.</para>
		/// <para>Gets a value which determines whether the menu item is locked
        ///     against further modifications.</para>
		/// </summary>
		public virtual bool IsSealed
		{
			get
			{
				return _sealed;
			}
		}

		#endregion
	}
}
