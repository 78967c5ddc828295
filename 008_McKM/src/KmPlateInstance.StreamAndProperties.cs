/*
 * Serializes a plate part to an McStream, restores it from older and current layouts, and exposes
 * properties whose setters normalize values and call TryModify before changing fields. write sends
 * 2D plates to write_v5_2D (version block 5.3) and writes 3D plates as block 6.1; read picks
 * read_v4_2D, read_v5_2D or read_v6 by major version and passes the minor version down so optional
 * trailing fields are read only when present. The order of values written is the contract every
 * reader follows field by field. Setters such as ContourType, AlignType and StdPartUID cascade
 * into other properties, so the order of their side effects matters. The constructors share
 * onCreate, which sets defaults, creates the 3D helper and, unless told not to, copies style and
 * parameter values into the database entity.
 */
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using System.Collections.Generic;
using System;
using McKM;
using Pelvira.Graphics;
using Pelvira.Symbols;
using System.Linq;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.Runtime;
using ObjectOverlays = Pelvira.Constants.ObjectOverlays;

namespace McKM
{
    /// <summary>
    /// Основной класс для работы с листовыми деталями.
    /// </summary>
    public partial class KmPlateInstance : McOverlappedBase, Pelvira.Mc3D.I3dQueryable, IMcDynamicProperties, Pelvira.DataServices.IAreaObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
    {
        #region Поля
        /// <summary>
        /// read_v4_2D sets this from the stored flag: true becomes 1 and false becomes -1.
        /// </summary>
        public int m__iIncludeInSpec = 1;
        /// <summary>
        /// Saved in both layouts; the 2D writer replaces it with a null id in the joint-template
        /// case.
        /// </summary>
        private McObjectId m_IdHostView = McObjectId.Null;
        private int m__iContourStartTag = 1000;
        private int m_commandID = -1;
        private Point3d m_splitPoint = Point3d.Origin;
        /// <summary>
        /// Saved in both layouts; read_v4_2D reads it only for minor version 2 or later, so older
        /// data keeps the default true.
        /// </summary>
        private bool m_bMainCentralAxes = true;
        #endregion

        /// <summary>
        /// Reports support for McStream serialization, which the write and read overrides below
        /// carry out.
        /// </summary>
        public override bool SupportMcStreamSerialization()
        {
            return true;
        }

        /// <summary>
        /// Записывает данные какого-левидно объекта в поток.
        /// </summary>
        /// <param name="stream">Поток.</param>
        /// <returns>HResults - результат выполнения метода.</returns>
        public Pelvira.hresult write_v5_2D(Pelvira.McStream stream)
        {
            // Major 5 with minor 3; read routes major 5 to read_v5_2D and passes it this minor so
            // it knows which trailing fields exist.
            stream.WriteVersionBlockStart(5, 3);

            // The order of values from here on is the stored layout, and a reader must take them
            // in exactly this order; the run up to the holes matches what read_v4_2D reads.
            stream.PutI64(m_uidStdPart);
            stream.PutString(m_sTypeDim);
            stream.PutString(m_sDesignation);
            stream.PutString(m_sName);
            stream.PutDouble(m_rLength);
            stream.PutDouble(m_rWidth);
            stream.PutDouble(m_rThickness);
            stream.PutDouble(m_rMass);
            stream.PutDouble(m_rArea);
            stream.PutString(m_sMaterial);
            stream.PutString(m_sStandardM);
            stream.PutDouble(m_rDensityM);
            // Saved as a bool; read_v4_2D turns it back into 1 or -1 in m__iIncludeInSpec.
            stream.PutBool(IncludeInSpecification);
            stream.PutMatrix(m_tfm);
            m_polyExternalContour_xy.write(stream);
            // The count comes before the holes so the reader knows how many polylines follow; an
            // empty list writes 0 and no polylines.
            stream.PutInt(m_listPolyIntHoles_xy.Count);
            foreach (var pl in m_listPolyIntHoles_xy)
                pl.write(stream);

            stream.PutEnumerable(m_alignType);
            // A file save during move/copy stores MarkNoteTypeDependOnStateObj, which gives kNone
            // for an object that is neither being placed nor in initial edit and whose mark note
            // id names no object. Every other case stores the current type.
            if (stream.Mode == SerializationMode.File && McObjectManager.CurrentCommandMode == McObjectManager.CommandMode.MoveCopy)
            {
                stream.PutEnumerable(MarkNoteTypeDependOnStateObj);
            }
            else
            {
                stream.PutEnumerable(m_typeMarkNote);
            }
            stream.PutEnumerable(m_typeMarkContent);
            stream.PutId(m_MarkNoteID);

            // When a joint template id is set and is one of this plate's joints, a null host view
            // id is stored, so the stored copy links to no host view.
            if (KmJoint3dInstance.JointIdToTemplate != McObjectId.Null &&
                KmJoint3dInstance.GetJointIds(this).Contains(KmJoint3dInstance.JointIdToTemplate))
            {
                stream.PutId(McObjectId.Null);
            }
            else
            {
                stream.PutId(m_IdHostView);
            }
            stream.PutString(m__strID);
            stream.PutInt(m__iPropSyncVal);
            stream.PutString(m_strCorrugationType);
            stream.PutDouble(m_rScriptListNumber);
            // Fills the contour start tag slot; read_v4_2D reads the same slot and fails on any
            // positive value, so -1 passes.
            stream.PutInt(-1);
            stream.PutEnumerable(m_contourType);
            stream.PutEnumerable(m_viewSide);
            stream.PutEnumerable(m_curvedType);

            // A 2D plate stores an empty cutting-service block; read_v4_2D skips such a block with
            // skip_read_for2D from minor version 1.
            Km3dCuttingService.write_empty_for2D(stream);

            stream.PutBool(m_bMainCentralAxes);
            // Always an empty id array; read_v4_2D reads this slot from minor version 3 and throws
            // the ids away.
            stream.PutIdArr(new McObjectId[] { });
            stream.PutBool(m_bShowGeomLineOnProj);
            stream.PutBool(m_bIs2dExactProjection);

            // Hatch settings and the fill and gradient types are part of the 2D layout only.
            m_hatchSettings.write(stream);

            stream.PutEnumerable(m_fillingType);
            stream.PutEnumerable(m_gradientType);

            stream.WriteVersionBlockEnd();

            return hresult.s_Ok;
        }

