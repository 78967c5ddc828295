/*
 * Checks the project tree in a fresh drawing. Projects are created on request and then found by
 * type name, and nodes are found by type or by GUID. Properties set through one reference to a
 * node are seen through another. An entity set on a node appears under an insertion as an object
 * node. Erasing a node removes its subtree and its group memberships.
 */
using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Projects;
using Xunit;

namespace ObjectModel.Tests
{
	[Collection("host")]
	public class ProjectTests
	{
		public ProjectTests()
		{
			NativeHost.Start();
			Database.Reset();
			Database.NewDocument("Drawing1.dwg");
		}

		[Fact]
		public void ProjectTreeMadeOnRequestFindsNodesByTypeAndIdAndHoldsObjects()
		{
			Assert.Null(McProjectManager.GetProject("TCM"));
			McProject project = McProjectManager.GetProject(McProjectManager.GetPrjType.CreateNew, "TCM");
			Assert.Equal(project.ID, McProjectManager.GetProject("TCM").ID);
			McPrjNode root = project.GetRootNode("TCM", true);
			// With create set to false, a missing root gives null.
			Assert.Same(null, project.GetRootNode("ARCH", false));

			McPrjNode plate = root.Create("metaplates").Create("metaplate");
			root.Create("metaplates");
			// Two containers of the same type are both kept. GetChildNode finds plate through the
			// first container, because the second has no children.
			Assert.Equal(2, root.GetChildNodes("metaplates").Count);
			Assert.Equal(plate.ID, root.GetChildNode("metaplates").GetChildNode("metaplate").ID);
			McPrjNode found = project.GetNode(plate.ID.ToGuid()).Cast<McPrjNode>();
			Assert.Equal("metaplate", found.NodeType);
			plate.ObjectProperties["objType"] = "plate";
			Assert.Equal("plate", found.ObjectProperties["objType"]);
			Assert.Equal(root.ID, found.ContextParent.ContextParent.ID);

			TestBox box = new TestBox { Width = 1 };
			Assert.True(box.DbEntity.AddToCurrentDocument());
			// Setting the object at index 1 creates insertions up to that index. That makes two
			// insertions, and index 0 holds no object node.
			Assert.True(found.SetObject(box.DbEntity, 1, "view"));
			Assert.Equal(2, plate.GetInsertions(false).Count);
			Assert.Null(plate.GetFirstObjectNode(0));
			Assert.Equal(new[] { box.ID }, plate.GetInsertions(false)[1].GetObjectIDs());
			McObjNode objNode = plate.GetFirstObjectNode(1);
			Assert.Equal(box.ID, objNode.GetObject(false).ID);
			Assert.Equal(objNode.ID, box.DbEntity.ProjectNode.ID);
			// From the object node, Parent leads to the insertion and ContextParent leads on to
			// plate.
			Assert.Equal(plate.ID, box.DbEntity.ProjectNode.Parent.ContextParent.ID);
		}

		[Fact]
		public void ErasedNodeLeavesTreeAndGroups()
		{
			McProject project = McProjectManager.GetProject(McProjectManager.GetPrjType.Auto, "ARCH");
			McPrjNode root = project.GetRootNode("ARCH", true);
			McPrjNode storey = root.Create("storey");
			McPrjNode wall = storey.Create("wall");
			McNodeGroup group = root.CreateGroup("walls");
			group.Items.Add(wall);
			// Adding the same node twice leaves a single item in the group.
			group.Items.Add(wall);
			Assert.Equal(1, group.Items.Count);
			Assert.Equal(group.ID, wall.GroupedBy("walls")[0].ID);
			Assert.Empty(wall.GroupedBy("doors"));

			// Erasing storey also removes wall: it can no longer be found by GUID and it leaves
			// the group.
			Assert.True(storey.Erase(false));
			Assert.Null(project.GetNode(wall.ID.ToGuid()));
			Assert.Empty(root.GetChildNodes());
			Assert.Empty(group.Items);
			Assert.False(project.Erase());
		}
	}
}
