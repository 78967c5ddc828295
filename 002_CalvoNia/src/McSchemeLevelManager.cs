/*
 * Builds a graph of points and segments from the project's connectors, equipment and trace
 * segments, and manages the table of links between network objects. The scheme properties rebuild
 * lazily through RebuildScheme, which pulls points and segments under one shared id counter,
 * optionally filters them, binds segment ends to points, ties isolated points to the nearest line
 * and splits crossing segments at shared points. GetGeometryPath turns a chain of point ids from
 * that graph into oriented curves. LinkTableRead and LinkTableWrite convert between the stored
 * link list and an adjacency map, which adInitLinksInformation caches and CreateCollectionLinks
 * extends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Runtime;
using Pelvira.Symbols;

namespace CalvoNia
{
    // Класс для локального харнениия схемы линий в видимых раскладках.
    public class McSchemeLevelManager : McVirtualLevelManager
	{
        /// <summary>
        /// Points of the last built scheme; stays null until the first successful RebuildScheme.
        /// Positions in this list are the values stored in m_mapSchemeId2Points, so points may be
        /// appended but not reordered or removed once that map is built.
        /// </summary>
        private List<McSchemePoint>									m_listSchemePoints;
		/// <summary>
		/// SchemeId of a point mapped to its index in m_listSchemePoints; points created while
		/// splitting segments are registered here with index Count - 1 right after being appended.
		/// </summary>
		private Dictionary<uint, int>								m_mapSchemeId2Points;
        /// <summary>
        /// Final segments of the scheme by SchemeId, including the pieces produced when crossing
        /// segments are split; this map, not the local segment list, is the result GetGeometryPath
        /// reads.
        /// </summary>
        private Dictionary<uint, McSchemeSegment>					m_mapSchemeSegments; 

		/// <summary>
		/// Rebuilds with no filters on first access; if TryReady fails inside RebuildScheme the
		/// field is never assigned and null is returned.
		/// </summary>
		public List<McSchemePoint>									SchemePoints
		{
			get
			{
				if (m_listSchemePoints == null) RebuildScheme(null, null);
				return m_listSchemePoints;
			}
		}
		/// <summary>
		/// Also rebuilds when only the map is missing, so the list and the index map read through
		/// these properties come from the same build.
		/// </summary>
		public Dictionary<uint, int>								ShemeId2PointIndex
		{
			get
			{
				if (m_listSchemePoints == null || m_mapSchemeId2Points == null) RebuildScheme(null, null);
				return m_mapSchemeId2Points;
			}
		}
		/// <summary>
		/// Same lazy rebuild as the other scheme properties; a rebuild that failed before the
		/// segment map was created leaves this null.
		/// </summary>
		public Dictionary<uint, McSchemeSegment>					SchemeSegments
		{
			get
			{
				if (m_mapSchemeSegments == null) RebuildScheme(null, null);
				return m_mapSchemeSegments;
			}
		}

		/// <summary>
		/// Connectors and childless equipment by NetId, as set by LinkTableRead through its ref
		/// argument.
		/// </summary>
		private Dictionary<uint, McNetCustomInfo>					m_mapADConnectors = new Dictionary<uint, McNetCustomInfo>();
		/// <summary>
		/// Adjacency map: NetId of a source object to the NetIds it links to, with duplex links
		/// present in both lists.
		/// </summary>
		private Dictionary<uint, List<uint>>						m_mapADIdLinks = new Dictionary<uint, List<uint>>();
        /// <summary>
        /// Each link record stored under two keys, one per direction, built by Main.MakeUInt64 from
        /// the two NetIds.
        /// </summary>
        private Dictionary<ulong, McNetLink>						m_mapADLinksData = new Dictionary<ulong, McNetLink>();
		/// <summary>
		/// Traced states taken from the schematic links object of the active document; the whole
		/// dictionary is replaced when that object supplies one.
		/// </summary>
		private Dictionary<ulong, bool>								m_mapADLinkStates = new Dictionary<ulong, bool>();
		/// <summary>
		/// Result of the last LinkTableRead done by adInitLinksInformation; reset to false by
		/// adUnInitLinksInformation.
		/// </summary>
		private bool												m_IsADValidLinksData;

		/// <summary>
		/// These accessors return the live dictionaries held in the fields, so callers that change
		/// them change the cached state.
		/// </summary>
		internal Dictionary<uint, McNetCustomInfo>					adConnectors => m_mapADConnectors;
		internal Dictionary<uint, List<uint>>						adIdLinks => m_mapADIdLinks;
		internal Dictionary<ulong, McNetLink>						adLinksData => m_mapADLinksData;
		internal Dictionary<ulong, bool>							adLinkStates => m_mapADLinkStates;
		public  bool												adIsValidLinksData => m_IsADValidLinksData;

		public McSchemeLevelManager(McTopManager TopMgr) : base(TopMgr) 
		{ 
        }


		/// <summary>
		/// Adds no condition of its own; readiness is exactly what the base manager reports.
		/// </summary>
		public override bool IsReady()
		{
			if (!base.IsReady())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Adds no setup of its own; the scheme is not built here but on first access to a scheme
		/// property.
		/// </summary>
		public override bool Init()
		{
            if (!base.Init())
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Loads connectors and childless equipment into mapCustomInfo and the stored links into
        /// listLinks, dropping links whose ends are not in that dictionary. Both ref arguments are
        /// replaced, so the objects passed in serve only as a non-null check. The cleaned list is
        /// written back only when bAutoWriteTable is set and at least one link was dropped.
        /// </summary>
        private bool LinkTableSynchronize(ref Dictionary<uint, McNetCustomInfo> mapCustomInfo, ref List<McNetLink> listLinks, bool bAutoWriteTable)
        {
            if (!TryReady()) return false;

            if (mapCustomInfo == null || listLinks == null) return false;

            // Словарь соединителей берётся из проекта.
            var mapConnectors = m_TopMgr.MgrProject.ConnectorsNetInfo;
            // The cached project dictionary is preferred; the query is the fallback when it is
            // null, and null from both means failure.
            if (mapConnectors == null) mapConnectors = m_TopMgr.MgrProject.GetNetObjectsCustomInfo(QueryNetObjects.AllConnectors, true);
            if (mapConnectors == null) return false;
            mapCustomInfo = mapConnectors;

            // Оборудование без дочерних элементов добавляется как соединитель.
            var mapEquipments = m_TopMgr.MgrProject.EquipmentNetInfo;
            if (null == mapEquipments) mapEquipments = m_TopMgr.MgrProject.GetNetObjectsCustomInfo(QueryNetObjects.AllEquipment, true);
            if (null != mapEquipments)
            {
                foreach (McNetCustomInfo info in mapEquipments.Values)
                {
                    // Equipment that has children is left out, so links to it count as dangling
                    // and are removed below.
                    if (info.ChildrenCount == 0) mapCustomInfo[info.NetId] = info;
                }
            }
            

            // Читаем список соединений и удаляем соединения, ссылающиеся на отсутствующие объекты.
            var listTmp = m_TopMgr.MgrProject.ReadConnectorsLinks();
            // A null link list is a failure, while an empty list succeeds with no links.
            if (null == listTmp) return false;
            listLinks = listTmp;
            int cnt = listLinks.Count;
            // The index advances only when a link is kept, because RemoveAt shifts the next link
            // into slot i. Example: [A->B, A->X, C->D] with X unknown keeps i at 1 after removing
            // A->X, then checks C->D there.
            for (int i=0; i<listLinks.Count; )
            {
                if (!mapCustomInfo.ContainsKey(listLinks[i].IdFrom)) 
                {
                    listLinks.RemoveAt(i);
                }
                else if (!mapCustomInfo.ContainsKey(listLinks[i].IdTo)) 
                {
                    listLinks.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            int cntAfter = listLinks.Count;
            if (cnt != cntAfter)
            {
                // LinkTableRead passes false, so links dropped on reading are not persisted by
                // that path.
                if (bAutoWriteTable)
                {
                    m_TopMgr.MgrProject.WriteConnectorsLinks(listLinks);
                }
			}

            return true;
        }

		/// <summary>
		/// Fills the three caller dictionaries from the stored link table: custom info, an
		/// adjacency map without duplicate targets, and each link under both direction keys. All
		/// three must be non-null, and they are cleared first, so a failure after the check leaves
		/// them empty. mapCustomInfo is then replaced by the dictionary from LinkTableSynchronize
		/// rather than refilled.
		/// </summary>
		public bool LinkTableRead(ref Dictionary<uint, McNetCustomInfo> mapCustomInfo, ref Dictionary<uint, List<uint>> mapIdLinks, ref Dictionary<ulong, McNetLink> mapLinksData)
		{ 
			if (!TryReady()) return false;

			// Очистим словари
			if (mapCustomInfo == null || mapIdLinks == null || mapLinksData == null)
			{
				return false;
			}
			
			mapCustomInfo.Clear();
			mapIdLinks.Clear();
			mapLinksData.Clear();

            var listLinks = new List<McNetLink>();
			// Reading never writes the cleaned table back.
			if (!LinkTableSynchronize(ref mapCustomInfo, ref listLinks, false))
			{
				return false;
			}

            // AD structure filling
            foreach (McNetLink netLink in listLinks)
            {
                List<uint> linksFrom = null;
                // A target is added once per source even if the table holds the same link twice.
                if (mapIdLinks.TryGetValue(netLink.IdFrom, out linksFrom))
                {
					if (!linksFrom.Contains(netLink.IdTo))
					{
                        linksFrom.Add(netLink.IdTo);
                    }
				}
                else
                {
                    linksFrom = new List<uint>();
                    linksFrom.Add(netLink.IdTo);
                    mapIdLinks.Add(netLink.IdFrom, linksFrom);
                }
				// A duplex link is also entered from IdTo back to IdFrom; a plain link only
				// appears under IdFrom.
				if ((netLink.Flags & LinkFlags.Duplex) != 0)
				{
                    linksFrom = null;
                    if (mapIdLinks.TryGetValue(netLink.IdTo, out linksFrom))
					{
                        if (!linksFrom.Contains(netLink.IdFrom))
						{
                            linksFrom.Add(netLink.IdFrom);
						}
					}
                    else
					{
                        linksFrom = new List<uint>();
                        linksFrom.Add(netLink.IdFrom);
                        mapIdLinks.Add(netLink.IdTo, linksFrom);
					}
				}
            }
            
            
			// Both direction keys point at the same record, so a lookup finds it whichever end is
			// known; when two records share a pair of ends, the later one wins.
			foreach (McNetLink netLink in listLinks)
            {
                ulong idLinkFromTo = Main.MakeUInt64(netLink.IdFrom, netLink.IdTo);
				ulong idLinkToFrom = Main.MakeUInt64(netLink.IdTo, netLink.IdFrom);
                mapLinksData[idLinkFromTo] = netLink;
                mapLinksData[idLinkToFrom] = netLink;
            }
			return true;
		}

		/// <summary>
		/// Rebuilds a link list from an adjacency map and writes it as the whole table. Every entry
		/// becomes one link, flagged Duplex when the target's list also holds the source, so a
		/// two-way pair yields two Duplex records (A-&gt;B and B-&gt;A) and a one-way entry yields
		/// a link with no flags. A null map writes an empty list.
		/// </summary>
		public bool LinkTableWrite(Dictionary<uint, List<uint>> mapIdLinks, Dictionary<ulong, McNetLink> mapLinksData)
		{
            if (!TryReady()) return false;

			List<McNetLink> listNetLinks = new List<McNetLink>();

            if (null != mapIdLinks)
            {
                foreach (var kvp in mapIdLinks)
                {
                    foreach (uint idAim in kvp.Value)
                    {
                        McNetLink netLink = new McNetLink();
                        netLink.IdFrom = kvp.Key;
                        netLink.IdTo = idAim;
                        netLink.Flags = 0;
                        List<uint> linksFrom = null;
                        if (mapIdLinks.TryGetValue(netLink.IdTo, out linksFrom))
                        {
                            if (linksFrom.Contains(netLink.IdFrom))
                            {
                                netLink.Flags = LinkFlags.Duplex;
                            }
                        }
                        listNetLinks.Add(netLink);
                    }
                }
            }
            // Returns true whenever TryReady passed; the write itself is not checked here.
            m_TopMgr.MgrProject.WriteConnectorsLinks(listNetLinks);
            return true;
		}


		/// <summary>
		/// Rebuilds the whole scheme. Points come from connectors and equipment, segments from
		/// traces, all numbered from 1 by one counter. Optional filters keep only segments of the
		/// given trace nets and only points whose NetId is in hsetFilterEquipNetIds (plus the
		/// objects at the ends of kept segments). Ends are then bound to points, isolated points
		/// are tied to the nearest line, and crossing segments are split. Returns false if not
		/// ready or if the project returns no points or no segments.
		/// </summary>
		public bool RebuildScheme(HashSet<uint> hsetFilterEquipNetIds, HashSet<uint> hsetFilterDirTraceNetIds)
		{
			if (!TryReady())
			{
				return false;
			}

			// Old containers are emptied before the lists are fetched again, so anyone still
			// holding them sees them empty.
			if (m_listSchemePoints != null)
			{
				m_listSchemePoints.Clear();
			}
			if (m_mapSchemeId2Points != null)
			{
				m_mapSchemeId2Points.Clear();
			}
			if (m_mapSchemeSegments != null)
			{
				m_mapSchemeSegments.Clear();
			}

			// Первый номер для получения точек и отрезков схемы
			uint idSchemeFirst = 1;

			// Точки схемы - соединители
			m_listSchemePoints = m_TopMgr.MgrProject.GetSchemeConnectors(ref idSchemeFirst);

			// Точки схемы - оборудование
			var listEquips = m_TopMgr.MgrProject.GetSchemeEquipment(ref idSchemeFirst);
			// Equipment points are added only when the connector list is not null; otherwise the
			// null check below fails the rebuild.
			if (null != listEquips && null != m_listSchemePoints) m_listSchemePoints.AddRange(listEquips);

			// Отрезки схемы
			var listSegments = m_TopMgr.MgrProject.GetSchemeSegments(ref idSchemeFirst);

			// On this failure m_listSchemePoints may now be null, and the next property access
			// will try the rebuild again.
			if (m_listSchemePoints == null || listSegments == null)
			{
				return false;
			}

			// Флаг: будем ли перенумеровывать точки и отрезки.
			bool bRenumId = false;

			// Если задан набор hsetFilterDirTraceNetIds, то оставим только отрезки этих трасс.
			if (null != hsetFilterDirTraceNetIds) 
			{
				var listSegments2 = new List<McSchemeSegment>();
				foreach (McSchemeSegment seg in listSegments)
				{
					// Segments are matched by the NetId of their trace.
					if (hsetFilterDirTraceNetIds.Contains(seg.NetId)) listSegments2.Add(seg);
				}
				// Проверим, надо ли перенумеровывать
				if (listSegments2.Count != listSegments.Count) 
				{
					// Renumbering is needed only when something was dropped, to make the ids
					// contiguous again.
					bRenumId = true;
					listSegments.Clear();
					listSegments = listSegments2;
				}
			}

			// Объекты на концах оставшихся отрезков тоже проходят фильтр точек.
			if (null != hsetFilterEquipNetIds)
			{
				// Adds to the set the caller passed in, so the caller's set grows by the end
				// objects of the kept segments.
				foreach (McSchemeSegment seg in listSegments)
				{
					if (seg.StartNetId != 0) hsetFilterEquipNetIds.Add(seg.StartNetId);
					if (seg.EndNetId != 0) hsetFilterEquipNetIds.Add(seg.EndNetId);
				}
			}

			// Если заполнен список ид оборудования, то из схемы выкинуть все точки кроме заполненных в hsetFilterEquipNetIds.
			if (null != hsetFilterEquipNetIds) 
			{
				var listEquipPnts2 = new List<McSchemePoint>();
				foreach (var pnt in m_listSchemePoints)
				{
					// Points with NetId 0 survive only if 0 is in the set.
					if (hsetFilterEquipNetIds.Contains(pnt.NetId)) listEquipPnts2.Add(pnt);
				}
				// Проверим, надо ли перенумеровывать
				if (listEquipPnts2.Count != m_listSchemePoints.Count) 
				{
					bRenumId = true;
					m_listSchemePoints.Clear();
					m_listSchemePoints = listEquipPnts2;
				}
			}

			// Перенумерация точек и отрезков
			if (bRenumId)
			{
				// Points get ids first, then segments. Example: 3 points and 2 segments become
				// points 1, 2, 3 and segments 4, 5, leaving the counter at 6 for points and
				// segments created later.
				idSchemeFirst = 1;
				foreach (McSchemePoint pnt in m_listSchemePoints)
				{
					pnt.SchemeId = idSchemeFirst++;
				}
				foreach (McSchemeSegment seg in listSegments)
				{
					seg.SchemeId = idSchemeFirst++;
				}
			}

			// Привязка концов отрезков к точкам схемы
			HashSet<int> hsetAloneSegments = new HashSet<int>();
			// Binds each unbound segment end either to the scheme point of the object named by its
			// NetId, or, when there is no such object, to a new free point at the end position.
			for (int i = 0; i < listSegments.Count; i++)
			{
				var prevSeg = (i == 0) ? null : listSegments[i-1];
				var seg = listSegments[i];
				var nextSeg = (listSegments.Count-1 == i) ? null : listSegments[i+1];
                if (seg.StartSchemeId == 0)
				{ 
					McSchemePoint pntStart = null;
					if (seg.StartNetId != 0)
					{
						int idxInCurrent = -1;
						// Linear search by NetId; the first point with that NetId wins.
						for (int k=0; k < m_listSchemePoints.Count; k++)
						{
							if (m_listSchemePoints[k].NetId == seg.StartNetId)
							{
								idxInCurrent = k;
								break;
							}
						}
						if (-1 != idxInCurrent) 
						{
							pntStart = m_listSchemePoints[idxInCurrent];
						}
						else
						{
							// The object exists only as a trace-level reference, not as a point;
							// the segment is resolved in the pass over hsetAloneSegments below.
							hsetAloneSegments.Add(i);
						}
					}
					else
					{
						// A free end gets its own point numbered after all existing points and
						// segments.
						pntStart = new McSchemePoint();
						pntStart.pos = seg.ptStart;
						pntStart.SchemeId = idSchemeFirst++;
                        m_listSchemePoints.Add(pntStart);
					}
					if (null != pntStart)
					{
                        pntStart.hsetStartSchemeSegIds.Add(seg.SchemeId);
                        seg.StartSchemeId = pntStart.SchemeId;
                        // Проверим, не продолжение ли это предыдущего отрезка схемы
                        if (null != prevSeg && prevSeg.NetId == seg.NetId && prevSeg.SchemeId+1 == seg.SchemeId)
						{
							// Consecutive pieces of the same net with consecutive SchemeIds share
							// the joint point, so a polyline stays connected at its vertices. This
							// relies on id order, not on the coordinates matching.
							pntStart.hsetEndSchemeSegIds.Add(prevSeg.SchemeId);
							prevSeg.EndSchemeId = pntStart.SchemeId;
						}
					}
				}
				if (seg.EndSchemeId == 0)
				{
                    McSchemePoint pntEnd = null;
                    if (seg.EndNetId != 0)
					{
						int idxInCurrent = -1;
						for (int k=0; k < m_listSchemePoints.Count; k++)
						{
							if (m_listSchemePoints[k].NetId == seg.EndNetId)
							{
								idxInCurrent = k;
								break;
							}
						}
						if (-1 != idxInCurrent) 
						{
							pntEnd = m_listSchemePoints[idxInCurrent];
						}
						else
						{
							hsetAloneSegments.Add(i);
						}
					}
					else
					{
						pntEnd = new McSchemePoint();
						pntEnd.pos = seg.ptEnd;
						pntEnd.SchemeId = idSchemeFirst++;
                        m_listSchemePoints.Add(pntEnd);
					}
					if (null != pntEnd)
					{
                        pntEnd.hsetEndSchemeSegIds.Add(seg.SchemeId);
                        seg.EndSchemeId = pntEnd.SchemeId;
						// Example: pieces 10 and 11 of net 7 with free ends; the end of 10 creates
						// point P, piece 11 starts at P, and piece 11's own start branch is then
						// skipped.
						if (null != nextSeg && nextSeg.NetId == seg.NetId && nextSeg.SchemeId-1 == seg.SchemeId)
						{
							pntEnd.hsetStartSchemeSegIds.Add(nextSeg.SchemeId);
							nextSeg.StartSchemeId = pntEnd.SchemeId;
						}
					}
				}
			}
            // Each segment is handled once, as this is a set, and an end still unbound here stays
            // 0 and is dealt with only by the split pass.
            if (hsetAloneSegments.Count > 0)
			{
                foreach (int idxSeg in hsetAloneSegments)
				{
					var seg = listSegments[idxSeg];
                    // Линии планировок.
					if (seg.StartSchemeId == 0 && seg.StartNetId != 0)
					{	
						// Ищем отрезок, связанный по топологии
						for (int i=0; i < listSegments.Count; i++)
						{
							var segPlanKnot = listSegments[i];
							if (segPlanKnot.NetId == seg.StartNetId)
							{
								// The end referencing another net is bound to the point already at
								// the coinciding bound end of a segment of that net.
								bool bStrNotEquPts1 = segPlanKnot.ptStart.IsEqualTo(seg.ptStart, Main.tol) && 0 != segPlanKnot.StartSchemeId;
								bool bEndNotEquPts1 = segPlanKnot.ptEnd.IsEqualTo(seg.ptStart, Main.tol) && 0 != segPlanKnot.EndSchemeId;
								// Segments of the named net that do not touch this end are
								// skipped; the first one that does ends the search, even if no
								// point with its id is found.
								if (!bStrNotEquPts1 && !bEndNotEquPts1) continue;

								for (int j=0; j < m_listSchemePoints.Count; j++)
								{
									McSchemePoint pntStartTopKnot = m_listSchemePoints[j];
									if (
										(bStrNotEquPts1 && pntStartTopKnot.SchemeId == segPlanKnot.StartSchemeId) ||
										(bEndNotEquPts1 && pntStartTopKnot.SchemeId == segPlanKnot.EndSchemeId)
									)
									{
										pntStartTopKnot.hsetStartSchemeSegIds.Add(seg.SchemeId);
										seg.StartSchemeId = pntStartTopKnot.SchemeId;
										break;
									}
								}
								break;
							}
						}
					}

                    // Линии планировок.
					if (seg.EndSchemeId == 0 && seg.EndNetId != 0)
					{	
						// Ищем отрезок, связанный по топологии
						for (int i=0; i < listSegments.Count; i++)
						{
							var segPlanKnot = listSegments[i];
							if (segPlanKnot.NetId == seg.EndNetId)
							{
								// Same matching as for the start, applied to this segment's end
								// position.
								bool bStrNotEquPts2 = segPlanKnot.ptStart.IsEqualTo(seg.ptEnd, Main.tol) && 0 != segPlanKnot.StartSchemeId;
								bool bEndNotEquPts2 = segPlanKnot.ptEnd.IsEqualTo(seg.ptEnd, Main.tol) && 0 != segPlanKnot.EndSchemeId;
								if (!(bStrNotEquPts2 || bEndNotEquPts2)) continue;

								for (int j=0; j < m_listSchemePoints.Count; j++)
								{
									McSchemePoint pntStartTopKnot = m_listSchemePoints[j];
									if (
										(bStrNotEquPts2 && pntStartTopKnot.SchemeId == segPlanKnot.StartSchemeId) ||
										(bEndNotEquPts2 && pntStartTopKnot.SchemeId == segPlanKnot.EndSchemeId)
									)
									{
										pntStartTopKnot.hsetEndSchemeSegIds.Add(seg.SchemeId);
										seg.EndSchemeId = pntStartTopKnot.SchemeId;
										break;
									}
								}
								break;
							}
						}
					}
				}
			}

			// Точки схемы, не попавшие ни на один отрезок, соединяем с ближайшим линейным отрезком.
			// Новые точки и отрезки копятся отдельно и добавляются в схему после обхода.
			Stopwatch clWatch = Stopwatch.StartNew();
			// Counter value before any connection segments are added; the candidate filter below
			// uses it to consider only segments that existed before this step.
			uint idSchemeLimit = idSchemeFirst;
			// New points and segments are collected apart because m_listSchemePoints is being
			// enumerated, and adding to a List during foreach throws.
			List<McSchemePoint> listNewPoints = new List<McSchemePoint>();
			List<McSchemeSegment> listNewSegments = new List<McSchemeSegment>();
			var conNetInfo = m_TopMgr.MgrProject.ConnectorsNetInfo;
			var traceNetInfo = m_TopMgr.MgrProject.TracesNetInfo;
			foreach (McSchemePoint pnt in m_listSchemePoints)
			{
				// Only points with no segment at either end are connected.
				if (pnt.hsetStartSchemeSegIds.Count != 0 || pnt.hsetEndSchemeSegIds.Count != 0) continue;
				// Free points created from segment ends have NetId 0 and are never connected here.
				if (pnt.NetId == 0) continue;
				bool bHasDirection = false;
				Vector3d vecDirection = Vector3d.Identity;
				long uidTraceTemplate = 0;
				if (null != conNetInfo) 
				{
					McNetCustomInfo info;
					if (conNetInfo.TryGetValue(pnt.NetId, out info))
					{
						// Direction and template come only from the connector info; equipment
						// points keep no direction.
						bHasDirection = info.HasDirection;
						if (bHasDirection) vecDirection = info.Direction;
						uidTraceTemplate = info.TemplateTraceUId;
					}
				}
				List<McNetNearSegPlace> listPlaceNear = new List<McNetNearSegPlace>();
				foreach (McSchemeSegment seg in listSegments)
				{
					// Только отрезки, бывшие в схеме до соединения
					if (seg.SchemeId > idSchemeLimit) continue;
					// Только линии
					if (seg.gType != EntityGeomType.kLine) continue;

					// One candidate place is computed per straight segment; arcs and other
					// geometry are never connection targets.
					McNetNearSegPlace placeNear = new McNetNearSegPlace();
					placeNear.bHasDirection = bHasDirection;
					LineSeg3d lnSeg = new LineSeg3d(seg.ptStart, seg.ptEnd);
					// ptNearInLine is the foot on the infinite line, ptNearInSeg the nearest point
					// on the segment itself; they differ when the foot falls outside the segment.
					Point3d ptNearInLine = ((LineEnt3d)lnSeg).Line.ClosestPointTo(pnt.pos);
					Point3d ptNearInSeg = lnSeg.ClosestPointTo(pnt.pos);
					Point3d pntDirection = Point3d.Origin;

					if (placeNear.bHasDirection)
                    {
						// A direction perpendicular to the line is treated as no direction, so the
						// connection goes straight to the nearest point.
						if (vecDirection.IsPerpendicularTo(lnSeg.Direction, Main.tol))
						{
							placeNear.bHasDirection = false;
						}
						else
						{
							// Точка на направлении соединителя на расстоянии до линии
							var pntStartPerp = pnt.pos;
							// Walks from the point along the unit direction for the point-to-line
							// distance. Example: point (0,5,0), line on the x axis, direction
							// (1,-1,0): distance 5 gives (3.54,1.46,0), and the place on the
							// segment becomes (3.54,0,0).
							var vecDirPerp = vecDirection.GetNormal();
							var vectorTmp = ptNearInLine - pnt.pos;
							pntDirection = pntStartPerp + vecDirPerp * vectorTmp.Length;
							ptNearInSeg = lnSeg.ClosestPointTo(pntDirection);
						}					
					}
					else
					{
						// Example: point (0,5), segment (10,0)-(20,0): foot (0,0), nearest (10,0);
						// the angle between (0,-5) and (10,-5) is about 63 degrees, so an L runs
						// point -> (0,0) -> (10,0).
						if (!ptNearInLine.IsEqualTo(ptNearInSeg, Main.tol))
						{
                            // Compare 5 grad
                            var vec1 = ptNearInLine - pnt.pos;
                            var vec2 = ptNearInSeg - pnt.pos;
							var ang = vec1.GetAngleTo(vec2);
                            // Past 5 degrees an L-shaped link is used, bending at the foot on the
                            // extended line; smaller angles connect straight.
                            if (Util.FGT(ang, Util.AtoR(5.0)))
                            {
								pntDirection = ptNearInLine;
								placeNear.bHasDirection = true;
								placeNear.bConnectAsL = true;
							}
						}
					}

                    McNetCustomInfo netInfoTrace = null;
					// The segment's trace template is recorded so candidates can be compared with
					// the connector's template.
					if (null != traceNetInfo && traceNetInfo.TryGetValue(seg.NetId, out netInfoTrace))
					{
						placeNear.TemplateUId = netInfoTrace.TemplateUId;
					}
					placeNear.SegSchemeId = seg.SchemeId;
                    // Squared distance is enough for choosing the minimum and avoids a square
                    // root.
                    placeNear.rDistParam = (ptNearInSeg - pnt.pos).LengthSqrd;
					placeNear.ptNear = ptNearInSeg;
					placeNear.ptDirection = pntDirection; 
					listPlaceNear.Add(placeNear);
				}
				// Points with no straight candidate segment stay unconnected.
				if (0 == listPlaceNear.Count) continue;
				// Ближайшее место соединения
				double rMinDistSqrd = 1e+308;
				double rMinDistSqrdTmp = 1e+308;
				McNetNearSegPlace placeNearMin = null;
				// Strict comparison keeps the first of equally near places.
				foreach (McNetNearSegPlace placeNear in listPlaceNear)
				{
					if (rMinDistSqrd > placeNear.rDistParam)
					{
						rMinDistSqrd = placeNear.rDistParam;
						placeNearMin = placeNear;
					}
					if (0 != uidTraceTemplate && uidTraceTemplate == placeNear.TemplateUId)
					{ 
						if (rMinDistSqrdTmp > placeNear.rDistParam) rMinDistSqrdTmp = placeNear.rDistParam;
					}
				}
				
				if (null == placeNearMin) continue;
				// Directed link: point -> pnt1 at ptDirection -> pnt2 at the place on the segment,
				// as two new line segments.
				if (placeNearMin.bHasDirection)
				{
					// Добавим точку на направлении
					McSchemePoint pnt1 = new McSchemePoint();
					pnt1.pos = placeNearMin.ptDirection;
					pnt1.SchemeId = idSchemeFirst++;
					listNewPoints.Add(pnt1);
					// Добавим соединения
					McSchemeSegment seg1 = new McSchemeSegment();
					seg1.SchemeId = idSchemeFirst++;
					seg1.NetOrder = 0;
					seg1.ptStart = pnt.pos;
					seg1.ptEnd = placeNearMin.ptDirection;
					seg1.StartSchemeId = pnt.SchemeId;
					seg1.EndSchemeId = pnt1.SchemeId;
					seg1.gType = EntityGeomType.kLine;
					// The bounding box is needed by the disjoint test in the intersection pass.
					seg1.box = (new LineSeg3d(pnt.pos, placeNearMin.ptDirection)).boundBlock();
					seg1.rLength = (pnt.pos - placeNearMin.ptDirection).Length;
					listNewSegments.Add(seg1);
					pnt.hsetStartSchemeSegIds.Add(seg1.SchemeId);
					pnt1.hsetEndSchemeSegIds.Add(seg1.SchemeId);

					McSchemePoint pnt2 = null;
					if (placeNearMin.bConnectAsL)
					{
						// In the L case the segment end is usually the place, so its existing end
						// point is reused instead of adding a duplicate.
						pnt2 = GetPlaceNearestBoundPoint(placeNearMin, listSegments, m_listSchemePoints);
					}
					// A new pnt2 lies on the target segment without being bound to it; the
					// intersection pass below finds it at the end of seg2 and splits the target
					// there, making it a junction.
					if (null == pnt2)
					{
						// Создадим вершину
						pnt2 = new McSchemePoint();
                        pnt2.pos = placeNearMin.ptNear;
                        pnt2.SchemeId = idSchemeFirst++;
						listNewPoints.Add(pnt2);
					}

					McSchemeSegment seg2 = new McSchemeSegment();
					seg2.SchemeId = idSchemeFirst++;
					seg2.NetOrder = 0; // отделить от шаблона
					seg2.ptStart = placeNearMin.ptDirection;
					seg2.ptEnd = placeNearMin.ptNear;
					seg2.StartSchemeId = pnt1.SchemeId;
					seg2.EndSchemeId = pnt2.SchemeId;
					seg2.gType = EntityGeomType.kLine;
					seg2.box = (new LineSeg3d(placeNearMin.ptDirection, placeNearMin.ptNear)).boundBlock();
					seg2.rLength = (placeNearMin.ptDirection - placeNearMin.ptNear).Length;
					listNewSegments.Add(seg2);
					pnt1.hsetStartSchemeSegIds.Add(seg2.SchemeId);
					pnt2.hsetEndSchemeSegIds.Add(seg2.SchemeId);
				}
				else
				{
					// Straight link: the existing end point is reused when the place is a bound
					// end of the segment.
					McSchemePoint pnt2 = GetPlaceNearestBoundPoint(placeNearMin, listSegments, m_listSchemePoints);
					if (null == pnt2)
					{
						// Создадим вершину
						pnt2 = new McSchemePoint();
                        pnt2.pos = placeNearMin.ptNear;
                        pnt2.SchemeId = idSchemeFirst++;
						listNewPoints.Add(pnt2);
					}

					McSchemeSegment seg2 = new McSchemeSegment();
					seg2.SchemeId = idSchemeFirst++;
					seg2.NetOrder = 0; // отделить от шаблона
					seg2.ptStart = pnt.pos;
					seg2.ptEnd = placeNearMin.ptNear;
					seg2.StartSchemeId = pnt.SchemeId;
					seg2.EndSchemeId = pnt2.SchemeId;
					seg2.gType = EntityGeomType.kLine;
					seg2.box = (new LineSeg3d(pnt.pos, placeNearMin.ptNear)).boundBlock();
					seg2.rLength = (pnt.pos - placeNearMin.ptNear).Length;
					listNewSegments.Add(seg2);
                    pnt.hsetStartSchemeSegIds.Add(seg2.SchemeId);
					pnt2.hsetEndSchemeSegIds.Add(seg2.SchemeId);
				}
			}
			// Appended only after the loop, and before the index map is built, so the new points
			// get indices there.
			if (listNewPoints.Count > 0) m_listSchemePoints.AddRange(listNewPoints);
			if (listNewSegments.Count > 0) listSegments.AddRange(listNewSegments);
			clWatch.Stop();
			McContext.DebugOutputMessage(string.Format(McContext.GetCulture(), "ConnectAlonePoints done. Time = {0} ms", clWatch.Elapsed.TotalMilliseconds), true);

			// Built only now, once all points including the connection points are in the list.
			if (m_mapSchemeId2Points == null) m_mapSchemeId2Points = new Dictionary<uint, int>();
			for (int i=0; i<m_listSchemePoints.Count; i++)
			{
				McSchemePoint pSchemeStart = m_listSchemePoints[i];
				// Dictionary.Add throws if two points share a SchemeId, so ids must be unique at
				// this stage.
				m_mapSchemeId2Points.Add(pSchemeStart.SchemeId, i);				 
			}

			// Пересекаем все линии с линиями
			clWatch.Restart();
			{ 
				// For each segment id, the crossings found on it: the point where the other
				// segment crosses, that segment's id and the parameter on this segment.
				Dictionary<uint, List<McSchemeCrossPlace>> mapSchemeIdCrosses = new Dictionary<uint, List<McSchemeCrossPlace>>();

				int i;
				// Every unordered pair is tested once, so the work grows with the square of the
				// segment count; every segment gets an entry in the map, even without crossings.
				for (i = 0; i < listSegments.Count - 1; i++)
				{
					McSchemeSegment seg0 = listSegments[i];
					List<McSchemeCrossPlace> listCross = null;
					if (!mapSchemeIdCrosses.TryGetValue(seg0.SchemeId, out listCross))
					{
						listCross = new List<McSchemeCrossPlace>();
                        mapSchemeIdCrosses.Add(seg0.SchemeId, listCross);
					}

					for (int j = i + 1; j < listSegments.Count; j++)
					{
						McSchemeSegment seg1 = listSegments[j];
						List<McSchemeCrossPlace> listCross2 = null;
						// A crossing is recorded on both segments, so the second list must exist
						// too.
						if (!mapSchemeIdCrosses.TryGetValue(seg1.SchemeId, out listCross2))
						{
							listCross2 = new List<McSchemeCrossPlace>();
							mapSchemeIdCrosses.Add(seg1.SchemeId, listCross2);
						}
						// Соседние отрезки одной линии не пересекаем
						if ((EntityGeomType.kLine == seg0.gType && EntityGeomType.kLine == seg1.gType)
							&& seg0.NetId == seg1.NetId
							&& 1 + seg0.NetOrder == seg1.NetOrder)
						{
							// Neighbouring pieces of one line, by NetOrder, are skipped, as their
							// common vertex would count as a crossing.
							continue;
						}
						// Отрезки с общей точкой схемы не пересекаем, если второй определён с обоих концов
						if (EntityGeomType.kLine == seg0.gType && EntityGeomType.kLine == seg1.gType)
						{
							bool bShared = seg0.StartSchemeId == seg1.StartSchemeId
								|| seg0.StartSchemeId == seg1.EndSchemeId
								|| seg0.EndSchemeId == seg1.StartSchemeId
								|| seg0.EndSchemeId == seg1.EndSchemeId;
							// The nonzero check on seg1 keeps an unbound end (0) of seg0 from
							// matching another unbound end as a shared point.
							if (bShared && seg1.StartSchemeId != 0 && seg1.EndSchemeId != 0) continue;
						}

						// Фильтр, end
						EntityGeometry geo1 = (null != seg0.geom) ? seg0.geom : new LineSeg3d(seg0.ptStart, seg0.ptEnd);
						EntityGeometry geo2 = (null != seg1.geom) ? seg1.geom : new LineSeg3d(seg1.ptStart, seg1.ptEnd);
						// The bounding box test rejects most pairs before the exact intersection.
						if (!seg0.box.IsDisjoint(seg1.box, 0.0001))
						{
							// теперь пересечение отрезков
							List<Point3d> ilstPoints = new List<Point3d>();
                            bool bIntersect = geo1.IntersectBy(geo2, ref ilstPoints, Main.tol);

							if (bIntersect)
							{
								// Only when an arc or other stored geometry is involved are
								// touches at segment ends dropped; pure line pairs keep them,
								// which is how connection points land on their target segment.
								if (null != seg0.geom || null != seg1.geom)
								{
									// Отсечем точки пересечения, совпадающие с концами отрезков
									for (int k = 0; k < ilstPoints.Count; )
									{
										bool bSeeAsCloser = false;
										var pt = ilstPoints[k];
										if (pt.IsEqualTo(seg0.ptStart, Main.tol))
										{ 
											bSeeAsCloser = true;
										}
										else if (pt.IsEqualTo(seg0.ptEnd, Main.tol))
										{ 
											bSeeAsCloser = true;
										}
										else if (pt.IsEqualTo(seg1.ptStart, Main.tol))
										{ 
											bSeeAsCloser = true;
										}
										else if (pt.IsEqualTo(seg1.ptEnd, Main.tol))
										{ 
											bSeeAsCloser = true;
										}
										if (bSeeAsCloser) 
										{ 
											ilstPoints.RemoveAt(k);
										}
										else 
										{ 
											++k;
										}
									}
								}
							
								if (0 != ilstPoints.Count)
								{
									foreach (var pt in ilstPoints)
									{
										uint uidPoint = 0;
										// When the crossing is a bound end of either segment, its
										// point id is kept so the split reuses that point instead
										// of making a new one.
										if (pt.IsEqualTo(seg0.ptStart, Main.tol) && 0 != seg0.StartSchemeId)
										{ 
											uidPoint = seg0.StartSchemeId;
										}
										else if (pt.IsEqualTo(seg0.ptEnd, Main.tol) && 0 != seg0.EndSchemeId)
										{ 
											uidPoint = seg0.EndSchemeId;
										}
										else if (pt.IsEqualTo(seg1.ptStart, Main.tol) && 0 != seg1.StartSchemeId)
										{
											uidPoint = seg1.StartSchemeId;
										}
										else if (pt.IsEqualTo(seg1.ptEnd, Main.tol) && 0 != seg1.EndSchemeId)
										{
											uidPoint = seg1.EndSchemeId;
										}
										// pt may be on the points of seg1,2
										McSchemeCrossPlace cross0 = new McSchemeCrossPlace();
										cross0.SchemePointId = uidPoint;
										cross0.SchemeSegId2 = seg1.SchemeId;
										cross0.ptCross = pt;
										// The parameter is taken on each segment's own geometry,
										// for ordering crossings along that segment.
										geo1.GetParamAtPoint(cross0.ptCross, out cross0.rParam);
										listCross.Add(cross0);
										McSchemeCrossPlace cross1 = new McSchemeCrossPlace();
										cross1.SchemePointId = uidPoint;
										cross1.SchemeSegId2 = seg0.SchemeId;
										cross1.ptCross = pt;
										geo2.GetParamAtPoint(cross1.ptCross, out cross1.rParam);
										listCross2.Add(cross1);
									}
								}                                       
							}
						}
					}
				}
				clWatch.Stop();
				McContext.DebugOutputMessage(string.Format(Pelvira.AplicationServices.McContext.GetCulture(), "CalcIntersections done. Time = {0} ms", clWatch.Elapsed.TotalMilliseconds), true);
				
				// Each list is sorted by the ordering McSchemeCrossPlace defines, which the split
				// loop below depends on.
				var enumSort = mapSchemeIdCrosses.GetEnumerator();
				while (enumSort.MoveNext()) enumSort.Current.Value.Sort();

                // Разбиение Схемы на точки и сегменты
				if (m_mapSchemeSegments == null) m_mapSchemeSegments = new Dictionary<uint, McSchemeSegment>();
				// Every segment is registered before splitting, because the split looks the second
				// segment up here by id.
				for (i = 0; i < listSegments.Count; i++)
				{
					McSchemeSegment pSchemeSeg = listSegments[i];
					m_mapSchemeSegments.Add(pSchemeSeg.SchemeId, pSchemeSeg);
				}

				clWatch.Restart();
				// The bound is read on every pass, so pieces added to listSegments during
				// splitting are also visited.
				for (i = 0; i<listSegments.Count-1; i++)
				{
					McSchemeSegment seg0 = listSegments[i];
					List<McSchemeCrossPlace> listCross = null;
					mapSchemeIdCrosses.TryGetValue(seg0.SchemeId, out listCross);
					if (null != listCross && 0 != listCross.Count)
					{
						// Сначала обрабатываем последние пересечения
						for (int j = listCross.Count - 1; j > -1; j--)
						{
							// Walking from the end of the list: a split keeps seg's start and
							// hands the tail to a clone, so if the ordering follows the segment,
							// the crossings still to handle stay on the part seg0 keeps.
							var cross0 = listCross[j];
							var seg1 = m_mapSchemeSegments[cross0.SchemeSegId2];
							List<McSchemeCrossPlace> listCross2 = null;

							// Список пересечений второго сегмента
							mapSchemeIdCrosses.TryGetValue(seg1.SchemeId, out listCross2);

							if (listCross2 != null && listCross2.Count != 0)
							{
								int idxCrossElem2 = -1;
								// The matching entry on seg1 is the first one naming seg0; a
								// missing entry means that crossing was already consumed.
								for (int k = 0; k < listCross2.Count; k++)
								{
									if (listCross2[k].SchemeSegId2 == seg0.SchemeId)
									{
										idxCrossElem2 = k;
										break;
									}
								}
								if (-1 != idxCrossElem2) // два сегмента пересекались
								{
									// Разобъём seg0 и seg1 в точке пересечения
									McSchemePoint pnt = null;
									for (int k=0; k<2; k++)
									{
                                        McSchemeSegment seg = (k == 0 ? seg0 : seg1);
										// A segment whose end is already the crossing point needs
										// no binding or split.
										if (0 != cross0.SchemePointId && (
                                                (cross0.SchemePointId == seg.StartSchemeId) ||
                                                (cross0.SchemePointId == seg.EndSchemeId)
                                            )
                                        ) continue;

                                        if (null == pnt)
										{
											// One point serves both segments; an existing point is
											// reused through its id, otherwise a new point is made
											// at the crossing.
											if (0 != cross0.SchemePointId)
											{	 
												int idxPntTmp = -1;
												if (m_mapSchemeId2Points.TryGetValue(cross0.SchemePointId, out idxPntTmp))
												{
													pnt = m_listSchemePoints[idxPntTmp];
												}
											}
											if (null == pnt)
											{
												// создать новую точку
												pnt = new McSchemePoint();
                                                pnt.pos = cross0.ptCross;
                                                pnt.SchemeId = idSchemeFirst++;
												m_listSchemePoints.Add(pnt);
												// Registered at once so later crossings naming this
												// point by id find it.
												m_mapSchemeId2Points.Add(pnt.SchemeId, m_listSchemePoints.Count - 1);
											}
										}
                                        // Добавим место пересечения к существ. или новому сегменту.
                                        if (seg.StartSchemeId == 0 && seg.ptStart.IsEqualTo(pnt.pos, Main.tol))
										{
											// An unbound end lying on the crossing is bound
											// instead of splitting the segment.
											seg.StartSchemeId = pnt.SchemeId;
											pnt.hsetStartSchemeSegIds.Add(seg.SchemeId);
										}
										else if (seg.EndSchemeId == 0 && seg.ptEnd.IsEqualTo(pnt.pos, Main.tol))
										{
											seg.EndSchemeId = pnt.SchemeId;
											pnt.hsetEndSchemeSegIds.Add(seg.SchemeId);
										}
										else
										{
											// Деление сегмента: создаём клон seg - segt
											McSchemeSegment segt = (McSchemeSegment)seg.Clone();
                                            // The clone is made before seg is shortened, so segt
                                            // keeps the old end position, end id and geometry.
                                            segt.SchemeId = idSchemeFirst++;
											m_mapSchemeSegments.Add(segt.SchemeId, segt);

											int idxEndPnt = -1;
											// The old end point now ends segt, not seg.
											if (m_mapSchemeId2Points.TryGetValue(seg.EndSchemeId, out idxEndPnt))
											{
												// Конечная точка теперь принадлежит segt
												McSchemePoint pEnd = m_listSchemePoints[idxEndPnt];
												pEnd.hsetEndSchemeSegIds.Remove(seg.SchemeId);
												pEnd.hsetEndSchemeSegIds.Add(segt.SchemeId);
											}
											
											// seg now runs from its old start to the crossing.
											seg.ptEnd = pnt.pos;
											seg.EndSchemeId = pnt.SchemeId;
                                            if (EntityGeomType.kLine == seg.gType)
											{
												seg.box = (new LineSeg3d(seg.ptStart, seg.ptEnd)).boundBlock();
											    seg.rLength = (seg.ptStart - seg.ptEnd).Length;
											}
											else if (EntityGeomType.kCircArc == seg.gType)
											{
												// The arc is rebuilt from centre, normal and start
												// vector with the sweep to the new end; length is
												// radius times sweep, e.g. radius 2 and sweep π/2
												// give π, about 3.14.
												CircArc3d arc = seg.geom.CircArc;
												var vecSrtOld = seg.ptStart - arc.Center;
												var vecEndOld = seg.ptEnd - arc.Center;
												double dAngSE = vecSrtOld.GetAngleTo(vecEndOld, arc.Normal);
                                                seg.geom = new CircArc3d(arc.Center, arc.Normal, vecSrtOld, vecSrtOld.Length, 0.0, dAngSE);
												seg.box = seg.geom.BndBlock;
												 seg.rLength = vecSrtOld.Length * dAngSE;
											}
											// The old end object no longer touches this piece.
											seg.EndNetId = 0; // отделить от шаблона
                                            pnt.hsetEndSchemeSegIds.Add(seg.SchemeId);

											// Новый сегмент - от точки пересечения до прежнего конца
											segt.ptStart = pnt.pos;
											// segt runs from the crossing to the old end, so its
											// start object is cleared in the same way.
											segt.StartSchemeId = pnt.SchemeId;
											if (EntityGeomType.kLine == segt.gType)
											{
												segt.box = (new LineSeg3d(segt.ptStart, segt.ptEnd)).boundBlock();
											    segt.rLength = (segt.ptStart - segt.ptEnd).Length;
											}
											else if (EntityGeomType.kCircArc == segt.gType)
											{
												CircArc3d arc = segt.geom.CircArc;
												var vecSrtOld = segt.ptStart - arc.Center;
												var vecEndOld = segt.ptEnd - arc.Center;
												double dAngSE = vecSrtOld.GetAngleTo(vecEndOld, arc.Normal);
												segt.geom = new CircArc3d(arc.Center, arc.Normal, vecSrtOld, vecSrtOld.Length, 0.0, dAngSE);
												segt.box = segt.geom.BndBlock;
												segt.rLength = vecSrtOld.Length * dAngSE;
											}
											segt.StartNetId = 0; // отделить от шаблона
											pnt.hsetStartSchemeSegIds.Add(segt.SchemeId);

											// Для второго сегмента оставшиеся пересечения переносим на новый сегмент
											if (1 == k)
											{
												// For seg1 the entries after the one just handled
												// move to segt's new list, as they are expected on
												// its tail.
												List<McSchemeCrossPlace> listCrossNewOn = new List<McSchemeCrossPlace>();
												for (int uj = idxCrossElem2 + 1; uj < listCross2.Count; uj++)
												{
													listCrossNewOn.Add(listCross2[uj]);
												}
												mapSchemeIdCrosses.Add(segt.SchemeId, listCrossNewOn);
												// The handled entry and everything moved are removed
												// from seg1's list.
												for (int uj = listCross2.Count-1; uj >= idxCrossElem2; uj--)
												{
													listCross2.RemoveAt(uj);
												}

												// Заменяем ссылки на прежний сегмент ссылками на segt
												foreach(McSchemeCrossPlace cp in listCrossNewOn)
												{
													List<McSchemeCrossPlace>  listCrossNewOnNew = null;
													if (mapSchemeIdCrosses.TryGetValue(cp.SchemeSegId2, out listCrossNewOnNew))
													{
														foreach (McSchemeCrossPlace cp2 in listCrossNewOnNew)
														{
															// The partner segments of the moved crossings now
															// name segt, so their own splits reach the right
															// piece.
															if (cp2.SchemeSegId2 == seg.SchemeId) cp2.SchemeSegId2 = segt.SchemeId;
														}
													}
												}
												// segt joins the work list only when crossings are
												// left on it; either way it is already in
												// m_mapSchemeSegments.
												if (listCrossNewOn.Count > 0)
												{
                                                    listSegments.Add(segt);
                                                }
											}
										}
									}
								}
							}
						}
						// seg0's crossings are all handled once its list has been walked.
						listCross.Clear();
					}
				}
                clWatch.Stop();
				McContext.DebugOutputMessage(string.Format(Pelvira.AplicationServices.McContext.GetCulture(), "DivideSegments done. Time = {0} ms", clWatch.Elapsed.TotalMilliseconds), true);
                return true;
			}
		}
        /// <summary>
        /// Returns the existing scheme point at the chosen place when that place is the start or
        /// end of its segment and that end is bound, otherwise null so the caller makes a new
        /// point. Both lookups are linear searches by id.
        /// </summary>
        private McSchemePoint GetPlaceNearestBoundPoint(McNetNearSegPlace placeNear, List<McSchemeSegment> listSchemeSegments, List<McSchemePoint> listSchemePoints)
        {
            // В листе отрезков, по SegSchemeId отрезка, определить схемную точку ближайшую к placeNear.pNear (место)
            McSchemeSegment currentSchemeSegment = null;
            int uiSeg = -1;
            while (++uiSeg < listSchemeSegments.Count) 
                if (listSchemeSegments[uiSeg].SchemeId == placeNear.SegSchemeId)
                {
                    currentSchemeSegment = listSchemeSegments[uiSeg];
                    break;
                }
            if (currentSchemeSegment == null) return null;
            uint ptSchemeId = 0;
            if (currentSchemeSegment.ptStart.IsEqualTo(placeNear.ptNear, Main.tol))
            {
                ptSchemeId = currentSchemeSegment.StartSchemeId;
            }
            else if (currentSchemeSegment.ptEnd.IsEqualTo(placeNear.ptNear, Main.tol))
            {
                ptSchemeId = currentSchemeSegment.EndSchemeId;
            }
            // Null when the place is inside the segment or at an unbound end.
            if (ptSchemeId == 0) return null;
            int uiPt = -1;
            while (++uiPt < listSchemePoints.Count)
            {
                if (listSchemePoints[uiPt].SchemeId == ptSchemeId)
                {
                    McSchemePoint currentSchemePoint = listSchemePoints[uiPt];
                    return currentSchemePoint;
                }
            }
            return null;
        }


        /// <summary>
        /// Turns a chain of scheme point ids into curves, one per neighbouring pair, and gives the
        /// segment ids used. It reads the last built scheme and does not trigger a rebuild,
        /// returning 0 when no scheme exists. A pair with an unknown point or no segment between
        /// them is skipped (with a debug message for the missing segment), so the result can hold
        /// fewer curves than pairs. Returns the number of curves.
        /// </summary>
        public int GetGeometryPath(List<uint> listSchemeIdPointPath, out List<EntityGeometry> listGeomPath, out List<uint> listSchemeIdSegmentPath)
		{
			listGeomPath = null;
			listSchemeIdSegmentPath = null;

            if (!TryReady()) return 0;
            if (null == listSchemeIdPointPath) return 0;
            if (0 == listSchemeIdPointPath.Count) return 0;
            // When these checks fail the output lists stay null; with a one-point path they are
            // empty.
            if (null == m_listSchemePoints || null == m_mapSchemeId2Points || null == m_mapSchemeSegments) return 0;
            
			listGeomPath = new List<EntityGeometry>();
            listSchemeIdSegmentPath = new List<uint>();

			for (int i=1; i < listSchemeIdPointPath.Count; i++)
            {
                var prevPntSchemeId = listSchemeIdPointPath[i-1];
                var curPntSchemeId = listSchemeIdPointPath[i];
                int idxPrevPoint = -1;
                int idxCurPoint = -1;
                // Ищем схемный сегмент между соседними точками пути
                if (m_mapSchemeId2Points.TryGetValue(prevPntSchemeId, out idxPrevPoint) && m_mapSchemeId2Points.TryGetValue(curPntSchemeId, out idxCurPoint))
                {
                    McSchemePoint prevSchemeStart = m_listSchemePoints[idxPrevPoint];
                    McSchemePoint curSchemeStart = m_listSchemePoints[idxCurPoint];
                    uint segmentSchemeId = 0;
                    bool bStartExists = true;
                    if (segmentSchemeId == 0)
                    {
                        // Forward case: a segment that starts at the previous point and ends at
                        // the current one.
                        foreach (uint schemeId in prevSchemeStart.hsetStartSchemeSegIds)
                        {
                            if (curSchemeStart.hsetEndSchemeSegIds.Contains(schemeId))
                            {
                                segmentSchemeId = schemeId;
                                break;
                            }
                        }
                    }
                    // Reverse case: the segment runs the other way, so its curve is reversed
                    // below.
                    if (segmentSchemeId == 0)
                    {
                        foreach (uint schemeId in prevSchemeStart.hsetEndSchemeSegIds)
                        {
                            if (curSchemeStart.hsetStartSchemeSegIds.Contains(schemeId))
                            {
                                segmentSchemeId = schemeId;
                                bStartExists = false;
                                break;
                            }
                        }
                    }
                    McSchemeSegment schemeSegment = null;
                    // A pair with no shared segment leaves the id at 0, which this lookup misses.
                    if (!m_mapSchemeSegments.TryGetValue(segmentSchemeId, out schemeSegment))
                    {
                        string strErr = string.Format(McContext.GetCulture(), "Not found scheme segment [{0}] for points from=[{1}] - to=[{2}]", segmentSchemeId, prevPntSchemeId, curPntSchemeId);
                        Main.ErrorDebugMessage(strErr);
					}
					else
					{
						if (null != schemeSegment.geom)
						{
							// A clone is reversed, so the stored segment geometry is never
							// changed.
							var geomCurve = (Curve3d)schemeSegment.geom.AsCurve().Clone();
							if (bStartExists)
							{
								listGeomPath.Add(geomCurve);
							}
							else
							{
								listGeomPath.Add(geomCurve.ReverseParam());
							}
						}
						else
						{
							if (bStartExists)
							{
								listGeomPath.Add(new LineSeg3d(schemeSegment.ptStart, schemeSegment.ptEnd));
							}
							else
							{
								listGeomPath.Add(new LineSeg3d(schemeSegment.ptEnd, schemeSegment.ptStart));
							}
						}
                        listSchemeIdSegmentPath.Add(segmentSchemeId);
					}
                }
            }

            // The count of curves, which may be below the number of pairs.
            return listGeomPath.Count;
		}

        /// <summary>
        /// Clears the four ad* caches and marks the link data invalid; the next
        /// adInitLinksInformation fills them again.
        /// </summary>
        public void adUnInitLinksInformation()
        {
            m_mapADConnectors.Clear();
            m_mapADIdLinks.Clear();
            m_mapADLinksData.Clear();
            m_mapADLinkStates.Clear();
            m_IsADValidLinksData = false;
        }

        public bool adInitLinksInformation()
        {
			// Stale data is cleared first, so a failed read leaves empty caches and the flag
			// false.
			adUnInitLinksInformation();

            // Чтение соединителей и таблицы соединений
            m_IsADValidLinksData = LinkTableRead(ref m_mapADConnectors, ref m_mapADIdLinks, ref m_mapADLinksData);

            // Состояния прорисовки соединений из активного документа
            var docMc = McDocumentsManager.GetActiveDoc();
            // The states are taken through Main.NetSwitcher.ActiveManager's project, not through
            // m_TopMgr.
            var schematicLinks = Main.NetSwitcher.ActiveManager.MgrProject.GetSchematicLinksObject(docMc);
            if (null != schematicLinks)
            {
                var states = schematicLinks.GetTracedStates();
                if (null != states)
                {
                    // States replace the cache only when the schematic links object exists and
                    // returns them; otherwise it stays empty.
                    m_mapADLinkStates = states;
                }
            }

            // The result reflects the link table read only; missing trace states do not make it
            // false.
            return m_IsADValidLinksData;

        }

        // Создание соединений между объектами-источниками и объектами-целями (в обе стороны).
        static public int CreateCollectionLinks(ICollection<McDynPropObject2> objectsFrom, ICollection<McDynPropObject2> objectsTo,  
			Dictionary<uint, List<uint>> mapIdLinks)
        {
			// Adds links both ways between every source and target that differ by ID, skipping
			// links the source already has; lists are keyed by ObjNetId. Returns how many
			// source-to-target links were added. Example: sources {A, B}, targets {B, C}, empty
			// map: A->B, A->C and B->C give 3, and the map becomes A:[B,C], B:[A,C], C:[A,B].
			if (null == objectsFrom || null == objectsTo || null == mapIdLinks) return 0;
            int CounterSend = 0;
            foreach (var objsendfrom in objectsFrom)
            {
                int CounterTick = 0;
                List<uint> mapsendto;
				bool exists = mapIdLinks.TryGetValue(objsendfrom.ObjNetId, out mapsendto);
                // A fresh list is put into the map only at the end, and only when something was
                // added to it.
                if (!exists) mapsendto = new List<uint>();

                long templateFrom = 0;
				if (objsendfrom is McConnectorObj2 objcFrom)
				{
                    templateFrom = objcFrom.TraceTemplateUId;				
				}
				else if (objsendfrom is McEquipmentObj2 equipmentFrom)
				{
					// For future 3D equipments
					templateFrom = equipmentFrom.TraceTemplateUId;
				}

				string sConTypeFrom = string.Empty;
                if (objsendfrom is McDynPropObject2 dynPropObjFrom)
				{
                    var mcprop = dynPropObjFrom.GetProperty("ConnectType");
                    if (null != mcprop)
					{
                        sConTypeFrom = Util.ObjectToString(mcprop.GetValue());
					}
				}

				foreach (var objsendto in objectsTo)
                {
                    // Self-links are skipped by ID, while links are keyed by ObjNetId.
                    if (objsendfrom.ID == objsendto.ID)
                    {
                        continue;
                    }
                    // Пропускаем уже существующую связь
                    if (mapsendto.Contains(objsendto.ObjNetId))
					{
                        continue;
					}
					// The reverse link is added even when it already existed, as long as the
					// forward one is new.
					mapsendto.Add(objsendto.ObjNetId);

                    // Теперь создаём обратное направление
                    List<uint> mapsetfrom;
                    var existsco = mapIdLinks.TryGetValue(objsendto.ObjNetId, out mapsetfrom);
                    if (!existsco) mapsetfrom = new List<uint>();
                    // An existing reverse list is changed in place; a new one is added to the map
                    // only when it gets its first entry.
                    if (!mapsetfrom.Contains(objsendfrom.ObjNetId))
                    {
						mapsetfrom.Add(objsendfrom.ObjNetId);
						if (!existsco)
						{
							mapIdLinks.Add(objsendto.ObjNetId, mapsetfrom);
						}
                    }

                    long templateTo = 0;
                    if (objsendto is McConnectorObj2 objcTo)
                    {
                        templateTo = objcTo.TraceTemplateUId;
                    }
                    else if (objsendto is McEquipmentObj2 equipmentTo)
                    {
				        // For future 3D equipments
				        templateTo = equipmentTo.TraceTemplateUId;
                    }

                    // Разные шаблоны трасс - предупреждение
                    if (templateFrom != templateTo)
                    {
                         // A differing trace template only raises a notification; the link is
                         // still created.
                         McContext.ShowNotification(
                            string.Format(McContext.GetCulture(),
                                 Properties.Resources.IDS_CONNECT_TYPES_OF_OBJECTS_ARE_DIFFERENT,
                                 objsendfrom.CustomId, objsendto.CustomId));
                    }

					// Если связываются соединители разных типов - протокол
					string sConTypeTo = string.Empty;
					if (objsendto is McDynPropObject2 dynPropObjTo)
					{
						var mcprop = dynPropObjTo.GetProperty("ConnectType");
						if (null != mcprop)
						{
							sConTypeTo = Util.ObjectToString(mcprop.GetValue());
						}
					}
					// Differing ConnectType values also only notify, and both differences can be
					// reported for the same pair.
					if (sConTypeFrom != sConTypeTo)
					{
						McContext.ShowNotification(
							string.Format(McContext.GetCulture(),
								 Properties.Resources.IDS_TRACE_TEMPLATES_OF_OBJECTS_ARE_DIFFERENT,
								 objsendfrom.CustomId, objsendto.CustomId));
					}

					++CounterTick;
                    ++CounterSend;
                }
                // Пустой список не добавляем, если ни одна связь не создана.
                if (CounterTick > 0 && !exists)
                {
                    // Lists that already existed were changed in place and need no adding.
                    mapIdLinks.Add(objsendfrom.ObjNetId, mapsendto);
                }
            }
            // Counts forward links only; reverse links added at the same time are not counted.
            return CounterSend;
        }

	}
}
