/*
 * Draws the view instance's frame graphics and keeps its projection settings and designations in
 * step with the objects it holds. OnDraw picks a bound from the instance resolved through
 * m__strID, from the contents, or from a fallback text label, may enlarge it, and then draws a 3D
 * box or axis lines, or a 2D rectangle or corners with a name label. Present-type and spec-type
 * settings flow both ways: SetKmObsSettings pushes them onto one cloned object, and
 * UpdateObjectProperties pulls an object's current values back into a settings copy that
 * OnViewInstObjectChanged saves. Designations come from a list of used values, and return to it,
 * stored as properties on the root project data node under keys built from the name type and name
 * format; sBuildNameBySettings turns them into the view's full name.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using System.Collections.Generic;
using Pelvira.CustomObjectBase;
using Pelvira.Projects;
using System.Text;
using System.Windows.Markup;
using Pelvira.DataServices;
using System.Linq;
using Constants = Pelvira.Constants;

namespace McKM
{
    public partial class KmViewInstance : McOverlappedBase, IMcDynamicProperties, IMcStreamSerializable, IAreaObject
    {
        /// <summary>
        /// Takes the min and max corners of the bound, flattens both to Z = 0 and draws the
        /// rectangle between them as one polyline tagged with the given marker. A bound with depth
        /// still gives a flat outline in the drawing plane.
        /// </summary>
        protected void Draw2dRectForBound(GeometryBuilder dc, BoundBlock bnd_dcs_arg, int iGSMarker)
        {
            var bnd_dcs = new BoundBlock(bnd_dcs_arg);
            var vert = bnd_dcs.GetMinMaxPoints();
            var lenX = vert[0].DistanceTo(vert[1]);
            vert = bnd_dcs.GetMinMaxPoints();
            // Both corners must share Z = 0, or CreateRectangle would get corners at different
            // heights when the bound has depth.
            vert[0] = vert[0].OrthoProject(Plane3d.XYPlane);
            vert[1] = vert[1].OrthoProject(Plane3d.XYPlane);

            var poly = Polyline3d.CreateRectangle(vert[0], vert[1]);
            dc.DrawPolyline(poly, iGSMarker);
        }

        /// <summary>
        /// Works only for 3D views. The view instance is resolved again from the stored id string
        /// m__strID rather than taken as this, and TryModify is called on each contained object
        /// instance, assembly occurrence and plate instance.
        /// </summary>
        public void TryModifyAll3dObjects()
        {
            if (!Is3d)
                return;

            // If the id does not resolve to a view instance, or that instance has no view data,
            // the method returns and nothing is touched.
            KmViewInstance viewInst = McObjectManager.GetObject(McObjectId.Parse(m__strID)) as KmViewInstance;
            if (viewInst == null || viewInst.KmV == null)
                return;

            // The results of the three type queries go into one list. Null entries are skipped in
            // the loop below.
            var containedKmInsts = viewInst.KmV.GetContainedKmInstances(typeof(KmObjectInstance));
            containedKmInsts.AddRange(viewInst.KmV.GetContainedKmInstances(typeof(KmAsmOccInst)));
            containedKmInsts.AddRange(viewInst.KmV.GetContainedKmInstances(typeof(KmPlateInstance)));

            foreach (var inst in containedKmInsts)
            {
                if (inst != null)
                    inst.TryModify();
            }
        }

        /// <summary>
        /// Returns at once when the type is unchanged, so no modification and no propagation
        /// happen. TryModify is called before the field is written.
        /// </summary>
        public void SetPresentType(KmObject.KmPresentType newType)
        {
            if (m_presType == newType)
                return;

            this.TryModify();
            m_presType = newType;

            // Must come after the field is stored, because ChangePresentTypeAllObjects reads
            // m_presType rather than taking the new value as an argument.
            ChangePresentTypeAllObjects();
        }

        /// <summary>
        /// Pushes m_presType to the contents of the view resolved through m__strID. Object
        /// instances get the value itself. Plate instances only get TryModify and Update. Each weld
        /// found among the design objects gets an exact or schematic 2D display.
        /// </summary>
        private void ChangePresentTypeAllObjects()
        {
            KmViewInstance viewInst = McObjectManager.GetObject(McObjectId.Parse(m__strID)) as KmViewInstance;
            if (viewInst == null)
                return;

            KmView kmView = viewInst.KmV;
            if (kmView == null)
                return;

            foreach (McEntity item in kmView.GetContainedKmInstances(typeof(KmObjectInstance)))
            {
                KmObjectInstance kmObjectInstance = (item as KmObjectInstance);
                if (kmObjectInstance != null)
                {
                    kmObjectInstance.PresentType = m_presType;
                    // Update is called on each entity right after its change. Nothing is batched.
                    kmObjectInstance.DbEntity.Update();
                }
            }

            foreach (McEntity item in kmView.GetContainedKmInstances(typeof(KmPlateInstance)))
            {
                item.TryModify();
                item.DbEntity.Update();
            }

            var weldInsts = GetKmWeldInstance();
            foreach (var welInst in weldInsts)
            {
                KmWeldInst.DisplayType2D displayType2D;
                // Only kExact maps to eExact; every other present type maps to eSchematic.
                displayType2D = (m_presType == KmObject.KmPresentType.kExact) ? KmWeldInst.DisplayType2D.eExact : KmWeldInst.DisplayType2D.eSchematic;
                welInst.WeldDisplayType2D = displayType2D;
                welInst.DbEntity.Update();
            }
        }

        /// <summary>
        /// Keeps only the design-object ids that identify weld instances and resolves each one. The
        /// list is empty when there are none.
        /// </summary>
        private List<KmWeldInst> GetKmWeldInstance()
        {
            List<KmWeldInst> kmWeldInsts = new List<KmWeldInst>();
            foreach (var objId in GetDesignObjects())
            {
                if (objId.IdentifiesObjectOfType<KmWeldInst>())
                {
                    var weld = objId.GetObjectOfType<KmWeldInst>();
                    kmWeldInsts.Add(weld);
                }
            }
            return kmWeldInsts;
        }

        /// <summary>
        /// Builds a closed triangle with its apex at ptCenter + vecTop·dHeight and its base centred
        /// on ptCenter along vecSide. Example: centre (0,0,0), vecTop = Y, vecSide = X, height 4,
        /// width 2 gives vertices (0,4,0), (-1,0,0), (1,0,0). The edge lengths equal dHeight and
        /// dWidth only when both vectors are unit length.
        /// </summary>
        private Polyline3d GetTriangleGeoms(Point3d ptCenter, Vector3d vecTop, Vector3d vecSide, double dHeight, double dWidth)
        {
            Polyline3d poly = new Polyline3d();

            Point3d ptTop = ptCenter + vecTop * dHeight;
            Point3d ptSide1 = ptCenter - vecSide * dWidth / 2;
            Point3d ptSide2 = ptCenter + vecSide * dWidth / 2;

            poly.Vertices.AddVertex(ptTop);
            poly.Vertices.AddVertex(ptSide1);
            poly.Vertices.AddVertex(ptSide2);

            poly.SetClosed(true);

            return poly;
        }

        /// <summary>
        /// Draws three lines from the bound's base point along the world axes: red X, green Y, blue
        /// Z. Each line's length is the matching component of the bound's direction vector, so
        /// Direction1 = (100,0,0) gives a red line from the base point to base + (100,0,0).
        /// Off-axis components of the directions are not used.
        /// </summary>
        private void Draw3dCordSystem(GeometryBuilder dc, BoundBlock bnd_dcs)
        {
            Matrix3d wcs;
            this.GetECS(out wcs);

            int prevWight = dc.LineWidth;
            dc.LineWidth = 50; //0.5mm

            Vector3d xAx = Vector3d.XAxis;
            Vector3d yAx = Vector3d.YAxis;
            Vector3d zAx = Vector3d.ZAxis;

            Point3d ptOr = bnd_dcs.BasePoint;
            Point3d end = Point3d.Origin;

            end = ptOr + xAx * bnd_dcs.Direction1.X;
            dc.Color = System.Drawing.Color.Red;
            dc.DrawLine(ptOr, end);

            end = ptOr + yAx * bnd_dcs.Direction2.Y;
            dc.Color = System.Drawing.Color.Green;
            dc.DrawLine(ptOr, end);

            end = ptOr + zAx * bnd_dcs.Direction3.Z;
            dc.Color = System.Drawing.Color.Blue;
            dc.DrawLine(ptOr, end);

            // Restores the saved width so later geometry in the same builder keeps its original
            // weight. The three colours set above are not restored.
            dc.LineWidth = prevWight;
        }

        /// <summary>
        /// Draws the twelve edges of the box. With the corner order from GetCorners, corners
        /// 0-1-7-2 form one face, 3-6-4-5 form the opposite face, and the pairs 0-3, 1-6, 7-4 and
        /// 2-5 join them. Any edge change must follow that index layout.
        /// </summary>
        private void Draw3dBound(GeometryBuilder dc, BoundBlock bnd_dcs)
        {
            Point3d[] corners = bnd_dcs.GetCorners();

            dc.DrawLine(new LineSeg3d(corners[0], corners[1]));
            dc.DrawLine(new LineSeg3d(corners[1], corners[7]));
            dc.DrawLine(new LineSeg3d(corners[7], corners[2]));
            dc.DrawLine(new LineSeg3d(corners[2], corners[0]));

            dc.DrawLine(new LineSeg3d(corners[3], corners[6]));
            dc.DrawLine(new LineSeg3d(corners[6], corners[4]));
            dc.DrawLine(new LineSeg3d(corners[4], corners[5]));
            dc.DrawLine(new LineSeg3d(corners[5], corners[3]));

            dc.DrawLine(new LineSeg3d(corners[0], corners[3]));
            dc.DrawLine(new LineSeg3d(corners[1], corners[6]));
            dc.DrawLine(new LineSeg3d(corners[7], corners[4]));
            dc.DrawLine(new LineSeg3d(corners[2], corners[5]));
        }

        public override void OnDraw(GeometryBuilder dc)
        {
            // Both contour lists and the builder are emptied first, so each redraw starts from
            // nothing even when it returns early.
            Contours.Clear();
            SelfContours.Clear();
            dc.Clear();

            // For a non-empty 3D view, nothing is drawn when the helper-graphics page setting is
            // true, which is its default. The box or axes below appear only when that setting is
            // off.
            if (Is3d && !IsEmpty() && RfUtil.GetPMBoolParamOrDefault((int)RfPropPage.PageView.helperGraphics, true))
                return;

            dc.Is3d = true;

            dc.Color = Constants.Colors.ByObject;
            dc.LineType = Constants.LineTypes.ByObject;
            dc.LineWidth = Constants.LineWeights.ByObject;

            // The inverse of m_Tfm maps the content bound and the fallback label position back
            // into this view's coordinates.
            var invertTfm = m_Tfm.Inverse();
            // The marker is incremented before each tagged primitive. A fallback label gets marker
            // 1 and the outline gets 2; otherwise the outline gets 1.
            int graphicsMarker = 0;

            // Projection views never get an enlarged bound, and further down they never get a
            // label.
            bool isNeedSwellBnd = !IsProjectionView;
            BoundBlock bnd_dcs = null;

            // Only an instance with a null ID borrows a bound. It uses the bound of the instance
            // resolved through m__strID, moved by that instance's inverse ECS, and turns off
            // enlarging. If the id does not resolve, its own entity bound is used.
            if (ID.IsNull)
            {
                KmViewInstance viewInst = McObjectManager.GetObject(McObjectId.Parse(m__strID)) as KmViewInstance;
                if (viewInst != null)
                {
                    Matrix3d ecs;
                    viewInst.GetECS(out ecs);
                    Matrix3d invEcs = ecs.Inverse();

                    bnd_dcs = viewInst.DbEntity.BoundingBox;
                    isNeedSwellBnd = false;

                    bnd_dcs = viewInst.DbEntity.BoundingBox;
                    bnd_dcs.TransformBy(invEcs);
                }
                else
                {
                    bnd_dcs = this.DbEntity.BoundingBox;
                }
            }

            bool bValidBound = (bnd_dcs != null && bnd_dcs.IsValid);
            // With no bound, or an invalid one, the bound is calculated from the view's contents.
            if (bnd_dcs == null || (bnd_dcs != null && bnd_dcs.IsValid == false))
            {
                bValidBound = _calcBoundOfContetns(out bnd_dcs);
                if (bValidBound)
                {
                    // In 2D, when look-into-title-block is on and corner segments are off, drawing
                    // stops once the contents have a valid bound.
                    if (!Is3d && RfUtil.GetPMBoolParamOrDefault((int)RfPropPage.PageView.lookIntoTitleBlock, false) && !ShowCornerSeg)
                        return;

                    // A schematic view moves its definition point to the bound's base and resets
                    // m_Tfm to identity, so the bound is used as it is. Other view types bring the
                    // bound through the inverse transform.
                    if (ViewType == KmView.KmViewType.k2dSchematic)
                    {
                        m_DefPt_dcs = bnd_dcs.BasePoint;
                        m_Tfm = Matrix3d.Identity;
                    }
                    else
                        bnd_dcs = bnd_dcs.TransformBy(invertTfm);
                }
                else
                {
                    // With no content bound, the view kind's name is drawn at the definition point
                    // with a height of 20 pixels at that point. The text's own box becomes the
                    // bound, so an empty view still gets an outline around its label.
                    var min_dcs = m_DefPt_dcs.TransformBy(invertTfm);
                    double pixelSize = KmUtil.getPixelSizeAtPoint(DbEntity.DocumentID, min_dcs);
                    double charHeight = 20 * pixelSize;

                    // Starts from the generic class name, which is replaced for the three known
                    // view types. Any other type keeps the generic name.
                    string viewCl = McKM.Resources.Strings.ViewClsLocalName;
                    if (ViewType == KmView.KmViewType.k2dSimpleProj)
                        viewCl = McKM.Resources.Strings.View2dSimple;
                    else if (ViewType == KmView.KmViewType.k2dSchematic)
                        viewCl = McKM.Resources.Strings.View2dSchematic;
                    else if (ViewType == KmView.KmViewType.k3d)
                        viewCl = McKM.Resources.Strings.View3d;

                    TextGeom txt_gm = new TextGeom(viewCl, min_dcs, Vector3d.XAxis, string.Empty, charHeight);

                    dc.DrawText(txt_gm, ++graphicsMarker);
                    bnd_dcs = txt_gm.BoundBlock;
                }
            }

            // Every branch above can still leave an invalid bound, for example an invalid text
            // box, and nothing more is drawn in that case.
            if (!bnd_dcs.IsValid)
                return;


            // The bound is enlarged by a percentage of its diagonal length, 10 by default.
            // Example: a diagonal of 200 with 10 % calls Swell(20). In 2D a bound that gained
            // depth then has its third direction reset and its base moved to Z = 0, so the outline
            // stays flat.
            if (isNeedSwellBnd)
            {
                double boundLen = bnd_dcs.GetMinimumPoint().DistanceTo(bnd_dcs.GetMaximumPoint());
                double dPmPerOffset = RfUtil.GetPMDoubleParamOrDefault((int)RfPropPage.PageView.addAdjToVisual, 10.0);
                bnd_dcs.Swell(boundLen * (dPmPerOffset / 100.0));
                if (!Is3d && !KmUtil.Equ(bnd_dcs.SizeByZ, 0.0))
                {
                    bnd_dcs.Direction3 = Vector3d.Identity;
                    bnd_dcs.BasePoint = new Point3d(bnd_dcs.BasePoint.X, bnd_dcs.BasePoint.Y, 0.0);
                }
            }

            // 3D views draw a box or axis lines, depending on m_graphType, and return without a
            // label.
            if (Is3d)
            {
                if (m_graphType == GraphicType.Parallelepiped)
                {
                    Draw3dBound(dc, bnd_dcs);
                }
                else
                {
                    Draw3dCordSystem(dc, bnd_dcs);
                }

                return;
            }

            // 2D views draw corner segments or a full rectangle with the next marker. A label is
            // added only outside projection views.
            if (ShowCornerSeg)
                Draw2dCornersForBound(dc, bnd_dcs, ++graphicsMarker);
            else
                Draw2dRectForBound(dc, bnd_dcs, ++graphicsMarker);

            if (!IsProjectionView)
            {
                dc.DrawText(GetViewLabel(bnd_dcs));
            }
        }

        /// <summary>
        /// The label height comes from a page setting, 2.5 by default, and zero or negative values
        /// fall back to 2.5. The label sits at the bound's top-left corner (min X, max Y), raised
        /// by 0.3 character heights, with both offset and height scaled by the entity scale.
        /// Example: height 2.5 at scale 10 gives a 7.5 raise and a 25 height.
        /// </summary>
        private TextGeom GetViewLabel(BoundBlock bnd_dcs)
        {
            double charHeight = RfUtil.GetPMDoubleParamOrDefault((int)RfPropPage.PageView.lableSize, 2.5);
            if (charHeight <= 0)
                charHeight = 2.5;

            var bounds = bnd_dcs.GetMinMaxPoints();
            var ptLabelPos = new Point3d(bounds[0].X, bounds[1].Y, 0);
            ptLabelPos += new Vector3d(0, charHeight * 0.3 * DbEntity.Scale, 0);

            StringBuilder name = new StringBuilder();

            KmGroup kmgr = HostKmGroup;
            // Without a host group, only an instance with a null ID gets a label: the text of the
            // first cached geometry element that has text. In every other case the label text is
            // empty.
            if (kmgr == null)
            {
                if (ID.IsNull)
                {
                    if (GeometryCache.Count > 0)
                    {
                        foreach (var eg in GeometryCache)
                        {
                            var tg = eg.Text;
                            if (tg != null)
                            {
                                name.Append(tg.Text);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // With a group, the label is a project-type prefix, an underscore, the group name,
                // a space and this view's name in parentheses. Example: a KM group "G1" and view
                // "V" give "КМ_G1 (V)". An unlisted type adds no prefix, so the underscore is
                // skipped as well, giving "G1 (V)".
                switch (HostKmGroup.ProjType)
                {
                    case KmProject.PrjType.AC:
                        name.Append("АС");
                        break;
                    case KmProject.PrjType.KM:
                        name.Append("КМ");
                        break;
                    case KmProject.PrjType.RF:
                        name.Append("КЖ");
                        break;
                    case KmProject.PrjType.KMD:
                        name.Append("КМД");
                        break;
                    default:
                        break;
                }
                if (name.Length > 0)
                    name.Append("_");
                name.Append(kmgr.Name);
                if (name.Length > 0)
                    name.Append(" ");
                name.Append("(" + Name + ")");
            }

            // An empty style string is used when the page setting is missing.
            var style = RfUtil.GetPMStringParamOrDefault((int)RfPropPage.PageView.lableStyle, "");
            var text = new TextGeom(name.ToString(), ptLabelPos, Vector3d.XAxis, HorizTextAlign.Left, VertTextAlign.Bottom);
            text.Height = charHeight * DbEntity.Scale;
            text.TextStyle = style;

            return text;
        }

        /// <summary>
        /// Walks from the host group's project node up to the top-most node, then asks the current
        /// project for its root data node. Returns null when there is no host group or no top node.
        /// </summary>
        public McPrjNode GetRootProjsDataNode()
        {
            McPrjNode findNode = GetTopMostAsmNode();
            if (findNode == null)
                return null;

            KmProject kmPrj = KmProject.GetCurrent();
            return kmPrj.GetRootProjsDataNode(findNode);
        }

        public McPrjNode GetTopMostAsmNode()
        {
            KmGroup hostGroup = HostKmGroup;
            if (hostGroup == null)
                return null;

            return KmUtil.GetTopMostPrjNode(hostGroup.PrjNode, null);
        }

        /// <summary>
        /// Builds the key prefix "{NameType}_{NameFormat}" from the enum names, or an empty string
        /// for null settings. GetFreeSymbolBySettings and RemovePostfix2UsedSet append "_NextDes"
        /// and "_UsedDes" to the same form, so the three methods must agree.
        /// </summary>
        public static string sGetPropNameDesignationBySettings(ProjectionSettings projSettings)
        {
            if (projSettings == null)
                return string.Empty;

            string nameType = projSettings.NameType.ToString();
            string nameFormat = projSettings.NameFormat.ToString();

            return string.Format("{0}_{1}", nameType, nameFormat);
        }

        /// <summary>
        /// Hands out a designation. It reads the stored next value and the used list from the root
        /// node. If the next value is empty or already used, a free symbol is found instead, as a
        /// letter when the format is eLetter. The chosen value is added to the used list, and the
        /// following candidate is computed with the letter flag off. Returns "" when there is no
        /// root node.
        /// </summary>
        public string GetFreeSymbolBySettings(ProjectionSettings projSettings, bool bSaveData = true)
        {
            McPrjNode rootNode = GetRootProjsDataNode();
            if (rootNode == null)
                return "";

            var strNameType = projSettings.NameType.ToString();
            var strNameFormat = projSettings.NameFormat.ToString();

            var nextDesPropName = string.Format("{0}_{1}_{2}", strNameType, strNameFormat, "NextDes");
            var usedDesPropName = string.Format("{0}_{1}_{2}", strNameType, strNameFormat, "UsedDes");

            string nextDes = (string)rootNode.ObjectProperties.GetValueEx(nextDesPropName, "");

            bool isDesByLetter = projSettings.NameFormat == ProjectionSettings.eNameFormat.eLetter;

            List<string> desSet =
                (List<string>)rootNode.ObjectProperties.GetValueEx(usedDesPropName, new List<string>());

            if (desSet.Contains(nextDes) || nextDes == "")
            {
                nextDes = KmUtil.FindFreeSymbol(desSet, isDesByLetter);
            }

            desSet.Add(nextDes);

            var newDesToSave = KmUtil.FindFreeSymbol(desSet, false);

            // With bSaveData on, both properties are written and the view records the designation
            // under the settings' key prefix. With it off, nothing is written to the node or the
            // view.
            if (bSaveData)
            {
                rootNode.ObjectProperties[nextDesPropName] = newDesToSave;
                rootNode.ObjectProperties[usedDesPropName] = desSet;
                KmV?.SetProjViewPostfix(sGetPropNameDesignationBySettings(projSettings), nextDes);
            }

            return nextDes;
        }

        /// <summary>
        /// Returns a designation to the pool. Returns false for empty arguments, a missing root
        /// node, or a value not in the used list. Otherwise the value is removed, and the stored
        /// next value is recomputed as letter or number according to the removed value's first
        /// character.
        /// </summary>
        private bool RemovePostfix2UsedSet(string strPropName, string strDesForDel)
        {
            if (string.IsNullOrEmpty(strPropName) || string.IsNullOrEmpty(strDesForDel))
                return false;

            McPrjNode rootNode = GetRootProjsDataNode();
            if (rootNode == null)
                return false;

            var usedDesPropName = string.Format("{0}_{1}", strPropName, "UsedDes");
            var nextDesPropName = string.Format("{0}_{1}", strPropName, "NextDes");

            List<string> desSet =
                (List<string>)rootNode.ObjectProperties.GetValueEx(usedDesPropName, new List<string>());

            if (!desSet.Remove(strDesForDel))
                return false;

            bool isDesByLetter = char.IsLetter(strDesForDel[0]);
            string newDesToSave = KmUtil.FindFreeSymbol(desSet, isDesByLetter);

            rootNode.ObjectProperties[usedDesPropName] = desSet;
            rootNode.ObjectProperties[nextDesPropName] = newDesToSave;

            return true;
        }

        /// <summary>
        /// Starts from a copy of the stored spec-type settings, or an empty dictionary, and adds a
        /// default entry for each base and object type pair found among the cloned objects of the
        /// view cube. Existing entries are kept. Ids that do not resolve to generic instances, and
        /// types with empty ids, are skipped.
        /// </summary>
        private void UpdateSpecTypeSettings(out Dictionary<SpecTypeID, SpecTypeSettings> specTypeSettingsDict)
        {
            if (m_projSettings != null)
            {
                specTypeSettingsDict = m_projSettings.GetSpecTypeSettingsCopy();
            }
            else
            {
                specTypeSettingsDict = new Dictionary<SpecTypeID, SpecTypeSettings>();
            }

            foreach (KeyValuePair<McObjectId, McObjectId> pair in m_idObjInViewCubeForCloneObj)
            {
                McObjectId clonedObjId = pair.Value;
                IKmGenericObjInst kmObjInst = clonedObjId.GetObjectOfType<McEntity>() as IKmGenericObjInst;
                if (kmObjInst != null)
                {
                    string strBaseTypeID = kmObjInst.KmO.MetaObj.BaseTypeID;
                    string strObjectTypeID = kmObjInst.KmO.MetaObj.ObjectTypeID;
                    if (!string.IsNullOrEmpty(strBaseTypeID) && !string.IsNullOrEmpty(strObjectTypeID))
                    {
                        SpecTypeID specTypeID = new SpecTypeID(strBaseTypeID, strObjectTypeID);
                        if (!specTypeSettingsDict.ContainsKey(specTypeID))
                        {
                            specTypeSettingsDict[specTypeID] = new SpecTypeSettings(specTypeID);
                        }
                    }
                }
            }
        }

        public ProjectionSettings GetProjSettings()
        {
            // A new ProjectionSettings is built from m_projSettings and then overwritten with this
            // instance's own fields, so the result reflects the instance's current state. Changes
            // to it take effect only through SetProjSettings.
            ProjectionSettings projSettings = new ProjectionSettings(m_projSettings);
            projSettings.AutoUpdate = this.AutoUpdateProj;

            projSettings.PresentType = this.m_presType;
            projSettings.ShowAxisGrid = this.m_bShowAxisGrids;
            projSettings.ShowHeaderText = this.m_bShowTextNote;
            projSettings.ShowHiddenLines = this.ShowHiddenLines;
            projSettings.ShowScaleInHeaderText = this.m_bShowScale;
            projSettings.ShowWelds = this.m_bShowWeldedSeam;
            projSettings.TextHeight = this.m_sizeText;
            projSettings.TextStyle = this.m_strTextStyle;
            projSettings.ViewDirection = ViewDir;

            Dictionary<SpecTypeID, SpecTypeSettings> specTypeSettingsDict;
            UpdateSpecTypeSettings(out specTypeSettingsDict);
            projSettings.SetSpecTypeSettings(specTypeSettingsDict);

            return projSettings;
        }

        /// <summary>
        /// Called when an object in the view changes. Settings are saved back only when at least
        /// one of the object's values differs from them.
        /// </summary>
        public void OnViewInstObjectChanged(McObjectId objId)
        {
            ProjectionSettings projectionSettings;
            if (UpdateObjectProperties(objId, out projectionSettings))
            {
                SetProjSettings(projectionSettings);
            }
        }

        /// <summary>
        /// Returns false for an unresolved object, a missing meta object, or a type that has no
        /// spec-type entry. Otherwise the kinds are tried in a fixed order, plate, then object
        /// instance, then bolted connection, and the first match decides. Each differing property
        /// is written to the settings as that object's own value. The isModSpecific outputs are not
        /// used.
        /// </summary>
        private bool UpdateObjectProperties(McObjectId objId, out ProjectionSettings projectionSettings)
        {
            projectionSettings = GetProjSettings();

            bool bObjPropChanged = false;

            IKmGenericObjInst kmObjInst = McObjectManager.GetObject(objId) as IKmGenericObjInst;
            if (kmObjInst == null)
            {
                return false;
            }

            IKmGenericMetaObj metaObj = null;

            if (kmObjInst.KmO != null)
            {
                metaObj = kmObjInst.KmO.MetaObj;
            }

            if (metaObj == null)
            {
                return false;
            }

            SpecTypeID specTypeID = new SpecTypeID(metaObj.BaseTypeID, metaObj.ObjectTypeID);
            SpecTypeSettings specTypeSettings;
            if (!projectionSettings.SpecTypeSettingsDict.TryGetValue(specTypeID, out specTypeSettings))
            {
                return false;
            }

            // Plates are tested before general object instances and compare only mark note type
            // and mark content type.
            KmPlateInstance plateInst = McObjectManager.GetObject(objId) as KmPlateInstance;
            if (plateInst != null)
            {
                bool isModSpecific;
                if (specTypeSettings.GetMarkNoteType(objId, out isModSpecific) != plateInst.MarkNoteType)
                {
                    specTypeSettings.SetMarkNoteType(objId, plateInst.MarkNoteType);
                    bObjPropChanged = true;
                }

                if (specTypeSettings.GetMarkContentType(objId, out isModSpecific) != plateInst.MarkContentType)
                {
                    specTypeSettings.SetMarkContentType(objId, plateInst.MarkContentType);
                    bObjPropChanged = true;
                }

                return bObjPropChanged;
            }

            // Object instances compare four values: mark note type, mark content type, present
            // type and section hatch.
            KmObjectInstance kmObjectInst = McObjectManager.GetObject(objId) as KmObjectInstance;
            if (kmObjectInst != null)
            {
                bool isModSpecific;
                if (specTypeSettings.GetMarkNoteType(objId, out isModSpecific) != kmObjectInst.MarkNoteType)
                {
                    specTypeSettings.SetMarkNoteType(objId, kmObjectInst.MarkNoteType);
                    bObjPropChanged = true;
                }

                if (specTypeSettings.GetMarkContentType(objId, out isModSpecific) != kmObjectInst.MarkContentType)
                {
                    specTypeSettings.SetMarkContentType(objId, kmObjectInst.MarkContentType);
                    bObjPropChanged = true;
                }

                if (specTypeSettings.GetPresentType(objId, out isModSpecific) != kmObjectInst.PresentType)
                {
                    specTypeSettings.SetPresentType(objId, kmObjectInst.PresentType);
                    bObjPropChanged = true;
                }

                if (specTypeSettings.GetShowSectionHatch(objId, out isModSpecific) != kmObjectInst.ShowHatch)
                {
                    specTypeSettings.SetShowSectionHatch(objId, kmObjectInst.ShowHatch);
                    bObjPropChanged = true;
                }

                return bObjPropChanged;
            }

            // Bolted connections compare hole display, mark note type and 2D view, plus mark flags
            // for each component. Component settings are keyed by the connection ID together with
            // the component's order.
            KmBoltedConnectionInstance boltedConnInst = McObjectManager.GetObject(objId) as KmBoltedConnectionInstance;
            if (boltedConnInst != null)
            {
                bool isModSpecific;
                if (specTypeSettings.GetShowHoles(objId, out isModSpecific) != boltedConnInst.EnableHoles)
                {
                    specTypeSettings.SetShowHoles(objId, boltedConnInst.EnableHoles);
                    bObjPropChanged = true;
                }

                if (specTypeSettings.GetBoltedConnMarkNoteType(objId, out isModSpecific) != boltedConnInst.TypeOfMarkNote)
                {
                    specTypeSettings.SetBoltedConnMarkNoteType(objId, boltedConnInst.TypeOfMarkNote);
                    bObjPropChanged = true;
                }

                KmBoltedConnectionInstance.BoltedConnectionData boltedConnData = boltedConnInst.BoltedConnection;
                foreach (var comp in boltedConnData.GetComponents())
                {
                    BoltedConnectionCompID compID = new BoltedConnectionCompID(boltedConnInst.ID, comp.GetOrder());
                    if (specTypeSettings.GetBoltedConnMarkContentType(compID, out isModSpecific) != comp.GetMarkFlags())
                    {
                        specTypeSettings.SetBoltedConnMarkContentType(compID, comp.GetMarkFlags());
                        bObjPropChanged = true;
                    }
                }

                if (specTypeSettings.GetBoltedConnPresentType(objId, out isModSpecific) != boltedConnInst.View2D)
                {
                    specTypeSettings.SetBoltedConnPresentType(objId, boltedConnInst.View2D);
                    bObjPropChanged = true;
                }
                return bObjPropChanged;
            }

            // Any other object kind leaves the settings unchanged and returns false.
            return bObjPropChanged;
        }

        /// <summary>
        /// Passes this instance's own view cube and itself to the static builder.
        /// </summary>
        public bool BuildNameBySettings(ProjectionSettings projSettings, out string strFullName, out string strNameBody, out string strNamePostfix)
        {
            return sBuildNameBySettings(ViewCube, this, projSettings, out strFullName, out strNameBody, out strNamePostfix);
        }

        /// <summary>
        /// All outputs start empty, and false is returned only for null settings. If the view's
        /// saved key prefix differs from the current one, the old designation goes back to the old
        /// prefix's used list and the view's postfix is set to "none". A designation is then needed
        /// only when the name type is not view cube and a format is chosen. A saved one is reused;
        /// otherwise a new one is allocated and saved, or, with no instance, the first free symbol
        /// is taken from an empty set and not stored.
        /// </summary>
        public static bool sBuildNameBySettings(Km3dViewCube viewCube, KmViewInstance viewInstance, ProjectionSettings projSettings, out string strFullName, out string strNameBody, out string strNamePostfix)
        {
            strFullName = string.Empty;
            strNameBody = string.Empty;
            strNamePostfix = string.Empty;

            if (projSettings == null)
                return false;

            KmView kmView = null;
            if (viewInstance != null)
            {
                kmView = viewInstance.KmV;
            }


            string strCurrentDes = sGetPropNameDesignationBySettings(projSettings);
            string strSavedDes = string.Empty;
            string strSavedDesFullName = string.Empty;
            if (kmView != null)
            {
                strSavedDesFullName = kmView.GetProjViewPostfix(strCurrentDes, out strSavedDes);
            }

            if (kmView != null && !string.IsNullOrEmpty(strSavedDes))
            {
                if (strSavedDes != strCurrentDes)
                {
                    string strOldDes = kmView.ProjViewPostfix;
                    viewInstance.RemovePostfix2UsedSet(strSavedDes, strOldDes);

                    //Убераем Суффикс viewCube'a
                    kmView.SetProjViewPostfix(strCurrentDes, "none");
                }
            }

            string strDes = string.Empty;
            if (
                projSettings.NameType != ProjectionSettings.eNameType.eViewCube
                && projSettings.NameFormat != ProjectionSettings.eNameFormat.eNoFormat
                )
            {
                if (string.IsNullOrEmpty(strSavedDesFullName))
                {
                    if (viewInstance != null)
                    {
                        strDes = viewInstance.GetFreeSymbolBySettings(projSettings);
                    }
                    else
                    {
                        bool isDesByLetter = (projSettings.NameFormat == ProjectionSettings.eNameFormat.eLetter);

                        List<string> desSet = new List<string>();
                        strDes = KmUtil.FindFreeSymbol(desSet, isDesByLetter);
                    }

                }
                else
                {
                    strDes = strSavedDesFullName;
                }
            }

            // Auto naming uppercases the designation and uses it on both sides of a hyphen, so "a"
            // gives "A-A". The user name is returned as the body but is not part of the full name.
            if (projSettings.NameType == ProjectionSettings.eNameType.eAuto)
            {
                strNamePostfix = strDes.ToUpper();
                strNameBody = projSettings.UserName;
                strFullName = string.Format("{0}-{1}", strNamePostfix, strNamePostfix);
            }
            else if (projSettings.NameType == ProjectionSettings.eNameType.eViewCube)
            {
                // View-cube naming prefers the cube passed in, then the instance's cube. Body and
                // postfix stay empty, and so does the full name when neither cube exists.
                Km3dViewCube vieCube = viewCube;
                if (viewCube == null && viewInstance != null)
                {
                    vieCube = viewInstance.ViewCube;
                }

                if (vieCube != null)
                {
                    strFullName = vieCube.ViewCubeName;
                }
            }
            else if (projSettings.NameType == ProjectionSettings.eNameType.eUserName)
            {
                // User naming joins the user name and the uppercased designation with a space, so
                // "Section" and "1" give "Section 1". Without a format, the full name is the user
                // name alone.
                strNamePostfix = strDes.ToUpper();
                strNameBody = projSettings.UserName;
                if (projSettings.NameFormat == ProjectionSettings.eNameFormat.eNoFormat)
                {
                    strFullName = strNameBody;
                }
                else
                {
                    strFullName = string.Format("{0} {1}", strNameBody, strNamePostfix);
                }
            }

            return true;
        }

        /// <summary>
        /// Applies one spec type's settings to one cloned object. Each property's main value is
        /// replaced by a per-object value when the main entry is marked object-specific. Inclusion
        /// is looked up by the source 3D object id, and the other properties by the cloned id. Each
        /// later step runs only if the spec type requires that property.
        /// </summary>
        public void SetKmObsSettings(IKmGenericObjInst kmObj, SpecTypeSettings settings)
        {
            if (kmObj == null || settings == null)
                return;

            McObjectId clonedObjId = kmObj.GetDbEntity().ID;

            bool isModSpecificMain, isModSpecific, isIncluded;
            settings.GetIsIncluded(out isIncluded, out isModSpecific);

            McObjectId src3dObjId = GetSrc3dObjIDByClonedObj(clonedObjId);
            if (isModSpecific)
            {
                isIncluded = settings.GetIsIncluded(src3dObjId);
            }

            McDbEntity clonedEnt = clonedObjId.GetObjectOfType<McDbEntity>();

            // An excluded object gets visibility 0 and an included one gets 1. The steps below
            // read this value to treat hidden objects differently.
            double visibility = isIncluded ? 1.0 : 0.0;
            clonedEnt.Visibility = visibility;
            clonedEnt.Update();

            // MarkContent, MarkNote, PresentType.

            if (visibility > 0)
            {
                // Present type is set only for visible objects. Generic types go through the main
                // and per-object lookup. Bolted connections take the per-object 2D view directly.
                if (SpecTypeSettings.ArePresentTypeRequired(settings.ID))
                {
                    KmObject.KmPresentType presentType;
                    settings.GetPresentType(out presentType, out isModSpecificMain);
                    if (isModSpecificMain)
                    {
                        presentType = settings.GetPresentType(clonedObjId, out isModSpecific);
                    }

                    if (kmObj is KmObjectInstance)
                    {
                        (kmObj as KmObjectInstance).PresentType = presentType;
                    }
                }
                else if (SpecTypeSettings.AreBoltedConnectionPresentTypeRequired(settings.ID))
                {
                    KmBoltedConnectionInstance boltedConnInst = kmObj as KmBoltedConnectionInstance;
                    if (boltedConnInst != null)
                    {
                        bool isModSpecific2;
                        KmBoltedConnectionInstance.ViewType2D presentType = settings.GetBoltedConnPresentType(clonedObjId, out isModSpecific2);
                        boltedConnInst.View2D = presentType;
                    }
                }
            }

            // Hidden objects get kNone. The mark note is rebuilt only when the type actually
            // changes, so unchanged objects are not rebuilt.
            if (SpecTypeSettings.AreMarkNoteTypeRequired(settings.ID))
            {
                KmObject.KmMarkNoteType markNoteType;
                settings.GetMarkNoteType(out markNoteType, out isModSpecificMain);
                if (visibility < 1.0)
                    markNoteType = KmObject.KmMarkNoteType.kNone;
                else if (isModSpecificMain)
                {
                    markNoteType = settings.GetMarkNoteType(clonedObjId, out isModSpecific);
                }

                if (kmObj is KmObjectInstance)
                {
                    KmObjectInstance kmObjInst = kmObj as KmObjectInstance;
                    if (kmObjInst.MarkNoteType != markNoteType)
                    {
                        kmObjInst.MarkNoteType = markNoteType;
                        kmObjInst.RebuildMarkNote();
                    }
                }
                else if (kmObj is KmPlateInstance)
                {
                    KmPlateInstance plateInst = kmObj as KmPlateInstance;
                    if (plateInst.MarkNoteType != markNoteType)
                    {
                        plateInst.MarkNoteType = markNoteType;
                        plateInst.RebuildMarkNote();
                    }
                }
            }
            else if (SpecTypeSettings.AreBoltedConnectionMarkNoteTypeRequired(settings.ID))
            {
                // Bolted connections read their mark note type per object directly, without
                // checking a main value.
                KmBoltedConnectionInstance boltedConnInst = kmObj as KmBoltedConnectionInstance;
                if (boltedConnInst != null)
                {
                    bool isModSpecific2;
                    KmBoltedConnectionInstance.MarkNoteType markNoteType =
                        settings.GetBoltedConnMarkNoteType(clonedObjId, out isModSpecific2);
                    boltedConnInst.SetMarkNoteType(markNoteType);
                }
            }

            // Hidden objects first get kUndef, but a main value marked object-specific is replaced
            // by the per-object value afterwards, hidden or not.
            if (SpecTypeSettings.AreMarkContentTypeRequired(settings.ID))
            {
                KmObject.KmMarkContentType markContentType;
                settings.GetMarkContentType(out markContentType, out isModSpecificMain);
                if (visibility < 1.0)
                    markContentType = KmObject.KmMarkContentType.kUndef;

                if (isModSpecificMain)
                {
                    markContentType = settings.GetMarkContentType(clonedObjId, out isModSpecific);
                }

                if (kmObj is KmObjectInstance)
                {
                    (kmObj as KmObjectInstance).MarkContentType = markContentType;
                }
                else if (kmObj is KmPlateInstance)
                {
                    (kmObj as KmPlateInstance).MarkContentType = markContentType;
                }
            }
            else if (SpecTypeSettings.AreBoltedConnectionMarkContentTypeRequired(settings.ID))
            {
                // Component flags use the same connection-ID-and-order key that
                // UpdateObjectProperties writes.
                KmBoltedConnectionInstance boltedConnInst = kmObj as KmBoltedConnectionInstance;
                if (boltedConnInst != null)
                {
                    bool isModSpecific2;
                    KmBoltedConnectionInstance.BoltedConnectionData boltedConnData = boltedConnInst.BoltedConnection;
                    foreach (var comp in boltedConnData.GetComponents())
                    {
                        BoltedConnectionCompID compID = new BoltedConnectionCompID(boltedConnInst.ID,
                            comp.GetOrder());
                        KmBoltedConnectionInstance.MarkNoteFlags markContentType =
                            settings.GetBoltedConnMarkContentType(compID, out isModSpecific2);
                        boltedConnInst.SetMarkFlags(comp, markContentType);
                    }
                }
            }

            // Object instances get the hatch flag only when it differs. Plates map it to a Hatch
            // or None filling type, which is set every time.
            if (SpecTypeSettings.AreSectionHatchRequired(settings.ID))
            {
                bool bShowHatch;
                settings.GetShowSectionHatch(out bShowHatch, out isModSpecificMain);
                if (isModSpecificMain)
                {
                    bShowHatch = settings.GetShowSectionHatch(clonedObjId, out isModSpecific);
                }

                if (kmObj is KmObjectInstance)
                {
                    KmObjectInstance kmObjInst = kmObj as KmObjectInstance;
                    if (kmObjInst.ShowHatch != bShowHatch)
                    {
                        kmObjInst.ShowHatch = bShowHatch;
                    }
                }
                else if (kmObj is KmPlateInstance)
                {
                    KmPlateInstance plateInst = kmObj as KmPlateInstance;
                    KmPlateInstance.FillingType newType = bShowHatch ? KmPlateInstance.FillingType.Hatch : KmPlateInstance.FillingType.None;
                    plateInst.SetFillingType(newType);
                }
            }
        }
    }
}
