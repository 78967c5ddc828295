/*
 * Holds the nested data types a bolted-connection object uses for its washers and for placing its
 * parts. A comparer orders fastener elements so that screws come first and holes come last, and
 * breaks ties by origin Y and then by direction Y. WasherData and ComponentDymanicData carry a
 * washer's values together with its per-position counts, mark-note flags and mark-note id. They
 * expose these as dynamic properties whose setters go back through the parent, and they stream
 * themselves in a fixed, versioned field order. IppDefinitionData keeps a transform, part ids, a
 * per-part depth array and edge-based associative parameters, and converts a position on a target
 * plane to and from two signed offsets measured from reference edges. Its Set methods call the
 * parent's TryModify before they change state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using McKM.Resources;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.CustomObjectBase;
using Pelvira.Objects;
using Pelvira.Mc3D;
using Pelvira.Symbols;
using Pelvira.Services;
using System.Linq;

namespace McKM
{
    /// <summary>
    /// Класс соединения
    /// </summary>
    public partial class KmBoltedConnectionInstance : McOverlappedBase,
        IKmSolidBodyFeatureBuiltEventReceiver, I3dQueryable, IKmObjectWithSolidBody, IMcDynamicProperties,
        IKmGenericObjInst, IRfDependedObjectsUpdater
    {
        #region Structures

        /// <summary>
        /// Orders fastener elements for writing into the document. When the classes differ and one
        /// is "Screw", the screw goes first. Otherwise elements are ordered by origin Y ascending,
        /// then by direction Y ascending, and a "Hole" goes after another class only when both of
        /// those tie. Two screws skip the first rule and fall through to the position comparisons.
        /// </summary>
        public class ConnectionElementsComparer : IComparer<McParametricObject>
        {
            /// <summary>
            /// Сравнение элементов крепления для формирования упорядоченного списка 
            /// при записи деталей крепления в документ
            /// </summary>
            public int Compare(McParametricObject x, McParametricObject y)
            {
                // болт всегда впереди
                if (x.ClassName == "Screw" &&
                    x.ClassName != y.ClassName)
                    return -1;

                // This mirrors the previous test, and together they keep the result antisymmetric:
                // Compare(screw, washer) is -1 and Compare(washer, screw) is 1.
                if (y.ClassName == "Screw" &&
                    x.ClassName != y.ClassName)
                    return 1;

                // сортировка по положению
                double xY = x.Origin.Y;
                // This is a raw double comparison with no tolerance, so origins at Y 10.0 and
                // 10.0000001 count as different and never reach the later rules.
                double yY = y.Origin.Y;
                int res = xY.CompareTo(yY);
                if (res != 0)
                    return res;

                // сортировка по ориентации - положительное выше
                double xDirection = x.Direction.Y;
                // When origin Y is equal, an element whose direction Y is -1 sorts before one
                // whose direction Y is 1.
                double yDirection = y.Direction.Y;
                res = xDirection.CompareTo(yDirection);
                if (res != 0)
                    return res;


                // если вдруг нашлись отверстия как отдельные 
                // элементы крепления, пусть будут позже чем детали
                if (x.ClassName == "Hole" &&
                    x.ClassName != y.ClassName)
                    return 1;

                // This is reached only on exact ties in both origin Y and direction Y, so a hole
                // at a different height is still ordered by position rather than moved to the end.
                if (y.ClassName == "Hole" &&
                    x.ClassName != y.ClassName)
                    return -1;


                // Any other pair that ties on position, including two holes or two screws,
                // compares equal, and the sort that uses this comparer decides their relative
                // order.
                return 0;
            }
        }
        #endregion

        public partial struct WasherData : IMcStreamSerializable, IBoltedConnectionComponent
        {
            /// <summary>
            /// Returns true only when the order actually changes, so callers can tell a no-op apart
            /// from a real update.
            /// </summary>
            public bool SetOrder(int value)
            {
                if (value == m_iOrder)
                    return false;

                m_iOrder = value;
                return true;
            }
            /// <summary>
            /// Delegates to the dynamic data. The UpperCount property uses count index 0 and
            /// LowerCount uses index 1. Because m_dynamicData is a class instance, a change made
            /// through one copy of this struct is seen by every copy that holds the same instance.
            /// </summary>
            public bool SetCount(int idx, int value)
            {
                return m_dynamicData.SetCount(idx, value);
            }

            #region Interfaces

            /// <summary>
            /// Builds the washer's mark-note text from the flags stored in its dynamic data.
            /// </summary>
            public string GetMarkNoteValue(KmBoltedConnectionInstance parent)
            {
                MarkNoteFlags flags = m_dynamicData.MarkFlags;
                // With no flags set, the result is a single space, not an empty string.
                if (flags == MarkNoteFlags.None)
                    return " ";

                // When the parent supplies a note for these flags through its meta object, that
                // text is returned and the fields below are not used.
                if (parent.GetMetaObjectMarkNote(flags, out var value))
                    return value;

                // The selected parts are joined in a fixed order: description, tech parameters,
                // denomination, mark, standard. Only the standard gets a separator before it. With
                // ObjectType and Standard set, a description "A" and a standard "B" give "A B",
                // while a description and a mark run together, as in "AC".
                StringBuilder sb = new StringBuilder();
                if ((flags & MarkNoteFlags.ObjectType) != 0)
                    sb.Append(m_sObjDescription);

                // Null or empty tech parameters are skipped; the other string fields are appended
                // as they are.
                if ((flags & MarkNoteFlags.TechParams) != 0)
                    if (!string.IsNullOrEmpty(m_sTechparams))
                        sb.Append(m_sTechparams);
                if ((flags & MarkNoteFlags.Denomination) != 0)
                    sb.Append(m_sDenomination);
                if ((flags & MarkNoteFlags.Mark) != 0)
                    sb.Append(m_sMark);
                if ((flags & MarkNoteFlags.Standard) != 0)
                {
                    // The space is added only when text already precedes the standard, so with
                    // Standard alone the result is the bare standard text.
                    if (sb.Length > 0)
                        sb.Append(" ");
                    sb.Append(m_sStandard);
                }

                return sb.ToString();
            }

            #endregion

            #region Serialization

            /// <summary>
            /// Writes a version 1.0 block. The field order here is exactly the order read expects,
            /// so adding or moving a field means changing both methods and the version together.
            /// </summary>
            public hresult write(McStream S)
            {
                S.PutVersion(1, 0);

                //int m_iOrder;
                S.PutInt(m_iOrder);

                //double m_rOuterDiameter;
                S.PutDouble(m_rOuterDiameter);

                //double m_rInnerDiameter;
                S.PutDouble(m_rInnerDiameter);

                //double m_rHeight;
                S.PutDouble(m_rHeight);

                //double m_rMass;
                S.PutDouble(m_rMass);

                //string m_sStandard;
                S.PutString(m_sStandard);

                //string m_sDenomination;
                S.PutString(m_sDenomination);

                //string m_sTechparams;
                S.PutString(m_sTechparams);

                //double m_rPresClass;
                S.PutDouble(m_rPresClass);

                //string m_sMark;
                S.PutString(m_sMark);

                //string m_sObjDescription;
                S.PutString(m_sObjDescription);

                //long m_iElementId;
                S.PutI64(m_iElementId);

                //double m_rThreadDiameter;
                S.PutDouble(m_rThreadDiameter);

                //ComponentDymanicData m_dynamicData;
                m_dynamicData.write(S);

                // Closes the block opened by PutVersion and pairs with ReadVersionBlockEnd in
                // read.
                S.WriteVersionBlockEnd();
                return hresult.s_Ok;
            }

            /// <summary>
            /// Reads the fields back in the order write emits them.
            /// </summary>
            public hresult read(McStream S)
            {
                short iSubobjMajor = 0;
                short iSubobjMinor = 0;
                // A missing version header, or a major version other than 1, returns e_MakeMeProxy
                // before any field is read, so the struct is left as it was.
                if (!S.GetVersion(out iSubobjMajor,
                                  out iSubobjMinor))
                {
                    return hresult.e_MakeMeProxy;
                }
                if (iSubobjMajor != 1)
                {
                    return hresult.e_MakeMeProxy;
                }

                //int m_iOrder;
                S.GetInt(out m_iOrder);

                //double m_rOuterDiameter;
                S.GetDouble(out m_rOuterDiameter);

                //double m_rInnerDiameter;
                S.GetDouble(out m_rInnerDiameter);

                //double m_rHeight;
                S.GetDouble(out m_rHeight);

                //double m_rMass;
                S.GetDouble(out m_rMass);

                //string m_sStandard;
                S.GetString(out m_sStandard);

                //string m_sDenomination;
                S.GetString(out m_sDenomination);

                //string m_sTechparams;
                S.GetString(out m_sTechparams);

                //double m_rPresClass;
                S.GetDouble(out m_rPresClass);

                //string m_sMark;
                S.GetString(out m_sMark);

                //string m_sObjDescription;
                S.GetString(out m_sObjDescription);

                //long m_iElementId;
                S.GetI64(out m_iElementId);

                //double m_rThreadDiameter;
                S.GetDouble(out m_rThreadDiameter);

                //ComponentDymanicData m_dynamicData;
                if (m_dynamicData == null)
                    m_dynamicData = new ComponentDymanicData(new int[0]);
                // A default struct has no dynamic data, so an instance with an empty count array
                // is created first and the nested read then fills it.
                m_dynamicData.read(S);

                // Must match the WriteVersionBlockEnd in write so the stream stays aligned for
                // whatever is read next.
                S.ReadVersionBlockEnd();
                return hresult.s_Ok;
            }

            /// <summary>
            /// Declares that this struct streams itself through the read and write methods above.
            /// </summary>
            public bool SupportMcStreamSerialization()
            {
                return true;
            }

            #endregion

            #region IMcDynamicProperties

            /// <summary>
            /// Returns the washer's 13 properties in a fixed display order, each built by
            /// GetProperty with the same parent and index.
            /// </summary>
            public List<McDynamicProperty> GetProperties(KmBoltedConnectionInstance parent, int index)
            {
                return new List<McDynamicProperty>
                {
                    GetProperty("Standard", parent, index),
                    GetProperty("Name", parent, index),
                    GetProperty("Height", parent, index),
                    GetProperty("Mass", parent, index),
                    GetProperty("OuterDiam", parent, index),
                    GetProperty("UpperCount", parent, index),
                    GetProperty("LowerCount", parent, index),
                    GetProperty("MarkNote", parent, index),
                    GetProperty("PresClass", parent, index),
                    GetProperty("TechPrm", parent, index),
                    GetProperty("Mark", parent, index),
                    GetProperty("ObjDesc", parent, index),
                    GetProperty("MarkType", parent, index)
                };
            }

            public McDynamicProperty GetProperty(string name, KmBoltedConnectionInstance parent, int index)
            {
                // Lambdas in a struct method cannot capture this, so the getters below close over
                // this copy instead. Plain fields they return are a snapshot taken when the
                // property is built. Anything read through m_dynamicData comes from the shared
                // class instance and so stays current.
                WasherData data = this;

                // The group label is 1-based while property ids keep the 0-based index: index 0
                // gives the localized group "Washer 1" and ids such as "Height_Washer_0".
                string groupName = Strings.Washer + " " + (index + 1).ToString();
                // Names not listed in the switch return null, so GetProperties depends on these
                // exact case strings.
                switch (name)
                {
                    case "Standard": // Standarad
                        {
                            RfStringProperty property = new RfStringProperty(
                                "Standard_Washer_" + index.ToString(),
                                Strings.Standard,
                                groupName,
                            () => { return data.m_sStandard; });
                            // Standard and denomination are explicitly marked read-only. The
                            // properties below that pass only a getter receive no setter from this
                            // code.
                            property.SetReadOnly(true);
                            return property;
                        }
                    case "Name": // Denomination
                        {
                            RfStringProperty property = new RfStringProperty(
                                "Name_Washer_" + index.ToString(),
                                Strings.Denomination,
                                groupName,
                                () => { return data.m_sDenomination; });
                            property.SetReadOnly(true);
                            return property;
                        }
                    case "Height": // Высота
                        return new RfDoubleProperty(
                            "Height_Washer_" + index.ToString(),
                            Strings.SchematicProfile_Height,
                            groupName,
                            () => { return data.m_rHeight; });
                    case "Mass": // Mass
                        return new RfDoubleProperty(
                            "Mass_Washer_" + index.ToString(),
                            Strings.Mass,
                            groupName,
                            () => { return data.m_rMass; });
                    case "OuterDiam": // Внешний диаметр
                        return new RfDoubleProperty(
                            "OuterDiam_Washer_" + index.ToString(),
                            Strings.ExternalDiameter,
                            groupName,
                            () => { return data.m_rOuterDiameter; });
                    case "UpperCount": // Количество верхних шайб
                        // The count setters do not write into the copy. They pass the copy and the
                        // count index to the parent's SetComponentCount and return its result.
                        return new RfIntProperty(
                            "UpperCount_Washer_" + index.ToString(),
                            Strings.NumberOfWashersAtTheBoltHead,
                            groupName,
                            () => data.GetCount(0),
                            (value) => parent.SetComponentCount(data, 0, value));
                    case "LowerCount": // Количество нижних шайб
                        return new RfIntProperty(
                            "LowerCount_Washer_" + index.ToString(),
                            Strings.NumberOfWashersBeforeNut,
                            groupName,
                            () => data.GetCount(1),
                            (value) =>
                                {
                                    // Same route as UpperCount, with count index 1.
                                    bool res = parent.SetComponentCount(data, 1, value);
                                    return res;
                                });
                    case "MarkNote":
                        {
                            // The getter calls GetMarkNoteValue, so the value reflects the flags
                            // at the time it is read. SetBrowsable(false) keeps it out of the
                            // property list.
                            RfStringProperty property = new RfStringProperty(
                               "MarkNote_Washer_" + index.ToString(),
                               "Mark Note",
                               groupName,
                               () => { return data.GetMarkNoteValue(parent); });
                            property.SetBrowsable(false);
                            return property;
                        }
                    case "PresClass":
                        return new RfDoubleProperty(
                            "PresClass_Washer_" + index.ToString(),
                            Strings.Rf_StrengthClass,
                            groupName,
                            () => { return data.m_rPresClass; });
                    case "TechPrm":
                        return new RfStringProperty(
                            "TechPrm_Washer_" + index.ToString(),
                            Strings.TechParameters,
                            groupName,
                            () => { return data.m_sTechparams; });
                    case "Mark":
                        return new RfStringProperty(
                            "Mark_Washer_" + index.ToString(),
                            Strings.MarkKM,
                            groupName,
                            () => { return data.m_sMark; });
                    case "ObjDesc":
                        return new RfStringProperty(
                            "ObjDesc_Washer_" + index.ToString(),
                            Strings.DescrOfTheObject,
                            groupName,
                            () => { return data.m_sObjDescription; });
                    case "MarkType": // Тип обозначения
                        {
                            // The choices come from the parent's localized list of mark-note
                            // flags, and a change goes through parent.SetMarkFlags with this copy.
                            RfExclusiveLocalizedCollectionProperty<KmBoltedConnectionInstance.MarkNoteFlags> property =
                               new RfExclusiveLocalizedCollectionProperty<KmBoltedConnectionInstance.MarkNoteFlags>(
                               "MarkType_Washer_" + index.ToString(),
                               Strings.Rf_TypeOfDesignation,
                               groupName,
                               KmBoltedConnectionInstance.GetLocalizedMarkNoteFlags(),
                               () => { return data.m_dynamicData.MarkFlags; },
                               (value) => { return parent.SetMarkFlags(data, value); });
                            // The property is shown only when the parent's TypeOfMarkNote is
                            // non-zero.
                            property.SetBrowsable(parent.TypeOfMarkNote != 0);
                            return property;
                        }
                    default:
                        return null;
                }
            }

            #endregion
        }

        /// <summary>
        /// Mutable per-component state that washer struct copies share by reference: counts per
        /// position, mark-note flags and the id of a mark-note object.
        /// </summary>
        public class ComponentDymanicData : IMcStreamSerializable
        {
            #region Params
            private McObjectId m_markNoteId;
            public McObjectId MarkNoteID { get { return m_markNoteId; } }
            
            /// <summary>
            /// This field is public and is null when the constructor receives no array. The count
            /// methods read its Length, so it must be assigned before they are called.
            /// </summary>
            public int[] m_countsArr;

            /// <summary>
            /// New instances start with only the object-type flag, so by default GetMarkNoteValue
            /// shows the description unless the parent supplies its own note.
            /// </summary>
            private MarkNoteFlags m_markFlags = MarkNoteFlags.ObjectType;
            /// <summary>
            /// The array is stored as given, not copied, so the caller keeps a live reference to
            /// the counts.
            /// </summary>
            public ComponentDymanicData(int[] countArr = null)
            {
                m_countsArr = countArr;
            }
            public KmBoltedConnectionInstance.MarkNoteFlags MarkFlags
            {
                get
                {
                    return m_markFlags;
                }
                set
                {
                    // The setter routes through SetMarkFlags and discards whether the value
                    // changed.
                    SetMarkFlags(value);
                }
            }

            #endregion

            #region Getters and setters

            public int GetCount(int idx)
            {
                // Out-of-range indices read as 0 instead of throwing; for example, GetCount(2) on
                // a two-slot array returns 0.
                if (idx < 0 || idx >= m_countsArr.Length)
                    return 0;

                return m_countsArr[idx];
            }
            /// <summary>
            /// Sums all slots: counts {2, 1} give 3, and an empty array gives 0.
            /// </summary>
            public int GetTotalCount()
            {
                int count = 0;
                for (int i = 0; i < m_countsArr.Length; ++i)
                    count += m_countsArr[i];
                return count;
            }
            public int[] GetCountArray()
            {
                // Returns a copy, so callers cannot change the stored counts through it.
                // SetCountArray, by contrast, keeps the caller's own array.
                return (int[])m_countsArr.Clone();
            }
            public bool SetCountArray(int[] value)
            {
                // Null is refused and the current counts are kept; the new array's length is not
                // compared with the old one.
                if (value == null)
                    return false;

                m_countsArr = value;
                return true;
            }
            /// <summary>
            /// Returns true only on a real change. A negative value, an index outside the array or
            /// an unchanged value all leave the array untouched and return false.
            /// </summary>
            public bool SetCount(int idx, int value)
            {
                if (value < 0)
                    return false;
                if (idx < 0 || idx >= m_countsArr.Length)
                    return false;
                if (GetCount(idx) == value)
                    return false;

                m_countsArr[idx] = value;
                return true;
            }
            /// <summary>
            /// Same change-only contract as SetCount: setting the current flags again returns
            /// false.
            /// </summary>
            public bool SetMarkFlags(MarkNoteFlags value)
            {
                if (m_markFlags == value)
                    return false;

                m_markFlags = value;
                return true;
            }

            /// <summary>
            /// Stores the id of the associated mark-note object and returns false when it already
            /// matches.
            /// </summary>
            public bool SetMarkNoteId(McObjectId id)
            {
                if (id == m_markNoteId)
                    return false;

                m_markNoteId = id;
                return true;
            }
            #endregion

            #region Serialization

            /// <summary>
            /// Writes a version 1.0 block holding the mark-note id, the count array and the flags
            /// as an int; read takes them back in this order.
            /// </summary>
            public hresult write(McStream S)
            {
                S.PutVersion(1, 0);

                S.PutId(m_markNoteId, McObjectId.TypeModifier.UninitializedReferenceId);
                S.PutIntArr(m_countsArr);
                S.PutInt((int)m_markFlags);

                S.WriteVersionBlockEnd();
                return hresult.s_Ok;
            }

            /// <summary>
            /// Mirrors write. An unknown major version returns e_MakeMeProxy before any field is
            /// touched.
            /// </summary>
            public hresult read(McStream S)
            {
                short iSubobjMajor = 0;
                short iSubobjMinor = 0;
                if (!S.GetVersion(out iSubobjMajor,
                                  out iSubobjMinor))
                {
                    return hresult.e_MakeMeProxy;
                }
                if (iSubobjMajor != 1)
                {
                    return hresult.e_MakeMeProxy;
                }

                S.GetId(ref m_markNoteId);
                S.GetIntArr(ref m_countsArr);
                int iflag = 0;
                S.GetInt(out iflag);
                // The int is cast straight back to the flags type, so whatever bit combination was
                // written is restored as it was.
                m_markFlags = (KmBoltedConnectionInstance.MarkNoteFlags)iflag;

                S.ReadVersionBlockEnd();
                return hresult.s_Ok;
            }

            public bool SupportMcStreamSerialization()
            {
                return true;
            }
            #endregion

            /// <summary>
            /// Copies field values from another instance. The count array is shared rather than
            /// cloned, so a later SetCount on either instance changes both.
            /// </summary>
            internal void CopyFrom(ComponentDymanicData from)
            {
                // Copying an instance onto itself does nothing.
                if (ReferenceEquals(from, this))
                    return;

                m_countsArr = from.m_countsArr;
                m_markFlags = from.m_markFlags;
                m_markNoteId = from.m_markNoteId;
            }
        }

        public partial class IppDefinitionData : IMcStreamSerializable
        {
            /// <summary>
            /// The owning connection. Every Set method calls its TryModify before changing geometry
            /// state, and RecalcAssocParamsByPosition reads its ECS.
            /// </summary>
            protected readonly KmBoltedConnectionInstance m__parentObj;
            protected readonly IppDefinitionType m__defType;
            
            #region Params
            /// <summary>
            /// The stored placement; GetPosition, GetTransform and the base 2d projection all
            /// return it.
            /// </summary>
            private Matrix3d m_tfm = Matrix3d.Identity;
            private List<McObjectId> m_partsIDs = new List<McObjectId>();
            /// <summary>
            /// Reference geometry for edge-based placement: element 0 is the first edge and an
            /// optional element 1 is the second. Each must resolve to a line for the 2E
            /// calculations.
            /// </summary>
            private List<McGeomParam> m_assocParams = new List<McGeomParam>();
            /// <summary>
            /// Signed offset of the position from the first edge, measured along that edge's
            /// in-plane normal.
            /// </summary>
            private double m_param1;
            /// <summary>
            /// Signed offset from the second edge or, when there is no second edge, the parameter
            /// of the position along the first edge.
            /// </summary>
            private double m_param2;
            /// <summary>
            /// Bit 0 flips the first edge's normal and bit 1 flips the second, which sets the side
            /// each offset is measured toward.
            /// </summary>
            private byte m_sector;
            /// <summary>
            /// The plane positions are projected onto. If its geometry cannot be resolved, the
            /// associative parameters are treated as absent.
            /// </summary>
            private McObjectId m_targetPlaneId = McObjectId.Null;

            /// <summary>
            /// Depths indexed as [part, position1, position2]. RebuildDepthsArray sizes it to the
            /// part count and GetNumPositions; it starts as a single cell.
            /// </summary>
            protected double[,,] m_depthsArr = new double[1, 1, 1];
            #endregion

            /// <summary>
            /// The parent and definition type are fixed for the lifetime of the instance.
            /// </summary>
            public IppDefinitionData(KmBoltedConnectionInstance parent, IppDefinitionType defType)
            {
                m__parentObj = parent;
                m__defType = defType;
            }

            public virtual IppDefinitionType DefType
            {
                get
                {
                    return m__defType;
                }
            }

            /// <summary>
            /// Returns Null when there are no parts.
            /// </summary>
            public McObjectId FirstPartID
            {
                get
                {
                    if (m_partsIDs.Count <= 0)
                        return McObjectId.Null;
                    return m_partsIDs[0];
                }
            }

            public virtual McObjectId TargetPlaneId
            {
                get
                {
                    return m_targetPlaneId;
                }
            }

            /// <summary>
            /// Reads one depth or, when idxPart is below zero, the sum over all parts at that
            /// position: two parts with depths 3 and 5 at (0, 0) give 8. Any out-of-range index
            /// returns false with a depth of 0.
            /// </summary>
            public virtual bool GetDepth(out double depth, int idx1, int idx2, int idxPart = -1)
            {
                depth = 0.0;


                if (idx1 < 0 || idx2 < 0)
                    return false;

                // Position indices are checked before the part index, so a bad position fails even
                // in summing mode.
                if (idx1 >= m_depthsArr.GetLength(1) || idx2 >= m_depthsArr.GetLength(2))
                    return false;

                if (idxPart < 0)
                {
                    // With zero parts this loop does not run, and the method returns true with a
                    // depth of 0.
                    for (int i = 0; i < m_depthsArr.GetLength(0); ++i)
                        depth += m_depthsArr[i, idx1, idx2];
                    return true;
                }


                if (idxPart >= m_depthsArr.GetLength(0))
                    return false;

                depth = m_depthsArr[idxPart, idx1, idx2];
                return true;
            }
            /// <summary>
            /// Returns the single stored transform. It reports failure only when both indices are
            /// non-zero, so (0, 3) still returns m_tfm.
            /// </summary>
            public virtual bool GetPosition(out Matrix3d tfm, int idx1, int idx2)
            {
                if (idx1 != 0 && idx2 != 0)
                {
                    tfm = Matrix3d.Identity;
                    return false;
                }

                tfm = m_tfm;
                return true;
            }

            /// <summary>
            /// Переопределить в деталях, для которых обязательны
            /// альтернативные 2d-проекции
            /// </summary>
            public virtual List<Matrix3d> GetMatricesFor2dProjection(McParametricObject.ViewType projection)
            {
                // The base case yields a single projection matrix, the stored transform; overrides
                // can return several.
                return new List<Matrix3d> { m_tfm };
            }

            /// <summary>
            /// Base definitions have one position in each dimension, and this value sets the
            /// position dimensions of the depth array in RebuildDepthsArray.
            /// </summary>
            public virtual int GetNumPositions(int iDim)
            {
                return 1;
            }

            #region Getters and setters

            /// <summary>
            /// Returns a new list, but the McGeomParam objects inside it are the same instances.
            /// </summary>
            public virtual List<McGeomParam> GetAssocParams()
            {
                return new List<McGeomParam>(m_assocParams);
            }

            public double GetParam1()
            {
                return m_param1;
            }
            public double GetParam2()
            {
                return m_param2;
            }
            public Matrix3d GetTransform()
            {
                return m_tfm;
            }
            /// <summary>
            /// Builds a new list on each access, so editing it does not change the stored ids;
            /// SetPartsIDs is the way to replace them.
            /// </summary>
            public List<McObjectId> PartIds
            {
                get
                {
                    return new List<McObjectId>(m_partsIDs);
                }
            }
            public int PartsCount
            {
                get
                {
                    return m_partsIDs.Count;
                }
            }

            public int AssocParamsCount
            {
                get
                {
                    return m_assocParams.Count;
                }
            }

            #endregion



            #region Assoc stuff

            /// <summary>
            /// Returns true when the target plane still resolves and at least one parameter is
            /// non-null. An unresolvable plane makes every parameter count as absent.
            /// </summary>
            public bool HasAnyAssocParam()
            {
                // если плоскость сдвинется - то и ассоц. параметры бессмысленны
                if (Service.GetFEVGeometry(m_targetPlaneId,
                    FEVGeometryQueryMode.AnyPossible) == null)
                    return false;

                foreach (McGeomParam par in m_assocParams)
                {
                    if (par == null || par.IsNull)
                        continue;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The reverse of GetAssocTransform: takes the parent's current ECS origin and stores
            /// it as edge offsets in m_param1 and m_param2.
            /// </summary>
            public bool RecalcAssocParamsByPosition()
            {
                EntityGeometry plane_geom = Service.GetFEVGeometry(m_targetPlaneId, FEVGeometryQueryMode.AnyPossible);
                if (plane_geom == null)
                    return false;

                // Only a plane segment is accepted; any other geometry type returns false with
                // nothing changed.
                if (plane_geom.GeometryType != EntityGeomType.kPlaneSegment)
                    return false;

                Plane3d plane = plane_geom.Plane;

                Matrix3d curENU;
                m__parentObj.GetECS(out curENU);

                // Only the ECS origin is converted into parameters; its axes are not used.
                Point3d curOrigin = Point3d.Origin.TransformBy(curENU);

                bool succeeded = false;
                switch (m__defType)
                {
                    // TwoEdges and Fixed share the same edge-offset scheme.
                    case IppDefinitionType.TwoEdges:                      //2E
                    case IppDefinitionType.Fixed:
                        succeeded = RecalculateAssocParams2E(plane, curOrigin); break;
                }

                // succeeded stays false for definition types the switch does not handle.
                return succeeded;
            }
            /// <summary>
            /// Rebuilds the placement from the stored edge offsets. The computed point is projected
            /// onto the target plane, and the result uses the plane's X and Y axes with the plane
            /// normal as Z.
            /// </summary>
            public bool GetAssocTransform(out Matrix3d resTfm)
            {
                resTfm = Matrix3d.Identity;
                EntityGeometry plane_geom = Service.GetFEVGeometry(m_targetPlaneId, FEVGeometryQueryMode.AnyPossible);
                if (plane_geom == null)
                    return false;

                if (plane_geom.GeometryType != EntityGeomType.kPlaneSegment)
                    return false;

                Plane3d plane = plane_geom.Plane;

                Point3d p = Point3d.Origin;
                hresult res = hresult.e_Fail;
                switch (m__defType)
                {
                    case IppDefinitionType.TwoEdges:                      //2E
                    case IppDefinitionType.Fixed:
                        res = CalculatePosition2E(plane, out p); break;
                }

                // Definition types the switch does not handle leave res at e_Fail, so they return
                // false with the identity transform.
                if (res == hresult.e_Fail)
                    return false;

                // Projecting the point keeps the origin on the plane even if the edges do not lie
                // in it.
                p = plane.ClosestPointTo(p, KmUtil.Tol);
                Point3d planeOrigin = new Point3d();
                Vector3d xAxis = new Vector3d();
                Vector3d yAxis = new Vector3d();
                plane.GetCoordSystem(ref planeOrigin, ref xAxis, ref yAxis);
                // Orientation comes entirely from the plane's coordinate system, so rotation held
                // in m_tfm plays no part in this result.
                resTfm = Matrix3d.SetCoordinateSystem(p, xAxis, yAxis, plane.Normal);
                return true;
            }

            /// <summary>
            /// Converts a point on the plane into the two stored parameters. It returns false with
            /// nothing changed when there is no first edge, when that edge is not a line, or when
            /// the parent cannot be modified.
            /// </summary>
            private bool RecalculateAssocParams2E(Plane3d plane, Point3d position)
            {
                if (m_assocParams.Count == 0)
                    return false;

                position = plane.ClosestPointTo(position, KmUtil.Tol);

                EntityGeometry p = m_assocParams[0].GetGeometry();
                if (p == null || p.GeometryType != EntityGeomType.kLine)
                    return false;

                // TryModify runs after the first-edge checks and before any parameter is written.
                if (!m__parentObj.TryModify())
                    return false;

                Vector3d planeNorm = plane.Normal;
                LineSeg3d l = p.LineSeg;
                // The edge's in-plane normal is the plane normal crossed with the edge direction.
                // With plane normal +Z and an edge along +X it is +Y, so a point 5 units toward +Y
                // gives m_param1 = 5, or -5 when sector bit 0 is set.
                Vector3d n = planeNorm.CrossProduct(l.Direction);
                if ((m_sector & 1) != 0)
                    n = n.Negate();

                Point3d pointOnLine = l.ClosestPointTo(position, KmUtil.Tol);
                m_param1 = (position - pointOnLine).DotProduct(n);

                if (m_assocParams.Count > 1 && !m_assocParams[1].IsNull)
                {
                    EntityGeometry p2 = m_assocParams[1].GetGeometry();
                    if (p2 == null || p2.GeometryType != EntityGeomType.kLine)
                        return false;

                    LineSeg3d l2 = p2.LineSeg;
                    Vector3d n2 = planeNorm.CrossProduct(l2.Direction);
                    if ((m_sector & 2) != 0)
                        n2 = n2.Negate();

                    Point3d pointOnLine2 = l2.ClosestPointTo(position, KmUtil.Tol);
                    // Applies the same signed-distance rule against the second edge, flipped by
                    // sector bit 1.
                    m_param2 = (position - pointOnLine2).DotProduct(n2);
                }
                else
                {
                    // With a single edge, the second parameter is the foot point's parameter on
                    // the edge segment. CalculatePosition2E later evaluates it on the first line
                    // for Fixed.
                    Point3d closestPoint = l.ClosestPointTo(position, KmUtil.Tol);
                    m_param2 = l.ParamOf(closestPoint, KmUtil.Tol);
                }

                return true;
            }

            /// <summary>
            /// The inverse of RecalculateAssocParams2E: each edge line is shifted by its offset
            /// along its signed in-plane normal, and the two shifted lines are intersected.
            /// </summary>
            private hresult CalculatePosition2E(Plane3d plane, out Point3d point)
            {
                point = Point3d.Origin;
                // Without a first edge the result is e_Fail and the point stays at the origin.
                if (m_assocParams.Count == 0)
                    return hresult.e_Fail;

                Vector3d planeNorm = plane.Normal;

                EntityGeometry p = m_assocParams[0].GetGeometry();
                if (p == null || p.GeometryType != EntityGeomType.kLine)
                    return hresult.e_Fail;

                // The unbounded line is used, so the point may lie beyond the ends of the edge
                // segment.
                Line3d l = p.LineSeg.Line;
                Vector3d n = planeNorm.CrossProduct(l.Direction);
                if ((m_sector & 1) != 0)
                    n = n.Negate();

                Line3d l2;
                if (m_assocParams.Count > 1 && !m_assocParams[1].IsNull)
                {
                    // In the example with normal +Y and m_param1 = 5, the first line moves 5 units
                    // toward +Y.
                    Matrix3d disTfm = Matrix3d.Displacement(n * m_param1);
                    l.TransformBy(disTfm);

                    EntityGeometry p2 = m_assocParams[1].GetGeometry();
                    if (p2 == null || p2.GeometryType != EntityGeomType.kLine)
                        return hresult.e_Fail;

                    l2 = p2.LineSeg.Line;
                    Vector3d n2 = planeNorm.CrossProduct(l2.Direction);
                    if ((m_sector & 2) != 0)
                        n2 = n2.Negate();

                    disTfm = Matrix3d.Displacement(n2 * m_param2);
                    l2.TransformBy(disTfm);
                }
                else
                {
                    // A single edge is enough only for Fixed, where the point is the line point at
                    // m_param2 moved by m_param1 along the normal; TwoEdges returns e_Fail without
                    // a second edge.
                    if (m__defType == IppDefinitionType.Fixed)
                    {
                        point = l.EvalPoint(m_param2) + n * m_param1;
                        return hresult.s_Ok;
                    }
                    else
                        return hresult.e_Fail;
                }

                // When the shifted lines give no intersection within KmUtil.Tol, the result is
                // e_Fail.
                if (l.IntersectWith(l2, out point, KmUtil.Tol))
                    return hresult.s_Ok;

                return hresult.e_Fail;
            }
            #endregion

            #region Setters

            /// <summary>
            /// Returns -1 when the id is not in the list.
            /// </summary>
            public int GetPartIdx(McObjectId partId)
            {
                return m_partsIDs.FindIndex(x => x == partId);
            }

            /// <summary>
            /// An unchanged id returns false without touching the parent.
            /// </summary>
            public bool SetTargetPlaneId(McObjectId id)
            {
                if (m_targetPlaneId == id)
                    return false;

                // The parent is marked as geometrically modified before the value changes; the
                // return value of TryModify is not consulted here.
                m__parentObj.TryModify((uint)McDbObject.ObjChangesType.Geom);
                m_targetPlaneId = id;
                return true;
            }

            /// <summary>
            /// Replaces the whole list with the given items. Null is refused before the parent is
            /// touched, and an empty list clears the parameters.
            /// </summary>
            public bool SetAssocParams(List<McGeomParam> assocParams)
            {
                if (assocParams == null)
                    return false;

                m__parentObj.TryModify((uint)McDbObject.ObjChangesType.Geom);
                m_assocParams.Clear();
                m_assocParams.AddRange(assocParams);
                return true;
            }
            public bool SetParam1(double value)
            {
                // Values equal within Util.FEQ's tolerance count as unchanged and return false.
                if (Util.FEQ(value, m_param1))
                    return false;

                m__parentObj.TryModify((uint)McDbObject.ObjChangesType.Geom);
                m_param1 = value;
                return true;
            }
            public bool SetParam2(double value)
            {
                if (Util.FEQ(value, m_param2))
                    return false;

                m__parentObj.TryModify((uint)McDbObject.ObjChangesType.Geom);
                m_param2 = value;
                return true;
            }
            /// <summary>
            /// Replaces the part ids and then resizes the depth array to match; null is refused.
            /// </summary>
            public bool SetPartsIDs(List<McObjectId> value)
            {
                if (value == null)
                    return false;

                m__parentObj.TryModify((uint)McDbObject.ObjChangesType.Geom);
                m_partsIDs.Clear();
                m_partsIDs.AddRange(value);

                // Depths follow the part index, not the id: after the list is replaced, part i
                // keeps the depths that the old part i had.
                RebuildDepthsArray();

                return true;
            }
            /// <summary>
            /// Always reports a change, even when the matrix is the same.
            /// </summary>
            public bool SetTransform(Matrix3d value)
            {
                m__parentObj.TryModify((uint)McDbObject.ObjChangesType.Geom);
                m_tfm = value;
                return true;
            }

            /// <summary>
            /// Spreads a total depth evenly over all parts and positions. A total of 12 over three
            /// parts puts 4 in every cell, so GetDepth with idxPart -1 returns 12 again.
            /// </summary>
            public bool SetDepth(double rDepth)
            {
                m__parentObj.TryModify((uint)McDbObject.ObjChangesType.Geom);

                int count = m_depthsArr.GetLength(0);
                // With no parts the division is skipped and false is returned; TryModify has
                // already run by this point.
                if (count == 0)
                    return false;

                double depth = rDepth / count;

                int iDim1 = m_depthsArr.GetLength(1);
                int iDim2 = m_depthsArr.GetLength(2);

                for (int i = 0; i < count; ++i)
                    for (int j = 0; j < iDim1; ++j)
                        for (int k = 0; k < iDim2; ++k)
                            m_depthsArr[i, j, k] = depth;

                return true;
            }


            /// <summary>
            /// Builds a new [parts, positions, positions] array and keeps the old values wherever
            /// their indices still exist.
            /// </summary>
            protected void RebuildDepthsArray()
            {
                int iDim0 = GetNumPositions(0);
                int iDim1 = GetNumPositions(1);

                // At least one position per dimension, so the (0, 0) lookup below always has a
                // cell in the new array.
                iDim0 = Math.Max(iDim0, 1);
                iDim1 = Math.Max(iDim1, 1);

                double[,,] arrNew = new double[m_partsIDs.Count, iDim0, iDim1];
                int d0 = arrNew.GetLength(0);
                int d1 = arrNew.GetLength(1);
                int d2 = arrNew.GetLength(2);
                for (int i = 0; i < d0; ++i)
                {
                    for (int j = 0; j < d1; ++j)
                    {
                        for (int k = 0; k < d2; ++k)
                        {
                            // If a part existed before but lacks this position, its old (0, 0)
                            // value is used. A part beyond the old part count gets 0, because
                            // GetDepth sets depth to 0 before failing. For example, one old part
                            // with depth 4 resized to two parts gives 4 and 0.
                            double depth;
                            // если не получилось взять старое значение - берем значение позиции (0,0)
                            if (!GetDepth(out depth, j, k, i))
                            {
                                double depth00;
                                GetDepth(out depth00, 0, 0, i); // 0,0 должно работать в любом случае
                                depth = depth00;
                            }
                            arrNew[i, j, k] = depth;
                        }
                    }
                }
                // The array is swapped only after the loop, because GetDepth reads m_depthsArr
                // while the new array is being filled.
                m_depthsArr = arrNew;
            }
            #endregion
        }
    }
}
