namespace TestTool
{
    using System;
    using System.Collections.Generic;
    using Pelvira;
    using Pelvira.AplicationServices;
    using Pelvira.DatabaseServices;
    using Pelvira.Geometry;
    using Pelvira.Symbols.Tables;

    /// <summary>
    /// Общий класс функций для запуска теста.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Колонка хендлов созданных объектов.
        /// </summary>
        public const string OBJECTS = Constant.HANDLE_RESULT;

        /// <summary>
        /// Колонка образца для сравнения созданных объектов.
        /// </summary>
        public const string SAMPLE = Constant.PATTERN;

        /// <summary>
        /// Колонка количества созданных объектов.
        /// </summary>
        public const string AMOUNT = "Количество объектов";

        /// <summary>
        /// Массив строковых значений тестовых данных.
        /// </summary>
        private List<string> dataList;

        /// <summary>
        /// Список параметров, прочитанных из таблицы.
        /// </summary>
        private List<Param> list;

        /// <summary>
        /// Имя запущенного теста.
        /// </summary>
        private string testName;

        /// <summary>
        /// Локальные единицы измерения.
        /// </summary>
        private bool localStatus;

        /// <summary>
        /// Флаг выполнения теста.
        /// </summary>
        private bool testRun;

        /// <summary>
        /// Сообщение о неудачном завершении теста.
        /// </summary>
        private string testString;

        /// <summary>
        /// Номер строки в таблице параметров.
        /// </summary>
        private int rowNumber;

        /// <summary>
        /// Имя запущенного теста.
        /// </summary>
        public string TestName
        {
            get
            {
                return testName;
            }

            set
            {
                testName = value;
            }
        }

        /// <summary>
        /// Массив строковых значений тестовых данных.
        /// </summary>
        public List<string> DataList
        {
            get
            {
                return dataList;
            }

            set
            {
                dataList = value;
            }
        }

        /// <summary>
        /// Список параметров, прочитанных из таблицы.
        /// </summary>
        public List<Param> List
        {
            get
            {
                return list;
            }

            set
            {
                list = value;
            }
        }

