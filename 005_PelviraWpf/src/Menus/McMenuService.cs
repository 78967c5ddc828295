/*
 * Builds lazily cached WPF component resource keys and menu view-models, chiefly a symbols menu
 * read from an XML settings file. The first read of SymbolsMenuItem runs LoadSymbolsMenuItem,
 * which reads the tile size from the specSymbols node and picks the panel whose panelName equals
 * StandardName. It passes that panel to LoadSymbols, which recurses into nested panels to build
 * submenus. Images come from LoadSymbolImage, which crops tiles out of module bitmaps held in
 * BitmapSourcesCache or falls back to common images. Each built symbol item and submenu item is
 * sealed before it is added to its collection.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.XPath;
using Pelvira.AplicationServices;
using Pelvira.Wpf.Media;

namespace Pelvira.Wpf.Menus
{
	/// <summary>
	/// <para>Сервис стандартных пунктов меню и ключей ресурсов.</para>
	/// <para>Service of the standard menu items and resource keys.</para>
	/// </summary>
	public static class McMenuService
	{
		#region PRIVATE FIELDS

		private static ResourceKey _menuItemBaseStyleKey;
		private static ResourceKey _uiCommandBaseStyleKey;
		private static MenuItemViewModel _normaCSSearchItem;
		private static ResourceKey _symbolMenuItemTemplateKey;
		private static ResourceKey _symbolSubmenuHeaderTemplateKey;
		private static ResourceKey _symbolsMenuItemStyleKey;
		private static ResourceKey _symbolMenuItemStyleKey;
		private static MenuItemViewModel _symbolsMenuItem;
		private static MenuItemCollection _symbolsMenuItems;
		private static Dictionary<object, BitmapSource> _bitmapSourcesCache;

		#endregion PRIVATE FIELDS

		#region PRIVATE METHODS

		/// <summary>
		/// ComponentResourceKey compares by owner type and resource id, so XAML that looks up these
		/// resources must use McMenuService as the type and the same id string.
		/// </summary>
		private static ResourceKey CreateResourceKey( string resourceId )
		{
			return new ComponentResourceKey( typeof( McMenuService ), resourceId );
		}

		/// <summary>
		/// Any exception, such as a missing file, a missing attribute or a bad number, is
		/// swallowed, and null is returned. Null is also returned when no panel matches
		/// StandardName. SymbolsMenuItem caches only a non-null result, so a failed load is tried
		/// again on the next access.
		/// </summary>
		private static SymbolsMenuItemViewModel LoadSymbolsMenuItem( )
		{
			try
			{
				XmlDocument document = new XmlDocument( );
				// With no resolver, external resources referenced by the settings file are not
				// resolved while it loads.
				document.XmlResolver = null;
				document.Load( SettingsXmlPath );

				XmlNode symbolsNode = document.SelectSingleNode( "Definitions/specSymbols" );
				XmlAttributeCollection attributes = symbolsNode.Attributes;
				// One tile size applies to every symbol in every panel and subpanel. If an
				// attribute is missing, GetNamedItem gives null, .Value throws, and the catch
				// below returns null for the whole menu.
				int tileWidth = int.Parse( ((XmlAttribute)attributes.GetNamedItem( "symbolsPictogramWidth" )).Value );
				int tileHeight = int.Parse( ((XmlAttribute)attributes.GetNamedItem( "symbolsPictogramHeight" )).Value );

				XmlNodeList panelNodes = symbolsNode.SelectNodes( "panel" );
				foreach ( XmlNode panelNode in panelNodes )
				{
					XmlAttributeCollection panelAttributes = panelNode.Attributes;
					XmlAttribute nameAttribute = panelAttributes.GetNamedItem( "panelName" ) as XmlAttribute;
					// Panels without a panelName attribute are skipped, and the first matching
					// panel wins.
					if ( nameAttribute != null && nameAttribute.Value == StandardName )
					{
						XmlAttribute columnsAttribute = panelAttributes.GetNamedItem( "theNumberOfColumns" ) as XmlAttribute;
						// theNumberOfColumns is required here. If it is missing, the whole symbols
						// menu becomes null.
						SymbolsMenuItemViewModel menuItem = new SymbolsMenuItemViewModel
						{
							Command = McApplicationCommands.Symbols,
							ColumnsCount = int.Parse( columnsAttribute.Value ),
							Items = LoadSymbols( panelNode, tileWidth, tileHeight )
						};
						menuItem.Seal( );
						return menuItem;
					}
				}

				// This line is reached only when no panel matched, and the bitmap cache is
				// released here. After a successful return the cache stays filled.
				_bitmapSourcesCache = null;
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Each symbol node with symbolValue becomes an insert-symbol item whose command parameter
		/// is that value. A node without it but with a nested panel becomes a submenu built by
		/// recursion. Any other node is dropped. An exception anywhere returns null for this panel.
		/// A null nested result then makes subitems.Seal throw, which turns the parent panel into
		/// null as well.
		/// </summary>
		private static MenuItemCollection LoadSymbols( XmlNode panelNode, int tileWidth, int tileHeight )
		{
			try
			{
				MenuItemCollection items = new MenuItemCollection( );

				XmlNodeList symbolNodes = panelNode.SelectNodes( "symbol" );
				foreach ( XmlNode symbolNode in symbolNodes )
				{
					// The image is loaded before the node kind is checked because both leaf items
					// and submenu headers use it.
					ImageSource image = LoadSymbolImage( symbolNode, tileWidth, tileHeight );

					XmlAttribute valueAttribute = symbolNode.Attributes.GetNamedItem( "symbolValue" ) as XmlAttribute;
					if ( valueAttribute != null )
					{
						string symbolValue = valueAttribute.Value;
						// The same image serves as the grayed image, so a disabled symbol looks
						// the same as an enabled one.
						SymbolMenuItemViewModel symbolItem = new SymbolMenuItemViewModel
						{
							Command = McApplicationCommands.InsertSymbol,
							CommandParameter = symbolValue,
							NormalImage = image,
							GrayedImage = image,
							ImageWidth = tileWidth,
							ImageHeight = tileHeight
						};
						symbolItem.Seal( );
						items.Add( symbolItem );
					}
					else
					{
						XmlNode subpanelNode = symbolNode.SelectSingleNode( "panel" );
						if ( subpanelNode != null )
						{
							XmlAttribute columnsAttribute = subpanelNode.Attributes.GetNamedItem( "theNumberOfColumns" ) as XmlAttribute;
							int columnsCount = int.Parse( columnsAttribute.Value );

							MenuItemCollection subitems = LoadSymbols( subpanelNode, tileWidth, tileHeight );
							// The nested collection is sealed before it is attached to its submenu
							// item.
							subitems.Seal( );

							SymbolsSubmenuItemViewModel submenuItem = new SymbolsSubmenuItemViewModel
							{
								ColumnsCount = columnsCount,
								NormalImage = image,
								ImageWidth = tileWidth,
								ImageHeight = tileHeight,
								Items = subitems
							};
							submenuItem.Seal( );
							items.Add( submenuItem );
						}
					}
				}

				return items;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// A source attribute loads a bitmap from that module. An imageID then selects a horizontal
		/// tile from it: with width 16 and imageID 3, the rectangle starts at x=48, y=0 and is 16
		/// by 16. With no source, imageID picks a common image by id. With a source but no imageID,
		/// the whole bitmap is returned. With neither, or on any parse failure, the result is null.
		/// </summary>
		private static ImageSource LoadSymbolImage( XmlNode symbolNode, int width, int height )
		{
			try
			{
				BitmapSource bitmap = null;
				XmlAttributeCollection attributes = symbolNode.Attributes;

				XmlAttribute sourceAttribute = attributes.GetNamedItem( "source" ) as XmlAttribute;
				if ( sourceAttribute != null )
				{
					string moduleName = sourceAttribute.Value;
					XmlAttribute resourceAttribute = attributes.GetNamedItem( "resourceID_insideDLL" ) as XmlAttribute;
					int resourceId = int.Parse( resourceAttribute.Value );
					bitmap = GetExternalBitmapSource( moduleName, resourceId );
				}

				XmlAttribute imageAttribute = attributes.GetNamedItem( "imageID" ) as XmlAttribute;
				if ( imageAttribute != null )
				{
					int imageId = int.Parse( imageAttribute.Value );
					if ( bitmap != null )
					{
						Int32Rect tile = new Int32Rect( width * imageId, 0, width, height );
						return new CroppedBitmap( bitmap, tile );
					}

					return McImageService.GetCommonImage( imageId );
				}

				return bitmap;
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// The key joins the module name and resource id, for example "mod" and 12 give "mod12".
		/// The loaded result is stored under that key whatever it is, so each key is loaded once
		/// until the cache is released.
		/// </summary>
		private static BitmapSource GetExternalBitmapSource( string moduleName, int resourceId )
		{
			object key = string.Concat( moduleName, resourceId );
			BitmapSource bitmap = null;
			if ( !BitmapSourcesCache.TryGetValue( key, out bitmap ) )
			{
				bitmap = McImageService.GetBitmapFromModuleResources( CoreSymbolsDllPath + moduleName, resourceId );
				BitmapSourcesCache.Add( key, bitmap );
			}

			return bitmap;
		}

		#endregion PRIVATE METHODS

		#region PUBLIC PROPERTIES

		/// <summary>
		/// <para>Возвращает ключ базового стиля пункта меню.</para>
		/// <para>Gets the key of the menu item base style.</para>
		/// </summary>
		public static ResourceKey MenuItemBaseStyleKey
		{
			get
			{
				// The key is created on first access and reused afterwards, so every caller gets
				// the same instance.
				return _menuItemBaseStyleKey ?? ( _menuItemBaseStyleKey = CreateResourceKey( "MenuItemBaseStyle" ) );
			}
		}

		/// <summary>
		/// <para>Возвращает ключ базового стиля команды.</para>
		/// <para>Gets the key of the command base style.</para>
		/// </summary>
		public static ResourceKey UICommandBaseStyleKey
		{
			get
			{
				return _uiCommandBaseStyleKey ?? ( _uiCommandBaseStyleKey = CreateResourceKey( "UICommandBaseStyle" ) );
			}
		}

		/// <summary>
		/// <para>Возвращает пункт меню поиска NormaCS.</para>
		/// <para>Gets the NormaCS search menu item.</para>
		/// </summary>
		public static MenuItemViewModel NormaCSSearchItem
		{
			get
			{
				// The item is built once with three search subitems and is not sealed. Any change
				// made through this shared instance is therefore seen everywhere it is used.
				if ( _normaCSSearchItem == null )
				{
					_normaCSSearchItem = new MenuItemViewModel( McApplicationCommands.NormaCSSearch )
					{
						Items = new MenuItemCollection
						{
							new MenuItemViewModel( McApplicationCommands.NormaCSSearchInNumbers ),
							new MenuItemViewModel( McApplicationCommands.NormaCSSearchInTitles ),
							new MenuItemViewModel( McApplicationCommands.NormaCSSearchInText )
						}
					};
				}

				return _normaCSSearchItem;
			}
		}

		/// <summary>
		/// <para>Возвращает ключ шаблона пункта меню символа.</para>
		/// <para>Gets the key of the symbol menu item template.</para>
		/// </summary>
		public static ResourceKey SymbolMenuItemTemplateKey
		{
			get
			{
				return _symbolMenuItemTemplateKey ?? ( _symbolMenuItemTemplateKey = CreateResourceKey( "SymbolMenuItemTemplate" ) );
			}
		}

		/// <summary>
		/// <para>Возвращает ключ шаблона заголовка подменю символов.</para>
		/// <para>Gets the key of the symbol submenu header template.</para>
		/// </summary>
		public static ResourceKey SymbolSubmenuHeaderTemplateKey
		{
			get
			{
				return _symbolSubmenuHeaderTemplateKey ?? ( _symbolSubmenuHeaderTemplateKey = CreateResourceKey( "SymbolSubmenuHeaderTemplate" ) );
			}
		}

		/// <summary>
		/// <para>Возвращает ключ стиля пункта меню символов.</para>
		/// <para>Gets the key of the symbols menu item style.</para>
		/// </summary>
		public static ResourceKey SymbolsMenuItemStyleKey
		{
			get
			{
				return _symbolsMenuItemStyleKey ?? ( _symbolsMenuItemStyleKey = CreateResourceKey( "SymbolsMenuItemStyle" ) );
			}
		}

		/// <summary>
		/// <para>Возвращает ключ стиля пункта меню символа.</para>
		/// <para>Gets the key of the symbol menu item style.</para>
		/// </summary>
		public static ResourceKey SymbolMenuItemStyleKey
		{
			get
			{
				return _symbolMenuItemStyleKey ?? ( _symbolMenuItemStyleKey = CreateResourceKey( "SymbolMenuItemStyle" ) );
			}
		}

		/// <summary>
		/// <para>Возвращает пункт меню символов.</para>
		/// <para>Gets the symbols menu item.</para>
		/// </summary>
		public static MenuItemViewModel SymbolsMenuItem
		{
			get
			{
				// A null result from a failed load is not stored as loaded, so the next access
				// tries again.
				if ( _symbolsMenuItem == null )
				{
					_symbolsMenuItem = LoadSymbolsMenuItem( );
				}

				return _symbolsMenuItem;
			}
		}

		/// <summary>
		/// <para>Возвращает элементы меню символов.</para>
		/// <para>Gets the items of the symbols menu.</para>
		/// </summary>
		public static MenuItemCollection SymbolsMenuItems
		{
			get
			{
				// SymbolsMenuItemViewModel derives from SymbolsSubmenuItemViewModel, so this cast
				// succeeds whenever loading succeeded. After a failed load the property returns
				// null and checks again on the next access.
				if ( _symbolsMenuItems == null )
				{
					SymbolsSubmenuItemViewModel symbolsItem = SymbolsMenuItem as SymbolsSubmenuItemViewModel;
					if ( symbolsItem != null )
					{
						_symbolsMenuItems = symbolsItem.Items;
					}
				}

				return _symbolsMenuItems;
			}
		}

		#endregion PUBLIC PROPERTIES

		#region PRIVATE PROPERTIES

		private static string SettingsXmlPath
		{
			get
			{
				return McContext.GetDataPath( McContext.DataPathType.SpecSymbolsSettings );
			}
		}

		/// <summary>
		/// Selects which panel of the settings file becomes the symbols menu.
		/// </summary>
		private static string StandardName
		{
			get
			{
				return "SPDS";
			}
		}

		private static string CoreSymbolsDllPath
		{
			get
			{
				return "";
			}
		}

		/// <summary>
		/// The cache is created on demand, including again after LoadSymbolsMenuItem has released
		/// it.
		/// </summary>
		private static Dictionary<object, BitmapSource> BitmapSourcesCache
		{
			get
			{
				return _bitmapSourcesCache ?? ( _bitmapSourcesCache = new Dictionary<object, BitmapSource>( ) );
			}
		}

		#endregion PRIVATE PROPERTIES

		/// <summary>
		/// Carries the tile size read from the settings. The two derived types add a column count
		/// and mark the top-level symbols item by its type.
		/// </summary>
		internal class SymbolMenuItemViewModel : MenuItemViewModel
		{
			public int ImageWidth { get; set; }
			
			public int ImageHeight { get; set; }
		}
		
		internal class SymbolsSubmenuItemViewModel : SymbolMenuItemViewModel
		{
			public int ColumnsCount { get; set; }
		}
		
		internal class SymbolsMenuItemViewModel : SymbolsSubmenuItemViewModel
		{
			// Nothing
		}
	}
}
