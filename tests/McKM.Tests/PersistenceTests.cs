using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using McKM.Facade;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase.Serialization;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Runtime;
using Xunit;

namespace McKM.Tests
{
	/// <summary>
	/// 008's objects written to a drawing's data and read back as the host does on save and load
	/// (SerializeToBytes and DeserializeNewFromBytes: McStream for the objects that support it,
	/// McSerializationInfo otherwise), made through their classes as the code makes them past the
	/// licence gate.
	/// </summary>
	[Collection("host")]
	public class PersistenceTests : Host
	{
		/// <summary>The object written and read back as a new object, which writes the same data again.</summary>
		private static T WrittenAndReadBack<T>(T obj) where T : McEntity
		{
			byte[] data = obj.DbEntity.SerializeToBytes();
			Assert.NotNull(data);
			T copy = Assert.IsType<T>(McEntity.DeserializeNewFromBytes(data));
			Assert.NotSame(obj, copy);
			Assert.Equal(data, copy.DbEntity.SerializeToBytes());
			return copy;
		}

		[Fact]
		public void KmObjectsComeBackWithTheirValues()
		{
			Assert.True(WrittenAndReadBack(new KmObjectInstance(true, true)).Is3d);

			KmPlateInstance plate = new KmPlateInstance(false);
			Assert.True(plate.SetThickness(14, false, false));
			Assert.Equal(14, WrittenAndReadBack(plate).Thickness);

			KmPileInst pile = new KmPileInst();
			Assert.True(pile.SetPileDesignation("С1", false));
			Assert.Equal("С1", WrittenAndReadBack(pile).PileDesignation);

			KmFenceInst fence = new KmFenceInst();
			fence.Count_n = 4;
			Assert.Equal(4, WrittenAndReadBack(fence).Count_n);

			KmJointInstance joint = new KmJointInstance();
			joint.SetDesignationJoint("У1", false);
			WrittenAndReadBack(joint);
			WrittenAndReadBack(new KmJointMark());
			WrittenAndReadBack(new KmJoint3dInstance());
			WrittenAndReadBack(new KmOnlyTextNote());
			WrittenAndReadBack(new KmWeldInst());
			WrittenAndReadBack(new KmWeldedSeam3d());
			WrittenAndReadBack(new KmParametricObject());
			WrittenAndReadBack(new KmParametricProfile());
			WrittenAndReadBack(new KmParametricAngle());

			// a bolted connection gets its parts as a joint set of parametric objects (the engine
			// stand-in writes no parametric object to a stream: the screw is read with its defaults)
			McStream set = new McStream(McStream.ContentType.PlatformIndependent);
			set.PutVersion(1, 0);
			set.PutInt(1);
			new McParametricObject().DbEntity.write(set);
			set.WriteVersionBlockEnd();
			KmBoltedConnectionInstance bolts = new KmBoltedConnectionInstance(false);
			Assert.True(bolts.SetJointStream(set.ToString(true)));
			Assert.True(bolts.SetViewSide(McParametricObject.ViewType.Top));
			Assert.Equal(McParametricObject.ViewType.Top, WrittenAndReadBack(bolts).ViewSide);
		}

		/// <summary>The object written as keyed values of McSerializationInfo, read into the copy given.</summary>
		private static T ReadFromKeyedValues<T>(IMcSerializable obj, T copy) where T : IMcSerializable
		{
			McSerializationContext context = new McSerializationContext(null, false);
			context.CurrentObject = obj;
			byte[] data = new McSerializer().WriteObject(new StreamingContext(StreamingContextStates.All, context)).ToArray();
			context = new McSerializationContext(null, false);
			context.CurrentObject = copy;
			Assert.NotNull(new McSerializer().ReadObject(new MemoryStream(data), new StreamingContext(StreamingContextStates.All, context)));
			return copy;
		}

