/*
 * Builds the editable property list for a reinforcement distribution, and holds the nested RfRange
 * class, which stores one range's step count, step length and margin along the trajectory. The
 * property getters and setters are lambdas bound to members of the distribution or of its source
 * bar. GetProperties asks GetProperty for a fixed list of names, adds each range's own properties,
 * then drops the nulls left by properties that do not apply. The range setters for steps, step
 * length and margin share one pattern: reject a bad or unchanged value, call the owner's
 * TryModify, store the value, set GeometryChanged and call SyncGeometry. RebuildDimensions and
 * SaveDimensionOffset share six dimension slots per range, indexed by dimension kind.
 */
using System;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Dimensions;
using System.Collections.Generic;
using Pelvira.CustomObjectBase;
using System.Text;
using Resource = McKM.Resources.Strings;

namespace McKM
{
    public partial class RfDistributionInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
        /// <summary>
        /// Static, so one value is shared by every distribution instance; it starts as
        /// McObjectId.Null.
        /// </summary>
        public static McObjectId s_sourceObjectID = McObjectId.Null;

        //================================================================================
        // RfRange - вспомогательный класс для нумерации, объединения маркировок и т.д.
        public partial class RfRange : IMcSerializable, IMcStreamSerializable
        {
            /// <summary>
            /// While false, RebuildDimensions always creates the margin dimension for a range with
            /// a non-zero margin that has a previous range. When true, that dimension is skipped if
            /// the previous range's step length equals this margin.
            /// </summary>
            public static bool s_MERGE_DIMS = false;


            /// <summary>
            /// Owning distribution. IsFirst, IsLast, Index and the neighbour accessors all read its
            /// m_listRanges, so the constructor must receive a non-null owner.
            /// </summary>
            private RfDistributionInstance m_distribution = null;
            /// <summary>
            /// Id of this range's mark note; ResetMarkNoteSegments reads it through MarkNoteID to
            /// find the McNotePosition whose leader it trims.
            /// </summary>
            private McObjectId m_markNoteId = McObjectId.Null;
            private McObjectId m_rangeObjectId = McObjectId.Null;
            /// <summary>
            /// Six slots, one per dimension kind used by RebuildDimensions: 0 main, 1 margin, 2
            /// schematic, 3 additional step, 4 start offset, 5 end offset. A Null entry means no
            /// dimension of that kind exists.
            /// </summary>
            private readonly List<McObjectId> m_listDimensionsIds = null;
            /// <summary>
            /// Parallel to m_listDimensionsIds: entry i holds the offset that SaveDimensionOffset
            /// last recorded for the dimension in slot i.
            /// </summary>
            private readonly List<double> m_listOffsetDimensions = new();

            public McObjectId MarkNoteID => m_markNoteId;
            public McObjectId RangeObjectId => m_rangeObjectId;

            /// <summary>
            /// Defaults give a 1000-unit range: 10 steps of 100.0, with a 100.0 margin.
            /// </summary>
            private int m_iStepsCount = 10;
            private double m_rStepLength = 100.0;
            private double m_rMargin = 100.0;
            private double m_rRangeObjectOffset = 0.25;
            /// <summary>
            /// Covered distance along the trajectory without the margin. The defaults give 10 *
            /// 100.0 = 1000.0.
            /// </summary>
            public double Length => m_iStepsCount * m_rStepLength;
            private double m_rSchematicBarOffset = 0;
            public double SchematicBarOffset
            {
                // The stored offset is clamped on read, so shortening the range never yields an
                // offset past its end. With 5 steps of 100 and a stored 700, the getter returns
                // 500.
                get => System.Math.Min(this.Length, m_rSchematicBarOffset);
                set => SetSchematicBarOffset(value);
            }
            //----------------------------------------------------------------------------
            internal RfRange(RfDistributionInstance distibution)
            {
                // With a null owner the constructor returns early, and the slot lists stay as
                // their initializers left them.
                if (distibution == null)
                {
                    KmUtil.DbgErrMsg("distribution is null");
                    return;
                }
                m_distribution = distibution;
                // Both lists are sized to exactly six entries here, matching the slot indices 0 to
                // 5 used by RebuildDimensions and SaveDimensionOffset.
                m_listDimensionsIds = Enumerable.Repeat(McObjectId.Null, 6).ToList();
                m_listOffsetDimensions = Enumerable.Repeat(0.0, 6).ToList();
            }

            //----------------------------------------------------------------------------
            public bool IsFirstOrHaveMargin => this.IsFirst || !Util.FEQ(m_rMargin, 0.0);

            /// <summary>
            /// The number of physical elements is one more than the step count when the range is
            /// first or has a margin, because then it also places its starting element. Ten steps
            /// give 11 elements on the first range, and also 11 on a later range with margin 100. A
            /// later range with margin 0 gives 10.
            /// </summary>
            public int ElementsCount
            {
                get
                {
                    int result = m_iStepsCount;
                    if (IsFirstOrHaveMargin)
                        result++;
                    return result;
                }
            }

