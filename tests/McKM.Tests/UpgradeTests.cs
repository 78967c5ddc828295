using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Pelvira.Projects;
using Xunit;

namespace McKM.Tests
{
	/// <summary>
	/// A drawing's project stamped with an older KM version, upgraded step by step when KmProject
	/// opens it; one of a newer major version refused.
	/// </summary>
	[Collection("host")]
	public class UpgradeTests : Host
	{
		/// <summary>The drawing's new project with its TCM root stamped with a version, as the project keeps it.</summary>
		private static McPrjNode ProjectRoot(int major, int minor)
		{
			McPrjNode root = McProjectManager.GetProject(McProjectManager.GetPrjType.CreateNew, "TCM").GetRootNode("TCM", true);
			root.SetAdapterCLSID(KmUtil.KmPrjAdapterClassTypeID);
			root.ObjectProperties["kmProjVerMajor"] = major;
			root.ObjectProperties["kmProjVerMinor"] = minor;
			return root;
		}

		private static McPrjNode Child(McPrjNode parent, string type)
		{
			McPrjNode node = parent.Create(type);
			node.Name = type;
			return node;
		}

		[Fact]
		public void A2xProjectGetsItsPartsIntoItsGroupTheGroupUnderTheKmRootAndTypeIdsForTypeNames()
		{
			// before 3.0 a project kept its parts at its root and its groups only linked them
			McPrjNode root = ProjectRoot(2, 0);
			McPrjNode column = Child(Child(root, "kmobjs"), "kmobj");
			column.ObjectProperties["objType"] = "Колонна";
			McPrjNode part = Child(Child(root, "kmmetaobjs"), "kmmetaobj");
			part.ObjectProperties["objType"] = "Колонна";
			part.ObjectProperties["prtpos"] = "К1";
			part.GetOrCreateGroup("BoundKmObjs").Items.Add(column);
			McPrjNode group = Child(root, "kmconstruction");
			McPrjNode columnLink = Child(Child(group, "kmobjs"), "kmobjref");
			columnLink.LinkTo = column;
			columnLink.CreateInsertion("ins");
			Child(Child(group, "kmmetaobjs"), "kmmetaobjref").LinkTo = part;

			KmProject project = KmProject.GetCurrent();
			Assert.True(project.IsValid);
			Assert.Equal(5, root.ObjectProperties["kmProjVerMajor"]);
			Assert.Equal(2, root.ObjectProperties["kmProjVerMinor"]);
			string printed = Printed.ToString();
			Assert.True(printed.IndexOf(McKM.Resources.Strings.CvtProject) < printed.IndexOf(McKM.Resources.Strings.CvtCompleted));
			// 3.0: the group holds the part and its column, bound to each other; the root ones are gone
			Assert.Empty(root.GetChildNodes("kmobjs").Concat(root.GetChildNodes("kmmetaobjs")));
			McPrjNode movedPart = group.GetChildNode("kmmetaobjs").GetChildNodes("kmmetaobj").Single();
			McPrjNode movedColumn = group.GetChildNode("kmobjs").GetChildNodes("kmobj").Single();
			Assert.Equal(movedColumn.ID, movedPart.GetGroup("BoundKmObjs").Items.Single().ID);
			Assert.Single(movedColumn.GetInsertions(false));
			// 3.1: the group is under the KM root; 5.0: the type name became the id of the project's type
			KmGroup kmGroup = project.GetRootGroups(KmProject.PrjType.KM).Single();
			Assert.Equal(group.ID, kmGroup.PrjNode.ID);
			Assert.Equal("Column", movedPart.ObjectProperties["objType"]);
			Assert.Equal("Column", movedColumn.ObjectProperties["objType"]);
			Assert.Equal("К2", project.CreateMetaObject(kmGroup, "Column").PartPosition);
		}

		[Fact]
		public void AProjectOfANewerMajorVersionIsRefusedWithAMessageAndLeftAsItIs()
		{
			McPrjNode root = ProjectRoot(KmProject.s_curVerMajor + 1, 0);
			string shown = null;
			EventHandler close = (sender, e) =>
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList())
				{
					// Mono's message box keeps its text in a string field of the form
					shown = string.Join(" ", form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(form)));
					form.Close();
				}
			};
			Application.Idle += close;
			KmProject project;
			try
			{
				project = KmProject.GetCurrent();
			}
			finally
			{
				Application.Idle -= close;
			}
			Assert.False(project.IsValid);
			Assert.Contains("6.0", shown);
			Assert.Contains("5.2", shown);
			Assert.Equal(6, root.ObjectProperties["kmProjVerMajor"]);
			Assert.DoesNotContain(McKM.Resources.Strings.CvtProject, Printed.ToString());
		}
	}
}
