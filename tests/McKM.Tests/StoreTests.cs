/*
 * Checks the material store against the running host. Setting the standard parameter raises the
 * change event and fills the list of materials for that standard. A materials XML file yields
 * standards only when its Standard elements sit under a Standards element. The handler and the
 * temporary file are removed in finally blocks, so later tests in the shared host collection do
 * not inherit them.
 */
using System;
using System.IO;
using System.Linq;
using McKM.UI;
using Pelvira.AplicationServices;
using Xunit;

namespace McKM.Tests
{
	/// <summary>The material store: the standards of the materials file and the materials of the standard in use.</summary>
	[Collection("host")]
	public class StoreTests : Host
	{
		[Fact]
		public void TheMaterialsOfTheStandardInUseAreListedAndAChangeOfStandardIsTold()
		{
			int told = 0;
			EventHandler onChanged = (sender, e) => told++;
			MaterialStore.OnMaterialStandardChanged += onChanged;
			try
			{
				// The list starts empty, so this test relies on no standard having been chosen
				// yet.
				Assert.Empty(MaterialStore.MaterialListForCurrentStandard);
				McParamManager.SetParam("ГОСТ 27772-88", MaterialStore.PID_MATERIAL_STANDARD);
				// One SetParam call must raise the event exactly once; the counter would also
				// catch a repeated notification.
				Assert.Equal(1, told);
				Assert.Contains("С255", MaterialStore.MaterialListForCurrentStandard);
				Assert.Equal(MaterialStore.MaterialListForCurrentStandard, MaterialStore.BentSectionMaterialsList);
				// The same name in lower case matches no standard, so the list goes back to empty.
				McParamManager.SetParam("гост 27772-88", MaterialStore.PID_MATERIAL_STANDARD);
				Assert.Empty(MaterialStore.MaterialListForCurrentStandard);
			}
			finally
			{
				MaterialStore.OnMaterialStandardChanged -= onChanged;
			}
		}

		[Fact]
		public void TheMaterialsFileIsReadStandardByStandardAndAFileWithoutStandardsGivesNone()
		{
			string path = Path.GetTempFileName();
			try
			{
				File.WriteAllText(path, "<root><Standards><Standard Name=\"A\"><Material Name=\"S1\"/><Material/></Standard>"
					+ "<Standard Name=\"B\"><Material Name=\"S2\"/></Standard></Standards></root>");
				var standards = MaterialStore.GetMaterialStandards(path);
				Assert.Equal(new[] { "A", "B" }, standards.Select(s => s.Name));
				// A Material element without a Name attribute reads as an empty string rather than
				// being skipped.
				Assert.Equal(new[] { "S1", "" }, standards[0].Materials);
				// This file has a Standard with no Standards element around it.
				File.WriteAllText(path, "<root><Standard Name=\"A\"><Material Name=\"S1\"/></Standard></root>");
				Assert.Empty(MaterialStore.GetMaterialStandards(path));
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