		/// <summary>A fence written as keyed values of McSerializationInfo and read into a new fence.</summary>
		[Fact]
		public void AFenceReadFromItsKeyedValuesComesBackWithItsLengths()
		{
			KmFenceInst fence = new KmFenceInst();
			object stored = null;
			Assert.True(fence.SetPropertyValue("l7", 250.0, ref stored));
			KmFenceInst copy = ReadFromKeyedValues(fence, new KmFenceInst());
			Assert.Equal(250, copy.Len_l7);
		}

		/// <summary>An element of a construct with its section cached, written as keyed values of McSerializationInfo and read into a new element.</summary>
		[Fact]
		public void AnElementReadFromItsKeyedValuesComesBackWithItsCachedSection()
		{
			System.Reflection.FieldInfo cache = typeof(StdItem).GetField("m_TwoDimCentratedSimpleSection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			StdItem item = new StdItem(null, 3, false);
			cache.SetValue(item, new System.Collections.Generic.List<EntityGeometry> { new EntityGeometry(new LineSeg3d(Point3d.Origin, new Point3d(100, 0, 0))) });
			StdItem copy = ReadFromKeyedValues(item, new StdItem());
			EntityGeometry section = Assert.Single((System.Collections.Generic.List<EntityGeometry>)cache.GetValue(copy));
			Assert.Equal(100, section.AsCurve().GetLength(), 6);
		}

		/// <summary>A joint marker drawn as a circle, written and read back as a new marker.</summary>
		[Fact]
		public void AJointMarkerComesBackWithItsMarkerType()
		{
			KmJointMark marker = new KmJointMark();
			object stored = null;
			Assert.True(marker.SetPropertyValue("markType", Resources.Strings.JMCircle, ref stored));
			Assert.Equal(Resources.Strings.JMCircle, WrittenAndReadBack(marker).GetProperty("markType").GetValue());
		}

		/// <summary>The settings of a Part type with a Plate subtype, which has both kinds of mark note, written to XML and read back.</summary>
		[Fact]
		public void APartTypeWithAPlateSubtypeComesBackFromXmlWithBothMarkNotes()
		{
			SpecTypeSettings settings = new SpecTypeSettings(new SpecTypeID("Part", "Plate"));
			settings.SetMarkNoteType(KmObject.KmMarkNoteType.kPositionNote);
			settings.SetMarkContentType(KmObject.KmMarkContentType.kDesignation);
			settings.SetBoltedConnMarkNoteType(KmBoltedConnectionInstance.MarkNoteType.Comb);
			settings.SetBoltedConnMarkContentType(KmBoltedConnectionInstance.MarkNoteFlags.Standard);
			XmlDocument doc = new XmlDocument();
			XmlElement projection = doc.CreateElement("Projection");
			Assert.Equal(hresult.s_Ok, settings.write(doc, projection));
			Assert.Equal(hresult.s_Ok, SpecTypeSettings.ReadFromXml(out SpecTypeSettings read, (XmlElement)projection.FirstChild));
			read.GetMarkNoteType(out KmObject.KmMarkNoteType note, out _);
			read.GetMarkContentType(out KmObject.KmMarkContentType content, out _);
			read.GetBoltedConnMarkNoteType(out KmBoltedConnectionInstance.MarkNoteType boltedNote, out _);
			read.GetBoltedConnMarkContentType(out KmBoltedConnectionInstance.MarkNoteFlags boltedContent, out _);
			Assert.Equal(KmObject.KmMarkNoteType.kPositionNote, note);
			Assert.Equal(KmObject.KmMarkContentType.kDesignation, content);
			Assert.Equal(KmBoltedConnectionInstance.MarkNoteType.Comb, boltedNote);
			Assert.Equal(KmBoltedConnectionInstance.MarkNoteFlags.Standard, boltedContent);
		}

		[Fact]
		public void AParametricObjectComesBackJoinedToItsJoints()
		{
			KmJoint3dInstance joint = new KmJoint3dInstance();
			Assert.True(joint.DbEntity.AddToCurrentDocument());
			KmParametricObject part = new KmParametricObject();
			Assert.True(part.AttachToJoint(joint.ID));
			Assert.Equal(new[] { joint.ID }, WrittenAndReadBack(part).GetJointIds());
		}

		[Fact]
		public void RfObjectsComeBackWithTheirValues()
		{
			RfBarInstance bar = new RfBarInstance();
			Assert.True(bar.SetBaseShape(new LineSeg3d(new Point3d(0, 0, 0), new Point3d(1500, 0, 0))));
			Assert.Equal(1500, WrittenAndReadBack(bar).GetBaseLength(), 6);

			RfGridInstance grid = new RfGridInstance();
			Assert.True(grid.SetWidth(2400));
			Assert.Equal(grid.Width, WrittenAndReadBack(grid).Width);

			RfAreaInstance area = new RfAreaInstance();
			Assert.True(area.SetReinforcementRotation(30));
			WrittenAndReadBack(area);

			RfContourInstance contour = new RfContourInstance();
			Assert.True(contour.SetMark("B25"));
			Assert.Equal("B25", WrittenAndReadBack(contour).Mark);

			RfFrameInstance frame = new RfFrameInstance();
			frame.RangesCount = 3;
			Assert.Equal(3, WrittenAndReadBack(frame).RangesCount);

			RfDistributionInstance distribution = new RfDistributionInstance();
			Assert.True(distribution.SetVerticalDisplacement(50));
			Assert.Equal(50, WrittenAndReadBack(distribution).VerticalDisplacement);
		}

		/// <summary>test_tableExt's object is written with the type of its extension (a table), which a drawing opened again reads.</summary>
		[Fact]
		public void ATableExtensionIsWrittenWithTheTypeOfItsExtension()
		{
			McStream stream = new McStream();
			Assert.Equal(hresult.s_Ok, new McTableExt(CreateObjectFlags.None).write(stream));
			stream.SeekStart();
			short major, minor;
			Assert.True(stream.GetVersion(out major, out minor));
			Assert.True(stream.GetVersion(out major, out minor));
			System.Guid type = System.Guid.Empty;
			Assert.True(stream.GetGUID(ref type));
			Assert.Equal(Pelvira.Symbols.Tables.McTable.TypeID, type);
		}

		/// <summary>A closed rectangle of the drawing (a standard geometry object); its handle, as the prompts name it.</summary>
		private static string Rectangle(double x0, double y0, double x1, double y1)
		{
			Polyline3d pline = new Polyline3d();
			pline.Points.Add(new Point3d(x0, y0, 0));
			pline.Points.Add(new Point3d(x1, y0, 0));
			pline.Points.Add(new Point3d(x1, y1, 0));
			pline.Points.Add(new Point3d(x0, y1, 0));
			pline.SetClosed(true);
			DbGeometry geometry = new DbGeometry();
			geometry.Geometry = pline;
			Assert.True(McObjectManager.Add2Document(geometry.DbEntity));
			return Database.Active.Objects.Single(o => o.Managed == geometry).Handle.ToString("X");
		}

		[Fact]
		public void FacadeObjectsComeBackWithTheirValues()
		{
			// the region is placed on the contours picked (the longest bounds it, the other is a hole)
			NativeHost.Input = new System.IO.StringReader(Rectangle(0, 0, 6000, 3000) + "\n" + Rectangle(1000, 1000, 2000, 2000) + "\n\n");
			FcRegion region = new FcRegion();
			Assert.Equal(hresult.s_Ok, region.PlaceObject(McEntity.PlaceFlags.Normal));
			WrittenAndReadBack(region);
			WrittenAndReadBack(new FcOpening());
		}

		[Fact]
		public void ViewsAndAssembliesComeBackWithTheirValues()
		{
			WrittenAndReadBack(new KmViewInstance());
			Km3dViewCube cube = new Km3dViewCube();
			Assert.True(cube.SetCubeName("А-А", false));
			Assert.Equal("А-А", WrittenAndReadBack(cube).ViewCubeName);
			WrittenAndReadBack(new KmAsmOccInst(false));
		}

		/// <summary>A plate's data in the older form (keyed values of McSerializationInfo, version 3.0), as an older version wrote it.</summary>
		private sealed class OlderForm : IMcSerializable
		{
			/// <summary>The data under the plate's class name, as the serializer writes a plate.</summary>
			private sealed class KmPlateInstance : IMcSerializable
			{
				public hresult OnMcSerialization(McSerializationInfo info)
				{
					Polyline3d contour = new Polyline3d();
					contour.Points.Add(new Point3d(0, 0, 0));
					contour.Points.Add(new Point3d(400, 0, 0));
					contour.Points.Add(new Point3d(400, 300, 0));
					contour.SetClosed(true);
					bool written = info.Add("Major", 3) && info.Add("Minor", 0) && info.Add("StdPartUID", 0L)
						&& info.Add("TypeDim", "") && info.Add("Designation", "") && info.Add("Name", "Лист")
						&& info.Add("Length", 400.0) && info.Add("Width", 300.0) && info.Add("Thickness", 13.0)
						&& info.Add("Mass", 12.2) && info.Add("Area", 0.12) && info.Add("Material", "С245")
						&& info.Add("Standard", "ГОСТ 27772-2015") && info.Add("Density", 7850.0) && info.Add("InSpec", true)
						&& info.Add("tfm", Matrix3d.Identity) && info.Add("contourExt", contour) && info.Add("holesCount", 0)
						&& info.Add("idMark", McObjectId.Null) && info.Add("IdHostView", McObjectId.Null) && info.Add("_strID", "")
						&& info.Add("_PropSyncVal", 0) && info.Add("CorrugationType", "") && info.Add("ScriptListNumber", 0.0)
						&& info.Add("i3d", 0);
					return written ? hresult.s_Ok : hresult.e_Fail;
				}

				public hresult OnMcDeserialization(McSerializationInfo info) { return hresult.e_NotImplemented; }
			}

			public static byte[] Plate()
			{
				McSerializationContext context = new McSerializationContext(null, false);
				context.CurrentObject = new KmPlateInstance();
				return new McSerializer().WriteObject(new StreamingContext(StreamingContextStates.All, context)).ToArray();
			}

			public hresult OnMcSerialization(McSerializationInfo info) { return hresult.e_NotImplemented; }

			public hresult OnMcDeserialization(McSerializationInfo info) { return hresult.e_NotImplemented; }
		}

		[Fact]
		public void APlateCopiedInItsOlderFormGetsItsStandardOfMaterialWhenTheCommandEnds()
		{
			KmPlateInstance plate = new KmPlateInstance(false);
			Assert.True(McObjectManager.Add2Document(plate.DbEntity));
			// the host copies the plate of an older drawing: it reads the older data into the copy
			McContext.RegisterCommand("testCopyOlderPlate", delegate
			{
				McObjectManager.CurrentCommandMode = McObjectManager.CommandMode.MoveCopy;
				McSerializationContext context = new McSerializationContext(plate.DbEntity.Document, false);
				context.CurrentObject = plate;
				Assert.NotNull(new McSerializer().ReadObject(new MemoryStream(OlderForm.Plate()), new StreamingContext(StreamingContextStates.All, context)));
				McObjectManager.CurrentCommandMode = McObjectManager.CommandMode.None;
				Assert.Equal("", plate.DbEntity.Params.GetStringParam(22001));
			}, CommandFlags.Modal);
			Assert.True(Run("testCopyOlderPlate", out string printed));
			Assert.Equal("", printed);
			Assert.Equal(13, plate.Thickness);
			Assert.Equal("ГОСТ 27772-2015", plate.DbEntity.Params.GetStringParam(22001));
		}
	}
}
