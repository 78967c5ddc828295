using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.CustomObjectBase;
using Pelvira.Runtime;
using Pelvira;
using Pelvira.Mc3D;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Renlelia.Properties;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Constants;
using System.Drawing;
using Pelvira.Services;
using static Pelvira.Mc3D.Service;

namespace Renlelia
{
	[CustomEntity("{B1667CD2-2245-44F2-A9F5-A861417A0285}", "2dBreak", "Renlelia.Properties.Resources.resources/Break2d")]
	public class Break2d : McCustomBase, IMcStreamSerializable, IMcDynamicProperties, Pelvira.Mc3D.IDrawingViewBreak
	{
		/// <summary>
		/// The results that the break returns, by the names it gives them: the core's results
		/// have no kinds of their own for a stream that cannot be read, which are failures.
		/// </summary>
		private static class hresults
		{
			internal const hresult s_OK = hresult.s_Ok;
			internal const hresult s_False = hresult.s_False;
			internal const hresult e_Fail = hresult.e_Fail;
			internal const hresult e_InvalidArg = hresult.e_InvalidArg;
			internal const hresult e_FileBadFormat = hresult.e_Fail;
			internal const hresult e_FileUnknownVersion = hresult.e_Fail;
			internal const hresult e_FileReadFailed = hresult.e_Fail;
		}

		/// <summary>The points where the curves of two geometries cross (the core's IntersectBy fills a list passed by reference).</summary>
		private static bool IntersectBy(EntityGeometry geometry, EntityGeometry other, out List<Point3d> points)
		{
			points = null;
			bool crossed = geometry.IntersectBy(other, ref points, Tol3d);
			if (points == null)
				points = new List<Point3d>();
			return crossed;
		}

		/// <summary>Sets every element of an array to one value (Array.Fill, which net48 lacks).</summary>
		private static void Fill<T>(T[] array, T value)
		{
			for (int i = 0; i < array.Length; i++)
				array[i] = value;
		}

		public enum BreakTypes
		{
			/// <summary>Тип разрыва - прямой.</summary>
			Linear,

			/// <summary>Тип разрыва - кривой.</summary>
			Curved
		}

		/// <summary>Ссылка на видовой экран в котором находится разрыв.</summary>
		private McObjectId m_drawingViewId = McObjectId.Null;

		/// <summary>Точки, которыми задается разрыв линий видового экрана.</summary>
		private Point3d[] m_pointsBreakCurves = new Point3d[4];

		/// <summary>Массив точек, по которым находим пересечения с видом, и по ним будем создавать линии разрыва.</summary>
		private Point3d[] m_cuttingPoints = new Point3d[4];

		/// <summary>Линии для обрезания внутренностей вида.</summary>
		private EntityGeometry[] m_geomCurves = new EntityGeometry[2];

		/// <summary>Вектор пер.</summary>
		private Vector3d m_vectMidPntForLinearType = Vector3d.Identity;

		/// <summary>Процент смещения перелома для прямого разрыва.</summary>
		private double m_percentMidPntForLinearType;

		/// <summary>Вектор смещения перемычки.</summary>
		private Vector3d m_vectSkew = Vector3d.Identity;

		/// <summary>Свойство разрыва - тип разрыва (curved/linear).</summary>
		private BreakTypes m_breakType;

		/// <summary>Свойство разрыва - расстояние между линиями разрыва.</summary>
		private double m_gapBetweenLines;

		private List<EntityGeometry> m_originalViewGeometry = new List<EntityGeometry>();

		#region Свойства разрыва
		/// <summary>Имя свойства "Тип разрыва"</summary>
		public const string m_prBreakType = "breakType";

		/// <summary>Имя свойства "Отступ между линиями разрыва"</summary>
		public const string m_prBreakGap = "gapBetweenLine";

		public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
		{
			List<McDynamicProperty> properties = new List<McDynamicProperty>();

			properties.Add(GetProperty(m_prBreakType));
			properties.Add(GetProperty(m_prBreakGap));

			exclusive = true;

			return properties;
		}

		public McDynamicProperty GetProperty(string name)
		{
			McDProperty prop = null;
			switch (name)
			{
				case m_prBreakType:
					
					List<string> breakTypeValues = new List<string>() { Resources.Linear, Resources.Curved };

					prop = new McDProperty(
						this,
						Resources.breakProperty,
						name,
						Resources.BreakType,
						breakTypeValues[(int)BreakType]);
					break;
				case m_prBreakGap:
					prop = new McDProperty(
						this,
						Resources.breakProperty,
						name,
						Resources.GapBetweenLine,
						GapBetweenLines);
					break;
			}
			return prop;
		}

		/// <summary>Тип разрыва.</summary>
		public BreakTypes BreakType
		{
			get { return m_breakType; }
			set
			{
				if (m_breakType != value)
				{
					TryModify(2);
					m_breakType = value;
				}
			}
		}

		/// <summary>Индекс типа разрыва (для свойства разрыва).</summary>
		public int BreakTypeIndex
		{
			get { return (int)m_breakType; }
			set
			{
				// Values other than 0 and 1 are ignored because the enum has only two members.
				if ((value == 0 || value == 1) && value != (int)m_breakType)
				{
					TryModify(2);
					m_breakType = (BreakTypes)value;
				}
			}
		}

		/// <summary>Расстояние между линиями разрыва (для свойства разрыва).</summary>
		public double GapBetweenLines
		{
			get
			{
				return m_gapBetweenLines;
			}
			set
			{
				setGapBetweenLines(value);
			}
		}

		#region COOKBOOK 

		/// <summary>Вектор смещения перемычки (читает и задает).</summary>
		public Vector3d VectSkew
		{
			get { return m_vectSkew; }
			set
			{
				if (m_vectSkew != value)
				{
					TryModify(2);
					m_vectSkew = value;
				}
			}
		}
		#endregion COOKBOOK 

		/// <summary>Задаем точки, по которым рассчитаем пересечения с видовым экраном (для задания точек, через ОС).</summary>
		public ICollection<Point3d> SetPoints
		{
			set
			{
				// Exactly four points are needed because all later code indexes the pairs 0–1 and
				// 2–3.
				if (value == null || value.ToArray().Length != 4 || TargetDrawingView == null)
					return;
				TryModify(2);
				Plane3d plnView = TargetDrawingView?.ViewPlane;
				Matrix3d viewTfm = GetViewTfm();
				Point3d[] pnts = value.ToArray();
				for (int i = 0; i < pnts.Length; i++)
				{
					// The points are projected onto the view plane first and then moved into view
					// coordinates. All stored points are in view coordinates.
					m_cuttingPoints[i] = pnts[i].Project(plnView, plnView.Normal);
					m_cuttingPoints[i] = m_cuttingPoints[i].TransformBy(viewTfm.Inverse());
				}	
			}
		}

		/// <summary>Задаем расстояние between lines, с учетом длины линий разрыва.</summary>
		public bool setGapBetweenLines(double newGap)
		{
			if (!Util.FEQ(m_gapBetweenLines, newGap, Tol3d.EqualPoint))
			{
				//Расстояние между линиями разрыва (вычисленное)
				double distBetweenBreakLines = GetDistBetweenBreakLines();
				bool isLess = Util.FLE(newGap, distBetweenBreakLines, Tol3d.EqualPoint);
				// The gap must be positive and no larger than the measured distance between the
				// lines; otherwise the setter does nothing.
				if (newGap > 0 & isLess)
				{
					TryModify(2);
					m_gapBetweenLines = newGap;
					return true;
				}
			}
			return false;
		}

		/// <summary>Возвращает реальное расстояние между линиями разрыва.</summary>
		public double GetDistBetweenBreakLines()
		{
			double dist = 0;
			if (TargetDrawingViewId.IsNull)
				return dist;
			Vector3d vect = m_cuttingPoints[0] - m_cuttingPoints[1];
			Line3d ln0 = new Line3d(m_cuttingPoints[0], vect);
			// This plane passes through point 2 and is perpendicular to the break axis. Its hit
			// with line 0 gives the perpendicular distance between the two lines.
			Plane3d plane3D = new Plane3d(m_cuttingPoints[2], vect.GetPerpendicularVector(), Vector3d.ZAxis);
			Point3d pnt = new Point3d();
			if (plane3D.IntersectWith(ln0, out pnt, Tol3d))
				dist = pnt.DistanceTo(m_cuttingPoints[2]);
			return dist;
		}

		/// <summary>Возвращает матрицу сдвига, если линии разрыва закрывают друг друга.</summary>
		public bool GetMatrixShiftGeometry(out Matrix3d matrixShift)
		{
			matrixShift = Matrix3d.Identity;
			// A zero gap means nothing is shifted and the identity matrix is returned. Callers
			// test the bool instead of the matrix.
			if (m_gapBetweenLines == 0)	
				return false;
			//Cпособ первый: берем матрицу сдвига линий разрыва, относительно координат точек, переданных в ОС
			Vector3d vect = m_cuttingPoints[0] - m_cuttingPoints[1];
			Vector3d vectPerp = GetPerpVectOnViewPln(vect);
			double dist = GetDistBetweenBreakLines();
			// A skew still at Vector3d.Identity means "not set"; the perpendicular to the break
			// axis is stored as the default and kept from then on.
			if (m_vectSkew == Vector3d.Identity)
				m_vectSkew = vectPerp;
			// The stored gap is clamped to the real distance between the lines, so h never becomes
			// negative.
			if (Util.FGT(m_gapBetweenLines, dist, Tol3d.EqualPoint))
				m_gapBetweenLines = dist;
			// h is how much space must be removed between the break lines so that only
			// m_gapBetweenLines is left.
			double h = dist - m_gapBetweenLines;
			
			Line3d lnForIntersect = new Line3d(m_cuttingPoints[2] - vectPerp.Normal * h, vect);
			
			//Для поиска необходимой точки пересечения 
			Point3d interPnt = (m_cuttingPoints[3] + m_cuttingPoints[2].GetAsVector()) * 0.5;

			Point3d pntIntersectWithBreakLine = new Point3d();
			_ = new Line3d(interPnt, m_vectSkew).IntersectWith(lnForIntersect, out pntIntersectWithBreakLine, Tol3d);
			//Рассчитываем матрицу сдвига
			Vector3d vectMove = (pntIntersectWithBreakLine - interPnt) / 2;
			matrixShift = Matrix3d.Displacement(vectMove);

			return true;
		}
		#endregion

		public Break2d()
		{
			onCreate(0);
		}


		public Break2d(CreateObjectFlags flags)
		{
			onCreate(flags);
		}

		/// <summary>Вызывается при изменении трансформации (перемещение, вращение объекта и т.п.)</summary>
		public override void OnTransform(Matrix3d tfm)
		{
		}

		/// <summary>Метод, реализующий трансформацию относительно точек, полученных, со стороны.</summary>
		public void TransformCuttingPoints(Matrix3d tfm)
		{
			if (m_cuttingPoints != null && !m_cuttingPoints.All(pnt => pnt.IsUnknown))
			{
				TryModify(2);
				for (int i = 0; i < m_cuttingPoints.Length; i++)  
					m_cuttingPoints[i] = m_cuttingPoints[i].TransformBy(tfm);
			}
		}

