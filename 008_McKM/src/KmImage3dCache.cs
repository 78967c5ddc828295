/*
 * Keeps a process-wide cache of 3D images keyed by session ids, and stores the images a top-level
 * document uses in its "Km3dImages" binary data. CacheImage assigns ids, and ReferenceImage and
 * DereferenceImage count users, dropping an entry at zero. Each change marks the top document
 * dirty so that Save rewrites the data. When entities with images load, OnLoadObjectWith3dImage
 * queues their ids per top document, and a later draw or deferred conversion calls
 * MatchLoadedImages, which reads the stored records back and gives each queued entity its image.
 * When s_IsEnabled is false, most calls return 0, false or null, but reference counting still
 * runs.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Graphics;
using Pelvira.Runtime;
using System;
using System.Collections.Generic;

namespace McKM
{
	public static class KmImage3dCache
	{
		internal class CacheItem
		{
			/// <summary>
			/// Creation time as a UTC binary value; MatchLoadedImages treats a stored record as the
			/// same image as a cached one only when both id and time agree.
			/// </summary>
			public long m_time = DateTime.Now.ToUniversalTime().ToBinary();

			public int m_internalId;

			/// <summary>
			/// CacheImage carries this count over when it replaces an entry, and DereferenceImage
			/// removes the entry once the count falls to zero or below.
			/// </summary>
			public int m_refCount;

			public McCxImage m_image;

			public CacheItem()
			{
			}

			public CacheItem(long time, McCxImage image)
			{
				m_image = image;
				m_time = time;
			}

			public CacheItem(int internalId, McCxImage image)
			{
				m_internalId = internalId;
				m_image = image;
			}
		}

		/// <summary>
		/// Starts at 1 so that 0 can mean "no image"; MatchLoadedImages may raise it past a stored
		/// id it reuses.
		/// </summary>
		private static int s_sessionIdSeed = 1;

		/// <summary>
		/// Only positive internal ids get an entry here.
		/// </summary>
		private static Dictionary<int, int> s_internalId_to_kmId = new Dictionary<int, int>();

		/// <summary>
		/// Per top document, the entities loaded with an image that still wait for
		/// MatchLoadedImages; the entry is removed once matching has run.
		/// </summary>
		private static Dictionary<Pelvira.McObjectId, HashSet<Pelvira.McObjectId>> s_docIdToReadObjIDs = new Dictionary<Pelvira.McObjectId, HashSet<Pelvira.McObjectId>>();

		private static Dictionary<int, CacheItem> s_kmId_to_item = new Dictionary<int, CacheItem>();

		public static bool s_IsEnabled = true;
		
		/// <summary>
		/// Uses the top document, so changes in nested documents mark their top document; a null
		/// document or a missing top document is ignored, and repeated calls change nothing.
		/// </summary>
		public static void SetDirty(McDocument doc)
		{
			McDocument mcDocument = null;
			if (doc != null)
			{
				mcDocument = doc.TopDoc;
			}
			if (mcDocument == null)
			{
				return;
			}

			if (s_TopDocIdsWithChanges.Contains(mcDocument.ID))
			{
				return;
			}

			s_TopDocIdsWithChanges.Add(mcDocument.ID);
		}

		/// <summary>
		/// For example, with the seed at 3 and an unknown internal id 12, it maps 12 to 3, moves
		/// the seed to 4 and returns 3; a known internal id reuses its session id and replaces the
		/// image.
		/// </summary>
		public static int CacheImage(McCxImage img, int internalId, Pelvira.DatabaseServices.McDocument doc)
		{
			if (!s_IsEnabled)
			{
				return 0;
			}

			int num = -1;
			if (internalId > 0)
			{
				if (!s_internalId_to_kmId.TryGetValue(internalId, out num))
				{
					SetDirty(doc);
					num = s_sessionIdSeed++;
					s_internalId_to_kmId.Add(internalId, num);
				}
			}
			else
			{
				return 0;
			}

			SetDirty(doc);
			CacheItem newItem = new CacheItem(internalId, img);
			if (s_kmId_to_item.TryGetValue(num, out var oldItem))
			{
				// Keeping the old count keeps earlier ReferenceImage calls balanced, while the new
				// item gets a fresh time.
				newItem.m_refCount = oldItem.m_refCount;
			}
			s_kmId_to_item[num] = newItem;

			return num;
		}

		public static int GetKmIdByInternalId(int internalId, Pelvira.DatabaseServices.McDocument doc)
		{
			if (!s_IsEnabled)
			{
				return 0;
			}

			if (internalId <= 0)
			{
				return 0;
			}

			int result;
			if (s_internalId_to_kmId.TryGetValue(internalId, out result))
			{
				// The item was dropped by DereferenceImage, so the leftover mapping is stale and
				// removed.
				if (!s_kmId_to_item.ContainsKey(result))
				{
					SetDirty(doc);
					s_internalId_to_kmId.Remove(internalId);
					return 0;
				}
				return result;
			}
			return 0;
		}

		public static bool ContainsImage(int kmId)
		{
			if (!s_IsEnabled)
			{
				return false;
			}

			if (kmId <= 0)
			{
				return false;
			}
			return s_kmId_to_item.ContainsKey(kmId);
		}

		public static McCxImage GetImageByKmId(int kmId)
		{
			if (!s_IsEnabled)
			{
				return null;
			}

			if (kmId <= 0)
			{
				return null;
			}
			if (!s_kmId_to_item.TryGetValue(kmId, out var value))
			{
				return null;
			}
			return value.m_image;
		}

		public static void ReferenceImage(int kmId)
		{
			if (kmId <= 0)
			{
				return;
			}
			if (!s_kmId_to_item.ContainsKey(kmId))
			{
				return;
			}

			s_kmId_to_item[kmId].m_refCount++;
		}

		public static void DereferenceImage(int kmId, Pelvira.DatabaseServices.McDocument doc)
		{
			if (kmId <= 0)
			{
				return;
			}
			if (!s_kmId_to_item.TryGetValue(kmId, out var value))
			{
				return;
			}
			CacheItem cacheItem = value;
			int num = cacheItem.m_refCount - 1;
			cacheItem.m_refCount = num;
			// Once the count reaches zero both mappings go, so a later CacheImage with the same
			// internal id gets a new session id.
			if (num <= 0)
			{
				SetDirty(doc);
				if (value.m_internalId > 0)
				{
					s_internalId_to_kmId.Remove(value.m_internalId);
				}
				s_kmId_to_item.Remove(kmId);
			}
		}

		public static void OnLoadObjectWith3dImage(McDbEntity dbEnt)
		{
			if (!s_IsEnabled)
			{
				return;
			}

			if (dbEnt == null)
			{
				return;
			}
			if (dbEnt.Document == null)
			{
				return;
			}
			// Keyed by the top document so that all nested documents share one pending set.
			Pelvira.McObjectId id = dbEnt.Document.TopDoc.ID;
			if (!s_docIdToReadObjIDs.ContainsKey(id))
			{
				s_docIdToReadObjIDs.Add(id, new HashSet<Pelvira.McObjectId>());
			}

			s_docIdToReadObjIDs[id].Add(dbEnt.ID);
		}

		public static void OnDrawObjectWith3dImage(McDbEntity dbEnt)
		{
			if (!s_IsEnabled)
			{
				return;
			}

			if (dbEnt == null)
			{
				return;
			}
			var DocIdFor = dbEnt.Document.TopDoc.ID;
			MatchLoadedImages(DocIdFor);
		}

		/// <summary>
		/// Reads the document's stored records, then gives each pending entity whose image id is
		/// negative a live session id and image; stored ids come back negated on the entity, so -5
		/// looks for record 5.
		/// </summary>
		public static void MatchLoadedImages(Pelvira.McObjectId DocIdFor)
		{
			if (!s_IsEnabled)
			{
				return;
			}

			var doc = Pelvira.DatabaseServices.McDocumentsManager.GetDocument(DocIdFor);
			if (doc == null)
			{
				return;
			}

			doc = doc.TopDoc;
			DocIdFor = doc.ID;

			try
			{
				HashSet<Pelvira.McObjectId> value;
				if (s_docIdToReadObjIDs.TryGetValue(DocIdFor, out value) && value.Count > 0)
				{
					var loadedImageData = new Dictionary<int, CacheItem>();
					var matchData = new Dictionary<int, int>();
					// Если файл ранее уже был открыть и менялся -  используем сохраненные изображения.
					byte[] rawData = null;
					if (doc != null)
					{
						rawData = doc.ReadBynaryData("Km3dImages");
					}
					if (rawData != null)
					{
						McStream mcStream = McStream.FromRawData(rawData);
						if (mcStream != null)
						{
							mcStream.SeekStart();
							// Only version 1 is read, in the layout Save writes: a count, then for
							// each record an id, a time and an image.
							if (mcStream.GetVersion(out var version, out _) && version == 1 && mcStream.GetInt(out var intValue))
							{
								for (int i = 0; i < intValue; i++)
								{
									if (!mcStream.GetInt(out var intValue2))
									{
										break;
									}
									CacheItem cacheItem = new CacheItem();
									mcStream.GetI64(out cacheItem.m_time);
									cacheItem.m_image = new McCxImage();
									if (!cacheItem.m_image.Read(mcStream))
									{
										break;
									}
									// A cached item with the same id and time is reused under the
									// negated id, a free id goes to loadedImageData, and an id
									// cached with a different time is skipped.
									if (s_kmId_to_item.TryGetValue(intValue2, out var value2))
									{
										if (value2.m_time == cacheItem.m_time)
										{
											matchData.Add(-intValue2, intValue2);
										}
									}
									else
									{
										loadedImageData.Add(intValue2, cacheItem);
									}
								}
								mcStream.ReadVersionBlockEnd();
							}
						}
					}

					foreach (Pelvira.McObjectId id in value)
					{
						var ent = id.GetObjectOfType<Pelvira.DatabaseServices.McEntity>();
						var ent_img = ent as IKmGenericObjInst;
						if (ent_img != null)
						{
							int _3D_ImageID = ent_img._3D_ImageID;
							if (_3D_ImageID < 0)
							{
								int kmId = 0;
								CacheItem cacheItem2 = null;

								if (matchData.TryGetValue(_3D_ImageID, out kmId))
								{
									CacheItem cacheItem3;
									if (s_kmId_to_item.TryGetValue(kmId, out cacheItem3))
									{
										cacheItem2 = cacheItem3;
									}
									else
									{
										kmId = 0;
										cacheItem2 = null;
									}

								}
								else
								{
									int key = -_3D_ImageID;
									if (loadedImageData.TryGetValue(key, out cacheItem2))
									{
										// If id 5 is free in the cache it is kept and the seed
										// rises to at least 6; if it is taken, the next seed value
										// is used instead.
										if (!s_kmId_to_item.ContainsKey(key))
										{
											kmId = key;
											// костыль
											s_sessionIdSeed = Math.Max(s_sessionIdSeed, kmId + 1);
										}
										else
										{
											kmId = s_sessionIdSeed++;
										}
										matchData.Add(_3D_ImageID, kmId);
										// The entry starts with no references and no internal id.
										s_kmId_to_item.Add(kmId, new CacheItem(cacheItem2.m_time, cacheItem2.m_image));
									}
								}
								// An entity with no matching record gets id 0 and a null image.
								ent_img._Set3dImage(kmId, cacheItem2 == null ? null : cacheItem2.m_image);
							}
						}
					}
				}
			}
			finally
			{
				// Runs even when reading throws, so each pending set is matched at most once.
				s_docIdToReadObjIDs.Remove(DocIdFor);
			}
		}

		public static void OnDocDefferedConvert(McDocument doc)
		{
			if (!s_IsEnabled)
			{
				return;
			}

			var McObjectId = doc.ID;
			MatchLoadedImages(McObjectId);
		}

		private static HashSet<Pelvira.McObjectId> s_TopDocIdsWithChanges = new HashSet<Pelvira.McObjectId>();

		public static void Save(McDocument TopDoc, bool ForAutoSave)
		{
			if (!s_IsEnabled)
			{
				return;
			}

			if (TopDoc == null)
			{
				return;
			}
			if (!s_TopDocIdsWithChanges.Contains(TopDoc.ID))
			{
				return;
			}

			// An autosave keeps the dirty flag, so the next regular save still writes the data.
			if (!ForAutoSave)
			{
				s_TopDocIdsWithChanges.Remove(TopDoc.ID);
			}

			// Only images that an object or plate instance in this document refers to with a
			// positive id are written, each only once.
			var usedIDs = new Dictionary<int, CacheItem>();
			var filter = new ObjectFilter();
			filter.AddType(typeof(KmObjectInstance));
			filter.AddType(typeof(KmPlateInstance));
			filter.AddDoc(TopDoc);
			var objs = filter.GetObjects();
			foreach (var id in objs)
			{
				var ent = id.GetObjectOfType<McEntity>();
				var ent_img = ent as IKmGenericObjInst;
				if (ent_img != null)
				{
					var imgId = ent_img._3D_ImageID;
					if (imgId > 0)
					{
						CacheItem ci;
						if (s_kmId_to_item.TryGetValue(imgId, out ci))
						{
							if (!usedIDs.ContainsKey(imgId))
							{
								usedIDs.Add(imgId, ci);
							}
						}
					}
				}
			}

			var stm = new Pelvira.McStream();
			stm.PutVersion(1, 0);
			stm.PutInt(usedIDs.Count);
			foreach (var pair in usedIDs)
			{
				stm.PutInt(pair.Key);
				stm.PutI64(pair.Value.m_time);
				pair.Value.m_image.Write(stm);
			}
			stm.WriteVersionBlockEnd();

			{
				byte[] rawData;
				stm.GetRawData(out rawData);

				TopDoc.WriteBynaryData("Km3dImages", rawData);
			}
		}
	}
}
