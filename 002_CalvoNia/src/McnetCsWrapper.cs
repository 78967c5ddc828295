using System;
using System.Collections.Generic;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.Units;

namespace CalvoNia
{
    // Описание примитива линии связи
    // Класс описывает примитив линии связи.
    public class McNetLink
    {
        public uint IdFrom;                // Идентификатор конца связи от...
        public uint IdTo;                // ...до
        public uint Flags;        // Флаги. см. LinkFlags
        public McNetLink()
        {
            IdFrom = 0;
            IdTo = 0;
            // New links start with only the Duplex flag set.
            Flags = LinkFlags.Duplex;
        }
    }
    public static class LinkFlags
    {
        /// <summary>
        /// Flags is a bit set, and Duplex occupies bit value 1.
        /// </summary>
        public static uint Duplex = 1;
    }

    // Информация о точке "пересечения" отрезка на схеме
    public class McSchemeCrossPlace : IComparable
    {
        public uint SchemePointId;                    // уникальный идентификатор схемы на схеме
        public uint SchemeSegId2;                // уникальный идентификатор отрезка на схеме
        public Point3d ptCross;                // точка пересечения
        public double rParam;        // параметр пересечения

        public McSchemeCrossPlace()
        {
            SchemePointId = 0;
            SchemeSegId2 = 0;
            ptCross = Point3d.Origin;
            // -1.0 until a crossing parameter is assigned.
            rParam = -1.0;
        }

        public int CompareTo(object obj)
        {
            // Sorting orders crossings by rParam, ascending along the segment. Any other object,
            // or null, compares as equal.
            if (obj is McSchemeCrossPlace)
                return rParam.CompareTo((obj as McSchemeCrossPlace).rParam);
            else
                return 0;
        }
    }

    // Описание отрезка схемы
    public class McSchemeSegment : ICloneable
    {
        public uint SchemeId;                     // Уникальный идентификатор схемы для отрезка на схеме
        public uint NetId;                        // Уникальный идентификатор пути для отрезка на схеме
        public uint NetOrder;                     // Порядок трассы в пути
        public EntityGeomType gType;              // Геометрический тип отрезка - EntityGeomType.kLine или EntityGeomType.Arc
        public Point3d ptStart;                   // Координаты начала
        public Point3d ptEnd;                     // Координаты конца
        public EntityGeometry geom;               // Геометрия отрезка
        public BoundBlock box;                    // Габарит отрезка
        public double rLength;                    // Длина отрезка
        public uint StartSchemeId;                // Схема id на схеме, с которой этот отрезок соединен в начале
        public uint EndSchemeId;                  // Схема id на схеме, с которой этот отрезок соединен в конце
        public uint StartNetId;                   // Сеть id, к которой относится схема id на схеме, в начале этот отрезок
        public uint EndNetId;                     // Сеть, id, к которой относится схема id на схеме, с которой этот отрезок соединен в конце

        public McSchemeSegment()
        {
            SchemeId = 0;
            NetId = 0;
            // UInt32.MaxValue means no order assigned. Sorted ascending, such segments come after
            // every ordered one.
            NetOrder = UInt32.MaxValue;
            gType = default(EntityGeomType);
            ptStart = Point3d.Origin;
            ptEnd = Point3d.Origin;
            geom = null;
            box = null;
            rLength = 0.0;
            StartNetId = 0;
            EndNetId = 0;
            StartSchemeId = 0;
            EndSchemeId = 0;
        }
        public object Clone()
        {
            McSchemeSegment mcss = new McSchemeSegment();
            mcss.SchemeId = SchemeId;
            mcss.NetId = NetId;
            mcss.NetOrder = NetOrder;
            mcss.gType = gType;
            mcss.ptStart = ptStart;
            mcss.ptEnd = ptEnd;
            // geom and box get new instances when present, so changing the clone's geometry or
            // bounds does not alter this segment.
            if (null == geom)
                mcss.geom = null;
            else
                mcss.geom = new EntityGeometry(geom);
            if (null == box)
                mcss.box = null;
            else
                mcss.box = new BoundBlock(box);
            mcss.rLength = rLength;
            mcss.StartNetId = StartNetId;
            mcss.EndNetId = EndNetId;
            mcss.StartSchemeId = StartSchemeId;
            mcss.EndSchemeId = EndSchemeId;
            return mcss;
        }
    }

