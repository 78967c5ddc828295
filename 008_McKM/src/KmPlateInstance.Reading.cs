/*
 * Restores a plate object's state from two storage forms: positional binary streams (read_v5_2D
 * for the 5.x 2D layout, read_v6 for 6.x) and named key/value serialization (OnMcDeserialization,
 * which sends major version 2 to OnMcDeserialization_2_x and reads version 3 inline). All readers
 * fill the same m_ fields: identity and catalog data, sizes, material, placement matrix, external
 * contour and hole polylines, alignment and mark settings, and view side and contour type. Stream
 * readers must take fields in exactly the order they were written and end by checking the version
 * block end. The file also holds geometry helpers for contour direction, alignment offsets and the
 * bounding box of a curved plate.
 */
using System.Collections.Generic;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.CustomObjectBase;

namespace McKM
{
    /// <summary>
    /// Реализация объектов типа "Km_Перекрытие".
    /// <para> "Km_Перекрытие" - плита плоскостного сечения.</para>
    /// </summary>
	public partial class KmPlateInstance :
		Pelvira.CustomObjectBase.McOverlappedBase,
		Pelvira.Mc3D.I3dQueryable,
		Pelvira.IMcDynamicProperties,
		Pelvira.DataServices.IAreaObject,
		IKmGenericObjInst, IKmObjectWithSolidBody, Pelvira.CustomObjectBase.IMcParameterRedefinitions
    {
        /// <summary>
        /// Прочитать данные для 2D версии объекта типа "Km_Перекрытие", версия 5.2.
        /// </summary>
        private Pelvira.hresult read_v5_2D(
            Pelvira.McStream stream, 
            [System.Runtime.InteropServices.In] short iMinor)            
        {
            // Each field is read in its written order, and the first failed read returns at once.
            // Fields read before the failure already hold their new values, so on failure the
            // object may be only partly updated.
            Pelvira.hresult hr = Pelvira.hresult.s_Ok;

            if (!stream.GetI64(out m_uidStdPart))
                return Pelvira.hresult.e_Fail;
            
            if (!stream.GetString(out m_sTypeDim))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetString(out m_sDesignation))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetString(out m_sName))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetDouble(out m_rLength))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetDouble(out m_rWidth))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetDouble(out m_rThickness))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetDouble(out m_rMass))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetDouble(out m_rArea))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetString(out m_sMaterial))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetString(out m_sStandardM))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetDouble(out m_rDensityM))
                return Pelvira.hresult.e_Fail;

            bool bIncludeInSpec;
            // The stored flag becomes +1 or -1. The field also has a third value, 0, which
            // OnMcDeserialization_2_x sets when the InSpec key is not part of the data.
            if (!stream.GetBool(out bIncludeInSpec))
                return Pelvira.hresult.e_Fail;
            m__iIncludeInSpec = bIncludeInSpec ? +1 : -1;
            
            if (!stream.GetMatrix(ref m_tfm))
                return Pelvira.hresult.e_Fail;
            
            m_polyExternalContour_xy.Vertices.Reset();//Очищаем координаты наружного и внутренних контуров        
            if ((hr = m_polyExternalContour_xy.read(stream)).IsFailure())
                return hr;

            // Holes are rebuilt from scratch: a count comes first, then that many polylines. A
            // count of zero or below reads no holes and leaves the list empty.
            m_listPolyIntHoles_xy.Clear();
            int nHoles = 0;
            if (!stream.GetInt(out nHoles))
                return Pelvira.hresult.e_Fail;

            for (int index = 0; index < nHoles; ++index)
            {
                Polyline3d poly = new Polyline3d();

                if ((hr = poly.read(stream)).IsFailure())
                    return hr;

                m_listPolyIntHoles_xy.Add(poly);
            }

            // These defaults are set before the enum reads. The alignment and mark values are
            // overwritten at once below, and the view side and contour type are overwritten after
            // the i3d check when their reads succeed.
            m_alignType = KmObject.KmAlignmentType.kLeftBottom;
            m_typeMarkNote = KmObject.KmMarkNoteType.kNone;
            m_typeMarkContent = KmObject.KmMarkContentType.kPosition;
            m_viewSide = KmPlate.OrientationType.Front;
            m_contourType = KmPlate.ContourType.Rect;
            if (!stream.GetEnumerable<KmObject.KmAlignmentType>(out m_alignType))
                return Pelvira.hresult.e_Fail;
            if (!stream.GetEnumerable<KmObject.KmMarkNoteType>(out m_typeMarkNote))
                return Pelvira.hresult.e_Fail;
            if (!stream.GetEnumerable<KmObject.KmMarkContentType>(out m_typeMarkContent))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetId(ref m_MarkNoteID))
                return Pelvira.hresult.e_Fail;
            if (!stream.GetId(ref m_IdHostView))
                return Pelvira.hresult.e_Fail;
            if (!stream.GetString(out m__strID))
                return Pelvira.hresult.e_Fail;
            // In MoveCopy command mode, an object that already has a database ID replaces the
            // stored string ID with its own ID, so the string matches this instance rather than
            // the value in the stream.
            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.MoveCopy)
            {
                if (!ID.IsNull) m__strID = ID.ToString();
            }

            if (!stream.GetInt(out m__iPropSyncVal))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetString(out m_strCorrugationType))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetDouble(out m_rScriptListNumber))
                return Pelvira.hresult.e_Fail;

            // This 2D layout carries no 3D data. The 3D state is cleared, and a positive i3d value
            // in the stream makes the read fail with e_InvalidArg rather than e_Fail.
            m_3dImpl.Clear();
            
            int i3d;
            if (!stream.GetInt(out i3d))
                return Pelvira.hresult.e_Fail;
            if (i3d > 0)
                return hresult.e_InvalidArg;

            if (!stream.GetEnumerable<KmPlate.ContourType>(out m_contourType))
                return Pelvira.hresult.e_Fail;
            if (!stream.GetEnumerable<KmPlate.OrientationType>(out m_viewSide))
                return Pelvira.hresult.e_Fail;
            if (!stream.GetEnumerable<CurvedType>(out m_curvedType))
                return Pelvira.hresult.e_Fail;

            // The cutting service reference is dropped, and Km3dCuttingService.skip_read_for2D
            // moves past its stored block so the stream position stays aligned for the fields that
            // follow.
            m_3dCuttingService = null;
            if (!Km3dCuttingService.skip_read_for2D(stream))
                return Pelvira.hresult.e_Fail;
            if (!stream.GetBool(out m_bMainCentralAxes))
                return Pelvira.hresult.e_Fail;

            McObjectId[] al;
            if (!stream.GetIdArr(out al))
                return Pelvira.hresult.e_Fail;

            // Later minors append fields. Minor 1 adds the geometry-line flag, minor 2 adds the
            // exact-projection flag (false when absent), and minor 3 adds hatch settings plus
            // filling and gradient types. Example: iMinor 2 reads both flags and then falls back
            // to SetDefaultHatchSettings.
            if (iMinor > 0)
                if (!stream.GetBool(out m_bShowGeomLineOnProj))
                    return Pelvira.hresult.e_Fail;

            m_bIs2dExactProjection = false;
            if (iMinor > 1)
            {
                if (!stream.GetBool(out m_bIs2dExactProjection))
                    return Pelvira.hresult.e_Fail;
            }

            if (iMinor > 2)  // with hatch settings and gradient
            {
                m_hatchSettings.read(stream);

                if (!stream.GetEnumerable<FillingType>(out m_fillingType))
                    return Pelvira.hresult.e_Fail;

                if (!stream.GetEnumerable<TypeGradientFill>(out m_gradientType))
                    return Pelvira.hresult.e_Fail;
            }
            else
                SetDefaultHatchSettings();


            // The version block must end exactly here. If ReadVersionBlockEnd fails, the stream
            // layout differs from the sequence just read.
            if (!stream.ReadVersionBlockEnd())
                return Pelvira.hresult.e_Fail;

            return Pelvira.hresult.s_Ok;
        }

        /// <summary>
        /// Прочитать данные для объекта типа "Km_Перекрытие" версии 6.*.
        /// </summary>        
        private Pelvira.hresult read_v6(
            Pelvira.McStream stream, 
            [System.Runtime.InteropServices.In] short iMinor)
        {
            // Version 6 begins with a 3D flag. When it differs from the current Is3d, reading
            // continues only if m_3dImpl reports that the 3D type may change.
            Pelvira.hresult hr = Pelvira.hresult.s_Ok;

            bool b3d;
            if (!stream.GetBool(out b3d))
                return hresult.e_Fail;
            if (b3d != Is3d)
            {
                if (!m_3dImpl.CanChange3dType)
                    return hresult.e_Fail;
            }

            // The common fields follow in the same order as in read_v5_2D up to the ID array. The
            // i3d marker and the cutting-service skip are not part of this layout, and the enum
            // fields get no preset defaults.
            if (!stream.GetI64(out m_uidStdPart))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetString(out m_sTypeDim))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetString(out m_sDesignation))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetString(out m_sName))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetDouble(out m_rLength))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetDouble(out m_rWidth))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetDouble(out m_rThickness))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetDouble(out m_rMass))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetDouble(out m_rArea))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetString(out m_sMaterial))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetString(out m_sStandardM))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetDouble(out m_rDensityM))
                return Pelvira.hresult.e_Fail;

            bool bIncludeInSpec;
            if (!stream.GetBool(out bIncludeInSpec))
                return Pelvira.hresult.e_Fail;
            m__iIncludeInSpec = bIncludeInSpec ? +1 : -1;
            
            if (!stream.GetMatrix(ref m_tfm))
                return Pelvira.hresult.e_Fail;
            
            m_polyExternalContour_xy.Vertices.Reset();//Очищаем координаты наружного и внутренних контуров        
            if ((hr = m_polyExternalContour_xy.read(stream)).IsFailure())
                return hr;

            m_listPolyIntHoles_xy.Clear();
            int nHoles = 0;
            if (!stream.GetInt(out nHoles))
                return Pelvira.hresult.e_Fail;

            for (int index = 0; index < nHoles; ++index)
            {
                Polyline3d poly = new Polyline3d();

                if ((hr = poly.read(stream)).IsFailure())
                    return hr;

                m_listPolyIntHoles_xy.Add(poly);
            }

            if (!stream.GetEnumerable<KmObject.KmAlignmentType>(out m_alignType))
                return Pelvira.hresult.e_Fail;
            if (!stream.GetEnumerable<KmObject.KmMarkNoteType>(out m_typeMarkNote))
                return Pelvira.hresult.e_Fail;
            if (!stream.GetEnumerable<KmObject.KmMarkContentType>(out m_typeMarkContent))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetId(ref m_MarkNoteID))
                return Pelvira.hresult.e_Fail;
            if (!stream.GetId(ref m_IdHostView))
                return Pelvira.hresult.e_Fail;
            if (!stream.GetString(out m__strID))
                return Pelvira.hresult.e_Fail;
            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.MoveCopy)
            {
                if (!ID.IsNull) m__strID = ID.ToString();
            }

            if (!stream.GetInt(out m__iPropSyncVal))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetString(out m_strCorrugationType))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetDouble(out m_rScriptListNumber))
                return Pelvira.hresult.e_Fail;
               
            if (!stream.GetEnumerable<KmPlate.ContourType>(out m_contourType))
                return Pelvira.hresult.e_Fail;
            if (!stream.GetEnumerable<KmPlate.OrientationType>(out m_viewSide))
                return Pelvira.hresult.e_Fail;
            if (!stream.GetEnumerable<CurvedType>(out m_curvedType))
                return Pelvira.hresult.e_Fail;

            if (!stream.GetBool(out m_bMainCentralAxes))
                return Pelvira.hresult.e_Fail;

            McObjectId[] al;
            if (!stream.GetIdArr(out al))
                return Pelvira.hresult.e_Fail;




            // The 3D implementation data comes next. The cutting-service block after it exists in
            // the stream only when the plate is 3D, so the Is3d branch decides whether to read it.
            if (!m_3dImpl.read(stream))
                return Pelvira.hresult.e_Fail;

            // read cutting service only if plate is 3d, no data otherwise
            if (Is3d)
            {
                // The cutting service sits in its own version block. It holds a version, a flag,
                // the service data read by CuttingService.read, and a second flag. When the second
                // flag is set, the nested block that follows is skipped with SeekSkipVersionBlock,
                // and then the end of the outer block is checked.
                short sMajor, sMinor;
                if (!stream.GetVersion(out sMajor, out sMinor)) return hresult.e_Fail;
                bool bCreated = false;
                if (!stream.GetBool(out bCreated)) return hresult.e_Fail;

                if (CuttingService.read(stream).IsFailure()) return hresult.e_Fail;

                if (!stream.GetBool(out bCreated)) return hresult.e_Fail;
                if (bCreated)
                    if (!stream.SeekSkipVersionBlock()) return hresult.e_Fail;

                if (!stream.ReadVersionBlockEnd())
                    return Pelvira.hresult.e_Fail;
            }
            else
            {
                // 2D plates store no cutting data, so the service reference is cleared and stale
                // data does not carry over.
                m_3dCuttingService = null;
            }

            // Minor 0 data has no rectangular-plate 3D alignment, so it defaults to kLeftBottom.
            // Minor 1 and above read it from the stream.
            m_alignTypeFor3dRectPlate = KmObject.KmAlignmentType.kLeftBottom;
            if (iMinor > 0)
            {
                if (!stream.GetEnumerable(out m_alignTypeFor3dRectPlate))
                    return Pelvira.hresult.e_Fail;
            }

            if (!stream.ReadVersionBlockEnd())
                return Pelvira.hresult.e_Fail;

            return Pelvira.hresult.s_Ok;
        }

        /// <summary>
        /// Выравнивает направление обхода плоского контура по часовой стрелке, если на входе - не по часовой.
        /// </summary>
        /// <param name="loop_xy"></param>
        /// <returns>True, если направление обхода было изменено.</returns>
        private static bool NormalizeFlatLoopDirection(Polyline3d loop_xy)
        {
            // IsClockWise gives the direction relative to a normal it fills in, and the dot
            // product with the Z axis relates that to +Z. The loop is reversed when it is
            // clockwise with zdot above 0, or counter-clockwise with zdot below 0. A null loop, a
            // loop with no points, or zdot exactly 0 returns false and leaves the loop unchanged.
            Pelvira.Geometry.Vector3d normal_not_used = default;
            if (loop_xy != null && loop_xy.Points.Count > 0)
            {
                bool is_clockwise_here = loop_xy.IsClockWise(ref normal_not_used);
                var zdot = normal_not_used.DotProduct(Pelvira.Geometry.Vector3d.ZAxis);
                if (is_clockwise_here && zdot > 0 || !is_clockwise_here && zdot < 0)
                {
                    loop_xy.ReverseParam();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Прочитать сериализованные данные объекта версии 2.*.
        /// </summary>
        private Pelvira.hresult OnMcDeserialization_2_x(
            Pelvira.McSerializationInfo info, 
            [System.Runtime.InteropServices.In] int nMinor)
        {
            // Values are looked up by key, so key order does not matter. Any missing required key
            // makes the whole read return e_Fail, leaving the fields read before it already
            // changed.
            if (!info.GetValue("StdPartUID", out this.m_uidStdPart))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("TypeDim", out this.m_sTypeDim))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Designation", out this.m_sDesignation))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Name", out this.m_sName))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Length", out this.m_rLength))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Width", out this.m_rWidth))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Thickness", out this.m_rThickness))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Mass", out this.m_rMass))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Area", out this.m_rArea))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Material", out this.m_sMaterial))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Standard", out this.m_sStandardM))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Density", out this.m_rDensityM))
                return Pelvira.hresult.e_Fail;
            // Inclusion defaults to 0. Only minors below 3 store the InSpec flag, which maps to +1
            // or -1; from minor 3 on the value stays 0.
            this.m__iIncludeInSpec = 0;

            if (nMinor < 3)
            {
                bool b; 
                if (!info.GetValue("InSpec", out b))
                    return Pelvira.hresult.e_Fail;
                this.m__iIncludeInSpec = b ? +1 : -1;
            }

            if (!info.GetValue("tfm", out this.m_tfm))
                return Pelvira.hresult.e_Fail;

            this.m_polyExternalContour_xy.Vertices.Reset();//Очищаем координаты наружного и внутренних контуров
            if (!info.GetObject("contourExt", m_polyExternalContour_xy))
                return Pelvira.hresult.e_Fail;

            // Holes are stored under the keys contourHole0, contourHole1, and so on up to
            // holesCount minus one. Each key is required.
            this.m_listPolyIntHoles_xy.Clear();
            int nHoles = 0;
            if (!info.GetValue("holesCount", out nHoles))
                return Pelvira.hresult.e_Fail;
            for (int index = 0; index < nHoles; ++index)
            {
                Polyline3d poly = new Polyline3d();
                if (!info.GetObject("contourHole" + index.ToString(), poly))
                   return Pelvira.hresult.e_Fail;

                this.m_listPolyIntHoles_xy.Add(poly);
            }

            // The view side, alignment and mark keys are optional. Defaults are set first and
            // replaced only when a key is present.
            m_viewSide = KmPlate.OrientationType.Front;
            m_contourType = KmPlate.ContourType.Rect;
            this.m_alignType = KmObject.KmAlignmentType.kLeftBottom;
            this.m_typeMarkNote = KmObject.KmMarkNoteType.kNone;
            this.m_typeMarkContent = KmObject.KmMarkContentType.kPosition;
            int alignType;
            int MarkNote;
            int markContent;
            int sideView;

            if (info.GetValue("viewSide", out sideView))
            {
                // Only three stored codes are recognized, and each sets both the view side and the
                // contour type. Any other code, or a missing key, keeps Front and Rect.
                switch (sideView)
                {
                    case 262144:
                        {
                            this.m_viewSide = KmPlate.OrientationType.Top;
                            this.m_contourType = KmPlate.ContourType.Rect;
                            break;
                        }
                    case 131072:
                        {
                            this.m_viewSide = KmPlate.OrientationType.Front;
                            this.m_contourType = KmPlate.ContourType.Custom;
                            break;
                        }
                    case 4194304:
                        this.m_viewSide = KmPlate.OrientationType.Front;
                        this.m_contourType = KmPlate.ContourType.Rect;
                        break;
                }
            }
            // For Rect contours, MakeContourAsRect(false) runs right after the view side and
            // contour type are settled, and before the alignment and mark values are read.
            if (KmPlate.ContourType.Rect == this.m_contourType)
                this.MakeContourAsRect(false);

            if (info.GetValue("alignType", out alignType))
            {
                // The stored integer is cast directly to the enum type.
                this.m_alignType = (KmObject.KmAlignmentType)alignType;
            }
            
            if (info.GetValue("typeMarkNote", out MarkNote))
            {
                this.m_typeMarkNote = (KmObject.KmMarkNoteType)MarkNote;
            }

            if (info.GetValue("typeMarkContent", out markContent))
            {
                this.m_typeMarkContent = (KmObject.KmMarkContentType)markContent;
            }

            if (!info.GetValue("idMark", out this.m_MarkNoteID))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("IdHostView", out this.m_IdHostView))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("_strID", out this.m__strID))
                return Pelvira.hresult.e_Fail;
            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.MoveCopy)
            {
                if (!ID.IsNull) this.m__strID = ID.ToString();
            }
            if (!info.GetValue("_PropSyncVal", out this.m__iPropSyncVal))
                return Pelvira.hresult.e_Fail;

            // CorrugationType and ScriptListNumber exist only from minor 2. For older data these
            // two fields keep the values they had before this call.
            if (nMinor >= 2)
            {
                if (!info.GetValue("CorrugationType", out this.m_strCorrugationType))
                    return Pelvira.hresult.e_Fail;

                if (!info.GetValue("ScriptListNumber", out this.m_rScriptListNumber))
                    return Pelvira.hresult.e_Fail;
            }

            // This layout holds no 3D data, so the 3D state and the cutting service are cleared.
            // From minor 3 an i3d key is required, and a positive value rejects the data with
            // e_InvalidArg.
            m_3dImpl.Clear();
            m_3dCuttingService = null;

            if (nMinor >= 3)
            {
                int i_not_used;
                if (!info.GetValue("i3d", out i_not_used))
                    return Pelvira.hresult.e_Fail;
                if (i_not_used > 0)
                    return hresult.e_InvalidArg;
            }
                        
            // OnEndRead is called once every field has been set, after the earlier Clear.
            m_3dImpl.OnEndRead();

            return Pelvira.hresult.s_Ok;
        }
         
        /// <summary>
        /// Восстановить данные объекта из сериализованного представления, в том числе записанного предыдущими версиями.
        /// </summary>
        /// <param name="info"> Сериализованные данные об объекте. </param>
        /// <returns></returns>
        public override Pelvira.hresult OnMcDeserialization(Pelvira.McSerializationInfo info)
        {
            // The placement target fields are reset before any read, so they are cleared even when
            // deserialization later fails.
            this.m__targetViewInstForPlacing = null;
            this.m__targetViewInstancesCandidates = null;

            // Base-class state is loaded from the nested "Plate" entry. The base type is passed so
            // only the inherited part of this object is filled.
            info.GetObject("Plate", this, typeof(KmPlateInstance).BaseType);

            // The major version selects the layout: 2 goes to OnMcDeserialization_2_x with the
            // minor passed through, 3 continues below, and any other value returns e_InvalidArg.
            // Example: Major 2 with Minor 1 uses the 2.x reader, which then skips the minor-2
            // corrugation fields.
            int nMajor = -1;
            int nMinor = -1;
            if (!info.GetValue("Major", out nMajor))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Minor", out nMinor))
                return Pelvira.hresult.e_Fail;
            switch (nMajor)
            {
                case 2: return OnMcDeserialization_2_x(info, nMinor);
                case 3: break;
                default: return hresult.e_InvalidArg;
            }

            // The 3.x layout uses the same keys as 2.x, but InSpec, CorrugationType,
            // ScriptListNumber and i3d are always required here.
            if (!info.GetValue("StdPartUID", out this.m_uidStdPart))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("TypeDim", out this.m_sTypeDim))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Designation", out this.m_sDesignation))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Name", out this.m_sName))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Length", out this.m_rLength))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Width", out this.m_rWidth))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Thickness", out this.m_rThickness))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Mass", out this.m_rMass))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Area", out this.m_rArea))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Material", out this.m_sMaterial))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Standard", out this.m_sStandardM))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("Density", out this.m_rDensityM))
                return Pelvira.hresult.e_Fail;

            bool bIncludeInSpec;
            if (!info.GetValue("InSpec", out bIncludeInSpec))
                return Pelvira.hresult.e_Fail;
            this.m__iIncludeInSpec = bIncludeInSpec ? +1 : -1;

            if (!info.GetValue("tfm", out this.m_tfm))
                return Pelvira.hresult.e_Fail;

            this.m_polyExternalContour_xy.Vertices.Reset();//Очищаем координаты наружного и внутренних контуров
            if (!info.GetObject("contourExt", m_polyExternalContour_xy))
                return Pelvira.hresult.e_Fail;

            this.m_listPolyIntHoles_xy.Clear();            
            int nHoles = 0;
            if (!info.GetValue("holesCount", out nHoles))
                return Pelvira.hresult.e_Fail;
            for (int index = 0; index < nHoles; ++index)
            {
                Polyline3d poly = new Polyline3d();
                if (!info.GetObject("contourHole" + index.ToString(), poly))
                    return Pelvira.hresult.e_Fail;

                this.m_listPolyIntHoles_xy.Add(poly);
            }

            // As in 2.x, the alignment and mark keys are optional and replace these defaults only
            // when present.
            m_viewSide = KmPlate.OrientationType.Front;
            m_contourType = KmPlate.ContourType.Rect;
            this.m_alignType = KmObject.KmAlignmentType.kLeftBottom;
            this.m_typeMarkNote = KmObject.KmMarkNoteType.kNone;
            this.m_typeMarkContent = KmObject.KmMarkContentType.kPosition;

            int alignType;
            if (info.GetValue("alignType", out alignType))
            {
                this.m_alignType = (KmObject.KmAlignmentType)alignType;
            }
            int MarkNote;
            if (info.GetValue("typeMarkNote", out MarkNote))
            {
                this.m_typeMarkNote = (KmObject.KmMarkNoteType)MarkNote;
            }

            int markContent;
            if (info.GetValue("typeMarkContent", out markContent))
            {
                this.m_typeMarkContent = (KmObject.KmMarkContentType)markContent;
            }

            if (!info.GetValue("idMark", out this.m_MarkNoteID))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("IdHostView", out this.m_IdHostView))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("_strID", out this.m__strID))
                return Pelvira.hresult.e_Fail;
            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.MoveCopy)
            {
                if (!ID.IsNull) this.m__strID = ID.ToString();
            }
            if (!info.GetValue("_PropSyncVal", out this.m__iPropSyncVal))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("CorrugationType", out this.m_strCorrugationType))
                return Pelvira.hresult.e_Fail;
            if (!info.GetValue("ScriptListNumber", out this.m_rScriptListNumber))
                return Pelvira.hresult.e_Fail;

            m_3dImpl.Clear();
            m_3dCuttingService = null;

            {
                // A positive i3d value is rejected, because this layout carries no 3D data.
                int i_not_used;
                if (!info.GetValue("i3d", out i_not_used))
                    return Pelvira.hresult.e_Fail;
                if (i_not_used > 0)
                    return hresult.e_InvalidArg;
            }

            // cntType and oriTp are optional. When present they override the Front and Rect
            // defaults set above; version 2 instead derives these two fields from its coded
            // viewSide value.
            if (info.GetValue("cntType", out int cnt))
                m_contourType = (KmPlate.ContourType)cnt;
            if (info.GetValue("oriTp", out int top))
                m_viewSide = (KmPlate.OrientationType)top;

            m_3dImpl.OnEndRead();

            // In MoveCopy command mode the object is registered with KmMain.RegObjectToConvert.
            if (Pelvira.DatabaseServices.McObjectManager.CurrentCommandMode == Pelvira.DatabaseServices.McObjectManager.CommandMode.MoveCopy)
            {
                KmMain.RegObjectToConvert(this);                
            }

            return Pelvira.hresult.s_Ok;
        }

        public void OnConvert()
        {
            // Does nothing when no material standard is stored. Otherwise the stored value is
            // compared with parameter 22001 from McParamManager. When they differ, the object is
            // opened for modification, the stored standard is written into the entity's own
            // parameter 22001, and the field is emptied, so a second call returns at this first
            // check.
            if (this.m_sStandardM == string.Empty)
                return;

            const int iStdMaterialParam = 22001;
            string sCurMatStand = Pelvira.AplicationServices.McParamManager.GetStringParam(iStdMaterialParam);
            if (this.m_sStandardM != sCurMatStand)
            {
                this.TryModify(false);
                this.DbEntity.Params.SetStringParam(iStdMaterialParam, this.m_sStandardM);
                this.m_sStandardM = "";
            }
        }

        public bool IsProjectOk
        {
            get
            {
                // An object without a database ID counts as OK. Otherwise the result is false only
                // when the entity has a project node for which KmProject.ProjectFromNode finds no
                // project; a missing node also yields true.
                if (this.ID.IsNull)
                    return true;

                var node = DbEntity.ProjectNode;
                if (node != null && KmProject.ProjectFromNode(node) == null)
                    return false;

                return true;
            }
        }

        private Pelvira.Geometry.Vector3d GetAlignOffset()
        {
            // The result starts as Vector3d.Identity and is returned unchanged when none of the
            // rules below changes it.
            Vector3d vec = Vector3d.Identity;
            bool paramAlign = false;

            // For 3D plates, Custom contours and Rect contours outside in-place mode both take the
            // thickness-based branch below.
            if (this.Is3d)
            {
                if (m_contourType == KmPlate.ContourType.Rect && !this.InPlaceMode || m_contourType == KmPlate.ContourType.Custom)
                {
                    paramAlign = true;
                }
            }

            if (m_contourType == KmPlate.ContourType.Custom  || paramAlign)
            {
                // In this branch only 3D plates get an offset, along -Z: kOnCenter shifts by half
                // the thickness, kCustTop by the full thickness, and other alignments by 0, which
                // gives a zero vector. A 2D Custom plate returns the starting vector. Example:
                // thickness 200 with kOnCenter gives (0, 0, -100).
                if (Is3d)
                {
                    var norm = Vector3d.ZAxis;
                    var dHalfThk = 0.0;
                    if (m_alignType == KmObject.KmAlignmentType.kOnCenter)
                        dHalfThk = m_rThickness / 2;
                    if (m_alignType == KmObject.KmAlignmentType.kCustTop)
                        dHalfThk = m_rThickness;
                    vec = norm * -dHalfThk;
                }                    
                    
                return vec;
            }

            // With an empty external contour no offset is computed, and the starting vector is
            // returned.
            if (m_polyExternalContour_xy.Vertices.Count == 0)
                return vec;

            // A curved plate in Top or Bottom view shifts by half the thickness along a
            // perpendicular to the contour's second segment: plus for kInternal, minus for
            // kExternal. If that segment is null the direction stays Identity. Example: thickness
            // 10 gives a shift of 5 along that perpendicular. Other views and alignments return
            // the starting vector.
            if (m_contourType == KmPlate.ContourType.Curved)
            {
                if (m_viewSide == KmPlate.OrientationType.Bottom || m_viewSide == KmPlate.OrientationType.Top)
                {
                    Vector3d vecPerpend = Vector3d.Identity;
                    Pelvira.Geometry.Curve3d crvSeg = m_polyExternalContour_xy.Segments[1];

                    if (crvSeg != null)
                    {
                        vecPerpend = GetVectorSegments(crvSeg);
                        vecPerpend = vecPerpend.GetPerpendicularVector();
                    }

                    if (m_alignType == KmObject.KmAlignmentType.kInternal)
                    {
                        vec = vec + vecPerpend * (m_rThickness / 2);
                    }
                    else if (m_alignType == KmObject.KmAlignmentType.kExternal)
                    {
                        vec = vec - vecPerpend * (m_rThickness / 2);
                    }
                }
                return vec;
            }

            double dImgDistance = 0;
            double dBoolDistance = 0;

            // Other contours map the view side to two extents. Front uses length and width, Top
            // and Bottom use length and thickness, and Left and Right use thickness and width; an
            // unlisted view leaves both at 0. Example: Left view with thickness 10 and width 500
            // passes 10 and 500. The offset is then taken from kLeftBottom to m_alignType in a Top
            // view.
            switch (m_viewSide)
            {
                case KmPlate.OrientationType.Front:
                    dImgDistance = Length;
                    dBoolDistance = Width;
                    break;
                case KmPlate.OrientationType.Top:
                case KmPlate.OrientationType.Bottom:
                    dImgDistance = Length;
                    dBoolDistance = Thickness;
                    break;
                case KmPlate.OrientationType.Left:
                case KmPlate.OrientationType.Right:
                    dImgDistance = Thickness;
                    dBoolDistance = Width;
                    break;
            }
            KmObject.KmAlignmentType initialAlign = KmObject.KmAlignmentType.kLeftBottom;
            vec = KmObject.GetAlignmentProfileOffset(Pelvira.Objects.McParametricObject.ViewType.Top, initialAlign, m_alignType, dImgDistance, dBoolDistance);
            return vec;
        }

        private Point3d[] GetMinMaxPointsFromPolilines(List<Polyline3d> listPlines_lcs)
        {
            // Returns the lower-left and upper-right corners, both at Z 0, over every point of
            // every polyline; Z values are ignored. Each bound is compared through Util.FGT or
            // Util.FLT with KmUtil.dTol. Example: points (0,0), (100,50) and (-20,10) give
            // (-20,0,0) and (100,50,0). With no points the corners stay at MaxValue and MinValue.
            Point3d[] BBoxPlanPnts = new Point3d[2];

            double dXBotLeft = double.MaxValue;
            double dYBotLeft = double.MaxValue;
            double dXUp = double.MinValue;
            double dYUp = double.MinValue;

            foreach (Polyline3d polyline_lcs in listPlines_lcs)
            {
                foreach (Point3d pt in polyline_lcs.Points)
                {
                    if (Util.FGT(pt.X, dXUp, KmUtil.dTol))
                        dXUp = pt.X;
                    if (Util.FGT(pt.Y, dYUp, KmUtil.dTol))
                        dYUp = pt.Y;
                    if (Util.FLT(pt.X, dXBotLeft, KmUtil.dTol))
                        dXBotLeft = pt.X;
                    if (Util.FLT(pt.Y, dYBotLeft, KmUtil.dTol))
                        dYBotLeft = pt.Y;
                }
            }

            BBoxPlanPnts[0] = new Point3d(dXBotLeft, dYBotLeft, 0);
            BBoxPlanPnts[1] = new Point3d(dXUp, dYUp, 0);

            return BBoxPlanPnts;
        }

        private Pelvira.Geometry.BoundBlock GetBoundsCurvedPlate()
        {
            // The block built with true is returned as is when there is no external contour.
            Pelvira.Geometry.BoundBlock bb = new Pelvira.Geometry.BoundBlock(true);

            if (this.m_polyExternalContour_xy == null)
            {
                return bb;
            }

            // The box covers the centre contour and both of its offsets by half the thickness, so
            // the whole thickness band of the curved plate lies inside. Example: thickness 20
            // offsets by +10 and -10 before the min/max corners are taken.
            double dOffset = m_rThickness / 2;
            Polyline3d polyExt = OffsetPolyline(this.m_polyExternalContour_xy, dOffset);
            Polyline3d polyInt = OffsetPolyline(this.m_polyExternalContour_xy, -dOffset);

            List<Polyline3d> polylines = new List<Polyline3d>()
            { this.m_polyExternalContour_xy, polyExt, polyInt };

            Point3d[] BBoxPlanPnts = this.GetMinMaxPointsFromPolilines(polylines);

            // Only plan X and Y matter here, because GetMinMaxPointsFromPolilines sets both
            // corners at Z 0.
            bb.Set(BBoxPlanPnts[0], BBoxPlanPnts[1]);

            return bb;
        }
    }
}