        /// <summary>
        /// Id stream optimization and 3D model caching are both on exactly when the plate is 3D.
        /// </summary>
        public override bool _SupportIdStreamOptimization { get { return Is3d; } }
        public override bool Support3dModelCaching => Is3d;

        /// <summary>
        /// Записывает данные какого-левидно объекта в поток.
        /// </summary>
        /// <param name="stream">Поток.</param>
        /// <returns>HResults - результат выполнения метода.</returns>
        public override hresult write(McStream stream)
        {
            // 2D plates return early, so the rest of this method writes only the 3D layout.
            if (!Is3d) return write_v5_2D(stream);

            // Major 6 with minor 1; read sends major 6 to read_v6.
            stream.WriteVersionBlockStart(6, 1);

            // This flag is true here, because 2D objects returned above.
            stream.PutBool(Is3d);
            stream.PutI64(m_uidStdPart);
            stream.PutString(m_sTypeDim);
            stream.PutString(m_sDesignation);
            stream.PutString(m_sName);
            stream.PutDouble(m_rLength);
            stream.PutDouble(m_rWidth);
            stream.PutDouble(m_rThickness);
            stream.PutDouble(m_rMass);
            stream.PutDouble(m_rArea);
            stream.PutString(m_sMaterial);
            stream.PutString(m_sStandardM);
            stream.PutDouble(m_rDensityM);
            stream.PutBool(IncludeInSpecification);
            stream.PutMatrix(m_tfm);
            m_polyExternalContour_xy.write(stream);
            stream.PutInt(m_listPolyIntHoles_xy.Count);
            foreach (var pl in m_listPolyIntHoles_xy)
                pl.write(stream);

            stream.PutEnumerable(m_alignType);
            if (stream.Mode == SerializationMode.File && McObjectManager.CurrentCommandMode == McObjectManager.CommandMode.MoveCopy)
            {
                stream.PutEnumerable(MarkNoteTypeDependOnStateObj);
            }
            else
            {
                stream.PutEnumerable(m_typeMarkNote);
            }
            stream.PutEnumerable(m_typeMarkContent);
            stream.PutId(m_MarkNoteID);
            // Unlike the 2D layout, the host view id is stored as is, and no contour start tag
            // slot follows the script list number.
            stream.PutId(m_IdHostView);
            stream.PutString(m__strID);
            stream.PutInt(m__iPropSyncVal);
            stream.PutString(m_strCorrugationType);
            stream.PutDouble(m_rScriptListNumber);
            stream.PutEnumerable(m_contourType);
            stream.PutEnumerable(m_viewSide);
            stream.PutEnumerable(m_curvedType);

            stream.PutBool(m_bMainCentralAxes);
            stream.PutIdArr(new McObjectId[] { });

            // The 3D helper writes its own data between the common fields and the cutting block.
            m_3dImpl.write(stream);

            // The nested block holds version 1.0, a true flag, the cutting service data and a
            // false flag. CuttingService creates the service on first use if none exists.
            if (Is3d)
            {
                stream.PutVersion(1, 0);
                stream.PutBool(true);
                CuttingService.write(stream);
                stream.PutBool(false);
                stream.WriteVersionBlockEnd();
            }

            // The alignment for 3D rectangular plates comes last, after the cutting block.
            stream.PutEnumerable(m_alignTypeFor3dRectPlate);

            stream.WriteVersionBlockEnd();

            return hresult.s_Ok;
        }

        /// <summary>
        /// Читает данные из потока stream и заполняет поля объекта.
        /// </summary>
        /// <param name="stream">Поток.</param>
        /// <returns>HResults - результат выполнения метода.</returns>
        public override hresult read(McStream stream)
        {
            // The placement target-view fields are cleared first, so values from an earlier
            // placement do not outlive a reload.
            m__targetViewInstForPlacing = null;
            m__targetViewInstancesCandidates = null;

            // If the block header cannot be read, the method fails before any field is touched.
            if (!stream.ReadVersionBlockStart(out short nMajor, out short nMinor))
            {
                return hresult.e_Fail;
            }

            hresult hr = hresult.s_Ok;
            // The major version picks the reader, and each reader gets the minor version to decide
            // its optional fields; an unknown major fails.
            switch (nMajor)
            {
                case 4:
                    hr = read_v4_2D(stream, nMinor);
                    break;
                case 5:
                    hr = read_v5_2D(stream, nMinor);
                    break;
                case 6:
                    hr = read_v6(stream, nMinor); break;
                default:
                    return hresult.e_Fail;
            }

            // On reader failure the error is returned as is, so the flags below are not set and
            // OnEndRead is not called.
            if (hr.IsFailure()) return hr;

            // m__bDumbObject starts true and is cleared after the first successful read, so the
            // first read leaves m_bGeomChanged alone. Later reads set it to true, or to false when
            // the stream is an undo stream.
            bool bUndoInProgress = (stream.Mode == SerializationMode.Undo);
            if (!m__bDumbObject)
            {
                m_bGeomChanged = !bUndoInProgress;
            }
            m__bDumbObject = false;
            // The 3D helper is told that loading is done only after every field is in place.
            m_3dImpl.OnEndRead();

            return hresult.s_Ok;
        }

