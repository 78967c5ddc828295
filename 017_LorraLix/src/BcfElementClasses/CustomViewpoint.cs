/*
 * Holds one viewpoint of a topic or comment: an identifier, snapshot and viewpoint names, the
 * snapshot image as bytes, an orthogonal or perspective camera, component lists for visible,
 * hidden and selected elements with a default visibility, plus version and sheet name. The image
 * is kept only as a byte array and turned into a WPF BitmapImage on each read of Image. Equality
 * and hashing rest on ID alone, which the collection and reference setters in CustomComment and
 * CustomTopic rely on when they compare viewpoints. The two camera classes are plain value holders
 * filled through their constructors.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using LorraLix;
using Newtonsoft.Json;

namespace BcfElementClasses
{
/// <summary>
/// Пользовательская точка зрения в файле bcfzip
/// </summary>
	[Serializable]
	public class CustomViewpoint
	{
		private Guid m_id;
		private string m_snapshotName;
		private string m_viewpointName;
		private byte[] m_imageByteArray;
		private ViewSetupHints m_viewSetupHints = new ViewSetupHints();
		private int? m_index;

		/// <summary>
		/// Both cameras start null and are set independently; nothing here enforces that only one
		/// is present.
		/// </summary>
		private CustomOrthogonalCamera m_orthogonalCamera = null;
		private CustomPerspectiveCamera m_perspectiveCamera = null;
		
		private ObservableCollection<CustomComponent> m_components = new ObservableCollection<CustomComponent>();
		private ObservableCollection<CustomComponent> m_notVisibleComponents = new ObservableCollection<CustomComponent>();
		/// <summary>
		/// Null means no default visibility was given, distinct from true or false.
		/// </summary>
		private bool? m_defaultVisibility = null;
		private ObservableCollection<CustomComponent> m_selectedComponents = new ObservableCollection<CustomComponent>();
		
		private string m_bcfVersion;
		private string m_sheetName;

		public Guid ID
		{
			get { return m_id; }
			
			set
			{
				if (!m_id.Equals(value))
				{ m_id = value; }
			}
		}

		public string SnapshotName
		{
			get { return m_snapshotName; }
			
			set
			{ 
				if (m_snapshotName != value)
				{ m_snapshotName = value; }
			}
		}

		public string ViewpointName
		{
			get { return m_viewpointName; }
			
			set
			{ 
				if (m_viewpointName != value)
				{ m_viewpointName = value; }
			}
		}

		public byte[] ImageByteArray
		{
			get { return m_imageByteArray; }
			
			set
			{ 
				// With no current array, the value is assigned directly; otherwise contents are
				// compared, an equal array keeps the old instance, and a null value makes
				// SequenceEqual throw, which SetImageFromByteArray avoids.
				if (m_imageByteArray == null || !m_imageByteArray.SequenceEqual(value))
				{ m_imageByteArray = value; }
			}
		}

		[JsonIgnore]
		public BitmapImage Image
		{
			get
			{
				if (m_imageByteArray != null)
				{
					using (MemoryStream ms = new MemoryStream(m_imageByteArray))
					{
						var image = new BitmapImage();
						image.BeginInit();
						// OnLoad makes EndInit read the whole stream into the image, which is why
						// the MemoryStream can be disposed as the using block ends; bytes that are
						// not a decodable image make EndInit throw.
						image.CacheOption = BitmapCacheOption.OnLoad;
						image.StreamSource = ms;
						image.EndInit();
						
						return image;
					}
				}
				else
				{ return new BitmapImage(); }
			}
		}

		public byte[] GetImageByteArray()
		{
			// Returns the stored array itself, so writing into it changes this viewpoint's image.
			return m_imageByteArray;
		}

		public void SetImageFromByteArray(byte[] byteArray)
		{
			// Assigns without comparison, so null clears the image and Image then yields an empty
			// BitmapImage.
			m_imageByteArray = byteArray;
		}

		public void SetImageFromBitmap(Bitmap bitmap)
		{
			m_imageByteArray = Utils.ConvertBitmapToByteArray(bitmap);
		}

		public int? Index
		{
			get { return m_index; }
			
			set
			{ 
				if (m_index != value)
				{ m_index = value; }
			}
		}

		public CustomOrthogonalCamera OrthogonalCamera
		{
			get { return m_orthogonalCamera; }

			set
			{
				// The camera classes do not override Equals, so any different instance replaces
				// the current camera.
				if (m_orthogonalCamera == null || !m_orthogonalCamera.Equals(value))
				{ m_orthogonalCamera = value; }
			}
		}

		public CustomPerspectiveCamera PerspectiveCamera
		{
			get { return m_perspectiveCamera; }

			set
			{
				if (m_perspectiveCamera == null || !m_perspectiveCamera.Equals(value))
				{ m_perspectiveCamera = value; }
			}
		}

		public ViewSetupHints ViewSetupHints
		{
			get { return m_viewSetupHints; }

			set
			{
				if (m_viewSetupHints == null || !m_viewSetupHints.Equals(value))
				{ m_viewSetupHints = value; }
			}
		}

		public ObservableCollection<CustomComponent> Components
		{
			get { return m_components; }

			set
			{
				// CustomComponent uses reference equality, so a list of the same instances in
				// order keeps the current collection, and null throws.
				if (!m_components.SequenceEqual(value))
				{ m_components = value; }
			}
		}

		public ObservableCollection<CustomComponent> NotVisibleComponents
		{
			get { return m_notVisibleComponents; }

			set
			{
				if (!m_notVisibleComponents.SequenceEqual(value))
				{ m_notVisibleComponents = value; }
			}
		}

		public bool? DefaultVisibility
		{
			get { return m_defaultVisibility; }
			
			set
			{ 
				if (m_defaultVisibility != value)
				{ m_defaultVisibility = value; }
			}
		}

		public ObservableCollection<CustomComponent> SelectedComponents
		{
			get { return m_selectedComponents; }

			set
			{
				if (!m_selectedComponents.SequenceEqual(value))
				{ m_selectedComponents = value; }
			}
		}

		public string BcfVerison
		{
			get { return m_bcfVersion; }

			set
			{
				if (m_bcfVersion != value)
				{ m_bcfVersion = value; }
			}
		}

		public string SheetName
		{
			get { return m_sheetName; }

			set
			{
				if (m_sheetName != value)
				{ m_sheetName = value; }
			}
		}

		public override bool Equals(object obj)
		{
			// Viewpoints are equal exactly when their ID values match; non-viewpoints and null
			// give false.
			CustomViewpoint viewpoint = obj as CustomViewpoint;
			
			if (viewpoint != null)
			{ return (this.ID.Equals(viewpoint.ID)); }
			else
			{ return false; }
		}

		public override int GetHashCode()
		{
			// Derived from ID only, so equal viewpoints hash equally and can serve as dictionary
			// or set keys.
			return 1213502048 + ID.GetHashCode();
		}
	}

/// <summary>
/// Пользовательский тип камеры
/// </summary>
	[Serializable]
	public class CustomOrthogonalCamera
	{
		private Vector3D m_cameraViewPoint;
		private Vector3D m_cameraTarget;
		private Vector3D m_cameraUpVector;
		private double m_viewToWorldScale;

		public Vector3D CameraViewPoint
		{
			get { return m_cameraViewPoint; }
			
			set
			{ 
				// Vector3D is a struct whose Equals compares X, Y and Z exactly, so a value is
				// replaced only when a coordinate differs.
				if (!m_cameraViewPoint.Equals(value))
				{ m_cameraViewPoint = value; }
			}
		}

		public Vector3D CameraTarget
		{
			get { return m_cameraTarget; }
			
			set
			{ 
				if (!m_cameraTarget.Equals(value))
				{ m_cameraTarget = value; }
			}
		}

		public Vector3D CameraUpVector
		{
			get { return m_cameraUpVector; }
			
			set
			{ 
				if (!m_cameraUpVector.Equals(value))
				{ m_cameraUpVector = value; }
			}
		}

		public double ViewToWorldScale
		{
			get { return m_viewToWorldScale; }
			
			set
			{ 
				// Exact double comparison; no tolerance is applied.
				if (m_viewToWorldScale != value)
				{ m_viewToWorldScale = value; }
			}
		}

		/// <summary>
		/// No parameterless constructor, so every camera gets all four values when it is created.
		/// </summary>
		public CustomOrthogonalCamera(Vector3D cameraViewPoint, Vector3D cameraTarget, Vector3D cameraUpVector, double viewToWorldScale)
		{
			m_cameraViewPoint = cameraViewPoint;
			m_cameraTarget = cameraTarget;
			m_cameraUpVector = cameraUpVector;
			m_viewToWorldScale = viewToWorldScale;
		}
	}

/// <summary>
/// Пользовательский тип камеры
/// </summary>
	[Serializable]
	public class CustomPerspectiveCamera
	{
		private Vector3D m_cameraViewPoint;
		private Vector3D m_cameraTarget;
		private Vector3D m_cameraUpVector;
		private double m_fieldOfView;

		public Vector3D CameraViewPoint
		{
			get { return m_cameraViewPoint; }
			
			set
			{ 
				if (!m_cameraViewPoint.Equals(value))
				{ m_cameraViewPoint = value; }
			}
		}

		public Vector3D CameraTarget
		{
			get { return m_cameraTarget; }
			
			set
			{ 
				if (!m_cameraTarget.Equals(value))
				{ m_cameraTarget = value; }
			}
		}

		public Vector3D CameraUpVector
		{
			get { return m_cameraUpVector; }
			
			set
			{ 
				if (!m_cameraUpVector.Equals(value))
				{ m_cameraUpVector = value; }
			}
		}

		public double FieldOfView
		{
			get { return m_fieldOfView; }
			
			set
			{ 
				if (m_fieldOfView != value)
				{ m_fieldOfView = value; }
			}
		}

		/// <summary>
		/// Mirrors the orthogonal camera, with field of view in place of view-to-world scale.
		/// </summary>
		public CustomPerspectiveCamera(Vector3D cameraViewPoint, Vector3D cameraTarget, Vector3D cameraUpVector, double fieldOfView)
		{
			m_cameraViewPoint = cameraViewPoint;
			m_cameraTarget = cameraTarget;
			m_cameraUpVector = cameraUpVector;
			m_fieldOfView = fieldOfView;
		}
	}
}