            public int StepsCount
            {
                get => m_iStepsCount;
                set => SetStepsCount(value);
            }

            //----------------------------------------------------------------------------
            public double StepLength
            {
                get => m_rStepLength;
                set => SetStepLength(value);
            }

            //----------------------------------------------------------------------------
            public double Margin
            {
                get => m_rMargin;
                set => SetMargin(value);
            }

            //----------------------------------------------------------------------------
            public bool IsFirst => (m_distribution.m_listRanges.IndexOf(this) == 0);

            public bool IsLast => (m_distribution.m_listRanges.IndexOf(this) == (m_distribution.m_listRanges.Count - 1));

            /// <summary>
            /// Returns null for the last range. Index is found by the same list scan as IsFirst.
            /// </summary>
            public RfRange NextDiapason
            {
                get
                {
                    int index = Index + 1;
                    if (index >= m_distribution.m_listRanges.Count)
                        return null;
                    return m_distribution.m_listRanges[index];
                }
            }

            /// <summary>
            /// Returns null for the first range, since its index minus one is negative.
            /// </summary>
            public RfRange PreviousDiapason
            {
                get
                {
                    int index = Index - 1;
                    if (index < 0)
                        return null;
                    return m_distribution.m_listRanges[index];
                }
            }

            public int Index => m_distribution.m_listRanges.IndexOf(this);

            //----------------------------------------------------------------------------
            /// <summary>
            /// get marknote for main part
            /// </summary>
            public string GetMarkName1()
            {
                // The mark text is assembled from the owner's flags. When no flag is set, the
                // result is an empty string, unlike the single space returned when the flags
                // produce no text.
                var markFlags = m_distribution.m_markFlags;
                if (markFlags == RfDistributionMarkFlags.None)
                    return "";
                var sourceRfBar = m_distribution.SourceRfBar;
                StringBuilder prefix = new StringBuilder();
                // Position and DiameterClass exclude each other: when both flags are set, only the
                // part position is written.
                if ((markFlags & RfDistributionMarkFlags.Position) != 0)
                {
                    if (sourceRfBar != null)
                        prefix.Append(sourceRfBar.GetPartPosition());
                }
                else if ((markFlags & RfDistributionMarkFlags.DiameterClass) != 0)
                {
                    if (sourceRfBar != null)
                        prefix.Append(string.Format("{0}{1} {2}", Resource.Rf_DiameterSign, sourceRfBar.Diameter, sourceRfBar.StandardClass));
                }

                if ((markFlags & RfDistributionMarkFlags.Count) != 0)
                {
                    // Appends the element count, not the step count: 10 steps on a first range
                    // show 11.
                    prefix.Append(string.Format(" ({0} {1})", "шт.", this.ElementsCount));
                }

                if ((markFlags & RfDistributionMarkFlags.Length) != 0 && sourceRfBar != null)
                {
                    // The bar length is rounded to a whole number before printing, so a length of
                    // 2349.6 is shown as L=2349.
                    double length = System.Math.Round(sourceRfBar.GetSpecBarLength());
                    prefix.Append(string.Format(",L={0}", length));
                }

                if ((markFlags & RfDistributionMarkFlags.Step) != 0)
                {
                    // The first-line step is floored, so 149.9 prints as 149. GetMarkName2 rounds
                    // instead, so the same step prints as 150 there.
                    prefix.Append(string.Format(" {0} {1}", Resource.Step, System.Math.Floor(this.StepLength)));
                }

                var result = prefix.ToString();
                // A single space is returned instead of an empty string when the flags are set but
                // none of them produced text, e.g. only Position with no source bar.
                if (string.IsNullOrEmpty(result))
                    return " ";
                return result;
            }

            //----------------------------------------------------------------------------
            /// <summary>
            /// get marknote for second row
            /// </summary>
            public string GetMarkName2()
            {
                var markFlags = m_distribution.m_markFlags;
                if (markFlags == RfDistributionMarkFlags.None)
                    return "";
                var sourceRfBar = m_distribution.SourceRfBar;
                // SecondLineStep takes precedence over SecondLineDiameterClass when both are set.
                // Without a source bar, the diameter branch falls through to the single-space
                // result.
                if ((markFlags & RfDistributionMarkFlags.SecondLineStep) != 0)
                {
                    return string.Format("{0} {1}", Resource.Step, System.Math.Round(this.StepLength));
                }
                else if ((markFlags & RfDistributionMarkFlags.SecondLineDiameterClass) != 0)
                {
                    if (sourceRfBar != null)
                        return string.Format("{0}{1} {2}", Resource.Rf_DiameterSign, sourceRfBar.Diameter, sourceRfBar.StandardClass);
                }
                return " ";
            }

