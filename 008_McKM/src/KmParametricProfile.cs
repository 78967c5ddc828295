using System;
using Pelvira.CustomObjectBase;

namespace McKM
{
    /// <summary>
    /// Базовый класс для сортаментных профилей элементов конструкций из проката.
    /// </summary>
    [Pelvira.Runtime.CustomEntity("{02351637-7112-4724-A5C5-C1E617A44CC4}", HandleName = "KmParametricProfile", RegisteredName = "McKM.Resources.Strings.resources/ParametricProfileClsName")]
    public class KmParametricProfile : KmElementInstance
    {        
        /// <summary>
        /// Class name of parametric profile instances
        /// </summary>
        public const string TypeName = "Profile";


        /// <summary>
        /// The constructor for use of the MultiCAD class factory
        /// </summary>
        public KmParametricProfile() {
        }

        /// <summary>
        /// This constructor for use inside the .NET when create the object with <code>new</code>
        /// </summary>
        /// <param name="createFlags"></param>
        public KmParametricProfile(Pelvira.DatabaseServices.CreateObjectFlags createFlags)
            : base(createFlags)
        {
        }

        /// <summary>
        /// Uniq id for object type.
        /// Return guid associated with <c>KmParametricProfile</c> class declared in assembly.
        /// Can be passed as a parameter to any MultiCAD functions needed id of object type.
        /// </summary>
        /// <returns>Object type id</returns>
        public new static Guid TypeID { get { return McCustomBase.GetTypeID(typeof(KmParametricProfile)); } }
    }
}
