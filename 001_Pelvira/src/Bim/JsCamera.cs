/*
 * Describes an export camera. Every public setter stores its value and also raises that field's
 * bit in Flags, so Flags records which fields were assigned since construction. The constructor
 * writes the backing fields directly: origin, zero rotations, a field of view of 60 and no bits
 * set. A reader of Flags can therefore tell a default apart from an assigned value, even one equal
 * to the default.
 */
using Pelvira.Geometry;

namespace Pelvira.Bim
{
    // Камера экспорта: положение, углы поворота и поле обзора
    public class JsCamera
    {
        Point3d _Position;
        float _RotationXY;
        float _RotationXZ;
        float _RotationYZ;
        float _FieldOfView;
        uint _Flags;

        public Point3d Position
        {
            get
            {
                return this._Position;
            }
            set
            {
                this._Position = value;
                _Flags |= this.Flag_Position;
            }
        }

        public float RotationXY
        {
            get
            {
                return this._RotationXY;
            }
            set
            {
                this._RotationXY = value;
                _Flags |= this.Flag_RotationXY;
            }
        }

        public float RotationXZ
        {
            get
            {
                return this._RotationXZ;
            }
            set
            {
                this._RotationXZ = value;
                _Flags |= this.Flag_RotationXZ;
            }
        }

        public float RotationYZ
        {
            get
            {
                return this._RotationYZ;
            }
            set
            {
                this._RotationYZ = value;
                _Flags |= this.Flag_RotationYZ;
            }
        }

        public float FieldOfView
        {
            get
            {
                return this._FieldOfView;
            }
            set
            {
                this._FieldOfView = value;
                _Flags |= this.Flag_FieldOfView;
            }
        }

        /// <summary>
        /// Only code in this assembly can overwrite Flags directly, for example to clear it. The
        /// public setters only add bits.
        /// </summary>
        public uint Flags
        {
            get
            {
                return this._Flags;
            }
            internal set
            {
                this._Flags = value;
            }
        }

        /// <summary>
        /// There is one bit per field. Setting Position and then FieldOfView gives Flags 0x11, and
        /// assigning the same field again leaves Flags unchanged.
        /// </summary>
        uint Flag_Position = 0x1;
        uint Flag_RotationXY = 0x2;
        uint Flag_RotationXZ = 0x4;
        uint Flag_RotationYZ = 0x8;
        uint Flag_FieldOfView = 0x10;

        public JsCamera()
        {
            Point3d zeroPos = Point3d.Origin;
            _Position = zeroPos;
            _RotationXY = 0;
            _RotationXZ = 0;
            _RotationYZ = 0;
            // FieldOfView starts at 60, but its bit stays clear until the property is assigned.
            _FieldOfView = 60;
            _Flags = 0;
        }
    }
}
