using System;
using System.Collections.Generic;
using System.Globalization;

namespace Pelvira.Units
{
	/// <summary>
	/// One parsed piece of input. m_valueStr2 is set only for the denominator of a fraction. A
	/// compass letter gets its own item, with only m_quardant set.
	/// </summary>
	internal class MeasureValue
	{
		public bool m_parsed = false; // если истина, то значение было успешно разобрано
		public double m_value = 0.0; // перевод к единице измерения по умолчанию
		public Name m_dimension = Name.Undefined; // номер единицы измерения
		public string m_dimensionStr = ""; // строка с единицей измерения
		public string m_valueStr = ""; // строка со значением числа
		public string m_valueStr2 = ""; // строка со знаменателем дроби
		public string m_quardant = ""; // сторона света в виде двух букв
		public MeasureCategory m_valueGroup = MeasureCategory.Undefined; // категория единиц измерения
	}

	//-------------------------------------------------------------------------
	// База данных единиц измерения
	internal class MeasureItemDB
	{
		/// <summary>
		/// A single shared instance. Init takes effect once, and every later call returns true
		/// without reloading, whatever file name it is given.
		/// </summary>
		protected static MeasureItemDB m_gDB = new MeasureItemDB();
		protected bool m_bInitialized = false;

		// Линейные унитарные единицы измерения
		public Name LinearSmall { get; private set; } // малая единица измерений
		public Name LinearMiddle { get; private set; } // средняя единица измерений
		public Name LinearLarge { get; private set; } // большая единица измерения

		// Группы единиц измерения
		protected Dictionary<MeasureCategory, MeasureItemGroup> m_groups = new Dictionary<MeasureCategory, MeasureItemGroup>();

		//-------------------------------------------------------------------------
		// Конструктор
		protected MeasureItemDB() 
		{
			LinearSmall = Name.Default;
			LinearMiddle = Name.Default;
			LinearLarge = Name.Default;
		}

		//-------------------------------------------------------------------------
		// Получить глобальный экземпляр базы данных
		public static MeasureItemDB Get()
		{
			return m_gDB; 
		}

