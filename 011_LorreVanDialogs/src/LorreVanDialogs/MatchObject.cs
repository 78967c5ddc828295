/*
 * Models a tree of matchable objects: a root object holds property sets and properties, and each
 * node keeps string values, an associated object of type T and two-way links to other nodes of the
 * same kind it is matched with. AddMatchedObject and RemoveMatchedObject change both ends of a
 * link. They also update the matched-link counters on the parent and the root, and the node's
 * MatchState. SetState carries each state change up the Parent chain, so a node's state depends on
 * its children's states and its own links. Link and state changes raise events, and a link removal
 * first raises a cancellable event.
 */
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc2x3.PropertyResource;
using System;
using System.Linq;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace LorreVanDialogs
{
    /// <summary>
    /// Сопоставляемый объект
    /// </summary>
    /// <typeparam name="T">Тип связанного с сопоставляемым объектом объекта</typeparam>
    public class MatchObject <T> 
    {
        /// <summary>
        /// Коллекция свойств
        /// </summary>
        public class MatchObjectPropertyCollection : CollectionBase, IEnumerable<MatchObject<T>>
        {
            /// <summary>
            /// The node whose children this collection holds; every item passed through Add gets it
            /// as Parent.
            /// </summary>
            private MatchObject<T> owner;
            internal MatchObjectPropertyCollection(MatchObject<T> owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Parent is set before the item is stored, so state propagation and GetRoot work from
            /// the new child. The child's type is not checked, and the child is not taken out of a
            /// previous parent's collection.
            /// </summary>
            public MatchObject<T> Add(MatchObject<T> property)
            {
                property.Parent = owner;
                this.List.Add(property);
                return property;
            }

            public MatchObject<T> Add(string name, T associatedObject = default(T),
                MatchType matchType = MatchType.OneToOne)
            {
                // Only a RootObject or PropertySet may receive properties this way; the new
                // Property starts in the owner's DefaultState and has no value.
                switch (owner.MatchObjectType)
                {
                    case MatchObjectType.RootObject:
                    case MatchObjectType.PropertySet:
                        var tempPropObject = new MatchObject<T>(name, owner.DefaultState, null, associatedObject, MatchObjectType.Property);
                        tempPropObject.MatchType = matchType;
                        return Add(tempPropObject);
                }
                throw new InvalidOperationException(
                    @"Можно добавлять свойства только в MatchObject'ы типа RootObject или PropertySet.");
            }
            /// <summary>
            /// Hides the non-generic enumerator so foreach and LINQ over the collection yield typed
            /// items; null entries are skipped.
            /// </summary>
            public new IEnumerator<MatchObject<T>> GetEnumerator()
            {
                foreach (MatchObject<T> item in this.List)
                {
                    if (item != null)
                        yield return item;
                }
            }
        }
        private MatchObjectPropertyCollection properties;
        private MatchState state;
        /// <summary>
        /// Nodes this one is matched with; each link is also stored in the partner's list.
        /// </summary>
        private List<MatchObject<T>> matchedObjects = new List<MatchObject<T>>();
        /// <summary>
        /// String values of the node, in insertion order.
        /// </summary>
        private List<string> values = new List<string>();
        
        /// <summary>
        /// Сопоставляемый объект, связанный с объектом типа Т
        /// </summary>
        /// <param name="name">Название объекта</param>
        /// <param name="defaultState">Состояние типа сопоставления, обозначающее отстуствие сопоставления (если MatchType одиночного сопоставления - Unmatched, если множественного - DontNeedMatch)</param>
        public MatchObject(string name, MatchState defaultState)
        {
            MatchType = MatchType.OneToOne;
            properties = new MatchObjectPropertyCollection(this);
            Name = name;
            DefaultState = defaultState;
            // Parent is still null and no handlers are attached yet, so this first state change
            // reaches only this node.
            SetState(DefaultState);
        }

        /// <summary>
        /// Создает сопоставляемый объект типа RootObject с устанавливаемым для него значением свойства.
        /// </summary>
        public MatchObject(string name, MatchState defaultState, string objectValue) : this(name, defaultState)
        {
            AddValue(objectValue);
            // A constructor that takes a MatchObjectType overwrites this afterwards.
            MatchObjectType = MatchObjectType.RootObject;
        }
        
        /// <summary>
        /// Создает сопоставляемый объект типа RootObject с устанавливаемым для него значением свойства и ассоциированным с ним объектом типа Т.
        /// </summary>
        public MatchObject(string name, MatchState defaultState, string objectValue, T associatedObject)
            : this(name, defaultState, objectValue)
        {
            AssociatedObject = associatedObject;
        }
        
        /// <summary>
        /// Создает сопоставляемый объект заданного типа с устанавливаемым для него значением свойства и ассоциированным с ним объектом типа Т.
        /// </summary>
        public MatchObject(string name, MatchState defaultState, string objectValue, T associatedObject, MatchObjectType matchObjectType)
            :this(name, defaultState, objectValue, associatedObject)
        {
            MatchObjectType = matchObjectType;
            SetState(DefaultState);
        }

        /// <summary>
        /// Deep copy of the node and its property subtree, taking name, default state, associated
        /// object, type and values. Matched links, MatchType (reset to OneToOne) and event handlers
        /// are not copied, and the copy has no Parent until it is added to a collection.
        /// </summary>
        public MatchObject(MatchObject<T> source)
		: this (source.Name, source.DefaultState, null, source.AssociatedObject, source.MatchObjectType)
		{
			foreach (var item in source.Values) {
                 if(!string.IsNullOrEmpty(item))
                    AddValue(item);
			}
			this.State = source.State;
			// This replaces the copied state at once, so the copy ends in its DefaultState
			// whatever the source's state was.
			this.SetState(this.DefaultState);
			foreach (var item in source.Properties) {
				// Each child is copied recursively, and Add makes this copy its Parent.
				this.Properties.Add(new MatchObject<T>(item));
			}
		}

        public MatchType MatchType { get; set; }
        /// <summary>
        /// Ассоциированный с сопоставляемым объект
        /// </summary>
        public T AssociatedObject { get; internal set; }
        public MatchObjectType MatchObjectType { get; internal set; }

        public MatchObject<T> Parent { get; private set; }
        /// <summary>
        /// Assigning State goes through SetState, so the change spreads to ancestors and raises
        /// events.
        /// </summary>
        public MatchState State { get { return this.state; } set { SetState(value); } }
        public MatchState DefaultState { get; private set; }
        /// <summary>
        /// On the root, this counts the match links held by all its non-root descendants. On a
        /// Property-type node, it counts the links held by its direct children. AddMatchedObject
        /// and RemoveMatchedObject keep it current.
        /// </summary>
        public int MatchedPropertiesCount { get; private set; }

        public MatchObjectPropertyCollection Properties { get { return properties; } }
        /// <summary>
        /// Read-only views over the live lists: callers see later changes but must use AddValue or
        /// AddMatchedObject to modify them.
        /// </summary>
        public ReadOnlyCollection<string> Values { get { return values.AsReadOnly(); } }
        public ReadOnlyCollection<MatchObject<T>> MatchedObjects { get { return matchedObjects.AsReadOnly(); } }
        public string Name { get; set; }
        /// <summary>
        /// Example: property Height under root Wall gives Wall.Height. A property inside a property
        /// set also gets only the root's name, so it is Wall.Height, not Wall.Pset.Height.
        /// </summary>
        public string CompoundName => IsRoot ? Name : $"{GetRoot().Name}.{Name}";

        #region Methods
        /// <summary>
        /// Возвращает корень сопоставляемого объекта (объект типа RootObject)
        /// </summary>
        public MatchObject<T> GetRoot()
        {
            var currentObject = this;
            // Walks up Parent links to the first RootObject; a detached node, or a tree whose top
            // is not a RootObject, throws.
            while (!(currentObject == null || currentObject.MatchObjectType == MatchObjectType.RootObject))
                currentObject = currentObject.Parent;
            if (currentObject == null)
                throw new InvalidOperationException(@"У MatchObject'а должен быть корень.");
            return currentObject;
        }
        bool IsRoot => MatchObjectType == MatchObjectType.RootObject;
        /// <summary>
        /// Null and empty strings are ignored; duplicates are kept.
        /// </summary>
        public void AddValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
                values.Add(value);
        }
        /// <summary>
        /// True when every child of Parent, this node included, is in the given state or in
        /// DontNeedMatch. A root has no siblings and returns true; SetState calls this only when
        /// Parent is set.
        /// </summary>
        bool AllSiblingsAre(MatchState state)
        {
            if (IsRoot) return true;
            bool result = true;
            foreach (var p in Parent.Properties)
            {
                if (!(p.State == state || p.State == MatchState.DontNeedMatch))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Задает новое состояние свойства, объекта и т.д., отмечая выполнение всех сопоставлений МО. Также задает состояния его родителей-МО и его предков. Используется только в этом классе.
        /// </summary>
        /// <parameter>
        /// state - Новый статус
        /// </parameter>
        private void SetState(MatchState state)
        {
            // An unchanged state does nothing, which also ends the upward recursion once an
            // ancestor already has the wanted state.
            if (this.state != state)
            {
                // The old state is captured before the field is overwritten.
                var sendr = new MatchStateChangedEventArgs(this.state, state);
                this.state = state;
                var parent = Parent;
                switch (state)
                {
                    case MatchState.Matched:
                        if (parent != null)
                        {
                            // Example: a root with properties A and B and no matches of its own,
                            // where A is Matched. When B becomes Matched the root becomes
                            // PartiallyMatchedNode until the root itself gets a link.
                            if (AllSiblingsAre(MatchState.Matched))
                            {
                                // A parent whose children are all Matched becomes Matched if it is
                                // a property set or has its own matches. Otherwise it stays PartiallyMatchedNode.
                                if (parent.MatchedObjects.Count > 0 || parent.MatchObjectType == MatchObjectType.PropertySet)
                                    parent.SetState(MatchState.Matched);
                                else 
                                    parent.SetState(MatchState.PartiallyMatchedNode);
                            }
                            else
                                parent.SetState(MatchState.PartiallyMatchedNode);
                        }
                        break;
                    // A partial child makes every ancestor partial.
                    case MatchState.PartiallyMatchedNode:
                        if (parent != null)
                            parent.SetState(MatchState.PartiallyMatchedNode);
                        break;
                    // When all siblings are Unmatched or DontNeedMatch, the parent takes this
                    // child's DefaultState, not its own.
                    case MatchState.Unmatched:
                        if (parent != null)
                            if (AllSiblingsAre(MatchState.Unmatched))
                                parent.SetState(DefaultState);
                            else
                                parent.SetState(MatchState.PartiallyMatchedNode);
                        break;
                    // If any sibling is in another state, the parent's state is left as it is.
                    case MatchState.DontNeedMatch:
                        if (parent != null)
                            if (AllSiblingsAre(MatchState.DontNeedMatch))
                                parent.SetState(MatchState.DontNeedMatch);
                        break;
                    default:
                        throw new ApplicationException(
                            @"Попытка установить недопустимое состояние объекта");
                }
                // Raised after the parent chain has been updated, so ancestors' MatchStateChanged
                // events fire before this node's.
                OnMatchStateChanged(this, sendr);
            }
        }
        public bool MatchesObject(MatchObject<T> matchObject)
        {
            return matchedObjects.Contains(matchObject);
        }
        /// <summary>
        /// Удаляет связь сопоставленного объекта с объектом типа Т, 
        /// </summary>
        /// <param name="value">объект типа Т</param>
        public bool RemoveMatchedObject(MatchObject<T> value)
        {
            if (value == null) return false;
            if (MatchesObject(value))
            {
                // A MatchRemoving handler can set Cancel to keep the link; then nothing changes
                // and false is returned.
                var mtchobj = new RemoveMatchObjectCancelEventArgs<T>(this, value);
                OnMatchRemoving(this, mtchobj);
                if (mtchobj.Cancel)
                    return false;
                matchedObjects.Remove(value);
                // These decrements mirror the increments in AddMatchedObject.
                if (!IsRoot)
                {
                    if (Parent.MatchObjectType == MatchObjectType.Property)
                        Parent.MatchedPropertiesCount--;
                    GetRoot().MatchedPropertiesCount--;
                }
                // The state is reset only when the last link goes; with links left it is not
                // recomputed.
                if (matchedObjects.Count == 0)
                {
                    SetState(DefaultState);
                }
                // Removes the reverse link. The nested call back into this node returns false
                // because the link is already gone here, which ends the recursion.
                value.RemoveMatchedObject(this);
                if (!IsRoot)
                {
                    // The root is the sender, and the event args name this node and its former
                    // partner.
                    GetRoot().OnPropertyMatchRemoved(GetRoot(), new MatchObjectChangeEventArgs<T>(this, value));
                }
                // The partner's MatchRemoved has already fired inside the nested call above.
                OnMatchRemoved(this, new MatchObjectChangeEventArgs<T>(this, value));
                return true;
            }
            else return false;
        }
        public void ClearMatchedObjects()
        {
            // Walks backwards because each successful removal deletes the current item; a
            // cancelled removal leaves the item in place and the loop moves on.
            for (int i = matchedObjects.Count - 1; i >= 0; i--)
            {
                RemoveMatchedObject(matchedObjects[i]);
            }
        }
        /// <summary>
        /// Добавляет связь сопоставленного объекта с ассоциированным объектом типа Т
        /// </summary>
        /// <param name="value">объект типа Т</param>
        public void AddMatchedObject(MatchObject<T> value)
        {
            // Null and already-linked partners are ignored without any event.
            if (value == null) return;
            if (MatchesObject(value))
                return;
            if (MatchObjectType == MatchObjectType.PropertySet)
                throw new ApplicationException(@"Попытка сопоставления с PropertySet'ом объекта");
            // Both ends are checked. A OneToOne node may hold only one link, and both nodes must
            // have the same MatchObjectType, such as Property with Property.
            if (MatchType == MatchType.OneToOne && matchedObjects.Count > 0)
                throw new ApplicationException(@"Попытка сопоставления не свойства с несколькими объектами");
            if (value.MatchObjectType != MatchObjectType)
                throw new ApplicationException(
                    @"Попытка сопоставить объект и свойство объекта или выполнить другое недопустимое сопоставление");
            // During the reverse call the partner already holds this node, so this test lets the
            // second half of the link through.
            if (value.MatchType == MatchType.OneToOne && value.matchedObjects.Count > 0 && !value.MatchesObject(this))
                throw new ApplicationException(@"Попытка сопоставления не свойства с несколькими объектами");
            matchedObjects.Add(value);
            if (!IsRoot)
            {
                // The new link is counted on a Property-type parent, which raises its own
                // PropertyMatchAdded, and on the root, whose PropertyMatchAdded has the root as
                // sender.
                if (Parent.MatchObjectType == MatchObjectType.Property)
                {
                    Parent.MatchedPropertiesCount++;
                    Parent.OnPropertyMatchAdded(Parent, new MatchObjectChangeEventArgs<T>(this, value));
                }
                GetRoot().MatchedPropertiesCount++;
                GetRoot().OnPropertyMatchAdded(GetRoot(), new MatchObjectChangeEventArgs<T>(this, value));
            }
            // Adds the reverse link. The MatchesObject guard on the other side ends the recursion.
            // A OneToOne partner that already has a match is rejected before this side is
            // updated.
            value.AddMatchedObject(this);

            // The state follows whether all of this object's direct properties (or property sets)
            // are matched. An object with no properties becomes Matched as soon as it gets a match.
            if (Properties.All(p => p.State == MatchState.Matched))
                SetState(MatchState.Matched);
            else if (MatchedPropertiesCount == 0)
                SetState(DefaultState);
            else
                SetState(MatchState.PartiallyMatchedNode);
            // The partner's MatchAdded has already fired inside the reverse call, so it comes
            // before this one.
            OnMatchAdded(this, new MatchObjectChangeEventArgs<T>(this, value));
        }
        /// <summary>
        /// Поиск свойства
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        /// <param name="propertySetName">Наименование PropertySet'а, которому принадлежит свойство. Если равно null, поиск проводится в свойствах объекта</param>
        public MatchObject<T> FindProperty(string propertyName, string propertySetName)
        {
            // An empty set name is treated like null. Names are compared with ordinal ==, the
            // first match wins when names repeat, and a missing set or property gives null.
            if(!string.IsNullOrEmpty(propertySetName))
            {
                var props = Properties.FirstOrDefault(o=> o.MatchObjectType == MatchObjectType.PropertySet && o.Name == propertySetName);
                if (props != null)
                    return props.FindProperty(propertyName, null);
                return null;
            }
            else
            {
                return Properties.FirstOrDefault(o => o.MatchObjectType == MatchObjectType.Property && o.Name == propertyName);
            }
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// PropertyMatchAdded and PropertyMatchRemoved fire on the root when a descendant's link
        /// changes, and additions also fire on a Property-type parent. The other events fire on the
        /// node itself.
        /// </summary>
        public event EventHandler<MatchObjectChangeEventArgs<T>> PropertyMatchAdded;
        public event EventHandler<MatchObjectChangeEventArgs<T>> MatchAdded;
        public event EventHandler<MatchObjectChangeEventArgs<T>> PropertyMatchRemoved;
        public event EventHandler<RemoveMatchObjectCancelEventArgs<T>> MatchRemoving;
        public event EventHandler<MatchObjectChangeEventArgs<T>> MatchRemoved;
        public event EventHandler<MatchStateChangedEventArgs> MatchStateChanged;

        /// <summary>
        /// Each On* method raises its event with the given sender and can be overridden in a
        /// subclass.
        /// </summary>
        protected virtual void OnMatchRemoved(object sender, MatchObjectChangeEventArgs<T> e)
        {
            MatchRemoved?.Invoke(sender, e);
        }
        protected virtual void OnMatchRemoving(object sender, RemoveMatchObjectCancelEventArgs<T> e)
        {
            MatchRemoving?.Invoke(sender, e);
        }
        protected virtual void OnPropertyMatchAdded(object sender, MatchObjectChangeEventArgs<T> e)
        {
            PropertyMatchAdded?.Invoke(sender, e);
        }

        protected virtual void OnMatchAdded(object sender, MatchObjectChangeEventArgs<T> e)
        {
            MatchAdded?.Invoke(sender, e);
        }

        protected virtual void OnPropertyMatchRemoved(object sender, MatchObjectChangeEventArgs<T> e)
        {
            PropertyMatchRemoved?.Invoke(sender, e);
        }
        protected virtual void OnMatchStateChanged(object sender, MatchStateChangedEventArgs e)
        {
            MatchStateChanged?.Invoke(sender, e);
        }
        #endregion
        /// <summary>
        /// Возвращает текст, который будет выведен в контроле TreeView для обозначения этого объекта
        /// </summary>
        /// <returns>Текст, который будет выведен в контроле TreeView</returns>
        public override string ToString()
        {
            // Falls back from Name to the first value and then to the type name; an empty Name is
            // still returned as is.
            string resultString = "";
            if (Name != null)
                resultString = Name;
            else
                if (values.Count > 0)
                resultString = values[0];
            else
                resultString = MatchObjectType.ToString();
            return resultString;
        }
    }
    /// <summary>
    /// Аргументы, необходимые при оповещении об изменении статуса
    /// </summary>
    public class MatchStateChangedEventArgs : EventArgs
    {
        public MatchState OldState { get; private set; }
        public MatchState NewState { get; private set; }
        public MatchStateChangedEventArgs(MatchState oldState, MatchState newState)
        {
            OldState = oldState;
            NewState = newState;
        }
    }
    public class MatchObjectChangeEventArgs<T> : EventArgs
    {
        public MatchObject<T> ChangedMatch;
        public MatchObject<T> MatchedObject;
        /// <summary>
        /// The first argument is the node whose link list changed and goes to MatchedObject; the
        /// second, its partner, goes to ChangedMatch.
        /// </summary>
        public MatchObjectChangeEventArgs(MatchObject<T> matchedObject, MatchObject<T> changedMatch)
        {
            ChangedMatch = changedMatch;
            MatchedObject = matchedObject;
        }
    }
    public class RemoveMatchObjectCancelEventArgs<T> : EventArgs
    {
        public MatchObject<T> RemovedMatch;
        public MatchObject<T> MatchedObject;
        /// <summary>
        /// A MatchRemoving handler sets this to true to stop the removal.
        /// </summary>
        public bool Cancel = false;
        public RemoveMatchObjectCancelEventArgs(MatchObject<T> matchedObject, MatchObject<T> removedMatch)
        {
            RemovedMatch = removedMatch;
            MatchedObject = matchedObject;
        }
    }
}
