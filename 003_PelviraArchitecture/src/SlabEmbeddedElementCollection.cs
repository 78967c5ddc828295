/*
 * Keeps the ordered list of elements embedded in a slab (closed contours, parametric objects and
 * stairs), wrapping each referenced database object in a nested SlabEmbeddedElement subclass
 * chosen by its type. Every public mutating call first asks the owner slab's TryModify and changes
 * nothing if it returns false. After a change it raises GeometryPropertiesChanged, then
 * CollectionChanged. Each element added through Add or SubstituteAt has the collection's handler
 * on its own GeometryPropertiesChanged, re-raised from the collection, and its database entity
 * gets a reactor with the slab's id. The list is saved and restored as a count plus one indexed
 * entry per element.
 */
namespace Pelvira.Architecture
{
    using Pelvira;
    using Pelvira.Architecture.Properties;
    using Pelvira.DatabaseServices;
    using Pelvira.DatabaseServices.StandardObjects;
    using Pelvira.Geometry;
    using Pelvira.Objects;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    public sealed class SlabEmbeddedElementCollection : IEnumerable<SlabEmbeddedElement>, IEnumerable, INotifyCollectionChanged, IMcSerializable
    {
        /// <summary>
        /// Serialization keys are the count, then one entry per element named EmbeddedElement
        /// followed by its index, such as EmbeddedElement0 and EmbeddedElement1.
        /// </summary>
        private const string PropEmbeddedElementCount = "EmbeddedElementCount";
        private const string PropEmbeddedElement = "EmbeddedElement";

        /// <summary>
        /// This order is the one seen by the enumerator, the indexer and serialization. Add and
        /// SubstituteAt refuse ids already present here.
        /// </summary>
        private readonly List<SlabEmbeddedElement> _items;
        private readonly McSlabBase _ownerSlab;

        private event NotifyCollectionChangedEventHandler _collectionChanged;

        private event EventHandler _geometryPropertiesChanged;

        public SlabEmbeddedElementCollection(McSlabBase owner)
        {
            this._items = new List<SlabEmbeddedElement>();
            this._ownerSlab = owner;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                this._collectionChanged += value;
            }
            remove
            {
                this._collectionChanged -= value;
            }
        }

        public event EventHandler GeometryPropertiesChanged
        {
            add
            {
                this._geometryPropertiesChanged += value;
            }
            remove
            {
                this._geometryPropertiesChanged -= value;
            }
        }

