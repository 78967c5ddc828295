/*
 * Models one node of a tree of joint 3D components: a type code, a qualifier, a script, an object
 * id, a parent link and an optional list of children. Only the type is assigned in this class; the
 * other protected fields are left at their defaults here. The component class comes from the upper
 * bits of the type code. GetObject uses that class to choose how the node's object id is resolved,
 * and cutting nodes are resolved through the object of their parent.
 */
using System;
using System.Collections.Generic;

using McKM;
using Pelvira;

namespace McKM
{
    //Компонент коллекции 3d объектов.
    public class KmJoint3dComponent
    {
        protected string _qualifier;
        protected KmJoint3dComponent _parent;
        protected List<KmJoint3dComponent> _children;

        protected KmJoint3dComponentType _componentType;
        protected string _script;
        /// <summary>
        /// Starts as McObjectId.Null, and the collection's GetComponent returns null for a null id
        /// before it compares ids, so nodes that were never given an id are not found by id.
        /// </summary>
        protected McObjectId _objectId = McObjectId.Null;

        protected KmJoint3dComponent(KmJoint3dComponentType componentType)
        {
            _componentType = componentType;
        }

        //Класс компонента, например, Operation.
        public KmJoint3dComponentClass ComponentClass
        {
            get
            {
                // Keeps the upper 16 bits and clears the lower ones; for example, a type value of
                // 0x00020003 yields the class value 0x00020000.
                return (KmJoint3dComponentClass)((long)_componentType & 0xFFFF0000L);
            }
        }

        public KmJoint3dComponentType ComponentType { get { return _componentType; } }
        public string Qualifier { get { return _qualifier; } }
        public McObjectId ObjectId { get { return _objectId; } }
        public KmJoint3dComponent Parent { get { return _parent; } }
        public string Script { get { return _script; } }

        public KmJoint3dComponent this[int index]
        {
            get
            {
                // An index out of range or a missing child list returns null instead of throwing,
                // so a loop up to ChildrenCount gets no exception here.
                if (_children == null || index < 0 || index >= _children.Count) return null;
                return _children[index];
            }
        }

        public int ChildrenCount
        {
            get
            {
                if (_children == null) return 0;
                return _children.Count;
            }
        }

        //Получить объект, содержащий скрипт компонента.
        //Используйте KmObject.Script для получения скрипта компонента.
        public object GetObject()
        {
            // Classes other than the three handled here fall through and return null.
            switch (ComponentClass)
            {
                case KmJoint3dComponentClass.KmObject:
                    {
                        return ObjectId.GetObjectOfType<KmObjectInstance>();
                    }
                case KmJoint3dComponentClass.Plate:
                    {
                        return ObjectId.GetObjectOfType<KmPlateInstance>();
                    }
                case KmJoint3dComponentClass.Cutting:
                    {
                        // The cutting tool is looked up by this node's id in the cutting service
                        // taken from the parent's resolved object; with no parent or no service
                        // the result is null.
                        KmJoint3dComponent parent = Parent;
                        if (parent != null)
                        {
                            Km3dCuttingService cuttingService = Km3dCuttingService.GetFromObject(parent.GetObject());
                            if (cuttingService != null) return cuttingService.GetCuttingTool(ObjectId);
                        }
                        break;
                    }
            }
            return null;
        }
    }
}
