namespace Pelvira.Architecture
{
    /// <summary>
    /// Определяется строковый идентификатор ключа uid.
    /// </summary>
    public static class ARRoot
    {
        /// <summary>
        /// Обозначения свойств ключей АПП.
        /// </summary>
        public static class Keys
        {
            /// <summary>
            /// Опции проекта
            /// </summary>
            public const string ProjectOptions = "Options";

            /// <summary>
            /// Настройки документа (стили, материалы ...). (not used)
            /// </summary>
            public const string DocSettings = "doc_settings";

            /// <summary>
            /// Группа строений.
            /// </summary>
            public const string Building = "building";

            /// <summary>
            /// Группа этажей.
            /// </summary>
            public const string Storey = "storey";

            /// <summary>
            /// Планы этажей.
            /// </summary>
            public const string FloorPlan = "storey_plan";

            /// <summary>
            /// Группа стилей описаний объектов плана.
            /// </summary>
            public const string StylesRoot = "styles";

            /// <summary>
            /// Группа описаний стилей объектов.
            /// </summary>
            public const string StyleGroup = "style_group";

            /// <summary>
            /// Описание стиля объекта.
            /// </summary>
            public const string Style = "style";

            /// <summary>
            /// Стены плана.
            /// </summary>
            public const string Wall = "wall";

            /// <summary>
            /// Оконные проемы.
            /// </summary>
            public const string Window = "window";

            /// <summary>
            /// Дверные проемы.
            /// </summary>
            public const string Door = "door";

            /// <summary>
            /// Помещения.
            /// </summary>
            public const string Space = "space";

            /// <summary>
            /// Хранилище.
            /// </summary>
            public const string Storage = "storage";

            /// <summary>
            /// Гравный узел, через который ходит общие св-ва. Этого узла нет в иерархии в на диске в XML файле, и вообще нигде нет.
            /// </summary>
            public const string CommonPropsNode = "";

            /// <summary>
            /// Объект, описывающий позиционирование.
            /// </summary>
            public const string Position = "pos";

            /// <summary>
            /// Группа описаний позиционирований.
            /// </summary>
            public const string Positions = "positions";

            /// <summary>
            /// Контур помещения.
            /// </summary>
            public const string FloorBorder = "zone";

            /// <summary>
            /// Колонна.
            /// </summary>
            public const string Column = "column";

            /// <summary>
            /// Описание уровня.
            /// </summary>
            public const string Level = "level";

            /// <summary>
            /// Идентификатор уровня.
            /// </summary>
            public const string LevelId = "level_id";

            /// <summary>
            /// Группа уровней
            /// </summary>
            public const string Levels = "levels";

            /// <summary>
            /// Лестница
            /// </summary>
            public const string Stair = "stair";

            /// <summary>
            /// Перекрытие
            /// </summary>
            public const string Slab = "slab";

            /// <summary>
            /// Устаревший тип крыш
            /// </summary>
            public const string Roof = "roof";

            /// <summary>
            /// Штриховка
            /// </summary>
            public const string Hatch = "hatch";

            /// <summary>
            /// Группа описаний материалов.
            /// </summary>
            public const string MaterialsRoot = "materials";

            /// <summary>
            /// Группа материалов.
            /// </summary>
            public const string MaterialGroup = "materials_category";

            /// <summary>
            /// Описание слоя материалов.
            /// </summary>
            public const string MaterialLayer = "material_layer";

            /// <summary>
            /// Слоя материалов составной стены.
            /// </summary>
            public const string MaterialLayerCollection = "material_layer_collection";

            /// <summary>
            /// Имя.
            /// </summary>
            public const string Name = "Name";

            /// <summary>
            /// Группа описаний ведомостей (не используется).
            /// </summary>
            public const string Reports = "reports";

            /// <summary>
            /// Описание ведомости (не используется).
            /// </summary>
            public const string Report = "report";

            /// <summary>
            /// Группа описаний генплана.
            /// </summary>
            public const string Site = "site";

            /// <summary>
            /// Герневой узел проекта генплана и зданий.
            /// </summary>
            public const string Project = "project";

            /// <summary>
            /// Layer-ный узел, почему-то используется в реквизитах... как группа проектов
            /// </summary>
            public const string Solution = "solution";

            /// <summary>
            /// Группа для сопоставления видимых (локализованных) названий для хранимых в проекте свойств.
            /// </summary>
            public const string PropertyNamesStorage = "property_display_names";

            /// <summary>
            /// Axis grid line.
            /// </summary>
            public const string Axis = "axis";

