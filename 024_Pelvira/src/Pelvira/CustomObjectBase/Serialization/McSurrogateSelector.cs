/*
 * Acts as both surrogate selector and surrogate for McCustomBase types and McRealObjectHelper. On
 * writing, GetObjectData runs CreateSaver and ClearSaver around the object's data, which is
 * written through ISerializable or by reflecting over serializable fields. On reading,
 * SetObjectData finds the live target through getObject, which uses the same ID, GUID and type-ID
 * chain as McRealObjectHelper. It then fires the target's OnDeserializing methods and fills it
 * with SetObjectData4McCustom, which reruns the deserializing constructor on the existing instance
 * and then copies matching fields. The target, not the placeholder the formatter created, is
 * returned.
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
using Pelvira.AplicationServices;


namespace Pelvira.CustomObjectBase.Serialization
{
    // Summary:
    //     Предоставляет реализацию класса McSurrogateSelector для пользовательских объектов.
    public class McSurrogateSelector : ISurrogateSelector, ISerializationSurrogate
    {
        /// <summary>
        /// Signature of the deserializing constructor that SetObjectData4McCustom looks up.
        /// </summary>
        private static Type[] gCtorParams = new Type[] { typeof(SerializationInfo), typeof(StreamingContext) };
        private ISurrogateSelector nextSelector;

        public virtual void ChainSelector(ISurrogateSelector nextSelector)
        {
            this.nextSelector = nextSelector;
        }

        public virtual ISurrogateSelector GetNextSelector()
        {
            return this.nextSelector;
        }

        //
        // Summary:
        //     Возвращает суррогат, соответствующий данному типу и контексту сериализации.
        // Parameters:
        //   selector:
        //     При возвращении данная переменная возвращает ссылку на первый ISurrogateSelector в цепочке селекторов, который будет обрабатывать тип. Это необходимо, когда несколько суррогатов обрабатывают один тип.
        //
        //   type:
        //     Тип объекта для суррогата.
        //
        //   context:
        //     Контекст сериализации.
        // Returns:
        //     Применимый суррогат для данного типа во всей цепочке, или NULL-ссылка (Nothing в Visual Basic), если данный селектор обрабатывает тип, но не суррогат.
        public virtual ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
        {
            // Subclasses count as well; for any other type both the out value and the result are
            // null, meaning this selector supplies no surrogate.
            if (!(typeof(McCustomBase).IsAssignableFrom(type) || typeof(McRealObjectHelper).IsAssignableFrom(type)))
            {
                selector = null;
                return null;
            }
            selector = this;
            return this;
        }

        //
        // Summary:
        //     Заполняет указанный объект сведениями, сериализованными в SerializationInfo.
        // Parameters:
        //   selector:
        //     Необязательно. Суррогат ISurrogateSelector, в котором должен быть выполнен поиск другого суррогата, если данный суррогат не может обработать этот объект.
        //
        //   obj:
        //     Объект, который должен быть заполнен данными.
        //
        //   info:
        //     SerializationInfo, используемое для получения сериализованных данных.
        //
        //   context:
        //     Место назначения StreamingContext, откуда поступают сериализованные данные.
        // Returns:
        //     Заполненный объект.
        public virtual object SetObjectData(object obj1, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            object targetObj = this.getObject(obj1, info, context);
            if (targetObj != null)
            {
                // The placeholder created by the formatter is linked to the found target before
                // the target is filled.
                McCustomBase obj = obj1 as McCustomBase;
                if (obj!=null)
                    obj.SetRealObject(targetObj);
                McRealObjectHelper.FireSerializeEvent(targetObj, context, typeof(OnDeserializingAttribute));
                SetObjectData4McCustom(targetObj, info, context);
                return targetObj;
            }
            // No target was found, so the formatter's object is returned without being populated.
            return obj1;
        }

        // Summary:
        //     Выполняет сериализацию графа объекта в поток.
        // Parameters:
        //   obj:
        //     Сериализуемый объект.
        //
        //   info:
        //     SerializationInfo, заполняемое сериализованными данными.
        //
        //   context:
        //     Место назначения StreamingContext для данной сериализации.
        public virtual void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            if (obj!= null)
            {
                Type t1 = obj.GetType();
                McCustomBase mco = obj as McCustomBase;
                if (mco != null)
                    mco.CreateSaver();
                McSurrogateSelector.GetObjectData4McCustom(obj, info, context);
                if (mco != null)
                    mco.ClearSaver();
            }
        }

        internal static void GetObjectData4McCustom(object obj, SerializationInfo info, StreamingContext context)
        {
            ISerializable serializable = obj as ISerializable;
            if (serializable != null)
            {
                // An ISerializable object writes its own entries; otherwise every serializable
                // field is written under its member name.
                serializable.GetObjectData(info, context);
            }
            else
            {
                Type t = obj.GetType();
                McSurrogateSelector.GetObjectDataForType(obj, t, info, context);
            }
        }

        public static McSerializationContext GetMcContext(StreamingContext context)
        {
            return context.Context as McSerializationContext;
        }

        public static void SetObjectDataForType(object obj, Type type, SerializationInfo info, StreamingContext context)
        {
            // Only members whose value is found in info and converts to the member type are set;
            // any exception skips that member, so it keeps its current value rather than being
            // reset.
            MemberInfo[] members = FormatterServices.GetSerializableMembers(type, context);
            var valuesList = new List<object>(members.Length);
            var infosList = new List<MemberInfo>(members.Length);
            foreach (var member in members)
            {
                Type memType = null;
                if (member.MemberType == MemberTypes.Field)
                {
                    memType = (member as FieldInfo).FieldType;
                }
                else
                    if (member.MemberType == MemberTypes.Property)
                    {
                        memType = (member as PropertyInfo).PropertyType;
                    }
                try
                {
                    if (memType != null)
                    {
                        valuesList.Add(info.GetValue(member.Name, memType));
                        infosList.Add(member);
                    }
                }
                catch (Exception)
                {
                }
            }
            // Both lists grow together, so each value stays paired with its member.
            FormatterServices.PopulateObjectMembers(obj, infosList.ToArray(), valuesList.ToArray());
        }

        public static void GetObjectDataForType(object obj, Type type, SerializationInfo info, StreamingContext context)
        {
            // The type must be serializable for GetSerializableMembers; the values come back in
            // the same order as the members, so one index pairs them.
            MemberInfo[] members = FormatterServices.GetSerializableMembers(type, context);
            object[] values = FormatterServices.GetObjectData(obj, members);
            for (int index = 0; index < members.Length; index++)
            {
                info.AddValue(members[index].Name, values[index]);
            }
        }

        internal static void SetObjectData4McCustom(object obj, SerializationInfo info, StreamingContext context)
        {
            Type t = obj.GetType();
            // For ISerializable types the deserializing constructor is invoked on the existing
            // instance, as if it were a method, so it reinitializes obj from info; the field pass
            // below then runs as well and overwrites any member that has a matching entry.
            if (typeof(ISerializable).IsAssignableFrom(t))
            {
                ConstructorInfo ctor = t.GetConstructor(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, CallingConventions.Any, McSurrogateSelector.gCtorParams, null);
                if (ctor == null)
                {
                    object[] args= new object[] { t.FullName };
                    // A type that is ISerializable but has no (SerializationInfo,
                    // StreamingContext) constructor of any visibility cannot be filled and stops
                    // deserialization.
                    throw new SerializationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Serialization ConstructorNotFound", args));
                }
                object[] ctorArgs = new object[2] { info, context };
                McCustomBase mcb = obj as McCustomBase;
                if (mcb != null)
                {
                    // Set before the constructor runs, so the object is already in IsolateObject
                    // mode while it reinitializes.
                    mcb.m_eAddRefMode = McObject.RefCountMode.IsolateObject;//set the object in non-adding state
                }
                ctor.Invoke(obj, ctorArgs);
            }
            McSurrogateSelector.SetObjectDataForType(obj, t, info, context);
        }

        // Summary:
        //     Инициализирует новый экземпляр класса McSurrogateSelector.
        public McSurrogateSelector()
        {
        }

        protected object getObject(object obj, SerializationInfo info, StreamingContext context)
        {
            McRealObjectHelper query = obj as McRealObjectHelper;
            if (query != null)
            {
                // A helper that has not yet found its object uses its own lookup; one that has
                // found it falls through to the checks below.
                if (query.m_realObject== null)
                    return query.getObject(info, context);
            }
            McSerializationContext contextEx = McSurrogateSelector.GetMcContext(context);
            if (contextEx == null)
            {
                // Without an McSerializationContext the formatter's object itself is the target.
                return obj;
            }

            IMcSerializable mEntity = contextEx.m_curentObject;
            if (mEntity != null)
            {
                // The context's current object takes priority over anything saved in the stream.
                return mEntity;
            }
            DBInfoSaver saver = info.GetValue("m_saver", typeof(DBInfoSaver)) as DBInfoSaver;
            if (saver == null)
            {
                return obj;
            }
            // db_ID is read with the indexer, so the saver must have loaded it.
            McObjectId idDS = (McObjectId)saver.m_loaded["db_ID"];
            McEntity pobj = idDS.GetObject().Cast<McEntity>();
            if (pobj != null)
            {
                if (contextEx.Document != null)
                {
                    McObjectId id = contextEx.Document.ID;
                    // An entity found by ID but belonging to another document than the context's
                    // is dropped and searched for again by GUID.
                    if (pobj.DbEntity.DocumentID != id)
                    {
                        pobj = null;
                    }
                }
            }
            if (pobj == null)
            {
                // The GUID lookup needs a document; with none, a failed ID lookup goes straight to
                // creation.
                if (contextEx.Document != null)
                {
                    pobj = McObjectManager.GetObjectByGuid((Guid)saver.m_loaded["db_Guid"], contextEx.Document);
                }
            }
            if (pobj == null)
            {
                Guid ID = (Guid)saver.m_loaded["db_TypeID"];
                Guid Guid = (Guid)saver.m_loaded["db_Guid"];
                pobj = McObjectManager.Create(ID).Cast<McEntity>();
                if (pobj != null)
                {
                    // Unlike McRealObjectHelper.getObject, a created object that is not added to
                    // the document is placed with Add2Container instead.
                    if (contextEx.AddAbsentToDocument)
                    {
                        McObjectManager.Add2Document(pobj.DbEntity, contextEx.Document);
                        pobj.DbEntity.SetGUID(ref Guid);
                    }
                    else
                    {
                        McObjectManager.Add2Container(pobj);
                    }
                }
            }
            // May be null when creation from db_TypeID fails, and SetObjectData then returns the
            // placeholder.
            return pobj;
        }

    }

}
