/*
 * Rebinds a deserialized custom object to a live entity instead of a fresh copy. As an
 * IObjectReference, the helper's deserializing constructor finds the target through getObject. It
 * then fires the target's OnDeserializing methods and fills it with SetObjectData4McCustom, and
 * GetRealObject hands the target to the formatter in place of the helper. FireSerializeEvent
 * raises serialization callbacks by reflection for DBInfoSaver and McSurrogateSelector as well.
 * McRealObjectBinder limits which types a stream may name and rewrites names that point to
 * mapimgd.
 */
using System;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols;

using System.Xml.Serialization;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;


using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using System.Security.Permissions;
using Pelvira.AplicationServices;

namespace Pelvira.CustomObjectBase.Serialization
{
    [Serializable]
    internal class McRealObjectHelper : IObjectReference, ISerializable
    {
        /// <summary>
        /// Set by getObject; while it is null, GetRealObject returns the helper itself and the
        /// OnDeserialized event is deferred.
        /// </summary>
        internal McEntity m_realObject;
        /// <summary>
        /// Marks that OnDeserializedMethod ran before a real object was known, so the event must be
        /// fired once the object is found.
        /// </summary>
        internal bool m_SystemDeserializedNotInTimeCalled;

        // Methods
        internal McSerializationContext getContext(StreamingContext context)
        {
            return (context.Context as McSerializationContext);
        }

        /// <summary>
        /// Each step is tried only if the previous one gave nothing: the context's m_curentObject,
        /// then the entity for the saved db_ID if it belongs to the context's document, then the
        /// db_Guid match in that document, and last a new object of class db_TypeID. With no
        /// McSerializationContext or no saver, m_realObject is returned unchanged.
        /// </summary>
        internal McEntity getObject(SerializationInfo info, StreamingContext context)
        {
            McSerializationContext contextEx = getContext(context);
            if (contextEx == null)
            {
                return this.m_realObject;
            }
            IMcSerializable mEntity = contextEx.m_curentObject;
            if ((mEntity != null))
            {
                this.m_realObject = mEntity as McEntity;
                return this.m_realObject;
            }
            DBInfoSaver saver = info.GetValue("m_saver", typeof(DBInfoSaver)) as DBInfoSaver;
            if (saver == null)
            {
                return this.m_realObject;
            }
            McObjectId idDS = (McObjectId)saver.m_loaded["db_ID"];
            McEntity pobj = (McEntity)idDS.GetObject();
            this.m_realObject = pobj;
            if ((pobj != null) && (contextEx.Document != null))
            {
                McObjectId id = contextEx.Document.ID;
                // Example: the saved ID still resolves, but to an entity in another document; it
                // is discarded so the GUID search below looks in the target document instead.
                if (this.m_realObject.DbEntity.DocumentID != id)
                {
                    this.m_realObject = null;
                }
            }
            if ((this.m_realObject==null)&&(contextEx.Document!=null))
            {
                Guid Guid = (Guid)saver.m_loaded["db_Guid"];
                this.m_realObject = McObjectManager.GetObjectByGuid(Guid, contextEx.Document);
            }
            if ((this.m_realObject == null))
            {
                Guid ID = (Guid)saver.m_loaded["db_TypeID"];
                Guid Guid2 = (Guid)saver.m_loaded["db_Guid"];
                pobj = (McEntity)McObjectManager.Create(ID);
                this.m_realObject = pobj;
                // The new object is added to the document and given the saved GUID only when the
                // context asks for absent objects to be added; otherwise it is returned as
                // created.
                if ((pobj != null) && (contextEx.AddAbsentToDocument))
                {
                    McObjectManager.Add2Document(pobj.DbEntity, contextEx.Document);
                    this.m_realObject.DbEntity.SetGUID(ref Guid2);
                }
            }
            return this.m_realObject;
        }

        internal static bool DelegateToSearchCriteria(MemberInfo objMemberInfo, object objSearch)
        {
            Type attr = (Type)objSearch;
            return (objMemberInfo.GetCustomAttributes(attr, true).Length > 0);
        }

        internal static void FireSerializeEvent(object obj, StreamingContext context, Type type)
        {
            if (obj != null)
            {
                // Collects instance methods of any visibility that carry the given attribute type,
                // inherited attributes included; each is invoked with the context as its single
                // argument, so such methods must take one StreamingContext.
                MemberInfo[] eventInfoArray1 = obj.GetType().FindMembers(MemberTypes.Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, new System.Reflection.MemberFilter(McRealObjectHelper.DelegateToSearchCriteria), type);
                // Methods run in the reverse of the order FindMembers returns them.
                Array.Reverse(eventInfoArray1);
                for (int i = 0; i < eventInfoArray1.Length; i++)
                {
                    MethodInfo info = (MethodInfo)eventInfoArray1[i];
                    object[] objArray1 = new object[1] { context };
                    info.Invoke(obj, objArray1);
                }
            }
        }
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // If no real object exists yet when the formatter calls this, the event is only
            // recorded for the constructor to fire later.
            if (m_realObject == null)
            {
                m_SystemDeserializedNotInTimeCalled = true;
            }
            else
            {
                FireSerializeEvent(this.m_realObject, context, typeof(OnDeserializedAttribute));
            }
        }