		//-------------------------------------------------------------------------
		// Инициализация базы данных возможных единиц измерений
		public bool Init(string sXMLFilename) 
		{ 
			if(m_bInitialized) 
				return true;

			// An empty file name selects the built-in list. The base unit is metre for lengths,
			// degree for angles, square metre for areas and cubic metre for volumes. For example,
			// 10 ft is 10 * 0.3048 = 3.048 m, and 100 g is 100 * 0.9 = 90°.
			if (sXMLFilename == "")
			{
				// Для установок по умолчанию - "зашитый" в код список единиц измерений			
				// Линейные единицы измерения
				MeasureItemGroup ig0 = new MeasureItemGroup();
				ig0.AddItem(new MeasureItem("-DEFAULT-", Name.Default, 1.0));
				ig0.AddItem(new MeasureItem("cm", Name.Centimeters, 0.01));
				ig0.AddItem(new MeasureItem("mm", Name.Millimeters, 0.001));
				ig0.AddItem(new MeasureItem("dm", Name.Decimeters, 0.1));
				ig0.AddItem(new MeasureItem("m", Name.Meters, 1.0));
				// The same mark "'" means feet here and minutes in the angular group, so the
				// category decides how it is read.
				ig0.AddItem(new MeasureItem("'", Name.Feet, 0.3048));
				ig0.AddItem(new MeasureItem("ft", Name.Feet, 0.3048));
				ig0.AddItem(new MeasureItem("ft.", Name.Feet, 0.3048));
				ig0.AddItem(new MeasureItem("in", Name.Inches, 0.0254));
				ig0.AddItem(new MeasureItem("in.", Name.Inches, 0.0254));
				// Добавляем группу с единицами измерения в словарь
				m_groups[MeasureCategory.Linear] = ig0;

				// Угловые единицы измерения
				MeasureItemGroup ig1 = new MeasureItemGroup();
				ig1.AddItem(new MeasureItem("-DEFAULT-", Name.Default, 1.0));
				ig1.AddItem(new MeasureItem("°", Name.Degrees, 1.0));
				ig1.AddItem(new MeasureItem("d", Name.Degrees, 1.0));
				ig1.AddItem(new MeasureItem("g", Name.Gradians, 0.9));
				ig1.AddItem(new MeasureItem("r", Name.Radians, 57.29577951308232));
				ig1.AddItem(new MeasureItem("'", Name.Minutes, 1.0 / 60.0));
				ig1.AddItem(new MeasureItem("\"", Name.Seconds, 1.0 / 3600.0));
				// Добавляем группу с единицами измерения
				m_groups[MeasureCategory.Angular] = ig1;

				// Единицы измерения площадей
				MeasureItemGroup ig2 = new MeasureItemGroup();
				ig2.AddItem(new MeasureItem("-DEFAULT-", Name.Default, 1.0));
				// In the area group a bare "mm" is read as square millimetres: 1 mm is 0.000001
				// m².
				ig2.AddItem(new MeasureItem("mm", Name.Millimeters, 0.001 * 0.001));
				ig2.AddItem(new MeasureItem("mm2", Name.Millimeters, 0.001 * 0.001));
				ig2.AddItem(new MeasureItem("mm²", Name.Millimeters, 0.001 * 0.001));
				ig2.AddItem(new MeasureItem("sq.mm", Name.Millimeters, 0.001 * 0.001));
				ig2.AddItem(new MeasureItem("cm", Name.Centimeters, 0.01 * 0.01));
				ig2.AddItem(new MeasureItem("cm2", Name.Centimeters, 0.01 * 0.01));
				ig2.AddItem(new MeasureItem("cm²", Name.Centimeters, 0.01 * 0.01));
				ig2.AddItem(new MeasureItem("sq.cm", Name.Centimeters, 0.01 * 0.01));
				ig2.AddItem(new MeasureItem("m", Name.Meters, 1.0));
				ig2.AddItem(new MeasureItem("m2", Name.Meters, 1.0));
				ig2.AddItem(new MeasureItem("m²", Name.Meters, 1.0));
				ig2.AddItem(new MeasureItem("sq.m", Name.Meters, 1.0));
				// Добавляем группу с единицами измерения
				m_groups[MeasureCategory.Areal] = ig2;

				// Единицы измерения объемов
				MeasureItemGroup ig3 = new MeasureItemGroup();
				ig3.AddItem(new MeasureItem("-DEFAULT-", Name.Default, 1.0));				
				ig3.AddItem(new MeasureItem("m", Name.Meters, 1.0));
				ig3.AddItem(new MeasureItem("m3", Name.Meters, 1.0));
				ig3.AddItem(new MeasureItem("m³", Name.Meters, 1.0));
				ig3.AddItem(new MeasureItem("cu.m", Name.Meters, 1.0));
				// Добавляем группу с единицами измерения
				m_groups[MeasureCategory.Volumetric] = ig3;

				m_bInitialized = true;
				return true;
			}

			// Создаем пустые группы единиц измерения
			m_groups[MeasureCategory.Angular] = new MeasureItemGroup();
			m_groups[MeasureCategory.Linear] = new MeasureItemGroup();
			m_groups[MeasureCategory.Areal] = new MeasureItemGroup();
			m_groups[MeasureCategory.Volumetric] = new MeasureItemGroup();

			// Считываем данные из XML
			using (XMLConfigReader reader = new XMLConfigReader())
			{
				// m_bInitialized stays false here, so a later Init call can try again. The groups
				// are left empty.
				if (!reader.Init(sXMLFilename))
					return false;
				string matchString = "";
				double multiplier = 0.0;
				bool forControls = false;
				bool forHeaders = false;
				bool defaultName = false;
				MeasureCategory category = MeasureCategory.Undefined;
				Name unit = Name.Undefined;
				while (reader.GetNode(out matchString, out unit, out category, out multiplier, out forControls, out forHeaders, out defaultName))
				{
					// Пропускаем единицы измерений с неопределенной категорией
					if (category == MeasureCategory.Undefined)
						continue;
					MeasureItem item = new MeasureItem(matchString, unit, multiplier, forControls, forHeaders, defaultName);
					m_groups[category].AddItem(item);
				}
				// Единицы измерения по умолчанию
				LinearSmall = reader.LinearSmall;
				LinearMiddle = reader.LinearMiddle;
				LinearLarge = reader.LinearLarge;
			}

			m_bInitialized = true; 
			return true;
		}

