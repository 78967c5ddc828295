/*
 * Keeps the list of 3D cutting tools of one owner object and routes edits, body cutting, dynamic
 * properties, reactor events and stream I/O through it. Adding or removing tools first asks the
 * owner to modify through TryModify, whose flag says whether geometry is affected. CutSolidBody
 * applies the tools in list order to a body. GetCuttingsExtendedData sets a temporary callback and
 * has the owner build its body; the callback fires only if that build goes through CutSolidBody.
 * Properties are addressed by names of the form Cut<index>_<name>, where index is the tool's
 * position in the list.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Graphics;
using Pelvira.Mc3D;
using System;
using System.Collections.Generic;
using Pelvira.Geometry;

namespace McKM
{
	public sealed class Km3dCuttingService : IMcStreamSerializable
	{
		object _owner = null;
		/// <summary>
		/// Blocks reentry into CutSolidBody while tools are being applied; it is reset in finally
		/// even if a tool throws.
		/// </summary>
		bool _IsBuildingCuttingsNow = false;
		/// <summary>
		/// Null whenever there are no tools: RemoveCuttingTool resets it when the list empties, and
		/// read leaves it null for a zero count.
		/// </summary>
		List<Km3dCuttingTool> _3dCuttings = null;
		/// <summary>
		/// Non-null only during GetCuttingsExtendedData; while set, CutSolidBody makes a fragment
		/// body for each tool and hands it here.
		/// </summary>
		Action<Km3dCuttingTool, SolidBody> _onGetCuttedFragment = null;

		public Km3dCuttingService(object owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// With no tools this returns a fresh empty list, so adding to it adds no tool; otherwise
		/// the live list is returned.
		/// </summary>
		public List<Km3dCuttingTool> Cuttings => _3dCuttings ?? new List<Km3dCuttingTool>();

		public object Owner => _owner;

		/// <summary>
		/// Null unless the owner is an McEntity.
		/// </summary>
		public McObjectId OwnerId
		{
			get
			{
				object owner = Owner;
				if (owner != null && owner is McEntity)
					return ((McEntity)owner).ID;
				return McObjectId.Null;
			}
		}

		/// <summary>
		/// Looks up a property named CuttingService of type Km3dCuttingService by reflection. It
		/// returns null for a null owner, for a missing property, or on any exception.
		/// </summary>
		public static Km3dCuttingService GetFromObject(object serviceOwner)
		{
			if (serviceOwner == null)
				return null;

			try
			{
				System.Reflection.PropertyInfo pi = serviceOwner.GetType().GetProperty("CuttingService", typeof(Km3dCuttingService));
				if (pi != null)
					return pi.GetValue(serviceOwner, System.Reflection.BindingFlags.GetProperty, null, null, null) as Km3dCuttingService;
				return null;
			}
			catch
			{
				return null;
			}
		}

		public static Km3dCuttingService GetFromObjectId(McObjectId serviceOwnerId)
		{
			return GetFromObject(serviceOwnerId.GetObject());
		}

		/// <summary>
		/// Rejects null tools, tools with a null ID, tools that already have a parent, and IDs
		/// already in the list. With bCallTryModify the owner is asked to modify, and the Parent
		/// setter runs the tool's parent-change hooks; otherwise SetParent assigns the parent with
		/// no hooks and no modify request.
		/// </summary>
		public bool AddCuttingTool(Km3dCuttingTool cuttingTool, bool bCallTryModify = true)
		{
			if (cuttingTool == null)
				return false;

			if (cuttingTool.ID.IsNull)
				return false;

			if (cuttingTool.Parent != null)
				return false;

			if (_3dCuttings != null && _3dCuttings.Find(t => t.ID == cuttingTool.ID) != null)
				return false;

			if (bCallTryModify)
			{
				TryModify(true);
				cuttingTool.Parent = this;
			}
			else
				cuttingTool.SetParent(this);

			if (_3dCuttings == null)
				_3dCuttings = new List<Km3dCuttingTool>();

			_3dCuttings.Add(cuttingTool);

			return true;
		}

		public Km3dCuttingTool GetCuttingTool(McObjectId cuttingToolID)
		{
			if(_3dCuttings == null || _3dCuttings.Count == 0)
			{
				return null;
			}

			// Null if no tool has that ID.
			return _3dCuttings.Find(tool => tool.ID == cuttingToolID);
		}

		public bool RemoveCuttingTool(McObjectId cuttingToolID)
		{
			if (_3dCuttings == null)
				return false;

			Km3dCuttingTool cutTool = _3dCuttings.Find(t => t.ID == cuttingToolID);
			if (cutTool == null)
				return false;

			// The modify request comes before the tool is detached; clearing Parent runs the
			// tool's parent-change hooks.
			TryModify(true);
			cutTool.Parent = null;
			_3dCuttings.Remove(cutTool);
			if (_3dCuttings.Count == 0)
			{
				_3dCuttings = null;
			}
			return true;
		}

		public void RemoveAllCuttingTools()
		{
			if (_3dCuttings != null)
			{
				TryModify(true);
				// The list is dropped as a whole, and the Parent of the dropped tools is not
				// changed here.
				_3dCuttings = null;
			}
		}

		/// <summary>
		/// Each tool cuts solidBody in place, in list order. A fragment body is created only while
		/// the extended-data callback is set.
		/// </summary>
		public void CutSolidBody(SolidBody solidBody)
		{

			// A nested call made during cutting returns at once without cutting.
			if (_IsBuildingCuttingsNow)
				return;

			try
			{
				_IsBuildingCuttingsNow = true;
				if (_3dCuttings != null)
				{
					foreach (Km3dCuttingTool tool in _3dCuttings)
					{
						SolidBody cuttedFragment = null;
						if (_onGetCuttedFragment != null)
						{
							cuttedFragment = new SolidBody(false);
						}

						tool.Cut(solidBody, cuttedFragment);

						if (_onGetCuttedFragment != null)
						{
							_onGetCuttedFragment(tool, cuttedFragment);
						}
					}
				}
			}
			finally
			{
				_IsBuildingCuttingsNow = false;
			}
		}

		public List<Km3dCuttingExtendedData> GetCuttingsExtendedData()
		{
			List<Km3dCuttingExtendedData> cutExtData = new List<Km3dCuttingExtendedData>();
			// For each tool, the fragment's preview image becomes geometry coloured magenta with
			// transparency 0.8. Plane or sketch geometry is collected as service graphics, and
			// ByPart or other types get an empty service list.
			_onGetCuttedFragment = (tool, frag) =>
			{
				List<EntityGeometry> superior = null;
				// frag is non-null here because CutSolidBody creates it whenever this callback is
				// set.
				McCxImage img = frag.GetModelPreview(SolidBody.PreviewType.FE, KmUtil.dTol);
				if (img != null)
				{
					img.ToGeomEntArray(out superior);
					if (superior != null)
					{
						foreach (EntityGeometry g in superior)
						{
							g.Color = System.Drawing.Color.Magenta;
							g.Transparency = 0.8;
						}
					}
				}

				List<EntityGeometry> list = new List<EntityGeometry>();
				if (tool.CuttingType == Km3dCuttingTool.CutType.ByPlane)
				{
					List<EntityGeometry> planeGeometry = ((Km3dCuttingByPlane)tool).GetCuttingPlaneGeometry();
					if (planeGeometry != null && planeGeometry.Count > 0)
					{
						list.AddRange(planeGeometry);
					}
				}
				else if (tool.CuttingType == Km3dCuttingTool.CutType.BySketch)
				{
					List<EntityGeometry> sketchGeometry = ((Km3dCuttingBySketch)tool).GetSketchGeometry();
					if (sketchGeometry != null)
					{
						list.AddRange(sketchGeometry);
					}
				}
				// superior stays null if no preview image was made; the extended data then yields
				// an empty fragment list.
				cutExtData.Add(new Km3dCuttingExtendedData(tool, superior, list));
			};

			// Only an owner implementing IKmObjectWithSolidBody is built; for any other owner the
			// result is empty. The body itself is discarded, and only what the callback collected
			// is returned.
			if (Owner is IKmObjectWithSolidBody owner)
			{
				SolidBody solid = new SolidBody(false);
				owner.BuildSolidBody(solid);
			}

			// Cleared so that later ordinary body builds do not create fragments.
			_onGetCuttedFragment = null;
			return cutExtData;
		}

		public void GetDependsOn(ref List<McObjectId> dependsOnList)
		{
			if (_3dCuttings != null)
			{
				foreach (Km3dCuttingTool t in _3dCuttings)
				{
					t.GetDependsOn(ref dependsOnList);
				}
			}
		}

		/// <summary>
		/// The label is one-based. For example, the tool at index 0 of type ByPlane gets the
		/// Cut_Cutting text, then " 1", then the ByPlane name in parentheses. Types other than
		/// these three get no suffix.
		/// </summary>
		public string GetPropertyCategory(Km3dCuttingTool cuttingTool, int cuttingIndex)
		{
			string result = McKM.Resources.Cutting3dStrings.Cut_Cutting + " " + (cuttingIndex + 1).ToString();
			switch (cuttingTool.CuttingType)
			{
				case Km3dCuttingTool.CutType.ByPlane:
					result += string.Format(" ({0})", Resources.Cutting3dStrings.Cut_ByPlane);
					break;
				case Km3dCuttingTool.CutType.BySketch:
					result += string.Format(" ({0})", Resources.Cutting3dStrings.Cut_BySketch);
					break;
				case Km3dCuttingTool.CutType.ByPart:
					result += string.Format(" ({0})", Resources.Cutting3dStrings.Cut_ByPart);
					break;
			}
			return result;
		}

		/// <summary>
		/// For "Cut2_Depth", pos is 4 and prefix1 is "Cut2_". The text between "Cut" and the
		/// underscore parses to 2, and tool 2 is asked for "Depth" with prefix "Cut2_". Null is
		/// returned if the name does not match or the index is past the end.
		/// </summary>
		public McDynamicProperty GetProperty(string propertySystemName)
		{
			if (propertySystemName.StartsWith("Cut") && _3dCuttings != null)
			{
				int pos = propertySystemName.IndexOf('_');
				if (pos > -1)
				{
					string prefix1 = propertySystemName.Substring(0, pos + 1);

					int index = -1;
					if (int.TryParse(prefix1.Substring(3, prefix1.Length - 4), out index))
					{
						if (index < _3dCuttings.Count)
						{
							Km3dCuttingTool cut = _3dCuttings[index];
							string prefix2 = propertySystemName.Substring(pos + 1);
							string category = GetPropertyCategory(cut, index);
							return cut.GetProperty(prefix2, prefix1, category);
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Gives each tool the prefix Cut&lt;position&gt;_, which GetProperty and SetPropertyValue
		/// parse back, and returns the total number of properties added.
		/// </summary>
		public int GetProperties(List<McDynamicProperty> propertyList)
		{
			int result = 0;
			if (_3dCuttings != null)
			{
				int cuttingIndex = 0;
				foreach (Km3dCuttingTool cutTool in _3dCuttings)
				{
					result += GetProperties(cuttingIndex, cutTool, propertyList);
					cuttingIndex++;
				}
			}
			return result;
		}

		public int GetProperties(Km3dCuttingTool cuttingTool, List<McDynamicProperty> propertyList)
		{
			if (_3dCuttings != null)
			{
				// A tool not in the list gets index -1, so its prefix becomes "Cut-1_".
				int index = _3dCuttings.IndexOf(cuttingTool);
				return GetProperties(index, cuttingTool, propertyList);
			}
			return 0;
		}

		private int GetProperties(int cuttingIndex, Km3dCuttingTool cuttingTool, List<McDynamicProperty> propertyList)
		{
			if (cuttingTool == null || propertyList == null)
				return 0;

			string prefix1 = "Cut" + cuttingIndex.ToString() + "_";
			string category = GetPropertyCategory(cuttingTool, cuttingIndex);

			return cuttingTool.GetProperties(prefix1, category, propertyList);
		}

		/// <summary>
		/// Parses the name as GetProperty does. Null means no tool was addressed; otherwise the
		/// tool's own true or false result is returned.
		/// </summary>
		public bool? SetPropertyValue(string propertySystemName, object value, ref object storedValue)
		{
			if (propertySystemName.StartsWith("Cut") && _3dCuttings != null)
			{
				int pos = propertySystemName.IndexOf('_');
				if (pos > -1)
				{
					int index = -1;
					if (int.TryParse(propertySystemName.Substring(3, pos - 3), out index))
					{
						if (index < _3dCuttings.Count)
						{
							return _3dCuttings[index].SetPropertyValue(propertySystemName.Substring(pos + 1),
								value, ref storedValue);
						}
					}
				}
			}
			return null;
		}

		public void OnReactor(McDbObject dbObject, bool erased)
		{
			if (_3dCuttings != null)
			{
				foreach (Km3dCuttingTool tool in _3dCuttings)
				{
					tool.OnReactor(dbObject, erased);
				}
			}
		}

		/// <summary>The owner's outline changed (its new loops): its cuttings are made again with its body, as for a change of geometry.</summary>
		public void SetSize(LocationLoops loops)
		{
			TryModify(true);
		}

		/// <summary>
		/// Forwards the request by owner type; a plain McEntity gets flag 2 when geometry is
		/// affected and 0 otherwise. A null or other owner is ignored.
		/// </summary>
		public void TryModify(bool bAffectGeometry)
		{
			if (_owner == null)
				return;

			if (_owner is KmObjectInstance)
			{
				((KmObjectInstance)_owner).TryModify(bAffectGeometry);
			}
			else if (_owner is KmPlateInstance)
			{
				((KmPlateInstance)_owner).TryModify(bAffectGeometry);
			}
			else if (_owner is McEntity)
			{
				((McEntity)_owner).TryModify((uint)(bAffectGeometry ? 2 : 0));
			}
		}

		/// <summary>
		/// Only ByPlane tools count. start takes the most negative depth among tools that do not
		/// cut from the end, and end takes it among those that do. Both are then negated, so
		/// positive depths give 0; for example, depths -5 and -2 from the start give start 5.
		/// </summary>
		public void GetExtendings(out double start, out double end)
		{
			start = 0.0;
			end = 0.0;
			if (_3dCuttings != null)
			{
				foreach (Km3dCuttingTool cutTool in _3dCuttings)
				{
					if (cutTool is Km3dCuttingByPlane)
					{
						Km3dCuttingByPlane plane = (Km3dCuttingByPlane)cutTool;
						double d1 = plane.DepthOfCut1;
						double d2 = plane.DepthOfCut2;

						if (plane.CutFromEnd)
						{
							if (d1 < end)
								end = d1;
							if (d2 < end)
								end = d2;
						}
						else
						{
							if (d1 < start)
								start = d1;
							if (d2 < start)
								start = d2;
						}
					}
				}
				start *= -1.0;
				end *= -1.0;
			}
		}

		public bool SupportMcStreamSerialization()
		{
			return true;
		}

		/// <summary>
		/// Writes the same block that write produces with no tools: version 1.0 and a count of 0.
		/// </summary>
		public static void write_empty_for2D(McStream stream)
		{
			stream.WriteVersionBlockStart(1, 0);
			stream.PutInt(0);
			stream.WriteVersionBlockEnd();
		}

		/// <summary>
		/// Gives false if the block is stored with a positive tool count, and stops reading right
		/// after the count.
		/// </summary>
		public static bool skip_read_for2D(McStream stream)
		{
			// пропускает блок и возвращает true если в конце ни чего не обнаружено
			if (!stream.ReadVersionBlockStart(out short ver, out short subver))
				return false;
			if (ver != 1)
				return false;

			stream.GetInt(out int cntAdd);
			if (cntAdd > 0)
				return false;

			if (!stream.ReadVersionBlockEnd())
				return false;

			return true;
		}

		/// <summary>
		/// Layout: version 1.0, the tool count, then for each tool its CutType followed by the
		/// tool's own data; read expects the same order.
		/// </summary>
		public hresult write(McStream stream)
		{
			if (stream == null)
			{
				return hresult.e_InvalidArg;
			}
			stream.WriteVersionBlockStart(1, 0);

			int count = _3dCuttings != null ? _3dCuttings.Count : 0;
			stream.PutInt(count);
			if (count > 0)
			{
				foreach (Km3dCuttingTool cut in _3dCuttings)
				{
					stream.PutEnumerable(cut.CuttingType);
					cut.write(stream);
				}
			}

			stream.WriteVersionBlockEnd();
			return hresult.s_Ok;
		}

		public hresult read(McStream stream)
		{
			if (stream == null)
			{
				return hresult.e_InvalidArg;
			}

			if (!stream.ReadVersionBlockStart(out short version, out short subversion))
			{
				return hresult.e_Fail;
			}
			if (version != 1)
			{
				return hresult.e_Fail;
			}

			// состояние объекта созданного этой функцией перед
			// deserialization заведомо известно
			_3dCuttings = null;

			// число вырезаний
			stream.GetInt(out int count);
			// A count of zero or less leaves _3dCuttings null.
			if (count > 0)
			{
				_3dCuttings = new List<Km3dCuttingTool>();

				int i;
				Km3dCuttingTool.CutType curKMCutType = default(Km3dCuttingTool.CutType);
				for (i = 0; i < count; i++)
				{
					// считываем тип вырезания
					stream.GetEnumerable(out curKMCutType);

					// создаем вырезание
					Km3dCuttingTool tool = Km3dCuttingTool.CreateByType(curKMCutType);
					// An unknown type ends reading with the rest of the block unread, and the
					// tools already read stay in the list.
					if (tool == null)
					{
						KmUtil.DbgErrMsg("Unknown type of a cutting tool");
						return hresult.e_Unexpected;
					}

					// Set through the setter before tool.read, so the parent hooks run but the
					// owner gets no modify request.
					tool.Parent = this;
					hresult hr = hresult.s_Ok;
					if ((hr = tool.read(stream)).IsFailure())
					{
						return hr;
					}
					// Only an exact zero result adds the tool; a success code other than zero
					// skips it, and reading continues.
					if (hr == 0)
					{
						_3dCuttings.Add(tool);
					}
				}
			}

			if (!stream.ReadVersionBlockEnd())
			{
				return hresult.e_Unexpected;
			}
			return hresult.s_Ok;
		}
	}
}
