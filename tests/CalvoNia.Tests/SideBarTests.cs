/*
 * Tests the Connection tab that the host's project side bar shows once it is built after a port
 * has been placed.
 */
using System.Linq;
using System.Windows.Forms;
using Pelvira.Engine;
using Pelvira.Projects;
using Xunit;

namespace CalvoNia.Tests
{
	/// <summary>The host's project side bar, with the "Connection" tab that CalvoNia adds when the host builds it.</summary>
	[Collection("host")]
	public class SideBarTests
	{
		public SideBarTests()
		{
			Host.Start();
		}

		[Fact]
		public void TheBuiltSideBarsConnectionTabShowsTheNetworkOfAPlacedPort()
		{
			Host.Run("Port", "0,0\n\n");
			// The bar is built after the port is placed, so the tab is added at build time and has
			// a network to show.
			NativeHost.BuildProjectBar();
			NetPrjSwitchTabForm tab = Assert.IsType<NetPrjSwitchTabForm>(McProjectManager.GetSideBar().GetActiveSubWindow());
			// the side bar shows the tab with the drawing's project
			Assert.True(tab.UpdateProject());
			TreeView networks = tab.Controls.OfType<TreeView>().Single();
			// Host.Nodes lists the nodes depth first: the network, then its groups, with the
			// placed port under Connectors.
			Assert.Equal(new[] { "Network1", "Equipment", "Traces", "Connectors", "Connector.1" }, Host.Nodes(networks.Nodes).Select(n => n.Text));
		}

		[Fact]
		public void RenamingAPortInTheConnectionTabLeavesTheNetworksNameAlone()
		{
			Host.Run("Port", "0,0\n\n");
			NativeHost.BuildProjectBar();
			NetPrjSwitchTabForm tab = (NetPrjSwitchTabForm)McProjectManager.GetSideBar().GetActiveSubWindow();
			tab.UpdateProject();
			TreeView networks = tab.Controls.OfType<TreeView>().Single();
			TreeNode port = Host.Nodes(networks.Nodes).Single(n => n.Text == "Connector.1");
			port.BeginEdit();
			networks.Controls.OfType<TextBox>().Single().Text = "Pump inlet";
			// EndEdit(false) accepts the edit rather than cancelling it, so the new name is
			// applied to the port alone.
			port.EndEdit(false);
			Assert.Equal("Network1", Main.NetSwitcher.ActiveManager.NetName);
		}
	}
}
