using System.Collections.Generic;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Engine;
using Pelvira.Symbols.Specification;
using Pelvira.Text;
using Pelvira.Text.RTF;
using Xunit;

namespace WinForms.Tests
{
	[Collection("host")]
	public class SpecificationTests
	{
		/// <summary>
		/// A position reference made from a leader's record, as 012 reads it (the leader's single
		/// item names its record; position and zone are fields 3 and 2; the zone is shown when
		/// parameter 7110 is on): the reference names the record, its position and its zone.
		/// </summary>
		[Fact]
		public void PositionReferenceTakesTheLeadersRecord()
		{
			NativeHost.Start();
			Database.Reset();
			Database.NewDocument("Drawing1.dwg");
			McObjectId specObject = NativeSpecification.InsertObject();
			NativeSpecification native = NativeSpecification.Of(specObject);
			native.AddRecord(new Dictionary<int, object> { { 5, "Втулка" }, { 3, 1 } });
			int bolt = native.AddRecord(new Dictionary<int, object> { { 5, "Болт" }, { 4, "М8" }, { 3, 2 }, { 2, "A3" } });
			McObjectId leaderId = NativeSpecification.InsertLeader(specObject, bolt);
			McParamManager.SetParam(true, 7110);

			McSpecLeader leader = leaderId.GetObjectOfType<McSpecLeader>();
			McSpecification spec = leader.GetSpecObjectID().GetObjectOfType<McSpecificationObject>().getSpecification();
			Assert.Equal(1, leader.GetItemCount());
			Assert.Equal(bolt, spec.FindRecord("Болт", "М8", -1));
			McEmbed reference = McEmbedHelper.MakeSpecificationPosRef(spec, leader.GetItem(0).iRecordId, leaderId);
			Assert.Equal("поз. 2 (зона A3)", reference.Value);
			Assert.Equal(bolt.ToString(), reference.Fields["record"]);
			Assert.Equal(specObject, new McObjectId(System.Guid.Parse(reference.Fields["spec"])));
			Assert.Null(McEmbedHelper.MakeSpecificationPosRef(spec, 7, leaderId).Type);
		}
	}
}
