/*
 * Reads typed values, with fallbacks, from object property collections, RegStorage, XML project
 * settings and data tables opened through a Connection. Many of these readers return a
 * caller-supplied default instead of a missing or unconvertible value. The code also maps older
 * rod and distribution enum values onto the newer bar and distribution types, and moves objects
 * between views. It adds small geometry, nearest-value and clamp helpers. RfExtensions holds
 * extension methods and RfDbReader holds plain static table readers; neither keeps state between
 * calls. The two ChangeViewForObject overloads differ in how the target view is chosen: one takes
 * it from the caller, the other lets the user pick it with the mouse.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Projects;
using Pelvira.ReinforcementsObsolete;
using Pelvira.Runtime;
using Pelvira.Symbols;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using Renlelia.Settings;
using System.Text.RegularExpressions;
using System.Linq;
using System.Security.Policy;
using System.Xml.Linq;
using Pelvira.Text;
using System.Windows.Media.Media3D;

namespace McKM
{
    /// <summary>
    /// Extension methods grouped by the store or type they extend; none of them keeps state, so
    /// they can be called in any order.
    /// </summary>
    public static class RfExtensions
    {
        /// <summary>
        /// Reads the numeric "rfSpecIns" public property. An undefined value means false, and any
        /// number that Util.FGT reports above 0.0 means true, so 1.0 reads true and 0.0 or -1.0
        /// read false.
        /// </summary>
        public static bool RfGetUseInSpecification(this McParametricObject obj)
        {
            if (obj == null)
                return false;
            bool result = false;
            ExValue val = obj.Public.GetOrDefault("rfSpecIns");
            if (!val.IsUndefined)
                result = Util.FGT(val.AsNumber, 0.0);
            return result;
        }

        /// <summary>
        /// Writes 1.0 or 0.0 into "rfSpecIns", the values RfGetUseInSpecification reads back as
        /// true and false. It only changes a property that already exists: an undefined value is
        /// not created and the method returns false, as it does for a null object.
        /// </summary>
        public static bool RfSetUseInSpecification(this McParametricObject obj, bool bValue)
        {
            if (obj == null)
                return false;
            ExValue val = obj.Public.GetOrDefault("rfSpecIns");
            if (!val.IsUndefined)
            {
                val.AsNumber = (bValue ? 1.0 : 0.0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces only the first occurrence of search, found with string.IndexOf(string), which
        /// compares using the current culture. Example: "a-b-c".ReplaceFirst("-", "+") gives
        /// "a+b-c". When search is absent the original string is returned. An empty search is found
        /// at position 0, so replace is put in front of the text.
        /// </summary>
        public static string ReplaceFirst(this string text, string search, string replace)
        {
            int pos = text.IndexOf(search);
            if (pos < 0)
                return text;
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }

        /// <summary>
        /// Two rods match only when calculation mode, rod type, standard name and class name are
        /// exactly equal and diameter and length are equal by Util.FEQ. The checks stop at the
        /// first difference. A null on either side returns false, so two nulls do not match each
        /// other.
        /// </summary>
        public static bool IsRodMatchByProperties(this McOrfBaseRod rod1, McOrfBaseRod rod2)
        {
            if (rod1 == null || rod2 == null)
                return false;
            if (rod1.CalculationMode != rod2.CalculationMode)
                return false;
            if (rod1.RodType != rod2.RodType)
                return false;
            if (rod1.StandardName != rod2.StandardName)
                return false;
            if (rod1.ClassName != rod2.ClassName)
                return false;
            if (!Util.FEQ(rod1.Diameter, rod2.Diameter))
                return false;
            if (!Util.FEQ(rod1.Length, rod2.Length))
                return false;
            return true;
        }

        /// <summary>
        /// Clears the SelfContours list in place; a null object or a null list is ignored.
        /// </summary>
        public static void ClearSelfContoursList(this McOverlappedBase obj)
        {
            if (obj == null)
                return;
            var list = obj.SelfContours;
            if (list == null)
                return;
            list.Clear();
        }
     

        /// <summary>
        /// Returns the stored value as T, or defVal when the name is undefined. A value already of
        /// type T is returned as is. Otherwise, when defVal is a string or a double, the value is
        /// first read through AsString or AsNumber. This is needed because the final (T) cast
        /// unboxes, and unboxing needs the exact boxed type: a boxed int never casts to double. Any
        /// failed cast, including a null value for a value type T, is logged by KmUtil.DbgErrMsg
        /// and defVal is returned. The type test looks at defVal, so a null string default skips
        /// the AsString step.
        /// </summary>
        public static T GetValueOrDefault<T>(this ExValueCollection collection, string sName, T defVal)
        {
            ExValue val = collection.GetOrDefault(sName);
            if (val.IsUndefined)
                return defVal;
            var obj = val.Value;
            if (obj is T t)
                return t;
            if (defVal is string)
                obj = val.AsString;
            if (defVal is double)
                obj = val.AsNumber;
            try
            {
                return (T)obj;
            }
            catch (Exception ex) { KmUtil.DbgErrMsg(ex.ToString()); }
            return defVal;
        }

        /// <summary>
        /// Tries the names in order and takes the first one whose value is defined, so earlier
        /// names win over later ones. An empty names array, or no defined value, gives defVal.
        /// Unlike GetValueOrDefault there is no AsString or AsNumber step: the raw value must
        /// already be boxed as T. Otherwise the failed cast is logged and defVal is returned.
        /// </summary>
        public static T GetNotEmptyValueOrDefault<T>(this ExValueCollection collection, string[] names, T defVal)
        {
            ExValue val = null;
            foreach (var propName in names)
            {
                val = collection.GetOrDefault(propName);
                if (!val.IsUndefined)
                    break;
            }
            if (val == null || val.IsUndefined)
                return defVal;
            try
            {
                return (T)val.Value;
            }
            catch (Exception ex) { KmUtil.DbgErrMsg(ex.ToString()); }
            return defVal;
        }

        /// <summary>
        /// Reads the note's destinationPropName text, empty when absent, and lets
        /// RichText.InsertReference add a reference that ties the source's propName to that
        /// property of the note.
        /// </summary>
        public static void SetStringPropertyForNote(this McObject source, McCdEntity note, string destinationPropName, string propName)
        {
            var prop = note.DbEntity.ObjectProperties.GetValueEx(destinationPropName, "");
            string text = prop.ToString();
            var richText = new RichText(text);
            richText.InsertReference(source, propName, destinationPropName, note);
        }

        /// <summary>
        /// Adds or removes the note's reference that targets "String2". Nothing happens for a null
        /// id, an id that does not resolve to an McCdEntity, or a note whose entity has no
        /// document.
        /// </summary>
        public static void UpdateMarkNoteSecondReference(this McObject source, McObjectId noteId, string propName, bool bAdd)
        {
            if (noteId.IsNull)
                return;
            var obj = noteId.GetObjectOfType<McCdEntity>();
            if (obj == null)
                return;
            if (obj.DbEntity.DocumentID.IsNull)
                return;

            // Only the first reference with target "String2" is recorded; its key is the index
            // that RemoveReference needs.
            bool bFind = false;
            uint propIndex = 0;
            var refs = obj.DbEntity.GetReferences();
            foreach (var pair in refs)
            {
                var refInfo = pair.Value;
                if (refInfo.TargetPropertyName == "String2")
                {
                    propIndex = pair.Key;
                    bFind = true;
                    break;
                }
            }

            // Adding is skipped when such a reference already exists, so repeated calls with bAdd
            // true never create duplicates; removing is skipped when none exists.
            if (bAdd)
            {
                if (!bFind)
                    source.SetStringPropertyForNote(obj, "String2", propName);
            }
            else
            {
                if (bFind)
                    obj.DbEntity.RemoveReference(propIndex);
            }
        }
        /// <summary>
        /// Maps Vertical to 0 and Horizontal to 1; any other direction gives -1, which lies outside
        /// both indexes.
        /// </summary>
        public static int ToDistrIdx(this RfGridDistribDirection dir)
        {
            switch (dir)
            {
                case RfGridDistribDirection.Vertical:
                    return 0;
                case RfGridDistribDirection.Horizontal:
                    return 1;
            }
            return -1;
        }


        /// <summary>
        /// Moves a rebar object into another view. A bar that has a parent distribution is moved
        /// through that distribution, so the bar never leaves its owner. When the target view is in
        /// another host group, the object is cloned into that group and the source is erased.
        /// Inside one group it is reassigned with ChangeView. Returns false when the copy fails
        /// (its clones erased) or an exception is caught.
        /// </summary>
        internal static bool ChangeViewForObject(this IRfGenericObjInst objOrigin, KmViewInstance destView, Dictionary<McObjectId, McObjectId> ids_src2dest)
        {
            // A null target view fails before anything is read from the object.
            if (destView == null)
                return false;
            // A bar inside a distribution is swapped for that distribution here. Every later step
            // (host group, host view, document entity, cloning) then works on the parent, not the
            // bar.
            if (objOrigin is RfBarInstance barInst)
            {
                var pInst = barInst.ParentObjectId.GetObjectOfType<RfDistributionInstance>();
                if (pInst != null)
                    objOrigin = pInst;
            }
            // Both host groups must exist, because comparing them below decides between cloning
            // into another group and a plain ChangeView.
            var hostGrp = objOrigin.HostGroup;
            if (hostGrp == null)
                return false;
            // hostView is read before the move, while the object still reports its old view; that
            // view is the one redrawn later.
            var hostView = objOrigin.HostViewInst;
            var destGrp = destView.HostKmGroup;
            if (destGrp == null)
                return false;
            try
            {
                // An entity that belongs to no document cannot be moved; this returns false before
                // any clone is made.
                var dbEnt = objOrigin.GetDbEntity();
                if (dbEnt.DocumentID.IsNull)
                    return false;
                // The cloned entities are first added to the source document, and only then handed
                // to the copy routine. The source objects are erased only when that copy reports
                // success; a failed copy leaves the original in place and erases the clones.
                if (destGrp != hostGrp)
                {
                    // need to clone object and insert it in other host group
                    var ids = new List<McObjectId>() { dbEnt.ID };
                    // The map's keys are the source ids and its values the clone ids. The loop
                    // below turns each clone id into an entity, adds it to the source document and
                    // keys it by the source id.
                    var idmap = McObjectManager.CloneGroupEx(ids, true);
                    Dictionary<McObjectId, McDbEntity> ent_idmap = new Dictionary<McObjectId, McDbEntity>();
                    foreach (var pair in idmap)
                    {
                        var cloneEnt = pair.Value.GetObjectOfType<McDbEntity>();
                        dbEnt.Document.AddObject(cloneEnt);
                        ent_idmap.Add(pair.Key, cloneEnt);
                    }
                    // The indexer throws if the clone map has no entry for the main entity. That
                    // exception is caught by the outer catch, and the method returns false.
                    var cloneEntMain = ent_idmap[dbEnt.ID];
                    if (cloneEntMain == null)
                        return false;
                    // The main clone's entity must implement IRfGenericObjInst, since that is the
                    // form the copy routine takes.
                    var clnObj = cloneEntMain.Entity as IRfGenericObjInst;
                    if (clnObj == null)
                        return false;

                    // The transform starts as identity and, like bNeedRedraw, is passed by
                    // reference so the copy routine can change it.
                    var xformMat = Matrix3d.Identity;
                    bool bNeedRedraw = false;
                    // When the caller passes no map, a fresh one is made for the copy routine; the
                    // source-to-destination ids it records are then not visible to the caller.
                    if (ids_src2dest == null)
                        ids_src2dest = new Dictionary<McObjectId, McObjectId>();
                    if (hostView._copyToAnotherGrp_copyRfGenericObjInst(destView, objOrigin, clnObj, ids_src2dest, false, ref xformMat, ref bNeedRedraw))
                    {
                        // erase the source objects
                        foreach (var pair in idmap)
                        {
                            // pair.Key is a source id, so this loop erases the original entities,
                            // skipping ids that no longer resolve to an McDbEntity.
                            var cloneEnt = pair.Key.GetObjectOfType<McDbEntity>();
                            if (cloneEnt != null)
                                cloneEnt.Erase();
                        }
                    }
                    else
                    {
                        // On failure only the clones added above are erased, and the source stays
                        // untouched.
                        foreach (var cloneEnt in ent_idmap.Values)
                            cloneEnt.Erase();
                        return false;
                    }
                }
                else
                {
                    // in one host group view cloning is faster than dependency way
                    if (!objOrigin.ChangeView(destView))
                        return false;
                }
                // Redraws the view the object came from after either path has succeeded.
                hostView.Redraw(false);
            }
            catch { return false; }
            return true;
        }


        /// <summary>
        /// Lets the user pick the destination among the other views of the object's host group,
        /// then moves the object there with ChangeView. It fails without a host group or a current
        /// view. It shows the NotFoundView notification when the group has no other view.
        /// </summary>
        internal static bool ChangeViewForObject(this IRfGenericObjInst obj)
        {
            var hostGrp = obj.HostGroup;
            if (hostGrp == null)
                return false;
            var currentView = obj.HostViewInst;
            if (currentView == null)
                return false;

            KmViewInstance newView = null;
            List<KmViewInstance> groupViewIns = hostGrp.GetViewsInstances(true, false);
            // The current view is removed so that only other views are offered; an empty list here
            // means there is nowhere to move.
            groupViewIns.Remove(currentView);
            if (groupViewIns.Count < 1)
            {
                McContext.ShowNotification(Resources.Strings.NotFoundView);
                return false;
            }
            // The current view starts highlighted, and the handler below moves the highlight to
            // the view found under the cursor.
            currentView.DbEntity.Highlight(true);

            InputJig jig = new InputJig();
            var prj = currentView.HostKmGroup.Project;
            if (prj == null)
                return false;
            // On each mouse move the project resolves a view for the cursor point, with
            // groupViewIns passed in, and newView keeps the last one found. currentView is
            // reassigned here so it always names the highlighted view, which lets the next move
            // switch the highlight off it.
            jig.MouseMove += delegate (object s, InputEventArgs a)
            {
                newView = prj.GetOrCreateWorkingViewInstance(
                                null, a.Point, KmProject.GetCurrent().Is3dMode, true, groupViewIns, prj.CorrectProjType(KmProject.PrjType.RF));
                if (newView == null)
                    return;
                if (currentView != newView)
                {
                    newView.DbEntity.Highlight(true);
                    currentView.DbEntity.Highlight(false);
                    currentView = newView;
                }
            };
            // GetPoint runs the jig. Any result other than Normal aborts with false. The picked
            // point itself is not used, only the newView left by the last mouse move.
            var makeInput = jig.GetPoint(Resources.Strings.Rf_SelectViewType);
            if (makeInput.Result != InputResult.ResultCode.Normal)
                return false;

            if (!obj.ChangeView(newView))
                return false;
            return true;
        }

        /// <summary>
        /// Returns the first direct child element named "node" whose "Name" attribute equals sName,
        /// or null. The attribute is "Name" here but "name" in GetProjectProperty, and XML names
        /// are case-sensitive.
        /// </summary>
        public static XElement GetProjectNode(this XElement root, string sName)
        {
            foreach (var node in root.Elements("node"))
            {
                var attr = node.Attribute("Name");
                if (attr != null && attr.Value == sName)
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Returns the first direct child "prop" element whose "name" attribute matches, or null.
        /// All the typed getters below look up their property through it.
        /// </summary>
        public static XElement GetProjectProperty(this XElement root, string sName)
        {
            foreach (var node in root.Elements("prop"))
            {
                var attr = node.Attribute("name");
                if (attr != null && attr.Value == sName)
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Returns the element's Value, the concatenated text of all its descendants. sDefault is
        /// used only when the property is missing; a present but empty element gives an empty
        /// string.
        /// </summary>
        public static string GetProjectStringProperty(this XElement root, string sName, string sDefault)
        {
            var elt = GetProjectProperty(root, sName);
            if (elt != null)
                return elt.Value;
            return sDefault;
        }

        /// <summary>
        /// Collects the text of each "val" child in document order; a missing property gives an
        /// empty array, never null.
        /// </summary>
        public static string[] GetProjectStringArray(this XElement root, string sName)
        {
            var elt = GetProjectProperty(root, sName);
            if (elt == null)
                return new string[0];
            List<string> result = new List<string>();
            foreach (var item in elt.Elements("val"))
                result.Add(item.Value);
            return result.ToArray();
        }

        /// <summary>
        /// A missing property and text that Guid.TryParse rejects both give gDefault.
        /// </summary>
        public static Guid GetProjectGuidProperty(this XElement root, string sName, Guid gDefault)
        {
            var elt = GetProjectProperty(root, sName);
            if (elt == null)
                return gDefault;
            return Guid.TryParse(elt.Value, out Guid gValue) ? gValue : gDefault;
        }

        /// <summary>
        /// The explicit XElement-to-bool conversion accepts "true", "false", "1" and "0" in any
        /// letter case and throws FormatException for other text. Unlike in the int and Guid
        /// getters, that exception is not caught here, and bDefault covers only a missing property.
        /// </summary>
        public static bool GetProjectBoolProperty(this XElement root, string sName, bool bDefault)
        {
            var elt = GetProjectProperty(root, sName);
            if (elt != null)
                return (bool)elt;
            return bDefault;
        }

        /// <summary>
        /// A missing property, or text that Int32.TryParse rejects such as "12.5" or a number above
        /// int.MaxValue, gives iDefault.
        /// </summary>
        public static int GetProjectIntProperty(this XElement root, string sName, int iDefault)
        {
            var elt = GetProjectProperty(root, sName);
            if (elt == null)
                return iDefault;
            return Int32.TryParse(elt.Value, out int iValue) ? iValue : iDefault;
        }

        /// <summary>
        /// Adds each polyline to the contours in order; a null list or a null collection does
        /// nothing.
        /// </summary>
        public static void AddRange(this OverlayContoursList contours, ICollection<Polyline3d> coll)
        {
            if (contours == null || coll == null)
                return;
            foreach (var pline in coll)
                contours.Add(pline);
        }

        /// <summary>
        /// Reads a property as int, falling back to defValue, which is also passed to GetValueEx as
        /// its default. A string must parse as a whole integer, so "2.5" gives defValue. Other
        /// values go through Convert.ToInt32, which rounds half to even: a stored 2.5 gives 2 and
        /// 3.5 gives 4. Overflow or an unconvertible type is caught and gives defValue.
        /// </summary>
        public static int GetIntValue(this McProperties source, string name, int defValue)
        {
            if (source == null)
                return defValue;
            var obj = source.GetValueEx(name, defValue);
            if (obj is string value)
            {
                if (Int32.TryParse(value, out int iValue))
                    return iValue;
            }
            else
            {
                try
                {
                    return Convert.ToInt32(obj);
                }
                catch { }
                    
            }
            return defValue;
        }

        /// <summary>
        /// Follows the GetIntValue pattern for doubles. Double.TryParse uses the current culture,
        /// so the decimal separator of a string value depends on it, and unparseable text gives
        /// defValue.
        /// </summary>
        public static double GetDoubleValue(this McProperties source, string name, double defValue)
        {
            if (source == null)
                return defValue;
            var obj = source.GetValueEx(name, defValue);
            if (obj is string value)
            {
                if (Double.TryParse(value, out double dValue))
                   return dValue;
            }
            else
            {
                try
                {
                    return Convert.ToDouble(obj);
                }
                catch { }
            }
            return defValue;
        }

        /// <summary>The box of the geometries along the world's axes (KmUtil.GetOrthoBounds).</summary>
        public static BoundBlock GetOrthoBounds(this List<EntityGeometry> geometries, bool bAdjustDirection)
        {
            return KmUtil.GetOrthoBounds(geometries, bAdjustDirection);
        }

        /// <summary>
        /// Merges the orthogonal bound block of each polyline through BoundBlock.Merge, passing
        /// forceOrtogonalMerge on; a null sequence gives a new default BoundBlock.
        /// </summary>
        public static BoundBlock GetBoundBlock(this IEnumerable<Polyline3d> polylines, 
            bool forceOrtogonalMerge = false)
        {
            if (polylines == null)
                return new BoundBlock();
            List<BoundBlock> blocks = new List<BoundBlock>();
            foreach (var pline in polylines)
                blocks.Add(pline.OrthoBoundBlock());
            return BoundBlock.Merge(blocks.ToArray(), forceOrtogonalMerge);
        }

        public static Point3d GetVectorAsPoint(this Vector3d v)
        {
            return new Point3d(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Scales the alignment point's X by half the length and its Y by half the width, leaving Z
        /// as is. Example: an alignment point (1, -1, 0) with length 10 and width 4 gives the
        /// offset (5, -2, 0).
        /// </summary>
        public static Vector3d GetOffsetVector(this RfAlignmentMode aligment, double rLenght, double rWidth)
        {
            var aligPt = RfUtil.GetAligmentPoint(aligment);
            var vec = aligPt.GetAsVector();
            vec.X *= rLenght * 0.5;
            vec.Y *= rWidth * 0.5;
            return vec;
        }

        /// <summary>
        /// Returns the first element with the smallest key; a later element with an equal key does
        /// not replace it, because the test is strict. An empty sequence or a null keySelector
        /// gives default(T). So do keys that are all NaN or Double.MaxValue, since none of them
        /// compares below the start value.
        /// </summary>
        public static T GetMin<T>(this IEnumerable<T> coll, Func<T, double> keySelector)
        {
            T tMin = default(T);
            if (keySelector == null)
                return tMin;
            double minVal = Double.MaxValue;
            foreach (var tValue in coll)
            {
                double rVal = keySelector(tValue);
                if (rVal < minVal)
                {
                    tMin = tValue;
                    minVal = rVal;
                }
            }
            return tMin;
        }

        /// <summary>
        /// Mirrors GetMin: the first element with the largest key wins, starting from
        /// Double.MinValue, the most negative finite double; tMin holds the maximum here. All-NaN
        /// keys or an empty sequence give default(T).
        /// </summary>
        public static T GetMax<T>(this IEnumerable<T> coll, Func<T, double> keySelector)
        {
            T tMin = default(T);
            if (keySelector == null)
                return tMin;
            double maxVal = Double.MinValue;
            foreach (var tValue in coll)
            {
                double rVal = keySelector(tValue);
                if (rVal > maxVal)
                {
                    tMin = tValue;
                    maxVal = rVal;
                }
            }
            return tMin;
        }

        /// <summary>
        /// Returns the element whose key is closest to rValue, the first one on ties. The scan
        /// stops early at a key that Util.FEQ reports equal to rValue. An empty sequence gives
        /// default(T).
        /// </summary>
        public static T GetNearest<T>(this IEnumerable<T> coll, double rValue, Func<T, double> keySelector)
        {
            double minDiff = Double.MaxValue;
            T tMin = default(T);
            foreach (var tValue in coll)
            {
                double rDiff = Math.Abs(keySelector(tValue) - rValue);
                if (rDiff < minDiff)
                {
                    if (Util.FEQ(rDiff, 0.0))
                        return tValue;
                    minDiff = rDiff;
                    tMin = tValue;
                }
            }
            return tMin;
        }


        /// <summary>
        /// Returns defVal when the key is missing, is stored as null, or when Convert.ToInt32
        /// throws. Stored doubles are rounded half to even, so 2.5 gives 2.
        /// </summary>
        public static int GetIntOrDefault(this RegStorage rs, string key, int defVal)
        {
            if (!rs.TryGetValue(key, out object obj) || obj == null)
                return defVal;
            try
            {
                return Convert.ToInt32(obj);
            }
            catch { }
            return defVal;
        }

        public static double GetDoubleOrDefault(this RegStorage rs, string key, double defVal)
        {
            if (!rs.TryGetValue(key, out object obj) || obj == null)
                return defVal;
            try
            {
                return Convert.ToDouble(obj);
            }
            catch { }
            return defVal;
        }

        /// <summary>
        /// A missing key or a null value gives defVal; any other stored value is turned into text
        /// by Convert.ToString.
        /// </summary>
        public static string GetStringOrDefault(this RegStorage rs, string key, string defVal)
        {
            if (!rs.TryGetValue(key, out object obj) || obj == null)
                return defVal;
            try
            {
                return Convert.ToString(obj);
            }
            catch { }
            return defVal;
        }

        /// <summary>
        /// Convert.ToBoolean accepts the strings "True" and "False" in any letter case and treats
        /// any non-zero number as true. Other strings throw, and the method then returns defVal.
        /// </summary>
        public static bool GetBoolOrDefault(this RegStorage rs, string key, bool defVal)
        {
            if (!rs.TryGetValue(key, out object obj) || obj == null)
                return defVal;
            try
            {
                return Convert.ToBoolean(obj);
            }
            catch { }
            return defVal;
        }

        /// <summary>
        /// Reads through the indexer instead of TryGetValue. Any exception the indexer throws is
        /// swallowed and defObj is returned, the same as for a stored null.
        /// </summary>
        public static object GetValueOrDefault(this RegStorage rs, string key, object defObj)
        {
            object val = null;
            try
            {
                val = rs[key];
            }
            catch { }

            return val == null ? defObj : val;
        }

        /// <summary>
        /// Returns the value in the sequence closest to rValue, the first on ties, and stops at a
        /// value that Util.FEQ reports equal. A null or empty sequence returns rValue itself.
        /// Example: {10, 12, 16} with 13 gives 12.
        /// </summary>
        public static double GetNearestValue(this IEnumerable<double> valuesColl, double rValue)
        {
            if (valuesColl == null)
                return rValue;
            double result = rValue;
            double minDiff = Double.MaxValue;
            foreach(var val in valuesColl)
            {
                double rDiff = Math.Abs(val - rValue);
                if(rDiff < minDiff)
                {
                    if (Util.FEQ(rDiff, 0.0))
                        return val;
                    minDiff = rDiff;
                    result = val;
                }
            }
            return result;
        }

        /// <summary>
        /// Compares through Util.FLT and Util.FGT rather than &lt; and &gt;. The lower bound is
        /// tested first, so when rMin is above rMax, a value below rMin returns rMin. Example:
        /// 5.0.Clamp(0, 3) gives 3.
        /// </summary>
        public static double Clamp(this double rVal, double rMin, double rMax)
        {
            if (Util.FLT(rVal, rMin))
                return rMin;
            if (Util.FGT(rVal, rMax))
                return rMax;
            return rVal;
        }

        /// <summary>
        /// Exact integer comparison, lower bound first: 7.Clamp(0, 5) gives 5, and 1.Clamp(5, 3)
        /// gives 5.
        /// </summary>
        public static int Clamp(this int iVal, int iMin, int iMax)
        {
            if (iVal < iMin)
                return iMin;
            if (iVal > iMax)
                return iMax;
            return iVal;
        }

        /// <summary>
        /// Takes the project from the parent of the entity's project node; an entity without a
        /// node, or a node without a parent, gives null.
        /// </summary>
        public static McProject GetProject(this McDbEntity dbEnt)
        {
            if (dbEnt.ProjectNode == null || dbEnt.ProjectNode.Parent == null)
                return null;
            return dbEnt.ProjectNode.Parent.Project;
            
        }

        /// <summary>
        /// Returns false only when the entity has a project node that KmProject.ProjectFromNode
        /// cannot resolve. A null object, a null id or no project node at all return true.
        /// </summary>
        public static bool IsProjectOk(this McEntity obj)
        {
            if (obj == null || obj.ID.IsNull)
                return true;
            if (obj.DbEntity.ProjectNode != null)
            {
                var prjNode = KmProject.ProjectFromNode(obj.DbEntity.ProjectNode);
                if (prjNode == null)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// A missing element or attribute gives defVal; a present attribute returns its text even
        /// when that text is empty.
        /// </summary>
        public static string GetStringAttr(this XElement elt, string attrName, string defVal)
        {
            if (elt == null)
                return defVal;
            var attr = elt.Attribute(attrName);
            if (attr == null)
                return defVal;
            return attr.Value;
        }
        /// <summary>
        /// "a" is a fallback that int.TryParse rejects, so a missing attribute or element gives
        /// defVal the same way non-numeric text does.
        /// </summary>
        public static int GetIntAttr(this XElement elt, string attrName, int defVal)
        {
            if (!int.TryParse(elt.GetStringAttr(attrName, "a"), out int result))
                return defVal;
            return result;
        }

        /// <summary>
        /// Builds flags with bitwise OR from the parts that the old mark type names: diameter-class
        /// or position, count (Amount), length, and a step on the second line. Example:
        /// NotePositionAmountStep gives Position | Count | SecondLineStep. Any value not listed
        /// gives None.
        /// </summary>
        public static RfDistributionMarkFlags ToMarkFlags(this DistributionMarkTypes markTypes)
        {
            switch (markTypes)
            {
                case DistributionMarkTypes.None:
                    return RfDistributionMarkFlags.None;
                case DistributionMarkTypes.NoteDiameterClass:
                    return RfDistributionMarkFlags.DiameterClass;
                case DistributionMarkTypes.NoteDiameterClassAmount:
                    return RfDistributionMarkFlags.DiameterClass 
                        |  RfDistributionMarkFlags.Count;
                case DistributionMarkTypes.NoteDiameterClassAmountStep:
                    return RfDistributionMarkFlags.DiameterClass
                        | RfDistributionMarkFlags.Count 
                        | RfDistributionMarkFlags.SecondLineStep;
                case DistributionMarkTypes.NoteDiameterClassLength:
                    return RfDistributionMarkFlags.DiameterClass
                        | RfDistributionMarkFlags.Length;
                case DistributionMarkTypes.NoteDiameterClassLengthStep:
                    return RfDistributionMarkFlags.DiameterClass
                        | RfDistributionMarkFlags.Length
                        | RfDistributionMarkFlags.SecondLineStep;
                case DistributionMarkTypes.NoteDiameterClassStep:
                    return RfDistributionMarkFlags.DiameterClass
                        | RfDistributionMarkFlags.SecondLineStep;
                case DistributionMarkTypes.NotePosition:
                    return RfDistributionMarkFlags.Position;
                case DistributionMarkTypes.NotePositionAmount:
                    return RfDistributionMarkFlags.Position | RfDistributionMarkFlags.Count;
                case DistributionMarkTypes.NotePositionAmountStep:
                    return RfDistributionMarkFlags.Position 
                        | RfDistributionMarkFlags.Count 
                        | RfDistributionMarkFlags.SecondLineStep;
                case DistributionMarkTypes.NotePositionStep:
                    return RfDistributionMarkFlags.Position
                        | RfDistributionMarkFlags.SecondLineStep;
            }

            return RfDistributionMarkFlags.None;
        }

        /// <summary>
        /// Simple and any unlisted note type both give Common.
        /// </summary>
        public static RfDistributionMarkType ToMarkType(this DistributionNoteTypes noteTypes)
        {
            switch (noteTypes)
            {
                case DistributionNoteTypes.Simple:
                    return RfDistributionMarkType.Common;
                case DistributionNoteTypes.Chain:
                    return RfDistributionMarkType.Chain;
                case DistributionNoteTypes.Comb:
                    return RfDistributionMarkType.Comb;
            }

            return RfDistributionMarkType.Common;
        }

        /// <summary>
        /// Maps Full, Edges, Sketch and Editing one to one; any other value falls back to FullView.
        /// </summary>
        public static RfPresentationMode ToPresentationMode(this DistributionViews view)
        {
            switch (view)
            {
                case DistributionViews.Full:
                    return RfPresentationMode.FullView;
                case DistributionViews.Edges:
                    return RfPresentationMode.FiniteBars;
                case DistributionViews.Sketch:
                    return RfPresentationMode.Schematic;
                case DistributionViews.Editing:
                    return RfPresentationMode.SourceObject;
            }

            return RfPresentationMode.FullView;
        }

        /// <summary>
        /// Maps each listed angle, including the negative M variants, to the matching new angle;
        /// anything else gives None.
        /// </summary>
        public static RfBarInstance.StandardAnkerAngle ToNewAnkerAngle(this RodAnkers oldAngle)
        {
            switch (oldAngle)
            {
                case RodAnkers.A45:
                    return RfBarInstance.StandardAnkerAngle.r45;
                case RodAnkers.A90:
                    return RfBarInstance.StandardAnkerAngle.r90;
                case RodAnkers.A135:
                    return RfBarInstance.StandardAnkerAngle.r135;
                case RodAnkers.A180:
                    return RfBarInstance.StandardAnkerAngle.r180;
                case RodAnkers.AM45:
                    return RfBarInstance.StandardAnkerAngle.rM45;
                case RodAnkers.AM90:
                    return RfBarInstance.StandardAnkerAngle.rM90;
                case RodAnkers.AM135:
                    return RfBarInstance.StandardAnkerAngle.rM135;
                case RodAnkers.AM180:
                    return RfBarInstance.StandardAnkerAngle.rM180;
            }
            return RfBarInstance.StandardAnkerAngle.None;
        }

        /// <summary>
        /// The four listed values map by name; any other value gives None.
        /// </summary>
        public static RfBarMarkType ToNewMarkType(this RodMarkTypes oldType)
        {
            switch (oldType)
            {
                case RodMarkTypes.None:
                    return RfBarMarkType.None;
                case RodMarkTypes.NoteDiameterClass:
                    return RfBarMarkType.NoteDiameterClass;
                case RodMarkTypes.NoteDiameterClassLength:
                    return RfBarMarkType.NoteDiameterClassLength;
                case RodMarkTypes.NotePosition:
                    return RfBarMarkType.NotePosition;
            }
            return RfBarMarkType.None;
        }

        /// <summary>
        /// Unlisted values fall back to AxisContour, the type that OutlineWithoutAxis maps to, not
        /// to Line.
        /// </summary>
        public static RfBarInstance.ViewType ToNewViewType(this RodViews oldView)
        {
            switch (oldView)
            {
                case RodViews.Simple:
                    return RfBarInstance.ViewType.Line;
                case RodViews.OutlineWithoutAxis:
                    return RfBarInstance.ViewType.AxisContour;
                case RodViews.Outline:
                    return RfBarInstance.ViewType.SimpleContour;
                case RodViews.Sketch:
                    return RfBarInstance.ViewType.Sketch;
                case RodViews.Filled:
                    return RfBarInstance.ViewType.Fill;
            }
            return RfBarInstance.ViewType.AxisContour;
        }
    }

    /// <summary>
    /// Some sugar methods for reading arrays of values from table.
    /// </summary>
    public static class RfDbReader
    {
        /// <summary>
        /// Gets a collection of arrays from table 0 - short way of GetRowsFromTable.
        /// </summary>
        /// <param name="elementID">a valid element id with attached data</param>
        /// <param name="columnNames">please keep column names unique in same element</param>
        public static List<object[]> GetRowsFromTable(long elementID, string[] columnNames)
        {
            // Reads without the row-id column; the null and missing-column rules of the full
            // overload apply.
            return GetRowsFromTable(elementID, columnNames, false);
        }

        /// <summary>
        /// Gets a collection of arrays from table 0.
        /// </summary>
        /// <param name="elementID">a valid element id with attached data</param>
        /// <param name="columnNames">please keep column names unique in same element</param>
        /// <param name="bAddRowId">TRUE - get Row ID of all records as last column</param>
        public static List<object[]> GetRowsFromTable(long elementID, string[] columnNames, bool bAddRowId)
        {
            // Null or empty columnNames returns null rather than an empty list, as do a missing
            // element and a missing table 0.
            if (columnNames == null || columnNames.Length == 0)
                return null;
            // The connection is disposed when the method returns, so every cell is copied into the
            // result arrays inside this block.
            using (var conn = new Connection())
            {
                Element elem = conn.GetElement(elementID);
                if (elem == null)
                    return null;
                DBTable tbl = elem.GetDataTable(0);
                if (tbl == null)
                    return null;
                // All rows are loaded and the sorting is reset before rows are read by index.
                tbl.LoadAll();
                tbl.ResetSorting();
                List<int> columIdxList = new List<int>();
                foreach (var colName in columnNames)
                {
                    // Column names are resolved once. An unknown name gives a negative index, and
                    // that column is then null in every row instead of causing a failure.
                    columIdxList.Add(tbl.GetColIdxByName(colName));
                }
                List<object[]> result = new List<object[]>();
                int iAdditionalDataCount = 0;
                if (bAddRowId)
                    iAdditionalDataCount = 1;
                for (int rowIdx = 0; rowIdx < tbl.RowsCount; rowIdx++)
                {
                    // One array per row, in the order of columnNames. Example: columns {"A", "B"}
                    // with bAddRowId true give arrays of length 3 holding A, B, and the row id at
                    // index 2.
                    object[] objs = new object[columIdxList.Count + iAdditionalDataCount];
                    result.Add(objs);
                    for (int colArrayIdx = 0; colArrayIdx < columIdxList.Count; colArrayIdx++)
                    {
                        int colIdx = columIdxList[colArrayIdx];
                        objs[colArrayIdx] = colIdx < 0 ? null : tbl.GetCell(rowIdx, colIdx);
                    }
                    if(bAddRowId)
                    {
                        int iRowIdIdx = columIdxList.Count;
                        objs[iRowIdIdx] = tbl.GetRowID(rowIdx);
                    }

                }
                return result;
            }
        }

        /// <summary>
        /// Returns one cell per row; an unknown column gives an array of nulls of the same length,
        /// not an empty array.
        /// </summary>
        public static object[] ReadColumn(string columnName, DBTable table)
        {
            int colIdx = table.GetColIdxByName(columnName);
            object[] result = new object[table.RowsCount];
            if (colIdx < 0)
                return result;
            for (int iRow = 0; iRow < result.Length; iRow++)
            {
                result[iRow] = table.GetCell(iRow, colIdx);
            }
            return result;
        }

        /// <summary>
        /// null becomes "", and anything else becomes its ToString text.
        /// </summary>
        public static string ObjToString(object obj)
        {
            if (obj != null)
                return obj.ToString();
            return "";
        }

        /// <summary>
        /// Converts object to bool
        /// </summary>
        /// <param name="obj">value</param>
        public static bool ObjToBool(object obj)
        {
            // True only when ObjToDouble gives a value that Util.FGT reports above 0.0, so null
            // and 0.0 read false. Because minus signs are stripped, "-1" reads true.
            return Util.FGT(ObjToDouble(obj), 0.0);
        }

        public static double ObjToDouble(object obj)
        {
            if (obj == null)
                return 0.0;
            if (obj is double db)
                return db;
            return Util.ToDoubleEx(Regex.Replace(obj.ToString(), @"[^0-9.]", ""));
        }

        /// <summary>
        /// A boxed int is returned directly. Other types, a boxed long or double included, go
        /// through their text and Util.ToInt32Ex, with 0 as its second argument; null gives 0.
        /// </summary>
        public static int ObjToInt(object obj)
        {
            if (obj == null)
                return 0;
            if (obj is int iValue)
                return iValue;
            return Util.ToInt32Ex(obj.ToString(), 0);
        }

        /// <summary>
        /// Returns the first non-null argument, or null when all arguments are null, none are
        /// passed, or the array itself is null.
        /// </summary>
        public static object GetNotNullObject(params object[] objs)
        {
            if (objs == null)
                return null;
            foreach (var obj in objs)
                if (obj != null)
                    return obj;
            return null;
        }
    }
}
