/*
 * Checks a building model against a list of rules and returns the findings as JSON. Initialize
 * stores the model access and callback, enables the C3D math modules, and runs a self-test that
 * builds a 300×200×100 box. CheckModel first deserializes the model script and fetches its BIM
 * items through the stored access. It then indexes the items by id and by common IFC type, and
 * works through each rule in turn. For each rule it fills a left and a right object list and sends
 * them to a Methods check chosen by the rule type; every check writes into one shared JsReport.
 * Initialize must run first, because CheckModel returns false while no access is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Bim;
using NetC3D;
using Newtonsoft.Json;
using McBimChecking.C3DNetWrapper;
using McBimChecking.C3DNetWrapper.CheckReport;

namespace McBimChecking {
  /// <summary>
  /// Tool for model checking
  /// </summary>	
  public class CheckTool : INetModelCheckTool, IDisposable {
    /// <summary>
    /// Passed unchanged as the tolerance argument to the min/max distance checks and to the
    /// projection-intersection check.
    /// </summary>
    const double m_TOLERANCE = 0;
    /// <summary>
    /// This pair is handed to ToolEnabler.EnableMathModules on every Initialize call.
    /// </summary>
    const string c3dCnvEnablingString = "YOUR_C3D_ENABLING_STRING";
    const string c3dConvDigitalSign = "YOUR_C3D_DIGITAL_SIGNATURE";
    /// <summary>
    /// Set by Initialize. CheckModel returns false while this is null.
    /// </summary>
    McNetModelAccess m_ModelAccess;
    McNetCallBack m_callback;

    /// <summary>
    /// Tool initialization
    /// </summary>
    /// <param name="access">Model access objects</param>
    /// <param name="callback">CallBack</param> 
    public bool Initialize(McNetModelAccess access, McNetCallBack callback) {
      m_ModelAccess = access;
      m_callback = callback;
      //Enable the usage of standard C3D solvers
      ToolEnabler.EnableMathModules(c3dCnvEnablingString, c3dConvDigitalSign);
      //Check the correct work of standard C3D solvers 
      CheckC3DCore();
      // The result depends only on access. Enabling the modules and the self-test run either way,
      // and their outcome does not change the return value.
      return (null != access);
    }
    /// <summary>
    /// Builds a box centred on the origin. The first point is the minimum corner and the next three
    /// are the ends of the edges that leave it along X, Y and Z. For example, (300, 200, 100) gives
    /// (-150,-100,-50), (150,-100,-50), (-150,100,-50) and (-150,-100,50). Returns whatever
    /// ElementarySolid puts in result, which can be null.
    /// </summary>
    public static MbSolid MakeBox(double xLen, double yLen, double zLen) {
      MbCartPoint3D_StdVector points = new MbCartPoint3D_StdVector();
      points.Add(new MbCartPoint3D(-xLen * 0.5, -yLen * 0.5, -zLen * 0.5));
      points.Add(new MbCartPoint3D(xLen * 0.5, -yLen * 0.5, -zLen * 0.5));
      points.Add(new MbCartPoint3D(-xLen * 0.5, yLen * 0.5, -zLen * 0.5));
      points.Add(new MbCartPoint3D(-xLen * 0.5, -yLen * 0.5, zLen * 0.5));
      MbSNameMaker sn = new MbSNameMaker();
      ElementaryShellType shellType = ElementaryShellType.Cube;
      MbSolid result = null;
      //ElementarySolid operation creates a simplest solids and shells such as sphere, cube, parallelepiped, cone, etc.
      ActionSolid.ElementarySolid(new MbElementarySolidParams(ref shellType, points, sn), out result);
      return result;
    }
    /// <summary>
    /// Function checks the correct work of integrated C3D solvers and C3D solvers based methods of C3D Modeler Lib
    /// In case of absence of corresponding lincence or lack of support, the model will not be created and correcponding 
    /// error message will be displayed.
    /// </summary>
    static void CheckC3DCore() {
      // An exception while building or measuring the box logs "Failed". A null solid or a size
      // mismatch logs nothing.
      try {
        //Create a cube with linear sizes 300 x 200 x 100
        MbSolid solid = MakeBox(300, 200, 100);
        if (null != solid) {
          //Use propertyes of MbSolid class to determine linear cube sizes
          MbCube cube = solid.cube;
          // The comparison uses exact double equality. The box spans -150..150, -100..100 and
          // -50..50, so each bounding length is expected to match its requested size exactly.
          if (cube.lengthX == 300 && cube.lengthY == 200 && cube.lengthZ == 100) {
            Log.Message("C3D Core check - OK");
          }
        }
      }
      catch {
        Log.ErrorMessage("C3D Core check - Failed");
      }
    }
    /// <summary>
    /// Method of checking IFC objects in model
    /// </summary>
    /// <param name="sModelScript">Building model in JSON</param>
    /// <param name="sRulesScript">Rules script in JSON</param>
    /// <param name="sReportScript">Checking report in JSON</param>
    /// <returns>On successful check return true</returns>
    public bool CheckModel(string sModelScript, string sRulesScript, out string sReportScript) {
      // Every early false return leaves this as "{}", so the out value is always parseable JSON.
      sReportScript = "{}";
      if (null == m_ModelAccess) {
        return false;
      }

      JsModelRoot modelScript = null;
      // A malformed model string is only logged here; the null check below then returns false.
      try {
        modelScript = JsonConvert.DeserializeObject<JsModelRoot>(sModelScript);
      }
      catch (Exception ex) {
        Log.ErrorMessage(ex.Message);
      }

      if (null == modelScript) {
        return false;
      }

      // An empty or null item set ends the check before the rules are read.
      var ifcItems = m_ModelAccess.GetBimItems(modelScript.models);
      if (null == ifcItems || 0 >= ifcItems.Count) {
        return false;
      }

      // Unlike the model string, this call is not inside a try block, so a deserialization
      // exception here reaches the caller.
      JsRuleRoot rulesScript = JsonConvert.DeserializeObject<JsRuleRoot>(sRulesScript);
      if (null == rulesScript) {
        return false;
      }

      // Builds two indexes. itemsById is keyed by the integer ids that rules reference.
      // itemsByCommonIfcType maps each common type to a dictionary whose Values are the items of
      // that type.
      Methods.CreateModelItems(ifcItems, out var itemsById, out var itemsByCommonIfcType);
      if (null == itemsById || null == itemsByCommonIfcType) {
        return false;
      }

      // A single report collects the findings of all rules, in rule order.
      var report = new JsReport();

      // Objects are chosen by priority. Ids given on both sides win, then IFC types given on both
      // sides, and otherwise one shared selection fills both lists.
      foreach (var rule in rulesScript.rules) {
        var ruleName = rule.Name;
        var ruleType = rule.Type;
        var objectsL = new List<ModelItem>();
        var objectsR = new List<ModelItem>();

        // Model names in the id dictionaries are not checked; only the integer id is looked up.
        // Ids not present in the model are skipped without notice.
        if (rule.ObjectIdsLeft.Any() && rule.ObjectIdsRight.Any()) {
          // В качестве объектов выбраны конкретные объекты моделей
          foreach (var isLeft in new bool[] {true, false}) {
            var dict = isLeft ? rule.ObjectIdsLeft : rule.ObjectIdsRight;
            var objects = isLeft ? objectsL : objectsR;
            foreach (var modelName in dict.Keys) {
              foreach (var objGuidHash in dict[modelName]) {
                if (itemsById.ContainsKey(objGuidHash)) {
                  objects.Add(itemsById[objGuidHash]);
                }
              }
            }
          }
        }
        else if (rule.ObjectIfcTypesLeft.Any() && rule.ObjectIfcTypesRight.Any()) {
          // В качестве объектов выбраны типы IFC сущностей
          List<ModelItem> objects = null;
          // Each type string is mapped to its common type, and every item of that type is added.
          // Two strings that map to the same common type add the same items twice.
          for (var k = 0; k < 2; k++) {
            var isLeft = (k == 0);
            var types = k == 0 ? rule.ObjectIfcTypesLeft : rule.ObjectIfcTypesRight;
            objects = isLeft ? objectsL : objectsR;
            foreach (var type in types) {
              var ifcType = Methods.DetermineIfcCommonType(type);
              if (itemsByCommonIfcType.ContainsKey(ifcType))
                objects!.AddRange(itemsByCommonIfcType[ifcType].Values);
            }
          }
        }
        else {
          // Объекты здесь и левой и правой группе - одинаковые, выбираем всё что есть
          if (rule.ObjectIdsLeft.Any()) {
            // This branch reads only left-side selections. Ids or types given only on the right
            // are not used. With no left ids and no left types, both lists take every item.
            foreach (var modelName in rule.ObjectIdsLeft.Keys) {
              foreach (var objGuidHash in rule.ObjectIdsLeft[modelName]) {
                if (itemsById.ContainsKey(objGuidHash)) {
                  objectsL.Add(itemsById[objGuidHash]);
                  // The same item goes into both lists, so pairwise checks compare the group with
                  // itself.
                  objectsR.Add(itemsById[objGuidHash]);
                }
              }
            }
          }
          else if (rule.ObjectIfcTypesLeft.Any()) {
            foreach (var type in rule.ObjectIfcTypesLeft) {
              var ifcType = Methods.DetermineIfcCommonType(type);
              if (itemsByCommonIfcType.ContainsKey(ifcType)) {
                objectsL.AddRange(itemsByCommonIfcType[ifcType].Values);
                objectsR.AddRange(itemsByCommonIfcType[ifcType].Values);
              }
            }
          }
          else {
            // Both variables end up referring to one list instance.
            objectsL = objectsR = itemsById.Values.ToList();
          }
        }

        // The rule needs exactly one parameter. A null parameter or value skips the rule. An
        // unparsable value makes CheckModel return false, and sReportScript stays "{}", dropping
        // the findings of earlier rules.
        if (ruleType== "MinDistance" && rule.Parameters.Count == 1) {
          if (rule.Parameters.First() != null && null != rule.Parameters.First().Value) {
            if (!Pelvira.Util.ToDoubleEx(rule.Parameters.First().Value, out var minDistance))
              return false;
            Methods.CheckMinDistance(report, ruleName, objectsL, objectsR, minDistance, m_TOLERANCE);
          }
        }
        else if (ruleType == "MaxDistance" && rule.Parameters.Count == 1) {
          if (rule.Parameters.First() != null && null != rule.Parameters.First().Value) {
            if (!Pelvira.Util.ToDoubleEx(rule.Parameters.First().Value, out var maxDistance))
              return false;
            Methods.CheckMaxDistance(report, ruleName, objectsL, objectsR, maxDistance, m_TOLERANCE);
          }
        }
        else if (ruleType == "PointOnLine" && rule.Parameters.Count == 11) {
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[0].Value, out var startIntervalLeft))
            return false;
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[1].Value, out var endIntervalLeft))
            return false;
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[2].Value, out var xOriginLeft))
            return false;
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[3].Value, out var yOriginLeft))
            return false;
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[4].Value, out var zOriginLeft))
            return false;
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[5].Value, out var dirXLeft))
            return false;
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[6].Value, out var dirYLeft))
            return false;
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[7].Value, out var dirZLeft))
            return false;
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[8].Value, out var radiusLeft))
            return false;
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[9].Value, out var minDistance))
            return false;
          if (!int.TryParse(rule.Parameters[10].Value, out var topologyId))
            return false;
          Methods.CheckPointOnLine(report, ruleName, startIntervalLeft, endIntervalLeft, xOriginLeft, yOriginLeft, zOriginLeft,
          dirXLeft, dirYLeft, dirZLeft, radiusLeft, minDistance);
        }
        else if (ruleType== "ObjectPointInObject") {
        }
        else if (ruleType== "ObjectsIntersection") {
          // Both checks run on the same pairs, one on solids and one on meshes. Each adds its own
          // findings to the report.
          Methods.CheckCollisionForIfcItemsBySolids(report, ruleName, objectsL, objectsR);
          Methods.CheckCollisionForIfcItemsByMeshes(report, ruleName, objectsL, objectsR);
        }
        else if (ruleType== "ObjectsFullInclusion") {
          // Коллизией считается только полное включение: элементы из списка objectsR полностью внутри первого объекта из списка objectsL
          if (objectsL.Any()) {
            // Only the first left item is the container. Any other left items are ignored.
            var container = objectsL.First();
            if (null != container && objectsR.Any()) {
              Methods.CheckIsItemFullyIncludeItems(report, ruleName, container, objectsR);
            }
          }
        }
        else if (ruleType== "ObjectPointInObjectProjection") {
        }
        else if (ruleType== "ObjectProjectionsIntersection" && rule.Parameters.Count == 3) {
          // The three parameters form the projection direction vector, x then y then z.
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[0].Value, out var x))
            return false;
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[1].Value, out var y))
            return false;
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[2].Value, out var z))
            return false;
          Methods.CheckCollisionForItemProjections(report, ruleName, objectsL, objectsR, new MbVector3D(x, y, z), m_TOLERANCE);
        }
        else if (ruleType== "ObjectProjectionFullInclusionInObjectProjection" && rule.Parameters.Count == 3) {
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[0].Value, out var x))
            return false;
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[1].Value, out var y))
            return false;
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[2].Value, out var z))
            return false;
          Methods.CheckIsContainerItemsProjectionFullyIncludeCheckableItemsProjection(report, ruleName, objectsL, objectsR, new MbVector3D(x, y, z));
        }
        else if (ruleType== "AttributeSumOfGoup" && rule.Parameters.Count == 1) {
          if (null!=rule.Parameters.First() && !string.IsNullOrWhiteSpace(rule.Parameters.First().Value)) {
            Methods.GetAttributeSumOfGroup(report, ruleName, objectsL, rule.Parameters.First().Value);
          }
        }
        else if (ruleType== "AreaAttributeSumOfGoup") {
          // Works on the left list only, as do the count, attribute-value and duplicate rules
          // below.
          Methods.GetAreaAttributeSumOfGoup(report, ruleName, objectsL);
        }
        else if (ruleType== "ObjectsCountInGroup") {
          Methods.ObjectsCountInGroup(report, ruleName, objectsL);
        }
        else if (ruleType== "ValueOfNumericAttribute" && rule.Parameters.Count == 5) {
          // The five parameters are the attribute name, the number of extra dimensions (an int),
          // the division factor, the minimum and the maximum. Any that is blank or unparsable ends
          // the check with false.
          var attributeName = rule.Parameters[0].Value;
          if (string.IsNullOrWhiteSpace(attributeName))
            return false;
          if (!int.TryParse(rule.Parameters[1].Value, out var extraDimensionsCount))
            return false;
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[2].Value, out var divisionFactor))
            return false;
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[3].Value, out var minimalValue))
            return false;
          if (!Pelvira.Util.ToDoubleEx(rule.Parameters[4].Value, out var maximalValue))
            return false;
          Methods.CheckValueOfNumericAttribute(report, ruleName, objectsL, attributeName, extraDimensionsCount, divisionFactor,
              minimalValue, maximalValue);
        }
        else if (ruleType== "ValueOfStringAttribute" && rule.Parameters.Count == 3) {
          var attributeName = rule.Parameters[0].Value;
          if (string.IsNullOrWhiteSpace(attributeName))
            return false;
          var value = rule.Parameters[1].Value;
          if (string.IsNullOrWhiteSpace(value))
            return false;
          // bool.TryParse accepts "true" or "false" in any letter case. The method receives the
          // negated flag, so "false" means the comparison ignores case.
          if (!bool.TryParse(rule.Parameters[2].Value, out var isMatchCase))
            return false;
          Methods.CheckValueOfStringAttribute(report, ruleName, objectsL, attributeName, value, !isMatchCase);
        }
        else if (ruleType== "AngleBetweenObjectsAxes") {
        }
        else if (ruleType== "DistanceBetweenObjectsAxes") {
        }
        else if (ruleType== "ObjectsDuplicate") {
          Methods.CheckDuplicate(report, ruleName, objectsL);
        }
        else if (ruleType== "AttributeNumberingSequence") {
        }
        else if (ruleType== "ObjectsInclusionInVolume") {
          // Checks the left objects against the right objects, which act as the volume.
          Methods.CheckIntersectionWithVolume(report, ruleName, objectsL, objectsR);
        }
      }

      // Serialized once, after every rule has run.
      sReportScript = JsonConvert.SerializeObject(report, Formatting.Indented);

      return true;
    }
    /// <summary>
    /// Does nothing; the class holds only references to the access and callback it was given.
    /// </summary>
    public void Dispose() {
    }
  }
}