		private void onCreate(CreateObjectFlags flags)
		{
			m_breakType = BreakTypes.Curved;
			GapBetweenLines = 0;
		}
		public void TryModify(uint changesMask, bool CallIsFromReactor)
		{
			// Reactor calls do not mark the view modified, so view and break do not keep
			// re-triggering each other.
			if(!CallIsFromReactor) TargetDrawingView?.TryModify();
			base.TryModify(changesMask);
			if (m_originalViewGeometry != null)
				//Очищаем закэшированную геометрию, т.к. до обновления объекта, нам нужна геометрия после состоявшихся разрывов
				m_originalViewGeometry.Clear();
		}
		public override void TryModify(uint changesMask)
		{
			TryModify(changesMask, false);
		}

		public override void OnPersistentReactor(McDbObject entFrom, bool erased)
		{
			//Удаляем линии разрыва, если удален вид
			if (entFrom.ID == m_drawingViewId && erased)
				this.DbEntity.Erase();
		}

		//Подтверждение корректного расчета (метод MakeValid)
		public override hresult OnUpdate()
		{
			if (m_drawingViewId.IsNull)
				return hresults.e_Fail;
			// Both slots start out holding the same empty geometry instance. CreateLinearBreak or
			// CreateCurvedBreak then replaces a slot only when its break line exists, so a slot
			// that is not replaced stays empty (AsCurve() is null) and other code reads it as "no
			// line on this side".
			Fill(m_geomCurves, new EntityGeometry());
			//Если объект первый раз вставлен в чертеж, то зануляем, чтобы точки в Jig-е перемещались корректно
			if (!ID.IsNull) 
				Fill(m_pointsBreakCurves, Point3d.Unknown);
			if (m_cuttingPoints == null || m_cuttingPoints.All(pnt => pnt.IsUnknown))
				return hresults.e_Fail;
			m_originalViewGeometry = TargetDrawingView?.GetViewGeometry(false, 0);
			if (m_originalViewGeometry == null || m_originalViewGeometry.Count == 0)
				return hresults.e_Fail;

			//Копируем точки, по которым будем находить пересечения
			Point3d[] cuttingPointsForIntersect = new Point3d[4];
			Array.Copy(m_cuttingPoints, cuttingPointsForIntersect, m_cuttingPoints.Length);
			bool isNotTangerent = FindCuttingPoints(cuttingPointsForIntersect);

			//Точки для создания линий разрыва
			Point3d[] pointsForCurves = new Point3d[4];
			Fill(pointsForCurves, Point3d.Unknown);
			
			if (isNotTangerent)
			{
				//Записываем координаты экстремумов линий разрыва в массив
				Array.Copy(cuttingPointsForIntersect, m_cuttingPoints, m_cuttingPoints.Length);  
				Point3d[] pntsFirstBreakLine = FindPointsForBreakLines(m_cuttingPoints[0], m_cuttingPoints[1], null);
				Point3d[] pntsSecondBreakLine = FindPointsForBreakLines(m_cuttingPoints[3], m_cuttingPoints[2], null);
				pointsForCurves = pntsFirstBreakLine.Concat(Enumerable.Reverse(pntsSecondBreakLine)).ToArray();
			}

			bool breakLinesNotIntersectView = true;
			//Если линии разрыва не пересекаются с видом, то разрываем весь вид
			if (pointsForCurves.All(pnt => pnt.IsUnknown))
			{
				Array.Copy(m_cuttingPoints, pointsForCurves, m_cuttingPoints.Length);
				breakLinesNotIntersectView = false;
			}
			if (!ID.IsNull)
				Array.Copy(pointsForCurves, m_pointsBreakCurves, m_cuttingPoints.Length);

			//Создаем линии разрыва
			if (m_breakType == Break2d.BreakTypes.Linear)
				CreateLinearBreak(pointsForCurves);
			else
				CreateCurvedBreak(pointsForCurves, breakLinesNotIntersectView);

			//Проверяем объект разрыва на пересечение с другими разрывами
			if (!ID.IsNull)
			{
				// An invalid break is drawn red and the update fails. Grip edits use that failure
				// to roll back.
				if (!isNotTangerent || HasIntersectionsWithOtherBreaks() || HasIntersectionsWithLocalCuts())
				{
					for (int i = 0; i < m_geomCurves.Length; i++)
						m_geomCurves[i].Color = Color.Red;				
					return hresults.e_Fail;
				}
			}
			Color clr = McDbEntity.ByLineType;
			for (int i = 0; i < m_geomCurves.Length; i++)
			{
				m_geomCurves[i].Color = clr;
			}

			return hresults.s_OK;
		}

		public override void OnDraw(GeometryBuilder dc)
		{
			// очищаем исходные динамические параметры
			dc.Clear();
			if (m_drawingViewId.IsNull)
				return;

			//Подгоняем геометрию на вид
			Matrix3d viewTfm = GetViewTfm();
			foreach (var item in GetShiftedBreakLines().ToArray())
			{
				if (item == null || item.AsCurve() == null)
					continue;

				EntityGeometry g = new EntityGeometry(item);
				dc.Color = g.Color;
				g.TransformBy(viewTfm);
                dc.DrawGeometry(g);
            }
		}

		public override void OnErase()
		{
			TargetDrawingView?.Detach2dBreak(ID);
		}

		public override List<McObjectId> GetDependsOn(bool AutoReplaceSubentIdByParentId)
		{
			List<McObjectId> mcObjectIds = new List<McObjectId>();
			if (!m_drawingViewId.IsNull)
				mcObjectIds.Add(m_drawingViewId);

			return mcObjectIds;
		}

		/// <summary>Метод по созданию объекта разрыва с помощью механизма.</summary>
		public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
		{
			using (McUndoPoint point = new McUndoPoint())
			{
				//Копируем действия в контексте, для возможности отмена последующего действия
				point.Start();
				try
				{
					//Добавляем разрыв в чертеж
					DbEntity.AddToCurrentDocument();

					//Выделяем видовый экран
					McObjectId[] dvIds = McObjectManager.SelectObjects(Properties.Resources.selectView, false, DrawingView.TypeID);

					//Если не выбрали видовый экран
					if (dvIds.Length != 1)
					{
						DbEntity.Erase();  //Удаляем разрыв
						return hresults.s_False;  //вернули отмену 
					}
					TargetDrawingViewId = dvIds[0];

					if(TargetDrawingView!= null)
					{
						Matrix3d viewTfm = GetViewTfm();
						Plane3d plnView = TargetDrawingView?.ViewPlane;
						Point3d[] cuttingPoints = new Point3d[4];
						Fill(cuttingPoints, Point3d.Unknown);

						InputJig jig = new InputJig();
						jig.ExcludeObject(DbEntity.ID);
						Point3d firstPnt = Point3d.Unknown;
						//Запроспивает начальную точку построения линии разрыва
                        hresult result = hresults.e_Fail;
                        while (result.IsFailure())
						{
							jig.MouseMove = (x, y) =>
							{
								firstPnt = (y.Point).Project(plnView, plnView.Normal);
								cuttingPoints[0] = (y.Point).Project(plnView, plnView.Normal).TransformBy(viewTfm.Inverse());
							};
							result = ResultInputJig(jig, Properties.Resources.selFirstPnt, Point3d.Unknown);
						}
						if (result != hresults.s_False)
						{
							//Запрашиваем вторую точку для построения линии разрыва 
							result = hresults.e_Fail;
							while (result.IsFailure())
							{
								jig.MouseMove = (x, y) =>
								{
									TryModify(2);
									cuttingPoints[1] = (y.Point).Project(plnView, plnView.Normal).TransformBy(viewTfm.Inverse());
									//Делаем так, чтобы массив трансформировался только внутри метода CreateCurvedBreak и здесь, где точки ввода записываются в массив объекта
									Array.Copy(cuttingPoints, m_cuttingPoints, cuttingPoints.Length);
									TransformPntArr(m_cuttingPoints);
									// Matching points would give a zero axis, so the second point
									// is pushed one unit down.
									if (m_cuttingPoints[0].IsEqualTo(m_cuttingPoints[1], Tol3d))
										m_cuttingPoints[1] -= Vector3d.YAxis;
									// Placeholder second pair one unit along X, so a preview can
									// be drawn before the third point is picked.
									m_cuttingPoints[2] = m_cuttingPoints[1] + Vector3d.XAxis;
									m_cuttingPoints[3] = m_cuttingPoints[0] + Vector3d.XAxis;
									DbEntity.Update();
								};

								result = ResultInputJig(jig, Properties.Resources.selSecPnt, firstPnt);
								if (result.IsSuccess())
									break;
							}
							if (result != hresults.s_False)
							{
								//Запрашиваем третью точку для задания направления, выступающей утолщенной части линий разрыва
								result = hresults.e_Fail;
								while (result.IsFailure())
								{
									jig.MouseMove = (x, y) =>
									{
										TryModify(2);
										cuttingPoints[2] = (y.Point).Project(plnView, plnView.Normal).TransformBy(viewTfm.Inverse());

										// Same guard as above: a zero-length pair would leave the
										// direction undefined.
										if (cuttingPoints[1].IsEqualTo(cuttingPoints[2], Tol3d))
											cuttingPoints[2] = cuttingPoints[1] + Vector3d.XAxis;
										Array.Copy(cuttingPoints, m_cuttingPoints, cuttingPoints.Length);
										TransformPntArr(m_cuttingPoints);
										//Обновляем объект, чтобы динамичность ввода точек корректно работала
										DbEntity.Update();
									};
									result = ResultInputJig(jig, Properties.Resources.selGapPnt, Point3d.Unknown);
									if (result.IsSuccess())
										break;
								}
								if (result != hresults.s_False)
								{
									double distBetweenBreakLines = GetDistBetweenBreakLines();
									double defGap = McParamManager.GetDoubleParam(8011);
									// The default gap (parameter 8011) is used only if it fits
									// between the lines; otherwise the whole distance is used.
									if (Util.FGE(distBetweenBreakLines, defGap, Tol3d.EqualPoint))
										GapBetweenLines = defGap;
									else
										GapBetweenLines = distBetweenBreakLines;

									//Завершаем копирование действий в конексте
									point.Stop();
									return hresults.s_OK;
								}
							}
						}
					}
				}
				catch
				{
				}
				//Удаляем разрыв из чертежа
				DbEntity.Erase();
				//Отменяем добавление в контекст
				point.Undo();
				return hresults.s_False;
            }
		}

        #region Методы для работы точками
        /// <summary>Трансформирует точки для работы с вправо, влево относительно первоначального положения.</summary>
        /// <param name="inverseMatrix">Обратная трансформация</param>
        private void TransformPntArr(Point3d[] cutPntCopy, bool inverseMatrix = false)
		{
			//Матрица для сдвига точек (cutPntCopy) зависит от способа расчета параметров во время ввода разрыва
			List<McObjectId> breakLines = TargetDrawingView.Attached2dBreaks.ToList();
			int indexBreak = 0;
			for (; indexBreak < breakLines.Count; indexBreak++)
			{
				//Первый попавшийся разрыв, но где id объекта будет равен null, при обновлении объекта, будем рассчитывать guard-point
				if (breakLines[indexBreak] == ID)
					break;
			}
			//Если мы редактируем уже созданный разрыв
			//Нам нужно, чтобы в cutPntCopy вставали точки, которые бы указали в каких вообще координатах нужно вставить разрыв
			Matrix3d mShiftOfBreak;
			bool haveShiftMatrix = GetMShiftOfOtherBreaks(indexBreak, out mShiftOfBreak);
			if (haveShiftMatrix)
			{
				if (inverseMatrix)
					mShiftOfBreak = mShiftOfBreak.Inverse();
				for (int i = 0; i < cutPntCopy.Length; i++)
					cutPntCopy[i] = cutPntCopy[i].TransformBy(mShiftOfBreak);
			}
		}

