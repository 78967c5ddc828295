using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Xunit;

namespace Core024.Tests
{
	[Collection("host")]
	public class SymbolTests
	{
		/// <summary>
		/// A symbol made and added as 004's API tests do (T_SYMBOLS_CREATE_GRAD_MCAD,
		/// _HOLECHART_MCAD): the drawing holds it as its own class, and its properties read back
		/// through the database entity.
		/// </summary>
		[Fact]
		public void SymbolAddedToTheDrawingIsFoundWithItsClassAndProperties()
		{
			NativeHost.Start();
			Database.Reset();
			Database.NewDocument("Drawing1.dwg");
			McConeAngle cone = new McConeAngle();
			cone.Position = new Point3d(10, 20, 0);
			cone.Type = McConeAngle.ConeType.TaperRight;
			cone.View = McConeAngle.ConeView.cvSymbolRight | McConeAngle.ConeView.Percent;
			McDbEntity entity = cone.DbEntity;
			Assert.True(entity.AddToCurrentDocument());
			entity.Update();

			long handle = 0;
			McObjectId document = McObjectId.Null;
			entity.ID.ToHandle(ref handle, ref document);
			McObjectId id = McObjectId.FromHandle(handle);
			Assert.Equal("McConeAngle", id.GetObject().GetType().Name);
			McDbEntity found = id.GetObjectOfType<McDbEntity>();
			Assert.Equal(new Point3d(10, 20, 0), found.ObjectProperties.GetProperty("Position").GetValue());
			Assert.Equal(McConeAngle.ConeType.TaperRight, id.GetObjectOfType<McConeAngle>().Type);
			Assert.Equal((McConeAngle.ConeView)49, id.GetObjectOfType<McConeAngle>().View);
			Assert.Equal(id, cone.Cast<McCdEntity>().ID);

			McCoordSystem cs = new McCoordSystem();
			cs.CreateTable(McCoordSystem.TableTypes.kttHoleTable);
			Assert.False(cs.CreateTable(McCoordSystem.TableTypes.kttHoleTable));
			cs.CreateTable(McCoordSystem.TableTypes.kttListOfCoordinates);
			Assert.True(cs.DbEntity.AddToCurrentDocument());
			Assert.Equal(new[] { McCoordSystem.TableTypes.kttHoleTable, McCoordSystem.TableTypes.kttListOfCoordinates },
				cs.ID.GetObjectOfType<McCoordSystem>().Tables);
		}

		/// <summary>
		/// 004's hole fill test switches the sectors and views of a new hole fill by name through
		/// its entity's properties: a new hole fill has them all, and they stay with it in the drawing.
		/// </summary>
		[Fact]
		public void NewHoleFillHasItsSwitchesAsEntityProperties()
		{
			NativeHost.Start();
			Database.Reset();
			Database.NewDocument("Drawing1.dwg");
			McHoleFill fill = new McHoleFill();
			fill.Radius = 5;
			fill.DbEntity.ObjectProperties.GetProperty("HF3").SetValue(true);
			fill.DbEntity.ObjectProperties.GetProperty("HFShowText").SetValue(false);
			Assert.True(fill.DbEntity.AddToCurrentDocument());

			McProperties properties = fill.ID.GetObjectOfType<McDbEntity>().ObjectProperties;
			Assert.Equal(true, properties.GetProperty("HF3").GetValue());
			Assert.Equal(false, properties.GetProperty("HF1").GetValue());
			Assert.Equal(false, properties.GetProperty("HFShowText").GetValue());
			Assert.Equal(5.0, properties.GetProperty("Radius").GetValue());
		}

		/// <summary>
		/// A mark's leader as 004's tests build it (branches added to the sign, then arrows set on
		/// all of them): the branches and their arrows belong to the mark's entity, and an arrow is
		/// found at the point its branch shows.
		/// </summary>
		[Fact]
		public void LeaderBranchesAndArrowsStayWithTheirSymbol()
		{
			McMark mark = new McMark();
			mark.Origin = new Point3d(50, 50, 0);
			mark.Leader.AddSegment(new Point3d(0, 0, 0), mark.Origin);
			mark.Leader.AddSegment(new Point3d(0, 10, 0), mark.Origin);
			mark.Leader.SetArrows(Arrows.Dotsmall, 5);
			Assert.True(mark.Leader.SetArrow(Arrows.Open, 1));
			Assert.False(mark.Leader.SetArrow(Arrows.Open, 2));

			McBaseLeader leader = mark.Leader;
			Assert.Equal(new[] { Arrows.Dotsmall, Arrows.Open }, leader.Childs.Select(s => s.Arrow).ToArray());
			Assert.Equal(1, leader.FindArrowID(new Point3d(0.5, 10, 0), 1));
			Assert.Equal(Arrows.Unknown, leader.FindArrowType(mark.Origin, 1));
			Assert.Empty(new McMark().Leader.Childs);
		}

		/// <summary>004's section test adds the points of the trajectory one by one: the native section has them after each change.</summary>
		[Fact]
		public void SectionHasThePointsOfItsTrajectoryAsTheyChange()
		{
			McSectionVS section = new McSectionVS();
			section.Points.Add(new Point3d(0, 0, 0));
			section.Points.Add(new Point3d(10, 0, 0));
			section.Points.Add(new Point3d(10, 5, 0));
			section.Points.RemoveAt(0);
			Assert.Equal(new[] { new Point3d(10, 0, 0), new Point3d(10, 5, 0) }, section.DbEntity.ObjectProperties.GetProperty("Points").GetValue());
		}

		/// <summary>
		/// An axis made as 003's floor plans make one (CreateAxis, then its ends set through the
		/// linear axis): it keeps its marker text and its ends in the drawing, where the entity's
		/// properties show them; as a circle axis it has no linear methods.
		/// </summary>
		[Fact]
		public void AxisKeepsItsKindEndsAndMarkerInTheDrawing()
		{
			NativeHost.Start();
			Database.Reset();
			Database.NewDocument("Drawing1.dwg");
			McAxisEntity axisEntity = new McAxisEntity();
			axisEntity.Axis.TypeAxis = Axis_type.Axis_type_linear;
			axisEntity.Axis.Methods.Markers.First.Value = "A";
			McBasicAxis.McAxisSpecificLinear linear = axisEntity.Axis;
			linear.StartPoint = new Point3d(0, 5, 0);
			linear.EndPoint = new Point3d(0, 6, 0);
			Assert.True(axisEntity.DbEntity.AddToCurrentDocument());

			McAxisEntity found = axisEntity.ID.GetObjectOfType<McAxisEntity>();
			Assert.Equal(new Point3d(0, 6, 0), found.DbEntity.ObjectProperties.GetProperty("Axis end").GetValue());
			McBasicAxis.McMarkers markers = found.Axis.Methods.Markers;
			Assert.Equal(new[] { "A" }, markers.Select(m => m.Value));
			Assert.Null(markers[1]);
			Assert.True(((McBasicAxis.McAxisSpecificLinear)found.Axis).isParallelTo(axisEntity));

			found.Axis.TypeAxis = Axis_type.Axis_type_circ;
			Assert.IsType<McBasicAxis.McAxisSpecificCirc>(axisEntity.Axis.Methods);
			Assert.Null((McBasicAxis.McAxisSpecificLinear)axisEntity.Axis);
		}
	}
}
