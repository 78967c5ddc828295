/*
 * Holds the placement data an IppDefinition supplies for a bolted connection instance, and turns
 * it into instance transforms, editable properties and stream records. Create picks the data class
 * from the definition type: a rectangular array, a circular array or the plain base.
 * SetIppDefinition copies the transform, filtered part ids, associative parameters, offsets,
 * sector and per-part depths. The derived classes store their counts before calling the base, so
 * its depth loop sees them, and then compute one transform per array position. Each setter
 * brackets its change with TryModify on the parent and UpdateAllInstances, and read and write
 * mirror each other: the base record first, then each derived class's own version block.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Objects;
using Pelvira.Geometry;


using Pelvira.Runtime;
using Pelvira.DatabaseServices;

using Pelvira.Mc3D;

using Pelvira.CustomObjectBase;

using McKM.Resources;
using Mc3D = Pelvira.Mc3D;

namespace McKM
{
    public partial class KmBoltedConnectionInstance : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst, IKmSolidBodyFeatureBuiltEventReceiver, I3dQueryable, IKmObjectWithSolidBody, IRfDependedObjectsUpdater
    {
        public partial class IppDefinitionData : IMcStreamSerializable
        {
            /// <summary>
            /// Filters the definition's parts down to those lying near the first one along the
            /// definition's Z axis: each part's nearest segment, built from its ray-test points,
            /// must lie within rTol of a segment already accepted. Lists with fewer than two parts,
            /// or a first part with no hit points, come back unfiltered. The first part is kept and
            /// the others are judged in list order, so acceptance can chain: with rTol 5, B at 3
            /// from A and C at 4 from B but 8 from A all stay if B precedes C.
            /// </summary>
            private static List<McObjectId> CheckCorrectParts(Mc3D.IppDefinition ippDef, double rTol)
            {
                List<McObjectId> resList = ippDef.PartsIDs;
                if (resList.Count < 2)
                    return resList;

                // Indices 0,0 give the pattern's base placement; its origin and Z axis define the
                // test ray used for every part.
                ippDef.GetPosition(out Matrix3d mDefault, 0, 0);
                Point3d ptOrigin = Point3d.Origin.TransformBy(mDefault);
                Vector3d vDir = Vector3d.ZAxis.TransformBy(mDefault);

                Dictionary<McObjectId, List<Point3d>> pointsMap = new Dictionary<McObjectId, List<Point3d>>();
                for (int i = 0; i < resList.Count; i++)
                {
                    McObjectId partId = resList[i];
                    // Ray-test points are gathered once per part and cached, since getClosestLine
                    // is called again for each part during the checks.
                    List<Point3d> raytestPoints = KmBoltedConnectionInstance.GetRaytestPoints(partId, ptOrigin, vDir, 1);
                    pointsMap.Add(partId, raytestPoints);
                }
                // Sorts a part's hit points by dot(vDir, origin - pt), so points farther along
                // vDir come first, then pairs them consecutively into segments (points 0-1, 2-3,
                // ...); an odd trailing point becomes a zero-length segment. Returns the segment
                // GetMin selects by its distance to the ray origin, or null when the part has no
                // points.
                Func<McObjectId, LineSeg3d> getClosestLine =
                    partId =>
                    {
                        List<Point3d> pointsArr = pointsMap[partId];
                        if (pointsArr == null || pointsArr.Count == 0)
                        {
                            return null;
                        }
                        pointsArr = pointsArr
                                    .OrderBy(pt => vDir.DotProduct(ptOrigin - pt))
                                    .ToList();
                        var linesList = new List<LineSeg3d>();
                        for (int i = 0; i < pointsArr.Count; i += 2)
                        {
                            Point3d first = pointsArr[i];
                            Point3d second = first;
                            int iNextIndex = i + 1;
                            if (iNextIndex < pointsArr.Count)
                                second = pointsArr[iNextIndex];
                            linesList.Add(new LineSeg3d(first, second));
                        }
                        return linesList.GetMin(ln => ln.DistanceTo(ptOrigin));
                    };

                // The first part is the reference; its segment seeds the accepted set that later
                // parts are measured against.
                var firstLine = getClosestLine(resList[0]);

                if (firstLine == null)
                {
                    return resList;
                }

                List<LineSeg3d> actualLinesList = new List<LineSeg3d> { firstLine };

                // A part passes when its segment is within rTol (by Util.FLE) of any segment
                // accepted so far, and its own segment then joins the set. Iterating a ToArray
                // snapshot lets the list grow inside the loop without invalidating the enumerator.
                // A part with no hit points fails.
                Func<McObjectId, bool> checkFunc =
                    partId =>
                    {
                        var ln = getClosestLine(partId);
                        if (ln == null)
                        {
                            return false;
                        }
                        foreach (var actualLn in actualLinesList.ToArray())
                        {
                            if (Util.FLE(actualLn.DistanceTo(ln), rTol))
                            {
                                actualLinesList.Add(ln);
                                return true;
                            }
                        }
                        return false;
                    };

                // Removal waits until every check has run, because removing inside the index loop
                // would shift later entries and skip them.
                List<McObjectId> idsToRemove = new List<McObjectId>();
                for (int i = 1; i < resList.Count; i++)
                {
                    if (!checkFunc(resList[i]))
                        idsToRemove.Add(resList[i]);
                }

                foreach (McObjectId id in idsToRemove)
                {
                    resList.Remove(id);
                }

                return resList;
            }

            /// <summary>
            /// Copies everything from the definition: transform, parts, associative params, two
            /// offsets, target plane, sector and the depth table. Derived overrides store their
            /// counts before calling this, because GetNumPositions is virtual and sizes the depth
            /// loop below. Returns true once all fields are set.
            /// </summary>
            public virtual bool SetIppDefinition(Mc3D.IppDefinition ippDef)
            {
                // Marks the parent for modification before any field changes.
                m__parentObj.TryModify();

                ippDef.GetPosition(out Matrix3d mDefault, 0, 0);
                SetTransform(mDefault);

                // Parts farther than 5.0 from the accepted segments are dropped before user parts
                // are merged.
                List<McObjectId> partsIDs = CheckCorrectParts(ippDef, 5.0);

                // User-chosen parts are appended after filtering, so the geometric test never
                // removes them; ids already present are skipped.
                var userPartIds = ippDef.GetUserPartIds();
                if (userPartIds != null)
                {
                    foreach (var userPartId in userPartIds)
                    {
                        if (!partsIDs.Contains(userPartId))
                            partsIDs.Add(userPartId);
                    }
                }

                SetPartsIDs(partsIDs);

                var assocParams = ippDef.GetAssocParams();
                SetAssocParams(assocParams);

                double param1 = ippDef.Param1;
                SetParam1(param1);

                double param2 = ippDef.Param2;
                SetParam2(param2);

                SetTargetPlaneId(ippDef.TargetPlaneId);

                // The sector is stored directly, without a setter or instance update.
                m_sector = ippDef.GetSector();

                int numX = GetNumPositions(0);
                int numY = GetNumPositions(1);
                // A pattern reporting no second-dimension positions still gets one column, so its
                // first-dimension depths are read; for example 4 by 0 positions fill 4 x 1 x parts
                // entries.
                if (numY == 0)
                    numY = 1;

                for (int x = 0; x < numX; x++)
                {
                    for (int y = 0; y < numY; y++)
                    {
                        for (int z = 0; z < partsIDs.Count; z++)
                        {
                            double rDepth;
                            // A position and part pair with no depth in the definition stores 0.
                            // Depths are indexed part first, then the two position indices.
                            if (!ippDef.GetDepth(out rDepth, x, y, z))
                                rDepth = 0;

                            m_depthsArr[z, x, y] = rDepth;
                        }
                    }
                }

                return true;
            }

            /// <summary>
            /// Reads fields in exactly the order write emits them. A missing version header, or a
            /// major version other than 1, returns e_MakeMeProxy before anything is read.
            /// </summary>
            public virtual hresult read(McStream S)
            {
                if (!S.GetVersion(out short mver, out short cver))
                    return hresult.e_MakeMeProxy;

                if (mver != 1)
                    return hresult.e_MakeMeProxy;

                S.GetMatrix(ref m_tfm);
                
                S.GetId(ref m_targetPlaneId);

                // The old part list is cleared so a re-read replaces entries rather than appending
                // to them.
                S.GetInt(out int nIds);
                m_partsIDs.Clear();
                McObjectId argId = new McObjectId();
                int i = 0;
                for (; i < nIds; i++)
                {
                     S.GetId(ref argId);
                     m_partsIDs.Add(argId);
                }

                // Each associative param deserializes itself from the stream in turn, matching the
                // counted sequence write emits.
                S.GetInt(out int nParams);
                m_assocParams.Clear();
                for (int j = 0; j < nParams; j++)
                {
                    McGeomParam mcGeomParam = new McGeomParam();
                    mcGeomParam.read(S);
                    m_assocParams.Add(mcGeomParam);
                }

                S.GetDouble(out m_param1);
                S.GetDouble(out m_param2);
                S.GetByte(ref m_sector);

                // The depth table arrives as three dimension lengths followed by one flat array.
                S.GetInt(out int dimX);
                S.GetInt(out int dimY);
                S.GetInt(out int dimZ);
                S.GetDoubleArr(out double[] depthsArr);

                m_depthsArr = new double[dimX, dimY, dimZ];

                for (int x = 0; x < dimX; x++)
                {
                    for (int y = 0; y < dimY; y++)
                    {
                        for (int z = 0; z < dimZ; z++)
                        {
                            // The flat index puts x fastest, then y, then z: for dims 2,3,4 the
                            // element [1,2,3] sits at 1 + 2*(2 + 3*3) = 23 of 24. Cells beyond a
                            // shorter stored array keep the default 0.
                            int iInd = x + (dimX) * (y + dimY * z);
                            if (iInd < depthsArr.Length)
                                m_depthsArr[x, y, z] = depthsArr[iInd];
                        }
                    }
                }

                S.ReadVersionBlockEnd();

                return hresult.s_Ok;
            }

            /// <summary>
            /// Emits the record read expects: version 1.0, matrix, target plane id, counted part
            /// ids, counted associative params, two offsets, sector, then the depth table as three
            /// lengths plus a flattened array. Object ids are written as soft-owner references.
            /// </summary>
            public virtual hresult write(McStream S)
            {
                S.PutVersion(1, 0);

                S.PutMatrix(m_tfm);
                S.PutId(m_targetPlaneId, McObjectId.TypeModifier.SOFT_OWNER);

                S.PutInt(m_partsIDs.Count);
                for (int i = 0; i < m_partsIDs.Count; i++)
                    S.PutId(m_partsIDs[i], McObjectId.TypeModifier.SOFT_OWNER);

                S.PutInt(m_assocParams.Count);
                for (int j = 0; j < m_assocParams.Count; j++)
                    m_assocParams[j].write(S);

                S.PutDouble(m_param1);
                S.PutDouble(m_param2);
                S.PutByte(m_sector);

                int dimX = m_depthsArr.GetLength(0);
                int dimY = m_depthsArr.GetLength(1);
                int dimZ = m_depthsArr.GetLength(2);

                S.PutInt(dimX);
                S.PutInt(dimY);
                S.PutInt(dimZ);

                // Flattens with the same x-fastest formula read uses, so a written table reads
                // back into the same cells.
                var depthsArr = new double[m_depthsArr.Length];

                for (int x = 0; x < dimX; x++)
                {
                    for (int y = 0; y < dimY; y++)
                    {
                        for (int z = 0; z < dimZ; z++)
                        {
                            int iInd = x + (dimX) * (y + dimY * z);
                            depthsArr[iInd] = m_depthsArr[x, y, z];
                        }
                    }
                }
                S.PutDoubleArr(depthsArr);

                S.WriteVersionBlockEnd();

                return hresult.s_Ok;
            }

            public virtual bool SupportMcStreamSerialization()
            {
                return true;
            }

            /// <summary>
            /// True only when idx is within the associative params, the param at idx is present and
            /// not IsNull, and its geometry has the requested type.
            /// </summary>
            protected bool HasParam(int idx, EntityGeomType geomType)
            {
                if (m_assocParams.Count <= idx)
                    return false;
                if (m_assocParams[idx] == null || (m_assocParams[idx]).IsNull)
                    return false;
                EntityGeometry geom = m_assocParams[idx].GetGeometry();

                if (geom == null || geom.GeometryType != geomType)
                    return false;
                return true;
            }

            /// <summary>
            /// Offset properties appear only for TwoVertices and rectangular arrays, and each one
            /// only when its associative param is a point; every other type yields an empty list.
            /// </summary>
            public virtual List<McDynamicProperty> GetProperties()
            {
                var resList = new List<McDynamicProperty>();
                switch (m__defType)
                {
                    case IppDefinitionType.TwoVertices:
                    case IppDefinitionType.Arr_Rect:
                        if (HasParam(0, EntityGeomType.kPoint))
                        {
                            resList.Add(GetProperty("offset_param1"));
                        }
                        if (HasParam(1, EntityGeomType.kPoint))
                        {
                            resList.Add(GetProperty("offset_param2"));
                        }
                        break;
                }
                return resList;
            }

            /// <summary>
            /// Builds a property bound to the matching param getter and setter, labelled by
            /// DistFromRibMm formatted with the offset number. Unknown names return null, and the
            /// derived overrides fall back to this method.
            /// </summary>
            public virtual McDynamicProperty GetProperty(string name)
            {
                switch (name)
                {
                    case "offset_param1":
                        return new RfDoubleProperty("offset_param1", string.Format(Strings.DistFromRibMm, 1), Strings.View,
                                                    GetParam1, SetParam1);
                    case "offset_param2":
                        return new RfDoubleProperty("offset_param2", string.Format(Strings.DistFromRibMm, 2), Strings.View,
                                                       GetParam2, SetParam2);
                }
                return null;
            }

            /// <summary>
            /// The base never reports a match, not even against itself; only the array subclasses
            /// compare their counts and steps.
            /// </summary>
            public virtual bool IsEqualsByMetaParameters(IppDefinitionData other)
            {
                return false;
            }

            /// <summary>
            /// Returns null for a null definition; otherwise creates the data class for its DefType
            /// and fills it through SetIppDefinition, whose result is discarded.
            /// </summary>
            public static IppDefinitionData Create(Mc3D.IppDefinition ippDef, KmBoltedConnectionInstance parent)
            {
                if (ippDef == null)
                    return null;
                IppDefinitionData resData = Create(ippDef.DefType, parent);
                resData?.SetIppDefinition(ippDef);
                return resData;
            }

            /// <summary>
            /// Circular and rectangular array types get their own classes; any other type uses the
            /// base class tagged with that type.
            /// </summary>
            public static IppDefinitionData Create(IppDefinitionType type, KmBoltedConnectionInstance parent)
            {
                IppDefinitionData resData = null;
                switch (type)
                {
                    case IppDefinitionType.Arr_Circ:
                        resData = new CircArcIppData(parent);
                        break;
                    case IppDefinitionType.Arr_Rect:
                        resData = new RectArrIppData(parent);
                        break;
                    default:
                        resData = new IppDefinitionData(parent, type);
                        break;
                }
                return resData;
            }
        }

        /// <summary>
        /// Rectangular grid pattern: each position is offset along two local directions by its
        /// index times the step, and all instances share the base orientation.
        /// </summary>
        public class RectArrIppData : IppDefinitionData
        {
            /// <summary>
            /// Directions are kept in the pattern's local frame, not in world coordinates, so they
            /// follow later changes to the transform.
            /// </summary>
            Vector3d m_direction1, m_direction2;
            bool m_bIsDir1Reversed, m_bIsDir2Reversed;
            //По осям 1 и 2
            double m_step1, m_step2;
            int m_count1, m_count2;

            #region Props
            public Vector3d Direction1
            {
                get { return m_direction1; }
            }

            public Vector3d Direction2
            {
                get { return m_direction2; }
            }

            /// <summary>
            /// The getter clamps the stored step while the setter stores the raw value, so
            /// positions and IsEqualsByMetaParameters both work with clamped steps.
            /// </summary>
            public double Step1
            {
                get
                {
                    return GetCorrectMinStep1(m_step1);
                }
            }

            /// <summary>
            /// Uses the same clamp as Step1.
            /// </summary>
            public double Step2
            {
                get
                {
                    return GetCorrectMinStep1(m_step2);
                }
            }

            public int Count1
            {
                get { return m_count1; }
            }

            public int Count2
            {
                get { return m_count2; }
            }

            /// <summary>
            /// Steps are the gaps between positions: 5 positions give 4 steps, and 0 positions give
            /// 0 rather than -1.
            /// </summary>
            public int StepsCount1
            {
                get { return Math.Max(m_count1 - 1, 0); }
            }

            public int StepsCount2
            {
                get { return Math.Max(m_count2 - 1, 0); }
            }
            #endregion

            public RectArrIppData(KmBoltedConnectionInstance parent)
                : base(parent, IppDefinitionType.Arr_Rect)
            {
                // Default directions are local Y for the first axis and local X for the second.
                m_direction1 = Vector3d.YAxis;
                m_direction2 = Vector3d.XAxis;
            }

            /// <summary>
            /// Keeps the sign of step but raises its magnitude to at least the bolted connection's
            /// largest component diameter: with a diameter of 24, a step of -20 becomes -24 and 30
            /// stays 30.
            /// </summary>
            private double GetCorrectMinStep1(double step)
            {
                double sign = RfUtil.SignD(step);
                return Math.Max(m__parentObj.BoltedConnection.GetMaxComponentDiameter(), Math.Abs(step)) * sign;
            }

            /// <summary>
            /// Returns false without touching the parent when the value is equal within tolerance;
            /// otherwise brackets the change with TryModify and UpdateAllInstances. SetStep2
            /// follows the same pattern.
            /// </summary>
            public bool SetStep1(double value)
            {
                if (Util.FEQ(value, m_step1))
                    return false;
                m__parentObj.TryModify();
                m_step1 = value;
                m__parentObj.UpdateAllInstances();
                return true;
            }

            public bool SetStep2(double value)
            {
                if (Util.FEQ(value, m_step2))
                    return false;
                m__parentObj.TryModify();
                m_step2 = value;
                m__parentObj.UpdateAllInstances();
                return true;
            }

            /// <summary>
            /// Converts a step count to a position count (value + 1). Negative input is rejected,
            /// and an unchanged value returns false before SetCount1 runs.
            /// </summary>
            public bool SetStepsCount1(int value)
            {
                if (value < 0)
                    return false;
                if (Util.FEQ(value, StepsCount1))
                    return false;
                return SetCount1(value + 1);
            }

            public bool SetStepsCount2(int value)
            {
                if (value < 0)
                    return false;
                if (Util.FEQ(value, StepsCount2))
                    return false;
                return SetCount2(value + 1);
            }

            /// <summary>
            /// Accepts 0, unlike SetCount1, which needs at least 1. The depth array is rebuilt
            /// after the count changes and before instances update, so the update sees a table
            /// matching the new grid size.
            /// </summary>
            public bool SetCount2(int value)
            {
                if (value < 0)
                    return false;
                if (value == m_count2)
                    return false;
                m__parentObj.TryModify();
                m_count2 = value;
                RebuildDepthsArray();
                m__parentObj.UpdateAllInstances();
                return true;
            }

            public bool SetCount1(int value)
            {
                if (value < 1)
                    return false;
                if (value == m_count1)
                    return false;
                m__parentObj.TryModify();
                m_count1 = value;
                RebuildDepthsArray();
                m__parentObj.UpdateAllInstances();
                return true;
            }

            /// <summary>
            /// Counts are stored before base.SetIppDefinition because its depth loop asks the
            /// virtual GetNumPositions. Directions are taken after the base call because they are
            /// converted into the local frame through the inverse of the transform it has just set.
            /// </summary>
            public override bool SetIppDefinition(Mc3D.IppDefinition value)
            {
                m__parentObj.TryModify();
                var rectArrDef = value as RectArrIpp;
                if (value == null)
                    return false;
                m_count1 = rectArrDef.NumPositionsDim1;
                m_count2 = rectArrDef.NumPositionsDim2;
                bool bResult = base.SetIppDefinition(value);
                Matrix3d mTfmInv = GetTransform().Inverse();
                m_direction1 = rectArrDef.Direction1.TransformBy(mTfmInv);
                // A zero first direction falls back to local Y.
                if (m_direction1.IsZeroLength())
                    m_direction1 = Vector3d.YAxis;
                m_bIsDir1Reversed = rectArrDef.IsDir1Reversed;
                m_direction2 = rectArrDef.Direction2.TransformBy(mTfmInv);
                // A zero second direction becomes the first one rotated by Util.AtoR(90.0) about
                // local Z, keeping the two axes apart in the pattern plane.
                if (m_direction2.IsZeroLength())
                    m_direction2 = m_direction1.RotateBy(Util.AtoR(90.0), Vector3d.ZAxis);
                m_bIsDir2Reversed = rectArrDef.IsDir2Reversed;
                m_step1 = rectArrDef.Step1;
                m_step2 = rectArrDef.Step2;
                return bResult;
            }


            /// <summary>
            /// Indices (0,0) return the base transform before any range check, so they succeed even
            /// with zero counts; other indices must stay below Count1 and Count2. For example,
            /// direction1 Y with Step1 30 and direction2 X with Step2 40 put indices (2,1) at local
            /// point (40,60,0), which the transform then maps to world. Axes are copied from the
            /// transform, so every instance keeps the base orientation.
            /// </summary>
            public override bool GetPosition(out Matrix3d tfm, int idx1, int idx2)
            {
                tfm = Matrix3d.Identity;
                if (idx1 < 0 || idx2 < 0)
                {
                    return false;
                }
                if (idx1 == 0 && idx2 == 0)
                {
                    tfm = GetTransform();
                    return true;
                }
                if (idx1 >= m_count1 || idx2 >= m_count2)
                    return false;

                var ptOrigin = Point3d.Origin;

                ptOrigin += m_direction1 * (idx1 * Step1);
                ptOrigin += m_direction2 * (idx2 * Step2);

                Matrix3d mTfm = GetTransform();
                ptOrigin = ptOrigin.TransformBy(mTfm);

                Point3d tmpPt = new Point3d();
                Vector3d vX = new Vector3d(), vY = new Vector3d(), vZ = new Vector3d();
                mTfm.GetCoordinateSystem(ref tmpPt, ref vX, ref vY, ref vZ);
                tfm = Matrix3d.SetCoordinateSystem(ptOrigin, vX, vY, vZ);

                return true;
            }

            /// <summary>
            /// Top and Bottom lay Count1 matrices along the transform's local X, spaced by Step1.
            /// Left and Right lay Count2 matrices along local X, spaced by Step2. Front and Back
            /// return the full grid from GetPosition, and any other view type gives an empty list.
            /// </summary>
            public override List<Matrix3d> GetMatricesFor2dProjection(McParametricObject.ViewType projection)
            {
                List<Matrix3d> resList = new List<Matrix3d>();
                Matrix3d tfm = GetTransform();
                Point3d tmpPt = new Point3d();
                Vector3d vXAxis = new Vector3d(), vYAxis = new Vector3d(), vZAxis = new Vector3d();
                tfm.GetCoordinateSystem(ref tmpPt, ref vXAxis, ref vYAxis, ref vZAxis);
                Action<int, double> funcAddMatrix = (idx, rStep) =>
                {
                    Point3d ptOrigin = Point3d.Origin;

                    ptOrigin += Vector3d.XAxis * (idx * rStep);
                    ptOrigin = ptOrigin.TransformBy(tfm);

                    Matrix3d newTfm = Matrix3d.SetCoordinateSystem(ptOrigin, vXAxis, vYAxis, vZAxis);
                    resList.Add(newTfm);
                };

                switch (projection)
                {
                    case McParametricObject.ViewType.Top:
                    case McParametricObject.ViewType.Bottom:
                        {
                            int length = GetNumPositions(0);
                            for (int i = 0; i < length; i++)
                            {
                                funcAddMatrix(i, Step1);
                            }
                        }
                        break;
                    case McParametricObject.ViewType.Left:
                    case McParametricObject.ViewType.Right:
                        {
                            int length = GetNumPositions(1);
                            for (int i = 0; i < length; i++)
                            {
                                funcAddMatrix(i, Step2);
                            }
                        }
                        break;
                    case McParametricObject.ViewType.Front:
                    case McParametricObject.ViewType.Back:
                        int xCount = GetNumPositions(0);
                        int yCount = GetNumPositions(1);
                        for (int i = 0; i < xCount; i++)
                        {
                            for (int j = 0; j < yCount; j++)
                            {
                                // Both indices stay below their counts here, so each call produces
                                // a grid position.
                                GetPosition(out Matrix3d tmpTfm, i, j);
                                resList.Add(tmpTfm);
                            }
                        }
                        break;
                }

                return resList;
            }

            /// <summary>
            /// Dimension 0 reports Count1, dimension 1 reports Count2, and any other dimension
            /// reports 0.
            /// </summary>
            public override int GetNumPositions(int iDim)
            {
                switch (iDim)
                {
                    case 0:
                        return m_count1;
                    case 1:
                        return m_count2;
                }
                return 0;
            }

            /// <summary>
            /// Matches only another rectangular array with equal counts and clamped steps equal
            /// within tolerance; directions and reversal flags are not compared.
            /// </summary>
            public override bool IsEqualsByMetaParameters(IppDefinitionData other)
            {
                var arrOther = other as RectArrIppData;
                if (arrOther == null)
                    return false;
                if (arrOther.Count1 != Count1)
                    return false;
                if (arrOther.Count2 != Count2)
                    return false;
                if (!Util.FEQ(arrOther.Step1, Step1))
                    return false;
                if (!Util.FEQ(arrOther.Step2, Step2))
                    return false;
                return true;
            }

            /// <summary>
            /// Reads the base record first, then this class's own version block in the order write
            /// emits it; a base failure or a missing block stops the read.
            /// </summary>
            public override hresult read(McStream S)
            {
                hresult res = base.read(S);
                if (res.IsFailure())
                    return res;

                if (!S.ReadVersionBlockStart(out short mver, out short cver))
                    return hresult.e_Fail;

                S.GetVector(ref m_direction1);
                S.GetVector(ref m_direction2);
                S.GetDouble(out m_step1);
                S.GetDouble(out m_step2);
                S.GetInt(out m_count1);
                S.GetInt(out m_count2);
                S.GetBool(out m_bIsDir1Reversed);
                S.GetBool(out m_bIsDir2Reversed);

                S.ReadVersionBlockEnd();

                return hresult.s_Ok;
            }

            /// <summary>
            /// Appends a 1.0 block after the base record; its field order must stay in step with
            /// read.
            /// </summary>
            public override hresult write(McStream S)
            {
                base.write(S);

                S.WriteVersionBlockStart(1, 0);

                S.PutVector(m_direction1);
                S.PutVector(m_direction2);
                S.PutDouble(m_step1);
                S.PutDouble(m_step2);
                S.PutInt(m_count1);
                S.PutInt(m_count2);
                S.PutBool(m_bIsDir1Reversed);
                S.PutBool(m_bIsDir2Reversed);

                S.WriteVersionBlockEnd();

                return hresult.s_Ok;
            }

            /// <summary>
            /// Step and count properties come first, followed by any offset properties the base
            /// adds for Arr_Rect.
            /// </summary>
            public override List<McDynamicProperty> GetProperties()
            {
                List<McDynamicProperty> resList = new List<McDynamicProperty>()
                {
                    GetProperty("Step1"),
                    GetProperty("Step2"),
                    GetProperty("Count1"),
                    GetProperty("Count2"),
                };
                resList.AddRange(base.GetProperties());
                return resList;
            }

            /// <summary>
            /// The count properties expose steps, not positions: each getter reads StepsCount and
            /// each setter converts back through SetStepsCount. Unknown names fall through to the
            /// base.
            /// </summary>
            public override McDynamicProperty GetProperty(string name)
            {
                switch (name)
                {
                    case "Step1":
                        return new RfDoubleProperty("Step1", Strings.Step + " 1", Strings.View, () => this.Step1, SetStep1);
                    case "Step2":
                        return new RfDoubleProperty("Step2", Strings.Step + " 2", Strings.View, () => this.Step2, SetStep2);

                    case "Count1":
                        return new RfIntProperty("Count1", Strings.StepsCount + " 1", Strings.View, () => this.StepsCount1, SetStepsCount1);
                    case "Count2":
                        return new RfIntProperty("Count2", Strings.StepsCount + " 2", Strings.View, () => this.StepsCount2, SetStepsCount2);
                }
                return base.GetProperty(name);
            }
        }
        public partial class CircArcIppData : IppDefinitionData
        {
            /// <summary>
            /// Circular pattern of m_iCount positions at m_rRadius around the transform origin,
            /// which SetIppDefinition moves to the rotation center; each step rotates the start
            /// axis by m_rStepAngle about local Z.
            /// </summary>
            int m_iCount;
            bool m_bIsReversed;

            double m_rRadius , m_rStepAngle;

            #region Props
            public double Radius
            {
                get { return m_rRadius; }
            }

            public double StepAngle
            {
                get { return m_rStepAngle; }
            }

            public int Count
            {
                get { return m_iCount; }
            }

            #endregion

            /// <summary>
            /// After SetIppDefinition, this holds the unit vector in the local frame pointing from
            /// the rotation center toward position 0.
            /// </summary>
            Vector3d m_vStartAxis = Vector3d.Identity;

            public CircArcIppData(KmBoltedConnectionInstance parent)
                : base(parent, IppDefinitionType.Arr_Circ)
            { }

            public bool SetStepAngle(double value)
            {
                if (Util.FEQ(value, m_rStepAngle))
                    return false;
                m__parentObj.TryModify();
                m_rStepAngle = value;
                m__parentObj.UpdateAllInstances();
                return true;
            }

            /// <summary>
            /// Rejects a value within tolerance of the current radius, and any value not greater
            /// than zero.
            /// </summary>
            public bool SetRadius(double value)
            {
                if (Util.FEQ(value, m_rRadius))
                    return false;
                if (Util.FLE(value, 0.0))
                    return false;
                m__parentObj.TryModify();
                m_rRadius = value;
                m__parentObj.UpdateAllInstances();
                return true;
            }

            /// <summary>
            /// Needs at least one position, and rebuilds the depth array before instances update.
            /// </summary>
            public bool SetCount(int value)
            {
                if (value < 1)
                    return false;
                if (value == m_iCount)
                    return false;
                m__parentObj.TryModify();
                m_iCount = value;
                RebuildDepthsArray();
                m__parentObj.UpdateAllInstances();
                return true;
            }

            /// <summary>
            /// Only one dimension exists here: any other index reports 1, which also lets the base
            /// depth loop run a single column.
            /// </summary>
            public override int GetNumPositions(int iDim)
            {
                if (iDim == 0)
                    return m_iCount;
                return 1;
            }

            /// <summary>
            /// Only negative indices fail; idx2 is ignored and idx1 has no upper bound here. The
            /// start axis is rotated by idx1 times the step angle (negated when reversed), scaled
            /// by the radius and mapped to world. For example, radius 100, start axis X and a
            /// quarter-turn step give idx1 2 the local point (-100,0,0). Orientation is copied from
            /// the transform.
            /// </summary>
            public override bool GetPosition(out Matrix3d tfm, int idx1, int idx2)
            {
                tfm = Matrix3d.Identity;
                if (idx1 < 0 || idx2 < 0)
                    return false;

                double rStepAngle = m_rStepAngle;
                if (m_bIsReversed)
                    rStepAngle *= -1;
                var newPt = (m_vStartAxis.RotateBy(idx1 * rStepAngle, Vector3d.ZAxis) * m_rRadius)
                    .GetVectorAsPoint();

                Matrix3d tfmMain = GetTransform();
                newPt = newPt.TransformBy(tfmMain);

                Point3d tmpPoint = new Point3d();
                Vector3d vX = new Vector3d(), vY = new Vector3d(), vZ = new Vector3d();
                tfmMain.GetCoordinateSystem(ref tmpPoint, ref vX, ref vY, ref vZ);
                tfm = Matrix3d.SetCoordinateSystem(newPt, vX, vY, vZ);

                return true;
            }

            /// <summary>
            /// Count, angle and direction flag are stored before base.SetIppDefinition so its depth
            /// loop sees Count. Afterwards the transform moves to the rotation center with
            /// unchanged axes. The offset from the center to the old origin gives the radius and,
            /// normalized in the new local frame, the start axis. For example, an old origin at
            /// (150,0,0) and a center at (100,0,0) give radius 50 and start axis X, so position 0
            /// lands back on (150,0,0).
            /// </summary>
            public override bool SetIppDefinition(Mc3D.IppDefinition value)
            {
                m__parentObj.TryModify();
                var circArcDef = value as CircArcIpp;
                if (value == null)
                    return false;
                m_iCount = circArcDef.NumPositionsDim1;
                m_rStepAngle = circArcDef.StepAngle;
                m_bIsReversed = circArcDef.IsReversed;
                bool bResult = base.SetIppDefinition(value);

                Matrix3d mTfmMain = GetTransform();
                Point3d rotCenterPt = circArcDef.RotationCenter;
                m_vStartAxis = (Point3d.Origin.TransformBy(mTfmMain) - rotCenterPt);
                Point3d tmpPoint = new Point3d();
                Vector3d vX = new Vector3d(), vY = new Vector3d(), vZ = new Vector3d();
                mTfmMain.GetCoordinateSystem(ref tmpPoint, ref vX, ref vY, ref vZ);

                mTfmMain = Matrix3d.SetCoordinateSystem(rotCenterPt, vX, vY, vZ);
                SetTransform(mTfmMain);

                m_rRadius = m_vStartAxis.Length;
                m_vStartAxis = m_vStartAxis.TransformBy(mTfmMain.Inverse()).GetNormal();

                return bResult;
            }

            /// <summary>
            /// Matches only another circular array with equal count, and with radius and step angle
            /// equal within tolerance; the reverse flag and start axis are not compared.
            /// </summary>
            public override bool IsEqualsByMetaParameters(IppDefinitionData other)
            {
                var arrOther = other as CircArcIppData;
                if (arrOther == null)
                    return false;
                if (arrOther.Count != Count)
                    return false;
                if (!Util.FEQ(arrOther.Radius, Radius))
                    return false;
                if (!Util.FEQ(arrOther.StepAngle, StepAngle))
                    return false;
                return true;
            }

            /// <summary>
            /// Reads the base record first, then this class's block in write order; a base failure
            /// or a missing block stops the read.
            /// </summary>
            public override hresult read(McStream S)
            {
                hresult res = base.read(S);
                if (res.IsFailure())
                    return res;

                if (!S.ReadVersionBlockStart(out short mver, out short cver))
                    return hresult.e_Fail;

                S.GetVector(ref m_vStartAxis);
                S.GetInt(out m_iCount);
                S.GetDouble(out m_rRadius);
                S.GetDouble(out m_rStepAngle);
                S.GetBool(out m_bIsReversed);

                S.ReadVersionBlockEnd();

                return hresult.s_Ok;
            }

            /// <summary>
            /// Appends a 1.0 block after the base record; its field order must stay in step with
            /// read.
            /// </summary>
            public override hresult write(McStream S)
            {
                base.write(S);

                S.WriteVersionBlockStart(1, 0);

                S.PutVector(m_vStartAxis);
                S.PutInt(m_iCount);
                S.PutDouble(m_rRadius);
                S.PutDouble(m_rStepAngle);
                S.PutBool(m_bIsReversed);

                S.WriteVersionBlockEnd();

                return hresult.s_Ok;
            }
        }
    }
}
