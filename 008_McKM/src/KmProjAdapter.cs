/*
 * Keeps property values and geometry in step between project-tree nodes and drawing entities, in
 * both directions. UpdateObject pushes node data into an entity, UpdateNode pulls entity data into
 * its node, and each picks a type-specific helper by testing the entity's type. The helpers funnel
 * into CopyPropsKm_allWoExcluded (every name except skip lists) or CopyProps_Specific (a named
 * list), both of which write only values that differ. The static IsSyncPropsNow flag is raised
 * around each copy and then restored to its earlier value, so nested copies leave it set until the
 * outermost one ends. Erase records a node's parent IDs before deletion and erases those nodes
 * afterwards.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Projects;
using System;
using System.Collections.Generic;
using System.Linq;

using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Runtime;
using Pelvira.Symbols;
using Pelvira.AplicationServices;

using Pelvira.Objects;

using static McKM.KmProject;

namespace McKM
{
	/// <summary>
	/// Overrides the base adapter callbacks (UpdateObject, UpdateNode, Erase, Unerase, Init,
	/// ObjectTransfered, OnNewProject); all state below is static and therefore shared by every
	/// adapter instance.
	/// </summary>
	[Serializable]
	[CustomEntity("{E2850875-53EA-47f1-AAD5-0B830EAC402F}", "KmProjAdapter", "McKM.Resources.Strings.resources/PrjAdapterClsName")]
	public class KmProjAdapter : McObjectAdapter
	{
		/// <summary>
		/// Process-wide flag raised during every property copy in this class. Each writer saves the
		/// old value and restores it, never just clearing it, so an inner copy cannot lower the
		/// flag while an outer copy is still running.
		/// </summary>
		public static bool IsSyncPropsNow = false;
		/// <summary>
		/// Holds the bCopyCachedProps argument only while CopyPropsKm_allWoExcluded runs; it is
		/// then reset to false rather than restored, so it is false outside that method.
		/// </summary>
		public static bool SyncCopyCachedProps = false;
		/// <summary>
		/// When true, OnNewProject neither stamps version numbers on the root node nor calls
		/// KmProject.GetProject.
		/// </summary>
		public static bool BlockProjInit = false;

		/// <summary>
		/// The parameterless constructor passes default flags, so both constructors share one
		/// initialisation path through onCreate.
		/// </summary>
		public KmProjAdapter() : base()
		{
			onCreate(default(CreateObjectFlags));
		}

		public KmProjAdapter(CreateObjectFlags flags)
		{
			onCreate(flags);
		}

		private void onCreate(CreateObjectFlags flags)
		{

		}
		/// <summary>
		/// Reads the point stored on the node under propName_acs (Origin if absent) and converts it
		/// from assembly to document coordinates through the object's host view. Any exception,
		/// such as a null host view or a stored value that is not a Point3d and fails the cast,
		/// makes the method return Origin.
		/// </summary>
		protected Pelvira.Geometry.Point3d _pointPropFromNodeToObject(KmObjectInstance instObj, McObjNode node, string propName_acs)
		{
			try
			{
				KmViewInstance view = instObj.HostViewInst;
				Pelvira.Geometry.Point3d dotAcs = (Pelvira.Geometry.Point3d)node.ObjectProperties.GetValueEx(propName_acs, Pelvira.Geometry.Point3d.Origin);

				return view.AsmToDoc(dotAcs);
			}
			catch { }

			return Pelvira.Geometry.Point3d.Origin;
		}

		/// <summary>
		/// Both skip sets are built lazily on the first CopyPropsKm_allWoExcluded call and then
		/// reused. The plusCached set is a superset that also holds the prtSP_* names. It applies
		/// when cached properties are not being copied, so for example prtSP_T_FW is copied only
		/// when bCopyCachedProps is true.
		/// </summary>
		internal static HashSet<string> _propsToSkipSet = null;
		internal static HashSet<string> _propsToSkipSet_plusCached = null;

		/// <summary>
		/// Copies every property of psFrom onto psTo except names whose base name is in a skip set,
		/// and returns how many values were written. A value is written only when
		/// KmUtil.EqualProperties reports it differs from the target's current value. Any exception
		/// ends the loop quietly, and the count reached so far is returned. Example: with ten
		/// source names, two skipped and three already equal, the result is 5.
		/// </summary>
		public static int CopyPropsKm_allWoExcluded(McPropertySource psFrom, McPropertySource psTo, bool bCopyCachedProps)
		{
			int count = 0;


			// Saves the caller's flag so that a nested call restores it instead of clearing it.
			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;
			KmProjAdapter.IsSyncPropsNow = true;

			KmProjAdapter.SyncCopyCachedProps = bCopyCachedProps;

			try
			{
				McProperties propsFrom = psFrom.ObjectProperties;
				McProperties propsTo = psTo.ObjectProperties;

				// This return sits inside the try and bypasses the restore at the end of the
				// method, so it restores both flags itself before leaving.
				if (propsFrom == null || propsTo == null)
				{
					KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
					KmProjAdapter.SyncCopyCachedProps = false;
					return 0;
				}

				if (KmProjAdapter._propsToSkipSet == null || KmProjAdapter._propsToSkipSet_plusCached == null)
				{
					// Some names appear twice in this array. HashSet.Add ignores duplicates, so
					// they have no effect on the sets.
					string[] arrProps = { "massa", "strDesignation", "L", "ObjectID",
						"ObjectGUID", "Scale", "ZOrder", "DimScale", "MCSUID", "MCSUIDs", "Origin point X:", "Origin point Y:", "Origin point Z:", "mcPreview", "McView",
						"UZRotate", "strStandard", "strUrl", "strPartDescription", "ImplName", "Mark", "SpecPartition",
						"strURL", "prtpos", "prtdsgn", "prtnumber", "prtmat", "prtcount", "prtlength", "lengthInBOM",
						"prtstd", "prtDymType", "IncludeInCalc", "UniqBoE", "Mass", "objInsPresentType", "objInsViewSide", "prtGeomLength",
						"prtSchemaOffsetS", "prtSchemaOffsetE", "objInsViewSide", "prtSchemaTurnAngle",
						"objInsPresentType", "objInsMarkNoteType", "objInsMarkContentType", "AssocLinkAtStart", "AssocLinkAtEnd", "AssocLinkOnAxis",
						"Name", "Info", "totalLen", "isTotalLen", "_pos", "useSyncLength", "len4Sync", "bend_x_y", "bend_X", "bend_Y"
					};

					_propsToSkipSet = new HashSet<string>();
					foreach (string s in arrProps)
						_propsToSkipSet.Add(s);

					string[] addProps = { "prtSP_DT_FW", "prtSP_DT_WH", "prtSP_T_FW", "prtSP_T_WH", "prtSP_C_FW", "prtSP_C_WH",
										  "prtSP_L_W1", "prtSP_L_W2", "prtSP_L_WE",
										  "prtSP_RT_W", "prtSP_RT_H", "prtSP_CT_D"
					};

					// Built from arrProps again plus addProps, so every name skipped in cached
					// mode is also skipped in non-cached mode.
					_propsToSkipSet_plusCached = new HashSet<string>();
					foreach (string s in arrProps)
						_propsToSkipSet_plusCached.Add(s);
					foreach (string s in addProps)
						_propsToSkipSet_plusCached.Add(s);

				}

                //copy props one by one
                var names = propsFrom.GetNames();
                // Moves prtdtid to index 0 and prtSectionType to index 1, so these two reach the
                // target before any other property. If a name is not in the source, Remove does
                // nothing and Insert still adds it; the loop then reads it with a null default and
                // writes null only if the target's value differs.
                names.Remove("prtdtid");
                names.Insert(0, "prtdtid");

				names.Remove("prtSectionType");
				names.Insert(1, "prtSectionType");


				foreach (string cProp in names)
                {
                    string baseName;
                    int conNum;
                    // The skip test uses baseName, not cProp, so prefixed variants of a skipped
                    // name are skipped as well.
                    KmProp.CheckPropNamePrefix(cProp, out baseName, out conNum);

					// In cached mode the smaller set applies, which lets the prtSP_* values
					// through; otherwise the larger set blocks them.
					if (bCopyCachedProps)
                    {
                        if (_propsToSkipSet.Contains(baseName))
                            continue;
                    }
                    else
                    {
                        if (_propsToSkipSet_plusCached.Contains(baseName))
                            continue;
                    }

					// A missing source property is read as null and compared like any other value.
					// Comparing first keeps unchanged targets untouched and keeps the count
					// limited to real changes.
					object val = propsFrom.GetValueEx(cProp, null);
                    if(!KmUtil.EqualProperties(propsTo.GetValueEx(cProp, null), val))
                    {
					    propsTo[cProp] = val;
                        ++count;

                     

                    }

                }               

			}
			catch { }

			// Reached after normal completion and after a swallowed exception. IsSyncPropsNow goes
			// back to the caller's value, while SyncCopyCachedProps always returns to false.
			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
			KmProjAdapter.SyncCopyCachedProps = false;

            return count;
		}


		/// <summary>
		/// Copies only the listed names, and returns the number of target values changed. A name
		/// with no property on the source is skipped rather than written as null, while a missing
		/// target value is read as null and so gets written. A null names collection returns 0. The
		/// flag is raised only after these checks, so the early return leaves it as it was.
		/// </summary>
		public static int CopyProps_Specific( McPropertySource psFrom, McPropertySource psTo, ICollection<string> names)
		{
			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;
			int count = 0;

			try
			{
				var propsFrom = psFrom.ObjectProperties;
				var propsTo = psTo.ObjectProperties;

				if (propsFrom == null || propsTo == null || names == null)
					return 0;

				KmProjAdapter.IsSyncPropsNow = true;


				foreach (var name in names)
				{
					var propFrom = propsFrom.GetProperty(name);
					if(propFrom != null)
					{
						var valFrom = propFrom.GetValue();
						var valTo = propsTo.GetValueEx(name, null);
						if(!KmUtil.EqualProperties(valFrom, valTo))
						{
							propsTo[name] = valFrom;
							++count;
						}
					}
				}
			}
			catch { }

			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
			return count;
		}


		/// <summary>
		/// Builds a text block of every property whose value text is non-empty and sends it to the
		/// debug output. Each line is indented four spaces, for example name L with value 100 gives
		/// "    [L] = 100". Any exception abandons the whole dump without output.
		/// </summary>
		void _dumpProps( McPropertySource ps)
		{
			try
			{
				McProperties props = ps.ObjectProperties;

				if (props == null)
					return;

				string str = "---------------------------\r\n";

				foreach (string name in props.GetNames())
				{
					string vs = props.GetProperty(name).GetValue().ToString();

					if (vs == null || vs == "")
						continue;

					string s = "  [" + name + "] = " + vs;
					str += "  " + s + "\r\n";
				}

				McContext.DebugOutputMessage(str, true);

			}
			catch { }
		}

		/// <summary>
		/// Unless BlockProjInit is set, stamps KmProject's current major and minor version numbers
		/// onto the TCM root node of the new project when that node is available, then calls
		/// KmProject.GetProject for the project.
		/// </summary>
		public override void OnNewProject( McProject pProject)
		{
			if (!KmProjAdapter.BlockProjInit)
			{
				McPrjNode rootNode = pProject.GetRootNode("TCM", true);
				if (rootNode != null)
				{
					rootNode.ObjectProperties["kmProjVerMajor"] = KmProject.s_curVerMajor;
					rootNode.ObjectProperties["kmProjVerMinor"] = KmProject.s_curVerMinor;
				}

				KmProject km = KmProject.GetProject(pProject);
			}
		}

		/// <summary>
		/// Node-to-entity direction. Returns false when the adapter is locked for this project or
		/// the host project cannot be reached, and true in every other case, including an entity
		/// type with no branch and an exception caught inside. The type tests run in the order
		/// written and only the first match acts.
		/// </summary>
		public override bool UpdateObject( McObjNode node, McDbObject obj)
		{
			
			if (_isAdapterLockedForProject(node))
				return false;

			try
			{
				if (node != null)
				{
					if (KmProject.ProjectFromNode(node) == null)
					{
						KmUtil.DbgErrMsg("Cannot reach the host project");
						return false;
					}
				}

				if (obj.Entity is KmObjectInstance)
				{
					KmUtil.DbgMsg("...CM.Adapter: Node -> Obj: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));

					KmObjectInstance instObj = obj.Entity as KmObjectInstance;

					KmViewInstance view = instObj.HostViewInst;

					// Coordinates are pushed only for a view that is neither schematic nor
					// geometry-modified; property copying below happens in every case.
					if (view != null && !view.IsSchematic && !view.IsGeomModified)
					{
						instObj.SetStart(_pointPropFromNodeToObject(instObj, node, "spt"), true, true);
						instObj.SetEnd(_pointPropFromNodeToObject(instObj, node, "ept"), true, true);
					}


					// Passes true, so the prtSP_* values travel from node to object here.
					// UpdateNode calls the reverse with false, so it does not send them back.
					CopyPropsKm_allWoExcluded(node, instObj.DbEntity, true);
				}
				else            
					if (obj.Entity is KmPlateInstance)
					{
						KmUtil.DbgMsg("...CM.Adapter: Node -> Plate: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
						McObjNode plateNode = node;
						KmPlateInstance instPlate = obj.Entity as KmPlateInstance;

						UpdatePlateInstFromNode(plateNode, instPlate);
					}
					else
						if (obj.Entity is KmViewInstance)
						{
							KmUtil.DbgMsg("...CM.Adapter: Node -> View: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
							KmViewInstance view = obj.Entity as KmViewInstance;

							// A view with an associative definition keeps its own plane. Otherwise
							// the node's plane is read with defaults, so a node without stored
							// values yields the XY plane through the origin, and SetViewPlane is
							// called only when origin, U or V actually differ.
							if (!view.HasAssocDefinition)
							{
								var obProps = node.ObjectProperties;
								Pelvira.Geometry.Point3d pt = (Pelvira.Geometry.Point3d)obProps.GetValueEx("pt", Pelvira.Geometry.Point3d.Origin);
								Pelvira.Geometry.Vector3d vU = (Pelvira.Geometry.Vector3d)obProps.GetValueEx("vU", Pelvira.Geometry.Vector3d.XAxis);
								Pelvira.Geometry.Vector3d vV = (Pelvira.Geometry.Vector3d)obProps.GetValueEx("vV", Pelvira.Geometry.Vector3d.YAxis);
								if (!KmUtil.Equ(view.ViewPlane_acs.PointOnPlane, pt) ||
									!KmUtil.Equ(view.ViewPlane_acs.DirU, vU) ||
									!KmUtil.Equ(view.ViewPlane_acs.DirV, vV))
									view.SetViewPlane(new Pelvira.Geometry.Plane3d(pt, vU, vV), false);
							}
						}
						else if (obj.Entity is RfBarInstance)
						{
							KmUtil.DbgMsg("...CM.Adapter: Node -> RfBar: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
							RfBarInstance bar = obj.Entity as RfBarInstance;
							UpdateRfBarInstFromNode(node, bar);
						} else if (obj.Entity is RfDistributionInstance)
						{
							KmUtil.DbgMsg("...CM.Adapter: Node -> RfDistribution: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
							RfDistributionInstance distr = obj.Entity as RfDistributionInstance;
							UpdateRfDistrInstFromNode(node, distr);
						}
						else if (obj.Entity is RfGridInstance)
						{
							KmUtil.DbgMsg("...CM.Adapter: Node -> RfGrid: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
							RfGridInstance grid = obj.Entity as RfGridInstance;
							UpdateRfGridInstFromNode(node, grid);
						}
						else if (obj.Entity is RfAreaInstance)
						{
							KmUtil.DbgMsg("...CM.Adapter: Node -> RfArea: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
							RfAreaInstance area = obj.Entity as RfAreaInstance;
							UpdateRfAreaInstFromNode(node, area);
						}
						else if (obj.Entity is McParametricObject)
						{
							KmUtil.DbgMsg("...CM.Adapter: Node -> McParamObj: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
							McParametricObject paramObj = obj.Entity as McParametricObject;
							UpdateParamObjFromNode(node, paramObj);
						}

			}
			catch { }

			return true;
		}
		/// <summary>
		/// Converts an object point from document to view coordinates and back to assembly
		/// coordinates. For a non-3D view, the depth (view Z) comes from the point already stored
		/// on the node, so a point at view (10,20,0) with a stored depth of 5 becomes view
		/// (10,20,5) before conversion. In rebuild mode the stored point is mapped with
		/// WorldToPlane of the underlying plane instead of AsmToView. Any exception returns Origin.
		/// </summary>
		protected Pelvira.Geometry.Point3d _pointPropFromObjectToNode(KmViewInstance view, Pelvira.Geometry.Point3d pt_dcs, McObjNode node, string propName_acs)
		{
			try
			{

					Pelvira.Geometry.Point3d dotView = view.DocToView(pt_dcs);

					if (!view.Is3d)
					{
						// в профиле ИХМ видов не приводит точки обратно к родному виду, а переносит в план вида
						Pelvira.Geometry.Point3d nodePt = (Pelvira.Geometry.Point3d)node.ObjectProperties.GetValueEx(propName_acs, Pelvira.Geometry.Point3d.Origin);
						Pelvira.Geometry.Point3d nodePtView;

						if (view.IsInRebuildMode)
						{
							var matr = Pelvira.Geometry.Matrix3d.WorldToPlane(view.KmV.ViewPlane_acs);
							nodePtView = nodePt.TransformBy(matr);
						}
						else
						{
							nodePtView = view.AsmToView(nodePt);
						}

						dotView.Z = nodePtView.Z;
					}

					return view.ViewToAsm(dotView);
			}
			catch { }

			return Pelvira.Geometry.Point3d.Origin;
		}
		//
		//
		private static List<string> s_platePropNamesToSync = null;
		/// <summary>
		/// Each cached list below is created once and the same instance is returned on every call.
		/// Anything that modifies a returned list changes it for all later callers.
		/// </summary>
		public static List<string> _getPropsToSyncForPlate()
		{
			if (s_platePropNamesToSync != null)
				return s_platePropNamesToSync;

			// Takes a copy so that removing prtcount for ordinary plates leaves the meta-plate
			// list unchanged.
			s_platePropNamesToSync = new List<string>( _getPropsToSyncForMetaPlate() );
			
			//приведем к обычному плиту
			s_platePropNamesToSync.Remove("prtcount"); 

			return s_platePropNamesToSync;
		}


		static List<string> s_elementPropNamesToSync = null;
		/// <summary>
		/// A copy of the meta-element list, which is built empty. As built here, element sync
		/// therefore transfers only the _elementSyncProp value.
		/// </summary>
		public static List<string> _getPropsToSyncForElement()
		{
			if (s_elementPropNamesToSync != null)
				return s_elementPropNamesToSync;

			s_elementPropNamesToSync = new List<string>( _getPropsToSyncForMetaElement() );

			return s_elementPropNamesToSync;
		}

		  

		private static List<string> s_metaPilePropNamesToSync = null;
		/// <summary>
		/// Fixed names synced between a pile instance and its project node in both directions, by
		/// UpdateNodeFromPileInst and UpdatePileInstFromNode.
		/// </summary>
		public static List<string> _getPropsToSyncForMetaPile()
		{
			if (s_metaPilePropNamesToSync != null)
				return s_metaPilePropNamesToSync;

			s_metaPilePropNamesToSync = new List<string>();
			s_metaPilePropNamesToSync.Add("pe_name"); 
			s_metaPilePropNamesToSync.Add("pe_SD");
			s_metaPilePropNamesToSync.Add("pe_DTP");
			s_metaPilePropNamesToSync.Add("pe_M");
			s_metaPilePropNamesToSync.Add("pe_Len"); 
			s_metaPilePropNamesToSync.Add("peTip"); 
			s_metaPilePropNamesToSync.Add("peHead");

		   
			s_metaPilePropNamesToSync.Add("frostRes");
			s_metaPilePropNamesToSync.Add("waterRes");
			s_metaPilePropNamesToSync.Add("peIsShell");
			s_metaPilePropNamesToSync.Add("peShellStd");
			s_metaPilePropNamesToSync.Add("peShellTs"); 
			s_metaPilePropNamesToSync.Add("peShell_H");
			s_metaPilePropNamesToSync.Add("peShell_h");
			s_metaPilePropNamesToSync.Add("peShellMass");
			s_metaPilePropNamesToSync.Add("peCnEtStd"); 
			s_metaPilePropNamesToSync.Add("peCnEtDes"); 
			s_metaPilePropNamesToSync.Add("peCnEtCt");
			s_metaPilePropNamesToSync.Add("peCnEtPlatesCt"); 
			s_metaPilePropNamesToSync.Add("peCnEtMass"); 
			s_metaPilePropNamesToSync.Add("peDesign"); 
			s_metaPilePropNamesToSync.Add("peDescr");
			s_metaPilePropNamesToSync.Add("pe_mass"); 
			s_metaPilePropNamesToSync.Add("peParCod"); 

			return s_metaPilePropNamesToSync;
		}



		private static List<string> s_metaFencePropNamesToSync = null;
		/// <summary>
		/// Besides the fixed names, the loop adds seven names for each suffix _0, _1 and _2, from
		/// fe_ST_0 through userT_2, which makes 21 more entries.
		/// </summary>
		public static List<string> _getPropsToSyncForMetaFence()
		{
			if (s_metaFencePropNamesToSync != null)
				return s_metaFencePropNamesToSync;

			s_metaFencePropNamesToSync = new List<string>();
			s_metaFencePropNamesToSync.Add("isBoard");

			s_metaFencePropNamesToSync.Add("L");

			s_metaFencePropNamesToSync.Add("l1");
			s_metaFencePropNamesToSync.Add("l2");
			s_metaFencePropNamesToSync.Add("l3");
			s_metaFencePropNamesToSync.Add("l4");
			s_metaFencePropNamesToSync.Add("l5");
			s_metaFencePropNamesToSync.Add("l6");
			s_metaFencePropNamesToSync.Add("l7");
			s_metaFencePropNamesToSync.Add("l8");
			s_metaFencePropNamesToSync.Add("l9");

			s_metaFencePropNamesToSync.Add("H");

			s_metaFencePropNamesToSync.Add("h1");
			s_metaFencePropNamesToSync.Add("hk");
			s_metaFencePropNamesToSync.Add("n");

			s_metaFencePropNamesToSync.Add("board_H");
			s_metaFencePropNamesToSync.Add("board_L");
			s_metaFencePropNamesToSync.Add("fe_Mass");

			s_metaFencePropNamesToSync.Add("brdUserT");

			s_metaFencePropNamesToSync.Add("boardThcknss");
			s_metaFencePropNamesToSync.Add("boardStndrt");
			s_metaFencePropNamesToSync.Add("boardMaterial");

			for ( int iI = 0; iI < 3; ++iI ) {
                string strCnt = "_" + iI.ToString();

                 
				s_metaFencePropNamesToSync.Add("fe_ST"+strCnt);
                s_metaFencePropNamesToSync.Add("fe_SD" + strCnt);
                s_metaFencePropNamesToSync.Add("fe_DTP" + strCnt);
                s_metaFencePropNamesToSync.Add("fe_M" + strCnt);
                s_metaFencePropNamesToSync.Add("fe_Len" + strCnt);

                s_metaFencePropNamesToSync.Add("ctElem" + strCnt);
                s_metaFencePropNamesToSync.Add("userT" + strCnt);

            }
        

			return s_metaFencePropNamesToSync;
		}

		//
		//
		//
		private static List<string> s_metaPlatePropNamesToSync = null;
		public static List<string> _getPropsToSyncForMetaPlate()
		{
			if (s_metaPlatePropNamesToSync != null)
				return s_metaPlatePropNamesToSync;

			s_metaPlatePropNamesToSync = new List<string>();
			s_metaPlatePropNamesToSync.Add("plateStdStandard");
			s_metaPlatePropNamesToSync.Add("plateTypeDim");
			s_metaPlatePropNamesToSync.Add("plateMaterial");
			s_metaPlatePropNamesToSync.Add("plateMStandard");
			s_metaPlatePropNamesToSync.Add("plateDensity");
			s_metaPlatePropNamesToSync.Add("plateMass");
			s_metaPlatePropNamesToSync.Add("plateLength");
			s_metaPlatePropNamesToSync.Add("plateWidth");
			s_metaPlatePropNamesToSync.Add("plateArea");
			s_metaPlatePropNamesToSync.Add("plateCntTyp");
			s_metaPlatePropNamesToSync.Add("plateDesignation");
			s_metaPlatePropNamesToSync.Add("plateName");
			s_metaPlatePropNamesToSync.Add("sclnum");
			s_metaPlatePropNamesToSync.Add("stduid");
			s_metaPlatePropNamesToSync.Add("geom");
			s_metaPlatePropNamesToSync.Add("prtcount");

			s_metaPlatePropNamesToSync.Add("plateThickness");

			s_metaPlatePropNamesToSync.Add("fillType");
			s_metaPlatePropNamesToSync.Add("typeGradientFill");
			s_metaPlatePropNamesToSync.Add("color1");
			s_metaPlatePropNamesToSync.Add("color2");
			s_metaPlatePropNamesToSync.Add("hatchProp");

			return s_metaPlatePropNamesToSync;
		}

		/// <summary>
		/// The meta-element list is cached like the others but never filled here, so it stays empty
		/// unless a caller adds to the returned instance.
		/// </summary>
		private static List<string> s_metaElementPropNamesToSync = null;
		public static List<string> _getPropsToSyncForMetaElement()
		{
			if (s_metaElementPropNamesToSync != null)
				return s_metaElementPropNamesToSync;

			s_metaElementPropNamesToSync = new List<string>();
			return s_metaElementPropNamesToSync;
		}

		//
		//
		public static void UpdateNodeFromPlateInst( KmPlateInstance instPlateFrom, McObjNode objNodeTo)
		{
			// The synced values live on the project node two levels up (the object node's parent's
			// parent), while the sync marker goes on the object node itself. There is no try here,
			// so a missing _plateSyncProp or one that is not an int throws to the caller;
			// UpdateNode swallows it.
			McPrjNode projNodeTo = objNodeTo.Parent.Parent;

			//update props: _plateSyncProp
			int iPlateSyncProp = (int)instPlateFrom.GetProperty("_plateSyncProp").GetValue();
			objNodeTo.ObjectProperties["_plateSyncProp"] = iPlateSyncProp;

			//copy props
			CopyProps_Specific(instPlateFrom.DbEntity, projNodeTo, _getPropsToSyncForPlate());


		}
        //
        //
        public static void UpdatePlateInstFromNode(McObjNode objNodeFrom, KmPlateInstance instPlateTo)
		{
			// Reverse of UpdateNodeFromPlateInst. The marker defaults to 0 when absent on the
			// node, and the flag stays raised across both the marker write and the list copy, not
			// only across the copy.
			McPrjNode projNodeFrom = objNodeFrom.Parent.Parent;

			//update props: _plateSyncProp
			int iPlateSyncProp = (int)objNodeFrom.ObjectProperties.GetValueEx("_plateSyncProp", 0);

			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;

			//do sync now
			KmProjAdapter.IsSyncPropsNow = true;

			try
			{
				instPlateTo.GetProperty("_plateSyncProp").SetValue(iPlateSyncProp);

				//copy props
				CopyProps_Specific(projNodeFrom, instPlateTo.DbEntity, _getPropsToSyncForPlate());
			}
			catch { }

			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
		}


        /// <summary>
        /// Unlike the plate, fence and pile variants, this one returns early on null arguments
        /// before reaching Parent.Parent.
        /// </summary>
        public static void UpdateElementInstFromNode(McObjNode objectNodeFrom, KmElementInstance instanceElementTo)
        {
            if (objectNodeFrom == null || instanceElementTo == null)
                return;

            McPrjNode projNodeFrom = objectNodeFrom.Parent.Parent;

            //update props: _elementSyncProp
            int iElementSyncProp = (int)objectNodeFrom.ObjectProperties.GetValueEx("_elementSyncProp", 0);

            bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;

            //do sync now
            KmProjAdapter.IsSyncPropsNow = true;

            try
            {
                instanceElementTo.GetProperty("_elementSyncProp").SetValue(iElementSyncProp);

                //copy props
                CopyProps_Specific(projNodeFrom, instanceElementTo.DbEntity, _getPropsToSyncForElement());
            }
            catch { }

            KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
        }
        //
        //
        public static void UpdateNodeFromFenceInst(KmFenceInst instFenceFrom, McObjNode objNodeTo)
		{
			// Same pattern as the plate version: the marker goes on the object node, and the fence
			// properties go to the grandparent project node using the meta-fence list.
			McPrjNode projNodeTo = objNodeTo.Parent.Parent;

			//update props: _fenceSyncProp
			int iFenceSyncProp = (int)instFenceFrom.GetProperty("_fenceSyncProp").GetValue();
			objNodeTo.ObjectProperties["_fenceSyncProp"] = iFenceSyncProp;

			//copy props
			CopyProps_Specific(instFenceFrom.DbEntity, projNodeTo, _getPropsToSyncForMetaFence());


		}
        //
        //
        public static void UpdateFenceInstFromNode(McObjNode objNodeFrom, KmFenceInst instFenceTo)
		{
			// The marker defaults to 0, and every failure inside the try is swallowed after the
			// flag has been raised, so the flag is still restored.
			McPrjNode projNodeFrom = objNodeFrom.Parent.Parent;

			//update props: _fenceSyncProp
			int iFenceSyncProp = (int)objNodeFrom.ObjectProperties.GetValueEx("_fenceSyncProp", 0);

			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;

			//do sync now
			KmProjAdapter.IsSyncPropsNow = true;

			try
			{
				instFenceTo.GetProperty("_fenceSyncProp").SetValue(iFenceSyncProp);

				//copy props
				CopyProps_Specific(projNodeFrom, instFenceTo.DbEntity, _getPropsToSyncForMetaFence());
			}
			catch { }

			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
		}
		//
		//
		//
		//
		public static void UpdateNodeFromPileInst(KmPileInst instPileFrom, McObjNode objNodeTo)
		{
			// Pile counterpart of UpdateNodeFromFenceInst; the marker key is _pileSyncProp.
			McPrjNode projNodeTo = objNodeTo.Parent.Parent;

			//update props: _PileSyncProp
			int iPileSyncProp = (int)instPileFrom.GetProperty("_pileSyncProp").GetValue();
			objNodeTo.ObjectProperties["_pileSyncProp"] = iPileSyncProp;

			//copy props
			CopyProps_Specific(instPileFrom.DbEntity, projNodeTo, _getPropsToSyncForMetaPile());


		}
		//
		//
		public static void UpdatePileInstFromNode(McObjNode objNodeFrom, KmPileInst instPileTo)
		{
			// Pile counterpart of UpdateFenceInstFromNode, using the same pile name list in the
			// opposite direction.
			McPrjNode projNodeFrom = objNodeFrom.Parent.Parent;

			//update props: _PileSyncProp
			int iPileSyncProp = (int)objNodeFrom.ObjectProperties.GetValueEx("_pileSyncProp", 0);

			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;

			//do sync now
			KmProjAdapter.IsSyncPropsNow = true;

			try
			{
				instPileTo.GetProperty("_pileSyncProp").SetValue(iPileSyncProp);

				//copy props
				CopyProps_Specific(projNodeFrom, instPileTo.DbEntity, _getPropsToSyncForMetaPile());
			}
			catch { }

			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
		}

        //
        //
        public static void UpdateNodeFromBoltedConnectionInst(KmBoltedConnectionInstance instBoltedFrom, McObjNode objNodeTo)
        {
			// The name list comes from KmMetaBoltedConnection, built from the instance here and
			// from the project node in the reverse method, so the two directions can use different
			// lists.
			McPrjNode projNodeTo = objNodeTo.Parent.Parent;

			//update props: _boltedConSyncProp
			int iBoltedConSyncProp = (int)instBoltedFrom.GetProperty("_boltedConSyncProp").GetValue();
			objNodeTo.ObjectProperties["_boltedConSyncProp"] = iBoltedConSyncProp;

			var ippDef = instBoltedFrom.IppDef;

            //copy props
            CopyProps_Specific(instBoltedFrom.DbEntity, projNodeTo, KmMetaBoltedConnection._getPropsToSyncForMetaBoltedConnection(instBoltedFrom));


        }

		/// <summary>
		/// Marker defaults to 0; the copy source is the grandparent project node.
		/// </summary>
		public static void UpdateBoltedConnectionInstFromNode(McObjNode objNodeFrom, KmBoltedConnectionInstance instBoltedTo)
		{
			McPrjNode projNodeFrom = objNodeFrom.Parent.Parent;

			//update props: _boltedConSyncProp
			int iBoltedConSyncProp = (int)objNodeFrom.ObjectProperties.GetValueEx("_boltedConSyncProp", 0);

			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;

			//do sync now
			KmProjAdapter.IsSyncPropsNow = true;

			try
			{
				instBoltedTo.GetProperty("_boltedConSyncProp").SetValue(iBoltedConSyncProp);

				//copy props
				CopyProps_Specific(projNodeFrom, instBoltedTo.DbEntity, KmMetaBoltedConnection._getPropsToSyncForMetaBoltedConnection(projNodeFrom));
			}
			catch { }

			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
		}

		/// <summary>
		/// Writes start and end points only when requested and a host view exists, and association
		/// flags on the parent insertion node whenever a view exists. It then copies the remaining
		/// properties and updates mass, in that order, so UpdateMass sees the copied values.
		/// AssocLink* names are in the skip set, so the generic copy does not also place the
		/// entity's values on the object node. Any exception leaves whatever was already written.
		/// </summary>
		public void UpdateNodeFromObjInst(McObjNode objNode, KmObjectInstance instObj, bool bUpdateCoords, bool bCopyCachedProps)
		{
			try
			{

				KmUtil.DbgMsg("......CM.Adapter.UpdateNodeFromObjInst ( copy cached props = " + bCopyCachedProps.ToString() + " ): Obj -> Node; " + KmUtil.FmtGuid(instObj.ID) + " -> " + KmUtil.FmtGuid(objNode.ID));

				McInsertionNode iNode = objNode.Parent;

                KmViewInstance view = instObj.HostViewInst;

				if (view != null)
				{
					if (bUpdateCoords)
					{
						Pelvira.Geometry.Point3d spt = _pointPropFromObjectToNode(view, instObj.GetStart(), objNode, "spt");
						Pelvira.Geometry.Point3d ept = _pointPropFromObjectToNode(view, instObj.GetEnd(), objNode, "ept");

						objNode.ObjectProperties["spt"] = spt;
						objNode.ObjectProperties["ept"] = ept;
					}

                    iNode.ObjectProperties["AssocLinkAtStart"] = instObj.HasAssocAtStart;
                    iNode.ObjectProperties["AssocLinkOnAxis"] = instObj.HasAssocOnAxis;
                    iNode.ObjectProperties["AssocLinkAtEnd"]  = instObj.HasAssocAtEnd;
                }

				//copy from DB as is, excluding some diminishing properties
				CopyPropsKm_allWoExcluded(instObj.DbEntity, objNode, bCopyCachedProps);

				//update total length / mass of the host project
				instObj.KmObj.UpdateMass(instObj);

			}
			catch { }

		}

		/// <summary>
		/// Entity-to-node direction. It has the same guard and return rules as UpdateObject, but
		/// more branches: fence, pile and bolted-connection entities are handled only here, and
		/// UpdateObject has no branch for them.
		/// </summary>
		public override bool UpdateNode(McObjNode node, McDbObject obj, bool firstObject)
		{
			if (_isAdapterLockedForProject(node))
				return false;

			try
			{
				if (node != null)
				{
					if (KmProject.ProjectFromNode(node) == null)
					{
						KmUtil.DbgErrMsg("Cannot reach the host project");
						return false;
					}
				}

				if (obj.Entity is KmObjectInstance)
				{
					KmUtil.DbgMsg("...CM.Adapter: Obj -> Node; " + KmUtil.FmtGuid(obj.ID) + " -> " + KmUtil.FmtGuid(node.ID));

					McInsertionNode iNode = node.Parent;

					KmObjectInstance instObj = obj.Entity as KmObjectInstance;

					// Coordinates are skipped only for schematic views. With no host view the flag
					// stays true, but UpdateNodeFromObjInst then writes no coordinates anyway.
					bool bUpdateCoords = true;
					if (instObj != null)
					{
						var view = instObj.HostViewInst;
						if(view!=null)
						{
							if (view.IsSchematic)
								bUpdateCoords = false;
						}
					}

					UpdateNodeFromObjInst(node, instObj, bUpdateCoords, false);
				}
				else
                    if (obj.Entity is KmPlateInstance)
					{
						KmUtil.DbgMsg("...CM.Adapter: Plate -> Node: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
						McObjNode plateNode = node;
						UpdateNodeFromPlateInst(obj.Entity as KmPlateInstance, plateNode);
					}
					else
						if (obj.Entity is KmViewInstance)
						{
							KmUtil.DbgMsg("...CM.Adapter: View -> Node: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
							KmViewInstance view = obj.Entity as KmViewInstance;
							Pelvira.Geometry.Point3d ptOrig = new Pelvira.Geometry.Point3d();
							Pelvira.Geometry.Vector3d vU = new Pelvira.Geometry.Vector3d();
							Pelvira.Geometry.Vector3d vV = new Pelvira.Geometry.Vector3d();

							view.ViewPlane_acs.GetCoordSystem(ref ptOrig, ref vU, ref vV);

							McProperties obProps = node.ObjectProperties;
							obProps["pt"] = ptOrig;
							obProps["vU"] = vU;
							obProps["vV"] = vV;
							obProps["AssocVP"] = view.HasAssocDefinition;

                            // A view entity that is also a KmJointInstance additionally gets its
                            // marker count synced.
                            KmJointInstance jointInst = obj.Entity as KmJointInstance;
                            if (jointInst != null)
                            {
                                UpdateNodeFromKmJointInst(node, jointInst);
                            }
                        }
						else
                            if (obj.Entity is RfBarInstance)
							{	
								KmUtil.DbgMsg("...CM.Adapter: RfBar -> Node: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
								RfBarInstance bar = obj.Entity as RfBarInstance;
								UpdateNodeFromRfBarInst(node, bar); 
							} else 
								if (obj.Entity is RfDistributionInstance)
								{
									KmUtil.DbgMsg("...CM.Adapter: RfDistrib -> Node: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
									RfDistributionInstance distr = obj.Entity as RfDistributionInstance;
									UpdateNodeFromRfDistrInst(node, distr);
								}
								else if (obj.Entity is RfGridInstance)
								{
									KmUtil.DbgMsg("...CM.Adapter: RfGrid -> Node: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
									RfGridInstance grid = obj.Entity as RfGridInstance;
									UpdateNodeFromRfGridInst(node, grid);
								}
								else if (obj.Entity is RfAreaInstance)
								{
									KmUtil.DbgMsg("...CM.Adapter: RfArea -> Node: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
									RfAreaInstance area = obj.Entity as RfAreaInstance;
									UpdateNodeFromRfAreaInst(node, area);
								}
						else if (obj.Entity is KmFenceInst)
						{
							KmUtil.DbgMsg("...CM.Adapter: Fence -> Node: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
							var fenceNode = node;
							UpdateNodeFromFenceInst(obj.Entity as KmFenceInst, fenceNode);
						}
				else if (obj.Entity is KmPileInst)
				{
					KmUtil.DbgMsg("...CM.Adapter: Pile -> Node: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
					var pileNode = node;
					UpdateNodeFromPileInst(obj.Entity as KmPileInst, pileNode);
				}
						else 
							if (obj.Entity is McParametricObject) 
							{
								KmUtil.DbgMsg("...CM.Adapter: ParamObj -> Node: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
								var paramObj = obj.Entity as McParametricObject;
								UpdateNodeFromParamObj(node, paramObj);
							}
							else if (obj.Entity is KmBoltedConnectionInstance)
								{
									KmUtil.DbgMsg("...CM.Adapter: BoltedConnection -> Node: " + KmUtil.FmtGuid(node.ID) + " -> " + KmUtil.FmtGuid(obj.ID));
									var boltedConNode = node;
									UpdateNodeFromBoltedConnectionInst(obj.Entity as KmBoltedConnectionInstance, boltedConNode);
								}

			}
			catch { }

			return true;
		}

		/// <summary>
		/// Accepts either an object node or an insertion node; for an insertion node it uses the
		/// first object node returned by GetObjects. It returns null when neither cast works, when
		/// there are no objects, or when the entity is not a KmObjectInstance.
		/// </summary>
		public KmObjectInstance _getObjInstFromNode(McBasePrjNode node)
		{
			KmObjectInstance objInst = null;

			McObjNode objNode = node.Cast<McObjNode>();
			McDbEntity enty = null;
			if (objNode != null)
			{
				enty = objNode.GetObject(false);
			}
			else
			{
				McInsertionNode instNode = node.Cast<McInsertionNode>();
				if (instNode != null)
				{
					var listObjs = instNode.GetObjects();
					if (listObjs != null && listObjs.Count > 0)
					{
						objNode = listObjs[0];
						enty = objNode.GetObject(false);
					}
				}
			}

			if (enty != null)
			{
				objInst = enty.Entity as KmObjectInstance;
			}
             
			return objInst;
		}

		/// <summary>
		/// Returns true only when the node belongs to a project whose ID equals
		/// KmProject.s_idProjBlockAdapterFor. A null node, a failed cast, no project, or any
		/// exception counts as not locked.
		/// </summary>
		private bool _isAdapterLockedForProject(McBasePrjNode node)
		{
			try
			{
				if (node == null)
					return false;

				McPrjNode prjNode = node.Cast<McPrjNode>();
				if (prjNode == null)
					return false;

				McProject prjHoster = prjNode.Project;
				if (prjHoster == null)
					return false;

				if (((McObject)prjHoster).ID == KmProject.s_idProjBlockAdapterFor)
				{
					return true;
				}
			}
			catch { }

			return false;
		}

		/// <summary>
		/// Runs once before and once after deletion, and does nothing during the conversion stage.
		/// Before deletion, an insertion node (not an object node) other than "rfobj" records its
		/// parent's ID in ErasedCoNodes, joined with '+' if there are several. After deletion that
		/// string is split and each listed node is erased. Example: a parent with ID G stores "G",
		/// and after the delete GetNode(G).Erase(false) removes it.
		/// </summary>
		public override void Erase( McBasePrjNode node, bool byUser, bool before)
		{
			if (KmProject.s_bConversionStage)
				return;

			if (node == null)
				return;

			if (_isAdapterLockedForProject(node))
				return;

			if (KmProject.ProjectFromNode(node) == null)
			{
				KmUtil.DbgErrMsg("Cannot reach the host project");       
				return;
			}

			if (!before) // after delete
			{
				McObjNode objNode = node.Cast<McObjNode>();
				McInsertionNode iNode = node.Cast<McInsertionNode>();
				if (iNode != null && objNode == null)
				{           
					McProject projParent = null;
					try { projParent = iNode.Parent.Project; }
					catch { }
					
					if (projParent != null)
					{
						// The empty default means a node that never stored IDs skips the loop.
						string strErIds = (string)iNode.ObjectProperties.GetValueEx("ErasedCoNodes", "");
						if(strErIds.Length > 0)
						{
							string[] arrIds = strErIds.Split('+');
							foreach(string sId in arrIds)
							{
								McObjectId id = McObjectId.Parse( sId );
								McBasePrjNode erNode = projParent.GetNode(id);
								if(erNode!=null)
									erNode.Erase(false);
							}
						}

					}

				}
				return;
			}

			try
			{
				McInsertionNode iNode = node.Cast<McInsertionNode>();
				McObjNode objNode = node.Cast<McObjNode>();

				bool bArmRod = false;
				// Insertion nodes named "rfobj" return before any property is written, so their
				// ErasedCoNodes keeps whatever it held.
				if (iNode != null && iNode.Name.Equals("rfobj"))
                {
					bArmRod = true;
                }
				List<Guid> list_ParentIdsToErase = new List<Guid>();


				if (bArmRod)
				{
					return;
				}

				if(iNode != null && objNode == null)
				{
					McPrjNode parentPrNode = iNode.Parent;
					// A parent of a "kmAsmOcc" node is not recorded, so it survives the deletion.
					if (parentPrNode != null && !iNode.Name.Equals("kmAsmOcc"))
						list_ParentIdsToErase.Add(((McObject)parentPrNode).ID);
				}

				if (iNode != null && objNode == null)
				{
					// Written even when the list is empty, so an empty string replaces any earlier
					// IDs and the after-delete step finds nothing to erase.
					string strIds = "";
					foreach (Guid id in list_ParentIdsToErase)
					{
						if (strIds.Length > 0) 
                        {
							strIds += "+";
                        }
						strIds += id.ToString();
					}
					   

					iNode.ObjectProperties["ErasedCoNodes"] = strIds;
				}

			}
			catch { }

			
		}

		/// <summary>
		/// Has the same guards as Erase. For an insertion node it reads the IDs stored by Erase and
		/// looks each one up in the parent project, last ID first.
		/// </summary>
		public override void Unerase( McBasePrjNode node)
		{
			if (KmProject.s_bConversionStage)
				return;

			if (node == null)
				return;

			if (_isAdapterLockedForProject(node))
				return;

			if (KmProject.ProjectFromNode(node) == null)
			{
				KmUtil.DbgErrMsg("Cannot reach the host project");
				return;
			}

			try
			{
				McObjNode objNode = node.Cast<McObjNode>();
				McInsertionNode iNode = node.Cast<McInsertionNode>();
				if (iNode != null && objNode == null)
				{
					McProject projParent = null;
					try { projParent = iNode.Parent.Project; }
					catch { }

					if (projParent != null)
					{
						string strErIds = (string)iNode.ObjectProperties.GetValueEx("ErasedCoNodes", "");
						if (strErIds.Length > 0)
						{
							string[] arrIds = strErIds.Split('+');
							for(int iI = arrIds.Length-1; iI >= 0; --iI)
							{
								string sId = arrIds[iI];
								McObjectId id = McObjectId.Parse(sId);
								projParent.GetNode(id);
							}
						}

					}

				}

			}
			catch { }
		}

		/// <summary>
		/// Performs only the lock and host-project checks and logs when the project is unreachable.
		/// </summary>
		public override void Init(McDbObject entity, McObjNode node)
		{
			if (_isAdapterLockedForProject(node))
				return;

			if (node != null)
			{
				if (KmProject.ProjectFromNode(node) == null)
				{
					KmUtil.DbgErrMsg("Cannot reach the host project");
					return;
				}
			}    
		}

		/// <summary>
		/// Performs the same checks as Init, against the node the object came from.
		/// </summary>
		public override void ObjectTransfered(McEntity newObject, McObjNode oldNode)
		{
			if( _isAdapterLockedForProject(oldNode))
				return;

			if (oldNode != null)
			{
				if (KmProject.ProjectFromNode(oldNode) == null)
				{
					KmUtil.DbgErrMsg("Cannot reach the host project");
					return;
				}
			}
		}

		/// <summary>
		/// Copies the bar list from entity to node. The flag is raised here as well as inside
		/// CopyProps_Specific; the saved value restores it either way.
		/// </summary>
		public void UpdateNodeFromRfBarInst(McObjNode objNode, RfBarInstance rfBar)
		{
			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;
			KmProjAdapter.IsSyncPropsNow = true;
			try
			{
				CopyProps_Specific(rfBar.DbEntity, objNode, s_barPropNamesToSync);
			}
			catch {  }
			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
		}
		
		/// <summary>
		/// Node-to-bar direction. A bar with a mark note is opened for modification first. rfBarLng
		/// and rfMassPerUnit are excluded, so of the five listed names only barStandard, barClass
		/// and barDiameter are sent. Geometry properties and the serialized shape and knots follow
		/// only when rfUseSyncGeom is true on the node.
		/// </summary>
		public void UpdateRfBarInstFromNode(McObjNode objNodeFrom, RfBarInstance rfBar)
		{
			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;
			KmProjAdapter.IsSyncPropsNow = true;

			try
			{
				if (rfBar.MarkType != RfBarMarkType.NoNote)
					rfBar.TryModify();

				CopyProps_WithoutExcluded(objNodeFrom, rfBar.DbEntity, s_barPropNamesToSync, s_barExcludedProps);

				if ((bool)objNodeFrom.ObjectProperties.GetValueEx("rfUseSyncGeom", false))
				{
					CopyProps_Specific(objNodeFrom, rfBar.DbEntity, s_barGeomPropsToSync);

					string strGeom = (objNodeFrom.ObjectProperties.GetValueEx("rfGeomToSync", "") as string);
					string strKnots = (objNodeFrom.ObjectProperties.GetValueEx("rfKnotsToSync", "") as string);

					rfBar.DeserializeBaseShape(strGeom);
					rfBar.DeserializeKnots(strKnots);
				}
			}
			catch { }
			
			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
		}




		/// <summary>
		/// Sends only the element count, and writes it to the parent insertion node rather than to
		/// the object node.
		/// </summary>
		public void UpdateNodeFromRfDistrInst(McObjNode objNode, RfDistributionInstance rfDistr)
		{
			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;
			KmProjAdapter.IsSyncPropsNow = true;
			try
			{
				McInsertionNode iNode = objNode.Parent;
				if (iNode != null)
				{
					iNode.ObjectProperties["rfObjsCount"] = rfDistr.GetElementsCount();
				} 
			}
			catch { }
			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
		}
		/// <summary>
		/// Distribution properties and the serialized geometry move from node to entity only when
		/// rfSyncDistrib is true on the node.
		/// </summary>
		public void UpdateRfDistrInstFromNode(McObjNode objNodeFrom, RfDistributionInstance rfDistr)
		{
			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;
			KmProjAdapter.IsSyncPropsNow = true;

			try
			{
				if ((bool)objNodeFrom.ObjectProperties.GetValueEx("rfSyncDistrib", false))
				{
					CopyProps_Specific(objNodeFrom, rfDistr.DbEntity, s_DistribPropsToSync);
					string strGeom = (objNodeFrom.ObjectProperties.GetValueEx("rfDistrGeomToSync", "") as string);
					rfDistr.DeserializeGeometry(strGeom);

                }
			}
			catch { }

			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
		}

        /// <summary>
        /// Writes countMarkers only when it changed. A missing value reads as 0, so a joint with
        /// zero markers leaves a fresh node untouched.
        /// </summary>
        public void UpdateNodeFromKmJointInst(McObjNode objNodeTo, KmJointInstance jointInstFrom)
        {
			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;

			//do sync now
			KmProjAdapter.IsSyncPropsNow = true;

			try
			{
                int iNewVal = jointInstFrom.CountJointsMarkers;

                var obProps = objNodeTo.ObjectProperties;

                int oldVal= (int)obProps.GetValueEx("countMarkers", 0);

                if( oldVal != iNewVal )
                  obProps["countMarkers"] = iNewVal;
            }
			catch { }

			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
		}


		/// <summary>
		/// These lists are built eagerly by static initialisers in declaration order, unlike the
		/// lazy lists above. An exception from any of these builder calls fails initialisation of
		/// the whole type.
		/// </summary>
		private static List<string> s_barPropNamesToSync = _GetRfBarPropsToSync();
		private static List<string> s_barGeomPropsToSync = RfMetaBar._GetGeomPropsToSync();
		private static List<string> s_DistribPropsToSync = RfMetaBar._GetDistribPropsToSync(); 
		private static HashSet<string> s_barExcludedProps = _GetRfBarExcludedProps();

		/// <summary>
		/// Besides the grid properties, the node records whether cut bars go into the
		/// specification. Map index 1 takes the horizontal distribution's lengths and index 0 the
		/// vertical. When unused, both keys (cutBarsMap1 and cutBarsMap0) are cleared to empty
		/// strings.
		/// </summary>
		public void UpdateNodeFromRfGridInst(McObjNode objNode, RfGridInstance rfGrid)
		{
			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;
			KmProjAdapter.IsSyncPropsNow = true;
			try
			{
				CopyProps_Specific(rfGrid.DbEntity, objNode, s_gridPropNamesToSync);

                bool bUse = rfGrid.IsCutUseInSpecification();
                objNode.ObjectProperties["useCutInSpec"] = bUse;

                if(bUse)
                {

                    //4vert
                    RfMetaObject.SetCutBarsMap(objNode, 1, rfGrid.HorizontalDistribution.GetCutBarsLengthsMap());
                    //4horz
                    RfMetaObject.SetCutBarsMap(objNode, 0, rfGrid.VerticalDistribution.GetCutBarsLengthsMap());
                }
                else
                {
                    objNode.ObjectProperties["cutBarsMap" + 1.ToString()] = "";
                    objNode.ObjectProperties["cutBarsMap"+ 0.ToString()] = "";

                }
			}
			catch { }
			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
		}
		/// <summary>
		/// Only the grid property list moves from node to entity; the cut-bar maps and useCutInSpec
		/// are not sent back.
		/// </summary>
		public void UpdateRfGridInstFromNode(McObjNode objNodeFrom, RfGridInstance rfGrid)
		{
			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;
			KmProjAdapter.IsSyncPropsNow = true;

			try
			{
				CopyProps_Specific(objNodeFrom, rfGrid.DbEntity, s_gridPropNamesToSync);
			}
			catch { }

			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
		}

		private static List<string> s_gridPropNamesToSync = RfMetaGrid._GetPropsToSync();

		public void UpdateNodeFromRfAreaInst(McObjNode objNode, RfAreaInstance rfArea)
		{
			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;
			KmProjAdapter.IsSyncPropsNow = true;

			try
			{
				CopyProps_Specific(rfArea.DbEntity, objNode, s_areaPropNamesToSync);

                // The single | runs both SetCutBarsMap calls even when the first reports a change;
                // || would skip the vertical map in that case.
                bool bChanged =
                RfMetaObject.SetCutBarsMap(objNode, 1, rfArea.HorizontalDistrib.GetCutBarsLengthsMap()) |
                RfMetaObject.SetCutBarsMap(objNode, 0, rfArea.VerticalDistrib.GetCutBarsLengthsMap());

                RfMetaArea area = rfArea.RfMetaObj;

                    if (bChanged && area != null)
                    {
                        // Positions are recalculated only when this node is the area's first
                        // object node, so among nodes bound to one area only that one triggers it.
                        if (area.IsSetOfRods)
                        {
                        //перестроить расположение элементов в наборе если удлинились
                        McObjNode thisObjNode = area.GetFirstObjectNode(true);
                            if (thisObjNode != null && thisObjNode.ID == objNode.ID)
                                area.RecalcPositionsForSetOfRods();
                        }
                    }

			}
			catch {   }

			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
		}
		public void UpdateRfAreaInstFromNode(McObjNode objNodeFrom, RfAreaInstance rfArea)
		{
			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;
			KmProjAdapter.IsSyncPropsNow = true;

			
			//do sync now
			try
			{
				CopyProps_Specific(objNodeFrom, rfArea.DbEntity, s_areaPropNamesToSync);
			}
			catch { }

			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
		}

		/// <summary>
		/// Eagerly built by the static initialiser, like the bar and grid lists.
		/// </summary>
		private static List<string> s_areaPropNamesToSync = RfMetaArea._GetPropsToSync();

		/// <summary>
		/// Removes excluded names into a new array, then delegates to CopyProps_Specific. Null
		/// names returns 0, and null excluded means no filtering.
		/// </summary>
		public static int CopyProps_WithoutExcluded(McPropertySource psFrom, McPropertySource psTo, ICollection<string> names, HashSet<string> excluded)
		{
			if (names == null)
				return 0;

			if(excluded!=null)
				names = (from n in names where excluded.Contains(n) == false select n).ToArray();

			return CopyProps_Specific(psFrom, psTo, names);
		}


		private static List<string> _GetRfBarPropsToSync()
		{
			return new List<string>(){
				"barStandard",
				"barClass",
				"barDiameter",
				"rfBarLng",
				"rfMassPerUnit"
			};
		}

		/// <summary>
		/// Both names are also in the bar sync list, so they travel from bar to node but not from
		/// node to bar.
		/// </summary>
		private static HashSet<string> _GetRfBarExcludedProps()
		{
			return new HashSet<string> {
				"rfBarLng",
				"rfMassPerUnit"
			};
		}


		/// <summary>
		/// Entity-to-node sync for parametric objects, plus rebinding to specification entries.
		/// rfSpecIns compared by FGT against 0.0 sets include-in-calc on the parent node, and
		/// Quantity is copied as a number. If the bound meta object rejects the object's
		/// rfPosition, the meta object's position is written back into the expression. A change in
		/// mark, designation or name moves the object to a found or new meta object; otherwise the
		/// stored mass is refreshed.
		/// </summary>
		public void UpdateNodeFromParamObj(McObjNode objNode, McParametricObject paramObj)
		{
			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;
			KmProjAdapter.IsSyncPropsNow = true;

			try
			{
				var ex = paramObj.Public.GetOrDefault("rfSpecIns");
				if (!ex.IsUndefined)
				{
					bool include = Pelvira.Util.FGT(ex.AsNumber, 0.0);
					RfMetaObject.SetIncludeInCalc( objNode.Parent, include);
				}

				ex = paramObj.Public.GetOrDefault("Quantity");
				if (!ex.IsUndefined)
				{
                    objNode.ObjectProperties["Quantity"] = ex.AsNumber;
				}

				//Position - если есть метаобъект - проверим совпадает ли - если нет - запишем туда, а если совпадает - обратно запишем его сюда
				var metaObj = RfMetaObject.GetBoundMetaObject(paramObj.DbEntity.ProjectNode) as RfMetaParametric;
				var exPos = paramObj.Public.GetOrDefault("rfPosition");
				if (!exPos.IsUndefined)
				{
					if (metaObj != null)
                    {
						if (metaObj.SetPartPosition(exPos.AsString))
						{
							//updated well (position exists in group)
						}
                        else
                        {
							exPos.AsString = metaObj.PartPosition;
                        }
                    }
				}

				if (metaObj != null)
				{
					string strDesignation = paramObj.Public.GetOrDefault("Designation").AsString;
					string strPosition = paramObj.Public.GetOrDefault("Mark").AsString;
					string strName = RfUtil.GetCorrectPartName(paramObj);

					if (metaObj.DBMark != strPosition || metaObj.DBDesignation != strDesignation || metaObj.DBName != strName)
					{
						// The host group and subtype are read before unbinding and the possible
						// Delete, because the replacement meta object is looked up with them
						// afterwards.
						var hostGroup = metaObj.HostGroup;
						string strSubType = metaObj.SubTypeID;
						metaObj.UnbindObject(paramObj.DbEntity.ProjectNode);

						// The old meta object is deleted only once no specification element still
						// uses it.
						if (metaObj.GetCount(false) == 0) // если НЕТ элементов спецификации с этим объектом
							metaObj.Delete();

						//assign new meta object to 
						var newMetaObj = RfUtil.FindOrCreateMetaParametric(paramObj, hostGroup, strSubType);
						if (newMetaObj != null)
						{
							newMetaObj.BindObject(paramObj.DbEntity.ProjectNode, false);
						} 
					}
					else
					{
						//4test - а вдруг масса обновилась но не с той стороны
						metaObj.SetDBPartMass(RfUtil.GetMassFromParametricObj(paramObj));

					}

				}
				else
				{
					// With no bound meta object, the object may belong to an embedded assembly
					// group. A changed mark or designation moves it under the parent group;
					// otherwise name, assembly position and part count are updated individually,
					// each only when it differs.
					var metaAssembly = KmGroup.GetBoundGroupForRfEmbeddedObject(paramObj.DbEntity.ProjectNode);
					if (metaAssembly != null)
					{
						string strDesignation = paramObj.Public.GetOrDefault("Designation").AsString;
						string strPosition = paramObj.Public.GetOrDefault("Mark").AsString;
						if (metaAssembly.Position != strPosition ||metaAssembly.Designation != strDesignation)
						{
							var hostGroup = metaAssembly.ParentGroup;
							if (hostGroup != null)
							{
								if (metaAssembly.UnbindRfEmbeddedObject(paramObj.DbEntity.ProjectNode))
								{
									KmMain.TryDeleteRfAssemblyGroup(metaAssembly);

									RfUtil.TryAddToRfProject(paramObj, hostGroup);
								}
									
							}

						}
						else
						{
							string strRFName = paramObj.Public.GetOrDefault("rfName").AsString;
							if (metaAssembly.Name != strRFName)
								metaAssembly.SetName(strRFName);

							string strRfAssemblyPos = paramObj.Public.GetOrDefault("rfPosition").AsString;
							if (metaAssembly.RfAssemblyPos != strRfAssemblyPos)
								metaAssembly.SetRfAssemblyPos(strRfAssemblyPos);

							// The cast truncates toward zero, so an expression value of 3.7 gives
							// 3 parts.
							int iRfPartsCount = (int)paramObj.Public.GetOrDefault("n").AsNumber;

							if (metaAssembly.RfPartsCount != iRfPartsCount)
								metaAssembly.SetRfPartsCount(iRfPartsCount);
						}

					}
					
				}
			}
			catch { }

			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
		}
		/// <summary>
		/// Node-to-entity direction for parametric objects: rfSpecIns becomes 1.0 or 0.0 from the
		/// parent node's include-in-calc flag. When a meta object is bound, rfPosition is
		/// overwritten with its part position and applied through Change.
		/// </summary>
		public void UpdateParamObjFromNode(McObjNode objNodeFrom, McParametricObject paramObj)
		{
			bool bInUpdateFromDb = KmProjAdapter.IsSyncPropsNow;
			KmProjAdapter.IsSyncPropsNow = true;

			try
			{
				var ex = paramObj.Public.GetOrDefault("rfSpecIns");
				if (!ex.IsUndefined)
				{
					bool include = RfMetaObject.GetIncludeInCalc(objNodeFrom.Parent);
					ex.AsNumber = include ? 1.0 : 0.0;
				}

				//Position
				var metaObj = RfMetaObject.GetBoundMetaObject(paramObj.DbEntity.ProjectNode);
				if (metaObj != null)
				{
					var exPos = paramObj.Public.GetOrDefault("rfPosition"); // положение в группе
					if (!exPos.IsUndefined)
					{
							exPos.AsString = metaObj.PartPosition;
							paramObj.Change(exPos, true);
					}
				}
			}
			catch { }

			KmProjAdapter.IsSyncPropsNow = bInUpdateFromDb;
		}
	}
}
