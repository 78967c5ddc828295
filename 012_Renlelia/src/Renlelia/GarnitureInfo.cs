/*
 * Merges a group of property sources into single editable values for a bound view. It also works
 * out each source's quantity from the geometry of the object paired with it. props and objects are
 * read as parallel lists: props[i] is always evaluated with objects[i]. Each getter scans every
 * source. It returns the shared value, or "*" as soon as two sources disagree, and most getters
 * cache that string in an m_ field. Setters write the new value into every source, reset the
 * affected caches and raise PropertyChanged. CalculateBy decides which fields are shown as "-" and
 * how CalculateValue derives the quantity.
 */
using System;
using Pelvira;
using Pelvira.DataServices;
using System.Collections.Generic;
using Pelvira.Geometry;
using Pelvira.Architecture;
using Pelvira.Architecture.Controls;
using System.ComponentModel;
using Renlelia.Properties;

namespace Renlelia
{
    /// <summary>
    /// Raises PropertyChanged by name so that a bound view can re-read FormatedValue, ElementType,
    /// CalculateBy or Garniture after an edit changes them indirectly.
    /// </summary>
    class GarnitureInfo : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Must match props in length and order, because FormatedValue and Height look up
        /// objects[i] for the i-th source and fail when an entry is missing.
        /// </summary>
        public List<ObjectInfo> objects = new List<ObjectInfo>();
        /// <summary>
        /// Each source holds the keys element_type, garniture, calculate_by, height, thickness,
        /// value, description and loop_idx that the members below read and write.
        /// </summary>
        public List<McXmlPropertySrc> props = new List<McXmlPropertySrc>();

        /// <summary>
        /// A calculate_by value for which the quantity is taken directly from the source's "value"
        /// key instead of from geometry.
        /// </summary>
        const string propValueModificator = "modificator";
        /// <summary>
        /// Same direct-value rule as the modificator mode; in addition it switches off the
        /// garniture field and names the wall group through loop_idx.
        /// </summary>
        public const string propValueAperture = "aperture";

        #region IDisposable
        
        /// <summary>
        /// Disposes every object and property source, then empties both lists.
        /// </summary>
        public void Dispose()
        {
            foreach (var obj in objects)
                obj.Dispose();
            objects.Clear();
            foreach (var p in props)
                p.Dispose();
            props.Clear();
        }

        #endregion IDisposable

        #region INotifyPropertyChanged

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Clears the cached value and element type so that the next read recomputes them from
        /// props. Needed whenever sources or objects change outside the setters, because the
        /// getters otherwise keep returning the cached strings.
        /// </summary>
        public void RecalculateAndNotify()
        {
            m_Value = null;
            m_ElementType = null;
            NotifyPropertyChanged("FormatedValue");
            NotifyPropertyChanged("ElementType");
        }
        #endregion INotifyPropertyChanged

        #region GarnitureInfo

        /// <summary>
        /// A mixed selection still counts as valid, because "*" and "-" are non-empty strings.
        /// Garniture may be empty only when the garniture field is disabled.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (String.IsNullOrEmpty(ElementType))
                    return false;

                if (String.IsNullOrEmpty(Garniture) && !IsGarnitureDisabled)
                    return false;

                if (String.IsNullOrEmpty(Thickness) || String.IsNullOrEmpty(Height))
                    return false;

                if (String.IsNullOrEmpty(FormatedValue))
                    return false;

