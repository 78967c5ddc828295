/*
 * Wraps a project-tree node that stands for a plate and gives access to its meta plate, its
 * insertions and the plate instance objects behind them, plus conversions between plate enums and
 * localized display strings. The constructor keeps the node only if it belongs to a KmProject and
 * is named "plateobj". Otherwise the wrapper is invalid, and most members return null, zero, false
 * or an empty list. Equality and hashing go by the node ID, so two wrappers over the same node
 * compare equal. The static lookup tables are filled on the first conversion call and shared by
 * all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.Units;
using Pelvira.Projects;
using System.Windows.Forms;

namespace McKM
{
	public class KmPlate : IKmGenericObj
	{
		/// <summary>
		/// Values start at 1, so default(OrientationType), which is 0, has no entry in the view map
		/// and converts to an empty string.
		/// </summary>
		public enum OrientationType
		{
			Front = 1,
			Top = 2,
			Bottom = 3,
			Left = 4,
			Right = 5
		}
		public enum ContourType
		{
			/// <summary>
			/// _Auto gets no display string in _initStaticDicts, so PlateCntTypeToString(_Auto)
			/// returns "" and no string converts back to it.
			/// </summary>
			_Auto = 0,      // значение по умолчанию
			Rect = 1,
			Custom = 2,
			Curved = 3
		}


		/// <summary>
		/// Two plates are equal when their nodes have the same ID. Two invalid plates, both with
		/// null nodes, are also equal, which matches GetHashCode giving both the hash of
		/// Guid.Empty.
		/// </summary>
		public override bool Equals(object obj)
		{
			KmPlate pTemg = obj as KmPlate;
			if (pTemg == null)
			{
				return false;
			}
			McPrjNode pThis2MapObj = m_McPrjNode;
			McPrjNode pInObj2 = pTemg.m_McPrjNode;

			if (pThis2MapObj == null && pInObj2 == null)
			{
				return true;
			}
			if (pThis2MapObj == null || pInObj2 == null)
			{
				return false;
			}
			return pThis2MapObj.ID.Equals(pInObj2.ID);
		}

		/// <summary>
		/// ReferenceEquals is used instead of == null because comparing with == here would call
		/// this operator again and recurse.
		/// </summary>
		public static bool operator ==(KmPlate obj1, KmPlate obj2)
		{

			if (ReferenceEquals(null, obj1) && ReferenceEquals(null, obj2))
				return true;

			if (ReferenceEquals(null, obj1) && !ReferenceEquals(null, obj2) ||
				!ReferenceEquals(null, obj1) && ReferenceEquals(null, obj2))
				return false;

			return obj1.Equals(obj2);
		}

		public static bool operator !=(KmPlate obj1, KmPlate obj2)
		{
			return !(obj1 == obj2);
		}

		/// <summary>
		/// An invalid plate hashes as Guid.Empty, which keeps hashing consistent with Equals
		/// treating all invalid plates as equal.
		/// </summary>
		public override int GetHashCode()
		{
			Guid val = Guid.Empty;
			if (m_McPrjNode != null)
				val = (Guid)m_McPrjNode.ID;
			return val.GetHashCode();
		}

		protected McPrjNode m_McPrjNode;

		/// <summary>
		/// Rejection does not throw: a null node, a node outside any KmProject, or one not named
		/// "plateobj" all leave m_McPrjNode null and IsValid false.
		/// </summary>
		public KmPlate(McPrjNode prjNode)//конструктор
		{
			if (prjNode != null)    //если на вход подали невалидный md_prjnode null 
			{
				KmProject KMPR = KmProject.ProjectFromNode(prjNode);
				if (KMPR == null) //для плит проверяем принадлежность проекту
				{
					prjNode = null;
				}
			}
			if (prjNode != null) //если узел не null 
				if (prjNode.Name != "plateobj")
				{
					prjNode = null;
				}
			this.m_McPrjNode = prjNode;
		}

		public bool IsValid
		{
			get
			{
				return ((m_McPrjNode != null));
			}
		}
		public McPrjNode PrjNode
		{
			get
			{
				return m_McPrjNode;
			}
		}
		public KmProject Project
		{
			get
			{
				return KmProject.ProjectFromNode(m_McPrjNode);
			}
		}

		/// <summary>
		/// The host group is taken to be the plate node's grandparent. Any exception, such as a
		/// NullReferenceException from a null Parent, is swallowed and yields null.
		/// </summary>
		public KmGroup HostGroup
		{
			get
			{
				KmGroup grp = null;
				try
				{
					if (m_McPrjNode == null)
						return grp;
					grp = new KmGroup(m_McPrjNode.Parent.Parent);
					return grp;
				}
				catch { }
				return null;
			}
		}

		public IKmGenericObj CreateNewKmObject(McPrjNode prjNode)
		{
			return new KmPlate(prjNode);
		}

		#region Control Objects //---------------------------------
		public IKmGenericMetaObj MetaObj
		{
			get
			{
				return MetaPlate;
			}
		}
		/// <summary>
		/// Found through the "BoundPlates" grouping. Returns null for an invalid plate, when no
		/// single group is found, or when the lookup throws.
		/// </summary>
		public KmMetaPlate MetaPlate
		{
			get
			{
				KmMetaPlate mp = null;
				try
				{
					if (m_McPrjNode == null)
						return mp;

					McPrjNode mpNode = _GetMetaPlateNodeByProjectLinks(m_McPrjNode);

					if (mpNode != null)
						return new KmMetaPlate(mpNode);
					return null;
				}
				catch { }
				return mp;
			}
		}

		/// <summary>
		/// Gives zero when no meta plate can be found, so a missing link reads as a massless plate
		/// rather than an error.
		/// </summary>
		public double Mass
		{
			get
			{
				KmMetaPlate mp = this.MetaPlate;
				if (mp == null)
					return 0;
				return mp.CalculateMass(true);
			}
		}

		/// <summary>
		/// Forward and reverse maps come in pairs. The reverse maps are built from the forward ones
		/// in _initStaticDicts and serve the string-to-enum methods.
		/// </summary>
		private static Dictionary<OrientationType, string> _s_MapPlateViewTypeToStr = new Dictionary<OrientationType, string>();
		private static Dictionary<string, OrientationType> _s_MapStrToPlateViewType = new Dictionary<string, OrientationType>();

		private static Dictionary<ContourType, string> _s_MapPlateCntTypeToStr = new Dictionary<ContourType, string>();
		private static Dictionary<string, ContourType> _s_MapStrToPlateCntType = new Dictionary<string, ContourType>();

		private static Dictionary<KmPlateInstance.FillingType, string> _s_MapPlateFillTypeToStr = new Dictionary<KmPlateInstance.FillingType, string>();
		private static Dictionary<string, KmPlateInstance.FillingType> _s_MapStrToPlateFillType = new Dictionary<string, KmPlateInstance.FillingType>();

		private static Dictionary<KmPlateInstance.TypeGradientFill, string> _s_MapPlateGradientTypeTypeToStr = new Dictionary<KmPlateInstance.TypeGradientFill, string>();
		private static Dictionary<string, KmPlateInstance.TypeGradientFill> _s_MapStrToGradientType = new Dictionary<string, KmPlateInstance.TypeGradientFill>();


		/// <summary>
		/// The Count check on the view map is the only guard, so every map is filled in the same
		/// first call. The reverse maps use Add, so the resource strings within each map must be
		/// distinct, or Add throws ArgumentException.
		/// </summary>
		private static void _initStaticDicts()
		{
			if (_s_MapPlateViewTypeToStr.Count > 0) return;
			_s_MapPlateViewTypeToStr[OrientationType.Front] = Resources.Strings.ViewOrientName_Front;
			_s_MapPlateViewTypeToStr[OrientationType.Left] = Resources.Strings.ViewOrientName_Left;
			_s_MapPlateViewTypeToStr[OrientationType.Right] = Resources.Strings.ViewOrientName_Right;
			_s_MapPlateViewTypeToStr[OrientationType.Top] = Resources.Strings.ViewOrientName_Top;
			_s_MapPlateViewTypeToStr[OrientationType.Bottom] = Resources.Strings.ViewOrientName_Bottom;
			_s_MapPlateCntTypeToStr[ContourType.Custom] = Resources.Strings.ArbitraryContour;
			_s_MapPlateCntTypeToStr[ContourType.Rect] = Resources.Strings.RectView;
			_s_MapPlateCntTypeToStr[ContourType.Curved] = Resources.Strings.Curved;



			foreach (KeyValuePair<OrientationType, string> kvp in _s_MapPlateViewTypeToStr)
			{
				_s_MapStrToPlateViewType.Add(kvp.Value, kvp.Key);
			}
			foreach (KeyValuePair<ContourType, string> kvp in _s_MapPlateCntTypeToStr)
			{
				_s_MapStrToPlateCntType.Add(kvp.Value, kvp.Key);
			}

			_s_MapPlateFillTypeToStr[KmPlateInstance.FillingType.None] = Resources.Strings.None;
			_s_MapPlateFillTypeToStr[KmPlateInstance.FillingType.Gradient] = Resources.Strings.Gradient;
			_s_MapPlateFillTypeToStr[KmPlateInstance.FillingType.Hatch] = Resources.Strings.Hatch;

			foreach (KeyValuePair<KmPlateInstance.FillingType, string> kvp in _s_MapPlateFillTypeToStr)
			{
				_s_MapStrToPlateFillType.Add(kvp.Value, kvp.Key);
			}

			_s_MapPlateGradientTypeTypeToStr[KmPlateInstance.TypeGradientFill.Spherical] = Resources.Strings.Spherical;
			_s_MapPlateGradientTypeTypeToStr[KmPlateInstance.TypeGradientFill.Linear] = Resources.Strings.Linear;
			_s_MapPlateGradientTypeTypeToStr[KmPlateInstance.TypeGradientFill.Hemispherical] = Resources.Strings.Hemispherical;
			_s_MapPlateGradientTypeTypeToStr[KmPlateInstance.TypeGradientFill.Cylinder] = Resources.Strings.Cylinder;
			_s_MapPlateGradientTypeTypeToStr[KmPlateInstance.TypeGradientFill.Curvilinear] = Resources.Strings.Curvilinear;


			foreach (KeyValuePair<KmPlateInstance.TypeGradientFill, string> kvp in _s_MapPlateGradientTypeTypeToStr)
			{
				_s_MapStrToGradientType.Add(kvp.Value, kvp.Key);
			}

		}

		public static string PlateViewTypeToString(OrientationType vt)
		{
			_initStaticDicts();
			string res;
			if (_s_MapPlateViewTypeToStr.TryGetValue(vt, out res))
				return res;
			return "";
		}

		/// <summary>
		/// Text not in the map falls back to Front. A null strVT makes TryGetValue throw
		/// ArgumentNullException.
		/// </summary>
		public static OrientationType StringToPlateViewType(string strVT)
		{
			_initStaticDicts();
			OrientationType res;
			if (_s_MapStrToPlateViewType.TryGetValue(strVT, out res))
				return res;
			return OrientationType.Front;
		}

		public static string PlateCntTypeToString(ContourType ct)
		{
			_initStaticDicts();
			string res;
			if (_s_MapPlateCntTypeToStr.TryGetValue(ct, out res))
				return res;
			return "";
		}

		/// <summary>
		/// Text not in the map converts to Custom, never to _Auto.
		/// </summary>
		public static ContourType StringToPlateCntType(string strCT)
		{
			_initStaticDicts();
			ContourType res;
			if (_s_MapStrToPlateCntType.TryGetValue(strCT, out res))
				return res;
			return ContourType.Custom;
		}

		/// <summary>
		/// Testing the fill map's own Count is enough because _initStaticDicts fills every map in
		/// one call.
		/// </summary>
		public static string PlateFillTypeToString(KmPlateInstance.FillingType fType)
		{
			if (_s_MapPlateFillTypeToStr.Count < 1)
				_initStaticDicts();
			string res;
			if (_s_MapPlateFillTypeToStr.TryGetValue(fType, out res))
				return res;
			return "";
		}

		public static KmPlateInstance.FillingType StringToPlateFillType(string strFillType)
		{
			if (_s_MapPlateFillTypeToStr.Count < 1)
				_initStaticDicts();
			KmPlateInstance.FillingType res;
			if (_s_MapStrToPlateFillType.TryGetValue(strFillType, out res))
				return res;
			return KmPlateInstance.FillingType.None;
		}

		public static string PlateGradientTypeToString(KmPlateInstance.TypeGradientFill gType)
		{
			if (_s_MapPlateGradientTypeTypeToStr.Count < 1)
				_initStaticDicts();
			string res;
			if (_s_MapPlateGradientTypeTypeToStr.TryGetValue(gType, out res))
				return res;
			return "";
		}

		/// <summary>
		/// Text not in the map converts to Linear; StringToPlateFillType falls back to None the
		/// same way.
		/// </summary>
		public static KmPlateInstance.TypeGradientFill StringToPlateGradientType(string strGradType)
		{
			if (_s_MapStrToGradientType.Count < 1)
				_initStaticDicts();
			KmPlateInstance.TypeGradientFill res;
			if (_s_MapStrToGradientType.TryGetValue(strGradType, out res))
				return res;
			return KmPlateInstance.TypeGradientFill.Linear;
		}


		/// <summary>
		/// Expects the plate node to sit in exactly one "BoundPlates" group, whose parent is the
		/// meta plate node. Zero groups returns null silently. More than one logs a debug message
		/// and also returns null rather than picking one.
		/// </summary>
		static McPrjNode _GetMetaPlateNodeByProjectLinks(McPrjNode KmPlateNode)
		{
			if (KmPlateNode == null)
				return null;
			//
			List<McNodeGroup> pGroups = KmPlateNode.GroupedBy("BoundPlates");
			if (pGroups != null)
			{
				if (pGroups.Count != 1)
				{
					// Махровый проект кривой
					if (pGroups.Count > 1)
						KmUtil.DbgErrMsg("Count of 'Grouped by' is expected to be 1");
					return null;
				}
				McPrjNode retVal = pGroups[0].Parent;
				if (retVal != null)
					return retVal;
			}
			return null;
		}

		#endregion

		/// <summary>
		/// Returns true as soon as any insertion has "plateInSpec" set. A missing value defaults to
		/// false, and any exception, such as a non-bool value failing the cast, gives false.
		/// </summary>
		public bool GetIncludeInSpec()
		{
			try
			{
				List<McInsertionNode> inss = this.GetInsertions();
				foreach (McInsertionNode ins in inss)
				{
					if ((bool)ins.ObjectProperties.GetValueEx("plateInSpec", false))
						return true;
				}
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Returns null for an invalid plate or when the node reports no insertions for the "pri"
		/// argument.
		/// </summary>
		public McInsertionNode GetFirstInsertion()
		{
			if (m_McPrjNode != null)
			{
				List<McInsertionNode> iw = m_McPrjNode.GetInsertions(false, "pri");
				if (iw.Count > 0)
					return iw[0];
			}
			return null;
		}

		/// <summary>
		/// Never returns null: an invalid plate gives an empty list, so callers can iterate over
		/// the result directly.
		/// </summary>
		public List<McInsertionNode> GetInsertions()
		{
			if (m_McPrjNode != null)
				return m_McPrjNode.GetInsertions(false);
			return new List<McInsertionNode>();
		}

		/// <summary>
		/// Resolves only the first object of the first insertion. A missing insertion, an empty
		/// object list, an object that is not a KmPlateInstance, or any exception all give null.
		/// </summary>
		private KmPlateInstance GetFirstInstance(bool bOpenDocs)
		{
			try
			{
				McInsertionNode firstIns;                               //первая попавшаяся вставка !!!
				firstIns = GetFirstInsertion();
				if (firstIns == null) return null;

				List<McObjNode> objects;
				objects = firstIns.GetObjects();                        //массив объектов вставки !!!!!!
				if( 0 == objects.Count) return null;
				McObjectId objID;
				objID = objects[0].GetObjectId(bOpenDocs);
				return objID.GetObject() as KmPlateInstance;
			}
			catch{}
			return null;
		}

		/// <summary>
		/// Takes one instance per insertion, from its first object only. The try wraps the whole
		/// loop, so an exception stops the scan and returns the instances gathered so far.
		/// </summary>
		public List<KmPlateInstance> GetInstances(bool bOpenDocs)
		{
			List<KmPlateInstance> retval = new List<KmPlateInstance>();
			try
			{
				List<McInsertionNode> insertions = GetInsertions();
				foreach (McInsertionNode ist_inst in insertions)
				{
					List<McObjNode> objects;
					objects = ist_inst.GetObjects();                        //массив объектов вставки !!!!!!
					if (0 == objects.Count)
						continue;

					McObjectId objID;
					objID = objects[0].GetObjectId(bOpenDocs);
					KmPlateInstance pInst = objID.GetObject() as KmPlateInstance;
					if (pInst != null)
						retval.Add(pInst);

				}
			}
			catch
			{
			}
			return retval;
		}

		/// <summary>
		/// Erases the insertions before the plate node, then clears the node reference so the
		/// wrapper is invalid afterwards. If an erase throws, the result is false, insertions
		/// already erased stay erased, and the node reference is kept.
		/// </summary>
		public bool Delete()
		{
			//	попробуем удалить плиту из проекта
			try
			{
				if (m_McPrjNode == null) return false;
				List<McInsertionNode> lInst = this.GetInsertions();
				foreach (McInsertionNode ist_inst in lInst)
				{
					ist_inst.Erase(true);	//принад + подчиен
				}
				m_McPrjNode.Erase(false);	//принад
				m_McPrjNode = null;
				return true;
			}
			catch { }
			return false;
		}
	}
}
