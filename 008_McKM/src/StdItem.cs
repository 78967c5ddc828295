/*
 * Holds one standard library part used as an element of a construction object. It keeps a
 * reference to the parametric part and its parameters, a numeric id, a class id, a transform into
 * the parent, an actual height, and a cached 2D simplified section. Setters that change the part
 * call SetPropModified, which marks the parent modified and empties the cache; Get2dSimpleSection
 * rebuilds the cache from a 2D form of the part when it is empty and hands out clones. There are
 * two persistence paths: named values through OnMcSerialization/OnMcDeserialization (format major
 * 2, with a major-1 reader) and a positional stream through write/read (version 3).
 * RebuildAlignmentMatrix places the element along the parent's Z axis.
 */
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McKM
{
    public class StdItem : IMcSerializable, IMcStreamSerializable
    {
        /// <summary>
        /// Stays -1 until it is set by the constructor, by deserialization or by SetNumericId,
        /// which accepts only values of 1 or more.
        /// </summary>
        private int                             m_NId = -1;
        private McParametricObjectRef           m_StdPartRef = null;
        /// <summary>
        /// PlacementType maps a few of these values to placement kinds. -1 or any value not listed
        /// there gives Unknown.
        /// </summary>
        public int                              m_StdClassID = -1;
        /// <summary>
        /// Cached section geometry of the part's 2D form. An empty list means it has not been
        /// built; SetPropModified empties it and Get2dSimpleSection refills it when needed.
        /// </summary>
        private List<EntityGeometry>            m_TwoDimCentratedSimpleSection = new List<EntityGeometry>();
        /// <summary>
        /// RebuildAlignmentMatrix resets this to identity and then sets only the Z translation,
        /// element [2, 3].
        /// </summary>
        public Matrix3d                         m_TfmToParent3D = Matrix3d.Identity;
        /// <summary>
        /// Set by RebuildAlignmentMatrix: len for the main element, otherwise the part's hmc value,
        /// or 0 when hmc is undefined.
        /// </summary>
        public  double                          m_ActualHeight = 0;
        IKmGenericObjInst                       m_Parent = null;
        /// <summary>
        /// Set by SetPropModified. Cleared when Get2dSimpleSection rebuilds the section and at the
        /// start of OnMcDeserialization.
        /// </summary>
        private bool                            m_bPropsChanged = false;

        /// <summary>
        /// Пустой конструктор
        /// </summary>
        public StdItem() { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parent">Указатель на конструктив</param>
        /// <param name="numericId">Уникальный в рекурсивно вложенных сборках идентификатор элемента</param>
        public StdItem(IKmGenericObjInst parent, int numericId, bool b3d)
        {
            // The id is stored as given, without the range check in SetNumericId. The part
            // reference starts empty except for the b3d flag.
            m_Parent = parent;
            m_NId = numericId;
            m_StdPartRef = new McParametricObjectRef(b3d);
        }

        /// <summary>
        /// Позиция элемента в алгоритме построения конструктива
        /// </summary>
        public enum RelativePlacement
        {
            Unknown,    // характер позиционирования не задан (по умолчанию)
            Base,       // элемент расположен в плоскости (xy)
            Top,        // элемент расположен сверху
            Bottom,     // элемент расположен снизу
            Middle      // элемент располагается по центру
        }       

        /// <summary>
        /// Характер позиционирования сортамента относительно начала координат
        /// </summary>
        public RelativePlacement PlacementType
        {
            get {
                // Worked mapping: 501 gives Bottom, 502 gives Top and 725 gives Base. The default
                // -1 gives Unknown, which RebuildAlignmentMatrix leaves at Z 0.
                switch(m_StdClassID)
                {
                    case 501:
                        return RelativePlacement.Bottom;
                    case 502:
                        return RelativePlacement.Top;
                    case 725:
                        return RelativePlacement.Base;
                    default:
                        return RelativePlacement.Unknown;
                }
            }            
        }
        /// <summary>
        /// Сериализация
        /// </summary>
        public hresult OnMcSerialization(McSerializationInfo info)
        {
            if (info == null)
            {
                return hresult.e_InvalidArg;
            }

            // Writes format 2.0. The section is stored as a count followed by entries keyed
            // CachedGraphics_0, CachedGraphics_1 and so on, which OnMcDeserialization reads back
            // by the same keys.
            info.Add("Major", 2);
            info.Add("Minor", 0);

            info.Add("ItemId", m_NId);
            info.Add("TfmToParent3D", m_TfmToParent3D);
            info.Add("SPR", m_StdPartRef);
            info.Add("ElementDataType", m_StdClassID);
            info.Add("ActualHeight", m_ActualHeight);
            info.Add("CachedGraphics_count", m_TwoDimCentratedSimpleSection.Count);
            for (int k = 0; k < m_TwoDimCentratedSimpleSection.Count; k++)
            {
                info.Add("CachedGraphics_" + k.ToString(), m_TwoDimCentratedSimpleSection[k]);
            }
            return hresult.s_Ok;
        }

        /// <summary>
        /// Десериализация
        /// </summary>
        hresult _OnMcDeserialization_v1(McSerializationInfo info)
        {
            // Format 1 stores the part as raw bytes under StdPart, not as an object under SPR. The
            // bytes are turned back into a part and wrapped in a new reference with the same L
            // list that SetStdPart uses. Fields are read in order, and the first missing key
            // returns e_Fail with earlier fields already overwritten.
            if (!info.GetValue("ItemId", out m_NId))
            {
                return hresult.e_Fail;
            }

            if (!info.GetValue("TfmToParent3D", out m_TfmToParent3D))
            {
                return hresult.e_Fail;
            }

            if (!info.GetValue("ElementDataType", out m_StdClassID))
            {
                return hresult.e_Fail;
            }

            if (!info.GetValue("ActualHeight", out m_ActualHeight))
            {
                return hresult.e_Fail;
            }

            byte[] bytes;
            if(!info.GetValue("StdPart", out bytes))
            {
                return hresult.e_Fail;
            }
            
            McParametricObject stdPart = McParametricObject.DeserializeNewFromBytes(bytes) as McParametricObject;
            m_StdPartRef = new McParametricObjectRef(stdPart, new List<string>() { "L" });
            int cnt_cached_graphics;
            if (!info.GetValue("CachedGraphics_count", out cnt_cached_graphics))
            {
                return hresult.e_Fail;
            }
            // Each entry is added empty and then filled by GetObject. If an entry is missing, the
            // list is left partly filled when e_Fail is returned.
            m_TwoDimCentratedSimpleSection = new List<EntityGeometry>(cnt_cached_graphics);
            for (int k = 0; k < cnt_cached_graphics; k++)
            {
                m_TwoDimCentratedSimpleSection.Add(new EntityGeometry());
                if(!info.GetObject("CachedGraphics_" + k.ToString(), m_TwoDimCentratedSimpleSection[k]))
                {
                    return hresult.e_Fail;
                }
            }

            return hresult.s_Ok;
        }

        /// <summary>
        /// Stream format 3.0 is positional, so read must take the fields in exactly this order: id,
        /// matrix, part reference, class id, height, count, each geometry, then the block end.
        /// </summary>
        public hresult write(McStream S)
        {
            S.PutVersion(3, 0);
            S.PutInt(m_NId);
            S.PutMatrix(m_TfmToParent3D);
            m_StdPartRef.write(S);
            S.PutInt(m_StdClassID);
            S.PutDouble(m_ActualHeight);
            S.PutInt(m_TwoDimCentratedSimpleSection.Count);
            for (int k = 0; k < m_TwoDimCentratedSimpleSection.Count; k++)
            {
                S.PutGeomEnt(m_TwoDimCentratedSimpleSection[k]);
            }
            S.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        public hresult read(McStream S)
        {
            short MajorVer, MinorVer;

            if (!S.GetVersion(out MajorVer, out MinorVer))
            {
                return hresult.e_Fail;
            }

            // Only major version 3 is accepted from a stream. Any other version fails before any
            // field is touched.
            if (MajorVer != 3)
            {
                return hresult.e_Fail;
            }

            S.GetInt(out m_NId);
            S.GetMatrix(ref m_TfmToParent3D);
            // A default-constructed item has no part reference yet, so one is created for read to
            // fill.
            if (m_StdPartRef == null)
            {
                m_StdPartRef = new McParametricObjectRef();
            }
            m_StdPartRef.read(S);
            S.GetInt(out m_StdClassID);
            S.GetDouble(out m_ActualHeight);
            // The cache is replaced by the stored entries. Each one starts from a null reference
            // passed to GetGeomEnt, so every list slot gets its own object.
            m_TwoDimCentratedSimpleSection.Clear();
            int cnt_cached_graphics = 0;
            S.GetInt(out cnt_cached_graphics);
            EntityGeometry egeom = null;
            for (int k = 0; k < cnt_cached_graphics; k++)
            {
                egeom = null;
                S.GetGeomEnt(ref egeom);
                m_TwoDimCentratedSimpleSection.Add(egeom);
            }
            S.ReadVersionBlockEnd();
            return hresult.s_Ok;
        }

        /// <summary>
        /// Tells the serializer that write/read are implemented for this type.
        /// </summary>
        public bool SupportMcStreamSerialization()
        {
            return true;
        }

        /// <summary>
        /// Десериализация
        /// </summary>
        public hresult OnMcDeserialization(McSerializationInfo info)
        {
            if (info == null)
            {
                return hresult.e_InvalidArg;
            }

            // Loading detaches the parent, so the owner must call SetParent afterwards. Until then
            // SetPropModified notifies no one and Get2dSimpleSection returns null.
            m_bPropsChanged = false;
            m_Parent = null;

            // Версия формата сериализации
            int MajorVer, MinorVer;
            if (!info.GetValue("Major", out MajorVer))
            { return hresult.e_Fail; }   // Конец чтения сомнительного формата
            if (!info.GetValue("Minor", out MinorVer))
            { return hresult.e_Fail; }   // Конец чтения сомнительного формата
            // Major 1 goes to the older reader, and any major other than 1 or 2 fails. The minor
            // value is read but does not affect the path taken.
            if (MajorVer == 1)
            {
                return _OnMcDeserialization_v1(info);
            }
            else if (MajorVer != 2)
            {
                return hresult.e_Fail; // Конец чтения сомнительного формата
            }

            if (!info.GetValue("ItemId", out m_NId))
            {
                return hresult.e_Fail;
            }

            if (!info.GetValue("TfmToParent3D", out m_TfmToParent3D))
            {
                return hresult.e_Fail;
            }

            if (!info.GetValue("ElementDataType", out m_StdClassID))
            {
                return hresult.e_Fail;
            }

            if (!info.GetValue("ActualHeight", out m_ActualHeight))
            {
                return hresult.e_Fail;
            }

            // The reference is created before GetObject because GetObject fills an existing
            // object.
            m_StdPartRef = new McParametricObjectRef();
            if (!info.GetObject("SPR", m_StdPartRef))
            {
                return hresult.e_Fail;
            }

            int cnt_cached_graphics;
            if (!info.GetValue("CachedGraphics_count", out cnt_cached_graphics))
            {
                return hresult.e_Fail;
            }
            m_TwoDimCentratedSimpleSection = new List<EntityGeometry>(cnt_cached_graphics);
            for (int k = 0; k < cnt_cached_graphics; k++)
            {
                m_TwoDimCentratedSimpleSection.Add(new EntityGeometry());
                if (!info.GetObject("CachedGraphics_" + k.ToString(), m_TwoDimCentratedSimpleSection[k]))
                {
                    return hresult.e_Fail;
                }
            }
            return hresult.s_Ok;
        }
        
        /// <summary>
        /// Needed after OnMcDeserialization, which clears the parent.
        /// </summary>
        public void SetParent(IKmGenericObjInst parent)
        {
            m_Parent = parent;
        }

        /// <summary>
        /// Null or empty names are ignored. Otherwise the implementation name is changed without
        /// calling SetPropModified, so the cache and the parent are left as they were.
        /// </summary>
        internal void SetNewImplementation(string strNewImpl)
        {
            if (string.IsNullOrEmpty(strNewImpl))
            {
                return;
            }
            m_StdPartRef.m_Implementation = strNewImpl;
        }

        /// <summary>
        /// Ids below 1 are rejected and leave the id unchanged. For example, 0 returns false, while
        /// 5 is stored and returns true.
        /// </summary>
        internal bool SetNumericId(int idNew)
        {
            if (idNew < 1)
            {
                return false;
            }
            m_NId = idNew;
            return true;
        }
        /// <summary>
        /// Marks the parent modified with its geometry changed, where it keeps that (profiles and
        /// elements); another parent is marked modified only.
        /// </summary>
        private void ParentGeomModified()
        {
            // The caller must make sure m_Parent is not null; SetPropModified and
            // Get2dSimpleSection check this before calling.
            if (m_Parent is KmObjectInstance obj)
                obj.TryModify(true);
            else if (m_Parent is KmElementInstance elem)
                elem.TryModify(true);
            else
                m_Parent.TryModify();
        }
        /// <summary>
        /// Emptying the section makes the next Get2dSimpleSection call rebuild it from the current
        /// part. Setters call this before they replace the part data.
        /// </summary>
        public void SetPropModified()
        {
            if (m_Parent != null)
            {
                ParentGeomModified();
            }
            m_bPropsChanged = true;
            m_TwoDimCentratedSimpleSection.Clear();
        }

        public double Length
        {
            get 
            {
                Object valL;
                // A part without an L parameter reads as length 0. The cast requires the stored
                // value to be a boxed double.
                if (!m_StdPartRef.m_params.TryGetValue("L", out valL))
                {
                    return 0;
                }
                return (double)valL; 
            }
            set
            {
                // Only positive values that KmUtil.Equ does not consider equal to the current
                // length are applied. For example, setting 0 or -5 is ignored, and so is setting
                // the value already stored.
                if (!KmUtil.Equ(Length, value) && value > 0)
                {
                    SetPropModified();
                    m_StdPartRef.m_params["L"] = value; 
                }
            }
        }

        public string Designation
        {
            get { return m_StdPartRef.m_Designation; }
            set
            {
                // The change is made on the part obtained from the detailed cache. If Change
                // returns false, the method returns before SetPropModified, so the item keeps its
                // old reference and cache. On success the reference is rebuilt from the changed
                // part.
                if (!m_StdPartRef.m_Designation.Equals(value))
                {
                    McParametricObject prt = McParametricDetailedCache.Get(m_StdPartRef, true); 
                    ExValue ev = new ExValue("Designation", value);
                    if (!prt.Change(ev, false))
                    {
                        return;
                    }
                    SetPropModified();
                    m_StdPartRef = new McParametricObjectRef(prt, new List<string>() { "L" });
                }
            }
        }

        public string Standard
        {
            get { return m_StdPartRef.m_Standard; }
        }

        public double DScale
        {
            get
            {
                return m_StdPartRef.m_dScale;
            }
        }

        public long ElementID
        {
            get { return m_StdPartRef.m_ElementID; }
            set 
            {
                // The same pattern as Length: the item is marked modified only when the id
                // actually differs.
                if (ElementID != value)
                {
                    SetPropModified();
                    m_StdPartRef.m_ElementID = value; 
                }
            }
        }

        /// <summary>
        /// Проверить, допустим ли тип значения для свойства
        /// </summary> 
        /// <param name="ev">Значение свойства в типе ExValue</param>
        /// <returns>true, если тип значения допустим</returns>
        public static bool IsExValValidForProp(ExValue ev)
        {
            // Numeric and string value types return true. Every other ValueType returns false.
            if(ev.ValueType == Pelvira.Services.ValTps.NUM)
            {
                return true;
            }
            else if(ev.ValueType == Pelvira.Services.ValTps.NUM)
            {
                return true;
            }
            else if (ev.ValueType == Pelvira.Services.ValTps.STR)
            {
                return true;
            }
            else if (ev.ValueType == Pelvira.Services.ValTps.STR)
            {
                return true;
            }
            else if (ev.ValueType == Pelvira.Services.ValTps.STR)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Ссылка на объект стандартной детали
        /// </summary>
        public McParametricObjectRef StdPartRef
        {
            get
            {
                // Each read returns a new reference object built from the internal one, not the
                // internal instance itself; to change the part, use SetStdPart.
                return new McParametricObjectRef(m_StdPartRef);
            }
        }

        /// <summary>
        /// Стандартная деталь / ее графическое представление
        /// </summary>
        public McParametricObject StdPart_RO
        {
            // Obtained from the cache with the false flag, unlike the Designation setter, which
            // passes true. GetPropertyItem treats a null result as no part.
            get { return McParametricDetailedCache.Get(m_StdPartRef, false); }
        }

        /// <summary>The library part's parameter of a name when it holds text (its public one, else its protected one), or null.</summary>
        public string GetStringParam(string name)
        {
            // A parameter that exists but is not a string also gives null, because the as cast
            // fails.
            return GetPropertyItem(name) as string;
        }

        /// <summary>The library part's parameter of a name (its public one, else its protected one), or null.</summary>
        public object GetPropertyItem(string name)
        {
            McParametricObject part = StdPart_RO;
            if (part == null)
                return null;
            // The public set takes precedence: if both sets define the name, the public value is
            // returned, and the protected set is consulted only when the public one is undefined.
            ExValue value = part.Public.GetOrDefault(name);
            if (value.IsUndefined)
                value = part.Protected.GetOrDefault(name);
            return value.Value;
        }

        /// <summary>The item this one stands for: an item refers to no other, so itself.</summary>
        public object ResolveItem()
        {
            return this;
        }

        /// <summary>
        /// Задать стандартную деталь
        /// </summary>
        public bool SetStdPart(McParametricObject StdPart)
        {
            if (StdPart == null)
            {
                return false;
            }

            // The new reference is compared with the current one using ==. When they are equal,
            // the method returns true without marking anything modified.
            McParametricObjectRef spr = new McParametricObjectRef(StdPart, new List<string>() { "L" });
            if (spr == m_StdPartRef)
            {
                return true;
            }
            SetPropModified();
            m_StdPartRef = spr;
            return true;
        }

        public bool SetStdPart(McParametricObjectRef StdPartRef)
        {
            if(StdPartRef == null)
            {
                return false;
            }

            // An equal reference changes nothing. A different one is stored as a new reference
            // built from the argument, not as the argument itself.
            if (StdPartRef == m_StdPartRef)
            {
                return true;
            }
            SetPropModified();
            m_StdPartRef = new McParametricObjectRef(StdPartRef);
            return true;
        }

        /// <summary>
        /// Двумерное упрощенное сечение элемента
        /// </summary>
        public List<EntityGeometry> Get2dSimpleSection(bool bApplyToParentTfm)
        {
            // Without a parent, null is returned. That differs from the empty list returned when
            // the 2D part cannot be obtained.
            if (m_Parent == null)
            {
                return null;
            }

            // Стандартная деталь имеет свойства, задающие элемент; конструктив таких свойств не имеет, конструктив лишь сообщает редактору сортаментов
            // о таких свойствах в том случае, если они отображаются в диалоге свойств конструктива. Сообщение реализуется вызовом @OnAddProp. Для того,
            // чтобы объект конструктива показывал обновленные в редакторе сортаментов свойства элементов, конструктив должен получить уведомление от
            // элемента. За это отвечает данный метод SetPropModified(). После такого уведомления конструктив генерирует сечение элемента заново.
            if(m_bPropsChanged && m_TwoDimCentratedSimpleSection.Count > 0)
            {
                // A changed item with a non-empty cache notifies the parent and drops the cache,
                // so the block below rebuilds it.
                ParentGeomModified();
                m_TwoDimCentratedSimpleSection.Clear();
            }

            if (m_TwoDimCentratedSimpleSection.Count == 0)
            {
                //Создаем объект сортамента
                McParametricObjectRef twodSpr = McParametricObjectRef.Make2dFrom(m_StdPartRef);
                // The section is taken from the 2D form of the current part reference. When no 2D
                // part is available, the cache stays empty and each call tries again.
                McParametricObject STDObj = McParametricDetailedCache.Get(twodSpr, false);
                
                if (STDObj == null)
                {
                    return new List<EntityGeometry>();
                }

                // The parent is marked modified on every rebuild, and the dirty flag is cleared
                // once the new section is cached.
                ParentGeomModified();
                m_TwoDimCentratedSimpleSection = STDObj.DbEntity.Explode();
                m_bPropsChanged = false;
            }
            // Clones are returned, so callers may change the entities without touching the cache.
            List<EntityGeometry> clonedList = new List<EntityGeometry>();
            foreach (EntityGeometry egeom in m_TwoDimCentratedSimpleSection)
            {
                clonedList.Add(egeom.Clone() as EntityGeometry);
            }
            return clonedList;
        }

        /// <summary>
        /// Sets only the Z offset and the height. A main element gets Z = offset and height len,
        /// with offset unchanged. Other elements take their height from hmc: a Bottom element sits
        /// at Z 0 and raises offset by its height, a Top element sits at Z len, and any other
        /// placement stays at 0. For example, a Bottom element with hmc 10 and offset 0 returns 10
        /// and leaves offset at 10, so a main element processed next gets Z 10.
        /// </summary>
        public double RebuildAlignmentMatrix(bool isMainElement, double len, ref double offset)
        {
                m_TfmToParent3D = Matrix3d.Identity;

                //Сбор информации для построения матрицы трансформации выбранного сортамента
                if (isMainElement)
                {
                    m_TfmToParent3D[2, 3] = offset;
                    m_ActualHeight = len;
                }
                else
                {
                    ExValue hmc_exv = StdPart_RO.Public.GetOrDefault("hmc");
                    if (hmc_exv.IsUndefined)
                    {
                        m_ActualHeight = 0;
                    }
                    else
                    {
                        m_ActualHeight = hmc_exv.AsNumber;
                    }

                    // The placement comes from m_StdClassID through PlacementType, so an item
                    // whose class id is not mapped keeps the identity transform.
                    RelativePlacement rp = PlacementType;
                    switch (rp)
                    {
                        case StdItem.RelativePlacement.Bottom:
                            m_TfmToParent3D[2, 3] = 0;
                            offset += m_ActualHeight;
                            break;
                        case StdItem.RelativePlacement.Top:
                            m_TfmToParent3D[2, 3] = len;
                            break;
                        default:
                            break;
                    }
                }
                return m_ActualHeight;
        }

    }
}
