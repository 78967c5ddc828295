/*
 * Declares what a KM meta object adds to IGenericMetaObj: a node ID, part-position handling, a
 * factory building a counterpart for a project node, property syncing, updates from objects or
 * templates, mass calculation and access to its generic instances.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Projects;
using Pelvira.Symbols;
using System;
using System.Collections.Generic;

namespace McKM;

public interface IKmGenericMetaObj : IGenericMetaObj
{
    Guid NodeID {get;}
    string BoundObjGroupName { get; }
    string PartPositionPrefix { get; }
    bool SetPartPosition(string strNewPos);
    IKmGenericMetaObj CreateNewKmMetaObject(McPrjNode prjNode);
    List<string> GetPropsToSyncForMetaObj();
    bool UpdateObjects(IKmGenericObj obj);
    bool UpdateByTemplate(IKmGenericObjInst objInst, bool bUpdateAllReferences);
    double CalculateMass();
    void TryModifyAllObjs();
    List<IKmGenericObjInst> GetGenericInstances(bool bOpenDocs);
    void UpdatePartPosPrefix();
    bool SetObjectType(string newLocalizedType);
    /// <summary>
    /// The subtype comes back through the out parameter, alongside the bool result.
    /// </summary>
    bool TryGetSubType(out RfElementType.RfTypeData subType);

}