		//-------------------------------------------------------------------------
		// Получить группу единиц измерения
		public MeasureItemGroup GetGroup(MeasureCategory aGroupID)
		{
			// Angle differences use the angular units.
			if (aGroupID == MeasureCategory.AngularDif)
				aGroupID = MeasureCategory.Angular;
			if (!m_groups.ContainsKey(aGroupID))
				return null;
			return m_groups[aGroupID];
		}

		//-------------------------------------------------------------------------
		// Найти единицу измерения по коду
		public MeasureItem GetItem(MeasureCategory aGroupID, string sMatchString, MeasureItem aDefItem)
		{
			// Выбираем группу единиц измерения
			MeasureItemGroup mig = GetGroup(aGroupID);
			if (mig == null)
				return null;
			return mig.GetItem(sMatchString, aDefItem);
		}

		//-------------------------------------------------------------------------
		// Найти единицу измерения по имени в группе
		public MeasureItem GetItem(MeasureCategory aGroupID, Name aID, bool bForControls)
		{
			// Выбираем группу единиц измерения
			MeasureItemGroup mig = GetGroup(aGroupID);
			if (mig == null)
				return null;
			return mig.GetItem(aID, bForControls);
		}

		//-------------------------------------------------------------------------
		// Найти единицу измерения по имени в группе
		public MeasureItem GetItem(MeasureCategory aGroupID, Name aID)
		{
			return GetItem(aGroupID, aID, true);
		}

		//-------------------------------------------------------------------------
		// Отображаемая строчка по умолчанию для данной группы и идентификатора
		public string GetDefaultMatchString(MeasureCategory aGroupID, Name aID)
		{
			// Выбираем группу единиц измерения
			MeasureItemGroup group = GetGroup(aGroupID);
			if (group == null)
				return "";
			return group.GetDefaultMatchString(aID);
		}

		//-------------------------------------------------------------------------
		// Идентификатор для отображаемой строки по умолчанию как для единицы, так и для управлющих кнопок
		public bool GetIdForDefaultMatchString(string matchString, out MeasureCategory foundCategory, out Name foundID)
		{
			// Перебираем все категории
			foundCategory = MeasureCategory.Linear;
			// Выбираем группу единиц измерения
			MeasureItemGroup group0 = GetGroup(foundCategory);
			if (group0 != null)
			{
				foundID = group0.GetIdForDefaultMatchString(matchString);
				if (foundID != Name.Undefined)
					return true;
			}
			foundCategory = MeasureCategory.Angular;
			// Выбираем группу единиц измерения
			MeasureItemGroup group1 = GetGroup(foundCategory);
			if (group1 != null)
			{
				foundID = group1.GetIdForDefaultMatchString(matchString);
				if (foundID != Name.Undefined)
					return true;
			}
			foundCategory = MeasureCategory.Areal;
			// Выбираем группу единиц измерения
			MeasureItemGroup group2 = GetGroup(foundCategory);
			if (group2 != null)
			{
				foundID = group2.GetIdForDefaultMatchString(matchString);
				if (foundID != Name.Undefined)
					return true;
			}
			foundCategory = MeasureCategory.Volumetric;
			// Выбираем группу единиц измерения
			MeasureItemGroup group3 = GetGroup(foundCategory);
			if (group3 != null)
			{
				foundID = group3.GetIdForDefaultMatchString(matchString);
				if (foundID != Name.Undefined)
					return true;
			}
			foundID = Name.Undefined;
			foundCategory = MeasureCategory.Undefined;
			return false;
		}

		//-------------------------------------------------------------------------
		// Содержит ли строка известное обозначение единицы измерения
		public static bool McHasValidUnitString(MeasureCategory category, string sInputString)
		{
			MeasureItemDB mdb = Get();
			List<MeasureValue> values = new List<MeasureValue>();
			if (!Parse(sInputString, ref values, category))
				return false;
			// Просмотр лексем с конца
			for (int i = values.Count - 1; i >= 0; i--)
			{
				// "=DEFAULT=" is the marker Parse writes for a number typed without a unit, so it
				// is not unit text from the user.
				if (values[i].m_dimensionStr == "=DEFAULT=")
					continue;
				MeasureItem item = mdb.GetItem(category, values[i].m_dimensionStr, null);
				if (item != null)
					return true;
			}
			return false;
		}