        /// <summary>
        /// Replaces oldElement with a wrapper for newElementId at the same index and returns the
        /// new wrapper. oldElement comes back unchanged when the ids are equal, when the new id
        /// can't be wrapped (null, already listed, missing object, unsupported type or failing
        /// IsValidForEmbedding), or when TryModify refuses.
        /// </summary>
        public SlabEmbeddedElement SubstituteAt(SlabEmbeddedElement oldElement, McObjectId newElementId)
        {
            var result = oldElement;
            if (result.ElementId == newElementId)
            {
                return result;
            }

            SlabEmbeddedElement embeddedElement;
            if (TryCreateEmbeddedElement(newElementId, out embeddedElement))
            {
                if (!_ownerSlab.TryModify())
                {
                    return result;
                }

                Unsubscribe(result);
                Subscribe(embeddedElement);
                // The new element keeps the old position, so the Replace event reports that index.
                var index = _items.IndexOf(result);
                _items[index] = embeddedElement;
                // Caption, comment and embedding type carry over. Height is copied only when the
                // new element allows editing it, so it is never copied into a parametric object or
                // a stair, whose IsHeightEditable is false.
                embeddedElement.Caption = result.Caption;
                embeddedElement.Comment = result.Comment;
                embeddedElement.EmbeddingType = result.EmbeddingType;
                if (embeddedElement.IsHeightEditable)
                {
                    embeddedElement.Height = result.Height;
                }

                OnGeometryPropertiesChanged(EventArgs.Empty);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Replace,
                    embeddedElement,
                    result,
                    index));
                return embeddedElement;
            }

            // nothing to do
            return result;
        }

        /// <summary>
        /// Returns null when the id can't be wrapped or TryModify refuses. Otherwise it appends the
        /// element and returns it.
        /// </summary>
        public SlabEmbeddedElement Add(McObjectId embeddedElementId)
        {
            SlabEmbeddedElement embeddedElement;
            if (!TryCreateEmbeddedElement(embeddedElementId, out embeddedElement))
            {
                return null;
            }

            // The caption is computed before the element is appended, from the elements already
            // present, so the new element doesn't count itself.
            embeddedElement.Caption = GetNewElementCaption();
            if (!_ownerSlab.TryModify())
            {
                return null;
            }

            _items.Add(embeddedElement);
            Subscribe(embeddedElement);
            OnGeometryPropertiesChanged(EventArgs.Empty);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Add,
                embeddedElement));
            return embeddedElement;
        }

        /// <summary>
        /// Removes every element with the id. Because several may go at once, a Reset event is
        /// raised rather than Remove. Returns false when none match or TryModify refuses.
        /// </summary>
        public bool Remove(McObjectId embeddedElementId)
        {
            var toRemove = _items.Where(e => e.ElementId == embeddedElementId).ToList();
            if (toRemove.Any())
            {
                if (!_ownerSlab.TryModify())
                {
                    return false;
                }

                foreach (var item in toRemove)
                {
                    Unsubscribe(item);
                    _items.Remove(item);
                }

                OnGeometryPropertiesChanged(EventArgs.Empty);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Reset));
                return true;
            }

            return false;
        }

        /// <summary>
        /// When the collection is already empty, nothing happens; TryModify isn't called and no
        /// events are raised.
        /// </summary>
        public void Clear()
        {
            if (_items.Any())
            {
                if (!_ownerSlab.TryModify())
                {
                    return;
                }

                foreach (var element in _items)
                {
                    Unsubscribe(element);
                }

                _items.Clear();
                OnGeometryPropertiesChanged(EventArgs.Empty);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Reset));
            }
        }

        public bool Contains(McObjectId mcObjectId)
        {
            return _items.Any(e => e.ElementId == mcObjectId);
        }

        public int IndexOf(SlabEmbeddedElement item)
        {
            return _items.IndexOf(item);
        }

        /// <summary>
        /// Builds the default name followed by the smallest positive number not yet used directly
        /// after that name at the end of a caption. Example with prefix P and captions P1, P2, P4
        /// and Other: the matches give 1, 2 and 4, and the index stops at 3 because the third entry
        /// is 4, so the result is P3. With no matching captions the result is P1.
        /// </summary>
        private string GetNewElementCaption()
        {
            var defaultElementName = Resources.SlabEmbeddedElementControl_DefaultEmbeddedElementName;
            // The lookbehind keeps only trailing digits that directly follow the default name, so
            // a caption like P12x yields no match.
            var digitesPattern = new Regex(string.Format(@"(?<={0})\d+$", defaultElementName));
            var numblers = _items.Select(e => e.Caption)
                .Select(s => digitesPattern.Match(s).Value).Where(s => !string.IsNullOrEmpty(s)).ToList();
            var index = 1;
            if (numblers.Any())
            {
                var parsedNumbers = numblers.Select(a => Convert.ToInt32(a)).Distinct().ToList();
                parsedNumbers.Sort();
                // After Distinct and Sort, zero can only be first, so one RemoveAt drops it and
                // numbering starts at 1. For example, P0 and P2 give [0, 2], then [2], so 1 is
                // free and the result is P1.
                if (parsedNumbers[0] == 0)
                {
                    parsedNumbers.RemoveAt(0);
                }

                // Walks the sorted list while each entry equals its 1-based position. The first
                // gap, or one past the end, is the free number.
                while (index <= parsedNumbers.Count && parsedNumbers[index - 1] == index)
                    index++;
            }

            return defaultElementName + index;
        }

        /// <summary>
        /// Besides forwarding geometry changes, this registers the slab's id as a reactor on the
        /// element's database entity and updates the entity. An element without an entity gets only
        /// the event handler.
        /// </summary>
        private void Subscribe(SlabEmbeddedElement newEmbeddedElement)
        {
            newEmbeddedElement.GeometryPropertiesChanged += GeometryPropertiesesChangedHandler;

            var dbEntity = newEmbeddedElement.GetDbEntity();
            if (dbEntity == null)
            {
                return;
            }

            dbEntity.AddReactor(_ownerSlab.ID);
            dbEntity.Update();
        }

        /// <summary>
        /// Wraps a live database object by its runtime type, testing DbGeometry first, then
        /// McParametricObject, then McPTStair. Any other type, a null id, an id already in the list
        /// or a wrapper failing IsValidForEmbedding yields false and a null element.
        /// </summary>
        private bool TryCreateEmbeddedElement(McObjectId embeddedElementId, out SlabEmbeddedElement element)
        {
            if (embeddedElementId.IsNull)
            {
                element = null;
                return false;
            }

            if (_items.Any(e => e.ElementId == embeddedElementId))
            {
                element = null;
                return false;
            }

            var embeddedElement = embeddedElementId.GetObject();
            if (embeddedElement == null)
            {
                element = null;
                return false;
            }

            SlabEmbeddedElement result = null;
            if (embeddedElement is DbGeometry)
            {
                result = new EmbeddedGeometry(_ownerSlab, embeddedElement as DbGeometry);
            }
            else if (embeddedElement is McParametricObject)
            {
                result = new EmbeddedParametricObject(_ownerSlab, embeddedElement as McParametricObject);
            }
            else if (embeddedElement is McPTStair)
            {
                result = new EmbeddedStair(_ownerSlab, embeddedElement as McPTStair);
            }

            if (result == null || !result.IsValidForEmbedding())
            {
                element = null;
                return false;
            }

            element = result;
            return true;
        }

        /// <summary>
        /// Undoes Subscribe by detaching the handler and removing the slab's reactor; unlike
        /// Subscribe it doesn't call Update. A null element is ignored.
        /// </summary>
        private void Unsubscribe(SlabEmbeddedElement elementToRemove)
        {
            if (elementToRemove != null)
            {
                elementToRemove.GeometryPropertiesChanged -= GeometryPropertiesesChangedHandler;

                var dbEntity = elementToRemove.GetDbEntity();
                if (dbEntity == null)
                {
                    return;
                }

                dbEntity.RemoveReactor(_ownerSlab.ID);
            }
        }

        public IEnumerator<SlabEmbeddedElement> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Restores elements from the count and the indexed entries. A missing count or a missing
        /// entry returns e_Fail at once and keeps any elements already added. An entry that can't
        /// be recreated is skipped, so fewer elements may load than were counted. Restored elements
        /// get only the geometry handler here, without a reactor or an entity update.
        /// </summary>
        public hresult OnMcDeserialization(McSerializationInfo info)
        {
            int embeddedElementCount;
            if (!info.GetValue(PropEmbeddedElementCount, out embeddedElementCount))
            {
                return hresult.e_Fail;
            }

            for (var i = 0; i < embeddedElementCount; i++)
            {
                var indexedEmbeddedElement = new SlabEmbeddedElement.SerializationInfo();
                if (!info.GetObject(PropEmbeddedElement + i, indexedEmbeddedElement))
                {
                    return hresult.e_Fail;
                }

                SlabEmbeddedElement embeddedElement;
                if (TryCreateEmbeddedElement(indexedEmbeddedElement, out embeddedElement))
                {
                    _items.Add(embeddedElement);
                    embeddedElement.GeometryPropertiesChanged += GeometryPropertiesesChangedHandler;
                }
            }

            return hresult.s_Ok;
        }

        /// <summary>
        /// Writes the count and then one entry per element in list order, which OnMcDeserialization
        /// reads back by index.
        /// </summary>
        public hresult OnMcSerialization(McSerializationInfo info)
        {
            info.Add(PropEmbeddedElementCount, _items.Count);
            for (var i = 0; i < _items.Count(); i++)
            {
                info.Add(PropEmbeddedElement + i, _items[i].GetSerializationInfo());
            }

            return hresult.s_Ok;
        }

        /// <summary>
        /// Rebuilds a wrapper from saved data without opening the object. The saved ElementType
        /// string is compared with the nested class names, so renaming EmbeddedGeometry,
        /// EmbeddedStair or EmbeddedParametricObject changes which saved entries load. Unknown
        /// names and null ids give false, and neither validity nor duplicates are checked.
        /// </summary>
        private bool TryCreateEmbeddedElement(
            SlabEmbeddedElement.SerializationInfo info,
            out SlabEmbeddedElement embeddedElement)
        {
            if (info.ElementId.IsNull)
            {
                embeddedElement = null;
                return false;
            }
            else if (info.ElementType == typeof(EmbeddedGeometry).Name)
            {
                embeddedElement = new EmbeddedGeometry(_ownerSlab, info.ElementId);
            }
            else if (info.ElementType == typeof(EmbeddedStair).Name)
            {
                embeddedElement = new EmbeddedStair(_ownerSlab, info.ElementId);
            }
            else if (info.ElementType == typeof(EmbeddedParametricObject).Name)
            {
                embeddedElement = new EmbeddedParametricObject(_ownerSlab, info.ElementId);
            }
            else
            {
                embeddedElement = null;
                return false;
            }

            embeddedElement.InitFromSerializationInfo(info);
            return true;
        }

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The delegate is copied first, so handlers added or removed while it runs don't
            // change this call.
            var handle = this._collectionChanged;
            handle?.Invoke(this, e);
        }

        private void OnGeometryPropertiesChanged(EventArgs e)
        {
            var handle = this._geometryPropertiesChanged;
            handle?.Invoke(this, e);
        }

        /// <summary>
        /// Each element's change is re-raised with the collection as sender and empty arguments.
        /// </summary>
        private void GeometryPropertiesesChangedHandler(object sender, EventArgs e)
        {
            OnGeometryPropertiesChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index outside the list.
        /// </summary>
        public SlabEmbeddedElement this[int index] => _items[index];

        /// <summary>
        /// Wraps a drawn curve used as a contour. Only the constructor taking a DbGeometry sets the
        /// embedding type, to Opening; the id-only constructor used when loading leaves it to the
        /// base class.
        /// </summary>
        private sealed class EmbeddedGeometry : SlabEmbeddedElement
        {
            public EmbeddedGeometry(McSlabBase embeddingSlab, McObjectId elementId)
                : base(embeddingSlab, elementId)
            {
            }

            public EmbeddedGeometry(McSlabBase embeddingSlab, DbGeometry geometry)
                : base(embeddingSlab, geometry.ID)
            {
                // Устанавливаем значение по умолчанию, контур является интересующим нас проёмом в перекрытии.
                this.EmbeddingType = SlabElementEmbeddingType.Opening;
            }

            public override IEnumerable<SlabElementEmbeddingType> AvailableEmbeddingTypes
            {
                get
                {
                    return new List<SlabElementEmbeddingType>
                    {
                        SlabElementEmbeddingType.Concave,
                        SlabElementEmbeddingType.Convex,
                        SlabElementEmbeddingType.Opening
                    };
                }
            }

            /// <summary>
            /// Yields one polyline built from the curve, or an empty list when the object or its
            /// curve can't be obtained.
            /// </summary>
            public override IEnumerable<Polyline3d> Contours
            {
                get
                {
                    var polyLine = GetAsPolyline();
                    if (polyLine == null)
                    {
                        return new List<Polyline3d>();
                    }

                    return new List<Polyline3d> { polyLine };
                }
            }

            public override SlabEmbeddedElementType ElementType => SlabEmbeddedElementType.Contour;

            /// <summary>
            /// Accepted only when the curve converts to a polyline that is closed, either logically
            /// or geometrically.
            /// </summary>
            public override bool IsValidForEmbedding()
            {
                var polyline = this.GetAsPolyline();
                if (polyline == null)
                {
                    return false;
                }

                if (!polyline.ClosedLogically && !polyline.IsClosed())
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// The object is looked up by ElementId on each call, so the polyline reflects the
            /// curve as it is now.
            /// </summary>
            private Polyline3d GetAsPolyline()
            {
                var dbGeometry = ElementId.GetObjectOfType<DbGeometry>();
                if (dbGeometry == null)
                {
                    return null;
                }

                var curve = dbGeometry.Geometry.AsCurve();
                if (curve == null)
                {
                    return null;
                }

                var polyline = new Polyline3d();
                polyline.Segments.AddCurve(curve);
                return polyline;
            }
        }

        private sealed class EmbeddedParametricObject : SlabEmbeddedElement
        {
            public EmbeddedParametricObject(McSlabBase embeddingSlab, McObjectId elementId)
                : base(embeddingSlab, elementId)
            {
            }

            public EmbeddedParametricObject(McSlabBase embeddingSlab, McParametricObject obj)
                : base(embeddingSlab, obj.ID)
            {
                EmbeddingType = SlabElementEmbeddingType.Opening;
            }

            public override IEnumerable<SlabElementEmbeddingType> AvailableEmbeddingTypes
            {
                get
                {
                    return new List<SlabElementEmbeddingType>
                    {
                        SlabElementEmbeddingType.Opening
                    };
                }
            }

            /// <summary>
            /// Contours come from the object in its own coordinates and are moved by its ECS
            /// transform when GetECS succeeds. The Select is lazy, so the transform runs again each
            /// time the result is enumerated.
            /// </summary>
            public override IEnumerable<Polyline3d> Contours
            {
                get
                {
                    var embeddedParamObject = GetEmbeddedParamObject();
                    if (embeddedParamObject == null)
                    {
                        return new List<Polyline3d>();
                    }

                    var originalContours = embeddedParamObject.Contours;
                    if (originalContours == null)
                    {
                        return new List<Polyline3d>();
                    }

                    Matrix3d objectTfm;
                    if (embeddedParamObject.GetECS(out objectTfm))
                    {
                        return originalContours.Select(c => (Polyline3d)c.TransformBy(objectTfm));
                    }

                    return originalContours;
                }
            }

            public override SlabEmbeddedElementType ElementType => SlabEmbeddedElementType.Object;

            public override bool IsHeightEditable => false;

            /// <summary>
            /// Objects whose ClassType is Architecture are accepted only for the four listed class
            /// names, compared in lower case. Objects of any other class type are accepted.
            /// </summary>
            public override bool IsValidForEmbedding()
            {
                var obj = GetEmbeddedParamObject();
                if (obj == null)
                {
                    return false;
                }

                if (obj.ClassType == "Architecture")
                {
                    switch (obj.ClassName.ToLower())
                    {
                        case "ventilation_duct":
                        case "vent_pipe":
                        case "hole":
                        case "ventilation":
                            break;
                        default:
                            return false;
                    }
                }

                return true;
            }

            private McParametricObject GetEmbeddedParamObject()
            {
                return ElementId.GetObjectOfType<McParametricObject>();
            }
        }

        private sealed class EmbeddedStair : SlabEmbeddedElement
        {
            public EmbeddedStair(McSlabBase embeddingSlab, McObjectId elementId)
                : base(embeddingSlab, elementId)
            {
            }

            public EmbeddedStair(McSlabBase embeddingSlab, McPTStair obj)
                : base(embeddingSlab, obj.ID)
            {
                EmbeddingType = SlabElementEmbeddingType.Opening;
            }

            public override IEnumerable<SlabElementEmbeddingType> AvailableEmbeddingTypes
            {
                get
                {
                    return new List<SlabElementEmbeddingType>
                    {
                        SlabElementEmbeddingType.Opening
                    };
                }
            }

            public override IEnumerable<Polyline3d> Contours
            {
                get
                {
                    var stair = GetEmbeddedStair();
                    if (stair == null)
                    {
                        return new List<Polyline3d>();
                    }

                    return stair.Contours;
                }
            }

            public override SlabEmbeddedElementType ElementType => SlabEmbeddedElementType.Object;

            public override bool IsHeightEditable => false;

            /// <summary>
            /// A stair is valid as long as its id still resolves to an McPTStair. Its contours are
            /// passed on exactly as the stair reports them.
            /// </summary>
            public override bool IsValidForEmbedding()
            {
                return GetEmbeddedStair() != null;
            }

            private McPTStair GetEmbeddedStair()
            {
                return this.ElementId.GetObjectOfType<McPTStair>();
            }
        }
    }
}
