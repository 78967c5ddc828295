/*
 * Groups drawing objects that share the class ID of the first one. The constructor loads the first
 * object and records its class ID and class name. Each Add accepts an object only when its class
 * ID matches, keeping the ID and object lists in step. Duplicates are not filtered, and the lists
 * are returned directly, so a caller that edits them changes the group.
 */
using System;
using System.Collections.Generic;

using Pelvira;
using Pelvira.DatabaseServices;
using McBase = Pelvira.Geometry;
using McDbServices = Pelvira.DatabaseServices;

namespace Renlelia.McsObjectsMarking
{
    /// <summary>
    /// Класс определяет категорию объекта по принципу 
    /// MC_IsEqualClassID(MCOBJ *pObj) == id
    /// </summary>
    public class ObjCategory
    {
        private List<McObjectId> _objectsIds;
        private List<McObject> _objList;
        private string _typeDescription;
        private Guid _classId;

        public ObjCategory(McObjectId firstId)
        {
            var firstObj = McObjectManager.GetObject(firstId);

            _objectsIds = new List<McObjectId>();
            _objectsIds.Add(firstId);
            _objList = new List<McObject>();
            _objList.Add(firstObj);
            _classId = firstObj.ClassID;
            _typeDescription = McObjectManager.GetClassName(_classId);
        }

        /// <summary>
        /// Свойство позволяющее получить список ID объектов принадлежащих CDBTableID
        /// </summary>
        public List<McObjectId> ObjectsIds
        {
            get { return _objectsIds; }
        }

        public List<McObject> ObjList
        {
            get { return _objList; }
        }

        public Guid ClassId
        {
            get { return _classId; }
        }

        public string TypeDescription
        {
            get { return _typeDescription; }
        }

        /// <summary>
        /// Trusts that obj is the object for objId; only obj's class is checked.
        /// </summary>
        public bool Add(McObjectId objId, McObject obj)
        {
            if (obj.ClassID.Equals(_classId))
            {
                _objectsIds.Add(objId);
                _objList.Add(obj);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Loads the object by ID first, then checks its class in the same way as the other
        /// overload.
        /// </summary>
        public bool Add(McObjectId objId)
        {
            var obj = McObjectManager.GetObject(objId);

            if (obj.ClassID.Equals(_classId))
            {
                _objectsIds.Add(objId);
                _objList.Add(obj);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
