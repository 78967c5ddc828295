/*
 * Restores a plate object's fields from saved data in several layouts: three stream readers for
 * successive binary blocks (v4 2D, v5 2D, v6) and one reader for a keyed 2.x serialization format.
 * Each reader fills the same member fields in a fixed order and returns at the first failed read,
 * so fields read before the failure keep their new values. The 2D readers clear m_3dImpl, skip any
 * cutting-service data, and return E_UNSUPPORTED_3D_DATA when the data marks 3D content. read_v6
 * instead passes 3D content to m_3dImpl and the cutting service. NormalizeFlatLoopDirection is a
 * separate helper that reverses a loop whose winding disagrees with the Z axis.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Windows;

using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase;
using Multicad.Symbol;
using Pelvira.Runtime;
using Pelvira.DataServices;
using Pelvira.DataServices.Styles;
using Multicad.Symbol.LibSymbs;
using Pelvira.CustomObjectBase.Snoop;
using Multicad.Symbol.UISumblUtils;
using Multicad.Symbol.CommonGui;

using McKompas.Kom20;
using McKompas.Km3D;
using McKompas.Km;
using Pelvira.AplicationServices;

using Mc3D = Pelvira.Mc3D;
using DataServices = Pelvira.DataServices;
using DatabaseServices = Pelvira.DatabaseServices;

namespace McKM
{
	using hresult = Multicad.hresult;

	////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Представляет собой пластину
	/// </summary>
	////////////////////////////////////////////////////////////////////////////////////////////////
	using Pelvira;
	using Pelvira.CustomObjectBase;
	using Pelvira.DataServices;
	using Pelvira.DatabaseServices;
	using Pelvira.Geometry;

	public partial class KmPlateInstance :
		McOverlappedBase,			// Пользовательский примитив, имеющий габаритный прямоугольник в 3D
		Mc3D.I3dQueryable,			// Имеет возможность быть сформулированным на основе 3D-интерфейса
		IMcDynamicProperties,		// Обладает динамическими свойствами
		DataServices.IAreaObject,   // Обладает интерфейсом работы с контейнером поверхностей
		IKmGenericObjInst,			// Обеспечивает работу интерфейса mk3DModel.Variables
		IGenericObjInst,
		IKmObjectWithSolidBody,		// Обеспечивает работу интерфейса mk3DModel.Body
		IMcParameterRedefinitions,  // Интерфейс для динамического изменения параметров пользовательских примитивов
		Mc3D.IKmPlate				// Api for access to KompasAutomap AdditionalPartsParams
	{
		//константы
		const int FI_THICKNESS = 131072;
		/// <summary>
		/// These flag values, with FI_THICKNESS above, are only compared against the stored
		/// "viewSide" value in OnMcDeserialization_2_x to choose the view side and contour type.
		/// </summary>
		const int FI_LENGTH = 262144;
		const int FI_WIDTH = 4194304;
		/// <summary>
		/// The VERSION_ values are compared with the minor version in read_v5_2D and
		/// OnMcDeserialization_2_x; each higher minor adds fields at the end of the data.
		/// </summary>
		const int VERSION_1 = 1;
		const int VERSION_2 = 2;
		const int VERSION_3 = 3;
		const int VERSION_4 = 4;
		// Код ошибки: в 2D-данных обнаружены 3D-данные
		private const hresult E_UNSUPPORTED_3D_DATA = unchecked((hresult)0x8004BA10);
		//константы		

		private hresult read_v4_2D(McStream stream, Int16 iMinor)
		{
			// Reads the v4 2D block; iMinor gates the trailing fields: above 0 a cutting-service
			// block is skipped, above 1 the main central axes flag is read, above 2 a hole id
			// array is read and discarded. For example, iMinor 2 skips the cutting block and reads
			// the axes flag, but reads no id array.
			hresult hRes = McUnits.S_OK;

			// The stream is read strictly in sequence, so this order has to match the order in
			// which the block was written; each failed Get returns E_FAIL at once.
			if (!stream.GetI64(out m_uidStdPart))
				return McUnits.E_FAIL;

			if (!stream.GetString(out m_sTypeDim))
				return McUnits.E_FAIL;
			if (!stream.GetString(out m_sDesignation))
				return McUnits.E_FAIL;
			if (!stream.GetString(out m_sName))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rLength))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rWidth))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rThickness))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rMass))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rArea))
				return McUnits.E_FAIL;
			if (!stream.GetString(out m_sMaterial))
				return McUnits.E_FAIL;
			if (!stream.GetString(out m_sStandardM))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rDensityM))
				return McUnits.E_FAIL;
			bool bInSpec;
			if (!stream.GetBool(out bInSpec))
				return McUnits.E_FAIL;
			// Inclusion in the specification is kept as an int: true becomes 1 and false becomes
			// -1, while the 2.x reader leaves 0 when it reads no flag.
			m__iIncludeInSpec = (bInSpec ? 1 : -1);
			if (!stream.GetMatrix(ref m_tfm))
				return McUnits.E_FAIL;
			m_polyExternalContour_xy.Vertices.Reset();
			// A failed polyline read returns that polyline's own hresult rather than E_FAIL.
			if ((hRes = m_polyExternalContour_xy.read(stream)).IsFailure())
				return hRes;
			m_listPolyIntHoles_xy.Clear();
			// The hole count comes before the hole polylines; a count of zero or less leaves the
			// list empty because the loop body never runs.
			int nHoles = 0;
			if (!stream.GetInt(out nHoles))
				return McUnits.E_FAIL;
			for (int i = 0; i < nHoles; ++i)
			{
				Polyline3d refPoly = new Polyline3d();
				if ((hRes = refPoly.read(stream)).IsFailure())
					return hRes;
				m_listPolyIntHoles_xy.Add(refPoly);
			}

			// These defaults remain in place if a read below fails and the method returns early;
			// view side and contour type keep them until their reads further down.
			m_alignType = KmObject.KmAlignmentType.kLeftBottom;
			m_typeMarkNote = KmObject.KmMarkNoteType.kNone;
			m_typeMarkContent = KmObject.KmMarkContentType.kPosition;
			m_viewSide = KmPlate.OrientationType.Front;
			m_contourType = Mc3D.KmContourType.kContourXY;

			// In v4 the enums are stored as plain ints, so one int local is reused for each read
			// and cast directly to the target enum type.
			int i_viewSide = 0;

			if (!stream.GetInt(out i_viewSide))
				return McUnits.E_FAIL;
			m_alignType = (KmObject.KmAlignmentType)i_viewSide;
			if (!stream.GetInt(out i_viewSide))
				return McUnits.E_FAIL;
			m_typeMarkNote = (KmObject.KmMarkNoteType)i_viewSide;
			if (!stream.GetInt(out i_viewSide))
				return McUnits.E_FAIL;
			m_typeMarkContent = (KmObject.KmMarkContentType)i_viewSide;
			if (!stream.GetId(ref m_MarkNoteID))
				return McUnits.E_FAIL;
			if (!stream.GetId(ref m_IdHostView))
				return McUnits.E_FAIL;

			if (!stream.GetString(out m__strID))
				return McUnits.E_FAIL;
			// The comparison is an exact equality, so only when the combined command mode is
			// exactly force-update-implementation, and the object has a non-null id, is the stored
			// string id replaced by the text of the current id.
			if(DatabaseServices.McObjectManager.AllCurrentCommandModes == DatabaseServices.McObjectManager.CommandMode.kModify_ForceUpDateImplementation)
			{
				if(!ID.IsNull)
					m__strID = ID.ToString();
			}
			if (!stream.GetInt(out m__iPropSyncVal))
				return McUnits.E_FAIL;

            if (!stream.GetString(out m_strCorrugationType))
                return McUnits.E_FAIL;

            if (!stream.GetDouble(out m_rScriptListNumber))
                return McUnits.E_FAIL;                        

            // This reader is 2D only, so the 3D part is cleared; a positive marker means the block
            // holds 3D data and the method returns E_UNSUPPORTED_3D_DATA, keeping the fields
            // already read.
            m_3dImpl.Clear();
			int iDummyVar = 0;
			if (!stream.GetInt(out iDummyVar))
				return McUnits.E_FAIL;
			if (iDummyVar > 0)
				return E_UNSUPPORTED_3D_DATA;




			// In v4, contour type, view side and curved type come after the 3D marker; they are
			// read as ints and cast like the enums above.
			if (!stream.GetInt(out i_viewSide))
				return McUnits.E_FAIL;
			m_contourType = (Mc3D.KmContourType)i_viewSide;
			if (!stream.GetInt(out i_viewSide))
				return McUnits.E_FAIL;
			m_viewSide = (KmPlate.OrientationType)i_viewSide;
			if (!stream.GetInt(out i_viewSide))
				return McUnits.E_FAIL;
			m_curvedType = (CurvedType)i_viewSide;

			if (iMinor > 0)
			{
				// From minor 1 on, the cutting-service data is only skipped, and the service field
				// below is set to null whatever the minor.
				bool bTempAssignResult = Km3dCuttingService.skip_read_for2D(stream);
				if (!bTempAssignResult)
					return McUnits.E_FAIL;
			}
			m_3dCuttingService = null;


			if (iMinor > 1)
			{
				if (!stream.GetBool(out m_bMainCentralAxes))
					return McUnits.E_FAIL;
			}

			if (iMinor > 2)
			{
				// The id array is read only to move the stream past it; its values are discarded.
				McObjectId[] dummyHolesIds;
				if (!stream.GetIdArr(out dummyHolesIds))
					return McUnits.E_FAIL;
			}

			// Failing to end the version block returns E_FAIL, even though every field has already
			// been assigned.
			if (!stream.ReadVersionBlockEnd())
				return McUnits.E_FAIL;

			return McUnits.S_OK;
		}
		private hresult read_v5_2D(McStream stream, Int16 iMinor)
		{
			// Reads the v5 2D block, which has the same leading fields as v4. In v5 the cutting
			// skip, axes flag and hole id array are always present. The minor adds: 1 the
			// geometry-line flag, 2 the exact-projection flag, 3 the hatch settings with filling
			// and gradient types, 4 the curved-plate orientation contours. For example, iMinor 2
			// reads both flags, then calls SetDefaultHatchSettings and skips the contour
			// dictionary.
			hresult hRes = McUnits.S_OK;

			if (!stream.GetI64(out m_uidStdPart))
				return McUnits.E_FAIL;

			if (!stream.GetString(out m_sTypeDim))
				return McUnits.E_FAIL;
			if (!stream.GetString(out m_sDesignation))
				return McUnits.E_FAIL;
			if (!stream.GetString(out m_sName))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rLength))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rWidth))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rThickness))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rMass))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rArea))
				return McUnits.E_FAIL;
			if (!stream.GetString(out m_sMaterial))
				return McUnits.E_FAIL;
			if (!stream.GetString(out m_sStandardM))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rDensityM))
				return McUnits.E_FAIL;
			bool bInSpec;
			if (!stream.GetBool(out bInSpec))
				return McUnits.E_FAIL;
			m__iIncludeInSpec = (bInSpec ? 1 : -1);
			if (!stream.GetMatrix(ref m_tfm))
				return McUnits.E_FAIL;
			m_polyExternalContour_xy.Vertices.Reset();
			if ((hRes = m_polyExternalContour_xy.read(stream)).IsFailure())
				return hRes;
			m_listPolyIntHoles_xy.Clear();
			int nHoles = 0;
			if (!stream.GetInt(out nHoles))
				return McUnits.E_FAIL;
			for (int i = 0; i < nHoles; ++i)
			{
				Polyline3d refPoly = new Polyline3d();
				if ((hRes = refPoly.read(stream)).IsFailure())
					return hRes;
				m_listPolyIntHoles_xy.Add(refPoly);
			}

			m_alignType = KmObject.KmAlignmentType.kLeftBottom;
			m_typeMarkNote = KmObject.KmMarkNoteType.kNone;
			m_typeMarkContent = KmObject.KmMarkContentType.kPosition;
			m_viewSide = KmPlate.OrientationType.Front;
			m_contourType = Mc3D.KmContourType.kContourXY;


			// Unlike v4, the enums are read through GetEnumerable straight into the fields by ref
			// instead of going through an int.
			if (!stream.GetEnumerable<KmObject.KmAlignmentType>(ref m_alignType))
				return McUnits.E_FAIL;
			if (!stream.GetEnumerable<KmObject.KmMarkNoteType>(ref m_typeMarkNote))
				return McUnits.E_FAIL;
			if (!stream.GetEnumerable<KmObject.KmMarkContentType>(ref m_typeMarkContent))
				return McUnits.E_FAIL;
			if (!stream.GetId(ref m_MarkNoteID))
				return McUnits.E_FAIL;
			if (!stream.GetId(ref m_IdHostView))
				return McUnits.E_FAIL;

			if (!stream.GetString(out m__strID))
				return McUnits.E_FAIL;
			if (DatabaseServices.McObjectManager.AllCurrentCommandModes == DatabaseServices.McObjectManager.CommandMode.kModify_ForceUpDateImplementation)
			{
				if (!ID.IsNull)
					m__strID = ID.ToString();
			}
			if (!stream.GetInt(out m__iPropSyncVal))
				return McUnits.E_FAIL;

			if (!stream.GetString(out m_strCorrugationType))
				return McUnits.E_FAIL;

			if (!stream.GetDouble(out m_rScriptListNumber))
				return McUnits.E_FAIL;

			// Same 2D-only rule as v4: a positive 3D marker ends the read with
			// E_UNSUPPORTED_3D_DATA.
			m_3dImpl.Clear();
			int nDummyVar = 0;
			if (!stream.GetInt(out nDummyVar))
				return McUnits.E_FAIL;
			if (nDummyVar > 0)
				return E_UNSUPPORTED_3D_DATA;

			if (!stream.GetEnumerable<Mc3D.KmContourType>(ref m_contourType))
				return McUnits.E_FAIL;
			if (!stream.GetEnumerable<KmPlate.OrientationType>(ref m_viewSide))
				return McUnits.E_FAIL;
			if (!stream.GetEnumerable<CurvedType>(ref m_curvedType))
				return McUnits.E_FAIL;

			// In v5 the cutting-service skip is unconditional; the service field is null for every
			// 2D read.
			m_3dCuttingService = null;
			bool bTempAssignResult = Km3dCuttingService.skip_read_for2D(stream);
			if (!bTempAssignResult)
				return McUnits.E_FAIL;

			if (!stream.GetBool(out m_bMainCentralAxes))
				return McUnits.E_FAIL;

			McObjectId[] dummyHolesIds;
			if (!stream.GetIdArr(out dummyHolesIds))
				return McUnits.E_FAIL;

			if (iMinor >= VERSION_1)
			{
				if (!stream.GetBool(out m_bShowGeomLineOnProj))
					return McUnits.E_FAIL;
			}
			// Cleared first, so a block with minor below 2 does not keep the exact-projection
			// value the object had before this read.
			m_bIs2dExactProjection = false;
			if (iMinor >= VERSION_2)
			{
				if (!stream.GetBool(out m_bIs2dExactProjection))
					return McUnits.E_FAIL;
			}
			if (iMinor >= VERSION_3)
			{
				// Only the two enum reads after the hatch settings can make this branch return
				// E_FAIL.
				m_hatchSettings.read(stream);
				if (!stream.GetEnumerable<FillingType>(ref m_fillingType))
					return McUnits.E_FAIL;
				if (!stream.GetEnumerable<TypeGradientFill>(ref m_gradientType))
					return McUnits.E_FAIL;
			}
			else
				SetDefaultHatchSettings();

			// For minor 4 and later, the dictionary is replaced and each entry is read as an
			// orientation followed by a PlateContour. A repeated orientation makes Dictionary.Add
			// throw ArgumentException. Below minor 4 the existing dictionary is left as it was.
			KmPlate.OrientationType orientationArrayForCurvedPlate = KmPlate.OrientationType.Front;
			if (iMinor >= VERSION_4)
			{
				int nOrientationContourCount = 0;
				if (!stream.GetInt(out nOrientationContourCount))
					return McUnits.E_FAIL;
				m_orientationContoursForCurvedPlate = new Dictionary<KmPlate.OrientationType, PlateContour>();
				for (int i = 0; i < nOrientationContourCount; ++i)
				{
					if (!stream.GetEnumerable<KmPlate.OrientationType>(ref orientationArrayForCurvedPlate))
						return McUnits.E_FAIL;
					PlateContour clsPlateContour = new PlateContour();
					clsPlateContour.read(stream);
					m_orientationContoursForCurvedPlate.Add(orientationArrayForCurvedPlate, clsPlateContour);
				}
			}
			if (!stream.ReadVersionBlockEnd())
				return McUnits.E_FAIL;

			return McUnits.S_OK;
		}
		private hresult read_v6(McStream stream, Int16 iMinor)
		{
			// Reads the v6 block, which holds both 2D and 3D forms. It starts with a 3D flag, and
			// the contour-type group directly follows the script list number. m_3dImpl then reads
			// its own data, followed by cutting-service data if the plate is 3D. iMinor above 0
			// adds the alignment for a 3D rectangular plate.
			hresult hRes = McUnits.S_OK;
			bool bTemp = false;
			// The stored 3D flag is only checked against the object's current state; it is not
			// assigned anywhere.
			if (!stream.GetBool(out bTemp))
				return McUnits.E_FAIL;

			// Проверка состояния на соответствие с записью в поток
			if (bTemp != Is3d && !m_3dImpl.CanChange3dType)
				return McUnits.E_FAIL;

			if (!stream.GetI64(out m_uidStdPart))
				return McUnits.E_FAIL;

			if (!stream.GetString(out m_sTypeDim))
				return McUnits.E_FAIL;
			if (!stream.GetString(out m_sDesignation))
				return McUnits.E_FAIL;
			if (!stream.GetString(out m_sName))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rLength))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rWidth))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rThickness))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rMass))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rArea))
				return McUnits.E_FAIL;
			if (!stream.GetString(out m_sMaterial))
				return McUnits.E_FAIL;
			if (!stream.GetString(out m_sStandardM))
				return McUnits.E_FAIL;
			if (!stream.GetDouble(out m_rDensityM))
				return McUnits.E_FAIL;
			bool bInSpec;
			if (!stream.GetBool(out bInSpec))
				return McUnits.E_FAIL;
			m__iIncludeInSpec = (bInSpec ? 1 : -1);
			if (!stream.GetMatrix(ref m_tfm))
				return McUnits.E_FAIL;
			m_polyExternalContour_xy.Vertices.Reset();
			if ((hRes = m_polyExternalContour_xy.read(stream)).IsFailure())
				return hRes;
			m_listPolyIntHoles_xy.Clear();
			int nHoles = 0;
			if (!stream.GetInt(out nHoles))
				return McUnits.E_FAIL;
			for (int i = 0; i < nHoles; ++i)
			{
				Polyline3d refPoly = new Polyline3d();
				if ((hRes = refPoly.read(stream)).IsFailure())
					return hRes;
				m_listPolyIntHoles_xy.Add(refPoly);
			}

			// Unlike the 2D readers, v6 sets no defaults before these reads, so a failure here
			// leaves the earlier values in the fields.
			if (!stream.GetEnumerable<KmObject.KmAlignmentType>(ref m_alignType))
				return McUnits.E_FAIL;
			if (!stream.GetEnumerable<KmObject.KmMarkNoteType>(ref m_typeMarkNote))
				return McUnits.E_FAIL;
			if (!stream.GetEnumerable<KmObject.KmMarkContentType>(ref m_typeMarkContent))
				return McUnits.E_FAIL;
			if (!stream.GetId(ref m_MarkNoteID))
				return McUnits.E_FAIL;
			if (!stream.GetId(ref m_IdHostView))
				return McUnits.E_FAIL;

			if (!stream.GetString(out m__strID))
				return McUnits.E_FAIL;
			if (DatabaseServices.McObjectManager.AllCurrentCommandModes == DatabaseServices.McObjectManager.CommandMode.kModify_ForceUpDateImplementation)
			{
				if (!ID.IsNull)
					m__strID = ID.ToString();
			}
			if (!stream.GetInt(out m__iPropSyncVal))
				return McUnits.E_FAIL;

			if (!stream.GetString(out m_strCorrugationType))
				return McUnits.E_FAIL;

			if (!stream.GetDouble(out m_rScriptListNumber))
				return McUnits.E_FAIL;

			if (!stream.GetEnumerable<Mc3D.KmContourType>(ref m_contourType))
				return McUnits.E_FAIL;
			if (!stream.GetEnumerable<KmPlate.OrientationType>(ref m_viewSide))
				return McUnits.E_FAIL;
			if (!stream.GetEnumerable<CurvedType>(ref m_curvedType))
				return McUnits.E_FAIL;

			if (!stream.GetBool(out m_bMainCentralAxes))
				return McUnits.E_FAIL;

			McObjectId[] dummyHolesIds;
			if (!stream.GetIdArr(out dummyHolesIds))
				return McUnits.E_FAIL;

			// Is3d is tested only after m_3dImpl.read, so the branch below follows whatever state
			// that read leaves.
			if (!m_3dImpl.read(stream))
				return McUnits.E_FAIL;
			if (Is3d)  // На случай импорта из прототипа McKompas.Km.McCurvedPlate
			{
				// The cutting-service section has a version header, a bool read only to move the
				// stream on, the service data, and a second bool; when that bool is true, a
				// version block is skipped before the section's end.
				short nMajor = -1;
				short nMinor = -1;
				if (!stream.GetVersion(out nMajor, out nMinor))
					return McUnits.E_FAIL;
				bool bEmptyData = false;
				if (!stream.GetBool(out bEmptyData))
					return McUnits.E_FAIL;
				if (HResultExtensions.IsFailure(this.CuttingService.read(stream)))
					return McUnits.E_FAIL;

				if (!stream.GetBool(out bEmptyData))
					return McUnits.E_FAIL;
				if (bEmptyData && !stream.SeekSkipVersionBlock())
					return McUnits.E_FAIL;

				if (!stream.ReadVersionBlockEnd())
					return McUnits.E_FAIL;
			}
			else
				m_3dCuttingService = null;

			// Blocks with iMinor 0 keep kLeftBottom as the alignment for a 3D rectangular plate.
			m_alignTypeFor3dRectPlate = KmObject.KmAlignmentType.kLeftBottom;
			if (iMinor > 0)
				if (!stream.GetEnumerable<KmObject.KmAlignmentType>(ref m_alignTypeFor3dRectPlate))
					return McUnits.E_FAIL;

			if (!stream.ReadVersionBlockEnd())
				return McUnits.E_FAIL;

			return McUnits.S_OK;
		}
		private static bool NormalizeFlatLoopDirection(Polyline3d loop_xy)
		{
			// Возвращает true, если точки контура были определенны некорректно и возникло их перезаписывание (это происходит, когда в плитах есть отверстие)
			// и нужно перезаполнить точки gabaritContour
			if (loop_xy == null || loop_xy.Points.Count <= 0)
				return false;

			// Null or point-less loops return false untouched. Otherwise the winding and its
			// normal are taken, and the loop is reversed when it is clockwise with the normal
			// toward +Z, or counterclockwise with the normal toward -Z. For example, a clockwise
			// loop with normal (0,0,1) gives a dot product of 1, so it is reversed and true is
			// returned. A dot product of exactly 0 never triggers the reversal.
			Vector3d outNormal = new Vector3d();
			bool bIsClockWiseOutLoop = loop_xy.IsClockWise(ref outNormal);
			double rAngleBetweenOut = outNormal.DotProduct(Vector3d.ZAxis);

			if (bIsClockWiseOutLoop && rAngleBetweenOut > 0.0 || !bIsClockWiseOutLoop && rAngleBetweenOut < 0.0)
			{
				loop_xy.ReverseParam();
				return true;
			}
			return false;
		}
		private hresult OnMcDeserialization_2_x(McSerializationInfo info, int nMinor)
		{
			////////////////////////////////////////////////////////////////////////////
			/// Чтение данных из файла
			////////////////////////////////////////////////////////////////////////////
			////////////////////////////////////////////////////////////////////////////////////////////////
			// основная плита
			////////////////////////////////////////////////////////////////////////////////////////////////
			if (!info.GetValue("StdPartUID", ref m_uidStdPart))
				return McUnits.E_FAIL;
			// Keyed reader for the 2.x format. Required keys return E_FAIL when missing. Optional
			// keys (viewSide, alignType, typeMarkNote, typeMarkContent) keep their defaults when
			// absent. nMinor below 3 reads InSpec, 2 and above reads the corrugation type and
			// script list number, and 3 and above reads the 3D marker.
			if (!info.GetValue("TypeDim", out m_sTypeDim))
				return McUnits.E_FAIL;
			if (!info.GetValue("Designation", out m_sDesignation))
				return McUnits.E_FAIL;
			if (!info.GetValue("Name", out m_sName))
				return McUnits.E_FAIL;
			if (!info.GetValue("Length", out m_rLength))
				return McUnits.E_FAIL;
			if (!info.GetValue("Width", out m_rWidth))
				return McUnits.E_FAIL;
			if (!info.GetValue("Thickness", out m_rThickness))
				return McUnits.E_FAIL;
			if (!info.GetValue("Mass", out m_rMass))
				return McUnits.E_FAIL;
			if (!info.GetValue("Area", out m_rArea))
				return McUnits.E_FAIL;
			if (!info.GetValue("Material", out m_sMaterial))
				return McUnits.E_FAIL;
			if (!info.GetValue("Standard", out m_sStandardM))
				return McUnits.E_FAIL;
			if (!info.GetValue("Density", out m_rDensityM))
				return McUnits.E_FAIL;
			// Starts at 0 and stays 0 for nMinor 3 and above, since no InSpec key is read then.
			m__iIncludeInSpec = 0;
			if (nMinor < VERSION_3)
			{
				// Включать в спецификацию
				bool bInSpec = false;
				if (!info.GetValue("InSpec", out bInSpec))
					return McUnits.E_FAIL;
				m__iIncludeInSpec = (bInSpec ? 1 : -1);
			}
			// Матрица перемещения
			if (!info.GetValue("tfm", ref m_tfm))
				return McUnits.E_FAIL;
			// Контур
			m_polyExternalContour_xy.Vertices.Reset();
			if (!info.GetObject("contourExt", m_polyExternalContour_xy))
				return McUnits.E_FAIL;
			// Отверстия
			m_listPolyIntHoles_xy.Clear();
			int nHolesCount = 0;
			if (!info.GetValue("holesCount", out nHolesCount))
				return McUnits.E_FAIL;
			for (int i = 0; i < nHolesCount; i++)
			{
				Polyline3d polyHole = new Polyline3d();
				// Hole keys are numbered from zero: a holesCount of 2 reads contourHole0 and
				// contourHole1.
				if (!info.GetObject("contourHole" + i.ToString(), polyHole))
					return McUnits.E_FAIL;
				m_listPolyIntHoles_xy.Add(polyHole);
			}
			m_viewSide = KmPlate.OrientationType.Front;
			m_contourType = Mc3D.KmContourType.kContourXY;
			m_alignType = KmObject.KmAlignmentType.kLeftBottom;
			m_typeMarkNote = KmObject.KmMarkNoteType.kNone;
			m_typeMarkContent = KmObject.KmMarkContentType.kPosition;



			// Признак вида
			int nViewSide = (int)m_viewSide;
			// Mapping: FI_THICKNESS gives Front with an XZ contour, FI_LENGTH gives Top with XY,
			// FI_WIDTH gives Front with XY. A missing key or any other value keeps the Front and
			// XY defaults.
			if (info.GetValue("viewSide", out nViewSide))
			{
				switch (nViewSide)
				{
					case FI_THICKNESS:
						m_viewSide = KmPlate.OrientationType.Front;
						m_contourType = Mc3D.KmContourType.kContourXZ;
						break;
					case FI_LENGTH:
						m_viewSide = KmPlate.OrientationType.Top;
						m_contourType = Mc3D.KmContourType.kContourXY;
						break;
					case FI_WIDTH:
						m_viewSide = KmPlate.OrientationType.Front;
						m_contourType = Mc3D.KmContourType.kContourXY;
						break;
				}
            }
			// Only FI_THICKNESS yields a non-XY contour, so in every other case
			// MakeContourAsRect(false) is called after the contour was read from "contourExt".
			if (m_contourType == Mc3D.KmContourType.kContourXY)
				MakeContourAsRect(false);

			int i_type = 0;
			// Each of these three keys is optional; when it is missing, the default set above is
			// kept.
			if (info.GetValue("alignType", out i_type))
				m_alignType = (KmObject.KmAlignmentType)i_type;

			if (info.GetValue("typeMarkNote", out i_type))
				m_typeMarkNote = (KmObject.KmMarkNoteType)i_type;
			if (info.GetValue("typeMarkContent", out i_type))
				m_typeMarkContent = (KmObject.KmMarkContentType)i_type;
			if (!info.GetValue("idMark", ref m_MarkNoteID))
				return McUnits.E_FAIL;
			if (!info.GetValue("IdHostView", ref m_IdHostView))
				return McUnits.E_FAIL;

			////////////////////////////////////////////////////////////////////////////////////////////////
			// версия 3
			////////////////////////////////////////////////////////////////////////////////////////////////
			if (!info.GetValue("_strID", out m__strID))
				return McUnits.E_FAIL;
			if (DatabaseServices.McObjectManager.AllCurrentCommandModes == DatabaseServices.McObjectManager.CommandMode.kModify_ForceUpDateImplementation)
			{
				if (!ID.IsNull)
                    m__strID = ID.ToString();
			}
			// The sync value is required for every minor, unlike the version-gated keys that
			// follow.
			if (!info.GetValue("_PropSyncVal", out m__iPropSyncVal))
				return McUnits.E_FAIL;

			// версия 2
			if (nMinor >= VERSION_2)
			{
				if (!info.GetValue("CorrugationType", out m_strCorrugationType))
					return McUnits.E_FAIL;

				if (!info.GetValue("ScriptListNumber", out m_rScriptListNumber))
					return McUnits.E_FAIL;
			}

			// версия 3
			m_3dImpl.Clear();
			// The 3D part and cutting service are reset for every minor, before the 3D marker is
			// checked.
			m_3dCuttingService = null;
			if (nMinor >= 3)
			{
				int iDummyVar = 0;
				if (!info.GetValue("i3d", out iDummyVar))
					return McUnits.E_FAIL;
				if (iDummyVar > 0)
					return E_UNSUPPORTED_3D_DATA;
			}

			// OnEndRead runs only on the success path; each early return above skips it.
			m_3dImpl.OnEndRead();
			return McUnits.S_OK;
		}
	}
}