		//-------------------------------------------------------------------------
		protected enum LexemType
		{
			ERROR,   // ошибка
			EMPTY,   // пустая лексема
			VALUE,   // значение, число
			ANGLE,   // значение, число со знаком градуса
			DEGREE,  // символ градуса
			GRADIAN, // символ градианса
			RADIAN,  // символ радиана
			MINUTE_OR_FOOT,  // символ минуты or чего-то
			SECOND_OR_INCH,  // символ секунды or чего-то
			NAME,    // идентификатор-имя
			SLASH    // слеш, для дроби
		}

		//-------------------------------------------------------------------------
		// Выделить очередную лексему.
		// Разделитель - пробелы, табуляция, переход курсода или конец текста
		protected static string GetLexem(string inputStr, ref int inputPosition, ref LexemType lexemType, MeasureCategory category, bool useDashAsDelimiter)
		{
			// Returns the next lexeme and advances inputPosition past it. Whitespace is skipped
			// only before a lexeme starts. Unit marks that end a number are consumed but not
			// returned, and only lexemType shows them.
			lexemType = LexemType.EMPTY;
			string result = "";
			// цифра ли первая?
			int IsDigit = 0;
			int IsE = 0;
			int len = inputStr.Length;
			bool dashUsed = false;
			// Перебор символов с начала лексемы до конца
			string inputChar = " ";
			while (inputPosition < len)
			{
				// Очередной символ
				inputChar = inputStr[inputPosition].ToString(UnitUtils.g_Culture);
				// Если лексема не пуста, или текущий символ не начало разделитля
				if (result.Length != 0 || inputChar.IndexOfAny(" \t\r\n".ToCharArray()) < 0)
				{
					// Если лексема пуста
					if (lexemType == LexemType.EMPTY)
					{
						if (inputChar == "/")
						{
							lexemType = LexemType.SLASH;
							result += inputChar;
							inputPosition++;
							break;
						}
						// Если первый символ цифра, точка, плюс, запятая
						else if (inputChar.IndexOfAny("0123456789+-.,".ToCharArray()) == 0)
						{
							// After a foot mark, one leading "-" is skipped as a separator, so
							// 5'-6" reads as 5 feet and 6 inches, not minus 6.
							if (useDashAsDelimiter && !dashUsed && (inputChar == "-"))
							{
								dashUsed = true;
								inputPosition++;
								continue;
							}
							// попалось число
							lexemType = LexemType.VALUE;
							// A leading "." or "," counts as the number's only decimal separator.
							if(inputChar == "." || inputChar == ",")
								IsDigit = 1;
						}
						// Если первый символ '<', угол?
						else if (inputChar == "<")
						{
							// попался символ <
							lexemType = LexemType.ANGLE;
							inputPosition++;							
							break;
						}
						// Иначе его надо просматривать как букву
						else
						{
							// попалась буква, мб имя единицы
							lexemType = LexemType.NAME;
						}
						result += inputChar;
					}
					// Иначе, что-то уже нашли
					// Буквенная лексема
					else if (lexemType == LexemType.NAME)
					{
						// Найден разделитель
						if (inputChar == " " || inputChar == "\t")
						{
							inputPosition++;
							break;
						}
						// Цифро-буквенный разделитель - знак + или -
						else if ((inputChar == "+") || (inputChar == "-") || ((category == MeasureCategory.Angular) && (result.IndexOfAny("NnSsWwEe".ToCharArray()) == 0)))
						{
							// In angular mode, a name that starts with a compass letter is ended
							// at the next character, so "N40" splits into "N" and "40". A "+" or
							// "-" ends a name without being consumed.
							break;
						}
						// Добавляем символ к лексеме
						result += inputChar;
					}
					// Числовая лексема
					else if (lexemType == LexemType.VALUE)
					{
						// "°", "'" and "\"" end a number in any category. "d", "g" and "r" do so
						// only for angles.
						if ((inputChar == "°") || ((inputChar == "d") && (category == MeasureCategory.Angular)))
						{
							lexemType = LexemType.DEGREE;
							inputPosition++;
							break;
						}
						if ((inputChar == "g") && (category == MeasureCategory.Angular))
						{
							lexemType = LexemType.GRADIAN;
							inputPosition++;
							break;
						}
						if ((inputChar == "r") && (category == MeasureCategory.Angular))
						{
							lexemType = LexemType.RADIAN;
							inputPosition++;
							break;
						}
						if (inputChar == "'")
						{
							lexemType = LexemType.MINUTE_OR_FOOT;
							inputPosition++;
							break;
						}
						if (inputChar == "\"")
						{
							lexemType = LexemType.SECOND_OR_INCH;
							inputPosition++;
							break;
						}

						// Только одна точка
						if ((inputChar == ".") || (inputChar == ","))
						{
							// A second separator, or a separator after the exponent, makes the
							// lexeme an error.
							if ((IsDigit != 0) || (IsE != 0))
							{
								lexemType = LexemType.ERROR;
								inputPosition++;
								break;
							}
							IsDigit = 1;
						}
						// Только одна E
						else if ((inputChar == "E") || (inputChar == "e"))
						{ 
							if (IsE == 0) 
							{ 
								IsE = 1; 
							}
							else 
							{
								lexemType = LexemType.ERROR;
								inputPosition++;
								break;
							}
						}
						// Один знак
						else if ((inputChar == "+") || (inputChar == "-"))
						{
							// IsE is 1 at the E and 2 on the next character, so a sign is accepted
							// only right after E, as in 1e-3. "5-3" is an error.
							if (IsE != 2)
							{
								lexemType = LexemType.ERROR;
								inputPosition++;
								break;
							}
						}
						// Цифра
						else
						if (inputChar.IndexOfAny("0123456789".ToCharArray()) != 0)
						{
							// Any other character ends the number without consuming it. For
							// example, "10cm" gives "10" and then the name "cm".
							break;
						}
						if (IsE > 0)
							IsE++;
						result += inputChar;
					}
				}
				inputPosition++;
			}
			return result;
		}

