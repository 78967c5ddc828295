/*
 * Manages named wall groups for a room. A group is a set of contour segments (LoopIndex) stored as
 * "wallgroup" children of an XML node. The main wall group is never stored: it holds every segment
 * that no named group claims. RebuildContour builds each room loop offset inward by the
 * garnitures' wall thicknesses, and perimeters, segments and area are measured on those offset
 * contours. A "segment_count" signature of the contours is saved with the groups. The constructor
 * discards the groups when the signature no longer matches the geometry. Edits set a changed flag
 * that Save checks before rewriting the node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;

namespace Pelvira.Architecture
{
	class WallGroupsManager : IDisposable
	{
		public delegate void WallGroupChangedEvent(WallGroupsManager sender, bool geometry);

		/// <summary>
		/// The owner must already expose its garnitures and room source, because RebuildContour
		/// runs here.
		/// </summary>
		public WallGroupsManager(System.Xml.XmlNode node, ObjectInfo owner)
		{
			m_node = (XmlElement)node;
			string segmentCounts = m_node.GetAttribute("segment_count");
			foreach (var item in m_node.SelectNodes("wallgroup"))
			{
				List<LoopIndex> list = new List<LoopIndex>();
				XmlElement wallGroupNode = (XmlElement)item;
				string[] indexes = wallGroupNode.GetAttribute("value").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var segmentIndex in indexes)
				{
					list.Add(new LoopIndex(segmentIndex));
				}
				m_groups.Add(wallGroupNode.GetAttribute("name"), list);
			}

			m_owner = owner;
			RebuildContour();
			// A changed room outline invalidates every stored segment index, so the node and all
			// groups are cleared.
			if (segmentCounts != GetIntegralSegmentsCountIndex())
			{
				m_node.RemoveAll();
				m_groups.Clear();
			}
		}

		/// <summary>
		/// Builds the signature as the loop count, then for each loop its contour count and each
		/// contour's segment count. Example: loops with 4+4 and 3 segments give "2:2:4:4:1:3". It
		/// returns an empty string when there are no contours.
		/// </summary>
		private string GetIntegralSegmentsCountIndex()
		{
			if (m_loops == null)
			{
				return string.Empty;
			}

			string values = Convert.ToString(m_loops.Count);
			foreach (LocationLoops loopLocation in m_loops)
			{
				int contourCount = 1;
				if (loopLocation.Internal != null)
				{
					contourCount += loopLocation.Internal.Count;
				}

				values += ":" + contourCount.ToString();

				values += String.Format(":{0}", loopLocation.External.Segments.Count);

				if (loopLocation.Internal != null)
				{
					foreach (var contour in loopLocation.Internal)
					{
						values += String.Format(":{0}", contour.Segments.Count);
					}
				}
			}

			return values;
		}

		public void Dispose()
		{
			m_owner = null;
			m_node = null;
		}

		public void RebuildContour()
		{
			// Offsets a contour and rebuilds it with exactly one segment per source segment. It
			// takes the first result curve linked to each source segment through ResultAssoc.
			// Segments that vanish in the offset get a duplicated vertex, so later segments keep
			// their source indices. It returns null if the offset fails or gives no result.
			Func<Polyline3d, Polyline3d.PolylineOffsetData, Polyline3d> GetJoinContour = (sourceContour, offsetData) =>
			{
				Polyline3d result = null;
				if (sourceContour.GetTrimmedOffset(offsetData) && offsetData.Result.Count > 0)
				{
					result = new Polyline3d();
					Polyline3d.SegmentDataOfPolyline segList = offsetData.Result[0].Segments;
					int cnt = sourceContour.Segments.Count;
					Dictionary<int, Polyline3d.PolylineOffsetData.CurveIndex[]> segIndexes = offsetData.ResultAssoc;
					List<int> vertexesOfDeadSegments = new List<int>();
					for (int i = 0; i < cnt; i++)
					{

						if (segIndexes.TryGetValue(i, out Polyline3d.PolylineOffsetData.CurveIndex[] curves))
						{
							result.AddGeometry(segList[curves[0].IdxSubCurve]);
							continue;
						}
						else
						{
							vertexesOfDeadSegments.Add(i);
							continue;
						}
					}

					foreach (var vertexIdx in vertexesOfDeadSegments)
					{
						// A vanished last segment repeats the last point; any other repeats the
						// vertex at its own position.
						if (vertexIdx == cnt - 1)
						{
							result.Points.Add(result.Points.LastPoint);
						}
						else
						{
							result.Points.AddAt(vertexIdx, result.Points[vertexIdx]);
						}
					}
				}
				return result;
			};

			var room = m_owner.source.Cast<McRoom>();
			// Without a room or loops, m_loops stays unset; perimeter then sums to zero, and area
			// falls back to the owner's "mc_area" property.
			if (room == null || room.Loops.Count <= 0)
			{
				return;
			}
			m_dimScale = room.DbEntity.DScale;
			m_loops = new List<LocationLoops>();

			//Предлагаемое расстояние на которое необходимо смсетить контур.
			Dictionary<LoopIndex, double> distances = new Dictionary<LoopIndex, double>();

			//Чем больше толщина контура, тем на большее расстояние смещается весь контур
			double mainWallGroupDistance = 0;
			foreach (GarnitureInfo item in m_owner.GetGarnitures())
			{
				if (item.IsWallArea)
				{
					string wallGroup = item.GetWallGroupName(item.CalculateBy);
					if (wallGroup == Resources.RoomDialogResources.GarnitureCtl_MainWallGroup)
					{
						// Thicknesses are divided by DScale so the offset is in drawing units;
						// measurements multiply by DScale again. If several wall areas use the
						// main group, the last one wins.
						mainWallGroupDistance = item.Thickness.ToDoubleEx() / m_dimScale;
					}
					else
					{
						var indexes = GetIndexes(wallGroup);
						if (indexes != null)
						{
							foreach (var idx in indexes)
							{
								// Segments in a named group get their own offset. A later
								// garniture for the same group overwrites an earlier one.
								distances[idx] = item.Thickness.ToDoubleEx() / m_dimScale;
							}
						}
					}
				}
			}

			//Расчет всех контуров
			for (var loopIndex = 0; loopIndex < room.Loops.Count; loopIndex++)
			{
				//Параметры смещения
				var offsetData = new Polyline3d.PolylineOffsetData();
				offsetData.Distance = mainWallGroupDistance;
				foreach (var item in distances)
				{
					//Сегменты контуров относящихся к одной площадке.
					if (item.Key.LoopIdx == loopIndex)
					{
						// For the external contour, only indexes with ContourIndex 0 apply; holes
						// take ContourIndex i + 1 below.
						if (item.Key.ContourIndex == 0)
						{
							offsetData.IndexesToDistances[item.Key.SegmentIndex] = item.Value;
						}
					}
				}

				Polyline3d loop = room.Loops[loopIndex].External;
				if (loop != null)
				{
					LocationLoops location = new LocationLoops();
					double d = loop.boundBlock().Diagonal.Length;
					// Tolerance scales with contour size: a 10000-unit bounding diagonal gives
					// 0.01.
					offsetData.Tolerance = new Tolerance(d * 1e-6, 1e-8);
					Vector3d normal = new Vector3d();
					// The normal is flipped for clockwise external loops and for counter-clockwise
					// holes. Holes therefore use the opposite sign to the outer contour.
					if (loop.IsClockWise(ref normal))
					{
						offsetData.Normal = -normal;
					}
					else
					{
						offsetData.Normal = normal;
					}
					var contour = GetJoinContour(loop, offsetData);
					if (contour != null)
					{
						location.External = contour;

						if (location.External != null && room.Loops[loopIndex].Internal != null)
						{
							List<Polyline3d> holes = new List<Polyline3d>();
							for (var i = 0; i < room.Loops[loopIndex].Internal.Count; i++)
							{
								offsetData = new Polyline3d.PolylineOffsetData();
								offsetData.Distance = mainWallGroupDistance;
								foreach (var item in distances)
								{
									if (item.Key.LoopIdx == loopIndex)
									{
										if (item.Key.ContourIndex == (i + 1))
										{
											offsetData.IndexesToDistances[item.Key.SegmentIndex] = item.Value;
										}
									}
								}

								d = room.Loops[loopIndex].Internal[i].boundBlock().Diagonal.Length;
								offsetData.Tolerance = new Tolerance(d * 1e-6, 1e-8);
								var loop2 = room.Loops[loopIndex].Internal[i];
								if (loop2.IsClockWise(ref normal))
								{
									offsetData.Normal = normal;
								}
								else
								{
									offsetData.Normal = -normal;
								}
								var contour2 = GetJoinContour(loop2, offsetData);
								if (contour2 != null)
								{
									holes.Add(contour2);
								}
							}

							location.Internal = holes;
						}
						if (location.External != null)
						{
							m_loops.Add(location);
						}
					}
				}

			}
		}

		public List<string> WallGroups
		{
			get
			{
				// The main group always comes first, followed by the named groups in dictionary
				// order.
				List<string> list = new List<string>
				{
					Resources.RoomDialogResources.GarnitureCtl_MainWallGroup
				};
				list.AddRange(m_groups.Keys);
				return list;
			}
		}

		/// <summary>
		/// The main name, empty names and existing names are ignored; only a real addition marks a
		/// change and raises WallGroupsChanged.
		/// </summary>
		public void Add(string name)
		{
			if (name == Resources.RoomDialogResources.GarnitureCtl_MainWallGroup)
			{
				return;
			}
			if (Util.IsEmpty(name))
			{
				return;
			}
			if (m_groups.ContainsKey(name))
			{
				return;
			}
			m_groups.Add(name, new List<LoopIndex>());
			m_changed = true;
			NotifyChanged(false);
		}

		/// <summary>
		/// On success the segment list moves to the new key and a change is marked, but no event is
		/// raised.
		/// </summary>
		public bool Rename(string name, string oldName)
		{
			if (name == Resources.RoomDialogResources.GarnitureCtl_MainWallGroup)
			{
				return false;
			}
			if (Util.IsEmpty(name))
			{
				return false;
			}
			if (m_groups.ContainsKey(name))
			{
				return false;
			}
			if (!m_groups.ContainsKey(oldName))
			{
				return false;
			}
			m_groups.Add(name, m_groups[oldName]);
			m_groups.Remove(oldName);
			m_changed = true;

			return true;
		}

		public void Remove(string name)
		{
			if (Util.IsEmpty(name))
			{
				return;
			}
			if (name == Resources.RoomDialogResources.GarnitureCtl_MainWallGroup)
			{
				return;
			}
			// Removing an unknown name still marks a change and notifies listeners.
			m_groups.Remove(name);
			m_changed = true;
			NotifyChanged(false);
		}

		/// <summary>
		/// Toggles a segment for the selected group. A segment already in a named group goes back
		/// to the main group, for example "0:0:3" leaving "A". Otherwise it is taken out of the
		/// first named group that holds it and added to the selected group, unless that is the main
		/// group. It returns false only when the main group is selected for a segment it already
		/// holds.
		/// </summary>
		public bool OnSegmentClick(string currentSegment, LoopIndex index)
		{
			if (!m_groups.ContainsKey(currentSegment))
			{
				Add(currentSegment);
			}
			if (Contains(currentSegment, index))
			{
				if (currentSegment != Resources.RoomDialogResources.GarnitureCtl_MainWallGroup)
				{
					m_groups[currentSegment].Remove(index);
					m_changed = true;
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				foreach (var item in m_groups.Values)
				{
					if (item.Remove(index))
					{
						m_changed = true;
						break;
					}
				}
			}
			if (currentSegment != Resources.RoomDialogResources.GarnitureCtl_MainWallGroup)
			{
				m_groups[currentSegment].Add(index);
				m_changed = true;
			}
			return true;
		}

		public bool Contains(string currentSegment, LoopIndex index)
		{
			if (Util.IsEmpty(currentSegment))
			{
				return false;
			}
			// A segment is in the main group exactly when no named group lists it.
			if (currentSegment == Resources.RoomDialogResources.GarnitureCtl_MainWallGroup)
			{
				foreach (var item in m_groups.Values)
				{
					if (item.Contains(index))
					{
						return false;
					}	
				}
				return true;
			}
			if (!m_groups.ContainsKey(currentSegment))
			{
				return false;
			}
			return m_groups[currentSegment].Contains(index);
		}

		/// <summary>
		/// Returns the first named group that lists the segment, otherwise the main group.
		/// </summary>
		public string GetGroupName(LoopIndex index)
		{
			foreach (var item in m_groups)
			{
				if (item.Value.Contains(index))
				{
					return item.Key;
				}
			}
			return Resources.RoomDialogResources.GarnitureCtl_MainWallGroup;
		}

		public void Save()
		{
			// Writes only after an edit and when contours exist; the changed flag is cleared
			// either way. The "value" attribute ends with ";" (for example "0:0:1;0:0:2;"), and
			// empty entries are dropped when it is read back.
			if (m_changed && (Contours != null))
			{
				m_node.RemoveAll();
				m_node.SetAttribute("segment_count", GetIntegralSegmentsCountIndex());
				foreach (var item in m_groups)
				{
					XmlElement node = m_node.OwnerDocument.CreateElement("wallgroup");
					node.SetAttribute("name", item.Key);
					System.Text.StringBuilder b = new StringBuilder();
					foreach (var index in item.Value)
					{
						b.Append(index.ToString());
						b.Append(";");
					}
					node.SetAttribute("value", b.ToString());
					m_node.AppendChild(node);
				}
			}
			m_changed = false;
		}

		//Данные о геометрии
		public List<LocationLoops> Contours
		{
			get
			{
				return m_loops;
			}
		}

		public List<LoopIndex> GetIndexes(string groupName)
		{
			if (m_groups.ContainsKey(groupName))
			{
				return m_groups[groupName];
			}
			return null;
		}

		/// <summary>
		/// Lists each segment of the offset contours: the external contour as ContourIndex 0 and
		/// hole j as j + 1.
		/// </summary>
		public List<LoopIndex> GetAllIndexes()
		{
			List<LoopIndex> list = new List<LoopIndex>();
			if (m_loops != null)
			{
				for (var loopIdx = 0; loopIdx < m_loops.Count; loopIdx++)
				{
					if (m_loops[loopIdx].External != null)
					{
						//Внешний контур
						int cnt = m_loops[loopIdx].External.Segments.Count;
						for (var i = 0; i < cnt; i++)
						{
							list.Add(new LoopIndex(loopIdx, 0, i));
						}

						//Внутренние контуры
						if (m_loops[loopIdx].Internal != null)
						{
							for (var j = 0; j < m_loops[loopIdx].Internal.Count; j++)
							{
								cnt = m_loops[loopIdx].Internal[j].Segments.Count;
								for (var i = 0; i < cnt; i++)
								{
									list.Add(new LoopIndex(loopIdx, j + 1, i));
								}
							}
						}
					}
				}
			}
			return list;
		}

		//Периметр
		public double GetPerimeter(string groupName)
		{
			List<LoopIndex> list = null;
			// The main group's segments are all segments minus those listed in any named group.
			if (groupName == Resources.RoomDialogResources.GarnitureCtl_MainWallGroup)
			{
				list = GetAllIndexes();
				foreach (var item in m_groups.Values)
				{
					foreach (var index in item)
					{
						list.Remove(index);
					}
				}
			}
			else if (m_groups.ContainsKey(groupName))
			{
				list = m_groups[groupName];
			}
			if (list != null)
			{
				double sumLength = 0;
				foreach (var index in list)
				{
					sumLength += GetSegmentLength(index);
				}
				// Lengths are scaled by DScale and by 0.001: segments of 3000 and 2000 at DScale 1
				// give 5.
				sumLength *= m_dimScale;
				sumLength *= (double)0.001;
				return sumLength;
			}
			return 0;
		}

		private double GetSegmentLength(LoopIndex idx)
		{
			// An index outside the contours makes the lookup throw, which is caught and counted as
			// length 0.
			try
			{
				if (idx.ContourIndex == 0)
				{
					return m_loops[idx.LoopIdx].External.Segments.GetSegmentLenght(idx.SegmentIndex);
				}
				else if (m_loops[idx.LoopIdx].Internal != null)
				{
					return m_loops[idx.LoopIdx].Internal[idx.ContourIndex - 1].Segments.GetSegmentLenght(idx.SegmentIndex);
				}
			}
			catch (Exception)
			{}
			return 0;
		}

		/// <summary>
		/// Returns null when the index does not address an existing segment.
		/// </summary>
		public EntityGeometry GetSegment(LoopIndex idx)
		{
			try
			{
				if (idx.ContourIndex == 0)
				{
					return new EntityGeometry(m_loops[idx.LoopIdx].External.Segments[idx.SegmentIndex]);
				}
				else if (m_loops[idx.LoopIdx].Internal != null)
				{
					return new EntityGeometry(m_loops[idx.LoopIdx].Internal[idx.ContourIndex - 1].Segments[idx.SegmentIndex]);
				}
			}
			catch (Exception)
			{}
			return null;
		}

		//Площадь
		public double GetArea()
		{
			if (m_loops != null)
			{
				double area = 0;
				foreach (LocationLoops loop in m_loops)
				{
					area += loop.GetArea();
				}
				// Area is scaled by 1e-6 and by DScale twice: 12,000,000 at DScale 1 gives 12.
				area *= (double)1e-6;
				area *= m_dimScale;
				area *= m_dimScale;
				return area;
			}
			else if (m_owner != null)
			{
				return Convert.ToDouble(m_owner.source.ObjectProperties.GetValueEx("mc_area", 0));
			}
			return 0;
		}
		

		protected void NotifyChanged(bool geometry)
		{
			// Copies the delegate before the null check and invokes that copy.
			var evt = WallGroupsChanged;
			if (evt != null)
			{
				evt(this, geometry);
			}
		}

		/// <summary>
		/// A public delegate field rather than an event, so any holder can replace or invoke it.
		/// </summary>
		public WallGroupChangedEvent WallGroupsChanged;

		System.Xml.XmlElement m_node;

		ObjectInfo m_owner;
		bool m_changed = false;
		Dictionary<string, List<LoopIndex>> m_groups = new Dictionary<string, List<LoopIndex>>();

		List<LocationLoops> m_loops;
		double m_dimScale = 1.0;
	}
}
