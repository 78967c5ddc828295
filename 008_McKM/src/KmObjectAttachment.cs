/*
 * Stores how an owner entity is placed relative to a base KmObjectInstance, and for axis
 * intersection a second one, and turns those settings into a transform. Plain fields hold the ids,
 * attachment type, end flag, alignments and owner bounds. Offsets and rotations live in expression
 * containers created on first access; their ValueChanged handlers raise ParametersChanged, as
 * every setter does. GetTfm combines GetAlignmentMatrix, GetRotationMatrix and
 * GetAttachmentMatrix, while GetProperties, GetProperty and SetPropertyValue expose the same
 * settings as dynamic properties keyed by the name constants. write and read persist them in a
 * versioned stream, OnMcDeserialization reads an older named-value format, and static selection
 * and camera handlers draw the attachment axes of one selected object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Interop;
using Pelvira.AplicationServices;
using System.Drawing;
using Pelvira.Graphics;
using System.Windows.Forms;
using System.Reflection;
using System.Data;

namespace McKM
{
    /// <summary>
    /// <para>Класс KmObjectAttachment позволяет привязать один объект KM к другому.</para>
    /// </summary>
    public class KmObjectAttachment : IMcStreamSerializable, IMcSerializable
    {
        /// <summary>
        /// Names of the dynamic properties. GetProperty and SetPropertyValue compare the incoming
        /// name against these, and GetProperties asks for them in its own fixed order.
        /// </summary>
        public const string AttachmentTypePropertyName = "kmobAttachmentType";
        public const string RotationAngleExpressionPropertyName = "kmobRotationAngleExpr";
        public const string XRotationExpressionPropertyName = "kmobXRotationExpr";
        public const string YRotationExpressionPropertyName = "kmobYRotationExpr";
        public const string ZRotationExpressionPropertyName = "kmobZRotationExpr";
        public const string XAlignmentPropertyName = "kmobXAlignment";
        public const string YAlignmentPropertyName = "kmobYAlignment";
        public const string ZAlignmentPropertyName = "kmobZAlignment";
        public const string XOffsetExpressionPropertyName = "kmobXOffsetExpr";
        public const string YOffsetExpressionPropertyName = "kmobYOffsetExpr";
        public const string PlaneOffsetExpressionPropertyName = "kmobPlaneOffsetExpr";

        /// <summary>
        /// Result returned by read and OnMcDeserialization when the stored major version is not the
        /// one each of them accepts.
        /// </summary>
        const hresult UnsupportedVersionResult = unchecked((hresult)(-2147173872));

        /// <summary>
        /// Entity that owns this attachment. It may be null, in which case OwnerId yields a null id
        /// and GetAlignmentMatrix returns identity.
        /// </summary>
        readonly McEntity _owner;
		/// <summary>
		/// Bounds of the owner, used by GetAlignmentMatrix. The setter, read and
		/// OnMcDeserialization all keep a non-null BoundBlock here.
		/// </summary>
		BoundBlock _ownerBounds = new BoundBlock();
		KmObjectAttachmentType _attachmentType = KmObjectAttachmentType.ObjectEnd;
		McObjectId _idAttachTo = McObjectId.Null;
		McObjectId _idSecondary = McObjectId.Null;
		bool _bAttachToEnd = false;
		/// <summary>
		/// The seven expression containers stay null until their property getter creates them.
		/// Invalidate, OnReactor, GetDependsOn and the deserializers test for null, so those paths
		/// never create them. Refresh, Update and write go through the getters and create all
		/// seven.
		/// </summary>
		KmExpressionPropertyContainer _rotationAnglePropertyContainer = null;
		KmObjectAlignment _xAlignment = KmObjectAlignment.Right;
		KmObjectAlignment _yAlignment = KmObjectAlignment.Right;
		KmObjectAlignment _zAlignment = KmObjectAlignment.Right; 
		KmExpressionPropertyContainer _xRotationPropertyContainer = null;
		KmExpressionPropertyContainer _yRotationPropertyContainer = null;
		KmExpressionPropertyContainer _zRotationPropertyContainer = null;
		KmExpressionPropertyContainer _xOffsetPropertyContainer = null;
		KmExpressionPropertyContainer _yOffsetPropertyContainer = null;
		KmExpressionPropertyContainer _planeOffsetPropertyContainer = null;
		/// <summary>
		/// These three are shared by all instances: the id of the single selected object whose
		/// attachment axes are drawn, the transient graphics that draw them, and the handle from
		/// Show, where -1 means nothing is drawn.
		/// </summary>
		static McObjectId CurrentlySelectedAttachedObjectId = McObjectId.Null;
		static McTransientGraphics AdditionalGraphics = null;
		static int AdditionalGraphicsHandle = -1;
		/// <summary>
		/// Runs once, on first use of the type, and subscribes the static highlight handlers to
		/// application-wide selection and camera events. No unsubscription happens in this class.
		/// </summary>
		static KmObjectAttachment()
		{
			GlobalEvents.SelectionChanged += GlobalSelectionChanged;
			GlobalEvents.ViewCameraChanged += GlobalViewCameraChanged;
		}
		/// <summary>
		/// Only code in this assembly can create an attachment, and the owner is fixed for the
		/// attachment's lifetime.
		/// </summary>
		internal KmObjectAttachment(McEntity owner)
		{
			_owner = owner;
			AttachOnPlace = true;
		}
        /// <summary>
        /// <para>Ограничивающий параллелепипед объекта - владельца KmObjectAttachment.</para>
        /// </summary>
        public BoundBlock OwnerBounds
		{
			get { return _ownerBounds; }
			set 
			{ 
				// The change event is raised before the new bounds are stored, so a handler
				// reading OwnerBounds still sees the old value. A null value is replaced with a
				// fresh BoundBlock.
				if (!_ownerBounds.Equals(value)) 
				{ 
					OnParametersChanged();
					_ownerBounds = value != null ? value : new BoundBlock();
				}
			}
		}
        /// <summary>
        /// <para>Свойство, определяющее, должен ли быть использован identity матрица координатной 
        /// системы при присоединении.</para>
        /// </summary>
        /// <para>Значение по умолчанию: true.</para>
		public bool AttachOnPlace { get; set; }
        /// <summary>
        /// <para>Определяет тип присоединения объекта.</para>
        /// </summary>
		public KmObjectAttachmentType AttachmentType
		{
			get { return _attachmentType; }
			set
			{
				// As in the other plain setters, the event fires only when the value really
				// differs, and it fires before the field changes.
				if (_attachmentType != value)
				{
					OnParametersChanged();
					_attachmentType = value;
				}
			}
		}
        /// <summary>
        /// <para>Идентификатор базового объекта.</para>
        /// </summary>
		public McObjectId IdAttachTo
		{
			get { return _idAttachTo; }
			set 
			{ 
				// Only ids of KmObjectInstance objects are accepted. A null id is also accepted,
				// so the setter can clear the base object.
				if (_idAttachTo != value && (value.IsNull || value.IdentifiesObjectOfTypeID(KmObjectInstance.TypeID))) 
				{ 
					// Clearing the id raises no event; only a new non-null id does. That id also
					// gets the owner id added as a reactor. Any id of another type is dropped
					// without notice.
					if (!value.IsNull)
					{
						OnParametersChanged();
					}
					_idAttachTo = value;
					if (!_idAttachTo.IsNull)
					{
						_idAttachTo.AddReactor(OwnerId, true);
					}
				} 
			}
		}
        /// <summary>
        /// <para>Идентификатор второго базового объекта (если есть).</para>
        /// </summary>
		public McObjectId IdSecondary
		{
			get { return _idSecondary; }
			set 
			{ 
				// Same rules as IdAttachTo. Only a null id or a KmObjectInstance id is taken, and
				// only a non-null one raises the event and adds the owner id as a reactor.
				if (_idSecondary != value && (value.IsNull || value.IdentifiesObjectOfTypeID(KmObjectInstance.TypeID))) 
				{ 
					if (!value.IsNull)
					{
						OnParametersChanged();
					}
					_idSecondary = value;
					if (!_idSecondary.IsNull)
					{
						_idSecondary.AddReactor(OwnerId, true);
					}
				} 
			}
		}
        /// <summary>
        /// <para>Отображает из какой оконечности базового профиля происходит присоединение.</para>
        /// </summary>
		public bool AttachToEnd
		{
			get { return _bAttachToEnd; }
			set 
			{ 
				if (_bAttachToEnd != value) 
				{ 
					OnParametersChanged();
					_bAttachToEnd = value;
				} 
			}
		}
		/// <summary>
		/// Created on first access. Its ValueChanged handler forwards every change to
		/// OnParametersChanged, so offset edits signal a placement change just like the plain
		/// setters do.
		/// </summary>
		internal KmExpressionPropertyContainer XOffsetPropertyContainer
		{
			get
			{
				if (_xOffsetPropertyContainer == null)
				{
					_xOffsetPropertyContainer = new KmExpressionPropertyContainer(this);
					_xOffsetPropertyContainer.ValueChanged += (s, e) => 
					{ 
						OnParametersChanged();
					};
				}
				return _xOffsetPropertyContainer;
			}
		}
        /// <summary>
        /// <para>Свойство XOffset хранит смещение объекта, вместе с которым загружен
        /// обобщённый плагин, вдоль оси X.</para>
        /// </summary>
        public double XOffset
        {
            get { return XOffsetPropertyContainer.RealValue; }
            // Offsets are stored as given with no range limit, unlike the rotation setters, which
            // fold the value with ArrangeAngle first.
            set { XOffsetPropertyContainer.SetValue(value, KmProjAdapter.IsSyncPropsNow); }
        }
        internal KmExpressionPropertyContainer YOffsetPropertyContainer
        {
            get
            {
                if (_yOffsetPropertyContainer == null)
                {
                    _yOffsetPropertyContainer = new KmExpressionPropertyContainer(this);
                    _yOffsetPropertyContainer.ValueChanged += (s, e) =>
                    {
                        OnParametersChanged();
                    };
                }
                return _yOffsetPropertyContainer;
            }
        }
        /// <summary>
        /// <para>Свойство YOffset хранит смещение объекта, вместе с которым загружен
        /// обобщённый плагин, вдоль оси Y.</para>
        /// </summary>
        public double YOffset
        {
            get { return YOffsetPropertyContainer.RealValue; }
            set { YOffsetPropertyContainer.SetValue(value, KmProjAdapter.IsSyncPropsNow); }
        }
        internal KmExpressionPropertyContainer PlaneOffsetPropertyContainer
        {
            get
            {
                if (_planeOffsetPropertyContainer == null)
                {
                    _planeOffsetPropertyContainer = new KmExpressionPropertyContainer(this);
                    _planeOffsetPropertyContainer.ValueChanged += (s, e) =>
                    {
                        // The plane offset affects placement for every attachment type in
                        // GetAttachmentMatrix. This handler raises the change event for end,
                        // side and axis-intersection attachment.
                        if (AttachmentType == KmObjectAttachmentType.ObjectEnd || AttachmentType == KmObjectAttachmentType.ObjectSide || AttachmentType == KmObjectAttachmentType.AxesIntersection)
                        {
                            OnParametersChanged();
                        }
                    };
                }
                return _planeOffsetPropertyContainer;
            }
        }
        /// <summary>
        /// <para>Свойство PlaneOffse хранит смещение объекта, вместе с которым загружен
        /// обобщённый плагин, вдоль оси PlaneOffse.</para>
        /// </summary>
        public double PlaneOffset
        {
            get { return PlaneOffsetPropertyContainer.RealValue; }
            set { PlaneOffsetPropertyContainer.SetValue(value, KmProjAdapter.IsSyncPropsNow); }
        }
		internal KmExpressionPropertyContainer RotationAnglePropertyContainer
		{
			get
			{
				if (_rotationAnglePropertyContainer == null)
				{
					_rotationAnglePropertyContainer = new KmExpressionPropertyContainer(this);
					// Unlike the plane offset, every change of this angle raises the event
					// regardless of attachment type. GetProperty, however, exposes it only for
					// side and axis-intersection attachment.
					_rotationAnglePropertyContainer.ValueChanged += (s, e) => { OnParametersChanged(); };
				}
				return _rotationAnglePropertyContainer;
			}
		}
        /// <summary>
        /// <para>Свойство RotationAngle хранит угол поворота объекта, вместе с которым
        /// загружен обобщённый плагин, относительно вертикальной оси.</para>
        /// </summary>
        public double RotationAngle
        {
            get { return RotationAnglePropertyContainer.RealValue; }
            // ArrangeAngle folds the degrees into -180..180 before storing, so 370 is stored as 10
            // and -190 as 170.
            set { RotationAnglePropertyContainer.SetValue(ArrangeAngle(value), KmProjAdapter.IsSyncPropsNow); }
        }
		/// <summary>
		/// Radian view over the stored degrees. Setting 3π/2 converts to 270 degrees, which
		/// RotationAngle then stores as -90.
		/// </summary>
		public double RotationAngleInRadians
		{
			get { return DegreesToRadians(RotationAngle); }
			set { RotationAngle = RadiansToDegrees(value); }
		}
		/// <summary>
		/// The three axis-rotation containers follow the same lazy pattern and raise the event on
		/// every value change. GetRotationMatrix reads them through the radian properties.
		/// </summary>
		internal KmExpressionPropertyContainer XRotationPropertyContainer
		{
			get
			{
				if(_xRotationPropertyContainer == null)
				{
					_xRotationPropertyContainer = new KmExpressionPropertyContainer(this);
					_xRotationPropertyContainer.ValueChanged += (s, e) => { OnParametersChanged(); };
				}
				return _xRotationPropertyContainer;
			}
		}
        /// <summary>
        /// <para>Свойство XRotation хранит угол поворота объекта, вместе с которым
        /// загружен обобщённый плагин, относительно оси X.</para>
        /// </summary>
        public double XRotation
        {
            get { return XRotationPropertyContainer.RealValue; }
            set { XRotationPropertyContainer.SetValue(ArrangeAngle(value), KmProjAdapter.IsSyncPropsNow); }
        }
		public double XRotationInRadians
		{
			get { return DegreesToRadians(XRotation); }
			set { XRotation = RadiansToDegrees(value); }
		}
		internal KmExpressionPropertyContainer YRotationPropertyContainer
		{
			get
			{
				if(_yRotationPropertyContainer == null)
				{
					_yRotationPropertyContainer = new KmExpressionPropertyContainer(this);
					_yRotationPropertyContainer.ValueChanged += (s, e) => { OnParametersChanged(); };
				}
				return _yRotationPropertyContainer;
			}
		}
        /// <summary>
        /// <para>Свойство YRotation хранит угол поворота объекта, вместе с которым 
        /// загружен обобщённый плагин, относительно оси Y.</para>
        /// </summary>
        public double YRotation
        {
            get { return YRotationPropertyContainer.RealValue; }
            set { YRotationPropertyContainer.SetValue(ArrangeAngle(value), KmProjAdapter.IsSyncPropsNow); }
        }
		public double YRotationInRadians
		{
			get { return DegreesToRadians(YRotation); }
			set { YRotation = RadiansToDegrees(value); }
		}
		internal KmExpressionPropertyContainer ZRotationPropertyContainer
		{
			get
			{
				if(_zRotationPropertyContainer == null)
				{
					_zRotationPropertyContainer = new KmExpressionPropertyContainer(this);
					_zRotationPropertyContainer.ValueChanged += (s, e) => { OnParametersChanged(); };
				}
				return _zRotationPropertyContainer;
			}
		}
        /// <summary>
        /// <para>Свойство ZRotation хранит угол поворота объекта, вместе с которым
        /// загружен обобщённый плагин, относительно оси Z.</para>
        /// </summary>
        public double ZRotation
        {
            get { return ZRotationPropertyContainer.RealValue; }
            set { ZRotationPropertyContainer.SetValue(ArrangeAngle(value), KmProjAdapter.IsSyncPropsNow); }
        }
		public double ZRotationInRadians
		{
			get { return DegreesToRadians(ZRotation); }
			set { ZRotation = RadiansToDegrees(value); }
		}
        /// <summary>
        /// <para>Тип выравнивания. Определяет расположение осей Xo Yo Zo объекта в 
        /// центре габаритного параллелепипеда, или выравнивание к левому, к правому краю.</para>
        /// </summary>
        public KmObjectAlignment XAlignment
		{
			get { return _xAlignment; }
			set 
			{
				// The alignment picks which face of OwnerBounds GetAlignmentMatrix moves to the
				// origin on this axis. The field starts as Right, but read and OnMcDeserialization
				// reset it to Left before loading.
				if (_xAlignment != value) 
				{ 
					OnParametersChanged();
					_xAlignment = value;
				}
			}
		}
        /// <summary>
        /// <para>Тип выравнивания. Определяет расположение осей Xo Yo Zo объекта в 
        /// центре габаритного параллелепипеда, или выравнивание к левому, к правому краю.</para>
        /// </summary>
        public KmObjectAlignment YAlignment
		{
			get { return _yAlignment; }
			set 
			{
				if (_yAlignment != value) 
				{ 
					OnParametersChanged();
					_yAlignment = value;
				}
			}
		}
        /// <summary>
        /// <para>Тип выравнивания. Определяет расположение осей Xo Yo Zo объекта в 
        /// центре габаритного параллелепипеда, или выравнивание к левому, к правому краю.</para>
        /// </summary>
        public KmObjectAlignment ZAlignment
		{
			get { return _zAlignment; }
			set 
			{
				if (_zAlignment != value) 
				{ 
					OnParametersChanged();
					_zAlignment = value;
				}
			}
		}
		/// <summary>
		/// Id handed to the AddReactor calls; a null owner gives a null id.
		/// </summary>
		McObjectId OwnerId
		{
			get
			{
				if (_owner == null)
				{
					return McObjectId.Null;
				}
				else
				{
					return _owner.ID;
				}
			}
		}
        /// <summary>
        /// <para>Событие <see cref="ParametersChanged"/> возникает, когда состояние 
        /// KmObjectAttachment изменяется. Например, изменяется состояние  AttachToEnd.</para>
        /// </summary>
		public event EventHandler ParametersChanged;
		/// <summary>
		/// Raises ParametersChanged with empty arguments, but only when at least one handler is
		/// attached.
		/// </summary>
		protected void RaiseParametersChangedEvent()
		{
			if (ParametersChanged != null)
			{
				ParametersChanged(this, EventArgs.Empty);
			}
		}
        /// <summary>
        /// <para>Метод OnParametersChanged вызывается автоматически, когда состояние 
        /// KmObjectAttachment изменяется, например изменяется состояние AttachToEnd.</para>
        /// </summary>
		protected virtual void OnParametersChanged()
		{
			// Derived classes can override this to act before or instead of raising the event.
			// Setters in this class call it before they store the new value.
			RaiseParametersChangedEvent();
		}
        /// <summary>
        /// <para>Статическая функция GetFromObject возвращает указатель 
        /// KmObjectAttachment объекта attachmentOwner.</para>
        /// </summary>
        /// <param name="attachmentOwner">attachmentOwner - объект, для которого запрашивается 
        /// KmObjectAttachment.</param>
        /// <returns>Возвращает указатель KmObjectAttachment на объект attachmentOwner или null, если 
        /// attachmentOwner не имеет присоединения.</returns>
        public static KmObjectAttachment GetFromObject(object attachmentOwner)
		{
			// A null owner returns null without touching reflection.
			if (attachmentOwner == null)
			{
				return null;
			}
			try
			{
				// Looks up a public instance property named KmObjectAttachment whose type is
				// KmObjectAttachment. Any owner type that exposes such a property works, without
				// needing a shared interface.
				PropertyInfo pi = attachmentOwner.GetType().GetProperty("KmObjectAttachment", typeof(KmObjectAttachment));
				if (pi != null)
				{
					// Any exception from the lookup or the getter is swallowed by the catch below
					// and becomes null, the same result as for an owner without the property.
					return pi.GetValue(attachmentOwner, BindingFlags.GetProperty, null, null, null) as KmObjectAttachment;
				}
				return null;
			}
			catch {
				return null;
			}
		}
        /// <summary>
        /// <para>Статическая функция GetFromObjectId возвращает указатель 
        /// KmObjectAttachment объекта attachmentOwnerId.</para>
        /// </summary>
        /// <param name="attachmentOwnerId">attachmentOwnerId - идентификатор (<see cref="McObjectId"/>) 
        /// объекта, для которого запрашивается KmObjectAttachment.</param>
        /// <returns>Возвращает указатель KmObjectAttachment на объект attachmentOwnerId или null, если 
        /// attachmentOwnerId не имеет присоединения.</returns>
        public static KmObjectAttachment GetFromObjectId(McObjectId attachmentOwnerId)
		{
			// Resolves the id to its object first. Whatever GetObject returns, including null,
			// then goes through GetFromObject.
			return GetFromObject(attachmentOwnerId.GetObject());
		}
		private static double ArrangeAngle(double angle)
		{
			// The C# remainder keeps the sign of the dividend, so angle % 360 lies in (-360, 360).
			// One correction then folds it into [-180, 180]. For example, 540 gives 180, which
			// stays; -540 gives -180, which stays; and 725 gives 5.
			double res = angle % 360;
			if (res < -180)
			{
				res += 360;
			}
			else if (res > 180)
			{
				res -= 360;
			}
			return res;
		}
		/// <summary>
		/// Plain conversions used by the radian properties: 90 degrees gives π/2, and π radians
		/// gives 180 degrees.
		/// </summary>
		private static double DegreesToRadians(double degrees)
		{
			return Math.PI * (degrees / 180);
		}
		private static double RadiansToDegrees(double radians)
		{
			return 180 * (radians / Math.PI);
		}
        /// <summary>
        /// <para>Метод Attach позволяет задать виртуальное присоединение объекта к профилю(плите).</para>
        /// </summary>
        /// <returns>Возвращает true, если присоединение выполнено успешно.</returns>
		public bool Attach()
		{
			// Interactive attachment. For axis intersection it asks for whichever of the two
			// profiles is still missing; otherwise it asks for a point on one profile and derives
			// the end from it. A prompt that ends with a non-normal result returns false before
			// any setting is changed.
			using (var g = new Pelvira.DatabaseServices.InputJig())
			{
				g.For3d = true; // методы 3D просмотра (нужны для подсветки и подскоков к плоскостям грани, например)
				InputResult firstProfile, secondProfile;
				if (AttachmentType == KmObjectAttachmentType.AxesIntersection)
				{
					// An id that is already set is reused, so calling Attach again only prompts
					// for the missing profile.
					McObjectId fisrtProfileId = IdAttachTo;
					if (fisrtProfileId.IsNull)
					{
						// The prompt repeats until the picked object is a KmObjectInstance;
						// cancelling returns false.
						do
						{
							firstProfile = g.SelectObject(Resources.Strings.PlateSpecifyFirstProfile_Prompt);
							if (firstProfile.Result != InputResult.ResultCode.Normal)
								return false;
                            fisrtProfileId = firstProfile.ObjectId;
						}
						while (!fisrtProfileId.IdentifiesObjectOfTypeID(KmObjectInstance.TypeID));
					}
					McObjectId secondProfileId = IdSecondary;
					if (secondProfileId.IsNull)
					{
						// The second pick is rejected and the prompt repeated when it is the first
						// profile again or is not a KmObjectInstance.
						do
						{
							secondProfile = g.SelectObject(Resources.Strings.PlateSpecifySecondProfile_Prompt);
							if (secondProfile.Result != InputResult.ResultCode.Normal)
								return false;
                            secondProfileId = secondProfile.ObjectId;
                        }
						while(secondProfileId == fisrtProfileId || !secondProfileId.IdentifiesObjectOfTypeID(KmObjectInstance.TypeID));
					}
					// Both ids are assigned through the setters, which raise the change event and
					// add reactors.
					IdAttachTo = fisrtProfileId;
					IdSecondary = secondProfileId;
				}
				else
				{
					// During the pick, only points snapped onto a KmObjectInstance are accepted.
					g.MouseMove = (s, e) =>
					{
						e.Accept = e.SnapedObjectId.IdentifiesObjectOfTypeID(KmObjectInstance.TypeID);
					};
					InputResult profileEnd = g.GetEntity(Resources.Strings.PlateSpecifyProfileEnd_Prompt, 8388355u);
					if (profileEnd.Result != InputResult.ResultCode.Normal)
						return false;
                    // The snapped object defines the profile; if it cannot be read as a
                    // KmObjectInstance, the method returns false.
                    McObjectId profileEndId = profileEnd.SnapedObjectId;
                    KmObjectInstance profileEndObj = profileEndId.GetObjectOfType <KmObjectInstance>();
					if (profileEndObj == null)
						return false;
                    Point3d point = profileEnd.Point;
                    Point3d profileEndStart = profileEndObj.GetStart();
					Point3d profileEndEnd = profileEndObj.GetEnd();
					// The end nearer the picked point wins. A point 9 units from the start and 1
					// unit from the end sets AttachToEnd to true, and equal distances keep the
					// start.
					double profileEndStartLength = point.DistanceTo(profileEndStart);
					double profileEndEndLength = point.DistanceTo(profileEndEnd);
					IdAttachTo = profileEndId;
					AttachToEnd = profileEndEndLength < profileEndStartLength;
				}
			}
			return true;
		}
		/// <summary>
		/// Non-interactive form of the end and side selection. It sets IdAttachTo and AttachToEnd
		/// from the given point, as the prompt branch does, but leaves AttachmentType and
		/// IdSecondary as they are. It returns false only when profileId is not a KmObjectInstance.
		/// </summary>
		public bool Attach(McObjectId profileId, Point3d ptOrigin)
		{
			KmObjectInstance profileEndObj = profileId.GetObjectOfType<KmObjectInstance>();
			if (profileEndObj == null)
				return false;
			Point3d profileEndStart = profileEndObj.GetStart();
			Point3d profileEndEnd = profileEndObj.GetEnd();
			double profileEndStartLength = ptOrigin.DistanceTo(profileEndStart);
			double profileEndEndLength = ptOrigin.DistanceTo(profileEndEnd);
			IdAttachTo = profileId;
			AttachToEnd = profileEndEndLength < profileEndStartLength;
			return true;
		}
        /// <summary>
        /// <para>Метод GetAlignmentMatrix формирует матрицу преобразования. Для зеркалирования.</para>
        /// </summary>
        /// <returns>Cформированная матрица.</returns>
        public virtual Matrix3d GetAlignmentMatrix()
		{
			// Without an owner, the result is identity even if OwnerBounds was set.
			if (_owner == null)
				return Matrix3d.Identity;
            // Builds a translation that moves the chosen face or the centre of OwnerBounds to the
            // origin, separately on each axis. With X bounds from 2 to 10, Right translates by -2,
            // Center by -6, and Left by -10.
            BoundBlock bounds = OwnerBounds;
            Point3d min = bounds.MinPoint;
            Point3d center = bounds.Center;
            Point3d max = bounds.MaxPoint;
			// This default covers Left and any value other than Center and Right; the switch
			// overrides it only for those two.
			double xOffset = -max.X;
			switch (XAlignment)
			{
			case KmObjectAlignment.Center: xOffset = -center.X; break;
			case KmObjectAlignment.Right: xOffset = -min.X; break;
			}
			double yOffset = -max.Y;
			switch (YAlignment)
			{
			case KmObjectAlignment.Center: yOffset = -center.Y; break;
			case KmObjectAlignment.Right: yOffset = -min.Y; break;
			}
			double zOffset = -max.Z;
			switch (ZAlignment)
			{
			case KmObjectAlignment.Center: zOffset = -center.Z; break;
			case KmObjectAlignment.Right: zOffset = -min.Z; break;
			}
			return Matrix3d.MakeTranslation(xOffset, yOffset, zOffset);
		}
        /// <summary>
        /// <para>Метод GetAttachmentMatrix формирует матрицу преобразования. Для выполнения базового присоединения.</para>
        /// </summary>
        /// <returns>Cформированная матрица.</returns>
        public virtual Matrix3d GetAttachmentMatrix()
		{
			// Without a resolvable base profile, the identity matrix is returned unchanged.
			Matrix3d matrix = Matrix3d.Identity;
			KmObjectInstance profile = IdAttachTo.GetObjectOfType<KmObjectInstance>();
			if (profile != null)
			{
				bool bAttachToEnd = AttachToEnd;
				// A missing solid body or missing bounds also yields identity, returned here
				// before the profile ECS is applied.
				SolidBody body = profile.GetSolidBody(true);
				if (body == null)
					return Matrix3d.Identity;
				BoundBlock bounds = body.Bounds;
				if (bounds == null)
					return Matrix3d.Identity;
				// boundMin and boundMax lie on the vertical line through the centre of the body
				// bounds. boundMin sits at the bottom Z, and boundMax at the bottom Z plus the
				// diagonal's Z. For example, a base Z of 0 and a diagonal Z of 3000 give 0 and
				// 3000.
				Point3d boundCenter = bounds.Center;
				Point3d boundMin = new Point3d(boundCenter.X, boundCenter.Y, bounds.BasePoint.Z);
				double centerX = boundCenter.X, centerY = boundCenter.Y, minZ = bounds.BasePoint.Z;
				Vector3d profileBoundsDiagonal = bounds.Diagonal;
				Point3d boundMax = new Point3d(centerX, centerY, minZ + profileBoundsDiagonal.Z);
				switch (AttachmentType)
				{
				case KmObjectAttachmentType.ObjectEnd:
					{
						// Attaching at the start first turns the owner by π about the Y axis; at
						// the end, no such turn is applied.
						if (!bAttachToEnd)
						{
							matrix = matrix.PreMultiplyBy(Matrix3d.Rotation(Math.PI, Vector3d.YAxis, Point3d.Origin));
						}
						// The user angle turns about Z and is negated when attaching at the end.
						matrix = matrix.PreMultiplyBy(Matrix3d.Rotation(RotationAngleInRadians * (bAttachToEnd ? -1 : 1), Vector3d.ZAxis, Point3d.Origin));
						// Offsets along X and along the plane are mirrored at the start, while
						// YOffset is added unchanged. For example, a PlaneOffset of 5 puts the
						// point at bottom Z minus 5 at the start, and at top Z plus 5 at the end.
						Point3d plateMovePoint = bAttachToEnd ? boundMax : boundMin;
						plateMovePoint.X += XOffset * (bAttachToEnd ? 1 : -1);
						plateMovePoint.Y += YOffset;
						plateMovePoint.Z += PlaneOffset * (bAttachToEnd ? 1 : -1);
						matrix = matrix.PreMultiplyBy(Matrix3d.MakeTranslation(plateMovePoint.X, plateMovePoint.Y, plateMovePoint.Z));
						break;
					}
				case KmObjectAttachmentType.ObjectSide:
				case KmObjectAttachmentType.AxesIntersection:
					{
						// The start point follows the stored AttachToEnd, because it is chosen
						// before axis intersection forces the local flag to false. For that type
						// it is then replaced by the crossing or closest point whenever the second
						// beam resolves.
						Point3d plateMovePoint = bAttachToEnd ? boundMax : boundMin;
						double angle = 0;
						if (AttachmentType == KmObjectAttachmentType.AxesIntersection)
						{
							bAttachToEnd = false;
							KmObjectInstance beam2 = IdSecondary.GetObjectOfType<KmObjectInstance>();
							if (beam2 != null)
							{
								// The second beam's endpoints are mapped by the inverse of the
								// profile ECS into the same frame as boundMin and boundMax, so the
								// two struts can be intersected directly.
								Matrix3d wcsInvert = profile.GetEcs3d().Inverse();
								Line3d[] struts = new Line3d[]
											 {
												 new Line3d(boundMin, boundMax),
												 new Line3d(beam2.GetStart().TransformBy(wcsInvert), beam2.GetEnd().TransformBy(wcsInvert))
											 };
								// When the struts meet, the crossing becomes the start point and
								// the direction angle stays 0.
								if (!struts[0].IntersectWith(struts[1], out plateMovePoint))
								{
									// For struts that do not meet, the start point is the closest
									// point on the second beam, and the angle comes from the unit
									// vector between the two closest points. For example, n = (0,
									// -1, 0) gives acos 0 = π/2. That is negated to -π/2 because
									// asin(-1) is negative, and adding π gives π/2, pointing from
									// the profile toward the second beam, opposite to n.
									struts[1].ClosestPointTo(struts[0], out plateMovePoint);
									Point3d otherProfileClPt = Point3d.Origin;
									struts[0].ClosestPointTo(struts[1], out otherProfileClPt);
									Vector3d v = otherProfileClPt - plateMovePoint;
									Vector3d n = v.GetNormal();
									angle = Math.Acos(n.X);
									double alfa = Math.Asin(n.Y);
									if (alfa < 0)
										angle = -angle;
									angle += Math.PI;
								}
							}
						}
						// At the end, the user angle is added; otherwise π minus the angle is
						// added, so a zero angle points along -X relative to the base angle. Axis
						// intersection always takes the second form, because its flag was forced
						// to false.
						angle += bAttachToEnd ? RotationAngleInRadians : (Math.PI - RotationAngleInRadians);
						// r is a horizontal unit direction in the body frame. The line from the
						// start point along r is used to find the face that the owner is placed
						// against.
						Vector3d r = new Vector3d(Math.Cos(angle), Math.Sin(angle), 0);
						Line3d line = new Line3d(plateMovePoint, r);

						// Получаем плоскость плиты, с которой установится силовое замыкание
						Plane3d plane = Plane3d.YZPlane;
						// A planar face qualifies when three conditions hold. The angle between r
						// and its normal must be no larger than the current best angle, and the
						// line must hit the face's plane ahead of the start point. The hit must
						// also be nearer than any earlier one. minAngle starts at π/2 and tightens
						// only together with minDist, and when no face qualifies the YZ plane is
						// kept.
						double minAngle = Math.PI / 2;
						double minDist = Double.PositiveInfinity;
						IList<long> faceIds = body.GetSubentsByMask(EntityGeomType.kPlaneSegment);
						foreach (long ent in faceIds)
						{
							EntityGeometry faceGeometry = body.GetSubentGeometry(ent);
							if (faceGeometry == null)
								continue;
							Plane3d facePlane = faceGeometry.Plane;
							if (facePlane == null)
								continue;
							// Faces whose normal is more than π/2 from r, or further from r than
							// the current best, are skipped before any intersection is tried.
							double curAngle = Math.Abs(r.GetAngleTo(facePlane.Normal));
							if (Util.FLE(curAngle, minAngle))
							{
								Point3d projPoint = Point3d.Origin;
								bool bProj = facePlane.IntersectWith(line, out projPoint);
								if (bProj)
								{
									Vector3d vec = projPoint - plateMovePoint;
									vec = vec.GetNormal();
									if (Util.FLT(vec.GetAngleTo(r), Math.PI / 2))
									{
										double curDist = plateMovePoint.DistanceTo(projPoint);
										if (curDist < minDist)
										{
											minAngle = curAngle;
											minDist = curDist;
											plane = facePlane;
										}
									}
								}
							}
						}
						// The X, Y and plane offsets go unchanged into a single translation,
						// without the start-side mirroring used in the end case.
						matrix = matrix.PreMultiplyBy(Matrix3d.MakeTranslation(XOffset, YOffset, PlaneOffset));
						// h starts as the Z axis, reversed at the end, and after OrthoProjectTo
						// with the face normal and normalising it becomes the new X axis. rotH is
						// normal × hN. When hN is perpendicular to the normal, hN × rotH equals
						// the normal, so X, Y and Z form a right-handed frame.
						Vector3d h = Vector3d.ZAxis * (bAttachToEnd ? -1 : 1);
						h = h.OrthoProjectTo(plane.Normal);
						Vector3d hN = h.GetNormal();
						Vector3d normal = plane.Normal;
						Vector3d rotH = normal.CrossProduct(hN);
						// The start point is projected onto the chosen face plane along its
						// normal, so the owner's origin lands on that plane and its Z axis follows
						// the face normal.
						plateMovePoint = plateMovePoint.Project(plane, plane.Normal);
						matrix = matrix.PreMultiplyBy(Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, plateMovePoint, hN, rotH, normal));
						break;
					}
				default:
					{
						// Any other type, including Undefined, only writes a debug message and
						// returns identity without the ECS.
						McContext.DebugOutputMessage("Тип крепления не может быть KmObjectAttachmentType.Undefined!");
						return Matrix3d.Identity;
					}
				}
				// Everything above is built in the profile's local frame; the profile ECS is
				// applied last to carry the result out of it.
				Matrix3d ecsMatrix = profile.GetEcs3d();
				matrix = matrix.PreMultiplyBy(ecsMatrix);
			}
			return matrix;
		}
        /// <summary>
        /// <para>Метод GetRotationMatrix формирует матрицу преобразования. Для выполнения поворотов.</para>
        /// </summary>
        /// <returns>Cформированная матрица.</returns>
        public virtual Matrix3d GetRotationMatrix()
		{
			// Applies rotations about X, then Z, then Y, each about the origin and pre-multiplied
			// in that call order. Changing the order changes the result whenever two or more of
			// the angles are non-zero.
			Matrix3d matrix = Matrix3d.Rotation(XRotationInRadians, Vector3d.XAxis, Point3d.Origin);
			matrix = matrix.PreMultiplyBy(Matrix3d.Rotation(ZRotationInRadians, Vector3d.ZAxis, Point3d.Origin));
			matrix = matrix.PreMultiplyBy(Matrix3d.Rotation(YRotationInRadians, Vector3d.YAxis, Point3d.Origin));

			return matrix;
		}
        /// <summary>
        /// <para>Функция GetTfm формирует матрицу преобразования.</para>
        /// </summary>
        /// <returns>Возвращает матрицу преобразования, определяемую местоположением эта объекта.</returns>
        public Matrix3d GetTfm()
		{
			// Starts from the alignment matrix, then pre-multiplies the rotation and then the
			// attachment matrix in that call order. ShowCS uses only the attachment part.
			Matrix3d matrix = GetAlignmentMatrix();
			matrix = matrix.PreMultiplyBy(GetRotationMatrix());
			matrix = matrix.PreMultiplyBy(GetAttachmentMatrix());
			return matrix;
		}
		public virtual int GetDependsOn(ref List<McObjectId> dependsOnList)
		{
			// Adds the base ids and each existing container's dependencies to dependsOnList,
			// creating the list only when a base id needs adding. It returns the number of ids it
			// newly added plus the counts the containers return. An id already in the list, such
			// as a secondary equal to the base, is not added or counted again.
			int res = 0;
            // Получение элементов до которых осуществляется присоединение
            for (int i = 0; i < 2; ++i)
			{
				McObjectId profileId = i == 0 ? IdAttachTo : IdSecondary;
				if (!profileId.IsNull)
				{
					if (dependsOnList == null)
					{
						dependsOnList = new List<McObjectId>();
					}
					if (!dependsOnList.Contains(profileId))
					{
						dependsOnList.Add(profileId);
						++res;
					}
				}
			}
			if(_xOffsetPropertyContainer != null)
			{
				res += _xOffsetPropertyContainer.GetDependsOn(ref dependsOnList);
			}
			if(_yOffsetPropertyContainer != null)
			{
				res += _yOffsetPropertyContainer.GetDependsOn(ref dependsOnList);
			}
			if(_planeOffsetPropertyContainer != null)
			{
				res += _planeOffsetPropertyContainer.GetDependsOn(ref dependsOnList);
			}
			if (_rotationAnglePropertyContainer != null)
			{
				res += _rotationAnglePropertyContainer.GetDependsOn(ref dependsOnList);
			}
			if(_xRotationPropertyContainer != null)
			{
				res += _xRotationPropertyContainer.GetDependsOn(ref dependsOnList);
			}
			if(_yRotationPropertyContainer != null)
			{
				res += _yRotationPropertyContainer.GetDependsOn(ref dependsOnList);
			}
			if(_zRotationPropertyContainer != null)
			{
				res += _zRotationPropertyContainer.GetDependsOn(ref dependsOnList);
			}
			return res;
		}
        /// <summary>
        /// <para>Метод GetProperties добавляет динамические свойства в коллекцию (propertyList).</para>
        /// </summary>
        /// <param name="propertyList">propertyList - ICollection, в который добавляются 
        /// динамические свойства.</param>
        /// <returns>Возвращает количество добавленных динамических свойств.</returns>
        public virtual int GetProperties(ICollection<McDynamicProperty> propertyList)
		{
			// A null collection, or an attachment with no base object, yields 0 and adds nothing.
			if (propertyList == null || IdAttachTo.IsNull)
			{
				return 0;
			}
			string[] propertyNames = new string[]
			{
				AttachmentTypePropertyName,
				RotationAngleExpressionPropertyName,
				XRotationExpressionPropertyName,
				YRotationExpressionPropertyName,
				ZRotationExpressionPropertyName,
				XAlignmentPropertyName,
				YAlignmentPropertyName,
				ZAlignmentPropertyName,
				XOffsetExpressionPropertyName,
				YOffsetExpressionPropertyName,
				PlaneOffsetExpressionPropertyName
			};
			int res = 0;
			// Each name goes through GetProperty. The rotation angle returns null for end
			// attachment, so in that case 10 of the 11 properties are added.
			foreach (string s in propertyNames)
			{
				McDynamicProperty mcdp = GetProperty(s);
				if (mcdp != null)
				{
					propertyList.Add(mcdp);
					++res;
				}
			}
			return res;
		}
        /// <summary>
        /// <para>Метод GetProperty возвращает динамическое свойство.</para>
        /// </summary>
        /// <param name="propertyName">propertyName - имя динамического свойства.</param>
        /// <returns>Возвращает обертку динамического свойства в виде класса <see cref="KmProp"/> или 
        /// <see cref="KmExpressionProperty"/>, если свойство толерантного размера.</returns>
        public virtual KmProp GetProperty(string propertyName)
		{
			if (string.IsNullOrEmpty(propertyName) || IdAttachTo.IsNull)
			{
				return null;
			}
			else if (propertyName == AttachmentTypePropertyName)
			{
				// The attachment type offers end and side, plus axis intersection only when a
				// second base object is set. This matches the check in SetPropertyValue.
				var mcdp = new KmProp(_owner, propertyName, Resources.Strings.AttachmentType, KmObject.AttachmentTypeToString(AttachmentType));
				mcdp.SetCategory(Resources.Strings.Location);
				mcdp.SetExAttributes(ExAttributesProperties.ReadOnly);
				mcdp.SetReadOnly(-1);
				List<string> values = new List<string>() {
					KmObject.AttachmentTypeToString(KmObjectAttachmentType.ObjectEnd),
					KmObject.AttachmentTypeToString(KmObjectAttachmentType.ObjectSide) };
				if (!IdSecondary.IsNull)
					values.Add(KmObject.AttachmentTypeToString(KmObjectAttachmentType.AxesIntersection));
				mcdp.SetValues(values);
				return mcdp;
			}
			else if (propertyName == RotationAngleExpressionPropertyName)
			{
				// The rotation angle is offered only for side and axis-intersection attachment;
				// for any other type this branch falls through to the final null.
				if (AttachmentType == KmObjectAttachmentType.ObjectSide || AttachmentType == KmObjectAttachmentType.AxesIntersection)
				{
					var mcdp = new KmExpressionProperty(_owner, propertyName, Resources.Strings.RotationAngle, RotationAnglePropertyContainer);
					mcdp.SetCategory(Resources.Strings.Location);
					mcdp.SetReadOnly(-1);
					return mcdp;
				}
			}
			else if (propertyName == XRotationExpressionPropertyName)
			{
				var mcdp = new KmExpressionProperty(_owner, propertyName, Resources.Strings.XRotation, XRotationPropertyContainer);
				mcdp.SetCategory(Resources.Strings.Location);
				mcdp.SetReadOnly(-1);
				return mcdp;
			}
			else if (propertyName == YRotationExpressionPropertyName)
			{
				var mcdp = new KmExpressionProperty(_owner, propertyName, Resources.Strings.YRotation, YRotationPropertyContainer);
				mcdp.SetCategory(Resources.Strings.Location);
				mcdp.SetReadOnly(-1);
				return mcdp;
			}
			else if (propertyName == ZRotationExpressionPropertyName)
			{
				var mcdp = new KmExpressionProperty(_owner, propertyName, Resources.Strings.ZRotation, ZRotationPropertyContainer);
				mcdp.SetCategory(Resources.Strings.Location);
				mcdp.SetReadOnly(-1);
				return mcdp;
			}
			else if (propertyName == XAlignmentPropertyName)
			{
				// Alignment properties show the current value as text through KmObject and offer
				// Center, Left and Right as choices.
				var mcdp = new KmProp(_owner, propertyName, Resources.Strings.XAlignment, KmObject.KmObjectAlignmentToString(XAlignment));
				mcdp.SetCategory(Resources.Strings.Location);
				mcdp.SetReadOnly(-1);
				mcdp.SetValues(new List<string> {
					KmObject.KmObjectAlignmentToString(KmObjectAlignment.Center),
					KmObject.KmObjectAlignmentToString(KmObjectAlignment.Left),
					KmObject.KmObjectAlignmentToString(KmObjectAlignment.Right)});
				return mcdp;
			}
			else if (propertyName == YAlignmentPropertyName)
			{
				var mcdp = new KmProp(_owner, propertyName, Resources.Strings.YAlignment, KmObject.KmObjectAlignmentToString(YAlignment));
				mcdp.SetCategory(Resources.Strings.Location);
				mcdp.SetReadOnly(-1);
				mcdp.SetValues(new List<string> {
					KmObject.KmObjectAlignmentToString(KmObjectAlignment.Center),
					KmObject.KmObjectAlignmentToString(KmObjectAlignment.Left),
					KmObject.KmObjectAlignmentToString(KmObjectAlignment.Right)});
				return mcdp;
			}
			else if (propertyName == ZAlignmentPropertyName)
			{
				var mcdp = new KmProp(_owner, propertyName, Resources.Strings.ZAlignment, KmObject.KmObjectAlignmentToString(ZAlignment));
				mcdp.SetCategory(Resources.Strings.Location);
				mcdp.SetReadOnly(-1);
				mcdp.SetValues(new List<string> {
					KmObject.KmObjectAlignmentToString(KmObjectAlignment.Center),
					KmObject.KmObjectAlignmentToString(KmObjectAlignment.Left),
					KmObject.KmObjectAlignmentToString(KmObjectAlignment.Right)});
				return mcdp;
			}
			else if (propertyName == XOffsetExpressionPropertyName)
			{
				var mcdp = new KmExpressionProperty(_owner, propertyName, Resources.Strings.XOffset, XOffsetPropertyContainer);
				mcdp.SetCategory(Resources.Strings.Location);
				mcdp.SetReadOnly(-1);
				return mcdp;
			}
			else if (propertyName == YOffsetExpressionPropertyName)
			{
				var mcdp = new KmExpressionProperty(_owner, propertyName, Resources.Strings.YOffset, YOffsetPropertyContainer);
				mcdp.SetCategory(Resources.Strings.Location);
				mcdp.SetReadOnly(-1);
				return mcdp;
			}
			else if (propertyName == PlaneOffsetExpressionPropertyName)
			{
				var mcdp = new KmExpressionProperty(_owner, propertyName, Resources.Strings.PlaneOffset, PlaneOffsetPropertyContainer);
				mcdp.SetCategory(Resources.Strings.Location);
				mcdp.SetReadOnly(-1);
				return mcdp;
			}
			return null;
		}
        /// <summary>
        /// <para>Метод SetPropertyValue устанавливает значение параметру (propertyName) объекта.</para>
        /// </summary>
        /// <param name="propertyName">propertyName - имя свойства, которому надо установить значение.</param>
        /// <param name="value">value - значение, устанавливаемое свойству.</param>
        /// <param name="storedValue">storedValue - в случае успешного вызова метод должен вернуть значение, 
        /// к которому привела попытка установить value свойству propertyName. Т.е. например если тип свойства int,
        /// а value оказался вещественным числом, то storedValue получит целочисленное округленное значение, к
        /// ак приблизительно свойство propertyName может быть.</param>
        /// <returns>Возвращает true, если значение успешно назначено и storedValue заполнен.</returns>
        public virtual bool? SetPropertyValue(string propertyName, object value, ref object storedValue)
		{
			// Return convention: null means the name is not handled here, or there is no base
			// object. false means the value was rejected, and true means it was stored.
			if (string.IsNullOrEmpty(propertyName) || IdAttachTo.IsNull)
			{
				return null;
			}
			if (propertyName == RotationAngleExpressionPropertyName)
			{
				// The rotation angle is accepted only for side and axis-intersection attachment,
				// and only when the value converts to a double. It is folded by ArrangeAngle
				// before it reaches the container, so 200 is stored as -160.
				if (AttachmentType == KmObjectAttachmentType.ObjectSide || AttachmentType == KmObjectAttachmentType.AxesIntersection)
				{
					double angle;
					if (KmUtil.ObjToDouble(value, out angle))
					{
						return RotationAnglePropertyContainer.SetValue(ArrangeAngle(angle), ref storedValue);
					}
				}
				return false;
			}
			if (propertyName == XRotationExpressionPropertyName)
			{
				double angle;
				if (KmUtil.ObjToDouble(value, out angle))
				{
					return XRotationPropertyContainer.SetValue(ArrangeAngle(angle), ref storedValue);
				}
				return false;
			}
			if (propertyName == YRotationExpressionPropertyName)
			{
				double angle;
				if (KmUtil.ObjToDouble(value, out angle))
				{
					return YRotationPropertyContainer.SetValue(ArrangeAngle(angle), ref storedValue);
				}
				return false;
			}
			if (propertyName == ZRotationExpressionPropertyName)
			{
				double angle;
				if (KmUtil.ObjToDouble(value, out angle))
				{
					return ZRotationPropertyContainer.SetValue(ArrangeAngle(angle), ref storedValue);
				}
				return false;
			}
			if (propertyName == XAlignmentPropertyName || propertyName == YAlignmentPropertyName || propertyName == ZAlignmentPropertyName)
			{
				// Alignment values arrive as display text. A non-string value, or text that maps
				// to Undefined, is rejected.
				if (value is string)
				{
					KmObjectAlignment ka = KmObject.StringToKmObjectAlignment((string)value);
					if (ka != KmObjectAlignment.Undefined)
					{
						switch (propertyName)
						{
						case XAlignmentPropertyName: XAlignment = ka; break;
						case YAlignmentPropertyName: YAlignment = ka; break;
						case ZAlignmentPropertyName: ZAlignment = ka; break;
						}
						// storedValue receives the enum value, not the text that was passed in.
						storedValue = ka;
						return true;
					}
				}
				return false;
			}
			if (propertyName == AttachmentTypePropertyName)
			{
				if (value is string)
				{
					KmObjectAttachmentType kat = KmObject.StringToAttachmentType((string)value);
					if (kat != KmObjectAttachmentType.Undefined)
					{
						// Axis intersection needs a second base object; without one, the value is
						// refused.
						if (kat == KmObjectAttachmentType.AxesIntersection)
						{
							if (IdSecondary.IsNull)
								return false;
						}
						// Choosing the current type succeeds without raising the event and without
						// setting storedValue.
						if (AttachmentType == kat)
							return true;
						AttachmentType = kat;
						storedValue = AttachmentType;
						return true;
					}
				}
				return false;
			}
			if (propertyName == XOffsetExpressionPropertyName)
			{
				// Offsets pass the raw value to the container, which converts it itself; no angle
				// folding applies here.
				return XOffsetPropertyContainer.SetValue(value, ref storedValue);
			}
			if (propertyName == YOffsetExpressionPropertyName)
			{
				return YOffsetPropertyContainer.SetValue(value, ref storedValue);
			}
			if (propertyName == PlaneOffsetExpressionPropertyName)
			{
				return PlaneOffsetPropertyContainer.SetValue(value, ref storedValue);
			}
			return null;
		}
        /// <summary>
        /// <para>Метод Invalidate сбрасывает кэш данных, полученных от StdObj.</para>
        /// </summary>
		public virtual void Invalidate()
		{
			// Only containers that already exist are invalidated; none are created here.
			if(_xOffsetPropertyContainer != null) _xOffsetPropertyContainer.Invalidate();
			if(_yOffsetPropertyContainer != null) _yOffsetPropertyContainer.Invalidate();
			if(_planeOffsetPropertyContainer != null) _planeOffsetPropertyContainer.Invalidate();
            if (_rotationAnglePropertyContainer != null) _rotationAnglePropertyContainer.Invalidate();
			if(_xRotationPropertyContainer != null) _xRotationPropertyContainer.Invalidate();
			if(_yRotationPropertyContainer != null) _yRotationPropertyContainer.Invalidate();
			if(_zRotationPropertyContainer != null) _zRotationPropertyContainer.Invalidate();
		}
		public virtual void OnReactor(McDbObject dbObject, bool erased)
		{
			McObjectId objectId = dbObject.ID;
			// A modified base object raises the change event. An erased one is cleared through the
			// setter, and because the new id is null, no event is raised.
			if (objectId == IdAttachTo)
			{
				if(erased)
				{
					// On erase, the setter is called with a null id, which clears the base object.
					IdAttachTo = McObjectId.Null;
				}
				else
				{
					OnParametersChanged();
				}
			}
			// The second base object follows the same rules. Both checks run, so an object that is
			// both base and secondary is handled by each.
			if (objectId == IdSecondary)
			{
				if(erased)
				{
					IdSecondary = McObjectId.Null;
				}
				else
				{
					OnParametersChanged();
				}
			}
			// Each existing container receives the object id, so an expression that depends on
			// that object can drop its cached value.
			if(_xOffsetPropertyContainer != null) _xOffsetPropertyContainer.InvalidateIfDependsOn(objectId);
			if(_yOffsetPropertyContainer != null) _yOffsetPropertyContainer.InvalidateIfDependsOn(objectId);
			if(_planeOffsetPropertyContainer != null) _planeOffsetPropertyContainer.InvalidateIfDependsOn(objectId);
			if(_rotationAnglePropertyContainer != null) 
				_rotationAnglePropertyContainer.InvalidateIfDependsOn(objectId);
			if(_xRotationPropertyContainer != null)
				_xRotationPropertyContainer.InvalidateIfDependsOn(objectId);
			if(_yRotationPropertyContainer != null)
				_yRotationPropertyContainer.InvalidateIfDependsOn(objectId);
			if(_zRotationPropertyContainer != null)
				_zRotationPropertyContainer.InvalidateIfDependsOn(objectId);
		}
        /// <summary>
        /// <para>Метод Refresh выполняет перевычисление вычисляемых значений и выставляет
        /// обратные связи на объекты, от которых зависят вычисляемые значения.</para>
        /// </summary>
        public virtual void Refresh()
		{
			// Re-adds the owner as a reactor on both base objects. This is needed after read and
			// OnMcDeserialization, which assign the ids directly without the setters.
			if (!IdAttachTo.IsNull)
			{
				IdAttachTo.AddReactor(OwnerId, true);
			}
			if (!IdSecondary.IsNull)
			{
				IdSecondary.AddReactor(OwnerId, true);
			}
			// Going through the getters means all seven containers exist afterwards. A single
			// change event is raised at the end.
			XOffsetPropertyContainer.Refresh();
			YOffsetPropertyContainer.Refresh();
			PlaneOffsetPropertyContainer.Refresh();
			RotationAnglePropertyContainer.Refresh();
			XRotationPropertyContainer.Refresh();
			YRotationPropertyContainer.Refresh();
			ZRotationPropertyContainer.Refresh();
			OnParametersChanged();
		}
        /// <summary>
        /// <para>Метод Update вычисляет вычисляемые значения параметров объекта.</para>
        /// </summary>
        public virtual void Update()
		{
			// Like Refresh, this creates any container not yet present before updating it.
			XOffsetPropertyContainer.Update();
			YOffsetPropertyContainer.Update();
			PlaneOffsetPropertyContainer.Update();
			RotationAnglePropertyContainer.Update();
			XRotationPropertyContainer.Update();
			YRotationPropertyContainer.Update();
			ZRotationPropertyContainer.Update();
		}
		/// <summary>
		/// Tells callers that this object uses the stream methods write and read.
		/// </summary>
		public bool SupportMcStreamSerialization()
		{
			return true;
		}
		#region IMcStreamSerializable Members
		public Pelvira.hresult write(McStream stream)
		{
			// Writes format version 2.1. Minor version 1 added the secondary id at the end of the
			// attachment data, and read takes it only when the minor version is at least 1.
			stream.WriteVersionBlockStart(2, 1);
			bool hasAttach = !_idAttachTo.IsNull;
			// A flag tells read whether attachment data follows; without a base object, only the
			// flag is written.
			stream.PutBool(hasAttach);
			if (hasAttach)
			{
				// The field order here must match read exactly. The containers are reached through
				// their getters, so each is created if needed and always writes its part.
				stream.PutId(_idAttachTo);
				stream.PutBounds(_ownerBounds);
				stream.PutInt((int)_attachmentType);
				stream.PutBool(_bAttachToEnd);
				stream.PutInt((int)XAlignment);
				stream.PutInt((int)YAlignment);
				stream.PutInt((int)ZAlignment);
				RotationAnglePropertyContainer.write(stream);
				XRotationPropertyContainer.write(stream);
				YRotationPropertyContainer.write(stream);
				ZRotationPropertyContainer.write(stream);
				XOffsetPropertyContainer.write(stream);
				YOffsetPropertyContainer.write(stream);
				PlaneOffsetPropertyContainer.write(stream);
				stream.PutId(_idSecondary);
			}
			stream.WriteVersionBlockEnd();
			return hresult.s_Ok;
		}
		public Pelvira.hresult read(McStream stream)
		{
			short majorVer = 0;
			short minorVer = 0;
			// Fails on an unreadable version block, and refuses any major version other than 2.
			if (!stream.ReadVersionBlockStart(out majorVer, out minorVer))
			{
				return hresult.e_Fail;
			}
			if (majorVer != 2)
			{
				return UnsupportedVersionResult;
			}
			// Fields are reset directly rather than through setters, so no change event fires and
			// no reactor is added while loading. Alignments default to Left, unlike the Right used
			// by the field initialisers. Existing containers are reset, while absent ones stay
			// absent until attachment data needs them.
			_ownerBounds = new BoundBlock();
			_idAttachTo = McObjectId.Null;
			_attachmentType = KmObjectAttachmentType.ObjectEnd;
			_bAttachToEnd = false;
			_xAlignment = KmObjectAlignment.Left;
			_yAlignment = KmObjectAlignment.Left;
			_zAlignment = KmObjectAlignment.Left;
			if (_rotationAnglePropertyContainer != null) _rotationAnglePropertyContainer.Reset(false);
			if (_xRotationPropertyContainer != null) _xRotationPropertyContainer.Reset(false);
			if (_yRotationPropertyContainer != null) _yRotationPropertyContainer.Reset(false);
			if (_zRotationPropertyContainer != null) _zRotationPropertyContainer.Reset(false);
			if (_xOffsetPropertyContainer != null) _xOffsetPropertyContainer.Reset(false);
			if (_yOffsetPropertyContainer != null) _yOffsetPropertyContainer.Reset(false);
			if (_planeOffsetPropertyContainer != null) _planeOffsetPropertyContainer.Reset(false);
			bool hasAttachment = false;
			if (!stream.GetBool(out hasAttachment))
			{
				return hresult.e_Fail;
			}
			if (hasAttachment)
			{
				// Values are read in the order write produced them. Any failed read returns e_Fail
				// at once, leaving the fields already loaded in place.
				if (!stream.GetId(ref _idAttachTo))
				{
					return hresult.e_Fail;
				}
				if (!stream.GetBounds(ref _ownerBounds))
				{
					return hresult.e_Fail;
				}
				int val = 0;
				if (!stream.GetInt(out val))
				{
					return hresult.e_Fail;
				}
				_attachmentType = (KmObjectAttachmentType)val;
				if (!stream.GetBool(out _bAttachToEnd))
				{
					return hresult.e_Fail;
				}
				if (!stream.GetInt(out val))
				{
					return hresult.e_Fail;
				}
				_xAlignment = (KmObjectAlignment)val;
				if (!stream.GetInt(out val))
				{
					return hresult.e_Fail;
				}
				_yAlignment = (KmObjectAlignment)val;
				if (!stream.GetInt(out val))
				{
					return hresult.e_Fail;
				}
				_zAlignment = (KmObjectAlignment)val;
				// The containers are created here if needed, so that each can read its own part of
				// the stream.
				RotationAnglePropertyContainer.read(stream);
				XRotationPropertyContainer.read(stream);
				YRotationPropertyContainer.read(stream);
				ZRotationPropertyContainer.read(stream);
				XOffsetPropertyContainer.read(stream);
				YOffsetPropertyContainer.read(stream);
				PlaneOffsetPropertyContainer.read(stream);
			}
			// The secondary id exists only in data written with minor version 1 or later, and only
			// when attachment data is present.
			if (minorVer >= 1 && hasAttachment)
			{
				if (!stream.GetId(ref _idSecondary))
				{
					return hresult.e_Fail;
				}
			}
			if (!stream.ReadVersionBlockEnd())
			{
				return hresult.e_Fail;
			}
			return hresult.s_Ok;
		}
		#endregion // IMcStreamSerializable Members

		#region Highlight CS Attach
		private static void GlobalSelectionChanged(object sender, SelChangedEventArgs e)
		{
			// Only a selection of exactly one object can get highlighted axes; any other selection
			// counts as nothing selected.
			McObjectId[] selectedIds = e.GetSelection();
			McObjectId newId = McObjectId.Null;
			if (selectedIds.Length == 1)
				newId = selectedIds[0];

			// Nothing is redrawn when the single selection stays the same. Otherwise the previous
			// axes are removed before anything new is shown.
			if (CurrentlySelectedAttachedObjectId != newId)
			{
				if (!CurrentlySelectedAttachedObjectId.IsNull)
				{
					HideCS();
					CurrentlySelectedAttachedObjectId = McObjectId.Null;
				}
				// Parametric objects and plates are candidates. Their id is remembered either way,
				// while ShowCS draws only if the object actually has an attachment.
				if (newId.IdentifiesObjectOfTypeID(KmParametricObject.TypeID) || newId.IdentifiesObjectOfTypeID(KmPlateInstance.TypeID))
				{
					CurrentlySelectedAttachedObjectId = newId;
					ShowCS();
				}
			}
		}
		private static void GlobalViewCameraChanged(object sender, ViewCameraChangedArgs e)
		{
			// Axis length depends on the pixel size, so on every camera change while axes are
			// shown they are removed and drawn again.
			if(AdditionalGraphicsHandle != -1)
			{
				HideCS();
				ShowCS();
			}
		}
		private static void ShowCS()
		{
			// A null viewport id is what this method passes to the pixel-size query.
			McObjectId vp = McObjectId.Null;
			KmObjectAttachment owner = null;
			if (CurrentlySelectedAttachedObjectId.IdentifiesObjectOfTypeID(KmParametricObject.TypeID))
			{
				KmParametricObject kmAttachedObject = CurrentlySelectedAttachedObjectId.GetObjectOfType<KmParametricObject>();
				if (kmAttachedObject != null && kmAttachedObject.HasKmObjectAttachment)
				{
					owner = kmAttachedObject.KmObjectAttachment;
				}
			}
			else if (CurrentlySelectedAttachedObjectId.IdentifiesObjectOfTypeID(KmPlateInstance.TypeID))
			{
				KmPlateInstance kmAttachedObject = CurrentlySelectedAttachedObjectId.GetObjectOfType<KmPlateInstance>();
				if (kmAttachedObject != null && kmAttachedObject.HasKmObjectAttachment)
				{
					owner = kmAttachedObject.KmObjectAttachment;
				}
			}
			if (owner != null)
			{
				// Only the attachment matrix is used, so the axes show the attachment frame
				// without the owner's alignment or rotations.
				Matrix3d transform = owner.GetAttachmentMatrix();
				double cacheCSPixelSzie = KmUtil.getPixelSizeAtPoint(vp, Point3d.Origin.TransformBy(transform));
				// Each axis is 100 pixels long at the attachment origin; with a pixel size of 0.5
				// units, each segment is 50 units.
				double vectorSize = 100 * cacheCSPixelSzie;
				List<EntityGeometry> list = new List<EntityGeometry>();
				// The X, Y and Z segments are drawn red, green and blue. Each is built at the
				// origin and then moved by the attachment matrix.
				EntityGeometry v = new EntityGeometry(new LineSeg3d(Point3d.Origin, Vector3d.XAxis * vectorSize));
				v.Color = Color.FromArgb(255, 0, 0);
				v.TransformBy(transform);
				list.Add(v);
				v = new EntityGeometry(new LineSeg3d(Point3d.Origin, Vector3d.YAxis * vectorSize));
				v.Color = Color.FromArgb(0, 255, 0);
				v.TransformBy(transform);
				list.Add(v);
				v = new EntityGeometry(new LineSeg3d(Point3d.Origin, Vector3d.ZAxis * vectorSize));
				v.Color = Color.FromArgb(0, 0, 255);
				v.TransformBy(transform);
				list.Add(v);
				if (AdditionalGraphics == null)
				{
					AdditionalGraphics = new McTransientGraphics();
				}
				// The stored handle marks that axes are shown, which is what the camera handler
				// checks.
				AdditionalGraphicsHandle = AdditionalGraphics.Show(list);
			}
		}
		private static void HideCS()
		{
			// Hiding also disposes the graphics object and resets the handle to -1, so the next
			// ShowCS creates a new one.
			if(AdditionalGraphics != null)
			{
				AdditionalGraphics.HideAll();
                AdditionalGraphics.Dispose();
				AdditionalGraphics = null;
				AdditionalGraphicsHandle = -1;
			}
		}
		#endregion

		/// <summary>
		/// Serialising to the named-value format returns e_NotImplemented; only reading it back
		/// through OnMcDeserialization is supported.
		/// </summary>
		Pelvira.hresult Pelvira.IMcSerializable.OnMcSerialization(Pelvira.McSerializationInfo info)
		{
			return hresult.e_NotImplemented;
		}
		public Pelvira.hresult OnMcDeserialization(Pelvira.McSerializationInfo info)
		{
			// Reads the older named-value format and accepts major version 1 only. Minor version 1
			// adds owner bounds and, when a base object is present, the axis rotations and
			// alignments. The second base id is not read here.
			int majorVer = -1;
			int minorVer = -1;
			if (!info.GetValue("Major", out majorVer))
			{
				return hresult.e_Fail;
			}
			if (!info.GetValue("Minor", out minorVer))
			{
				return hresult.e_Fail;
			}
			if (majorVer != 1)
			{
				return UnsupportedVersionResult;
			}
			// Fields are assigned directly, so no events or reactors are triggered; Refresh can
			// add the reactors afterwards.
			_attachmentType = KmObjectAttachmentType.ObjectEnd;
			_bAttachToEnd = false;
			if (_rotationAnglePropertyContainer != null) _rotationAnglePropertyContainer.Reset(false);
			if (_xOffsetPropertyContainer != null) _xOffsetPropertyContainer.Reset(false);
			if (_yOffsetPropertyContainer != null) _yOffsetPropertyContainer.Reset(false);
			if (_planeOffsetPropertyContainer != null) _planeOffsetPropertyContainer.Reset(false);
			if (!info.GetValue("IdAttachTo", out _idAttachTo))
			{
				return hresult.e_Fail;
			}
			// Attachment details are read only when a base id was stored.
			if (!_idAttachTo.IsNull)
			{
				int val = 0;
				if (!info.GetValue("AttachmentType", out val))
				{
					return hresult.e_Fail;
				}
				_attachmentType = (KmObjectAttachmentType)val;
				if (!info.GetValue("AttachToEnd", out _bAttachToEnd))
				{
					return hresult.e_Fail;
				}
				if (!info.GetObject("RotationAngle", RotationAnglePropertyContainer, typeof(KmExpressionPropertyContainer)))
				{
					return hresult.e_Fail;
				}
				if (!info.GetObject("XOffset", XOffsetPropertyContainer, typeof(KmExpressionPropertyContainer)))
				{
					return hresult.e_Fail;
				}
				if (!info.GetObject("YOffset", YOffsetPropertyContainer, typeof(KmExpressionPropertyContainer)))
				{
					return hresult.e_Fail;
				}
				if (!info.GetObject("PlaneOffset", PlaneOffsetPropertyContainer, typeof(KmExpressionPropertyContainer)))
				{
					return hresult.e_Fail;
				}
			}
			// Bounds, axis rotations and alignments are reset after the base data. Minor version 0
			// data carries none of them, so these defaults stay.
			_ownerBounds = new BoundBlock();
			if (_xRotationPropertyContainer != null) _xRotationPropertyContainer.Reset(false);
			if (_yRotationPropertyContainer != null) _yRotationPropertyContainer.Reset(false);
			if (_zRotationPropertyContainer != null) _zRotationPropertyContainer.Reset(false);
			_xAlignment = KmObjectAlignment.Left;
			_yAlignment = KmObjectAlignment.Left;
			_zAlignment = KmObjectAlignment.Left;
			if (minorVer >= 1)
			{
				// Owner bounds are read whenever the minor version is at least 1, even without a
				// base object.
				if (!info.GetObject("OwnerBounds", _ownerBounds, typeof(BoundBlock)))
				{
					return hresult.e_Fail;
				}
				if (!_idAttachTo.IsNull)
				{
					if (!info.GetObject("XRotation", XRotationPropertyContainer, typeof(KmExpressionPropertyContainer)))
					{
						return hresult.e_Fail;
					}
					if (!info.GetObject("YRotation", YRotationPropertyContainer, typeof(KmExpressionPropertyContainer)))
					{
						return hresult.e_Fail;
					}
					if (!info.GetObject("ZRotation", ZRotationPropertyContainer, typeof(KmExpressionPropertyContainer)))
					{
						return hresult.e_Fail;
					}
					int val = 0;
					if (!info.GetValue("XAlignment", out val))
					{
						return hresult.e_Fail;
					}
					_xAlignment = (KmObjectAlignment)val;
					if (!info.GetValue("YAlignment", out val))
					{
						return hresult.e_Fail;
					}
					_yAlignment = (KmObjectAlignment)val;
					if (!info.GetValue("ZAlignment", out val))
					{
						return hresult.e_Fail;
					}
					_zAlignment = (KmObjectAlignment)val;
				}
			}
			return hresult.s_Ok;
		}
	}
}
