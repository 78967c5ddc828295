using System;

namespace Pelvira.Text
{
	/// <summary>
	/// Base for everything placed on a line: an offset and a size, both in document coordinates.
	/// </summary>
	[System.Serializable]
	public abstract class Segment
	{
		/// <summary>
		/// Both start as fresh default instances so Point and Size are never null until a caller
		/// replaces them.
		/// </summary>
		protected Segment()
		{
			this.point = new Renlelia.Types.Generics.Point<double>();
			this.size = new Renlelia.Types.Generics.Size<double>();
		}

		/// <summary>
		/// Text segment offset to parent document
		/// </summary>
		private Renlelia.Types.Generics.Point<double> point;

		/// <summary>
		/// Text segment offset to parent document
		/// </summary>
		public virtual Renlelia.Types.Generics.Point<double> Point
		{
			get { return point; }
			set { point = value; }
		}

		/// <summary>
		/// Text segment size in user units
		/// </summary>
		private Renlelia.Types.Generics.Size<double> size;

		/// <summary>
		/// Text segment size in user units
		/// </summary>
		public virtual Renlelia.Types.Generics.Size<double> Size
		{
			get { return size; }
			set { size = value; }
		}
	}
}