        /// <summary>
        /// Читает данные версии 4 (2D) из потока.
        /// </summary>
        /// <param name="stream">Поток.</param>
        /// <param name="iMinor">Младший номер версии.</param>
        /// <returns>HResults - результат выполнения метода.</returns>
        private hresult read_v4_2D(McStream stream, short iMinor)
        {
            hresult hr = hresult.s_Ok;

            // Each Get returns false on bad or short data and the method returns e_Fail; fields
            // already read stay overwritten.
            if (!stream.GetI64(out m_uidStdPart)) return hresult.e_Fail;
            if (!stream.GetString(out m_sTypeDim)) return hresult.e_Fail;
            if (!stream.GetString(out m_sDesignation)) return hresult.e_Fail;
            if (!stream.GetString(out m_sName)) return hresult.e_Fail;
            if (!stream.GetDouble(out m_rLength)) return hresult.e_Fail;
            if (!stream.GetDouble(out m_rWidth)) return hresult.e_Fail;
            if (!stream.GetDouble(out m_rThickness)) return hresult.e_Fail;
            if (!stream.GetDouble(out m_rMass)) return hresult.e_Fail;
            if (!stream.GetDouble(out m_rArea)) return hresult.e_Fail;
            if (!stream.GetString(out m_sMaterial)) return hresult.e_Fail;
            if (!stream.GetString(out m_sStandardM)) return hresult.e_Fail;
            if (!stream.GetDouble(out m_rDensityM)) return hresult.e_Fail;

            bool bIncludeInSpec;
            if (!stream.GetBool(out bIncludeInSpec)) return hresult.e_Fail;
            // For example, a stored false leaves -1 in m__iIncludeInSpec.
            m__iIncludeInSpec = bIncludeInSpec ? 1 : -1;

            if (!stream.GetMatrix(ref m_tfm)) return hresult.e_Fail;

            // The current contour vertices and hole list are emptied first, so the object's
            // earlier geometry is dropped before the stored geometry is loaded.
            m_polyExternalContour_xy.Vertices.Reset();
            if ((hr = m_polyExternalContour_xy.read(stream)).IsFailure()) return hr;

            m_listPolyIntHoles_xy.Clear();
            int nHoles = 0;
            if (!stream.GetInt(out nHoles)) return hresult.e_Fail;
            // A hole is added only after it reads successfully; a count of zero or less reads no
            // holes.
            for (int i = 0; i < nHoles; i++)
            {
                var pl = new Polyline3d();
                if ((hr = pl.read(stream)).IsFailure()) return hr;
                m_listPolyIntHoles_xy.Add(pl);
            }

            m_alignType = KmObject.KmAlignmentType.kLeftBottom;
            m_typeMarkNote = KmObject.KmMarkNoteType.kNone;
            m_typeMarkContent = KmObject.KmMarkContentType.kPosition;
            m_viewSide = KmPlate.OrientationType.Front;
            m_contourType = KmPlate.ContourType.Rect;

            int iValue = 0;
            // Enums are stored as ints and cast back without a range check, so an int outside the
            // enum still becomes the field's value.
            if (!stream.GetInt(out iValue)) return hresult.e_Fail;
            m_alignType = (KmObject.KmAlignmentType)iValue;
            if (!stream.GetInt(out iValue)) return hresult.e_Fail;
            m_typeMarkNote = (KmObject.KmMarkNoteType)iValue;
            if (!stream.GetInt(out iValue)) return hresult.e_Fail;
            m_typeMarkContent = (KmObject.KmMarkContentType)iValue;

            // Both ids are read by ref into the fields.
            if (!stream.GetId(ref m_MarkNoteID)) return hresult.e_Fail;
            if (!stream.GetId(ref m_IdHostView)) return hresult.e_Fail;
            if (!stream.GetString(out m__strID)) return hresult.e_Fail;

            // In the Open command mode the stored string id is replaced with the id of this object, as
            // long as the object already has a non-null ID.
            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.Open)
            {
                if (!this.ID.IsNull)
                {
                    m__strID = this.ID.ToString();
                }
            }

            if (!stream.GetInt(out m__iPropSyncVal)) return hresult.e_Fail;
            if (!stream.GetString(out m_strCorrugationType)) return hresult.e_Fail;
            if (!stream.GetDouble(out m_rScriptListNumber)) return hresult.e_Fail;

            // Format 4 holds only 2D data, so the 3D helper is cleared.
            m_3dImpl.Clear();

            int iContourStartTag;
            if (!stream.GetInt(out iContourStartTag)) return hresult.e_Fail;
            // The value is read and checked but not kept; any positive tag makes the read fail.
            if (iContourStartTag > 0) return hresult.e_Fail;

            if (!stream.GetInt(out iValue)) return hresult.e_Fail;
            m_contourType = (KmPlate.ContourType)iValue;
            if (!stream.GetInt(out iValue)) return hresult.e_Fail;
            m_viewSide = (KmPlate.OrientationType)iValue;
            if (!stream.GetInt(out iValue)) return hresult.e_Fail;
            m_curvedType = (KmPlateInstance.CurvedType)iValue;