        /// <summary>
        /// Локальные единицы измерения.
        /// </summary>
        public bool LocalStatus
        {
            get
            {
                return localStatus;
            }

            set
            {
                localStatus = value;
            }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="objectStr">Строковое значение параметра object.</param>
        /// <param name="parameters">Массив параметров Valid points.</param>
        /// <param name="testName">Имя теста.</param>
        public Common(string objectStr, string[] parameters, string testName)
        {
            // Вызов метода инициализации теста.
            Test.Initialize();

            // Вызов метода конвертации параметров в строковом формате Valid points в словарь перебираемых параметров теста.
            this.List = Test.getParams(this.paramToString(parameters));

            // Создание нового свойства для хранения массива строковых значений тестовых данных.
            this.DataList = new List<string>();

            // Обнуление сообщения о неудачном завершении теста.
            this.testString = string.Empty;

            // Установка флага выполнения теста в true.
            this.testRun = true;

            // Установка номера строки теста равным 0.
            this.rowNumber = 0;

            // Сохранение локальных единиц измерения.
            this.localStatus = Pelvira.AplicationServices.McParamManager.GetBoolParam(1054);

            // Инициализация имени теста.
            this.testName = testName;

            // Вызов метода для очистки хендлов созданных объектов.
            this.clearHandles(objectStr);
        }

        /// <summary>
        /// Конвертация параметов в строковом формате Valid points в массив параметров.
        /// </summary>
        /// <param name="parameters">Массив параметров Valid points.</param>
        /// <returns>Массив параметров, которые необходимо перебрать в тестах.</returns>
        public string paramToString(string[] parameters)
        {
            // Joins the items with ";" and adds no trailing separator, e.g. {"a","b","c"} gives
            // "a;b;c". An empty array gives an empty string, and a single item is returned
            // unchanged.
            string result = string.Empty;
            for (int i = 0; i < parameters.Length; i++)
            {
                // The last element is the only one without a following ";", which keeps the format
                // Test.getParams receives free of an empty trailing entry.
                if (i == (parameters.Length - 1))
                {
                    result += parameters[i];
                }
                else
                {
                    result = result + parameters[i] + ";";
                }
            }

            return result;
        }

        /// <summary>
        /// Вывод номера строки для перебираемых значений.
        /// </summary>
        public void showRow()
        {
            // Incremented before display, so the first row shown is "Строка 1". The counter starts
            // at 0 in the constructor and is never reset by this class.
            this.rowNumber++;
            McContext.ShowNotification("Строка " + this.rowNumber.ToString());
        }

        /// <summary>
        /// Вывод сообщения на консоль.
        /// </summary>
        /// <param name="dataList">Список параметров для которых выводится сообщение в консоли.</param>
        public void showDatalist(List<string> dataList)
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                McContext.ShowNotification(i.ToString() + ": " + dataList[i]);
            }
        }

        /// <summary>
        /// Для точки создается объект Point3d из массива строковых чисел.
        /// </summary>
        /// <param name="pointArray">Массив строковый значений точки, который необходимо конвертировать в point3d.</param>
        /// <returns>Point3d из массива строковых чисел.</returns>
        public static Point3d setPoint(string[] pointArray)
        {
            // Parsing uses the current culture, so the decimal separator in the strings must match
            // the system settings. Fewer than three elements throw IndexOutOfRangeException, and
            // non-numeric text throws FormatException.
            Point3d endValue = new Point3d(double.Parse(pointArray[0]), double.Parse(pointArray[1]), double.Parse(pointArray[2]));
            return endValue;
        }

        /// <summary>
        /// Для заливки параллелепипеда проверяским наличие созданных объектов типа McHoleFill и McDiametralDimension, записываются их хендлы, изменяются их цвета и записываются в файл-результат.
        /// </summary>
        /// <param name="objectFillStr">Имя параметра для заливки параллелепипеда.</param>
        /// <param name="objectDiamStr">Имя параметра для размера параллелепипеда.</param>
        /// <param name="param">Текущие параметры теста.</param>
        /// <param name="idsBefore">Список идентификаторов, котрые были до выполнения теста.</param>
        public void handleCheckFill(string objectFillStr, string objectDiamStr, Param param, List<McObjectId> idsBefore)
        {
            // Запоминание списка идентификаторов, созданных при выполнении теста.
            List<McObjectId> ids = Test.GetIds(idsBefore);
            // Only an empty result counts as a failure. Any nonzero number of new objects passes,
            // even when none of them is of the expected type.
            if (ids.Count > 0)
            {
                for (int i = 0; i < ids.Count; i++)
                {
                    // Matching is done on the runtime class name as a plain string, so only
                    // objects whose type name is exactly "McHoleFill" count here. A renamed or
                    // derived type would be passed over silently and would still not fail the
                    // test.
                    if (ids[i].GetObject().GetType().Name == "McHoleFill")
                    {
                        // Запоминание объекта созданного при выполнении теста.
                        McDbEntity entity = ids[i].GetObjectOfType<McDbEntity>();

                        // Изменение цвета созданного объекта, чтобы было понятно какие объекты созданы при выполнении теста.
                        entity.Color = Test.trueColor;
                        entity.Update();

                        // Вычисление строкового представления хендла созданного объекта.
                        long outHandle = 0;
                        McObjectId newItemObjectId = McObjectId.Null; //Идентификатор созданного объекта.
                        // ToHandle fills outHandle, which is what gets written out.
                        // newItemObjectId is passed only because the call needs the ref argument.
                        entity.ID.ToHandle(ref outHandle, ref newItemObjectId);

                        // Запоминание в таблице результатов строкового представления хендла созданного объекта.
                        McTable currentResultTable = param.Table.GetObject() as McTable;
                        // Appends rather than overwrites, so every McHoleFill found in this step
                        // adds its own "0x<hex>;" entry to the cell, e.g. handle 255 followed by
                        // handle 4096 gives "0xFF;0x1000;". The cell holds a clean list only
                        // because clearHandles blanked it when the instance was built.
                        currentResultTable[param.Row, param.Column[objectFillStr]].Value = currentResultTable[param.Row, param.Column[objectFillStr]].Value + "0x" + outHandle.ToString("X") + ";";

                        McContext.ShowNotification("\nСОЗДАЛ 1\n");
                    }

                    // This is a separate if and not an else, so each created id is tested against
                    // both type names. Ids of any other type are neither recoloured nor recorded.
                    if (ids[i].GetObject().GetType().Name == "McDiametralDimension")
                    {
                        // Запоминание объекта созданного при выполнении теста.
                        McDbEntity entity = ids[i].GetObjectOfType<McDbEntity>();

                        // Изменение цвета созданного объекта, чтобы было понятно какие объекты созданы при выполнении теста.
                        entity.Color = Test.trueColor;
                        entity.Update();

                        // Вычисление строкового представления хендла созданного объекта.
                        long outHandle = 0;
                        McObjectId newItemObjectId = McObjectId.Null; //Идентификатор созданного объекта.
                        entity.ID.ToHandle(ref outHandle, ref newItemObjectId);

                        // Запоминание в таблице результатов строкового представления хендла созданного объекта.
                        McTable currentResultTable = param.Table.GetObject() as McTable;
                        // Same append rule as for the fill column, but written to the column named
                        // by objectDiamStr, so fills and diametral dimensions land in separate
                        // cells of the same row.
                        currentResultTable[param.Row, param.Column[objectDiamStr]].Value = currentResultTable[param.Row, param.Column[objectDiamStr]].Value + "0x" + outHandle.ToString("X") + ";";
                    }
                }
            }
            else
            {
                // The message carries the actual count, which in this branch is always 0.
                this.testString = "Создано объектов: " + ids.Count.ToString();
                this.testRun = false;

                McContext.ShowNotification("\nСОЗДАЛ 0\n");
            }
        }

        /// <summary>
        /// Проверяет создание одного объекта типа McDatumIdentifier, записывает его хэндл, изменяет его цвет и записывает в файл-результат.
        /// </summary>
        /// <param name="objectStr">Имя параметра для объекта.</param>
        /// <param name="param">Текущие параметры теста.</param>
        /// <param name="idsBefore">Список идентификаторов, котрые были до выполнения теста.</param>
        public void handleCheckDatum(string objectStr, Param param, List<McObjectId> idsBefore)
        {
            // Запоминание списка идентификаторов, созданных при выполнении теста.
            List<McObjectId> ids = Test.GetIds(idsBefore);
            // As in handleCheckFill, failure is recorded only when nothing was created. The type
            // filter below cannot fail the test.
            if (ids.Count > 0)
            {
                for (int i = 0; i < ids.Count; i++)
                {
                    if (ids[i].GetObject().GetType().Name == "McDatumIdentifier")
                    {
                        // Запоминание объекта созданного при выполнении теста.
                        McDbEntity entity = ids[i].GetObjectOfType<McDbEntity>();

                        // Изменение цвета созданного объекта, чтобы было понятно какие объекты созданы при выполнении теста.
                        entity.Color = Test.trueColor;
                        entity.Update();

                        // Вычисление строкового представления хендла созданного объекта.
                        long outHandle = 0;
                        McObjectId newItemObjectId = McObjectId.Null; //Идентификатор созданного объекта.
                        entity.ID.ToHandle(ref outHandle, ref newItemObjectId);

                        // Запоминание в таблице результатов строкового представления хендла созданного объекта.
                        McTable currentResultTable = param.Table.GetObject() as McTable;
                        // Overwrites the cell. If several McDatumIdentifier objects were created,
                        // only the last one processed in the list stays in the table, while all of
                        // them are still recoloured.
                        currentResultTable[param.Row, param.Column[objectStr]].Value = "0x" + outHandle.ToString("X");

                        McContext.ShowNotification("\nСОЗДАЛ 1\n");
                    }
                }
            }
            else
            {
                this.testString = "Создано объектов: " + ids.Count.ToString();
                this.testRun = false;

                McContext.ShowNotification("\nСОЗДАЛ 0\n");
            }
        }

        /// <summary>
        /// Проверяет создание одного объекта типа McConeAngle, записывает его хэндл, изменяет его цвет и записывает в файл-результат.
        /// </summary>
        /// <param name="objectStr">Имя параметра для объекта.</param>
        /// <param name="param">Текущие параметры теста.</param>
        /// <param name="idsBefore">Список идентификаторов, котрые были до выполнения теста.</param>
        public void handleCheckCone(string objectStr, Param param, List<McObjectId> idsBefore)
        {
            // Запоминание списка идентификаторов, созданных при выполнении теста.
            List<McObjectId> ids = Test.GetIds(idsBefore);
            if (ids.Count > 0)
            {
                for (int i = 0; i < ids.Count; i++)
                {
                    // Only objects whose runtime type name is exactly "McConeAngle" are recoloured
                    // and recorded. Other new objects are left as they are.
                    if (ids[i].GetObject().GetType().Name == "McConeAngle")
                    {
                        // Запоминание объекта созданного при выполнении теста.
                        McDbEntity entity = ids[i].GetObjectOfType<McDbEntity>();

                        // Изменение цвета созданного объекта, чтобы было понятно какие объекты созданы при выполнении теста.
                        entity.Color = Test.trueColor;
                        entity.Update();

                        // Вычисление строкового представления хендла созданного объекта.
                        long outHandle = 0;
                        McObjectId newItemObjectId = McObjectId.Null; //Идентификатор созданного объекта.
                        entity.ID.ToHandle(ref outHandle, ref newItemObjectId);

                        // Запоминание в таблице результатов строкового представления хендла созданного объекта.
                        McTable currentResultTable = param.Table.GetObject() as McTable;
                        // Overwrites the cell, so with several matches the last one in list order
                        // wins.
                        currentResultTable[param.Row, param.Column[objectStr]].Value = "0x" + outHandle.ToString("X");

                        McContext.ShowNotification("\nСОЗДАЛ 1\n");
                    }
                }
            }
            else
            {
                this.testString = "Создано объектов: " + ids.Count.ToString();
                this.testRun = false;

                McContext.ShowNotification("\nСОЗДАЛ 0\n");
            }
        }

        /// <summary>
        /// Для параллелепипедов проверяем наличие созданного объектов типа McCoordSystem, записываем его хэндл, изменяем его цвет и записываем в файл-результат.
        /// </summary>
        /// <param name="objectStr">Имя параметра для объекта.</param>
        /// <param name="param">Текущие параметры теста.</param>
        /// <param name="idsBefore">Список идентификаторов, котрые были до выполнения теста.</param>
        public void handleCheckCoordSystem(string objectStr, Param param, List<McObjectId> idsBefore)
        {
            // Запоминание списка идентификаторов, созданных при выполнении теста.
            List<McObjectId> ids = Test.GetIds(idsBefore);
            if (ids.Count > 0)
            {
                for (int i = 0; i < ids.Count; i++)
                {
                    // Only objects whose runtime type name is exactly "McCoordSystem" are
                    // processed. Any other new objects stay untouched and unrecorded.
                    if (ids[i].GetObject().GetType().Name == "McCoordSystem")
                    {
                        // Запоминание объекта созданного при выполнении теста.
                        McDbEntity entity = ids[i].GetObjectOfType<McDbEntity>();

                        // Изменение цвета созданного объекта, чтобы было понятно какие объекты созданы при выполнении теста.
                        entity.Color = Test.trueColor;
                        entity.Update();

                        // Вычисление строкового представления хендла созданного объекта.
                        long outHandle = 0;
                        McObjectId newItemObjectId = McObjectId.Null; //Идентификатор созданного объекта.
                        entity.ID.ToHandle(ref outHandle, ref newItemObjectId);

                        // Запоминание в таблице результатов строкового представления хендла созданного объекта.
                        McTable currentResultTable = param.Table.GetObject() as McTable;
                        // Overwrites the cell, so with several matches the last one in list order
                        // wins.
                        currentResultTable[param.Row, param.Column[objectStr]].Value = "0x" + outHandle.ToString("X");

                        McContext.ShowNotification("\nСОЗДАЛ 1\n");
                    }
                }
            }
            else
            {
                this.testString = "Создано объектов: " + ids.Count.ToString();
                this.testRun = false;

                McContext.ShowNotification("\nСОЗДАЛ 0\n");
            }
        }

        /// <summary>
        /// Для параллелепипедов проверяем создание объектов типа McDatumTargetAreaCircle, Multicad.Geometry.Circle2d, McDatumTargetLine, Multicad.Geometry.Line2d, McDbPoint, McHoleFill, McDiametralDimension, McDatumInfo, McDatumTargetPoint, записываем их хэндлы, меняем цвет и записываем в файл-результат для параметров Test Validation типа Full для вкладки Datum target area, Datum target line, Datum target point, Holding system.
        /// </summary>
        /// <param name="objectStr">Имя параметра для объекта.</param>
        /// <param name="param">Текущие параметры теста.</param>
        /// <param name="idsBefore">Список идентификаторов, котрые были до выполнения теста.</param>
        public void handleCheckFull(string objectStr, Param param, List<McObjectId> idsBefore)
        {
            // Запоминание списка идентификаторов, созданных при выполнении теста.
            List<McObjectId> ids = Test.GetIds(idsBefore);
            // No count check and no type filter: every new object is recoloured and appended. This
            // method never sets testRun to false, so an empty result leaves the cell blank without
            // failing the test.
            for (int i = 0; i < ids.Count; i++)
            {
                // Запоминание объекта созданного при выполнении теста.
                McDbEntity entity = ids[i].GetObjectOfType<McDbEntity>();

                // Изменение цвета созданного объекта, чтобы было понятно какие объекты созданы при выполнении теста.
                entity.Color = Test.trueColor;
                entity.Update();

                // Вычисление строкового представления хендла созданного объекта.
                long outHandle = 0;
                McObjectId newItemObjectId = McObjectId.Null; //Идентификатор созданного объекта.
                entity.ID.ToHandle(ref outHandle, ref newItemObjectId);

                // Запоминание в таблице результатов строкового представления хендла созданного объекта.
                McTable currentResultTable = param.Table.GetObject() as McTable;
                // Appends "0x<hex>;" per object, e.g. three objects give three
                // semicolon-terminated entries. Repeated calls for the same row keep growing the
                // cell until clearHandles runs.
                currentResultTable[param.Row, param.Column[objectStr]].Value = currentResultTable[param.Row, param.Column[objectStr]].Value + "0x" + outHandle.ToString("X") + ";";
            }
        }

        /// <summary>
        /// Проверяет создание определенного колличества объектов. Записывает все их хэндлы, изменяет их цвет и записывает в файл-результат.
        /// </summary>
        /// <param name="objectStr">Имя параметра для объекта.</param>
        /// <param name="param">Текущие параметры теста.</param>
        /// <param name="idsBefore">Список идентификаторов, котрые были до выполнения теста.</param>
        public void handleCheckWithCount(string objectStr, Param param, List<McObjectId> idsBefore)
        {
            // The table is fetched once outside the loop because the row and column are the same
            // for every object.
            McTable currentResultTable = param.Table.GetObject() as McTable;
            // This walks idsBefore itself and does not call Test.GetIds. The caller must therefore
            // already pass the list of new ids. Passing the pre-step snapshot would recolour and
            // record every object that was already in the drawing.
            for (int i = 0; i < idsBefore.Count; i++)
            {
                // Запоминание объекта созданного при выполнении теста.
                McDbEntity entity = idsBefore[i].GetObjectOfType<McDbEntity>();

                // Изменение цвета созданного объекта, чтобы было понятно какие объекты созданы при выполнении теста.
                entity.Color = Test.trueColor;
                entity.Update();

                // Вычисление строкового предствления хендла созданного объекта.
                long outHandle = 0;
                McObjectId newItemObjectId = McObjectId.Null; //Идентификатор созданного объекта.
                entity.ID.ToHandle(ref outHandle, ref newItemObjectId);

                // Запоминание в таблице результатов строкового представления хендла созданного объекта.
                currentResultTable[param.Row, param.Column[objectStr]].Value = currentResultTable[param.Row, param.Column[objectStr]].Value + "0x" + outHandle.ToString("X") + ";";
            }
        }

        /// <summary>
        /// Проверяет создание определенного колличества объектов. Записывает их хэндлы, изменяет их цвет и записывает в файл-результат.
        /// </summary>
        /// <param name="objectStr">Имя параметра для объекта.</param>
        /// <param name="param">Текущие параметры теста.</param>
        /// <param name="idsBefore">Список идентификаторов, котрые были до выполнения теста.</param>
        /// <param name="count">Колличество объектов, которое необходимо создать.</param>
        public void handleCheck(string objectStr, Param param, List<McObjectId> idsBefore, int count)
        {
            // Запоминание списка идентификаторов, созданных при выполнении теста.
            List<McObjectId> ids = Test.GetIds(idsBefore);
            // The count must match exactly. Both fewer and more new objects fail the step, and in
            // that case nothing is recoloured or written.
            if (ids.Count == count)
            {
                // Looping to count instead of ids.Count is safe only because of the equality check
                // just above.
                for (int i = 0; i < count; i++)
                {
                    // Запоминание объекта созданного при выполнении теста.
                    McDbEntity entity = ids[i].GetObjectOfType<McDbEntity>();

                    // Изменение цвета созданного объекта, чтобы было понятно какие объекты созданы при выполнении теста.
                    entity.Color = Test.trueColor;
                    entity.Update();

                    // Вычисление строкового представления хендла созданого объекта.
                    long outHandle = 0;
                    McObjectId newItemObjectId = McObjectId.Null; //Идентификатор созданого объекта.
                    entity.ID.ToHandle(ref outHandle, ref newItemObjectId);

                    // Запоминание в таблице результатов строкового представления хендла созданного объекта.
                    McTable currentResultTable = param.Table.GetObject() as McTable;
                    currentResultTable[param.Row, param.Column[objectStr]].Value = currentResultTable[param.Row, param.Column[objectStr]].Value + "0x" + outHandle.ToString("X") + ";";
                }

                McContext.ShowNotification("\nСОЗДАЛ " + count.ToString() + "\n");
            }
            else
            {
                this.testString = "Создано объектов: " + ids.Count.ToString();
                this.testRun = false;

                // Unlike the other failure branches, this one shows the real count message instead
                // of a fixed text.
                McContext.ShowNotification(this.testString);
            }
        }

        /// <summary>
        /// Проверяет создание одного объекта. Записывает его хэндл, изменяет его цвет и записывает в файл-результат.
        /// </summary>
        /// <param name="objectStr">Имя параметра для объекта.</param>
        /// <param name="param">Текущие параметры теста.</param>
        /// <param name="idsBefore">Список идентификаторов, котрые были до выполнения теста.</param>
        public void handleCheck1(string objectStr, Param param, List<McObjectId> idsBefore)
        {
            // Запоминание списка идентификаторов, созданных при выполнении теста.
            List<McObjectId> ids = Test.GetIds(idsBefore);
            // Exactly one new object is required. Zero or two or more fail the step, although the
            // notice shown in either case says several were created.
            if (ids.Count == 1)
            {
                // Запоминание объекта созданного при выполнении теста.
                McDbEntity entity = ids[0].GetObjectOfType<McDbEntity>();

                // Изменение цвета созданного объекта, чтобы было понятно какие объекты созданы при выполнении теста.
                entity.Color = Test.trueColor;
                entity.Update();

                // Вычисление строкового представления хендла созданного объекта.
                long outHandle = 0;
                McObjectId newItemObjectId = McObjectId.Null; //Идентификатор созданного объекта.
                entity.ID.ToHandle(ref outHandle, ref newItemObjectId);

                // Запоминание в таблице результатов строкового представления хендла созданного объекта.
                McTable currentResultTable = param.Table.GetObject() as McTable;
                // Overwrites the cell, since at most one handle is written on this path.
                currentResultTable[param.Row, param.Column[objectStr]].Value = "0x" + outHandle.ToString("X");
                McContext.ShowNotification("\nСОЗДАЛ 1\n");
            }
            else
            {
                this.testString = "Создано объектов: " + ids.Count.ToString();
                this.testRun = false;

                McContext.ShowNotification("\nСОЗДАЛ НЕСКОЛЬКО\n");
            }
        }

        /// <summary>
        /// Проверяет создание двух объектов. Записывает их хэндлы, изменяет их цвет и записывает в файл-результат.
        /// </summary>
        /// <param name="objectStr">Имя параметра для первого объекта.</param>
        /// <param name="objectStr2">Имя параметра для второго объекта.</param>
        /// <param name="param">Текущие параметры теста.</param>
        /// <param name="idsBefore">Список идентификаторов, котрые были до выполнения теста.</param>
        public void handleCheck2(string objectStr, string objectStr2, Param param, List<McObjectId> idsBefore)
        {
            // Запоминание списка идентификаторов, созданных при выполнении теста.
            List<McObjectId> ids = Test.GetIds(idsBefore);
            // Exactly two new objects are required, otherwise nothing is recorded.
            if (ids.Count == 2)
            {
                // Запоминание объекта созданного при выполнении теста.
                McDbEntity entity = ids[1].GetObjectOfType<McDbEntity>();

                // Изменение цвета созданного объекта, чтобы было понятно какие объекты созданы при выполнении теста.
                entity.Color = Test.trueColor;
                entity.Update();

                // Вычисление строкового представления хендла созданного объекта.
                long outHandle = 0;
                McObjectId newItemObjectId = McObjectId.Null; //Идентификатор созданного объета.
                entity.ID.ToHandle(ref outHandle, ref newItemObjectId);

                // Запоминание в таблице результатов строкового представления хендла созданного объекта.
                McTable currentResultTable = param.Table.GetObject() as McTable;
                currentResultTable[param.Row, param.Column[objectStr]].Value = "0x" + outHandle.ToString("X");
                McContext.ShowNotification("\nСОЗДАЛ 1\n");

                // Запоминание объекта созданного при выполнении теста.
                entity = ids[0].GetObjectOfType<McDbEntity>();

                // Изменение цвета созданного объекта, чтобы было понятно какие объекты созданы при выполнении теста.
                entity.Color = Test.trueColor;
                entity.Update();

                // Вычисление строкового предствления хендла созданного объекта.
                outHandle = 0;
                newItemObjectId = McObjectId.Null; //Идентификатор созданного объекта.
                entity.ID.ToHandle(ref outHandle, ref newItemObjectId);

                // Запоминание в таблице результатов строкового представления хендла созданного объекта.
                currentResultTable = param.Table.GetObject() as McTable;
                currentResultTable[param.Row, param.Column[objectStr2]].Value = "0x" + outHandle.ToString("X");
                McContext.ShowNotification("\nСОЗДАЛ 1\n");
            }
            else
            {
                this.testString = "Создано объектов: " + ids.Count.ToString();
                this.testRun = false;

                McContext.ShowNotification("\nСОЗДАЛ НЕСКОЛЬКО\n");
            }
        }

        /// <summary>
        /// Проверяет создание трех объектов. Записывает их хэндлы, изменяет их цвет и записывает в файл-результат.
        /// </summary>
        /// <param name="objectStr">Имя параметра для первого объекта.</param>
        /// <param name="objectStr2">Имя параметра для второго объекта.</param>
        /// <param name="objectStr3">Имя параметра для третьего объекта.</param>
        /// <param name="param">Текущие параметры теста.</param>
        /// <param name="idsBefore">Список идентификаторов, котрые были до выполнения теста.</param>
        public void handleCheck3(string objectStr, string objectStr2, string objectStr3, Param param, List<McObjectId> idsBefore)
        {
            // Запоминание списка идентификаторов, созданных при выполнении теста.
            List<McObjectId> ids = Test.GetIds(idsBefore);
            // Exactly three new objects are required, otherwise nothing is recorded.
            if (ids.Count == 3)
            {
                // Запоминание объекта созданного при выполнении теста.
                McDbEntity entity = ids[2].GetObjectOfType<McDbEntity>();

                // Изменение цвета созданного объекта, чтобы было понятно какие объекты созданы при выполнении теста.
                entity.Color = Test.trueColor;
                entity.Update();

                // Вычисление строкового представления хендла созданного объекта.
                long outHandle = 0;
                McObjectId newItemObjectId = McObjectId.Null; //Идентификатор созданного объекта.
                entity.ID.ToHandle(ref outHandle, ref newItemObjectId);

                // Запоминание в таблице результатов строкового представления хендла созданного объекта.
                McTable currentResultTable = param.Table.GetObject() as McTable;
                currentResultTable[param.Row, param.Column[objectStr]].Value = "0x" + outHandle.ToString("X");
                McContext.ShowNotification("\nСОЗДАЛ 1\n");

                // Запоминание объекта созданного при выполнении теста.
                entity = ids[1].GetObjectOfType<McDbEntity>();

                // Изменение цвета созданного объекта, чтобы было понятно какие объекты созданы при выполнении теста.
                entity.Color = Test.trueColor;
                entity.Update();

                // Вычисление строкового представления хендла созданного объекта.
                outHandle = 0;
                newItemObjectId = McObjectId.Null; //Идентификатор созданного объекта.
                entity.ID.ToHandle(ref outHandle, ref newItemObjectId);

                // Запоминание в таблице результатов строкового представления хендла созданного объекта.
                currentResultTable = param.Table.GetObject() as McTable;
                currentResultTable[param.Row, param.Column[objectStr2]].Value = "0x" + outHandle.ToString("X");
                McContext.ShowNotification("\nСОЗДАЛ 1\n");

                // Запоминание объекта созданного при выполнении теста.
                entity = ids[0].GetObjectOfType<McDbEntity>();

                // Изменение цвета созданного объекта, чтобы было понятно какие объекты созданы при выполнении теста.
                entity.Color = Test.trueColor;
                entity.Update();

                // Вычисление строкового представления хендла созданного объекта.
                outHandle = 0;
                newItemObjectId = McObjectId.Null; //Идентификатор созданного объекта.
                entity.ID.ToHandle(ref outHandle, ref newItemObjectId);

                // Запоминание в таблице результатов строкового представления хендла созданного объекта.
                currentResultTable = param.Table.GetObject() as McTable;
                currentResultTable[param.Row, param.Column[objectStr3]].Value = "0x" + outHandle.ToString("X");
                McContext.ShowNotification("\nСОЗДАЛ 1\n");
            }
            else
            {
                this.testString = "Создано объектов: " + ids.Count.ToString();
                this.testRun = false;

                McContext.ShowNotification("\nСОЗДАЛ НЕСКОЛЬКО\n");
            }
        }

        /// <summary>
        /// Очищает хендл созданных объектов. 
        /// </summary>
        /// <param name="objectStr">Имя параметра для объекта.</param>
        public void clearHandles(string objectStr)
        {
            // An empty name skips clearing entirely. Callers that write into a column must pass
            // its name here, otherwise the append-style writers add to whatever an earlier run
            // left in the cell.
            if (objectStr.Length != 0)
            {
                // Clears the same column on every parameter row, so each row starts its run with
                // an empty result cell.
                foreach (Param item in this.List)
                {
                    McTable currentResultTable = item.Table.GetObject() as McTable;
                    currentResultTable[item.Row, item.Column[objectStr]].Value = string.Empty;
                }
            }
        }

        /// <summary>
        /// Для параметров возвращает введеное значение, если оно не больше 0 то возвращает значение по умолчанию.
        /// </summary>
        /// <param name="defaultValue">Значение по умолчанию.</param>
        /// <param name="oldValue">Записанное значение.</param>
        /// <returns>Значение для теста.</returns>
        public static int setValue(int defaultValue, string oldValue)
        {
            int value;
            // Only the exact empty string falls back to the default. Null reaches int.Parse and
            // throws, and so does whitespace or non-numeric text.
            if (oldValue == string.Empty)
            {
                value = defaultValue;
            }
            else
            {
                value = int.Parse(oldValue);
                // Zero and negative values are treated as "not set", e.g. "-5" or "0" returns
                // defaultValue, while "7" returns 7.
                if (value <= 0)
                {
                    value = defaultValue;
                }
            }

            return value;
        }

        /// <summary>
        /// Проверяет флаг выполнения теста, если флаг установлен в false, то вывидит сообщение с текстом testString в консоль и выдает ошибку.
        /// </summary>
        public void testCheck()
        {
            // testRun is set to false by any failed check or exception handled through
            // falseTestRun. Nothing in this class sets it back to true after the constructor, so
            // one failure makes the whole run report an error.
            if (!this.testRun)
            {
                Test.testError(this.testString);
                McContext.ShowNotification(this.testString);
            }
            else
            {
                // Reached only when no check failed during the lifetime of this instance.
                Test.testSuccess("Success");
            }
        }

        /// <summary>
        /// Добавляет объект на чертеж.
        /// </summary>
        /// <param name="entity">Объект, который необходимо добавить.</param>
        public static void addObject(McDbEntity entity)
        {
            // The entity is added to the current document before Update is called on it.
            entity.AddToCurrentDocument();
            entity.Update();
        }

        /// <summary>
        /// Если возникло исключение, то показывает ошибку и прекращает тест.
        /// </summary>
        /// <param name="e">Исключение.</param>
        public void falseTestRun(Exception e)
        {
            // Sets the flag so that a later testCheck reports the exception as an error. It does
            // not stop execution by itself.
            this.testRun = false;
            // e.ToString() includes the exception type, the message and the stack trace, so the
            // stored message can be long.
            this.testString = "Exception " + e.ToString();
            McContext.ShowNotification(this.testString);
        }
    }
}
