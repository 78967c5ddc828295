/*
 * Holds two nested helpers of the reinforcement grid. InnerDistribution describes one bar
 * distribution direction: it builds the editable property descriptors, saves and restores its
 * fields through a keyed serializer and a versioned stream, makes drag grips, and keeps last-used
 * values in a RegStorage. Its property setters and grip drags do not write the distribution's
 * fields. They go through grid methods keyed by m__dirEnum, so the grid can apply its
 * restrictions. Grip drags switch the grid's Aligment for the length of one edit and then set it
 * back. CutContoursData keeps the cut polylines, an inside/outside flag and an overhang, and uses
 * them to offset contours and trim bar segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Renlelia;
using Renlelia.Settings;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase;
using Pelvira.Symbols;

using HRESULT = Pelvira.hresult;

using static McKM.Resources.Strings;

namespace McKM
{
    public partial class RfGridInstance :
        McOverlappedBase,
        IMcDynamicProperties,
        IRfGenericObjInst,
        IRfDependedObjectsUpdater
    {
        #region Inner Distribution

        public partial class InnerDistribution : IMcSerializable, IMcStreamSerializable
        {
            #region Dynamic Properties

            /// <summary>
            /// Builds one property descriptor for the panel, chosen by name. The zero-based idx
            /// goes into the internal name and idx + 1 goes into the display label. For example,
            /// name "barClass" with idx 0 gives internal name "barClass0" and label
            /// "&lt;ReinforceClass&gt; 1". Unknown names fall through both switches and return
            /// null.
            /// </summary>
            public RfDynamicProperty GetProperty(string name, string category, int idx)
            {
                int number = idx + 1;

                // gostsColl lists the standards allowed for this direction. gost is the entry that
                // matches the current RfStandard, and it is null when the current standard is not
                // in that list.
                var gostsColl = m__grid.Restrictions.GetAvailableReinfStandards(m__dirEnum);
                var gost = gostsColl.Find((g) => g.Standard == RfStandard);

                switch (name)
                {
                    case "rfMarkValue": // обязательный параметр, т.к. есть в рулетке параметров
                        // Getter-only descriptor with an empty category and hidden from the panel,
                        // so it only exposes the computed mark name.
                        var p = new RfStringProperty(
                            "rfMarkValue" + idx.ToString(),
                            "Mark Name" + number.ToString(),
                            "",
                            () => GetMarkName());
                        p.SetBrowsable(false);

                        return p;
                    case "DistrMNStr2": // обязательный параметр, т.к. есть в рулетке параметров
                        // Same hidden, getter-only pattern as rfMarkValue, but this one is placed
                        // in the given category.
                        var p2 = new RfStringProperty(
                            "DistrMNStr2" + idx.ToString(),
                            "Mark Str2" + number.ToString(),
                            category,
                            () => GetMarkName2());
                        p2.SetBrowsable(false);

                        return p2;

                    // Writes go to m__grid.SetBarStandard rather than to the field, so the grid
                    // can react to the change.
                    case "barStandard":
                        var p3 = new RfExclusiveCollectionProperty<string>(
                            "barStandard" + idx.ToString(),
                            string.Format("{0} {1}", ReinforceStandard, number),
                            category,
                            null,
                            () => RfStandard,
                            (value) => m__grid.SetBarStandard(m__dirEnum, value));
                        p3.AddExtendedAttribute(ExAttributesProperties.ReadOnlyDepend);
                        p3.SetValuesList(gostsColl.Select(g => g.Standard));
                        // With zero or one allowed standard there is nothing to pick, so the
                        // property is locked.
                        p3.SetReadOnly(gostsColl.Count < 2);

                        return p3;

                    case "barClass":
                        var p4 = new RfExclusiveCollectionProperty<string>(
                            "barClass" + idx.ToString(),
                            string.Format("{0} {1}", ReinforceClass, number),
                            category,
                            null,
                            () => RfClass,
                            (value) => m__grid.SetBarClass(m__dirEnum, value));
                        p4.AddExtendedAttribute(ExAttributesProperties.ReadOnlyDepend);
                        // The class list comes from the matched standard. If the current standard
                        // is not among the allowed ones, the property stays locked and gets no
                        // value list.
                        if (gost != null)
                        {
                            var classes = gost.GostClasses;
                            p4.SetValuesList(classes);
                            p4.SetReadOnly(classes.Length < 2);
                        }
                        else
                            p4.SetReadOnly(true);

                        return p4;

                    case "barDiameter":
                        var p5 = new RfExclusiveCollectionProperty<double>(
                            "barDiameter" + idx.ToString(),
                            string.Format("{0} d{1}", Resources.Strings.Diameter, number),
                            category,
                            null,
                            () => Diameter,
                            (value) => m__grid.SetBarDiameter(m__dirEnum, value));
                        p5.AddExtendedAttribute(ExAttributesProperties.ReadOnlyDepend);
                        if (gost != null)
                        {
                            // Diameters depend on the current class as well as on the standard. A
                            // change of class can therefore change this list.
                            var diams = gost.GetSortedDiameters(RfClass);
                            p5.SetValuesList(diams);
                            p5.SetReadOnly(diams.Length < 2);
                        }
                        else
                            p5.SetReadOnly(true);

                        return p5;

                    case "rfStepLng":
                        var p6 = new RfExclusiveCollectionProperty<double>(
                            "rfStepLng" + idx.ToString(),
                            string.Format("{0} s{1}", Step, number),
                            category,
                            null,
                            () => StepLength,
                            value => m__grid.SetDistrStep_SaveGridSize(m__dirEnum, value));
                        p6.AddExtendedAttribute(ExAttributesProperties.ReadOnlyDepend);

                        // availableSteps selects the editing mode. Null gives a free entry that
                        // stays editable. An empty array also gives free entry. One value locks
                        // the field with an exclusive list. Two or more values give an editable
                        // exclusive list.
                        var availableSteps = m__grid.Restrictions.GetAvailableSteps(m__dirEnum);
                        
                        p6.SetReadOnly(availableSteps != null && availableSteps.Length == 1);
                        p6.SetValuesList(availableSteps);
                        p6.SetStandardValueType((availableSteps == null || availableSteps.Length == 0)
                            ? McDynamicProperty.StandardValueTypeEnum.NonExclusive
                            : McDynamicProperty.StandardValueTypeEnum.Exclusive);

                        return p6;

                    case "rfAddStep":
                        var p7 = new RfDoubleProperty(
                            "rfAddStep" + idx.ToString(),
                            string.Format("{0} s{1}", Resources.Strings.AdditionalStep, number),
                            category,
                            () => AdditionalStep,
                            value => m__grid.SetDistrAdditionalStep(m__dirEnum, value));
                        p7.AddExtendedAttribute(ExAttributesProperties.ReadOnlyDepend);

                        // Additional steps are used only to decide the read-only state; no value
                        // list is attached. Exactly one allowed value locks the field.
                        var availableAdditionalSteps = m__grid.Restrictions.GetAvailableAdditionalSteps(m__dirEnum);
                        p7.SetReadOnly(availableAdditionalSteps != null && availableAdditionalSteps.Length == 1);
                        return p7;

                    case "rfElsCount":
                        var p8 = new RfIntProperty(
                            "rfElsCount" + idx.ToString(),
                            string.Format("{0} {1}", BarsCount, number),
                            category,
                            () => ElementsCount,
                            value => m__grid.SetDistrElementsCount(m__dirEnum, value));
                        p8.AddExtendedAttribute(ExAttributesProperties.ReadOnlyDepend);
                        return p8;

                    case "rfVertDispl":
                        // Reads and writes the grid-level VerticalDisplacement, not a
                        // per-distribution value. Both directions therefore share one value.
                        var p9 = new RfDoubleProperty(
                            "rfVertDispl" + idx.ToString(),
                            string.Format("{0} {1}", Displacement, number),
                            category,
                            () => m__grid.VerticalDisplacement,
                            m__grid.SetVerticalDisplacement);
                        p9.AddExtendedAttribute(ExAttributesProperties.ReadOnlyDepend);

                        // Only direction 0 of a LightOffset grid shows this property and allows
                        // edits. Every other combination hides it and locks it.
                        bool onlyForFirst = m__dirEnum == 0 && (m__grid.GridType == RfGridType.LightOffset);
                        p9.SetBrowsable(onlyForFirst);
                        p9.SetReadOnly(!onlyForFirst);
                        return p9;

                    case "rfMassPerUnit":
                        // Hidden, getter-only value for the mass per unit.
                        var p10 = new RfDoubleProperty(
                            "rfMassPerUnit" + idx.ToString(),
                            "Distr Mass P.U." + number.ToString(),
                            category,
                            () => MassPerUnit);
                        p10.SetBrowsable(false);
                        return p10;

                    case "rfBarLng":
                        // Hidden, getter-only value for the bar length, taken from GetBarLength.
                        var p11 = new RfDoubleProperty(
                            "rfBarLng" + idx.ToString(),
                            "Bar Length " + number.ToString(),
                            category,
                            () => GetBarLength());
                        p11.SetBrowsable(false);

                        return p11;

                    default:
                        {
                            // Overhang names are handled here. Direction 0 uses top/bottom labels,
                            // and any other direction uses left/right.
                            bool top = m__dirEnum == 0;
                            string strLeft = Rf_LeftOverhang;
                            string strRight = Rf_RightOverhang;
                            if (top)
                            {
                                strLeft = Rf_TopOverhang;
                                strRight = Rf_BottomOverhang;
                            }

                            var oppoDir = RfGridInstance.GetOppostiteDirection(m__dirEnum);

                            // Allowed overhang values come from the restrictions of the opposite
                            // direction. They follow the same null, empty and single-value rules
                            // as the step list above.
                            var offsets = m__grid.Restrictions.GetAvailableOffsets(oppoDir);
                            bool readOnly = offsets != null && offsets.Length == 1;
                            var tipMode = offsets == null || offsets.Length == 0
                                ? McDynamicProperty.StandardValueTypeEnum.NonExclusive
                                : McDynamicProperty.StandardValueTypeEnum.Exclusive;
                            switch (name)
                            {
                                case "rfLOverh":
                                    // The true flag selects the left (or top) overhang in both the
                                    // getter and the setter.
                                    var p12 = new RfExclusiveCollectionProperty<double>(
                                        "rfLOverh" + idx.ToString(),
                                        string.Format("{0} {1}", strLeft, number),
                                        category,
                                        null,
                                        () => m__grid.GetDistrOverhang(m__dirEnum, true),
                                        value => m__grid.SetDistrOverhang(m__dirEnum, value, true));
                                    p12.AddExtendedAttribute(ExAttributesProperties.ReadOnlyDepend);
                                    p12.SetReadOnly(readOnly);
                                    p12.SetValuesList(offsets);
                                    p12.SetStandardValueType(tipMode);
                                    return p12;

                                case "rfROverh":
                                    // The false flag selects the right (or bottom) overhang.
                                    var p13 = new RfExclusiveCollectionProperty<double>(
                                        "rfROverh" + idx.ToString(),
                                        string.Format("{0} {1}", strRight, number),
                                        category,
                                        null,
                                        () => m__grid.GetDistrOverhang(m__dirEnum, false),
                                        value => m__grid.SetDistrOverhang(m__dirEnum, value, false));
                                    p13.AddExtendedAttribute(ExAttributesProperties.ReadOnlyDepend);
                                    p13.SetReadOnly(readOnly);
                                    p13.SetValuesList(offsets);
                                    p13.SetStandardValueType(tipMode);
                                    return p13;

                                default:
                                    // Any name not matched in either switch returns null, so
                                    // callers must check the result.
                                    return null;
                            }
                        }
                }
            }

            #endregion

            /// <summary>
            /// Writes keyed format version 2.0. A null info gives e_InvalidArg. The keyed format
            /// carries no offset dimensions, mark note id or dimensions-side flag, so those are
            /// rebuilt with defaults on load.
            /// </summary>
            public HRESULT OnMcSerialization(McSerializationInfo info)
            {
                if (info == null)
                    return hresult.e_InvalidArg;

                info.Add("Major", 2);
                info.Add("Minor", 0);

                info.Add("Standard", m_sRfStandard);
                info.Add("Class", m_sRfClass);
                info.Add("rDiameter", m_rDiameter);
                info.Add("rMassPU", m_rMassPerUnit);
                info.Add("StartOffs", m_rStartOffset);
                info.Add("EndOffs", m_rEndOffset);
                info.Add("rAddStep", m_rAdditionalStep);
                info.Add("iStepsCnt", m_iStepsCount);
                info.Add("rStep", m_rStep);
                info.Add("rVertDisp", m_rVerticalDisplacement);

                // Each id is copied out of the array, flagged as a hard reference, and stored back
                // into the array that is serialized.
                var dimIds = m_listDimensionsIds.ToArray();
                for (int i = 0; i < dimIds.Length; ++i)
                {
                    var id = dimIds[i];
                    id.IsHardRef = true;
                    dimIds[i] = id;
                }

                info.Add("DimsIds", dimIds);

                return hresult.s_Ok;
            }

            /// <summary>
            /// Accepts only major version 2; the minor value is read but not checked. Fields are
            /// assigned as they are read, so an early e_Fail leaves the fields read before it
            /// already replaced.
            /// </summary>
            public HRESULT OnMcDeserialization(McSerializationInfo info)
            {
                if (info == null)
                    return hresult.e_InvalidArg;

                if (!info.GetValue("Major", out int major))
                    return hresult.e_Fail;
                if (!info.GetValue("Minor", out int minor))
                    return hresult.e_Fail;

                if (major != 2)
                    return hresult.e_Fail;

                if (!info.GetValue("Standard", out m_sRfStandard))
                    return hresult.e_Fail;
                if (!info.GetValue("Class", out m_sRfClass))
                    return hresult.e_Fail;
                if (!info.GetValue("rDiameter", out m_rDiameter))
                    return hresult.e_Fail;
                if (!info.GetValue("rMassPU", out m_rMassPerUnit))
                    return hresult.e_Fail;
                if (!info.GetValue("StartOffs", out m_rStartOffset))
                    return hresult.e_Fail;
                if (!info.GetValue("EndOffs", out m_rEndOffset))
                    return hresult.e_Fail;
                if (!info.GetValue("rAddStep", out m_rAdditionalStep))
                    return hresult.e_Fail;
                if (!info.GetValue("iStepsCnt", out m_iStepsCount))
                    return hresult.e_Fail;
                if (!info.GetValue("rStep", out m_rStep))
                    return hresult.e_Fail;
                if (!info.GetValue("rVertDisp", out m_rVerticalDisplacement))
                    return hresult.e_Fail;

                if (!info.GetValue("DimsIds", out McObjectId[] dimIds))
                    return hresult.e_Fail;

                // Offset dimensions are padded with one zero per dimension id. This keeps the two
                // lists the same length, which write relies on when it emits both.
                m_listDimensionsIds.Clear();
                m_listOffsetDimensions.Clear();
                for (int i = 0; i < dimIds.Length; i++)
                {
                    m_listDimensionsIds.Add(dimIds[i]);
                    m_listOffsetDimensions.Add(0);
                }

                return hresult.s_Ok;
            }

            /// <summary>
            /// Reads major 3 or 4, and the minor number gates the trailing fields. Minor 0 gives
            /// zero offsets, keeps the mark note and sets the side flag to true. Minor 1 adds the
            /// offsets array. Minor 2 adds the mark note id. Minor 3 adds the side flag. Field
            /// order must match write exactly. The return codes from the individual Get calls are
            /// not checked.
            /// </summary>
            public HRESULT read(McStream S)
            {
                if (!S.GetVersion(out short major, out short minor))
                    return hresult.e_Fail;

                if (major != 3 && major != 4)
                    return hresult.e_Fail;

                S.GetString(out m_sRfStandard);
                S.GetString(out m_sRfClass);
                S.GetDouble(out m_rDiameter);
                S.GetDouble(out m_rMassPerUnit);
                S.GetDouble(out m_rStartOffset);
                S.GetDouble(out m_rEndOffset);
                S.GetDouble(out m_rAdditionalStep);
                S.GetInt(out m_iStepsCount);
                S.GetDouble(out m_rStep);
                S.GetDouble(out m_rVerticalDisplacement);

                S.GetIdArr(out McObjectId[] arrDimsIds);
                m_listDimensionsIds.Clear();
                m_listOffsetDimensions.Clear();
                for (int i = 0; i < arrDimsIds.Length; i++)
                {
                    m_listDimensionsIds.Add(arrDimsIds[i]);

                    // Old streams with minor 0 have no offset array, so one zero is added per id
                    // to keep the lists parallel.
                    if (minor == 0)
                        m_listOffsetDimensions.Add(0);
                }

                if (minor > 0)
                {
                    S.GetDoubleArr(out double[] arrOffsetDims);
                    // The offsets are appended as stored. Their count matches the ids only because
                    // write emits both lists together.
                    m_listOffsetDimensions.AddRange(arrOffsetDims);
                }

                // m_markNoteId is passed by ref. Streams below minor 2 leave its current value
                // untouched.
                if (minor > 1)
                    S.GetId(ref m_markNoteId);

                if (minor > 2)
                    S.GetBool(out m_bDimensionsSide);
                else
                    m_bDimensionsSide = true;

                // Only major 4 streams end with a version block marker; major 3 streams stop after
                // the last field.
                if (major >= 4)
                    S.ReadVersionBlockEnd();

                return hresult.s_Ok;
            }

            /// <summary>
            /// Always writes version 4.3 with every optional field. That means read must keep
            /// handling major 4 with minor 3, and the field order here fixes the format.
            /// </summary>
            public HRESULT write(McStream S)
            {
                S.PutVersion(4, 3);

                S.PutString(m_sRfStandard);
                S.PutString(m_sRfClass);
                S.PutDouble(m_rDiameter);
                S.PutDouble(m_rMassPerUnit);
                S.PutDouble(m_rStartOffset);
                S.PutDouble(m_rEndOffset);
                S.PutDouble(m_rAdditionalStep);
                S.PutInt(m_iStepsCount);
                S.PutDouble(m_rStep);
                S.PutDouble(m_rVerticalDisplacement);

                // As in OnMcSerialization, the ids written to the stream are flagged as hard
                // references inside the array.
                var arrDimsIds = m_listDimensionsIds.ToArray();
                for (int i = 0; i < arrDimsIds.Length; i++)
                {
                    var id = arrDimsIds[i];
                    id.IsHardRef = true;
                    arrDimsIds[i] = id;
                }
                S.PutIdArr(arrDimsIds);
                S.PutDoubleArr(m_listOffsetDimensions.ToArray());

                // The mark note id goes out with the MARK_SUPPORTED modifier. Its position must
                // stay between the offsets array and the side flag.
                S.PutId(m_markNoteId, McObjectId.TypeModifier.MARK_SUPPORTED);

                S.PutBool(m_bDimensionsSide);

                S.WriteVersionBlockEnd();

                return hresult.s_Ok;
            }

            public bool SupportMcStreamSerialization()
            {
                return true;
            }

            #region Grip Points

            /// <summary>
            /// Builds the drag handles for this distribution. Positions are computed in local grid
            /// coordinates as signed distances along m__vDirection from the middle of the
            /// distribution, then mapped to world space through matAligm. The steps-count grip at
            /// the end is always present. The start, step and overhang grips exist only when
            /// StepsCount &gt; 0.
            /// </summary>
            internal List<McBaseGrip> GetGripPoints()
            {
                var listGrips = new List<McBaseGrip>();

                Matrix3d matEcs;
                m__grid.GetECS(out matEcs); // в глобальной
                // tfmInv is captured by the step grip so drag offsets can be brought back from
                // world to local coordinates.
                var tfmInv = matEcs.Inverse(); // из глобальной
                var matAligm = m__grid.GetALigmentOffsetMatrix().PreMultiplyBy(matEcs); // из локальной с учётом выравнивания в глобальную
                var gridAligm = m__grid.Aligment; // выравнивание грида
                var vDir = m__vDirection.TransformBy(matEcs); // в глобальной

                // грипы для параметров распределения

                double distLng = GetDistribLength();
                // Example: a distribution 1000 long with EndOffset 50 gives off = 500 - 50 = 450.
                // A positive AdditionalStep of 100 pulls it in to 350, because a positive
                // additional step sits at the end side.
                double off = distLng * 0.5 - EndOffset; // локальные координаты
                if (Util.FGT(AdditionalStep, 0))
                {
                    off -= AdditionalStep;
                }
                var ptEnd = (m__vDirection * off).GetVectorAsPoint(); // в локальной

                var gripStepElsCount = GetStepsCountGrip(ptEnd.TransformBy(matAligm), m__vDirection, RfAlignmentMode.LeftBottom, matEcs);
                listGrips.Add(gripStepElsCount);

                if (StepsCount > 0)
                {
                    // A negative AdditionalStep sits at the start side, so its magnitude is
                    // subtracted here. For example, 500 - 50 - |-100| = 350, measured along
                    // -m__vDirection.
                    off = distLng * 0.5 - StartOffset;
                    if (Util.FLT(AdditionalStep, 0))
                    {
                        off -= Math.Abs(AdditionalStep);
                    }
                    var pt = (-m__vDirection * off).GetVectorAsPoint(); // в локальной

                    var gripStartStepElsCount = GetStepsCountGrip(pt.TransformBy(matAligm), -m__vDirection, RfAlignmentMode.RightTop, matEcs);
                    listGrips.Add(gripStartStepElsCount);

                    // The step grip sits one StepLength inward from the first bar. The overhang
                    // grips below reuse this same pt.
                    off -= StepLength;
                    pt = (-m__vDirection * off).GetVectorAsPoint(); // в локальной
                    // No step grip is created in FiniteBars presentation mode.
                    if (m__grid.m_presentationMode != RfPresentationMode.FiniteBars)
                    {
                        var gripStep = new McSmartGrip<RfGridInstance>(pt.TransformBy(matAligm));

                        gripStep.Appearance = McBaseGrip.GripAppearance.Triangle;
                        gripStep.Direction = vDir;
                        gripStep.Color = Color.Green;
                        // The drag is projected onto the local direction and added to the current
                        // step, with the grid temporarily aligned LeftBottom. The value restored
                        // afterwards is gridAligm, captured when the grips were built, not the
                        // alignment at drag time.
                        gripStep.MoveGrip = (obj, grip, offs) =>
                        {
                            /* Move Step */
                            var currDistr = obj.GetDistribution(m__dirEnum);
                            offs = offs.TransformBy(tfmInv);

                            double step = m__vDirection.DotProduct(offs);

                            obj.Aligment = RfAlignmentMode.LeftBottom;
                            obj.SetDistrStep(m__dirEnum, currDistr.StepLength + step);
                            obj.Aligment = gridAligm; // восстановить параметры
                        };

                        listGrips.Add(gripStep);
                    }

                    // The overhang grips sit half a BarLength to each side of pt, perpendicular to
                    // the distribution direction. The point on the negative side is passed start =
                    // false, and the point on the positive side start = true.
                    var vPerp = m__vDirection.GetPerpendicularVector(); // локальные
                    var distrbBarLength = BarLength;
                    var ptOverhangStart = pt - vPerp * distrbBarLength * 0.5; // в локальной
                    var gripOverhangStart = GetOverhangGrip(ptOverhangStart.TransformBy(matAligm), m__vDirection, matEcs, false);
                    listGrips.Add(gripOverhangStart);

                    var ptOverhangEnd = pt + vPerp * distrbBarLength * 0.5; // в локальной
                    var gripOverhangEnd = GetOverhangGrip(ptOverhangEnd.TransformBy(matAligm), -m__vDirection, matEcs, true);
                    listGrips.Add(gripOverhangEnd);
                }

                return listGrips;
            }

            /// <summary>
            /// Builds a grip that changes the element count by drag. Both the restore alignment and
            /// the inverse transform are captured now and reused on every drag.
            /// </summary>
            McSmartGrip<RfGridInstance> GetStepsCountGrip(Point3d pos, Vector3d localDir, RfAlignmentMode moveAligment, Matrix3d tfm)
            {
                var backupAligm = m__grid.Aligment;
                var tfmInv = tfm.Inverse();

                var grip = new McSmartGrip<RfGridInstance>(pos);
                grip.Appearance = McBaseGrip.GripAppearance.Triangle | McBaseGrip.GripAppearance.BigSquare;
                grip.Direction = localDir.TransformBy(tfm);
                grip.Color = Color.Green;
                grip.MoveGrip = (obj, gr, offs) =>
                {
                    /* Move StepsCount */
                    var currDistr = obj.GetDistribution(m__dirEnum);

                    offs = offs.TransformBy(tfmInv); // из глобальной в локальную

                    // projection local dir to dimension length
                    double offLen = localDir.DotProduct(offs);
                    // The drag length along localDir is added to the current span of the steps.
                    // The span is then converted to a whole number of steps by truncation.
                    double step = currDistr.StepsRange + offLen;

                    obj.Aligment = moveAligment;

                    // Example: StepsRange 800, drag 130 and StepLength 200 give 930 / 200 = 4.65,
                    // which truncates to 4, so 5 elements. A total of -250 gives -1.25, which
                    // truncates to -1, so 0 elements are requested.
                    int iSteps = (int)(step / currDistr.StepLength);
                    obj.SetDistrElementsCount(m__dirEnum, iSteps + 1);

                    obj.Aligment = backupAligm; // восстановить параметры
                };

                return grip;
            }

            /// <summary>
            /// Builds an overhang grip. A non-zero grid type in the Top direction edits with Center
            /// alignment. Every other case edits with the alignment mode nearest to the
            /// perpendicular vector.
            /// </summary>
            McSmartGrip<RfGridInstance> GetOverhangGrip(Point3d pos, Vector3d vLocalDir, Matrix3d tfm, bool start)
            {
                var vPerp = vLocalDir.GetPerpendicularVector(); // локальные
                RfAlignmentMode moveAligment;
                if ((m__grid.GridType != 0) && (m__dirEnum == RfGridDistribDirection.Top))
                    moveAligment = RfAlignmentMode.Center;
                else
                    moveAligment = GetClosestAligmentMode(vPerp.GetVectorAsPoint());

                var backupAligm = m__grid.Aligment;
                var tfmInv = tfm.Inverse();
                double mirr = 1;
                // Under a mirroring transform the shown arrow is flipped, so it still points the
                // way the overhang grows.
                if (tfm.IsMirroring())
                    mirr = -1;

                var grip = new McSmartGrip<RfGridInstance>(pos);
                grip.Appearance = McBaseGrip.GripAppearance.Arrow | McBaseGrip.GripAppearance.Arrow;
                grip.Direction = vLocalDir.TransformBy(tfm) * mirr;
                grip.MoveGrip = (obj, gr, offs) =>
                {
                    offs = offs.TransformBy(tfmInv); // из глобальной в локальную

                    // Only the part of the drag along -vPerp counts, and it is added to the
                    // current overhang of the chosen end.
                    double offLen = -vPerp.DotProduct(offs); // проекция на локальную перпендикулярную ось грида

                    obj.Aligment = moveAligment; // выравнивание по краю грида

                    double dOverh = obj.GetDistrOverhang(m__dirEnum, start);
                    obj.SetDistrOverhang(m__dirEnum, dOverh + offLen, start);
                    obj.Aligment = backupAligm; // восстановить параметры
                };

                return grip;
            }

            #endregion

            #region Save/Load Last Parameters

            /// <summary>
            /// Stores the values under keys with the index appended, for example "DistrClass_0".
            /// Mass per unit, dimension ids, the mark note and the side flag are not stored.
            /// </summary>
            internal void WriteToRegister(RegStorage rs, int idx)
            {
                rs["DistrStandard_" + idx.ToString()] = m_sRfStandard;
                rs["DistrClass_" + idx.ToString()] = m_sRfClass;
                rs["DistrDiam_" + idx.ToString()] = Diameter;
                rs["DistrAddStep_" + idx.ToString()] = m_rAdditionalStep;
                rs["DistrSteps_" + idx.ToString()] = m_iStepsCount;
                rs["DistrStepLng_" + idx.ToString()] = m_rStep;
                rs["DistrVertDispl_" + idx.ToString()] = m_rVerticalDisplacement;
                rs["DistrOffStart_" + idx.ToString()] = m_rStartOffset;
                rs["DistrOffEnd_" + idx.ToString()] = m_rEndOffset;
            }

            /// <summary>
            /// Standard, class and diameter go through the grid setters in this order. GetProperty
            /// shows why: classes come from the standard and diameters from the class. Missing keys
            /// for the first three use the hard-coded fallbacks below.
            /// </summary>
            internal void ReadFromRegister(RegStorage rs, int idx)
            {
                string defStandard = "ГОСТ 5781-82";
                string defClass = "А-III (А400)";
                double defDiam = 10;

                m__grid.SetBarStandard(m__dirEnum, rs.GetStringOrDefault("DistrStandard_" + idx.ToString(), defStandard));
                m__grid.SetBarClass(m__dirEnum, rs.GetStringOrDefault("DistrClass_" + idx.ToString(), defClass));
                m__grid.SetBarDiameter(m__dirEnum, rs.GetDoubleOrDefault("DistrDiam_" + idx.ToString(), defDiam));

                // A missing additional step falls back to 0. Every later key falls back to the
                // current value, so absent entries leave it unchanged.
                AdditionalStep = rs.GetDoubleOrDefault("DistrAddStep_" + idx.ToString(), 0);
                StepsCount = rs.GetIntOrDefault("DistrSteps_" + idx.ToString(), StepsCount);
                StepLength = rs.GetDoubleOrDefault("DistrStepLng_" + idx.ToString(), StepLength);
                VerticalDisplacement = rs.GetDoubleOrDefault("DistrVertDispl_" + idx.ToString(), VerticalDisplacement);
                StartOffset = rs.GetDoubleOrDefault("DistrOffStart_" + idx.ToString(), StartOffset);
                EndOffset = rs.GetDoubleOrDefault("DistrOffEnd_" + idx.ToString(), EndOffset);

                // The fields were set directly without restriction checks, so the grid is fitted
                // to all restrictions afterwards.
                m__grid.FitGridToAllRestrictions();
            }

            #endregion
        }

        #endregion

        public partial class CutContoursData : IMcSerializable, IMcStreamSerializable
        {
            /// <summary>
            /// Owning grid. TryModify and the rebuild flags are called on it.
            /// </summary>
            public readonly RfGridInstance m__grid;

            /// <summary>
            /// Cut polylines as given by the caller; they are closed against the grid bounds only
            /// when offsets are built.
            /// </summary>
            List<Polyline3d> m_cutContours = new List<Polyline3d>();
            bool m_bInside = true;
            double m_rOverhang = 0;

            public bool IsInside => m_bInside;
            public double Overhang => m_rOverhang;

            public CutContoursData(RfGridInstance grid)
            {
                m__grid = grid;
            }

            /// <summary>
            /// The tolerance is doubled and made negative when cutting inside, and the overhang is
            /// then subtracted. With tolerance t and overhang h, inside cutting uses offset -2t - h
            /// and outside cutting uses 2t - h. The segments are then cut against those offset
            /// contours, keeping the side set by m_bInside.
            /// </summary>
            public List<LineSeg3d> CutSegmentsApplyOverhangs(ICollection<LineSeg3d> segms)
            {
                double dTol = KmUtil.dTol * 2;
                if (m_bInside)
                    dTol = -dTol;

                var offsetContours = GetContoursWithOffset(dTol - m_rOverhang);
                var listCutSegms = RfUtil.CutLineSegments(segms, offsetContours, m_bInside);

                return listCutSegms;
            }

            /// <summary>
            /// Changes the given segments in place. Each endpoint that lies on any contour within
            /// KmUtil.Tol is moved outward along the segment by rOverhang. For example, segment
            /// (0,0)-(10,0) with its start on a contour and r = 2 gets a start of (-2,0), and a
            /// negative r shortens it instead. An overhang of zero does nothing.
            /// </summary>
            public static void ApplyOverhangs(ICollection<LineSeg3d> segms, ICollection<Polyline3d> contours, double rOverhang)
            {
                if (Util.FEQ(rOverhang, 0))
                    return;

                foreach (var seg in segms)
                {
                    var vDir = (seg.EndPoint - seg.StartPoint).GetNormal();
                    if (contours.Any(pl => pl.IsOn(seg.StartPoint, KmUtil.Tol)))
                        seg.StartPoint -= vDir * rOverhang;
                    if (contours.Any(pl => pl.IsOn(seg.EndPoint, KmUtil.Tol)))
                        seg.EndPoint += vDir * rOverhang;
                }
            }

            List<Polyline3d> GetContoursWithOffset(double rOffset)
            {
                // Отсчитываем смещение от замкнутых контуров.
                // Если один из незамкнутых контуров был смещён (внутрь или наружу) и смещение успешло, результат смещения незамкнутых контуров добавляем в список

                var polyOffsetData = new Polyline3d.PolylineOffsetData()
                {
                    Distance = rOffset,
                    ExtensionType = GeOffsetCrvExtType.Fillet,
                    Tolerance = KmUtil.Tol,
                };
                // The grid's local bound is used to close each open cut contour into a polygon.
                var gridBlock = m__grid.GetGridLocalBound();

                var listOffsetContours = new List<Polyline3d>();
                // vNormal is passed by ref and carried from one contour to the next.
                Vector3d vNormal = default;
                foreach (var contour in m_cutContours)
                {
                    var plCut = RfUtil.MakeClosedPolyline(contour, gridBlock);

                    // The normal is flipped for counter-clockwise polylines so that a given sign
                    // of the distance offsets every contour toward the same side.
                    if (!plCut.IsClockWise(ref vNormal, polyOffsetData.Tolerance))
                    {
                        vNormal = -vNormal;
                    }

                    polyOffsetData.Normal = vNormal;
                    // polyOffsetData is shared across iterations, so the previous contour's result
                    // must be cleared first.
                    polyOffsetData.Result.Clear();

                    if (Util.FEQ(rOffset, 0))
                    {
                        listOffsetContours.Add(plCut);
                    }
                    else
                    {
                        plCut.GetTrimmedOffset(polyOffsetData);
                        // When the offset yields nothing, the unoffset closed contour is kept, so
                        // every input contour still contributes at least one polyline.
                        if (polyOffsetData.Result.Count == 0)
                            listOffsetContours.Add(plCut);
                        else
                            listOffsetContours.AddRange(polyOffsetData.Result);
                    }
                }

                return listOffsetContours;
            }

            /// <summary>
            /// Wraps each stored cut contour, as stored and without closing or offset, into an
            /// EntityGeometry.
            /// </summary>
            public EntityGeometry[] GetGeometry()
            {
                return m_cutContours.Select(pl => new EntityGeometry(pl)).ToArray();
            }

            /// <summary>
            /// Replaces all contours. It returns false and changes nothing when the list is null or
            /// empty, or when the grid refuses modification. Unlike SetInside, it raises no rebuild
            /// flags.
            /// </summary>
            public bool SetContours(List<Polyline3d> contours)
            {
                if (contours == null || contours.Count == 0)
                    return false;

                if (!m__grid.TryModify())
                    return false;

                m_cutContours.Clear();
                m_cutContours.AddRange(contours);

                return true;
            }

            /// <summary>
            /// Returns false when the value is unchanged or the grid refuses modification.
            /// Otherwise it stores the value and marks the grid geometry as changed and due for
            /// rebuild.
            /// </summary>
            public bool SetInside(bool value)
            {
                if (value == m_bInside)
                    return false;

                if (!m__grid.TryModify())
                    return false;

                m_bInside = value;
                m__grid.m_StateFlags |= RfStateFlags.GeometryChanged;
                m__grid.m__bRebuildGeometry = true;

                return true;
            }
        }
    }
}
