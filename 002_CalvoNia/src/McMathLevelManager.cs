/*
 * Computes all-pairs shortest paths over the scheme graph held by the top manager's scheme manager
 * and answers route queries from the result. RebuildMathModel rebuilds the scheme, turns its
 * points and segments into a symmetric matrix of edge lengths where null means no edge, and runs
 * the Floyd-Warshall relaxation in parallel. For each pair it records the last intermediate point
 * that shortened the route. Only that index matrix is kept in a field, while the length matrix is
 * local. GetSchemePointsPath reads the index matrix later, so it answers only after a successful
 * rebuild and while the scheme point count still matches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.AplicationServices;
using System.Windows.Forms;

namespace CalvoNia
{
    public class McMathLevelManager : McVirtualLevelManager
    {
        /// <summary>
        /// Cell [i,j] holds the intermediate point index chosen for the shortest i-&gt;j route, or
        /// -1 when the best known route is the direct edge or no route was found.
        /// </summary>
        private int[,] m_matrPathIdx;
        /// <summary>
        /// Side length of m_matrPathIdx. GetSchemePointsPath compares it with the current point
        /// count and refuses a matrix built for a different count.
        /// </summary>
        private int m_nMatrPathSize;

        public McMathLevelManager(McTopManager TopMgr)
            : base(TopMgr)
        {
        }
        public override bool IsReady()
        {
            if (!base.IsReady())
            {
                return false;
            }
            return true;
        }
        public override bool Init()
        {
            if (!base.Init())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The filter sets are only forwarded to RebuildScheme. The method returns false if the
        /// manager is not ready, if the scheme exposes a null collection, if the point list and the
        /// id map differ in size, or if the length matrix cannot be built. On any of these failures
        /// the previous path matrix is left as it was.
        /// </summary>
        public bool RebuildMathModel(HashSet<UInt32> hsetFilterEquipNetIds, HashSet<UInt32> hsetFilterDirTraceNetIds)
        {
            if (!TryReady())
            {
                return false;
            }

            Stopwatch stopwatch = Stopwatch.StartNew();
            m_TopMgr.MgrScheme.RebuildScheme(hsetFilterEquipNetIds, hsetFilterDirTraceNetIds);
            stopwatch.Stop();
            McContext.DebugOutputMessage(
                string.Format(McContext.GetCulture(), "RebuildScheme done. Time = {0} ms", stopwatch.Elapsed.TotalMilliseconds), true);    // возможно это можно куда-то перенести

            List<McSchemePoint>         arrSchemePoints     = m_TopMgr.MgrScheme.SchemePoints;
            Dictionary<UInt32, Int32>   mapSchemeId2PointIdx= m_TopMgr.MgrScheme.ShemeId2PointIndex;
            Dictionary<UInt32, McSchemeSegment> mapSchemeSegs = m_TopMgr.MgrScheme.SchemeSegments;
            if (arrSchemePoints == null || mapSchemeId2PointIdx == null || mapSchemeSegs == null)
            {
                return false;
            }
            // Matrix indices come from the id-to-index map, so each point must have exactly one
            // entry in it.
            if (arrSchemePoints.Count != mapSchemeId2PointIdx.Count)        
            {
                System.Diagnostics.Debug.Assert(false);
                return false;
            }
            int N = arrSchemePoints.Count;
            // An empty scheme (N = 0) also yields null here and so a false result.
            object[,] matrL = BuildLengthRibsMatrix(arrSchemePoints, mapSchemeId2PointIdx, mapSchemeSegs);
            if (matrL == null)
            {
                return false;
            }
            // The path matrix is reallocated only when the point count changes. Otherwise the old
            // array is reused; every cell is reset to -1 (no intermediate) before the algorithm runs.
            if (m_nMatrPathSize != N || m_matrPathIdx == null)
            {
                m_matrPathIdx = new int[N, N];
                m_nMatrPathSize = N;
            }
            for (int i = 0; i < N; i++)
            {
                for (int j = 0; j < N; j++)
                {
                    m_matrPathIdx[i, j] = -1;
                }
            }

            // matrL is relaxed in place into shortest distances, but it is dropped when this
            // method returns; only the index matrix survives.
            TimeSpan timeSpan = CalculateShortPath_AlgorithmFloyd_Parallel(N, ref matrL, ref m_matrPathIdx);
            McContext.DebugOutputMessage(
                string.Format(McContext.GetCulture(), "Parallel Floyd-Algorithm done. Time = {0} ms", timeSpan.TotalMilliseconds), true);
            return true;

          }   // RebuildMathModel

        /// <summary>
        /// Builds an N x N matrix of boxed doubles with 0.0 on the diagonal, rLength for each pair
        /// joined by a segment, and null for unconnected pairs, which the Floyd code treats as
        /// infinitely long. Each segment is reached from both of its points and written in both
        /// directions, so the matrix is symmetric. If two segments join the same pair, the last one
        /// written wins. A segment id missing from the segment map throws, and the catch returns
        /// null for the whole build; an unknown opposite point id is only logged and skipped.
        /// </summary>
        private object[,] BuildLengthRibsMatrix(List<McSchemePoint> listSchemePoints, Dictionary<UInt32, Int32> mapSchemeId2PointIndex, Dictionary<UInt32, McSchemeSegment> mapSchemeSegments)
        {
            if (listSchemePoints == null || mapSchemeId2PointIndex == null || mapSchemeSegments == null)
            {
                return null;
            }
            int N = listSchemePoints.Count;
            if (N == 0)
            {
                return null;
            }
            object[,] arrRibbsLength = new object[N, N];
            try
            {
                int idxStart = -1, idxEnd = -1;
                for (int k = 0; k < N; k++)
                {
                    arrRibbsLength[k, k] = 0.0;
                    McSchemePoint point = listSchemePoints[k];  //  если идти ТОЛЬКО по hsetEndSchemeSegIds, то матрица получается ЧАСТИЧНО заполнена: 
                    foreach (UInt32 idSchemeSegEnd in point.hsetEndSchemeSegIds)
                    {
                        McSchemeSegment schemeSeg = mapSchemeSegments[idSchemeSegEnd];
                        if (!mapSchemeId2PointIndex.TryGetValue(schemeSeg.StartSchemeId, out idxStart))
                        {
                            string msgOut = string.Format(McContext.GetCulture(),
                                "McMathLevelManager.BuildLengthRibsMatrix\n Not found StartSchemeId={0}", schemeSeg.StartSchemeId);
                            McContext.DebugOutputMessage(msgOut, McContext.DebugMessageTypeEnum.Error, true);
                            continue;
                        }
                        arrRibbsLength[k, idxStart] = schemeSeg.rLength;
                        arrRibbsLength[idxStart, k] = schemeSeg.rLength;
                    }
                    foreach (UInt32 idSchemeSegStart in point.hsetStartSchemeSegIds)
                    {
                        McSchemeSegment schemeSeg = mapSchemeSegments[idSchemeSegStart];
                        if (!mapSchemeId2PointIndex.TryGetValue(schemeSeg.EndSchemeId, out idxEnd))
                        {
                            string msgOut = string.Format(McContext.GetCulture(),
                                "McMathLevelManager.BuildLengthRibsMatrix\n Not found EndSchemeId={0}", schemeSeg.EndSchemeId);
                            McContext.DebugOutputMessage(msgOut, McContext.DebugMessageTypeEnum.Error, true);
                            continue;
                        }
                        arrRibbsLength[k, idxEnd] = schemeSeg.rLength;
                        arrRibbsLength[idxEnd, k] = schemeSeg.rLength;
                    }
                }
            }
            catch (Exception exc)
            {
                McContext.DebugOutputMessage(exc);
                return null;
            }
            return arrRibbsLength;
        }   // BuildLengthRibsMatrix

        /// <summary>
        /// Single-threaded form of the same relaxation. For pivot l, a pair (i,j) is updated when
        /// both legs exist and i-&gt;l-&gt;j is strictly shorter, and a null target counts as
        /// infinite. For example, L[i,l] = 2, L[l,j] = 3 and L[i,j] = 7 give delt = -2, so L[i,j]
        /// becomes 5 and idx[i,j] becomes l. An equal length (delt 0) keeps the old route.
        /// </summary>
        private TimeSpan CalculateShortPath_AlgorithmFloyd_Serial(Int32 N, ref object[,] matrL, ref int[,] matrIdx)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            double sum = 0, delt = 0;
            for (int l = 0; l < N; l++)
            {
                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        if (matrL[i, l] != null && matrL[l, j] != null)
                        {
                            sum = (double)matrL[i, l] + (double)matrL[l, j];        // l.i + l,j
                            if (matrL[i, j] == null)     // infinity = неопределённость... нельзя ведь прост так присвоить инфинити
                            {
                                delt = -1.0;        // infinity - l.m,k = 0 --> -l.m,k + infinity
                            }
                            else
                            {
                                delt = (double)sum - (double)matrL[i, j];
                            }
                            if (Math.Sign(delt) < 0)
                            {
                                matrL[i, j] = sum;
                                matrIdx[i, j] = l;
                            }
                        }
                    }   // for (int j = 0; j < N; j++)
                }   // for (int i = 0; i < N; i++)
            }   // for (int l = 0; l < N; l++)
            stopwatch.Stop();
            return stopwatch.Elapsed;
        }   // CalculateShortPath_AlgorithmFloyd_Serial
        private delegate void AlgorithmFloyd_ParallelDelegate(
            Int32 idxStartRow, Int32 idxEndRow, 
            Int32 k, Int32 N,
            ref object[,] matrL, ref int[,] matrIdx);
        /// <summary>
        /// Performs one pivot step for the rows in [idxStartRow, idxEndRow). Threads write disjoint
        /// rows but all read row k and column k. Those stay fixed during the step because L[k,k] is
        /// 0.0: with non-negative lengths, going through k cannot shorten L[k,j] or L[i,k].
        /// </summary>
        private static void AlgorithmFloyd_ThreadMethod(Int32 idxStartRow, Int32 idxEndRow, 
            Int32 k, Int32 N,
            ref object[,] matrL, ref int[,] matrIdx)
        {
            double sum = 0, delt = 0;
            for (int i = idxStartRow; i < idxEndRow; i++)
            {
                for (int j = 0; j < N; j++)
                {
                    if (matrL[i, k] != null && matrL[k, j] != null)
                    {
                        sum = (double)matrL[i, k] + (double)matrL[k, j];        // l.i + l,j
                        if (matrL[i, j] == null)     // infinity = неопределённость... нельзя ведь прост так присвоить инфинити
                        {
                            delt = -1.0;        // infinity - l.m,k = 0 --> -l.m,k + infinity
                        }
                        else
                        {
                            delt = (double)sum - (double)matrL[i, j];
                        }
                        if (Math.Sign(delt) < 0)
                        {
                            matrL[i, j] = sum;
                            matrIdx[i, j] = k;
                        }
                    }
                }   // for (int j = 0; j < N; j++)
            }   // for (int i = idxStartRow; i < idxEndRow; i++)
        }   // AlgorithmFloyd_ThreadMethod

        /// <summary>
        /// Splits the rows into bands of N / threadCount rows each, with the last band taking the
        /// remainder; for N = 10 and 4 threads the bounds are 0, 2, 4, 6, 10. At least 2 bands are
        /// used. When N is smaller than the thread count, the leading bands are empty.
        /// </summary>
        private TimeSpan CalculateShortPath_AlgorithmFloyd_Parallel(Int32 N, ref object[,] matrL, ref int[,] matrIdx)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            Int32 threadCount = Math.Max(2, Environment.ProcessorCount);
            List<Int32> listIdxThreadArea = new List<Int32>();
            Int32 N_per_thread = N / threadCount;
            Int32 stepN = 0;
            listIdxThreadArea.Add(0);
            for (int i = 1; i < threadCount; i++)
            {
                stepN += N_per_thread;
                listIdxThreadArea.Add(stepN);
            }
            listIdxThreadArea.Add(N);
            //
            AlgorithmFloyd_ParallelDelegate workMethodDelegate = new AlgorithmFloyd_ParallelDelegate(AlgorithmFloyd_ThreadMethod);
            List<IAsyncResult> arrAsyncResults = new List<IAsyncResult>();
            //
            int Nfinished = 0;
            // Pivot k + 1 reads values that pivot k writes. So each step starts one call per band
            // and then spins, yielding with Thread.Sleep(0), until every call reports completion
            // before moving on.
            for (int k = 0; k < N; k++)
            {
                for (int th = 0; th < threadCount; th++)
                {
                    arrAsyncResults.Add(workMethodDelegate.BeginInvoke(
                        listIdxThreadArea[th], listIdxThreadArea[th + 1],
                        k, N,
                        ref matrL, ref matrIdx,
                        null, null));
                }
                do
                {
                    Nfinished = 0;
                    foreach (IAsyncResult result in arrAsyncResults)
                    {
                        if (result.IsCompleted)
                        {
                            Nfinished++;
                        }
                        Thread.Sleep(0);
                    }
                }
                while (Nfinished < arrAsyncResults.Count);
                arrAsyncResults.Clear();
            }   // for (int k = 0; k < N; k++)
            stopwatch.Stop();
            return stopwatch.Elapsed;
        }   // CalculateShortPath_AlgorithmFloyd_Parallel

        /// <summary>
        /// Writes the length matrix to debug output, one row per point labelled by SchemeId, and
        /// prints null cells as 99999.9.
        /// </summary>
        private void PrintLengthMatrix(List<McSchemePoint> listSchemePoints, object[,] matr)
        {
            int N = listSchemePoints.Count;
            string msgOut = "   ";
            for (int k = 0; k < N; k++)
            {
                msgOut += string.Format(McContext.GetCulture(), "{0,16:00}", listSchemePoints[k].SchemeId);
            }
            McContext.DebugOutputMessage(msgOut, true);
            for (int j = 0; j < N; j++)
            {
                msgOut = string.Format(McContext.GetCulture(), "{0,2:00}:", listSchemePoints[j].SchemeId);
                for (int k = 0; k < N; k++)
                {
                    double dStr = matr[j, k] != null ? (double)matr[j, k] : 99999.9;
                    msgOut += string.Format(McContext.GetCulture(), "{0,12:00000.0}", dStr);
                }
                McContext.DebugOutputMessage(msgOut, true);
            }
        }   // PrintLengthMatrix

        /// <summary>
        /// Recursively inserts the intermediate points between from and to. The value -1 in the
        /// index matrix is taken as "direct edge" (no intermediate).
        /// Already visited (from,to) pairs are skipped to stop cycles.
        /// </summary>
        private void RestorePath_ByAlgorithmFloyd(int from, int to, int[,] matrPathIdx, List<int> path, HashSet<Int64> hsetPassedIndices)
        {
              // Points are emitted in order: the from->intermediate part, then the intermediate
              // itself, then the intermediate->to part. The path therefore holds only interior
              // points, never from or to. For example, with idx[0,3] = 1, idx[1,3] = 2 and all
              // other cells -1, the path is [1, 2].
              int intermediate = matrPathIdx[from, to];
              if (intermediate < 0)
              {
                  return;
              }
              Int64 pairInt64 = Main.MakeInt64(from, to);
              if (hsetPassedIndices.Contains(pairInt64))
              {
                  return;
              }
              hsetPassedIndices.Add(pairInt64);
              RestorePath_ByAlgorithmFloyd(from, intermediate, matrPathIdx, path, hsetPassedIndices);
              path.Add(intermediate);
              RestorePath_ByAlgorithmFloyd(intermediate, to, matrPathIdx, path, hsetPassedIndices);
        }   //RestorePath_ByAlgorithmFloyd

        /// <summary>
        /// Writes the index matrix to debug output with SchemeId labels, and prints -1 cells as
        /// they are.
        /// </summary>
        private void PrintPathMatrix(List<McSchemePoint> listSchemePoints, int[,] matr)
        {
            int N = listSchemePoints.Count;
            string msgOut = "    ";
            for (int k = 0; k < N; k++)
            {
                msgOut += string.Format(McContext.GetCulture(), "{0,12:00}", listSchemePoints[k].SchemeId);
            }
            McContext.DebugOutputMessage(msgOut, true);
            for (int j = 0; j < N; j++)
            {
                msgOut = string.Format(McContext.GetCulture(), "{0,2:00}:", listSchemePoints[j].SchemeId);
                for (int k = 0; k < N; k++)
                {
                    msgOut += string.Format(McContext.GetCulture(), "{0,12:00}", matr[j, k]);
                }
                McContext.DebugOutputMessage(msgOut, true);
            }
        }

        /// <summary>
        /// Returns the scheme ids from SchemeIdFrom to SchemeIdTo inclusive, with the restored
        /// interior points between them. It returns null if the manager is not ready, if the matrix
        /// is missing or sized for another point count, or if either id is unknown. When from
        /// equals to and the cell is -1, the list holds that id twice.
        /// </summary>
        public List<UInt32> GetSchemePointsPath(UInt32 SchemeIdFrom, UInt32 SchemeIdTo)
        {
            if (!TryReady())
            {
                return null;
            }
            List<McSchemePoint> arrSchemePoints = m_TopMgr.MgrScheme.SchemePoints;
            Dictionary<UInt32, Int32> mapSchemeId2PointIdx = m_TopMgr.MgrScheme.ShemeId2PointIndex;

            if (arrSchemePoints == null || mapSchemeId2PointIdx == null)
            {
                return null;
            }
            if (m_nMatrPathSize != arrSchemePoints.Count || m_matrPathIdx == null)
            {
                return null;
            }
            int idxFrom = -1;
            if (!mapSchemeId2PointIdx.TryGetValue(SchemeIdFrom, out idxFrom))
            {
                return null;
            }
            int idxTo = -1;
            if (!mapSchemeId2PointIdx.TryGetValue(SchemeIdTo, out idxTo))
            {
                return null;
            }
            if (idxFrom < 0 || idxFrom >= m_nMatrPathSize || idxTo < 0 || idxTo >= m_nMatrPathSize)
            {
                return null;
            }
            List<int> arrPath = new List<int>();
            HashSet<Int64> hsetPassedIndices = new HashSet<Int64>();
            RestorePath_ByAlgorithmFloyd(idxFrom, idxTo, m_matrPathIdx, arrPath, hsetPassedIndices);

            List<UInt32> arrResPath = new List<UInt32>();
            arrResPath.Add(SchemeIdFrom);
            foreach (int idx in arrPath)
            {
                arrResPath.Add(arrSchemePoints[idx].SchemeId);
            }
            arrResPath.Add(SchemeIdTo);
            return arrResPath;
        }   // GetSchemePointsPath
   }
}