            /// <summary>
            /// True exactly when either second-line flag is set, matching the cases where
            /// GetMarkName2 can return real text.
            /// </summary>
            public bool IsSecondLineMarkNoteActive()
            {
                var markFlags = m_distribution.m_markFlags;
                if (markFlags == RfDistributionMarkFlags.None)
                    return false;
                if ((markFlags & RfDistributionMarkFlags.SecondLineStep) != 0)
                    return true;
                if ((markFlags & RfDistributionMarkFlags.SecondLineDiameterClass) != 0)
                    return true;
                return false;
            }

            //----------------------------------------------------------------------------
            /// <summary>
            /// changes the values to get elements count (REAL, not STEPS!)
            /// </summary>
            public bool SetElementsCount(int value)
            {
                // Takes a wanted element count and turns it into steps by reversing the
                // ElementsCount rule. Asking for 8 on the first range gives 7 steps. Asking for 0
                // there gives -1 steps, which SetStepsCount rejects. An unchanged count returns
                // false without calling TryModify.
                if (value < 0 || value == this.ElementsCount)
                    return false;
                int steps = value;
                if (this.IsFirstOrHaveMargin)
                    steps--;
                return this.SetStepsCount(steps);
            }

            /// <summary>
            /// changes the value of steps count along the range
            /// </summary>
            public bool SetStepsCount(int value)
            {
                // Negative and unchanged values return false before TryModify, so they never mark
                // the owner as modified.
                if (value < 0 || value == m_iStepsCount)
                    return false;

                if (!m_distribution.TryModify())
                    return false;

                m_iStepsCount = value;
                // The schematic bar offset is reset to the middle step boundary and uses the count
                // just stored. With 7 steps of 100, Ceiling(3.5) = 4 gives 400. With 0 steps it
                // gives 0.
                m_rSchematicBarOffset = this.StepLength * System.Math.Ceiling(StepsCount * 0.5);
                // The flag is set before SyncGeometry so the rebuild sees that geometry changed.
                m_distribution.m_StateFlags |= RfStateFlags.GeometryChanged;
                m_distribution.SyncGeometry();
                return true;
            }

            //----------------------------------------------------------------------------
            /// <summary>
            ///  changes the value of the step length along the range
            /// </summary>
            public bool SetStepLength(double value)
            {
                // The step length must be strictly positive; a zero or negative value is refused,
                // as is one that Util.FEQ finds equal to the current length.
                if (Util.FLE(value, 0.0) || Util.FEQ(value, m_rStepLength))
                    return false;

                if (!m_distribution.TryModify())
                    return false;

                m_rStepLength = value;
                m_distribution.m_StateFlags |= RfStateFlags.GeometryChanged;
                m_distribution.SyncGeometry();
                return true;
            }

            //----------------------------------------------------------------------------
            /// <summary>
            /// changes the margin value of the range along the trajectory (only for the first)
            /// </summary>
            public bool SetMargin(double value)
            {
                // Zero is accepted, unlike the step length. A margin of 0 on a range that is not
                // first makes IsFirstOrHaveMargin false, so ElementsCount drops by one, and
                // RebuildDimensions omits the margin dimension.
                if (Util.FLT(value, 0.0) || Util.FEQ(value, m_rMargin))
                    return false;

                if (!m_distribution.TryModify())
                    return false;

                m_rMargin = value;
                m_distribution.m_StateFlags |= RfStateFlags.GeometryChanged;
                m_distribution.SyncGeometry();
                return true;
            }

            //------------------------------------------------------------------------------------------------------
            public bool SetSchematicBarOffset(double value)
            {
                // The offset must lie within 0 to Length inclusive. Unlike the other setters, this
                // one neither sets GeometryChanged nor calls SyncGeometry; it only stores the
                // value after TryModify.
                if (Util.FGT(value, this.Length) || Util.FLT(value, 0.0) || Util.FEQ(value, m_rSchematicBarOffset))
                    return false;

                if (!m_distribution.TryModify())
                    return false;

                m_rSchematicBarOffset = value;
                return true;
            }

            //------------------------------------------------------------------------------------------------------
            internal bool SaveDimensionOffset(McObjectId id)
            {
                // The slot index of the given dimension id tells which kind of dimension moved.
                // Ids not held in any slot return false.
                int phase = m_listDimensionsIds.IndexOf(id);
                if (phase < 0)
                    return false;

                if (phase > -1 && phase < m_listOffsetDimensions.Count)
                {
                    var mcSelectionDimension = id.GetObjectOfType<McLinearDimension>();
                    if (mcSelectionDimension == null)
                        return false;

                    Point3d pos0 = mcSelectionDimension.GetPosition(0);
                    Vector3d dirV = mcSelectionDimension.GetPosition(1) - pos0;
                    // The reference point is the midpoint between the dimension's two definition
                    // points; the offset is measured from there.
                    Point3d mcModifyPoint = pos0 + dirV * 0.5;

                    Vector3d normal = dirV.GetPerpendicularVector().GetNormal();

                    // Signed distance of the dimension line from that midpoint, projected on the
                    // unit perpendicular of the measured direction. Moving the line along the
                    // measured direction leaves this value unchanged.
                    double distance = (mcSelectionDimension.LinePosition - mcModifyPoint).DotProduct(normal);
                    // An offset equal to the stored one returns false, and nothing is modified.
                    if (Util.FEQ(m_listOffsetDimensions[phase], distance))
                        return false;

                    m_distribution.TryModify();
                    // The new offset is stored in the slot that matches the dimension's kind.
                    m_listOffsetDimensions[phase] = distance;
                }
                return true;
            }