		//-------------------------------------------------------------------------
		protected static string GetLexem(string inputStr, ref int inputPosition, ref LexemType lexemType, MeasureCategory category)
		{
			return GetLexem(inputStr, ref inputPosition, ref lexemType, category, false);
		}

		//-------------------------------------------------------------------------
		// Все лексемы будут проверены, даже если они над ними разные категории
		protected static bool Parse(string inputStr, ref List<MeasureValue> outValues, MeasureCategory category)
		{
			int inputPosition = 0;
			bool shouldUseDash = false;
			bool slashDividerUsed = false;
			outValues.Clear();
			MeasureValue valueItem = null; // определяемый в данный момент элемент из спсика
			LexemType lexemType = LexemType.EMPTY;
			while (true)
			{
				string inputLexem = GetLexem(inputStr, ref inputPosition, ref lexemType, category, shouldUseDash);
				if (inputLexem == "")
					break;
				if (lexemType == LexemType.EMPTY)
					break;
				// For angles a plain number is recorded at once, with no unit, so no name can
				// attach to it.
				if ((category == MeasureCategory.Angular) && (lexemType == LexemType.VALUE))
					lexemType = LexemType.ANGLE;
				// Перебор всех лексем в строке
				switch (lexemType)
				{
					case LexemType.ERROR: // ошибочная лексема
						return false;
					case LexemType.EMPTY: // пустая лексема
						break;
					case LexemType.NAME: // имя единицы измерения
						// Имя единицы измерения
						if (valueItem == null)
						{
							if (category == MeasureCategory.Angular)
							{
								if ((inputLexem.Length == 1) && (inputLexem.IndexOfAny("NnSsWwEe".ToCharArray()) >= 0))
								{
									valueItem = new MeasureValue();
									valueItem.m_quardant = inputLexem.ToUpper();
									outValues.Add(valueItem);
									valueItem = null;
									break;
								}
							}
							// A unit name needs a number before it. The only exception is a single
							// compass letter for angles.
							return false; // Имя поставлено перед что существует значение
						}
						valueItem.m_dimensionStr = inputLexem;
						outValues.Add(valueItem);
						valueItem = null;
						break;
					case LexemType.VALUE: // число
					case LexemType.ANGLE: // угол
						// Наверное, первое слагаемое идет без числа
						if (valueItem != null)
						{
							// After a slash this number is the denominator of the pending item.
							if(slashDividerUsed)
							{
								valueItem.m_valueStr2 = inputLexem;
								slashDividerUsed = false;
								break;
							}
							valueItem.m_dimensionStr = "=DEFAULT=";
							outValues.Add(valueItem);
							valueItem = null;
						}
						// Looks one lexeme ahead. A slash is consumed and marks a fraction;
						// anything else is rewound.
						int savedOldInputPosition = inputPosition;
						LexemType nextLT = LexemType.EMPTY;
						GetLexem(inputStr, ref inputPosition, ref nextLT, category, shouldUseDash);
						if (nextLT == LexemType.SLASH)
						{
							slashDividerUsed = true;
						}
						else
						{
							inputPosition = savedOldInputPosition;
						}
						// Перезаписываем очередной элемент (возможно еще неполный)
						valueItem = new MeasureValue();
						valueItem.m_valueStr = inputLexem;
						// Если значение угловое, сразу записываем его в коллекцию.
						if (lexemType == LexemType.ANGLE)
						{
							valueItem.m_dimensionStr = "=DEFAULT=";
							outValues.Add(valueItem);
							valueItem = null;
						}
						break;
					case LexemType.DEGREE:
						// Полный элемент уже должен быть записан!
						if (valueItem != null)
						{
							valueItem = null;
							return false;
						}
						valueItem = new MeasureValue();
						valueItem.m_valueStr = inputLexem;
						valueItem.m_dimensionStr = "d";
						outValues.Add(valueItem);
						valueItem = null;
						break;
					case LexemType.RADIAN:
						// Полный элемент уже должен быть записан!
						if (valueItem != null)
						{
							valueItem = null;
							return false;
						}
						valueItem = new MeasureValue();
						valueItem.m_valueStr = inputLexem;
						valueItem.m_dimensionStr = "r";
						outValues.Add(valueItem);
						valueItem = null;
						break;
					case LexemType.GRADIAN:
						// Полный элемент уже должен быть записан!
						if (valueItem != null)
						{
							valueItem = null;
							return false;
						}
						valueItem = new MeasureValue();
						valueItem.m_valueStr = inputLexem;
						valueItem.m_dimensionStr = "g";
						outValues.Add(valueItem);
						valueItem = null;
						break;
					case LexemType.MINUTE_OR_FOOT:
						// Полный элемент уже должен быть записан!
						if (valueItem != null)
						{
							valueItem = null;
							return false;
						}
						// Символ фута - лексема MINUTE_OR_FOOT выдает двойное значение!!!
						shouldUseDash = (category == MeasureCategory.Linear);
						valueItem = new MeasureValue();
						valueItem.m_valueStr = inputLexem;
						valueItem.m_dimensionStr = "'";
						outValues.Add(valueItem);
						valueItem = null;
						break;
					case LexemType.SECOND_OR_INCH:
						if (valueItem != null)
						{
							// The pending fraction takes this lexeme as its denominator, and the
							// whole fraction is in inches: 1/2" is half an inch.
							if(slashDividerUsed)
							{
								valueItem.m_valueStr2 = inputLexem;
								slashDividerUsed = false;
								valueItem.m_dimensionStr = "\"";
								outValues.Add(valueItem);
								valueItem = null;
								break;
							}
							valueItem.m_dimensionStr = "=DEFAULT=";
							outValues.Add(valueItem);
							valueItem = null;
						}
						valueItem = new MeasureValue();
						valueItem.m_valueStr = inputLexem;
						valueItem.m_dimensionStr = "\"";
						outValues.Add(valueItem);
						valueItem = null;
						shouldUseDash = false;
						break;
				}
			}
			// Название единиц измерения не обязательно
			if (valueItem != null)
			{
				valueItem.m_dimensionStr = "=DEFAULT=";
				outValues.Add(valueItem);
				valueItem = null;
			}
			return true;
		}

