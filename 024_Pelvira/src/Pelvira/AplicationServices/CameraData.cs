using Pelvira.Geometry;

namespace Pelvira.AplicationServices
{
    /// <summary>
    /// Настройки параметров камеры
    /// </summary>
    /// <param name="Eye">Положение камеры</param>
    /// <param name="Target">Цель</param>
    /// <param name="UpDir">Направление вверх</param>
    /// <param name="Perspective">Включена перспектива</param>
    public struct CameraData
    {
        /// <summary>
        /// Положение камеры
        /// </summary>
        public Point3d Eye;

        /// <summary>
        /// Цель
        /// </summary>
        public Point3d Target;

        /// <summary>
        /// Направление вверх
        /// </summary>
        public Vector3d UpDir;

        /// <summary>
        /// Перспектива
        /// </summary>
        public bool Perspective;
        
        /// <summary>
        /// Размер модели
        /// </summary>
        public double ScaleOrAngle;

        /// <summary>
        /// Направление взора
        /// </summary>
        public Vector3d LookDir
        {
            // When Target equals Eye there is no direction to normalize, so the camera is taken to
            // look straight down the negative Z axis instead of producing a degenerate vector.
            get
            {
                if (Target == Eye)
                    return -Vector3d.ZAxis;
                // Normal turns the eye-to-target offset into a unit vector, so an eye at (0,0,10)
                // looking at the origin gives (0,0,-1) whatever the distance.
                Vector3d dir = Target - Eye;
                return dir.Normal;
            }
        }

    }
}
