/*
 * Tests a 3D joint's scripts: a helper puts a joint holding one plate, component id0, into the
 * drawing, and each test sets scripts and calls OnUpdate to run them. One test covers the joint's
 * own script over its parameters; the other covers per-property scripts, their order, and the
 * errors OnUpdate prints for cycles and unknown names.
 */
using Xunit;

namespace McKM.Tests
{
	/// <summary>The scripts of a 3D joint, run by the core's McParser: the joint's own over its parameters, and its components' property scripts.</summary>
	[Collection("host")]
	public class ScriptTests : Host
	{
		/// <summary>A joint in the drawing holding one plate, its component "id0".</summary>
		private static KmJoint3dInstance JointWithPlate(out KmPlateInstance plate)
		{
			plate = new KmPlateInstance();
			Assert.True(plate.DbEntity.AddToCurrentDocument());
			var joint = new KmJoint3dInstance();
			Assert.True(joint.DbEntity.AddToCurrentDocument());
			// The plate becomes component id0, the name the scripts address.
			Assert.True(joint.IncludeObject(plate));
			return joint;
		}

		[Fact]
		public void TheJointsScriptSetsItsPartsFromItsParameters()
		{
			KmJoint3dInstance joint = JointWithPlate(out KmPlateInstance plate);
			Assert.True(joint.Parameters.Add("a", 150.0));
			// With a = 150: length is 150 * 2 = 300, and width is max(150, 90) - 50 = 100.
			joint.Script = "id0.plateLength = a * 2; id0.plateWidth = max(a, 90) - 50";
			joint.OnUpdate();
			Assert.Equal(300, plate.Length);
			Assert.Equal(100, plate.Width);
		}

		[Fact]
		public void PropertyScriptsRunInTheOrderTheyDependOnAndACycleOrAnUnknownNameIsReported()
		{
			KmJoint3dInstance joint = JointWithPlate(out KmPlateInstance plate);
			Assert.True(joint.SetScript("id0", "jtfm_ty", "id0.jtfm_ty = id0.jtfm_tx * 2"));
			// Set after jtfm_ty, which reads it, yet jtfm_ty still gets 7 * 2 = 14, so
			// dependencies and not the setting order decide when each script runs.
			Assert.True(joint.SetScript("id0", "jtfm_tx", "id0.jtfm_tx = 7"));
			Assert.True(joint.SetScript("id0", "jtfm_rx", "id0.jtfm_rx = id0.jtfm_ry"));
			Assert.True(joint.SetScript("id0", "jtfm_ry", "id0.jtfm_ry = id0.jtfm_rx + 1"));
			Assert.True(joint.SetScript("id0", "jtfm_tz", "id0.jtfm_tz = b + 1"));
			// The name property takes no script, so SetScript refuses it.
			Assert.False(joint.SetScript("id0", "name", "id0.name = 1"));
			// Only output printed from here on is checked.
			int start = Printed.GetStringBuilder().Length;
			joint.OnUpdate();
			string printed = Printed.ToString().Substring(start);
			IKmJoint3dComponent component = joint.ComponentTree.GetComponent("id0");
			Assert.True(component.GetPropertyValue("jtfm_tx", out object value));
			Assert.Equal(7.0, value);
			component.GetPropertyValue("jtfm_ty", out value);
			Assert.Equal(14.0, value);
			component.GetPropertyValue("jtfm_rx", out value);
			// jtfm_rx and jtfm_ry read each other, so the cycle leaves jtfm_rx at 0 and is
			// reported for both.
			Assert.Equal(0.0, value);
			Assert.Contains("id0.jtfm_rx: ERROR: Cycle calculations.: id0.jtfm_rx -> id0.jtfm_ry -> id0.jtfm_rx", printed);
			Assert.Contains("id0.jtfm_ry: ERROR: Cycle calculations.", printed);
			Assert.Contains("id0.jtfm_tz: Unknown variable \"b\".", printed);
		}
	}
}