		/// <summary> Формат чисал по умлочанию
		/// <summary>
		private static NumberFormatInfo InitializeInVInfo()
		{
			NumberFormatInfo nf0 = (NumberFormatInfo)NumberFormatInfo.InvariantInfo.Clone();
			// An invariant format with a comma decimal separator, used as the last try.
			nf0.NumberDecimalSeparator = ",";
			return nf0;
		}

		/// <summary> Русский и западно-европейский формат чисел.
		/// <summary>
		private static System.Globalization.NumberFormatInfo CultInfo = InitializeInVInfo();

		/// <summary> Безопасное преобразование строки {str} в double
		/// <summary>
		public static double ToDoubleEx(string str)
		{
			return ToDoubleEx(str, (double)0.0);
		}

		/// <summary> Преобразование строки {str} из текущей культуры к invariant + ru-RU + curVal 
		/// <summary>
		public static double ToDoubleEx(string str, double curVal)
		{
			// Tried in this order: current culture, then invariant, then comma decimal.
			// NumberStyles.Float allows no group separators, so "1,5" fails invariant and is read
			// as 1.5 by the third try.
			double result;
			if (!Double.TryParse(str, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out result))
				if (!Double.TryParse(str, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out result))
					if (!Double.TryParse(str, NumberStyles.Float, CultInfo, out result))
						result = curVal;
			return result;
		}

