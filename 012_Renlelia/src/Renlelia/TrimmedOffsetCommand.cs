/*
 * Runs an interactive trimmed offset command. offset() shows the current settings and asks for a
 * distance or an option (Through, Erase, Layer). Then SelectObjectAndOffsetPointMode repeatedly
 * gets the source geometry: either the curves picked in the active sketch, merged with touching
 * sketch geometry into polylines, or a single picked object. The mouse moves a preview, and each
 * click adds the offset entities inside one undo point. The offset is computed on a normalized
 * copy of the curve, and results are cached per distance. The command lives in one static instance
 * that keeps its state between runs. OffsetDist and OffsetGapType mirror system variables, and a
 * negative distance means offset through the picked point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Geometry.Extensions;
using Pelvira.Graphics;
using Pelvira.Mc3D;
using Pelvira.Mc3D.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Text;
using Pelvira.Units;
using Multicad.UserInterface;
using System.Collections;
using System.Globalization;
using Renlelia.Properties;

using Res	=	Renlelia.Properties.Resources;

namespace Renlelia
{
	public partial class TrimmedOffsetCommand
	{
		/// <summary>
		/// Keeps the source entities, the curve built from them, a copy normalized by
		/// GetNormalizationTransform, and the last offset result with the distance it was computed
		/// for.
		/// </summary>
		private class SelectedGeometryContainer
		{
			public readonly DbGeometry[] m_geomArr;
			public readonly Curve3d			m_curve;
			public readonly Curve3d			m_normalizedCurve;
			/// <summary>
			/// Rebuilt on each recomputation, as the normalized curve rotated into the XY plane of
			/// the offset plane.
			/// </summary>
			public Curve3d			m_normalizedCurve_xy;
			public readonly Matrix3d		m_xform;
			public readonly Matrix3d		m_xformInv;

			/// <summary>
			/// The cache key is the signed final distance. Moving the cursor without changing that
			/// distance reuses the list.
			/// </summary>
			private double							m_lastCachedDistance;
			private List<Curve3d>	m_lastCachedResult;

			public SelectedGeometryContainer( DbGeometry dbGeom ) :
				this( new DbGeometry[] { dbGeom }, dbGeom.Geometry.AsCurve() )
			{
			}

			public SelectedGeometryContainer( DbGeometry[] dbGeomArr, Curve3d curve )
			{
				// Empty or null input is reported as a NullReferenceException, so callers have to
				// pass at least one entity and a curve.
				if( dbGeomArr == null || dbGeomArr.Length == 0 )
					throw new NullReferenceException( "dbGeom is null" );

				if( curve == null )
					throw new NullReferenceException( "Curve in geometry is null" );

				// A polyline that holds only one spline segment is replaced by that segment, so
				// the spline path of the offset code is used instead of the polyline path.
				if( curve is Polyline3d )
				{
					var pl3d = (Polyline3d)curve;
					if( pl3d.Segments.HasSplines() && pl3d.Segments.Count == 1 )
						curve = pl3d.Segments[ 0 ];
				}

				m_geomArr					=	dbGeomArr;
				m_curve						=	curve;

				// The return value is ignored. For a curve that collapses to one point, the
				// identity transforms leave the normalized copy the same as the original.
				TrimmedOffsetCommand.GetNormalizationTransform( curve, out m_xform, out m_xformInv );
				m_normalizedCurve	=	(Curve3d)curve.Clone();
				m_normalizedCurve.TransformBy( m_xform );

				// Knots and interval are scaled by the same factor as the geometry, so the
				// spline's parameter range follows its new size.
				double scale			=	m_xform.GetScale();
				TransformSplinesKnotsAndInterval( m_normalizedCurve, scale );
			}

			/// <summary>
			/// Convenience overload that drops the closest point and the normal.
			/// </summary>
			public bool GetOffsetCurves( Point3d point, MultipliedDistance staticDistance, Tolerance tol,
			                             out List<Curve3d> result, out double dist )
			{
				Point3dOnCurve temp;
				Vector3d temp2;
				return GetOffsetCurves( point, staticDistance, tol, out result, out temp, out temp2, out dist );
			}

			public bool GetOffsetCurves( Point3d point, MultipliedDistance staticDistance, Tolerance tol,
			                             out List<Curve3d> result, out Point3dOnCurve pntOnCrv, out Vector3d crvNormal, out double resultDist )
			{
				return GetTrimmedOffsetByPoint( point, staticDistance, tol, out result, out pntOnCrv, out crvNormal, out resultDist );
			}

			/// <summary>
			/// Returns null when the offset fails or gives no curves. Otherwise it returns one new
			/// DbGeometry per curve, with the display properties of the first source entity.
			/// </summary>
			public List<DbGeometry> CalculateOffsetAndCreateGeometry( Point3d point, MultipliedDistance staticDist, Tolerance tol, out double dist )
			{
				List<Curve3d> curves;
				if( false == GetOffsetCurves( point, staticDist, tol, out curves, out dist ) ||
				    curves.Count == 0 )
					return null;

				var resultList = ( from c in curves
														select new DbGeometry { Geometry = (EntityGeometry)c } ).ToList();

				resultList.ForEach( g => SelectedGeometryContainer.CopyGeomPropetries( m_geomArr[ 0 ].DbEntity, g.DbEntity ) );
				
				return resultList;
			}

			/// <summary>
			/// функция разбивает все сплайны внутри полилиний на отдельные сплайны
			/// </summary>
			/// <param name="curves"></param>
			/// <returns></returns>
			public static List<Curve3d> SplitSplinesFromPolylines( List<Curve3d> curves )
			{
				var result	=	new List<Curve3d>();

				// Every polyline that holds a spline is replaced by all of its segments, line and
				// arc segments included. Other curves, and polylines without splines, pass through
				// unchanged.
				foreach( var crv in curves )
				{
					var pl	=	crv as Polyline3d;
					if( pl != null && pl.Segments.HasSplines() )
						foreach( var s in pl.Segments )
							result.Add( s );
					else
						result.Add( crv );
				}

				return result;
			}

			/// <summary>
			/// Copies six display properties between database entities, Visibility among them, for
			/// entities that will be added to the document.
			/// </summary>
			public static void CopyGeomPropetries( McDbEntity from, McDbEntity to )
			{
				to.Color			=	from.Color;
				to.Visibility		=	from.Visibility;
				to.LineType			=	from.LineType;
				to.LineTypeName		=	from.LineTypeName;
				to.LineTypeScale	=	from.LineTypeScale;
				to.LineWeight		=	from.LineWeight;
			}

			/// <summary>
			/// Preview version of the copy. It targets an EntityGeometry, maps LineWeight to
			/// Weight, and does not copy Visibility.
			/// </summary>
			public void CopyGeomProperties( EntityGeometry to )
			{
				McDbEntity from	=	m_geomArr[ 0 ].DbEntity;

				to.Color			=	from.Color;
				to.LineType			=	from.LineType;
				to.LineTypeName		=	from.LineTypeName;
				to.LineTypeScale	=	from.LineTypeScale;
				to.Weight			=	from.LineWeight;
			}

			/// <summary>
			/// Works only on SplineEnt3d, and does nothing when the scale is 1 within tolerance.
			/// With scale 0.1, knots [0,0,1,2,2] become [0,0,0.1,0.2,0.2] and the interval is
			/// scaled the same way. NURBS fit data is purged after the knots change.
			/// </summary>
			static void TransformSplinesKnotsAndInterval( Curve3d curve, double scale )
			{
				var spline	=	curve as SplineEnt3d;
				if( spline == null || Util.FEQ( scale, 1.0 ) ) return;

				Interval interval	=	spline.GetInterval();
				interval	=	new Interval( interval.Lower * scale, interval.Upper * scale );

				for( int i = 0; i < spline.NumKnots; ++i )
					spline.SetKnotAt( i, spline.KnotAt( i ) * scale );
				spline.SetInterval( interval );

				var nurbs	=	spline as NurbCurve3d;
				if( nurbs != null )
					nurbs.PurgeFitData();
			}

			/// <summary>
			/// Reads the plane and the signed distance in world space, and computes the offset only
			/// when the distance has changed. The offset runs on the normalized curve after it is
			/// rotated into an XY plane, with +Z as the normal. Results are then mapped back to
			/// world space.
			/// </summary>
			private bool GetTrimmedOffsetByPoint( Point3d point, MultipliedDistance	staticDistance, Tolerance tol,
			                                   out List<Curve3d> result, out Point3dOnCurve pntOnCrv, out Vector3d crvNormal,
			                                   out double resultDist )
			{
				result		=	null;
				pntOnCrv	=	null;
				crvNormal	=	Vector3d.Identity;
				resultDist	=	0.0;

				// The plane comes from the first source entity. If no plane can be found, there is
				// nothing to offset.
				Plane3d plane	=	GetCurvePlane( m_geomArr[ 0 ], m_curve, tol );
				if( null == plane ) return false;

				double distance	=	GetOffsetDistanceByPoint( point, m_curve, plane, tol, out pntOnCrv, out crvNormal );

				// With a fixed distance, the cursor keeps only its side. The value becomes the
				// fixed distance times that side's multiplier.
				if( staticDistance != null )
					distance	=	staticDistance.GetMultipliedDistanceWithSign( distance );

				resultDist	=	distance;
				if( m_lastCachedDistance != resultDist ) // если расстояния разные - пересчитываем
				{
					m_lastCachedDistance	=	resultDist;

					// The world distance is converted into normalized units. For a curve whose
					// largest extent is 200 the scale is 0.005, so a distance of 10 becomes 0.05.
					double scale	=	m_xform.GetScale();
					distance		*=	scale;

					// The plane goes through the origin, because the normalized curve is centered
					// there. Only its normal orientation matters.
					var normPlane	=	new Plane3d( Point3d.Origin, plane.Normal );
					var xform		=	Matrix3d.WorldToPlane( normPlane );
					m_normalizedCurve_xy	=	(Curve3d)m_normalizedCurve.Clone();
					m_normalizedCurve_xy.TransformBy( xform );

					result				=	GetTrimmedOffset( m_normalizedCurve_xy, distance, Vector3d.ZAxis,
																				tol, TrimmedOffsetCommand.OffsetGapType );
					if( result == null ) result = new List<Curve3d>();

					Matrix3d tfmToWld	=	Matrix3d.PlaneToWorld( normPlane );
					// PreMultiplyBy makes the combined matrix apply PlaneToWorld first and
					// m_xformInv second. This undoes the rotation, then the scale and shift.
					tfmToWld			=	tfmToWld.PreMultiplyBy( m_xformInv );

					result				=	SplitSplinesFromPolylines( result );
					result.ForEach( c => c.TransformBy( tfmToWld ) );
					// The scale of tfmToWld is the inverse normalization factor, so spline knots
					// get back their world-size spacing.
					result.ForEach( c => TransformSplinesKnotsAndInterval( c, tfmToWld.GetScale() ) );

					m_lastCachedResult	=	result;
				}
				else
					result	=	m_lastCachedResult;

				// A failed or empty offset is also cached, and is reported as false.
				return result != null && result.Count > 0;
			}
		}


		private enum LayerType { Current, Source }

		private const string LastMainCmdValName = "LastMainCmd";

		/// <summary>
		/// One instance is shared by every run of the command, so settings such as Erase and Layer
		/// stay between runs.
		/// </summary>
		private static TrimmedOffsetCommand m_instance = null;
		private static readonly SplineApproximationHelper	m_splineApproxHelper = new SplineApproximationHelper();

		/// <summary>
		/// A negative value means Through mode, where the cursor alone sets the distance. offset()
		/// and SetSavedDistanceToMainCommands reload it from the OffsDist system variable.
		/// </summary>
		private static double						OffsetDist				=	-1.0;
		/// <summary>
		/// Set from the OffsetGapType system variable on each run, and passed to every trimmed
		/// offset call.
		/// </summary>
		private static GeOffsetCrvExtType	OffsetGapType			=	GeOffsetCrvExtType.Circle;

		/// <summary>
		/// Допусковое значение
		/// </summary>
		private Tolerance						m_tol;

		/// <summary>
		/// Стэк unduPoint'ов, выполненных во время команды
		/// </summary>
		private readonly Stack<McUndoPoint>		m_undoStack						=	new Stack<McUndoPoint>();
		/// <summary>
		/// Геометрия выбранная пользователем
		/// </summary>
		private SelectedGeometryContainer		m_selectedGeometry;
		/// <summary>
		/// Список выбранной геометрии (в случае CTRL)
		/// </summary>
		private List<SelectedGeometryContainer> m_selectedGeometryList	=	new List<SelectedGeometryContainer>();
		/// <summary>
		/// Удалять ли исходный элемент
		/// </summary>
		private bool							m_erase;
		/// <summary>
		/// Тип слоя результирующего элемента (работает вместе с m_erase)
		/// </summary>
		private LayerType						m_layer;
		/// <summary>
		/// Смещение объекта
		/// </summary>
		private MultipliedDistance				m_staticDistance;
		/// <summary>
		/// Индекс команды "Через точку" (не обязательным только для первого вхождения в команду)
		/// </summary>
		private int								m_throughCmdID;
		/// <summary>
		/// Флаг включения режима "Множественный" - после выполнения команды, можно будет смещать линии до тех пор, пока пользователь не нажмет ESC
		/// </summary>
		private bool							m_multiple;
		
		/// <summary>
		/// Created on demand in SetMainCommands and dropped in ResetCommand.
		/// </summary>
		private InputJig							m_jig;
		private McTransientGraphics				m_transientGraphics;

		/// <summary>
		/// The button sets are built once, in the constructor. They are switched onto the jig as
		/// the command moves between prompts.
		/// </summary>
		readonly CommandsSetup					m_mainCommands;
		readonly CommandsSetup					m_exitUndoCommands;
		readonly CommandsSetup					m_YesNoCommands;
		readonly CommandsSetup					m_layerSelectCommands;
		readonly CommandsSetup					m_exitMultipleUndoCommands;

		/// <summary>
		/// Флаг выхода и команды (заканчиваются кнопкой ESC)
		/// </summary>
		private bool							m_exit;
		/// <summary>
		/// Действие которое будет выполнено после выхода из текущей команды (например "Ввод расстояния") 
		/// </summary>
		private Action							m_nextCommandAction;


		public TrimmedOffsetCommand()
		{
			m_tol					=	Tolerance.Global;

			m_mainCommands			=	CreateMainCommandsSetup();
			m_exitUndoCommands		=	CreateExitUndoCommandsSetup();
			m_YesNoCommands			=	CreateYesNoCommandsSetup();
			m_layerSelectCommands	=	CreateLayerSelectCommandsSetup();
			m_exitMultipleUndoCommands			=	CreateExitMultipleUndoCommandsSetup();
		}
		
		public static void initOffsetVars()
		{
			OffsetDist							=	(double)McNativeGate.GetSystemVariable( SystemVariable.OffsDist );
			// Values 0, 1 and 2 choose the gap type. Any other value keeps the type from the
			// previous run.
			switch( (int)McNativeGate.GetSystemVariable( SystemVariable.OffsetGapType ) )
			{
				case 0:	OffsetGapType = GeOffsetCrvExtType.Circle; break;
				case 1:	OffsetGapType = GeOffsetCrvExtType.Arc; break;
				case 2:	OffsetGapType = GeOffsetCrvExtType.Aprox; break;
			}
		}

		/// <summary>
		/// Entry point. It creates the shared instance on first use, reloads the system variables,
		/// and shows the current settings before the distance prompt.
		/// </summary>
		public static void offset()
		{
			if( m_instance == null )
				m_instance = new TrimmedOffsetCommand();

			initOffsetVars();
			m_instance.ShowNotification();

			// Any exception from the interactive flow is caught here, so ResetCommand still runs
			// afterwards.
			try
			{
				m_instance.SetMainCommands();
			}
			catch( Exception )
			{
			}

			m_instance.ResetCommand();
		}

		private void ResetCommand() // установка некоторых значений в нулевое состояние
		{
			// Clears the selection, mode flags, jig and preview. It also disposes the collected
			// undo points, so Undo inside the command cannot reach offsets from an earlier run.
			m_selectedGeometryList.Clear();
			m_selectedGeometry	=	null;

			m_nextCommandAction	=	null;
			m_multiple			=	false;
			m_exit				=	false;

			m_jig				=	null;
			if( m_transientGraphics != null )
			{
				m_transientGraphics.HideAll();
				m_transientGraphics	=	null;
			}

			foreach( var item in m_undoStack )
				item.Dispose();
			m_undoStack.Clear();
		}

		public void ShowNotification()
		{
			// Оповещение о текущих настройках
			var sb	=	new StringBuilder();
			// The line has the form "label: erase=yes/no layer=current/source", built from
			// resource strings.
			sb.AppendFormat( "{0}: {1}={2} {3}={4}",
													Res.TOC_SettingsLabel,
													Res.TOC_EraseProp, m_erase ? Res.Yes : Res.No,
													Res.Layer, LayerTypeToString( m_layer ) );
			McContext.ShowNotification( sb.ToString() );
		}

		private static string LayerTypeToString( LayerType lt )
		{
			switch( lt )
			{
				case LayerType.Current:	return Res.Current;
				case LayerType.Source:	return Res.Source;
				default:				return "";
			}
		}

		/// <summary>
		/// Runs the distance prompt. SetLayerType and SetErase call it again, so each option choice
		/// opens a new nested prompt and does not return to the old one.
		/// </summary>
		private void SetMainCommands()
		{
			if( m_jig == null )
				m_jig	=	new InputJig();

			if( m_transientGraphics == null )
				m_transientGraphics	=	new McTransientGraphics();

			// The mouse handler is cleared, so no offset preview runs while a distance is being
			// typed.
			m_jig.MouseMove			=	null;

			// устанавливаем сохраненное расстояние и получаем его в строковом представлении
			string savedDistStr		=	SetSavedDistanceToMainCommands();

			// устанавливаем команды, которые доступны в главном меню (при вводе расстояния)
			m_mainCommands.SetCommandsTo( m_jig, true );

			// выводим в строке промпта расстояние если таковое имеется
			string getDistancePromt		=	Res.TOC_MainModeDistLabel;
			double tempVal				=	0.0;
			bool okParseDouble			=	false;
			if( false == savedDistStr.IsNullOrWhiteSpace() )
			{
				// Only a decimal point is allowed. A saved value that ToString writes in exponent
				// form, such as 1E+20, fails here, and then no default is offered.
				okParseDouble	=	double.TryParse( savedDistStr, NumberStyles.AllowDecimalPoint,
														CultureInfo.InvariantCulture.NumberFormat, out tempVal );

				if( okParseDouble )
					getDistancePromt	+=	" <" + savedDistStr + ">";
				else
					savedDistStr		=	"";
			}
			
			// Typed input is checked by OnProcessDistanceInput, the handler registered on the main
			// command set.
			InputResult ir			=	m_jig.GetDistance( getDistancePromt );
			switch( ir.Result )
			{
				// An option button has stored its follow-up in m_nextCommandAction, and it runs
				// after the prompt returns.
				case InputResult.ResultCode.Option:
					if( m_nextCommandAction != null ) m_nextCommandAction();
					break;


				case InputResult.ResultCode.Normal:
					// Пользователь ввел расстояние
					OnGetOffsetDistance( ir.Value );
					break;


				// Enter reuses the parsed saved distance. When there is no saved distance, Enter
				// does nothing and the command ends.
				case InputResult.ResultCode.Undefined:
					// Нажали Enter - используем предыдущее значение
					if( !savedDistStr.IsNullOrWhiteSpace() )
						OnGetOffsetDistance( tempVal );
					break;

				case InputResult.ResultCode.Cancel:
					// Отмена
					break;
			}
		}

		/// <summary>
		/// Проверка корректности вводного расстояния
		/// </summary>
		private void OnProcessDistanceInput( object o, CommandEventArgs e )
		{
			// Continue is set to true exactly when the text does not parse as a number, and the
			// user is then told the distance is incorrect.
			e.Continue	=	false == IsDoubleNumber( e.UserInput );

			if( e.Continue )
				McContext.ShowNotification( Res.TOC_IncorrectDistanceNotify );
		}

		private bool IsDoubleNumber( string str )
		{
			try
			{
				// Parsed with the invariant culture. Any exception means the text is not a number.
				double.Parse( str, CultureInfo.InvariantCulture );
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static string FormatDistanceUnits( double dst )
		{
			string dstStr;
			UnitUtils.Lin2Str( dst, out dstStr );
			return dstStr;
		}

		private static string GetRegAppPath()
		{
			return "" + McContext.GetDataPath( McContext.DataPathType.HadRegPath ) + "\\OfsCmd";
		}

		/// <summary> Получение значения параметра из реестра </summary>
		/// <param name="valName">Название параметра</param>
		/// <param name="defVal">Значение по умолчанию</param>
		/// <returns>Значение параметра из реестра или defVal, если параметра там нет</returns>
		public static object GetValueFromRegistry( string valName, object defVal )
		{
			// CreateSubKey opens or creates the key under the current user. Only the read is
			// inside the try, and on any failure the default value is returned.
			var key			=	Microsoft.Win32.Registry.CurrentUser.CreateSubKey( GetRegAppPath() );

			object result	=	defVal;
			try
			{
				object val	=	key.GetValue( valName );
				if( val != null )
					result	=	val;
			}
			catch
			{
				;
			}

			key.Close();
			return result;
		}

		/// <summary> Запись параметра в реестр </summary>
		/// <param name="valName">Название параметра</param>
		/// <param name="value">Значение параметра</param>
		public static void SetValueToRegistry( string valName, object value )
		{
			// Write failures are ignored. The key is closed in every case.
			var key		=	Microsoft.Win32.Registry.CurrentUser.CreateSubKey( GetRegAppPath() );
			try
			{
				key.SetValue( valName, value );
			}
			catch
			{
			}
			key.Close();
		}

		/// <summary>
		/// Обработка введенного расстояния
		/// </summary>
		private void OnGetOffsetDistance( double distance )
		{
			OffsetDist			=	distance;
			// Saving to OffsDist lets the next run offer this distance as the Enter default.
			McNativeGate.SetSystemVariable( SystemVariable.OffsDist, OffsetDist );

			SelectObjectAndOffsetPointMode( Res.TOC_MainModePointLabel, new MultipliedDistance( distance ) );
		}

		// Создаем и запепляем кнопки команд главного меню
		private CommandsSetup CreateMainCommandsSetup()
		{
			// Each button clears Continue and stores its follow-up action, which SetMainCommands
			// runs when GetDistance returns Option.
			var result	=	new CommandsSetup();
			// OnProcessDistanceInput checks typed distance input against the main command set.
			result.m_inputProcessAction	=	OnProcessDistanceInput;

			// Через точку
			m_throughCmdID				=	result.AddNewCommand( Res.Through, "Through",
				( o, e ) =>
					{
						e.Continue	=	false;
						m_nextCommandAction	=	OnThrough;
					} ).m_id;

			// Удалять
			result.AddNewCommand( Res.Erase, "Erase",
				( o, e ) =>
					{
						e.Continue	=	false;
						m_nextCommandAction	=	OnErase;
					} );

			// Слои
			result.AddNewCommand( Res.Layer, "Layer",
				( o, e ) =>
					{
						e.Continue	=	false;
						m_nextCommandAction	=	OnLayer;
					} );

			return result;
		}

		/// <summary>
		/// Получаем последнее сохраненное расстояние и вставляем в команды главного меню
		/// </summary>
		private string SetSavedDistanceToMainCommands()
		{
			// A negative saved distance makes Through the default button, and no distance string
			// is returned.
			OffsetDist			=	(double)McNativeGate.GetSystemVariable( SystemVariable.OffsDist );
			string savedDistStr	=	"";

			if( OffsetDist < 0.0 )
				m_mainCommands.m_defaultCommandId	=	m_throughCmdID;
			else
			{
				// Декодируем расстояние в строку и записываем в строку ввода расстояния
				m_mainCommands.m_defaultCommandId	=	-123;
				// The distance is formatted with invariant number formatting, so 12.5 becomes
				// "12.5" and SetMainCommands can parse it back.
				savedDistStr						=	OffsetDist.ToString( CultureInfo.InvariantCulture.NumberFormat );
			}

			return savedDistStr;
		}

		/// <summary>
		/// Кнопки "Выход" и "Повторить"
		/// </summary>
		/// <returns></returns>
		private CommandsSetup CreateExitUndoCommandsSetup()
		{
			// Used while an object is being picked, and in Multiple mode, where the Multiple
			// button would do nothing.
			var result	=	new CommandsSetup();

			result.AddNewCommand( Res.Exit, "Exit", OnExit );
			result.AddNewCommand( Res.Undo, "Undo", OnUndo );

			return result;
		}

		/// <summary>
		/// Кнопки "Исходный" "Текущий"
		/// </summary>
		/// <returns></returns>
		private CommandsSetup CreateLayerSelectCommandsSetup()
		{
			var result	=	new CommandsSetup();

			result.AddNewCommand( Res.Source, "Source", (o, e) => SetLayerType( LayerType.Source ) );
			result.AddNewCommand( Res.Current, "Current",	(o, e) => SetLayerType( LayerType.Current ) );

			return result;
		}

		/// <summary>
		/// Начальное меню команды "Да" и "Нет"
		/// </summary>
		/// <returns></returns>
		private CommandsSetup CreateYesNoCommandsSetup()
		{
			var result	=	new CommandsSetup();

			result.AddNewCommand( Res.Yes, "Yes", (o, e) => SetErase( true ) );
			result.AddNewCommand( Res.No, "No", (o, e) => SetErase( false ) );
			
			return result;
		}


		/// <summary>
		/// Кнопки добавления/выхода во множественный режим
		/// </summary>
		private CommandsSetup CreateExitMultipleUndoCommandsSetup()
		{
			// Shown until Multiple is chosen. After that the point loop switches to the set
			// without it.
			var result	=	new CommandsSetup();

			result.AddNewCommand( Res.Exit, "Exit", OnExit );
			result.AddNewCommand( Res.Multiple, "Multiple", OnMultiply );
			result.AddNewCommand( Res.Undo, "Undo", OnUndo );

			return result;
		}

		private void SetLayerType( LayerType lt )
		{
			// Stores the choice and reopens the distance prompt.
			m_layer	=	lt;
			SetMainCommands();
		}

		private void SetErase( bool erase )
		{
			m_erase	=	erase;
			SetMainCommands();
		}

		private void OnThrough()
		{
			// Saves -1 so the next run defaults to Through. A null fixed distance lets the cursor
			// set the offset.
			OffsetDist		=	-1.0;
			McNativeGate.SetSystemVariable( SystemVariable.OffsDist, OffsetDist );

			SelectObjectAndOffsetPointMode( Res.TOC_SecondModePointLabel, null );
		}

		/// <summary>
		/// Запрашивает выбор объектов в активном скетче и объединяет выбранные кривые
		/// с другой геометрией чертежа в полилинии
		/// </summary>
		private Dictionary<Polyline3d, HashSet<DbGeometry>> SelectSketchObjects( Tolerance tol )
		{
			// Works only while a sketch is being edited. Each picked arc, line, polyline or spline
			// starts its own polyline. Picked polylines are then merged with each other, and other
			// unpicked geometry near the sketch is absorbed, until nothing more joins. The map
			// links each resulting polyline to the picked entities merged into it.
			var resMap	=	new Dictionary<Polyline3d, HashSet<DbGeometry>>();

			McObjectId skId		=	Service.GetActiveEditSketchID();
			if( skId.IsNull )
				return resMap;

			PlanarSketch sketch = skId.GetObjectOfType<PlanarSketch>();
			if( null == sketch )
				return resMap;

			List<McObjectId> idsArr	=	new List<McObjectId>();
			// A cancelled pick or an empty pick returns an empty map, and the caller then falls
			// back to picking a single object.
			if( m_jig.SelectObjects( Res.TOC_SelectObjLabel, ref idsArr ) != InputResult.ResultCode.Normal || idsArr.Count == 0 )
				return resMap;
			
			Matrix3d sketchToWld		=	sketch.SketchToWorldTransform;
			Plane3d plane				=	sketch.Plane;
			Point3d wldOrigon			=	Point3d.Origin.TransformBy( sketchToWld );

			// The box is built around the sketch origin on the sketch axes and grown by 10^10,
			// then used as the filter bound for candidate geometry.
			double fromBoundBlockDist	=	Math.Pow( 10, 10 );
			BoundBlock bounds			=	new BoundBlock( wldOrigon, plane.DirV, plane.DirU, plane.Normal );
			bounds.Swell( fromBoundBlockDist );
			
			ObjectFilter filter			=	ObjectFilter.Create( true );
			filter.SetBound( bounds );
			filter.IncludeInvisible		=	false;
			List<McObjectId> boundObjectsSet	=	filter.GetObjects();

			var inBoundGeomsList	=	new List<DbGeometry>();
			foreach( var id in boundObjectsSet )
			{
				if( id.IsNull ) continue;

				var dbGeom	=	id.GetObjectOfType<DbGeometry>();
				if( dbGeom == null ) continue;

				var geom	=	dbGeom.Geometry;
				if( geom == null ) continue;

				var gType	=	geom.GeometryType;
				// Only arcs, lines, polylines and splines can take part in merging.
				if( gType != GeomType.Arc3d && gType != GeomType.Line3d && gType != GeomType.Polyline3d && gType != GeomType.Spline3d ) continue;

				inBoundGeomsList.Add( dbGeom );
			}

			var polylinesList	=	new List<Polyline3d>();
			// A copy of the list is iterated, so picked geometry can be removed from the candidate
			// pool inside the loop.
			foreach( var geom in inBoundGeomsList.ToArray() )
				if( idsArr.Contains( geom.ID ) )
				{
					// если геометрия была выбрана пользователем, то создаем контейнер
					var pl3d	=	new Polyline3d( geom.Geometry.AsCurve() );
					polylinesList.Add( pl3d );
					resMap[ pl3d ]	=	new HashSet<DbGeometry>() { geom };
					inBoundGeomsList.Remove( geom );
				}

			// A line has no plane of its own, so it takes the sketch plane. A non-planar curve
			// returns null, which blocks every merge that involves it.
			Func<Curve3d, Plane3d> getPlaneFromCurve	=	curve =>
															{
																Line3d dummyLine;
																if( curve.IsLinear( out dummyLine ) )
																	return plane;

																Plane3d curvePlane;
																if( curve.IsPlanar( out curvePlane ) )
																	return curvePlane;

																return null;
															};
			// Tries every ordered pair of different polylines. On the first successful AddGeometry
			// between parallel planes, pl2 is removed and its entity set is moved into pl's set.
			// It then returns at once, because the array no longer matches the list.
			Func<bool> combinePolyLinesToOtherPolyline	=	() =>
															{
																var plArr	=	polylinesList.ToArray();
																foreach( var pl in plArr )
																foreach( var pl2 in plArr )
																	if( pl != pl2 )
																	{
																		Plane3d pl_plane	=	getPlaneFromCurve( pl );
																		Plane3d pl2_plane	=	getPlaneFromCurve( pl2 );

																		if( pl_plane != null && pl2_plane != null && pl_plane.IsParallelTo( pl2_plane ) && pl.AddGeometry( pl2 ) ) // добавили pl2 в pl
																		{
																			polylinesList.Remove( pl2 );
																			var pl_set	=	resMap[ pl ];
																			var pl2_set	=	resMap[ pl2 ];
																			pl_set.UnionWith( pl2_set );
																			resMap.Remove( pl2 );
																			return true;
																		}
																	}
																return false;
															};

			// Absorbs one unpicked geometry into the first polyline that accepts it, and removes
			// it from the pool. That entity is not added to the map, so it is never highlighted or
			// erased.
			Func<bool> combineOtherGeomsToPolyLines	=	() =>
														{
															foreach( var geom in inBoundGeomsList.ToArray() )
															{
																var crv	=	geom.Geometry.AsCurve();
																foreach( var pl in polylinesList )
																{
																	Plane3d crv_plane	=	getPlaneFromCurve( crv );
																	Plane3d pl_plane	=	getPlaneFromCurve( pl );

																	if( crv_plane != null && pl_plane != null && crv_plane.IsParallelTo( pl_plane ) && pl.AddGeometry( crv ) )
																	{
																		inBoundGeomsList.Remove( geom );
																		return true;
																	}
																}
															}

															return false;
														};

			bool hasAdded	=	false;
			bool hasCombined = false;
			// Polyline merges run first, until none is left. Then one other geometry is absorbed
			// and the merges are tried again. Each success shrinks a list, so the loop ends.
			for( ; ; )
			{
				hasCombined	=	combinePolyLinesToOtherPolyline();
				if( hasCombined ) continue;

				hasAdded	=	combineOtherGeomsToPolyLines();

				if( false == hasAdded ) break;
			}

			return resMap;
		}

		private void SelectObjectAndOffsetPointMode( string getPointPromt, MultipliedDistance staticDist )
		{
			InputResult result	=	null;
			// null means Through mode, where the cursor sets each distance.
			m_staticDistance	=	staticDist;
			// Each pass selects new source geometry and offsets it. The loop stops on Exit, or
			// when the last prompt was cancelled.
			do // сюда попадаем только при нажатии ESC или кнопки "множественный" - тогда позволяем делать смещение до тех пор пока пользователь не нажмет ESC
			{
				// Multiples restart for each new selection, so the first copy is again one
				// distance away.
				if( m_staticDistance != null )
					m_staticDistance.ResetMultiple();

				// если в передыдущем вызове команды было выделение - очищаем
				McObjectManager.SelectionSet.SetSelection( new McObjectId[0] ); 

				// Exit and Undo are the buttons offered while selecting.
				m_exitUndoCommands.SetCommandsTo( m_jig, true );

				// When sketch picking returns nothing, the code falls back to picking one object.
				var geometryWithRelMap	=	SelectSketchObjects( m_tol );

				// если не смогли получить геометрию скетча, то пользователь выбирает объект
				if( geometryWithRelMap != null && geometryWithRelMap.Count > 0 )
				{
					// Each merged polyline becomes its own container, and they are offset one
					// after another.
					foreach( var pair in geometryWithRelMap )
					{
						var container	=	new SelectedGeometryContainer( pair.Value.ToArray(), pair.Key );
						m_selectedGeometryList.Add( container );
					}
				}
				else
				{
					result		=	m_jig.SelectObject( Res.TOC_SelectObjLabel );
					// May be null when the pick is not curve geometry. The queue loop skips null
					// entries.
					var container	=	TryGetGeometryFromInputResult( result );

					m_selectedGeometryList.Add( container );
				}

				// Takes containers from the front of the list. Undo clears the list, which drops
				// any containers that have not been processed.
				while( m_selectedGeometryList.Count > 0 )
				{
					m_selectedGeometry	=	m_selectedGeometryList[ 0 ];
					m_selectedGeometryList.RemoveAt( 0 );

					if( m_selectedGeometry != null )
					{
						// Если геометрия корректна - предлагаем ввести смещение движением мыши
						// обработчик на движение мыши
						m_jig.MouseMove		=	OnMouseMove;

						// All source entities of the container are highlighted together.
						List<McObjectId>	idsList	=	new List<McObjectId>();
						foreach( var geom in m_selectedGeometry.m_geomArr )
							idsList.Add( geom.ID );

						// выделяем элемент курсором
						McObjectManager.SelectionSet.SetSelection( idsList );

						// Asks for offset points for the current container. It ends on Exit, on
						// cancel, when Undo clears the selection, and, outside Multiple mode,
						// after one click.
						do // здесь работаем в множественном режиме
						{
							// Once Multiple is on, the button set without Multiple is used.
							if( m_multiple )
								m_exitUndoCommands.SetCommandsTo( m_jig, true );
							else
								m_exitMultipleUndoCommands.SetCommandsTo( m_jig, true );

							// Points are taken in 3D, and the jig's own highlighting is turned off
							// while the source stays selected.
							m_jig.For3d			=	true;
							m_jig.AutoHighlight	=	false;

							// в этом методе идет работа метода JIG
							result	=	m_jig.GetPoint( getPointPromt );

							if( result.Result == InputResult.ResultCode.Normal ) // ввели первую обрабатываемую точку
							{
								double distance;
								bool lastResult	=	CreateOffsetAndSaveToDocument( result.Point, out distance );

								// Without Multiple mode, or after a failed offset, each container
								// gets one offset.
								if( !m_multiple || !lastResult ) break;

								// With a fixed distance of 5, clicks on the same side give offsets
								// of 5, 10, then 15.
								if( m_staticDistance != null )
									m_staticDistance.IncrementMultiple( distance );
							}
						} while( !m_exit && ( result.Result != InputResult.ResultCode.Cancel && m_selectedGeometry != null ) );

						// удаляем отображение
						m_transientGraphics.HideAll();
						// убираем выделение у элемента
						McObjectManager.SelectionSet.ClearSelection();
					}
				}
			} while( !m_exit && ( result.Result != InputResult.ResultCode.Cancel ) ); // если отменили - выходим
		}

		/// <summary>
		/// При перемещении курсора читаем введенные пользователем смещение и только если тра транзакция закончена записываем результат смещения
		/// </summary>
		private void OnMouseMove( object sender, InputEventArgs e )
		{
			// На каждое действие пользователя - уничтожаем предыдущее графическое отображение
			m_transientGraphics.HideAll();

			// No preview is drawn without a selection.
			if( m_selectedGeometry == null ) return;
			List<Curve3d>				result;
			Point3dOnCurve	pntOnCrv;
			Vector3d				crvNormal;
			double					dist;

			// pntOnCrv can be set even when no offset exists. The segment is then still drawn, in
			// red.
			bool pointIsInside	=	m_selectedGeometry.GetOffsetCurves( e.Point, m_staticDistance, m_tol, out result, out pntOnCrv, out crvNormal, out dist );

			if( pntOnCrv != null )
			{
				Color dotterSegColor	=	pointIsInside ? Color.White : Color.Red;

				// The segment runs from the foot point on the curve along the normal to the offset
				// position, which is either the cursor's projection or the fixed distance.
				RefreshTransientGraphics( result, new LineSeg3d( pntOnCrv.Pnt3d, pntOnCrv.Pnt3d - dist * crvNormal ), dotterSegColor );
			}
		}

		/// <summary>
		/// Запись геометрии и undoPoint при одной транзакции
		/// </summary>
		private bool CreateOffsetAndSaveToDocument( Point3d point, out double dist )
		{
			// A null list means nothing was added and no undo point was created.
			var dbGeomList	=	m_selectedGeometry.CalculateOffsetAndCreateGeometry( point, m_staticDistance, m_tol, out dist );
			if( dbGeomList == null )
				return false;

			if( m_layer == LayerType.Source )
			{
				// For the Source layer, every result takes the layer of the first source entity.
				var sourceLayer	=	m_selectedGeometry.m_geomArr[ 0 ].Geometry.Layer;
				foreach( var g in dbGeomList )
				{
					g.DbEntity.Layer	=	sourceLayer;
				}
			}

			// создаем undoPoint
			var undoPoint	=	new McUndoPoint();
			// The undo point is pushed before Start. Every addition, erase and update up to Stop
			// then belongs to one step that OnUndo can revert.
			m_undoStack.Push( undoPoint );
			undoPoint.Start();

			var doc			=	McDocumentsManager.GetActiveSheet();
			foreach( var g in dbGeomList )
			{
				// An entity that cannot be added is only logged. The method still returns true.
				if( false == doc.AddObject( g.DbEntity ) )
					McContext.DebugOutputMessage( "[ERR]: Fail to add Trimmed Offset result to Document",
																				McContext.DebugMessageTypeEnum.Form, true );
			}

			if( m_erase )
				foreach( var g in m_selectedGeometry.m_geomArr )
					g.DbEntity.Erase();

			foreach( var g in dbGeomList )
				g.DbEntity.Update();

			// Source entities are updated as well, so erased ones disappear from view.
			foreach( var g in m_selectedGeometry.m_geomArr )
				if( g.DbEntity != null )
					g.DbEntity.Update();

			undoPoint.Stop();

			return true;
		}


		/// <summary>
		/// Returns null when the snapped object is not a DbGeometry, or has no curve.
		/// </summary>
		private static SelectedGeometryContainer TryGetGeometryFromInputResult( InputResult ir )
		{
			DbGeometry							dbGeom		=	ir.SnapedObjectId.GetObjectOfType<DbGeometry>();
			if( dbGeom == null || dbGeom.Geometry.AsCurve() == null )
				return null;

			return new SelectedGeometryContainer( dbGeom );
		}

		/// <summary>
		/// World-space version for any curve. It has no normalization and no cache, and with no
		/// entity it cannot fall back to an entity plane.
		/// </summary>
		public static bool GetTrimmedOffsetByPoint( Curve3d curve, Point3d point, MultipliedDistance staticDistance, Tolerance tol,
													out List<Curve3d> result, out Point3dOnCurve pntOnCrv, out Vector3d crvNormal, out double resultDist )
		{
			result		=	null;
			pntOnCrv	=	null;
			crvNormal	=	Vector3d.Identity;
			resultDist	=	0.0;

			if( curve == null ) return false;

			Plane3d plane = GetCurvePlane( null, curve, tol );
			if( null == plane ) return false;

			double distance	=	GetOffsetDistanceByPoint( point, curve, plane, tol, out pntOnCrv, out crvNormal );

			if( staticDistance != null )
				distance	=	staticDistance.GetMultipliedDistanceWithSign( distance );

			resultDist	=	distance;
			// Uses the plane normal directly, unlike the container version, which offsets in an XY
			// plane.
			result		=	GetTrimmedOffset( curve, distance, plane.Normal, tol, OffsetGapType );

			return result != null && result.Count > 0;
		}

		private static List<Curve3d> GetTrimmedOffset( Curve3d curve, double distance, Vector3d planeNormal, Tolerance tol,
														GeOffsetCrvExtType extType )
		{
			// код, работающий с полилиниями, сильно расходится с кодом "обычных" кривых,
			// поэтому для полилиний сделан отдельный вариант

			var polyline	=	curve as Polyline3d;
			// Polylines go through PolylineOffsetData, which returns segment curves that are cast
			// to Curve3d.
			if( polyline != null )
			{
				Polyline3d.PolylineOffsetData dat	=	new Polyline3d.PolylineOffsetData
														{
															Distance	=	distance,
															Tolerance	=	tol,
															Normal		=	planeNormal,
															ExtensionType =	extType
														};

				// A failed polyline offset gives null. Callers treat null and an empty list the
				// same way.
				if( false == polyline.GetTrimmedOffset( dat ) )
					return null;

				return dat.Result.Cast<Curve3d>().ToList();
			}

			// Exact OffsetCurve3d results are replaced by splines. Curves of other kinds pass
			// through unchanged.
			var offsetCurves = curve.GetTrimmedOffset( distance, planeNormal, extType, tol );
			if( offsetCurves == null ) return null;

			// Выполняем аппроксимацию полученных офсетов сплайнами

			return ApproximateOffsetCurves( offsetCurves );
		}

		/// <summary>
		/// Keeps the input order. An offset curve whose approximation leaves the spline null is
		/// dropped from the result.
		/// </summary>
		private static List<Curve3d> ApproximateOffsetCurves( List<Curve3d> curves )
		{
			var result = new List<Curve3d>();

			foreach( var curve in curves )
			{
				OffsetCurve3d offs = curve as OffsetCurve3d;
				if( null == offs )
				{
					result.Add( curve );
					continue;
				}

				NurbCurve3d splineCurv;
				m_splineApproxHelper.ApproximateOffsetCurveBySpline( offs, out splineCurv, -1 );
				if( splineCurv != null )
				{
					result.Add( splineCurv );
				}
			}

			return result;
		}

		/// <summary>
		/// The direction the active view's camera is looking.
		/// </summary>
		public static Vector3d GetLookDir()
		{
			return McDocument.ActiveSheet.ActiveView.Camera.LookDir;
		}

		/// <summary>
		/// For lines, the active sketch plane is used when there is one. Without a sketch, a
		/// LineEnt3d gets a plane with the look direction as normal when the two are perpendicular.
		/// Otherwise it gets the plane that contains the line and the UCS Z axis. Other curves use
		/// their own plane, then the entity's plane, or give null.
		/// </summary>
		public static Plane3d GetCurvePlane( DbGeometry DbGeom, Curve3d crv, Tolerance tol )
		{
			Line3d line3d;
			Plane3d plane;
			if( crv is LineEnt3d  ||  crv.IsLinear( out line3d, tol ) )
			{
				// для линейных объектов лежащих в плоскости скетча мы берем плоскость скетча...
				var skId	=	Service.GetActiveEditSketchID();
				if( false == skId.IsNull )
				{
					var sketch	=	skId.GetObjectOfType<PlanarSketch>();
					if( sketch != null )
						return sketch.Plane;
				}
				// (фиксит непопадание к низ точки горизонтальной линии в плоскость скетча - даже если плоскость скетча повернута вверх ногами)
			}

			if( crv is LineEnt3d )
			{
				// ... случай когда линия находится перпендикулярно плоскости скетча
				var line = (LineEnt3d)crv;
				var lookDir = GetLookDir();
				var dir = line.Direction;
				if( dir.IsPerpendicularTo( lookDir, tol ) )
					plane = new Plane3d( line.PointOnLine, lookDir );
				else
				{
					var doc = McDocumentsManager.GetActiveSheet();
					if( doc == null )
						return null;

					// создаем плоскость которая будет проходить через линию и перпендикулярна направлению взгляда
					// фикс приближения офсетов для линеек
					dir	=	Vector3d.ZAxis;
					var zAxis	=	dir.TransformBy( doc.UCS );
					// For a line along X, with UCS Z as the Z axis: cross1 = Z×X = Y, and normal =
					// X×Y = Z, so the plane is XY through the line.
					var cross1	=	zAxis.CrossProduct( line.Direction );
					dir			=	line.Direction;
					var normal	=	dir.CrossProduct( cross1 );

					// A line parallel to UCS Z gives a zero normal, so no plane is returned.
					if( normal.IsZeroLength( tol ) ) // если у нас линия смотрит вдоль оси Z ПСК, то плоскость не определена
						return null;

					plane = new Plane3d( line.PointOnLine, normal );
				}
			}
			else
				if( false == crv.IsPlanar( out plane, tol ) )
					if( DbGeom == null || !DbGeom.DbEntity.GetPlane( out plane ) )
						return null;

			return plane;
		}

		/// <summary>
		/// Returns a signed distance from the curve, measured along the curve normal inside the
		/// plane. pntOnCrv is the closest point, and crvNormal is tangent × plane normal.
		/// </summary>
		private static double GetOffsetDistanceByPoint( Point3d point_arg, Curve3d curve, Plane3d curvePlane, Tolerance tol,
														out Point3dOnCurve pntOnCrv, out Vector3d crvNormal )
		{
			Vector3d lookDir	=	GetLookDir();

			// пользователь может ткнуть в точку в которую кривая не проецируется (т.е. смотря вдоль вида) -
			// в этом случае, нам нужно получить ближайшую точку на плоскости скетча
			Point3d point	=	new Point3d();
			// The pick is projected along the view direction onto the curve plane. If that fails,
			// the raw point is used.
			if( curvePlane == null || false == curvePlane.IntersectWith( new Line3d( point_arg, lookDir ), ref point ) )
				point	=	point_arg;

			pntOnCrv	=	curve.GetClosestPointTo( point, tol );
			// Points from the picked point to the curve. Its component along the normal becomes
			// the signed distance.
			Vector3d offsetDir	=	pntOnCrv.Pnt3d - point;
			crvNormal			=	Vector3d.Identity;
			double intParam	=	pntOnCrv.Parameter;
			// The integer part is used as a segment index. A parameter exactly on an integer means
			// a vertex between two segments.
			int iIntParam	=	(int)intParam;

			double supremum	=	0.0;

			// расчитываем отклонение (supremum) для corners
			// (в этом случае результатом будет фаска, вместо сопряжения)
			if( curve is Polyline3d && Math.Abs( intParam - iIntParam ) < 1e-10 )
			{
				var pl				=	curve as Polyline3d;
				// At parameter 2.0, the previous segment is 1 and the next is 2. At 0 on a closed
				// polyline, the previous segment wraps to the last. At the end of an open polyline
				// there is no next segment, and the vertex is not treated as a corner.
				int prevSegIndex	=	iIntParam - 1;
				if( prevSegIndex < 0 && curve.IsClosed() ) // последний сегмент замкнутой полилинии
					prevSegIndex	=	pl.Segments.Count - 1;

				int nextSegIndex	=	iIntParam;
				if( nextSegIndex >= pl.Segments.Count )
				{
					if( curve.IsClosed() )
						nextSegIndex	=	0;
					else
						nextSegIndex	=	-1;
				}

				if( prevSegIndex >= 0 && nextSegIndex >= 0 )
				{
					// Small test offsets of one tenth of the pick distance, on both sides of both
					// segments, show which side and segment the cursor is nearest to.
					double dist			=	offsetDir.Length;
					var prevCrv			=	pl.Segments[ prevSegIndex ];
					var nextCrv			=	pl.Segments[ nextSegIndex ];

					var prevOfsp		=	prevCrv.GetTrimmedOffset( dist * 0.1, curvePlane.Normal, OffsetGapType, tol );
					var prevOfsm		=	prevCrv.GetTrimmedOffset( -dist * 0.1, curvePlane.Normal, OffsetGapType, tol );
					var nextOfsp		=	nextCrv.GetTrimmedOffset( dist * 0.1, curvePlane.Normal, OffsetGapType, tol );
					var nextOfsm		=	nextCrv.GetTrimmedOffset( -dist * 0.1, curvePlane.Normal, OffsetGapType, tol );

					// фикс невозможности смещать обратными сегментами полилинии
					double prevOfspDist	=	dist;
					// When a test offset fails, the pick distance is used as its value.
					if( prevOfsp != null && prevOfsp.Count > 0 )
						prevOfspDist	=	prevOfsp[ 0 ].DistanceTo( point );

					double prevOfsmDist	=	dist;
					if( prevOfsm != null && prevOfsm.Count > 0 )
						prevOfsmDist	=	prevOfsm[ 0 ].DistanceTo( point );

					double nextOfspDist	=	dist;
					if( nextOfsp != null && nextOfsp.Count > 0 )
						nextOfspDist	=	nextOfsp[ 0 ].DistanceTo( point );

					double nextOfsmDist	=	dist;
					if( nextOfsm != null && nextOfsm.Count > 0 )
						nextOfsmDist	=	nextOfsm[ 0 ].DistanceTo( point );

					// On a tie, the checks prefer the next segment's positive side, then its
					// negative side, then the previous segment's positive side.
					double minDist		=	Math.Min( Math.Min( prevOfspDist, prevOfsmDist ), Math.Min( nextOfspDist, nextOfsmDist ) );
					if( minDist == nextOfspDist )
					{
						// выбрано отклонение следующего сегмента
						supremum		=	1;
						pntOnCrv.Curve	=	nextCrv;
						pntOnCrv.Parameter	=	nextCrv.GetInterval().Lower;
					}
					else if( minDist == nextOfsmDist )
					{
						// выбрано обратное отклонение следующего сегмента
						supremum		=	-1;
						pntOnCrv.Curve	=	nextCrv;
						pntOnCrv.Parameter	=	nextCrv.GetInterval().Lower;
					}
					else if( minDist == prevOfspDist )
					{
						// выбрано отклонение пердыдущего сегмента
						supremum		=	1;
						pntOnCrv.Curve	=	prevCrv;
						pntOnCrv.Parameter	=	prevCrv.GetInterval().Upper;
					}
					else // выбрано обратное отклонение предыдущего сегмента
					{
						supremum		=	-1;
						pntOnCrv.Curve	=	prevCrv;
						pntOnCrv.Parameter	=	prevCrv.GetInterval().Upper;
					}
				}
			}

			// The normal is measured at the chosen segment's end, where pntOnCrv was moved.
			// Elsewhere it is measured at the closest point.
			crvNormal			=	pntOnCrv.Deriv( 1 ); // вычисляем нормаль по точке на кривой
			crvNormal			=	crvNormal.CrossProduct( curvePlane.Normal ).GetNormal();

			double distance	=	offsetDir.DotProduct( crvNormal );
			// At a corner, the sign follows the chosen test side. With supremum -1 and a distance
			// of 3, the result is -3. Away from corners supremum is 0, and the sign is never
			// changed.
			if( supremum * distance < 0 )
				distance	=	-distance;
			return distance;
		}
	}
}
