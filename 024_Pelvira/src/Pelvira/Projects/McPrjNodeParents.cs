namespace Pelvira.Projects {
// The parent of a node, of the kind that holds it: an object node sits in an insertion; nodes,
// insertions and groups sit in a node.

public partial class McPrjNode {
  public new McPrjNode Parent {
    get { return base.Parent as McPrjNode; }
  }
}

public partial class McInsertionNode {
  public new McPrjNode Parent {
    get { return base.Parent as McPrjNode; }
  }
}

public partial class McNodeGroup {
  public new McPrjNode Parent {
    get { return base.Parent as McPrjNode; }
  }
}

public partial class McObjNode {
  public new McInsertionNode Parent {
    get { return base.Parent as McInsertionNode; }
  }
}
}