		/// <summary> Преобразование строки {str} из текущей культуры к invariant + ru-RU + curVal
		/// <summary>
		public static double ToDoubleEx(string str, object curVal)
		{
			// The unboxing cast needs a boxed double. A boxed int throws InvalidCastException.
			double obj = (double)curVal;
			return ToDoubleEx(str, obj);
		}

		/// <summary> Преобразование строки {str} из текущей культуры к invariant + ru-RU
		/// <summary>
		public static bool ToDoubleEx(string str, out double curVal)
		{
			bool res = Double.TryParse(str, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out curVal);
			if (!res)
			{
				res = Double.TryParse(str, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out curVal);
				if (!res)
					res = Double.TryParse(str, NumberStyles.Float, CultInfo, out curVal);
			}
			return res;
		}

		//-------------------------------------------------------------------------
		// casting double to int on grid 2^0 - 2^precision
		public static void ToPowerOfTwo(int precision, double inValue,
			out int outIntPart, out int outFractPart1, out int outFractPart2)
		{
			// Example: precision 4 and 2.3 give the denominator 16. The fraction 0.3 is nearer
			// 5/16 than 4/16, so the result is 2 and 5/16. For 0.5 the value 8/16 is halved down
			// to 1/2. A zero fraction keeps the denominator 2^precision.
			outFractPart2 = 1 << (precision);
			bool IsPositive = inValue >= 0.0;
			// округляем до тысячных
			inValue = Math.Abs(Math.Round(inValue * 1000.0) / 1000.0);
			// целая часть
			outIntPart = (int)Math.Floor(inValue);
			double oFrac = inValue - outIntPart;
			outFractPart1 = (int)Math.Floor(oFrac * outFractPart2);
			if (outFractPart1 < outFractPart2)
			{
				if (Math.Abs(oFrac - (outFractPart1 / (double)outFractPart2)) >
					 Math.Abs(oFrac - ((outFractPart1 + 1) / (double)outFractPart2)))
					outFractPart1 += 1;
			}

			while ((outFractPart1 % 2 == 0) && (outFractPart1 != 0) && (outFractPart2 != 0))
			{
				outFractPart1 /= 2;
				outFractPart2 /= 2;
			}

			// Only the integer part carries the sign. The fraction parts are always non-negative.
			outIntPart *= (IsPositive ? 1 : -1);
		}
		public static string McCutTrailingZeroes(double value, int precision)
		{
			// Преобразование значения с точкой в строку
			string result = string.Format(UnitUtils.g_Culture, "{0:F" + precision.ToString(UnitUtils.g_Culture) + "}", value);
			if (precision < 1)
				return result;
			int lastId = 0;
			// Просмотр строки строки с конца
			for (lastId = result.Length - 1; lastId >= 0; lastId--)
			{	// Пока не встретим не нулевой символ
				if (result[lastId] != '0')
					break;
				// Удаляем нулевой символ с конца строки
				result = result.Remove(lastId, 1);
			}
			if ((lastId > -1) && (lastId < result.Length))
			{
				if ((result[lastId] == '.') || (result[lastId] == ','))
					result = result.Remove(lastId, 1);
			}
			return result;
		}

