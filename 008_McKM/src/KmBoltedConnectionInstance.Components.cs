/*
 * Bolted-connection component records (connector, hole, nut, washer) kept as value types inside
 * KmBoltedConnectionInstance. Nuts, washers and holes are built from a parametric object through
 * FromParametricObject, with catalogue defaults filling any missing values, and holes and nuts are
 * saved and loaded as version-1 stream blocks. For connectors and nuts, GetProperty builds
 * property-grid rows whose getters read a copy of the struct and whose setters hand the change
 * back to the parent instance. GetOffsetMatrix stacks components along a direction using a running
 * offset that each component advances. Counts and mark flags live in a ComponentDymanicData
 * reference that every copy of a struct shares.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MathGeom = Pelvira.Geometry;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;
using MathUtil = Pelvira.Util;

namespace McKM
{
    public partial class KmBoltedConnectionInstance :
      McOverlappedBase,
      IMcDynamicProperties, // Динамические свойства
      IKmGenericObjInst,
      IKmSolidBodyFeatureBuiltEventReceiver, // Приемник событий по созданию объемной геометрии
      I3dQueryable,
      IKmObjectWithSolidBody,
      IRfDependedObjectsUpdater
    {
        /// <summary>
        /// Структура, хранящая только те свойства болта на пальцах, которые могут
        /// быть настроены через интерфейс пользователя.
        /// </summary>
        public partial struct ConnectorData : IMcStreamSerializable, IBoltedConnectionComponent
        {
            #region Public methods

            /// <summary>
            /// Builds one property-grid row for this connector, chosen by name. Each row id gets
            /// the connector index appended (for example "Length_Bolt_2") so rows for several
            /// connectors stay distinct. An unrecognised name falls through the switch and returns
            /// null.
            /// </summary>
            public McDynamicProperty GetProperty(string name, KmBoltedConnectionInstance parent, int index)
            {
                // Lambdas in a struct instance method cannot capture this, so the struct is copied
                // here. Every getter below reads this snapshot, so the row keeps showing the
                // values from the moment it was built, even if the original struct changes later.
                ConnectorData data = this;
                // Only the TieStud connector type counts as a stud. It switches the category label
                // and hides the head-related rows further down.
                bool bIsStud = (data.m_type == ConnectorType.TieStud);
                string category = bIsStud 
                    ? McKM.Resources.Strings.Pin
                    : McKM.Resources.Strings.Bolt;

                switch (name)
                {
                    case "Standard":
                        {
                            RfStringProperty stdProperty = new RfStringProperty(
                                "Standard_Bolt_" + index.ToString(),
                                McKM.Resources.Strings.Standard, 
                                category,
                                () => data.m_sStandard,
                                null);
                            // The standard is display-only: the row has no setter and is also
                            // flagged read-only.
                            stdProperty.SetReadOnly(true);
                            return stdProperty;
                        }

                    case "Name":
                        {
                            RfStringProperty stdProperty = new RfStringProperty(
                                "Name_Bolt_" + index.ToString(),
                                McKM.Resources.Strings.Denomination, 
                                category,
                                () => data.m_sDenomination,
                                null);
                            stdProperty.SetReadOnly(true);
                            return stdProperty;
                        }

                    case "Size":
                        {
                            var prop = new RfDoubleProperty(
                                 "Size_Bolt_" + index.ToString(),
                                 McKM.Resources.Strings.TurnKeySize, 
                                 category,
                                 () => data.m_rHeadSize,
                                 null);
                            // The key-size row stays in the row set but is hidden from the grid
                            // when the connector is a stud.
                            prop.SetBrowsable(!bIsStud);
                            return prop;
                        }

                    case "Mass":
                        {
                            return new RfDoubleProperty(
                                "Mass_Bolt_" + index.ToString(),
                                McKM.Resources.Strings.Mass, 
                                category,
                                () => data.m_rMass,
                                null);
                        }

                    case "HeadHeight":
                        {
                            var prop = new RfDoubleProperty(
                                 "HeadHeight_Bolt_" + index.ToString(),
                                 McKM.Resources.Strings.HeadHeight, 
                                 category,
                                 () => data.m_rHeadHeight,
                                 null);
                            prop.SetBrowsable(!bIsStud);
                            return prop;
                        }

                    case "Diameter":
                        {
                            // The diameter choices come from the parent's whole BoltedConnection,
                            // not from this connector alone. Because data is only a copy, a chosen
                            // diameter is applied through parent.SetDiameter.
                            var list = KmBoltedConnectionInstance.GetDiametersListForCurrentComponents(parent.BoltedConnection);
                            var prop = new RfExclusiveCollectionProperty<double>(
                                 "Diameter_Bolt_" + index.ToString(),
                                 McKM.Resources.Strings.ThreadDiameter, 
                                 category,
                                 list,
                                 () => data.m_rThreadDiameter,
                                 (value) => parent.SetDiameter(value));
                            // Sorted asks the grid to order the offered values rather than keep
                            // the list order.
                            prop.AddExtendedAttribute(ExAttributesProperties.Sorted);
                            return prop;
                        }


                    case "Length":
                        {
                            // Only rod lengths that are not shorter than the parent's depth are
                            // offered. FLT removes every value below the depth: with a depth of 40
                            // and a catalogue of {30, 45, 60}, only 45 and 60 remain.
                            var list = KmBoltedConnectionInstance.GetLengthsListForBolt(data);
                            double depth = parent.GetDepth();
                            list.RemoveAll((x) => MathUtil.FLT(x, depth));
                            var prop = new RfExclusiveCollectionProperty<double>(
                                 "Length_Bolt_" + index.ToString(),
                                 McKM.Resources.Strings.LngOfTheRod, 
                                 category,
                                 list,
                                 () => data.m_rLengthOfTheRod,
                                 (value) => parent.SetLength(value));
                            prop.AddExtendedAttribute(ExAttributesProperties.Sorted);
                            return prop;
                        }

                    case "ThrLength":
                        {
                            return new RfDoubleProperty(
                                 "ThrLength_Bolt_" + index.ToString(),
                                 McKM.Resources.Strings.ThreadLength, 
                                 category,
                                 () => data.m_rThreadLength,
                                 null);
                        }

                    case "PresClass":
                        {
                            return new RfDoubleProperty(
                                 "PresClass_Bolt_" + index.ToString(),
                                 McKM.Resources.Strings.Rf_StrengthClass, 
                                 category,
                                 () => data.m_rPresClass,
                                 null);
                        }

                    case "TechPrm":
                        {
                            return new RfStringProperty(
                                 "TechPrm_Bolt_" + index.ToString(),
                                 McKM.Resources.Strings.TechParameters, 
                                 category,
                                 () => data.m_sTechparams,
                                 null);
                        }

                    case "Mark":
                        {
                            return new RfStringProperty(
                                 "Mark_Bolt_" + index.ToString(),
                                 McKM.Resources.Strings.MarkKM, 
                                 category,
                                 () => data.m_sMark,
                                 null);
                        }

                    case "ObjDesc":
                        {
                            return new RfStringProperty(
                                 "ObjDesc_Bolt_" + index.ToString(),
                                 McKM.Resources.Strings.DescrOfTheObject, 
                                 category,
                                 () => data.m_sObjDescription,
                                 null);
                        }

                    case "MarkType":
                        {
                            var prop = new RfExclusiveLocalizedCollectionProperty<MarkNoteFlags>(
                                 "MarkType_Bolt_" + index.ToString(),
                                 McKM.Resources.Strings.Rf_TypeOfDesignation, 
                                 category,
                                 KmBoltedConnectionInstance.GetLocalizedMarkNoteFlags(),
                                 () => data.m_dynamicData.MarkFlags,
                                 (MarkNoteFlags value) => parent.SetMarkFlags(data, value));
                            // The designation-type row is shown only when the parent's
                            // TypeOfMarkNote is non-zero.
                            prop.SetBrowsable(parent.TypeOfMarkNote != 0);
                            return prop;
                        }
                }

                // Any name that no case matches returns null, so callers that request arbitrary
                // names must expect it.
                return null;
            }

            /// <summary>
            /// For a connector this check returns false for any argument, including another
            /// connector with identical values.
            /// </summary>
            public bool IsSimilarTo(IBoltedConnectionComponent other)
            {
                return false;
            }

            #endregion
        }

        /// <summary>
        /// Структура, хранящая только те свойства отверстия под болт, которые могут
        /// быть настроены через интерфейс пользователя.
        /// </summary>
        public struct HoleData : IMcStreamSerializable, IBoltedConnectionComponent
        {
            #region Public fields

            /// <summary>
            /// Position of the hole in the component sequence. It is stored in the stream and
            /// changed only through SetOrder.
            /// </summary>
            public Int32 m_iOrder;

            public Double m_rDiameter;
            
            public Double m_rHeight;

            /// <summary>
            /// Element id of the parametric object the hole was built from. It is written to the
            /// stream as a 64-bit value.
            /// </summary>
            public long m_iElementId;

            #endregion

            public string GetDescription()
            {
                return "";
            }

            public int GetOrder()
            {
                return m_iOrder;
            }

            public int GetCount(int idx)
            {
                // Every index reports one hole; no per-index counts are stored.
                return 1;
            }

            public int[] GetCountArray()
            {
                // Returns null rather than an empty array, so a caller that walks count arrays
                // must handle null for holes.
                return null;
            }

            public MarkNoteFlags GetMarkFlags()
            {
                return MarkNoteFlags.None;
            }

            /// <summary>
            /// Holes keep no mark flags, so setting them never counts as a change.
            /// </summary>
            public bool SetMarkFlags(MarkNoteFlags value)
            {
                return false;
            }

            public KmBoltedConnectionInstance.ComponentDymanicData GetDynamicData()
            {
                // A hole has no shared dynamic data, unlike nuts and washers, so this returns
                // null.
                return null;
            }

            /// <summary>
            /// The transform is the identity and the result is false. rOffs is left untouched, so a
            /// hole takes up no length when components are stacked along vDir.
            /// </summary>
            public bool GetOffsetMatrix(MathGeom.Vector3d vDir, ref Double rOffs, out MathGeom.Matrix3d tfm)
            {
                tfm = MathGeom.Matrix3d.Identity;
                return false;
            }

            public long GetElementId()
            {
                return m_iElementId;
            }

            /// <summary>
            /// The diameter is read from "dhole", with the "dr" value as its default, and "dr"
            /// itself defaults to 0. A missing "rPartLen" gives a height of 0. m_iOrder keeps the
            /// default of 0 from new HoleData().
            /// </summary>
            public static HoleData FromParametricObject(McParametricObject pObj)
            {
                HoleData result = new HoleData();
                var dr = pObj.Public.GetValueOrDefault<double>("dr", 0);
                result.m_rDiameter = pObj.Public.GetValueOrDefault<double>("dhole", dr);
                result.m_rHeight = pObj.Public.GetValueOrDefault<double>("rPartLen", 0);
                result.m_iElementId = pObj.ElementID;
                return result;
            }

            /// <summary>
            /// Returns true only when the order actually changes, so callers can skip further work
            /// when the value is the same.
            /// </summary>
            public bool SetOrder(int value)
            {
                if (value == m_iOrder)
                    return false;
                m_iOrder = value;
                return true;
            }

            public bool SetCount(int idx, int value)
            {
                return false;
            }

            public bool SetCountArray(int[] value)
            {
                return false;
            }

            /// <summary>
            /// Holes produce no solid of their own.
            /// </summary>
            public SolidBody CreateSolidBody(bool bChamfers)
            {
                return null;
            }

            /// <summary>
            /// Only version 1 is accepted; any other version, or a failed header read, returns
            /// e_Fail before any field is read. The fields must come back in exactly the order
            /// write puts them: order, diameter, element id, then height.
            /// </summary>
            public hresult read(McStream S)
            {
                short wReadVersion, wNeedReadVersion;

                if (!S.GetVersion(out wReadVersion, out wNeedReadVersion))
                    return hresult.e_Fail;

                if (wReadVersion != 1)
                    return hresult.e_Fail;

                S.GetInt(out m_iOrder);
                S.GetDouble(out m_rDiameter);
                S.GetI64(out m_iElementId);
                S.GetDouble(out m_rHeight);

                // Closes the version block opened by GetVersion. This keeps the stream positioned
                // for whatever is read next.
                S.ReadVersionBlockEnd();

                return hresult.s_Ok;
            }

            public hresult write(McStream S)
            {
                // The 1 written here is the only version read accepts. Adding or reordering fields
                // therefore needs the version, write and read changed together.
                S.PutVersion(1, 0);

                S.PutInt(m_iOrder);
                S.PutDouble(m_rDiameter);
                S.PutI64(m_iElementId);
                S.PutDouble(m_rHeight);

                S.WriteVersionBlockEnd();

                return hresult.s_Ok;
            }
            public bool SupportMcStreamSerialization()
            {
                return true;
            }

            public bool IsSimilarTo(IBoltedConnectionComponent other)
            {
                return false;
            }
        }

        /// <summary>
        /// Структура, хранящая только те свойства гайки, которые могут
        /// быть настроены через интерфейс пользователя.
        /// </summary>
        public struct NutData : IMcStreamSerializable, IBoltedConnectionComponent
        {
            #region Public fields

            public Int32 m_iOrder;
            public Double m_rSize;
            /// <summary>
            /// Set only in FromParametricObject and not written to the stream, so a struct filled
            /// by read keeps whatever value it held before.
            /// </summary>
            public Boolean m_bIsSizeReadonly;
            public Double m_rInnerDiameter;
            public Double m_rHeight;
            public Double m_rChamferSize;
            public Double m_rMass;
            public String m_sStandard;
            public String m_sDenomination;
            public String m_sTechparams;
            public Double m_rPresClass;      // Класс прочности

            public String m_sMark;          // Метка

            public String m_sObjDescription;    // Описание объекта

            public long m_iElementId;

            /// <summary>
            /// This is a reference, and it is shared: every copy of the struct, including the
            /// snapshot taken in GetProperty, points at the same object. Count and flag changes
            /// made through one copy are therefore seen by all of them.
            /// </summary>
            private ComponentDymanicData m_dynamicData;

            #endregion

            #region Public methods

            /// <summary>
            /// Key size is the distance across flats. Half of it divided by SIN60 gives the radius
            /// to the hexagon corners, and CreateSolidBody passes this as the nut's outer radius.
            /// </summary>
            public double OuterRadius
            {
                get
                {
                    return m_rSize * 0.5 / SIN60;
                }
            }

            public int TotalCount
            {
                get
                {
                    // Counts the total through the shared dynamic data, so the result follows
                    // count edits made through any copy of the struct.
                    return m_dynamicData.GetTotalCount();
                }
            }

            public string GetDescription()
            {
                return m_sObjDescription;
            }

            public int GetOrder()
            {
                return m_iOrder;
            }

            /// <summary>
            /// A struct that never received dynamic data (for example new NutData()) reports 0. In
            /// the property rows, index 0 is the count above and index 1 the count below.
            /// </summary>
            public int GetCount(int idx)
            {
                if (m_dynamicData == null)
                    return 0;
                return m_dynamicData.GetCount(idx);
            }

            /// <summary>
            /// Moves the running offset to the nut's centre, places the nut there, then moves the
            /// offset past the far face so the next component starts where this one ends. With
            /// rOffs = 10 and a height of 8, the matrix displaces 14 along vDir and rOffs leaves as
            /// 18.
            /// </summary>
            public bool GetOffsetMatrix(MathGeom.Vector3d vDir, ref Double rOffs, out MathGeom.Matrix3d tfm)
            {
                var d = (m_rHeight * 0.5);
                rOffs += d;
                tfm = MathGeom.Matrix3d.Displacement(vDir * rOffs);
                rOffs += d;
                return true;
            }

            public long GetElementId()
            {
                return m_iElementId;
            }

            public MarkNoteFlags GetMarkFlags()
            {
                return m_dynamicData.MarkFlags;
            }

            public bool SetMarkFlags(MarkNoteFlags value)
            {
                return m_dynamicData.SetMarkFlags(value);
            }

            public KmBoltedConnectionInstance.ComponentDymanicData GetDynamicData()
            {
                return m_dynamicData;
            }

            /// <summary>
            /// With chamfers on, both ends get the same chamfer size; otherwise both chamfer
            /// heights are 0. The hole radius is half the inner diameter.
            /// </summary>
            public SolidBody CreateSolidBody(bool bChamfers)
            {
                double rH1 = 0;
                double rH2 = 0;
                if (bChamfers)
                {
                    rH1 = m_rChamferSize;
                    rH2 = m_rChamferSize;
                }
                return CreateNut(OuterRadius, m_rInnerDiameter * 0.5, m_rHeight, rH1, rH2);
            }

            /// <summary>
            /// Fields missing from the parametric object default either to fixed values or to the
            /// catalogue nut whose diameter is nearest to "dr". The "dr" diameter itself defaults
            /// to 12.
            /// </summary>
            public static NutData FromParametricObject(McParametricObject pObj)
            {
                NutData result = new NutData();
                result.m_rInnerDiameter = pObj.Public.GetValueOrDefault<Double>("dr", 12);
                KmDbNut db = KmDbBoltedConnection.GetNearestComponentByDiameter<KmDbNut>(pObj.ElementID, result.m_rInnerDiameter);
                // Key size is read-only unless the object has an "s" property that is editable.
                result.m_bIsSizeReadonly = true;
                var sizeProperty = pObj.DbEntity.ObjectProperties.GetProperty("s");
                if (sizeProperty != null)
                    result.m_bIsSizeReadonly = sizeProperty.IsReadOnly;

                // Size, height and mass take their defaults from the catalogue entry looked up
                // just above; the remaining fields use fixed literals.
                result.m_rSize = pObj.Public.GetValueOrDefault<Double>("s", db.m_rSize);
                result.m_rHeight = pObj.Public.GetValueOrDefault<Double>("rPartLen", db.m_rHeight);
                result.m_rMass = pObj.Public.GetValueOrDefault<Double>("massa", db.m_rMass);
                result.m_sStandard = pObj.Public.GetValueOrDefault<String>("sStandart", "ГОСТ");
                result.m_sDenomination = pObj.Public.GetValueOrDefault<String>("rfName", "Гайка");
                result.m_rChamferSize = pObj.Public.GetValueOrDefault<Double>("p", 1.75);
                result.m_sTechparams = pObj.Public.GetValueOrDefault<String>("strParam", "");
                result.m_rPresClass = pObj.Public.GetValueOrDefault<Double>("PresClass", 0);
                result.m_sMark = pObj.Public.GetValueOrDefault<String>("Mark", "");
                result.m_sObjDescription = pObj.Public.GetValueOrDefault<String>("ObjectDescription", "Гайка");
                result.m_iElementId = pObj.ElementID;
                // Fresh dynamic data is created for every new nut, seeded with the array { 0, 1 },
                // so separate nuts never share one.
                result.m_dynamicData = new ComponentDymanicData(new[] { 0, 1 });
                return result;
            }

            /// <summary>
            /// A looser match than IsSimilarTo: it compares standard, mark, key size, height, inner
            /// diameter and the count at index 1. Mass, chamfer, strength class and the count at
            /// index 0 are ignored.
            /// </summary>
            public bool IsEqualsByMetaParameters(NutData other)
            {
                if (m_sStandard != other.m_sStandard)
                    return false;
                if (m_sMark != other.m_sMark)
                    return false;
                if (!MathUtil.FEQ(m_rSize, other.m_rSize))
                    return false;
                if (!MathUtil.FEQ(m_rHeight, other.m_rHeight))
                    return false;
                if (!MathUtil.FEQ(m_rInnerDiameter, other.m_rInnerDiameter))
                    return false;
                if (GetCount(1) != other.GetCount(1))
                    return false;
                return true;
            }

            /// <summary>
            /// Requires another NutData with the same element id and equal geometry, mass, strength
            /// class, standard, mark and tech parameters. Doubles are compared with FEQ rather than
            /// exact equality. Counts, denomination and description are not compared.
            /// </summary>
            public bool IsSimilarTo(IBoltedConnectionComponent otherC)
            {
                if (!(otherC is NutData))
                    return false;
                NutData other = (NutData)otherC;
                if (m_iElementId != other.m_iElementId)
                    return false;
                if (!MathUtil.FEQ(m_rSize, other.m_rSize))
                    return false;
                if (!MathUtil.FEQ(m_rHeight, other.m_rHeight))
                    return false;
                if (!MathUtil.FEQ(m_rInnerDiameter, other.m_rInnerDiameter))
                    return false;
                if (!MathUtil.FEQ(m_rChamferSize, other.m_rChamferSize))
                    return false;
                if (!MathUtil.FEQ(m_rMass, other.m_rMass))
                    return false;
                if (!MathUtil.FEQ(m_rPresClass, other.m_rPresClass))
                    return false;
                if (m_sStandard != other.m_sStandard)
                    return false;
                if (m_sMark != other.m_sMark)
                    return false;
                if (m_sTechparams != other.m_sTechparams)
                    return false;

                return true;
            }

            public bool SetOrder(int value)
            {
                if (value == m_iOrder)
                    return false;
                m_iOrder = value;
                return true;
            }

            public bool SetCount(int idx, int value)
            {
                return m_dynamicData.SetCount(idx, value);
            }

            /// <summary>
            /// Flags set to None give a single space, not an empty string. If the parent supplies a
            /// meta-object note, that note is used instead. Otherwise the selected parts are joined
            /// in a fixed order: description, tech params (only when non-empty), denomination,
            /// mark, then standard.
            /// </summary>
            public string GetMarkNoteValue(KmBoltedConnectionInstance parent)
            {
                MarkNoteFlags flags = m_dynamicData.MarkFlags;
                if (flags == MarkNoteFlags.None)
                    return " ";
                string metaOut;
                if (parent.GetMetaObjectMarkNote(flags, out metaOut))
                {
                    return metaOut;
                }

                StringBuilder result = new StringBuilder();
                if ((flags & MarkNoteFlags.ObjectType) != 0)
                    result.Append(m_sObjDescription);
                if ((flags & MarkNoteFlags.TechParams) != 0 && !String.IsNullOrEmpty(m_sTechparams))
                    result.Append(m_sTechparams);
                if ((flags & MarkNoteFlags.Denomination) != 0)
                    result.Append(m_sDenomination);
                if ((flags & MarkNoteFlags.Mark) != 0)
                    result.Append(m_sMark);
                // Only the standard gets a separating space, and only when something already
                // precedes it. With ObjectType|Standard, description "D" and standard "S", the
                // result is "D S"; the other parts are joined with no separator.
                if ((flags & MarkNoteFlags.Standard) != 0)
                {
                    if (result.Length > 0)
                        result.Append(" ");
                    result.Append(m_sStandard);
                }
                return result.ToString();
            }

            /// <summary>
            /// The shared dynamic data is written inside this nut's version block, just before the
            /// block is closed. read must load it at the same point.
            /// </summary>
            public hresult write(McStream S)
            {
                S.PutVersion(1, 0);

                S.PutInt(m_iOrder);
                S.PutDouble(m_rSize);
                S.PutDouble(m_rInnerDiameter);
                S.PutDouble(m_rHeight);
                S.PutDouble(m_rChamferSize);
                S.PutDouble(m_rMass);
                S.PutString(m_sStandard);
                S.PutString(m_sDenomination);
                S.PutString(m_sTechparams);
                S.PutDouble(m_rPresClass);
                S.PutString(m_sMark);
                S.PutString(m_sObjDescription);
                S.PutI64(m_iElementId);
                m_dynamicData.write(S);

                S.WriteVersionBlockEnd();

                return hresult.s_Ok;
            }
            /// <summary>
            /// Mirrors write field by field. Any version other than 1 returns e_Fail without
            /// reading.
            /// </summary>
            public hresult read(McStream S)
            {
                short wReadVersion, wNeedReadVersion;

                if (!S.GetVersion(out wReadVersion, out wNeedReadVersion))
                    return hresult.e_Fail;

                if (wReadVersion != 1)
                    return hresult.e_Fail;

                S.GetInt(out m_iOrder);
                S.GetDouble(out m_rSize);
                S.GetDouble(out m_rInnerDiameter);
                S.GetDouble(out m_rHeight);
                S.GetDouble(out m_rChamferSize);
                S.GetDouble(out m_rMass);
                S.GetString(out m_sStandard);
                S.GetString(out m_sDenomination);
                S.GetString(out m_sTechparams);
                S.GetDouble(out m_rPresClass);
                S.GetString(out m_sMark);
                S.GetString(out m_sObjDescription);
                S.GetI64(out m_iElementId);
                // Dynamic data is created only when missing. If it already exists, the stream is
                // read into that shared object, so every copy that shares it sees the loaded
                // values.
                if (m_dynamicData == null)
                    m_dynamicData = new ComponentDymanicData();

                m_dynamicData.read(S);

                S.ReadVersionBlockEnd();

                return hresult.s_Ok;
            }

            public bool SupportMcStreamSerialization()
            {
                return true;
            }

            /// <summary>
            /// Requests twelve rows by name in a fixed order, and every name has a matching case in
            /// GetProperty. The hidden "MarkNote" row is not part of this set.
            /// </summary>
            public List<McDynamicProperty> GetProperties(KmBoltedConnectionInstance parent, int index)
            {
                List<McDynamicProperty> pps = new List<McDynamicProperty>();

                pps.Add(GetProperty("Standard", parent, index));
                pps.Add(GetProperty("Name", parent, index));
                pps.Add(GetProperty("Size", parent, index));
                pps.Add(GetProperty("Height", parent, index));
                pps.Add(GetProperty("UpperCount", parent, index));
                pps.Add(GetProperty("LowerCount", parent, index));
                pps.Add(GetProperty("Mass", parent, index));
                pps.Add(GetProperty("PresClass", parent, index));
                pps.Add(GetProperty("TechPrm", parent, index));
                pps.Add(GetProperty("Mark", parent, index));
                pps.Add(GetProperty("ObjDesc", parent, index));
                pps.Add(GetProperty("MarkType", parent, index));

                return pps;
            }

            public McDynamicProperty GetProperty(string name, KmBoltedConnectionInstance parent, int index)
            {
                // Copied for the lambdas, as in ConnectorData. Scalar fields read from this copy
                // are a snapshot, but counts and mark flags stay live through the shared dynamic
                // data.
                NutData data = this;
                // The category numbers nuts from 1, so index 0 appears under "Nut 1".
                var category = McKM.Resources.Strings.Nut + " " + (index + 1);
                switch (name)
                {
                    case "Standard":
                        {
                            RfStringProperty stdProperty = new RfStringProperty(
                                "Standard_Nut_" + index.ToString(),
                                McKM.Resources.Strings.Standard, 
                                category,
                                () => data.m_sStandard,
                                null);
                            stdProperty.SetReadOnly(true);
                            return stdProperty;
                        }
                    case "Name":
                        {
                            RfStringProperty stdProperty = new RfStringProperty(
                                "Name_Nut_" + index.ToString(), 
                                McKM.Resources.Strings.Denomination, 
                                category,
                                () => data.m_sDenomination,
                                null);
                            stdProperty.SetReadOnly(true);
                            return stdProperty;
                        }

                    case "Size":
                        {
                            // The offered key sizes come from GetSizesListForCurrentNut. A choice
                            // is applied through parent.SetNutSize, and the row is locked when
                            // m_bIsSizeReadonly is set.
                            var list = KmBoltedConnectionInstance.GetSizesListForCurrentNut(data);
                            var prop = new RfExclusiveCollectionProperty<double>(
                                 "Size_Nut_" + index.ToString(),
                                 McKM.Resources.Strings.TurnKeySize, 
                                 category,
                                 list,
                                 () => data.m_rSize,
                                 (double val) => parent.SetNutSize(data, val));
                            prop.AddExtendedAttribute(ExAttributesProperties.Sorted);
                            prop.SetReadOnly(data.m_bIsSizeReadonly);
                            return prop;
                        }

                    case "Mass":
                        {
                            return new RfDoubleProperty(
                                "Mass_Nut_" + index.ToString(),
                                McKM.Resources.Strings.Mass, 
                                category,
                                () => data.m_rMass,
                                null);
                        }

                    case "Height":
                        {
                            return new RfDoubleProperty(
                                 "Height_Nut_" + index.ToString(),
                                 McKM.Resources.Strings.SchematicProfile_Height, 
                                 category, 
                                 () => data.m_rHeight,
                                 null);
                        }

                    // Index 0 is the upper count. It is read live through the shared dynamic data
                    // and changed through the parent's SetComponentCount.
                    case "UpperCount":
                        {
                            return new RfIntProperty(
                                "UpperCount_Nut_" + index.ToString(),               // name
                                McKM.Resources.Strings.NumberOfNutsOnTop,               // Display name
                                category,                                   // Category
                                () => data.GetCount(0),                     // Get value delegate
                                (int value) => { return parent.SetComponentCount(data, 0, value); }                     // Set vlaue delegate
                            );
                        }

                    // Index 1 is the lower count. It uses the same read and write path as the
                    // upper count.
                    case "LowerCount":
                        {
                            return new RfIntProperty(
                                "LowerCount_Nut_" + index.ToString(),               // name
                                McKM.Resources.Strings.NumberOfNutsBelow,               // Display name
                                category,                                   // Category
                                () => data.GetCount(1),                     // Get value delegate
                                (int value) => { return parent.SetComponentCount(data, 1, value); }                     // Set vlaue delegate
                            );
                        }

                    // A hidden row whose value is worked out each time it is read, through
                    // GetMarkNoteValue with the parent.
                    case "MarkNote":
                        {
                            var markNote = new RfStringProperty(
                                "MarkNote_Nut_" + index.ToString(),                 // name
                                "Mark Note",                                // Display name
                                category,                                   // Category
                                () => data.GetMarkNoteValue(parent),        // Get value delegate
                                null                                        // Set vlaue delegate
                            );
                            markNote.SetBrowsable(false);
                            return markNote;
                        }

                    case "PresClass":
                        {
                            return new RfDoubleProperty(
                                "PresClass_Nut_" + index.ToString(),                // name
                                McKM.Resources.Strings.Rf_StrengthClass,                // Display name
                                category,                                   // Category
                                () => data.m_rPresClass,                    // Get value delegate
                                null);                                      // Set vlaue delegate
                        }

                    case "TechPrm":
                        {
                            return new RfStringProperty(
                                "TechPrm_Nut_" + index.ToString(),                  // name
                                McKM.Resources.Strings.TechParameters,                  // Display name
                                category,                                   // Category
                                () => data.m_sTechparams,                   // Get value delegate
                                null);                                      // Set vlaue delegate
                        }

                    case "Mark":
                        {
                            return new RfStringProperty(
                                "Mark_Nut_" + index.ToString(),                     // name
                                McKM.Resources.Strings.MarkKM,                          // Display name
                                category,                                   // Category
                                () => data.m_sMark,                         // Get value delegate
                                null);                                      // Set vlaue delegate
                        }

                    case "ObjDesc":
                        {
                            return new RfStringProperty(
                                "ObjDesc_Nut_" + index.ToString(),                  // name
                                McKM.Resources.Strings.DescrOfTheObject,                // Display name
                                category,                                   // Category
                                () => data.m_sObjDescription,               // Get value delegate
                                null);                                      // Set vlaue delegate
                        }

                    case "MarkType":
                        {
                            var markType = new RfExclusiveLocalizedCollectionProperty<KmBoltedConnectionInstance.MarkNoteFlags>(
                                "MarkType_Nut_" + index.ToString(),                 // name
                                McKM.Resources.Strings.Rf_TypeOfDesignation,            // Display name
                                category,                                   // Category
                                KmBoltedConnectionInstance.GetLocalizedMarkNoteFlags(),     // Возможные варианты
                                () => data.m_dynamicData.MarkFlags,         // Get value delegate
                                (KmBoltedConnectionInstance.MarkNoteFlags value) => { return parent.SetMarkFlags(data, value); }                     // Set vlaue delegate
                            );

                            // Like the connector's designation row, it is visible only when the
                            // parent's TypeOfMarkNote is non-zero.
                            markType.SetBrowsable(parent.TypeOfMarkNote != 0);

                            return markType;
                        }
                }

                // Names outside the switch, including connector-only names such as "Diameter",
                // return null.
                return null;
            }
            #endregion 
        }

        /// <summary>
        /// Структура, хранящая только те свойства шайбы, которые могут
        /// быть настроены через интерфейс пользователя.
        /// </summary>
        public partial struct WasherData : IMcStreamSerializable, IBoltedConnectionComponent
        {
            #region Public fields

            public Int32 m_iOrder;
            public Double m_rOuterDiameter;
            public Double m_rInnerDiameter;
            /// <summary>
            /// Thread diameter takes priority over inner diameter wherever GetActualDiameter
            /// decides the bore.
            /// </summary>
            public Double m_rThreadDiameter;
            public Double m_rHeight;
            public Double m_rMass;
            public String m_sStandard;
            public String m_sDenomination;
            public String m_sTechparams; 
            public Double m_rPresClass;      // Класс прочности

            public String m_sMark;          // Метка

            public String m_sObjDescription;    // Описание объекта

            public long m_iElementId;

            /// <summary>
            /// Shared across every copy of the washer, in the same way as in NutData.
            /// </summary>
            private ComponentDymanicData m_dynamicData;

            #endregion

            #region Public methods

            public int TotalCount
            {
                get
                {
                    return m_dynamicData.GetTotalCount();
                }
            }

            public string GetDescription()
            {
                return m_sObjDescription;
            }

            public int GetOrder()
            {
                return m_iOrder;
            }

            /// <summary>
            /// Index 0 and index 1 are the two counts compared in IsEqualsByMetaParameters.
            /// </summary>
            public int GetCount(int idx)
            {
                return m_dynamicData.GetCount(idx);
            }

            /// <summary>
            /// Stacks the washer in the same way as a nut: half its height before the placement
            /// point and half after. A 3 mm washer starting at offset 20 is placed at 21.5 and
            /// hands on 23.
            /// </summary>
            public bool GetOffsetMatrix(MathGeom.Vector3d vDir, ref Double rOffs, out MathGeom.Matrix3d tfm)
            {
                var d = (m_rHeight * 0.5);
                rOffs += d;
                tfm = MathGeom.Matrix3d.Displacement(vDir * rOffs);
                rOffs += d;
                return true;
            }

            public long GetElementId()
            {
                return m_iElementId;
            }

            public KmBoltedConnectionInstance.ComponentDymanicData GetDynamicData()
            {
                return m_dynamicData;
            }

            public MarkNoteFlags GetMarkFlags()
            {
                return m_dynamicData.MarkFlags;
            }

            public bool SetMarkFlags(MarkNoteFlags value)
            {
                return m_dynamicData.SetMarkFlags(value);
            }

            /// <summary>
            /// Picks the first non-zero diameter by FEQ: thread diameter first, then inner
            /// diameter, and 0 if both are zero. With thread 0 and inner 13, the result is 13.
            /// </summary>
            public double GetActualDiameter()
            {
                if (!MathUtil.FEQ(m_rThreadDiameter, 0))
                    return m_rThreadDiameter;
                if (!MathUtil.FEQ(m_rInnerDiameter, 0))
                    return m_rInnerDiameter;
                return 0;
            }

            /// <summary>
            /// Washers ignore bChamfers. The bore radius is half of GetActualDiameter, so a zero
            /// bore diameter gives a zero bore radius.
            /// </summary>
            public SolidBody CreateSolidBody(bool bChamfers)
            {
                return CreateWasher(m_rOuterDiameter * 0.5, m_rHeight, GetActualDiameter() * 0.5);
            }

            /// <summary>
            /// "d" and "dr" are read first so that the bore diameter can choose the nearest
            /// catalogue washer. That washer then supplies the default height, outer diameter and
            /// mass.
            /// </summary>
            public static WasherData FromParametricObject(McParametricObject pObj)
            {
                WasherData result = new WasherData();
                result.m_rInnerDiameter = pObj.Public.GetValueOrDefault<double>("d", 0);
                result.m_rThreadDiameter = pObj.Public.GetValueOrDefault<double>("dr", 0);
                double diam = result.GetActualDiameter();
                KmDbWasher db = KmDbBoltedConnection.GetNearestComponentByDiameter<KmDbWasher>(pObj.ElementID, diam);
                result.m_rHeight = pObj.Public.GetValueOrDefault<Double>("rPartLen", db.m_rHeight);
                // If the height is still zero, it is derived from the bore diameter: a diameter of
                // 20 gives 0.16 × 20 = 3.2.
                if (MathUtil.FEQ(result.m_rHeight, 0))
                    result.m_rHeight = diam * 0.16;
                result.m_rOuterDiameter = pObj.Public.GetValueOrDefault<double>("D", db.m_rOuterDiameter);
                // If the outer diameter is still zero, it is looked up under "o" and then "d1",
                // with 1.5 × diam as the last default. A bore diameter of 20 gives 30.
                if (MathUtil.FEQ(result.m_rOuterDiameter, 0))
                    result.m_rOuterDiameter = pObj.Public.GetNotEmptyValueOrDefault<double>(new string[] { "o", "d1" }, diam * 1.5);
                result.m_rMass = pObj.Public.GetValueOrDefault<Double>("massa", db.m_rMass);
                result.m_sStandard = pObj.Public.GetValueOrDefault<String>("sStandart", "ГОСТ");
                result.m_sDenomination = pObj.Public.GetValueOrDefault<String>("rfName", "Шайба");
                result.m_sTechparams = pObj.Public.GetValueOrDefault<String>("strParam", "");
                result.m_rPresClass = pObj.Public.GetValueOrDefault<Double>("PresClass", 0);
                result.m_sMark = pObj.Public.GetValueOrDefault<String>("Mark", "");
                result.m_sObjDescription = pObj.Public.GetValueOrDefault<String>("ObjectDescription", "Шайба");
                result.m_iElementId = pObj.ElementID;
                // Each washer gets its own dynamic data, seeded with { 0, 1 } exactly as for nuts.
                result.m_dynamicData = new ComponentDymanicData(new[] { 0, 1 });
                return result;
            }

            /// <summary>
            /// Unlike the nut version, this compares both counts, together with both bore
            /// diameters, height, outer diameter, standard and mark. Mass and strength class are
            /// ignored.
            /// </summary>
            public bool IsEqualsByMetaParameters(WasherData other)
            {
                if (m_sStandard != other.m_sStandard)
                    return false;
                if (m_sMark != other.m_sMark)
                    return false;
                if (!MathUtil.FEQ(m_rInnerDiameter, other.m_rInnerDiameter))
                    return false;
                if (!MathUtil.FEQ(m_rThreadDiameter, other.m_rThreadDiameter))
                    return false;
                if (!MathUtil.FEQ(m_rHeight, other.m_rHeight))
                    return false;
                if (!MathUtil.FEQ(m_rOuterDiameter, other.m_rOuterDiameter))
                    return false;
                if (GetCount(0) != other.GetCount(0))
                    return false;
                if (GetCount(1) != other.GetCount(1))
                    return false;
                return true;
            }

            /// <summary>
            /// Requires another WasherData with the same element id and equal geometry, mass,
            /// strength class, standard, mark and tech parameters. Counts, denomination and
            /// description are left out.
            /// </summary>
            public bool IsSimilarTo(IBoltedConnectionComponent otherC)
            {
                if (!(otherC is WasherData))
                    return false;
                WasherData other = (WasherData)otherC;
                if (m_iElementId != other.m_iElementId)
                    return false;
                if (!MathUtil.FEQ(m_rHeight, other.m_rHeight))
                    return false;
                if (!MathUtil.FEQ(m_rInnerDiameter, other.m_rInnerDiameter))
                    return false;
                if (!MathUtil.FEQ(m_rThreadDiameter, other.m_rThreadDiameter))
                    return false;
                if (!MathUtil.FEQ(m_rOuterDiameter, other.m_rOuterDiameter))
                    return false;
                if (!MathUtil.FEQ(m_rMass, other.m_rMass))
                    return false;
                if (!MathUtil.FEQ(m_rPresClass, other.m_rPresClass))
                    return false;
                if (m_sStandard != other.m_sStandard)
                    return false;
                if (m_sMark != other.m_sMark)
                    return false;
                if (m_sTechparams != other.m_sTechparams)
                    return false;

                return true;
            }
            #endregion 
        }
    }
}