    // Описание точки схемы
    public class McSchemePoint : ICloneable
    {
        public uint SchemeId;                     // Уникальный идентификатор схемы для точки на схеме
        public uint NetId;                        // Уникальный идентификатор пути для точки на схеме
        public Point3d pos;                       // Координаты точки
        public HashSet<uint> hsetStartSchemeSegIds;    // Множество отрезков схем (связанных с точкой), которые начинаются в точке
        public HashSet<uint> hsetEndSchemeSegIds;      // Множество отрезков схем (связанных с точкой), которые заканчиваются в точке

        public McSchemePoint()
        {
            SchemeId = 0;
            NetId = 0;
            pos = Point3d.Origin;
            hsetStartSchemeSegIds = new HashSet<uint>();
            hsetEndSchemeSegIds = new HashSet<uint>();
        }

        public object Clone()
        {
            McSchemePoint mcsp = new McSchemePoint();
            mcsp.SchemeId = SchemeId;
            mcsp.NetId = NetId;
            mcsp.pos = pos;
            // New sets, so adding or removing segment ids on the clone leaves the source point's
            // sets unchanged.
            mcsp.hsetStartSchemeSegIds = new HashSet<uint>(hsetStartSchemeSegIds);
            mcsp.hsetEndSchemeSegIds = new HashSet<uint>(hsetEndSchemeSegIds);

            return mcsp;
        }
    }

    // Информация о пользовательских данных объекта
    public class McNetCustomInfo
    {
        public McObjectId ObjectId;               // Идентификатор объекта
        public uint NetId;                        // Уникальный идентификатор пути объекта
        public uint CustomId;                     // идентификатор пользовательских данных

        public string CustomName;                 // Строка пользовательских данных

        public uint ParentNetId;                  // Идентификатор пути родительского объекта
        public int ChildrenCount;                 // Количество дочерних объектов данного объекта в пути

        public long TemplateUId;                  // id-компонент соединения объекта
        public long TemplateTraceUId;             // id-трассы соединения объекта

        public bool HasDirection;                 // признак вектор выхода объекта
        public Vector3d Direction;                // вектор выхода

        public string ConnectType;                // Тип соединения объекта с трассой

        public McNetCustomInfo()
        {
            ObjectId = McObjectId.Null;
            NetId = 0;
            CustomId = 0;

            CustomName = String.Empty;

            ParentNetId = 0;
            ChildrenCount = 0;

            TemplateUId = 0;
            TemplateTraceUId = 0;

            HasDirection = false;
            // Direction holds a default vector while HasDirection is false.
            Direction = Vector3d.Identity;

            ConnectType = String.Empty;
        }
    }

    // Информация о точке "ближайшего" отрезка на схеме
    // для объектов связи
    public class McNetNearSegPlace
    {
        public uint SegSchemeId;                  // уникальный идентификатор отрезка на схеме
        public long TemplateUId;                  // id-компонент соединения
        public double rDistParam;                 // расстояние от ptSrc до точки ближайшей на отрезке
        public bool bHasDirection;                // признак существования вектора на объекте связи
        public bool bConnectAsL;                  // признак соединения этого объекта с трассами L-образным
        public Point3d ptNear;                    // точка на отрезке, ближайшая к источнику
        public Point3d ptDirection;               // вектор на объекте в сторону отрезка

        public McNetNearSegPlace()
        {
            SegSchemeId = 0;
            TemplateUId = 0;
            // -1.0 until a distance is computed. A computed distance is never negative, so this
            // value cannot be mistaken for one.
            rDistParam = -1.0;
            bHasDirection = false;
            bConnectAsL = false;
            ptNear = Point3d.Origin;
            ptDirection = Point3d.Origin;
        }
    }

}
