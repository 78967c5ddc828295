/*
 * Keeps a component's placement inside a 3D joint as a translation vector and three wrapped
 * rotation angles, and turns them into a cached matrix that Update applies to the component's
 * drawing entity. Initialize works the other way: it reads the entity's current coordinate system
 * and splits it into those values. Both measure against a reference frame from GetRelativeTfm,
 * which takes the ECS of a related profile, the parent component or the joint. Each setter asks
 * the joint for modification through TryModify before writing and then marks the cached matrix
 * stale. The values are also exposed as six dynamic properties and are written to and read from a
 * versioned stream in a fixed field order.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Objects;

namespace McKM
{
    public class KmJoint3dComponentTransformation : KmJoint3dComponentExtension, IKmJoint3dDynamicPropertySource, IMcStreamSerializable
    {

		// public constants
		
		public const string TranslationXPropertyName = "jtfm_tx";
        public const string TranslationYPropertyName = "jtfm_ty";
        public const string TranslationZPropertyName = "jtfm_tz";

        /// <summary>
        /// These strings are the property names carried by the dynamic properties from
        /// GetProperties, and GetPropertyValue and SetPropertyValue switch on them, so no two keys
        /// may share a value.
        /// </summary>
        public const string RotationXPropertyName = "jtfm_rx";
        public const string RotationYPropertyName = "jtfm_ry";
        public const string RotationZPropertyName = "jtfm_rz";

		
		// private members
        private KmJoint3dComponentTransformationBase _basePoint;
        /// <summary>
        /// Kept wrapped into -π..π by its setter and serialized, but CalculateMatrix does not read
        /// it.
        /// </summary>
        private double _rotationAngle;
        /// <summary>
        /// Two component qualifiers that GetRelativeTfm resolves through the joint's component
        /// tree, slot 0 first and then slot 1; an empty qualifier is stored as null.
        /// </summary>
        private string[] _relativeTo = new string[2];
        /// <summary>
        /// Translation and the per-axis rotation below are in radians and are the only inputs of
        /// CalculateMatrix.
        /// </summary>
        private Vector3d _translation = Vector3d.Identity;
        private Vector3d _rotation = Vector3d.Identity;
        /// <summary>
        /// Set to false by InvalidateMatrix after any parameter change; the Matrix getter then
        /// rebuilds _tfm before returning it.
        /// </summary>
        private bool _bTfmIsValid = true;
        /// <summary>
        /// Cached placement matrix; read() loads it straight from the stream rather than rebuilding
        /// it from the angles.
        /// </summary>
        private Matrix3d _tfm = Matrix3d.Identity;

		
		// public constructors
		
		public KmJoint3dComponentTransformation(IKmJoint3dComponent component) : base(component) {}


		// overrides
        public override void Update()
        {
            // The transform applied is relativeTfm * Matrix * inverse(current ECS): the inverse
            // cancels the entity's present placement first, so repeated calls do not stack and the
            // entity is placed by Matrix inside the reference frame.
            IKmJoint3dComponent octopus = Component;
            if (octopus != null)
            {
                Matrix3d relativeTfm = GetRelativeTfm();
                McDbEntity entity = octopus.ObjectId.GetObjectOfType<McDbEntity>();
                if (entity != null)
                {
                    var tfm = entity.GetEcsTransform();
                    tfm = tfm.Inverse();
                    // Order matters: Matrix acts after the current ECS is undone, and relativeTfm
                    // is applied last to map the local placement into the reference frame.
                    tfm = Matrix * tfm;
                    tfm = relativeTfm * tfm;
                    entity.Transform(tfm);
                }
            }
        }
		
		// public helpers
		
		public void Initialize()
        {
            // Reverse of CalculateMatrix: it removes the reference frame from the entity's ECS and
            // peels the rest into a translation and Z, Y and X angles, in the same order that
            // CalculateMatrix combines them.
            IKmJoint3dComponent owner = Component;
            if (owner != null)
            {
                Matrix3d relativeTfm = GetRelativeTfm();
                McDbEntity entity = owner.ObjectId.GetObjectOfType<McDbEntity>();
                if (entity != null)
                {
                    var tfm = entity.GetEcsTransform();
                    // The local placement is inverse(reference frame) * ECS; Update multiplies by
                    // relativeTfm again, so the two methods agree on which frame the values are
                    // measured in.
                    _tfm = relativeTfm.Inverse() * tfm;
                    Matrix3d parentTfm = _tfm;

                    // The translation is read first and then stripped, so the remaining matrix is
                    // a pure rotation that the angle steps can measure.
                    _translation = _tfm.Translation;
                    var tt = Matrix3d.MakeTranslation(_translation);
                    parentTfm = parentTfm.PreMultiplyBy(tt.Inverse());
                    // The image of the X axis is flattened onto the XY plane, and its direction
                    // there gives the Z angle.
                    Vector3d v2 = Vector3d.XAxis.TransformBy(parentTfm);
                    v2.Z = 0.0;
                    // If the flattened vector is shorter than KmUtil.dTol, the X axis maps onto
                    // ±Z, so there is no direction to measure and the Z angle is set to 0.
                    if (Util.FEQ(v2.Length, 0.0, KmUtil.dTol))
                        _rotation.Z = 0.0;
                    else
                    {
                        v2 = v2.GetNormal();
                        // GetAngleTo with the Z axis as reference gives a signed angle, which
                        // ArrangeAngle wraps. The rotation by minus that angle is then removed, so
                        // the next step sees only the Y and X parts.
                        _rotation.Z = ArrangeAngle(Vector3d.XAxis.GetAngleTo(v2, Vector3d.ZAxis));
                        parentTfm = parentTfm.PreMultiplyBy(Matrix3d.Rotation(-_rotation.Z, Vector3d.ZAxis, Point3d.Origin));
                    }
                    v2 = Vector3d.XAxis.TransformBy(parentTfm);
                    var curr = v2.GetNormal();
                    // With Z removed, the X axis image lies in the XZ plane, and its signed angle
                    // about Y is the Y rotation. That rotation is undone in the same way.
                    _rotation.Y = ArrangeAngle(Vector3d.XAxis.GetAngleTo(curr, Vector3d.YAxis));
                    parentTfm = parentTfm.PreMultiplyBy(Matrix3d.Rotation(-_rotation.Y, Vector3d.YAxis, Point3d.Origin));
                    v2 = Vector3d.YAxis.TransformBy(parentTfm);
                    curr = v2.GetNormal();
                    // What remains is a rotation about X, measured from where the Y axis lands.
                    _rotation.X = ArrangeAngle(Vector3d.YAxis.GetAngleTo(curr, Vector3d.XAxis));
                }
            }
        }

		
		// public properties

        public KmJoint3dComponentTransformationBase BasePoint
        {
            get { return _basePoint; }
            set
            {
                // Each setter follows one pattern: compare, call TryModify(Parameters) before
                // writing, then InvalidateMatrix. Assigning the value already stored does nothing.
                if (_basePoint != value)
                {
                    TryModify(KmJoint3dUpdateFlags.Parameters);
                    _basePoint = value;
                    InvalidateMatrix();
                }
            }
        }

        public double RotationAngle
        {
            // The public angle goes through Util.RtoA and Util.AtoR, while the stored value stays
            // in radians.
            get { return Util.RtoA(RotationAngleInRadians); }
            set { RotationAngleInRadians = Util.AtoR(value); }
        }

        public double RotationAngleInRadians
        {
            get { return _rotationAngle; }
            set
            {
                // The value is wrapped before it is compared, so setting 3π while π is stored
                // counts as no change (3π % 2π = π).
                double angle = ArrangeAngle(value);
                if (_rotationAngle != angle)
                {
                    TryModify(KmJoint3dUpdateFlags.Parameters);
                    _rotationAngle = angle;
                    InvalidateMatrix();
                }
            }
        }

        public double XTranslation
        {
            get { return _translation.X; }
            set
            {
                // The comparison is exact, so any floating-point difference counts as a change.
                if (_translation.X != value)
                {
                    TryModify(KmJoint3dUpdateFlags.Parameters);
                    _translation.X = value;
                    InvalidateMatrix();
                }
            }
        }

        public double YTranslation
        {
            get { return _translation.Y; }
            set
            {
                if (_translation.Y != value)
                {
                    TryModify(KmJoint3dUpdateFlags.Parameters);
                    _translation.Y = value;
                    InvalidateMatrix();
                }
            }
        }

        public double ZTranslation
        {
            get { return _translation.Z; }
            set
            {
                if (_translation.Z != value)
                {
                    TryModify(KmJoint3dUpdateFlags.Parameters);
                    _translation.Z = value;
                    InvalidateMatrix();
                }
            }
        }

        /// <summary>
        /// The X, Y and Z rotation pairs repeat the RotationAngle pattern: a converted public view
        /// over wrapped radian storage.
        /// </summary>
        public double XRotation
        {
            get { return Util.RtoA(XRotationInRadians); }
            set { XRotationInRadians = Util.AtoR(value); }
        }

        public double XRotationInRadians
        {
            get { return _rotation.X; }
            set
            {
                double angle = ArrangeAngle(value);
                if (_rotation.X != angle)
                {
                    TryModify(KmJoint3dUpdateFlags.Parameters);
                    _rotation.X = angle;
                    InvalidateMatrix();
                }
            }
        }

        public double YRotation
        {
            get { return Util.RtoA(YRotationInRadians); }
            set { YRotationInRadians = Util.AtoR(value); }
        }

        public double YRotationInRadians
        {
            get { return _rotation.Y; }
            set
            {
                double angle = ArrangeAngle(value);
                if (_rotation.Y != angle)
                {
                    TryModify(KmJoint3dUpdateFlags.Parameters);
                    _rotation.Y = angle;
                    InvalidateMatrix();
                }
            }
        }

        public double ZRotation
        {
            get { return Util.RtoA(ZRotationInRadians); }
            set { ZRotationInRadians = Util.AtoR(value); }
        }

        public double ZRotationInRadians
        {
            get { return _rotation.Z; }
            set
            {
                double angle = ArrangeAngle(value);
                if (_rotation.Z != angle)
                {
                    TryModify(KmJoint3dUpdateFlags.Parameters);
                    _rotation.Z = angle;
                    InvalidateMatrix();
                }
            }
        }

        public Matrix3d Matrix
        {
            get
            {
                // Lazy rebuild: only the first read after a change runs CalculateMatrix.
                if (!_bTfmIsValid)
                    CalculateMatrix();
                return _tfm;
            }
        }

		
		// public helpers
		
		public string GetRelation(int index)
        {
            // A missing array or an index outside the slots gives null, the same result as an
            // unset relation.
            if (_relativeTo == null || index < 0 || index >= _relativeTo.Length)
                return null;
            return _relativeTo[index];
        }

        public bool SetRelation(int index, string qualifier)
        {
            // A null array is replaced with two empty slots before the index check.
            if (_relativeTo == null)
                _relativeTo = new string[2];

            // Returns false only for an index outside the slots, and true even when the qualifier
            // was already stored.
            if (index < 0 || index >= _relativeTo.Length)
                return false;

            if (_relativeTo[index] != qualifier)
            {
                TryModify(KmJoint3dUpdateFlags.Parameters);
                // An empty string is stored as null, so GetRelation reports unset and empty
                // relations alike.
                _relativeTo[index] = !string.IsNullOrEmpty(qualifier) ? qualifier : null;
                InvalidateMatrix();
            }

            return true;
        }
		
		#region Private methods

        /// <summary>
        /// Wraps any angle into -π..π. Because % keeps the sign of its input, the remainder lies in
        /// (-2π, 2π), so one shift by 2π is enough. Example: 7π/2 % 2π = 3π/2 &gt; π, giving 3π/2 -
        /// 2π = -π/2; -3π/2 is below -π and becomes π/2. Exactly ±π is left as is.
        /// </summary>
        private static double ArrangeAngle(double angle)
        {
            double fullAngle = 2 * Math.PI;

            var noGradAngle = angle % fullAngle;
            if (noGradAngle < -fullAngle / 2)
            {
                noGradAngle = noGradAngle + fullAngle;
            }
            else if (noGradAngle > fullAngle / 2)
            {
                noGradAngle = noGradAngle - fullAngle;
            }

            return noGradAngle;
        }

        #endregion


        /// <summary>
        /// Only the first invalidation after a valid state notifies the joint; further changes
        /// while the matrix is already stale skip this call.
        /// </summary>
        private void InvalidateMatrix()
        {
            if (_bTfmIsValid)
            {
                TryModify(KmJoint3dUpdateFlags.Parameters);
                _bTfmIsValid = false;
            }
        }

        private void CalculateMatrix()
        {
            // The order Z * Y * X matches the order in which Initialize peels the angles off (Z,
            // then Y, then X), so the two methods stay inverse to each other.
            var rotation =
                Matrix3d.Rotation(ZRotationInRadians, Vector3d.ZAxis, Point3d.Origin) *
                Matrix3d.Rotation(YRotationInRadians, Vector3d.YAxis, Point3d.Origin) *
                Matrix3d.Rotation(XRotationInRadians, Vector3d.XAxis, Point3d.Origin);
            // The translation is combined with the rotation here; Initialize reads the translation
            // straight from the matrix and strips it before it measures any angle.
            var tfm = rotation.PreMultiplyBy(Matrix3d.MakeTranslation(_translation));

            // The joint is notified with no update flags before the new matrix is stored. When the
            // Matrix getter calls this method, _bTfmIsValid is false, so this branch runs.
            if (_tfm != tfm || !_bTfmIsValid)
            {
                TryModify(KmJoint3dUpdateFlags.None);
                _tfm = tfm;
                _bTfmIsValid = true;
            }
        }

        /// <summary>
        /// Builds the reference frame: the ECS of a chosen parent entity, preceded, for profile
        /// relations, by an offset to the chosen base point on the profile. Returns identity when
        /// there is no component or joint.
        /// </summary>
        private Matrix3d GetRelativeTfm()
        {
            var component = Component;
            if (component == null)
                return Matrix3d.Identity;

            KmJoint3dInstance joint = component.Joint;
            if (joint == null)
                return Matrix3d.Identity;

            Matrix3d relativeTfm = Matrix3d.Identity;
            McEntity parent = null;
            // An unset relation passes null to GetComponent, and a null result is treated as no
            // relation.
            IKmJoint3dComponent relativeComponent = joint.ComponentTree.GetComponent(GetRelation(0));
            IKmJoint3dComponent relativeToComponent = joint.ComponentTree.GetComponent(GetRelation(1));
            // Two relations naming different components yield identity; two relations naming the
            // same component behave as one.
            if (relativeComponent != null && relativeToComponent != null && relativeComponent != relativeToComponent)
                return Matrix3d.Identity;

            if (relativeComponent != null || relativeToComponent != null)
            {
                // The first non-null relation is used.
                IKmJoint3dComponent relativeComp = (relativeComponent != null) ? relativeComponent : relativeToComponent;
                KmJoint3dComponentClass componentClass = relativeComp.ComponentClass;
                // Only frame and joint profiles get base-point handling; a component of any other
                // class simply lends its ECS as the parent.
                if (componentClass == KmJoint3dComponentClass.FrameProfile ||
                    componentClass == KmJoint3dComponentClass.JointProfile)
                {
                    KmObjectInstance profile = relativeComp.ObjectId.GetObjectOfType<KmObjectInstance>();
                    if (profile != null)
                    {
                        // ParentBasePoint skips all offsets, so the profile's own ECS is the
                        // frame.
                        if (BasePoint != KmJoint3dComponentTransformationBase.ParentBasePoint)
                        {
                            switch (BasePoint)
                            {
                                // The edge base points add a quarter turn about Y before the end
                                // is chosen below.
                                case KmJoint3dComponentTransformationBase.ProfileClosestEdge:
                                case KmJoint3dComponentTransformationBase.ProfileFarestEdge:
                                case KmJoint3dComponentTransformationBase.ProfileEdgePoint1:
                                case KmJoint3dComponentTransformationBase.ProfileEdgePoint2:
                                    relativeTfm = Matrix3d.Rotation(Math.PI / 2.0, Vector3d.YAxis, Point3d.Origin) * relativeTfm;
                                    break;
                            }

                            // rotateEnd picks which end of the profile is used: false means the
                            // start, true means the end.
                            bool rotateEnd = false;
                            if (BasePoint == KmJoint3dComponentTransformationBase.ProfileEndPoint1 ||
                                BasePoint == KmJoint3dComponentTransformationBase.ProfileEdgePoint1)
                            {
                                rotateEnd = false;
                            }
                            else if (BasePoint == KmJoint3dComponentTransformationBase.ProfileEndPoint2 ||
                                     BasePoint == KmJoint3dComponentTransformationBase.ProfileEdgePoint2)
                            {
                                rotateEnd = true;
                            }
                            else
                            {
                                // Closest and Farest compare the distances from the joint ECS
                                // origin to both profile ends. Example: with the start 10 away and
                                // the end 4 away, ClosestEnd sets rotateEnd and FarestEnd keeps
                                // the start. A tie keeps the start, and any other base point value
                                // also keeps the start.
                                Matrix3d jointTfm;
                                joint.GetECS(out jointTfm);
                                Point3d jointPnt = Point3d.Origin.TransformBy(jointTfm);
                                Point3d start = profile.GetStart();
                                Point3d end = profile.GetEnd();
                                if (BasePoint == KmJoint3dComponentTransformationBase.ProfileClosestEnd ||
                                    BasePoint == KmJoint3dComponentTransformationBase.ProfileClosestEdge)
                                {
                                    if (end.DistanceTo(jointPnt) < start.DistanceTo(jointPnt))
                                        rotateEnd = true;
                                }
                                else if (BasePoint == KmJoint3dComponentTransformationBase.ProfileFarestEnd ||
                                         BasePoint == KmJoint3dComponentTransformationBase.ProfileFarestEdge)
                                {
                                    if (end.DistanceTo(jointPnt) > start.DistanceTo(jointPnt))
                                        rotateEnd = true;
                                }
                            }

                            // For the end, the frame is moved by the end point expressed in the
                            // profile's ECS; for the start, it is turned half a turn about Y
                            // instead.
                            if (rotateEnd)
                            {
                                Matrix3d tfmToJoint;
                                profile.GetECS(out tfmToJoint);
                                Vector3d translation = profile.GetEnd().TransformBy(tfmToJoint.Inverse()) - Point3d.Origin;
                                relativeTfm = Matrix3d.MakeTranslation(translation) * relativeTfm;
                            }
                            else
                            {
                                relativeTfm = Matrix3d.Rotation(Math.PI, Vector3d.YAxis, Point3d.Origin) * relativeTfm;
                            }

                            KmObjectInstance.KmDrawInstData dataPrivate;
                            // The section geometry is built only to read its offsets; the final
                            // shift is m_vFinalAlignOffset minus m_vStdPartOriginOffset.
                            profile.MakeInstance2DGeometry(profile.PresentType, McParametricObject.ViewType.Section,
                                                           profile.SectionType, false, out dataPrivate, null, null);
                            relativeTfm = Matrix3d.MakeTranslation(dataPrivate.m_vFinalAlignOffset - dataPrivate.m_vStdPartOriginOffset) *
                                          relativeTfm;
                        }
                    }
                    // parent is assigned even when profile is null, and in that case it falls back
                    // to the joint below.
                    parent = profile;
                }
                else
                    parent = relativeComp.ObjectId.GetObjectOfType<McEntity>();
            }
            else
            {
                // With no relations, the frame is the component's parent in the tree, or the joint
                // when there is no parent.
                IKmJoint3dComponent componentParent = component.Parent;
                if (componentParent != null)
                    parent = componentParent.ObjectId.GetObjectOfType<McEntity>();
            }

            if (parent == null)
                parent = component.Joint;

            if (parent != null)
            {
                Matrix3d tfm;
                parent.GetECS(out tfm);
                // The parent ECS is applied last (leftmost), so the profile offsets above are
                // expressed in the parent's coordinates.
                relativeTfm = tfm * relativeTfm;
            }
            return relativeTfm;
        }

        /// <summary>
        /// Adds six double properties, all non-container, so their values are read and written
        /// through GetPropertyValue and SetPropertyValue rather than stored in the property.
        /// Returns the number added, or 0 for a null list.
        /// </summary>
        public int GetProperties(List<McDynamicProperty> properties)
        {
            if (properties == null)
                return 0;

            properties.Add(new KmJoint3dDynamicProperty<double>(this, false, TranslationXPropertyName, "X",
                                                                Resources.Strings.Location, 0, null,
                                                                KmJoint3dUpdateFlags.Parameters));
            properties.Add(new KmJoint3dDynamicProperty<double>(this, false, TranslationYPropertyName, "Y",
                                                                Resources.Strings.Location, 0, null,
                                                                KmJoint3dUpdateFlags.Parameters));
            properties.Add(new KmJoint3dDynamicProperty<double>(this, false, TranslationZPropertyName, "Z",
                                                                Resources.Strings.Location, 0, null,
                                                                KmJoint3dUpdateFlags.Parameters));
            properties.Add(new KmJoint3dDynamicProperty<double>(this, false, RotationXPropertyName,
                                                                Resources.Strings.XRotation, Resources.Strings.Location,
                                                                0, null, KmJoint3dUpdateFlags.Parameters));
            properties.Add(new KmJoint3dDynamicProperty<double>(this, false, RotationYPropertyName,
                                                                Resources.Strings.YRotation, Resources.Strings.Location,
                                                                0, null, KmJoint3dUpdateFlags.Parameters));
            properties.Add(new KmJoint3dDynamicProperty<double>(this, false, RotationZPropertyName,
                                                                Resources.Strings.ZRotation, Resources.Strings.Location,
                                                                0, null, KmJoint3dUpdateFlags.Parameters));

            return 6;
        }

        public bool GetPropertyValue(string propertyName, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case TranslationXPropertyName:
                    // Rotations are returned through the converted XRotation, YRotation and
                    // ZRotation properties, not in radians.
                    value = XTranslation;
                    return true;
                case TranslationYPropertyName:
                    value = YTranslation;
                    return true;
                case TranslationZPropertyName:
                    value = ZTranslation;
                    return true;
                case RotationXPropertyName:
                    value = XRotation;
                    return true;
                case RotationYPropertyName:
                    value = YRotation;
                    return true;
                case RotationZPropertyName:
                    value = ZRotation;
                    return true;
            }
            return false;
        }

        public bool SetPropertyValue(string propertyName, object value)
        {
            double dVal;
            // T is inferred as double: a string is parsed, and other values go through
            // Convert.ChangeType. A failed conversion returns false before the name is checked,
            // and an unknown name also returns false.
            if (!KmJoint3dDynamicProperty.ConvertValue(value, out dVal))
                return false;

            switch (propertyName)
            {
                case TranslationXPropertyName:
                    XTranslation = dVal;
                    break;
                case TranslationYPropertyName:
                    YTranslation = dVal;
                    break;
                case TranslationZPropertyName:
                    ZTranslation = dVal;
                    break;
                case RotationXPropertyName:
                    // The converted setter is used, so incoming rotations are in the same unit
                    // that GetPropertyValue returns.
                    XRotation = dVal;
                    break;
                case RotationYPropertyName:
                    YRotation = dVal;
                    break;
                case RotationZPropertyName:
                    ZRotation = dVal;
                    break;
                default:
                    return false;
            }
            return true;
        }

        public void TryModify(KmJoint3dUpdateFlags updateFlags)
        {
            // Without a component or a joint, nothing is notified and no error is raised.
            Component?.Joint?.TryModify(updateFlags);
        }

		
		#region IMcStreamSerializable implementation

        public bool SupportMcStreamSerialization()
        {
            return true;
        }

        public hresult write(McStream stream)
        {
            if (stream == null)
                return hresult.e_InvalidArg;

            // The field order here must match read(); the block is written as version 1.0.
            stream.WriteVersionBlockStart(1, 0);
            stream.PutStringArr(_relativeTo);
            stream.PutEnumerable(_basePoint);
            stream.PutDouble(_rotationAngle);
            stream.PutVector(_translation);
            stream.PutVector(_rotation);
            // Goes through the Matrix getter, so a stale cache is rebuilt before it is written.
            stream.PutMatrix(Matrix);
            stream.WriteVersionBlockEnd();

            return hresult.s_Ok;
        }

        public hresult read(McStream stream)
        {
            if (stream == null)
                return hresult.e_InvalidArg;

            bool res = stream.ReadVersionBlockStart(out short mainVer, out short buVer);
            if (!res)
                return hresult.e_Fail;
            // Any main version other than 1 is rejected; the second version number is read but not
            // checked.
            if (mainVer != 1)
                return hresult.e_Fail;

            // Defaults are set first. If a later read fails, the fields read before it keep the
            // stream values and the rest keep these defaults.
            _relativeTo = new string[2];
            _basePoint = KmJoint3dComponentTransformationBase.ParentBasePoint;
            _rotationAngle = 0;
            _translation = Vector3d.Identity;
            _rotation = Vector3d.Identity;
            _tfm = Matrix3d.Identity;

            if (!stream.GetStringArr(out _relativeTo))
                return hresult.e_Fail;
            if (!stream.GetEnumerable(out _basePoint))
                return hresult.e_Fail;
            if (!stream.GetDouble(out _rotationAngle))
                return hresult.e_Fail;
            if (!stream.GetVector(ref _translation))
                return hresult.e_Fail;
            if (!stream.GetVector(ref _rotation))
                return hresult.e_Fail;
            if (!stream.GetMatrix(ref _tfm))
                return hresult.e_Fail;

            // The stored matrix is marked valid as read, without being recomputed from the angles.
            _bTfmIsValid = true;
            if (!stream.ReadVersionBlockEnd())
                return hresult.e_Fail;

            return hresult.s_Ok;
        }

        #endregion
    }
}