            /// <summary>
            /// Project root type.
            /// </summary>
            public const string ProjectRoot = "prjType";
            
            /// <summary>
            /// Хранилище IFC-сущностей
            /// </summary>
            public const string IfcEntityStore = "IfcEntityStore";

            /// <summary>
            /// Группа описаний объектов, взятых из IFC.
            /// </summary>
            public const string IfcEntity = "IfcEntity";
            
            /// <summary>
            /// Group of roofs.
            /// </summary>
            public const string RoofGroup = "RoofGroup";
            
            /// <summary>
            /// Floor plan shared by all storeys.
            /// </summary>
            public const string UbiquitousFloorPlan = "UbiquitousPlan";

            /// <summary>
            /// Custom axis grid.
            /// </summary>
            public const string CustomAxisGrid = "CustomAxisGrid";

            /// <summary>
            /// Changes made to entities taken from IFC.
            /// </summary>
            public const string IfcModifications = "IfcModifications";

            /// <summary>
            /// Contour node.
            /// </summary>
            public const string ContourNode = "Contour";
        }

        /// <summary>
        /// Обозначения свойств элементов.
        /// </summary>
        public static class PropertyNames
        {
            /// <summary>
            /// Масштаб вида (может отличаться от масштаба модели предков).
            /// </summary>
            public const string Scale = "Scale";

            /// <summary>
            /// Масштаб размеров, расставленных внутри вставки этажа.
            /// </summary>
            public const string DimScale = "DimScale";

            /// <summary>
            /// Контур.
            /// </summary>
            public const string Contours = "loops";

            /// <summary>
            /// Толщина.
            /// </summary>
            public const string Thickness = "thickness";

            /// <summary>
            /// Ссылка на слой материалов
            /// </summary>
            public const string MaterialLayersId = "material_layers_id";

            /// <summary>
            /// Точка начала проекта уровня.
            /// </summary>
            public const string Origin = "Origin";

            /// <summary>
            /// Вектор, заданный как храктеристика оси дома. Явно используется для уровней.
            /// </summary>
            public const string Direction = "Direction";

            /// <summary>
            /// Старший номер версии проекта.
            /// </summary>
            public const string MajorVersion = "MajorVersion";

            /// <summary>
            /// Младший номер версии проекта.
            /// </summary>
            public const string MinorVersion = "MinorVersion";

            /// <summary>
            /// Global ID IFC-объекта
            /// </summary>
            public const string IfcGuid = "IfcGlobalId";

            /// <summary>
            /// Обозначение IFC-объекта
            /// </summary>
            public const string IfcId = "IfcId";
            
            /// <summary>
            /// Ifc type
            /// </summary>
            public const string IfcType = "IfcType";
            
            /// <summary>
            /// Порядок компонент (только для стены).
            /// </summary>
            public const string ComponentsAreReversed = "ComponentsAreReversed";

            /// <summary>
            /// Расширенное имя инстанса, зависит от типа. Например для стилей - имя стиля, для объектов на плане - свойство объекта из стиля (номер окна например).
            /// </summary>
            public const string LongName = "LongName";

            /// <summary>
            /// Вложенные в Planview данные.
            /// </summary>
            public const string Floor = "FloorRW";

            /// <summary>
            /// Идентфиикатор запроса.
            /// </summary>
            public const string DbEntityId = "DbEntityId";
            
            /// <summary>
            /// Free description text.
            /// </summary>
            public const string Description = "Description";
            
            /// <summary>
            /// Местоположение фигуры деревьев сетки осей (в уровнях)
            /// </summary>
            public const string Level = "Level";
            
            /// <summary>
            /// Высота уровня в привязке к этажу/строению, в котором он указан
            /// </summary>
            public const string InStoreyLevel = "Elevation";

            /// <summary>
            /// Property names of an axis. Linear axes use start and end points, arc axes use
            /// center, radius and angles in radians.
            /// </summary>
            public static class Axis
            {
                /// <summary>
                /// Angle of the axis marker in radians.
                /// </summary>
                public const string MarkerRadianAngle = "Axis marker angle";
                public const string MarkerPosition = "Marker position";
                public const string Type = "Axis type";
                public const string Name = "Axis name";
                /// <summary>
                /// HasName flags tell whether the extra names are used.
                /// </summary>
                public const string HasName2 = "Has name 2";
                public const string Name2 = "Axis name 2";
                public const string HasName3 = "Has name 3";
                public const string Name3 = "Axis name 3";

                public const string StartPoint = "Axis start";
                public const string EndPoint = "Axis end";

