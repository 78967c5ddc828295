// Stand-in for the native project engine behind Pelvira.Projects: one project tree per document,
// made of project nodes (typed, named, with child nodes), their insertions into documents, the
// object nodes that tie a drawing's objects to an insertion, and node groups; document
// transactions of a project. The native interfaces of the tree are the nodes' own pointers.
// Compiled into the core.
using System;
using System.Collections.Generic;
using Pelvira.Engine;

/// <summary>Native interfaces of the project tree (opaque).</summary>
internal struct IMcBasePrjNode { }
internal struct IMcPrjNode { }
internal struct IMcProject { }
internal struct IMcObjNode { }
internal struct IMcInsertionNode { }
internal struct IMcNodeGroup { }
internal struct IMcObjectAdapter { }
internal struct IMcProjectCtrl { }
internal struct IMcProjectTransaction { }
internal struct IMcProjectObjectTransaction { }
internal struct IMcProjectUndoRedoController { }

namespace Pelvira.Engine
{
	/// <summary>What a node of a project tree is.</summary>
	public enum ProjectNodeKind
	{
		Project,
		Node,
		Insertion,
		Object,
		Group,
	}

	/// <summary>A node of a project tree.</summary>
	public sealed class ProjectNode : EngineObject
	{
		public readonly Guid Id = Guid.NewGuid();
		public ProjectNodeKind Kind;
		/// <summary>The type of a project node or group; the name of an insertion.</summary>
		public string Type;
		public string Name;
		public ProjectNode Parent;
		public ProjectNode Project;
		public readonly List<ProjectNode> Children = new List<ProjectNode>();
		/// <summary>The nodes of a group.</summary>
		public readonly List<ProjectNode> Items = new List<ProjectNode>();
		/// <summary>The document of an insertion.</summary>
		public Drawing Document;
		/// <summary>The drawing's object of an object node.</summary>
		public Guid ObjectId;
		/// <summary>The index an object node was given among the objects of its project node (McInsertionNode.SetObject), -1 for none.</summary>
		public int InsIndex = -1;
		/// <summary>The node that a project node is a link to (null for none).</summary>
		public ProjectNode LinkTo;
		public bool Erased;
		/// <summary>The nodes of a project by id.</summary>
		public Dictionary<Guid, ProjectNode> Nodes;
		/// <summary>The object whose change an open document transaction of a project records.</summary>
		public Guid TriggerObject;
		public int OpenTransactions;

		/// <summary>A new project for a document.</summary>
		public static ProjectNode NewProject(Drawing document)
		{
			ProjectNode project = new ProjectNode { Kind = ProjectNodeKind.Project, Type = "project", Document = document };
			project.Project = project;
			project.Nodes = new Dictionary<Guid, ProjectNode> { { project.Id, project } };
			return project;
		}

		/// <summary>Adds a child node of a kind and type.</summary>
		public ProjectNode Add(ProjectNodeKind kind, string type)
		{
			ProjectNode node = new ProjectNode { Kind = kind, Type = type ?? string.Empty, Name = type ?? string.Empty, Parent = this, Project = Project };
			Children.Add(node);
			Project.Nodes.Add(node.Id, node);
			return node;
		}

		/// <summary>The child nodes of a kind (and type, unless it is null) that are not erased.</summary>
		public List<ProjectNode> ChildrenOf(ProjectNodeKind kind, string type)
		{
			return Children.FindAll(c => !c.Erased && c.Kind == kind && (type == null || c.Type == type));
		}

		/// <summary>The nearest project node (or project) above this node.</summary>
		public ProjectNode ContextParent
		{
			get
			{
				ProjectNode node = Parent;
				while (node != null && node.Kind != ProjectNodeKind.Node && node.Kind != ProjectNodeKind.Project)
					node = node.Parent;
				return node;
			}
		}

		public ProjectNode Find(Guid id)
		{
			ProjectNode node;
			return Project.Nodes.TryGetValue(id, out node) && !node.Erased ? node : null;
		}

		/// <summary>Erases the node with its subtree; it leaves its groups.</summary>
		public void Erase()
		{
			Erased = true;
			foreach (ProjectNode child in Children)
				child.Erase();
			foreach (ProjectNode node in Project.Nodes.Values)
				node.Items.Remove(this);
		}