            // The minor version gates the trailing fields: minor 0 has none, minor 1 adds the
            // cutting block (skipped), minor 2 adds the main-central-axes flag, and minor 3 adds
            // an id array. For example, minor 2 skips the cutting block and reads the flag but not
            // the array. The cutting service is then dropped, and CuttingService builds a new one
            // on next access.
            if (iMinor > 0 && !Km3dCuttingService.skip_read_for2D(stream)) return hresult.e_Fail;
            m_3dCuttingService = null;

            if (iMinor > 1 && !stream.GetBool(out m_bMainCentralAxes)) return hresult.e_Fail;

            if (iMinor > 2)
            {
                McObjectId[] ids = null;
                if (!stream.GetIdArr(out ids)) return hresult.e_Fail;
            }

            // The closing marker must also be present, or the whole read fails.
            if (!stream.ReadVersionBlockEnd()) return hresult.e_Fail;

            return hresult.s_Ok;
        }

        /// <summary>
        /// Set to false by read after its first successful read; read checks it to decide whether
        /// to set m_bGeomChanged.
        /// </summary>
        private bool m__bDumbObject = true;

        #region Внешние свойства
        /// <summary>
        /// Возвращает или задает массив точек,определяющих внешний контур детали.
        /// </summary>
        /// <remarks>
        /// Контур задаётся в плане (по X и Y). 
        /// Сама полилиния задаётся со Z=0.
        /// Контур в таком формате используется для сопряжения с другими надстройками.
        /// </remarks>
        public LocationLoops Loops_xy
        {
            get
            {
                // _SetContourType sets this flag when the type becomes Rect, and the entity is
                // then updated before the contour is copied.
                if (m_bNeedRecalcRectContour)
                {
                    this.DbEntity.Update();
                }
                // The caller gets clones of the contour and holes, so editing the result does not
                // change the plate; changes go through the setter.
                var pl = m_polyExternalContour_xy.Clone() as Polyline3d;
                var lsPlines = new List<Polyline3d>();
                foreach (var _pl in m_listPolyIntHoles_xy)
                    lsPlines.Add(_pl.Clone() as Polyline3d);
                return new LocationLoops(pl, lsPlines);
            }
            set
            {
                // The setter asks for the _Auto contour type and for all instances to be updated.
                _SetLoops_xy(value, true, KmPlate.ContourType._Auto);
            }
        }

        public string GetGeomContourAsString()
        {
            // _SetGeomContourFromString reverses this string form; if parsing fails it returns
            // false and leaves the contour as it is, otherwise it keeps the current contour type.
            return KmUtil.HoledAreaToString_xy(m_polyExternalContour_xy, m_listPolyIntHoles_xy);
        }
        private bool _SetGeomContourFromString(string strGeom, bool bUpdateAllInstances)
        {
            LocationLoops loops;

            if (!KmUtil.HoledAreaFromString_xy(strGeom, out loops))
                return false;

            _SetLoops_xy(loops, bUpdateAllInstances, m_contourType);

            return true;
        }

        //===============================ViewSide========================================
        private void TryInitialDimensionIsSet(KmPlate.OrientationType viewSide)
        {
            // Acts only while the object is being placed: Left or Right marks the length as set,
            // Top or Bottom marks the width as set, and other sides change nothing.
            if (!m__bInPlaceObject)
            {
                return;
            }

            if (viewSide == KmPlate.OrientationType.Left || viewSide == KmPlate.OrientationType.Right)
            {
                m__bInitialLengthIsSet = true;
            }
            else if (viewSide == KmPlate.OrientationType.Top || viewSide == KmPlate.OrientationType.Bottom)
            {
                m__bInitialWidthIsSet = true;
            }
        }


        private bool _SetViewSide(KmPlate.OrientationType newViewSide)
        {
            bool is3d = this.Is3d;

            // A 3D plate that is not curved is forced to Front whatever side is asked for; for
            // example, Top on a 3D rectangular plate becomes Front.
            if (is3d && m_contourType != KmPlate.ContourType.Curved)
                newViewSide = KmPlate.OrientationType.Front;

            // An unchanged side returns true without calling TryModify.
            if (m_viewSide == newViewSide)
                return true;

            // If TryModify fails, false is returned and the side stays as it was.
            if (!TryModify(!is3d)) return false;

            m_viewSide = newViewSide;
            TryInitialDimensionIsSet(m_viewSide);


            return true;
        }


        private bool _SetContourType(KmPlate.ContourType newCntType, bool bUpdateAllInstances)
        {
            // There is no equality check, so setting the same type again still runs every side
            // effect below.
            if (!TryModify(false)) return false;

            m_contourType = newCntType;

            // Loops_xy sees this flag and updates the entity before it returns the contour.
            if (newCntType == KmPlate.ContourType.Rect)
                m_bNeedRecalcRectContour = true;

            // The alignment is set through the AlignType setter so its rules apply. A 3D custom
            // plate asks for kCustBottom; everything else asks for kUndef, which the setter turns
            // into kLeftBottom, or kOnCenter for curved plates.
            if (Is3d && newCntType == KmPlate.ContourType.Custom)
            {
                AlignType = KmObject.KmAlignmentType.kCustBottom;
            }
            else
            {
                AlignType = KmObject.KmAlignmentType.kUndef;
            }

            // Curved plates switch to Top. Custom plates, and rectangular plates in 3D, switch to
            // Front and clear both initial-dimension flags. These go through _SetViewSide, so its
            // 3D rule still applies.
            if (newCntType == KmPlate.ContourType.Curved)
            {
                ViewSide = KmPlate.OrientationType.Top;
            }
            else if (newCntType == KmPlate.ContourType.Custom || (newCntType == KmPlate.ContourType.Rect && Is3d))
            {
                ViewSide = KmPlate.OrientationType.Front;

                Clear_InitialLengthIsSet();
                Clear_InitialWidthIsSet();
            }

            // Other instances are updated only once every change above is made.
            if (bUpdateAllInstances)
                UpdateAllInstances();

            return true;
        }


