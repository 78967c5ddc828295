/*
 * Cuts an array of holes into a part, placing one extruded circle or oval slot at each position of
 * a bolted connection's hole pattern. The tool stores the id of the connection instance and a
 * HoleParams struct. Cut reads the connection's pattern definition, ECS, hole diameter and rod
 * length, maps each position into the cut part's local frame and subtracts one extrusion per
 * position. Setting CuttingObjectId registers a reactor from the connection to the part being cut,
 * so OnReactor marks the tool modified when the connection reports a change. write and read share
 * a nested, versioned block layout, and HoleParams serialises itself inside that block.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;

namespace McKM
{
    /// <summary>
    /// Резка соединения цилиндрами.
    /// </summary>
    public class Km3dCuttingByCylindersArray : Km3dCuttingTool
    {
        /// <summary>
        /// Id of the bolted connection instance whose hole pattern drives the cut; Cut returns
        /// false when it does not resolve to a KmBoltedConnectionInstance.
        /// </summary>
        private McObjectId _cuttingObjectId = McObjectId.Null;

        // Параметры отверстия
        public struct HoleParams : IMcStreamSerializable
        {
            // Сдвиг радиуса (отрицательные уменьшают радиус)
            private double _rRadiusAdd;
            // Включено
            private bool _enabled;

            /// <summary>
            /// Profile used at each position: Circle builds an arc around the hole axis, and Oval
            /// builds a slot through CreateOval; Reset sets Circle.
            /// </summary>
            private HoleShape _shape;

            // Дополнительные параметры фигуры овал
            private double _ovalLng;

            /// <summary>
            /// Rotation of the oval about the hole's local Z axis, passed through Util.AtoR by
            /// CreateOval before the slot is placed; Circle ignores it.
            /// </summary>
            private double _ovalRotAngle;
            //

            public bool Enabled
            {
                get { return _enabled; }
                set { _enabled = value; }
            }

            /// <summary>
            /// Added to half the connection's hole diameter to give the cutting radius; Cut falls
            /// back to the plain hole radius when the sum is 0.01 or less.
            /// </summary>
            public double RadiusAdd
            {
                get { return _rRadiusAdd; }
                set
                {
                    // The value is stored only when it differs beyond Util.FEQ's tolerance, so a
                    // near-equal value keeps the stored one.
                    if (!Util.FEQ(_rRadiusAdd, value))
                        _rRadiusAdd = value;
                }
            }

            public HoleShape Shape
            {
                get { return _shape; }
                set { _shape = value; }
            }

            /// <summary>
            /// The setter goes through SetOvalLength and drops its result, so a rejected value
            /// silently keeps the old length; call SetOvalLength directly to learn whether the
            /// value was taken.
            /// </summary>
            public double OvalLng
            {
                get { return _ovalLng; }
                set
                {
                    SetOvalLength(value);
                }
            }

            public double OvalRotAngle
            {
                get { return _ovalRotAngle; }
                set
                {
                    SetOvalRotAngle(value);
                }
            }

            /// <summary>
            /// Rejects lengths below 0.1 and values equal to the current one by returning false,
            /// and returns true only when the field changed: 0.05 gives false, 5 when already 5
            /// gives false, and 8 gives true.
            /// </summary>
            public bool SetOvalLength(double value)
            {
                if (Util.FLT(value, 0.1))
                    return false;
                if (Util.FEQ(value, _ovalLng))
                    return false;
                _ovalLng = value;
                return true;
            }

            /// <summary>
            /// Unlike the length, any angle is accepted; false only means the value already
            /// matched.
            /// </summary>
            public bool SetOvalRotAngle(double value)
            {
                if (Util.FEQ(value, _ovalRotAngle))
                    return false;
                _ovalRotAngle = value;
                return true;
            }

            /// <summary>
            /// Сброс  библиотечной фигуры
            /// </summary>
            public void Reset()
            {
                // Defaults are no radius change, enabled, circular, oval length 5 and no rotation;
                // the constructor and ResetBeforeRead need this because a default struct has
                // Enabled false, and Cut would then skip every hole.
                _rRadiusAdd = 0;
                _enabled = true;
                _shape = HoleShape.Circle;

                _ovalLng = 5;
                _ovalRotAngle = 0;
            }

            /// <summary>
            /// Чтение из потока
            /// </summary>
            /// <param name="stream"></param>
            /// <returns></returns>
            public hresult read(McStream stream)
            {
                // Reads the fields in exactly the order write puts them; any major version other
                // than 1 fails the read, and a failure part-way leaves the fields already read in
                // place.
                short iMajor, iMinor;
                if (!stream.GetVersion(out iMajor, out iMinor))
                    return hresult.e_Fail;

                // Новая версия Major
                if (iMajor != 1)
                    return hresult.e_Fail;

                if (!stream.GetDouble(out _rRadiusAdd))
                    return hresult.e_Fail;
                if (!stream.GetBool(out _enabled))
                    return hresult.e_Fail;
                if (!stream.GetEnumerable(out _shape))
                    return hresult.e_Fail;
                if (!stream.GetDouble(out _ovalLng))
                    return hresult.e_Fail;
                if (!stream.GetDouble(out _ovalRotAngle))
                    return hresult.e_Fail;

                if (!stream.ReadVersionBlockEnd()) return hresult.e_Fail;

                return hresult.s_Ok;
            }

            /// <summary>
            /// Запись в поток
            /// </summary>
            /// <param name="stream"></param>
            /// <returns></returns>
            public hresult write(McStream stream)
            {
                // Always writes version 1.0, the only major that read accepts; the field order
                // here must match read.
                stream.PutVersion(1, 0);
                stream.PutDouble(_rRadiusAdd);
                stream.PutBool(_enabled);
                stream.PutEnumerable(_shape);
                stream.PutDouble(_ovalLng);
                stream.PutDouble(_ovalRotAngle);
                stream.WriteVersionBlockEnd();

                return hresult.s_Ok;
            }


            public bool SupportMcStreamSerialization()
            {
                return true;
            }
            /// <summary>
            /// Compares the doubles with Util.FEQ tolerance, and SetParams uses this to skip
            /// updates that change nothing; obj must be a boxed HoleParams because it is cast
            /// directly.
            /// </summary>
            public override bool Equals(object obj)
            {
                var other = (HoleParams)obj;
                return (_enabled.Equals(other._enabled) &&
                        _shape.Equals(other._shape) &&
                        Util.FEQ(_rRadiusAdd, other._rRadiusAdd) &&
                        Util.FEQ(_ovalLng, other._ovalLng) &&
                        Util.FEQ(_ovalRotAngle, other._ovalRotAngle));
            }

            public override int GetHashCode()
            {
                int hash = 17;
                hash = hash * 23 + _enabled.GetHashCode();
                hash = hash * 23 + _shape.GetHashCode();
                hash = hash * 23 + _rRadiusAdd.GetHashCode();
                hash = hash * 23 + _ovalLng.GetHashCode();
                hash = hash * 23 + _ovalRotAngle.GetHashCode();
                return hash;
            }
        } // HoleParams

        // Параметры формы отверстия
        public enum HoleShape
        {
            Circle = 0,

            Oval = 1
        } // HoleShape

        // Параметры отверстия
        private HoleParams _holeParams;

        /// <summary>
        /// Конструктор
        /// </summary>
        public Km3dCuttingByCylindersArray()
        {
            // HoleParams is a struct, so the field exists without construction; Reset gives it the
            // enabled circular defaults.
            _holeParams.Reset();
        }

        /// <summary>
        /// Тип режущего инструмента
        /// </summary>
        public override CutType CuttingType
        {
            get
            {
                return CutType.ByCylindersArray;
            }
        }

        /// <summary>
        /// Исходный объект, относительно которого выполняется резка. 
        /// </summary>
        public McObjectId CuttingObjectId
        {
            get
            {
                return _cuttingObjectId;
            }
            set
            {
                // Only a real change marks the object modified, with TryModify called before the
                // assignment, and then registers the reactor for the new connection.
                if (_cuttingObjectId != value)
                {
                    TryModify(true);
                    _cuttingObjectId = value;
                    UpdateReactors();
                }
            }
        }

        /// <summary>
        /// Параметры соединения 
        /// </summary>
        public HoleParams Params { get { return _holeParams; } }

        /// <summary>
        /// Резка детали
        /// </summary>
        /// <param name="solidBody">Разрезаемое логическое тело</param>
        /// <param name="cuttedFragment">Отрезанная часть</param>
        /// <returns>true-резка выполнена, false-не выполнена</returns>
        public override bool Cut(SolidBody solidBody, SolidBody cuttedFragment)
        {
            // Each check below returns false with nothing cut: the connection must resolve, both
            // the hole params and the connection's own EnableHoles must be on, there must be a
            // pattern definition, and the part must be an entity that belongs to a document.
            KmBoltedConnectionInstance bolConInstance = _cuttingObjectId.GetObjectOfType<KmBoltedConnectionInstance>();
            if (bolConInstance == null)
                return false;

            if (!_holeParams.Enabled)
                return false;

            if (!bolConInstance.EnableHoles) // отверстия не строятся
                return false;

            var ippDef = bolConInstance.IppDef;
            if (ippDef == null)
                return false;

            if (!(ObjectToCutId.GetObjectOfType<McDbEntity>() is McDbEntity cutObject) ||
                cutObject.DocumentID.IsNull)
                return false;
            var bolConData = bolConInstance.BoltedConnection;


            // Two transforms bring each hole into the part's frame: the connection ECS maps
            // pattern space to world, and the inverse of the part's ECS maps world into the part's
            // local coordinates.
            Matrix3d bolConEcs;
            bolConInstance.GetECS(out bolConEcs);

            Matrix3d cutObjEcsInv = cutObject.GetEcsTransform().Inverse();

            // Dimension 0 counts columns and dimension 1 counts rows. A row count of zero is
            // treated as one row, so a single-line pattern still yields holes. With zero columns
            // the loops never run, yet Cut still returns true.
            int nColPoses = ippDef.GetNumPositions(0);
            int nRowPoses = ippDef.GetNumPositions(1);
            if (nRowPoses == 0)
                nRowPoses = 1;

            // New subtraction features are numbered from the body's current feature count, one
            // index per hole.
            int numFeatures = solidBody.NumberOfFeatures;

            Point3d p = default;

            Vector3d idir = default, jdir = default, kdir = default;
            Matrix3d bolConInVert;
            for (int i = 0; i < nColPoses; i++)
            {
                for (int j = 0; j < nRowPoses; j++)
                {
                    // получаем ecs отверстия
                    ippDef.GetPosition(out bolConInVert, i, j);
                    // The position matrix is applied first, then the connection ECS, then the
                    // part's inverse ECS, so p, idir, jdir and kdir come out in the part's local
                    // frame.
                    bolConInVert = bolConInVert.PreMultiplyBy(bolConEcs);
                    bolConInVert = bolConInVert.PreMultiplyBy(cutObjEcsInv);
                    bolConInVert.GetCoordinateSystem(ref p, ref idir, ref jdir, ref kdir);

                    // Example: a hole diameter of 18 gives holeR 9. RadiusAdd -1 gives cutR 8,
                    // while RadiusAdd -9 gives 0, which is at or below 0.01 and so reverts to 9.
                    double holeR = bolConData.GetHoleDiameter() * 0.5; // радиус отверстия в КС
                    double cutR = holeR + _holeParams.RadiusAdd; // радиус отверстия для резки с учетом смещения

                    if (Util.FLE(cutR, 0.01))
                        cutR = holeR;

                    // Every hole is extruded by the connector rod length, the same for all
                    // positions.
                    double length = bolConData.m_connector.m_rLengthOfTheRod;
                    Curve3d crv = null;
                    switch (_holeParams.Shape)
                    {
                        case HoleShape.Circle:
                            // The circle is built directly at the hole origin with kdir as its
                            // normal, already in the part frame.
                            crv = new CircArc3d(p, kdir, cutR);
                            break;
                        case HoleShape.Oval:
                            // The oval is made in its own XY plane around the origin, so it is
                            // moved by the full hole matrix to reach the position.
                            crv = CreateOval(cutR, _holeParams.OvalLng, _holeParams.OvalRotAngle);
                            crv.TransformBy(bolConInVert);
                            break;
                        default:
                            break;
                    }
                    // Only reached for a shape value that is neither Circle nor Oval; such
                    // positions are skipped.
                    if (crv == null)
                        continue;

                        // добавляем feature вычитания
                        solidBody.NextFeatureID = ID;
                        // Tags the next feature with this tool's ID and the running index before
                        // each extrude, so every hole becomes its own cut feature attributed to
                        // this tool.
                        solidBody.NextFeatureIdx = numFeatures;
                        // Extrudes opposite to the hole axis by the rod length as a Boolean cut.
                        solidBody.Extrude(
                            crv,
                            -kdir,
                            length,
                            BoolOperType.kCut);
                        ++numFeatures;
                    
                }
            }
            // Returns true once the loops finish, even if every position was skipped.
            return true;
        } // Cut

        /// <summary>
        /// Builds a slot centred on the origin, with straight sides along Y at x = ±rRadius.
        /// Example: rRadius 5 and rLng 20 give corners (-5, 10), (-5, -10), (5, -10) and (5, 10),
        /// closed back to the first point. Segments 1 and 3, the two that cross X, get a bulge that
        /// turns them into rounded ends. A non-zero rRotation turns the shape about Z through the
        /// origin before the caller moves it into place.
        /// </summary>
        public static Polyline3d CreateOval(double rRadius, double rLng, double rRotation)
        {
            Polyline3d polyline = new Polyline3d();
            Vector3d r = Vector3d.XAxis * rRadius;
            Point3d c = Point3d.Origin + Vector3d.YAxis * rLng * 0.5;
            Point3d d = Point3d.Origin - Vector3d.YAxis * rLng * 0.5;
            polyline.Points.Add(c - r);
            polyline.Points.Add(d - r);
            polyline.Points.Add(d + r);
            polyline.Points.Add(c + r);
            polyline.Points.Add(polyline.Points.FirstPoint);
            //
            var bulge = Math.Tan(Util.AtoR(45));
            polyline.Segments.SetBulgeAt(1, bulge);
            polyline.Segments.SetBulgeAt(3, bulge);
            if (!Util.FEQ(rRotation, 0))
                polyline.TransformBy(Matrix3d.Rotation(Util.AtoR(rRotation), Vector3d.ZAxis, Point3d.Origin));

            return polyline;
        }

        /// <summary>
        /// Установка параметров отверстия
        /// </summary>
        public bool SetParams(HoleParams value)
        {
            // Skips unchanged params using the tolerant Equals, so no modification is flagged.
            // Params returns a copy of the struct, so edits made to that copy take effect only
            // when it is passed back here.
            if (value.Equals(_holeParams))
                return false;
            TryModify(true);
            _holeParams = value;
            return true;
        }

        public override void GetDependsOn(ref List<McObjectId> dependsOnList)
        {
            if (_cuttingObjectId.IsNull)
                return;
        } // GetDependsOn

        /// <summary>
        /// Обработка реакторов текущего объекта
        /// </summary>
        /// <param name="dbObject"></param>
        /// <param name="erased"></param>
        public override void OnReactor(McDbObject dbObject, bool erased)
        {
            // от исходного объекта
            if (dbObject != null)
            {
                // Any notification whose object id matches the connection marks the tool modified.
                var id = dbObject.ID;
                if (CuttingObjectId == id && !id.IsNull)
                    TryModify(true);
            }
        } // OnReactor

        protected override void OnParentChanged()
        {
            // A new parent changes ObjectToCutId, so the reactor from the connection is registered
            // again against it.
            UpdateReactors();
        } // OnParentChanged

        /// <summary>
        /// Редактирование
        /// </summary>
        /// <returns></returns>
        public override bool Edit()
        {
            // This tool offers no interactive editing and always returns false.
            return false;
        } // Edit

        /// <summary>
        /// Запись в поток
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public override hresult write(McStream stream)
        {
            // Layout is the base data, then a 1.0 block holding the connection id and the nested
            // HoleParams block with its own version; read and read1 consume it in the same order.
            base.write(stream);
            stream.WriteVersionBlockStart(1, 0);
            stream.PutId(_cuttingObjectId);
            _holeParams.write(stream);
            stream.WriteVersionBlockEnd();

            return hresult.s_Ok;
        } // write

        /// <summary>
        /// Сброс параметров соединения
        /// </summary>
        private void ResetBeforeRead()
        {
            _cuttingObjectId = McObjectId.Null;

            _holeParams.Reset();
        } // ResetBeforeRead

        /// <summary>
        /// Чтение из потока
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public override hresult read(McStream stream)
        {
            // An unknown major version closes the block without reading the fields and returns
            // s_False instead of failing.
            hresult hr = base.read(stream);
            if (hr.IsFailure())
                return hr;

            short iMajor, iMinor;
            if (!stream.ReadVersionBlockStart(out iMajor, out iMinor))
                return hresult.e_Fail;

            if (iMajor == 1)
            {
                hr = read1(stream, iMinor);
            }
            else
            {
                if (!stream.ReadVersionBlockEnd())
                    return hresult.e_Fail;

                hr = hresult.s_False;
            }

            return hr;
        } // read

        /// <summary>
        /// Чтение из потока
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="iMinor"></param>
        /// <returns></returns>
        private hresult read1(McStream stream, short iMinor)
        {
            // Clears the id and resets the hole params first, so any field the stream fails to
            // supply stays at its default; iMinor is not consulted.
            ResetBeforeRead();

            if (!stream.GetId(ref _cuttingObjectId))
                return hresult.e_Fail;

            var h = _holeParams.read(stream);
            if (h.IsFailure())
                return h;

            if (!stream.ReadVersionBlockEnd())
                return hresult.e_Fail;

            return hresult.s_Ok;
        } // read1

        // Обновление реакторов. Вызывается после каждого изменения какого-либо объекта привязки
        private void UpdateReactors()
        {
            // Both ids are needed, otherwise no reactor is added; called from the CuttingObjectId
            // setter and from OnParentChanged.
            if (!_cuttingObjectId.IsNull)
            {
                var objectToCutId = ObjectToCutId;
                if (!objectToCutId.IsNull)
                    _cuttingObjectId.AddReactor(objectToCutId, true);
            }
        }
    } // Km3dCuttingByCylindersArray
} // McKM
