using Pelvira.Geometry;

namespace Pelvira.DatabaseServices
{
    public partial class McDocument
    {
        /// <summary>
        /// Возвращает объект, управляющий 2d ограничениями.
        /// </summary>
        /// <param name="plane">Оправляющая плоскость</param>
        /// <returns>Объект, управляющий 2d ограничениями</returns>
        public Pelvira.DatabaseServices.Constraints2d.Constraints Get2dConstraintsManager(Plane3d plane)
        {
            // Auto net type with McObjectId.Null and the given plane are the defaults passed to
            // the full overload.
            McObjectId id = McObjectId.Null;
            return this.Get2dConstraintsManager(Pelvira.DatabaseServices.Constraints2d.Constraint2dNetType.Auto, id, plane);
        }

        /// <summary>
        /// Возвращает объект, управляющий 2d ограничениями.
        /// </summary>
        /// <returns>Объект, управляющий 2d ограничениями</returns>
        public Pelvira.DatabaseServices.Constraints2d.Constraints Get2dConstraintsManager()
        {
            McObjectId id = McObjectId.Null;
            // The plane is null here, so the plane choice is left to the full overload.
            return this.Get2dConstraintsManager(Pelvira.DatabaseServices.Constraints2d.Constraint2dNetType.Auto, id, null);
        }

        /// <summary>
        /// Возвращает объект, обеспечивающий доступ к переменным чертежа
        /// </summary>
        /// <returns>Объект, обеспечивающий доступ к переменным чертежа</returns>
        public Pelvira.DatabaseServices.DocumentVariables.DocumentVariablesManager GetDocumentVariablesManager()
        {
            // Auto net type is used by default for the variables manager.
            return GetDocumentVariablesManager(Pelvira.DatabaseServices.Constraints2d.Constraint2dNetType.Auto);
        }
    }
}
