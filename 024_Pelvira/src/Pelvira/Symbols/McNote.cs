using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Symbols
{
    /// <summary>A leader note: a leader to the shelf at its origin, with lines of text.</summary>
    public class McNote : McCdEntity
    {
        /// <summary>How the lines stand: two (above and under the shelf), all of them, or one.</summary>
        public enum NoteType
        {
            TwoLines = 0,
            Multiline = 1,
            OneLine = 2
        }

        /// <summary>A line of the note.</summary>
        public class Item
        {
            public string Text { get; set; }

            public HorizTextAlign HorizontalAligment { get; set; }
        }

        /// <summary>The lines of the note, top down.</summary>
        public class ItemCollection : List<Item>
        {
            /// <summary>Adds a line, aligned left.</summary>
            public void Add(string text)
            {
                Add(new Item { Text = text });
            }
        }

        internal unsafe McNote(global::IMcEntityNote* p) : base((global::IMcCdEntity*)p)
        {
        }

        /// <summary>A new note: not yet in a document, with no lines.</summary>
        public unsafe McNote() : this((global::IMcEntityNote*)null)
        {
        }

        /// <summary>The point of the shelf, where the leader's branches end.</summary>
        public Point3d Origin
        {
            get { return NativeGet("Origin", Point3d.Origin); }
            set { NativeSet("Origin", value); }
        }

        /// <summary>The arrow of the leader.</summary>
        public Arrows Arrow
        {
            get { return NativeGet("Arrow", Arrows.Dotsmall); }
            set { NativeSet("Arrow", value); }
        }

        /// <summary>Whether the shelf's end is dulled.</summary>
        public bool IsDulling
        {
            get { return NativeGet("IsDulling", false); }
            set { NativeSet("IsDulling", value); }
        }

        public NoteType Type
        {
            get { return NativeGet("Type", NoteType.TwoLines); }
            set { NativeSet("Type", value); }
        }

        /// <summary>The lines of the note (held by its native entity).</summary>
        public ItemCollection Items
        {
            get
            {
                ItemCollection items = NativeGet<ItemCollection>("Items", null);
                if (items == null)
                    NativeSet("Items", items = new ItemCollection());
                return items;
            }
        }

        /// <summary>The leader of the note.</summary>
        public unsafe McBaseLeader Leader
        {
            get { return new McBaseLeader(Module1.GetLeader(this)); }
        }
    }
}