		/// <summary>The main object node of a drawing's object in a project (not one it has under a node by a name), or null.</summary>
		public ProjectNode FindObjectNode(Guid objectId)
		{
			object named;
			foreach (ProjectNode node in Project.Nodes.Values)
				if (!node.Erased && node.Kind == ProjectNodeKind.Object && node.ObjectId == objectId
					&& !(node.Parent.Properties((int)McProperties.PropertyType.System).TryGetValue("NamedNodeId", out named) && !string.IsNullOrEmpty((string)named)))
					return node;
			return null;
		}
	}

	/// <summary>The project trees of the documents.</summary>
	public static class Projects
	{
		/// <summary>The project of each document, kept as long as the document lives.</summary>
		private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Drawing, ProjectNode> projects = new System.Runtime.CompilerServices.ConditionalWeakTable<Drawing, ProjectNode>();

		/// <summary>The project of a document, or null.</summary>
		public static ProjectNode Of(Drawing document)
		{
			ProjectNode project;
			return document != null && projects.TryGetValue(document, out project) ? project : null;
		}

		/// <summary>Makes a new project for a document (in place of one it had).</summary>
		public static ProjectNode Create(Drawing document)
		{
			ProjectNode project = ProjectNode.NewProject(document);
			projects.Remove(document);
			projects.Add(document, project);
			return project;
		}
	}
}

internal partial class BasePrjNodeHandle
{
	internal unsafe BasePrjNodeHandle(IUnknown* unknown)
	{
		BasePrjNode = (IMcBasePrjNode*)unknown;
	}

	private unsafe void wus()
	{
		BasePrjNode = null;
	}
}

internal partial class PrjNodeHandle
{
	internal unsafe PrjNodeHandle(IUnknown* unknown)
	{
		PrjNode = (IMcPrjNode*)unknown;
	}

	private unsafe void wva()
	{
		PrjNode = null;
	}
}

internal partial class ProjectHandle
{
	internal unsafe ProjectHandle(IUnknown* unknown)
	{
		Project = (IMcProject*)unknown;
	}

	private unsafe void wvc()
	{
		Project = null;
	}
}

internal partial class ObjNodeHandle
{
	internal unsafe ObjNodeHandle(IUnknown* unknown)
	{
		ObjNode = (IMcObjNode*)unknown;
	}

	private unsafe void wuu()
	{
		ObjNode = null;
	}
}

internal partial class InsertionNodeHandle
{
	internal unsafe InsertionNodeHandle(IUnknown* unknown)
	{
		InsertionNode = (IMcInsertionNode*)unknown;
	}

	private unsafe void wuw()
	{
		InsertionNode = null;
	}
}

internal partial class NodeGroupHandle
{
	internal unsafe NodeGroupHandle(IUnknown* unknown)
	{
		NodeGroup = (IMcNodeGroup*)unknown;
	}

	private unsafe void wuy()
	{
		NodeGroup = null;
	}
}

internal partial class ObjectAdapterHandle
{
	internal unsafe ObjectAdapterHandle(IUnknown* unknown)
	{
		ObjectAdapter = (IMcObjectAdapter*)unknown;
	}

	private unsafe void wve()
	{
		ObjectAdapter = null;
	}
}

/// <summary>A smart pointer of a native interface taken from an object's IUnknown: in the stand-in, the object's own pointer.</summary>
internal unsafe class InterfacePtr<T> : IDisposable where T : unmanaged
{
	private T* p;

	internal InterfacePtr(IUnknown* unknown)
	{
		p = (T*)unknown;
	}

	public static implicit operator T*(InterfacePtr<T> ptr)
	{
		return ptr.p;
	}

	public void Dispose()
	{
		p = null;
	}
}

internal sealed unsafe class IMcProjectTransactionPtr : InterfacePtr<IMcProjectTransaction>
{
	internal IMcProjectTransactionPtr(IUnknown* unknown) : base(unknown) { }
}

internal sealed unsafe class IMcProjectObjectTransactionPtr : InterfacePtr<IMcProjectObjectTransaction>
{
	internal IMcProjectObjectTransactionPtr(IUnknown* unknown) : base(unknown) { }
}

internal sealed unsafe class IMcProjectUndoRedoControllerPtr : InterfacePtr<IMcProjectUndoRedoController>
{
	internal IMcProjectUndoRedoControllerPtr(IUnknown* unknown) : base(unknown) { }
}