		/// <summary>Предлагает варианты ввода для задания линий разрыва вида.</summary>
		private hresult ResultInputJig(InputJig jig, string strFromRes, Point3d basePt)
		{
			//Формируем кодовые слова для вызова вариетивной опции
			string strForComand = $"; 1/{Properties.Resources.Linear}/ Linear; 2/{Properties.Resources.Curved}/ Curved";
			int[] indexes = new int[2] { 1, 2 };
			if (m_breakType == BreakTypes.Linear)
				Array.Reverse(indexes);
			//Устанавливаем команды
			jig.SetCommands($"2;{indexes[0]};{indexes[1]}{strForComand}");

			InputResult result;
			if (basePt.IsUnknown)
				result = jig.GetPoint(strFromRes);
			else
				result = jig.GetPoint(strFromRes, basePt);

			CommandEventArgs command = jig.GetCommand();
			if (result.Result == InputResult.ResultCode.Command)
			{
				// Command IDs 1 and 2 map to Linear and Curved. The e_Fail return makes the caller
				// ask for the same point again.
				m_breakType = (BreakTypes)(command.CommandID - 1);
				//Устанавливаем команды
				Array.Reverse(indexes);
				jig.SetCommands($"2;{indexes[0]};{indexes[1]}{strForComand}");
				return hresults.e_Fail;
			}	

			//Если ввод первой точки, то дальше не идем
			if (strFromRes == Properties.Resources.selFirstPnt)
				return hresults.s_OK;

			//Если есть пересечение с видами
			if (HasIntersectionsWithOtherBreaks() || HasIntersectionsWithLocalCuts())
			{
				//Контекстное уведомление
				McContext.ShowNotification(Properties.Resources.breakIntersect);
				// s_False makes the placement loop cancel and erase the break.
				return hresults.s_False;
			}

			bool viewIntersected = false;
			//Контур вида
			Polyline3d polyline3D = getViewBoundContour();
			//Находим пересечения с видом
			List<Point3d> intersectPnts = null;
			for (int i = 0; i < m_cuttingPoints.Length; i += 2)
			{
				Line3d ln = new Line3d(m_cuttingPoints[i], m_cuttingPoints[i] - m_cuttingPoints[i + 1]);
				if (polyline3D.IntersectWith(ln, out intersectPnts, Tol3d))
					viewIntersected = true;
			}
				
			// A point is accepted only when at least one break line crosses the view outline.
			if (!viewIntersected || result.Result != InputResult.ResultCode.Normal)
				return hresults.s_False;

			return hresults.s_OK;
		}

        /// <summary>Проверяет, наезжает ли разрыв на другие разрывы.</summary>
        public bool HasIntersectionsWithOtherBreaks()
		{
			List<McObjectId> m_allBreakLines = TargetDrawingView?.Attached2dBreaks.ToList();
			//Удаляем текущий разрыв из списка проверяемых разрывов
			m_allBreakLines.Remove(ID);
			EntityGeometry[] shiftedBreakLines = GetShiftedBreakLines().ToArray();

			Plane3d plnView = TargetDrawingView?.ViewPlane;

			foreach (var currentBreak in m_allBreakLines)
			{
				Break2d curBreak = currentBreak.GetObjectOfType<Break2d>();
				EntityGeometry[] curShiftedBreakLines = curBreak.GetShiftedBreakLines().ToArray();
				Vector3d vectBrLines = curBreak.m_cuttingPoints[0] - curBreak.m_cuttingPoints[1];
				bool[] fromTheLeftSide = new bool[2];
				//Проверяем предлагаемый объект разрыва на пересечение с уже созданными линиями разрыва
				for (int currentGeomIndex = 0; currentGeomIndex < shiftedBreakLines.Length; currentGeomIndex++)
				{
					//Проверка длины линии, если объекта нет, то создаем линию
					EntityGeometry geomToCheckLength = shiftedBreakLines[currentGeomIndex].AsCurve() != null ? shiftedBreakLines[currentGeomIndex] : new EntityGeometry(new LineSeg3d(m_cuttingPoints[currentGeomIndex * 2], m_cuttingPoints[currentGeomIndex * 2 + 1]));
					bool[] sidesOfCheckedLines = new bool[2];
					for (int checkGeomIndex = 0; checkGeomIndex < curShiftedBreakLines.Length; checkGeomIndex++)
					{
						//Если линия разрыва подверглась изменению
						EntityGeometry checkedGeom = curShiftedBreakLines[checkGeomIndex].AsCurve() != null ? curShiftedBreakLines[checkGeomIndex] : new EntityGeometry(new LineSeg3d(curBreak.m_cuttingPoints[checkGeomIndex * 2], curBreak.m_cuttingPoints[checkGeomIndex * 2 + 1]));
						if (IntersectionFound(checkedGeom, geomToCheckLength, vectBrLines, out sidesOfCheckedLines[checkGeomIndex]))
							return true;
					}
					//Линии лежат по разные стороны
					if (sidesOfCheckedLines[0] != sidesOfCheckedLines[1])
						return true;
					fromTheLeftSide[currentGeomIndex] = sidesOfCheckedLines[0];
				}
				//Линии разрыва лежат по разные стороны от другого разрыва
				if (fromTheLeftSide[0] != fromTheLeftSide[1])
					return true;
			}

			return false;
		}

		/// <summary>Проверяет, наезжает ли разрыв на локальный разрез.</summary>
		private bool HasIntersectionsWithLocalCuts()
		{
			//Проверка на пересечение с локальными разрезами
			McObjectId[] localCutsId = TargetDrawingView.AttachedLocalCuts;
			Plane3d plnView = TargetDrawingView?.ViewPlane;
			Matrix3d viewTfm = GetViewTfm();
			Vector3d vectBrLines = m_cuttingPoints[0] - m_cuttingPoints[1];
			for (int i = 0; i < localCutsId.Length; i++)
			{
				bool[] fromTheLeftSide = new bool[2];
				List<EntityGeometry> localCutGeom = localCutsId[i].GetObjectOfType<PlanarSketch>().GetGeometry(false);
				EntityGeometry geomForCheck = null;   //БЕЗ Clone
				for (int j = 0; j < localCutGeom.Count; j++)
				{
					if (localCutGeom[j] != null && localCutGeom[j].AsCurve() != null && localCutGeom[j].AsCurve().IsClosed())
					{
						geomForCheck = new EntityGeometry(localCutGeom[j]);
						break;
					}
				}
				if (geomForCheck == null)
					continue;
				geomForCheck.TransformBy(viewTfm.Inverse());//БЕЗ Clone
				//Проверяем предлагаемый объект разрыва на пересечение с линией локального разреза
				for (int j = 0; j < m_geomCurves.Length; j++)
				{
					EntityGeometry geomToCheckLength = m_geomCurves[j].AsCurve() != null? m_geomCurves[j]: new EntityGeometry(new LineSeg3d(m_cuttingPoints[j * 2], m_cuttingPoints[j * 2 + 1]));

					if (IntersectionFound(geomForCheck, geomToCheckLength, vectBrLines, out fromTheLeftSide[j]))
						return true;
				}
				//Линии лежат по разные стороны
				if (fromTheLeftSide[0] != fromTheLeftSide[1])
					return true;
			}

			return false;
		}

		/// <summary>Проверяем геометрию на пересечение с линией разрыва.</summary>
		/// <param name="FromTheLeftSide">Определяет, с какой строны лежит линия разрыва, относительно края вида</param>
		private bool IntersectionFound(EntityGeometry geomForCheck, EntityGeometry breakLine, Vector3d vectBrLines, out bool FromTheLeftSide)
		{
			//Рассчитываем плоскость для определения стороны
			Plane3d plnView = TargetDrawingView?.ViewPlane;
			FromTheLeftSide = false;
			List<Point3d> intersectPnts;
			//Если есть пересечения геометрии с линией разрыва, то интересность выполнена
			if (IntersectBy(geomForCheck, breakLine, out intersectPnts))
				return true;
			//Если пересечений нет, то считаем, насколько рядом геометрия и линия разрыва друг с друга
			
			breakLine.AsCurve().GetClosestPointTo(geomForCheck.AsCurve(), out Point3dOnCurve closestPntOnBreakLine, out Point3dOnCurve closestPntOnLocalCutLine, Tol3d);
			//Для рассчета дистанции, проецирующая линия разрыва будет представлять собой плоскость с направлением, равным вытянутым точкам
			//Создаем плоскость, которая разделит линии разрыва
			Plane3d breakPlane = new Plane3d(closestPntOnLocalCutLine.Pnt3d, vectBrLines, plnView.Normal);
			//Расчитываем расстояние
			double dist = breakPlane.SignedDistanceTo(closestPntOnBreakLine.Pnt3d);
			//Знак расстояния определяет, с какой стороны лежит линия
			FromTheLeftSide = Util.FGE(dist, 0, Tol3d.EqualPoint);

			return false;
		}

		/// <summary>Возвращает смещенную геометрию для линий разрыва вида на этом разрыве.</summary>
		public ICollection<EntityGeometry> GetShiftedBreakLines()
		{
			EntityGeometry[] shiftedLines = new EntityGeometry[m_geomCurves.Length];
			List<McObjectId> attachedBreakLines = TargetDrawingView.Attached2dBreaks.ToList();
			//Передаем индекс этого разрыва
			bool haveBreakMoveMatrix = GetMShiftOfOtherBreaks(attachedBreakLines.Count, out Matrix3d mShiftOfOtherBreaks);
			bool haveShiftMatrix = GetMatrixShiftGeometry(out Matrix3d mShiftOfGeometry);
			for (int i = 0; i < m_geomCurves.Length; i++)
			{
				shiftedLines[i] = new EntityGeometry(m_geomCurves[i]);
				//Если ЛР не пересекают вид
				if (shiftedLines[i] == null || shiftedLines[i].AsCurve() == null)
				{
					// The matrix is inverted even when this line is skipped. That keeps the two
					// lines on opposite signs: line 0 is moved by the inverse and line 1 by the
					// original shift.
					mShiftOfGeometry = mShiftOfGeometry.Inverse();
					continue;
				}
				if (haveShiftMatrix)
					//Передвигаем линии так, чтобы они не слипались
                    shiftedLines[i].TransformBy(mShiftOfGeometry.Inverse());
				if (haveBreakMoveMatrix)
					//Передвигаем линии так, чтобы их не перекрывал сдвиг разрыва
					shiftedLines[i].TransformBy(mShiftOfOtherBreaks.Inverse());
				// Flips the shift direction for the next line, so the two break lines move toward
				// each other instead of both moving the same way.
				mShiftOfGeometry = mShiftOfGeometry.Inverse();
			}
			return shiftedLines;
		}