            //------------------------------------------------------------------------------------------------------
            internal void RebuildDimensions()
            {
                // убедимся, что объект полноценный (не пустой)
                if (this.m_distribution.ID.IsNull || this.m_distribution.DbEntity.DocumentID.IsNull)
                    return;

                // Collects the ids of every dimension wanted in this pass; afterwards any slot
                // whose id is not in this set is erased.
                HashSet<McObjectId> setDimIds = new HashSet<McObjectId>();
                // The main dimension, slot 0, is requested for every range.
                setDimIds.Add(this.AddLinearDimensionAt(0));

                RfRange prev = this.PreviousDiapason;
                // The margin dimension, slot 1, applies only to ranges after the first with a
                // non-zero margin. With s_MERGE_DIMS true, it is also dropped when the previous
                // step equals the margin, e.g. a previous step of 150 and a margin of 150.
                if (prev != null && Util.FEQ(this.Margin, 0.0) == false)
                {
                    if (s_MERGE_DIMS == false || Util.FEQ(prev.StepLength, this.Margin) == false)
                        setDimIds.Add(AddLinearDimensionAt(1));
                }

                // The schematic dimension, slot 2, is created only in Schematic mode and when the
                // range has at least two elements.
                if (this.m_distribution.m_presentationMode == RfPresentationMode.Schematic && this.ElementsCount > 1)
                    setDimIds.Add(AddLinearDimensionAt(2));

                // The sign of the additional step picks its end: a negative value belongs to the
                // first range and a positive one to the last. So slot 3 is requested at most once,
                // even when one range is both first and last.
                double addStep = m_distribution.m_rAdditionalStep;

                if (this.IsFirst)
                {
                    // On the first range, an additional step of -150 with a step length of 150
                    // needs no extra dimension, because its absolute value equals the regular
                    // step.
                    if (Util.FLT(addStep, 0.0) && Util.FEQ(this.StepLength, System.Math.Abs(addStep)) == false)
                        setDimIds.Add(this.AddLinearDimensionAt(3));

                    // The start-offset dimension, slot 4, exists only on the first range and only
                    // for a non-zero offset.
                    if (Util.FEQ(this.m_distribution.m_rStartOffset, 0.0) == false)
                        setDimIds.Add(this.AddLinearDimensionAt(4));
                }

                if (this.IsLast)
                {
                    // A positive additional step different from the regular step gets slot 3 on
                    // the last range.
                    if (Util.FGT(addStep, 0.0) && Util.FEQ(this.StepLength, addStep) == false)
                        setDimIds.Add(this.AddLinearDimensionAt(3));

                    // The end-offset dimension, slot 5, exists only on the last range and only for
                    // a non-zero offset.
                    if (Util.FEQ(this.m_distribution.m_rEndOffset, 0.0) == false)
                        setDimIds.Add(this.AddLinearDimensionAt(5));
                }

                // Cleanup pass: each slot whose id was not returned above is erased from the
                // drawing and reset to Null. This removes dimensions that no longer apply, for
                // example the margin dimension after the margin is set to 0.
                for (int iID = 0; iID < m_listDimensionsIds.Count; ++iID)
                {
                    if (setDimIds.Contains(m_listDimensionsIds[iID]) == false)
                    {
                        McObjectManager.Erase(m_listDimensionsIds[iID]);
                        m_listDimensionsIds[iID] = McObjectId.Null;
                    }
                }
            }
        }

        //==============================================================================//
        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            // exclusive is always true here, and the list order below is the order in which the
            // properties are returned.
            exclusive = true;
            List<McDynamicProperty> result = new();

            result.Add(GetProperty("rfStartOffset"));
            result.Add(GetProperty("rfEndOffset"));
            result.Add(GetProperty("rfRangesCount"));
            result.Add(GetProperty("rfAddStep"));
            result.Add(GetProperty("VerticalDisplacement"));
            result.Add(GetProperty("RotateObjectsPerp"));
            result.Add(GetProperty("PresentationProp"));
            result.Add(GetProperty("ShowDimensions"));
            result.Add(GetProperty("ShowSchematicBorders"));
            result.Add(GetProperty("Projection"));
            result.Add(GetProperty("CountProp"));
            result.Add(GetProperty("MassProp"));
            result.Add(GetProperty("rfMarkType"));
            result.Add(GetProperty("MarkNoteType"));
            result.Add(GetProperty("rfUseInSpec"));
            result.Add(GetProperty("prtpos"));
            // Each range's properties are inserted between the distribution's requisites and the
            // reinforcing-bar group.
            foreach (RfRange range in m_listRanges)
            {
                result.AddRange(range.GetProperties());
            }
            // The bar properties below resolve to null when there is no source bar, or when the
            // bar's standard or class is not found.
            result.Add(GetProperty("BarDiameter"));
            result.Add(GetProperty("BarClass"));
            result.Add(GetProperty("BarView"));
            result.Add(GetProperty("BarLength"));
            result.Add(GetProperty("rfSpecLng"));
            result.Add(GetProperty("rfCalcMode"));
            // Names that do not apply, such as the bar properties without a source bar, come back
            // from GetProperty as null and are removed here, so the caller gets only usable
            // entries.
            result.RemoveAll(elt => elt == null);

