namespace Pelvira.Architecture.ViewModels
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Linq.Expressions;
   using System.Xml;
   using Pelvira.AplicationServices;
   using Pelvira.Architecture.Properties;
   using Pelvira.Architecture.Tools;
   using Pelvira.Wpf.ViewModels;

   /// <summary>
   /// ViewModel для диалога создания новых уровней.
   /// </summary>
   internal class CreateLevelDialogViewModel : ValidatingViewModel
    {
        /// <summary>
        /// Хранит высоту этажа по умолчанию.
        /// </summary>
        private readonly double _defaultStoreyHeight = 3000d;

        #region Fields

        /// <summary>
        /// Хранит имена уровней по умолчанию
        /// </summary>
        private readonly List<string> _defaultNames = new List<string>();

        /// <summary>
        /// Хранит имена уже создранных уровней
        /// </summary>
        private readonly List<string> _existingNames = new List<string>();
        private readonly LevelCollectionNode _existingLevels;

        /// <summary>
        /// Хранит не созданные имена уровней. 
        /// </summary>
        private readonly List<string> _avilibleNames;
        private readonly double _highLevel;
        private double _level;
        private string _levelName;
        private string _selectItem = string.Empty;
        #endregion


        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CreateLevelDialogViewModel"/>.
        /// </summary>
        /// <param name="existingLevels">Коллекция ведомости уровнией.</param>
        /// <exception cref="ArgumentNullException">
        /// Если <paramref name="existingLevels"/> равен <c>null</c>.
        /// </exception>
        public CreateLevelDialogViewModel(LevelCollectionNode existingLevels)
        {
            ////Проверка на то, что коллекция существуюих уровней - это не <c>null</c>.
            if (existingLevels == null)
            {
                // Guard first: every later step reads the level collection, so a null one would
                // fail partway through construction.
                throw new ArgumentNullException("existingLevels");
            }

            this._existingLevels = existingLevels;

            ////Устанавливаем начальное значение для уровня по умолчанию.
            this.Level = 0.0;

            var configData = new XmlDocument();

            try
            {
                // Any failure while loading or parsing the configuration is swallowed below,
                // leaving no default names and the 3000 default height; _avilibleNames then stays
                // null.
                configData.Load(McContext.GetDataPath(McContext.DataPathType.ArchitectureDefinition));
                var openingSortTitle = configData.SelectNodes("root/openings/sort/floors/floor");
                if (openingSortTitle != null)
                {
                    ////Загружаем стандартные имена уровней из файла конфигурации.
                    foreach (XmlElement element in openingSortTitle)
                    {
                        var nodeName = element.GetAttribute("name");
                        // Floor entries without a name attribute are skipped, so they never take a
                        // slot in the ordered name list.
                        if (nodeName.IsEmpty())
                        {
                            continue;
                        }

                        // The "digit" entry expands into nine numbered storey names, 1 to 9, at
                        // its position in the list, e.g. "<Storey> 1" through "<Storey> 9".
                        if (nodeName == "digit")
                        {
                            for (var counter = 1; counter < 10; counter++)
                            {
                                this._defaultNames.Add(
                                    string.Format(
                                        "{0} {1}", Resources.Storey, counter));
                            }
                        }
                        else
                        {
                            this._defaultNames.Add(nodeName);
                        }
                    }
                }

                // Snapshot of the full configured order, taken before existing names are removed
                // from _defaultNames; neighbour lookups by position rely on this untouched order.
                this._avilibleNames = new List<string>(this._defaultNames);

                ////Загружаем значение 'стандартной высоты этажа'.
                var defaultFloorHeight =
                    (XmlElement)configData.SelectSingleNode(
                        "root/architecture/default/floor_height");
                if (defaultFloorHeight != null)
                {
                    this._defaultStoreyHeight = defaultFloorHeight.GetAttribute("value").ToDoubleEx();
                }
            }
            catch (Exception)
            {
            }

            ////Проход по всем уже созданным уровням для отсеивания имен и определения "самого верхнего" уровня.
            this._highLevel = -100000d;

            {
                var existingLevelName = string.Empty;

                // One pass both removes used names from the offered list and finds the highest
                // existing level by elevation; on equal elevations the first one met is kept.
                foreach (var level in this._existingLevels)
                {
                    ////Удаляем имя созданного уровня из списка стандартных имен.
                    this._defaultNames.Remove(level.Name);
                    // Kept separately so validation can reject names that are not in the
                    // configured list at all.
                    this._existingNames.Add(level.Name);

                    var levelHeight = level.Elevation;
                    if (this._highLevel < levelHeight)
                    {
                        this._highLevel = levelHeight;
                        existingLevelName = level.Name;
                    }
                }

                ////Проверяем, какие уровни уже заполнены, для предложения создать следующие по списку.
                if (existingLevelName.IsEmpty())
                {
                    this.Level = 0.0;
                }

                if (this._defaultNames.Count == 0)
                {
                    // When every configured name is already used, no item is preselected.
                    this.InitValidationRules();
                    return;
                }

                {
                    var index = 0;
                    // Suggests the configured name that follows the highest existing level, e.g.
                    // with names [A, B, C] and C-free top level B, index points at C in the
                    // remaining list; otherwise the first remaining name is offered.
                    var existingIndex = this._avilibleNames.IndexOf(existingLevelName);
                    if (existingIndex >= 0 && existingIndex < (this._avilibleNames.Count - 1))
                    {
                        index = this._defaultNames.IndexOf(this._avilibleNames[existingIndex + 1]);
                        if (index < 0)
                        {
                            index = 0;
                        }
                    }

                    // Setting SelectedItem runs RecalculateLevel, so the suggested elevation is
                    // filled in here as a side effect.
                    this.SelectedItem = this._defaultNames[index];

                    this.InitValidationRules();
                }
            }
        }

        /// <summary>
        /// Свойство для записи/считывания значения высоты уровня.
        /// </summary>
        public double Level
        {
            get
            {
                return this._level;
            }

            set
            {
                this._level = value;
                this.NotifyPropertyChanged(() => this.Level);
            }
        }

        /// <summary>
        /// Свойство для записи/считывания высоты с отформатированным значением.
        /// </summary>
        public string FormatedLevel
        {
            get
            {
                // Always shown with two decimals; validation on this property therefore only fails
                // if formatting produces an empty string.
                return string.Format("{0:N2}", this.Level);
            }

            set
            {
                this.Level = value.ToDoubleEx();
                this.NotifyPropertyChanged(() => this.FormatedLevel);
            }
        }

        /// <summary>
        /// Свойство для записи/считывания имени уровня.
        /// </summary>
        public string LevelName
        {
            get
            {
                return this._levelName;
            }

            set
            {
                this._levelName = value;
                this.NotifyPropertyChanged(() => this.LevelName);
            }
        }

        /// <summary>
        /// Свойство для записи/считывания выбранного в ComboBox значения. 
        /// </summary>
        public string SelectedItem
        {
            get
            {
                return this._selectItem;
            }

            set
            {
                this._selectItem = value;
                // Always recalculates elevation on selection, overwriting any height the user
                // typed earlier.
                this.RecalculateLevel(this._selectItem, true);
                this.NotifyPropertyChanged(() => this.SelectedItem);
            }
        }

        /// <summary>
        /// Взвращает список стандартных имен уровней.
        /// </summary>
        public ICollection<string> AvailibleLevelNames
        {
            get
            {
                return this._defaultNames;
            }
        }

        #region Methods

        /// <summary>
        /// Подсчет высоты уровня.
        /// </summary>
        /// <param name="levelName"> Имя нового уровня. </param>
        /// <param name="setifNotFound"> Флаг установки значения если уровень не найден? </param>
        private void RecalculateLevel(string levelName, bool setifNotFound)
        {
            var isFound = false;

            ////Выбор номера-имени уровня из списка.
            var index = this._avilibleNames.IndexOf(levelName);
            // The first configured name is treated as a level below ground at -3000, independent
            // of the configured storey height.
            if (index == 0)
            {
                //// Устанавливаем высоту уровня -3000.
                this.Level = -3000.0;
                isFound = true;
                this.NotifyPropertyChanged(() => this.FormatedLevel);
            }
            else if (index > 0)
            {
                // Elevation is derived from the level whose name precedes this one in configured
                // order, e.g. previous level at 3000 with height 3000 gives 6000.
                var level =
                    this._existingLevels
                    .FirstOrDefault(l => l.Name == this._avilibleNames[index - 1]);

                if (level != null)
                {
                    this.Level = level.Elevation + this._defaultStoreyHeight;

                    isFound = true;
                    this.NotifyPropertyChanged(() => this.FormatedLevel);
                }
            }

            ////Уровень не найден?
            if (!isFound)
            {
                // Fallback stacks above the highest level; with no levels at all the elevation
                // is 0.
                if (setifNotFound)
                {
                    //// Устанавливаем высоту на этаж выше самого верхнего уровня.
                    this.Level = this._existingLevels.Any()
                        ? this._highLevel + this._defaultStoreyHeight
                        : 0.0;
                    this.NotifyPropertyChanged(() => this.FormatedLevel);
                }
            }
        }

        /// <summary>
        /// Инициализация свойств правил валидации. 
        /// </summary>
        protected void InitValidationRules()
        {
            this.AddPropertyValidationRule(
                () => this.LevelName,
                () =>
                    {
                        return this.LevelName.IsEmpty()
                                   ? Resources.NameShouldBeProvided_ValidationMessage
                                   : null;
                    });

            // Also rejects names matching existing levels that were not in the configured list.
            this.AddPropertyValidationRule(
                () => this.LevelName,
                () =>
                    {
                        return this._existingNames.Contains(this.LevelName)
                                   ? Resources.LevelNameIsAlreadyUsed_ValidationMessage
                                   : null;
                    });

            this.AddPropertyValidationRule(
                () => this.FormatedLevel,
                () =>
                    {
                        return this.FormatedLevel.IsEmpty()
                                   ? Resources.NameShouldBeProvided_ValidationMessage
                                   : null;
                    });
        }
        #endregion
    }
}