        [OnDeserializing]
        internal void OnDeserializingMethod(StreamingContext context)
        {
            if (this.m_realObject != null)
            {
                FireSerializeEvent(this.m_realObject, context, typeof(OnDeserializingAttribute));
            }
        }

        /// <summary>
        /// Replaces the usual field population: the target entity is found first, then receives
        /// OnDeserializing, then the stream's values, and a deferred OnDeserialized fires last.
        /// </summary>
        public McRealObjectHelper(SerializationInfo info, StreamingContext context)
        {
            object realObject = getObject(info, context);
            if (realObject != null)
            {
                OnDeserializingMethod(context);
                McSurrogateSelector.SetObjectData4McCustom(realObject, info, context);
                if (m_SystemDeserializedNotInTimeCalled)
                {
                    OnDeserializedMethod(context);
                }
            }
        }

        public virtual object GetRealObject(StreamingContext context)
        {
            McEntity realObject = this.m_realObject;
            if (realObject != null)
            {
                // Returned to the formatter, which substitutes it for the helper wherever the
                // helper was referenced.
                return realObject;
            }
            return this;
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }

    /// <summary>
    /// Maps type names that referred to the mapimgd assembly onto MapiBaseTypes, and admits only
    /// the types of the values that McSerializationInfo stores.
    /// </summary>
    internal class McRealObjectBinder : SerializationBinder
    {
        private string assemVer;
        private string typeVer;

        #region Constructors
        // Summary:
        //     Инициализирует новый экземпляр класса Binder.

        public McRealObjectBinder()
        {
        }
        // Summary:
        //     Инициализирует новый экземпляр SerializationBinder для указанного типа.
        //
        // Parameters:
        //   t:
        //     Тип, полную версию которого следует определить.
        public McRealObjectBinder(Type t)
        {
            this.assemVer = t.Assembly.FullName;
            this.typeVer = t.FullName;
        }
        // Summary:
        //     Инициализирует новый экземпляр класса SerializationBinder для указанной версии сборки и имени типа.
        //
        // Parameters:
        //   asmName:
        //     Полное имя сборки для объекта, который необходимо сериализовать.
        //
        //   typeName:
        //     Тип сериализуемого объекта.
        public McRealObjectBinder(string asmName, string typeName)
        {
            this.assemVer = asmName;
            this.typeVer = typeName;
        }
        #endregion

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Any type that cannot be resolved, or that McSerializationInfo.IsSupportedType
            // rejects, ends deserialization with a SerializationException instead of being loaded.
            Type resultType = ResolveTypeMovedFromMapimgdToMapiBaseTypes(assemblyName, typeName);
            if (resultType == null || !McSerializationInfo.IsSupportedType(resultType))
            {
                throw new SerializationException("Type is not allowed: " + typeName);
            }
            return resultType;
        }

        Type ResolveTypeMovedFromMapimgdToMapiBaseTypes(string assemblyName, string typeName)
        {
            Type resultType = null;
            // Assembly names starting with mapimgd, in any case, are first tried as the same type
            // name in MapiBaseTypes.
            if (assemblyName.StartsWith(@"mapimgd", StringComparison.OrdinalIgnoreCase))
            {
                // a few old subtypes should have problems resolving because they changed which assembly they are in
                resultType = Type.GetType(typeName + @", MapiBaseTypes", false, true);
            }
            if (resultType == null)
            {
                string interTypeName = typeName;
                // Generic arguments may still name mapimgd, so each one has the text from the
                // comma up to the next ] replaced; for example G`1[[N.T, mapimgd,
                // Culture=neutral]] becomes G`1[[N.T, MapiBaseTypes]], and a reference with no
                // closing bracket stops the rewriting.
                int idxInTypeName = typeName.IndexOf(@", mapimgd", StringComparison.OrdinalIgnoreCase);
                while (idxInTypeName != -1)
                {
                    int endIdx = interTypeName.IndexOf(@"]", idxInTypeName);
                    if (endIdx == -1)
                    {
                        break;
                    }
                    interTypeName = interTypeName.Remove(idxInTypeName, endIdx - idxInTypeName);
                    interTypeName = interTypeName.Insert(idxInTypeName, @", MapiBaseTypes");
                    idxInTypeName = interTypeName.IndexOf(@", mapimgd", StringComparison.OrdinalIgnoreCase);
                }
                // Resolution ignores case and returns null rather than throwing on failure.
                resultType = Type.GetType(interTypeName + @", " + assemblyName, false, true);
            }
            return resultType;
        }
    }
}
