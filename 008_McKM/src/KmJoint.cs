using System.Collections.Generic;
using System.Linq;

using Pelvira;

using McUnits;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Projects;
using Pelvira.Symbols;

namespace McKM;




public class KmJoint
{
    private McPrjNode m_McPrjNode;
    private static bool m_isSyncJointinsNow = false;




    public KmJoint(McPrjNode prjNode)
    {
        // Подключен ли проект, существует ли объект
        if (prjNode != null && KmProject.ProjectFromNode(prjNode) == null)
            prjNode = null;
        if (prjNode != null && prjNode.Name != "joint")
            prjNode = null;

        m_McPrjNode = prjNode;
    }

    public static bool IsSyncJointIns
    {
        get { return m_isSyncJointinsNow; }
    }


    #region  Property

    // Индекс Стыка
    public int Index
    {
        get
        {
            if (m_McPrjNode != null)
                return (int)m_McPrjNode.ObjectProperties.GetValueEx("JointIndex", 0);

            return 0;
        }
        set
        {
            SetIndex(value);
        }
    }

    // Позиция Стыка
    public string DesignationJointIns
    {
        get
        {
            if (m_McPrjNode != null)
                return (string)m_McPrjNode.ObjectProperties.GetValueEx("JointDes", "");

            return "";
        }
        set
        {
            SetDesignationJoint(value);
        }
    }



    #endregion  Property




    /// <summary>
    /// A designation is accepted only if it is a positive integer with no leading zero (e.g. "12")
    /// or a single letter or digit not in the excluded set; anything else is silently ignored, so
    /// callers cannot tell a rejected value from a success.
    /// </summary>
    public void SetDesignationJoint(string strNewDes)
    {
        // 0 не используется
        // недопускается установка обозначения начинающихся с 0-вой
        if (string.IsNullOrEmpty(strNewDes))
            return;
        char chFisrt = strNewDes[0];
        if (chFisrt == '0')
            return;

        // недопускается начинающихся с цифры и не целых чисел
        if (!char.IsDigit(chFisrt) && !char.IsLetter(chFisrt))
            return;
        if (!int.TryParse(strNewDes, out int i))
        {
            if (strNewDes.Length > 1)
                return;
        }
        // исключение из применения букв ЁЗЙОЧЦЧЩЪЫЬIO
        if ("ЁЗЙОЧЦЧЩЪЫЬIO".Contains(strNewDes.ToUpper()))
            return;

        if (m_McPrjNode == null)
            return;

        string strCurDes = DesignationJointIns;
        if (strCurDes == strNewDes)
            return;

        // проверка предыдущей позиции и перенумерация существующих стыков, если она используется
        if (IsDesignationInUsed(strNewDes))
        {
            KmJoint? otherJoint = GetJointByDesignation(strNewDes);
            // Перенумеровываем другой стык проекта
            if (otherJoint != null)
            {
                // The other joint receives this joint's current designation; when this joint had
                // none yet, the other joint is left with an empty designation.
                otherJoint.PrjNode. ObjectProperties["JointDes"] = strCurDes;
                otherJoint.PrjNode. ObjectProperties["viewName"] = Resources.Strings.JointClsLocalName + " " + strCurDes;
                otherJoint.UpdateAllJointIns();
            }
        }
        // освоболить предшествующую позицию
        else
        {
            RemoveDesignation2UsedSet(strCurDes);
            AddDesignation2UsedSet(strNewDes);
        }

        // установка нового обозначения стыка
        m_McPrjNode.ObjectProperties["JointDes"] = strNewDes;
        m_McPrjNode.ObjectProperties["viewName"] =  Resources.Strings.JointClsLocalName + " " + strNewDes;
    }





    private bool IsDesignationInUsed(string strNewDes)
    {
        if (strNewDes == null)
            return false;
        if (strNewDes == "")
            return false;
        // Получаем объект JointsDataNode из корневого элемента
        McPrjNode? jointsDataNode = GetRootJointsDataNode();
        if (jointsDataNode == null)
            return false;
        // Получение используемых индексов стыков проекта
        List<string> lstPosNumbers = (List<string>)jointsDataNode.ObjectProperties.GetValueEx("strUsedDes", new List<string>());
        // проверка на присутствие входного значения
        if (lstPosNumbers.Contains(strNewDes))
        {
            return true;
        }

        return false;
    }

