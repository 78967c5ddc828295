/*
 * Loads and derives the state of a profile instance in a steel-structure model, and exposes its
 * length, mass and cutting data. read restores the instance from a versioned McStream in a fixed
 * field order. Sub-version checks supply defaults for trailing fields that older data lacks. The
 * properties reach project data by walking from DbEntity.ProjectNode up to a KmObject and its
 * KmMetaObject, and return 0, -1, null or "" when that link is missing. Length results feed the
 * standard item, column levels and the metaobject's length sync in
 * UpdateStdItemsLength_ForDimType, while perimeter and mass are computed lazily from the standard
 * part.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Text;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase;
using Pelvira.Symbols;
using Pelvira.Geometry;
using Pelvira.AplicationServices;
using Pelvira.Objects;
using Pelvira.Runtime;
using Pelvira.Mc3D;
using Pelvira.Projects;
#endregion

namespace McKM
{
	/// <summary>
	/// Объект "Кузовные конструкции". Параметрический объект.  
	/// </summary>
	public partial class KmObjectInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IKmCompoundParametricObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
	{
		private static readonly hresult hrWrongVersion = unchecked((hresult)(-2147173872));

		#region method overriden
		/// <summary>
		/// Version 3 data goes to read_v3_2D and version 4 is read here; any other version fails.
		/// Fields must be read in exactly the order they were written, so inserting or reordering a
		/// read shifts every later field.
		/// </summary>
		public override hresult read( McStream S )
		{
			short nVer;
			short nSubVer;
			if(!S.GetVersion( out nVer, out nSubVer )) 
				return hrWrongVersion;
			if(nVer != 4 && nVer != 3)
			{
				return hrWrongVersion;
			}
			if(nVer == 3)
				return read_v3_2D( S, nSubVer );
			bool b3d;
			if(!S.GetBool( out b3d )) return hresult.e_Fail;
			// Data saved with the other 2D/3D kind is refused unless the 3D implementation allows
			// switching type.
			if(b3d != Is3d && !m_3dImpl.CanChange3dType) 
				return hresult.e_Fail;
			if(m_LinkPrmStart.read(S).IsFailure())
				return hresult.e_Fail;
			if(m_LinkPrmEnd.read(S).IsFailure())
				return hresult.e_Fail;
			if(m_LinkPrmAxis.read(S).IsFailure())
				return hresult.e_Fail;
			if(!S.GetPoint( ref m_CachedLinkedStartPt_dcs )) return hresult.e_Fail;
			if(!S.GetPoint( ref m_CachedLinkedEndPt_dcs )) return hresult.e_Fail;
			if(!S.GetPoint( ref m_CachedLinkedAxisPt_dcs )) return hresult.e_Fail;
			if(!S.GetString( out m_StrObjTypeID )) return hresult.e_Fail;
			if(!S.GetId(ref m_IdHostView)) return hresult.e_Fail;
			if(!S.GetString( out m__strID )) return hresult.e_Fail;
			// While pasting, the stored string ID is replaced by this object's own ID, if it has
			// one, so the pasted copy does not keep the source's identifier.
			if(McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.Paste)
			{
				if(!this.ID.IsNull)
					m__strID = this.ID.ToString();
			}
			//model and std item
			int exisstdItem;
			if(!S.GetInt( out exisstdItem )) return hresult.e_Fail;
			// An integer flag tells whether a standard item follows: 0 drops it, and any other
			// value reuses the existing item or creates one before reading into it.
			if(exisstdItem == 0)
				m_stdItem = null;
			else
			{
				if(m_stdItem == null)
					m_stdItem = new StdItem(this, 0, b3d);
				if(m_stdItem.read( S ).IsFailure()) return hresult.e_Fail;
			}
			//профиль для схематик
			if(!S.GetDouble( out m_rSchematicProfileTurnAngle )) return hresult.e_Fail;
			if(!S.GetDouble( out m_rSchematicOffsetStart )) return hresult.e_Fail;
			if(!S.GetDouble( out m_rSchematicOffsetEnd )) return hresult.e_Fail;

			// Cleared first so the count-prefixed name/value pairs replace the previous contents
			// instead of adding to them.
			m_mapSchematicParams.Clear();
			int nCountParams;
			if(!S.GetInt( out nCountParams )) return hresult.e_Fail;
			for(int i = 0; i < nCountParams; i++)
			{
				String strName;
				if(!S.GetString( out strName )) return hresult.e_Fail;
				Double dblValue;
				if(!S.GetDouble( out dblValue )) return hresult.e_Fail;
				m_mapSchematicParams.Add( strName, dblValue );
			}
			//поперечное сечение
			if(!S.GetEnumerable<KmObject.KmCompositeSectionType>(out m_sectionType)) 
				return hresult.e_Fail;
			//тип отображения
			if(!S.GetEnumerable<KmObject.KmPresentType>(out m_presentType)) 
				return hresult.e_Fail;
			//сторона просмотра
			if(!S.GetEnumerable<McParametricObject.ViewType>(out m_viewSide)) 
				return hresult.e_Fail;
			//положение сечения
			if(!S.GetEnumerable<KmObject.KmAlignmentType>(out m_alignType)) 
				return hresult.e_Fail;
			//матрица трансформации
			if(!S.GetMatrix( ref m_lastCalcTfm ))
				return hresult.e_Fail;
			//тип выноски
			if(!S.GetEnumerable<KmObject.KmMarkNoteType>(out m_typeMarkNote))
				return hresult.e_Fail;
			//тип содержимого выноски
			if(!S.GetEnumerable<KmObject.KmMarkContentType>( out m_typeMarkContent ))
				return hresult.e_Fail;
			if(!S.GetId( ref m_MarkNoteID ))
				return hresult.e_Fail;
			if(!S.GetBool( out m_bIsColumn ))
				return hresult.e_Fail;
			if(!S.GetDouble( out m_geomLen ))
				return hresult.e_Fail;
			if(!S.GetBool( out m_bLinesOfHiddenContour ))
				return hresult.e_Fail;
			if(!S.GetString( out m_sDTID_Calculated )) 
				return hresult.e_Fail;
			if(!S.GetString( out m_sInfoName_cached ))
				return hresult.e_Fail;
			if(!S.GetPoint( ref m__cached_start_dcs )) 
				return hresult.e_Fail;
			if(!S.GetDouble( out m_rSpecialMarkParam )) 
				return hresult.e_Fail;
			if(!S.GetPoint( ref m_Start_dcs )) 
				return hresult.e_Fail;
			if(!S.GetPoint( ref m_End_dcs )) 
				return hresult.e_Fail;
			if(!S.GetBool( out m_bMainCentralAxes )) 
				return hresult.e_Fail;
			if(!S.GetBool( out m_bMirrored )) 
				return hresult.e_Fail;
			if(!S.GetDouble( out m_horizClearance ))
				return hresult.e_Fail;
			if(!S.GetDouble( out m_vertClearance )) 
				return hresult.e_Fail; 
			if(m_cutterPoly.read( S ).IsFailure())
				return hresult.e_Fail;
			// An empty cutter contour after reading is rebuilt rather than left with no points.
			if(m_cutterPoly.Points.Count < 1)
				UpdateCutterPolyline();
			if(!S.GetBool( out m_isCutLength ))
				return hresult.e_Fail;

			m_2DCuttingFragments.Clear();
			int nCuts;
			if(!S.GetInt(out nCuts))
				return hresult.e_Fail;
			for(int id = 0; id < nCuts; id++)
			{
				ObjInsCutterFragment instCuttingFragment = new ObjInsCutterFragment();
				if(instCuttingFragment.read(S).IsFailure())
					return hresult.e_Fail;
				m_2DCuttingFragments.Add(instCuttingFragment);
			}

			if(!S.GetBool( out m_isShowHatch ))
				return hresult.e_Fail;
			{
				// The id array is consumed only to keep the stream position aligned, and its value
				// is discarded.
				McObjectId[] dummy = null;
				if(!S.GetIdArr( out dummy ))
					return hresult.e_Fail;
			}
			if(!S.GetDouble( out m_dLengthForSync ))
				return hresult.e_Fail;
			if(!S.GetDouble( out m_dPerimeterSection ))
				return hresult.e_Fail;
			if(!m_3dImpl.read( S ))
				return hresult.e_Fail;
			// 3D data carries its own version block: a header, a flag, the cutting service, then a
			// second flag that tells whether remaining data must be skipped before the block end
			// is read. 2D objects drop the cutting service.
			if(Is3d)
			{
				short service_step_ver;
				short service_step_subver;
				if(!S.GetVersion(out service_step_ver, out service_step_subver))
					return hresult.e_Fail;
				bool doesAnyDataExist;
				if(!S.GetBool(out doesAnyDataExist))
					return hresult.e_Fail;
				if(CuttingService.read(S).IsFailure())
					return hresult.e_Fail;
				if(!S.GetBool(out doesAnyDataExist)) return hresult.e_Fail;
				if(doesAnyDataExist && !S.SeekSkipVersionBlock()) return hresult.e_Fail;
				if(!S.ReadVersionBlockEnd())
					return hresult.e_Fail;
			}
			else
			{
				m_3dCuttingService = null;
			}
			// направление Х текущей системы кординат
			m_VecX_dcs = Vector3d.XAxis;
			// Sub-versions gate trailing fields. If sub-version is 0 the X direction is derived
			// from the last calculation matrix, if it is 1 or below the bend point stays at the
			// origin, if it is 3 or below the rotation angle comes from the KmObject, and if it is
			// 4 or below m_tfm copies m_lastCalcTfm.
			if(nSubVer > 0)
			{
				if(!S.GetVector( ref m_VecX_dcs )) return hresult.e_Fail;
			}
			else
			{
				m_VecX_dcs = Vector3d.XAxis.TransformBy( m_lastCalcTfm );
			}
			{
				//положение точки "закругления" (вершины контура) в плоскости ХY 
				m_bendPnt_xy = Point3d.Origin;
				if(nSubVer > 1) 
					if(!S.GetPoint(ref m_bendPnt_xy)) 
						return hresult.e_Fail;

				// Путь сплошного объекта
				m_pathForExtrude_lcs = null;
				if(nSubVer > 2)
				{
					int nPoints;
					if(!S.GetInt( out nPoints )) 
						return hresult.e_Fail;
					// A zero point count means no custom extrude path, so m_pathForExtrude_lcs
					// stays null and GetPath4Extrude_lcs builds a default path.
					if(nPoints > 0)
					{
						m_pathForExtrude_lcs = new Polyline3d();
						if(m_pathForExtrude_lcs.read( S ).IsFailure())
							return hresult.e_Fail;
					}
				}
				//поворот профиля вокруг оси объекта
				if(nSubVer > 3)
				{
					if(!S.GetDouble(out m_dCorrRotAngle))
						return hresult.e_Fail;
				}
				else
				{
					KmObject kmObj = KmObj;
					if ( kmObj != null )
						m_dCorrRotAngle = kmObj.CorrRotAng;
				}
				m_tfm = m_lastCalcTfm;
				if ( nSubVer > 4 )
				{
					if (!S.GetMatrix(ref m_tfm))     
						return hresult.e_Fail;
				}
			}
			if(!S.ReadVersionBlockEnd()) 
				return hresult.e_Fail;
			// Cloning does not mark geometry or position as changed; other reads do, unless the
			// object was flagged as dumb, and that flag is cleared after every successful read.
			bool bModified = S.Mode != SerializationMode.Cloning;
			if (!m__bDumbObject)
			{
				m_bGeomChanged = bModified;
				m_bPosChanged = bModified;
			}
			m__bDumbObject = false;

			m_3dImpl.OnEndRead();
			return hresult.s_Ok;
		}

		public override bool SupportMcStreamSerialization()
		{
			return true;
		}

		/// <summary>
		/// A start or end X of 1e100 means there is no pending view-coordinate point. Pending
		/// points are converted to document coordinates through the host view and then reset to
		/// that value, so repeated calls do nothing.
		/// </summary>
		public void OnConvert()
		{
			var hv = HostViewInst;
			if(hv != null)
			{
				if(m__Start_vcs.X != 1E100)
				{
					TryModify(false);
					m_Start_dcs = hv.ViewToDoc(m__Start_vcs);
					m__Start_vcs = new Point3d(1e100, 0, 0);
				}
				if (m__End_vcs.X != 1E100)
				{
					TryModify(false);
					m_End_dcs = hv.ViewToDoc(m__End_vcs);
					m__End_vcs = new Point3d(1e100, 0, 0);
				}
			}
		}
		#endregion



		#region IKmObjectParam implementation
		public KmMetaObject MetaObject
		{
			get
			{
				KmObject kmObj = KmObj;
				if ( kmObj == null )
					return null;
				return kmObj.MetaObject;
			}
		}
		/// <summary>
		/// Joins the non-empty items with "_". For example, ["A", "", "B"] gives "A_B", because an
		/// empty item is skipped without adding its own separator.
		/// </summary>
		private string GetDescription( List<String> dscrptn)
		{
			if (dscrptn == null || dscrptn.Count < 1)
				return "";
			StringBuilder final = new StringBuilder();
			for (int i = 0; i < dscrptn.Count; i++)
			{
				string item = dscrptn[i];
				if (item == String.Empty)
					continue;
				final.Append(item);
				if (i < dscrptn.Count - 1)
					final.Append("_");
			}
			return final.ToString();
		}
		/// <summary>
		/// This function sees what settings user posts for KM Layers select and what attributes reflects in entities layer name.
		/// </summary>
		private void SetLayerName()
		{
			// Only 3D objects get a layer. The host group's designation, name and construction
			// type are each added when their boolean setting is on, and the string setting is
			// appended last. With no group parts the layer is that setting alone.
			List<string> newLayerNameDescription = new List<string>();
			if ( !Is3d )
				return;
			KmGroup group = HostGroup;
			if ( group != null )
			{
				bool designation = McParamManager.GetBoolParam( 33048 );
				bool name = McParamManager.GetBoolParam( 33049 );
				bool construction = McParamManager.GetBoolParam( 33050 );
				if ( designation )
					newLayerNameDescription.Add( group.Designation );
				if ( name )
					newLayerNameDescription.Add( group.Name );
				if ( construction )
					newLayerNameDescription.Add( group.AsmConstuctionType );
			}
			if (newLayerNameDescription.Count > 0)
			{
				newLayerNameDescription.Add(McParamManager.GetStringParam(33001));
				this.DbEntity.Layer = GetDescription(newLayerNameDescription);
			}
			else
				this.DbEntity.Layer = McParamManager.GetStringParam(33001);
		}

#region KmGenericObjInst implementation
		/// <summary>
		/// Count mass of this object
		/// </summary>
		public double CalculateMass()
		{
			return CalculateMass( false );
	}

		/// <summary>
		/// Mass comes from the standard part at the instance length, or at 1000 length units when
		/// bLinearMeters is set. Exceptions are swallowed, which leaves 0 in the result.
		/// </summary>
		public double CalculateMass( bool bLinearMeters )
		{
			double rResult = 0;
			double massPerMeter = -1;
			try
			{
				double length = Length;
				if ( m_stdItem == null )
					return 0;
				if ( bLinearMeters )
					length = 1000;
				double mass = KmUtil.CalculateMassOfStdPart( m_stdItem.StdPart_RO, length );
				if ( mass <= 0 )
					return 0;
				rResult += mass;
				if (massPerMeter < 0)
					massPerMeter = mass;
			}
			catch { }
			// For multi-object sections, the single mass is multiplied by the section count
			// instead of being added. For example, a mass of 12.5 with CountSection 2 gives 25.
			if ( CompositeSection.IsMutiObjectSection( m_sectionType ) )
			{
				// mass of half*2
				if (massPerMeter > 0)
				{
					CompositeSection compositeSection = KmMain.GetCompositeSection( m_sectionType, 0 );
					if ( compositeSection != null )
					{
						int cnt = compositeSection.CountSection;
						if ( cnt > 0 )
							rResult = massPerMeter * cnt;
					}
				}
			}
			return rResult;
		}

		public void ResetPerimeter()
		{
			// A perimeter of zero or below means "not computed"; resetting to -1 makes
			// PerimeterSection recompute on its next read.
			if ( Pelvira.Util.FGT( m_dPerimeterSection, 0, KmUtil.dTol ) )
				m_dPerimeterSection = -1;
		}

		private void UpdatePerimeter()
		{
			if ( Pelvira.Util.FLE( m_dPerimeterSection, 0, KmUtil.dTol ) )
				m_dPerimeterSection = GetPerimeterSection();
		}

		/// <summary>
		/// Длина профиля , которая используется для подсчета площади поверхности покраски и 
		/// массы профиля
		/// </summary>
		public double GetPerimeterSection()
		{
			// The perimeter is read from the cached 2D top view of the standard part, using the
			// last contour, divided by 1000 and doubled for multi-object sections. For example, a
			// 400 contour gives 0.4, or 0.8 for a multi-object section. It returns -1 when the
			// part or contour is unavailable.
			double dPerimeter = -1;
			if ( m_stdItem == null ) return dPerimeter;
			McParametricObject prmObj = McParametricDetailedCache.Get( new McParametricObjectRef( m_stdItem.StdPartRef ) { m_Is3d = false }, true);
			if ( prmObj == null ) return dPerimeter;
			prmObj.RealView = McParametricObject.ViewType.Top;
			prmObj.ViewInXY = McParametricObject.ViewType.Top;
			prmObj.DbEntity.Update();
			Polyline3d polyline = null;
			foreach ( Polyline3d poly in prmObj.Contours )
				polyline = poly; 
			if ( polyline == null ) return dPerimeter;

			dPerimeter = polyline.Length / 1000;
			if ( CompositeSection.IsMutiObjectSection( m_sectionType ) )
				dPerimeter *= 2;

			return dPerimeter;
		}

		public void SetPathForExtrude( Polyline3d newPath )
		{
			// A null path, or one equal to the stored path within tolerance, leaves the object
			// unmodified.
			if(newPath == null)
				return;
			if(m_pathForExtrude_lcs != null && m_pathForExtrude_lcs.IsEqualTo(newPath, KmUtil.Tol))
				return;
			TryModify(true);
			// Paths with several segments or splines are stored as they are. A single segment only
			// sets the bend point from its arc's midpoint and leaves the stored path unchanged.
			if (newPath.Segments.Count > 1 || newPath.Segments.HasSplines())
				m_pathForExtrude_lcs = newPath;
			else
			{
				CircArc3d arc = newPath.Segments.GetArcSegAt( 0 );
				if ( arc != null )
					SetBendPoint( arc.MidPoint.X, arc.MidPoint.Y );
			}
		}

		/// <summary>
		/// Вершина контура профиля (вектора path) по его длине
		/// </summary>
		public Point3d GetBendPoint_lcs( double dProfileLength )
		{
			// The bend vertex sits at mid-length along the local Z axis. For example, a bend at
			// (50, 0) with length 3000 gives (50, 0, 1500).
			return new Point3d( m_bendPnt_xy.X, m_bendPnt_xy.Y, dProfileLength / 2 );
		}

		/// <summary>
		/// Путь профиля для extrude - обсалютные координаты
		/// </summary>
		public Polyline3d GetPath4Extrude_dcs(double dProfileLength = 0)
		{
			// A length of zero means "use this instance's own length"; the local path is then
			// moved to document coordinates through the ECS matrix.
			if ( Pelvira.Util.FEQ( dProfileLength, 0 ) )
				dProfileLength = GetLengthOfThisInstance();
			Polyline3d plLCS = GetPath4Extrude_lcs(dProfileLength);
			Matrix3d from_LCS_2_dcs;
			GetECS( out from_LCS_2_dcs );
			return plLCS.TransformBy( from_LCS_2_dcs ) as Polyline3d;
		}

		/// <summary>
		/// Путь профиля для extrude, локальные координаты объекта
		/// </summary>
		public Polyline3d GetPath4Extrude_lcs( double dProfileLength )
		{
			Polyline3d plRes;
			// The stored path is cloned so callers can change the result without changing the
			// object. Otherwise a bend at the origin gives a straight line from (0,0,0) to
			// (0,0,L), and any other bend gives an arc through the origin, the bend point and the
			// end.
			if ( m_pathForExtrude_lcs != null )
				plRes = m_pathForExtrude_lcs.Clone() as Polyline3d;
			else
			if ( KmUtil.Equ( m_bendPnt_xy.X, 0 ) && KmUtil.Equ( m_bendPnt_xy.Y, 0 ) )
			{
				plRes = new Polyline3d();
				plRes.Vertices.AddVertex( Point3d.Origin );
				plRes.Vertices.AddVertex( new Point3d( 0, 0, dProfileLength ) );
			}
			else
				plRes = new Polyline3d( new CircArc3d( Point3d.Origin, GetBendPoint_lcs( dProfileLength ), new Point3d( 0, 0, dProfileLength ) ) );
			return plRes;
		}

		public double GetProfileArea()
		{
			// Area is the perimeter in metres times the item length divided by 1000. For example,
			// 0.4 × 6000/1000 = 2.4.
			double rResult = 0;
			if ( m_stdItem == null )
				return rResult;
			double perimeterSection = PerimeterSection;
			double length = m_stdItem.Length / 1000;
			rResult = perimeterSection * length;
			return rResult;
		}
		/// <summary>
		/// Возвращает периметр сечения профиля
		/// </summary>
		public double PerimeterSection
		{ 
			get
			{
				if ( Pelvira.Util.FLE( m_dPerimeterSection, 0, KmUtil.dTol ) )
					m_dPerimeterSection = GetPerimeterSection();
				return m_dPerimeterSection;
			}
		}
		public bool IsCutLength
		{
			get { return m_isCutLength; }
		}
		/// <summary>
		/// Get length of this object or 0 if length can not be calculated
		/// </summary>
		public double Length
		{
			get
			{
				double rLength = 0;
				try
				{
					KmObject kmObj = KmObj;
					if ( kmObj != null )
					{
						KmMetaObject metaObject = kmObj.MetaObject;
						if ( metaObject != null )
							rLength = metaObject.GetLength();
					}
				}
				catch { rLength = 0; }
				return rLength;
			}
		}
		/// <summary>
		/// Get length of this object or 0 if length can not be calculated
		/// </summary>
		public double LengthLinearMeters
		{
			get
			{
				double rLength = 0;
				try
				{
					KmMetaObject metaObject  = MetaObject;
					if ( metaObject == null )
						return rLength;
					// Total length is divided by the instance count. For example, a total of 12000
					// over 4 instances gives 3000. SetLenLinearMeters reverses this, so 3000
					// becomes a total of 12000.
					int cnt = metaObject.GetCount( true );
					rLength = metaObject.TotalLength;
					if ( cnt > 0 )
						rLength /= cnt;
				}
				catch { rLength = 0; }
				return rLength;
			}
		}
		public bool SetLenLinearMeters( double dNewVal )
		{
			KmMetaObject metaObject = MetaObject;
			if ( metaObject == null ) return false;
			int cnt = metaObject.GetCount( true );
			if ( cnt > 0 )
				dNewVal *= cnt;
			if ( !metaObject.SetTotalLength( dNewVal, true ) ) return false;
			return true;
		}

		private void SetCuttingLength( double dVal )
		{
			// Only applies to 2D. A contour with fewer than four grip points, or a zero-length
			// first edge, leaves the cutter unchanged.
			if ( Is3d )
				return;
			// update cutting parameters
			Polyline3d pl = m_cutterPoly.Clone() as Polyline3d;
			List<Point3d> gripPoints;
			pl.Points.GetGripPoints( out gripPoints );
			if ( gripPoints == null || gripPoints.Count < 4 )
				return;
			// Grip points 0 and 3 are shifted by dVal along the unit direction from grip 1 to grip
			// 0. The edited clone replaces m_cutterPoly only after TryModify.
			Vector3d dir = gripPoints[0] - gripPoints[1];
			if ( dir.IsZeroLength( KmUtil.Tol ) )
				return;
			dir = dir.GetNormal( KmUtil.Tol );
			// 0 - начало, 3 - конец 
			int ind1 = 0;
			int ind2 = 3;
			Point3d pnt1 = gripPoints[ind1];
			Point3d pnt2 = gripPoints[ind2];
			pnt1 += dir * dVal;
			pnt2 += dir * dVal;
			pl.Points[ind1] = pnt1;
			pl.Points[ind2] = pnt2;
			TryModify();

			m_cutterPoly = pl;
		}

		/// <summary>
		/// определяет класс резки профиля
		/// </summary>
		private bool IsCutProfile()
		{
			// In 3D a profile counts as cut when any tool is a plane cut. In 2D it counts as cut
			// when either cutter edge 0–1 or 2–3 is shorter than the start–end distance beyond a
			// tolerance of 0.1, for example an edge of 5990 on a 6000 axis.
			if(Is3d)
			{
				if(m_3dCuttingService == null)
					return false;
				List<Km3dCuttingTool> lst = m_3dCuttingService.Cuttings;
				if(lst.Count == 0)
					return false;
				return lst.FindIndex(c => c is Km3dCuttingByPlane) >= 0;
			}
			// 2D тут 

			// контур резки не инициализирован
			if(m_cutterPoly.Points.Count < 4)
				return false;
			//длина отрезка
			double dLength = GetStart().DistanceTo(GetEnd());
			double dLength1 = m_cutterPoly.Points[0].DistanceTo(m_cutterPoly.Points[1]);
			double dLength2 = m_cutterPoly.Points[2].DistanceTo(m_cutterPoly.Points[3]);
			return Pelvira.Util.FLT(dLength1, dLength, 0.1) ||
				Pelvira.Util.FLT(dLength2, dLength, 0.1);
		}
		/// <summary>
		/// получить поосевые размеры объекта с учетом резки 
		/// </summary>
		private bool GetCuttingStartEnd( out Point3d sPt,out Point3d ePt )
		{
			// Start and end are placed at the centre of the cutter's orthogonal bounding box,
			// offset by half its X extent, so only X differs between them. The method returns true
			// in every case.
			BoundBlock bb = m_cutterPoly.OrthoBoundBlock();
			Point3d[] pts = bb.GetMinMaxPoints();
			Vector3d vr = new Vector3d( pts[1].X - pts[0].X, 0.0, 0.0 );
			ePt = bb.Center + vr / 2;
			sPt = bb.Center - vr / 2;
			return true;
		}
		public double GetLengthOfThisInstance(bool bIsCutLength = false)
		{
			double rLen = 0;
			Point3d pt_st = GetStart();
			Point3d pt_en = GetEnd();
			// In 3D the cut length subtracts the deepest head cut and the deepest end cut, each
			// being the smaller of its two depths plus its offset. For example, on a 6000 axis
			// with a 35 head cut and an end cut of min(10, 15) + 5 = 15, the result is 5950.
			if(Is3d)
			{
				rLen = pt_st.DistanceTo(pt_en);
				if(bIsCutLength)
				{
					// используем информацию в сервисе, отвечающем за операции резки
					double? overallHeadSize = null;
					double? overallEndSize = null;
					foreach(Km3dCuttingTool c in CuttingService.Cuttings)
					{
						Km3dCuttingByPlane plCut = c as Km3dCuttingByPlane;
						if(plCut != null)
						{
							double kutSize = Math.Min(plCut.DepthOfCut1, plCut.DepthOfCut2);
							kutSize += plCut.Offset;
							if(plCut.CutFromEnd)
							{
								overallEndSize = overallEndSize.HasValue ? Math.Max(overallEndSize.Value, kutSize) : kutSize;
							}
							else
							{
								overallHeadSize = overallHeadSize.HasValue ? Math.Max(overallHeadSize.Value, kutSize) : kutSize;
							}
						}
					}
					rLen -= (overallHeadSize ?? 0) + (overallEndSize ?? 0);
				}
			}
			else
			{
				// In 2D the cut length uses the cutter's bounding extents, but only for objects
				// that already have an ID and a cutter with segments.
				if (bIsCutLength && m_cutterPoly.Segments.Count > 0 )
				{
					if(!ID.IsNull)
					{
						GetCuttingStartEnd( out pt_st, out pt_en );
					}
				}
				rLen = pt_st.DistanceTo( pt_en );
			}

			// A zero length falls back to m_geomLen. For a column with no stored length, that
			// value is first taken from the absolute level difference and kept.
			if(KmUtil.Equ(rLen, 0))
			{
				if ( KmUtil.Equ( m_geomLen, 0 ) && IsColumn )
				{
					//for column allow to use layout length
					KmObject kmObj = KmObj;
					if ( kmObj != null )
						m_geomLen = Math.Abs( kmObj.GetEndLevel() - kmObj.GetStartLevel() );
				}
				rLen = m_geomLen;
			}
			return rLen;
		}
		/// <summary>
		///  Update length of this object after changing contour or cutting profile
		/// </summary>
		public double UpdateStdItemsLength_ForGraphics()
		{
			// сначала обновляем профиль, всегда
			double rLen = GetLengthOfThisInstance();
			if(m_stdItem != null)
				m_stdItem.Length = rLen;
			return rLen;
		}

		/// <summary>
		/// Обновляет длину профиля на основании типа задания длины
		/// </summary>
		public void UpdateStdItemsLength_ForDimType(bool bForce)
		{
			//обновлем стандартный элемент (нужно для расчетов)
			UpdateStdItemsLength_ForGraphics();
			// After the standard item is refreshed, objects without an ID stop here. The rest
			// updates the column end level to start level + length, and stores the length for sync
			// when the metaobject syncs it. The template update is skipped while a project
			// property sync is running.
			if ( ID.IsNull )
				return;
			double rLen = GetLengthOfThisInstance();
			// решаем, нужно ли писать вычисленную длину в профиль
			KmMetaObject metaObject = MetaObject;
			if(bForce || metaObject != null && metaObject.IdActualObjInstLengthIsSetFrom == ID)
			{
				if(m_stdItem != null)
					m_stdItem.Length = rLen;
			}
			KmObject kmObj = KmObj;
			if ( IsColumn && kmObj != null )
				kmObj.SetEndLevel( kmObj.GetStartLevel() + rLen );

			if ( metaObject != null && metaObject.SyncLength )
			{
				SetLengthForSyncMO( rLen );
				if ( !KmProjAdapter.IsSyncPropsNow )
					metaObject.UpdateByTemplate( this, true );
			}
		}
#endregion
#endregion

		#region I2dDrawSupport implementation
		public McDbEntity GetDbEntity()
		{
			return DbEntity;
		}
		public List<EntityGeometry> GetEditGeoms()
		{
			List<EntityGeometry> geoms = new List<EntityGeometry>();
			if( !ID.IsNull )
				return geoms;
			// Objects that have an ID return an empty list; only objects without an ID return
			// exploded entity geometry.
			return DbEntity.Explode();
		}
		#endregion

		#region IKmObjParam interface
		/// <summary>
		/// Возвращает КМ-объект (kmobj etc)
		/// </summary>
		public IKmGenericObj KmO
		{
			get
			{
				return KmObj;
			}
		}
		#endregion
		/// <summary>
		/// Возвращает объект КМ Данные по объекту
		/// </summary>
		public KmObject KmObj
		{
			get
			{
				try
				{
					// The KmObject wraps the node two levels above the entity's project node. Any
					// exception on the way gives null.
					McObjNode node = DbEntity.ProjectNode;
					if(node == null)
						return null;
					//node - objInstNode, objNode. 
					//Нужен объект
					return new KmObject( node.Parent.Parent );
				}
				catch { }
				return null;
			}
		}

		/// <summary>
		/// "размеры резки" для графического представления
		/// </summary>
		public bool IsShowCutGrips
		{
			get
			{
				KmObject kmObj = KmObj;
				if ( kmObj == null )
					return false;
				return kmObj.IsShowCutGrips;
			}
			set
			{
				KmObject kmObj = KmObj;
				if ( kmObj == null ) return;
				TryModify( false );
				kmObj.IsShowCutGrips = value;
				if(Is3d)
				{
					//в 3d установка ограничений на отображнее на объект резки, а точнее - на его grip-ы
					List<McObjectId> removableCuttings = new List<McObjectId>();
					for(int i = 0; i < CuttingService.Cuttings.Count; i++)
					{
						Km3dCuttingByPlane plCut = CuttingService.Cuttings[i] as Km3dCuttingByPlane;
						if(plCut != null)
						{
							if(!value && plCut.IsEmpty)
								removableCuttings.Add(plCut.ID);
							else
								plCut.ShowGrips = value;
						}
					}
					foreach( McObjectId id in removableCuttings)
					{
						CuttingService.RemoveCuttingTool(id);
					}
				}
			}
		}

		/// <summary>
		/// Возвращает 1, если для профиля задана фиксированная длина, 
		/// отрицательное значение, если задан либо стандартный элемент, либо диапазон длин
		/// </summary>
		public int IsLengthOverriden
		{
			get
			{
				// Returns 0 with no metaobject, 1 for an overridden length, and -1 otherwise.
				// IsOnSchematicView uses the same three-value scheme for the host view.
				KmMetaObject mo = MetaObject;
				if ( mo == null )
					return 0;
				if ( mo.IsLengthOverriden )
					return 1;
				else
					return -1;
			}
		}
		
		public int IsOnSchematicView
		{ 
			get
			{
				KmViewInstance hv = HostViewInst;
				if ( hv == null )
					return 0;
				if ( hv.IsSchematic )
					return 1;
				else
					return -1;
			}

		}

		/// <summary>
		/// Shows if this object is column
		/// </summary>
		public bool IsColumn
		{
			get
			{
				return m_bIsColumn;
			}
			set
			{
				if(value == m_bIsColumn)
					return;
				// The flag changes only when TryModify(false) succeeds.
				if(TryModify(false))
				{
					m_bIsColumn = value;
				}
			}
		}
		public string LocalisedObjTypeName
		{
			get
			{
				KmProject KmP = KmProj;
				if(KmP == null)
					return "";
				return KmP.GetLocalizedObjectTypeByObjTypeID(ObjTypeID, false);
			}
		}
		/// <summary>
		/// Этот метод возвращает просто строку с синонимом вида.
		/// </summary>
		public string ObjTypeID
		{
			get
			{
				try
				{
					// The cached type ID is refreshed from the KmObject when one exists and
					// returned as is otherwise; any exception gives "".
					KmObject KmO = KmObj;
					if(KmO == null)
						return m_StrObjTypeID;
					m_StrObjTypeID = KmO.ObjType;
					return m_StrObjTypeID;
				}
				catch { }
				return "";
			}
		}

		/// <summary>
		/// Устанавливает новый локализованный тип объекта
		/// </summary>
		/// <param name="newLocalizedType">Новый синоним</param>
		/// <param name="bNotifyKmObj">Обязательно True, за исключением кода в KmObjVescover</param>
		public bool SetObjType( string newLocalizedType, bool bNotifyKmObj )
		{
			//действие по установке типа источника приходит из КМ-данных. 
			//тогда нужно и проект известить, чтобы было все консистентно
			if(bNotifyKmObj)
			{
				KmObject kmo = KmObj;
				if(kmo == null)
					return false;
				m_StrObjTypeID = "";
				//обновить данные, а значение в объекте параметрике - сформировать из KmO. 
				if(kmo.SetObjType(newLocalizedType, true))
				{
					SetLayerName();
					return true;
				}
				return false;
			}
			//сюда попадаем через событие изменения views (обработчик - в файле KmProjectNotifyVCObserver)

			// только обновить вид в параметрике
			KmProject kmp = KmProj;
			if(kmp == null) return false;
			if(!kmp.HasObjectTypeByLocalizedName( newLocalizedType ))
				return false;
			if(LocalisedObjTypeName == newLocalizedType) 
				return true;
			//не вызываем метод Modify - он запустит в работу механизм обновления контуров параметрики
			TryModify( false );
			// выставлем значение переменной состояния m_StrObjTypeID, иначе оно скинется в пустую строку
			m_StrObjTypeID = kmp.GetSubTypeIDByLocalisedObjNameType( newLocalizedType );
			SetLayerName();
			ResetInfoNameCached();
			return true;
		}

		public void ResetInfoNameCached()
		{
			m_sInfoName_cached = string.Empty;
		}

		public KmObject.KmCompositeSectionType SectionType
		{
			get { return m_sectionType; }
		}
		private void SetLengthForSyncMO(double dLength)
		{
			// Lengths at or below zero within tolerance are not stored for sync.
			if ( Pelvira.Util.FLE( dLength, 0, KmUtil.dTol ) )
				return;
			KmMetaObject metaObject = MetaObject;
			if ( metaObject != null && metaObject.SyncLength  )
				metaObject.LengthForSync = dLength;
		}
		/// <summary>
		/// Sync length for this instance from project MO and twin instances
		/// </summary>
		public void SyncLength()
		{
			KmMetaObject metaObject = MetaObject;
			if ( metaObject == null || !metaObject.SyncLength )
				return;
			// A positive synced length is applied through the "prtGeomLength" property, and 3D
			// objects then also sync their bending.
			double dLen = metaObject.LengthForSync;
			object nullObject = null;
			if ( Pelvira.Util.FGT( dLen, 0, KmUtil.dTol ) )
				_SetPropertyValue( "prtGeomLength", dLen, ref nullObject );
			if ( Is3d )
				SyncBending();
		}
	}
}
