/*
 * Carries one exportable element in managed form. IfcItem's native constructor reads a
 * fixed-layout native record by byte offsets: error bits at 0, its own GUID at 4 and its parent's
 * at 20, then the child ids, properties, meshes and architecture data from blocks at 36, 52, 68
 * and 84. Values are copied into managed lists and arrays. IfcMesh holds one mesh's arrays,
 * colour, transparency and bounds. Its default constructor seeds each bound at the opposite
 * extreme, so any real value compares as a new minimum or maximum.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Pelvira.Geometry;

namespace Pelvira.Bim
{
    // Mesh of an element or empty.
    public class IfcMesh
    {
        double[] _PositionCoordinates;
        double[] _NormalCoordinates;
        int[] _TriangleIndices;
        Color _Color;
        float _Transparency;
        int _MinTriangleIndex;
        int _MaxTriangleIndex;
        double[] _MinPosCoordinates;
        double[] _MaxPosCoordinates;
        double[] _MinNormalCoordinates;
        double[] _MaxNormalCoordinates;


        /// <summary>
        /// The arrays start empty rather than null, so Length can be read on a fresh mesh.
        /// </summary>
        public IfcMesh()
        {
            _PositionCoordinates = new double[0];
            _NormalCoordinates = new double[0];
            _TriangleIndices = new int[0];
            _Color = Color.Black;
            _Transparency = 0;

            _MinPosCoordinates = new double[3];
            _MaxPosCoordinates = new double[3];
            _MinNormalCoordinates = new double[3];
            _MaxNormalCoordinates = new double[3];

            // The minimum starts at MaxValue and the maximum at MinValue. For an empty mesh,
            // MinTriangleIndex is therefore greater than MaxTriangleIndex.
            _MinTriangleIndex = int.MaxValue;
            _MaxTriangleIndex = int.MinValue;
            for (int nCoord = 0; nCoord < 3; ++nCoord)
            {
                _MinPosCoordinates[nCoord] = double.MaxValue;
                _MaxPosCoordinates[nCoord] = double.MinValue;

                _MinNormalCoordinates[nCoord] = double.MaxValue;
                _MaxNormalCoordinates[nCoord] = double.MinValue;
            }
        }
        
        public double[] PositionCoordinates
        {
            get
            {
                return _PositionCoordinates;
            }
            set
            {
                _PositionCoordinates = value;
            }
        }

        public double[] NormalCoordinates
        {
            get
            {
                return _NormalCoordinates;
            }
            set
            {
                _NormalCoordinates = value;
            }
        }

        public int[] TriangleIndices
        {
            get
            {
                return _TriangleIndices;
            }
            set
            {
                _TriangleIndices = value;
            }
        }

        public Color Color
        {
            get
            {
                return _Color;
            }
            set
            {
                _Color = value;
            }
        }
        public float Transparency
        {
            get
            {
                return _Transparency;
            }
            set
            {
                _Transparency = value;
            }
        }

        public int MinTriangleIndex
        {
            get
            {
                return _MinTriangleIndex;
            }
            set
            {
                _MinTriangleIndex = value;
            }
        }

        public int MaxTriangleIndex
        {
            get
            {
                return _MaxTriangleIndex;
            }
            set
            {
                _MaxTriangleIndex = value;
            }
        }

        /// <summary>
        /// A value whose Length is not 3 is dropped silently and the old array kept. A null value
        /// throws NullReferenceException at the Length check. The same holds for the three bound
        /// setters below.
        /// </summary>
        public double[] MinPositionCoordinates
        {
            get
            {
                return _MinPosCoordinates;
            }
            set
            {
                if (value.Length == 3)
                    _MinPosCoordinates = value;
            }
        }

        public double[] MaxPositionCoordinates
        {
            get
            {
                return _MaxPosCoordinates;
            }
            set
            {
                if (value.Length == 3)
                    _MaxPosCoordinates = value;
            }
        }

        public double[] MinNormalCoordinates
        {
            get
            {
                return _MinNormalCoordinates;
            }
            set
            {
                if (value.Length == 3)
                    _MinNormalCoordinates = value;
            }
        }

        public double[] MaxNormalCoordinates
        {
            get
            {
                return _MaxNormalCoordinates;
            }
            set
            {
                if (value.Length == 3)
                    _MaxNormalCoordinates = value;
            }
        }
    }

    // Exportable element
    public class IfcItem
    {
        UInt32 _Errors;
        Guid _Id;
        Guid _IdParent;
        List<Guid> _IdsChildren;
        List<IfcProperty> _Properties;
        List<IfcMesh> _Meshes;
        ArchData _ArchData;

        /// <summary>
        /// Property name keys kept as constants; the constructor in this class does not read them.
        /// </summary>
        public const string IfcPropId = "IfcId";
        public const string IfcPropType = "IfcType";
        public const string IfcGlobalId = "GlobalId";
        public const string IfcObjectName = "Name";
        public const string IfcMaterialsName = "MaterialsName";
        public const string IfcLayerName = "LayerName";
        public const string IfcFileName = "FileName";
        public const string IfcFileLastModificationUtcTime = "IfcFileLastModificationUtcTime";

        /// <summary>
        /// The error codes are distinct powers of two, so they combine with OR in Errors and are
        /// tested with &amp;. For example, Errors == 5 means eShapeFailed and eInvalidMesh
        /// together.
        /// </summary>
        public const UInt32 eShapeFailed = 1;
        public const UInt32 eNoRepresentation = 2;
        public const UInt32 eInvalidMesh = 4;

        /// <summary>
        /// Both ids start as Guid.Empty and every collection is allocated. ChildrenIds, Properties
        /// and Meshes have no setters, so they never become null.
        /// </summary>
        public IfcItem()
        {
            _Errors = 0;
            _Id = Guid.Empty;
            _IdParent = Guid.Empty;
            _IdsChildren = new List<Guid>();
            _Properties = new List<IfcProperty>();
            _Meshes = new List<IfcMesh>();
            _ArchData = new ArchData();
        }

        internal unsafe IfcItem(global::McBimIfcItem* item)
        {
            // The first four bytes are read as an int and reinterpreted as uint, so bit 31 is kept
            // as a flag rather than a sign.
            _Errors = (uint)(*(int*)(item));
            // Each GUID takes 16 bytes: the own id at 4 ends at 20, where the parent id starts,
            // and the child block follows at 36.
            _Id = global::BimCvt.convert((global::_GUID*)((byte*)(item) + 4));
            _IdParent = global::BimCvt.convert((global::_GUID*)((byte*)(item) + 20));

            //  Кол-во дочерних элементов
            global::McBimIfcItem* pChildren = (global::McBimIfcItem*)((byte*)(item) + 36);
            // The count is read once and serves both as the list capacity and as the loop bound.
            int nCnt = global::Module1.bdi((global::dv*)pChildren);
            _IdsChildren = new List<Guid>(nCnt);
            for (int i = 0; i < nCnt; ++i)
            {
                Guid gd = global::BimCvt.convert(global::Module1.bdh((global::dv*)pChildren, i));
                _IdsChildren.Add(gd);
            }

            //  Кол-во свойств
            _Properties = new List<IfcProperty>();
            global::McBimIfcItem* pProps = (global::McBimIfcItem*)((byte*)(item) + 52);
            int nPropCnt = global::Module1.bdg((global::du*)pProps);
            for (int i = 0; i < nPropCnt; ++i)
            {
                global::McBimProperty* pProp = global::Module1.bdf((global::du*)pProps, i);
                // The name is the string at offset 0 of the property, the category the string at
                // 4, and the value the variant at 8. Category index -1 makes
                // IsFromUniquelyNamedPropertySet true for every property read here.
                IfcProperty property = new IfcProperty(global::BimCvt.convert(global::Module1.bcx((global::McsStringW*)pProp)),
                    global::BimCvt.convert(global::Module1.bcx((global::McsStringW*)((byte*)(pProp) + 4))), -1,
                    global::BimCvt.convertVariantToObject((global::MCSVariant*)((byte*)(pProp) + 8)));
                _Properties.Add(property);
            }

            //  Кол-во сеток
            global::McBimIfcItem* pMeshes = (global::McBimIfcItem*)((byte*)(item) + 68);
            int nMeshCnt = global::Module1.bde((global::dt*)pMeshes);
            _Meshes = new List<IfcMesh>();
            for (int i = 0; i < nMeshCnt; ++i)
            {
                // Every field of the mesh below is read by its byte offset from pM, so these
                // offsets must match the native mesh layout exactly.
                global::McBimMesh* pM = global::Module1.bdd((global::dt*)pMeshes, i);

                IfcMesh mesh = new IfcMesh();
                //  Координаты 3d точек, пронумерованных с нуля
                mesh.PositionCoordinates = new double[global::Module1.bdl((global::dx*)pM)];
                // The same Module1.bdl value sizes the array and bounds Marshal.Copy, so the copy
                // fills the array exactly. The source address is the one Module1.biz returns.
                IntPtr hgArrPos = new IntPtr(global::Module1.biz((global::dx*)pM));
                Marshal.Copy(hgArrPos, mesh.PositionCoordinates, 0, global::Module1.bdl((global::dx*)pM));

                //  Координаты нормалей
                mesh.NormalCoordinates = new double[global::Module1.bdl((global::dx*)((byte*)(pM) + 16))];
                // The normal block sits 16 bytes after the position block in the mesh record and
                // is read the same way.
                IntPtr hgArrNormals = new IntPtr(global::Module1.biz((global::dx*)((byte*)(pM) + 16)));
                Marshal.Copy(hgArrNormals, mesh.NormalCoordinates, 0, global::Module1.bdl((global::dx*)((byte*)(pM) + 16)));

                //  Номера 3d точек треугольников
                mesh.TriangleIndices = new int[global::Module1.bdm((global::dy*)((byte*)(pM) + 32))];
                // The index block at offset 32 goes through bdm and biy and uses the int[]
                // overload of Marshal.Copy.
                IntPtr hgArrInd = new IntPtr(global::Module1.biy((global::dy*)((byte*)(pM) + 32)));
                Marshal.Copy(hgArrInd, mesh.TriangleIndices, 0, global::Module1.bdm((global::dy*)((byte*)(pM) + 32)));

                // A packed colour at offset 48 is decoded by BimCvt.convert(uint). That call keeps
                // the alpha only for its five special black values; otherwise the colour is
                // opaque.
                Color color = global::BimCvt.convert(*(uint*)((byte*)(pM) + 48));
                mesh.Color = color;

                mesh.Transparency = *(float*)((byte*)(pM) + 52);

                // The index range at 56 and 60 is copied raw and replaces the int.MaxValue and
                // int.MinValue seeds.
                mesh.MinTriangleIndex = *(int*)((byte*)(pM) + 56);
                mesh.MaxTriangleIndex = *(int*)((byte*)(pM) + 60);

                {
                    // The four bound vectors sit 24 bytes apart (64, 88, 112, 136), which is 3 ×
                    // 8, so each holds three doubles back to back. Marshal.Copy writes into the
                    // arrays the getters return, overwriting the seeds in place.
                    IntPtr hg = new IntPtr((byte*)(pM) + 64);
                    Marshal.Copy(hg, mesh.MinPositionCoordinates, 0, 3);
                    hg = new IntPtr((byte*)(pM) + 88);
                    Marshal.Copy(hg, mesh.MaxPositionCoordinates, 0, 3);
                    hg = new IntPtr((byte*)(pM) + 112);
                    Marshal.Copy(hg, mesh.MinNormalCoordinates, 0, 3);
                    hg = new IntPtr((byte*)(pM) + 136);
                    Marshal.Copy(hg, mesh.MaxNormalCoordinates, 0, 3);
                }
                _Meshes.Add(mesh);
            }

            // The architecture block is the last one, at offset 84 from the item start.
            _ArchData = new ArchData((global::McArchData*)((byte*)(item) + 84));

            // Keeps this object reachable up to this point of the constructor.
            GC.KeepAlive(this);
        }

        //  Признаки ошибок
        public UInt32 Errors
        {
            get
            {
                return _Errors;
            }
            set
            {
                    // Replaces all error bits at once. To add one bit, OR it with the current
                    // value first.
                    _Errors = value;
            }
        }

        //  ID объекта
        public Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                    _Id = value;
            }
        }

        //  ID родительского объекта
        public Guid ParentId 
        {
            get
            {
                return _IdParent;
            }
            set
            {
                _IdParent = value;
            }
        }

        //  ID дочерних объектов
        public List<Guid> ChildrenIds
        {
            // There is no setter, so callers change the children through this live list.
            get
            {
                return _IdsChildren;
            }
        }

        //  Свойства объекта
        public List<IfcProperty> Properties
        {
            get
            {
                return _Properties;
            }
        }

        //  3D-сетки
        public List<IfcMesh> Meshes
        {
            get
            {
                return _Meshes;
            }
        }

        //  Архитектурные данные
        public ArchData Architecture
        {
            get
            {
                return _ArchData;
            }
            set
            {
                // A null assignment is ignored. Both constructors set a non-null value, so
                // Architecture never returns null.
                if (value != null) _ArchData = value;
            }
        }
    }
}
