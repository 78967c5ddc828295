namespace Renlelia {
	using Pelvira;
	using Pelvira.DataServices;
	using Pelvira.Projects;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Xml;
	using System.ComponentModel;
	using Pelvira.ComponentModel;
	using Pelvira.AplicationServices;
	using Renlelia.GUI.Controls;
	using Renlelia.GUI.Controls.McsPropertyGrid.Base;
	using System.Diagnostics;
	using Pelvira.Symbols;
	using Renlelia.Settings;
	using System.IO;
	using Renlelia.McsDbFilterCtr;

	public partial class McsDBFilterCtl : UserControl, INetDbCtl {

		/// <summary> Ширины колонок по их наименованиям </summary>
		private Dictionary<string, int> _enabledColumns = new Dictionary<string, int>();
		/// <summary> Значения свойств с типом стандартных значений(из словаря) - имена </summary>
		private string[] _propertyWithStandartValuesNames = new string[] { "ct_strName", "ct_strProducer", "ct_strBasis" };
		/// <summary> Имена значений свойств с типом стандартных значений(из словаря) - имена записей xml </summary>
		private string[] _propertyWithStandartValuesNamesXML = new string[] { "Name", "strProducer", "strBasis" };

		/// <summary> Данные </summary>
		private WeakReference _wrCallBak = new WeakReference(null);

		/// <summary> Свойства </summary>
		private McPropertiesUnion _filterProperties = new McPropertiesUnion();

		/// <summary>ID последней выбранной кнопки</summary>
		private int _lastTechBarIndex;

		/// <summary> XML документ типов</summary>
		private XmlDocument _xmlTechFilter = new XmlDocument();
		/// <summary> XML документ кэша</summary>
		private XmlDocument _xmlCache;

		/// <summary> Значения для вторынчного фильтра </summary>
		private Dictionary<string, OptionalValueInfo> _secondFielterOptions = new Dictionary<string, OptionalValueInfo>();
		/// <summary> Алиасы для вторынчного фильтра </summary>
		private Dictionary<string, string> _secondFilterAliases = new Dictionary<string, string>();
		/// <summary> Алиасы для свойств </summary>
		private Dictionary<string, string> _propertiesAliases = new Dictionary<string, string>();

		/// <summary> Состояния элементов Вторичного фильтра </summary>
		private Dictionary<string, bool> _secondaryFilterCheckStates = new Dictionary<string, bool>();

		/// <summary> Может ли изменится состояние элемента вторичного фильтра</summary>
		private bool _canSecondaryFielterChecked = false;

		/// <summary> Продукция из проекта или нет </summary>
		private bool _allTechnics = true;

		/// <summary> Текущий узел продукции</summary>
		private Pelvira.Projects.McPrjNode _prjNode;
		private int _currentTechIndex;

		/// <summary> Фильтр элементов из базы данных </summary>
		private McPropertySource _dbFilterPropertySource;
		/// <summary> Фильтр элементов из проекта </summary>
		private McPropertySource _prjFilterPropertySource;

		/// <summary> Узел пресета </summary>
		private McPropertySource _presetNode;

		/// <summary> Поиск в проекте или нет </summary>
		private bool _searchInProject;
		/// <summary> Есть ли подэлемент </summary>
		private bool _objHaveSubItems;
		/// <summary> Элемент вставки продукции </summary>
		private bool _isTechInsertion = false;
		/// <summary> Показывать область поиска </summary>
		private bool _showSearchArea;
		/// <summary> Один элемент в списке или несколько</summary>
		private bool _singleSelection;

		/// <summary> Метод создания компонентов </summary>
		private void McInitializeComponent() {

			McCompResMan resources = new McCompResMan(typeof(McsDBFilterCtl));

			this.toolStrip_TechTypeBar = new McToolStrip();
			this.splitContainer_Main = new System.Windows.Forms.SplitContainer();
			this.splitContainer_ListViews = new System.Windows.Forms.SplitContainer();
			this.listViewElements = new System.Windows.Forms.ListView();
			this.splitContainer_ShemaFilter = new System.Windows.Forms.SplitContainer();
			this.listView_FilterSecondary = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.weightParamCtrl = new WeightParamCtrl();
			this.splitContainer_PropAndOther = new System.Windows.Forms.SplitContainer();
			this.propertyGrid_FilterMain = new Pelvira.Controls.McsPropertyGrid.Base.McsPropertyGrid();
			this.splitContainer_DescImg = new System.Windows.Forms.SplitContainer();
			this.pictureBox_Preview = new System.Windows.Forms.PictureBox();
			this.webBrowser_Desc = new System.Windows.Forms.WebBrowser();
			this.toolStrip_AdditionalButtons = new McToolStrip();
			this.toolStripButton_SecondaryFilter = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonShema = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_MainFielter = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_Pic = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_Desc = new System.Windows.Forms.ToolStripButton();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripButtonCache = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonProject = new System.Windows.Forms.ToolStripButton();
			this.splitContainer_Main.Panel1.SuspendLayout();
			this.splitContainer_Main.Panel2.SuspendLayout();
			this.splitContainer_Main.SuspendLayout();
			this.splitContainer_ListViews.Panel1.SuspendLayout();
			this.splitContainer_ListViews.Panel2.SuspendLayout();
			this.splitContainer_ListViews.SuspendLayout();
			this.splitContainer_ShemaFilter.Panel1.SuspendLayout();
			this.splitContainer_ShemaFilter.Panel2.SuspendLayout();
			this.splitContainer_ShemaFilter.SuspendLayout();
			this.splitContainer_PropAndOther.Panel1.SuspendLayout();
			this.splitContainer_PropAndOther.Panel2.SuspendLayout();
			this.splitContainer_PropAndOther.SuspendLayout();
			this.splitContainer_DescImg.Panel1.SuspendLayout();
			this.splitContainer_DescImg.Panel2.SuspendLayout();
			this.splitContainer_DescImg.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_Preview)).BeginInit();
			this.toolStrip_AdditionalButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip_TechTypeBar
			// 
			resources.ApplyResources(this.toolStrip_TechTypeBar, "toolStrip_TechTypeBar");
			this.toolStrip_TechTypeBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip_TechTypeBar.Location = new System.Drawing.Point(6, 0);
			this.toolStrip_TechTypeBar.Name = "toolStrip_TechTypeBar";
			// 
			// splitContainer_Main
			// 
			resources.ApplyResources(this.splitContainer_Main, "splitContainer_Main");
			this.splitContainer_Main.Name = "splitContainer_Main";
			// 
			// splitContainer_Main.Panel1
			// 
			this.splitContainer_Main.Panel1.Controls.Add(this.splitContainer_ListViews);
			// 
			// splitContainer_Main.Panel2
			// 
			this.splitContainer_Main.Panel2.Controls.Add(this.splitContainer_PropAndOther);
			// 
			// splitContainer_ListViews
			// 
			resources.ApplyResources(this.splitContainer_ListViews, "splitContainer_ListViews");
			this.splitContainer_ListViews.Name = "splitContainer_ListViews";
			// 
			// splitContainer_ListViews.Panel1
			// 
			this.splitContainer_ListViews.Panel1.Controls.Add(this.listViewElements);
			// 
			// splitContainer_ListViews.Panel2
			// 
			this.splitContainer_ListViews.Panel2.Controls.Add(this.splitContainer_ShemaFilter);
			// 
			// listViewElements
			// 
			resources.ApplyResources(this.listViewElements, "listViewElements");
			this.listViewElements.FullRowSelect = true;
			this.listViewElements.GridLines = true;
			this.listViewElements.HideSelection = false;
			this.listViewElements.Name = "listViewElements";
			this.listViewElements.UseCompatibleStateImageBehavior = false;
			this.listViewElements.View = System.Windows.Forms.View.Details;
			this.listViewElements.SelectedIndexChanged += new System.EventHandler(this.listViewElements_SelectedIndexChanged);
			this.listViewElements.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewElements_MouseUp);
			this.listViewElements.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listViewElements_ItemDrag);
			// 
			// splitContainer_ShemaFilter
			// 
			resources.ApplyResources(this.splitContainer_ShemaFilter, "splitContainer_ShemaFilter");
			this.splitContainer_ShemaFilter.Name = "splitContainer_ShemaFilter";
			// 
			// splitContainer_ShemaFilter.Panel1
			// 
			this.splitContainer_ShemaFilter.Panel1.Controls.Add(this.listView_FilterSecondary);
			// 
			// splitContainer_ShemaFilter.Panel2
			// 
			this.splitContainer_ShemaFilter.Panel2.Controls.Add(weightParamCtrl);
			// 
			// listView_FilterSecondary
			// 
			this.listView_FilterSecondary.CheckBoxes = true;
			this.listView_FilterSecondary.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			resources.ApplyResources(this.listView_FilterSecondary, "listView_FilterSecondary");
			this.listView_FilterSecondary.FullRowSelect = true;
			this.listView_FilterSecondary.GridLines = true;
			this.listView_FilterSecondary.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listView_FilterSecondary.Name = "listView_FilterSecondary";
			this.listView_FilterSecondary.UseCompatibleStateImageBehavior = false;
			this.listView_FilterSecondary.View = System.Windows.Forms.View.Details;
			this.listView_FilterSecondary.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listView_FilterSecondary_ItemChecked);
			this.listView_FilterSecondary.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listView_FilterSecondary_MouseDown);
			this.listView_FilterSecondary.MouseLeave += new System.EventHandler(this.listView_FilterSecondary_MouseLeave);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// weightParamCtrl
			// 
			weightParamCtrl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(weightParamCtrl, "weightParamCtrl");
			weightParamCtrl.Image = null;
			weightParamCtrl.ImageSourceName = null;
			weightParamCtrl.Name = "weightParamCtrl";
			weightParamCtrl.SelectedObject = null;
			weightParamCtrl.TabStop = false;
			weightParamCtrl.TargetPropertiesNames = null;
			// 
			// splitContainer_PropAndOther
			// 
			resources.ApplyResources(this.splitContainer_PropAndOther, "splitContainer_PropAndOther");
			this.splitContainer_PropAndOther.Name = "splitContainer_PropAndOther";
			// 
			// splitContainer_PropAndOther.Panel1
			// 
			this.splitContainer_PropAndOther.Panel1.Controls.Add(this.propertyGrid_FilterMain);
			// 
			// splitContainer_PropAndOther.Panel2
			// 
			this.splitContainer_PropAndOther.Panel2.Controls.Add(this.splitContainer_DescImg);
			// 
			// propertyGrid_FilterMain
			// 
			this.propertyGrid_FilterMain.ActiveRowColor = System.Drawing.SystemColors.MenuBar;
			resources.ApplyResources(this.propertyGrid_FilterMain, "propertyGrid_FilterMain");
			this.propertyGrid_FilterMain.BackColor = System.Drawing.SystemColors.Control;
			this.propertyGrid_FilterMain.CategoryTitleColor = System.Drawing.SystemColors.MenuBar;
			this.propertyGrid_FilterMain.DescriptionPanelBorderColor = System.Drawing.SystemColors.Control;
			this.propertyGrid_FilterMain.DescriptionPanelColor = System.Drawing.SystemColors.Control;
			this.propertyGrid_FilterMain.DisplayCategories = true;
			this.propertyGrid_FilterMain.HelpVisible = false;
			this.propertyGrid_FilterMain.MainPanelBorderColor = System.Drawing.SystemColors.Window;
			this.propertyGrid_FilterMain.MainPanelColor = System.Drawing.SystemColors.Window;
			this.propertyGrid_FilterMain.Name = "propertyGrid_FilterMain";
			this.propertyGrid_FilterMain.SelectedObject = null;
			this.propertyGrid_FilterMain.TimerIntervalOnTextChanged = 500;
			this.propertyGrid_FilterMain.ToolBarColor = System.Drawing.SystemColors.Control;
			this.propertyGrid_FilterMain.ToolbarVisible = false;
			this.propertyGrid_FilterMain.PropertiesValueChanged += new Renlelia.GUI.Controls.McsPropertyGrid.Base.PropertiesValueChangedEventHandler(this.propertyGrid_FilterMain_PropertyValueChanged);
			// 
			// splitContainer_DescImg
			// 
			resources.ApplyResources(this.splitContainer_DescImg, "splitContainer_DescImg");
			this.splitContainer_DescImg.Name = "splitContainer_DescImg";
			// 
			// splitContainer_DescImg.Panel1
			// 
			this.splitContainer_DescImg.Panel1.Controls.Add(this.pictureBox_Preview);
			// 
			// splitContainer_DescImg.Panel2
			// 
			this.splitContainer_DescImg.Panel2.Controls.Add(this.webBrowser_Desc);
			// 
			// pictureBox_Preview
			// 
			resources.ApplyResources(this.pictureBox_Preview, "pictureBox_Preview");
			this.pictureBox_Preview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox_Preview.Name = "pictureBox_Preview";
			this.pictureBox_Preview.TabStop = false;
			this.pictureBox_Preview.SizeChanged += new System.EventHandler(this.pictureBox_Preview_SizeChanged);
			// 
			// webBrowser_Desc
			// 
			resources.ApplyResources(this.webBrowser_Desc, "webBrowser_Desc");
			this.webBrowser_Desc.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser_Desc.Name = "webBrowser_Desc";
			this.webBrowser_Desc.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser_Desc_Navigating);
			// 
			// toolStrip_AdditionalButtons
			// 
			resources.ApplyResources(this.toolStrip_AdditionalButtons, "toolStrip_AdditionalButtons");
			this.toolStrip_AdditionalButtons.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip_AdditionalButtons.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_SecondaryFilter,
            this.toolStripButtonShema,
            this.toolStripButton_MainFielter,
            this.toolStripButton_Pic,
            this.toolStripButton_Desc});
			this.toolStrip_AdditionalButtons.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.toolStrip_AdditionalButtons.Location = new System.Drawing.Point(455, 3);
			this.toolStrip_AdditionalButtons.Name = "toolStrip_AdditionalButtons";
			// 
			// toolStripButton_SecondaryFilter
			// 
			this.toolStripButton_SecondaryFilter.Checked = true;
			this.toolStripButton_SecondaryFilter.CheckOnClick = true;
			this.toolStripButton_SecondaryFilter.CheckState = System.Windows.Forms.CheckState.Checked;
			this.toolStripButton_SecondaryFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButton_SecondaryFilter, "toolStripButton_SecondaryFilter");
			this.toolStripButton_SecondaryFilter.Name = "toolStripButton_SecondaryFilter";
			this.toolStripButton_SecondaryFilter.Tag = "SecondaryFilter";
			this.toolStripButton_SecondaryFilter.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButtonShema
			// 
			this.toolStripButtonShema.Checked = true;
			this.toolStripButtonShema.CheckOnClick = true;
			this.toolStripButtonShema.CheckState = System.Windows.Forms.CheckState.Checked;
			this.toolStripButtonShema.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButtonShema, "toolStripButtonShema");
			this.toolStripButtonShema.Name = "toolStripButtonShema";
			this.toolStripButtonShema.Tag = "Weight";
			this.toolStripButtonShema.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButton_MainFielter
			// 
			this.toolStripButton_MainFielter.Checked = true;
			this.toolStripButton_MainFielter.CheckOnClick = true;
			this.toolStripButton_MainFielter.CheckState = System.Windows.Forms.CheckState.Checked;
			this.toolStripButton_MainFielter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButton_MainFielter, "toolStripButton_MainFielter");
			this.toolStripButton_MainFielter.Name = "toolStripButton_MainFielter";
			this.toolStripButton_MainFielter.Tag = "Filter";
			this.toolStripButton_MainFielter.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButton_Pic
			// 
			this.toolStripButton_Pic.CheckOnClick = true;
			this.toolStripButton_Pic.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButton_Pic, "toolStripButton_Pic");
			this.toolStripButton_Pic.Name = "toolStripButton_Pic";
			this.toolStripButton_Pic.Tag = "Preview";
			this.toolStripButton_Pic.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButton_Desc
			// 
			this.toolStripButton_Desc.Checked = true;
			this.toolStripButton_Desc.CheckOnClick = true;
			this.toolStripButton_Desc.CheckState = System.Windows.Forms.CheckState.Checked;
			this.toolStripButton_Desc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButton_Desc, "toolStripButton_Desc");
			this.toolStripButton_Desc.Name = "toolStripButton_Desc";
			this.toolStripButton_Desc.Tag = "Descrption";
			this.toolStripButton_Desc.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical270;
			this.toolStripButton_Desc.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
			// 
			// toolStripButtonCache
			// 
			this.toolStripButtonCache.Checked = true;
			this.toolStripButtonCache.CheckState = System.Windows.Forms.CheckState.Checked;
			this.toolStripButtonCache.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButtonCache, "toolStripButtonCache");
			this.toolStripButtonCache.Name = "toolStripButtonCache";
			this.toolStripButtonCache.Click += new System.EventHandler(this.toolStripButton_SourceChange_Click);
			// 
			// toolStripButtonProject
			// 
			this.toolStripButtonProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButtonProject, "toolStripButtonProject");
			this.toolStripButtonProject.Name = "toolStripButtonProject";
			this.toolStripButtonProject.Click += new System.EventHandler(this.toolStripButton_SourceChange_Click);
			// 
			// McsDBFilterCtl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.toolStrip_AdditionalButtons);
			this.Controls.Add(this.splitContainer_Main);
			this.Controls.Add(this.toolStrip_TechTypeBar);
			this.Name = "McsDBFilterCtl";
			this.Load += new System.EventHandler(this.DBFilterCtl_Load);
			this.splitContainer_Main.Panel1.ResumeLayout(false);
			this.splitContainer_Main.Panel2.ResumeLayout(false);
			this.splitContainer_Main.ResumeLayout(false);
			this.splitContainer_ListViews.Panel1.ResumeLayout(false);
			this.splitContainer_ListViews.Panel2.ResumeLayout(false);
			this.splitContainer_ListViews.ResumeLayout(false);
			this.splitContainer_ShemaFilter.Panel1.ResumeLayout(false);
			this.splitContainer_ShemaFilter.Panel2.ResumeLayout(false);
			this.splitContainer_ShemaFilter.ResumeLayout(false);
			this.splitContainer_PropAndOther.Panel1.ResumeLayout(false);
			this.splitContainer_PropAndOther.Panel2.ResumeLayout(false);
			this.splitContainer_PropAndOther.ResumeLayout(false);
			this.splitContainer_DescImg.Panel1.ResumeLayout(false);
			this.splitContainer_DescImg.Panel2.ResumeLayout(false);
			this.splitContainer_DescImg.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_Preview)).EndInit();
			this.toolStrip_AdditionalButtons.ResumeLayout(false);
			this.toolStrip_AdditionalButtons.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private ToolStripProgressBar toolStripProgressBar;
		private ToolStripLabel toolStripLabelInfo;

		/// <summary>
		/// Конструктор.
		/// </summary>
		public McsDBFilterCtl()
		{
			// Marks the control as a container so that focus and tab navigation treat its child
			// controls as one unit inside the host.
			this.SetStyle(ControlStyles.ContainerControl, true);
			// Builds the controls with McCompResMan, not the designer's InitializeComponent, so
			// that text and layout resources follow the host culture.
			McInitializeComponent();

			// Edits made in the schema control are routed to the same handler as the property
			// grid, so both recalculate and refresh the lists the same way.
			this.weightParamCtrl.PropertyChanged += this.propertyGrid_FilterMain_PropertyValueChanged;
		}

		/// <summary>
		/// Возвращает контроллер поиска
		/// </summary>
		/// <returns></returns>
		public McNetDBElementFilterCtrl CallBack()
		{
			// The callback is held through a WeakReference, so this may return null once the
			// controller has been collected. Callers check for null before use.
			return (McNetDBElementFilterCtrl)_wrCallBak.Target;
		}

		#region Список элементов

		/// <summary>
		/// Метод добавляет элементы в список, если поиск осуществляется в загруженном xml документе.
		/// </summary>
		/// <param name="validPropertiesNames">Список отображаемых свойств.</param>
		private void AddElementsToListViewFromCache(List<string> validPropertiesNames)
		{
			// With no cache loaded, the list stays empty and the info label is not touched.
			if (_xmlCache == null)
				return;

			//взять все пути
			string expression = string.Format("root/technics[@index={0}]/group", _currentTechIndex);
			XmlNodeList  paths = _xmlCache.SelectNodes(expression);
			_objHaveSubItems = false;
			int techImage = GeneralOperations.GetTechImageIndexFromCache(_currentTechIndex,_xmlTechFilter);
			int allNodesCount = 0;
			int allFilteredNodesCount = 0;
			foreach (XmlElement xGroup in paths)
			{
				// Every group element must have "index" and "exquery" attributes; if either is
				// missing, this throws.
				string group = xGroup.Attributes["index"].Value;
				int iGroupIndex = Convert.ToInt32(group);
				int iSubItemImageIndex = -1;
				string subImageName = GeneralOperations.GetSubItemsNameAndImgIndex(ref iSubItemImageIndex,_currentTechIndex,iGroupIndex,_xmlTechFilter);
				allNodesCount += GeneralOperations.GetAllElemCountOfGroupInCache(xGroup);

				//получаем папку с элементами
				XmlNodeList folders = GeneralOperations.GetFoldersWithElemsInCache(xGroup);
				//если элементов нет, то список пуст, надо добавить выражение иначе некуда добавить
				AddFoldersAsGroupsToListOfElements(folders);

				//получаем элементы, которые для данного типа(Можно использовать в качестве фильтра), код выборки
				//выражение
				string exQuery = xGroup.Attributes["exquery"].Value;
				//получим элементы пути
				foreach (XmlNode folder in folders)
				{
					//получаем список элементов
					XmlNodeList elements = GeneralOperations.GetElementsFromFolderInCache(folder, exQuery);
					// Elements inside a folder without a Name are skipped. They are not counted as
					// filtered, and they add no secondary options.
					foreach (XmlElement element in elements)
					{
						//если есть папка и название, добавляем элемент
						XmlAttribute xFolderName = folder.Attributes.GetNamedItem("Name") as XmlAttribute;
						if (xFolderName != null)
						{
							// allFilteredNodesCount counts only the elements shown, while
							// allNodesCount counts every element in the group. The label shows,
							// for example, "12 of 40".
							allFilteredNodesCount++;
							foreach (XmlElement option in element.SelectNodes("prop"))
							{
								// Properties of the top-level element are registered with a null
								// sub-item name, so their options are marked as main-item options.
								AddSecondaryFilterOption(null, option);
							}
							//элементы фильтра и получение подэлементов
							List<SubItem> listOfSubItems = AddSecondaryFilterOptionsAndGetSubElems(exQuery, subImageName, element);
							// The HashSet removes duplicate sub-items before they go into the
							// item's tag. Dedup here relies on how SubItem defines equality.
							HashSet<SubItem> subItemsHashSet = new HashSet<SubItem>(listOfSubItems);
							bool haveSubItems = false;
							if (listOfSubItems.Count > 0)
							{
								haveSubItems = true;
								_objHaveSubItems = true;
							}
							//Добавление в таблицу элементов, в тэг записывается список подэлементов
							var listViewItem = AddElementAsListViewItem(element, techImage, iGroupIndex, xFolderName.Value, haveSubItems, validPropertiesNames);

							((ItemInfo)listViewItem.Tag).ImageIndex = iSubItemImageIndex;
							((ItemInfo)listViewItem.Tag).SubItems = subItemsHashSet;
							AddSubItemsElementsToListView(listViewItem, subItemsHashSet, iSubItemImageIndex, validPropertiesNames);
						}
					}
				}
			}
			// The label is created in the Load handler, so it may still be null if the list is
			// filled before Load.
			if (toolStripLabelInfo != null)
				toolStripLabelInfo.Text = string.Format(Properties.Resources.DBFiltred_String, allFilteredNodesCount, allNodesCount);
		}

		/// <summary>
		/// Добавляет группы в список элементов.
		/// </summary>
		/// <param name="list">Список имен групп.</param>

		private void AddFoldersAsGroupsToListOfElements(XmlNodeList list)
		{
			// Folder names are sorted so that list groups appear in alphabetical order. A folder
			// without a Name gets no group.
			if (list == null)
				return;
			//папок по ходу может не существовать, список для сортировки
			List<string> groupsNamesTemp = new List<string>();
			foreach (XmlNode item in list)
			{
				XmlAttribute xFolderName = item.Attributes.GetNamedItem("Name") as XmlAttribute;
				if (xFolderName != null)
					groupsNamesTemp.Add(xFolderName.Value);
			}
			//отсортировали, начали добавлять
			groupsNamesTemp.Sort();
			foreach (string groupName in groupsNamesTemp)
			{
				//то нужно добавить
				listViewElements.Groups.Add(groupName, groupName);
			}

			// The catch-all "filtered" group is always added last. The secondary filter moves
			// items that do not match into it.
			listViewElements.Groups.Add(Properties.Resources.techCtrl_filteredGroupName_str, Properties.Resources.techCtrl_filteredGroupName_str);

		}

		private void AddElementsToListViewFromProject(List<string> validPropertiesNames)
		{
			if (_prjNode == null)
				return;

			_objHaveSubItems = false;
			GeneralOperations.GetSideLetter(_currentTechIndex, _xmlTechFilter);
			// When inserting a single product node, only that node is listed and no count is
			// shown.
			if (_isTechInsertion)
			{
				toolStripLabelInfo.Text = string.Empty;
				AddProjectNodeToElementsList(_prjNode, validPropertiesNames);
				return;
			}

			//для каждого узла элемента пресета добавляем item в список
			string expression = string.Format("[node-type=\"DBTechnics\"] and [index={0}]", _currentTechIndex);
			// Searches the whole project for DBTechnics nodes of the current product type, using
			// the recursive flag.
			var presetElements = ((Pelvira.Projects.McPrjNode)_prjNode.Project).SelectNodes(expression, true);
			foreach (var item in presetElements)
			{
				AddProjectNodeToElementsList(item, validPropertiesNames);
			}
			toolStripLabelInfo.Text = string.Format(Properties.Resources.Selected_N_Elements, presetElements.Count);
		}

		/// <summary>
		/// Добавляет узел проекта в список элементов.
		/// </summary>
		/// <param name="node">Узел проекта.</param>
		/// <param name="validPropertiesNames">Список отображаемых свойств.</param>
		/// <returns>ListViewItem.</returns>
		private ListViewItem AddProjectNodeToElementsList(McPrjNode node, List<string> validPropertiesNames)
		{
			ListViewItem result = null;
			// Any failure while reading a node leaves it out of the list and returns null, or
			// leaves it half-added if the failure comes after Items.Add. The error is swallowed.
			try
			{
				var mcsPrjSep = node.GetChildNode("DBTechPrjData");
				string separationSideLetter = string.Empty;
				if (mcsPrjSep != null)
				{
					separationSideLetter = (string)mcsPrjSep.ObjectProperties["SideNumber"]??string.Empty;
				}

				//0. Создание item и добавление его в таблицу
				//1. Получение и добавление данных сопоставимых с столбцам в таблице, добавление как subitem
				ListViewItem item = new ListViewItem(GeneralOperations.GetPropertiesValuesOfElementFromProject(node, validPropertiesNames, null));
				// The node must carry an int "image" property, or this cast throws and the node is
				// skipped.
				item.ImageIndex = ((int)node.ObjectProperties["image"]);
				this.listViewElements.Items.Add(item);

				//добавляем сторону
				item.SubItems.Add(separationSideLetter);

				item.Name = node.Name;
				//проект не принадлежит к группе
				//3. Получение и добавление данных об подэлементах, если они есть
				List<McPrjNode> listOfsubItems = node.SelectNodes("[node-type=\"subitem\"]", false);

				//itemInfo
				ItemInfo itemInfo = new ItemInfo();
				itemInfo.xTag = node;
				itemInfo.GroupIndex = 0;

				item.Tag = itemInfo;
				//если конечный элемент
				result = item;
				// -1 means no expand/collapse glyph. It changes to 0 (collapsed) only when
				// sub-items exist.
				item.StateImageIndex = -1;
				//если есть подэлементы
				if (listOfsubItems.Count > 0)
				{
					//ставим компоненту картинку, говорящую о свернутом состоянии
					item.StateImageIndex = 0;
					int iSubItemsImageIndex = -1;
					string subImageName = GeneralOperations.GetSubItemsNameAndImgIndex(ref iSubItemsImageIndex, _currentTechIndex, 0, _xmlTechFilter);
					// Sub-items are attached only if the type config gives a sub-item image.
					// Without one, the node is shown as a plain item even when it has children.
					if (iSubItemsImageIndex > -1)
					{
						_objHaveSubItems = true;
						itemInfo.ImageIndex = iSubItemsImageIndex;
						//subitems
						List<SubItem> subItemsList = new List<SubItem>();
						foreach (McPrjNode subItem in listOfsubItems)
						{
							SubItem si = new SubItem();
							si.name = subItem.ObjectProperties[subImageName].ToString();
							si.xElement = subItem;
							subItemsList.Add(si);
						}
						itemInfo.SubItems = new HashSet<SubItem>(subItemsList);
					}
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Добавляет и получает подэлементы.
		/// Используется для добавления элементов во вторичный фильтр и формирования списка подэлементов.
		/// </summary>
		/// <param name="exQuery">Выражение.</param>
		/// <param name="subItemName">Имя подэлемента.</param>
		/// <param name="element">XmlElement.</param>
		/// <returns>Список SubItem.</returns>
		private List<SubItem> AddSecondaryFilterOptionsAndGetSubElems(string exQuery, string subItemName, XmlElement element)
		{
			//результат
			List<SubItem> result = new List<SubItem>();
			//можно ли вообще получить элементы
			if (exQuery.Length > 0 && !string.IsNullOrEmpty(subItemName))
			{
				// An empty exquery or a missing sub-item name means no sub-items at all. The query
				// is used as an XPath predicate on the subitem nodes.
				XmlNodeList elementList = element.SelectNodes(string.Format("subitem[{0}]", exQuery));
				foreach (var subEl in elementList)
				{
					//subEl-элементы
					SubItem si = null;
					//теперь то, что записано внутри subitem
					//получаем xmlelement
					var xSubElement = subEl as XmlElement;
					foreach (var xSubProp in xSubElement.SelectNodes("prop"))
					{
						string currentName = ((XmlElement)xSubProp).GetAttribute("name");

						//если субэлемент, то иниц, если элемент то вдобавок настройка
						if (!string.IsNullOrEmpty(subItemName) && subItemName == currentName)
						{
							si = new SubItem();
							si.name = ((XmlElement)xSubProp).InnerText;
							si.xElement = subEl;
						}
						// Every sub-item property is offered to the secondary filter, not only the
						// one that names the sub-item.
						AddSecondaryFilterOption(subItemName, xSubProp as XmlElement);
					}

					if (si != null)
					{
						result.Add(si);
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Добавляет элементы во вторичный фильтр.
		/// Если вдруг первый элемент пуст, то он является основным, те под ним идет группа и выполняется запрос по части.
		/// </summary>
		/// <param name="subItemName"> Имя</param>
		/// <param name="optionContainer">Значение.</param>
		private void AddSecondaryFilterOption(string subItemName, XmlElement optionContainer)
		{
			// Only properties that have a secondary-filter alias are collected. Values are
			// appended with duplicates; these are removed later in UpdateSecondaryFilter.
			string currentName = optionContainer.GetAttribute("name");
			//если есть в списке и это не основной фильтр добавить значение
			if (_secondFilterAliases.ContainsKey(currentName))
			{
				//если ключа нет добавляем и все устанавливаем
				if (!_secondFielterOptions.ContainsKey(currentName))
				{
					_secondFielterOptions.Add(currentName, new OptionalValueInfo());
					// MainItem is fixed by whichever call first meets the property name. Later
					// calls for the same name do not change it.
					_secondFielterOptions[currentName].MainItem = string.IsNullOrEmpty(subItemName);
				}
				//добавляем значение
				_secondFielterOptions[currentName].list.Add(optionContainer.InnerText);
			}
		}
		
		/// <summary>
		/// Добавляет элемент к списку элементов.
		/// </summary>
		/// <param name="element">Элемент xml документа.</param>
		/// <param name="techImage">Индекс в списке картинок.</param>
		/// <param name="iGroupIndex">Индекс группы.</param>
		/// <param name="groupName">Имя группы.</param>
		/// <param name="haveSubItems">Признак того, что у модели есть подэлементы.</param>
		/// <param name="validPropertiesNames">Список отображаемых элементов.</param>
		/// <returns>ListViewItem</returns>
		private ListViewItem AddElementAsListViewItem(XmlElement element, int techImage, int iGroupIndex, string groupName, bool haveSubItems, List<string> validPropertiesNames)
		{
			//получить значение из xml
			string image = element.GetAttribute("image");
			//определить, это либо из группы либо индивидуальное
			int iImageIndex = techImage;
			
			if (!string.IsNullOrEmpty(image)) 
			{
				// A per-element "image" attribute overrides the group's type image. It must be an
				// integer, or Convert throws.
				iImageIndex = Convert.ToInt32(image);
			}

			//0. Создание item и добавление его в таблицу
			//1. Получение и добавление данных сопоставимых с столбцам в таблице
			ListViewItem item = new ListViewItem(GeneralOperations.GetPropertiesValuesOfElementFromXML(element, validPropertiesNames, null));

			item.ImageIndex = iImageIndex;
			// groupName must already be added as a list group (see
			// AddFoldersAsGroupsToListOfElements); otherwise the item has no group.
			item.Group = this.listViewElements.Groups[groupName];
			item.Name = element.Attributes["Name"].Value;

			ItemInfo itemInfo = new ItemInfo();
			itemInfo.xTag = element;
			itemInfo.GroupIndex = iGroupIndex;
			// Имя группы
			itemInfo._groupName = groupName;

			item.Tag = itemInfo;
			//если есть подэлементы, устанавливаем иконку
			item.ForeColor = SystemColors.ControlText;
			if (haveSubItems)
			{
				// A new ItemInfo is created just above, so this reads its default expand state.
				if (itemInfo.ExpandState)
				{
					item.StateImageIndex = 1;
				}
				else
				{
					item.StateImageIndex = 0;
				}
			}
			else
			{
				item.StateImageIndex = -1;
			}

			return this.listViewElements.Items.Add(item);
		}

		/// <summary>
		/// Добавляет данные о подэлементах к элементам списка. 
		/// Тег выставленный для item, содержит список имен подэлементов, которые нужно получить.
		/// </summary>
		/// <param name="itemElement">Листэлемент.</param>
		/// <param name="subItemsDistinctList">Набор данных из тэга.</param>
		/// <param name="iSubItemImageIndex">Индекс.</param>
		/// <param name="validPropertiesNames">Список допустимых свойств.</param>
		private void AddSubItemsElementsToListView(ListViewItem itemElement, HashSet<SubItem> subItemsDistinctList, int iSubItemImageIndex, List<string> validPropertiesNames)
		{
			//если сосотявние развернутое добавляем
			//либо пересоздавать при каждом разворачивании либо скрывать при повторном нажатии на кнопку
			//по этому используем состояние, то есть если оно не свернуто, то соответственно элементы видны и делать ничего не нужно.
			if (((ItemInfo)itemElement.Tag).ExpandState)
			{
				// Sub-item rows are added only for items already expanded. Collapsed items get
				// their rows later, when SetElemExpandState inserts them.
				foreach (SubItem si in subItemsDistinctList)
				{
					ListViewItem subItem = GetListViewSubItem(si.xElement, iSubItemImageIndex, itemElement, validPropertiesNames);
					subItem.StateImageIndex = -1;
					this.listViewElements.Items.Add(subItem);
				}
			}
		}
		#endregion

		#region Обновление областей

		/// <summary>
		/// Обновляет таблицу свойств.
		/// </summary>
		private void UpdateMainFilter()
		{
			if (_searchInProject)
			{
				// The grid is always enabled in both branches; only the property source changes
				// with the search location.
				_filterProperties.SetSource(_prjFilterPropertySource);
				this.propertyGrid_FilterMain.Enabled = true;
			}
			else
			{
				_filterProperties.SetSource(_dbFilterPropertySource);
				this.propertyGrid_FilterMain.Enabled = true;
			}


			//найти все подэлементы элемента ctrl по конкретному значению атрибута
			var imgCtrl = GetImgCtrlNode();

			//если есть элемент схемы
			//взять название пути
			string[] res = GetNamePathAndAliasOfImgControl(imgCtrl);

			// res is non-null only when the type config has an imgfilterctrl/weightparamctrl
			// entry. Without one, the schema button is disabled.
			if (res != null)
			{
				//взять свойства Ctrl
				HashSet<string> propNamesOuputList = new HashSet<string>(GetPropertiesNamesOfImgControl(imgCtrl));

				//установить значения для компонента схемы
				toolStripButtonShema.Enabled = true;
				UpdatePanels();
				// SelectedObject is cleared before the target names and image change, so the
				// control does not bind the new settings to the old object.
				weightParamCtrl.SelectedObject = null;
				weightParamCtrl.TargetPropertiesNames = new List<string>(propNamesOuputList).ToArray();
				weightParamCtrl.SetImageSource(res[1], res[0]);
				// Properties shown on the schema are hidden in the grid, so each one is edited in
				// only one place.
				weightParamCtrl.SelectedObject = _filterProperties;
				//пройти по тем свойствам которые в входных
				propertyGrid_FilterMain.InvisiblePropertiesNames = propNamesOuputList;
			}
			else
			{
				toolStripButtonShema.Enabled = false;
				weightParamCtrl.TargetPropertiesNames = null;
				weightParamCtrl.SelectedObject = null;
				propertyGrid_FilterMain.InvisiblePropertiesNames = null;
			}

			SetStandartValuesOfTextProperties();

			propertyGrid_FilterMain.UseAlternativeGetDoubleMethod = true;
			// Setting null first forces the grid to rebuild, even if the same _filterProperties
			// instance is assigned again.
			propertyGrid_FilterMain.SelectedObject = null;
			propertyGrid_FilterMain.SelectedObject = _filterProperties;
			if (_filterProperties.CategoryCount > 1)
			{
				propertyGrid_FilterMain.PropertySort = PropertySort.Categorized;
			}
			else
			{
				propertyGrid_FilterMain.PropertySort = PropertySort.NoSort;
			}
		}

		/// <summary>
		/// Обновляет таблицу элементов.
		/// </summary>
		private void UpdateElementsListView()
		{

			// Clear() runs on the old dictionary, which is then replaced by the one GetAliases
			// returns.
			_secondFilterAliases.Clear();
			_secondFilterAliases = GeneralOperations.GetAliases(_xmlTechFilter, _currentTechIndex, true);

			_propertiesAliases.Clear();
			_propertiesAliases = GeneralOperations.GetAliases(_xmlTechFilter, _currentTechIndex, false);

			// Options are rebuilt from scratch while the list is filled. Stored check states live
			// on in _secondaryFilterCheckStates.
			_secondFielterOptions.Clear();

			listViewElements.BeginUpdate();
			listViewElements.Items.Clear();
			listViewElements.Groups.Clear();
			// The sorter is removed while items are added, to avoid re-sorting on every insert.
			// Only the cache path sets it back.
			listViewElements.ListViewItemSorter = null;

			if (_searchInProject && _prjNode != null)
			{
				List<string> valuePropertiesNames = GeneralOperations.GetValidPropertiesNames(_prjNode, _currentTechIndex);
				List<string> aliasPropertyName = FilterPropertyNamesWithAlias(valuePropertiesNames);
				//сделать до filtering
				UpdateColumnsOfElementsListView(aliasPropertyName, valuePropertiesNames);

				AddElementsToListViewFromProject(valuePropertiesNames);
			}
			else if (!_searchInProject && _xmlCache != null)
			{
				List<string> valuePropertiesNames = GeneralOperations.GetValidPropertiesNames(_xmlCache, _currentTechIndex);
				List<string> aliasPropertyName = FilterPropertyNamesWithAlias(valuePropertiesNames);
				//сделать до filtering
				UpdateColumnsOfElementsListView(aliasPropertyName, valuePropertiesNames);
				AddElementsToListViewFromCache(valuePropertiesNames);

				listViewElements.ListViewItemSorter = new ListViewItemComparer();
			}

			listViewElements.EndUpdate();

			// Selecting the top item raises SelectedIndexChanged, which refreshes the description,
			// the preview and the callback.
			listViewElements.Select();
			if (listViewElements.Items.Count > 0 && listViewElements.TopItem != null)
			{
				listViewElements.TopItem.Selected = true;
				listViewElements.TopItem.Focused = true;
			}
		}

		/// <summary>
		/// Обновление всего.
		/// </summary>
		/// <param name="updateMainFilterFirst">Обновить основной фильтр вначале.</param>
		/// <param name="updateMainFilterAtEnd">Обновить основной фильтр в конце.</param>
		private void UpdateAll(bool updateMainFilterFirst, bool updateMainFilterAtEnd)
		{
			if (updateMainFilterFirst)
			{
				UpdateMainFilter();
			}

			//обновить элементы
			UpdateElementsListView();
			//обновить фильтр
			UpdateSecondaryFilter();
			//обновить группу
			UpdateElementsFilteredGroup();

			//обновить кол-во частей
			_filterProperties.UpdatePropSrc();

			if (updateMainFilterAtEnd)
			{
				UpdateMainFilter();
			}

			UpdatePanels();
		}

		/// <summary>
		/// Обновляет вторичный фильтр.
		/// </summary>
		private void UpdateSecondaryFilter()
		{
			//перестраиваем таблицу вторичных значений
			listView_FilterSecondary.BeginUpdate();
			listView_FilterSecondary.Items.Clear();
			listView_FilterSecondary.Groups.Clear();

			// Groups and items are keyed by property name. Each distinct value becomes one
			// checkbox under its alias group.
			foreach (var item in _secondFielterOptions.Keys)
			{
				//если нет такой группы с таким алиасом - добавляем
				if (listView_FilterSecondary.Groups[item] == null)
				{
					listView_FilterSecondary.Groups.Add(item, _secondFilterAliases[item]);
					listView_FilterSecondary.Groups[item].Tag = _secondFielterOptions[item].MainItem;
				}

				//отсортировали
				_secondFielterOptions[item].list.Sort(Util.CompareStrDigit);

				//заполнили уникальные значения с не нулевой длинной, с этой группой, и назначили типом вл. фильтра
				foreach (string element in new HashSet<string>(_secondFielterOptions[item].list))
				{
					var lvItem = listView_FilterSecondary.Items.Add(element);
					lvItem.Group = listView_FilterSecondary.Groups[item];
					lvItem.Name = item;
					lvItem.Tag = _secondFielterOptions[item].MainItem;

					// The check-state key is the property name plus the value, joined without a
					// separator. For example, "ab"+"c" and "a"+"bc" share the key "abc".
					if (_secondaryFilterCheckStates.ContainsKey(item + element))
					{
						lvItem.Checked = _secondaryFilterCheckStates[item + element];
					}
					else
					{
						_secondaryFilterCheckStates.Add(item + element, false);
					}
				}
			}

			//если вторичный фильтр не содержит элементов, то нужно скрыть вторичный фильтр
			if (_secondFielterOptions.Count == 0)
			{
				//если вторичного фильтра нету, то нужно свернуть панель, если схемы нет, иначе развернуть панель целиком
				if (_currentTechIndex != 2)
				{

					this.splitContainer_ListViews.Panel2Collapsed = true;
				}
				else
				{
					//если схема была развернута и элементов нет, 
					if (!splitContainer_ShemaFilter.Panel2Collapsed)
					{
						this.splitContainer_ListViews.Panel2Collapsed = false;
					}
				}


				this.toolStripButton_SecondaryFilter.Enabled = false;
			}
			else
			{
				this.toolStripButton_SecondaryFilter.Enabled = true;
				listView_FilterSecondary.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
			}

			listView_FilterSecondary.EndUpdate();
		}

		/// <summary>
		/// Обновляет список элементов, выделяет не используемые.
		/// </summary>
		public void UpdateElementsFilteredGroup()
		{
			//если заполнен, то значит есть фильтр и есть элементы для отображения
			if (_secondFielterOptions.Count != 0)
			{
				//установили цвет по умолчанию
				for (int i = 0; i < listView_FilterSecondary.Items.Count; i++)
				{
					listView_FilterSecondary.Items[i].ForeColor = SystemColors.ControlText;
				}

				//если есть элементы фильтра, то обновляем
				if (listView_FilterSecondary.CheckedItems.Count > 0)
				{
					//берем группу фильтруемую
					ListViewGroup gFiltered = listViewElements.Groups[Properties.Resources.techCtrl_filteredGroupName_str];
					//все в группу
					for (int i = 0; i < listViewElements.Items.Count; i++)
					{
						// First every item is moved into the filtered group and greyed out. Then
						// any item that passes a checked value is moved back. The result is an OR
						// across checked values.
						listViewElements.Items[i].Group = gFiltered;
						//и меняет на серый цвет
						listViewElements.Items[i].ForeColor = SystemColors.GrayText;
					}

					//идем по выбранным
					for (int i = 0; i < listView_FilterSecondary.CheckedItems.Count; i++)
					{
						ListViewItem lvHandi = listView_FilterSecondary.CheckedItems[i];
						//по всем найденным
						for (int j = 0; j < listViewElements.Items.Count; j++)
						{
							ListViewItem current = listViewElements.Items[j];
							ItemInfo ii = (ItemInfo)current.Tag;
							//если не фильтрует, то
							if (!GeneralOperations.IsElementMustBeFiltered((XmlElement)ii.xTag, lvHandi.Name, lvHandi.Text))
							{
								//перекидываем его в изначальную группу
								current.Group = listViewElements.Groups[ii._groupName];
								//возможно перекрашиваем его в обычный.
								current.ForeColor = SystemColors.ControlText;
							}
						}
					}

					//убираем не используемые
					//берем не выделенные элементы
					for (int i = 0; i < listView_FilterSecondary.Items.Count; i++)
					{
						if (!listView_FilterSecondary.Items[i].Checked)
						{
							ListViewItem current = listView_FilterSecondary.Items[i];
							//помечаем серым
							current.ForeColor = SystemColors.GrayText;

							//берем исходные
							for (int j = 0; j < gFiltered.Items.Count; j++)
							{
								// An unchecked value stays grey only when it would not bring back
								// any item that is currently filtered out.
								if (!GeneralOperations.IsElementMustBeFiltered((XmlElement)(((ItemInfo)gFiltered.Items[j].Tag).xTag), current.Name, current.Text))
								{
									current.ForeColor = SystemColors.ControlText;
								}


							}
						}
					}

				}
			}
		}

		/// <summary>
		/// Обновляет выводимые колонки.
		/// Сначала создает колонку с наименованием, а затем значения элемента.
		/// </summary>
		/// <param name="columnsNames">Вывод наименований.</param>
		/// <param name="propsSystemNames">Названия свойств из кода.</param>
		/// <returns>Признак успешного обновления.</returns>
		private bool UpdateColumnsOfElementsListView(List<string> columnsNames, List<string> propsSystemNames)
		{
			//проверка на null и размер коллекций, вносим в список
			if (columnsNames == null || propsSystemNames == null)
				return false;

			// The two lists are matched by position: column i shows alias columnsNames[i] over
			// property propsSystemNames[i].
			if (columnsNames.Count != propsSystemNames.Count)
				return false;

			for (int i = 0; i < columnsNames.Count; i++)
			{
				if (!_enabledColumns.ContainsKey(columnsNames[i]))
				{
					// New columns default to width 100. Widths that have been saved are kept
					// across calls.
					_enabledColumns.Add(columnsNames[i], 100);
				}
			}

			this.listViewElements.Columns.Clear();
			//заполнение первой колонки
			ColumnHeader iclName = new ColumnHeader();
			iclName.Text = Properties.Resources.ColumnName;
			// The name column has an empty Name. SetElemExpandState uses that to leave it out of
			// the property names it reads.
			iclName.Name = "";
			iclName.Width = 200;
			//добавили

			this.listViewElements.Columns.Add(iclName);

			for (int i = 0; i < columnsNames.Count; i++)
			{
				ColumnHeader icl = new ColumnHeader();
				icl.Text = columnsNames[i];
				icl.Name = propsSystemNames[i];
				icl.Width = _enabledColumns[columnsNames[i]];
				// A saved width of 0 is passed to AutoResize with the None style.
				if (icl.Width == 0)
					icl.AutoResize(ColumnHeaderAutoResizeStyle.None);
				this.listViewElements.Columns.Add(icl);
			}
			return true;
		}
		/// <summary>
		/// toolStripProgressBar is created in the Load handler. Calling this before Load throws.
		/// </summary>
		public void SetProgressValue(int val)
		{
			this.toolStripProgressBar.Enabled = true;
			this.toolStripProgressBar.Visible = true;
			this.toolStripProgressBar.Value = val;
		}

		/// <summary>
		/// Метод сбраса для наглядности актуальности отображаемого содержимого
		/// </summary>
		public void Stop()
		{
			this.toolStripProgressBar.Visible = false;
			this.toolStripProgressBar.Enabled = false;
		}
		/// <summary>
		/// The control is lent to the dialog, and RemoveControl takes it back after the dialog
		/// closes, so it outlives the disposed form. edSvc is used when the control is shown from a
		/// property editor.
		/// </summary>
		public DialogResult ShowCtlAsDialog(IWin32Window owner, string title, System.Windows.Forms.Design.IWindowsFormsEditorService edSvc)
		{
			using (DBFilterForm dialog = new DBFilterForm(this))
			{
				dialog.Text = title;
				if (edSvc != null)
				{
					DialogResult res = edSvc.ShowDialog(dialog);
					dialog.RemoveControl();
					return res;

				}
				else
				{
					DialogResult res = dialog.ShowDialog(owner);
					dialog.RemoveControl();
					return res;
				}

			}
		}

		#endregion

		#region Управление доступными элементами, считывание свойств
		/// <summary>
		/// Создает представление для элемента списка.
		/// </summary>
		/// <param name="xElement">Элемент xml документа или узел проекта.</param>
		/// <param name="imageIndex">Индекс картинки.</param>
		/// <param name="parentItem">Родительский элемент.</param>
		/// <param name="propertiesNames">Имя свойств.</param>
		/// <returns>Lisviewitem</returns>
		private ListViewItem GetListViewSubItem(object xElement, int imageIndex, ListViewItem parentItem, List<string> propertiesNames)
		{
			string[] subItems = null;
			if (xElement is XmlElement)
			{
				subItems = GeneralOperations.GetPropertiesValuesOfElementFromXML((XmlElement)xElement, propertiesNames, parentItem.Name);
			}
			if (xElement is McPrjNode)
			{
				subItems = GeneralOperations.GetPropertiesValuesOfElementFromProject((McPrjNode)xElement, propertiesNames, parentItem.Name);
			}
			// Sub-item rows copy the parent's Name and group. Collapsing finds and removes them by
			// that shared Name.
			var tempItem = new ListViewItem(subItems)
			{
				ImageIndex = imageIndex,
				Group = parentItem.Group,
				Name = parentItem.Name,
			};
			var itemInfo = new ItemInfo();
			itemInfo.xTag = xElement;
			itemInfo.Parent = parentItem;
			tempItem.Tag = itemInfo;

			return tempItem;
		}



		/// <summary>
		/// Возвращает свойства именнованного элемента, либо элемента выбранного в списке.
		/// </summary>
		/// <returns>Свойства.</returns>
		private McXmlPropertySrc GetPropertySrcOfSelectedElementParent()
		{
			if (GetSelectedElemsNumber() == 1)
			{
				// When exactly one row is selected, this returns the source of its parent element,
				// or the row's own source if it has no parent.
				ItemInfo ii = (this.listViewElements.SelectedItems[0].Tag as ItemInfo);
				var src = GeneralOperations.GetElemPropertySrc(ii);
				var parentSrc = GeneralOperations.GetParentElemPropertySrc(ii);

				if (parentSrc == null)
				{
					parentSrc = src;
					src = null;
				}
				return parentSrc;
			}
			else return null;
		}

		/// <summary>
		/// Возвращает количество выбранных элементов в списке.
		/// </summary>
		/// <returns>Количество элементов.</returns>
		private int GetSelectedElemsNumber()
		{
			int result = 0;
			// A single selected row counts as one, even if it is a tree root. With several rows
			// selected, tree roots are not counted.
			if (listViewElements.SelectedItems.Count == 1)
			{
				return 1;
			}
			foreach (var element in listViewElements.SelectedItems)
			{
				if (!GeneralOperations.isTreeRootItem((ListViewItem)element))
				{
					result += 1;
				}
			}
			return result;
		}

		/// <summary>
		/// Фильтрует названия и заменяет названия на алиасы, если система алиасов не содержит имя, то удаляет его из списка.
		/// </summary>
		/// <param name="propertyNames">Имена машинные.</param>
		/// <returns>Имена алиас.</returns>
		private List<string> FilterPropertyNamesWithAlias(List<string> propertyNames)
		{
			List<string> result = new List<string>();
			if (propertyNames == null)
				return result;
			int i = 0;
			// Names without an alias, or whose alias equals the name, are removed from
			// propertyNames in place. This keeps the caller's list matched by index to the
			// returned aliases.
			while (i < propertyNames.Count)
			{
				string value;
				string tempKey = propertyNames[i];
				if (this._propertiesAliases.TryGetValue(tempKey, out value))
				{
					if (value != tempKey)
					{
						result.Add(this._propertiesAliases[tempKey]);
						i++;
						continue;
					}
				}
				propertyNames.RemoveAt(i);
			}
			return result;
		}

		/// <summary>
		/// Возвращает узел элемента схемы.
		/// </summary>
		/// <returns>Узел.</returns>
		private XmlNode GetImgCtrlNode()
		{
			string exp = string.Format("//technics[@index={0}]", _currentTechIndex);
			XmlNode currTech = _xmlTechFilter.SelectSingleNode(exp);

			if (currTech == null)
				return null;

			XmlNodeList filter_propsList = currTech.SelectNodes("filter_props");

			if (filter_propsList != null && filter_propsList.Count > 0)
			{
				for (int fpInd = 0; fpInd < filter_propsList.Count; fpInd++)
				{
					XmlNodeList ctrlsList = filter_propsList[fpInd].SelectNodes("ctrl");
					for (int ctrlIndex = 0; ctrlIndex < ctrlsList.Count; ctrlIndex++)
					{
						// The first ctrl with name "imgfilterctrl" and type "weightparamctrl"
						// wins. A ctrl missing either attribute throws.
						if (ctrlsList[ctrlIndex].Attributes["name"].Value.Equals(@"imgfilterctrl")
							&& ctrlsList[ctrlIndex].Attributes["type"].Value.Equals(@"weightparamctrl"))
							return ctrlsList[ctrlIndex];
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Возвращает имя, путь и псевдоним для элемента схемы.
		/// </summary>
		/// <param name="imgCtrl">Элемент схемы.</param>
		/// <returns>Имена.</returns>
		public string[] GetNamePathAndAliasOfImgControl(XmlNode imgCtrl)
		{
			if (imgCtrl == null)
				return null;

			string[] result = new string[3];

			//элемент
			List<string> names = new List<string>();
			names.Add("imgname");
			names.Add("imgpath");

			var res = GeneralOperations.GetPropertiesValuesOfElementFromXML(imgCtrl, names, null);
			// Indexes 1 and 2 are used because the helper's result appears to put a leading value
			// before the requested properties. imgname goes to [0] and imgpath to [1], matching
			// SetImageSource(res[1], res[0]).
			result[0] = res[1];
			result[1] = res[2];
			// The ctrl must have an "alias" attribute, or this throws a null reference.
			result[2] = imgCtrl.Attributes["alias"].Value;

			return result;

		}

		/// <summary>
		/// Возвращает имена свойств для элемента схемы.
		/// </summary>
		/// <param name="imgCtrl">Элемент схемы.</param>
		/// <returns>Имена свойств.</returns>
		public List<string> GetPropertiesNamesOfImgControl(XmlNode imgCtrl)
		{
			if (imgCtrl == null)
				return new List<string>();

			List<string> result = new List<string>();

			XmlNodeList propsContainer = imgCtrl.SelectNodes("filter_props");

			if (propsContainer.Count > 0)
			{
				for (int fpInd = 0; fpInd < propsContainer.Count; fpInd++)
				{
					XmlNodeList propsList = propsContainer[fpInd].SelectNodes("prop");
					for (int propInd = 0; propInd < propsList.Count; propInd++)
					{
						result.Add(propsList[propInd].Attributes["name"].Value);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Устанавливает стандарные значения для свойств входного фильтра
		/// </summary>
		private void SetStandartValuesOfTextProperties() 
		{
			var propertyCollection = _filterProperties.GetProperties();
			List<string> propertyNames = new List<string>();
			List<string> propertyXmlNames = new List<string>();
			var propEnumerator = propertyCollection.GetEnumerator();
			// The enumerator is moved forward once before the loop and again at the end of each
			// pass, so pass i reads property i.
			propEnumerator.MoveNext();
			for (int i = 0; i < propertyCollection.Count; i++)
			{
				var item = (PropertyDescriptor)propEnumerator.Current;
				for (int nameInd = 0; nameInd < _propertyWithStandartValuesNames.Length; nameInd++)
				{
					if (item.Name.Equals(_propertyWithStandartValuesNames[nameInd])) 
					{
						propertyNames.Add(item.Name);
						// The two name arrays are matched by index: grid property name to XML
						// attribute name.
						propertyXmlNames.Add(_propertyWithStandartValuesNamesXML[nameInd]);
					
					}
				}
				propEnumerator.MoveNext();
			}

			//если есть свойство из списка, то высыпаем все его значения и запиываем в список
			if (propertyNames.Count > 0)
			{
				//добавить список
				string expression = string.Format("root/technics[@index={0}]/group", _currentTechIndex);
				// _xmlCache is used without a null check. Matching properties in project mode with
				// no cache would throw.
				XmlNodeList paths = _xmlCache.SelectNodes(expression);
				for (int i = 0; i < propertyNames.Count; i++)
				{
					var values = GeneralOperations.GetElementsPropertyValuesFromXML(GeneralOperations.GetElementsOfGroupsInCache(paths), propertyXmlNames[i]);
					propertyGrid_FilterMain.SetStandartValuesForProperty(propertyNames[i], values);
				}
			}
		}

		#endregion

		#region Управление значениями элемента списка

		/// <summary>
		/// Устанавливает стадию развернутости для элемента списка.
		/// </summary>
		/// <param name="i">Номер элемента.</param>
		/// <param name="item">ListViewElement.</param>
		private void SetElemExpandState(int i, ListViewItem item)
		{
			ItemInfo tempInfo = (ItemInfo)item.Tag;
			if (tempInfo.SubItems != null && tempInfo.SubItems.Count > 0)
			{
				// The item's Checked flag serves as the expand toggle; ExpandState mirrors it.
				item.Checked = !item.Checked;

				if (item.Checked)
				{
					List<string> validNames = new List<string>();
					for (int j = 0; j < this.listViewElements.Columns.Count; j++)
					{
						if (listViewElements.Columns[j].Name.Length > 0)
						{
							validNames.Add(this.listViewElements.Columns[j].Name);
						}

					}
					//теперь к subitem нужно добавить и значениия ячеек
					foreach (var name in tempInfo.SubItems)
					{
						var subItem = GetListViewSubItem(name.xElement, tempInfo.ImageIndex, item, validNames);

						if (subItem.Group != null && subItem.Group.Name.Equals(Properties.Resources.techCtrl_filteredGroupName_str))
						{
							subItem.ForeColor = SystemColors.GrayText;
						}
						subItem.StateImageIndex = -1;
						// Sub-item rows are inserted right after the parent, in order. i moves
						// forward so each new row goes after the previous one.
						this.listViewElements.Items.Insert(i + 1, subItem);
						i += 1;
					}

					tempInfo.ExpandState = true;
				}
				else
				{
					tempInfo.ExpandState = false;
					// Collapsing removes every non-root row that shares the parent's Name. x--
					// makes up for the shift after RemoveAt.
					for (int x = i; x < this.listViewElements.Items.Count; x++)
					{
						if (!GeneralOperations.isTreeRootItem(this.listViewElements.Items[x]))
						{
							if (this.listViewElements.Items[x].Name == this.listViewElements.Items[i].Name)
							{
								this.listViewElements.Items.RemoveAt(x);
								x--;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Возвращает список выбранных элементов в виде узлов проекта.
		/// </summary>
		/// <returns>Коллекция узлов.</returns>
		public List<McPrjNode> GetSelectedAsPNodes()
		{
			List<McPrjNode> result = new List<McPrjNode>();

			if (_searchInProject)
			{
				foreach (ListViewItem element in this.listViewElements.SelectedItems)
				{
					// When the list has tree rows, root rows are skipped and their sub-item rows
					// are used. A sub-item resolves to its parent's project node.
					if (_objHaveSubItems == false || !GeneralOperations.isTreeRootItem(element))
					{
						ItemInfo ii = element.Tag as ItemInfo;
						if (ii.Parent != null)
						{
							ii = ii.Parent.Tag as ItemInfo;
						}

						McPrjNode node = ii.xTag as McPrjNode;
						if (node != null)
						{
							result.Add(node);
						}

					}
				}
			}
			else
			{
				// Cache items are turned into new DBTechnics nodes under a temp node. Items that
				// setItemInfo2PrjNode rejects are dropped.
				McPrjNode tempNode = McProjectManager.GetTempNode("temp");
				foreach (ListViewItem element in this.listViewElements.SelectedItems)
				{
					if (_objHaveSubItems == false || !GeneralOperations.isTreeRootItem(element))
					{
						McPrjNode currNode = tempNode.Create("DBTechnics");
                        currNode.ObjectProperties["index"] = _currentTechIndex;
						if (GeneralOperations.setItemInfo2PrjNode(currNode, element, _currentTechIndex, _filterProperties, _xmlTechFilter))
						{
							result.Add(currNode);
						}
					}
				}
			}
			// An empty result returns null, not an empty list, so callers test for null.
			if (result.Count > 0)
				return result;
			else
				return null;
		}

		/// <summary>
		/// Возвращает все отображаемые элементы в виде узлов проекта.
		/// </summary>
		/// <param name="bUpdatePreviously">Признак обновления списка отображаемых элементов.</param>
		/// <returns>Список узлов проекта.</returns>
		public List<McPrjNode> GetAllAsPNodes(bool bUpdatePreviously)
		{
			// Rebuilding first throws away expand state and selection. The secondary-filter
			// grouping is not applied again here.
			if (bUpdatePreviously)
			{
				UpdateElementsListView();
			}

			List<McPrjNode> result = new List<McPrjNode>();

			McPrjNode tempNode = McProjectManager.GetTempNode("temp");
			foreach (ListViewItem element in this.listViewElements.Items)
			{
				if (_objHaveSubItems == false || !GeneralOperations.isTreeRootItem(element))
				{
					McPrjNode currNode = tempNode.Create("DBTechnics");
                    currNode.ObjectProperties["index"] = _currentTechIndex;

					if (GeneralOperations.setItemInfo2PrjNode(currNode, element, _currentTechIndex, _filterProperties, _xmlTechFilter))
					{
						result.Add(currNode);
					}
				}
			}
			if (result.Count > 0)
				return result;
			else
				return null;
		}

		#endregion
		
		#region Функции элемента управления

		/// <summary>
		/// Возвращает текущий индекс продукции.
		/// </summary>
		/// <returns>Текущий индекс продукции.</returns>
		public int GetCurrentTechIndex()
		{
			return _currentTechIndex;
		}

		/// <summary>
		/// Инициализирует элемент управления.
		/// </summary>
		/// <param name="node">Узел проекта.</param>
		/// <param name="allTechnics">Поиск во всех продуктах.</param>
		/// <param name="techIndex">Индекс продукта.</param>
		/// <param name="singleSelection">Допускается ли множественный выбор.</param>
		public void InitControl(McPrjNode node, bool allTechnics, int techIndex, bool singleSelection)
		{
			//инкапсуляция не нужна, так как не используются в элементе управления.
			//дополнительных проверок при установки также не нужны.
			//также этими свойствами управляет программа
			this._prjNode = node;
			this._allTechnics = allTechnics;
			this._currentTechIndex = techIndex;
			this._singleSelection = singleSelection;

			//если задан узел, берем значения из него
			if (this._prjNode != null)
			{
				//по умолчанию разрешено
				_showSearchArea = true;
				//если запускаем продукцию
				if (this._prjNode.NodeType == "DBTechnics")
				{
					// Inserting one existing product locks the control to project search with a
					// single selection and a read-only filter.
					_isTechInsertion = true;
					_searchInProject = true;
					_showSearchArea = false;
					_singleSelection = true;
					_prjFilterPropertySource = GeneralOperations.GetFilterNode(this._prjNode, _currentTechIndex, this._xmlTechFilter);
					if (_prjFilterPropertySource != null)
					{
						McXmlPropertySrc src = _prjFilterPropertySource as McXmlPropertySrc;
						if (src != null)
						{
							src.setReadOnly(true);
						}
					}
				}
				else if (this._prjNode.NodeType == "preset")
				{
					// A preset node is kept separately and cleared from _prjNode, so the list
					// reads from the cache.
					_presetNode = this._prjNode;
					_prjNode = null;
					_isTechInsertion = false;
					_searchInProject = false;
					_showSearchArea = false;
				}
			}
		}

		/// <summary>
		/// Инициализирует загруженный xml документ.
		/// </summary>
		/// <param name="xml">Текст XML документа элементов.</param>
		/// <returns>Признак успешного выполнения.</returns>
		public bool InitXML(string xml)
		{
			// Loads into the current document and then re-assigns it, so the overload gets the
			// same instance.
			this._xmlTechFilter.LoadXml(xml);
			return InitXML(_xmlTechFilter);
		}

		/// <summary>
		/// Инициализирует загруженный xml документ.
		/// </summary>
		/// <param name="doc">XmlDocument.</param>
		/// <returns>Признак успешного выполнения.</returns>
		public bool InitXML(XmlDocument doc)
		{
			this._xmlTechFilter = doc;
			return true;
		}

		public void CreateCtl()
		{
		}

		public IntPtr GetHandle()
		{
			return this.Handle;
		}

		public void Init(McNetDBElementFilterCtrl pCallBack)
		{
			_wrCallBak.Target = pCallBack;
		}


		#endregion
		#region SetXml

		public bool SetContentXML(XmlDocument xml)
		{
			//Если xml задан, то поиск осуществляется не в корневом
			_xmlCache = xml;
			return true;
		}

		public bool SetFilterProperties(McXmlPropertySrc src)
		{
			_dbFilterPropertySource = src;
			UpdateMainFilter();
			return true;
		}

		#endregion
		#region Основные обработчики событий

		/// <summary>
		/// Вызывается при загрузке формы.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DBFilterCtl_Load(object sender, EventArgs e)
		{
			// Set on every Load, so the static flag follows whichever control loaded last.
			_hideParentOfParentWndWhenMeasure = _allTechnics;

			if (_showSearchArea)
			{
				toolStripButtonCache.Image = McContext.CommonImageList.Images[433];
				toolStripButtonProject.Image = McContext.CommonImageList.Images[476];
				toolStripButtonCache.ToolTipText = Properties.Resources.FromDataBase;
				toolStripButtonProject.ToolTipText = Properties.Resources.FromProject;

			}
			else 
			{
				toolStripButtonCache.Visible = false;
				toolStripButtonProject.Visible = false;
			}
			toolStripButton_SecondaryFilter.Image = McContext.CommonImageList.Images[288];
			toolStripButtonShema.Image = McContext.CommonImageList.Images[505];
			toolStripButton_MainFielter.Image = McContext.CommonImageList.Images[383];
			toolStripButton_Pic.Image = McContext.CommonImageList.Images[24];
			toolStripButton_Desc.Image = McContext.CommonImageList.Images[695];

			this.listViewElements.UseCompatibleStateImageBehavior = false;
			ImageList stateImageList = new ImageList();
			stateImageList.Images.Add(McContext.CommonImageList.Images[171]);
			stateImageList.Images.Add(McContext.CommonImageList.Images[172]);


			this.listViewElements.SmallImageList = McContext.CommonImageList;
			this.listViewElements.StateImageList = stateImageList;
			this.toolStrip_TechTypeBar.ImageList = McContext.CommonImageList;

			listViewElements.MultiSelect = !_singleSelection;

			if (CallBack() != null)
			{
				// -7777 asks the controller whether the "add to project" button should be shown.
				// That button's tag, -7778, is checked in toolStripButton_Click.
				if (CallBack().CallBack(-7777, "", ""))
				{
					ToolStripButton button = new ToolStripButton();
					button.ImageIndex = 231;
					button.ToolTipText = Properties.Resources.IDS_ADD_TO_PROJECT;
					button.Click += toolStripButton_Click;
					button.Tag = -7778;
					this.toolStrip_TechTypeBar.Items.Add(button);
					this.toolStrip_TechTypeBar.Items.Add(new ToolStripSeparator());
				}
			}

			//если флаг включен и видимы не все техники - отображаем все
			if (_allTechnics && _xmlTechFilter != null)
			{
				// Only types not marked internal="yes" get a button in the bar.
				XmlNodeList techNodeList = _xmlTechFilter.SelectNodes("//technics[not(@internal) or @internal!=\"yes\"]");
				foreach (XmlNode technicsNode in techNodeList)
				{
					ToolStripButton button = new ToolStripButton();
					button.ImageIndex = Convert.ToInt32(technicsNode.Attributes["image"].Value);
					button.ToolTipText = technicsNode.Attributes["name"].Value;
					button.Click += toolStripButton_Click;
					button.Tag = Convert.ToInt32(technicsNode.Attributes["index"].Value);
					if (_currentTechIndex == (int)button.Tag)
					{
						button.Checked = true;
						// The index is read before Add, so it equals the new button's position in
						// the bar.
						_lastTechBarIndex = this.toolStrip_TechTypeBar.Items.Count;
					}
					this.toolStrip_TechTypeBar.Items.Add(button);
				}
			}
			this.toolStrip_TechTypeBar.Items.Add(new ToolStripSeparator());
			//если разрешено отобразить
			if (_showSearchArea)
			{
				this.toolStrip_TechTypeBar.Items.Add(toolStripButtonCache);
				this.toolStrip_TechTypeBar.Items.Add(toolStripButtonProject);
				this.toolStrip_TechTypeBar.Items.Add(new ToolStripSeparator());
			}
			//добавления сообщения о ходе выполнения.
			toolStripProgressBar = new ToolStripProgressBar();
			toolStripLabelInfo = new ToolStripLabel();
			toolStrip_TechTypeBar.Items.Add(toolStripLabelInfo);
			toolStrip_TechTypeBar.Items.Add(toolStripProgressBar);
			toolStrip_TechTypeBar.PerformLayout();
			if (_wrCallBak != null)
			{
				if (CallBack() != null)
				{
					CallBack().SetTechIndex(_currentTechIndex);
					_enabledColumns = GeneralOperations.LoadColumnsParametrs(_currentTechIndex);
					LoadButtonState();
					// Columns and button states are loaded before the first full update, so panels
					// and widths are ready before it runs. Without a callback, nothing is filled
					// in.
					UpdateAll(true, false);
				}
			}


		}
		private void LoadButtonState() 
		{
			McRegStorage stor = new McRegStorage(true, @"DbFilter\buttons");
			// The three values are read together when "Filter" exists, because SaveButtonState
			// always writes all three.
			if (stor.ContainsKey("Filter"))
			{

				this.toolStripButton_MainFielter.Checked = Convert.ToBoolean(stor["Filter"]);
				this.toolStripButton_Desc.Checked = Convert.ToBoolean(stor["Description"]);
				this.toolStripButton_Pic.Checked = Convert.ToBoolean(stor["Preview"]);
				
			}
			if (stor.ContainsKey("AdditionalFilter"))
			{
				this.toolStripButton_SecondaryFilter.Checked = Convert.ToBoolean(stor["AdditionalFilter"]);
			}
			if (stor.ContainsKey("ImageGtrl"))
			{

				this.toolStripButtonShema.Checked = Convert.ToBoolean(stor["ImageGtrl"]);
			}
		}
		private void SaveButtonState() 
		{
			McRegStorage stor = new McRegStorage(true, @"DbFilter\buttons");
			stor[@"Filter"] = this.toolStripButton_MainFielter.Checked;
			stor[@"Description"] = this.toolStripButton_Desc.Checked;
			stor[@"Preview"] = this.toolStripButton_Pic.Checked;
			//если активны, то запомнить
			if (this.toolStripButton_SecondaryFilter.Enabled)
			{
				//дополнительный фильтры
				stor[@"AdditionalFilter"] = this.toolStripButton_SecondaryFilter.Checked;
			}
			//опциональный
			if (this.toolStripButtonShema.Enabled)
			{

				stor[@"ImageGtrl"] = this.toolStripButtonShema.Checked;
			}
		}


		/// <summary>
		/// Изменено свойство.
		/// </summary>
		/// <param name="s">Отправитель.</param>
		/// <param name="e">Аргументы события.</param>
		private void propertyGrid_FilterMain_PropertyValueChanged(object s, PropertiesValueChangedEventArgs e)
		{
			if (CallBack() == null)
				return;
			// The controller recalculates before the lists rebuild, so the rebuild sees the
			// updated filter results.
			CallBack().Recalculate();
			UpdateAll(false, false);
		}

		/// <summary>
		/// Изменен выбор элемента в списке отображаемых элементов.
		/// </summary>
		/// <param name="sender">Отправитель.</param>
		/// <param name="e">Аргументы.</param>
		private void listViewElements_SelectedIndexChanged(object sender, EventArgs e)
		{
			//если одно выбрано, обновляем данные поиска
			//если выбрано больше ничего не выводим
			string text = string.Empty;
			string craneType = string.Empty;
			int num = GetSelectedElemsNumber();
			if (num == 1)
			{
				//если есть забор текстового поля
				string descFieldValue = string.Empty;

				ItemInfo ii = (this.listViewElements.SelectedItems[0].Tag as ItemInfo);
				text = this.listViewElements.SelectedItems[0].Text;
				//если в базе данных
				McXmlPropertySrc src;
				McXmlPropertySrc parentSrc;
				// In cache mode, a selected sub-item shows its parent's text, and its description
				// combines parent and sub-item.
				if (!_searchInProject)
				{
					src = GeneralOperations.GetElemPropertySrc(ii);
					parentSrc = GeneralOperations.GetParentElemPropertySrc(ii);
					if (parentSrc == null)
					{
						parentSrc = src;
						src = null;
					}
					else
					{
						//иначе имя свойстств берется от родителя
						text = ii.Parent.Text;
					}

					object typeValue = parentSrc.ObjectProperties["strCraneType"];
					if (typeValue != null)
					{
						craneType = typeValue.ToString();
					}


					descFieldValue = GeneralOperations.GetDescriptionText(parentSrc, src);
					webBrowser_Desc.DocumentText = GeneralOperations.ParseAndAddLinks(descFieldValue);
					// DocumentText loads asynchronously, so Document may not reflect the new text
					// yet when BackColor is set.
					webBrowser_Desc.Document.BackColor = SystemColors.Control;
					GeneralOperations.ShowPreview(parentSrc, this.pictureBox_Preview);
				}
				else
				{
					//определяем что в проекте
					//если subitem, то нужно получить род. элемент
					ItemInfo piInfo = GeneralOperations.GetParentItemInfo(ii);
					if (piInfo == null)
					{
						piInfo = ii;
						ii = null;
					}
					else
					{
						//иначе имя свойства берется от родителя
						text = ii.Parent.Text;
					}
					//если subelement, то родительсикй элемент, иначе туже ссылку
					McPrjNode prjNode = piInfo.xTag as McPrjNode;
					if (prjNode != null)
					{

						object typeValue = prjNode.ObjectProperties["strCraneType"];
						if (typeValue != null)
						{
							craneType = typeValue.ToString();
						}

						_prjFilterPropertySource = GeneralOperations.GetFilterNode(prjNode, _currentTechIndex, _xmlTechFilter);

						McPrjNode desctibtionPrjNode = null;
						if (ii != null)
						{
							desctibtionPrjNode = (McPrjNode)ii.xTag;
						}
						else
						{
							//иначе описание берется от узла
							desctibtionPrjNode = prjNode.GetChildNode("subitem");
						}
						descFieldValue = GeneralOperations.GetDescriptionText(prjNode, desctibtionPrjNode);
						webBrowser_Desc.DocumentText = GeneralOperations.ParseAndAddLinks(descFieldValue);
						webBrowser_Desc.Document.BackColor = SystemColors.Control;
						GeneralOperations.ShowPreview((string)prjNode.ObjectProperties["MCSUID"], this.pictureBox_Preview);
					}
					else
					{
						//тип элемента фильтра
						_prjFilterPropertySource = null;
						webBrowser_Desc.DocumentText = string.Empty;
					}

				}
			}
			else
			{
				webBrowser_Desc.DocumentText = string.Empty;
				//тип элемента фильтра
				if (_searchInProject)
				{
					_prjFilterPropertySource = null;
				}
			}
			// Called without a null check on CallBack(). The controller receives the count of
			// non-root rows selected, plus the text and crane type.
			CallBack().CallBack(num, text, craneType);

		}

		/// <summary>
		/// Изменены кликом мыши элементы в списке отображаемых элементов. данный вызов раньше selectedIndexChange, по этому можем обоыти действия для выделаемых элементов.
		/// </summary>
		/// <param name="sender">Отправитель.</param>
		/// <param name="e">Аргументы.</param>
		private void listViewElements_MouseUp(object sender, MouseEventArgs e)
		{
			// Only clicks in the first 20 pixels, the state-glyph column, toggle expansion.
			if (e.X > 20)
				return;
			for (int i = 0; i < this.listViewElements.Items.Count; i++)
			{
				var itemRect = listViewElements.GetItemRect(i);

				// The rectangle's top edge is left out and its bottom edge included, so a click on
				// the boundary goes to the upper row.
				if (itemRect.Top < e.Y && itemRect.Top + itemRect.Height >= e.Y)
				{
					SetElemExpandState(i, listViewElements.Items[i]);
					return;
				}
			}

		}

		/// <summary>
		/// Изен размер картинки.
		/// </summary>
		/// <param name="sender">Отправитель.</param>
		/// <param name="e">Аргументы.</param>
		private void pictureBox_Preview_SizeChanged(object sender, EventArgs e)
		{
			GeneralOperations.ShowPreview(GetPropertySrcOfSelectedElementParent(), this.pictureBox_Preview);
		}

		#endregion

		#region Обработчики вторичного фильтра

		/// <summary>
		/// Изменил выделение (галочка).
		/// </summary>
		/// <param name="sender">Отправитель.</param>
		/// <param name="e">Аргументы.</param>
		private void listView_FilterSecondary_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			// Checks are handled only after a mouse press in the list. This ignores ItemChecked
			// events raised by code, for example while UpdateSecondaryFilter rebuilds the items.
			if (!_canSecondaryFielterChecked)
				return;

			// Rebuilding recreates the secondary items, so e.Item may no longer be in the list.
			// Its Name and Text are still valid as the key.
			UpdateElementsListView();
			UpdateElementsFilteredGroup();
			_secondaryFilterCheckStates[e.Item.Name + e.Item.Text] = e.Item.Checked;

			_canSecondaryFielterChecked = false;
		}

		/// <summary>
		/// Нажали клавишу.
		/// </summary>
		/// <param name="sender">Отправитель.</param>
		/// <param name="e">Аргументы.</param>
		private void listView_FilterSecondary_MouseDown(object sender, MouseEventArgs e)
		{
			_canSecondaryFielterChecked = true;
		}

		/// <summary>
		/// Курсор покинуи
		/// </summary>
		/// <param name="sender">Отправитель.</param>
		/// <param name="e">Аргументы.</param>
		private void listView_FilterSecondary_MouseLeave(object sender, EventArgs e)
		{
			_canSecondaryFielterChecked = false;
		}

		private void webBrowser_Desc_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			// Blank pages and internal navigation pass through. Every other link is cancelled and
			// opened externally.
			if (e.Url.ToString().Length < 3)
				return;
			if (e.Url.ToString().Contains(@"about:blank"))
				return;
			e.Cancel = true;
			// Relative links in DocumentText come through as about:, so that prefix is removed
			// before the scheme is checked.
			string goToAdress = e.Url.ToString().Replace(@"about:", "");
			if (goToAdress.StartsWith(@"http") || goToAdress.StartsWith(@"https"))
			{

				OpenWebAddress(goToAdress);
			}
			else
				OpenWebAddress(@"http://" + goToAdress);
		}

		/// <summary>
		/// Открывает веб-адрес в браузере, если это адрес http или https.
		/// </summary>
		/// <param name="address">Адрес.</param>
		private static void OpenWebAddress(string address)
		{
			Uri uri;
			// Only absolute http or https addresses are launched. Anything else is dropped without
			// a message.
			if (Uri.TryCreate(address, UriKind.Absolute, out uri)
				&& (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
			{
				System.Diagnostics.Process.Start(uri.AbsoluteUri);
			}
		}
		#endregion

		#region В буфер и обратно

		/// <summary>
		/// Начал паетаскиваться в буфер.
		/// </summary>
		/// <param name="sender">Отправитель.</param>
		/// <param name="e">Аргументы.</param>
		private void listViewElements_ItemDrag(object sender, ItemDragEventArgs e)
		{

			//при паетаскивке получаем узлы
			List<McPrjNode> listPrjNode = this.GetSelectedAsPNodes();
			if (listPrjNode != null)
			{
				//и сетим в экземлр класса
				McProjectManager.SetNodesToClipboard(listPrjNode, DragDropEffects.Copy);
			}
		}

		#endregion

		#region Кнопки

		/// <summary>
		/// Кнопки нажатие.
		/// </summary>
		/// <param name="sender">Отправитель.</param>
		/// <param name="e">Аргументы.</param>
		private void toolStripButton_Click(object sender, EventArgs e)
		{
			ToolStripButton button = sender as ToolStripButton;
			if (button == null)
				return;

			//получить индекс
			int currToolStrip = this.toolStrip_TechTypeBar.Items.IndexOf(button);

			//если кликнули на текущий, то ничего не делаем
			//иначе реализуем
			if (currToolStrip == _lastTechBarIndex)
				return;

			//если -7778 то добавление элементов
			if (-7778 == (int)button.Tag)
			{
				//добавление узлов в проект
				List<McPrjNode> list = GetSelectedAsPNodes();
				if (list != null)
				{
					McProjectManager.SetNodesToClipboard(list, DragDropEffects.Copy);
					CallBack().CallBack((int)button.Tag, string.Empty, string.Empty);
				}
				return;
			}

			//получить текущую кнопку, взять тэг и перегрузить все
			GeneralOperations.SaveColumnsParametrs(listViewElements, _currentTechIndex);

			//перегружаем все
			_currentTechIndex = (int)button.Tag;
			_enabledColumns = GeneralOperations.LoadColumnsParametrs(_currentTechIndex);
			webBrowser_Desc.DocumentText = string.Empty;
			CallBack().SetTechIndex(_currentTechIndex);

			UpdateAll(true, false);

			button.Checked = true;

			//очистить свойство предыдущей кнопки
			if (_lastTechBarIndex >= 0 && _lastTechBarIndex < this.toolStrip_TechTypeBar.Items.Count)
			{
				ToolStripButton oldImageButton = this.toolStrip_TechTypeBar.Items[_lastTechBarIndex] as ToolStripButton;
				if (oldImageButton != null)
					oldImageButton.Checked = false;
			}
			//запоминаем выбранный элемент
			_lastTechBarIndex = currToolStrip;
		}

		/// <summary>
		/// Показ панелей в зависимости от кнопок.
		/// </summary>
		private void UpdatePanels()
		{
			//показ панелей
			bool showSplit1 = toolStripButton_MainFielter.Checked || toolStripButton_Pic.Checked || toolStripButton_Desc.Checked;

			// The right side is hidden when the filter, preview and description are all off.
			this.splitContainer_Main.Panel2Collapsed = !showSplit1;
			if (showSplit1)
			{
				this.splitContainer_PropAndOther.Panel1Collapsed = !toolStripButton_MainFielter.Checked;
				this.splitContainer_PropAndOther.Panel2Collapsed = !(toolStripButton_Pic.Checked || toolStripButton_Desc.Checked);
				this.splitContainer_DescImg.Panel1Collapsed = !toolStripButton_Pic.Checked;
				this.splitContainer_DescImg.Panel2Collapsed = !toolStripButton_Desc.Checked;
			}

			//показам основной панели
			bool showSlit2 = (toolStripButton_SecondaryFilter.Enabled && toolStripButton_SecondaryFilter.Checked)
				|| (toolStripButtonShema.Enabled && toolStripButtonShema.Checked);

			this.splitContainer_ListViews.Panel2Collapsed = !showSlit2;
			if (showSlit2)
			{
				this.splitContainer_ShemaFilter.Panel1Collapsed = (toolStripButton_SecondaryFilter.Enabled == false) || (toolStripButton_SecondaryFilter.Checked == false);
				this.splitContainer_ShemaFilter.Panel2Collapsed = (toolStripButtonShema.Enabled == false) || (toolStripButtonShema.Checked == false);
			}
		}

		/// <summary>
		/// Смена панелей по клику.
		/// </summary>
		/// <param name="sender">Отправитель.</param>
		/// <param name="e">Аргументы.</param>
		private void toolStripButton1_Click(object sender, EventArgs e)
		{
			UpdatePanels();
		}

		/// <summary>
		/// Смена источника данных
		/// </summary>
		/// <param name="sender">Отправитель.</param>
		/// <param name="e">Аргументы.</param>
		private void toolStripButton_SourceChange_Click(object sender, EventArgs e)
		{
			//выставляем противоположный тип проект или база
			toolStripButtonCache.Checked = !toolStripButtonCache.Checked;
			// The two source buttons are flipped together and are never CheckOnClick, so exactly
			// one stays checked.
			toolStripButtonProject.Checked = !toolStripButtonProject.Checked;
			_searchInProject = !_searchInProject;
			//а также основную фильтрацию тоже нужно обновить
			UpdateAll(false, true);
		}

		#endregion

		protected override void Dispose(bool disposing)
		{

			// Button and column state are saved before base disposal, while the controls still
			// exist.
			if (disposing && listViewElements != null)
			{
				SaveButtonState();
				GeneralOperations.SaveColumnsParametrs(listViewElements, this._currentTechIndex);
				//странное иногда падение
				listViewElements.SmallImageList = null;
				this.toolStrip_TechTypeBar.ImageList = null;
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

	}

}