    // Добавление обозначение в множество используемых и поиск ближайшего доступного используемого обозначения
    public bool AddDesignation2UsedSet(string strNewDes)
    {
        if (strNewDes == null)
            return false;
        if (strNewDes == "")
            return false;
        // Получаем объект JointsDataNode из корневого элемента
        McPrjNode? jointsDataNode = GetRootJointsDataNode();
        if (jointsDataNode == null)
            return false;
        // Получение используемых индексов стыков проекта
        List<string> lstPosNumbers = (List<string>)jointsDataNode.ObjectProperties.GetValueEx("strUsedDes", new List<string>());
        // проверка на присутствие входного значения
        if (lstPosNumbers.Contains(strNewDes))
        {
            return true;
        }
        // механизм добавления нового обозначения
        lstPosNumbers.Add(strNewDes);
        // The list is written back after changing, so the stored property holds the new contents
        // whether or not GetValueEx returned a shared instance.
        jointsDataNode.ObjectProperties["strUsedDes"] = lstPosNumbers;
        // установка ближайшего свободного обозначения
        string strNextFree = KmUtil.FindFreeSymbol(lstPosNumbers, false);
        jointsDataNode.ObjectProperties["strNextDes"] = strNextFree;

        return true;
    }

    // Удаление обозначения из множества используемых обозначений
    private bool RemoveDesignation2UsedSet(string strDesForDel)
    {
        return RemoveDesignation2UsedSet(strDesForDel, false);
    }
    /// <summary>
    /// Returns false when the designation is empty or absent, so removing an unused designation
    /// leaves the stored data untouched.
    /// </summary>
    private bool RemoveDesignation2UsedSet(string strDesForDel, bool bUpdateNextDes)
    {
        if (strDesForDel == null)
            return false;
        if (strDesForDel == "")
            return false;
        // Получаем объект JointsDataNode из корневого элемента
        McPrjNode? jointsDataNode = GetRootJointsDataNode();
        if (jointsDataNode == null)
            return false;
        // Получение используемых обозначений стыков проекта
        List<string> lstDes = (List<string>)jointsDataNode.ObjectProperties.GetValueEx("strUsedDes", new List<string>());
        // проверка на присутствие входного значения
        if (!lstDes.Remove(strDesForDel))
        {
            return false;
        }

        jointsDataNode.ObjectProperties["strUsedDes"] = lstDes;
        
        // Если указано, обновляем следующее свободное обозначение в стыках проекта
        if (bUpdateNextDes)
        {
            string strNextFree = KmUtil.FindFreeSymbol(lstDes, false);
            jointsDataNode.ObjectProperties["strNextDes"] = strNextFree;
        }

        return true;
    }





    // Установка индекса стыка 
    public void SetIndex(int iNewIdx)
    {
        if (m_McPrjNode == null)
            return;

        int iOldIdx = Index;
        if (iNewIdx == iOldIdx)
            return;

        // The second condition is always true here because equal indices already returned above.
        if (IsIndexInUsedSet(iNewIdx) && iOldIdx != iNewIdx)
            return;

        // добавить старый индекс в набор свободных
        AddIndex2FreeSet(iOldIdx);
        RemoveIndexFromUsedSet(iOldIdx);
        AddIndex2UsedSet(iNewIdx);
        RemoveIndexFromFreeSet(iNewIdx);
        // вставить значение индекса стыка в его объект
        m_McPrjNode.ObjectProperties["JointIndex"] = iNewIdx;
        // The view name shows the index, while SetDesignationJoint writes the designation into the
        // same property, so whichever was set last wins.
        m_McPrjNode.ObjectProperties["viewName"] = Resources.Strings.JointClsLocalName + " " + iNewIdx.ToString();
    }


    /// <summary>
    /// Алгоритм перемещает указанный индекс стыка из набора свободных индексов.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private bool RemoveIndexFromFreeSet(int index)
    {
        return RemoveIndexFromSet(index, "FreeIndices");
    }
    private bool RemoveIndexFromUsedSet(int index)
    {
        return RemoveIndexFromSet(index, "UsedIndices");
    }

