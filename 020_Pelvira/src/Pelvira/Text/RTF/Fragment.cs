/*
 * Base type for items held in a Node's fragment list. Each fragment resolves its text encoding and
 * its active tags by looking at the fragments before it and then asking its parent chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Pelvira.Text.RTF
{
	public abstract class Fragment : ICloneable
	{
		private Node parent;
		public abstract object Clone();

		protected virtual System.Text.Encoding Encoding
		{
			get
			{
				// A fragment without a parent falls back to the system default encoding.
				if (this.parent == null)
				{
					return System.Text.Encoding.Default;
				}
				return this.parent.Encoding;
			}
		}

		protected Fragment()
		{
		}

		public Node Parent
		{
			get { return this.parent; }
			set { this.parent = value; }
		}

		public Tag GetActualTag(string tagName)
		{
			if (Parent != null)
			{
				var ff = Parent.Fragments;
				if (ff != null)
				{
					int i;
					// This searches backwards for this fragment's own index. If the fragment is
					// not in the list, i ends at -1 and no sibling is searched.
					for (i = ff.Count - 1; i >= 0; i--) if (object.ReferenceEquals(ff[i], this)) break;
					// The search continues downward from that index, so the nearest preceding tag
					// with the name wins, and this fragment itself is checked first.
					for (; i >= 0; i--) if (ff[i] is Tag && (ff[i] as Tag).Name == tagName) return ff[i] as Tag;
				}
				return Parent.GetActualTag(tagName);
			}
			return null;
		}

		public virtual Tag[] GetActualTags()
		{
			if (Parent != null)
			{
				var ff = Parent.Fragments;
				// Inherited tags come first. A null result at the root counts as empty.
				List<Tag> rr = new List<Tag>(Parent.GetActualTags() ?? new Tag[0]);
				if (ff != null)
				{
					for (int i = 0; i < ff.Count; i++)
					{
						if (object.ReferenceEquals(ff[i], this)) break;
						if (ff[i] is Tag)
						{
							// A later sibling tag replaces any earlier or inherited tag with the
							// same name, so each name appears once.
							rr.RemoveAll(x => x.Name == (ff[i] as Tag).Name);
							rr.Add(ff[i] as Tag);
						}
					}
				}
				return rr.ToArray();
			}
			return null;
		}

		public override string ToString()
		{
			return base.ToString();
		}
	}
}
