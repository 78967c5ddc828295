/*
 * Applies named property writes to a plate instance and rebuilds the plate's mark note.
 * _SetPropertyValue sends each property name to its own branch, and on success fills extStoredVal
 * with the value the caller should keep. KmProjAdapter.IsSyncPropsNow splits every branch into two
 * modes: during a sync pass, derived values (area, mass, density, geometry, stduid, script number)
 * are accepted and other instances are not updated; outside it, user edits pass an update flag or
 * call UpdateAllInstances. Names no case handles go first to m_3dCuttingService, then to the bound
 * KmMetaPlate. RebuildMarkNote erases the old note, creates or clones a position note or text-only
 * note, links it both ways by reactors, and fills its text through SetMarkNoteContent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using McKM.Resources;
using Pelvira;
using Multicad.AttributeData;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Services;
using Pelvira.Symbols;

namespace McKM
{
  public partial class KmPlateInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, Pelvira.DataServices.IAreaObject, IKmGenericObjInst, IGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions, IKmPlate
  {
    /// <summary>
    /// Changes flag given to AddChangesFlags and TryModify before edits to material, object type,
    /// mark, mark content and the mark note.
    /// </summary>
    private const uint UserDataChangesFlag = 256u;

    /// <summary>
    /// Returns true when the value was applied or already matched, and false when it was rejected.
    /// It stops early if the project is not ready or the name is null. extStoredVal is set only on
    /// success, and often to the value as it stands after the setter (Thickness, Material,
    /// TypeDimension) rather than the raw input. Most branches compare against the current value
    /// first, so writing the same value again returns true without calling TryModify or updating
    /// instances.
    /// </summary>
    private bool _SetPropertyValue(string propName, object value, ref object extStoredVal)
    {
      if (!IsProjectOk) {
        return false;
      }

      if (propName == null) {
        return false;
      }

      switch (propName) {
        case "fillType":
        KmPlateInstance.FillingType plateFillType = KmPlate.StringToPlateFillType((string)value);
        if (m_fillingType == plateFillType) {
          return true;
        }

        // TryModify is called before the field changes; its result is ignored here, unlike in the
        // "rad" branch.
        TryModify(true);
        m_fillingType = plateFillType;
        extStoredVal = value;
        // Only outside a sync pass does a user edit spread to all instances through
        // UpdateAllInstances.
        if (!KmProjAdapter.IsSyncPropsNow) {
          UpdateAllInstances();
        }

        return true;

        case "typeGradientFill":
        KmPlateInstance.TypeGradientFill gradientType = KmPlate.StringToPlateGradientType((string)value);
        if (m_gradientType == gradientType) {
          return true;
        }

        TryModify(true);
        m_gradientType = gradientType;
        // The gradient enum is also written into the hatch geometry as a gradient name, so the
        // drawn fill follows the new type.
        string gradientName = GetGradientName(gradientType);
        m_hatchSettings.HatchGeom.GradientName = gradientName;
        extStoredVal = value;
        if (!KmProjAdapter.IsSyncPropsNow) {
          UpdateAllInstances();
        }

        return true;

        case "color1":
        // Values that are not a Color are rejected, not converted.
        if (!(value is Color)) {
          return false;
        }

        Color gradientColor1 = (Color)value;
        if (m_hatchSettings.HatchGeom.GradientColor1 == gradientColor1) {
          return true;
        }

        TryModify(true);
        m_hatchSettings.HatchGeom.GradientColor1 = gradientColor1;
        extStoredVal = value;
        if (!KmProjAdapter.IsSyncPropsNow) {
          UpdateAllInstances();
        }

        return true;

        case "color2":
        if (!(value is Color)) {
          return false;
        }

        Color gradientColor2 = (Color)value;
        if (m_hatchSettings.HatchGeom.GradientColor2 == gradientColor2) {
          return true;
        }

        TryModify(true);
        m_hatchSettings.HatchGeom.GradientColor2 = gradientColor2;
        extStoredVal = value;
        if (!KmProjAdapter.IsSyncPropsNow) {
          UpdateAllInstances();
        }

        return true;

        case "backClr":
        if (!(value is Color)) {
          return false;
        }

        Color backgroundColor = (Color)value;
        if (m_hatchSettings.HatchGeom.BackgroundColor == backgroundColor) {
          return true;
        }

        TryModify(true);
        m_hatchSettings.HatchGeom.BackgroundColor = backgroundColor;
        extStoredVal = value;
        if (!KmProjAdapter.IsSyncPropsNow) {
          UpdateAllInstances();
        }

        return true;

        case "hatchProp":
        // SetHatchSettings parses the string; if it rejects it, extStoredVal is left unchanged.
        if (!SetHatchSettings((string)value)) {
          return false;
        }

        extStoredVal = value;
        return true;

        case "prtMainCentralAxes":
        bool mainCentralAxes = Convert.ToBoolean(value);
        if (m_bMainCentralAxes == mainCentralAxes) {
          return true;
        }

        // extStoredVal is set before the MainCentralAxes setter runs, and the setter's own effects
        // decide the redraw.
        extStoredVal = mainCentralAxes;
        MainCentralAxes = mainCentralAxes;
        return true;

        case "_plateSyncProp":
        // Stored with no equality check, so every write updates the sync value.
        int syncValue = Convert.ToInt32(value);
        m__iPropSyncVal = syncValue;
        extStoredVal = syncValue;
        return true;

        case "stduid":
        long stdPartUid = Convert.ToInt64(value);
        if (stdPartUid == StdPartUID) {
          return true;
        }

        // Only a sync pass may change the standard part uid; a different value from a user edit is
        // rejected, but an equal value still returns true.
        if (!KmProjAdapter.IsSyncPropsNow) {
          return false;
        }

        StdPartUID = stdPartUid;
        extStoredVal = stdPartUid;
        return true;

        case "plateStdStandard":
        if (!(value is string)) {
          return false;
        }

        // In a sync pass the standard is only recorded in extStoredVal and the plate is not
        // changed. Otherwise SetStdStandard is applied only when the new text differs from
        // GetStdStandard.
        if (KmProjAdapter.IsSyncPropsNow) {
          extStoredVal = value;
          return true;
        }
        else {
          string newStdStandard = value.ToString();
          string stdStandard = GetStdStandard();
          if (newStdStandard == stdStandard) {
            return true;
          }

          if (SetStdStandard(newStdStandard, true)) {
            extStoredVal = newStdStandard;
            return true;
          }
          else {
            return false;
          }
        }

        case "plateTypeDim":
        if (!(value is string)) {
          return false;
        }

        string typeDimension = (string)value;
        if (TypeDimension == typeDimension) {
          return true;
        }

        // In a sync pass, the cached parametric object gets the new Designation only if its
        // current one differs, and then TypeDimension and the designation are refreshed. Outside
        // sync, Initialize rebuilds the plate from the same standard part uid and the new
        // dimension text.
        if (KmProjAdapter.IsSyncPropsNow) {
          McParametricObject parametricObject2 = KmMain.ParametricCache.GetObject(m_uidStdPart);
          if (parametricObject2 == null) {
            return false;
          }

          if (KmObject.GetDesignation4ParametricObject(parametricObject2) != typeDimension) {
            parametricObject2.Change(new ExValue("Designation", typeDimension), false);
          }

          TypeDimension = typeDimension;
          UpdateDesignation();
        }
        else if (!Initialize(m_uidStdPart, (string)value, true)) {
          return false;
        }

        extStoredVal = TypeDimension;
        return true;

        case "plateMaterial":
        if (!(value is string)) {
          return false;
        }

        if (Material == (string)value) {
          return true;
        }

        // The changes flag is added before _SetMaterial, so it stays set even when the material is
        // rejected.
        DbEntity.AddChangesFlags(UserDataChangesFlag);
        if (!_SetMaterial((string)value, !KmProjAdapter.IsSyncPropsNow)) {
          return false;
        }

        extStoredVal = Material;
        return true;

        case "plateArea":
        // Area, mass and density are derived values. They are accepted only in a sync pass and
        // compared with KmUtil.Equ, so a value within tolerance of the current one counts as
        // unchanged.
        if (!KmProjAdapter.IsSyncPropsNow) {
          return false;
        }

        double newArea = Convert.ToDouble(value);
        double area = Area;
        if (KmUtil.Equ(newArea, area)) {
          return true;
        }

        Area = newArea;
        extStoredVal = newArea;
        return true;

        case "plateMass":
        if (!KmProjAdapter.IsSyncPropsNow) {
          return false;
        }

        double newMass = Convert.ToDouble(value);
        double mass = Mass;
        if (KmUtil.Equ(newMass, mass)) {
          return true;
        }

        Mass = newMass;
        extStoredVal = newMass;
        return true;

        case "plateDensity":
        if (!KmProjAdapter.IsSyncPropsNow) {
          return false;
        }

        double newDensity = Convert.ToDouble(value);
        double densityOfMaterial = DensityOfMaterial;
        if (KmUtil.Equ(newDensity, densityOfMaterial)) {
          return true;
        }

        DensityOfMaterial = newDensity;
        extStoredVal = newDensity;
        return true;

        case "plateLength":
        double length = Convert.ToDouble(value);
        // The second argument is true only outside a sync pass. The stored value is the Length the
        // setter produced, which may differ from the input.
        if (!SetLength(length, !KmProjAdapter.IsSyncPropsNow)) {
          return false;
        }

        extStoredVal = Length;
        return true;

        case "plateWidth":
        double width = Convert.ToDouble(value);
        if (!SetWidth(width, !KmProjAdapter.IsSyncPropsNow)) {
          return false;
        }

        extStoredVal = Width;
        return true;

        case "plateThickness":
        double thickness = Convert.ToDouble(value);
        // Same pattern as length and width, with an extra true argument passed before the
        // sync-dependent flag.
        if (!SetThickness(thickness, true, !KmProjAdapter.IsSyncPropsNow)) {
          return false;
        }

        extStoredVal = Thickness;
        return true;

        case "rad":
        double radius = Convert.ToDouble(value);
        // If TryModify fails, the radius is rejected and nothing is changed.
        if (!TryModify(true)) {
          return false;
        }

        // A zero radius clears the user-radius mark. For example, 0.0 sets m_userRadiusChanged to
        // false, while 5.0 sets it to true and stores 5.0 in m_dRadius.
        if (KmUtil.Equ(radius, 0.0)) {
          m_userRadiusChanged = false;
        }
        else {
          m_userRadiusChanged = true;
        }

        m_dRadius = radius;
        extStoredVal = radius;
        return true;

        case "lineOnProj":
        // Only a real bool is accepted; strings such as "true" are rejected here, unlike the
        // Convert-based branches.
        if (!(value is bool)) {
          return false;
        }

        bool showGeomLine = (bool)value;
        ShowGeomLineOnProjection = showGeomLine;
        extStoredVal = (bool)value;
        return true;

        case "geom":
        // Contour geometry from a string is accepted only in a sync pass, so a user write returns
        // false.
        if (!KmProjAdapter.IsSyncPropsNow) {
          return false;
        }

        string s = value.ToString();
        if (!_SetGeomContourFromString(s, !KmProjAdapter.IsSyncPropsNow)) {
          return false;
        }

        extStoredVal = s;
        return true;

        case "plateInSpec":
        bool includeInSpecification = Convert.ToBoolean(value);
        if (IncludeInSpecification == includeInSpecification) {
          return true;
        }

        // extStoredVal gets IncludeInSpecification as read back after the setter.
        SetIncludeInSpecification(includeInSpecification);
        extStoredVal = IncludeInSpecification;
        return true;

        case "sclnum":
        if (!KmProjAdapter.IsSyncPropsNow) {
          return false;
        }

        int sclnum = Convert.ToInt32(value);
        ScriptListNumber = sclnum;
        extStoredVal = sclnum;
        return true;

        case "plateView":
        // Conversion and application are separate steps; either one failing rejects the write. The
        // stored value is the resulting ViewSide.
        if (!_sPropValToViewSide(value, out var result)) {
          return false;
        }

        if (!_SetViewSide(result)) {
          return false;
        }

        extStoredVal = ViewSide;
        return true;

        case "plateCntTyp":
        // Converts to a contour type, then applies it with the update flag set only outside a sync
        // pass.
        if (!_sPropValToViewCntType(value, out var result2)) {
          return false;
        }

        if (!_SetContourType(result2, !KmProjAdapter.IsSyncPropsNow)) {
          return false;
        }

        extStoredVal = value;
        return true;

        case "objInsAlignType":
        // Accepts a name string, the enum itself, or an int from 1 to 14. For example, 3 is cast
        // to the enum, while 0, 15 or a double return false. The raw input, not the enum, goes to
        // extStoredVal.
        KmObject.KmAlignmentType alignmentType = KmObject.KmAlignmentType.kUndef;
        if (value is string) {
          alignmentType = KmObject.StringToAlignType((string)value);
        }
        else if (value is KmObject.KmAlignmentType) {
          alignmentType = (KmObject.KmAlignmentType)value;
        }
        else if (value is int && (int)value > 0 && (int)value < 15) {
          alignmentType = (KmObject.KmAlignmentType)((int)value);
        }
        else {
          return false;
        }

        if (AlignType == alignmentType) {
          return true;
        }

        AlignType = alignmentType;
        extStoredVal = value;
        return true;

        // Both names set the same designation.
        case "plDes":
        case "plateDesignation":
        if (!(value is string)) {
          return false;
        }

        string designation = (string)value;
        if (Designation == designation) {
          return true;
        }

        SetDesignation(designation, !KmProjAdapter.IsSyncPropsNow);
        extStoredVal = value;
        return true;

        case "plateName":
        if (!(value is string)) {
          return false;
        }

        string name = (string)value;
        if (Name == name) {
          return true;
        }

        SetName(name, !KmProjAdapter.IsSyncPropsNow);
        extStoredVal=value;
        return true;

        case "plateMarkNoteType":
        // Same conversion pattern as alignment, but ints are limited to 1 to 4.
        KmObject.KmMarkNoteType markNoteType = KmObject.KmMarkNoteType.kUndef;
        if (value is string) {
          markNoteType = KmObject.StringToMarkNoteType((string)value);
        }
        else if (value is KmObject.KmMarkNoteType) {
          markNoteType = (KmObject.KmMarkNoteType)value;
        }
        else if (value is int && (int)value > 0 && (int)value < 5) {
          markNoteType = (KmObject.KmMarkNoteType)((int)value);
        }
        else {
          return false;
        }

        // The comparison uses MarkNoteTypeDependOnStateObj, not MarkNoteType, so a state-dependent
        // value can differ from the stored one and still count as unchanged.
        if (MarkNoteTypeDependOnStateObj == markNoteType) {
          return true;
        }

        MarkNoteType = markNoteType;
        extStoredVal = MarkNoteType;
        // The note is rebuilt only for an entity already in a document.
        McObjectId documentID3 = DbEntity.DocumentID;
        if (!documentID3.IsNull) {
          RebuildMarkNote();
        }

        return true;
        
        case "plateMarkContentType":
        // Ints are accepted from 1 to 10. The new content type is only flagged as a change here;
        // the note is not rebuilt.
        KmObject.KmMarkContentType markContentType = KmObject.KmMarkContentType.kUndef;
        if (value is string) {
          markContentType = KmObject.StringToMarkContentType((string)value);
        }
        else if (value is KmObject.KmMarkContentType) {
          markContentType = (KmObject.KmMarkContentType)value;
        }
        else if (value is int && (int)value > 0 && (int)value < 11) {
          markContentType = (KmObject.KmMarkContentType)((int)value);
        }
        else {
          return false;
        }

        if (MarkContentType == markContentType) {
          return true;
        }

        MarkContentType = markContentType;
        extStoredVal = MarkContentType;
        McObjectId documentID4 = DbEntity.DocumentID;
        if (!documentID4.IsNull) {
          DbEntity.AddChangesFlags(UserDataChangesFlag);
        }

        return true;

        default:
        // The 3D cutting service handles the property first. A null result means it does not own
        // the name and the metaplate is tried next.
        bool? result3 = m_3dCuttingService.SetPropertyValue(propName, value, ref extStoredVal);
        if (result3.HasValue) {
          return result3.Value;
        }

        // The remaining names all need a bound metaplate; without one, or for any name not listed,
        // the write returns false.
        KmMetaPlate metaPlate = MetaPlate;
        if (metaPlate != null) {
          switch (propName) {
            case "prtpos":
            KmGroup hostGroup = HostGroup;
            if (hostGroup == null) {
              return false;
            }

            DbEntity.AddChangesFlags(UserDataChangesFlag);
            string mark = Convert.ToString(value);
            // Any text other than Strings.NewMark is treated as an existing mark to join. Its
            // suffix is stripped, and when prefixes are shown, its type prefix must name a type
            // the project knows.
            if (!(mark == Strings.NewMark)) {
              mark = KmMetaObject.RemoveSuffix(metaPlate, mark);
              if (ShowPlatePrefix) {
                KmProject project = metaPlate.Project;
                if (project == null) {
                  return false;
                }

                string objTypeID = KmMetaObject.sGetObjTypeIDFromPosString(mark, project);
                if (!project.HasObjectTypeByTypeID(objTypeID)) {
                  return false;
                }

                // For that one standard part uid, joining another mark clears the corrugation
                // type.
                if (_sPlateUID_GOST_8568_77 == m_uidStdPart) {
                  m_strCorrugationType = string.Empty;
                }
              }

              // The instance is registered as erased before the lookup. If the host group has no
              // metaplate with that position and ObjTypeID, the current metaplate takes the mark
              // as its part position and the call returns false.
              KmMain.RegErasedKmObjInst(this);
              KmMetaPlate containingMetaPlateByPositionAndTypeId = hostGroup.GetContainingMetaPlateByPositionAndTypeId(mark, ObjTypeID);
              if (containingMetaPlateByPositionAndTypeId == null) {
                metaPlate.SetPartPosition(mark);
                return false;
              }

              // The rotation is reset before binding, so a plate moving to a metaplate with
              // another contour type loses its axes rotation.
              _AutoResetTfmRotation(containingMetaPlateByPositionAndTypeId);
              if (!KmGenericObjects.BindKmObjectInstance(containingMetaPlateByPositionAndTypeId, this, bReRegEraseObjInst: true)) {
                return false;
              }

              DbEntity.Update();
              extStoredVal = mark;
              return true;
            }

            // Strings.NewMark asks for a fresh mark from KmGenericObjects.SetNewMark.
            TryModify(true);
            return KmGenericObjects.SetNewMark(metaPlate, this);

            case "plateMStandard":
            if (!(value is string)) {
              return false;
            }

            // The stored value is the material standard read back from the metaplate after the
            // change.
            if (!_SetStdOfMaterial((string)value, !KmProjAdapter.IsSyncPropsNow)) {
              return false;
            }

            extStoredVal = metaPlate.StandardOfMaterial;
            return true;

            case "objType":
            DbEntity.AddChangesFlags(UserDataChangesFlag);
            // Object type is handled by the metaplate after the changes flag is set; accountAsType
            // is forwarded without the flag.
            return metaPlate._SetPropertyValue(propName, value, ref extStoredVal);

            case "accountAsType":
            return metaPlate._SetPropertyValue(propName, value, ref extStoredVal);

            case "unitsMeas":
            if (!metaPlate.SetUnitsMeasure((string)value)) {
              return false;
            }

            extStoredVal = value;
            return true;
          }
        }

        return false;
      }
    }
    /// <summary>
    /// Runs only when the new metaplate's plateCntTyp converts and differs from this instance's
    /// contour type. It keeps the ECS origin but sets its axes to world X, Y and Z. The transform
    /// newCs·ECS⁻¹ maps the current frame onto that axis-aligned frame at the same origin. If the
    /// property is missing or does not convert, nothing moves.
    /// </summary>
    private void _AutoResetTfmRotation(KmMetaPlate newMetaplate)
    {
      Pelvira.Mc3D.KmContourType contourType = ContourType;
      McDynamicProperty property = newMetaplate.GetProperty("plateCntTyp");
      if (property != null && _sPropValToViewCntType(property.GetValue(), out var newCntTyp) && newCntTyp != contourType) {
        GetECS(out var eCS);
        Point3d origin = default;
        Vector3d xAxis = default;
        Vector3d yAxis = default;
        Vector3d zAxis = default;
        eCS.GetCoordinateSystem(ref origin, ref xAxis, ref yAxis, ref zAxis);
        TryModify(true);
        Matrix3d newCs = Matrix3d.SetCoordinateSystem(origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
        DbEntity.Transform(eCS.Inverse().PreMultiplyBy(newCs));
      }
    }
    /// <summary>
    /// Defaults to Front. Strings and enum values are converted; an int from 1 to 5 is cast, while
    /// any other int keeps Front and still returns true. Other types return false.
    /// </summary>
    private static bool _sPropValToViewSide(object value, out KmPlate.OrientationType viewType)
    {
      viewType = KmPlate.OrientationType.Front;
      if (value is string) {
        viewType = KmPlate.StringToPlateViewType((string)value);
      }
      else if (value is KmPlate.OrientationType) {
        viewType = (KmPlate.OrientationType)value;
      }
      else if (value is int) {
        int orientationValue = (int)value;
        if (orientationValue >= 1 && orientationValue <= 5) {
          viewType = (KmPlate.OrientationType)orientationValue;
        }
      }
      else {
        return false;
      }

      return true;
    }
    /// <summary>
    /// Same rules as _sPropValToViewSide, with Thickness as the default and ints from 1 to 2 cast.
    /// </summary>
    private static bool _sPropValToViewCntType(object value, out Pelvira.Mc3D.KmContourType cntType)
    {
      cntType = Pelvira.Mc3D.KmContourType.Thickness;
      if (value is string) {
        cntType = KmPlate.StringToPlateCntType((string)value);
      }
      else if (value is Pelvira.Mc3D.KmContourType) {
        cntType = (Pelvira.Mc3D.KmContourType)value;
      }
      else if (value is int) {
        int contourTypeValue = (int)value;
        if (contourTypeValue >= 1 && contourTypeValue <= 2) {
          cntType = (Pelvira.Mc3D.KmContourType)contourTypeValue;
        }
      }
      else {
        return false;
      }

      return true;
    }
    /// <summary>
    /// -1 marks the cached area as not computed. The reset is skipped when Util.FLT already finds
    /// the value below zero, so an unchanged cache is not marked modified again.
    /// </summary>
    private void ResetArea()
    {
      if (!Util.FLT(m_rArea)) {
        TryModify(bIgnoreLock: false);
        m_rArea = -1.0;
      }
    }

    /// <summary>
    /// Same -1 marker as ResetArea, for the cached mass.
    /// </summary>
    public void ResetMass()
    {
      if (!Util.FLT(m_rMass)) {
        TryModify(bIgnoreLock: false);
        m_rMass = -1.0;
      }
    }

    /// <summary>
    /// Returns both faces plus the edge band, with the face area divided by 1000² and perimeter and
    /// thickness each divided by 1000. For example, Length 2000, Width 1000, Thickness 10,
    /// LengthWidth, no holes: face 2 000 000 / 10⁶ = 2, perimeter 6, thickness 0.01, so 2·2 +
    /// 6·0.01 = 4.06. The edge band always uses 2·Length + 2·Width, even for free contours. Holes
    /// are subtracted in both contour modes.
    /// </summary>
    public double GetPlateArea()
    {
      Pelvira.Symbols.LocationLoops loops_xy = Loops_xy;
      double num;
      if (ContourType == Pelvira.Mc3D.KmContourType.LengthWidth) {
        num = Length * Width;
      }
      else {
        num = loops_xy.External.GetArea();
      }

      foreach (Polyline3d @internal in loops_xy.Internal) {
        double area = @internal.GetArea();
        num -= area;
      }

      num /= Math.Pow(1000.0, 2.0);
      double num2 = (2.0 * Length + 2.0 * Width) / 1000.0;
      double num3 = Thickness / 1000.0;
      return num * 2.0 + num2 * num3;
    }

    /// <summary>
    /// Raw single-face area with no unit scaling. For Length and LengthWidth it is Length·Width
    /// with no hole subtraction. Otherwise it is the external xy contour area minus each hole, e.g.
    /// 6000 − 2·500 = 5000.
    /// </summary>
    private double CalculateArea()
    {
      if (ContourType == Pelvira.Mc3D.KmContourType.Length || ContourType == Pelvira.Mc3D.KmContourType.LengthWidth) {
        return Length * Width;
      }

      double num = m_polyExternalContour_xy.GetArea();
      foreach (Polyline3d listPolyIntHole_xy in m_listPolyIntHoles_xy) {
        double area = listPolyIntHole_xy.GetArea();
        num -= area;
      }

      return num;
    }
    /// <summary>
    /// Position notes on LengthWidth plates seen from the top or bottom anchor at the middle of the
    /// first external-contour segment. All other cases use the centre of the plate geometry's
    /// orthogonal bounds. Both points are mapped by the ECS.
    /// </summary>
    private Point3d GetMarkNotePoint_dcs()
    {
      GetECS(out var matrix);
      if (m_contourType == Pelvira.Mc3D.KmContourType.LengthWidth && m_typeMarkNote == KmObject.KmMarkNoteType.kPositionNote && (m_viewSide == KmPlate.OrientationType.Top || m_viewSide == KmPlate.OrientationType.Bottom)) {
        return RfUtil.GetCurveMiddlePoint(m_polyExternalContour_xy.Segments[0]).TransformBy(matrix);
      }

      return KmUtil.GetOrthoBounds(MakePlateGeometry(true, true), false).Center.TransformBy(matrix);
    }
    public bool RebuildMarkNote()
    {
      return RebuildMarkNote(null);
    }
    public bool RebuildMarkNote(KmPlateInstance objInstOrigin)
    {
      return RebuildMarkNote(objInstOrigin, false);
    }
    /// <summary>
    /// Does nothing and returns false during initial edit or for 3D instances. With
    /// plateInstOrigin, the origin's note is cloned and moved onto this plate; without it, a new
    /// note is built.
    /// </summary>
    public bool RebuildMarkNote(KmPlateInstance plateInstOrigin, bool bCopied)
    {
      if (m__bInInitialEdit || Is3d) {
        return false;
      }

      ((McEntity)this).TryModify(UserDataChangesFlag);
      m__bInRebuildMarkNote = true;
      if (!m_MarkNoteID.IsNull) {
        // For a copy that already holds a reactor to its note, the note is kept and only
        // referenced by the host view if it is not already.
        if (bCopied && DbEntity.GetReactors().Contains(m_MarkNoteID)) {
          KmViewInstance hostViewInst = HostViewInst;
          if (!hostViewInst.ContainsOtherObj(m_MarkNoteID)) {
            hostViewInst.ReferenceDesignObject(m_MarkNoteID);
          }

          return true;
        }

        // Any other existing note is erased, and the ID is cleared before a new note is made.
        McObjectManager.Erase(MarkNoteID);
        m_MarkNoteID = McObjectId.Null;
      }

      m__bInRebuildMarkNote = false;
      // kNone ends here with success and no note.
      if (MarkNoteType == KmObject.KmMarkNoteType.kNone) {
        return true;
      }

      McDocument document = DbEntity.Document;
      if (document == null) {
        return false;
      }

      GetECS(out var matrix);
      // The style scale sets the leader offset, but plates inside a joint instance use their own
      // entity scale and aim the leader at the part of the plate inside the joint frame.
      double num = McObjectManager.CurrentStyle.Scale;
      Point3d markNotePoint_dcs = GetMarkNotePoint_dcs();
      McEntity mcEntity = null;
      if (MarkNoteType == KmObject.KmMarkNoteType.kPositionNote) {
        Point3d point3d = markNotePoint_dcs;
        if (HostViewInst is KmJointInstance) {
          num = DbEntity.Scale;
          if (GetPoint4NoteInJointIns_dcs(out var centerPoint_dcs)) {
            point3d = centerPoint_dcs;
          }
        }

        // The note sits up and right of the anchor by 10·scale; for scale 2 that is (+20, +20).
        Point3d point3d2 = point3d + new Vector3d(10.0 * num, 10.0 * num, 0.0);
        McNotePosition mcNotePosition = null;
        if (plateInstOrigin != null) {
          McNotePosition mcNotePosition2 = plateInstOrigin.MarkNoteID.GetObject() as McNotePosition;
          if (mcNotePosition2 != null) {
            if (((McDbObject)mcNotePosition2.DbEntity).Clone() is McDbEntity mcDbEntity) {
              // The clone is mapped from the origin plate to this plate using poly-entity extents,
              // so the note keeps its place relative to the plate.
              Matrix3d matrixFromTo = KmUtil.GetMatrixFromTo(plateInstOrigin, this, bUsePolyEntityExtent: true);
              mcDbEntity.Transform(matrixFromTo);
              mcNotePosition = ((McDbObject)mcDbEntity).Entity as McNotePosition;
              if (mcNotePosition.Leader.Count > 0) {
                McBLSegmentList childs = mcNotePosition.Leader.Childs;
                if (childs.Count > 0) {
                  Matrix3d matrixFromTo2 = KmUtil.GetMatrixFromTo(plateInstOrigin, this);
                  // When the mapping mirrors, the leader start is the origin's start mapped
                  // across. The note origin is that point plus the origin's unmirrored leader
                  // vector, so the text does not flip. Otherwise the clone's own first leader
                  // start is reused. Either way the first segment is then replaced.
                  if (matrixFromTo2.IsMirroring()) {
                    McBLSegmentList childs2 = mcNotePosition2.Leader.Childs;
                    if (childs2.Count > 0) {
                      point3d = childs2[0].Start.TransformBy(matrixFromTo2);
                    }

                    Pelvira.Geometry.Vector3d vector3d = childs2[0].End - childs2[0].Start;
                    mcNotePosition.Origin = point3d + vector3d;
                  }
                  else {
                    point3d = childs[0].Start;
                  }

                  mcNotePosition.Leader.DelSegment(0);
                }
              }

              // The leader is attached to the plate at that point when the entity gives a
              // parameter there; otherwise it is a free segment to the note origin.
              McGeomParam paramAtPoint4 = DbEntity.GetParamAtPoint(point3d);
              if (paramAtPoint4 != null) {
                mcNotePosition.Leader.AddSegmentToObject(point3d, paramAtPoint4);
              }
              else {
                mcNotePosition.Leader.AddSegment(point3d, point3d2);
              }
            }
          }
          else {
            // An origin whose note is not a McNotePosition fails the rebuild.
            return false;
          }
        }

        if (mcNotePosition == null) {
          mcNotePosition = new McNotePosition();
          if (HostViewInst is KmJointInstance) {
            mcNotePosition.DbEntity.Scale = DbEntity.Scale;
          }

          mcNotePosition.Origin = point3d2;
          McGeomParam paramAtPoint5 = DbEntity.GetParamAtPoint(point3d);
          if (paramAtPoint5 != null) {
            mcNotePosition.Leader.AddSegmentToObject(point3d, paramAtPoint5);
          }
          else {
            mcNotePosition.Leader.AddSegment(point3d, point3d2);
          }
        }

        if (!McObjectManager.Add2Document(mcNotePosition.DbEntity, document)) {
          return false;
        }

        // Arrows are turned off only for notes built from scratch; cloned notes keep the origin's
        // arrow.
        if (plateInstOrigin == null) {
          mcNotePosition.Arrow = Arrows.kNoArrows;
        }

        mcEntity = mcNotePosition;
      }
      else if (MarkNoteType == KmObject.KmMarkNoteType.kOnlyTextNote) {
        KmOnlyTextNote kmOnlyTextNote = null;
        if (plateInstOrigin != null) {
          KmOnlyTextNote objectOfType = plateInstOrigin.MarkNoteID.GetObjectOfType<KmOnlyTextNote>();
          if (objectOfType != null) {
            if (((McDbObject)objectOfType.DbEntity).Clone() is McDbEntity mcDbEntity2) {
              Matrix3d matrixFromTo3 = KmUtil.GetMatrixFromTo(plateInstOrigin, this, bUsePolyEntityExtent: true);
              mcDbEntity2.Transform(matrixFromTo3);
              kmOnlyTextNote = ((McDbObject)mcDbEntity2).Entity as KmOnlyTextNote;
            }
          }
        }

        if (kmOnlyTextNote == null) {
          kmOnlyTextNote = new KmOnlyTextNote();
          kmOnlyTextNote.SetParrentObjectId(ID);
          BoundBlock boundingBox = DbEntity.BoundingBox;
          // Height above the anchor is (upper + 2·lower text size)·100, raised to the plate's
          // bounding-box height if that is larger. For example, sizes 3.5 and 2.5 give 850, and a
          // 1200-high plate gives 1200.
          double num2 = (kmOnlyTextNote.SizeUpperText + kmOnlyTextNote.SizeLowerText * 2.0) * 100.0;
          if (Util.FGT(boundingBox.SizeByY, num2, KmUtil.dTol)) {
            num2 = boundingBox.SizeByY;
          }

          Point3d basePoint = markNotePoint_dcs + Vector3d.YAxis * num2;
          kmOnlyTextNote.BasePoint = basePoint;
        }

        if (!McObjectManager.Add2Document(kmOnlyTextNote.DbEntity, document)) {
          return false;
        }

        mcEntity = kmOnlyTextNote;
      }

      // The plate and note hold reactors to each other, the text is filled in, and the host view,
      // if any, references the note.
      if (mcEntity != null) {
        m_MarkNoteID = mcEntity.ID;
        DbEntity.AddReactor(m_MarkNoteID);
        mcEntity.DbEntity.AddReactor(ID);
        SetMarkNoteContent();
        KmViewInstance hostViewInst2 = HostViewInst;
        if (hostViewInst2 != null) {
          hostViewInst2.ReferenceDesignObject(m_MarkNoteID);
        }
      }

      return true;
    }
    /// <summary>
    /// Copies the metaplate's assembly position, the designation and the material into the text
    /// note. The mark text is regenerated only when the note's SysParams is set.
    /// </summary>
    public void SetContent4OnlyTextNote()
    {
      KmOnlyTextNote objectOfType = m_MarkNoteID.GetObjectOfType<KmOnlyTextNote>();
      if (objectOfType == null) {
        return;
      }

      KmMetaPlate metaPlate = MetaPlate;
      if (metaPlate != null) {
        objectOfType.ObjPosition = metaPlate.AsmPosition.ToString();
      }

      objectOfType.UpdateScale();
      objectOfType.DimType = Designation;
      objectOfType.Material = Material;
      if (objectOfType.SysParams) {
        objectOfType.UpdateMarkText();
      }
    }

    /// <summary>
    /// Only position notes get text here; text-only notes are handled by SetContent4OnlyTextNote,
    /// and other types are left alone. FirstLine and SecondLine are built from MarkContentType.
    /// </summary>
    public void SetMarkNoteContent()
    {
      if (m_MarkNoteID.IsNull) {
        return;
      }

      if (m_typeMarkNote == KmObject.KmMarkNoteType.kOnlyTextNote) {
        SetContent4OnlyTextNote();
        return;
      }

      if (m_typeMarkNote != KmObject.KmMarkNoteType.kPositionNote) {
        return;
      }

      McEntity objectOfType = m_MarkNoteID.GetObjectOfType<McEntity>();
      if (objectOfType == null) {
        return;
      }

      // With kPosAndDimType the designation goes to the second line and the position to the first.
      bool flag = m_typeMarkContent == KmObject.KmMarkContentType.kPosAndDimType;
      string text = "";
      string text2 = "";
      if ((MarkContentType == KmObject.KmMarkContentType.kDenomination || MarkContentType == KmObject.KmMarkContentType.kDimensionType) | flag) {
        if (flag) {
          text2 = Designation;
        }
        else {
          text = Designation;
        }
      }
      else if (MarkContentType == KmObject.KmMarkContentType.kThickness) {
        McDynamicProperty property = _GetProperty("plateMarkNoteThickness");
        if (property != null) {
          text = property.GetValue().ToString();
        }
      }

      // kDimTypeAndMaterial reads the m_sDesignation field directly, and Material goes on the
      // second line.
      if (MarkContentType == KmObject.KmMarkContentType.kDimTypeAndMaterial) {
        text = m_sDesignation;
      }

      if (((MarkContentType == KmObject.KmMarkContentType.kPosition | flag) || MarkContentType == KmObject.KmMarkContentType.kPosAndMaterial) || MarkContentType == KmObject.KmMarkContentType.kMark) {
        KmMetaPlate metaPlate = MetaPlate;
        if (metaPlate != null) {
          KmGroup hostGroup = HostGroup;
          // When the host group shows plate position numbers, the assembly position is used;
          // otherwise the plateMarkNotePosition property value is used.
          if (hostGroup != null && hostGroup.ShowPlatesPosNum) {
            text = metaPlate.AsmPosition.ToString();
          }
          else {
            McDynamicProperty property2 = _GetProperty("plateMarkNotePosition");
            if (property2 != null) {
              text = property2.GetValue().ToString();
            }
          }
        }
      }

      if (MarkContentType == KmObject.KmMarkContentType.kPosAndMaterial || MarkContentType == KmObject.KmMarkContentType.kDimTypeAndMaterial) {
        text2 = Material;
      }

      // Each line is assigned only when its text differs from what the note already shows.
      if (objectOfType is McNotePosition mcNotePosition) {
        if (mcNotePosition.FirstLine != text) {
          mcNotePosition.FirstLine = text;
        }

        if (mcNotePosition.SecondLine != text2) {
          mcNotePosition.SecondLine = text2;
        }
      }
    }

    /// <summary>
    /// Clips the plate geometry, in world coordinates, against the joint instance's frame, also
    /// moved into world coordinates. It returns the centre of the bounds of the part inside the
    /// frame, and false if the host is not a joint or the cut fails.
    /// </summary>
    private bool GetPoint4NoteInJointIns_dcs(out Point3d centerPoint_dcs)
    {
      centerPoint_dcs = Point3d.Origin;
      KmJointInstance kmJointInstance = HostViewInst as KmJointInstance;
      if (kmJointInstance == null) {
        return false;
      }

      Polyline3d polyline3d = kmJointInstance.Frame.Clone() as Polyline3d;
      kmJointInstance.GetECS(out var matrix);
      polyline3d = polyline3d.TransformBy(matrix) as Polyline3d;
      List<EntityGeometry> list = MakePlateGeometry(true, true);
      GetECS(out var matrix2);
      foreach (EntityGeometry item in list) {
        item.TransformBy(matrix2);
      }

      McCutter mcCutter = new McCutter();
      if (mcCutter.Cut(list, polyline3d) != hresult.kHresultOk) {
        return false;
      }

      BoundBlock orthoBounds = KmUtil.GetOrthoBounds(new List<EntityGeometry>(mcCutter.GetInnerGeometry()), false);
      centerPoint_dcs = orthoBounds.Center;
      return true;
    }
  }
}
