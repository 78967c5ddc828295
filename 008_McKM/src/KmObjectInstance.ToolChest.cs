/*
 * Builds the dynamic property descriptors that a KmObjectInstance exposes by name, one per call to
 * _GetProperty. The requested name is first normalised and checked against the project-wide sync
 * skip sets. It is then resolved through a fixed chain: instance-level view and geometry settings,
 * the optional 3D cutting service, names backed by the metadata object, names backed by the
 * KmObject, and finally schematic profile parameters. A null result means the name is not offered
 * in the instance's current state. Visibility, read-only state and pick lists depend on global
 * flags in KmProjAdapter and KmMetaObject, on 2D/3D mode, presentation and host view, so the same
 * name can yield different descriptors over time.
 */
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using static Pelvira.Util;
using McKM.UI.ViewModels;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Media;

namespace McKM
{
   using CCT = KmObject.KmCompositeSectionType;
   using PresType = KmObject.KmPresentType;
   using ElemInfo = KmDbElementInfo;

   public partial class KmObjectInstance
      : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IKmCompoundParametricObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
   {

      /// <summary>
      /// Resolves one dynamic property by name, or returns null when the name is skipped during
      /// sync, carries a non-negative suffix value, does not apply in the current state, or is
      /// unknown. Lookups run in a fixed order, so a name matched by an earlier group hides any
      /// later handler for the same name.
      /// </summary>
      private McDynamicProperty _GetProperty(string name_arg)
      {
         // Filled by CheckPropNamePrefix; any non-negative value makes the method return null
         // further down, so only names for which it reports a negative value are resolved here.
         int dummy;
         string pname;
         // Every switch below matches on pname, the name as returned by CheckPropNamePrefix, not
         // on the raw argument.
         KmProp.CheckPropNamePrefix(name_arg, out pname, out dummy);

         // While properties are being synchronised, names in the project adapter's skip sets are
         // refused before any other work is done.
         if (KmProjAdapter.IsSyncPropsNow)
         {
            // SyncCopyCachedProps selects the skip set: when it is set only _propsToSkipSet is
            // consulted, otherwise _propsToSkipSet_plusCached is used instead.
            if (KmProjAdapter.SyncCopyCachedProps)
            {
               if (KmProjAdapter._propsToSkipSet.Contains(pname))
               {
                  return null;
               }
            }
            else
            {
               if (KmProjAdapter._propsToSkipSet_plusCached.Contains(pname))
               {
                  return null;
               }
            }
         }

         // lv collects pick-list values for a property; res stays null until a branch builds a
         // property, and the final schematic block relies on that null to know nothing else
         // matched.
         List<string> lv = null;
         KmProp res = null;
         // Computed up front because the schematic offset, turn-angle and trailing
         // schematic-parameter checks all compare against it.
         KmObject.KmSchematicDrawType scheme_draw_type = GetSchematicInstanceDrawType();
         var ctype = SectionType;
         string val = null;

         // Placed after the skip-set check, so a skipped name returns null whatever its suffix
         // value.
         if (dummy >= 0)
         {
            return null;
         }
         // Every case in this first group returns directly, so these instance-level names take
         // precedence over same-named cutting-service or metadata properties.
         switch (pname)
         {
            // Hidden carrier of DimTypeID, with browsable flag -1.
            case "prtdtid":
               res = new KmProp(this, -1, pname, null, DimTypeID);
               res.SetBrowsable(-1);
               return res;
            // During sync the stored value is ObjTypeID; otherwise it is LocalisedObjTypeName.
            case "objType":
               if (KmProjAdapter.IsSyncPropsNow)
               {
                  res = new KmProp(this, -1, pname, McKM.Resources.Strings.ConstructiveElement, ObjTypeID);
               }
               else
               {
                  res = new KmProp(this, -1, pname, McKM.Resources.Strings.ConstructiveElement, LocalisedObjTypeName);
               }
               res.SetCategory(McKM.Resources.Strings.BOM);
               KmProject kmproj = KmProj;
               if (kmproj != null)
               {
                  // Pick lists throughout this method are built only when neither syncing nor
                  // updating by template object; in those two modes the property carries its value
                  // alone, with no value list.
                  if (KmProjAdapter.IsSyncPropsNow == false && KmMetaObject.IsUpdateByTemplateObj == false)
                  {
                     // Offered types are the localized names for the "Column" and "Profile" type
                     // IDs under "PartKM", Column entries first.
                     lv = kmproj.GetLocalizedObjectTypesNamesByTypeID("PartKM", "Column", false);
                     lv.AddRange(kmproj.GetLocalizedObjectTypesNamesByTypeID("PartKM", "Profile", false));
                     res.SetValues(lv);
                  }
                  // Read-only flag -1 and list refresh are applied whenever a project exists, even
                  // when the value list was skipped.
                  res.SetReadOnly(-1);
                  res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
               }
               res.SetBrowsable(1);
               return res;
            case "allProfilesArea":
               // In sync mode res is still null here, so the method returns null for this name.
               if (KmProjAdapter.IsSyncPropsNow == false)
               {
                  // The value comes from the static KmObject.GetAllSelectedArea rather than from
                  // this instance alone, and the property is read-only (flag 1).
                  res = new KmProp(this, -1, pname, McKM.Resources.Strings.SurfaceAreaSquareMeters, KmObject.GetAllSelectedArea());
                  res.SetCategory(McKM.Resources.Strings.BOM);
                  res.SetReadOnly(1);
               }
               return res;
            case "isColumn":
               res = new KmProp(this, -1, pname, null, IsColumn);
               res.SetBrowsable(-1);
               return res;
            case "m_stndrd":
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.MaterialStandard, StandardOfMaterial);
               res.SetReadOnly(-1);
               res.SetCategory(McKM.Resources.Strings.Requisites);
               return res;
            case "prtSectionType":
               // The value is the section type's string form, and the pick list below uses the
               // same SectionTypeToString conversion, so value and choices share one format.
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.SectionType, KmObject.SectionTypeToString(SectionType));
               res.SetCategory(McKM.Resources.Strings.Requisites);
               res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
               res.SetReadOnly(-1);
               if (KmProjAdapter.IsSyncPropsNow == false && KmMetaObject.IsUpdateByTemplateObj == false)
               {
                  lv = new List<string>();
                  // Walks every integer value strictly between kUndef and kUndefMax, so neither
                  // bound appears in the list.
                  for (CCT key = CCT.kUndef + 1; key < CCT.kUndefMax; key++)
                  {
                     lv.Add(KmObject.SectionTypeToString(key));
                  }
                  res.SetValues(lv);
               }
               return res;
            case "showHatch":
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.Hatch, m_isShowHatch);
               res.SetCategory(McKM.Resources.Strings.View);
               // Hatch is browsable only in a 2D front view with a non-schematic presentation.
               if (!Is3d && m_viewSide == McParametricObject.ViewType.Front && m_presentType != PresType.kSchematic)
                  res.SetBrowsable(1);
               else
                  res.SetBrowsable(-1);