        /// <summary>
        /// Сторона из которой виден вырез.
        /// </summary>
        public KmPlate.OrientationType ViewSide
        {
            get { return m_viewSide; }
            // The result of _SetViewSide is ignored, so a refused change fails without any sign.
            set { _SetViewSide(value); }
        }

        /// <summary>
        /// Тип контура.
        /// </summary>
        public KmPlate.ContourType ContourType
        {
            get { return m_contourType; }
            set
            {
                // Changes made through the property always update all instances.
                _SetContourType(value, true);
            }
        }

        /// <summary>
        /// Тип привязки листа.
        /// </summary>
        public KmObject.KmAlignmentType AlignType
        {
            get
            {
                // A 2D custom plate reports kUndef whatever is stored, and the setter ignores
                // writes in that case.
                if (m_contourType == KmPlate.ContourType.Custom && !Is3d) return KmObject.KmAlignmentType.kUndef;

                return m_alignType;
            }
            set
            {
                if (m_contourType == KmPlate.ContourType.Custom && !this.Is3d) return;

                // The custom values kCustBottom and kCustTop are kept only for 3D custom plates
                // and for 3D rectangular plates outside in-place mode. Elsewhere they become
                // kUndef; for example, kCustTop on a 2D rectangular plate becomes kUndef and then
                // kLeftBottom.
                bool customTypeForAlignParam = false;

                if (Is3d)
                {
                    if ((m_contourType == KmPlate.ContourType.Rect && this.InPlaceMode == false)
                        || m_contourType == KmPlate.ContourType.Custom)
                        customTypeForAlignParam = true;

                }

                if (!customTypeForAlignParam && m_contourType != KmPlate.ContourType.Custom)
                {
                    if (value == KmObject.KmAlignmentType.kCustBottom || value == KmObject.KmAlignmentType.kCustTop)
                    {
                        value = KmObject.KmAlignmentType.kUndef;
                    }
                }

                // kUndef is resolved here: non-curved contours get kLeftBottom and curved contours
                // get kOnCenter.
                if (value == KmObject.KmAlignmentType.kUndef)
                {
                    if (m_contourType != KmPlate.ContourType.Curved)
                    {
                        value = KmObject.KmAlignmentType.kLeftBottom;
                    }
                    else if (m_contourType == KmPlate.ContourType.Curved)
                    {
                        value = KmObject.KmAlignmentType.kOnCenter;
                    }
                    else if (Is3d && m_contourType == KmPlate.ContourType.Custom)
                    {
                        value = KmObject.KmAlignmentType.kCustBottom;
                    }
                }

                // If nothing changes, TryModify is not called; otherwise the geometry change flag
                // is raised before the new value is stored.
                if (m_alignType == value) return;

                if (!TryModify(true)) return;

                DbEntity.AddChangesFlags((uint)McDbObject.ObjChangesType.Geom);
                m_alignType = value;
            }
        }
        /// <summary>
        /// Имя объекта, который копирует содержимое строки пояснительной надписи.
        /// </summary>
        /// <remarks>
        /// Если пояснительная надпись не для листа,то свойство возращает пустую строку.
        /// </remarks>
        public string PropNameForMarkNote
        {
            get
            {
                // Maps the content type to a property name; content types not listed leave the
                // empty string.
                string strPropName = "";
                switch (this.MarkContentType)
                {
                    case KmObject.KmMarkContentType.kDimensionType:
                    case KmObject.KmMarkContentType.kDenomination:
                    case KmObject.KmMarkContentType.kPosAndDimType:
                    case KmObject.KmMarkContentType.kDimTypeAndMaterial:
                        {
                            strPropName = "plateDesignation";
                            break;
                        }
                    case KmObject.KmMarkContentType.kThickness:
                        {
                            strPropName = "plateMarkNoteThickness";
                            break;
                        }
                    case KmObject.KmMarkContentType.kPosition:
                    case KmObject.KmMarkContentType.kPosAndMaterial:
                    case KmObject.KmMarkContentType.kMark:
                        {
                            strPropName = "plateMarkNotePosition";
                            break;
                        }
                }
                return strPropName;
            }
        }
        /// <summary>
        /// Возвращает или задает тип пояснительной надписи.
        /// </summary>

        public KmObject.KmMarkNoteType MarkNoteType
        {
            get { return m_typeMarkNote; }
            set
            {
                // After TryModify succeeds, only kPositionNote and kOnlyTextNote are stored; any
                // other value, kNone included, is ignored.
                if (m_typeMarkNote == value) return;
                if (!TryModify(false)) return;

                if (value == KmObject.KmMarkNoteType.kPositionNote ||
                   value == KmObject.KmMarkNoteType.kPositionNote ||
                        value == KmObject.KmMarkNoteType.kOnlyTextNote)
                {
                    m_typeMarkNote = value;
                }
            }
        }