		/// <summary>Высчитывает матрицу сдвига внутренностей разрыва от других разрывов.</summary>
		/// <param name="indexBreak">Номер разрыва (нужен для определения матрицы сдвига)</param>
		/// <param name="mShiftResult">Вычисленная матрица трансформации</param>
		/// <returns>Матрица была вычислена или нет</returns>
		private bool GetMShiftOfOtherBreaks(int indexBreak, out Matrix3d mShiftResult)
		{
			mShiftResult = Matrix3d.Identity;
			List<McObjectId> attachedBreakLines = TargetDrawingView.Attached2dBreaks.ToList();
			//Если сдвигать нечего
			if (attachedBreakLines.Count < 2)
				return false;
			bool haveShiftMatrix = false;
			Point3d pntOnLinSeg = Point3d.Unknown;
			for (int i = 0; i < m_geomCurves.Length; i++)
			{
				if (!(m_geomCurves[i] == null || m_geomCurves[i].AsCurve() == null))
				{
					pntOnLinSeg = m_geomCurves[i].AsCurve().MidPoint;
					break;
				}
			}
			if (pntOnLinSeg.IsUnknown)
				return false;
			McObjectId parentId = ID;
			// A break being placed has no ID yet. The attached break whose first curve point
			// matches it is treated as itself and skipped.
			if(parentId.IsNull)
			{
				//Делаем так, чтобы тот разрыв, у которго id равно null не считался в данной ситуации
				for (int i = 0; i < indexBreak; i++)
				{
					if (attachedBreakLines[i].GetObjectOfType<Break2d>().m_pointsBreakCurves[0].IsEqualTo(m_pointsBreakCurves[0]))
					{
						parentId = attachedBreakLines[i];
						break;
					}
				}
			}
			for (int i = 0; i < indexBreak; i++)
			{
				//Получили объект разрыва на конкретном индексе
				Break2d objBreak = attachedBreakLines[i].GetObjectOfType<Break2d>();
				if (objBreak.m_cuttingPoints == null)
					continue;
				if (objBreak.ID == parentId)
					continue;
				//Получаем матрицу сдвига
				Vector3d vectForMathMatrixAndPln = objBreak.m_cuttingPoints[0] - objBreak.m_cuttingPoints[1];
				//(-)центр относительно ЛР
				//(+)ЛР относительно центра
				Plane3d plnForDefDirectMatrix = new Plane3d(objBreak.m_cuttingPoints[0], vectForMathMatrixAndPln, Vector3d.ZAxis);
				if (objBreak.GetMatrixShiftGeometry(out Matrix3d inverseMatrix))
				{
					//Если точка лежит за пределами плоскости, то делаем матрицу обратной
					if(plnForDefDirectMatrix.SignedDistanceTo(pntOnLinSeg) > 0)
						inverseMatrix = inverseMatrix.Inverse();
					// Shifts from every earlier break are composed in list order.
					mShiftResult = haveShiftMatrix ? mShiftResult.PreMultiplyBy(inverseMatrix) : inverseMatrix;
					haveShiftMatrix = true;
				}
			}
			return haveShiftMatrix;
		}

		/// <summary>Возвращает габаритный контур геометрии вида.</summary>
		private Polyline3d getViewBoundContour()
		{
			//Вычисляем контур вида
			List<BoundBlock> bndBlocks = new List<BoundBlock>();
			if (m_originalViewGeometry == null || m_originalViewGeometry.Count == 0)
				m_originalViewGeometry = TargetDrawingView?.GetViewGeometry(false, 0);
			if (m_originalViewGeometry != null)
			{
				foreach (EntityGeometry item in m_originalViewGeometry)
				{
					if (item.GeometryType != EntityGeomType.kHatch)
					{
						bndBlocks.Add(item.BndBlock);
					}
				}
			}
			// The outline is the merged bounding box of all non-hatch view geometry, not its exact
			// shape.
			Polyline3d poly = new Polyline3d(BoundBlock.Merge(bndBlocks.ToArray(), false).Get2dCorners());
			poly.SetClosed(true);
			return poly;
		}

		/// <summary>Получить матрицу трансформации между мировыми и видовыми координатами.</summary>
		public Matrix3d GetViewTfm()
		{
			//Матрица между видовыми координатами и мировыми координатами
			Matrix3d tfm = Matrix3d.Identity;
			TargetDrawingView?.GetECS(out tfm);
			return tfm;
		}

		/// <summary>Находит вектор перпендикулярный переданному вектору в плоскости видового экрана.</summary>
		public Vector3d GetPerpVectOnViewPln(Vector3d vector)
		{
			Plane3d plnOrthogonal = new Plane3d(m_cuttingPoints[0], vector.GetPerpendicularVector(), Vector3d.ZAxis);
			// Falls back to Identity. Callers compare vectors against Identity as "unset".
			if (!plnOrthogonal.IntersectWith(new Plane3d(), out Line3d vectPerp, Tol3d))
				return Vector3d.Identity;
            return vectPerp.Direction;
		}

		/// <summary>Ищем на пересечении с видом линии, вдоль которых можно создать разрыв.</summary>
		/// <param name="ptsAxisLines">Осевые линии вида</param>
		public bool FindCuttingPoints(Point3d[] ptsAxisLines)
		{
			if (ptsAxisLines == null || TargetDrawingView == null)
				return false;

			//Точки, по которым рисуем линии для поиска пересечений с видом
			Vector3d vect = ptsAxisLines[0] - ptsAxisLines[1];
			Vector3d vectPerp = GetPerpVectOnViewPln(vect);

			if (m_originalViewGeometry == null || m_originalViewGeometry.Count == 0)
				m_originalViewGeometry = TargetDrawingView.GetViewGeometry(false, 0);

			//Рассчитываем точки пересечения с видом
			List<Line3d> linesToCheckIntersectWithView = new List<Line3d>();
			linesToCheckIntersectWithView.Add(new Line3d(ptsAxisLines[0], vect));
			linesToCheckIntersectWithView.Add(new Line3d(ptsAxisLines[2], vect));

			bool[] intersectionEists = new bool[2];
			Polyline3d polyline3D = getViewBoundContour();
			List<Point3d> intersectPnts = null;
			for (int i = 0; i < linesToCheckIntersectWithView.Count; i++)
			{
				intersectionEists[i] = polyline3D.IntersectWith(linesToCheckIntersectWithView[i], out intersectPnts, Tol3d);
				// Ends are taken only when the contour is crossed exactly twice. Any other count
				// leaves the input points as they are.
				if (intersectionEists[i] && intersectPnts.Count == 2)
				{
					ptsAxisLines[i * 2] = intersectPnts[0];
					ptsAxisLines[i * 2 + 1] = intersectPnts[1];
				}
			}
			// The method fails only when neither line meets the view contour.
			if (intersectionEists.All(b => !b))
				return false;

			//Если одна из точек не существует, то рассчитываем для него точку, путем пересечения перпендикуляра, с построенной линией
			for (int i = 0; i < intersectionEists.Length; i++)
			{
				if (!intersectionEists[i])
				{
					// Uses the points of the other line: for i = 0 this is index 2, for i = 1 it
					// is index 0. A line that misses the view borrows its ends by projecting the
					// other line's ends across.
					int geomIndex = ptsAxisLines.Length - 2 - i * 2;
					Line3d vectPerpLine = new Line3d(ptsAxisLines[geomIndex], vectPerp);
					Line3d vectPerpLineSec = new Line3d(ptsAxisLines[geomIndex + 1], vectPerp);
					vectPerpLine.IntersectWith(linesToCheckIntersectWithView[i], out ptsAxisLines[i * 2], Tol3d);
					vectPerpLineSec.IntersectWith(linesToCheckIntersectWithView[i], out ptsAxisLines[i * 2 + 1], Tol3d);
				}
			}

			//Делаем так, чтобы массив точек формировался в направлении, совпадающим с известной точкой, чтобы к ним можно было ссылаться жестко
			for (int i = 0; i < ptsAxisLines.Length; i += 2)
			{
				double distance = vect.DotProduct(ptsAxisLines[i] - ptsAxisLines[i + 1]);
                if (Util.FGE(0, distance, Tol3d.EqualPoint))
				{
					(ptsAxisLines[i], ptsAxisLines[i + 1]) = (ptsAxisLines[i + 1], ptsAxisLines[i]);
				}
				// The axis is reversed after each pair, so the pairs run in opposite directions
				// and the four points form a ring 0-1-2-3.
				vect = -vect;
			}

			//Убираем возможные погрешности расчетов: берем вычисленные точки на линиях вида и убираем точки за плоскости линий вида
			//Строим плоскости по краям, получаем и закольцовываем точки
			Plane3d pln1 = new Plane3d(new Point3d(), vect, Vector3d.ZAxis);
			Plane3d pln2 = pln1;
            double dist1 = pln2.SignedDistanceTo(new LineSeg3d(ptsAxisLines[0], ptsAxisLines[1]).ClosestPointTo(new Point3d()));
            double dist2 = pln1.SignedDistanceTo(new LineSeg3d(ptsAxisLines[3], ptsAxisLines[2]).ClosestPointTo(new Point3d()));

            // When line 0 lies on the far side of line 1, the lines swap roles (0↔3, 1↔2). This
            // keeps the ring order and also keeps pair 0 on one fixed side.
            if (Util.FGE(dist1, dist2, Tol3d.EqualPoint))
			{
				(ptsAxisLines[0], ptsAxisLines[3]) = (ptsAxisLines[3], ptsAxisLines[0]);
				(ptsAxisLines[2], ptsAxisLines[1]) = (ptsAxisLines[1], ptsAxisLines[2]);
			}

			return true;
		}

		/// <summary>Поиск точек для создания границ линий разрыва.</summary>
		/// <param name="point1">Точка первой линии</param>
		/// <param name="point2">Точка второй линии</param>
		/// <param name="geometry">Если геометрия объекта не null, то расчитываем максимум среди точек пересечения</param>
		public Point3d[] FindPointsForBreakLines(Point3d point1, Point3d point2, EntityGeometry geometry = null)
		{
			if (m_cuttingPoints == null || TargetDrawingView == null)
				return null;
			//Формируем массив для дальнейшей рабоыт с точками
			Point3d[] ptForCuttingCurve = new Point3d[2];
			Fill(ptForCuttingCurve, Point3d.Unknown);

			//Смотрим, попадают ли точки ввода разрыва внутрь вида
			Vector3d vect = m_cuttingPoints[0] - m_cuttingPoints[1];

			List<Point3d> interPoints = new List<Point3d>();
			//Если у нас уже имеется объект геометрии линии разрыва вида, то поиск пересечений у непосредственно самих линий объекта
			if (geometry != null)
			{
				for (int i = 0; i < m_originalViewGeometry.Count; i++)
				{
					//Исключаем из рассчета разрыва вида из-за невозможности пересечения с ним самого себя
					if (m_originalViewGeometry[i].GeometryType == EntityGeomType.kHatch || m_originalViewGeometry[i].AsCurve() == null)
						continue;
					//Пересекли с ВИДОВЫМ геометрию построенного разрыва
					if (IntersectBy(m_originalViewGeometry[i], geometry, out List<Point3d> intersects))
						interPoints.AddRange(intersects);
				}
			}
			//Если геометрии объекта разрыва нет, то ввод с помощью механизма
			else
			{
				LineSeg3d ln = new LineSeg3d(point1, point2);
				Plane3d plnToIntersect = new Plane3d(point1, point1- point2, Vector3d.ZAxis);

				List<Point3d> intersects = null;
				for (int i = 0; i < m_originalViewGeometry.Count; i++)
				{
					//Исключаем из рассчета разрыва вида из-за невозможности пересечения с ним самого себя
					if (m_originalViewGeometry[i].GeometryType == EntityGeomType.kHatch || m_originalViewGeometry[i].AsCurve() == null)
						continue;
					//Пересекли с ВЫДЕЛЕННЫМ геометрию видового экрана
					if (plnToIntersect.Mcs_intersectWithCurve(m_originalViewGeometry[i].AsCurve(), ref intersects, Tol3d))
						interPoints.AddRange(intersects);
				}
			}
			// With fewer than two hits the two Unknown points are returned. OnUpdate reads this as
			// "the line does not cross the view".
			if (interPoints.Count < 2) //Если точек пересечения разрыва < 2, то вернули массив ptForCuttingCurve
				return ptForCuttingCurve;
			else
			{
				double maxDist = 0;
				// O(n²) search for the two hits farthest apart. These become the outer ends of the
				// break line.
				for (int i = 0; i < interPoints.Count; i++)
				{
					for (int k = i + 1; k < interPoints.Count; k++)
					{
						Point3d interPoint = interPoints[i];
						double dist = interPoint.DistanceTo(interPoints[k]);
						//Выбираем наибольшее расстояние
						if (Util.FGT(dist, maxDist, Tol3d.EqualPoint))
						{
							maxDist = dist;
							ptForCuttingCurve[0] = interPoints[i];
							ptForCuttingCurve[1] = interPoints[k];
						}
					}
				}
				//Делаем так, чтобы точки изменились на 180 градусов (для дальнейшего закольцовывания в OnUpdate)
				Vector3d vectForLine = ptForCuttingCurve[0] - ptForCuttingCurve[1];
				double distanceProjection = vectForLine.DotProduct(vect);
				// A projection ≤ 0 means the pair points against the break axis, so the pair is
				// swapped. Every pair then runs the same way as cutting points 0→1.
				if (Util.FGE(0, distanceProjection, Tol3d.EqualPoint))
				{
					(ptForCuttingCurve[1], ptForCuttingCurve[0]) = (ptForCuttingCurve[0], ptForCuttingCurve[1]);
				}
				return ptForCuttingCurve;
			}
		}

