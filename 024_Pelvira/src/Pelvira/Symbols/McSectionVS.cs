/*
 * Section or cut mark over a native IMcEntitySection, with direction, kind and stroke length read
 * and written by name through NativeGet and NativeSet. Its trajectory lives in a managed
 * McPointCollection created with ChangedHandler, which sends the whole point array to the native
 * side as "Points" when the collection reports a change. GetImpObj caches the native pointer until
 * mcs_reset clears it.
 */
namespace Pelvira.Symbols
{
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	using Pelvira.DatabaseServices;
	using Pelvira.Geometry;

	public partial class McSectionVS : McEntityVS
	{
		[global::System.NonSerialized]
		internal unsafe global::IMcEntitySection* m_pClass;

		/// <summary>
		/// Null until the Points getter or setter creates it, unless assigned directly.
		/// </summary>
		public McPointCollection points_collection;

		internal unsafe McSectionVS(global::IMcEntitySection* p)
			: base((global::IMcEntityVS*)p)
		{
		}

		/// <summary>A new section mark (its strokes along a trajectory): not yet in a document.</summary>
		public unsafe McSectionVS() : this((global::IMcEntitySection*)null)
		{
		}

		/// <summary>The direction of the arrows, in radians.</summary>
		public double Dir
		{
		    get { return NativeGet("Dir", 0.0); }
		    set { NativeSet("Dir", value); }
		}

		/// <summary>A section (true) or a cut.</summary>
		public bool IsSection
		{
		    get { return NativeGet("IsSection", false); }
		    set { NativeSet("IsSection", value); }
		}

		/// <summary>The length of the strokes.</summary>
		public double Len
		{
		    get { return NativeGet("Len", 0.0); }
		    set { NativeSet("Len", value); }
		}

		/// <summary>The native section takes the points of its trajectory whenever they change.</summary>
		private void ChangedHandler(object sender, McPointCollection.McPointChangedEventArgs e)
		{
			// Sends the full array on each change rather than the changed point alone.
			NativeSet("Points", System.Linq.Enumerable.ToArray(points_collection));
		}

		internal unsafe global::IMcEntitySection* GetImpObj()
		{
			global::McEntitySectionHandle handle;
			global::McEntitySectionHandle pending = default(global::McEntitySectionHandle);
			if (this.m_pClass == null)
			{
				handle = new global::McEntitySectionHandle((global::IUnknown*)base.GetIntPtr());
				bool copied = false;
				try
				{
					pending = handle;
					this.m_pClass = (global::IMcEntitySection*)handle;
					copied = true;
				}
				finally
				{
					if (!copied)
					{
						((global::System.IDisposable)pending).Dispose();
					}
				}
				((global::System.IDisposable)handle).Dispose();
			}
			return this.m_pClass;
		}

		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool bCallFromDispose)
		{
			this.m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}

		public McPointCollection Points
		{
			get
			{
				// Created on first read, so the getter never returns null and the change handler
				// is attached from the start.
				if (this.points_collection == null)
					this.points_collection = new McPointCollection(new EventHandler<McPointCollection.McPointChangedEventArgs>(this.ChangedHandler));
				return this.points_collection;
			}
			set
			{
				// A null value is ignored and the current points stay.
				if (value != null)
				{
					McPointCollection mcPointCollection = this.points_collection;
					if (mcPointCollection == null)
					{
						this.points_collection = new McPointCollection(new EventHandler<McPointCollection.McPointChangedEventArgs>(this.ChangedHandler));
					}
					else
					{
						// Reuses the existing collection so its handler stays attached; an empty
						// value therefore leaves the trajectory empty.
						mcPointCollection.Clear();
					}
					int i = 0;
					if (0 < value.Count)
					{
						do
						{
							// Copies point by point: a value of three points adds indices 0, 1 and
							// 2 in order.
							Point3d item = value[i];
							this.points_collection.Add(item);
							i++;
						}
						while (i < value.Count);
					}
				}
			}
		}
	}
}
