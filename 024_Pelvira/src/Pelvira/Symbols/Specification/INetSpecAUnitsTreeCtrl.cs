/*
 * Contract for a disposable tree control of specification assembly units, created and destroyed
 * explicitly, positioned by Resize, linked to a callback and notified as assembly unit records
 * change.
 */
using Pelvira;
using System;
using System.Windows.Forms;

namespace Pelvira.Symbols.Specification;

public interface INetSpecAUnitsTreeCtrl : IDisposable
{
    void CreateControl();

    void DestroyControl();

    DialogResult Resize(int x, int y, int width, int height);

    void SetCallBackControl(McSpecAUnitsTreeCallBack specTreeCallback);

    IntPtr GetHandle();

    void Select_AssemblyUnit(McObjectId specObjID);

    /// <summary>
    /// Records are identified by the owning specification's id plus an integer record id.
    /// </summary>
    void On_AssemblyUnitRecord_Created(McObjectId specObjID, int auRecID);

    void On_AssemblyUnitRecord_Edited(McObjectId specObjID, int auRecID, int iFieldID);

    void On_AssemblyUnitRecord_Deleted(McObjectId specObjID, int auRecID);
}