        public KmObject.KmMarkNoteType MarkNoteTypeDependOnStateObj
        {
            get
            {
                // An object that is neither being placed nor in initial edit reports kNone unless
                // its mark note id names an McObject, in which case the stored type is returned.
                if (this.m__bInPlaceObject == false
                    && this.m__bInInitialEdit == false)
                {
                    if (m_MarkNoteID.IdentifiesObjectOfType<Pelvira.McObject>()) // possible only after copy command execution
                    {
                        return m_typeMarkNote;
                    }

                    return KmObject.KmMarkNoteType.kNone;
                }

                return m_typeMarkNote;
            }
        }
        /// <summary>
        /// Возвращает или задает тип текста пояснительной надписи.
        /// </summary>
        public KmObject.KmMarkContentType MarkContentType
        {
            get { return m_typeMarkContent; }
            set
            {
                if (m_typeMarkContent == value) return;
                if (!TryModify(false)) return;

                // Only the listed content types are stored, but the geometry change flag is raised
                // once TryModify succeeds, whether or not the value was accepted.
                if (value == KmObject.KmMarkContentType.kPosition ||
                    value == KmObject.KmMarkContentType.kDimensionType ||
                    value == KmObject.KmMarkContentType.kPosAndDimType ||
                    value == KmObject.KmMarkContentType.kPosAndMaterial ||
                    value == KmObject.KmMarkContentType.kDimTypeAndMaterial ||
                    value == KmObject.KmMarkContentType.kMark ||
                    value == KmObject.KmMarkContentType.kThickness)
                {
                    m_typeMarkContent = value;
                }
                DbEntity.AddChangesFlags((uint)McDbObject.ObjChangesType.Geom);
            }
        }

        /// <summary>
        /// Возвращает или задает id объекта пояснительной надписи.
        /// </summary>
        public McObjectId MarkNoteID
        {
            get { return m_MarkNoteID; }
            set
            {
                // An equal id returns early, and the field changes only if TryModify succeeds.
                if (m_MarkNoteID == value) return;
                if (!TryModify(false)) return;
                m_MarkNoteID = value;
            }
        }