                public const string CenterPoint = "Axis center";
                public const string Radius = "Axis radius";
                public const string StartRadianAngle = "Axis start angle";
                public const string EndRadianAngle = "Axis end angle";

            }

            /// <summary>
            /// Properties of entities taken from IFC.
            /// </summary>
            public static class IfcEntity
            {
                /// <summary>
                /// Произведение матриц translation, rotation, для объектов IfcProduct: 
                /// Translation = IFCCOORDINATEREFERENCESYSTEM*IFCRELATIVEPLACEMENT*LOCALPLACEMENT*POSITION.Location
                /// Rotation = IFCCOORDINATEREFERENCESYSTEM*IFCRELATIVEPLACEMENT*LOCALPLACEMENT*POSITION.XAxis/YAxis
                /// </summary>
                public const string TransformationMatrix = "tfm";
            }
            
            /// <summary>Имена свойств, зашитых в объекты, импортируемые из DWG Format объекта в режиме компиляции.</summary>
            public static class McFormat
            {
                /// <summary>origin, ук. на точку, из которой должен быть взят формат, свяааанный с рамкой.</summary>
                public const string Origin = "Origin";
                /// <summary>Ф-ту параметров</summary>
                public const string Format = "Format";
                /// <summary>Кол-во форматов, выводимых подряд в нескольких рамках.</summary>
                public const string Multiplicity = "Multiplicity";
                /// <summary>Орентация рамки (а собственно - резатели рамки.)</summary>
                public const string Orientation = "Orientation";
                /// <summary>Условное обозначение рамки</summary>
                public const string DrawingName = "DrawingName1";
            }
            
            /// <summary>
            /// Project properties taken from the IFC source file.
            /// </summary>
            public static class Project
            {
                /// <summary>
                /// Separator used to join level names into one string.
                /// </summary>
                public const string LevelsStringSeparator = "LevelsSeparator";
                public const string FileName = "FileName";
                /// <summary>
                /// Last write time of the source IFC file.
                /// </summary>
                public const string IfcFileLastModificationDate = "IfcFileLastModificationDate";
                public const string Phase = "Phase";
                /// <summary>
                /// Project phase.
                /// </summary>
                public const string TrueNorthDirection = "TrueNorthDirection";
            }
            
            /// <summary>
            /// Slab property names; stored values use the SlabAxisAlignment, SlabType and
            /// SlabEdgeType enums.
            /// </summary>
            public static class Slab
            {
                /// <summary>
                /// SlabAxisAlignment value.
                /// </summary>
                public const string AxisAlignment = "AxisAlignment";
                public const string SlabType = "SlabType";
                public const string EdgeType = "EdgeType";
                /// <summary>
                /// The pivot axis points and slope angle define the slab plane in
                /// Plane3dToSlabConverter.
                /// </summary>
                public const string PivotAxisStartPoint = "PivotAxisStartPoint";
                public const string PivotAxisEndPoint = "PivotAxisEndPoint";
                /// <summary>
                /// Edge angle for the Custom edge type.
                /// </summary>
                public const string EdgeAngle = "EdgeAngle";
                /// <summary>
                /// Slope angle of the slab.
                /// </summary>
                public const string SlopeAngle = "SlopeAngle";
                /// <summary>
                /// Offset for the Custom axis alignment.
                /// </summary>
                public const string OffsetFromAxis = "OffsetFromAxis";
                
                /// <summary>
                /// Properties of an element embedded in a slab.
                /// </summary>
                public static class EmbeddedElement
                {
                    /// <summary>
                    /// SlabElementEmbeddingType value.
                    /// </summary>
                    public const string Type = "slab_emb_el_type";
                    public const string Comment = "slab_emb_el_comment";
                    /// <summary>
                    /// Id of the node the embedded element refers to.
                    /// </summary>
                    public const string NodeId = "slab_emb_el_NodeId";
                }
            }

            /// <summary>
            /// Свойства расчетного (initial) помещения.
            /// </summary>
            public static class Space
            {
                /// <summary>
                /// Space number.
                /// </summary>
                public const string Number = "number";
                public const string Perimeter = "mc_perimeter";
                public const string LongName = "description";
                public const string Type = "group";
                public const string ShowBorder = "draw_boundary";
                public const string Height = "height";
                public const string ShowMarkers = "show_markers";
            }

            /// <summary>
            /// Свойства объекта и стиля этажа.
            /// </summary>
            public static class Storey
            {
                /// <summary>
                /// Дополнительные отметки уровней помимо upper, которая записана в св-ве unit_factor хранимого экземпляра.
                /// </summary>
                public const string Elevations = "elevations";
            }