    /// <summary>
    /// Базовый алгоритм перемещает указанный индекс стыка из входного  
    /// набора индексов, заданных ключем сохранения.
    /// </summary>
    /// <param name="index">Индекс стыка.</param>
    /// <param name="sSetKey">Ключ сохранения в объект метакомпании.</param>
    /// <returns></returns>
    private bool RemoveIndexFromSet(int index, string sSetKey)
    {
        if (index < 1)
            return false;
        // Получаем объект JointsDataNode из корневого элемента
        McPrjNode? jointsDataNode = GetRootJointsDataNode();
        if (jointsDataNode == null)
            return false;
        // Получение используемых и свободных индексов стыков проекта
        List<int> lstFreeIdx = (List<int>)jointsDataNode.ObjectProperties.GetValueEx(sSetKey, new List<int>());
        // проверка на присутствие входного значения
        if (!lstFreeIdx.Remove(index))
        {
            return false;
        }
        // При возможности упорядочиваем
        if (lstFreeIdx.Count > 1)
            lstFreeIdx.Sort();
        // Обновление объекта метакомпании стыка
        jointsDataNode.ObjectProperties[sSetKey] = lstFreeIdx;

        return true;
    }


    /// <summary>
    /// Алгоритм добавляет указанный индекс стыка в набор свободных индексов.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private bool AddIndex2FreeSet(int index)
    {
        return AddIndex2Set(index, "FreeIndices");
    }
    private bool AddIndex2UsedSet(int index)
    {
        return AddIndex2Set(index, "UsedIndices");
    }




    private bool IsIndexInFreeSet(int index)
    {
        return IsIndexInSet(index, "FreeIndices");
    }

    private bool IsIndexInUsedSet(int index)
    {
        return IsIndexInSet(index, "UsedIndices");
    }





    /// <summary>
    /// Базовый алгоритм добавляет указанный индекс стыка в входной набор индексов, 
    /// заданных ключем сохранения.
    /// </summary>
    /// <param name="index">Индекс стыка.</param>
    /// <param name="sSetKey">Ключ сохранения в объект метакомпании.</param>
    /// <returns></returns>
    private bool AddIndex2Set(int index, string sSetKey)
    {
        if (index < 1)
            return false;
        // Получаем объект JointsDataNode из корневого элемента
        McPrjNode? jointsDataNode = GetRootJointsDataNode();
        if (jointsDataNode == null)
            return false;
        // Получение используемых и свободных индексов стыков проекта
        List<int> lstIdx = (List<int>)jointsDataNode.ObjectProperties.GetValueEx(sSetKey, new List<int>());
        // проверка на присутствие входного значения
        if (lstIdx.Contains(index))
        {
            return false;
        }
        // При возможности упорядочиваем
        lstIdx.Add(index);
        if (lstIdx.Count > 1)
            lstIdx.Sort();
        // Обновление объекта метакомпании стыка
        jointsDataNode.ObjectProperties[sSetKey] = lstIdx;

        // Считывав минимальное свободное значения
        int iNextIdx = (int)jointsDataNode.ObjectProperties.GetValueEx("NextIndex", 0);
        // проверяем, что все в порядке, следующее значение пустое или занятое
        if (sSetKey == "UsedIndices" && (iNextIdx < 1 || lstIdx.Contains(iNextIdx)))
        {
            iNextIdx = KmUtil.FindMinFreePosNumber(lstIdx);
            jointsDataNode.ObjectProperties["NextIndex"] = iNextIdx;
        }

        return true;
    }

    /// <summary>
    /// Базовый алгоритм проверки наличия заданного индекса в наборе индексов, 
    /// заданных ключем сохранения.
    /// </summary>
    /// <param name="index">Индекс стыка.</param>
    /// <param name="sSetKey">Ключ сохранения в объект метакомпании.</param>
    /// <returns></returns>
    private bool IsIndexInSet(int index, string sSetKey)
    {
        if (index < 1)
            return false;
        // Получаем объект JointsDataNode из корневого элемента
        McPrjNode? jointsDataNode = GetRootJointsDataNode();
        if (jointsDataNode == null)
            return false;
        // Получение используемых и свободных индексов стыков проекта
        List<int> lstIdx = (List<int>)jointsDataNode.ObjectProperties.GetValueEx(sSetKey, new List<int>());
        // проверка на присутствие входного значения
        if (lstIdx.Contains(index))
        {
            return true;
        }

        return false;
    }