		/// <summary>Создает Polyline3d из линий для создания линий разрыва.</summary>
		/// <param name="pntStEnd">Точка начал линии разрыва, а также его концов</param>
		public EntityGeometry CreateLine(Point3d[] pntStEnd, bool itsSecondLine)
		{
			//Создаем первый прямой разрыв
			double width = McParamManager.GetDoubleParam(8001);
			double height = McParamManager.GetDoubleParam(8002);
			double deviationLine = McParamManager.GetDoubleParam(8004);

			Vector3d vect = pntStEnd[0] - pntStEnd[1];
			Point3d midPnt = (pntStEnd[0] + pntStEnd[1].GetAsVector()) * 0.5;

			Vector3d vectToMovePnt = vect;
            // The XOR flips the side for the second line. With the same stored vector, the two
            // linear breaks put their kink on mirrored sides.
            if (Util.FGE(vect.DotProduct(m_vectMidPntForLinearType), 0, Tol3d.EqualPoint) ^ !itsSecondLine)
				vectToMovePnt = -vectToMovePnt;
			
			// The kink moves from the middle by a fraction of the segment. Example: a segment 40
			// long with percent 0.25 puts the kink 10 from the centre.
			midPnt -= vectToMovePnt * m_percentMidPntForLinearType;

			List<Point3d> lisrPoint3D = new List<Point3d>();
			// Tip of the zigzag: a quarter of the height along the line and half the width across
			// it.
			Vector3d vectPerp = vect.Normal * (height / 4) + GetPerpVectOnViewPln(vect).Normal * (width / 2);
			for (int i = 0; i < pntStEnd.Length; i++)
			{
				Point3d[] pntsFirstPolyline = new Point3d[3];
				Vector3d vectForMidPt = vect.Normal * (height / 2);
				pntsFirstPolyline[0] = pntStEnd[i] + vect.Normal * deviationLine;
				pntsFirstPolyline[1] = midPnt + vectForMidPt;
				pntsFirstPolyline[2] = midPnt + vectPerp;
				//Делаем так, чтобы массив заполнялся зеркально
				if (i == 1)
					Array.Reverse(pntsFirstPolyline);
				lisrPoint3D.AddRange(pntsFirstPolyline);
				// Vector and offset are negated so that the second half of the polyline is built
				// as a mirror of the first.
				vect = -vect;
				vectPerp = -vectPerp;
			}
			return new EntityGeometry(new Polyline3d(lisrPoint3D));
		}

		public void CreateLinearBreak(Point3d[] pntLines)
		{
			//Разрыв первой линии
			if (!m_pointsBreakCurves[0].IsUnknown)
				m_geomCurves[0] = CreateLine(new Point3d[2] { pntLines[0], pntLines[1] }, false);
			//Разрыв второй линии
			if (!m_pointsBreakCurves[2].IsUnknown)
				m_geomCurves[1] = CreateLine(new Point3d[2] { pntLines[3], pntLines[2] }, true);
		}

		/// <summary>Создаем разрыв в зависимости от выбранного пользователем разрыва.</summary>
		/// <param name="pointsForCurves">Сформированные по расчету ЛР точки</param>
		/// <param name="isIntersectWithView">Происходит ли пересечение с видом</param>
		public void CreateCurvedBreak(Point3d[] pointsForCurves, bool isIntersectWithView)
		{
			//Получение первой и второй окружностей
			Point3d centerFirstCircle, centerSecondCircle;
			Vector3d vectorLenCross = new Vector3d();

			//Экстремумы линии разрыва
			Point3d trimmStartPnt = pointsForCurves[0];
			Point3d trimmEndPnt = pointsForCurves[1];

			bool rotate = false;
			if (pointsForCurves.All(point => !point.IsUnknown))
            {
				//Если линия разрыва меньше линии пересечения разрыва, то размещаем разрыв в противоположнонм направлении
				//Находим дистанции пересечения линий разрыва с видовым экраном
				double dist = pointsForCurves[0].DistanceTo(pointsForCurves[1]);
				double distSecond = pointsForCurves[2].DistanceTo(pointsForCurves[3]);
				// When the first line is shorter than the second, the wave is built on the second
				// pair. rotate later swaps which polyline goes into slot 0.
				rotate = !Util.FGE(dist, distSecond, Tol3d.EqualPoint);
				if (rotate)
				{
					trimmStartPnt = pointsForCurves[3];
					trimmEndPnt = pointsForCurves[2];
				}
			}
            else if (!pointsForCurves[3].IsUnknown)
            {
                    //Если линия разрыва не пересекает линию целиком, а только захватывает конец
                    trimmStartPnt = pointsForCurves[3];
                    trimmEndPnt = pointsForCurves[2];
			}

			double gap = McParamManager.GetDoubleParam(8004);
			double curve = McParamManager.GetDoubleParam(8003);

            Vector3d vect = trimmEndPnt - trimmStartPnt;
			Vector3d vectPerp = GetPerpVectOnViewPln(-vect);
            // Radius offset of the wave. Example: a line 30 long with parameter 8003 equal to 2
            // gives an offset of 7.5.
            Vector3d vectR = vectPerp.Normal * (vect.Length / (curve * 2));
			//Отступы линий разрыва
			if (gap > 0)
			{
				trimmStartPnt -= vect.Normal * gap;
				trimmEndPnt += vect.Normal * gap;
				vect = trimmEndPnt - trimmStartPnt;
			}
			//Создаем геометрию линии разрыва
			Polyline3d poly3d = new Polyline3d();
			List<CircArc3d> arcs = new List<CircArc3d>();
			//Формируем линии разрыва
			for (int i = 0; i < 3; i++)
			{
				// Three arcs, each spanning a third of the line. Each passes through a point a
				// sixth of the way along, offset by vectR, and vectR changes sign each time to
				// make the wave.
				vectorLenCross = vect / 6 + vectR;
				centerFirstCircle = trimmStartPnt + vectorLenCross;
				centerSecondCircle = trimmStartPnt + (vect / 3);
				CircArc3d arc = new CircArc3d(trimmStartPnt, centerFirstCircle, centerSecondCircle);
				arcs.Add(arc);
				poly3d.AddGeometry(arc);
				trimmStartPnt = centerSecondCircle;
				vectR = -vectR;
			}
			//Костыль для задания линий разрыва - при создании линии разрыва, точки с ее краев могут уехать за пределы видового экрана, что приведет к критическим ошибкам
			trimmStartPnt = poly3d.StartPoint;
			//Блок смещения линии разрыва перпендикулярно оси линии
			//Коефиценты для умножения на перпендикуляр
			//Ищем пересечения по краям линии разрыва, действительного для разрыва видового экрана
			//Точки линии разрыва (из array) зависят от матрицы сдвига разрывов, что происходит в методе OnUpdate
			if (pointsForCurves.All(point => !point.IsUnknown))
			{
				//Получении полилинии для разрыва
				Polyline3d polyFinal = new Polyline3d();
				//Сдвиг линии разрыва от осевых линий
				//Если линии разрыва пересекаются с видом
				double firstElement = vectR.Length;
				Point3d movedPnt = trimmStartPnt + vectPerp.Normal * m_gapBetweenLines;
				double deltaVectForBreakLine = arcs[0].Center.DistanceTo(movedPnt);
				//Смотрим, есть ли отступ
				deltaVectForBreakLine -= arcs[1].Radius;
				if (rotate)
					deltaVectForBreakLine = -deltaVectForBreakLine;
				double gapToChangeVect = m_gapBetweenLines;
				// With zero gap the offset used is the distance to movedPnt itself, so the
				// comparison still has a positive value.
				if (Util.FEQ(gapToChangeVect, 0))
					gapToChangeVect = trimmStartPnt.DistanceTo(movedPnt);
				// When the gap fits inside the wave amplitude, the second line is built by growing
				// or shrinking each arc radially. Otherwise the whole wave is translated.
				if (Util.FGE(firstElement, gapToChangeVect, Tol3d.EqualPoint))
				{
					for (int i = 0; i < arcs.Count; i++)
					{
						//Получаем точки каждой дуги
						Point3d[] pnts = new Point3d[3] { arcs[i].StartPoint, arcs[i].MidPoint, arcs[i].EndPoint };
						for (int j = 0; j < 3; j++)
						{
							//Отодвигаем точку на указанную величину
							Vector3d movedVector = (pnts[j] - arcs[i].Center).Normal;
							pnts[j] = pnts[j] + movedVector * deltaVectForBreakLine;
						}
						//Строим дугу
						CircArc3d arc = new CircArc3d(pnts[0], pnts[1], pnts[2]);
						polyFinal.AddGeometry(arc);
						// Changes sign per arc because neighbouring arcs bulge to opposite sides.
						deltaVectForBreakLine = -deltaVectForBreakLine;
					}
				}
				else
				{
					polyFinal = new Polyline3d(poly3d);
					//Иначе просто сдвигаем всю линию
					polyFinal.TranslateBy(vectPerp.Normal * deltaVectForBreakLine);
				}
				Line3d lnVectEndPoly = new Line3d(m_cuttingPoints[3], vect);
				if (rotate)
					lnVectEndPoly.Set(m_cuttingPoints[0], vect);
				//Если значения перелома нет, то ставим перелом перпендикулярно направлению разрыва
				Vector3d vectToMove = m_vectSkew;
				if (vectToMove == Vector3d.Identity)
					vectToMove = vectPerp;
				Line3d vectPlrLine = new Line3d(polyFinal.EndPoint, vectToMove);
				Point3d pointForTranslationPoly = new Point3d();
				// The second wave is slid along the skew direction until its end lies on the
				// opposite cutting line.
				_ = lnVectEndPoly.IntersectWith(vectPlrLine, out pointForTranslationPoly, Tol3d);
				vectorLenCross = pointForTranslationPoly - polyFinal.EndPoint;
				polyFinal.TranslateBy(vectorLenCross);

				//Добавление функционала - для того чтобы ЛР не заходили за пределы ВЭ
				if (isIntersectWithView)
				{
					//Удлиняем линию разрыва, пока она не пересечет контур видового экрана
					Polyline3d boundContour = getViewBoundContour();
					// Upper bound on growth: half the contour perimeter plus the skew offset. This
					// stops the loop if the line never reaches the contour.
					double maxLength = vectorLenCross.Length + boundContour.Length / 2;
					double polyLength = polyFinal.StartPoint.DistanceTo(polyFinal.EndPoint);
					List<Point3d> intersectPnts = null;
					while (Util.FGE(maxLength, polyLength, Tol3d.EqualPoint))
					{
						//Находим пересечения с видом
						polyFinal.IntersectWith(boundContour, out intersectPnts, Tol3d);
						if (intersectPnts.Count >= 2)
							break;
						//Добавляем к линии разрыва по части линии с каждого конца
						List<Curve3d> polyEntity = polyFinal.Explode();
						// Each pass adds one period at each end by copying the second arc and the
						// second-to-last arc one period outward.
						Vector3d vectToStretch = polyEntity[0].StartPoint - polyEntity[1].EndPoint;
						Polyline3d firstPoly = new Polyline3d(polyEntity[1]);
						Polyline3d secondPoly = new Polyline3d(polyEntity[polyEntity.Count - 2]);

						firstPoly.TranslateBy(vectToStretch);
						secondPoly.TranslateBy(-vectToStretch);
						firstPoly.AddGeometry(polyFinal);
						firstPoly.AddGeometry(secondPoly);

						polyFinal = firstPoly;
						polyLength = polyFinal.StartPoint.DistanceTo(polyFinal.EndPoint);
					}
					//Теперь ищем пересечения перпендикуляра с массивом точек
					Point3d[] intersectPntsArray = FindPointsForBreakLines(Point3d.Unknown, Point3d.Unknown, new EntityGeometry(polyFinal));
					// If no two crossings with view geometry are found, the method returns here
					// and slot geometry keeps its earlier value.
					if(intersectPntsArray.Any(point => point.IsUnknown))
						return;
					//Если есть смещение линии разрыва, то нужно пересчитать пересечения перпендикуляра
					if (Util.FGT(gap, 0, Tol3d.EqualPoint))
					{
						Vector3d vectCheckPerp = -vect.Normal * gap;

						List<Point3d> intPnts = null;
						for (int i = 0; i < intersectPntsArray.Length; i++)
						{
							Line3d vector = new Line3d(intersectPntsArray[i], vectPerp);
							vector.TranslateBy(vectCheckPerp);
							// Exactly one hit is needed per shifted perpendicular; otherwise the
							// trimming is abandoned.
							if (!polyFinal.IntersectWith(vector, out intPnts, Tol3d) || intPnts.Count != 1)
								return;
							intersectPntsArray[i] = intPnts[0];
							vectCheckPerp = -vectCheckPerp;
						}
					}

					//Формируем геометрию для разрыва с учетом пересечения с видом
					Curve3d[] geomLine = new Curve3d[4];
					//первая линия разрыва
					geomLine[0] = polyFinal;
					//После пересечения найдем какой линией разрыва на четная
					int count = 0;
					// The polyline is split at the first crossing and then at the second. The
					// piece that holds both points after two splits is the part kept inside the
					// view.
					for (int i = 0; i < geomLine.Length;)
                    {
						if (geomLine[i] != null && geomLine[i].IsOn(intersectPntsArray[0], Tol3d) && geomLine[i].IsOn(intersectPntsArray[1], Tol3d))
						{
							//Обе точки разделения найдены
							if (count == 2)
							{
								polyFinal = new Polyline3d(geomLine[i]);
								break;
							}
							double param = geomLine[i].ParamOf(intersectPntsArray[count], Tolerance.Global);
							geomLine[i].GetSplitCurves(param, out geomLine[i], out geomLine[i + 1]);
							count++;
						}
						else
							i++;
                    }
                }
				// When the wave was built on the second pair, the results are swapped so that slot
				// 0 still belongs to cutting points 0–1.
				if (rotate)
                {
					Polyline3d temp = polyFinal;
					polyFinal = poly3d;
					poly3d = temp;
                }
				m_geomCurves[0] = new EntityGeometry(poly3d);
				m_geomCurves[1] = new EntityGeometry(polyFinal);
			}
			else
			{
				// Only one line was found. It goes into slot 1 when the first pair is unknown, and
				// into slot 0 otherwise.
				if (pointsForCurves[0].IsUnknown)
					//Пересечение с видом НЕ найдено
					m_geomCurves[1] = new EntityGeometry(poly3d);
				else
					m_geomCurves[0] = new EntityGeometry(poly3d);
			}
		}


