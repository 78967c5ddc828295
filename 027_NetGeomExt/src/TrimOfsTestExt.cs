/*
 * Stores closed-polyline offset cases in an XML file and replays them through
 * TrimOfsAlgoExt.GetTrimmedOffset to check that the results still match. SamplesXmlModel owns the
 * file: it finds the shared test-data folder, writes one Polyline node per serialized source
 * polyline with OffsetData children, and reads them back into PolylineOffsetData objects. The
 * overrides form the public protocol. StoreSample appends or replaces a case. GetTestSamplesNumber
 * loads every case into m_lastLoadedSamples, and DoTestSample then runs one of them by index.
 * GetTestSamplesNumber must therefore be called before DoTestSample.
 */
using Pelvira;
using Pelvira.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace NetGeomExt
{
    /// <summary>
    /// Функции, обеспечивающие запись и проверку образцов построения смещения замкнутой полилинии.
    /// Образцы хранятся в XML-файле и повторно прогоняются через алгоритм смещения,
    /// чтобы избежать поломки выверенных алгоритмов.
    /// </summary>
    public class TrimOfsTestExt : GeomExtension
    {
        #region shared
        /// <summary>
        /// One replayable case: a source polyline paired with the offset settings and the expected
        /// result polylines loaded from the file.
        /// </summary>
        public class TestSample
        {
            public readonly Polyline3d m_pline;
            public readonly Polyline3d.PolylineOffsetData m_sample;

            public TestSample(Polyline3d pline, Polyline3d.PolylineOffsetData sample)
            {
                m_pline = pline;
                m_sample = sample;
            }

            public bool IsTestSuccess()
            {
                return this.IsTestSuccess(m_sample);
            }

            /// <summary>
            /// Passes only when the algorithm returns as many polylines as were stored and each
            /// returned polyline is IsEqualTo some stored one. Duplicates are not paired off, so
            /// results [A, A] against samples [A, B] pass.
            /// </summary>
            public bool IsTestSuccess(Polyline3d.PolylineOffsetData testData)
            {
                // The expected polylines are copied out before Result is cleared, because the same
                // data object is then handed to the algorithm; afterwards testData.Result no
                // longer holds the loaded samples.
                Polyline3d[] offsetsSample = testData.Result.ToArray();
                testData.Result.Clear();

                Polyline3d[] offsetsRes = TrimOfsAlgoExt.GetTrimmedOffset(m_pline, testData).ToArray();

                if (offsetsRes.Length != offsetsSample.Length)
                    return false;

                // каждая полученная полилиния должна найтись среди образцов
                foreach (Polyline3d _pline in offsetsRes)
                {
                    if (!HasEqualPolyline(_pline, offsetsSample, testData.Tolerance))
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Linear search over the candidates; an empty list gives false.
            /// </summary>
            private static bool HasEqualPolyline(Polyline3d pline, IEnumerable<Polyline3d> otherList, Tolerance tol)
            {
                foreach (Polyline3d _pline in otherList)
                {
                    if (pline.IsEqualTo(_pline, tol))
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Работа с XML-файлом тестовых образцов
        /// </summary>
        public class SamplesXmlModel
        {
            public const string XML_FILE_NAME = "PlinesOffsetSamples.xml";
            public const string PLINES_ROOT_NODE_NAME = "Polylines";
            public const string PLINE_NODE_NAME = "Polyline";
            public const string OFFSET_DATA_NODE_NAME = "OffsetData";

            public const string PLINE_DATA_ATTR_NAME = "data";
            /// <summary>
            /// Attribute names are the on-disk format; renaming any of them makes existing files
            /// unreadable for that field.
            /// </summary>
            public const string DISTANCE_ATTR_NAME = "ditance";
            public const string EXT_TYPE_ATTR_NAME = "extension_type";
            public const string EQUAL_POINT_ATTR_NAME = "eq_point";
            public const string EQUAL_VECTOR_ATTR_NAME = "eq_vector";

            /// <summary>
            /// Appended directly to a directory's FullName, so it starts with a separator; ending
            /// with one lets the file name be appended later without adding another.
            /// </summary>
            public const string SHARED_DIRECTORY_PATH = "\\bin\\DataAll\\DataRW\\TestsData\\";

            /// <summary>
            /// Найти общую папку для всех, где лежат тестовые данные
            /// </summary>
            /// <returns>
            /// Папка bin\DataAll\DataRW\TestsData, найденная начиная с текущей папки и выше по родительским.
            /// Если папка не найдена - null.
            /// </returns>
            public static DirectoryInfo FindSharedDirectory()
            {
                // Any I/O or security error while reading the current directory is turned into a
                // null result rather than thrown.
                try
                {
                    DirectoryInfo curDir = new DirectoryInfo(Directory.GetCurrentDirectory());
                    return FindSharedParentDirectoryRecursively(curDir);
                }
                catch
                {
                    return null;
                }
            }

            /// <summary>
            /// Tests dir\bin\DataAll\DataRW\TestsData\ and then repeats on each parent. For
            /// example, from X:\a\b it checks X:\a\b\bin\..., then X:\a\bin\..., then X:\bin\....
            /// At the root Parent is null, which ends the search.
            /// </summary>
            private static DirectoryInfo FindSharedParentDirectoryRecursively(DirectoryInfo dir)
            {
                if (dir == null)
                    return null;
                string path = dir.FullName + SHARED_DIRECTORY_PATH;
                if (Directory.Exists(path))
                    return new DirectoryInfo(path);
                return FindSharedParentDirectoryRecursively(dir.Parent);
            }

            /// <summary>
            /// Путь для создания\существующего файла
            /// </summary>
            /// <returns>Путь в общей папке тестовых данных или, если она не найдена, имя файла</returns>
            private static string GetDocumentSharedPathOrDefault()
            {
                // The folder is searched again on every call, so the load and the later save each
                // resolve the path independently.
                DirectoryInfo sharedDir = FindSharedDirectory();
                if (sharedDir != null)
                    return sharedDir.FullName + XML_FILE_NAME;
                else
                    return XML_FILE_NAME;
            }

            /// <summary>
            /// A missing file and a file that fails to parse both yield an empty document, so a
            /// following save replaces an unparsable file.
            /// </summary>
            private static XDocument LoadOrCreateDocument()
            {
                try
                {
                    return XDocument.Load(GetDocumentSharedPathOrDefault());
                }
                catch { }

                return new XDocument(); // если файла нет - создать новый 
            }

            #region save


            /// <summary>
            /// Запись единичной гипотезы
            /// </summary>
            public static void SaveSample(Polyline3d polyline, Polyline3d.PolylineOffsetData offsetData)
            {
                // The serialized string is both the stored data and the key used to find an
                // existing node for the same polyline; an empty string means nothing is written.
                string plDataString = polyline.SerializeToString();
                if (string.IsNullOrEmpty(plDataString))
                    return;

                XDocument doc = LoadOrCreateDocument();

                XElement root_poplines = doc.Element(PLINES_ROOT_NODE_NAME);
                if (root_poplines == null)
                {
                    root_poplines = new XElement(PLINES_ROOT_NODE_NAME);
                    doc.Add(root_poplines);
                }

                // If the file holds several Polyline nodes with the same data, the last one in
                // document order is the one new samples go to.
                var existingPolylines = FindPolylines(root_poplines);

                XElement plElt;
                if (!existingPolylines.TryGetValue(plDataString, out plElt))
                {
                    plElt = CreatePolylineNode(plDataString);
                    root_poplines.Add(plElt);
                }

                // A case is replaced, not duplicated, when an OffsetData with the same distance
                // text exists. Extension type and tolerances are not compared, so saving distance
                // 2.5 with another extension type still replaces the earlier 2.5 entry.
                XElement sampleElt = FindSameOffsetData(plElt, offsetData);
                if (sampleElt != null)
                    sampleElt.Remove();
                // The new node goes last, after any removal, so a replaced case moves to the end
                // of that polyline's list.
                plElt.Add(CreateOffsetDataNode(offsetData));

                doc.Save(GetDocumentSharedPathOrDefault());
            }

            /// <summary>
            /// Находит узлы полилиний в базе.
            /// Ключи получившегося словаря - значения атрибута data полилиний.
            /// </summary>
            private static Dictionary<string, XElement> FindPolylines(XElement rootNode)
            {
                Dictionary<string, XElement> plineStrsEtts = new Dictionary<string, XElement>();

                foreach (var plineElt in rootNode.Elements(PLINE_NODE_NAME))
                {
                    XAttribute plData = plineElt.Attribute(PLINE_DATA_ATTR_NAME);
                    if (plData != null)
                    {
                        // The indexer assignment instead of Add lets duplicate data values
                        // overwrite silently instead of throwing.
                        plineStrsEtts[plData.Value] = plineElt;
                    }
                }

                return plineStrsEtts;
            }

            /// <summary>
            /// Создание узла полилинии
            /// </summary>
            private static XElement CreatePolylineNode(Polyline3d pline)
            {
                string plString = pline.SerializeToString();
                return CreatePolylineNode(plString);
            }

            private static XElement CreatePolylineNode(string data)
            {
                XElement plineElt = new XElement(PLINE_NODE_NAME,
                                                new XAttribute(PLINE_DATA_ATTR_NAME, data));
                return plineElt;
            }

            /// <summary>
            /// Есть ли в заданной коллекции гипотеза такими же distance, как у этой гипотезы?
            /// </summary>
            /// <returns>null - нет равных гипотез</returns>
            private static XElement FindSameOffsetData(XElement plineElt,
                                                       Polyline3d.PolylineOffsetData offsetData)
            {
                foreach (XElement offsetEtt in plineElt.Elements(OFFSET_DATA_NODE_NAME))
                {
                    XAttribute distAttr = offsetEtt.Attribute(DISTANCE_ATTR_NAME);

                    if (distAttr != null)
                    {
                        // Matching compares the attribute text with the distance's current-culture
                        // ToString, the same formatting CreateOffsetDataNode writes.
                        if (distAttr.Value.Equals(offsetData.Distance.ToString()))
                            return offsetEtt;
                    }
                }

                return null;
            }

            /// <summary>
            /// Создание ноды данных об смещениях заданной полилинии для записи.
            /// </summary>
            private static XElement CreateOffsetDataNode(Polyline3d.PolylineOffsetData offsetData)
            {
                // The extension type is written as its enum name, which ParseExtType reads back.
                // The plane normal is not stored.
                XElement node = new XElement(OFFSET_DATA_NODE_NAME,
                                new XAttribute(DISTANCE_ATTR_NAME, offsetData.Distance.ToString()),
                                new XAttribute(EXT_TYPE_ATTR_NAME, offsetData.ExtensionType),
                                new XAttribute(EQUAL_POINT_ATTR_NAME, offsetData.Tolerance.EqualPoint),
                                new XAttribute(EQUAL_VECTOR_ATTR_NAME, offsetData.Tolerance.EqualVector));

                // Expected result polylines reuse the Polyline node name and data attribute nested
                // inside OffsetData, which ParseOffsetDataNode reads with the same ParsePolyline.
                foreach (Polyline3d pl in offsetData.Result)
                {
                    node.Add(CreatePolylineNode(pl));
                }

                return node;
            }
            #endregion

            #region parsing

            /// <summary>
            /// Загрузить все ноды с полилиниями внутре
            /// Файл не найден или нет ноды полилиний - пустой список.
            /// </summary>
            public static List<XElement> LoadPolylinesNodes()
            {
                // Any load failure and a missing root both produce an empty list, so callers see
                // zero samples instead of an exception.
                List<XElement> plNodes = new List<XElement>();

                XDocument doc = null;
                try
                {
                    doc = XDocument.Load(GetDocumentSharedPathOrDefault());
                }
                catch (Exception)
                {
                    return plNodes;
                }

                XElement polylinesNode = doc.Element(PLINES_ROOT_NODE_NAME);
                if (polylinesNode == null)
                    return plNodes;

                plNodes.AddRange(polylinesNode.Elements(PLINE_NODE_NAME));

                return plNodes;
            }

            /// <summary>
            /// Возвращает словарь: полилиния -> список образцов её смещения
            /// </summary>
            public static Dictionary<Polyline3d, List<Polyline3d.PolylineOffsetData>> LoadPolylinesSamples()
            {
                // Source nodes without usable data are skipped. Add throws if a parsed polyline
                // equals a key already added, under Polyline3d's own equality.
                Dictionary<Polyline3d, List<Polyline3d.PolylineOffsetData>> resList = new Dictionary<Polyline3d, List<Polyline3d.PolylineOffsetData>>();

                List<XElement> plNodes = LoadPolylinesNodes();
                foreach (XElement plNode in plNodes)
                {
                    Polyline3d pl = ParsePolyline(plNode);
                    if (pl != null)
                        resList.Add(pl, ParseSamples(plNode));
                }

                return resList;
            }

            private static Polyline3d ParsePolyline(XElement node)
            {
                // Returns null for a missing or empty data attribute, which callers treat as a
                // node to skip.
                XAttribute plDatAttr = node.Attribute(PLINE_DATA_ATTR_NAME);
                if (plDatAttr == null || string.IsNullOrEmpty(plDatAttr.Value))
                    return null;

                return Polyline3d.CreateFromString(plDatAttr.Value);
            }

            private static List<Polyline3d.PolylineOffsetData> ParseSamples(XElement plNode)
            {
                var res = new List<Polyline3d.PolylineOffsetData>();
                // <OffsetData>
                foreach (XElement odNode in plNode.Elements(OFFSET_DATA_NODE_NAME))
                {
                    res.Add(ParseOffsetDataNode(odNode));
                }

                return res;
            }

            private static Polyline3d.PolylineOffsetData ParseOffsetDataNode(XElement odNode)
            {
                Polyline3d.PolylineOffsetData data = new Polyline3d.PolylineOffsetData();

                double dist;
                // The parse result is ignored: a missing or unparsable distance leaves 0, so such
                // a case is replayed with a zero offset.
                TryParseDoubleAttr(odNode.Attribute(DISTANCE_ATTR_NAME), out dist);
                data.Distance = dist;

                data.Tolerance = ParseTolerance(odNode);
                data.ExtensionType = ParseExtType(odNode);
                // Every loaded case is replayed with the Z axis as normal, whatever normal it was
                // recorded with.
                data.Normal = new Vector3d(0, 0, 1);

                foreach (XElement plNode in odNode.Elements(PLINE_NODE_NAME))
                {
                    Polyline3d pl = ParsePolyline(plNode);
                    if (pl != null)
                        data.Result.Add(pl);
                }

                return data;
            }

            /// <summary>
            /// Returns false when the attribute is absent or its text does not parse under the
            /// current culture; result is then 0.
            /// </summary>
            private static bool TryParseDoubleAttr(XAttribute attr, out double result)
            {
                result = default(int);
                if (attr == null)
                    return false;
                return double.TryParse(attr.Value, out result);
            }

            private static Tolerance ParseTolerance(XElement node)
            {
                double eqPoint;
                double eqVector;

                // Both tolerances must parse; if either is missing, the whole case falls back to
                // Tolerance.Global.
                if (TryParseDoubleAttr(node.Attribute(EQUAL_POINT_ATTR_NAME), out eqPoint) &&
                    TryParseDoubleAttr(node.Attribute(EQUAL_VECTOR_ATTR_NAME), out eqVector))
                {
                    // The constructor takes the vector tolerance first and the point tolerance
                    // second.
                    return new Tolerance(eqVector, eqPoint);
                }

                return Tolerance.Global;
            }

            /// <summary>
            /// Accepts only defined member names, matched case-sensitively by Enum.IsDefined; null,
            /// unknown names and numeric text give false with the enum's default value.
            /// </summary>
            public static bool TryParse<TEnum>(string value, out TEnum result) where TEnum : struct, IConvertible
            {
                bool _res = value != null && Enum.IsDefined(typeof(TEnum), value);
                result = _res ? (TEnum)Enum.Parse(typeof(TEnum), value) : new TEnum();
                return _res;
            }

            private static GeOffsetCrvExtType ParseExtType(XElement node)
            {
                XAttribute extTypeAttr = node.Attribute(EXT_TYPE_ATTR_NAME);
                GeOffsetCrvExtType extType;
                if (extTypeAttr != null && TryParse<GeOffsetCrvExtType>(extTypeAttr.Value, out extType))
                {
                    return extType;
                }

                // Absent or unrecognised extension types are replayed as smoothed_arc, the same
                // type GetUntrimmedOffset uses.
                return GeOffsetCrvExtType.smoothed_arc;
            }
            #endregion
        }
        #endregion

        public override bool GetTrimOfs_Test_StoreSample(Polyline3d polyline, Polyline3d.PolylineOffsetData offsetData)
        {
            // A case with no result polylines is rejected before the file is touched.
            if (offsetData.Result.Count == 0)
                return false;

            // Any failure while reading, building or saving the XML is reported as false and not
            // propagated.
            try
            {
                SamplesXmlModel.SaveSample(polyline, offsetData);
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Filled by GetTestSamplesNumber and indexed by DoTestSample; it stays null until the
        /// first count call.
        /// </summary>
        private List<TestSample> m_lastLoadedSamples;
        public override int GetTrimOfs_Test_GetTestSamplesNumber()
        {
            // Flattens to one TestSample per OffsetData. For example, two polylines with three and
            // one cases give four entries. Each call reloads the file and replaces the previous
            // list.
            m_lastLoadedSamples =
                SamplesXmlModel.LoadPolylinesSamples()
                    .SelectMany(kvp => kvp.Value.Select(od => new TestSample(kvp.Key, od))).ToList();

            return m_lastLoadedSamples.Count;
        }

        public override hresult GetTrimOfs_Test_DoTestSample(int idxSample)
        {
            // Running a test before any count call is reported as e_NotImplemented.
            if (m_lastLoadedSamples == null)
                return hresult.e_NotImplemented;

            // idxSample must lie in [0, count) from the last GetTestSamplesNumber call; otherwise
            // the list indexer throws.
            if (m_lastLoadedSamples[idxSample].IsTestSuccess())
                return hresult.s_Ok;

            return hresult.e_Fail;
        }
    }
}