                if (String.IsNullOrEmpty(CalculateBy))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Height is editable only for wall_area calculations, where it multiplies the wall
        /// perimeter.
        /// </summary>
        public bool IsHeightDisabled
        {
            get
            {
                if (!IsWallArea)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Disabled for the aperture mode only.
        /// </summary>
        public bool IsGarnitureDisabled
        {
            get
            {
                if (CalculateBy == propValueAperture)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// True only for the exact aperture value; a prefixed value such as "aperture…" does not
        /// count here, unlike in TypeCalculateBy.
        /// </summary>
        public bool IsOpening
        {
            get
            {
                if (CalculateBy == propValueAperture)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// In both direct-value modes the quantity comes from "value", so thickness has no effect
        /// and is shown as "-".
        /// </summary>
        public bool IsThicknessDisabled
        {
            get
            {
                if (CalculateBy == propValueModificator ||
                        CalculateBy == propValueAperture)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Enabled in exactly the modes where the RealValue setter writes the "value" key.
        /// </summary>
        public bool IsValueEnabled
        {
            get
            {
                if (CalculateBy == propValueModificator ||
                        CalculateBy == propValueAperture)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Joins the first source's three keys with no separator. For example, "floor", "tile" and
        /// "square" give "floortilesquare". Returns empty when there are no sources.
        /// </summary>
        public string CompoundName
        {
            get
            {
                if (props.Count > 0)
                    return (string) props[0].ObjectProperties["element_type"]
                        + (string) props[0].ObjectProperties["garniture"]
                        + (string) props[0].ObjectProperties["calculate_by"];
                return String.Empty;
            }
        }

        private string m_ElementType;
        public string ElementType
        {
            get
            {
                // Keeps the first non-empty value and switches to "*" on the first mismatch. For
                // example, "a", "a", "b" gives "*", and no sources gives an empty string.
                if (m_ElementType == null)
                {
                    string res = string.Empty;
                    foreach (var p in props)
                    {
                        string v = p.ObjectProperties.GetValueEx("element_type", string.Empty).ToString();
                        if (Util.IsEmpty(res))
                            res = v;
                        else if (res != v)
                        {
                            res = "*";
                            break;
                        }

                    }
                    m_ElementType = res;

                }
                return m_ElementType;
            }
            // Steps run in order. The type is written to every source; the calculation method may
            // then be replaced; the default garniture is looked up with the possibly new
            // TypeCalculateBy; finally the wall group is registered.
            set
            {
                if (value == null) value = string.Empty;

                // The cache is reset before writing so that the next read rebuilds it from the new
                // values.
                m_ElementType = null;

                string prevValue = null;
                foreach (McPropertySource p in props)
                {
                    // Captures the first non-empty old type, which is used to tell whether the
                    // type really changed.
                    if (String.IsNullOrEmpty(prevValue))
                        prevValue = (string) p.ObjectProperties["element_type"];
                    p.ObjectProperties["element_type"] = value;
                }

                // In the aperture mode the method stays fixed. Otherwise a non-empty method
                // registered for the new type overrides CalculateBy.
                if (CalculateBy != propValueAperture)
                {
                    string gars = ObjectInfo.CommonGarnitureSource.GetMethod(value);
                    if (!String.IsNullOrEmpty(gars))
                    {
                        CalculateBy = gars;
                        NotifyPropertyChanged("CalculateBy");
                    }
                }
                // The default garniture is applied only on a real type change, so re-selecting the
                // same type keeps a hand-picked garniture.
                if (prevValue != value)
                {
                    string gar = ObjectInfo.CommonGarnitureSource.GetDefGarniture(value, TypeCalculateBy);
                    if (!Util.IsEmpty(gar))
                    {
                        Garniture = gar;
                        NotifyPropertyChanged("Garniture");
                    }
                }

                // Adds the named wall group to each object. The default group is skipped.
                if (IsWallArea && !IsDefaultWallGroup)
                {
                    foreach (ObjectInfo o in objects)
                        o.WallGroups.Add(GetWallGroupName(CalculateBy));
                }
            }
        }

        private string m_Garniture;
        public string Garniture
        {
            // Returns "-" whenever the field is disabled. Otherwise it reads only the first source
            // and never merges to "*".
            get
            {
                if (IsGarnitureDisabled)
                    return "-";

                if (m_Garniture == null)
                {
                    if (props.Count > 0)
                        m_Garniture = (string) props[0].ObjectProperties["garniture"];
                    else
                        m_Garniture = string.Empty;
                }
                return m_Garniture;
            }
            set
            {
                if (value == null) value = string.Empty;

                foreach (McXmlPropertySrc p in props)
                    p.ObjectProperties["garniture"] = value;

                // Cache is cleared so that the next read picks up the written value from props[0].
                m_Garniture = null;
            }
        }

        // метод вычисляет высоту
        public string Height
        {
            // Not cached; it is recomputed on each read. A stored value equal to the boxed int -1
            // means the height is inherited from the paired object's source. For example, 2500 and
            // -1 with an object height of 2500 both give "2500", so the result is "2500".
            get
            {
                if (IsHeightDisabled)
                    return "-";

                string height = String.Empty;
                double hD = 0;
                int index = 0;
                foreach (McXmlPropertySrc p in props)
                {
                    object obj = p.ObjectProperties["height"];
                    if (!obj.Equals(-1))
                        hD = Convert.ToDouble(obj);
                    else
                        hD = Convert.ToDouble(objects[index].source.ObjectProperties["height"]);
                    if (Util.IsEmpty(height))
                        height = hD.ToString(Util.GetCulture());
                    else if (height != hD.ToString(Util.GetCulture()))
                    {
                        height = "*";
                        break;
                    }
                    index++;
                }
                return height;
            }
            set
            {
                // Ignored outside wall_area, matching the "-" that the getter shows.
                if (IsHeightDisabled)
                    return;

                if (value == null)
                    value = String.Empty;

                // Для обеспечения единообразия принудительно приводим введного пользователем
                // к дробному числу. В свойства вложить такую строку непосредственно нельзя, поскольку
                // в разных регионалах на Windows ХР вызывается ArgumentException при вопросе об
                // успешном преобразовании строки в число.
                double height = Util.ToDoubleEx(value);

                // The parsed double is stored in every source. The value cache is dropped because
                // the wall area depends on height.
                foreach (McXmlPropertySrc p in props)
                    p.ObjectProperties["height"] = height;

                m_Value = null;
                NotifyPropertyChanged("FormatedValue");
            }
        }

        // метод вычисляет толщину
        private string m_Thickness;
        public string Thickness
        {
            get
            {
                // An empty cached result counts as not cached, so an empty merge is recomputed on
                // every read.
                if (Util.IsEmpty(m_Thickness))
                {
                    string thickness = string.Empty;
                    try
                    {
                        // Returns from inside the try, so "-" is never cached and a later mode
                        // change is seen at once.
                        if (IsThicknessDisabled)
                            return "-";

                        // Compares the string form of each source's thickness; the first
                        // disagreement gives "*".
                        foreach (McPropertySource p in props)
                            if (Util.IsEmpty(thickness))
                                thickness = Util.ObjectToString(p.ObjectProperties["thickness"]);
                            else if (thickness != Util.ObjectToString(p.ObjectProperties["thickness"]))
                            {
                                thickness = "*";
                                break;
                            }

                    }
                    catch (Exception)
                    {
                    }
                    m_Thickness = thickness;
                }
                return m_Thickness;
            }
            set
            {
                // Ignored in direct-value modes, matching the "-" that the getter shows.
                if (IsThicknessDisabled)
                    return;

                m_Thickness = null;

                if (value == null) value = string.Empty;

                // Для обеспечения единообразия принудительно приводим введного пользователем
                // к дробному числу. В свойства вложить такую строку непосредственно нельзя, поскольку
                // в разных регионалах на Windows ХР вызывается ArgumentException при вопросе об
                // успешном преобразовании строки в число.
                double thickness = Util.ToDoubleEx(value);

                foreach (McXmlPropertySrc p in props)
                    p.ObjectProperties["thickness"] = thickness;

                // With a single wall_area object the wall contour is rebuilt so that the new
                // thickness affects the perimeter.
                if (IsWallArea && objects.Count == 1)
                    objects[0].WallGroups.RebuildContour();

                m_Value = null;
                NotifyPropertyChanged("FormatedValue");
            }
        }

        // метод вычисляет величину исходя из площади или периметра
        private string m_Value;
        public string FormatedValue
        {
            get
            {
                // Each source is evaluated with its paired object. Direct-value modes are
                // formatted as is, and computed ones with "N2". For example, 12.345 is shown as
                // "12.35" in the separator style of Util.GetCulture.
                if (m_Value == null)
                {
                    string value = string.Empty;
                    try
                    {
                        int i = 0;
                        foreach (McPropertySource p in props)
                        {
                            string curvalue = string.Empty;
                            double value_d = CalculateValue(p, objects[i]);

                            string calculate_by = (string) p.ObjectProperties["calculate_by"];

                            if (calculate_by == propValueModificator ||
                                    calculate_by == propValueAperture)
                                curvalue = value_d.ToString(Util.GetCulture());
                            else
                                curvalue = value_d.ToString("N2", Util.GetCulture());


                            if (value == string.Empty)
                                value = curvalue;
                            else if (value != curvalue)
                            {
                                value = "*";
                                break;
                            }
                            i++;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    m_Value = value;
                }
                return m_Value;
            }
            set
            {
                if (value == null) value = string.Empty;

                // Only the cache is cleared here. RealValue writes the number only to sources in
                // direct-value modes, so for computed modes the edit changes nothing.
                m_Value = null;

                // Для обеспечения единообразия принудительно приводим введного пользователем
                // к дробному числу. В свойства вложить такую строку непосредственно нельзя, поскольку
                // в разных регионалах на Windows ХР вызывается ArgumentException при вопросе об
                // успешном преобразовании строки в число.
                double val = Util.ToDoubleEx(value);

                RealValue = val;
            }
        }

        /// <summary>
        /// Starts from the main wall group name. "wall_area:Name" yields "Name", while plain
        /// "wall_area" or more than one colon keeps the default. An aperture with a loop_idx asks
        /// the first object for that loop's group.
        /// </summary>
        public String GetWallGroupName(string calculateBy)
        {
            String wall_group_name = Properties.Resources.Room_MainWallGroup;
            if (calculateBy.StartsWith("wall_area"))
            {
                String[] theStuff = calculateBy.Split(':');
                if (theStuff.Length == 2)
                {
                    wall_group_name = theStuff[1];
                }
            }
            else if (calculateBy.StartsWith(propValueAperture) && props.Count > 0 && objects.Count > 0)
            {
                string loopIndex = props[0].ObjectProperties.GetValueEx("loop_idx", string.Empty).ToString();
                if (!Util.IsEmpty(loopIndex))
                    wall_group_name = objects[0].WallGroups.GetGroupName(new LoopIndex(loopIndex));
            }

            return wall_group_name;
        }

        /// <summary>
        /// Collapses "wall_area:…" to "wall_area" and any aperture-prefixed value to aperture,
        /// giving the key used for the default garniture lookup.
        /// </summary>
        public string TypeCalculateBy
        {
            get
            {
                if (IsWallArea)
                    return "wall_area";
                if (CalculateBy.StartsWith(propValueAperture))
                    return propValueAperture;
                return CalculateBy;
            }
        }

        public bool IsWallArea
        {
            get
            {
                // A prefix test: the mixed value "*" and empty values are not wall areas.
                return CalculateBy.StartsWith("wall_area");
            }
        }

        public bool IsDefaultWallGroup
        {
            get
            {
                // True for plain "wall_area", because GetWallGroupName then falls back to the main
                // group name.
                return GetWallGroupName(CalculateBy) == Renlelia.Properties.Resources.Room_MainWallGroup;
            }
        }

        /// <summary>
        /// Chooses a formula by the source's calculate_by. Direct-value modes read "value".
        /// wall_area multiplies perimeter by height by 0.001. perimeter and square use the room
        /// shape offset by thickness × 0.001, or the source's stored Perimeter/Square when the
        /// object is not a room. Any other value is handled like square.
        /// </summary>
        private double CalculateValue(McPropertySource ps, ObjectInfo obj)
        {
            double value = 0.0;

            String calculate_by = (string) ps.ObjectProperties["calculate_by"];

            if (calculate_by == propValueModificator ||
                    calculate_by == propValueAperture)
            {
                value = Convert.ToDouble(ps.ObjectProperties["value"]);
            }
            else if (calculate_by.StartsWith("wall_area"))
            {
                string wall_group_name = GetWallGroupName(calculate_by);

                if (obj.WallGroups != null)
                {
                    // The perimeter of the group is used. For example, a perimeter of 10 and a
                    // height of 2500 give 10 × 2500 × 0.001 = 25.
                    double mLower = obj.WallGroups.GetPerimeter(wall_group_name);
                    double mHigher = Convert.ToDouble(ps.ObjectProperties["height"]);
                    // -1 means inherit the height from the object's source, as in the Height
                    // getter.
                    if (mHigher == -1)
                        mHigher = Convert.ToDouble(obj.source.ObjectProperties["height"]);
                    value = mLower * mHigher
                            * 0.001; // перевод из квадратных миллиметров
                }
                else
                {
                    // Without wall groups the source's whole Perimeter is used in place of a group
                    // perimeter.
                    double h = Convert.ToDouble(ps.ObjectProperties["height"]);
                    if (h == -1)
                        h = Convert.ToDouble(obj.source.ObjectProperties["height"]);
                    value = Convert.ToDouble(obj.source.ObjectProperties["Perimeter"])
                            * h
                            * 0.001;// перевод из квадратных миллиметров
                }
            }
            else if (calculate_by == "perimeter")
            {
                McRoom room = obj.source.Cast<McRoom>();
                if (room != null)
                {
                    double thickness = Convert.ToDouble(ps.ObjectProperties["thickness"]);
                    value = room.CalculatePerimeterWithOffset(thickness * 0.001);
                }
                else
                    value = Convert.ToDouble(obj.source.ObjectProperties["Perimeter"]);
            }
            else if (calculate_by == "square")
            {
                McRoom room = obj.source.Cast<McRoom>();
                if (room != null)
                {
                    double thickness = Convert.ToDouble(ps.ObjectProperties["thickness"]);
                    value = room.CalculateAreaWithOffset(thickness * 0.001);
                }
                else
                    value = Convert.ToDouble(obj.source.ObjectProperties["Square"]);
            }
            else
            {
                // Unknown modes fall back to the square formula.
                McRoom room = obj.source.Cast<McRoom>();
                if (room != null)
                {
                    double thickness = Convert.ToDouble(ps.ObjectProperties["thickness"]);
                    value = room.CalculateAreaWithOffset(thickness * 0.001);
                }
                else
                    value = Convert.ToDouble(obj.source.ObjectProperties["Square"]);
            }

            return value;
        }

        public Double RealValue
        {
            // Uses only the first source and object, and gives 0 when either list is empty.
            get
            {
                double value = 0.0;
                if (props.Count > 0 && objects.Count > 0)
                    value = CalculateValue(props[0], objects[0]);
                return value;
            }
            set
            {
                // Writes only sources in direct-value modes, so a mixed selection updates just
                // those entries.
                foreach (McPropertySource p in props)
                {
                    String calculate_by = (string) p.ObjectProperties["calculate_by"];

                    if (calculate_by == propValueModificator ||
                            calculate_by == propValueAperture)
                    {
                        p.ObjectProperties["value"] = value;
                    }
                }
            }
        }

        private string m_CalculaetBy;
        public string CalculateBy
        {
            get
            {
                // An empty first value lets a later source set the result; "*" marks mixed
                // methods.
                if (m_CalculaetBy == null)
                {
                    string calculateBy = string.Empty;
                    try
                    {

                        foreach (McPropertySource p in props)
                            if (calculateBy == string.Empty)
                                calculateBy = (string) p.ObjectProperties["calculate_by"];
                            else if (calculateBy != (string) p.ObjectProperties["calculate_by"])
                            {
                                calculateBy = "*";
                                break;
                            }

                    }
                    catch (Exception)
                    {
                    }
                    m_CalculaetBy = calculateBy;
                }
                return m_CalculaetBy;
            }
            set
            {
                if (value == null)
                    value = string.Empty;
                // Both caches are cleared, because the merged method and the displayed value both
                // depend on calculate_by.
                m_CalculaetBy = null;
                m_Value = null;


                foreach (McXmlPropertySrc p in props)
                    p.ObjectProperties["calculate_by"] = value;

                NotifyPropertyChanged("FormatedValue");
            }
        }
        private string m_Comment;
        public string Description
        {
            get
            {
                // Merges like CalculateBy: the first non-empty text, or "*" when the sources
                // differ.
                if (m_Comment == null)
                {
                    string commentary = string.Empty;
                    foreach (McPropertySource p in props)
                        if (commentary == string.Empty)
                            commentary = (string) p.ObjectProperties["description"];
                        else if (commentary != (string) p.ObjectProperties["description"])
                        {
                            commentary = "*";
                            break;
                        }
                    m_Comment = commentary;
                }
                return m_Comment;
            }
            set
            {
                if (value == null)
                    value = string.Empty;
                // The cache is cleared before writing, so the next read returns the new text,
                // which is now the same in every source.
                m_Comment = null;

                foreach (McXmlPropertySrc p in props)
                    p.ObjectProperties["description"] = value;
            }
        }
        #endregion GarnitureInfo
    }
}
