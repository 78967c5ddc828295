/*
 * Wraps a native text entity whose text is kept as the entity's geometry. Its native pointer is
 * cached and reset in the same way as in the other standard objects.
 */
using System;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices.StandardObjects
{
	public partial class DbText : DbGeometry
	{
		#region Import object (OOP Invoke Mode)

		[NonSerialized]
		internal unsafe IMcText* m_pClass = null;

		internal unsafe IMcText* GetImpObj()
		{
			unsafe
			{
				if (m_pClass == null)
				{
					using (TextHandle handle = new TextHandle((global::IUnknown*)GetIntPtr()))
					{
						m_pClass = (IMcText*)handle;
					}
				}
				return m_pClass;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset(bool bCallFromDispose)
		{
			m_pClass = (IMcText*)0;
			base.mcs_reset(bCallFromDispose);
		}

		#endregion

		/// <summary>
		/// Hides DbGeometry.TypeID; ClassID below returns this one, so callers holding a base
		/// reference still get the text identifier.
		/// </summary>
		public static new readonly Guid TypeID = StdObjectClassIds.Text;

		/// <summary>A new object, not yet in a document.</summary>
		public unsafe DbText() : base((IMcEntity*)null)
		{
		}

		public override Guid ClassID
		{
			get { return TypeID; }
		}

		/// <summary>The text.</summary>
		public Pelvira.Geometry.TextGeom Text
		{
			// Reads the native Geometry twice; an object with no geometry gives null.
			get { return Geometry == null ? null : Geometry.Text; }
			// Wraps the text in a new EntityGeometry, replacing whatever geometry was stored.
			set { Geometry = new Pelvira.Geometry.EntityGeometry(value); }
		}
		public static implicit operator DbText(Pelvira.Geometry.TextGeom obj)
		{
			DbText txt = new DbText();
			txt.Text = obj;
			return txt;
		}
	}
}