		/// <summary>Получить 3х мерную оболочку (контур + вылеты в прочие геометрические объекты) линий разрыва.</summary>
		/// <param name="polylineCutter">Эта полилиния передастся методу Cut в формировании линий разрыва</param>
		public void GetPolylineForCutting(out Polyline3d polylineCutter)
		{
			GetMatrixShiftGeometry(out Matrix3d inverseMatrix);
			//Копируем массив точек для работы с ним в этом методе
			Point3d[] cutPntCopy = new Point3d[4];
			Array.Copy(m_cuttingPoints, cutPntCopy, m_cuttingPoints.Length);

			//Точки, по которым рисуем линии для поиска пересечений с видом
			Vector3d vect = cutPntCopy[0] - cutPntCopy[1];
			Vector3d vectPerp = GetPerpVectOnViewPln(vect);
			Polyline3d poly3d = getViewBoundContour();
			List<Point3d> inresecPnts = null;
			for (int i = 0; i < cutPntCopy.Length; i += 2)
			{
				// Pairs end points across the lines: i = 0 with 3, i = 2 with 1.
				int otherIndex = cutPntCopy.Length - 1 - i;
				LineSeg3d lineSeg = new LineSeg3d(cutPntCopy[i], cutPntCopy[otherIndex]);
				double deviationLine = McParamManager.GetDoubleParam(8004);
				while (poly3d.IntersectWith(lineSeg, out inresecPnts, Tol3d))
				{
					// Steps outward one unit at a time until the segment clears the view contour,
					// so the cutter reaches past the geometry.
					cutPntCopy[i] += vect.Normal;
					cutPntCopy[otherIndex] += vect.Normal;
					lineSeg.Set(cutPntCopy[i], cutPntCopy[otherIndex]);
				}
				// Extra margin of deviation + 1 past the contour.
				cutPntCopy[i] += vect.Normal * (deviationLine + 1);
				cutPntCopy[otherIndex] += vect.Normal * (deviationLine + 1);
				vect = -vect;
			}

			Curve3d[] curveArr = new Curve3d[2];
			for (int i = 0; i < curveArr.Length; i++)
			{
				if (m_geomCurves[i].AsCurve() != null)
					curveArr[i] = new EntityGeometry(m_geomCurves[i]).AsCurve();
				else
					curveArr[i] = new LineSeg3d(cutPntCopy[i * 2], cutPntCopy[i * 2 + 1]);
			}
			// The closed cutter is line 0, a side run through the cutting points, line 1, and the
			// other side back. The end points of each curve must join those runs.
			List<Point3d> firstPnts = new List<Point3d>() { curveArr[0].EndPoint, cutPntCopy[1], cutPntCopy[2], curveArr[1].EndPoint };
			List<Point3d> secondPnts = new List<Point3d>() { curveArr[1].StartPoint, cutPntCopy[3], cutPntCopy[0], curveArr[0].StartPoint };

			//Создали полилинию внутри метода
			Polyline3d poly = new Polyline3d();
			poly.AddGeometry(curveArr[0]);
			poly.AddGeometry(new Polyline3d(firstPnts));
			poly.AddGeometry(curveArr[1]);
			poly.AddGeometry(new Polyline3d(secondPnts));
			poly.SetClosed(true);
			polylineCutter = poly;
		}

		public static bool CheckListOfBreaks(ICollection<McObjectId> idsBreaks, out McObjectId idDV)
		{
			idDV = McObjectId.Null;
			//Находим id видового экрана от первого разрыва, у которого был найден id
			foreach (var item in idsBreaks)
			{
				Break2d br = item.GetObjectOfType<Break2d>();
				// Only breaks that resolve are counted. The first one that has a view sets the
				// view that all others must match.
				if (br != null)
				{
					McObjectId cur_dvId = br.TargetDrawingViewId;
					if (!cur_dvId.IsNull)
					{
						idDV = br.TargetDrawingViewId;
						break;
					}
				}
			}
			if (idDV.IsNull)
				return false;
			//Далее, проверяем, одинаковые ли у разрывов видовые экраны
			foreach (var item in idsBreaks)
			{
				Break2d br = item.GetObjectOfType<Break2d>();
				if (br != null && idDV != br.TargetDrawingViewId)
					return false;
			}
			//Операция возможна
			return true;
		}