		public static string McCutLeadingZeroes(double value, int precision)
		{
			return McCutTrailingZeroes(value, precision);
		}

		public static string McCutLeadingAndTrailingZeroes(double value, int precision)
		{
			return McCutTrailingZeroes(value, precision);
		}

		/// <summary> Преобразование строки в число c учетом размерности строки и единицы измерений
		/// <summary>
		public static bool McStr2Data(MeasureCategory category, string inValue, out double outValue, Name unit, Name defUnit)
		{
			outValue = 0.0;

			if ((category == 0) && (unit == 0))
				if (UnitUtils.HasValidUnitString(category, inValue))
					return false;

			MeasureItemDB mdb = MeasureItemDB.Get();
			outValue = 0.0;
			string dataStr = inValue;
			string quards = "";
			// Разбор строки пользователя, чтобы проверить правильность и выделить лексемы
			List<MeasureValue> values = new List<MeasureValue>();
			if (!Parse(dataStr, ref values, category))
				return false;

			// Вложенные дроби
			string curDim = "=DEFAULT=";
			// Walks backwards so that a number with no unit directly before a fraction takes the
			// fraction's unit. For 5' 6 1/2", the 6 becomes inches: 1.524 + 0.1524 + 0.0127 =
			// 1.6891 m.
			for (int i = values.Count - 1; i >= 0; i--)
			{
				if (values[i].m_valueStr2 != "")
					curDim = values[i].m_dimensionStr;
				else if (values[i].m_dimensionStr == "=DEFAULT=")
					values[i].m_dimensionStr = curDim;
				if (values[i].m_valueStr2 == "")
					curDim = "=DEFAULT=";
			}

			// Нет данных для перевода, значит значения просто суммируются
			if ((category == MeasureCategory.Undefined) || (unit == Name.Default) || (defUnit == Name.Default))
				return false;

			// По умолчанию - длина
			MeasureItem defItem = mdb.GetItem(category, defUnit);
			// Numbers with no unit are read in defUnit. The sum is built in the base unit and
			// finally divided by unit's multiplier.
			MeasureItem item = mdb.GetItem(category, unit);
			// Нет данных для перевода, значит значения просто суммируются
			if ((defItem == null) || (item == null))
				return false;
			// Переводим все компоненты
			for(int i = 0; i < values.Count; i++)
			{
				// Стороны света
				if (values[i].m_quardant != "")
					quards += values[i].m_quardant;
				else
				{
					// Выбираем единицу измерения
					MeasureItem curItem = mdb.GetItem(category, values[i].m_dimensionStr, defItem);
					// Any unknown unit text fails the whole conversion.
					if (curItem == null)
						return false;
					// Перевод к базовой единице (по умолчанию)
					values[i].m_value = ToDoubleEx(values[i].m_valueStr) * (double)curItem.Multiplier;
					if (values[i].m_valueStr2 != "")
					{
						double res2 = ToDoubleEx(values[i].m_valueStr2);
						// A zero denominator is ignored, leaving the numerator's value.
						if(res2 != 0)
							values[i].m_value /= res2;
					}
					// Example: 5' 6" with unit Inches gives 1.524 + 0.1524 = 1.6764 m, and 1.6764
					// / 0.0254 = 66.
					outValue += values[i].m_value;
				}
			}

			// Пользователь может указывать угол в формате обозначения сторон света
			// Например, N40°E, У нас - угол относительно оси X - 90 - 40 = 50
			if((quards.Length > 0) && (outValue >= 0) && (outValue <= 90) && (category == MeasureCategory.Angular))
			{
				// The bearing applies only to angles whose sum is 0 to 90 in the base unit, before
				// dividing by unit's multiplier. Outside that range the letters are ignored. N40°E
				// gives 50, N40°W 130, S40°W 230 and S40°E 310. Any other letter combination
				// fails.
				if(quards.Length == 2)
				{
					if (quards == "NE")
						outValue = 90 - outValue;
					else if (quards == "NW")
						outValue += 90;
					else if (quards == "SW")
						outValue = 270 - outValue;
					else if (quards == "SE")
						outValue += 270;
					else return false;
				} 
				else return false;
			}
			// Перевод в единицу измерения
			outValue /= (double)item.Multiplier;			
			return true;
		}
	}
}
