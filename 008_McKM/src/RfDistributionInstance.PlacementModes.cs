/*
 * Serializes one distribution range to and from an McStream, builds its editing grips and dynamic
 * properties, and runs the interactive placement of a distribution along a straight line or a
 * polyline. Range data is written as a version 4 block; the reader also accepts version 3, and a
 * separate version 1 geometry block carries only step count, step length and margin. Each grip
 * callback looks up its range by index on the instance it receives and then edits that range's
 * step, count or schematic offset. Both placement modes take a shared InputJig, redraw the
 * trajectory on each mouse move and recompute the first range's step count from the trajectory
 * length. Each mode may erase the distribution when input is cancelled or when the result is
 * degenerate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Runtime;

using McKM.Resources;

using static McKM.KmUtil;
using static McKM.Resources.Strings;
using System.Diagnostics.Contracts;

namespace McKM
{
	public partial class RfDistributionInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst,
		IRfDependedObjectsUpdater
	{
		/// <summary>Класс, представляющий набор различных положений арматуры системы вложенности, согласно одному указанному диапазону в распределении</summary>
		public partial class RfRange : IMcSerializable, IMcStreamSerializable
		{
			public hresult read(McStream S)
			{
				short version;
				short localVersion;
				// Fails before reading any field if the version header cannot be read, so no
				// member is partly overwritten.
				if (!S.GetVersion(out version, out localVersion))
				{
					return hresult.e_Fail;
				}

				// Мы умеем распознавать versions 3, 4
				if (version != 3 && version != 4)
					return (hresult.e_Fail);
				// Fields are read in exactly the order write puts them, so both methods must
				// change together.
				S.GetInt(out m_iStepsCount);
				S.GetDouble(out m_rStepLength);
				S.GetDouble(out m_rMargin);
				S.GetDouble(out m_rSchematicBarOffset);
				S.GetDouble(out m_rRangeObjectOffset);
				S.GetId(ref m_markNoteId);
				S.GetId(ref m_rangeObjectId);
				McObjectId[] trueArr;
				S.GetIdArr(out trueArr);
				// Only the dimension slots already present in the list are overwritten. Extra
				// stored ids are dropped, and slots beyond the stored array keep their current
				// ids.
				for (int i = 0; i < Math.Min(trueArr.Length, m_listDimensionsIds.Count); i++)
				{
					m_listDimensionsIds[i] = trueArr[i];
				}

				// Offset dimensions exist only when the local version is above zero. For data
				// written without them, the current offset list is left as it is.
				if (localVersion > 0) // для совместимости со старыми моделями
				{
					double[] m_listOffsetDimensionsArr;
					S.GetDoubleArr(out m_listOffsetDimensionsArr);
					m_listOffsetDimensions.Clear();
					m_listOffsetDimensions.AddRange(m_listOffsetDimensionsArr);
				}

				// Only version 4 data has an explicit end-of-block marker to consume; version 3
				// data ends after the last field.
				if (version == 4)
					S.ReadVersionBlockEnd();
				return (hresult.s_Ok);
			}

			public hresult write(McStream S)
			{
				// Always writes version 4 with local version 1, so read takes both the end-marker
				// and offset-array branches for data written here.
				S.PutVersion(4, 1);
				S.PutInt(m_iStepsCount);
				S.PutDouble(m_rStepLength);
				S.PutDouble(m_rMargin);
				S.PutDouble(m_rSchematicBarOffset);
				S.PutDouble(m_rRangeObjectOffset);
				S.PutId(m_markNoteId, McObjectId.TypeModifier.HardRef);   // для распечатки нужны и размеры и марки
				S.PutId(m_rangeObjectId, McObjectId.TypeModifier.HardRef);
				// Works on a copy of the id list. Each non-null id is turned into a hard reference
				// before writing, so the dimensions are kept together with the range, as the mark
				// and range object are.
				var trueArr = m_listDimensionsIds.ToArray();
				for (int i = 0; i < trueArr.Length; i++)
				{
					var dimId = trueArr[i];
					if (dimId.IsNull)
						continue;
					dimId.IsHardRef = true;
					trueArr[i] = dimId;
				}
				S.PutIdArr(trueArr);
				S.PutDoubleArr(m_listOffsetDimensions.ToArray());
				S.WriteVersionBlockEnd();
				return (hresult.s_Ok);
			}

			public bool SupportMcStreamSerialization()
			{
				return true;
			}

			public hresult WriteGeometry(McStream S)
			{
				// The geometry block is independent of the full record and holds only the three
				// values that define the range layout.
				S.PutVersion(1, 0);
				S.PutInt(m_iStepsCount);
				S.PutDouble(m_rStepLength);
				S.PutDouble(m_rMargin);
				S.WriteVersionBlockEnd();
				return (hresult.s_Ok);
			}

			public hresult ReadGeometry(McStream S)
			{
				short version;
				short localVersion;
				if (!S.GetVersion(out version, out localVersion))
				{
					return hresult.e_Fail;
				}

				if (version != 1)
					return (hresult.e_Fail);
				S.GetInt(out m_iStepsCount);
				S.GetDouble(out m_rStepLength);
				S.GetDouble(out m_rMargin);
				S.ReadVersionBlockEnd();
				return (hresult.s_Ok);
			}

			internal void GetGripPoints(GripPointsInfo info, Point3d pntCenter, Matrix3d tfm)
			{
				// The grips are placed on the trajectory frame at the range's distance from the
				// start. The inverse transform is captured so that callbacks can bring grip
				// positions and offsets back into local coordinates.
				var rDistFirstDiap = GetDistanceFromFirstDiapason();
				int diapIdx = Index;
				var tfmInv = tfm.Inverse();
				bool bIsSnapSetcion = m_distribution.ContainsSnapSection();
				// The step and count grips are shifted sideways from the bar axis, by the bar
				// radius for snap sections and otherwise by two grip-grid steps, so they do not
				// overlap.
				double rStepGripOffsetX = bIsSnapSetcion ? m_distribution.SourceRfBar.Radius : info.GripGridStep * 2;
				// Шаг
				if (ElementsCount > 1)
				{
					// The step grip sits one step past the range start and exists only when the
					// range has at least two elements.
					var tfm1 = m_distribution.GetCurveTrajectoryMatrixAtDistance(rDistFirstDiap + StepLength).PreMultiplyBy(tfm);
					var pt1 = pntCenter + Vector3d.XAxis * rStepGripOffsetX;
					var gp1 = new McSmartGrip<RfDistributionInstance>(pt1.TransformBy(tfm1))
					{
						Type = McBaseGrip.GripType.Interactive,
						MouseMove = (RfDistributionInstance obj, InputEventArgs ea, McBaseGrip grip, Vector3d offset) =>
						{
							// грузим рендж
							var m_range = obj.m_listRanges[diapIdx];
							// The drag delta is measured along the trajectory. Without computed
							// input it is snapped to a multiple of 50, for example 73 / 50 = 1.46,
							// which rounds to 1 and gives a delta of 50.
							var dlt = m_range.GetOffsetForGripPoint(grip.Position.TransformBy(tfmInv), offset.TransformBy(tfmInv));
							// отключаем обтяжку
							if (!ea.Computed)
								dlt = Math.Round(dlt / 50) * 50;
							// задаем
							m_range.StepLength += dlt;
							// Snap-section distributions need their handles refixed after each
							// step change.
							if (bIsSnapSetcion)
								obj.FixHandlesForACAD();
						}
					};
					info.AppendGrip(gp1);
				}

				// Количество шагов
				double rLng = Length;
				// The count grip sits at the end of the range, at start distance plus range
				// length.
				var tfm2 = m_distribution.GetCurveTrajectoryMatrixAtDistance(rDistFirstDiap + rLng).PreMultiplyBy(tfm);
				var pt2 = pntCenter - Vector3d.XAxis * rStepGripOffsetX;
				var gp2 = new McSmartGrip<RfDistributionInstance>(pt2.TransformBy(tfm2))
				{
					Appearance = McBaseGrip.GripAppearance.Square,
					Direction = Vector3d.YAxis.TransformBy(tfm2),
					MoveGrip = (RfDistributionInstance obj, McBaseGrip grip, Vector3d offset) =>
					{
						// грузим рендж
						var m_range = obj.m_listRanges[diapIdx];
						var rLng2 = rLng + m_range.GetOffsetForGripPoint(grip.Position.TransformBy(tfmInv), offset.TransformBy(tfmInv));
						// The new step count is the dragged length divided by the step, truncated
						// by the cast. For example, a length of 1000 plus a drag of 180 with a
						// step of 200 gives (int)5.9 = 5.
						m_range.StepsCount = (int)(rLng2 / m_range.StepLength);
					}
				};
				info.AppendGrip(gp2);

				// The schematic bar offset grip is offered only in schematic mode on a
				// straight-line trajectory.
				if (m_distribution.m_presentationMode == RfPresentationMode.Schematic &&
					m_distribution.m_distributionTrajectoryGeom.LineSeg != null)
				{
					var pt3 = (pntCenter + Vector3d.YAxis * (rDistFirstDiap + SchematicBarOffset)).TransformBy(tfm);
					var gp3 = new McSmartGrip<RfDistributionInstance>(pt3)
					{
						Appearance = McBaseGrip.GripAppearance.Square,
						Direction = Vector3d.YAxis.TransformBy(tfm),
						MoveGrip = (RfDistributionInstance obj, McBaseGrip grip, Vector3d offset) =>
						{
							// The offset is moved into the object's own coordinate system so that
							// only its Y component changes the schematic offset.
							obj.GetInversedECS(out var inversedEcs);
							offset = offset.TransformBy(inversedEcs);
							obj.m_listRanges[diapIdx].SchematicBarOffset += Vector3d.YAxis.DotProduct(offset);
						}
					};
					info.AppendGrip(gp3);
				}
			}

			private double GetOffsetForGripPoint(Point3d gripPos, Vector3d offset)
			{
				// Projects the offset onto the unit direction of the trajectory's first derivative
				// at the point nearest the grip. The result is the signed distance the grip moved
				// along the trajectory.
				var normalToCurve = m_distribution.m_distributionTrajectoryGeom.AsCurve().GetClosestPointTo(gripPos, Tol).Deriv(1).GetNormal();
				return normalToCurve.DotProduct(offset);
			}

			public ICollection<McDynamicProperty> GetProperties()
			{
				List<McDynamicProperty> list = new List<McDynamicProperty>();
				list.Add(GetProperty("DiapStep"));
				list.Add(GetProperty("DiapStepsCount"));
				// GetProperty returns null for the margin of the first range, so the margin is
				// added only for ranges after the first.
				McDynamicProperty property = GetProperty("DiapMargin");
				if (property != null)
					list.Add(property);
				list.Add(GetProperty("DiapMNStr1"));
				list.Add(GetProperty("DiapMNStr2"));
				return list;
			}

			public RfDynamicProperty GetProperty(string name)
			{
				// Property ids use the zero-based range index so that callers can refresh them as
				// "DiapStep" + Index. Display names and the category use the one-based number.
				int i = Index;
				int updatedIndex = i + 1;



				string category = string.Format("{0} {1}", Strings.Diapason, updatedIndex);
				switch (name)
				{
					case "DiapStep":
						return new RfDoubleProperty("DiapStep" + i, string.Format("{0} {1}", Strings.Step, updatedIndex), category, () => StepLength, SetStepLength);
					case "DiapStepsCount":
						return new RfIntProperty("DiapStepsCount" + i, string.Format("{0} {1}", Strings.StepsCount, updatedIndex), category, () => StepsCount, SetStepsCount);
					case "DiapMargin":
						if (i > 0)
							return new RfDoubleProperty("DiapMargin" + i, string.Format("{0} {1}", Strings.Margin, updatedIndex), category, () => Margin, SetMargin);
						break;
					case "DiapMNStr1":
						// The mark strings are read-only because they have no setter, and they are
						// hidden from the property grid.
						RfStringProperty p1 = new RfStringProperty("DiapMNStr1" + i, "Mark Str1" + updatedIndex, category, GetMarkName1, null);
						p1.SetBrowsable(false);
						return p1;
					case ("DiapMNStr2"):
						RfStringProperty p2 = new RfStringProperty("DiapMNStr2" + i, "Mark Str2" + updatedIndex, category, GetMarkName2, null);
						p2.SetBrowsable(false);
						return p2;
				}

				return null;
			}
		}


		private class LinearPlacementMode
		{
			/// <summary>
			/// These command ids double as keyword ids in the jig. The orientation ids also select
			/// the default command in BuildActualCommands.
			/// </summary>
			private const int STEP_AMOUNT_CMD_ID = 1;
			private const int FREELY_CMD_ID = 2;
			private const int PERPENDICULARLY_CMD_ID = 3;

			private readonly InputJig m_jig;
			private readonly RfDistributionInstance m_distribution;
			private readonly LineSeg3d m_lineTrajectory;
			/// <summary>
			/// The trajectory starts perpendicular to a linear host object and is counted by number
			/// of elements.
			/// </summary>
			private bool m_bIsPerpendicular = true;
			private bool m_byCount = true;

			public LinearPlacementMode(RfDistributionInstance distrib, InputJig jig)
			{
				m_jig = jig;
				m_distribution = distrib;
				m_lineTrajectory = new LineSeg3d();
			}

			public void RunMode()
			{
				_RunMode();
				// A zero-length line, or a single element with no additional step, cannot form a
				// distribution, so the entity is erased.
				if (m_lineTrajectory.Length.FEQ(0))
					m_distribution.DbEntity.Erase();
				// Защита от некорректной постройки
				if (m_distribution.FirstDiapason.ElementsCount == 1 && m_distribution.AdditionalStep.FEQ(0))
					m_distribution.DbEntity.Erase();
			}

			private void BuildActualCommands()
			{
				// The current orientation is the default command. The step/amount keyword offers
				// the input mode that is not active.
				int currentCmdId = m_bIsPerpendicular ? PERPENDICULARLY_CMD_ID : FREELY_CMD_ID;
				var cmdBuilder = m_jig.BuildCommand(-1, currentCmdId);
				if (m_byCount)
					cmdBuilder.Add(STEP_AMOUNT_CMD_ID, Step, "S");
				else
					cmdBuilder.Add(STEP_AMOUNT_CMD_ID, Amount, "A");
				// The Freely and Perpendicularly options are offered only when there is a linear
				// base bar or linear object to be perpendicular to.
				if (ContainsLinearObject(out _))
				{
					cmdBuilder.Add(FREELY_CMD_ID, Freely, "F");
					cmdBuilder.Add(PERPENDICULARLY_CMD_ID, Perpendicularly, "P");
				}
				cmdBuilder.Complete();
			}

			private void _RunMode()
			{
				var excludeIds = new List<McObjectId>();
				if (m_distribution.HostGroup != null)
					foreach (var view in m_distribution.HostGroup.GetViewsInstancesByDoc(null, true, true))
						excludeIds.Add(view.ID);
				excludeIds.Add(m_distribution.ID);
				excludeIds.Add(m_distribution.SourceDbEntity.ID);
				m_jig.ExcludeObjects(excludeIds);
				m_jig.DashLine = true;
				m_jig.OnCommand = null;
				m_jig.MouseMove = OnMouseMove;

				while (true)
				{
					m_jig.SetInputOptions(InputJig.InputReturnMode.NotNull);
					m_jig.ForceInputNumbers = true;
					BuildActualCommands();

					var boundBlockOfCatcheableObject = m_distribution.GetSourceObjectBoundBlock();
					var sourceRfBar = m_distribution.SourceRfBar;
					Point3d nearestPoint;
					// Section bars start from the centre of the source bounds. Other sources start
					// from the point on the source nearest that centre.
					if (sourceRfBar != null && sourceRfBar.IsSection)
						nearestPoint = boundBlockOfCatcheableObject.Center;
					else
						nearestPoint = m_distribution.SourceDbEntity.GetNearestPoint(boundBlockOfCatcheableObject.Center);
					m_lineTrajectory.StartPoint = nearestPoint;

					var message = m_byCount ? SpecifyAmount : SpecifyStep;
					var inputResult = m_jig.GetPoint(message, nearestPoint);
					switch (inputResult.Result)
					{
						case InputResult.ResultCode.Normal:
							break;
						// Cancel and Enter discard the new distribution. Any other non-normal
						// result leaves the loop without erasing.
						case InputResult.ResultCode.Cancel:
						case InputResult.ResultCode.Enter:
							m_distribution.DbEntity.Erase();
							return;
						default:
							return;
					}

					var commandEventArgs = m_jig.GetCommand();
					commandEventArgs.Continue = false;
					if (commandEventArgs.CommandID == -1)
					{
						// Typed text in count mode is the number of elements, and steps are one
						// fewer. Typing 5 sets 4 steps and ends placement. Typing 1 gives 0 steps,
						// so nothing is set and input continues.
						if (m_byCount && int.TryParse(commandEventArgs.UserInput, out int amount))
						{
							amount--;
							if (amount > 0)
							{
								m_distribution.FirstDiapason.SetStepsCount(amount);
								return;
							}
						}
						else if (!m_byCount && Util.ToDoubleEx(commandEventArgs.UserInput, out double userStep))
						{
							m_distribution.FirstDiapason.SetStepLength(userStep);
							m_byCount = true;
						}
						// The two properties are refreshed so that the property panel follows the
						// typed value.
						var index = m_distribution.FirstDiapason.Index;
						m_distribution.UpdateWithProperties("DiapStep" + index, "DiapStepsCount" + index);
						continue;
					}
					if (commandEventArgs.CommandID == STEP_AMOUNT_CMD_ID)
					{
						m_byCount = !m_byCount;
					}
					else if (commandEventArgs.CommandID == FREELY_CMD_ID)
					{
						m_bIsPerpendicular = false;
					}
					else if (commandEventArgs.CommandID == PERPENDICULARLY_CMD_ID)
					{
						m_bIsPerpendicular = true;
					}
				}
			}

			private bool ContainsLinearObject(out LineSeg3d lineSeg)
			{
				// A linear base bar is checked before any other linear object.
				if (m_distribution.ContainsLinearBaseRfBar(out lineSeg))
					return true;
				if (m_distribution.ContainsLinearObject(out lineSeg))
					return true;
				return false;
			}

			private void OnMouseMove(object sender, InputEventArgs e)
			{
				// The object must be opened for modification before the trajectory and range are
				// changed during the preview.
				m_distribution.TryModify();
				if (m_bIsPerpendicular && ContainsLinearObject(out LineSeg3d isLinearObjExists))
				{
					// In perpendicular mode the end point is the start point plus the cursor
					// offset projected on the direction perpendicular to the linear object.
					var lineDirection = isLinearObjExists.Direction;
					lineDirection = lineDirection.GetPerpendicularVector();
					var vecNorm = lineDirection.GetNormal();
					var tempLine = e.Point - m_lineTrajectory.StartPoint;
					double dbScalTemp = vecNorm.DotProduct(tempLine);
					// A zero projection is replaced by 0.1 so that the trajectory never collapses
					// to zero length while the cursor is on the line.
					if (Math.Abs(dbScalTemp).FEQ(0))
						dbScalTemp = 0.1;
					m_lineTrajectory.EndPoint = m_lineTrajectory.StartPoint + vecNorm * dbScalTemp;
					m_distribution.SetTrajectoryGeometry(m_lineTrajectory);
				}
				else
				{
					m_lineTrajectory.EndPoint = e.Point;
					m_distribution.SetTrajectoryGeometry(m_lineTrajectory);
				}
				// In count mode the step length is fixed and the count is the truncated length
				// divided by the step. In step mode the whole length becomes one step, for example
				// 437 snaps to 450 without computed input.
				if (m_byCount)
					m_distribution.FirstDiapason.StepsCount = (int)(m_lineTrajectory.Length / m_distribution.FirstDiapason.StepLength);
				else
				{
					var current = m_lineTrajectory.Length;
					if (!e.Computed)
						current = Math.Round(current / 50) * 50;
					m_distribution.FirstDiapason.StepLength = current;
				}
				var index = m_distribution.FirstDiapason.Index;
				m_distribution.UpdateWithProperties("DiapStep" + index, "DiapStepsCount" + index);
			}
		}

		private class PolylinePlacementMode
		{
			/// <summary>
			/// The enum values 1 to 3 are also the jig command ids, and OnCommand casts the
			/// received id straight back to this enum.
			/// </summary>
			private enum BuildMode { Line = 1, Arc, Contour }

			/// <summary>
			/// This is the trajectory currently stored on the distribution. During a drag it is the
			/// preview, not only the committed vertices in m_plActualTrajectory.
			/// </summary>
			public Polyline3d LocalTrajectory
			{
				get
				{
					return m_distribution.m_distributionTrajectoryGeom.Polyline;
				}
			}

			private readonly InputJig m_jig;

			private readonly McTransientGraphics m_transientGraphics;

			private readonly RfDistributionInstance m_distribution;

			private BuildMode m_buildMode = BuildMode.Line;

			private readonly Polyline3d m_plActualTrajectory;

			public PolylinePlacementMode(RfDistributionInstance distrib, InputJig jig)
			{
				m_jig = jig;
				m_distribution = distrib;
				m_plActualTrajectory = new Polyline3d();
				m_transientGraphics = new McTransientGraphics();
			}

			public void RunMode()
			{
				_RunMode();
				m_transientGraphics.HideAll();
				// Erases the distribution if the polyline ended with no segments, for example when
				// input is cancelled before a second point.
				if (LocalTrajectory.Segments.Count == 0)
					m_distribution.DbEntity.Erase();
			}

			private void _RunMode()
			{
				var excludeIds = new List<McObjectId>();
				if (m_distribution.HostGroup != null)
					foreach (var view in m_distribution.HostGroup.GetViewsInstancesByDoc(null, true, true))
						excludeIds.Add(view.ID);
				excludeIds.Add(m_distribution.ID);
				excludeIds.Add(m_distribution.SourceDbEntity.ID);
				m_jig.ExcludeObjects(excludeIds);
				// Keyword selection goes through OnCommand, which only switches m_buildMode. The
				// loop then rebuilds the prompts with that mode as the default.
				m_jig.OnCommand = OnCommand;

				var boundBlockOfCatcheableObject = m_distribution.GetSourceObjectBoundBlock();
				var nearestPoint = m_distribution.SourceDbEntity.GetNearestPoint(boundBlockOfCatcheableObject.Center);
				// The committed polyline starts at the point on the source nearest the centre of
				// its bounds.
				m_plActualTrajectory.Points.Add(nearestPoint);

				InputResult inputResult;
				do
				{
					m_jig.MouseMove = OnMouseMove;
					// Commands are rebuilt on every pass so that the active build mode stays the
					// default.
					m_jig.BuildCommand(-1, (int)m_buildMode)
						.Add((int)BuildMode.Line, Linear, "L")
						.Add((int)BuildMode.Arc, Arc, "A")
						.Add((int)BuildMode.Contour, Contour, "C")
						.Complete();
					inputResult = null;
					switch (m_buildMode)
					{
						case BuildMode.Line:
							inputResult = m_jig.GetPoint(SpecifyNextPoint, m_plActualTrajectory.Points.LastPoint);
							if (inputResult.Result == InputResult.ResultCode.Normal)
								m_plActualTrajectory.Points.Add(inputResult.Point);
							break;

						case BuildMode.Arc:
							inputResult = m_jig.GetPoint(SpecifyNextPoint, m_plActualTrajectory.Points.LastPoint);
							if (inputResult.Result == InputResult.ResultCode.Normal)
								AddArcSegmentToPolyline(m_plActualTrajectory, inputResult.Point);
							break;

						case BuildMode.Contour:
							m_jig.MouseMove = null;
							// прячем промежуточную полилинию
							m_transientGraphics.HideAll();
							// необходимо сбросить, чтобы полилиния, по которой строилось распределение, была валидной в AcceptSelectionCommand
							ResetPolyline();
							// Committing the reset polyline changes the step count, so that
							// property is refreshed before selection starts.
							int index = m_distribution.FirstDiapason.Index;
							m_distribution.UpdateWithProperties("DiapStepsCount" + index);
							// инициируем Jig
							inputResult = m_jig.SelectObject(SpecifyContour);
							// Only a DbGeometry object that can be turned into a curve is accepted
							// as a contour. Any other result falls through, and the loop
							// continues.
							if (inputResult.Result == InputResult.ResultCode.Normal &&
								inputResult.SnapedObjectId.IdentifiesObjectOfType<DbGeometry>())
							{
								var crv3d = inputResult.SnapedObjectId.GetObjectOfType<DbGeometry>().Geometry.AsCurve();
								if (crv3d != null)
								{
									// начинаем задавать полилинию
									m_plActualTrajectory.Vertices.Reset(true); // отменяем последующие сегменты
									m_plActualTrajectory.AddGeometry(crv3d);
									m_jig.BuildCommand(2, -1).Add(1, Yes, "Y").Add(2, No, "N").Complete();
									m_jig.GetTextInput(NeedSpecifyBasePoint);
									var commandArgs = m_jig.GetCommand();
									// A Yes/No answer gives id 1 or 2. An id of -1 means neither
									// was chosen, and the distribution is erased.
									if (commandArgs.CommandID == -1)
									{
										m_distribution.DbEntity.Erase();
										return;
									}
									// The orientation is fixed before the optional base point
									// move, so the moved polyline keeps a start near the source.
									TryInvertDistribution();
									if (commandArgs.CommandID == 1)
									{
										m_jig.MouseMove = OnBasePointMouseMove;
										m_jig.SetCommands("");
										inputResult = m_jig.GetPoint(SpecifyBasePoint);
										if (inputResult.Result == InputResult.ResultCode.Cancel)
										{
											m_distribution.DbEntity.Erase();
											return;
										}
										// The polyline is moved so that its first point lands on
										// the picked base point.
										if (inputResult.Result == InputResult.ResultCode.Normal)
											m_plActualTrajectory.TransformBy
												(Matrix3d.Displacement(inputResult.Point - m_plActualTrajectory.Points.FirstPoint));
									}
									ResetPolyline();
									return; // завершаем, т.к. построили распределение с помощью контура
								}
							}
							break;
					}

					// inputResult stays null only if m_buildMode holds a value outside the three
					// handled modes.
					if (inputResult == null)
					{
						return;
					}
				}
				// The loop ends on Cancel or Enter. A cancelled line or arc step keeps the
				// segments already committed.
				while (inputResult.Result != InputResult.ResultCode.Cancel &&
					inputResult.Result != InputResult.ResultCode.Enter);
				// вычисляем количество шагов
				ResetPolyline();
			}

			// переключение режима построения
			private void OnCommand(object sender, CommandEventArgs e)
			{
				// Stops further handling of the keyword and switches the build mode by its id.
				e.Continue = false;
				m_buildMode = (BuildMode)e.CommandID;
			}

			private void OnBasePointMouseMove(object sender, InputEventArgs e)
			{
				// смещаем начальную точку с указанной
				var tfm = e.Point - m_plActualTrajectory.Points.FirstPoint;
				m_plActualTrajectory.TransformBy((Matrix3d)tfm);
				ResetPolyline();
				RedrawTrajectory();
				// по всем изменениям тоже пересчет
				var index = m_distribution.FirstDiapason.Index;
				m_distribution.UpdateWithProperties("DiapStepsCount" + index);
			}

			private void OnMouseMove(object sender, InputEventArgs e)
			{
				// строим временный маршрут
				Polyline3d tmpLine = new Polyline3d(m_plActualTrajectory);
				switch (m_buildMode)
				{
					case BuildMode.Line:
						tmpLine.Points.Add(e.Point);
						break;

					case BuildMode.Arc:
						AddArcSegmentToPolyline(tmpLine, e.Point);
						break;
				}
				m_distribution.SetTrajectoryGeometry(tmpLine);
				RedrawTrajectory();
				// по всем изменениям тоже пересчет
				m_distribution.FirstDiapason.StepsCount = (int)(LocalTrajectory.Length / m_distribution.FirstDiapason.StepLength);
				var index = m_distribution.FirstDiapason.Index;
				m_distribution.UpdateWithProperties("DiapStepsCount" + index);
			}

			/// <summary>Добавляет новый сегмент в полилинию</summary>
			/// <param name="pline">Полилиния, в которую необходимо вставить дугу</param>
			/// <param name="point">Точка, через которую должна пройти дуга</param>
			private static void AddArcSegmentToPolyline(Polyline3d pline, Point3d point)
			{
				// With no points there is no start to attach an arc to.
				if (pline.Points.Count == 0)
					return;
				var tolerance = KmUtil.Tol;
				// вычисляем первое направление касательной
				Point3d startPoint = pline.Points.LastPoint; // начальная точка сегмента
				Vector3d vecDirection = point - startPoint;
				Vector3d vecPrevDirection;
				// If there is no tangent at the last point, as with a single point, the X axis is
				// used as the incoming direction.
				if (!pline.GetFirstDeriv(startPoint, out vecPrevDirection, tolerance))
					vecPrevDirection = Vector3d.XAxis;
				// вычисляем угол между начальной касательной и хордой сегмента
				Vector3d vecDirPro = vecPrevDirection.CrossProduct(vecDirection);
				double dDir = RfUtil.SignD(vecDirPro.Z);
				// The bulge is the tangent of half the angle between the incoming tangent and the
				// chord. The sign comes from the turn direction in Z. Incoming along X with a
				// chord to (1,1) gives tan(22.5°) ≈ 0.414, a 90° arc turning left.
				double dAng = Math.Tan(vecPrevDirection.GetAngleTo(vecDirection) / 2);
				pline.Segments.SetBulgeAt((uint)(pline.Points.Count - 1), dDir * dAng);
				pline.Points.Add(point);
			}

			private void TryInvertDistribution()
			{
				var boundingBox = m_distribution.SourceDbEntity.BoundingBox;
				var minPoint = boundingBox.GetMinimumPoint();
				var maxPoint = boundingBox.GetMaximumPoint();
				Polyline3d bbPoly = Polyline3d.CreateRectangle(minPoint, maxPoint);
				// The closest points between the trajectory and the rectangle of the source's
				// bounding box show which end touches the source.
				m_plActualTrajectory.GetClosestPointTo(bbPoly, out Point3dOnCurve actTrPt, out Point3dOnCurve bbPt);
				var actLogLstInterval = m_plActualTrajectory.GetInterval();
				// реверсируем распределение, если начало распределения находится на принимающем объекте
				if (actTrPt.Parameter / actLogLstInterval.Upper >= 0.7)
					m_plActualTrajectory.ReverseParam();
			}

			private void ResetPolyline()
			{
				m_distribution.SetTrajectoryGeometry(m_plActualTrajectory);
				// Commits the polyline and derives the step count as its truncated length divided
				// by the first range's step.
				m_distribution.FirstDiapason.StepsCount = (int)(LocalTrajectory.Length / m_distribution.FirstDiapason.StepLength);
			}

			private void RedrawTrajectory()
			{
				m_transientGraphics.HideAll();
				// The stored trajectory is in the object's coordinate system. A copy is moved into
				// the ECS before it is shown as gray transient graphics.
				m_distribution.GetECS(out var ecs);
				Polyline3d decbinEcsPline = new Polyline3d(LocalTrajectory);
				decbinEcsPline.TransformBy(ecs);
				var geom = new EntityGeometry(decbinEcsPline) { Color = System.Drawing.Color.Gray };
				m_transientGraphics.Show(new List<EntityGeometry>() { geom });
			}
		}
	}
}
