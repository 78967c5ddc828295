using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelvira.Text.RTF;

namespace Renlelia.Types
{
    /// <summary>
    /// This class represents a named set of user defined sort criteries.
    /// </summary>
    public sealed class SortSet
    {
        #region Static methods

        /// <summary>
        /// Converts string to sort set. This function is reverse operation to ToString(true) method.
        /// </summary>
        /// <param name="sset">RTF-string to be converted.</param>
        /// <returns>Parsed instance of SortSet class.</returns>
        public static SortSet Parse(string sset)
        {
            // The sortset tag must be the first fragment or the string is rejected. A missing name
            // leaves "Unnamed", and if several plain fragments appear, the last one wins.
            Node node = Node.Parse(sset, 0, false, false); // parse string

            // check the string
            if (!(node.Fragments[0] is Tag) || (node.Fragments[0] as Tag).Name != "sortset")
                throw new ArgumentException("sset is not valid sort set.");

            // load sort set
            SortSet sortset = new SortSet();
            for (int i = 0; i < node.Fragments.Count; i++)
            {
                if (node.Fragments[i] is Plain)
                    sortset.name = (node.Fragments[i] as Plain).Text;
                else if (node.Fragments[i] is Node)
                    sortset.items.Add((node.Fragments[i] as Node).PlainText);
            }

            return sortset;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor. Creates new SortSet object.
        /// </summary>
        public SortSet()
        {
            items = new List<string>();
            name = "Unnamed";
        }

        /// <summary>
        /// Constructor. Creates new SortSet object.
        /// </summary>
        /// <param name="name">Name of sort set.</param>
        public SortSet(string name)
        {
            items = new List<string>();
            this.name = name;
        }

        #endregion

        #region Properties

        /// <summary>
        /// This propert returns list of items of this sort set.
        /// </summary>
        public List<string> Items { get { return items; } }

        /// <summary>
        /// This property gets or sets name of this sort set.
        /// </summary>
        public string Name { get { return name; } set { name = value; } }

        #endregion

        #region Methods

        /// <summary>
        /// Linearizes this object: converts it to string.
        /// </summary>
        /// <returns>String representation of this object (as name of this sort set).</returns>
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Linearizes this object: converts it to string.
        /// </summary>
        /// <param name="stringify">If true then the linearization as RTF will be used; otherwise - plain text.</param>
        /// <returns>Linearized object.</returns>
        public string ToString(bool stringify)
        {
            if (!stringify) return name;
            StringBuilder sb = new StringBuilder();
            // The name is appended without escaping, while items are escaped through Plain. Parse
            // reads the name back as the plain fragment.
            sb.Append("{\\sortset ");
            sb.Append(name);
            for (int i = 0; i < items.Count; i++)
            {
                sb.Append("{");
                // ToString(true) on Plain escapes the item so that braces or backslashes inside it
                // survive the round trip through Parse.
                sb.Append(new Plain(items[i]).ToString(true));
                sb.Append("}");
            }
            sb.Append("}");
            return sb.ToString();
        }

        #endregion

        #region Members

        List<string> items;
        string name;

        #endregion
    }
}