        /// <summary>
        /// Возвращает или задает соответствующую элементу уникальную ссылку на заготовку в какой либо таблице,
        /// например в сборочной в формате Excel.
        /// </summary>
        /// <remarks>
        /// Любая строка таблицы Excel имеет уникальный идентификатор, соответствующий номеру строки.
        /// </remarks>
        public long StdPartUID
        {
            get { return m_uidStdPart; }
            set
            {
                if (m_uidStdPart != value)
                {
                    // The meta plate is fetched once and may be null. If the old uid is
                    // _sPlateUID_GOST_14918_80, its units are switched to kilograms before the uid
                    // changes.
                    KmMetaPlate metaPlate = this.MetaPlate;
                    if (_sPlateUID_GOST_14918_80 == m_uidStdPart && metaPlate != null)
                    {
                        metaPlate.SetUnitsMeasure(KmMetaPlate.UnitsOfMeasureForPlate.ByKilograms);
                    }

                    // newUID takes the uid before assignment, so the first check below tests the
                    // old uid and the second tests the new one.
                    long newUID = m_uidStdPart;
                    TryModify(false);

                    m_uidStdPart = value;

                    bool needToUpdateMarkNote = false;

                    // Leaving _sPlateUID_TU_36_26_11_5_89 turns kMark content into kPosition.
                    // Moving to it turns kThickness into kDimensionType. Either change marks the
                    // mark note for refresh.
                    if (newUID == _sPlateUID_TU_36_26_11_5_89)
                    {
                        if (MarkContentType == KmObject.KmMarkContentType.kMark)
                        {
                            MarkContentType = KmObject.KmMarkContentType.kPosition;
                            needToUpdateMarkNote = true;
                        }
                    }

                    if (_sPlateUID_TU_36_26_11_5_89 == m_uidStdPart)
                    {
                        if (KmObject.KmMarkContentType.kThickness == MarkContentType)
                        {
                            MarkContentType = KmObject.KmMarkContentType.kDimensionType;
                            needToUpdateMarkNote = true;
                        }
                    }

                    // The meta plate's object type becomes the localized type for "Plate_1" with
                    // _sPlateUID_GOST_14918_80, and otherwise the localized type for its own
                    // ObjectTypeID.
                    if (_sPlateUID_GOST_14918_80 == m_uidStdPart)
                    {
                        if (metaPlate != null)
                        {
                            string objectType = metaPlate.Project.GetLocalizedObjectTypeByObjTypeID("Plate_1", false);
                            metaPlate.SetObjectType(objectType);
                        }
                    }
                    else
                    {
                        if (metaPlate != null)
                        {
                            string objectType = metaPlate.Project.GetLocalizedObjectTypeByObjTypeID(metaPlate.ObjectTypeID, false);
                            metaPlate.SetObjectType(objectType);
                        }
                    }

                    // The corrugation type is cleared for every uid except
                    // _sPlateUID_GOST_8568_77.
                    if (_sPlateUID_GOST_8568_77 != m_uidStdPart)
                    {
                        CorrugationType = string.Empty;
                    }

                    // The mark note text is rebuilt only if its content type changed above and the
                    // entity belongs to a document.
                    if (needToUpdateMarkNote)
                    {
                        if (!this.DbEntity.DocumentID.IsNull)
                        {
                            SetMarkNoteContent();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Возвращает или задает строку, описывающую размер из plate detail.
        /// </summary>
        public string TypeDimension
        {
            get { return m_sTypeDim; }
            set
            {
                // The value changes only when it differs; TryModify is called first.
                if (m_sTypeDim != value)
                {
                    TryModify(false);
                    m_sTypeDim = value;
                }
            }
        }

        /// <summary>
        /// Возвращает обозначение, на основе номера стандарта и размерности заготовки.
        /// </summary>
        public string Designation
        {
            get { return m_sDesignation; }
        }

        /// <summary>
        /// Возвращает полное имя.
        /// </summary>
        ///<remarks>
        /// Например,Лист 8x600xПОЛН. ЛИСТ 1700 08Х18Н10Т ГОСТ 19903-74.
        /// </remarks>
        public string Name
        {
            get { return m_sName; }
        }

        #endregion
        #region Вспомогательные
        /// <summary>
        /// Saved only in the 2D layout.
        /// </summary>
        private bool m_bShowGeomLineOnProj = true;
        /// <summary>
        /// Saved as the last field of the 3D layout.
        /// </summary>
        private KmObject.KmAlignmentType m_alignTypeFor3dRectPlate = KmObject.KmAlignmentType.kLeftBottom;
        #endregion
        #region Реализация интерфейса для 3д

        /// <summary>
        /// Возвращает признак, является ли объект 3d объектом.
        /// </summary>
        public bool Is3d
        {
            // Any exception from the 3D helper, including when m_3dImpl is not yet assigned,
            // counts as 2D.
            get { try { if (m_3dImpl.Is3d) return true; } catch {; } return false; }
        }

        /// <summary>
        /// Преобразует 3D-лист в 2D-объект.
        /// </summary>
        /// <returns></returns>
        public bool Make2D()
        {
            // TryModify is called before the conversion. If the helper cannot convert, false is
            // returned and the transform is not touched; on success the transform is reset to
            // identity.
            this.TryModify(true);

            if (!m_3dImpl.Make2D())
                return false;

            m_tfm = Matrix3d.Identity;

            return true;
        }

        /// <summary>
        /// Возвращает сервис для расчета разрезов.
        /// </summary>
        public Km3dCuttingService CuttingService
        {
            // The service is created on first access; read_v4_2D sets the field to null, so the
            // next access builds a new one.
            get { return m_3dCuttingService == null ? (m_3dCuttingService = new Km3dCuttingService(this)) : m_3dCuttingService; }
        }

        #endregion
        private McTransientGraphics m_TG = new McTransientGraphics();
        #region Видовой рез
        private McObjectId m__IdTempHostView = McObjectId.Null;
        #endregion

        private Point3d[] GetStartEndsPntsForSidePlines(Polyline3d basePline)
        {
            // Slots 0 and 1 are the inner and outer points at the start, and slots 2 and 3 the
            // same at the end; a pair stays default-initialized when its tangent has zero length.
            var startEndsPoints = new Point3d[4];

            Point3d basePntForInt = basePline.Points.FirstPoint;
            Point3d basePntForExt = basePline.Points.LastPoint;
            // For a closed base line both ends use the first point.
            if (basePline.Closed)
            {
                basePntForInt = basePntForExt = basePline.Points.FirstPoint;
            }
            Vector3d direcVecAtStart = new Vector3d();
            Vector3d direcVecAtEnd = new Vector3d();
            basePline.GetFirstDeriv(basePntForInt, ref direcVecAtStart, KmUtil.Tol);
            basePline.GetFirstDeriv(basePntForExt, ref direcVecAtEnd, KmUtil.Tol);

            // The tangent is scaled to half the thickness, and crossing it with Z gives a sideways
            // offset of that length in the XY plane. For example, thickness 10 with a tangent
            // along X gives cross = (5,0,0)×(0,0,1) = (0,-5,0).
            var rThicknessMiddle = m_rThickness / 2.0;
            var vZOrientAlong = Vector3d.ZAxis;

            if (!direcVecAtStart.IsZeroLength(KmUtil.Tol))
            {
                direcVecAtStart = direcVecAtStart.GetNormal(KmUtil.Tol) * rThicknessMiddle;
                var cross = direcVecAtStart.CrossProduct(vZOrientAlong);

                var strtVecShiftInt = cross;
                var strtVecShiftExt = cross;

                // With cross (0,-5,0): kInternal gives inner (0,5,0) and outer (0,10,0); kExternal
                // gives (0,-5,0) and (0,-10,0). Any other alignment gives (0,-5,0) and (0,5,0), so
                // the base line runs through the middle of the thickness.
                if (m_alignType == KmObject.KmAlignmentType.kInternal)
                {
                    strtVecShiftInt = strtVecShiftInt.Negate();
                    strtVecShiftExt = strtVecShiftInt * 2;
                }
                else if (m_alignType == KmObject.KmAlignmentType.kExternal)
                {
                    strtVecShiftExt = strtVecShiftInt * 2;
                }
                else
                {
                    strtVecShiftExt = strtVecShiftExt.Negate();
                }

                var startPoint = basePntForInt + strtVecShiftInt;
                var endPoint = basePntForInt + strtVecShiftExt;
                startEndsPoints[0] = startPoint;
                startEndsPoints[1] = endPoint;
            }

            if (!direcVecAtEnd.IsZeroLength(KmUtil.Tol))
            {
                direcVecAtEnd = direcVecAtEnd.GetNormal(KmUtil.Tol) * rThicknessMiddle;
                var cross = direcVecAtEnd.CrossProduct(vZOrientAlong);

                var endVecShiftInt = cross;
                var endVecShiftExt = cross;

                // The end point uses the same offset rules with the end tangent.
                if (m_alignType == KmObject.KmAlignmentType.kInternal)
                {
                    endVecShiftInt = endVecShiftInt.Negate();
                    endVecShiftExt = endVecShiftInt * 2;
                }
                else if (m_alignType == KmObject.KmAlignmentType.kExternal)
                {
                    endVecShiftExt = endVecShiftInt * 2;
                }
                else
                {
                    endVecShiftExt = endVecShiftExt.Negate();
                }

                var startPoint = basePntForExt + endVecShiftInt;
                var endPoint = basePntForExt + endVecShiftExt;
                startEndsPoints[2] = startPoint;
                startEndsPoints[3] = endPoint;
            }

            return startEndsPoints;
        }

        private bool AddStartEndPointsForCurvedPlate(Polyline3d basePline, Polyline3d extPline, Polyline3d intPline)
        {
            // The base line must be open and not degenerate, and both side lines must exist;
            // otherwise the method returns false and changes nothing.
            if (basePline == null || basePline.Degenerated || basePline.Closed)
            {
                return false;
            }
            if (extPline == null || intPline == null)
            {
                return false;
            }

            var startEndsPoints = GetStartEndsPntsForSidePlines(basePline);
            var startPoint = startEndsPoints[0];
            var endPoint = startEndsPoints[1];

            // The side lines are edited in place: first points take the start pair and last points
            // the end pair, each only when it differs from the current point under KmUtil.Equ.
            if (!KmUtil.Equ(startPoint, intPline.Points.FirstPoint))
            {
                intPline.Points[0] = startPoint;
            }
            if (!KmUtil.Equ(endPoint, extPline.Points.FirstPoint))
            {
                extPline.Points[0] = endPoint;
            }

            var startPointEnd = startEndsPoints[2];
            var endPointEnd = startEndsPoints[3];

            if (!KmUtil.Equ(startPointEnd, intPline.Points.LastPoint))
            {
                intPline.Points[intPline.Points.Count - 1] = startPointEnd;
            }
            if (!KmUtil.Equ(endPointEnd, extPline.Points.LastPoint))
            {
                extPline.Points[extPline.Points.Count - 1] = endPointEnd;
            }

            return true;
        }

        /// <summary>
        /// Конструктор объекта KmPlateInstance.
        /// </summary>
        /// <remarks>Устанавливает выравнивание по умолчанию - LeftBottom и
        /// заполняет поля объекта заначениями по умолчанию.</remarks>
        public KmPlateInstance()
            : base(ObjectOverlays.OverlayModeEnum.OverlayOnly) // все PlateInstance только наложенные
        {
            // Every constructor builds an overlay-only object; this one makes a 2D plate with no
            // creation flags.
            onCreate(CreateObjectFlags.None, false);
        }

        public KmPlateInstance(bool b3d)
            : base(ObjectOverlays.OverlayModeEnum.OverlayOnly) // все PlateInstance только наложенные
        {
            onCreate(CreateObjectFlags.None, b3d);
        }

        public KmPlateInstance(CreateObjectFlags flags)
            : base(ObjectOverlays.OverlayModeEnum.OverlayOnly) // все PlateInstance только наложенные
        {
            onCreate(flags, false);
        }

        private void onCreate(CreateObjectFlags flags, bool b3d)
        {
            #region set McDbobject properties
            // Z order and associative hatching are set before any other field.
            this.ZOrder = 7100.0;
            this.OverlayOptions = ObjectOverlays.OverlayOptionsEnum.MakeHatchAssociative;
            #endregion

            m_rLength = -1.0;
            m_rWidth = -1.0;
            m_rThickness = 0.0;
            m_rMass = -1.0;
            m_rArea = -1.0;
            m_sMaterial = "С245";
            m_sStandardM = "ГОСТ 27772-88";
            m_rDensityM = 7850;
            m_strCorrugationType = string.Empty;
            m_rScriptListNumber = -1.0;
            m_viewSide = KmPlate.OrientationType.Front;
            m_contourType = KmPlate.ContourType.Rect;
            m_alignType = KmObject.KmAlignmentType.kLeftBottom;

            m_typeMarkNote = KmObject.KmMarkNoteType.kPositionNote;
            m_typeMarkContent = KmObject.KmMarkContentType.kDimensionType;
            m_MarkNoteID = McObjectId.Null;

            m_uidStdPart = 0;

            m_sTypeDim = "";
            m_sDesignation = "";
            m_sName = "";

            m_polyExternalContour_xy = new Polyline3d();
            m_listPolyIntHoles_xy = new List<Polyline3d>();

            m_tfm = Matrix3d.Identity;

            // The 3D helper is created and told whether the plate is 3D before Is3d is queried at
            // the end of this method.
            m_3dImpl = new Km3dCommonImpl(this);
            m_3dImpl.OnCreate(b3d);

            // Unless NotInitDbEntity is passed, scale, layer, color and line weight come from the
            // current style and from parameters.
            if ((flags & CreateObjectFlags.NotInitDbEntity) == 0)
            {
                this.DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
                this.DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;

                this.DbEntity.Layer = McParamManager.GetStringParam(33004);

                try
                {
                    // If the parameter cannot be converted to a color, the error is logged and the
                    // color falls back to ByObject.
                    int nColor = McParamManager.GetInt32Param(33005);
                    this.DbEntity.Color = (System.Drawing.Color)new Pelvira.ComponentModel.ColorConverter().ConvertFrom(null, McContext.GetCulture(), nColor);
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                    this.DbEntity.Color = Pelvira.Constants.Colors.ByObject;
                }

                this.DbEntity.LineWeight = McParamManager.GetInt32Param(33006);
            }
            // Only 2D plates get default hatch settings; hatching is saved only in the 2D layout.
            if (!this.Is3d)
            {
                SetDefaultHatchSettings();
            }
        }

    }
}
