using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    /// <summary>Defines base functionality of Embedded Element into a Slab.</summary>
    public abstract class SlabEmbeddedElement : INotifyPropertyChanged
    {
        /// <summary>
        /// Both setters check this list and silently drop any type or height change that leads
        /// outside it.
        /// </summary>
        public abstract IEnumerable<SlabElementEmbeddingType> AvailableEmbeddingTypes { get; }
        public abstract IEnumerable<Polyline3d> Contours { get; }
        public abstract SlabEmbeddedElementType ElementType { get; }
        private SlabElementEmbeddingType _embeddingType;
        private double _height;
        private string _caption;
        private string _comment;
        private readonly McSlabBase _embeddingSlab;
        private readonly McObjectId _elementId;

        public abstract bool IsValidForEmbedding();

        protected SlabEmbeddedElement(McSlabBase embeddingSlab, McObjectId embeddedElementId)
        {
            _embeddingSlab = embeddingSlab;
            _elementId = embeddedElementId;
        }
        #region Properties
        /// <summary>Returns Area of contours or of the Material Volume.</summary>
        /// <remarks>For example: if contour is located in deep directly under a slab, the area of material (Opening Type only)
        /// is area of the slab, while Area of Embedded Element is always the contours squares total.</remarks>
        public double Area { get { return Contours.Aggregate(0.0, (total, contour) => total += (contour != null) ? contour.GetArea() : 0); } }
        
        /// <summary>Returns Caption of the Embedded Element.</summary>
        public string Caption
        {
            get { return _caption; }
            set
            {
                if (_caption == value) return;
                // Changes are kept only when the slab accepts modification; otherwise the value is
                // silently left as it was.
                if (!EmbeddingSlab.TryModify()) return;
                _caption = value;
                OnPropertyChanged("Caption");
            }
        }

        /// <summary>Returns Comments for the Embedded Element.</summary>
        public string Comment
        {
            get { return _comment; }
            set
            {
                if (_comment == value) return;
                if (!EmbeddingSlab.TryModify()) return;
                _comment = value;
                OnPropertyChanged("Comment");
            }
        }

        /// <summary>Returns Object Id of the element.</summary>
        /// <remarks>This is an unique element identifier that is used for determining the element's link to other Database entities and objects.</remarks>
        public McObjectId ElementId { get { return _elementId; } }

        /// <summary>Returns Embedding Slab of the element.</summary>
        /// <remarks>NULL result means no embedding Slab is set.</remarks>
        protected McSlabBase EmbeddingSlab { get { return _embeddingSlab; } }

        /// <summary>Returns Embedding Type of Embedded Element.</summary>
        /// <remarks>Setting this property may change Height: Opening takes the slab's thickness,
        /// Concave resets a height that does not fit into the slab.</remarks>
        /// <exception cref="System.NotImplementedException">Thrown when the embedding type is not supported.</exception>
        public SlabElementEmbeddingType EmbeddingType
        {
            get { return _embeddingType; }
            set
            {
                // An unavailable type is ignored without an exception.
                if (!AvailableEmbeddingTypes.Contains(value)) return;

                // With no slab there is no thickness to derive a height from, so the change is
                // ignored.
                if (EmbeddingSlab == null) return;

                if (_embeddingType != value)
                {
                    double newHeight = _height;
                    switch (value)
                    {
                        case SlabElementEmbeddingType.Concave:
                            // The 0.0001 tolerance treats a height within it of the thickness as
                            // reaching through; e.g. thickness 0.2 and height 0.19995 counts as
                            // through and resets to 0.
                            if (_height >= EmbeddingSlab.Thickness - 0.0001) newHeight = 0;
                            break;
                        case SlabElementEmbeddingType.Opening:
                            newHeight = EmbeddingSlab.Thickness;
                            break;
                        case SlabElementEmbeddingType.Convex:
                            break;
                        // The message reads the current type, not the requested one.
                        default: throw new NotImplementedException(string.Format("Support for a slab embedding type {0} is not implemented.", EmbeddingType.ToString()));
                    }

                    // Height is worked out before TryModify, but nothing is stored until the slab
                    // allows the change.
                    if (!EmbeddingSlab.TryModify()) return;

                    _embeddingType = value;
                    OnPropertyChanged("EmbeddingType");

                    if (!Util.FEQ(_height, newHeight))
                    {
                        _height = newHeight;
                        OnPropertyChanged("Height");
                    }

                    // Raised once after both the type and height notifications, so listeners see
                    // consistent values.
                    OnGeometryPropertiesChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>Returns Height of Embedded Element. Readonly in Slab's opening Element type.</summary>
        /// <remarks>This property may change EmbeddingType to Opening, if new value is greater than or equal to the slab's thickness
        /// or to Concave if value does not allow element to come out of it.</remarks>
        /// <exception cref="System.InvalidOperationException">Thrown when setting value to a property that is not editable.</exception>
        public double Height
        {
            get 
            {
                // An opening always reports the current slab thickness, whatever value is stored.
                if (this.EmbeddingType == SlabElementEmbeddingType.Opening) return EmbeddingSlab.Thickness;
                else return _height; 
            }
            set
            {
                // This throws rather than ignoring the call, unlike the other guards here.
                if (!IsHeightEditable) throw new InvalidOperationException("Height property of this Embedded Element is not editable.");
                // Compared with the stored height, which for an opening may differ from the
                // reported Height.
                if (Util.FEQ(_height, value)) return;
                // Negative values are silently ignored.
                if (value < 0) return;
                SlabElementEmbeddingType newEmbeddingType = EmbeddingType;
                double newHeight = Height;

                // A value at or above the thickness leaves an opening at full thickness; the
                // switch below only handles values under it.
                if (value >= EmbeddingSlab.Thickness - 0.0001 && EmbeddingType == SlabElementEmbeddingType.Opening) newHeight = EmbeddingSlab.Thickness;

                switch (EmbeddingType)
                {
                    case SlabElementEmbeddingType.Convex:
                        newHeight = value;
                        break;
                    case SlabElementEmbeddingType.Concave:
                        // For example, with thickness 0.2 a value of 0.25 turns a recess into an
                        // opening with height 0.2.
                        if (value < EmbeddingSlab.Thickness - 0.0001) newHeight = value;
                        else if (value >= EmbeddingSlab.Thickness - 0.0001)
                        {
                            newEmbeddingType = SlabElementEmbeddingType.Opening;
                            newHeight = EmbeddingSlab.Thickness;
                        }
                        break;
                    case SlabElementEmbeddingType.Opening:
                        if (value < EmbeddingSlab.Thickness - 0.0001)
                        {
                            // A smaller height turns an opening into a recess of that depth.
                            newEmbeddingType = SlabElementEmbeddingType.Concave;
                            newHeight = value;
                        }
                        break;
                    default: throw new NotImplementedException(string.Format("Support for a slab embedding type {0} is not implemented.", EmbeddingType.ToString()));
                }

                // If the type that results is not available, neither the height nor the type
                // changes.
                if (AvailableEmbeddingTypes.Contains(newEmbeddingType))
                {
                    if (!EmbeddingSlab.TryModify()) return;
                    _height = newHeight;
                    if (_embeddingType != newEmbeddingType)
                    {
                        _embeddingType = newEmbeddingType;
                        OnPropertyChanged("EmbeddingType");
                    }

                    // Height is notified even when only the type changed.
                    OnPropertyChanged("Height");
                    OnGeometryPropertiesChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>Show if the Height property is editable.</summary>
        /// <remarks>Height is editable for all element types except Opening</remarks>
        public virtual bool IsHeightEditable { get { return true; } }

        #endregion
        #region Events
        /// <summary>Event that occurs when Embeeded Element geometry changes.</summary>
        public event EventHandler GeometryPropertiesChanged;

        /// <summary>Event that occurs when Embedded Element property changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Serialization class
        internal IMcSerializable GetSerializationInfo()
        {
            // The private fields are stored, so an opening keeps its stored height, not the slab
            // thickness.
            return new SerializationInfo()
            {
                ElementId = _elementId,
                EmbeddingType = _embeddingType,
                Caption = _caption,
                Comment = _comment,
                Height = _height,
                ElementType = this.GetType().Name
            };
        }

        public McDbEntity GetDbEntity()
        {
            var dbObj = _elementId.GetObject();
            if (dbObj == null) return null;
            // Returns null when the id no longer resolves to an object.
            return dbObj.Cast<McDbEntity>();
        }

        internal void InitFromSerializationInfo(SerializationInfo info)
        {
            // Fields are set directly, with no TryModify, no events and no consistency check
            // between height and type.
            _embeddingType = info.EmbeddingType;
            _caption = info.Caption;
            _comment = info.Comment;
            _height = info.Height;
        }

        #endregion //Serialization class

        #region INotifyPropertyChanged implementation

        protected virtual void OnGeometryPropertiesChanged(EventArgs e)
        {
            EventHandler handler_change = GeometryPropertiesChanged;
            if (handler_change != null) handler_change(this, e);
        }

        internal void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler_change = PropertyChanged;
            if (handler_change != null) handler_change(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        internal class SerializationInfo : IMcSerializable
        {
            /// <summary>
            /// Loading reads fields only when Major equals 1; change the layout together with this
            /// number.
            /// </summary>
            private const int MajorVersion = 1;
            private const int MinorVersion = 0;

            public double Height;
            public SlabElementEmbeddingType EmbeddingType;
            public string Caption;
            public string Comment;
            public McObjectId ElementId;
            public string ElementType;

            #region IMcSerializable Members

            public hresult OnMcSerialization(McSerializationInfo info)
            {
                info.Add("Major", MajorVersion);
                info.Add("Minor", MinorVersion);
                info.Add("Height", Height);
                info.Add("Caption", Caption);
                info.Add("Comment", Comment);
                info.Add("ElementId", ElementId);
                info.Add("ElementType", ElementType);
                // Written last, but loading reads it before ElementType; the reads are by key, so
                // order does not matter.
                info.Add("EmbeddingType", EmbeddingType);
                return hresult.s_Ok;
            }

            public hresult OnMcDeserialization(McSerializationInfo info)
            {
                int majorVersion;
                if (!info.GetValue("Major", out majorVersion)) return hresult.e_Fail;

                // Any other major version returns S_OK with every field left at its default.
                if (majorVersion == 1)
                {
                    if (!info.GetValue("Height", out Height)) return hresult.e_Fail;
                    if (!info.GetValue("Caption", out Caption)) return hresult.e_Fail;
                    if (!info.GetValue("Comment", out Comment)) return hresult.e_Fail;
                    if (!info.GetValue("ElementId", out ElementId)) return hresult.e_Fail;
                    object embeddingType;
                    if (!info.GetValue("EmbeddingType", out embeddingType)) return hresult.e_Fail;
                    // Stored boxed, so it is read as object and cast back.
                    EmbeddingType = (SlabElementEmbeddingType)embeddingType;
                    if (!info.GetValue("ElementType", out ElementType)) return hresult.e_Fail;
                }

                return hresult.s_Ok;
            }

            #endregion
        }
    }
}
