/*
 * Carries an owning custom object's database identity and display settings through .NET
 * serialization. Outside a DWG context, GetObjectData writes the owner's ID, GUID, class ID,
 * color, layer, line type, line weight and scales under db_ keys. The deserializing constructor
 * reads the same keys back into m_loaded, and RestoreProperties later applies the display settings
 * to the owner's entity. The serialization helpers take db_ID, db_Guid and db_TypeID from m_loaded
 * to find or create the real entity. SetRealObject reuses m_loaded to hold that entity until
 * CheckAndRiseSerializedEvent fires its OnDeserialized methods.
 */
using System;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols;

using System.Xml.Serialization;
using System.IO.Compression;
using System.Collections.Generic;


using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Permissions;
using Pelvira.AplicationServices;

using Pelvira.CustomObjectBase.Serialization;

namespace Pelvira.CustomObjectBase
{
    // Summary:
    //     Класс предназначен для хранения свойств Db-Проекта пользовательского объекта, сериализованного в .Net Db-Проекту.
    [Serializable]
    public class DBInfoSaver : ISerializable
    {
        /// <summary>
        /// Weak, so the saver does not keep its owner alive; a null target makes RestoreProperties
        /// and GetObjectData do nothing.
        /// </summary>
        internal WeakReference m_pParent;
        /// <summary>
        /// Null after DWG-context deserialization or after the deserialized event has fired;
        /// otherwise it holds either the db_ values read back plus the context, or only the
        /// db_realObject entry.
        /// </summary>
        internal Dictionary<string,object> m_loaded;

        internal void SetRealObject(object obj)
        {
            // Replaces any loaded values, so after this call RestoreProperties finds none of the
            // db_ keys and changes nothing.
            m_loaded = new Dictionary<string, object>();
            m_loaded.Add("db_realObject", obj);
        }

        internal bool CheckAndRiseSerializedEvent(StreamingContext context)
        {
            if ((m_loaded != null) && (m_loaded.ContainsKey("db_realObject")))
            {
                // Runs the entity's OnDeserialized-marked methods with this context, then drops
                // m_loaded so a second call returns false and does not fire them again.
                McRealObjectHelper.FireSerializeEvent(m_loaded["db_realObject"],context,typeof(OnDeserializedAttribute));
                m_loaded = null;
                return true;
            }
            return false;
        }

        internal bool IsTempObject()
        {
            // True when nothing was loaded (a new saver, a DWG context, or the event already
            // fired) or when a real object is pending; false only when m_loaded holds values read
            // by the deserializing constructor.
            return (m_loaded == null) || (m_loaded.ContainsKey("db_realObject"));
        }


        // Constructors
        public DBInfoSaver(McCustomBase owner)
        {
            this.m_pParent = new WeakReference(owner);
        }

        // Summary:
        //     Инициализирует новый экземпляр класса DBInfoSaver.
        //
        // Parameters:
        //   info:
        //     SerializationInfo, заполняемое сериализованными данными.
        //
        //   context:
        //     Место назначения context для данной сериализации.
        internal DBInfoSaver(SerializationInfo info, StreamingContext context)
        {
            // The owner is not known here, so RestoreProperties does nothing while this empty
            // reference remains.
            this.m_pParent = new WeakReference(null);
            if (!McSerializationContext.IsDwgSerialize(context))
            {
                this.m_loaded = new Dictionary<string, object>();
                this.GetObjectField("db_ID", info, typeof(McObjectId));
                this.GetObjectField("db_Guid", info, typeof(Guid));
                this.GetObjectField("db_TypeID", info, typeof(Guid));
                this.GetObjectField("db_Color", info, typeof(System.Drawing.Color));
                this.GetObjectField("db_Layer", info, typeof(string));
                this.GetObjectField("db_LineType", info, typeof(int));
                this.GetObjectField("db_LineTypeName", info, typeof(string));
                this.GetObjectField("db_LineTypeScale", info, typeof(double));
                this.GetObjectField("db_LineWeight", info, typeof(int));
                this.GetObjectField("db_Scale", info, typeof(double));
                this.GetObjectField("db_DScale", info, typeof(double));
                this.m_loaded.Add("context", context);
            }
        }
        internal virtual void GetObjectField(string name, SerializationInfo info, Type t)
        {
            try
            {
                // A name absent from the stream makes GetValue throw SerializationException, which
                // is swallowed so the key is simply left out; RestoreProperties then leaves that
                // entity property unchanged.
                this.m_loaded.Add(name, info.GetValue(name, t));
            }
            catch (SerializationException)
            {
            }
        }

