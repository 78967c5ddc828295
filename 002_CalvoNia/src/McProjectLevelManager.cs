/*
 * Stores engineering-network objects (connectors, traces and equipment) as items in a project tree
 * and reads them back. Init finds or creates five named list nodes under the manager's network
 * node and keeps their ids. IsReady checks that each id still resolves, and if any one does not,
 * it clears all five so the next Init looks them up again. AddObject creates an item under the
 * matching list, writes its properties through the Write*Properties methods according to the
 * object's ChangedData and ChangedGeometry flags, and binds the item to the drawing entity through
 * an insertion. The Get*, Read* and registry methods query those items back into dictionaries,
 * link lists, scheme lists and named key/value records.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using Pelvira;
using Pelvira.Geometry;

using Pelvira.AplicationServices;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira.Projects;

namespace CalvoNia
{
    // Класс управляет проектными данными
  public class McProjectLevelManager : McVirtualLevelManager
  {
    /// <summary>
    /// Ids of the five list nodes under the network node. All start Null and are filled by Init.
    /// IsReady resets all of them together as soon as any one fails to resolve in the project.
    /// </summary>
    private McObjectId m_idNodeConList = McObjectId.Null;
    private McObjectId m_idNodeTraceList = McObjectId.Null;
    private McObjectId m_idNodeEquipmentList = McObjectId.Null;
    private McObjectId m_idNodeLinkList = McObjectId.Null;
    private McObjectId m_idNodeRegistryList = McObjectId.Null;

    /// <summary>
    /// Per-kind caches keyed by network id. LoadObjectsNetInfo fills them lazily and
    /// UnloadObjectsNetInfo drops them. A null map means it is not loaded or its query failed.
    /// </summary>
    private Dictionary<UInt32, McNetCustomInfo> m_mapConNetInfo;
    private Dictionary<UInt32, McNetCustomInfo> m_mapEquipNetInfo;
    private Dictionary<UInt32, McNetCustomInfo> m_mapTraceNetInfo;

    // Узел в проектном дереве, содержащий список узлов соединителей
    public McPrjNode NodeConList
    {
      // The stored id is resolved against the current project on every call. The result is null
      // when there is no project and also when the id is Null or stale, but only the second case
      // is logged.
      get
      {
        McProject project = m_TopMgr.Project;
        if (null == project) return null;

        McPrjNode node = project.GetNode(m_idNodeConList.ToGuid()) as McPrjNode;
        if (null == node)
          Main.ErrorDebugMessage("ConnectorListNode is Null");
        return node;
      }
    }

    // Узел в проектном дереве, содержащий список узлов трасс
    public McPrjNode NodeTraceList
    {
      // Same lookup as NodeConList, for the trace list. An id that does not resolve, including a
      // Null id before Init, is logged.
      get
      {
        McProject project = m_TopMgr.Project;
        if (null == project) return null;

        McPrjNode node = project.GetNode(m_idNodeTraceList.ToGuid()) as McPrjNode;
        if (null == node)
          Main.ErrorDebugMessage("TraceListNode is Null");
        return node;
      }
    }

    // Узел в проектном дереве, содержащий список узлов оборудования
    public McPrjNode NodeEquipmentList
    {
      // Same lookup as NodeConList, for the equipment list. A missing node is logged even when the
      // id was never set.
      get
      {
        McProject project = m_TopMgr.Project;
        if (null == project) return null;

        McPrjNode node = project.GetNode(m_idNodeEquipmentList.ToGuid()) as McPrjNode;
        if (null == node)
          Main.ErrorDebugMessage("EquipmentListNode is Null");
        return node;
      }
    }

    // Узел в проектном дереве, содержащий список связей для коннекторов
    public McPrjNode NodeLinkList
    {
      // Unlike the first three getters, this one logs a missing node only when an id has been
      // stored, so calls made before Init stay silent.
      get
      {
        McProject project = m_TopMgr.Project;
        if (null == project) return null;

        McPrjNode node = project.GetNode(m_idNodeLinkList.ToGuid()) as McPrjNode;
        if (null == node && m_idNodeLinkList != McObjectId.Null)
          Main.ErrorDebugMessage("LinkListNode is Null");
        return node;
      }
    }

    // Узел в проектном дереве, хранящий параметры инженерных сетей
    public McPrjNode NodeRegistryList
    {
      // Same rule as NodeLinkList: no log while the id is still Null, a log once a stored id no
      // longer resolves.
      get
      {
        McProject project = m_TopMgr.Project;
        if (null == project) return null;

        McPrjNode node = project.GetNode(m_idNodeRegistryList.ToGuid()) as McPrjNode;
        if (null == node && m_idNodeRegistryList != McObjectId.Null)
          Main.ErrorDebugMessage("RegistryListNode is Null");
        return node;
      }
    }

    /// <summary>
    /// No project nodes are touched here. All five list ids stay Null until Init runs, so IsReady
    /// returns false until then.
    /// </summary>
    public McProjectLevelManager(McTopManager TopMgr)
      : base(TopMgr)
    {
    }

    /// <summary>
    /// Ready means the base is ready, all five ids are set, and every id is still found in the
    /// current project.
    /// </summary>
    public override bool IsReady()
    {
      if (!base.IsReady()) return false;
      // A Null id means Init has not filled that list yet, so the method fails before querying the
      // project.
      if (m_idNodeConList.IsNull) return false;
      if (m_idNodeTraceList.IsNull) return false;
      if (m_idNodeEquipmentList.IsNull) return false;
      if (m_idNodeLinkList.IsNull) return false;
      if (m_idNodeRegistryList.IsNull) return false;

      // An id can outlive its node in the project. When any node is missing, every id is cleared,
      // not only the missing one, so the next Init re-resolves the whole set by name under the
      // network node.
      if (null == m_TopMgr.Project.GetNode(m_idNodeConList.ToGuid()) 
          || null == m_TopMgr.Project.GetNode(m_idNodeTraceList.ToGuid()) 
          || null == m_TopMgr.Project.GetNode(m_idNodeEquipmentList.ToGuid())
          || null == m_TopMgr.Project.GetNode(m_idNodeLinkList.ToGuid())
          || null == m_TopMgr.Project.GetNode(m_idNodeRegistryList.ToGuid())
        )
      {
        // Соединители не вернулись ? Всё придётся делать заново
        m_idNodeConList = McObjectId.Null;
        m_idNodeTraceList = McObjectId.Null;
        m_idNodeEquipmentList = McObjectId.Null;
        m_idNodeLinkList = McObjectId.Null;
        m_idNodeRegistryList = McObjectId.Null;
        return false;
      }
      return true;
    }

    // Проверка и установка свойств проекта для инженерной сети
    public override bool Init()
    {
      // Base initialisation has to succeed first. Without both a root node and a network node
      // there is nowhere to hang the lists, and Init reports failure.
      if(!base.Init())
        return false;

      McPrjNode nodeRoot = m_TopMgr.NodeRoot;
      McPrjNode nodeNet = m_TopMgr.NetNode;
      if (null == nodeRoot || null == nodeNet)
        return false;

      // The adapter class id is set on the root node on every Init call, including calls where all
      // lists already exist.
      nodeRoot.SetAdapterCLSID(McNetObjectAdapter.TypeID);

      // Each list is found by name under the network node and created if it is absent. Only Null
      // ids are refreshed, so repeated Init calls keep ids already stored. If a node cannot be
      // obtained its id stays Null, and IsReady keeps returning false.
      if (m_idNodeConList.IsNull)
      {
        McPrjNode node = m_TopMgr.NetNode.GetOrCreateChild("ConnectorList");
        if (null != node)
          m_idNodeConList = node.ID;
      }

      if (m_idNodeTraceList.IsNull)
      {
        McPrjNode node = m_TopMgr.NetNode.GetOrCreateChild("TraceList");
        if (null != node)
          m_idNodeTraceList = node.ID;
      }

      if (m_idNodeEquipmentList.IsNull)
      {
        McPrjNode node = m_TopMgr.NetNode.GetOrCreateChild("EquipmentList");
        if (null != node)
          m_idNodeEquipmentList = node.ID;
      }

      if (m_idNodeLinkList.IsNull)
      {
        // This list node is named ConLinkList. Both the ConLink records of WriteConnectorsLinks
        // and the LinksObject items of AddSchematicLinksObject are kept under it.
        McPrjNode node = m_TopMgr.NetNode.GetOrCreateChild("ConLinkList");
        if (null != node)
          m_idNodeLinkList = node.ID;
      }

      if (m_idNodeRegistryList.IsNull)
      {
        McPrjNode node = m_TopMgr.NetNode.GetOrCreateChild("RegistryList");
        if (null != node)
          m_idNodeRegistryList = node.ID;
      }


      // Returns true even when some list could not be created. Completeness is reported by
      // IsReady, not by this result.
      return true;
    }

    // Добавить созданные объекты в проект
    // Проверяется факт существования проекта, при положительном результате создаётся элемент проекта, в который
    // запихиваются значения dynamic-свойств, а также создаётся вставка, хранящая ID того объекта, для которого
    // и создавалась.
    public bool AddObject(McObjectId idObject)
    {
      // Only McDynPropObject2 objects are accepted. An object of another subclass leaves nodeObj
      // null and ends at the null check below with false.
      if (!TryReady()) return false;

      McDynPropObject2 objNet = idObject.GetObject() as McDynPropObject2;
      if (null == objNet)
        return false;

      McPrjNode nodeObj = null;
      // The object's type picks both the parent list and the item type: a connector gets a
      // Connector item under NodeConList, and traces and equipment follow the same pattern. Which
      // values are written depends on the object's change flags, checked inside each Write method.
      if (objNet is McConnectorObj2)
      {
        McPrjNode nodeParent = NodeConList;
        if (null == nodeParent)
          return false;
        nodeObj = nodeParent.Create("Connector");
        if (!WriteConnectorProperties(objNet as McConnectorObj2, nodeObj))
          return false;
      }
      else if (objNet is McTraceObj2)
      {
        McPrjNode nodeParent = NodeTraceList;
        if (null == nodeParent)
          return false;
        nodeObj = nodeParent.Create("Trace");
        if (!WriteTraceProperties(objNet as McTraceObj2, nodeObj))
          return false;
      }
      else if (objNet is McEquipmentObj2)
      {
        McPrjNode nodeParent = NodeEquipmentList;
        if (null == nodeParent)
          return false;
        nodeObj = nodeParent.Create("Equipment");
        if (!WriteEquipmentProperties(objNet as McEquipmentObj2, nodeObj))
          return false;
      }
      if (null == nodeObj) return false;

      // Запись связей
      McObjectId idParentDbEnt = objNet.DbEntity.ParentId;
      // If the entity's parent is itself a network object, its network id is stored as
      // ParentNetId. GetNetObjectsCustomInfo reads this back to rebuild the hierarchy, and a
      // parent of another type is ignored.
      if (!idParentDbEnt.IsNull)
      {
        McDynPropObject2 objNetParent = idParentDbEnt.GetObject() as McDynPropObject2;
        if (null != objNetParent)
        {
          nodeObj.CustomProperties["ParentNetId"] = objNetParent.ObjNetId;
        }
      }
      // Создание вставки и запись ссылки на объект
      McInsertionNode nodeInserion = nodeObj.CreateInsertion();
      if (null == nodeInserion) return false;
      // The insertion binds the project item to the drawing entity. Readers later follow item,
      // then first insertion, then first object, to get the entity's database id back.
      nodeInserion.SetObject(objNet.DbEntity);

      // Выпилить флаг о необходимости добавлять объект в проект
      if ((objNet.ObjNetState & NetStates.ObjectAdded) != 0)
        objNet.ObjNetState &= ~NetStates.ObjectAdded;
      // Reached only when every step succeeded, so ObjectAdded is cleared only on this path. Each
      // earlier false return leaves the flag set on the object.
      return true;
    }

    // Записать свойства и геометрию соединителя в проект
    public bool WriteConnectorProperties(McConnectorObj2 obj, McPrjNode nodeObj)
    {
      // Each block below is gated by one flag in ObjNetState. A connector with neither ChangedData
      // nor ChangedGeometry set writes nothing and still returns true.
      if (null == obj || null == nodeObj)
        return false;

      // Запись свойств
      if ((obj.ObjNetState & NetStates.ChangedData) != 0)
      {
        // These fixed keys are unboxed by the readers with exact casts: ObjNetId and CustomId as
        // UInt32, CustomName as String, TemplateUId as Int64. The stored values must carry those
        // types for the reads to succeed.
        nodeObj.CustomProperties["ObjNetId"] = obj.ObjNetId;
        nodeObj.CustomProperties["CustomId"] = obj.CustomId;
        nodeObj.CustomProperties["CustomName"] = obj.CustomName;
        nodeObj.CustomProperties["TemplateUId"] = obj.TemplateUId;
        nodeObj.CustomProperties["TemplateTraceUid"] = obj.TraceTemplateUId;
      }

      // Запись геометрических данных
      if ((obj.ObjNetState & NetStates.ChangedGeometry) != 0)
      {
        // GetSchemeConnectors reads ucsOrigin back as the connector's Point3d position.
        // GetNetObjectsCustomInfo reads ucsX as the direction and HasDirection as the bool flag.
        nodeObj.CustomProperties["ucsOrigin"] = obj.ucsOrigin;
        nodeObj.CustomProperties["ucsX"] = obj.ucsX;
        nodeObj.CustomProperties["ucsY"] = obj.ucsY;
        nodeObj.CustomProperties["HasDirection"] = obj.HasDirection;
      }

      // Запись пользовательских dynamic-свойств
      if ((obj.ObjNetState & NetStates.ChangedData) != 0)
      {
        // Dynamic properties go into the same property bag under their own names, after the fixed
        // keys. A dynamic property sharing a fixed key's name replaces that value. Entries with an
        // empty name or a null value are skipped.
        ICollection<McDynamicProperty> arrProps = obj.GetProperties();
        if (arrProps != null)
        {
          // Настройки выборки
          String sName;
          object oValue;
          foreach (McDynamicProperty prop in arrProps)
          {
            sName = prop.Name;
            oValue = prop.GetValue();
            if (0 < sName.Length && null != oValue)
            {
              nodeObj.CustomProperties[sName] = oValue;
            }
          }
        }
      }

      // Flags are cleared only after all writes are done. Each cleared flag raises its own event
      // on the top manager, so an object with both data and geometry changed raises two events,
      // data first.
      if ((obj.ObjNetState & NetStates.ChangedData) != 0)
      {
        obj.ObjNetState &= ~NetStates.ChangedData;
        m_TopMgr.OnEvent(NetEvents.ObjectNetDataChanged);      // Сгенерить событие об изменении данных (сбросить флаг необходимости записи в проект в false...)
      }
      if ((obj.ObjNetState & NetStates.ChangedGeometry) != 0)
      {
        obj.ObjNetState &= ~NetStates.ChangedGeometry;
        m_TopMgr.OnEvent(NetEvents.ObjectNetGeomChanged);       // Сгенерить событие об изменении геометрии (сбросить флаг необходимости записи в проект в false...)
      }
      return true;
    }

    // Записать свойства и геометрию трассы
    public bool WriteTraceProperties(McTraceObj2 obj, McPrjNode nodeObj)
    {
      // The Geometry child is found or created on every call, even when no flag is set, because
      // the segment writing below stores everything under it.
      if (null == obj || null == nodeObj)
        return false;

      // Создание подчинённого узла под геометрию трассы
      String sQueryGeom = this.GetQuery(QueryNetObjects.Geometry);
      McPrjNode nodeGeom = nodeObj.SelectSingleNode(sQueryGeom, false);
      if (null == nodeGeom)
        nodeGeom = nodeObj.Create("Geometry");
      if (null == nodeGeom)
        return false;

      // Запись свойств и настроек вставки
      if ((obj.ObjNetState & NetStates.ChangedData) != 0)
      {
        nodeObj.CustomProperties["ObjNetId"] = obj.ObjNetId;
        nodeObj.CustomProperties["CustomId"] = obj.CustomId;
        nodeObj.CustomProperties["CustomName"] = obj.CustomName;
        nodeObj.CustomProperties["TemplateUId"] = obj.TemplateUId;
        // Start and end links are optional. When present, the referenced object's network id is
        // stored as StartNetId or EndNetId. GetSchemeSegments attaches these ids to the first and
        // last segments.
        if (null != obj.ParamStart)
        {
          McDynPropObject2 objStartEx = obj.ParamStart.ID.GetObject() as McDynPropObject2;
          if (null != objStartEx)
          {
            nodeObj.CustomProperties["StartNetId"] = objStartEx.ObjNetId;
          }
        }
        if (null != obj.ParamEnd)
        {
          McDynPropObject2 objEndEx = obj.ParamEnd.ID.GetObject() as McDynPropObject2;
          if (null != objEndEx)
          {
            nodeObj.CustomProperties["EndNetId"] = objEndEx.ObjNetId;
          }
        }
      }

      // Запись пользовательских dynamic-свойств
      if ((obj.ObjNetState & NetStates.ChangedData) != 0)
      {
        ICollection<McDynamicProperty> arrProps = obj.GetProperties();
        if (arrProps != null)
        {
          // Настройки выборки
          String sName;
          object oValue;
          foreach (McDynamicProperty prop in arrProps)
          {
            sName = prop.Name;
            oValue = prop.GetValue();
            if (0 < sName.Length && null != oValue)
            {
              nodeObj.CustomProperties[sName] = oValue;
            }
          }
        }
      }
      // Запись геометрии трассы
      if ((obj.ObjNetState & NetStates.ChangedGeometry) != 0)
      {
        // Segments is read once per write. Its count is cast to uint to match the UInt32 index
        // used in the loop and the type GetSchemeSegments unboxes for Count.
        Polyline3d.SegmentDataOfPolyline plineTrace = obj.Trace.Segments;  // Возвратит ссылку на внутренний полилайн трассы
        uint nCount = (uint)(plineTrace.Count);

        // Count covers every polyline segment, including ellipse and NURBS segments that get no
        // coordinates below. GetSchemeSegments uses it to find the last segment.
        nodeGeom.CustomProperties["Count"] = nCount;

        // К сожалению, стандартные строковые запросы никак не способны сделать выборку с одновременным
        // указанием условного атрибута и точного варианта его поиска, т.е. 
        // [node-type="Segment"][Order>"0"] не работает, поэтому ищем всё подряд

        // Поиск и удаление прежних сегментов
        String sQuerySeg = this.GetQuery(QueryNetObjects.Segment);
        // Выборка текущих сегментов. Вдруг их стало меньше ?
        List<McPrjNode> arrOldSegs = nodeGeom.SelectNodes(sQuerySeg, false);
        // Every previous Segment node is erased before rewriting, so a trace that now has fewer
        // segments leaves no stale ones behind.
        if (null != arrOldSegs)
        {
          foreach (McPrjNode node in arrOldSegs)
          {
            node.Erase(false);
          }
          arrOldSegs.Clear();
          arrOldSegs = null;
        }

        // Вставка новых кусочков трассы
        for (UInt32 nSeg = 0; nSeg < nCount; nSeg++)
        {
          // Segments are written in polyline order with Order equal to the index. A three-segment
          // trace yields Order 0, 1 and 2.
          McPrjNode nodeSeg = nodeGeom.Create("Segment");
          if (null != nodeSeg)
          {
            nodeSeg.CustomProperties["Order"] = nSeg;
            // SegType is stored as the enum value itself, which GetSchemeSegments casts straight
            // back to SegPlType to choose how to rebuild the segment.
            SegPlType spLines = plineTrace.SegType(nSeg);
            nodeSeg.CustomProperties["SegType"] = spLines;
            switch (spLines)
            {
              case SegPlType.sgLine:
                {
                  LineSeg3d line = plineTrace.GetLineSegAt(nSeg);
                  nodeSeg.CustomProperties["Start"] = line.StartPoint;
                  nodeSeg.CustomProperties["End"] = line.EndPoint;
                } break;
              // An arc keeps its start, end, centre, normal and swept angle EndAng − StartAng. The
              // reader rebuilds it from the centre, the normal, the vector from centre to start,
              // and this angle.
              case SegPlType.sgArc:
                {
                  CircArc3d arc = plineTrace.GetArcSegAt(nSeg);
                  nodeSeg.CustomProperties["Start"] = arc.StartPoint;
                  nodeSeg.CustomProperties["End"] = arc.EndPoint;
                  nodeSeg.CustomProperties["Center"] = arc.Center;
                  nodeSeg.CustomProperties["Normal"] = arc.Normal;
                  nodeSeg.CustomProperties["ArcAngle"] = (arc.EndAng - arc.StartAng);
                } break;
              // Ellipse and NURBS segments keep their Segment node with Order and SegType only.
              // The continue moves to the next loop index, and GetSchemeSegments later skips these
              // nodes.
              case SegPlType.sgEllipse:
                {
                  McContext.DebugOutputMessage("Unsupported Polyline segment type", 
                                               McContext.DebugMessageTypeEnum.Warning);
                } continue;
              case SegPlType.sgNurb:
                {
                  McContext.DebugOutputMessage("Unsupported Polyline segment type",
                                               McContext.DebugMessageTypeEnum.Warning);
                } continue;
            }
          }
        }
      }
      // Same flag clearing as in the connector writer. The geometry event follows the segment
      // rewrite above.
      if ((obj.ObjNetState & NetStates.ChangedData) != 0)
      {
        obj.ObjNetState &= ~NetStates.ChangedData;
        m_TopMgr.OnEvent(NetEvents.ObjectNetDataChanged);      // Сгенерить событие об изменении данных (сбросить флаг необходимости записи в проект в false...)
      }
      if ((obj.ObjNetState & NetStates.ChangedGeometry) != 0)
      {
        obj.ObjNetState &= ~NetStates.ChangedGeometry;
        m_TopMgr.OnEvent(NetEvents.ObjectNetGeomChanged);       // Сгенерить событие о необходимости обновления привязанной геометрии линий связи (сбросить флаг необходимости записи в проект в false...)
      }
      return true;
    }

    // Записать свойства и геометрию фитинга     
    public bool WriteEquipmentProperties(McEquipmentObj2 obj, McPrjNode nodeObj)
    {
      // Same pattern as the connector writer, without HasDirection, plus a ChildrenCount entry.
      if (null == obj || null == nodeObj)
        return false;

      // Запись свойств
      if ((obj.ObjNetState & NetStates.ChangedData) != 0)
      {
        nodeObj.CustomProperties["ObjNetId"] = obj.ObjNetId;
        nodeObj.CustomProperties["CustomId"] = obj.CustomId;
        nodeObj.CustomProperties["CustomName"] = obj.CustomName;
        nodeObj.CustomProperties["TemplateUId"] = obj.TemplateUId;
        nodeObj.CustomProperties["TemplateTraceUid"] = obj.TraceTemplateUId;
      }

      // Запись геометрических данных
      if ((obj.ObjNetState & NetStates.ChangedGeometry) != 0)
      {
        nodeObj.CustomProperties["ucsOrigin"] = obj.ucsOrigin;
        nodeObj.CustomProperties["ucsX"] = obj.ucsX;
        nodeObj.CustomProperties["ucsY"] = obj.ucsY;
      }

      // ChildrenCount is refreshed when either flag is set, from the entity's child ids.
      // GetSchemeEquipment leaves out equipment with a non-zero count, and GetNetObjectsCustomInfo
      // reads the count back only when it is stored as Int32.
      if((obj.ObjNetState & NetStates.ChangedGeometry) != 0 || (obj.ObjNetState & NetStates.ChangedData) != 0)
        nodeObj.CustomProperties["ChildrenCount"] = obj.DbEntity.ChildrenIds.Count;

      // Запись пользовательских dynamic-свойств
      if ((obj.ObjNetState & NetStates.ChangedData) != 0)
      {
        ICollection<McDynamicProperty> arrProps = obj.GetProperties();
        if (arrProps != null)
        {
          // Настройки выборки
          String sName;
          object oValue;
          foreach (McDynamicProperty prop in arrProps)
          {
            sName = prop.Name;
            oValue = prop.GetValue();
            if (0 < sName.Length && null != oValue)
            {
              nodeObj.CustomProperties[sName] = oValue;
            }
          }
        }
      }

      if ((obj.ObjNetState & NetStates.ChangedData) != 0)
      {
        obj.ObjNetState &= ~NetStates.ChangedData;
        m_TopMgr.OnEvent(NetEvents.ObjectNetDataChanged);      // Сгенерить событие об изменении данных (сбросить флаг необходимости записи в проект в false...)
      }
      if ((obj.ObjNetState & NetStates.ChangedGeometry) != 0)
      {
        obj.ObjNetState &= ~NetStates.ChangedGeometry;
        m_TopMgr.OnEvent(NetEvents.ObjectNetGeomChanged);       // Сгенерить событие об изменении геометрии (сбросить флаг необходимости записи в проект в false...)
      }
      return true;
    }

    /// <summary>
    /// Builds a filter string for SelectNodes and SelectSingleNode from a node type name, formatted
    /// with the context culture. For example, Segment gives [node-type="Segment"]. A query type not
    /// listed returns null, which callers treat as failure.
    /// </summary>
    public String GetQuery(QueryNetObjects queryType)
    {
      String sQuery = null;
      switch (queryType)
      {
        case QueryNetObjects.AllConnectors:
          sQuery = String.Format(McContext.GetCulture(), "[node-type=\"{0}\"]", "Connector");
          break;
        case QueryNetObjects.AllEquipment:
          sQuery = String.Format(McContext.GetCulture(), "[node-type=\"{0}\"]", "Equipment");
          break;
        case QueryNetObjects.AllTraces:
          sQuery = String.Format(McContext.GetCulture(), "[node-type=\"{0}\"]", "Trace");
          break;
        case QueryNetObjects.Geometry:
          sQuery = String.Format(McContext.GetCulture(), "[node-type=\"{0}\"]", "Geometry");
          break;
        case QueryNetObjects.Segment:
          sQuery = String.Format(McContext.GetCulture(), "[node-type=\"{0}\"]", "Segment");
          break;
      }
      return sQuery;
    }

    /// <summary>
    /// Only the three All* query types have a root list. Geometry and Segment return null here
    /// because they are queried from a trace's own nodes instead.
    /// </summary>
    public McPrjNode GetRootNode4Query(QueryNetObjects queryType)
    {
      McPrjNode nodeRoot = null;
      switch (queryType)
      {
        case QueryNetObjects.AllConnectors:
          nodeRoot = NodeConList;
          break;
        case QueryNetObjects.AllEquipment:
          nodeRoot = NodeEquipmentList;
          break;
        case QueryNetObjects.AllTraces:
          nodeRoot = NodeTraceList;
          break;
      }
      return nodeRoot;
    }

    /// <summary>
    /// Returns null when not ready, when the query type has no root or filter, or when the
    /// selection fails. An empty selection gives an empty dictionary.
    /// </summary>
    public Dictionary<UInt32, McNetCustomInfo> GetNetObjectsCustomInfo(QueryNetObjects queryType, bool bAutoOpenDoc)
    {
      // Проверка инициализованости проекта
      if (!TryReady())
        return null;

      String sQuery = GetQuery(queryType);
      McPrjNode nodeRoot = GetRootNode4Query(queryType);
      if (null == nodeRoot || null == sQuery)
        return null;

      List<McPrjNode> arrProjectNodes = nodeRoot.SelectNodes(sQuery, false);
      if (null == arrProjectNodes)
        return null;

      // Инициализация словаря
      Dictionary<UInt32, McNetCustomInfo> dictCustomInfo = new Dictionary<uint, McNetCustomInfo>();

      // Выборка объектов
      foreach (McPrjNode node in arrProjectNodes)
      {
        // Items without an insertion or bound object are skipped silently. Only the first
        // insertion's first object is used.
        List<McInsertionNode> arrInsertions = node.GetInsertions(false);
        if (null == arrInsertions || 0 == arrInsertions.Count) continue;
        List<McObjNode> arrObjNodes = arrInsertions[0].GetObjects();
        if (null == arrObjNodes || 0 == arrObjNodes.Count) continue;

        McObjNode mcObjNode = arrObjNodes[0];
        if (null == mcObjNode) continue;

        McNetCustomInfo CustomInfo = new McNetCustomInfo();
        // Required keys are unboxed with exact types. A missing key or a value of another type
        // throws, and the whole item is logged and skipped.
        try
        {
          // bAutoOpenDoc is passed straight through to the object node's id lookup.
          CustomInfo.ObjectId = mcObjNode.GetDBObjectID(bAutoOpenDoc);   // Нынешнее устаревшее Id объекта
          CustomInfo.NetId = (UInt32)node.CustomProperties["ObjNetId"];
          CustomInfo.CustomId = (UInt32)node.CustomProperties["CustomId"];
          CustomInfo.CustomName = (String)node.CustomProperties["CustomName"];
          CustomInfo.TemplateUId = (Int64)node.CustomProperties["TemplateUId"];
          CustomInfo.ConnectType = (String)node.CustomProperties["ConnectType"];
        }
        catch(Exception excep) 
        {
          McContext.DebugOutputMessage(excep);
          continue;
        }

        Object oValue;
        
        // Optional keys use GetValueEx with a default plus a type check. A missing or differently
        // typed value leaves the field at its McNetCustomInfo default instead of dropping the
        // item.
        oValue = node.CustomProperties.GetValueEx("ParentNetId", (UInt32)0);
        if (typeof(UInt32) == oValue.GetType())
          CustomInfo.ParentNetId = (UInt32)oValue;

        // Если выборка по оборудованию, то пытаемся считать дополнительные поля
        if (QueryNetObjects.AllEquipment == queryType)
        {
          // Общее кол-во подчинённых узлов
          oValue = node.CustomProperties.GetValueEx("ChildrenCount", 0);
          if (typeof(Int32) == oValue.GetType())
            CustomInfo.ChildrenCount = (Int32)oValue;

          // Попытка выгрузить ориентацию для оборудования
          CustomInfo.HasDirection = true;
          // Equipment always gets HasDirection true. ucsX replaces the Direction default only when
          // it is stored as a Vector3d.
          oValue = node.CustomProperties.GetValueEx("ucsX", Vector3d.Identity);
          if (typeof(Vector3d) == oValue.GetType())
            CustomInfo.Direction = (Vector3d)oValue;

          // Привязка к шаблону трассы для автотрассовки
          oValue = node.CustomProperties.GetValueEx("TemplateTraceUid", 0);
          // Accepted only when the stored value is an Int64. The int default 0 never passes this
          // check, so a missing key leaves TemplateTraceUId unchanged.
          if (typeof(Int64) == oValue.GetType())
            CustomInfo.TemplateTraceUId = (Int64)oValue;
        }
        if (QueryNetObjects.AllConnectors == queryType)
        {
          // Попытка выгрузить ориентацию для соединителя
          oValue = node.CustomProperties.GetValueEx("HasDirection", false);
          // Connectors take HasDirection from the stored bool, defaulting to false, unlike
          // equipment, which always gets true.
          if (typeof(bool) == oValue.GetType())
            CustomInfo.HasDirection = (bool)oValue;

          oValue = node.CustomProperties.GetValueEx("ucsX", Vector3d.Identity);
          if (typeof(Vector3d) == oValue.GetType())
            CustomInfo.Direction = (Vector3d)oValue;

          // Привязка к шаблону трассы для автотрассовки
          oValue = node.CustomProperties.GetValueEx("TemplateTraceUid", 0);
          if (typeof(Int64) == oValue.GetType())
            CustomInfo.TemplateTraceUId = (Int64)oValue;
        }
        // The dictionary is keyed by NetId. A later item with the same NetId replaces the earlier
        // one.
        dictCustomInfo[CustomInfo.NetId] = CustomInfo;
      }
      return dictCustomInfo;
    }

    public List<McNetLink> ReadConnectorsLinks()
    {
      // Проверка инициализованости проекта
      if (!TryReady())
        return null;

      // Reads every ConLink item under the link list. An item whose IdFrom, IdTo or Flags is
      // missing or not a UInt32 is logged and skipped.
      McPrjNode nodeLinkList = NodeLinkList;
      if (null == nodeLinkList)
        return null;

      String sQuery = String.Format(McContext.GetCulture(), "[node-type=\"{0}\"]", "ConLink");
      List<McPrjNode> arrProjectNodes = nodeLinkList.SelectNodes(sQuery, false);
      if (null == arrProjectNodes)
        return null;

      List<McNetLink> arrLinks = new List<McNetLink>();
      McNetLink mcNetLink;
      foreach (McPrjNode nodeLink in arrProjectNodes)
      {
        mcNetLink = new McNetLink();
        try
        {
          mcNetLink.IdFrom = (UInt32)nodeLink.CustomProperties["IdFrom"];
          mcNetLink.IdTo = (UInt32)nodeLink.CustomProperties["IdTo"];
          mcNetLink.Flags = (UInt32)nodeLink.CustomProperties["Flags"];
        }
        catch (Exception excep)
        {
          McContext.DebugOutputMessage(excep);
          continue;
        }
        arrLinks.Add(mcNetLink);
      }
      return arrLinks;
    }

    public Int32 WriteConnectorsLinks(List<McNetLink> arrLinks)
    {
      // Проверка инициализованости проекта
      if (!TryReady())
        return 0;

      // Returns 0 when not ready or when there is no link list, and in those cases existing
      // records are left untouched.
      McPrjNode nodeLinkList = NodeLinkList;
      if (null == nodeLinkList)
        return 0;

      // Удаление прежних вариантов записей проводок и их попутной выборки для исключения возможных дубликатов
      String sQuery = String.Format(McContext.GetCulture(), "[node-type=\"{0}\"]", "ConLink");
      // All existing ConLink items are erased first, so the stored set is fully replaced. A null
      // arrLinks therefore clears the records and returns 0.
      List<McPrjNode> arrProjectNodes = nodeLinkList.SelectNodes(sQuery, false);
      if (null != arrProjectNodes)
      {
        foreach (McPrjNode nodeLink in arrProjectNodes)
        {
          nodeLink.Erase(false);
        }
      }

      if (null == arrLinks)
        return 0;

      // Маскиратор ключа со сдвигом старших битов
      // Ключи вида 0x0000000000000000ull
      // Set for removing this kind of duplicates
      HashSet<UInt64> hash_keys = new HashSet<UInt64>();
      // Both the key and the key with swapped ids are recorded. Of links A→B and B→A, only the
      // first one met is written, and an exact repeat of A→B is skipped as well.
      UInt64 key, key_reverted;

      // Вставка новых результатов
      foreach (McNetLink link in arrLinks)
      {
        key = Main.MakeUInt64(link.IdFrom, link.IdTo);
        key_reverted = Main.MakeUInt64(link.IdTo, link.IdFrom);

        if (!hash_keys.Contains(key))
        {
          McPrjNode nodeLink = nodeLinkList.Create("ConLink");

          nodeLink.CustomProperties["IdFrom"] = link.IdFrom;
          nodeLink.CustomProperties["IdTo"] = link.IdTo;
          nodeLink.CustomProperties["Flags"] = link.Flags;

          hash_keys.Add(key);
          hash_keys.Add(key_reverted);
        }
      }
      // The returned count is the size of the input list, including links skipped as duplicates.
      return arrLinks.Count;
    }

    public McSchematicLinksObj2 GetSchematicLinksObject(McDocument docQuery)
    {
      // Unlike the other readers, this one does not call TryReady; it only needs the link list
      // node to exist.
      McPrjNode nodeLinkList = NodeLinkList;
      if (null == nodeLinkList)
        return null;

      // Поиск объекта с привязкой в рамках проекта
      String sQuery = String.Format(McContext.GetCulture(), "[node-type=\"{0}\"]", "LinksObject");
      List<McPrjNode> arrProjectNodes = nodeLinkList.SelectNodes(sQuery, false);
      if (null == arrProjectNodes)
        return null;

      // Returns the first object of the first LinksObject insertion whose document id matches
      // docQuery. Insertions in other documents, or with no objects, are passed over.
      foreach (McPrjNode node in arrProjectNodes)
      {
        List<McInsertionNode> arrInsertion = node.GetInsertions(false);
        if (null != arrInsertion)
        {
          foreach (McInsertionNode insertion in arrInsertion)
          {
            // Поиск нужной сборки 
            McDocument docInsertion = insertion.GetDocument(false, false);
            if (null == docInsertion || docInsertion.ID != docQuery.ID)
              continue;

            // Поиск объекта в сборке
            List<McObjectId> arrObjectIds = insertion.GetObjectIDs();
            if (null == arrObjectIds || 0 == arrObjectIds.Count)
              continue;

            return arrObjectIds[0].GetObject() as McSchematicLinksObj2;
          }
        }
      }
      return null;
    }

    public bool AddSchematicLinksObject(McSchematicLinksObj2 objLinks)
    {
      // Each call creates a new LinksObject item under the link list and binds it to the entity
      // through an insertion. GetSchematicLinksObject later finds it by the insertion's document.
      if (!TryReady())
        return false;

      // Проверки аргументов
      if (null == objLinks)
        return false;

      McPrjNode nodeLinkList = NodeLinkList;
      if (null == nodeLinkList)
        return false;

      McPrjNode nodeNetLinksSch = nodeLinkList.Create("LinksObject");
      if (null == nodeNetLinksSch)
        return false;

      McInsertionNode insNetLinksSch = nodeNetLinksSch.CreateInsertion();
      if (null == insNetLinksSch)
        return false;

      insNetLinksSch.SetObject(objLinks.DbEntity);

      return true;
    }


    // Возвращает список соединителей, а также выдаёт точечный идентификатор объекта SchemeId
    // По умолчанию всегда SchemeId отсчитывается с единицы
    public List<McSchemePoint> GetSchemeConnectors(ref UInt32 SchemeId)
    {
      // Проверка инициализованости проекта
      if (!TryReady())
        return null;

      // Запрос выборки объектов соединителей
      QueryNetObjects queryType = QueryNetObjects.AllConnectors;
      // SchemeId is advanced once per connector added, so calls can be chained. Starting at 1 with
      // three valid connectors returns ids 1, 2 and 3 and leaves SchemeId at 4. A connector whose
      // ObjNetId or ucsOrigin fails to unbox is skipped before it takes an id.
      String sQuery = GetQuery(queryType);
      McPrjNode nodeRoot = GetRootNode4Query(queryType);
      if (null == nodeRoot || null == sQuery)
        return null;

      List<McPrjNode> arrProjectNodes = nodeRoot.SelectNodes(sQuery, false);
      if (null == arrProjectNodes)
        return null;

      List<McSchemePoint> arrSchemeConnectors = new List<McSchemePoint>(); 
      McSchemePoint spConCur;
      foreach (McPrjNode node in arrProjectNodes)
      {
        spConCur = new McSchemePoint();
        try
        {
          spConCur.NetId = (UInt32)node.CustomProperties["ObjNetId"];
          spConCur.pos = (Point3d)node.CustomProperties["ucsOrigin"];
          spConCur.SchemeId = SchemeId++;
        }
        catch (Exception excep)
        {
          McContext.DebugOutputMessage(excep);
          continue;
        }
        arrSchemeConnectors.Add(spConCur);
      }
      return arrSchemeConnectors;
    }

    // Возвращает список оборудования, а также выдаёт точечный идентификатор объекта SchemeId
    // По умолчанию всегда SchemeId отсчитывается с единицы
    public List<McSchemePoint> GetSchemeEquipment(ref UInt32 SchemeId)
    {
      // Проверка инициализованости проекта
      if (!TryReady())
        return null;

      // Запрос выборки объектов оборудования
      QueryNetObjects queryType = QueryNetObjects.AllEquipment;
      String sQuery = GetQuery(queryType);
      McPrjNode nodeRoot = GetRootNode4Query(queryType);
      if (null == nodeRoot || null == sQuery)
        return null;

      List<McPrjNode> arrProjectNodes = nodeRoot.SelectNodes(sQuery, false);
      if (null == arrProjectNodes)
        return null;

      List<McSchemePoint> arrSchemeEquipment = new List<McSchemePoint>(); 
      McSchemePoint spEqCur;
      foreach (McPrjNode node in arrProjectNodes)
      {
        // Счётчик суб-элементов у объекта
        Int32 nChildrenCount = 0;
        // A missing or non-Int32 ChildrenCount leaves the count at 0, so that equipment is
        // included in the scheme.
        try
        {
          nChildrenCount = (Int32)node.CustomProperties["ChildrenCount"];
        }
        catch (Exception)
        {
        }

        // Добавляем в список только те элементы, которые не содержат в себе дочерние объекты
        if(0 == nChildrenCount)
        {
          // As with connectors, SchemeId is incremented only after both values unbox, so skipped
          // equipment consumes no id.
          spEqCur = new McSchemePoint();
          try
          {
            spEqCur.NetId = (UInt32)node.CustomProperties["ObjNetId"];
            spEqCur.pos = (Point3d)node.CustomProperties["ucsOrigin"];
            spEqCur.SchemeId = SchemeId++;
          }
          catch (Exception excep)
          {
            McContext.DebugOutputMessage(excep);
            continue;
          }
          arrSchemeEquipment.Add(spEqCur);
        }
      }
      return arrSchemeEquipment;
    }

    public List<McSchemeSegment> GetSchemeSegments(ref UInt32 SchemeId)
    {
      // Проверка инициализованости проекта
      if (!TryReady())
        return null;

      // Запрос выборки объектов трасс
      QueryNetObjects queryType = QueryNetObjects.AllTraces;
      String sQuery = GetQuery(queryType);
      McPrjNode nodeRoot = GetRootNode4Query(queryType);
      if (null == nodeRoot || null == sQuery)
        return null;

      List<McPrjNode> arrProjectNodes = nodeRoot.SelectNodes(sQuery, false);
      if (null == arrProjectNodes)
        return null;

      // Each trace is expanded from its Geometry child into one scheme segment per stored Segment
      // node. Traces without a Geometry child, or whose segment query fails, are skipped.
      String sGeomQuery = GetQuery(QueryNetObjects.Geometry);
      String sSegQuery = GetQuery(QueryNetObjects.Segment);
      List<McSchemeSegment> arrSchemeSegments = new List<McSchemeSegment>();

      // Выборка данных в новом формате
      McPrjNode nodeGeom;
      foreach (McPrjNode node in arrProjectNodes)
      {
        nodeGeom = node.SelectSingleNode(sGeomQuery, false);
        if (null == nodeGeom)
          continue;

        // Выборка суммарного количества кусков сегментов
        UInt32 nSegCount = 0;
        // A missing Count leaves nSegCount at 0. In that case nSegCount - 1 is UInt32.MaxValue, so
        // no segment of that trace receives EndNetId.
        try
        {
          nSegCount = (UInt32)nodeGeom.CustomProperties["Count"];
        }
        catch (Exception excep)
        {
          McContext.DebugOutputMessage(excep);
        }

        List<McPrjNode> arrOldSegs = nodeGeom.SelectNodes(sSegQuery, false);
        if (null == arrOldSegs)
          continue;


        UInt32 nNetId = 0;
        UInt32 nStart = 0, nEnd = 0;
        // A missing ObjNetId is logged, but the trace is still processed with NetId 0. Missing
        // StartNetId or EndNetId values stay 0 without a log entry.
        try
        {
          nNetId = (UInt32)node.CustomProperties["ObjNetId"];
        }
        catch (Exception excep)
        {
          McContext.DebugOutputMessage(excep);
        }

        try
        {
          nStart = (UInt32)node.CustomProperties["StartNetId"];
        }
        catch (Exception) { }

        try
        {
          nEnd = (UInt32)node.CustomProperties["EndNetId"];
        }
        catch (Exception) { }

        // Segments come from the node query, not from Count, and NetOrder carries the stored
        // Order. With Count 3, Order 0 gets StartNetId and Order 2 gets EndNetId. A single-segment
        // trace gets both ids on the same segment.
        foreach (McPrjNode nodeSeg in arrOldSegs)
        {
          McSchemeSegment segCur = new McSchemeSegment();
          try
          {
            segCur.NetId = nNetId;
            segCur.NetOrder = (UInt32)nodeSeg.CustomProperties["Order"];
            if (0 == segCur.NetOrder)
              segCur.StartNetId = nStart;
            if (segCur.NetOrder == (nSegCount - 1))
              segCur.EndNetId = nEnd;

            SegPlType spLines = (SegPlType)nodeSeg.CustomProperties["SegType"];
            if (spLines == SegPlType.sgLine)
            {
              segCur.ptStart = (Point3d)nodeSeg.CustomProperties["Start"];
              segCur.ptEnd = (Point3d)nodeSeg.CustomProperties["End"];
              segCur.gType = EntityGeomType.kLine;
              // Line length is the distance between the endpoints. For example, (0,0,0) to (3,4,0)
              // gives 5.
              segCur.box = new LineSeg3d(segCur.ptStart, segCur.ptEnd).boundBlock();
              segCur.rLength = (segCur.ptStart - segCur.ptEnd).Length;
            }
            else if (spLines == SegPlType.sgArc)
            {
              segCur.ptStart = (Point3d)nodeSeg.CustomProperties["Start"];
              segCur.ptEnd = (Point3d)nodeSeg.CustomProperties["End"];

              Point3d ptCenter = (Point3d)nodeSeg.CustomProperties["Center"];
              Vector3d vecNormal = (Vector3d)nodeSeg.CustomProperties["Normal"];
              Double dbAngle = (Double)nodeSeg.CustomProperties["ArcAngle"];
              // The arc is rebuilt with its reference vector pointing from the centre to the
              // stored start. Its radius is that vector's length and it sweeps from 0 to the
              // stored angle. Length is radius times that angle, so radius 2 and angle 1.5 give 3.
              Vector3d vecD = segCur.ptStart - ptCenter;

              segCur.geom = new CircArc3d(ptCenter, vecNormal, vecD, vecD.Length, 0, dbAngle);
              segCur.gType = EntityGeomType.kCircArc;
              segCur.box = segCur.geom.BndBlock;
              segCur.rLength = segCur.geom.CircArc.Radius * dbAngle;    // Длина дуги
            }
            else
            {
              // Игнорируем эту часть и переходим к следующей
              continue;
            }
            // The id is taken only after the geometry is built. Skipped ellipse or NURBS nodes and
            // segments that throw consume no SchemeId.
            segCur.SchemeId = SchemeId++;

            // Заполняем список сегментов результатами
            arrSchemeSegments.Add(segCur);
          }
          catch (Exception excep)
          {
            McContext.DebugOutputMessage(excep);
          }
        }
      }

      return arrSchemeSegments;
    }

    public Int32 ClearDeadObjectNodes()
    {
      if(!TryReady())
        return 0;

      // Walks connector, trace and equipment items and erases each one whose first insertion's
      // first object does not resolve to a database id. Returns how many items were erased.
      Int32 nCount = 0;

      List<QueryNetObjects> arrQueryTypes = new List<QueryNetObjects>(){
        QueryNetObjects.AllConnectors,
        QueryNetObjects.AllTraces,
        QueryNetObjects.AllEquipment
      };

      foreach (QueryNetObjects queryNet in arrQueryTypes)
      {
        String sQuery = GetQuery(queryNet);
        McPrjNode nodeRoot = GetRootNode4Query(queryNet);
        if (null != nodeRoot && null != sQuery)
        {
          List<McPrjNode> arrProjectNodes = nodeRoot.SelectNodes(sQuery, false);
          if (null != arrProjectNodes)
          {
            // Для каждого узла выясняем только факт наличия внутреннего объекта,
            // не пытаясь загружать параметры
            foreach (McPrjNode node in arrProjectNodes)
            {
              Boolean bErase = true;
              List<McInsertionNode> arrInsertionNodes = node.GetInsertions(false);
              if (null != arrInsertionNodes && 0 != arrInsertionNodes.Count)
              {
                List<McObjNode> arrObjNodes = arrInsertionNodes[0].GetObjects();
                if (null != arrObjNodes && 0 != arrObjNodes.Count)
                {
                  McObjNode mcObjNode = arrObjNodes[0];
                  if (null != mcObjNode)
                  {
                    // Passes true here, where GetNetObjectsCustomInfo passes its bAutoOpenDoc
                    // argument. An item is kept only when this id is not Null.
                    McObjectId id = mcObjNode.GetDBObjectID(true);
                    if (!id.IsNull) 
                    {
                      bErase = false;
                    }
                  }
                }
              }
              if (bErase)
              {
                // These values are read only for the log line. A missing one keeps its default,
                // and the node is erased either way.
                UInt32 nNetId = 0;
                UInt32 nCustomId = 0;
                String sCustomName = String.Empty;
                try
                {
                  nNetId = (UInt32)node.CustomProperties["ObjNetId"];
                  nCustomId = (UInt32)node.CustomProperties["CustomId"];
                  sCustomName = (String)node.CustomProperties["CustomName"];
                }
                catch (Exception)
                {
                }
                McContext.DebugOutputMessage(String.Format(McContext.GetCulture(),
                  "Dead object's node: NetId=[{0}], CustomId=[{1}], CustomName=[{2}]",
                  nNetId, nCustomId, sCustomName));
                node.Erase(false);
                nCount++;
              }
            }
          }
        }
      }
      return nCount;
    }

    // Ищет свойство с указанным именем в корневом узле инженерной сети,
    // в которой хранится данный объект
    public static Object GetNetworkProperty(McDbEntity entity, String propName)
    {
      // Climbs from the entity's object node to its insertion, then its item, then the item's
      // list, and one level further. For items made by AddObject, that last node is the network
      // node holding ConnectorList, TraceList and EquipmentList. Returns null if any step is
      // missing, and logs and returns null if reading the property throws.
      Object oValue = null;
      if (null != entity && null != propName)
      {
        McObjNode nodeObj = entity.ProjectNode;
        if (null != nodeObj)
        {
          McInsertionNode insertNode = nodeObj.Parent;
          if (null != insertNode)
          {
            McPrjNode nodeSublist = insertNode.Parent;
            if (null != nodeSublist)
            {
              McPrjNode nodeList = nodeSublist.Parent;
              if (null != nodeList)
              {
                McPrjNode nodeRoot = nodeList.Parent;
                if (null != nodeRoot)
                {
                  try
                  {
                    oValue = nodeRoot.CustomProperties[propName];
                  }
                  catch (Exception excep)
                  {
                    McContext.DebugOutputMessage(excep);
                  }
                }
              }
            }
          }
        }
      }
      return oValue;
    }

    public static McProject GetEntityProject(McDbEntity entity)
    {
      // Takes the project from the item that owns the entity's insertion. Returns null when the
      // entity is not bound to a project item.
      McProject project = null;
      if (null != entity)
      {
        McObjNode nodeObj = entity.ProjectNode;
        if (null != nodeObj)
        {
          McInsertionNode insertNode = nodeObj.Parent;
          if (null != insertNode)
          {
            McPrjNode nodeSublist = insertNode.Parent;
            if (null != nodeSublist)
            {
              project = nodeSublist.Project;
            }
          }
        }
      }
      return project;
    }

    public Boolean LoadObjectsNetInfo(Boolean bAutoOpenDoc)
    {
      // Each map is queried only while still null, so a loaded map is reused until
      // UnloadObjectsNetInfo is called. A failed query leaves its map null and is retried on the
      // next call. Returns true only when all three maps are present.
      if(null == m_mapConNetInfo)
        m_mapConNetInfo = this.GetNetObjectsCustomInfo(QueryNetObjects.AllConnectors, bAutoOpenDoc);
      if(null == m_mapEquipNetInfo)
        m_mapEquipNetInfo = this.GetNetObjectsCustomInfo(QueryNetObjects.AllEquipment, bAutoOpenDoc);
      if (null == m_mapTraceNetInfo)
        m_mapTraceNetInfo = this.GetNetObjectsCustomInfo(QueryNetObjects.AllTraces, bAutoOpenDoc);
      return (null != m_mapConNetInfo && 
              null != m_mapEquipNetInfo && 
              null != m_mapTraceNetInfo);
    }

    public Boolean UnloadObjectsNetInfo()
    {
      // Clears and drops the cached maps so the next load queries the project again. Dictionaries
      // already handed out through the properties below are the same instances, so they are
      // emptied too.
      if (null != m_mapConNetInfo)
      {
        m_mapConNetInfo.Clear();
        m_mapConNetInfo = null;
      }
      if (null != m_mapEquipNetInfo)
      {
        m_mapEquipNetInfo.Clear();
        m_mapEquipNetInfo = null;
      }
      if (null != m_mapTraceNetInfo)
      {
        m_mapTraceNetInfo.Clear();
        m_mapTraceNetInfo = null;
      }
      return true;
    }

    /// <summary>
    /// These return the cached maps as they are: null until LoadObjectsNetInfo succeeds for that
    /// kind, and null again after unloading.
    /// </summary>
    public Dictionary<UInt32, McNetCustomInfo> ConnectorsNetInfo { get { return m_mapConNetInfo; } }
    public Dictionary<UInt32, McNetCustomInfo> EquipmentNetInfo { get { return m_mapEquipNetInfo; } }
    public Dictionary<UInt32, McNetCustomInfo> TracesNetInfo { get { return m_mapTraceNetInfo; } }

    // Общая часть считывания/записи параметров в реестр
    private Object ReadRegistryValue(McPrjNode nodeRegistryList, String sNodeName, String sPropName)
    {
      // Finds the RegItem child whose Name equals sNodeName by joining a type filter and a name
      // filter with "and". For the name Units the query is [node-type="RegItem"] and
      // [Name="Units"]. Returns null when no such item exists or it lacks the property.
      if (null == nodeRegistryList)
        return null;

      // Поиск необходимого элемента 
      String sQueryType = String.Format(McContext.GetCulture(), 
                                         "[node-type=\"{0}\"]", "RegItem");
      String sQueryName = String.Format(McContext.GetCulture(),
                                         "[{0}=\"{1}\"]", "Name", sNodeName);
      String sQueryFinal = sQueryType + " and " + sQueryName;

      McPrjNode node = nodeRegistryList.SelectSingleNode(sQueryFinal, false);
      if (null == node)
        return null;
      
      return node.CustomProperties.GetValueEx<Object>(sPropName, null);
    }

    // Общая часть считывания/записи параметров в реестр
    private bool WriteRegistryValue(McPrjNode nodeRegistryList, String sNodeName, String sPropName, Object oValue)
    {
      if (null == nodeRegistryList)
        return false;

      // Поиск необходимого элемента 
      String sQueryType = String.Format(McContext.GetCulture(),
                                         "[node-type=\"{0}\"]", "RegItem");
      String sQueryName = String.Format(McContext.GetCulture(),
                                         "[{0}=\"{1}\"]", "Name", sNodeName);
      String sQueryFinal = sQueryType + " and " + sQueryName;

      // Creates the RegItem with its Name when none is found, then sets the property. Repeated
      // writes to the same name update one item instead of adding new ones.
      McPrjNode node = nodeRegistryList.SelectSingleNode(sQueryFinal, false);
      if (null == node)
      {
        node = nodeRegistryList.Create("RegItem");
        node.CustomProperties["Name"] = sNodeName;
      }
      node.CustomProperties[sPropName] = oValue;
      return true;
    }


    // Считывание свойств из узла метаданных проекта
    public Object ReadProjectRegistryValue(String sNodeName, String sPropName)
    {
      if (!TryReady())
        return null;

      // The project-level registry lives under the root node and is created on first read if
      // absent. ReadNetworkRegistryValue uses the network node's RegistryList, whose id is kept by
      // Init.
      McPrjNode nodeRegistryList = m_TopMgr.NodeRoot.GetOrCreateChild("RegistryList");
      return ReadRegistryValue(nodeRegistryList, sNodeName, sPropName);
    }

    public Object ReadNetworkRegistryValue(String sNodeName, String sPropName)
    {
      if (!TryReady())
        return null;

      // Uses the node resolved from the stored id. If it is null, ReadRegistryValue returns null.
      McPrjNode nodeRegistryList = this.NodeRegistryList;
      return ReadRegistryValue(nodeRegistryList, sNodeName, sPropName);
    }

    public bool WriteProjectRegistryValue(String sNodeName, String sPropName, Object oValue)
    {
      if (!TryReady())
        return false;

      // Writes to the root node's RegistryList, creating it when absent. This list is separate
      // from the network-level one used by WriteNetworkRegistryValue.
      McPrjNode nodeRegistryList = m_TopMgr.NodeRoot.GetOrCreateChild("RegistryList");
      return WriteRegistryValue(nodeRegistryList, sNodeName, sPropName, oValue);
    }

    public bool WriteNetworkRegistryValue(String sNodeName, String sPropName, Object oValue)
    {
      if (!TryReady())
        return false;

      // Uses the network node's RegistryList resolved from the stored id. A null node makes
      // WriteRegistryValue return false without writing anything.
      McPrjNode nodeRegistryList = this.NodeRegistryList;
      return WriteRegistryValue(nodeRegistryList, sNodeName, sPropName, oValue);
    }

  }
}
