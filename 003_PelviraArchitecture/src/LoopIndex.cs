/*
 * Addresses one segment of a room contour as three integers: loop, contour (0 is the external
 * contour, 1 and up are holes) and segment. It is stored as text such as "0:1:3". As a struct it
 * compares by value, so lists and dictionaries keyed on it match equal indexes.
 */
using System;

namespace Pelvira.Architecture
{
	struct LoopIndex
	{
		public LoopIndex(int loopIndex, int contourIndex, int segmentIndex)
		{
			m_loopIndex = loopIndex;
			m_contourIndex = contourIndex;
			m_segmentIndex = segmentIndex;
		}

		/// <summary>
		/// Input with fewer than three parts leaves all three fields at -1. Empty parts are
		/// dropped, so "1::2" also gives -1s, while extra parts are ignored. A non-numeric part
		/// makes Convert.ToInt32 throw.
		/// </summary>
		public LoopIndex(string store)
		{
			m_loopIndex = -1;
			m_contourIndex = -1;
			m_segmentIndex = -1;
			var items = store.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
			if (items.Length >= 3)
			{
				m_loopIndex = Convert.ToInt32(items[0]);
				m_contourIndex = Convert.ToInt32(items[1]);
				m_segmentIndex = Convert.ToInt32(items[2]);
			}
		}

		public int LoopIdx
		{
			get { return m_loopIndex; }
			set { m_loopIndex = value; }
		}
		public int ContourIndex
		{
			get { return m_contourIndex; }
			set { m_contourIndex = value; }
		}
		public int SegmentIndex
		{
			get { return m_segmentIndex; }
			set { m_segmentIndex = value; }
		}

		public override string ToString()
		{
			return string.Format("{0}:{1}:{2}", m_loopIndex, m_contourIndex, m_segmentIndex);
		}

		private int m_loopIndex;
		private int m_contourIndex;
		private int m_segmentIndex;
	}
}
