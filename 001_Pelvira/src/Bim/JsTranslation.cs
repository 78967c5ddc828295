/*
 * Holds an export offset and three rotation angles. As in the camera class, each public setter
 * raises a bit in Flags recording that the field was assigned. The constructor writes the backing
 * fields directly, so the zero offset and zero rotations it sets leave Flags at 0.
 */
using Pelvira.Geometry;
using System;

namespace Pelvira.Bim
{
    // Трансформация экспорта: смещение и поворот
    public class JsTranslation
    {
        public JsTranslation()
        {
            // Writing _Offset instead of Offset keeps Flag_Offset clear for the default.
            Vector3d zeroOffset = new Vector3d(0.0, 0.0, 0.0);
            _Offset = zeroOffset;
            _RotationXY = 0;
            _RotationXZ = 0;
            _RotationYZ = 0;
        }

        Vector3d _Offset;
        float _RotationXY;
        float _RotationXZ;
        float _RotationYZ;
        uint _Flags;

        /// <summary>
        /// Offset, XY, XZ and YZ take the bits 0x1, 0x2, 0x4 and 0x8. Setting Offset and RotationYZ
        /// gives 0x9.
        /// </summary>
        uint Flag_Offset = 0x1;
        uint Flag_RotationXY = 0x2;
        uint Flag_RotationXZ = 0x4;
        uint Flag_RotationYZ = 0x8;

        public Vector3d Offset
        {
            get
            {
                return this._Offset;
            }
            set
            {
                _Offset = value;
                _Flags |= Flag_Offset;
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
                _Flags |= Flag_RotationXY;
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
                _RotationXZ = value;
                _Flags |= Flag_RotationXZ;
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
                _Flags |= Flag_RotationYZ;
            }
        }

        public uint Flags
        {
            get
            {
                return this._Flags;
            }
            // Only this assembly can overwrite the bits, for example to reset them. The public
            // setters only add bits.
            internal set
            {
                this._Flags = value;
            }
        }
    }
}
