/*
 * Holds one garniture line of a room dialog, which may stand for several selected objects at once.
 * Each entry of props holds stored garniture properties, and the entry of objects at the same
 * index is the object whose geometry it is measured against. Getters read a property from every
 * props entry and show the common value, or "*" when entries differ. They cache the result in a
 * private field until a setter or RecalculateAndNotify clears it. Setters write into every entry
 * and raise PropertyChanged for FormatedValue, and the calculate_by mode decides which fields are
 * editable and how CalculateValue derives the quantity.
 */
using Pelvira;
using Pelvira.Architecture;
using Pelvira.Architecture.Controls;
using Pelvira.DataServices;
using Pelvira.DatabaseServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Представляет собой информацию об интерьере. 
    /// </summary>
    /// <remarks>Создана для упрощения отображения состояния интерьера.</remarks>
    class GarnitureInfo: INotifyPropertyChanged, IDisposable
    {
               

        /// <summary>
        /// Paired with props by index: entry i of props is measured against objects[i], so code
        /// that walks props expects objects to have at least as many entries.
        /// </summary>
        public List<ObjectInfo> objects = new List<ObjectInfo>();
        
        /// <summary>
        /// Property sets edited together; each setter writes to all of them, and the getters fold
        /// them into one displayed value.
        /// </summary>
        public List<McXmlPropertySrc> props = new List<McXmlPropertySrc>();
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Values of the calculate_by property. Modifier and aperture take a typed value, and the
        /// three perimeter modes share the "perimeter" prefix that CalculateValue tests with
        /// StartsWith. Wall-area modes ("wall_area" or "wall_area:Group") and "square" are matched
        /// as literals elsewhere.
        /// </summary>
        public const string CalcBy_Aperture = "aperture";
        public const string CalcBy_Modifier = "modificator";
        public const string CalcBy_Perimeter = "perimeter";
        public const string CalcBy_PerimeterExceptDoorways = "perimeter_except_doorways";
        public const string CalcBy_PerimeterDoorwaysOnly = "perimeter_doorways_only";

        #region private variables

        /// <summary>
        /// Caches for the folded getters; null means stale and forces a fresh read of props on the
        /// next get.
        /// </summary>
        string m_Garniture;
        string m_ElementType;
        string m_Comment;
        string m_Thickness;        
        string m_CalculaetBy;
        /// <summary>
        /// Cached FormatedValue text, cleared by every setter that changes an input of
        /// CalculateValue.
        /// </summary>
        string m_Value;
        #endregion
        
        /// <summary>
        /// Disposes each owned object and property set and empties both lists, after which getters
        /// see no entries, so FormatedValue and CalculateBy fold to empty text.
        /// </summary>
        public void Dispose()
        {
            foreach (ObjectInfo obj in objects)
            {
                obj.Dispose();
            }
            objects.Clear();

            foreach (McXmlPropertySrc item in props)
            {
                item.Dispose();
            }
            props.Clear();
        }

        /// <summary>
        /// Raises PropertyChanged with the given property name and does nothing when no handler is
        /// attached.
        /// </summary>
        void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Drops only the cached value and element type so both are re-read from props, then
        /// notifies bound views; the other caches keep their current text.
        /// </summary>
        public void RecalculateAndNotify()
        {
            m_Value = null;
            m_ElementType = null;

            NotifyPropertyChanged("FormatedValue");
            NotifyPropertyChanged("ElementType");
        }
            
        /// <summary>
        /// True only when every needed field has text. Disabled fields return "-" and a mixed
        /// selection returns "*", and both count as filled; Garniture is skipped outright only in
        /// aperture mode.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (string.IsNullOrEmpty(this.ElementType))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(this.Garniture) && !IsGarnitureDisabled)
                {
                    return false;
                }
                if (string.IsNullOrEmpty(this.Thickness) || string.IsNullOrEmpty(this.Height))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(this.FormatedValue))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(this.CalculateBy))
                {
                    return false;
                }
                return true;
            }

        }

        /// <summary>
        /// Height is editable only in wall-area modes, the only ones where CalculateValue
        /// multiplies by height.
        /// </summary>
        public bool IsHeightDisabled
        {
            get
            {
                if (!IsWallArea ) 
                     return true;
                                
                return false;
            }
        }

        /// <summary>
        /// Exact match on the aperture mode, unlike the StartsWith test used in TypeCalculateBy;
        /// the Garniture getter then shows "-".
        /// </summary>
        public bool IsGarnitureDisabled
        {
            get
            {
                if (CalculateBy == CalcBy_Aperture)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsOpening
        {
            get
            {
                if (CalculateBy == CalcBy_Aperture)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Modifier and aperture modes use a typed value rather than an offset calculation, so
        /// thickness plays no part there.
        /// </summary>
        public bool IsThicknessDisabled
        {
            get
            {
                if (CalculateBy == CalcBy_Modifier ||  
                    CalculateBy == CalcBy_Aperture)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Only these modes take a typed value: the RealValue setter writes only to entries in
        /// them, and CalculateValue returns it unchanged.
        /// </summary>
        public bool IsValueEnabled
        {
            get
            {
                if (CalculateBy == CalcBy_Modifier ||
                    CalculateBy == CalcBy_Aperture)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Joins element type, garniture and calculate_by of the first entry with no separator,
        /// e.g. "wall", "paint", "square" give "wallpaintsquare"; empty when there are no entries.
        /// </summary>
        public string CompoundName
        {
            get
            {
                if (props.Count > 0)
                {
                    return ((string)props[0].ObjectProperties["element_type"]) + ((string)props[0].ObjectProperties["garniture"]) + ((string)props[0].ObjectProperties["calculate_by"]);
                }
                return string.Empty;
            }
        }

        public string ElementType
        {
            get
            {
                // Folds element_type over all entries: a missing key reads as empty, a value
                // Util.IsEmpty rejects is replaced by the next one, and the first real difference
                // yields "*".
                if (m_ElementType == null)
                {
                    string tmp = string.Empty;
                    string tmp2 = string.Empty;
                    foreach (McXmlPropertySrc ps in props)
                    {
                        tmp2 = (ps.ObjectProperties.GetValueEx("element_type", string.Empty)).ToString();
                        if (Util.IsEmpty(tmp))
                        {
                            tmp = tmp2;
                        }
                        else
                        {
                            if (tmp != tmp2)
                            {
                                tmp = "*";
                                break;
                            }
                        }
                    }
                    m_ElementType = tmp;
                }
                return m_ElementType;
            }
            // Writes the type to all entries, then derives the dependent fields; the order matters
            // because each step reads what the one before it set.
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                m_ElementType = null;

                // Remembers the type stored on the first entry that had one, to tell later whether
                // the type really changed.
                string oldValue = null;
                // сохраняем в модели
                foreach (McXmlPropertySrc ps in props)
                {
                    if (string.IsNullOrEmpty(oldValue))
                    {
                        oldValue = (string)ps.ObjectProperties["element_type"];
                    }
                    ps.ObjectProperties["element_type"] = value;
                }

                // ставим тип расчета на новый тип                                
                {
                    
                    // Aperture lines keep their mode; otherwise the mode registered for the new
                    // type replaces it, and the CalculateBy setter also clears the cached value
                    // and writes to every entry.
                    if (CalculateBy != GarnitureInfo.CalcBy_Aperture)
                    {
                        string method = ObjectInfo.CommonGarnitureSource.GetMethod(value);
                        if (!string.IsNullOrEmpty(method))
                        {
                            CalculateBy = method;
                            NotifyPropertyChanged("CalculateBy");
                        }
                    }

                    // The default garniture is looked up only on a real change, with
                    // TypeCalculateBy read after the mode update above, so a "wall_area:North"
                    // mode is passed as "wall_area". With no entries oldValue stays null, so any
                    // non-null type counts as a change.
                    if (oldValue != value)
                    {
                        // ставим отделку по умолчанию
                        string defGarn = ObjectInfo.CommonGarnitureSource.GetDefGarniture(value, this.TypeCalculateBy);
                        if (!Util.IsEmpty(defGarn))
                        {
                            Garniture = defGarn;
                            NotifyPropertyChanged("Garniture");
                        }
                    }
                    
                    // A wall-area line in a named group registers that group name on each object's
                    // wall groups; the main group is never added here.
                    if (IsWallArea)
                    {
                        if (!IsDefaultWallGroup)
                        {
                            foreach (ObjectInfo obj in objects)
                            {
                                obj.WallGroups.Add(this.GetWallGroupName(CalculateBy));
                            }
                        }
                    }
                }
            }
        }

        public string Garniture
        {
            get
            {
                // Aperture mode shows "-" without touching the cache.
                if (IsGarnitureDisabled)
                {
                    return "-";
                }
                if (m_Garniture == null)
                {
                    // Unlike the other getters, only the first entry is read, so a mixed selection
                    // shows that entry's garniture rather than "*".
                    if (props.Count >0)
                    {
                        m_Garniture = (string)props[0].ObjectProperties["garniture"];
                    }
                    else
                    {
                        m_Garniture = string.Empty;
                    }
                }
                return m_Garniture;
            }
            // Writes to every entry and invalidates the cache but raises no PropertyChanged, so
            // callers needing a refresh notify themselves, as the ElementType setter does.
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }

                foreach (McXmlPropertySrc ps in props)
                {
                    ps.ObjectProperties["garniture"] = value;
                }
                m_Garniture = null;
            }
        }

        public string Height
        {
            get
            {
                if (IsHeightDisabled) 
                { 
                    return "-"; 
                }
                // Not cached: every call reads all entries. Heights are compared as text formatted
                // with Util.GetCulture, so 2700 and 2700 give "2700", 2700 and 2500 give "*", and
                // no entries give an empty string.
                string result = string.Empty;
                double tmp = 0;
                int iobj = 0;
                object h;
                foreach (McXmlPropertySrc ps in props)
                {
                    h = ps.ObjectProperties["height"];
                    // A stored object that does not equal the int -1 is converted as is; otherwise
                    // the height of the paired object's source is used.
                    if (!h.Equals(-1))
                    {
                        tmp = Convert.ToDouble(h);
                    }
                    else
                    {
                        tmp = Convert.ToDouble(objects[iobj].source.ObjectProperties["height"]);
                    }

                    if (Util.IsEmpty(result))
                    {
                        result = tmp.ToString(Util.GetCulture());
                    }
                    else
                    {
                        if (result != tmp.ToString(Util.GetCulture()))
                        {
                            result = "*";
                            break;
                        }
                    }
                    iobj++;
                }
                return result;
            }
            // Ignored outside wall-area modes. Every entry gets the parsed double, overwriting any
            // -1 that meant the source's height, and the cached value is dropped because wall area
            // depends on height.
            set
            {
                if (IsHeightDisabled) return;
                if (value == null)
                {
                    value = string.Empty;
                }
                double val = Util.ToDoubleEx(value);
                foreach (McXmlPropertySrc ps in props)
                {
                    ps.ObjectProperties["height"] = val;
                }
                m_Value = null;
                NotifyPropertyChanged("FormatedValue");
            }
        }

        public string Thickness
        {
            get
            {
                // Cached like the others, though staleness is tested with Util.IsEmpty rather than
                // a null check.
                if (Util.IsEmpty(m_Thickness))
                {
                    string result = string.Empty;
                    try
                    {
                        // The "-" for a disabled field returns before caching, so a later mode
                        // change recomputes from props.
                        if (IsThicknessDisabled)
                        {
                            return "-";
                        }

                        foreach (McXmlPropertySrc ps in props)
                        {
                            if (Util.IsEmpty(result))
                            {
                                result = Util.ObjectToString(ps.ObjectProperties["thickness"]);
                            }
                            else
                            {
                                if (result != Util.ObjectToString(ps.ObjectProperties["thickness"]))
                                {
                                    result = "*";
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                    // After a swallowed failure above, the partial result gathered so far is what
                    // gets cached.
                    m_Thickness = result;
                }
                return m_Thickness;
            }
            set
            {
                // Ignored in modifier and aperture modes, where thickness is shown as "-".
                if (IsThicknessDisabled) return;

                m_Thickness = null;
                
                if (value == null)
                {
                    value = string.Empty;
                }
                double val = Util.ToDoubleEx(value);
                foreach (McXmlPropertySrc ps in props)
                {
                    ps.ObjectProperties["thickness"] = val;
                }
                // Only when the line is a wall area over exactly one object is that object's wall
                // contour rebuilt after the new thickness is stored; with several objects no
                // rebuild happens here.
                if (IsWallArea && objects.Count == 1)
                {
                    objects[0].WallGroups.RebuildContour();
                }
                // Thickness feeds the offset in the perimeter and area modes, so the cached value
                // must be recomputed.
                m_Value = null;
                NotifyPropertyChanged("FormatedValue");
            }
        }

        public string FormatedValue
        {
            get
            {
                if (m_Value == null)
                {
                    string result = string.Empty;
                    try
                    {
                        int iobj = 0;

                        string tmpS;
                        double tmpD;
                        string calc_by;
                        foreach (McXmlPropertySrc ps in props)
                        {
                            tmpS = string.Empty;
                            // Each entry is measured against the object at the same index.
                            tmpD = CalculateValue(ps, objects[iobj]);

                            calc_by = (string)ps.ObjectProperties["calculate_by"];

                            // Typed values keep their own digits; computed quantities get two
                            // decimals and group separators from Util.GetCulture, e.g. 1234.567
                            // becomes "1,234.57" under an English-style culture.
                            if (calc_by == CalcBy_Modifier || calc_by == CalcBy_Aperture)
                            {
                                tmpS = tmpD.ToString(Util.GetCulture());
                            }
                            else
                                tmpS = tmpD.ToString("N2", Util.GetCulture());

                            if (result == string.Empty)
                            {
                                result = tmpS;
                            }
                            else
                            {
                                // Comparison is on formatted text, so 3.001 and 3.004 both give
                                // "3.00" and count as equal.
                                if (result != tmpS)
                                {
                                    result = "*";
                                    break;
                                }
                            }
                            iobj++;
                        }
                    }
                    catch (Exception)
                    {

                    }
                    // If CalculateValue throws, the exception is swallowed and the partial text,
                    // empty when the first entry fails, stays cached until the next invalidation.
                    m_Value = result;
                }

                return m_Value;
            }
            // Parses the text and hands it to RealValue, which stores it only on modifier and
            // aperture entries; entries in other modes keep their computed value, and the next get
            // recomputes it.
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                m_Value = null;
                double val = Util.ToDoubleEx(value);
                this.RealValue = val;
            }
        }

        /// <summary>
        /// Picks the wall group a mode refers to, falling back to the main group: "wall_area:North"
        /// yields "North", while "wall_area" and "wall_area:a:b" yield the main group. Aperture
        /// modes ask the first object's wall groups for the group of the loop index stored on the
        /// first entry, when both lists are non-empty and the index is set.
        /// </summary>
        public string GetWallGroupName(string calculateBy)
        {
            string wallGroup = Architecture.Controls.RoomDialogResources.GarnitureCtl_MainWallGroup;
            if (calculateBy.StartsWith("wall_area"))
            {
                string[] parts = calculateBy.Split(':');
                if (parts.Length == 2) // default wall area
                {
                    wallGroup = parts[1];
                }
            }
            else if (calculateBy.StartsWith(CalcBy_Aperture) && props.Count > 0 && objects.Count > 0)
            {
                string loop_idx = props[0].ObjectProperties.GetValueEx("loop_idx", string.Empty).ToString();
                if (!Util.IsEmpty(loop_idx))
                {
                    wallGroup = objects[0].WallGroups.GetGroupName(new LoopIndex(loop_idx));
                }
            }

            return wallGroup;
        }

        /// <summary>
        /// Collapses a mode to its family for the default-garniture lookup: any "wall_area..."
        /// becomes "wall_area", any mode starting with "aperture" becomes "aperture", and others
        /// pass through.
        /// </summary>
        public string TypeCalculateBy
        {
            get
            {
                if (IsWallArea)
                {
                    return "wall_area";
                }
                else if (CalculateBy.StartsWith(GarnitureInfo.CalcBy_Aperture))
                {
                    return CalcBy_Aperture;
                }
                else
                {
                    return CalculateBy;
                }
            }
        }

        public bool IsWallArea
        {
            get
            {
                return CalculateBy.StartsWith("wall_area");
            }
        }

        /// <summary>
        /// True when the mode names no group of its own, in which case the ElementType setter
        /// registers nothing.
        /// </summary>
        public bool IsDefaultWallGroup
        {
            get
            {
                return GetWallGroupName(CalculateBy) == RoomDialogResources.GarnitureCtl_MainWallGroup;
            }
        }

        /// <summary>
        /// Computes one entry's quantity from its own calculate_by and the paired object. Thickness
        /// is scaled by 0.001 before use as an offset, e.g. 20 becomes 0.02.
        /// </summary>
        private double CalculateValue(McXmlPropertySrc ps, ObjectInfo obj)
        {
            double val = 0;
            string calc_by = (string)ps.ObjectProperties["calculate_by"];
            if (calc_by == CalcBy_Modifier || calc_by == CalcBy_Aperture)
            {
                // Typed modes return the stored value converted to double.
                object v = ps.ObjectProperties["value"];
                val = Convert.ToDouble(v);
            }
            else if (calc_by.StartsWith("wall_area"))
            {
                // Group perimeter times height times 0.001, with a height of -1 meaning the
                // source's height; e.g. perimeter 12 and height 2700 give 32.4.
                string wallGroup = GetWallGroupName(calc_by);
                if (obj.WallGroups != null)
                {
                    double perim = obj.WallGroups.GetPerimeter(wallGroup);
                    double height = Convert.ToDouble(ps.ObjectProperties["height"]);
                    if (height == -1)
                        height = Convert.ToDouble(obj.source.ObjectProperties["height"]);
                    val = perim * height * 0.001;
                }
                else
                {
                    // Used when the room has no wall groups: the stored room perimeter with this
                    // line's own height, where -1 again means the room's height.
                    double height = Convert.ToDouble(ps.ObjectProperties["height"]);
                    if (height == -1)
                        height = Convert.ToDouble(obj.source.ObjectProperties["height"]);
                    val = Convert.ToDouble(obj.source.ObjectProperties["Perimeter"]) * height * 0.001;
                }
            }
            else if (calc_by.StartsWith(GarnitureInfo.CalcBy_Perimeter))
            {
                // Perimeter modes need the source as a room: the doorways-only mode ignores
                // thickness, and the others pass the offset with true as the second argument only
                // for perimeter_except_doorways.
                McRoom r = ((McObject)obj.source).Cast<McRoom>();
                if (r != null)
                {
                    if (calc_by == GarnitureInfo.CalcBy_PerimeterDoorwaysOnly)
                    {
                        val = r.CalculatePerimeterForDoorwaysOnly();
                    }
                    else
                    {
                        double thick = Convert.ToDouble(ps.ObjectProperties["thickness"]);
                        // бывают площади, созданные не по МКА
                        val = r.CalculatePerimeterWithOffset(thick * 0.001, calc_by == GarnitureInfo.CalcBy_PerimeterExceptDoorways);
                    }
                }
                else
                {
                    // бывают площади, созданные не по МКА
                    val = Convert.ToDouble(obj.source.ObjectProperties["Perimeter"]);
                }
            }
            else if (calc_by == "square")
            {
                // Area with the thickness offset, or the stored Square when the source is not a
                // room.
                McRoom r = ((McObject)obj.source).Cast<McRoom>();
                if (r != null)
                {
                    double thick = Convert.ToDouble(ps.ObjectProperties["thickness"]);
                    // бывают площади, созданные не по МКА
                    val = r.CalculateAreaWithOffset(thick * 0.001);
                }
                else
                {
                    // бывают площади, созданные не по МКА
                    val = Convert.ToDouble(obj.source.ObjectProperties["Square"]);
                }
            }
            else
            {
                // Any other mode is computed exactly like "square".
                McRoom r = ((McObject)obj.source).Cast<McRoom>();
                if (r != null)
                {
                    double thick = Convert.ToDouble(ps.ObjectProperties["thickness"]);
                    // бывают площади, созданные не по МКА
                    val = r.CalculateAreaWithOffset(thick * 0.001);
                }
                else
                {
                    // бывают площади, созданные не по МКА
                    val = Convert.ToDouble(obj.source.ObjectProperties["Square"]);
                }
            }

            return val;
        }



        /// <summary>
        /// Quantity of the first entry only, or 0 when either list is empty; no "*" folding happens
        /// here.
        /// </summary>
        public double RealValue
        {
            get
            {
                double tmp = 0;
                if (props.Count > 0 && objects.Count > 0)
                {
                    tmp = CalculateValue(props[0], objects[0]);                    
                }
                return (double)tmp;
            }
            // Stores the number in "value" of each entry whose mode takes a typed value; entries
            // in computed modes are left unchanged, and no cache or notification is touched.
            set
            {
                string calc_by;
                foreach (McXmlPropertySrc ps in props)
                {
                    calc_by = (string)ps.ObjectProperties["calculate_by"];

                    if ( calc_by == CalcBy_Modifier ||
                         calc_by == CalcBy_Aperture
                        )
                    {
                        ps.ObjectProperties["value"] = value;
                    }
                }
            }
        }

        public string CalculateBy
        {
            get
            {
                // Folds calculate_by across entries, giving "*" on the first difference; a failed
                // cast is swallowed and the partial result is cached.
                if (m_CalculaetBy == null)
                {
                    string result = string.Empty;
                    try
                    {
                        foreach (McXmlPropertySrc ps in props)
                        {
                            if (result == string.Empty)
                            {
                                result = (string)ps.ObjectProperties["calculate_by"];
                            }
                            else
                            {
                                if (result != (string)ps.ObjectProperties["calculate_by"])
                                {
                                    result = "*";
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                    
                    m_CalculaetBy = result;
                }
                return m_CalculaetBy;
            }
            // Clears the mode and value caches before writing, so the notified FormatedValue is
            // recomputed with the new mode, and IsWallArea and the other flags see it at once.
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                m_CalculaetBy = null;
                m_Value = null;
                foreach (McXmlPropertySrc ps in props)
                {
                    ps.ObjectProperties["calculate_by"] = value;
                }
                NotifyPropertyChanged("FormatedValue");
            }
        }

        public string Description
        {
            get
            {
                // Same fold over "description", cached in m_Comment.
                if (m_Comment == null)
                {
                    string result = string.Empty;
                    foreach (McXmlPropertySrc ps in props)
                    {
                        if (result == string.Empty)
                        {
                            result = (string)ps.ObjectProperties["description"];
                        }
                        else
                        {
                            if (result != (string)ps.ObjectProperties["description"])
                            {
                                result = "*";
                                break;
                            }
                        }
                    }
                    m_Comment = result;
                }
                return m_Comment;
            }
            // Writes to all entries and invalidates the cache; raises no PropertyChanged.
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                m_Comment = null;
                foreach (McXmlPropertySrc ps in props)
                {
                    ps.ObjectProperties["description"] = value;
                }
            }
        }
    }
}