            return result;
        }

        public McDynamicProperty GetProperty(string name)
        {
            switch (name)
            {
                // "Info" and "Name" give the same read-only property, which is always named
                // "Name". The null setter makes it not editable.
                case "Info":
                case "Name":
                    return new RfStringProperty(name: "Name",
                                                displayName: Resource.StrName,
                                                "",
                                                () => this.GetName(),
                                                null);
                case "rfStartOffset":
                    return new RfDoubleProperty(name: "rfStartOffset",
                                                displayName: Resource.StartIndent,
                                                Resource.Layout,
                                                () => StartOffset,
                                                value => SetStartOffset(value, true));
                case "rfEndOffset":
                    return new RfDoubleProperty(name: "rfEndOffset",
                                                displayName: Resource.EndIndent,
                                                Resource.Layout,
                                                () => EndOffset,
                                                SetEndOffset);
                case "rfRangesCount":
                    var rangesCountProperty = new RfIntProperty(name: "rfRangesCount",
                                                                displayName: Resource.DiapasonsCount,
                                                                Resource.Layout,
                                                                () => RangesCount,
                                                                SetRangesCount);
                    rangesCountProperty.SetExtendedAtributes(ExAttributesProperties.RegenButton);
                    return rangesCountProperty;
                case "rfAddStep":
                    return new RfDoubleProperty(name: "rfAddStep",
                                                displayName: Resource.AdditionalStep,
                                                Resource.Layout,
                                                () => AdditionalStep,
                                                SetAdditionalStep);
                case "VerticalDisplacement":
                    var displacementProperty = new RfDoubleProperty(name: "VerticalDisplacement",
                                                                    displayName: Resource.Displacement,
                                                                    Resource.Layout,
                                                                    () => VerticalDisplacement,
                                                                    SetVerticalDisplacement);
                    displacementProperty.AddExtendedAttribute(ExAttributesProperties.RegenButton);
                    return displacementProperty;
                case "RotateObjectsPerp":
                    return new RfBoolProperty(name: "RotateObjectsPerp",
                                              displayName: Resource.Rf_RotateObjsPerpToTraj,
                                              Resource.Layout,
                                              () => RotatePerpendiculary,
                                              SetRotatePerpendiculary);
                case "PresentationProp":
                    var presentationProp = new RfExclusiveLocalizedCollectionProperty<RfPresentationMode>(name: "PresentationProp",
                                                                                                          displayName: Resource.View,
                                                                                                          Resource.View,
                                                                                                          GetActualPresentationModes(),
                                                                                                          () => Presentation,
                                                                                                          SetPresentationMode);
                    presentationProp.AddExtendedAttribute(ExAttributesProperties.RegenButton);
                    presentationProp.SetValuesDictionary(GetActualPresentationModes());
                    return presentationProp;
                case "ShowDimensions":
                    RfBoolProperty showDimensionsProperty = new RfBoolProperty(name: "ShowDimensions",
                                                                               displayName: Resource.Dimensions,
                                                                               Resource.View,
                                                                               () => ShowDimensions,
                                                                               SetShowDimensions);
                    // Dimensions can be switched only for a straight trajectory that
                    // IsTrajectoryLinearAndPerpendicular accepts, and only in the Front
                    // projection.
                    bool isTrajectoryLinearAndPerpendicular = IsTrajectoryLinearAndPerpendicular();
                    showDimensionsProperty.SetBrowsable(isTrajectoryLinearAndPerpendicular && Projection == RfProjectionView.Front);
                    return showDimensionsProperty;
                case "ShowSchematicBorders":
                    var borderProperty = new RfBoolProperty(name: "ShowSchematicBorders",
                                                        displayName: Resource.Borders,
                                                        Resource.View,
                                                        () => ShowSchematicBorders,
                                                        SetShowSchematicBorders
                                                        );
                    // Borders are offered only in Schematic presentation.
                    borderProperty.SetBrowsable(Presentation == RfPresentationMode.Schematic);
                    return borderProperty;
                case "Projection":
                    var projectionProperty = new RfExclusiveLocalizedCollectionProperty<RfProjectionView>(name: "Projection",
                                                                                                          displayName: Resource.Projection,
                                                                                                          Resource.View,
                                                                                                          GetActualProjectionViews(),
                                                                                                          () => Projection,
                                                                                                          SetProjection);
                    projectionProperty.SetExtendedAtributes(ExAttributesProperties.RegenButton);
                    var sourceRf = SourceRfBar;
                    if (sourceRf != null)
                    {
                        // A straight trajectory allows the projection choice when the source bar
                        // is shown in Section or Front view; any other curve allows it only for
                        // Section. Schematic mode hides it in both cases, as does a missing source
                        // bar.
                        bool isCurveLinear = TrajectoryCurve is LineSeg3d;
                        bool isShowSection = sourceRf.Projection == RfProjectionView.Section;
                        bool isShowFront = sourceRf.Projection == RfProjectionView.Front;
                        bool isShemeMode = (this.Presentation == RfPresentationMode.Schematic);
                        if (isCurveLinear)
                            projectionProperty.SetBrowsable((isShowSection || isShowFront) && (isShemeMode == false));
                        else
                            projectionProperty.SetBrowsable(isShowSection && isShemeMode == false);
                    }
                    else
                        projectionProperty.SetBrowsable(false);

                    return projectionProperty;
                case "CountProp":
                    // Read-only, since it has no setter; the value shown depends on the current
                    // calculation mode.
                    RfDoubleProperty countProp = new RfDoubleProperty(name: "CountProp",
                                                                               displayName: Resource.Amount,
                                                                               Resource.Parameters,
                                                                               () => GetElementsCountByCalcMode(),
                                                                               null);
                    return countProp;
                // CountMult and rfMarkValue are not in the list built by GetProperties; they are
                // reached only when requested by name.
                case "CountMult":
                    RfIntProperty countMultProperty = new RfIntProperty(name: "CountMult",
                                                                          displayName: Resource.Coefficient,
                                                                          Resource.Parameters,
                                                                          () => CountMultiplier,
                                                                          SetCountMultiplier);
                    countMultProperty.AddExtendedAttribute(ExAttributesProperties.RegenButton);
                    return countMultProperty;
                case "MassProp":
                    RfDoubleProperty massProp = new RfDoubleProperty(name: "MassProp",
                                                                           displayName: Resource.Mass,
                                                                           Resource.Parameters,
                                                                           () => GetMassByCalcMode(),
                                                                           null);
                    massProp.SetBrowsable((SourceRfBar != null));
                    return massProp;
                case "rfMarkValue":
                    RfStringProperty markValueProperty = new RfStringProperty(name: "rfMarkValue",
                                                                          displayName: "Mark Name",
                                                                          "",
                                                                          () => GetMarkName(),
                                                                          null);
                    // The mark value is always hidden but can still be read by name.
                    markValueProperty.SetBrowsable(false);
                    return markValueProperty;
                case "rfMarkType":
                    var markTypeProperty = new RfExclusiveLocalizedCollectionProperty<RfDistributionMarkFlags>(name: "rfMarkType",
                                                                                                               displayName: Resource.Rf_TypeOfDesignation,
                                                                                                               Resource.Requisites,
                                                                                                               GetLocalizedDesignationTypesVarians(),
                                                                                                               () => MarkFlags,
                                                                                                               SetMarkFlags);
                    markTypeProperty.AddExtendedAttribute(ExAttributesProperties.RegenButton);
                    return markTypeProperty;
                case "MarkNoteType":
                    var typeOfMarkNoteProperty = new RfExclusiveLocalizedCollectionProperty<RfDistributionMarkType>(name: "MarkNoteType",
                                                                                                            displayName: Resource.NoteType,
                                                                                                            Resource.Requisites,
                                                                                                            RfPropertiesUtils.GetLocalizedMarkNoteTypes(),
                                                                                                            () => TypeOfMarkNote,
                                                                                                            SetMarkNoteType);
                    // The note type is hidden while no mark flags are set, because no mark text is
                    // produced then.
                    typeOfMarkNoteProperty.SetBrowsable(MarkFlags != RfDistributionMarkFlags.None);
                    return typeOfMarkNoteProperty;
                case "rfUseInSpec":
                    var useInSpecProperty = new RfBoolProperty(name: "rfUseInSpec",
                                              displayName: Resource.IncludeInSpecification,
                                              Resource.Requisites,
                                              () => GetUseInSpec(),
                                              SetUseInSpec);
                    var rf = SourceRfBar;
                    useInSpecProperty.SetBrowsable(rf != null);
                    return useInSpecProperty;
                case "prtpos":
                    var partPositionProperty = new RfStringProperty(name: "prtpos",
                                             displayName: Resource.Position,
                                             Resource.Requisites,
                                             () => GetPartPosition(),
                                             SetPartPosition);
                    var rfMetaObj = SourceRfBar;
                    partPositionProperty.SetBrowsable(rfMetaObj != null);
                    return partPositionProperty;
                case "rfCalcMode":
                    var calcModeProperty = new RfExclusiveLocalizedCollectionProperty<RfCalculationMode>(name: "rfCalcMode",
                                              displayName: Resource.Consider,
                                              Resource.CalculationParameters,
                                              RfPropertiesUtils.GetLocalizedCalculationModes(),
                                              () => GetCalcMode(),
                                              SetCalcMode);
                    calcModeProperty.AddExtendedAttribute(ExAttributesProperties.RegenButton);
                    var barMeta = SourceRfBar;
                    calcModeProperty.SetBrowsable(barMeta != null);
                    return calcModeProperty;
            }

            // Names not matched above go first to the bar properties. These are available only
            // when a source bar exists.
            var sourceRfBar = SourceRfBar;
            if (sourceRfBar != null)
            {
                var rfProperty = GetRfBarProperty(name);
                if (rfProperty != null)
                    return rfProperty;
            }
            // Otherwise the name is read as a range property name followed by a single trailing
            // digit. A name ending in "3" has the digit removed and is passed to range 3. Only one
            // digit is parsed.
            string propNameWithoutPostfix = name;
            int rangeIndex = -1;
            if (propNameWithoutPostfix.Length > 0)
            {
                int postfixIdx = propNameWithoutPostfix.Length - 1;
                char ch = propNameWithoutPostfix[postfixIdx];
                if (int.TryParse(ch.ToString(), out rangeIndex))
                    propNameWithoutPostfix = propNameWithoutPostfix.Remove(postfixIdx);
                else
                    rangeIndex = -1;
            }
            // Only indices from 1 to Count - 1 are routed to a range; 0, -1 (no digit) and
            // out-of-range indices fall through to null.
            if (rangeIndex > 0 && rangeIndex < m_listRanges.Count)
            {
                var rangeProperty = m_listRanges[rangeIndex].GetProperty(propNameWithoutPostfix);
                if (rangeProperty != null)
                    return rangeProperty;
            }
            return null;
        }

        private RfDynamicProperty GetRfBarProperty(string name)
        {
            RfBarInstance rfBar = SourceRfBar;
            if (rfBar == null)
                return null;
            switch (name)
            {
                case "BarView":
                    return new RfExclusiveLocalizedCollectionProperty<RfBarInstance.ViewType>(name: "BarView",
                                                                 displayName: Resource.View,
                                                                 Resource.ReinforcingBar,
                                                                 GetActualBarViewTypes(),
                                                                 () => rfBar.View,
                                                                 rfBar.SetView);
                case "BarLength":
                    var barLengthProperty = new RfDoubleProperty(name: "BarLength",
                                                                 displayName: Resource.Length,
                                                                 Resource.ReinforcingBar,
                                                                 rfBar.GetLength,
                                                                 rfBar.SetLength);
                    barLengthProperty.AddExtendedAttribute(ExAttributesProperties.RegenButton);
                    // The length can be edited only when the bar reports IsLengthSettable.
                    barLengthProperty.SetReadOnly(!rfBar.IsLengthSettable);
                    return barLengthProperty;
                case "rfSpecLng":
                    RfMetaBar rfMeta = rfBar.RfMetaObj;
                    var spectcLenProperty = new RfDoubleProperty(name: "rfSpecLng",
                                                                 displayName: Resource.ObjPropLenInBOM,
                                                                 Resource.ReinforcingBar,
                                                                 rfBar.GetSpecCalcLength,
                                                            rfBar.SetSpecLength);
                    spectcLenProperty.RemoveExtendedAttribute(ExAttributesProperties.ReadOnly);
                    if (rfMeta != null)
                    {
                        // When the bar's calculation mode is ByRunningMeters, the running-meters
                        // unit is appended to the display name; otherwise the plain name is kept.
                        string calcLenUnit = (rfMeta.CalcMode != RfCalculationMode.ByRunningMeters) ? "" : $", {Resource.Rf_MP}";
                        spectcLenProperty.SetDisplayName($"{Resource.ObjPropLenInBOM}{calcLenUnit}");
                    }
                    return spectcLenProperty;
            }
            // Diameter and class need the bar's standard to be known and to contain the bar's
            // current class; otherwise both return null and are dropped by GetProperties.
            if (!RfBarGost.TryGetGost(rfBar.Standard, out RfBarGost gost))
                return null;
            if (gost.ContainsGostClass(rfBar.StandardClass) == false)
                return null;
            switch (name)
            {
                case "BarDiameter":
                    var barDiameterProperty = new RfExclusiveCollectionProperty<double>(name: "BarDiameter",
                                                                                   displayName: Resource.Diameter,
                                                                                   Resource.ReinforcingBar,
                                                                                   () => rfBar.Diameter,
                                                                                   rfBar.SetDiameterByGost);
                    barDiameterProperty.AddExtendedAttribute(ExAttributesProperties.RegenButton);
                    // The choice of diameters is limited to those the standard lists for the bar's
                    // current class, in sorted order.
                    barDiameterProperty.SetValuesList(gost.GetSortedDiameters(rfBar.StandardClass));
                    return barDiameterProperty;
                case "BarClass":
                    var barClassProperty = new RfExclusiveCollectionProperty<string>(name: "BarClass",
                                                                        displayName: Resource.Class,
                                                                        Resource.ReinforcingBar,
                                                                        () => rfBar.StandardClass,
                                                                        rfBar.SetStandardClass);
                    barClassProperty.AddExtendedAttribute(ExAttributesProperties.RegenButton);
                    barClassProperty.SetValuesList(gost.GostClasses);
                    return barClassProperty;
                default:
                    return null;
            }
        }

        //------------------------------------------------------------------------------------------------------
        private SortedDictionary<RfBarInstance.ViewType, string> GetActualBarViewTypes()
        {
            // Without a source bar, an empty dictionary is returned, so the view list has no
            // choices.
            SortedDictionary<RfBarInstance.ViewType, string> resultDictionary = new();
            var rfBar = SourceRfBar;
            if (rfBar == null)
                return resultDictionary;

            // A bar in Section uses its own view list. A bar in Front starts from the full
            // localized list, but when the distribution's own projection is not Front, the Sketch,
            // Hatch, Line and AxisContour views are removed.
            if (rfBar.Projection == RfProjectionView.Section)
                resultDictionary = rfBar.GetActualBarViewTypes();
            else if (rfBar.Projection == RfProjectionView.Front)
            {
                resultDictionary = RfPropertiesUtils.GetLocalizedViewTypes();
                if (m_projection != RfProjectionView.Front)
                {
                    resultDictionary.Remove(RfBarInstance.ViewType.Sketch);
                    resultDictionary.Remove(RfBarInstance.ViewType.Hatch);
                    resultDictionary.Remove(RfBarInstance.ViewType.Line);
                    resultDictionary.Remove(RfBarInstance.ViewType.AxisContour);
                }
            }
            else
            {
                resultDictionary = rfBar.GetActualBarViewTypes();
            }
            return resultDictionary;
        }

        //------------------------------------------------------------------------------------------------------
        private SortedDictionary<RfProjectionView, string> GetActualProjectionViews()
        {
            // Back and Section are never offered as the distribution's projection.
            var resultDictionary = RfPropertiesUtils.GetLocalizedProjectionViews();
            resultDictionary.Remove(RfProjectionView.Back);
            resultDictionary.Remove(RfProjectionView.Section);
            return resultDictionary;
        }

        //------------------------------------------------------------------------------------------------------
        public SortedDictionary<RfPresentationMode, string> GetActualPresentationModes()
        {
            var actualDictionary = RfPropertiesUtils.GetLocalizedPresentationModes();
            // Schematic is offered only for a straight perpendicular trajectory with zero vertical
            // displacement in the Front projection; otherwise it is removed from the choices.
            bool showSchematicMode = IsTrajectoryLinearAndPerpendicular() && Util.FEQ(VerticalDisplacement, 0.0) && Projection == RfProjectionView.Front;
            if (showSchematicMode == false)
                actualDictionary.Remove(RfPresentationMode.Schematic);
            return actualDictionary;
        }

        //------------------------------------------------------------------------------------------------------
        public static OrderedDictionary<RfDistributionMarkFlags, string> GetLocalizedDesignationTypesVarians()
        {
            OrderedDictionary<RfDistributionMarkFlags, string> actualDictionary = RfPropertiesUtils.GetLocalizedDesignationTypesVarians();
            // Mark is never offered as a designation type for distributions.
            actualDictionary.Remove(RfDistributionMarkFlags.Mark);
            return actualDictionary;
        }

        //------------------------------------------------------------------------------------------------------
        private void ResetMarkNoteSegments()
        {
            foreach (RfRange rfRange in m_listRanges)
            {
                var mcNotePosition = rfRange.MarkNoteID.GetObjectOfType<McNotePosition>();
                if (mcNotePosition != null)
                {
                    var leader = mcNotePosition.Leader;
                    // Only the leader's first segment is deleted, and only if the leader has
                    // children, so one call removes at most one segment per range.
                    var leaderChildsCount = leader.Childs.Count;
                    //Удаляем выноску
                    if (leaderChildsCount != 0)
                        leader.DelSegment(0);
                }
            }
        }

        //------------------------------------------------------------------------------------------------------
        //обновим свойства окна
        private void UpdateWithProperties(params string[] propsToUpdate)
        {
            // The entity is updated before the property window is refreshed, so the refreshed
            // values reflect the update.
            DbEntity.Update();
            // With no names given, or null, every property is refreshed; otherwise only the listed
            // ones are refreshed.
            if (propsToUpdate == null || propsToUpdate.Length == 0)
                InputJig.PropertyInpector.UpdateProperties();
            else
            {
                foreach (var prop in propsToUpdate)
                    InputJig.PropertyInpector.UpdateProperty(prop);
            }
        }
    }
}