    /// <summary>
    /// Проектный узел свойства группы
    /// </summary>
    public McPrjNode PrjNode
    {
        get { return m_McPrjNode; }
    }

    /// <summary>
    /// Кол-во экземпляров стыка в одном меркировочном стыке
    /// </summary>
    public int CountJointsIns
    {
        get { return GetJointInsIds().Count; }
    }

    /// <summary>
    /// Кол-во меркировочных стыков
    /// </summary>
    public  int CountMarkerJointsIns
    {
        // Only the first drawn instance is read; the marker count is taken as shared by all
        // instances of the joint.
        get 
        {
            // одна плоскость - одна разметка - один счетчик на разметку
            HashSet<KmJointInstance> jointInst = GetJointInst(true);
            if (jointInst.Count > 0)
            {
                // берем первую в наборе, непоавильно, но быстро, иначе весь набор перебирать
                foreach (KmJointInstance jointIns in jointInst)
                {
                    return jointIns.CountJointsMarkers;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// Масса всех объектов стыка
    /// </summary>
    public double AllJointMass
    {
        get
        {
            if (m_McPrjNode == null)
                return 0;
            // кэширование массы одного объекта стыка
            double dOneMass = (double)m_McPrjNode.ObjectProperties.GetValueEx("OneJointMass", -1.0);
            // -1 marks an empty cache; a negative value triggers a recalculation, which also
            // stores the result.
            if (dOneMass < 0)
            {
                dOneMass = CalcMassJointIns();
            }
            return dOneMass * CountMarkerJointsIns;
        }
    }

    /// <summary>
    /// Масса объектов одного стыка
    /// </summary>
    public  double OneJointMass
    {
        get
        {
            if (m_McPrjNode == null)
                return 0;
            // кэширование массы одного объекта стыка
            double dOneMass = (double)m_McPrjNode.ObjectProperties.GetValueEx("OneJointMass", -1.0);
            if (dOneMass < 0)
            {
                dOneMass = CalcMassJointIns();
            }
            return dOneMass;
        }
    }

    /// <summary>
    /// Масса всех объектов  стыка расчет при вызове
    /// </summary>
    /// <returns></returns>
    public  double CalcMassJointIns()
    {
        double dSumMass = 0;
        if (m_McPrjNode == null)
            return dSumMass;
        HashSet<KmJointInstance> jointInst = GetJointInst();
        foreach (KmJointInstance jointIns in jointInst)
        {
            dSumMass += jointIns.MassAllObjs();
        }
        // кэширование массы одного объекта стыка
        m_McPrjNode.ObjectProperties["OneJointMass"] = dSumMass;

        return dSumMass;
    }

    /// <summary>
    /// Обнуление закэшированных данных по массе стыка
    /// </summary>
    public  void ClearMass()
    {
        if (m_McPrjNode == null)
            return;

        // Resets to the -1 marker so the next mass read recalculates.
        m_McPrjNode.ObjectProperties["OneJointMass"] = -1.0;
    }


    // Обновление носителя позиции на всех стыках
    private void UpdateJointInsMarker(KmJointInstance jointIns)
    {
        foreach (McObjectId idMarker in jointIns.JointInsMarks)
        {
            KmJointMark jointMark = idMarker.GetObjectOfType<KmJointMark>();
            if (jointMark != null)
            {
                jointMark.TryModify();
            }
        }
    }

    // Обновление носителя позиции на всех обозначениях под разметкой
    private void UpdateJointInsLeader(KmJointInstance jointIns)
    {
        // Leader texts are rewritten only when they differ, avoiding needless modification of
        // unchanged labels.
        foreach (McObjectId idSpds in jointIns.SpdsNodeIds)
        {
            if (idSpds.GetObject() is McSpdsNode soand)
                if (soand != null)
                {
                    string strSpds = soand.Text;
                    if (DesignationJointIns != strSpds)
                    {
                        soand.Text = DesignationJointIns;
                    }
                }
        }
    }

    /// <summary>
    /// Обновление всех стыков в геометрии
    /// </summary>
    public void UpdateAllJointIns()
    {
        if (m_isSyncJointinsNow)
            return;
        m_isSyncJointinsNow = true;

        bool bFirst = true;
        HashSet<KmJointInstance> jointInst = GetJointInst();
        foreach (KmJointInstance jointIns in jointInst)
        {
            // установка флага на обновление имени
            if ((jointIns.DbEntity.ChangesMask &
               256u) == 0)
                jointIns.DbEntity.AddChangesFlags(256u);
            // Если не меняется геометрия или весь объект, обновляем визуально и в БД редактором
            if (!jointIns.DbEntity.IsModified)
                jointIns.TryModify();
            
            if ( jointIns.KmV != null )
                jointIns.KmV.Name = 
                    Resources.Strings.JointClsLocalName + " " + DesignationJointIns;

            // Обновление носителя позиции на всех обозначениях под разметкой
            UpdateJointInsLeader(jointIns);
            
            // Обновление носителя позиции на всех стыках
            if (bFirst)
            {
                UpdateJointInsMarker(jointIns);
                bFirst = false;
            }
        }

        // Not reset in a finally block, so an exception above would leave the flag set and block
        // later syncs.
        m_isSyncJointinsNow = false;
    }

    /// <summary>
    /// Добавление разметки в каждый экземпляр стыка
    /// </summary>
    /// <param name="idMark"></param>
    public  void AddJointInsMark(McObjectId idMark)
    {
        if (m_isSyncJointinsNow || idMark.IsNull)
            return;

        m_isSyncJointinsNow = true;

        try
        {
            HashSet<KmJointInstance> jointInst = GetJointInst();
            foreach (KmJointInstance jointIns in jointInst)
            {
                if (jointIns.AddJointMarker(idMark))
                {
                    KmJointMark jointMark = idMark.GetObjectOfType<KmJointMark>();
                    if (jointMark != null)
                    {
                        jointMark.DbEntity.AddReactor(jointIns.ID, true);
                        jointIns.DbEntity.AddReactor(idMark, true);
                    }
                }
            }
        }
        catch
        {

        }
        m_isSyncJointinsNow = false;
    }


    /// <summary>
    /// Поиск стыка по его обозначению
    /// </summary>
    /// <returns></returns>
    public KmJoint? GetJointByDesignation(string strJointDes)
    {
        // Получаем объект JointsDataNode из корневого элемента
        McPrjNode? jointsDataNode = GetRootJointsDataNode();
        if (jointsDataNode == null)
            return null;
        McPrjNode? jointsRoot = jointsDataNode.Parent;
        // The search starts two levels above the joints data node, covering every "joint" node
        // below that root, including this joint itself.
        if (jointsRoot == null || jointsRoot.Parent == null)
            return null;
        var rootNode = jointsRoot.Parent;
        string filterString = "[node-type = \"joint\"]";
        foreach (McPrjNode node in rootNode.SelectNodes(filterString, true))
        {
            var stepObj = new KmJoint(node);
            if (stepObj != null && stepObj.DesignationJointIns == strJointDes)
            {
                return stepObj;
            }
        }
        return null;
    }


    /// <summary>
    /// Получение всех McObjectId присутствующих в объекте стыка JointInstance,
    /// включая JointMarks, Spds
    /// </summary>
    /// <returns></returns>
    public HashSet<McObjectId> GetJointInsIds()
    {
        HashSet<McObjectId> idJoints = new HashSet<McObjectId>();
        if (m_McPrjNode == null)
            return idJoints;
        List<McPrjNode> lstView = m_McPrjNode.GetChildNodes("jointView");
        foreach (McPrjNode view in lstView)
        {
            List<McInsertionNode>? jointViewInst = view.GetInsertions(false);
            if (jointViewInst != null && jointViewInst.Count >= 1)
            {
                McObjectId[] idArr = jointViewInst[0].GetObjectIDs().ToArray();
                foreach (McObjectId id in idArr)
                {
                    idJoints.Add(id);
                }
            }
        }

        return idJoints;
    }

    private HashSet<KmJointInstance> GetJointInst()
    {
        return GetJointInst(false);
    }

    /// <summary>
    /// With true, stops after the first instance found, which CountMarkerJointsIns relies on for
    /// speed.
    /// </summary>
    private  HashSet<KmJointInstance> GetJointInst(bool bFirstJointIns)
    {
        HashSet<KmJointInstance> jointInst = new HashSet<KmJointInstance>();
        if (m_McPrjNode == null)
            return jointInst;
        HashSet<McObjectId> idJoints = GetJointInsIds();
        foreach (McObjectId id in idJoints)
        {
            KmJointInstance j = id.GetObjectOfType<KmJointInstance>();
            if (j is KmJointInstance)
            {
                jointInst.Add(j);
                if (bFirstJointIns)
                    break;
            }
        }

        return jointInst;
    }


    /// <summary>
    /// Поиск узла JointsDataNode в корневом объекте
    /// </summary>
    /// <returns></returns>
    private McPrjNode? GetRootJointsDataNode()
    {
        if (m_McPrjNode == null)
            return null;
        McPrjNode? jointsRoot = m_McPrjNode.Parent;
        if (jointsRoot == null)
            return null;

        McPrjNode? rootNode = KmUtil.GetTopMostPrjNode(jointsRoot);
        if (rootNode == null)
            return null;

        // The data node is resolved through the current project, not the project this node was
        // checked against in the constructor.
        KmProject km = KmProject.GetCurrent();

        return km.GetRootJointsDataNode(rootNode);
    }

    /// <summary>
    /// Размещение клонов стыка в чертеж
    /// </summary>
    /// <returns></returns>
    public hresult PlaceAllJointInstClones()
    {
        // выделяем все вхождения стыка
        HashSet<KmJointInstance> allObjs = GetJointInst();
        List<BoundBlock> lbb = new List<BoundBlock>();
        foreach (KmJointInstance Ins in allObjs)
        {
            lbb.Add(Ins.DbEntity.BoundingBox);
        }
        Point3d ptBase = BoundBlock.Merge(lbb.ToArray(), true).BasePoint;
        Point3d ptPlacement = ptBase;

        var jig = new InputJig();
        jig.ExcludeObjects(allObjs.Select(j => j.ID).ToList());
        jig.MouseMove = (s, a) =>
        {
            Matrix3d transform = Matrix3d.Displacement(a.Point - ptPlacement);
            ptPlacement = ptPlacement.TransformBy(transform);
            foreach (KmJointInstance Ins in allObjs)
            {
                Ins.DbEntity.Transform(transform);
                Ins.DbEntity.Update();
                foreach (McObjectId id in Ins.AppendedInstancesIds)
                {
                    var instance = id.GetObjectOfType<McDbEntity>();
                    if (instance != null)
                        instance.Update();
                }
                foreach (McObjectId id in Ins.ClonedObjectsIds)
                {
                    var instance = id.GetObjectOfType<McDbEntity>();
                    if (instance != null)
                        instance.Update();
                }
                // Reading the geometry cache after the updates refreshes it for display.
                var cache = Ins.GeometryCache;
            }
        };

        string strCommandPrompt = Resources.Strings.PlaceJointInDraw;
        if (allObjs.Count > 1)
            strCommandPrompt = Resources.Strings.PlaceJointsInDraw;
        // Only cancel gives e_Fail; the instances stay wherever the last mouse move put them.
        if (jig.GetPoint(strCommandPrompt).Result == InputResult.ResultCode.Cancel)
            return hresult.e_Fail;

        return hresult.s_Ok;
    }

    /// <summary>
    /// Удаление стыка
    /// </summary>
    /// <returns></returns>
    public bool Delete()
    {

        try
        {
            if (m_McPrjNode == null)
                return false;

            // Очищение множества обозначений стыков
            string strOldDes = DesignationJointIns;
            // The designation is released and the next free designation recomputed before the node
            // is erased, because afterwards the root data node can no longer be reached.
            RemoveDesignation2UsedSet(strOldDes, true);
            int iOldIdx = Index;
            RemoveIndexFromUsedSet(iOldIdx);
            AddIndex2FreeSet(iOldIdx);

            // Удаление узла стыка
            this.PrjNode.Erase(false);

            // Обнуление объекта
            m_McPrjNode = null;

            return true;
        }
        catch { }

        return false;
    }
}