            /// <summary>
            /// Параметры объекта, установленного на основе информации из файла.
            /// </summary>
            public static class TemplatedObj
            {
                /// <summary>
                /// id стиля объекта
                /// </summary>
                public const string TemplateId = "template_id";

                /// <summary>
                /// Name of the template.
                /// </summary>
                public const string TemplateName = "Template";
            }

            /// <summary>
            /// Параметры стены.
            /// </summary>
            public static class Wall
            {
                /// <summary>
                /// Стена представляет произвольную дугу.
                /// </summary>
                public const string IsArc = "is_arc";

                /// <summary>
                /// Точка конца ПГС стены во внешнем контуре, мы её конец игнорируем в отстроенной стороне, оперируя, собственно, началом и дедом стены.
                /// </summary>
                public const string EndPoint = "End point";

                /// <summary>
                /// Свойство стены - как параметр кривизны на момент нарезки.(?)
                /// </summary>
                public const string Bulge = "bulge";

                /// <summary>
                /// Точка начала ПГС стены во внешнем контуре.
                /// </summary>
                public const string StartPoint = "Start point";

                /// <summary>
                /// Смещение оси бображения стены относительно её "позвоночника".
                /// </summary>
                public const string OffsetFromCenter = "axis_offset";

                /// <summary>
                /// Выравнивание образцовой оси по ПГС стены.
                /// </summary>
                public const string AxisJustify = "Justify";

                /// <summary>
                /// Тип стены
                /// </summary>
                public const string Type = "Type";

                /// <summary>
                /// Высота стены.
                /// </summary>
                public const string Height = "Height";

                /// <summary>
                /// Толщина стены.
                /// </summary>
                public const string Thickness = "Width";

                /// <summary>
                /// Представление стены
                /// </summary>
                public const string Representation = "Representation";

                /// <summary>
                /// Сегмент стены
                /// </summary>
                public const string Segment = "Segment";
            }

            /// <summary>
            /// Properties of an object set in a wall.
            /// </summary>
            public static class WallObj
            {
                /// <summary>
                /// Угол начиненки объекта в стене в радианах
                /// </summary>
                public const string RadianAngle = "radianAngle";

                /// <summary>
                /// Положение начиненки объекта.
                /// </summary>
                public const string Position = "pPosition";

                /// <summary>
                /// Высота объекта.
                /// </summary>
                public const string Height = "H1";

                /// <summary>
                /// Ширина начиненки, не наружняя габаритная.
                /// </summary>
                public const string Width = "rLength";

                /// <summary>
                /// Справка по стороне открывания.
                /// </summary>
                public const string PanelDisposition = "rDisp";

                /// <summary>
                /// Высота от уровня пола.
                /// </summary>
                public const string HeightAboveFloor = "rHfloor";

                /// <summary>
                /// Длина левой створки.
                /// </summary>
                public const string LeftPanelWidth = "rLength1";

                /// <summary>
                /// Длина правой створки.
                /// </summary>
                public const string RightPanelWidth = "rLength2";

                /// <summary>
                /// Габариты, в которые вписана начиненка объекта.
                /// </summary>
                public const string Gabarit = "rGabarit";
                
                /// <summary>
                /// Id стены к которому принадлежит объект
                /// </summary>
                public const string ParentPosId = "ParentPosId";

                /// <summary>
                /// Representation of the object set in a wall.
                /// </summary>
                public const string Representation = "Representation";
            }

            /// <summary>
            /// Параметры колонны.
            /// </summary>
            public static class Column
            {
                /// <summary>
                /// Rotation of the column in radians.
                /// </summary>
                public const string RadianAngle = "radianAngle";

                /// <summary>
                /// Положение
                /// </summary>
                public const string Position = "pPosition";

                /// <summary>
                /// Диаметр цилиндрического основания колонны
                /// </summary>
                public const string Diameter = "rColumnRadius";

                /// <summary>
                /// Ширина прямоугольного основания колонны
                /// </summary>
                public const string Width = "rH";

                /// <summary>
                /// Длина прямоугольного основания колонны
                /// </summary>
                public const string Length = "rL";

                /// <summary>
                /// Высота колонны
                /// </summary>
                public const string Height = "rHeight";


            }
          
            /// <summary>
            /// Прочие параметры двери.
            /// </summary>
            public static class Door
            {
                /// <summary>
                /// Тип двери
                /// </summary>
                public const string OperationType = "OperationType";
            }
        }
    }
}