		public static List<EntityGeometry> CutDrawingViewGeometry(List<EntityGeometry> geomView, ICollection<McObjectId> idsBreaks)
		{
			//Проверяем, можем ли мы обрезать список линий разрывом
			if (!CheckListOfBreaks(idsBreaks, out McObjectId _))
				return null;

			List<EntityGeometry> geomViewCopy = new List<EntityGeometry>();
			List<Point3d> deltaCenterDistPnts = new List<Point3d> ();   //Центр для определения того, с какой стороны находится точка разрыве

			for (int i = 0; i < idsBreaks.Count; i++)
			{
				Break2d br = idsBreaks.ToArray()[i].GetObjectOfType<Break2d>();
				//Вектор оси разрыва
				Vector3d vectOfBreak = br.m_cuttingPoints[0] - br.m_cuttingPoints[1];
				//Вычисляем контур линий разрыва
				br.GetPolylineForCutting(out Polyline3d poly3d);
				//Находим середину просвета внутри линий разрыва (это играет роль при определениия направления смещения таких линий, с которыми нужно работать и пересчитывать точки)
				Point3d ctrMid = ((br.m_cuttingPoints[0] + br.m_cuttingPoints[2].GetAsVector()) * 0.5);
				deltaCenterDistPnts.Add(ctrMid);
				// Each cut works on the result of the previous one, so all breaks remove their
				// strips from a single list.
				if (geomViewCopy.Count == 0)
				{
					McCutter cutter = new McCutter();
					hresult result = cutter.Cut(geomView, poly3d);
					if (result.IsSuccess())
						geomViewCopy = cutter.GetOuterGeometry().ToList();
				}
				else
				{
					McCutter cutter = new McCutter();
					hresult result = cutter.Cut(geomViewCopy, poly3d);
					if (result.IsSuccess())
						geomViewCopy = cutter.GetOuterGeometry().ToList();
				}
			}
			//Перебираем указанные разрывы

			for (int j = 0; j < idsBreaks.Count; j++)
			{
				Break2d br = idsBreaks.ToArray()[j].GetObjectOfType<Break2d>();
				Vector3d vectOfBreak = br.m_cuttingPoints[0] - br.m_cuttingPoints[1];
				Plane3d lnBreak = new Plane3d(deltaCenterDistPnts[j], vectOfBreak, Vector3d.ZAxis);
				//Матрица для сдвига внутренних линий
				br.GetMatrixShiftGeometry(out Matrix3d inverseMatrix);
				List<EntityGeometry> geomList = new List<EntityGeometry>();
				for (int i = 0; i < geomViewCopy.Count; i++)
				{
					EntityGeometry geom_i = geomViewCopy[i];
					if (geom_i.GeometryType == EntityGeomType.kHatch)
					{
						List<Polyline3d> contours = geom_i.HatchGeom.Contours;
						// Multi-contour hatches are split into one hatch per contour, each of
						// which can then be shifted to its own side.
						if (contours.Count != 1)
						{
							foreach (var item in contours)
							{
								List<Polyline3d> p3d = new List<Polyline3d>();
								p3d.Add(item);
								EntityGeometry geom = new EntityGeometry(new Hatch(p3d, geom_i.HatchGeom.PatternName, geom_i.HatchGeom.Angle,
									geom_i.HatchGeom.Spacing, geom_i.HatchGeom.PatternDouble, geom_i.HatchGeom.Style, geom_i.HatchGeom.PattType, geom_i.HatchGeom.PatternScale)
								{ BackgroundColor = geom_i.HatchGeom.BackgroundColor, AutoOrigin = geom_i.HatchGeom.AutoOrigin })
								{
									GSMarker = geom_i.GSMarker
								};
								geomList.Add(geom);
							}
							geomViewCopy.RemoveAt(i);
							i--;
						}
					}
				}
				if (geomList.Count > 0)
					geomViewCopy.AddRange(geomList);
				for (int i = 0; i < geomViewCopy.Count; i++)
				{
					// The sign of the distance from the centre plane decides which side a piece is
					// on. That side gets the shift; the other side gets its inverse.
					double cos_geom_around = lnBreak.SignedDistanceTo(geomViewCopy[i].GetClosestPointTo(deltaCenterDistPnts[j], Tol3d));
					//Делаем матрицу обратной, если точка лежит за пределами плоскости
					Matrix3d deleteMatrix = inverseMatrix;

					if (geomViewCopy[i].GeometryType == EntityGeomType.kHatch)
					{
						List<Polyline3d> contours = geomViewCopy[i].HatchGeom.Contours;
						if (contours.Count > 0)
							cos_geom_around = lnBreak.SignedDistanceTo(contours[0].ClosestPointTo(deltaCenterDistPnts[j]));
					}

					if (!Util.FGE(cos_geom_around, 0, Tol3d.EqualPoint))
						deleteMatrix = deleteMatrix.Inverse();

					if (geomViewCopy[i].GeometryType == EntityGeomType.kHatch)
					{
						List<Polyline3d> contours = geomViewCopy[i].HatchGeom.Contours;
						if (contours.Count > 0)
							contours[0].TransformBy(deleteMatrix);
					}
					else
						geomViewCopy[i].TransformBy(deleteMatrix);
				}
				//Блок сдвига внешних линий
				for (int i = j + 1; i < idsBreaks.Count; i++)
				{
					// The centres of later breaks are moved too, so their side tests use positions
					// after this break's shift.
					double cos_geom_around = lnBreak.SignedDistanceTo(deltaCenterDistPnts[i]);
					//Делаем матрицу обратной, если точка лежит за пределами плоскости
					Matrix3d deleteMatrix = inverseMatrix;
					if (!Util.FGE(cos_geom_around, 0, Tol3d.EqualPoint))
						deleteMatrix = deleteMatrix.Inverse();
					deltaCenterDistPnts[i] = deltaCenterDistPnts[i].TransformBy(deleteMatrix);
				}
			}

			return geomViewCopy;
		}

		/// <summary>Сдвигает точку вправо или влево, относительно линии разрыва.</summary>
		public static Point3d RecalcPointForViewWithoutBreaks(Point3d pt_wcs, ICollection<McObjectId> idsBreaks)
		{
			//Проверяем, можем ли мы выполнить операцию
			if (!CheckListOfBreaks(idsBreaks, out McObjectId idDV))
				return Point3d.Unknown;

			Matrix3d tfm;
			idDV.GetObjectOfType<DrawingView>().GetECS(out tfm);

			//Находим видовые координаты
			Point3d pt_dcs = pt_wcs.TransformBy(tfm.Inverse());

			//Рассчитаем матрицу для сдвига точки
			Matrix3d matrixOfDrawingView = Matrix3d.Identity;
			for (int i = 0; i < idsBreaks.Count; i++)
			{
				Break2d br = idsBreaks.ToArray()[i].GetObjectOfType<Break2d>();
				EntityGeometry[] shiftedGeom = br.GetShiftedBreakLines().ToArray();
				Vector3d vect = br.m_cuttingPoints[0] - br.m_cuttingPoints[1];
				if (!br.GetMatrixShiftGeometry(out Matrix3d matrixShift))
					continue;
				bool curPntInAbove = false;
				for (int j = 0; j < shiftedGeom.Length; j++)
				{
					if (shiftedGeom[j].AsCurve() == null) //Если нет призвука геометриии - пропускаем действия в данной итерации
						continue;
					Plane3d pln = new Plane3d(shiftedGeom[j].GetClosestPointTo(pt_dcs, Tol3d), vect, Vector3d.ZAxis);
					double cos_geom_around = pln.SignedDistanceTo(pt_dcs);
					if (Util.FGE(cos_geom_around, 0, Tol3d.EqualPoint))
						curPntInAbove = true;
				}
				if (curPntInAbove)
					matrixShift = matrixShift.Inverse();
				// Shifts from every break are combined so that a point crossing several breaks
				// collects all of them.
				matrixOfDrawingView = matrixOfDrawingView.IsIdentity() ? matrixShift : matrixOfDrawingView.PreMultiplyBy(matrixShift);
			}
			//Трансформируем точку в видовых координатах, в повернутых
			pt_dcs = pt_dcs.TransformBy(matrixOfDrawingView);
			//Возвращаем точку в мировых координатах
			pt_dcs = pt_dcs.TransformBy(tfm);

			return pt_dcs;
		}
		/// <summary>Записывает позиции для рукояток.</summary>
		public bool GetPntAndVectForGrip(out Point3d[] pntPosition, out Vector3d vectDir)
		{
			vectDir = new Vector3d();
			//В массиве: 0,1 - стрелки, 2,3 - сдвиг линий, 4 - скос, 5,6 - перелом ЛР
			pntPosition = new Point3d[7];
			Fill(pntPosition, Point3d.Unknown);
			if (TargetDrawingView == null || m_geomCurves.All(geom => geom.AsCurve() == null))
				return false;

			EntityGeometry[] geomArr = GetShiftedBreakLines().ToArray();
			Vector3d vectBrLines = m_cuttingPoints[0] - m_cuttingPoints[1];
			Vector3d vectPerp = GetPerpVectOnViewPln(vectBrLines);

			// Offsets are in screen pixels, so grips keep their distance from the line at any
			// zoom.
			double pixelSize = DbEntity.Document.ActiveView.GetPixelSize();
			Curve3d vecEnt0 = geomArr[0].AsCurve();
			Curve3d vecEnt1 = geomArr[1].AsCurve();

			for (int i = 0; i < geomArr.Length; i++)
			{
				Curve3d geom = geomArr[i].AsCurve();
				//Если геометрия не разорвана мы помечаем отсечкой массив позиций для точек
				if (geom == null)
				{
					vectPerp = -vectPerp;
					continue;
				}
				//Находим грипы перелома линии
				pntPosition[i + 2] = geom.StartPoint + vectBrLines.Normal * pixelSize * 10;
				pntPosition[i + 5] = geom.MidPoint;
				//Вычисляем точки пересечения с ЛР
				Line3d ln = new Line3d((geom.StartPoint + geom.EndPoint.GetAsVector()) * 0.5, vectPerp);
				if (!IntersectBy(geomArr[i], ln, out List<Point3d> interPoints))
					return false;
				pntPosition[i] = interPoints.First() - vectPerp.Normal * pixelSize * 20;
				//Если один из крепежей не доступен, то верхний крепеж двигаем к линии разрыва
				if(vecEnt0 == null || vecEnt1 == null)
				{
					// When one line is missing, the grip slot of the absent line is moved next to
					// the present line so both arrows stay usable.
					int indexForLine = vecEnt0 == null ? i - 1 : i + 1;
					pntPosition[indexForLine] = interPoints.First() + vectPerp.Normal * pixelSize * 40;
				}	
				vectPerp = -vectPerp;
			}
			//Рассчитываем позицию для грипа скоса, только если обе попарно линии разрыва видны
			if (vecEnt0 != null && vecEnt1 != null)
				pntPosition[4] = (vecEnt0.MidPoint + vecEnt1.MidPoint.GetAsVector()) * 0.5;
			
			//Получаем матрицу трансформации (видовые => мировые координаты)
			Matrix3d tfm = GetViewTfm();
			for (int i = 0; i < pntPosition.Length; i++)
			{
				Point3d pntDCS = pntPosition[i];
				//Преобразуем в мировые координаты
				pntPosition[i] = pntPosition[i].TransformBy(tfm);
			}
			vectDir = vectPerp.TransformBy(tfm);
			return true;
		}

		/// <summary>Добавляет рукояти для редактирования объекта.</summary>
		public override bool GetGripPoints(GripPointsInfo info)
		{
			Plane3d plnView = TargetDrawingView?.ViewPlane;
			if (!GetPntAndVectForGrip(out Point3d[] gripPnts, out Vector3d vectDir))
				return false;

			//Грипы левой стрелки ЛР
			McSmartGrip<Break2d> gripLeft = new McSmartGrip<Break2d>(gripPnts[0]);
			gripLeft.Appearance = McBaseGrip.GripAppearance.Square;
			gripLeft.Direction = -vectDir;
			gripLeft.Normal = plnView.Normal;
			gripLeft.MoveGrip = MoveLeftGripArrow;
			info.AppendGrip(gripLeft);
			//Грипы правой стрелки ЛР
			McSmartGrip<Break2d> gripRight = new McSmartGrip<Break2d>(gripPnts[1]);
			gripRight.Appearance = McBaseGrip.GripAppearance.Square;
			gripRight.Direction = vectDir;
			gripRight.Normal = plnView.Normal;
			gripRight.MoveGrip = MoveRightGripArrow;
			info.AppendGrip(gripRight);

			if (m_geomCurves[0].AsCurve() != null)
			{
				//Грипы сдвига первой линии разрыва 
				McSmartGrip<Break2d> gripMoveLeftBreakLine = new McSmartGrip<Break2d>(gripPnts[2]);
				gripMoveLeftBreakLine.MoveGrip = MoveGripSlopeCurves;
				info.AppendGrip(gripMoveLeftBreakLine);
			}
			if (m_geomCurves[1].AsCurve() != null)
			{
				//Грипы для сдвига вторых линий разрыва
				McSmartGrip<Break2d> gripMoveRightBreakLine = new McSmartGrip<Break2d>(gripPnts[3]);
				gripMoveRightBreakLine.MoveGrip = MoveGripSlopeCurves;
				info.AppendGrip(gripMoveRightBreakLine);
			}
			if (m_geomCurves[0].AsCurve() != null && m_geomCurves[1].AsCurve() != null)
			{
				//Грипы скоса линий
				McSmartGrip<Break2d> gripSkewBreakLine = new McSmartGrip<Break2d>(gripPnts[4]);
				gripSkewBreakLine.MoveGrip = MoveGripSkew;
				info.AppendGrip(gripSkewBreakLine);
			}
			if (m_breakType == BreakTypes.Linear)
			{
				if (m_geomCurves[0].AsCurve() != null)
				{
					//Грипы первого линейного разрыва
					McSmartGrip<Break2d> gripLeftFracture = new McSmartGrip<Break2d>(gripPnts[5]);
					gripLeftFracture.MoveGrip = MoveGripLeftFracture;
					info.AppendGrip(gripLeftFracture);
				}
				if (m_geomCurves[1].AsCurve() != null)
				{
					//Грипы второго линейного разрыва
					McSmartGrip<Break2d> gripRightFracture = new McSmartGrip<Break2d>(gripPnts[6]);
					gripRightFracture.MoveGrip = MoveGripRightFracture;
					info.AppendGrip(gripRightFracture);
				}
			}
			return true;
		}

