using System.Collections.Generic;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices
{
    public partial class McEntity
    {
        #region Serialization

        /// <summary>
        /// Delegates to DbEntity; true also serializes child entities.
        /// </summary>
        public byte[] SerializeToBytes(bool bSerializeChildren)
        {
            return this.DbEntity.SerializeToBytes(bSerializeChildren);
        }
        /// <summary>
        /// Serializes the entity alone, without children.
        /// </summary>
        public byte[] SerializeToBytes()
        {
            return SerializeToBytes(false);
        }

        /// <summary>
        /// Base64 form of the same data as SerializeToBytes.
        /// </summary>
        public string SerializeToBase64String(bool bSerializeChildren)
        {
            return this.DbEntity.SerializeToBase64String(bSerializeChildren);
        }
        /// <summary>
        /// Serializes the entity alone, without children.
        /// </summary>
        public string SerializeToBase64String()
        {
            return SerializeToBase64String(false);
        }

        /// <summary>
        /// Creates a new entity from bytes. childrenObjects stays null when deserialization returns
        /// no entity, and is an empty list when the entity has no children.
        /// </summary>
        public static McEntity DeserializeNewFromBytes(byte[] data, out List<McEntity> childrenObjects)
        {
            childrenObjects = null;
            McDbEntity dbEntity;
            List<McDbEntity> childrenDbEntities = null;
            dbEntity = McDbEntity.DeserializeNewFromBytes(data, out childrenDbEntities);
            if (null != dbEntity)
            {
                childrenObjects = new List<McEntity>();
            }
            if(null != childrenDbEntities)
            {
                foreach(McDbEntity d in childrenDbEntities)
                {
                    // Each child is returned as its managed entity, in the order the children were
                    // deserialized.
                    childrenObjects.Add(d.Entity);
                }
            }
            return (null == dbEntity) ? null : dbEntity.Entity;
        }
        /// <summary>
        /// Deserializes and discards the children list.
        /// </summary>
        public static McEntity DeserializeNewFromBytes(byte[] data)
        {
            List<McEntity> aux = null;
            return DeserializeNewFromBytes(data, out aux);
        }

        /// <summary>
        /// Same rules as DeserializeNewFromBytes, reading Base64 text instead.
        /// </summary>
        public static McEntity DeserializeNewFromBase64String(string s, out List<McEntity> childrenObjects)
        {
            childrenObjects = null;
            McDbEntity dbEntity;
            List<McDbEntity> childrenDbEntities = null;
            dbEntity = McDbEntity.DeserializeNewFromBase64String(s, out childrenDbEntities);
            if (null != dbEntity)
            {
                childrenObjects = new List<McEntity>();
            }
            if (null != childrenDbEntities)
            {
                foreach (McDbEntity d in childrenDbEntities)
                {
                    childrenObjects.Add(d.Entity);
                }
            }
            return (null == dbEntity) ? null : dbEntity.Entity;
        }
        /// <summary>
        /// Deserializes and discards the children list.
        /// </summary>
        public static McEntity DeserializeNewFromBase64String(string s)
        {
            List<McEntity> aux = null;
            return DeserializeNewFromBase64String(s, out aux);
        }

        #endregion // Serialization
        /// <summary>
        /// Checks to see if the text style specified named by TextStyleName is used by any TextStyles of entity.
        /// </summary>
        /// <param name="sTextStyleName">Checking TextStyle name.</param>
        /// <remarks>
        /// By default the result is false.
        /// See also ReplaceActiveTextStyle.
        /// </remarks>
        public  virtual bool IsActiveTextStyle(string sTextStyleName)
        {
            // Default: the entity uses no text styles; override in entities that have text.
            return false;
        }
        /// <summary>
        /// Replaces a text style used by the entity with another one.
        /// </summary>
        /// <param name="sOldStyleName">Name of substituted text style.</param>
        /// <param name="sNewStyleName">Name of the new text style.</param>
        /// <remarks>
        /// See also IsActiveTextStyle.
        /// </remarks>
        public virtual bool ReplaceActiveTextStyle(string sOldStyleName, string sNewStyleName)
        {
            // Default reports that nothing was replaced.
            return false;
        }
        /// <summary>
        /// Retrieves a reference to an objects this entity depends on.
        /// </summary>
        /// <returns>List of references or null</returns>
        public virtual List<McObjectId> GetDependsOn(bool AutoReplaceSubentIdByParentId)
        {
            // Default returns null rather than an empty list, so callers check for null.
            return null;
        }
        /// <summary>
        /// Retrieves a reference to an object that depends on this entity.
        /// </summary>
        public virtual List<McObjectId> GetDependent()
        {
            // Default returns null rather than an empty list.
            return null;
        }
    }
}
