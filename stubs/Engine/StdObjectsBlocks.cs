// Stand-in for the engine's blocks: a block is a document of its own (a drawing with objects) held
// by the document it was made in, kept out of the list of open documents (so it is no document,
// sheet or place to select in), but found by its id like any document; its objects are found by
// their ids too. A block reference names its block by id. Compiled into the core.
using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Mc3D;

/// <summary>Native interface of a block reference (opaque).</summary>
internal struct IMcBlockRef { }

internal partial class BlockRefHandle
{
	internal unsafe BlockRefHandle(IUnknown* unknown)
	{
		NativePointer = (IMcBlockRef*)unknown;
	}

	private unsafe void OnFinalize()
	{
		NativePointer = null;
	}
}

namespace Pelvira.Engine
{
	public sealed partial class Drawing
	{
		/// <summary>The blocks of the document (drawings of their own, not among the open documents).</summary>
		public readonly List<Drawing> Blocks = new List<Drawing>();
	}

	public static partial class Database
	{
		/// <summary>The block of an id in any open document, or null.</summary>
		public static Drawing FindBlock(Guid id)
		{
			foreach (Drawing d in Documents)
			{
				Drawing block = d.Blocks.Find(b => b.Id == id);
				if (block != null)
					return block;
			}
			return null;
		}
	}
}

namespace Pelvira.DatabaseServices
{
	public partial class McDocument
	{
		/// <summary>The name of the document (of a block: the block's name).</summary>
		public string Name { get { return Drawing.Path; } }

		/// <summary>Creates a block of the top document; one of the same name is replaced when asked, else returned.</summary>
		public McDocument CreateBlock(string name, bool replace)
		{
			Drawing top = GetTopDoc().Drawing;
			Drawing block = top.Blocks.Find(b => string.Equals(b.Path, name, StringComparison.OrdinalIgnoreCase));
			if (block != null && !replace)
				return Of(block);
			top.Blocks.Remove(block);
			block = new Drawing { Path = name, Parent = top, IsHidden = true };
			top.Blocks.Add(block);
			return Of(block);
		}

		/// <summary>The ids of the blocks of the top document.</summary>
		public List<McObjectId> GetBlocks()
		{
			return GetTopDoc().Drawing.Blocks.ConvertAll(b => new McObjectId(b.Id));
		}
	}
}

namespace Pelvira.DatabaseServices.StandardObjects
{
	public partial class McBlockRef
	{
		public static readonly Guid TypeID = StdObjectClassIds.BlockRef;

		/// <summary>A new block reference with no block, not yet in a document.</summary>
		public unsafe McBlockRef() : base((IMcCdEntity*)null)
		{
		}

		public override Guid ClassID
		{
			get { return TypeID; }
		}

		/// <summary>Makes the reference show a block.</summary>
		public void SetBlock(McDocument block)
		{
			NativeSet("Block", block == null ? Guid.Empty : block.ID.m_id);
		}

		/// <summary>The block the reference shows, or null.</summary>
		public McDocument GetBlock()
		{
			return McDocument.Of(Database.FindBlock(NativeGet("Block", Guid.Empty)));
		}

		/// <summary>The name of the block; set, it shows the block of that name of its document (the active one until it is added).</summary>
		public string BlockName
		{
			get
			{
				McDocument block = GetBlock();
				return block == null ? "" : block.Name;
			}
			set
			{
				McDocument document = DbEntity.Document ?? McDocumentsManager.GetActiveDoc();
				Drawing top = document == null ? null : document.GetTopDoc().Drawing;
				Drawing block = top == null ? null : top.Blocks.Find(b => string.Equals(b.Path, value, StringComparison.OrdinalIgnoreCase));
				SetBlock(McDocument.Of(block));
			}
		}

		/// <summary>Gives the ids of the parts of the reference: the entities of its block.</summary>
		public bool Decompose(List<McObjectId> ids)
		{
			McDocument block = GetBlock();
			if (block == null)
				return false;
			foreach (DrawingObject obj in block.Drawing.Objects)
				ids.Add(new McObjectId(obj.Id));
			return true;
		}

		/// <summary>As for the 3D model's other objects in the stand-in: no 3D constraints are attached.</summary>
		public List<Mc3dConstraint> GetAttached3dConstraints() { return new List<Mc3dConstraint>(); }

		public bool CanBeConstrainted { get { return false; } }
	}
}