               res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
               res.SetReadOnly(-1);
               return res;
            case "hatchProp":
               // No hatch-settings property unless hatching is switched on and settings exist,
               // which also keeps ToHatchParamString from being called on null.
               if (m_isShowHatch == false || m_hatchSettings == null)
                  return null;

               res = new KmProp(this, -1, pname, McKM.Resources.Strings.HatchSettings, m_hatchSettings.ToHatchParamString());
               res.SetCategory(McKM.Resources.Strings.View);
               res.SetBrowsable(1);
               res.SetReadOnly(-1);
               // The stored value is the parameter string from ToHatchParamString while the
               // declared property type is Hatch.
               res.SetPropertyType(typeof(Hatch));
               return res;
            case "hClrnc":
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.HorizontalClearance, m_horizClearance);
               res.SetCategory(McKM.Resources.Strings.Geometry);
               // Horizontal clearance is browsable for any displacement type other than None,
               // while vertical clearance needs HorizVertical, so a horizontal-only type shows
               // just this one.
               ClearanceType ctH = TypeDisplacement();

               res.SetBrowsable(ctH != ClearanceType.None ? 1 : -1);
               res.SetReadOnly(-1);
               return res;
            case "vClrnc":
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.VerticalClearance, m_vertClearance);
               res.SetCategory(McKM.Resources.Strings.Geometry);
               ClearanceType ctV = TypeDisplacement();

               res.SetBrowsable(ctV == ClearanceType.HorizVertical ? 1 : -1);
               res.SetReadOnly(-1);
               return res;
            case "objInsPresentType":
               // Without a host view (see is2dPresentationPropsOn) the presentation choice is not
               // offered at all.
               if (is2dPresentationPropsOn() == false)
               {
                  return null;
               }
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.Rf_Presentation, KmObject.PresentTypeToString(PresentType));
               res.SetCategory(McKM.Resources.Strings.View);
               res.SetReadOnly(-1);
               res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
               if (KmProjAdapter.IsSyncPropsNow == false && KmMetaObject.IsUpdateByTemplateObj == false)
               {
                  lv = new List<string>();
                  // Three presentations are offered, in order: schematic, simple, exact.
                  lv.Add(KmObject.PresentTypeToString(PresType.kSchematic));
                  lv.Add(KmObject.PresentTypeToString(PresType.kSimple));
                  lv.Add(KmObject.PresentTypeToString(PresType.kExact));
                  res.SetValues(lv);
               }
               return res;
            case "objInsViewSide":
               // Projection applies only to 2D instances; a 3D instance gets null.
               if (Is3d)
               {
                  return null;
               }
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.Projection, KmObject.ParametricViewTypeToString(ViewSide));
               res.SetCategory(McKM.Resources.Strings.View);
               res.SetReadOnly(-1);
               res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
               if (KmProjAdapter.IsSyncPropsNow == false && KmMetaObject.IsUpdateByTemplateObj == false)
               {
                  lv = new List<string>();
                  // Five view sides are offered in this fixed order, starting with Bottom.
                  lv.Add(KmObject.ParametricViewTypeToString(McParametricObject.ViewType.Bottom));
                  lv.Add(KmObject.ParametricViewTypeToString(McParametricObject.ViewType.Front));
                  lv.Add(KmObject.ParametricViewTypeToString(McParametricObject.ViewType.Left));
                  lv.Add(KmObject.ParametricViewTypeToString(McParametricObject.ViewType.Back));
                  lv.Add(KmObject.ParametricViewTypeToString(McParametricObject.ViewType.Right));
                  res.SetValues(lv);
               }
               return res;
            case "objInsAlignType":
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.Offsetting, KmObject.AlignTypeToString(AlignType));
               res.SetCategory(McKM.Resources.Strings.View);
               res.SetReadOnly(-1);
               if (KmProjAdapter.IsSyncPropsNow == false && KmMetaObject.IsUpdateByTemplateObj == false)
               {
                  lv = new List<string>();
                  // Nine alignment choices: centre first, then the left, right and top/bottom
                  // middle variants.
                  lv.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kCenter));
                  lv.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kLeftTop));
                  lv.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kLeftMiddle));
                  lv.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kLeftBottom));
                  lv.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kRightTop));
                  lv.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kRightMiddle));
                  lv.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kRightBottom));
                  lv.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kTopMiddle));
                  lv.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kBottomMiddle));
                  res.SetValues(lv);
               }
               return res;
            case "prtGeomLength":
               // Length follows m_isCutLength, the same flag exposed as "cutLen", so toggling
               // cutLen changes the value shown here.
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.Length, GetLengthOfThisInstance(m_isCutLength));
               res.SetCategory(McKM.Resources.Strings.Geometry);
               res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
               // Read-only (1) when the instance was created by a primitive, editable (-1)
               // otherwise.
               res.SetReadOnly(CreateByPrimitive ? 1 : -1);
               return res;
            case "prtSchemaOffsetS":
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.OffsetStartPoint, m_rSchematicOffsetStart);
               res.SetCategory(McKM.Resources.Strings.Geometry);
               res.SetReadOnly(-1);

               // The start offset is browsable only for a defined section drawn as a schematic
               // line with a host view; prtSchemaOffsetE applies the identical test.
               if (SectionType != CCT.kUndef && PresentType == PresType.kSchematic && scheme_draw_type == KmObject.KmSchematicDrawType.kLine && is2dPresentationPropsOn())
               {
                  res.SetBrowsable(1);
               }
               else
               {
                  res.SetBrowsable(-1);
               }
               return res;
            case "AssocLinkAtStart":
               // Association link flags exist only for 3D instances.
               if (!Is3d)
               {
                  return null;
               }

               res = new KmProp(this, -1, pname, McKM.Resources.Strings.AssocLinkAtStart, HasAssocAtStart);
               res.SetCategory(McKM.Resources.Strings.Geometry);
               // Read-only (1) when no association exists at the start and editable (-1) when one
               // does; the end and axis flags follow the same rule.
               res.SetReadOnly(HasAssocAtStart ? -1 : 1);
               res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
               return res;
            case "AssocLinkAtEnd":
               if (!Is3d)
               {
                  return null;
               }

               res = new KmProp(this, -1, pname, McKM.Resources.Strings.AssocLinkAtEnd, HasAssocAtEnd);
               res.SetCategory(McKM.Resources.Strings.Geometry);
               res.SetReadOnly(HasAssocAtEnd ? -1 : 1);
               res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
               return res;
            case "AssocLinkOnAxis":
               if (!Is3d)
               {
                  return null;
               }

               res = new KmProp(this, -1, pname, McKM.Resources.Strings.AssocLinkOnAxis, HasAssocOnAxis);
               res.SetCategory(McKM.Resources.Strings.Geometry);
               res.SetReadOnly(HasAssocOnAxis ? -1 : 1);
               res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
               return res;
            case "bend_X":
               if (!Is3d)
               {
                  return null;
               }

               // Bending is read-only only while a primitive-created instance is in its initial
               // edit, and browsable only while there is no extrusion path.
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.BendByX, BendingByX);
               res.SetCategory(McKM.Resources.Strings.Geometry);
               res.SetReadOnly(CreateByPrimitive && m__bInInitialEdit ? 1 : -1);
               res.SetBrowsable(m_pathForExtrude_lcs == null ? 1 : -1);
               return res;
            case "bend_Y":
               if (!Is3d)
               {
                  return null;
               }
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.BendByY, BendingByY);
               res.SetCategory(McKM.Resources.Strings.Geometry);
               res.SetReadOnly(CreateByPrimitive && m__bInInitialEdit ? 1 : -1);
               res.SetBrowsable(m_pathForExtrude_lcs == null ? 1 : -1);
               return res;
            case "createByObj":
               if (!Is3d)
               {
                  return null;
               }
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.CreateByObject, CreateByPrimitive);
               res.SetCategory(McKM.Resources.Strings.Geometry);
               res.SetReadOnly(-1);
               // Browsable only during the initial edit.
               res.SetBrowsable(m__bInInitialEdit ? 1 : -1);
               return res;
            case "prtSchemaOffsetE":
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.OffsetEndPoint, m_rSchematicOffsetEnd);
               res.SetCategory(McKM.Resources.Strings.Geometry);
               res.SetReadOnly(-1);

               if (SectionType != CCT.kUndef && PresentType == PresType.kSchematic && scheme_draw_type == KmObject.KmSchematicDrawType.kLine && is2dPresentationPropsOn())
               {
                  res.SetBrowsable(1);
               }
               else
               {
                  res.SetBrowsable(-1);
               }
               return res;
            case "prtInvisContourLines":
               // Hidden-contour lines are 2D only; prtMainCentralAxes below has no 3D exclusion,
               // so it is returned for 3D instances too, with the same section, presentation and
               // host-view test setting its browsable flag.
               if (Is3d)
               {
                  return null;
               }
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.LinesOfInvisibleContour, m_bLinesOfHiddenContour);
               res.SetCategory(McKM.Resources.Strings.View);
               res.SetReadOnly(-1);

               if (SectionType != CCT.kUndef && PresentType != PresType.kSchematic && is2dPresentationPropsOn())
               {
                  res.SetBrowsable(1);
               }
               else
               {
                  res.SetBrowsable(-1);
               }
               return res;
            case "prtMainCentralAxes":
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.MainCentralAxes, m_bMainCentralAxes);
               res.SetCategory(McKM.Resources.Strings.View);
               res.SetReadOnly(-1);

               if (SectionType != CCT.kUndef && PresentType != PresType.kSchematic && is2dPresentationPropsOn())
               {
                  res.SetBrowsable(1);
               }
               else
               {
                  res.SetBrowsable(-1);
               }
               return res;
            case "prtSchemaTurnAngle":
               // Stored in m_rSchematicProfileTurnAngle and passed through Util.RtoA before being
               // shown.
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.SchematicProfileTurnAngle, Util.RtoA(m_rSchematicProfileTurnAngle));
               res.SetCategory(McKM.Resources.Strings.View);
               res.SetReadOnly(-1);
               // Unlike the offsets, this test does not check PresentType; it requires 2D, a
               // defined section, the profile schematic draw type and a host view.
               if (!Is3d && SectionType != CCT.kUndef && scheme_draw_type == KmObject.KmSchematicDrawType.kProfile && is2dPresentationPropsOn())
               {
                  res.SetBrowsable(1);
               }
               else
               {
                  res.SetBrowsable(-1);
               }
               return res;
            case "objInsMarkNoteType":
               if (Is3d)
               {
                  return null;
               }
               // The shown value comes from MarkNoteTypeDependOnStateObj, not from m_typeMarkNote
               // directly.
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.MarkDesignation, KmObject.MarkNoteTypeToString(MarkNoteTypeDependOnStateObj));
               res.SetCategory(McKM.Resources.Strings.Marking);
               res.SetReadOnly(-1);
               res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
               if (KmProjAdapter.IsSyncPropsNow == false && KmMetaObject.IsUpdateByTemplateObj == false)
               {
                  lv = new List<string>();
                  lv.Add(KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kNone));
                  lv.Add(KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kPositionNote));
                  lv.Add(KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kOnlyTextNote));
                  // The linear mark note is offered only when the view side is not Front, so a
                  // front view lists three entries and other views four.
                  if (m_viewSide != McParametricObject.ViewType.Front)
                  {
                     lv.Add(KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kLinearMarkNote));
                  }
                  res.SetValues(lv);
               }
               return res;
            case "objInsMarkContentType":
               if (Is3d)
               {
                  return null;
               }
               // With a text-only mark note the content type is not selectable: a read-only
               // placeholder showing the settings text is returned, built with the KmProp
               // constructor that omits the -1 argument.
               if (KmObject.KmMarkNoteType.kOnlyTextNote == m_typeMarkNote)
               {
                  var prop = new KmProp(this, pname, McKM.Resources.Strings.MarkContent, McKM.Resources.Strings.MarkContentType_from_settings);
                  prop.SetCategory(McKM.Resources.Strings.Marking);
                  prop.SetReadOnly(1);
                  return prop;
               }
               else
               {
                  res = new KmProp(this, -1, pname, McKM.Resources.Strings.MarkContent, KmObject.MarkContentTypeToString(MarkContentType));
                  res.SetCategory(McKM.Resources.Strings.Marking);
                  res.SetReadOnly(-1);
                  if (KmProjAdapter.IsSyncPropsNow == false && KmMetaObject.IsUpdateByTemplateObj == false)
                  {
                     lv = new List<string>();
                     lv.Add(KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kPosition));
                     lv.Add(KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kDimensionType));
                     lv.Add(KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kPosAndDimType));
                     lv.Add(KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kPosAndMaterial));
                     lv.Add(KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kDimTypeAndMaterial));
                     res.SetValues(lv);
                  }
                  return res;
               }
            case "prtdt4note":
               // Builds a hidden note string: the section-type symbol, then a space and the
               // dimension type when that is non-empty; with an empty DimType the value is the
               // symbol alone.
               StringBuilder sb = new StringBuilder();
               char symbByCCtype = UI.ViewModels.KmObjectWithSectionType_EditDialogViewModel.GetSymbolByCompositeSectionType(m_sectionType);
               sb.Append(symbByCCtype);

               string dimType = DimType;
               if (dimType.Length > 0)
               {
                  sb.Append(" ");
                  sb.Append(dimType);
               }

               res = new KmProp(this, -1, pname, pname, sb.ToString());
               res.SetBrowsable(-1);
               res.SetReadOnly(-1);
               return res;
            case "len4Sync":
               // Hidden length value for geometry sync, with RefreshListAfterChange set.
               res = new KmProp(this, -1, pname, McKM.Resources.Strings.SyncGeom, m_dLengthForSync);
               res.SetCategory(McKM.Resources.Strings.Geometry);
               res.SetBrowsable(-1);
               res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
               return res;
         }

         // Names not handled above go to the cutting service; a null from it lets the lookup
         // continue to the metadata-object names.
         if (m_3dCuttingService != null)
         {
            McDynamicProperty cutProp = CuttingService.GetProperty(pname);
            if (cutProp is not null)
            {
               return cutProp;
            }
         }

         // The remaining groups need a metadata object or a KmObject; when either is missing its
         // names fall through, usually to a null result.
         KmMetaObject mtdObj = MetaObject;

         if (mtdObj != null)
         {
            switch (pname)
            {
               case "Name":
               case "Info":
                  // The info name is fetched once and cached; a null or empty cache triggers a new
                  // GetInfoName call.
                  if (string.IsNullOrEmpty(m_sInfoName_cached))
                  {
                     m_sInfoName_cached = mtdObj.GetInfoName();
                  }
                  // Both "Name" and "Info" produce a property named "Name", so a request for
                  // "Info" comes back under that name.
                  res = new KmProp(this, -1, "Name", McKM.Resources.Strings.Denomination, m_sInfoName_cached);
                  res.SetReadOnly(1);
                  return res;
               case "_pos":
                  // Hidden, read-only assembly position taken from the meta-object.
                  res = new KmProp(this, -1, pname, "Сборочная позиция", mtdObj.AsmPosition);
                  res.SetCategory(McKM.Resources.Strings.BOM);
                  res.SetReadOnly(1);
                  res.SetBrowsable(-1);
                  return res;
               case "prtpos":
                  res = new KmProp(this, -1, pname, McKM.Resources.Strings.ObjPropPartPosition, mtdObj.PartPosition);
                  res.SetReadOnly(-1);
                  res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
                  if (KmProjAdapter.IsSyncPropsNow == false && KmMetaObject.IsUpdateByTemplateObj == false)
                  {
                     // The NonExclusive list holds the part position of every meta-object of the
                     // same type in the host group, sorted, with NewMark appended after sorting so
                     // it stays last.
                     res.SetStdValType(McDynamicProperty.StandardValueTypeEnum.NonExclusive);
                     List<KmMetaObject> sameTypeObjs = mtdObj.HostGroup.GetContainingMetaObjects(mtdObj.ObjectTypeID);
                     lv = new List<string>();
                     foreach (KmMetaObject mo in sameTypeObjs)
                     {
                        lv.Add(mo.PartPosition);
                     }
                     lv.Sort();
                     lv.Add(McKM.Resources.Strings.NewMark);
                     res.SetValues(lv);
                  }
                  res.SetCategory(McKM.Resources.Strings.BOM);
                  return res;
               case "prtdsgn":
                  res = new KmProp(this, -1, pname, McKM.Resources.Strings.ObjPropPartDesignation, mtdObj.PartDesignation);
                  res.SetReadOnly(-1);
                  res.SetCategory(McKM.Resources.Strings.BOM);
                  return res;
               case "prtnumber":
                  res = new KmProp(this, -1, pname, McKM.Resources.Strings.ObjPropPartNumber, mtdObj.PartNumber);
                  res.SetReadOnly(1);
                  res.SetCategory(McKM.Resources.Strings.BOM);
                  return res;
               case "prtmat":
                  res = new KmProp(this, -1, pname, McKM.Resources.Strings.Material, mtdObj.PartMaterial);
                  res.SetReadOnly(-1);
                  if (KmProjAdapter.IsSyncPropsNow == false && KmMetaObject.IsUpdateByTemplateObj == false)
                  {
                     // Bent profiles take materials from BentSectionMaterialsList, all other
                     // sections from the list for the current standard; the chosen list is sorted
                     // before being set.
                     if (m_sectionType == CCT.k1BentProfile)
                     {
                        lv = UI.MaterialStore.BentSectionMaterialsList;
                     }
                     else
                     {
                        lv = UI.MaterialStore.MaterialListForCurrentStandard;
                     }
                     lv.Sort();
                     res.SetValues(lv);
                  }
                  res.SetCategory(McKM.Resources.Strings.Requisites);
                  return res;
               case "prtstd":
                  // Without a standard item res stays null and this name yields no property.
                  if (m_stdItem != null)
                  {
                     val = Standard;
                     res = new KmProp(this, -1, pname, McKM.Resources.Strings.GridStdProp, val);
                     if (KmProjAdapter.IsSyncPropsNow == false && KmMetaObject.IsUpdateByTemplateObj == false)
                     {
                        // For bent profiles the element cache is queried in bent-only mode and,
                        // when this item's element ID is found, the shown value becomes that
                        // element's description instead of Standard.
                        bool isOnlyBent = SectionType == CCT.k1BentProfile;
                        Dictionary<long, ElemInfo> elems = KmMain.ParametricCache.GetElements4Section(SectionType, isOnlyBent);
                        ElemInfo n2;
                        if (isOnlyBent && elems.TryGetValue(m_stdItem.ElementID, out n2))
                        {
                           res = new KmProp(this, -1, pname, McKM.Resources.Strings.GridStdProp, n2.Description);
                        }
                        lv = new List<string>();
                        // Every element description for the section is offered, in the
                        // dictionary's enumeration order.
                        foreach (ElemInfo d in elems.Values)
                        {
                           lv.Add(d.Description);
                        }
                        res.SetValues(lv);
                     }
                     res.SetReadOnly(-1);
                     res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
                     res.SetCategory(McKM.Resources.Strings.Requisites);
                  }
                  return res;
               case "prtDymType":
                  if (m_stdItem != null)
                  {
                     string dt = DimType;
                     if (KmProjAdapter.IsSyncPropsNow == false && KmMetaObject.IsUpdateByTemplateObj == false)
                     {
                        // Designations of this element in Total_Sort mode; the result may be null,
                        // in which case no value list is set.
                        lv = KmMain.ParametricCache.GetElementParamValuesList(m_stdItem.ElementID, "Designation", McParametricCache.ListMode.Total_Sort);
                        if (lv != null && m_sectionType == CCT.k1Square)
                        {
                           // For square sections of these two element IDs only designations whose
                           // first two 'x'-separated parts are equal are kept: "40x40x4" stays,
                           // "60x40x4" is dropped, and a designation without 'x' is dropped too.
                           if (m_stdItem.ElementID == 5440419381732344010L || m_stdItem.ElementID == 5684713687911270408L)
                           {
                              List<string> squareOnly = new List<string>();
                              foreach (string designation in lv)
                              {
                                 string[] sides = designation.Split('x');
                                 if (sides.Length > 1 && sides[0].Equals(sides[1]))
                                 {
                                    squareOnly.Add(designation);
                                 }
                              }
                              lv = squareOnly;
                           }
                        }
                        if (lv != null)
                        {
                           // Duplicates are removed and the list is re-sorted with
                           // AlphanumComparatorFast.Compare.
                           lv = lv.Distinct().ToList();
                           lv.Sort(UI.ViewModels.AlphanumComparatorFast.Compare);
                        }
                     }
                     res = new KmProp(this, -1, pname, McKM.Resources.Strings.GridDimTypeProp, dt);
                     res.SetReadOnly(-1);
                     res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
                     res.SetCategory(McKM.Resources.Strings.Requisites);
                     if (lv != null)
                     {
                        res.SetValues(lv);
                     }
                  }
                  return res;
               case "UniqBoE":
                  // Value read from the meta-object's IsUniqForBillOfEls.
                  res = new KmProp(this, -1, pname, McKM.Resources.Strings.IncludeInStatement, mtdObj.IsUniqForBillOfEls);
                  res.SetReadOnly(-1);
                  res.SetCategory(McKM.Resources.Strings.BOM);
                  return res;
               case "lengthInBOM":
                  // Length in BOM applies only when not counted in linear meters; totalLen below
                  // covers the linear-meter case, so for a given meta-object state exactly one of
                  // the two is returned.
                  if (mtdObj.IsLinearMeters == false)
                  {
                     // Editable only on the instance the meta-object takes or last set its length
                     // from, with the Overridden suffix added to the label when the length is
                     // overridden; every other instance gets a read-only copy labelled FromObject.
                     if (mtdObj.IdObjInstGetLengthFrom == ID || mtdObj.IdActualObjInstLengthIsSetFrom == ID)
                     {
                        if (mtdObj.IsLengthOverriden == true)
                        {
                           res = new KmProp(this, -1, pname, McKM.Resources.Strings.ObjPropLenInBOM + McKM.Resources.Strings.Overridden, Length);
                        }
                        else
                        {
                           res = new KmProp(this, -1, pname, McKM.Resources.Strings.ObjPropLenInBOM, Length);
                        }
                        res.SetReadOnly(-1);
                     }
                     else
                     {
                        res = new KmProp(this, -1, pname, McKM.Resources.Strings.ObjPropLenInBOM + McKM.Resources.Strings.FromObject, Length);
                        res.SetReadOnly(1);
                     }
                     res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
                     res.SetCategory(McKM.Resources.Strings.BOM);
                     return res;
                  }
                  return null;
               case "totalLen":
                  if (mtdObj.IsLinearMeters)
                  {
                     // Label joins ObjPropLenInBOM and Rf_MP; the value is LengthLinearMeters.
                     res = new KmProp(this, -1, pname, McKM.Resources.Strings.ObjPropLenInBOM + ", " + McKM.Resources.Strings.Rf_MP, LengthLinearMeters);
                     res.SetCategory(McKM.Resources.Strings.BOM);
                     res.SetReadOnly(-1);
                     return res;
                  }
                  return null;
               case "isTotalLen":
                  // Unlike most pick lists here, these two options are set even during sync or
                  // template update.
                  res = new KmProp(this, -1, pname, McKM.Resources.Strings.Consider, mtdObj.TypeLength);
                  res.SetCategory(McKM.Resources.Strings.BOM);
                  res.SetReadOnly(-1);
                  res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
                  lv = new List<string>();
                  lv.Add(McKM.Resources.Strings.BySeparatePosition);
                  lv.Add(McKM.Resources.Strings.ByRunningMeters);
                  res.SetValues(lv);
                  return res;
               case "cutLen":
                  res = new KmProp(this, -1, pname, McKM.Resources.Strings.LengthOfCutting, m_isCutLength);
                  res.SetCategory(McKM.Resources.Strings.BOM);
                  res.SetReadOnly(-1);
                  res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
                  // Browsable only when IsCutProfile() holds.
                  res.SetBrowsable(IsCutProfile() ? 1 : -1);
                  return res;
               case "Mass":
                  // Mass is computed on each call in linear-meter or per-piece mode following the
                  // meta-object, and returned under the name "prtmass" rather than "Mass".
                  double mass = CalculateMass(mtdObj.IsLinearMeters);
                  res = new KmProp(this, -1, "prtmass", McKM.Resources.Strings.UnitWeightKg, mass);
                  res.SetCategory(McKM.Resources.Strings.BOM);
                  return res;
               case "useSyncLength":
                  // Sync length is not offered when an extrusion path exists.
                  if (m_pathForExtrude_lcs != null)
                  {
                     return null;
                  }
                  res = new KmProp(this, -1, pname, McKM.Resources.Strings.SyncGeom, mtdObj.SyncLength);
                  res.SetCategory(McKM.Resources.Strings.Geometry);
                  res.SetReadOnly(-1);
                  return res;
            }
         }

         KmObject om = KmObj;

         if (om != null)
         {
            switch (pname)
            {
               case "BtmLevel":
                  // Level properties exist only for columns; for other instances res is still null
                  // and the method returns null.
                  if (this.IsColumn == true)
                  {
                     res = new KmProp(this, -1, pname, McKM.Resources.Strings.PM_BottomLevel, om.GetStartLevel());
                     res.SetReadOnly(-1);
                     res.SetCategory(McKM.Resources.Strings.Geometry);
                     res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
                  }
                  return res;
               case "TopLevel":
                  if (this.IsColumn == true)
                  {
                     res = new KmProp(this, -1, pname, McKM.Resources.Strings.PM_TopLevel, om.GetEndLevel());
                     // Top level is read-only (1) for primitive-created columns, while the bottom
                     // level is always editable (-1).
                     res.SetReadOnly(this.CreateByPrimitive == true ? 1 : -1);
                     res.SetCategory(McKM.Resources.Strings.Geometry);
                     res.SetExAttributes(ExAttributesProperties.RefreshListAfterChange);
                  }
                  return res;
               case "IncludeInCalc":
                  res = new KmProp(this, -1, pname, McKM.Resources.Strings.IncludeInSpecification, this.IncludeInSpecification);
                  res.SetReadOnly(-1);
                  res.SetCategory(McKM.Resources.Strings.BOM);
                  // The browsable flag is set only when a meta-object exists: -1 when its count is
                  // overridden, 1 otherwise.
                  if (mtdObj != null)
                  {
                     res.SetBrowsable(mtdObj.IsCountOverriden ? -1 : 1);
                  }
                  return res;
               case "Rotation":
                  if (!Is3d)
                  {
                     return null;
                  }

                  res = new KmProp(this, -1, pname, McKM.Resources.Strings.ObjAxisRotationProp, Util.RtoA(this.CorrRotAng));
                  res.SetCategory(McKM.Resources.Strings.View);
                  res.SetReadOnly(-1);
                  // break instead of return: res is now non-null, so the schematic block is
                  // skipped and res is returned at the end.
                  break;
            }
         }

         /* Для схематических проекций добавляем доп. параметры свойств.
          */
         if (res == null && SectionType != CCT.kUndef && PresentType == PresType.kSchematic && scheme_draw_type == KmObject.KmSchematicDrawType.kProfile && is2dPresentationPropsOn() && KmObject.GetSchematicParamSysNames(SectionType).Contains(pname))
         {
            // Reached only when nothing matched, the section is defined, the presentation is
            // schematic with profile draw type, a host view exists and pname is one of the
            // section's schematic parameter names; the display name is the localized form of
            // pname.
            string pname2 = KmObject.GetSchematicParamLocName(pname);
            if (SectionType == KmObject.KmCompositeSectionType.k1BentProfile)
            {
               string splitName;
               // Bent-profile parameter names carry a split name; the parameter is dropped when
               // the standard item has no StdPart_RO or its class name differs from that split
               // name, and the base name is localized afterwards.
               pname2 = KmObject.GetBentProfileSplitName(pname, out splitName);

               if (m_stdItem != null)
               {

                  var mpo = m_stdItem.StdPart_RO;
                  if (mpo == null || mpo.ClassName != splitName)
                     return null;
               }
               pname2 = KmObject.GetSchematicParamLocName(pname2);
            }

            // A parameter is shown only when its value is greater than 0 within KmUtil.dTol; zero
            // or negative values leave res null.
            double val2 = GetSchematicProfileParam(pname);
            if (val2.FGT(0, KmUtil.dTol))
            {
               res = new KmProp(this, -1, pname, pname2, val2);
               res.SetCategory(McKM.Resources.Strings.Geometry);
               res.SetReadOnly(-1);
            }
         }
         // Null here means no branch produced a property for this name in the current state.
         return res;
      }

      /// <summary>
      /// True when the instance has a host view; gates the presentation type, schematic offsets,
      /// contour lines, central axes, turn angle and schematic parameters above.
      /// </summary>
      private bool is2dPresentationPropsOn()
      {
         return HostViewInst != null;
      }
   }
}