        public void RestoreProperties()
        {
            if (this.m_loaded == null)
            {
                return;
            }
            if ((this.m_pParent == null) || (this.m_pParent.Target == null))
            {
                return;
            }
            McCustomBase pObj = this.m_pParent.Target as McCustomBase;
            if (pObj != null)
            {
                // Each setting is applied only if its key was loaded, so a stream written without
                // db_Layer keeps the entity's current layer.
                McDbEntity ent = pObj.DbEntity;
                if(this.m_loaded.ContainsKey("db_Color"))
                {
                    ent.Color = (System.Drawing.Color)this.m_loaded["db_Color"];
                }
                if (this.m_loaded.ContainsKey("db_Layer"))
                {
                    ent.Layer = (string)this.m_loaded["db_Layer"];
                }
                if (this.m_loaded.ContainsKey("db_LineType"))
                {
                    ent.LineType = (int)this.m_loaded["db_LineType"];
                }
                if (this.m_loaded.ContainsKey("db_LineTypeName"))
                {
                    ent.LineTypeName = (string)this.m_loaded["db_LineTypeName"];
                }
                if (this.m_loaded.ContainsKey("db_LineTypeScale"))
                {
                    ent.LineTypeScale = (double)this.m_loaded["db_LineTypeScale"];
                }
                if (this.m_loaded.ContainsKey("db_LineWeight"))
                {
                    ent.LineWeight = (int)this.m_loaded["db_LineWeight"];
                }
                if (this.m_loaded.ContainsKey("db_Scale"))
                {
                    ent.Scale = (double)this.m_loaded["db_Scale"];
                }
                if (this.m_loaded.ContainsKey("db_DScale"))
                {
                    ent.DScale = (double)this.m_loaded["db_DScale"];
                }
            }

        }

        // Summary:
        //     Заполняет объект SerializationInfo необходимыми данными для сериализации объекта.
        //
        // Parameters:
        //   info:
        //     SerializationInfo, заполняемое сериализованными данными.
        //
        //   context:
        //     Место назначения context для данной сериализации.
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // In a DWG-serialize context nothing is written, matching the constructor, which then
            // reads nothing.
            if (!McSerializationContext.IsDwgSerialize(context))
            {
                if ((this.m_pParent!=null)&&(this.m_pParent.Target!=null))
                {
                    McCustomBase pObj = this.m_pParent.Target as McCustomBase;
                    if(pObj!=null)
                    {
                        McObjectId id = pObj.ID;
                        info.AddValue("db_ID", id);
                        // GetGUID fills this value from the entity through the ref parameter.
                        Guid guid = new Guid();
                        pObj.DbEntity.GetGUID(ref guid);
                        info.AddValue("db_Guid", guid);
                        Guid clID = pObj.ClassID;
                        info.AddValue("db_TypeID", clID);
                        System.Drawing.Color color = pObj.DbEntity.Color;
                        info.AddValue("db_Color", color);
                        info.AddValue("db_Layer", pObj.DbEntity.Layer);
                        info.AddValue("db_LineType", pObj.DbEntity.LineType);
                        info.AddValue("db_LineTypeName", pObj.DbEntity.LineTypeName);
                        info.AddValue("db_LineTypeScale", pObj.DbEntity.LineTypeScale);
                        info.AddValue("db_LineWeight", pObj.DbEntity.LineWeight);
                        info.AddValue("db_Scale", pObj.DbEntity.Scale);
                        info.AddValue("db_DScale", pObj.DbEntity.DScale);
                    }
                    return;
                }
                return;
            }
            return;
        }
    }

}
