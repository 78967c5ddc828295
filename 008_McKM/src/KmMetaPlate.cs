/*
 * Wraps a project node named "metaplate" that holds the properties shared by a set of bound plate
 * nodes. It exposes count, area, mass and position values, and it feeds a property editor. It
 * pushes edited values down to the bound plates and their drawing instances, and pulls values back
 * up from an instance. Nearly every member first checks the wrapped node and returns a default
 * when it is null. Setters usually write a node property, raise the m_bNeedUpdateObjects flag and
 * then call UpdatePlates. UpdatePlates uses that flag to choose between copying synced properties
 * to every bound plate and merely regenerating or modifying the existing instances.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Interop;
using System.Windows;
using Pelvira.Constants;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Mc = Pelvira.Constants;
using System.Windows.Media.Media3D;
using Pelvira;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.AplicationServices;
using Pelvira.Symbols;
using System.Windows.Media;
using MudCAD = Pelvira.DatabaseServices;
using Pelvira.Projects;
using McKM.Resources;

namespace McKM
{
  /// <summary>
  /// Equality and hashing go by the wrapped node's ID. Two wrappers over the same node compare
  /// equal, and a wrapper without a node equals only another wrapper without a node.
  /// </summary>
  public class KmMetaPlate : IMcDynamicProperties, IKmGenericMetaObj, IGenericMetaObj
  {
    /// <summary>
    /// Wrapped project node. It is null when the constructor rejected the node or after Delete
    /// succeeded, and nearly every member treats null as an empty meta-plate.
    /// </summary>
    protected McPrjNode m_McPrjNode;
    /// <summary>
    /// Dirty flag raised by the setters and by _SetModified and consumed by UpdatePlates. While it
    /// is set, the next UpdatePlates call clears it and copies the synced properties to every bound
    /// plate. While it is clear, UpdatePlates only regenerates or re-modifies the instances.
    /// </summary>
    private bool m_bNeedUpdateObjects;

    /// <summary>
    /// Static flag shared by all meta-plates. UpdateByTemplate raises it around its UpdatePlates
    /// call and lowers it on every exit. While it is raised, GetProperty builds "unitsMeas" without
    /// a choice list.
    /// </summary>
    public static bool IsUpdateByTemplatePlate = false;

    #region Конструктор/деструктор

    public KmMetaPlate(McPrjNode prjNode)
    {
      // Keeps a node only if it resolves to a KmProject and is named "metaplate". Any other node
      // leaves the wrapper with a null node rather than throwing.
      if (prjNode != null && KmProject.ProjectFromNode(prjNode) == null)
        prjNode = null;

      if (prjNode != null && prjNode.Name != "metaplate")
        prjNode = null;

      m_McPrjNode = prjNode;
    }
    //--------------------------------------------------
    //---------------------------------------------
    public override bool Equals(Object obj)
    {
      // A non-KmMetaPlate or a null argument gives false. Otherwise the result rests only on the
      // two node references and their IDs.
      KmMetaPlate objComp = obj as KmMetaPlate;

      if (objComp == null)
        return false;

      McPrjNode prjNode = m_McPrjNode;
      McPrjNode prjNode2 = objComp.m_McPrjNode;
      if (prjNode == null && prjNode2 == null)
        return true;

      if(prjNode == null || prjNode2 == null)
       return false;

      // Node identity is decided by ID, not by reference, so two separately created wrappers of
      // the same node are equal.
      return prjNode.ID.Equals(prjNode2.ID);
    }
    //--------------------------------------------
    public static bool operator ==(KmMetaPlate obj1, KmMetaPlate obj2)
    {
      // The casts to object keep the null checks from calling this operator again. Two nulls are
      // equal, exactly one null is unequal, and anything else falls through to Equals.
      if ((object)obj1 == null && (object)obj2 == null)
        return true;
      if ((object)obj1 == null && (object)obj2 != null || (object)obj1 != null && (object)obj2 == null)
        return false;
      return obj1.Equals(obj2);
    }
    //----------------------------------------------
    public static bool operator !=(KmMetaPlate obj1, KmMetaPlate obj2)
    {
      return !(obj1 == obj2);
    }
    //----------------------------------------------
    //--------------------------------------------
    public override int GetHashCode()
    {
      // Guid.Empty for a missing node gives every node-less wrapper the same hash, which matches
      // Equals treating them as equal.
      Guid guid = Guid.Empty;

      McPrjNode objNode = this.PrjNode;
      if (objNode != null)
        guid = (Guid)objNode.ID;

      return guid.GetHashCode();
    }
    #endregion

    #region Свойства
    public McPrjNode PrjNode
    {
      get { return m_McPrjNode; }
    }

    public KmProject Project
    {
      get
      {
        // Resolved from the node on every call and not cached, so it follows the node's current
        // project and is null when the node is null.
        return KmProject.ProjectFromNode(m_McPrjNode);
      }
    }
    //--------------------------------------------------
    /// <summary>
    /// Родительская группа для экземпляра
    /// </summary>
    public KmGroup HostGroup
    {
      get
      {
        try
        {
          if (m_McPrjNode == null)
            return null;
          // The host group is taken as the grandparent of the meta-plate node. Any exception while
          // walking the parents is swallowed and yields null.
          return new KmGroup(m_McPrjNode.Parent.Parent);
        }
		    catch { }

        return null;
      }
    }
    //--------------------------------------------------
    public string LocalizedObjTypeName
    {
      get
      {
        // Empty string when there is no project. Otherwise the stored type ID is translated to the
        // project's localized name.
        KmProject prj = this.Project;
        if (prj == null)
          return "";
        return prj.GetLocalizedObjectTypeByObjTypeID(this.ObjectTypeID, false);
      }
    }
    //------------------------------------------------
    public string ObjectTypeID
    {
      get
      {
        // Raw stored type ID from "objType", or an empty string when the node or the property is
        // missing.
        string val = "";
        if (m_McPrjNode != null)
          val = (string)this.PrjNode.ObjectProperties.GetValueEx("objType", "");

        return val;
      }
    }
    //------------------------------------------
    public string BaseTypeID
    {
      get { return "PartKM"; }
    }
    //---------------------------------
    public string PartDesignation
    {
      get
      {
        // Reads the stored "plateName" property, not a computed designation. It returns an empty
        // string without a node.
        string val = "";
        if (m_McPrjNode != null)
          val = (string)this.PrjNode.ObjectProperties.GetValueEx("plateName", "");
        return val;
      }
    }
    //================================================
    public enum UnitsOfMeasureForPlate 
    {
      /// <summary>
      /// These integer values are what gets stored in the "unitsMeas" node property.
      /// </summary>
      ByKilograms = 0,
      BySquareMeters = 1
    }
    //--------------------------------------
    public UnitsOfMeasureForPlate UnitsOfMeasure
    {
      get
      {
        // Only meta-plates whose standard UID equals KmPlateInstance._sPlateUID_GOST_14918_80 read
        // the stored units. Every other meta-plate reports kilograms whatever is stored, and the
        // setter forwards to SetUnitsMeasure.
        UnitsOfMeasureForPlate val = UnitsOfMeasureForPlate.ByKilograms;
        if (StdPartUID == KmPlateInstance._sPlateUID_GOST_14918_80)
          if (m_McPrjNode != null)
            val = (UnitsOfMeasureForPlate)((int)this.PrjNode.ObjectProperties.GetValueEx("unitsMeas", 0));

        return val;
      }
      set
      {
        SetUnitsMeasure(value);
      }
    }
    //-------------------------------------------
    /// <summary>
    /// Задать новый тип учета детали
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool SetAccountAsType(string strNewLocalizedType)
    {
      // The argument is a localized type name that must exist in the project. The node stores the
      // matching sub-type ID, and AccountAsType translates it back to a localized name when read.
      if (m_McPrjNode == null || string.IsNullOrEmpty(strNewLocalizedType))
        return false;
      KmProject prj = this.Project;
      if (!prj.HasObjectTypeByLocalizedName(strNewLocalizedType))
        return false;

      // Both sides are localized strings, so re-selecting the current choice returns true without
      // writing.
      if (this.AccountAsType == strNewLocalizedType)
        return true;

      string strNewSubTypeID = prj.GetSubTypeIDByLocalisedObjNameType(strNewLocalizedType);
      this.PrjNode.ObjectProperties["accountAsType"] = strNewSubTypeID;
      return true;
    }
    //---------------------------
    public bool SetObjectType(string strNewType)
    {
      // Validates the localized name the same way as SetAccountAsType and then stores the new type
      // ID. Because the position prefix depends on the type, it then renumbers the part inside the
      // host group: it collects the position numbers of the group's other meta objects of the new
      // type and lets KmUtil.FindMinFreePosNumber pick a number from them. It writes prefix plus
      // number to "prtpos"; with a prefix X and a chosen number 3 the stored value is "X3".
      if (m_McPrjNode == null || string.IsNullOrEmpty(strNewType))
        return false;
      KmProject prj = this.Project;
      if (!prj.HasObjectTypeByLocalizedName(strNewType))
        return false;

      if (LocalizedObjTypeName == strNewType)
        return true;

      string strNewTypeID = prj.GetSubTypeIDByLocalisedObjNameType(strNewType);
      this.PrjNode.ObjectProperties["objType"] = strNewTypeID;

      KmGroup grp = this.HostGroup;
      if (grp != null && prj != null)
      {
        List<int> iAlreadyInUse = new List<int>();
        List<IKmGenericMetaObj> grplates = grp.GetContainingKmMetaObjects("metaplates", "metaplate", strNewTypeID);
        // Remove relies on the ID-based Equals, so this meta-plate's own old number is not counted
        // as already in use.
        grplates.Remove(this);
        iAlreadyInUse = new List<int>();
        foreach (IKmGenericMetaObj el in grplates)
        {
          iAlreadyInUse.Add(el.PartPositionNumber);
        }
        int newPos = KmUtil.FindMinFreePosNumber(iAlreadyInUse);
        string strNewPrefix = prj.GetPrefixByObjectTypeID(strNewTypeID);
        string strNewPos = strNewPrefix + newPos.ToString();

        this.PrjNode.ObjectProperties["prtpos"] = strNewPos;
      }
      // The type change does not raise the dirty flag. Unless the flag was already set, this only
      // flags and re-modifies the existing instances so they pick up the new type and position.
      TryModifyAllObjs();

      return true;
    }
    //---------------------------
    public string BoundObjGroupName
    {
      // Name of the node group under the meta-plate that lists its bound plate nodes.
      // GetBoundPlates, UnbindPlate and _SetModified all locate that group through it.
      get { return "BoundPlates"; }
    }
    //------------
    public IKmGenericMetaObj CreateNewKmMetaObject(McPrjNode prjNode)
    {
      return new KmMetaPlate(prjNode);
    }
    //--------------
    public List<string> GetPropsToSyncForMetaObj()
    {
      // The same property list drives both copy directions: meta-plate to plate in _UpdatePlate,
      // and plate to meta-plate in UpdateByTemplate.
      return KmProjAdapter._getPropsToSyncForMetaPlate();
    }
    //-------------------
    public bool TryGetSubType(out RfElementType.RfTypeData subType)
    {
      return KmMetaObject.TryGetSubType(this, out subType);
    }
    //--------------
    public bool UpdateObjects(IKmGenericObj obj)
    {
      // An argument that is not a KmPlate becomes null, which _UpdatePlate rejects with false. A
      // real plate is synced with its instances updated immediately.
      KmPlate pl = obj as KmPlate;
      return _UpdatePlate(pl, true);
    }
    //--------------
    public bool UpdateObjects()
    {
      // Full update with immediate instance updates; see UpdatePlates for what happens when the
      // dirty flag is clear.
      return UpdatePlates();
    }
    //----------------------------------------------------
    public List<McInsertionNode> GetInsertions()
    {
      // Concatenates the insertions of every bound plate in group order. An exception stops the
      // loop and the insertions gathered so far are still returned.
      List<McInsertionNode> instNodes = new List<McInsertionNode>();
      try
      {
        List<KmPlate> plates = GetBoundPlates(false);

        foreach (KmPlate pl in plates)
        {
          List<McInsertionNode> list = pl.GetInsertions();
          instNodes.AddRange(list);
        }
      }
      catch { }

      return instNodes;
    }
    //--------------------------------------------------
    public List<IKmGenericObjInst> GetGenericInstances(bool bOpenDocs)
    {
      List<IKmGenericObjInst> res = new List<IKmGenericObjInst>();

      List<KmPlateInstance> objs = GetInstances(bOpenDocs);
      res.AddRange(objs);

      return res;
    }
    //--------------------------------------------------
    /// <summary>
    /// Возвращает экземпляры деталий мета-детали (если bOpenDocs == true -> с загрузкой всех необходимых документов)
    /// </summary>
    /// <param name="bOpenDocs"></param>
    /// <returns></returns>
    public List<KmPlateInstance> GetInstances(bool bOpenDocs)
    {
      // bOpenDocs is passed on to each bound plate. As in GetInsertions, an exception ends the
      // loop and returns the partial list.
      List<KmPlateInstance> objs = new List<KmPlateInstance>();
      try
      {
        List<KmPlate> plates = this.GetBoundPlates(false);

        foreach (KmPlate pl in plates)
        {
          List<KmPlateInstance> list = pl.GetInstances(bOpenDocs);
          objs.AddRange(list);
        }
      }
      catch { }
      return objs;
    }
    //-----------------------------
    public bool Delete()
    {
      // Deletes the bound plates first, then erases this node and clears the field, so later calls
      // behave as on an empty wrapper. It returns false without a node or when any step throws.
      try
      {
        if (m_McPrjNode == null)
          return false;

        McPrjNode edObj = this.PrjNode;

        List<KmPlate> plates = this.GetBoundPlates(false);
        foreach (KmPlate pl in plates)
          pl.Delete();

        edObj.Erase(false);
        m_McPrjNode = null;

        return true;
      }
      catch { }
      return false;
    }
    //------------------------------------------
    public bool DeletionProhibited
    {
      get 
      {
        bool val = false;
        if (m_McPrjNode != null)
          val = (bool)this.PrjNode.ObjectProperties.GetValueEx("blockDel", false);
        return val;
      }
      set 
      {
        if (m_McPrjNode == null)
          return;

        this.m_McPrjNode.ObjectProperties["blockDel"] = value;
      }
    }
    //---------------------------------
    /// <summary>
    /// Возвращает список деталей связанных с мета-деталью
    /// </summary>
    /// <returns></returns>
    public List<KmPlate> GetBoundPlates(bool bSingle)
    {
      // Wraps each item of the "BoundPlates" group as a KmPlate in group order. With bSingle the
      // result holds at most the first plate. The list is empty when there is no node or group, or
      // when the first item fails.
      List<KmPlate> plates = new List<KmPlate>();
      try
      {
        if (m_McPrjNode != null)
        {
          // id группы с деталями
          McNodeGroup prGroup = this.PrjNode.GetGroup(this.BoundObjGroupName);

          if (prGroup != null)
            foreach (McBasePrjNode item in prGroup.Items)
            {
              // Each group item is cast to a project node before wrapping; a failing cast lands in
              // the outer catch.
              McPrjNode prjNode = item.Cast<McPrjNode>();
              KmPlate plate = new KmPlate(prjNode);
              plates.Add(plate);
              if (bSingle)
                break;
            }
        }
      }
      catch { }

      return plates;
    }
    //----------------------------------
    /// <summary>
    ///  ID варианта стандарта для детали (свойство объекта)
    /// </summary>
    public long StdPartUID
    {
      // Convert.ToInt64 accepts whatever numeric type the property was stored as. The result is 0
      // without a node or without a "stduid" property.
      get
      {
        if (m_McPrjNode == null)
          return 0;

        long val = Convert.ToInt64(this.PrjNode.ObjectProperties.GetValueEx("stduid", 0));
        return val;
      }
    }
    //--------------------------------------
    public void ClearCountOverriding()
    {
      // Writing -1 is what IsCountOverriden reads as no override. The cached area is reset too
      // because CalculateArea multiplies by the count.
      if (m_McPrjNode == null)
        return;
      if (IsCountOverriden)
      {
        m_McPrjNode.ObjectProperties["prtcount"] = -1;
        ResetArea();
      }
    }
    //-------------------------------------------
    public bool IsCountOverriden
    {
      // Any stored "prtcount" of 0 or more counts as an override, and a missing property defaults
      // to -1. SetCount itself only ever writes values above zero.
      get
      {
        if (m_McPrjNode == null)
          return false;

        if ((int)this.PrjNode.ObjectProperties.GetValueEx("prtcount", -1) < 0)
          return false;

        return true;
      }
    }
    //-------------------------------------
    /// <summary>
    /// Назначение детали для учета в спецификации (локализованная строка)
    /// </summary>
    public string AccountAsType
    {
      // Resolution order: start from the raw objType ID. For the two standards
      // _sPlateUID_TU_36_26_11_5_89 and _sPlateUID_GOST_8568_77 the default becomes "Plate_1". A
      // stored "accountAsType" then overrides either default, and the result is localized through
      // the project. Without a node or project the unlocalized objType ID is returned.
      get
      {
        // первичное/по умолчанию значение
        string strVal = this.ObjectTypeID;

        if (m_McPrjNode == null)
          return strVal;

        KmProject prj = this.Project;
        if (prj == null)
          return strVal;

        // если стадарт на типовые печатные платы
        if (StdPartUID == KmPlateInstance._sPlateUID_TU_36_26_11_5_89 ||
            StdPartUID == KmPlateInstance._sPlateUID_GOST_8568_77 )
            strVal = "Plate_1";

        // значение из свойств
        strVal = (string)this.PrjNode.ObjectProperties.GetValueEx("accountAsType", strVal);
        // локализовать в случае необходимости
        strVal = prj.GetLocalizedObjectTypeByObjTypeID(strVal, false);
        return strVal;
      }
    }
    //-----------------------------------------
    /// <summary>
    /// Площадь всех деталий, м2 (значение хранится в свойствах объекта)
    /// </summary>
    public double AreaPlates
    {
      get
      {
        // "platesArea" acts as a cache, with -1 meaning not computed, which ResetArea writes. Any
        // value below zero within KmUtil.dTol triggers CalculateArea, which may also refill the
        // cache. The getter returns -1 when there is no node.
        double dVal = -1;
        if (m_McPrjNode == null)
          return dVal;

        dVal = (double)this.PrjNode.ObjectProperties.GetValueEx("platesArea", -1.0);
        if(Util.FLT(dVal, 0, KmUtil.dTol))
          dVal = CalculateArea();

        return dVal;
      }
    }
    //----------------------------------------
    /// <summary>
    /// Количество экземпляров на поверхности во всех листах деталировки за вычетом удаленных деталей
    /// </summary>
    /// <returns></returns>
    public int GetCount(bool bIncludeInSpecOnly)
    {
      // Defaults: this overload honours a count override; the parameterless one below also counts
      // only plates included in the specification.
      return GetCount(bIncludeInSpecOnly, false);
    }
    //-------------------------
    public int GetCount()
    {
	  return GetCount(true);
    }
    //---------------------------
    public int GetCount(bool bIncludeInSpecOnly, bool bWOCountOverriden)
    {
      // A stored override wins unless bWOCountOverriden asks to ignore it. Otherwise bound plates
      // are counted, either all of them or only those whose GetIncludeInSpec is true. Example: 3
      // bound plates, 2 of them included, no override: true gives 2 and false gives 3. With
      // "prtcount" set to 10, both give 10 unless bWOCountOverriden is true. Any exception yields
      // 0.
      int iCnt = 0;
      try
      {
        if (m_McPrjNode != null)
        {
          if (this.IsCountOverriden && !bWOCountOverriden)
          {
            iCnt = (int)this.PrjNode.ObjectProperties.GetValueEx("prtcount", 0);
          }
          else
          {
            List<KmPlate> plates = this.GetBoundPlates(false);

            if (plates != null)
            {
              if (bIncludeInSpecOnly)
              {
                foreach (KmPlate item in plates)
                {
                  if (item.GetIncludeInSpec())
                    iCnt++;
                }
              }
              else
              {
                iCnt = plates.Count;
              }
            }
          }
        }//if
      }
      catch
      {
        iCnt = 0;
      }

      return iCnt;
    }
    //--------------------------------------------
    /// <summary>
    /// Задать количество элементов в спецификации (переопределение)
    /// </summary>
    /// <param name="n"></param>
    /// <returns></returns>
    public bool SetCount(int n)
    {
      // Only a positive count becomes an override; to remove it use ClearCountOverriding. The area
      // cache is reset because it depends on the count. The dirty flag forces UpdatePlates to copy
      // properties to the plates, with deferred instance updates because the second argument is
      // false.
      if (m_McPrjNode != null && n > 0)
      {
        this.PrjNode.ObjectProperties["prtcount"] = n;
        m_bNeedUpdateObjects = true;
        this.ResetArea();
        UpdatePlates(KmGenericObjects.TypeObjUpdate.None, false);
        return true;
      }
      return false;
    }
    //--------------
    public void ResetArea()
    {
      // Writes the -1 sentinel so the next AreaPlates read recomputes the area.
      if (m_McPrjNode == null)
        return;
      this.PrjNode.ObjectProperties["platesArea"] = -1.0;
    }
    //-------------------------
    /// <summary>
    /// Пересчитывает и ставит площадь в атрибуты объекта (и возвращает ее)
    /// </summary>
    /// <returns></returns>
    public double CalculateArea()
    {
      // The area of one instance is multiplied by the spec count. GetBoundPlates(true) gives at
      // most one plate, and only its first instance is used, with documents opened. Example:
      // instance area 0.5 and count 4 give 2.0. Without any instance it returns 0 and writes
      // nothing. The cache is written only when KmProject.CanWriteToProj allows it.
      double dSumArea = 0.0;

      KmPlateInstance plate_inst = null;
      List<KmPlate> sortedPlates = GetBoundPlates(true);

      foreach (KmPlate pl in sortedPlates)
      {
        foreach (KmPlateInstance inst in pl.GetInstances(true))
        {
          plate_inst = inst;
          break;
        }
      }
      if (plate_inst == null)
        return dSumArea;

      dSumArea = plate_inst.GetPlateArea();
      int count = GetCount(true);
      dSumArea *= count;

      if (KmProject.CanWriteToProj)
        this.PrjNode.ObjectProperties["platesArea"] = dSumArea;

      return dSumArea;
    }
    //--------------
    public void ResetMassForInstances()
    {
      // Opens the needed documents so that every instance of every bound plate can reset its mass.
      List<KmPlateInstance> instances = this.GetInstances(true);

      foreach (KmPlateInstance inst in instances)
      {
        inst.ResetMass();
      }
    }
    //--------------
    /// <summary>
    /// Обновить свойство масса
    ///  
    /// </summary>
    /// <returns></returns>
    public void UpdateMass(KmPlateInstance plateInst = null)
    {
      // Stores the unit mass read from an instance in "plateMass", which is the base value
      // CalculateMass multiplies. Without a given instance the first instance is used, with
      // documents opened. With no instances at all the stored value stays as it was.
      if (m_McPrjNode == null)
        return;

      //массу берем из экземпляра
      if (plateInst == null)
      {
        List<KmPlateInstance> lstInst = this.GetInstances(true);
        if (lstInst.Count < 1)
          return;
        plateInst = lstInst[0];

      }
      double dMass = 0.0;
      dMass = plateInst.Mass;

      this.PrjNode.ObjectProperties["plateMass"] = dMass;

    }
    //---------------------
    public double CalculateMass()
    {
      return CalculateMass(false);
    }
    //----------------------
    public double CalculateMass(bool bOneObj)
    {
      // Returns 0 for a _sPlateUID_GOST_14918_80 plate counted in square meters. Otherwise the
      // stored unit mass is multiplied by GetCount() unless bOneObj is set. Example: plateMass
      // 12.5 and count 4 give 50.0; with bOneObj the result is 12.5.
      if (PrjNode == null)
        return 0;

      if (StdPartUID == KmPlateInstance._sPlateUID_GOST_14918_80
        && this.UnitsOfMeasure == UnitsOfMeasureForPlate.BySquareMeters)
          return 0.0;

      double dmass = (double)PrjNode.ObjectProperties.GetValueEx("plateMass", 0.0);

      if (!bOneObj)
      {
        int iCnt = GetCount();
        dmass *= iCnt;
      }

      return dmass;
    }
    //-------------------------------------
    #endregion

    #region Работа с редактором свойств

    public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
    {
      // One editor property is produced per stored node property. "plateMass" and "prtcount" go
      // through GetProperty so the editor shows the computed total mass and the effective count
      // instead of the raw stored values. All other properties are wrapped as stored and decorated
      // by _ApplyPropAttributes.
      exclusive = true;
      List<McDynamicProperty> props = new List<McDynamicProperty>();
      if (m_McPrjNode == null)
        return props;

      foreach (McProperty item in this.PrjNode.ObjectProperties)
      {
        KmProp prop = null;
        switch (item.Name)
        {
          case "plateMass":
            prop = this.GetProperty("plateMass") as KmProp;
            break;

          case "prtcount":
            prop = this.GetProperty("prtcount") as KmProp;
            break;

          default:
            prop = new KmProp(this, item);
            _ApplyPropAttributes(prop);
            break;
        }

        props.Add(prop);
      }

      return props;
    }
    //--------------------------------
    public McDynamicProperty GetProperty(string name)
    {
      // Named cases build properties whose values are computed by this class rather than read raw.
      // Any other name is wrapped from the node only if the node stores it; otherwise the result
      // is null.
      if (m_McPrjNode == null)
        return null;

      KmProp prop = null;

      switch (name)
      {
        case "accountAsType":
          prop = new KmProp(this, name, Strings.PlateAccountAsType, AccountAsType);
          KmProject prj = Project;
          if (prj != null)
          {
            // The choice list merges the localized PartKM subtype names for Plate, Column and
            // Profile.
            List<string> values = prj.GetLocalizedObjectTypesNamesByTypeID("PartKM", "Plate", false);
            values.AddRange(prj.GetLocalizedObjectTypesNamesByTypeID("PartKM", "Column", false));
            values.AddRange(prj.GetLocalizedObjectTypesNamesByTypeID("PartKM", "Profile", false));
            prop.SetValues(values);
          }
          // The browsable flag for this property depends on whether the integer parameter 30044,
          // read with default 0, equals 2.
          int valExt = RfUtil.GetPMInt32ParamOrDefault(30044, 0);
          prop.SetBrowsable((valExt == 2) ? 1 : -1);
          prop.SetReadOnly(-1);
          prop.SetCategory(Strings.BOM);
          break;

        case "platesArea":
          // Reading AreaPlates here may recompute the area and write it to the cache.
          prop = new KmProp(this, name, Strings.SurfaceAreaSquareMeters, AreaPlates);
          prop.SetCategory(Strings.BOM);
          prop.SetBrowsable(1);
          prop.SetReadOnly(1);
          break;

        case "objType":
          prop = new KmProp(this, name, Strings.ElementType, LocalizedObjTypeName);
          KmProject prj2 = Project;
          if (prj2 != null)
          {
            List<string> values = prj2.GetLocalizedObjectTypesNamesByTypeID("PartKM", "Plate", false);
            prop.SetValues(values);
          }
          prop.SetBrowsable(1);
          prop.SetReadOnly(-1);
          prop.SetCategory(Strings.BOM);
          break;

        case "_pos":
          // With no host group, or a group that shows plate position numbers, browsable is set to
          // 1. "prtpos" below gets -1 in exactly the case where "_pos" gets 1.
          prop = new KmProp(this, name, Strings.Position, AsmPosition);
          prop.SetCategory(Strings.BOM);
          if (this.HostGroup != null && !HostGroup.ShowPlatesPosNum)
            prop.SetBrowsable(-1);
          else
           prop.SetBrowsable(1);
          prop.SetReadOnly(-1);
          break;

        case "plateMStandard":
          prop = new KmProp(this, name, Strings.MaterialStandard, this.StandardOfMaterial);
          prop.SetCategory(Strings.Requisites);
          // Material standard gets browsable -1 for the _sPlateUID_GOST_14918_80 standard and 1
          // for any other.
          if (KmPlateInstance._sPlateUID_GOST_14918_80 == this.StdPartUID)
            prop.SetBrowsable(-1);
          else
            prop.SetBrowsable(1);
          prop.SetReadOnly(-1);
          break;

        case "plateMass":
          // "plateMass" shows the total (unit mass times count) and "plateMass1Obj" shows the unit
          // mass. Both go through CalculateMass, so both are 0 for square-meter accounting.
          prop = new KmProp(this, name, Strings.AsmOccTotalMass, CalculateMass());
          prop.SetCategory(Strings.BOM);
          prop.SetReadOnly(1);
          break;

        case "plateMass1Obj":
          prop = new KmProp(this, name, Strings.UnitWeightKg, CalculateMass(true));
          prop.SetCategory(Strings.BOM);
          prop.SetReadOnly(1);
          break;

        case "prtpos":
          // Shows the position with its suffix. Browsable is only ever set to -1 here, when the
          // host group shows plate position numbers, and is otherwise left unset.
          prop = new KmProp(this, name, Strings.ObjPropPartPosition, PartPosition);
          if (this.HostGroup != null && HostGroup.ShowPlatesPosNum)
            prop.SetBrowsable(-1);
          prop.SetCategory(Strings.BOM);
          prop.SetReadOnly(-1);
          break;

        case "prtcount":
          // Shows the effective count, so an override takes precedence over the number of bound
          // plates.
          prop = new KmProp(this, name, Strings.ObjPropCount, this.GetCount());
          prop.SetCategory(Strings.BOM);
          prop.SetReadOnly(-1);
          break;

        case "unitsMeas":
          {
            // The value is shown as the "кг" or "м2" string. The choice list is left off while
            // property sync or a template update is running. Browsable is 1 only for the
            // _sPlateUID_GOST_14918_80 standard.
            string strMeasure = ConvertUnitsMeasureToString(this.UnitsOfMeasure);
            prop = new KmProp(this, name, Strings.Consider, strMeasure);
            if (!KmProjAdapter.IsSyncPropsNow && !KmMetaPlate.IsUpdateByTemplatePlate)
            {
              List<string> measures = new List<string>();
              measures.Add(ConvertUnitsMeasureToString(UnitsOfMeasureForPlate.ByKilograms));
              measures.Add(ConvertUnitsMeasureToString(UnitsOfMeasureForPlate.BySquareMeters));
              prop.SetValues(measures);
            }
            prop.SetCategory(Strings.Requisites);
            prop.SetReadOnly(-1);
            prop.SetBrowsable(this.StdPartUID == KmPlateInstance._sPlateUID_GOST_14918_80 ? 1 : -1);
          }
          break;

        default:
          // Fetching the value with a null default checks that the property exists before the
          // McProperty itself is requested.
          if (this.PrjNode.ObjectProperties.GetValueEx(name, null) == null)// если нет такого свойства
            return null;
          McProperty property = this.PrjNode.ObjectProperties.GetProperty(name);
          if (property == null) // если нет такого свойства
            return null;

          prop = new KmProp(this, property);
          _ApplyPropAttributes(prop);
          break;
      }

      return prop;
    }
    //--------------------
    private void _ApplyPropAttributes(KmProp prop)
    {
      // Sets display name, category, choice list and flags for each stored property name. The
      // final block sets read-only to 1 for any property marked EAProp_NonUnique. That overrides
      // earlier settings: "plateThickness" first gets -1 and then 1 because it is also marked
      // NonUnique.
      if (prop == null)
        return;
      string strName = prop.Name;
      switch (strName)
      {
        case "plateStdStandard":
          // The choices are the descriptions of the elements in the parametric cache section
          // selected by KmPlateInstance.TechFilterIndex.
          Dictionary<long, KmDbElementInfo> dic = KmMain.ParametricCache.GetElements4Section(KmPlateInstance.TechFilterIndex, false);
          prop.SetDisplayName(Strings.Standard);
          prop.SetCategory(Strings.Requisites);
          List<string> vals = new List<string>();
          foreach (var item in dic.Values)
            vals.Add(item.Description);
          prop.SetValues(vals);
          prop.SetExAttributes(ExAttributesProperties.EAProp_NonUnique);
          break;

        case "plateTypeDim":
          prop.SetDisplayName(Strings.DimensionType);
          // Lists the distinct "Designation" values of the current standard (StdPartUID). The
          // choice list is left unset when the cache returns null.
          List<string> lstDesignation = KmMain.ParametricCache.GetElementParamValuesList(StdPartUID, "Designation", McParametricCache.ListMode.Unique_NoSort);
          if (lstDesignation != null)
            prop.SetValues(lstDesignation);
          prop.SetExAttributes(ExAttributesProperties.EAProp_NonUnique);
          prop.SetCategory(Strings.Requisites);
          break;

        case "plateMaterial":
          if (KmPlateInstance._sPlateUID_GOST_14918_80 == this.StdPartUID)
            prop.SetBrowsable(-1);
          prop.SetDisplayName(Strings.Material);
          prop.SetCategory(Strings.Requisites);
          break;

        case "plateMStandard":
          prop.SetDisplayName(Strings.MaterialStandard);
          prop.SetCategory(Strings.Requisites);
          break;

        case "plateDensity":
          prop.SetDisplayName(Strings.MaterialDensity);
          prop.SetCategory(Strings.Requisites);
          prop.SetReadOnly(1);
          break;

        case "plateLength":
          prop.SetDisplayName(Strings.Length);
          prop.SetReadOnly(1);
          prop.SetExAttributes(ExAttributesProperties.EAProp_NonUnique);
          prop.SetCategory(Strings.Geometry);
          break;

        case "plateWidth":
          prop.SetDisplayName(Strings.SchematicProfile_Width + ", мм");
          prop.SetReadOnly(1);
          prop.SetExAttributes(ExAttributesProperties.EAProp_NonUnique);
          prop.SetCategory(Strings.Geometry);
          break;

        case "plateThickness":
          prop.SetDisplayName(Strings.Thickness + ", мм");
          // Thickness values come from the "t" parameter of the current standard as strings and
          // are converted to doubles before they are offered.
          List<string> lstVal = KmMain.ParametricCache.GetElementParamValuesList(StdPartUID, "t", McParametricCache.ListMode.Unique_NoSort);

          if (lstVal != null)
          {
            List<double> lstValDbl = new List<double>();
            for (int i = 0; i < lstVal.Count; ++i)
              lstValDbl.Add( Util.ToDoubleEx(lstVal[i]));
            prop.SetValues(lstValDbl);
          }
          prop.SetReadOnly(-1);
          prop.SetExAttributes(ExAttributesProperties.EAProp_NonUnique);
          prop.SetCategory(Strings.Geometry);
          break;

        case "plateMarkNoteThickness":
          prop.SetBrowsable(-1);
          prop.SetReadOnly(1);
          break;

        case "plateMarkNotePosition":
          prop.SetBrowsable(-1);
          prop.SetReadOnly(1);
          break;

        case "plateArea":
          prop.SetDisplayName(Strings.Area + ", м2");
          prop.SetReadOnly(1);
          prop.SetCategory(Strings.Geometry);
          break;

        case "plateView":
          prop.SetDisplayName(Strings.View);
          List<string> types = new List<string>();
          // Offers five orientation names in the order Front, Left, Top, Right, Bottom.
          types.Add(KmPlate.PlateViewTypeToString(KmPlate.OrientationType.Front));
          types.Add(KmPlate.PlateViewTypeToString(KmPlate.OrientationType.Left));
          types.Add(KmPlate.PlateViewTypeToString(KmPlate.OrientationType.Top));
          types.Add(KmPlate.PlateViewTypeToString(KmPlate.OrientationType.Right));
          types.Add(KmPlate.PlateViewTypeToString(KmPlate.OrientationType.Bottom));
          prop.SetValues(types);
          prop.SetReadOnly(-1);
          prop.SetCategory(Strings.View);
          break;

        case "plateCntTyp":
          prop.SetDisplayName(Strings.View);
          List<string> cnttypes = new List<string>();
          cnttypes.Add(KmPlate.PlateCntTypeToString(KmPlate.ContourType.Rect));
          cnttypes.Add(KmPlate.PlateCntTypeToString(KmPlate.ContourType.Custom));
          prop.SetValues(cnttypes);
          prop.SetReadOnly(-1);
          prop.SetCategory(Strings.View);
          break;

        case "objInsAlignType":
          prop.SetDisplayName(Strings.Offsetting);
          List<string> lstAlign = new List<string>();
          // Offers nine alignment names; their order here is the order shown in the editor.
          lstAlign.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kCenter));
          lstAlign.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kLeftTop));
          lstAlign.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kLeftMiddle));
          lstAlign.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kLeftBottom));
          lstAlign.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kRightTop));
          lstAlign.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kRightMiddle));
          lstAlign.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kRightBottom));
          lstAlign.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kTopMiddle));
          lstAlign.Add(KmObject.AlignTypeToString(KmObject.KmAlignmentType.kBottomMiddle));
          prop.SetValues(lstAlign);
          prop.SetReadOnly(-1);
          prop.SetCategory(Strings.View);
          break;

        case "plateDesignation":
          prop.SetDisplayName(Strings.Title);
          prop.SetReadOnly(-1);
          prop.SetCategory(Strings.BOM);
          break;

        case "plateName":
          prop.SetDisplayName(Strings.PM_Designation);
          prop.SetReadOnly(-1);
          prop.SetCategory(Strings.BOM);
          break;

        case "plateMarkNoteType":
          prop.SetDisplayName(Strings.MarkDesignation);
          prop.SetReadOnly(-1);
          List<string> types2 = new List<string>();
          types2.Add(KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kNone));
          types2.Add(KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kPositionNote));
          prop.SetValues(types2);
          prop.SetCategory(Strings.Marking);
          break;

        case "plateMarkContentType":
          prop.SetDisplayName(Strings.MarkContent);
          prop.SetReadOnly(-1);
          List<string> lstTyp = new List<string>();
          lstTyp.Add(KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kDimensionType));
          lstTyp.Add(KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kThickness));
          prop.SetValues(lstTyp);
          prop.SetCategory(Strings.Marking);
          break;

        case "geom":
          prop.SetBrowsable(-1);
          break;

        default:
          break;
      }
      // Runs after every case, including the default, so the NonUnique rule applies regardless of
      // the switch outcome.
      if (m_McPrjNode != null)
      {
        if ((prop.ExtendedAtributes & ExAttributesProperties.EAProp_NonUnique) != 0)
          prop.SetReadOnly(1);
      }
    }

    //--------------
    public bool SetPropertyValue(string propName, object value, ref object extStoredVal)
    {
      // Any exception from the inner setter, such as a failed Convert or cast, is turned into
      // false.
      bool bRes = false;
      try
      {
        bRes = _SetPropertyValue(propName, value, ref extStoredVal);
      }
      catch
      {
        bRes = false;
      }
      return bRes;
    }
    //--------------------------------
    public bool _SetPropertyValue(string propName, object value, ref object extStoredVal)
    {
      // A null name or value is rejected. Named cases delegate to their dedicated setters and copy
      // the value to extStoredVal only on success.
      if (m_McPrjNode == null || propName == null || value == null)
        return false;

      switch (propName)
      {
        case "accountAsType":
          if (!this.SetAccountAsType(Convert.ToString(value)))
            return false;

          extStoredVal = value;
          return true;

        case "objType":
          if (!this.SetObjectType(Convert.ToString(value)))
            return false;

          extStoredVal = value;
          return true;

        case "_pos":
          if (!this.SetAsmPosition(Convert.ToInt32(value)))
            return false;

          extStoredVal = value;
          return true;

        case "prtpos":
          if (!this.SetPartPosition(Convert.ToString(value)))
            return false;

          extStoredVal = value;
          return true;

        case "plateMStandard":
          if (!this.SetStdOfMaterial(Convert.ToString(value), true))
            return false;

          extStoredVal = value;
          return true;

        case "prtcount":
          // Convert.ToInt32 throws on non-numeric input; the exception is caught by
          // SetPropertyValue.
          int iCnt = Convert.ToInt32(value);
          if (!this.SetCount(iCnt))
            return false;

          extStoredVal = value;
          return true;


        case "unitsMeas":
          // The cast requires a string value; any other type throws and is caught by
          // SetPropertyValue.
          if (!SetUnitsMeasure((string)value))
            return false;
          extStoredVal = value;
          return true;

        default:
          // A value equal to the stored one returns false without writing. "plateDesignation" and
          // "plateName" pass an empty string through their setters, which may replace it with a
          // computed default; that returned value is what ends up in extStoredVal. All other
          // properties are written as given, after which the flag is raised and the plates are
          // updated once, with deferred instance updates.
          object objVal = this.PrjNode.ObjectProperties.GetValueEx(propName, null);
          if (objVal != null && objVal.Equals(value))
            return false;

          if (propName == "plateDesignation")
            value = SetDesignation((string)value, false);
          else if (propName == "plateName")
            value = SetName((string)value, false);
          else
            this.PrjNode.ObjectProperties[propName] = value;

          m_bNeedUpdateObjects = true;
          extStoredVal = value;
          UpdatePlates(KmGenericObjects.TypeObjUpdate.None, false);
          return true;
      }
    }
    //--------------------
    #endregion

    #region Реализация IKmGenericMetaObject
    /// <summary>
    ///  Получить идентификатор объекта Node
    /// </summary>
    public Guid NodeID
    {
      // Returns Guid.Empty without a node; otherwise the node ID is converted to a Guid.
      get
      {
        if(m_McPrjNode == null)
          return Guid.Empty;
        return (Guid)this.m_McPrjNode.ID;
      }
    }
    public McObjectId ID
    {
      get
      {
        if (m_McPrjNode == null)
          return McObjectId.Null;
        return this.m_McPrjNode.ID;
      }
    }
    //-----------------------
    public bool UnbindPlate(KmPlate kmp)
    {
      // Removes the plate node from the "BoundPlates" group only; the plate node itself is not
      // erased. It returns true only when the group reported a successful removal.
      try
      {
        if (m_McPrjNode == null)
          return false;
        if (kmp == null || kmp.PrjNode == null)
          return false;

        // id группы с деталями
        McNodeGroup prGroup = this.PrjNode.GetGroup(this.BoundObjGroupName);
        if (prGroup == null)
          return false;

        if (prGroup.Items.Remove(kmp.PrjNode))
          return true;
      }
      catch { }

      return false;
    }
    //----------------------
    /// <summary>
    ///  обновить плиту (добавить/удалить СПГ и др.)
    /// </summary>
    /// <returns></returns>
    private bool _UpdatePlate(KmPlate kmp, bool bUpdateObjectImmediately)
    {
      // Copies the synced properties from the meta-plate node to the plate node. Instances are
      // touched only when at least one property was actually copied. With bUpdateObjectImmediately
      // each instance entity is opened and refreshed from its node. Otherwise the integer
      // "_plateSyncProp" on each object node is incremented, so the node changes without its
      // entity being opened. It returns true even when nothing was copied.
      try
      {
        if (m_McPrjNode == null || kmp == null || kmp.PrjNode == null)
          return false;

        if (KmProjAdapter.CopyProps_Specific(this.PrjNode, kmp.PrjNode, KmProjAdapter._getPropsToSyncForMetaPlate()) > 0)
        {
          List<McInsertionNode> list = kmp.GetInsertions();
          if (list == null)
            return false;

          foreach (McInsertionNode instNode in list)
          {
            List<McObjNode> objs = instNode.GetObjects();
            if (objs == null)
              continue;
            foreach (McObjNode pidAm in objs)
            {
              if (bUpdateObjectImmediately)
              {
                McDbEntity obj = pidAm.GetObject(false);
                if (obj != null)
                {
                  KmPlateInstance plInst = obj.Entity as KmPlateInstance;
                  KmProjAdapter.UpdatePlateInstFromNode(pidAm, plInst);
                }
              }
              else
              {
                int iProp = (int)pidAm.ObjectProperties.GetValueEx("_plateSyncProp", 0);
                pidAm.ObjectProperties["_plateSyncProp"] = ++iProp;
              }
            }
          }
        } // if CopyProps_Specific

        return true;
      }
      catch
      {

      }

      return false;
    }
    //----------------------
    public bool UpdateByTemplate(IKmGenericObjInst objInst, bool bUpdateAllReferences)
    {
      // Only KmPlateInstance arguments are handled; any other instance type returns false.
      if (objInst is KmPlateInstance)
      {
        KmPlateInstance instUpdated = objInst as KmPlateInstance;
        return UpdateByTemplate(instUpdated, bUpdateAllReferences);
      }

      return false;
    }
    //----------
    /// <summary>
    ///  обновить при создании нового экземпляра перекопированием всех свойств
    ///   из вновь созданного экземпляра в шаблонный!!!
    /// </summary>
    /// <param name="plateInst"></param>
    /// <returns></returns>
    public bool UpdateByTemplate(KmPlateInstance plateInst, bool bUpdateAllReferences)
    {
      // Works in the reverse direction of _UpdatePlate. The instance's object node is refreshed
      // from the entity. The synced properties are then copied from the plate node, the object
      // node's grandparent, up to this meta-plate node. If anything changed, _SetModified raises
      // the dirty flag, and with bUpdateAllReferences every bound plate receives the new values.
      try
      {
        if (m_McPrjNode == null || plateInst == null)
          return false;

        // узел для экземпляра
        McObjNode objNode = plateInst.DbEntity.ProjectNode;
        if (objNode == null)
          return false;

        // групповой узел детали для экземпляра
        McPrjNode grpNode = objNode.Parent.Parent;

        // Pending entity modifications are flushed first so that the queue status and the node
        // update below see the current entity state.
        if(plateInst.DbEntity.IsModified)
            plateInst.DbEntity.Update();

        bool wasupdated = false;
        // An entity whose update-queue status includes Added is passed to UpdateNode with the flag
        // set.
        if ((plateInst.DbEntity.UpdateStatusInQueue & (uint)MudCAD.McObjectManager.ObjectUpdateQueueStatus.Added) != 0)
            wasupdated = true;

        // обновить данные узла детали на основании экземпляра
        if (!objNode.UpdateNode(plateInst.DbEntity, wasupdated))
          return false;

        if (KmProjAdapter.CopyProps_Specific(grpNode, this.PrjNode, KmProjAdapter._getPropsToSyncForMetaPlate()) > 0)
        {
          _SetModified();
          if (bUpdateAllReferences)
          {
            KmMetaPlate.IsUpdateByTemplatePlate = true;
  		    // The static flag is raised before this call so that property building during the
  		    // update skips the units choice list. Because _SetModified has already set the dirty
  		    // flag, this copies values to all bound plates, including the plate the instance came
  		    // from.
  		    UpdatePlates();
          }
        }

        // The flag is cleared on the success path here and on the exception path below, so it
        // never stays raised after this method returns.
        KmMetaPlate.IsUpdateByTemplatePlate = false;
        return true;
      }
      catch { }
      
      KmMetaPlate.IsUpdateByTemplatePlate = false;
      return false;
    }
    //---------------------
    public bool UpdatePlates()
    {
      return UpdatePlates(KmGenericObjects.TypeObjUpdate.None, true);
    }
    //---------------------
    public void TryModifyAllObjs()
    {
      UpdatePlates(KmGenericObjects.TypeObjUpdate.TryModify, false);
    }
    //--------------------
    public bool UpdatePlates(KmGenericObjects.TypeObjUpdate typeUpd, bool bUpdateObjectsImmediatelly)
    {
      // With the dirty flag clear, type None sends Regenerate to each instance and TryModify sets
      // change flag 256U and calls TryModify(false) on each. Any other type does nothing, and this
      // path returns true. With the flag set, it is cleared before the loop, every bound plate is
      // synced through _UpdatePlate, and the result is false.
      if (!m_bNeedUpdateObjects)
      {
        // заставить выполнить пересчет своего графического предстваления
        if (typeUpd == KmGenericObjects.TypeObjUpdate.None)
        {
          foreach (KmPlateInstance item in this.GetInstances(false))
          {
            item.OnEvent(McEntity.Events.Regenerate, null);
          }
        }
        else if (typeUpd == KmGenericObjects.TypeObjUpdate.TryModify)
        {
          foreach (KmPlateInstance item in this.GetInstances(false))
          {
            item.DbEntity.AddChangesFlags(256U);
            item.TryModify(false);
          }
        }
        return true;
      }

      m_bNeedUpdateObjects = false;

      // обновить детали по умолчанию (если .. не обновлялись)
      try
      {
        List<KmPlate> plates = this.GetBoundPlates(false);
        foreach (KmPlate pl in plates)
        {
          // Instances are updated immediately when the type is Regenerate or the caller asked for
          // it; the non-short-circuit | gives the same result as || here.
          _UpdatePlate(pl, typeUpd == KmGenericObjects.TypeObjUpdate.Regenerate | bUpdateObjectsImmediatelly);
        }
      }
      catch { }

      return false;
    }
    //-------------
    private void _SetModified()
    {
      // Raises the dirty flag and then removes, from the host group's transferred-ID map, entries
      // whose value is this meta-plate's ID or one of its bound plates' IDs. At most one entry is
      // removed per ID, and the map is written back only if something was removed.
      this.m_bNeedUpdateObjects = true;
      McObjectId idMetaplate = this.PrjNode.ID;

      KmGroup grp = HostGroup;
      if (grp != null)
      {
        List<McObjectId> objIDs = new List<McObjectId>();
        objIDs.Add(idMetaplate);
        foreach (KmPlate el in GetBoundPlates(false))
          objIDs.Add(el.PrjNode.ID);

        bool bChanged = false;
        Dictionary<McObjectId, McObjectId> transferredIds = grp.GetTransferredIdsInfo();
        foreach (McObjectId item in objIDs)
        {
          foreach (KeyValuePair<McObjectId, McObjectId> kvp in transferredIds)
          {
            if (kvp.Value == item)
            {
              // The break right after Remove is required because enumeration of a Dictionary
              // cannot continue once the dictionary has been modified.
              transferredIds.Remove(kvp.Key);
              bChanged = true;
              break;
            }
          }
        }
        if (bChanged)
          grp.SetTransferredIdsInfo(transferredIds);
      }

    }
    #endregion

    #region Опериции с метаплитой

    /// <summary>
    /// Стандарт на материал детали
    /// </summary>
    public string StandardOfMaterial
    {
      get
      {
        string strRes = "";
        // Returns an empty string when there is no node or no stored "plateMStandard".
        if (m_McPrjNode != null)
          strRes = (string)this.PrjNode.ObjectProperties.GetValueEx("plateMStandard", strRes);

        return strRes;
      }
    }
    //-----------------------------
    public bool SetStdOfMaterial(string newVal, bool bNeedUpdateIns = false)
    {
      // An empty string is replaced by the string parameter 22001 before it is stored. With
      // bNeedUpdateIns only the dirty flag is raised; the plates receive the value on the next
      // UpdatePlates call, not here.
      if (m_McPrjNode == null)
        return false;

      if (newVal == string.Empty)
        newVal = McParamManager.GetStringParam(22001);

      this.PrjNode.ObjectProperties["plateMStandard"] = newVal;
      if (bNeedUpdateIns)
        _SetModified();

      return true;
    }
    //----------------------
    /// <summary>
    ///  Возвращает номер позиции для отображения в схематике
    /// </summary>
    public int AsmPosition
    {
      // The position shown in the schematic, read from "_pos"; 0 when there is no node or no
      // stored value.
      get
      {
        int val = 0;
        if (m_McPrjNode != null)
          val = (int)this.PrjNode.ObjectProperties.GetValueEx("_pos", 0);
        return val;
      }

    }
    //--------------------------------
    public static UnitsOfMeasureForPlate ConvertStringToUnitsMeasure(string strMeasure)
    {
      // Only the exact string "м2" maps to square meters; any other string, including one with
      // different spacing or case, means kilograms.
      UnitsOfMeasureForPlate unitsMeas = UnitsOfMeasureForPlate.ByKilograms;
      if (strMeasure == "м2")
        unitsMeas = UnitsOfMeasureForPlate.BySquareMeters;

      return unitsMeas;
    }
    //--------------------------------

    public static string ConvertUnitsMeasureToString(KmMetaPlate.UnitsOfMeasureForPlate measure)
    {
      string strMeasure = "кг";
      if (measure == KmMetaPlate.UnitsOfMeasureForPlate.BySquareMeters)
        strMeasure = "м2";

      return strMeasure;
    }
    //----------------------------------
    public bool SetUnitsMeasure(string strValue)
    {
      // Rejects null or empty text and otherwise converts it with ConvertStringToUnitsMeasure, so
      // unrecognized text selects kilograms.
      if (string.IsNullOrEmpty(strValue))
        return false;
      KmMetaPlate.UnitsOfMeasureForPlate measure = ConvertStringToUnitsMeasure(strValue);

      return SetUnitsMeasure(measure);
    }
    //----------------------------------
    public bool SetUnitsMeasure(UnitsOfMeasureForPlate value)
    {
      // The comparison goes through the UnitsOfMeasure getter, which reports kilograms for any
      // standard other than _sPlateUID_GOST_14918_80, so setting kilograms there returns true
      // without writing.
      if (m_McPrjNode == null)
        return false;
      if (this.UnitsOfMeasure == value)
        return true;

      this.PrjNode.ObjectProperties["unitsMeas"] = value;

      return true;
    }
    //-----------------------
    public bool SetAsmPosition(int iNewPos)
    {
      // Requires a host group. After SetPositionInAsm, AsmPosition is re-read so the part position
      // is synced only if the new number actually took. With prefix X and iNewPos 5, a syncing
      // group sets the part position to "X5", which SetPartPosition can still reject.
      if (m_McPrjNode == null)
        return false;

      if (AsmPosition == iNewPos)
        return true;

      KmGroup grp = HostGroup;
      if (grp == null)
        return false;

      KmGenericObjects.SetPositionInAsm(this, iNewPos);

      // синхронизоровать номер позиции детали с номером позиции в схематике
      if (grp.SyncPlateAsmPosAndPartPos && this.AsmPosition == iNewPos)
        SetPartPosition(PartPositionPrefix + iNewPos.ToString());

      return true;
    }
    //-------------------
    /// <summary>
    /// Номер позиции для метаплиты
    /// </summary>
    public int PartPositionNumber
    {
      get
      {
        // Extracts the number from PartPositionWS, which with the prefix hidden already holds only
        // the number.
        return KmMetaObject.GetNumberFromPosString(this.PartPositionWS, this);
      }
    }
    //---------------
    /// <summary>
    /// Возвращает префикс номера позиции
    /// </summary>
    public string PartPositionPrefix
    {
      get
      {
        // The prefix depends on the current object type, and is an empty string when there is no
        // project.
        KmProject prj = this.Project;
        if (prj != null)
          return prj.GetPrefixByObjectTypeID(this.ObjectTypeID);
        return "";
      }
    }
    //------------------
    /// <summary>
    /// Возвращает информацию об объекте в формате:
    /// 1: ПЛ-10х400х1000 С345/Б ГОСТ 19903
    /// </summary>
    /// <param name="strInfoName"></param>
    public string GetInfoName()
    {
      // BuildInfoName assigns the string only at its very end, so an exception leaves the empty
      // string.
      string strInfoName = string.Empty;
      try
      {
       BuildInfoName(ref strInfoName);
      }
      catch 
      {
      }

      return strInfoName;
    }
    //-----------------------
    public void BuildInfoName(ref string strInfoName)
    {
      // Joins the position with ": ", the designation of the first instance of the first bound
      // plate (documents opened, empty if none) and the material standard, separated by spaces
      // through KmUtil.BuildString.
      List<string> list = new List<string>();
      list.Add(this.PartPosition + ": ");

      string plateDesignat = "";
      List<KmPlate> plates = this.GetBoundPlates(true);
      if (plates.Count > 0)
      {
        List<KmPlateInstance> lstInsts = plates[0].GetInstances(true);
        if (lstInsts.Count > 0)
          plateDesignat = lstInsts[0].Designation;
      }
      list.Add(plateDesignat);

      list.Add(this.StandardOfMaterial);

      strInfoName = KmUtil.BuildString(list, " ");
    }

    public bool ShowPlatePrefix
    {
      get
      {
        // Without a host group the prefix is shown; otherwise it is shown exactly when the group
        // does not show plate position numbers.
        KmGroup hostGroup = this.HostGroup;
        if (hostGroup == null)
          return true;
        return !hostGroup.ShowPlatesPosNum;
      }
    }

    //---------------------
    /// <summary>
    /// Возвращает Часть обозначения позиции позиции для вывода без суффикса для учета типа и нумерации
    /// Номер позиции, который отображается в чертеже на полке "пикче выноски"
    /// </summary>
    public string PartPositionWS
    {
      get
      {
        // Returns the stored "prtpos" text unchanged when the prefix is shown; otherwise returns
        // only the number that KmMetaObject.GetNumberFromPosString extracts from it, as text.
        string strVal = "";
        if (m_McPrjNode == null)
          return strVal;

        strVal = (string)this.PrjNode.ObjectProperties.GetValueEx("prtpos", "");

        // Номер позиции, который отображается в чертеже на полке "пикче выноски"
        if (ShowPlatePrefix)
          return strVal;

        var strKmPos = KmMetaObject.GetNumberFromPosString(strVal, this); 
        return strKmPos.ToString();
      }
    }
    //---------------------
    /// <summary>
    /// Возвращает обозначение позиции позиции для вывода с учетом типа и нумерации
    /// </summary>
    public string PartPosition
    {
      get
      {
        // Appends the suffix from KmMetaObject.GetSuffix to the possibly prefix-less position.
        var strKmPos = this.PartPositionWS;
        strKmPos += KmMetaObject.GetSuffix(this);
        return strKmPos;
      }
    }
    //---------------
    /// <summary>
    /// Обновить префикс для номера позиции в обозначении позиции
    /// </summary>
    public void UpdatePartPosPrefix()
    {
      // Compares the prefix parsed from the displayed position with the one the current type
      // requires. Only on a difference does it rewrite "prtpos" with the new prefix and the same
      // number, then re-modify the instances.
      string oldPrefix = KmMetaObject.sGetPrefixByPartPos(this.PartPositionWS);
      string newPrefix = this.PartPositionPrefix;

      if (newPrefix != oldPrefix)
      {
        string strNewPos = newPrefix + this.PartPositionNumber.ToString();
        this.PrjNode.ObjectProperties["prtpos"] = strNewPos;
        TryModifyAllObjs();
      }
    }
    //------------
    /// <summary>
    /// Задает номер позиции для метаплиты с префиксом в обозначении
    /// </summary>
    /// <param name="strNewPos"></param>
    /// <returns></returns>
    public bool SetPartPosition(string strNewPos)
    {
      // With the prefix hidden, the input must parse as an integer of at least 1. Then the prefix
      // must match the object type, and the number must not equal the PartPositionNumber of any
      // meta-plate returned by the host group's GetContainingMetaPlates. Only then is "prtpos"
      // written, the schematic position synced if the group asks for it, and the instances
      // re-modified.
      if (!this.ShowPlatePrefix)
      {
        int iVal;
        if (!Int32.TryParse(strNewPos, out iVal))
          return false;
        if (iVal < 1)
          return false;
      }

      if (m_McPrjNode == null || strNewPos == null || strNewPos.Length == 0)
        return false;

      KmProject prj = this.Project;
      if (prj == null)
        return false;

      if (!KmMetaObject.sHasObjectTypeByTypeIdAndPrefix(strNewPos, this.ObjectTypeID, prj))
        return false;

      /// Проверка на уникальность
      int newPos = KmMetaObject.GetNumberFromPosString(strNewPos, this);

      KmGroup grp = this.HostGroup;
      if (grp != null)
      {
        List<KmMetaPlate> list = grp.GetContainingMetaPlates();
        foreach (KmMetaPlate mpl in list)
        {
          if (mpl.PartPositionNumber == newPos)
            return false;
        }
      }

      this.PrjNode.ObjectProperties["prtpos"] = strNewPos;

      if (grp.SyncPlateAsmPosAndPartPos && this.AsmPosition != newPos)
        KmGenericObjects.SetPositionInAsm(this, newPos);

      UpdatePlates(KmGenericObjects.TypeObjUpdate.TryModify, false);

      return true;
    }
    //---------------------------
    public object SetName(string newValue, bool bUpdatePlates)
    {
      // A null value is returned unchanged without writing. An empty value is replaced by the
      // standard name of the first instance, with documents not opened. If there is no instance,
      // null is returned and nothing is written. The returned value is what _SetPropertyValue
      // records as the stored editor value.
      if (m_McPrjNode == null || newValue == null)
        return newValue;

      if (newValue == String.Empty)// обнулить стандартное значение
      {
        List<KmPlateInstance> instances = this.GetInstances(false);
        if (instances == null || instances.Count == 0 || instances[0] == null)
          return null;

        string newPlateName = instances[0].GetStdStandard();
        newValue = newPlateName;
      }

      m_bNeedUpdateObjects = true;
      this.PrjNode.ObjectProperties["plateName"] = newValue;
      if (bUpdatePlates)
        UpdatePlates(KmGenericObjects.TypeObjUpdate.None, false);
      return newValue;
    }
    //---------------------
    public object SetDesignation(string newValue, bool bUpdatePlates)
    {
      // Mirrors SetName, except that for an empty value the first instance first recomputes its
      // designation and that result is stored.
      if (m_McPrjNode == null || newValue == null)
        return newValue;

      if (newValue == String.Empty)// обнулить стандартное значение
      {
        List<KmPlateInstance> instances = this.GetInstances(false);
        if (instances == null || instances.Count == 0 || instances[0] == null)
          return null;
        instances[0].UpdateDesignation();
        newValue = instances[0].Designation;
      }

      m_bNeedUpdateObjects = true;
      this.PrjNode.ObjectProperties["plateDesignation"] = newValue;

      if(bUpdatePlates)
        UpdatePlates(KmGenericObjects.TypeObjUpdate.None, false);

      return newValue;
    }
    //-----------------------------------------
    #endregion

  }
}