		public void MoveLeftGripArrow(Break2d obj, McBaseGrip g, Vector3d offset)
		{
			obj.TryModify(2);
			TryUpdateCuttingPoints(2 * offset, 0, 1, obj);
		}

		public void MoveRightGripArrow(Break2d obj, McBaseGrip g, Vector3d offset)
		{
			obj.TryModify(2);
			TryUpdateCuttingPoints(2 * offset, 2, 3, obj);
		}

		public void MoveGripSlopeCurves(Break2d obj, McBaseGrip g, Vector3d offset)
		{
			obj.TryModify(2);
			TryUpdateCuttingPoints(offset, 0, 3, obj);
		}

		private void TryUpdateCuttingPoints(Vector3d offset, int index1, int index2, Break2d obj)
		{
			Matrix3d tfm = GetViewTfm();
			//Делаем резервную копию точек
			Point3d[] backUp = new Point3d[4];
			Array.Copy(m_cuttingPoints, backUp, m_cuttingPoints.Length);
			offset = offset.TransformBy(tfm.Inverse());
			// The offset is flattened into the view plane before it is applied to the cutting
			// points.
			offset = offset.ProjectTo(Vector3d.ZAxis, Vector3d.ZAxis);
			obj.m_cuttingPoints[index1] = m_cuttingPoints[index1] + offset;
			obj.m_cuttingPoints[index2] = m_cuttingPoints[index2] + offset;
			//Попробуем обновить объект линии разрыва и в случае провала, откатим действие назад
			if (obj.OnUpdate().IsFailure())
				obj.m_cuttingPoints = backUp;
		}

		public void MoveGripLeftFracture(Break2d obj, McBaseGrip g, Vector3d offset)
		{
			obj.TryModify(2);
			if (Fracture(0, offset, out double percent, out Vector3d vect))
			{
				obj.m_percentMidPntForLinearType = percent;
				obj.m_vectMidPntForLinearType = vect;
			}
		}

		public void MoveGripRightFracture(Break2d obj, McBaseGrip g, Vector3d offset)
		{
			obj.TryModify(2);
			if (Fracture(1, offset, out double percent, out Vector3d vect))
			{
				obj.m_percentMidPntForLinearType = percent;
				obj.m_vectMidPntForLinearType = vect;
			}
		}

		private bool Fracture(int indexCurve, Vector3d offset, out double percent, out Vector3d vect)
		{
			vect = new Vector3d();
			percent = 0;
			EntityGeometry geom = m_geomCurves[indexCurve];
			Curve3d curve = geom.AsCurve();
			double height = McParamManager.GetDoubleParam(8002);
			//Матрица трансформации
			Matrix3d tfm = GetViewTfm();

			//Вычислим координаты центра линии разрыва
			Vector3d vectBrLines = m_cuttingPoints[0] - m_cuttingPoints[1];
			Vector3d vectPerp = GetPerpVectOnViewPln(vectBrLines);
			Point3d midPnt = (curve.EndPoint + curve.StartPoint.GetAsVector()) * 0.5;
			Point3d centerFirstBreakLine = indexCurve == 0 ? midPnt - m_vectMidPntForLinearType : midPnt + m_vectMidPntForLinearType;

			offset = offset.TransformBy(tfm.Inverse());//offset - координаты в мировых
			offset = offset.ProjectTo(Vector3d.ZAxis, Vector3d.ZAxis);

			Line3d vectLine = new Line3d(centerFirstBreakLine + offset, vectPerp);
			//Если создано пересечение перпендикуляра с линией разрыва вида, то проверяем эту косую границу для понимания стрелки на грипе
			if (IntersectBy(geom, vectLine, out List<Point3d> intPoint))
			{
				double distToLeftPointBreakLine = m_pointsBreakCurves[indexCurve * 2].DistanceTo(intPoint[0]);
				double distToRightPointBreakLine = m_pointsBreakCurves[indexCurve * 2 + 1].DistanceTo(intPoint[0]);
				double distBreakLine = geom.Polyline.StartPoint.DistanceTo(geom.Polyline.EndPoint);
				// The kink is refused if it comes within one height (parameter 8002) of either end
				// of the line.
				if (Util.FGT(height, distToRightPointBreakLine, Tol3d.EqualPoint) || Util.FGT(height, distToLeftPointBreakLine, Tol3d.EqualPoint))
					return false;

				double distCenterToPntFirstBreakLine = midPnt.DistanceTo(intPoint[0]);
				// Percent is the kink distance from the centre over the line length. Example: 10
				// from the centre on a 40-long line gives 0.25.
				percent = distCenterToPntFirstBreakLine / distBreakLine;

				Vector3d vectToBreak = intPoint[0] - midPnt;
				vect = indexCurve == 0 ? -vectToBreak : vectToBreak;
				return true;
			}
			return false;
		}

		public void MoveGripSkew(Break2d obj, McBaseGrip g, Vector3d offset)
		{
			obj.TryModify(2);
			Matrix3d tfm = GetViewTfm();
			Point3d deltaPnt = (m_geomCurves[1].AsCurve().StartPoint + m_geomCurves[1].AsCurve().EndPoint.GetAsVector()) * 0.5;
			Vector3d vect = m_pointsBreakCurves[3] - m_pointsBreakCurves[2];

			g.Position.TransformBy(tfm.Inverse());
			//Вычисляем матрицу сдвига для грипа на внешней ЛР
			if (GetMatrixShiftGeometry(out Matrix3d matrix))
				deltaPnt = deltaPnt.TransformBy(matrix);
			//Проецируем точку на плоскость
			Point3d projectDeltaPnt = new LineSeg3d(deltaPnt, offset.TransformBy(tfm.Inverse())).EndPoint.Project(new Plane3d(), Vector3d.ZAxis);
			//Отступ от линии вида
			double dist = projectDeltaPnt.DistanceTo(deltaPnt);
			//Вычисляем необходимый вектор
			Vector3d vectPerp = GetPerpVectOnViewPln(vect);
			// A 15° factor: the skew grip must be dragged past a plane set back by dist·sin15°
			// from the line midpoint.
			double angle = Math.PI * 15 / 180;
			Point3d midPnt = deltaPnt - vectPerp.Normal * (dist * Math.Sin(angle));
			Line3d vectLine = new Line3d(deltaPnt - vectPerp.Normal * (dist * Math.Sin(10)), vect);
			//Если наша точка лежит за плоскостью, то на выход
			if (Util.FGE(new Plane3d(midPnt, vect, Vector3d.ZAxis).SignedDistanceTo(projectDeltaPnt), 0, Tol3d.EqualPoint))
				return;
			//Осуществляем изменение вектора скоса
			obj.m_vectSkew = projectDeltaPnt - deltaPnt;
		}
		#endregion

		#region Интерфейсы Multicad

		public override bool SupportMcStreamSerialization() => true;

		/// <summary>
		/// Чтение данных из потока
		/// </summary>
		public override hresult read(McStream S)
		{
			if (S == null)
				return hresults.e_InvalidArg;
			if (m_originalViewGeometry != null)
				//Очищаем закэшированную геометрию, т.к. до обновления объекта, нам нужна геометрия разорванного вида
				m_originalViewGeometry.Clear();
			//Начинаем чтение с версии файла
			if (!S.GetVersion(out short mj, out short mn))
				return hresults.e_FileBadFormat;
			
			if (mj != 1)
				return hresults.e_FileUnknownVersion;

			if (!S.GetEnumerable(out m_breakType))
				return hresults.e_FileReadFailed;

			if (!S.GetDouble(out m_gapBetweenLines))
				return hresults.e_FileReadFailed;

			if (!S.GetDouble(out m_percentMidPntForLinearType))
				return hresults.e_FileReadFailed;
			if (!S.GetVector(ref m_vectMidPntForLinearType))
				return hresults.e_FileReadFailed;
			if (!S.GetVector(ref m_vectSkew))
				return hresults.e_FileReadFailed;
			if (!S.GetId(ref m_drawingViewId))
				return hresults.e_FileReadFailed;
			if (!S.GetPointArray(ref m_cuttingPoints))
				return hresults.e_FileReadFailed;
			if (!S.GetPointArray(ref m_pointsBreakCurves))
				return hresults.e_FileReadFailed;

			if (!S.GetBool(out bool nullGeomOne))
				return hresults.e_FileReadFailed;
			// A true flag means the geometry slot was written as null. The order of reads must
			// match write exactly.
			if (!nullGeomOne)
				if (!S.GetGeomEnt(ref m_geomCurves[0]))
					return hresults.e_FileReadFailed;

			if (!S.GetBool(out bool nullGeomTwo))
				return hresults.e_FileReadFailed;
			if (!nullGeomTwo)
				if (!S.GetGeomEnt(ref m_geomCurves[1]))
					return hresults.e_FileReadFailed;

			//Читаем номер версии и признак конца текущего блока данных (выполняется для всех read в конце)
			if (!S.ReadVersionBlockEnd())
				return hresults.e_FileReadFailed;

			return hresults.s_OK;
		}

		/// <summary>Запись данных в поток</summary>
		public override hresult write(McStream S)
		{
			if (S == null)
				return  hresults.e_InvalidArg;
			if (m_originalViewGeometry != null)
				//Очищаем закэшированную геометрию, т.к. до обновления объекта, нам нужна геометрия разорванного вида
				m_originalViewGeometry.Clear();
			// Major version 1. read rejects any other major version.
			S.PutVersion(1, 0);
			S.PutEnumerable(m_breakType);
			S.PutDouble(m_gapBetweenLines);
			S.PutDouble(m_percentMidPntForLinearType);
			S.PutVector(m_vectMidPntForLinearType);
			S.PutVector(m_vectSkew);
			S.PutId(m_drawingViewId);
			S.PutPointArray(m_cuttingPoints);
			S.PutPointArray(m_pointsBreakCurves);
			bool nullGeomOne = m_geomCurves[0] == null;
			S.PutBool(nullGeomOne);
			if (!nullGeomOne)
				S.PutGeomEnt(m_geomCurves[0]);
			bool nullGeomTwo = m_geomCurves[1] == null;
			S.PutBool(nullGeomTwo);
			if (!nullGeomTwo)
				S.PutGeomEnt(m_geomCurves[1]);

			S.WriteVersionBlockEnd(); // признак конца блока данных

			return hresults.s_OK;
		}
		#endregion

		/// <summary>Ссылка на связанный видовой экран.</summary>
		public DrawingView TargetDrawingView => TargetDrawingViewId.GetObjectOfType<DrawingView>();

		/// <summary>Id связанного видового экрана (чтение, задание).</summary>
		public McObjectId TargetDrawingViewId
		{
			get { return m_drawingViewId; }
			set
			{
				if (m_drawingViewId == value)
					return;
				// The break is detached from the old view before the ID changes and attached to
				// the new one after, so it is never listed on both views.
				TargetDrawingView?.Detach2dBreak(ID);
				TryModify(2);
				m_drawingViewId = value;

				TargetDrawingView?.Attach2dBreak(ID);
			}
		}
	}
}
