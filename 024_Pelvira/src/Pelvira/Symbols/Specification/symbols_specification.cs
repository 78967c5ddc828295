/*
 * Declares the specification contracts and their codes. One contract is a tree control reached
 * through a window handle; it takes a callback and is told when assembly-unit records are created,
 * edited or deleted. The other contract is project-side: it adds leaders, gets the active
 * specification object and reports record changes. Enums give the codes for export targets, field
 * access, leader shapes, selections, standard fields, partitions and specification types.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Pelvira.Symbols.Specification
{
	public interface INetSpecObjectsTreeControl : IDisposable
	{
		void CreateControl();

		void DestroyControl();

		DialogResult Resize(int x, int y, int width, int height);

		void SetCallBackControl(McSpecObjectsTreeCallBack specTreeCallback);

		IntPtr GetHandle();

		void Select_AssemblyUnit(McObjectId specObjID);

		/// <summary>
		/// A record is named by the specification object that owns it plus an integer record id;
		/// the edit notification adds the id of the field that changed.
		/// </summary>
		void On_AssemblyUnitRecord_Created(McObjectId specObjID, int auRecID);

		void On_AssemblyUnitRecord_Edited(McObjectId specObjID, int auRecID, int iFieldID);

		void On_AssemblyUnitRecord_Deleted(McObjectId specObjID, int auRecID);
	}
}
namespace Pelvira.Symbols.Specification
{
	public interface INetSpecProjectInteract : IDisposable
	{
		[return: MarshalAs(UnmanagedType.U1)]
		bool AddLeader(McObjectId leaderID, McObjectId attachedID);

		/// <summary>
		/// bCreate is passed as a one-byte boolean; the result is an object id whether or not an
		/// object is created.
		/// </summary>
		McObjectId GetActiveSpecObjectID([MarshalAs(UnmanagedType.U1)] bool bCreate);

		void RecordCreated(McObjectId specObjID, int recordID);

		void RecordDeleted(McObjectId specObjID, int recordID);

		void RecordEdited(McObjectId specObjID, int recordID, int iFieldID);
	}
}
namespace Pelvira.Symbols.Specification
{
	public enum SpecExportEnum
	{
		tProject = 0x5,
		tCommon = 0x4,
		tDbf = 0x3,
		tTechnologiCS = 0x2,
		tExcel = 0x1,
		tAcad = 0,
		/// <summary>
		/// -1 marks no export target, below the target codes 0 to 5.
		/// </summary>
		tExpUndefined = -1
	}
}
namespace Pelvira.Symbols.Specification
{
	public enum SpecFieldAccess
	{
		fReadOnly = 0x1,
		fProtected = 0x2,
		fCallback = 0x5,
		fProtectedEdit = 0x4,
		fInternal = 0x3,
		fFullAccess = 0
	}
}
namespace Pelvira.Symbols.Specification
{
	public enum SpecLeaderHeadType
	{
		SL_HEAD_GB = 0x3,
		SL_HEAD_CIRCLE = 0x2,
		SL_HEAD_LINE = 0x1,
		SL_HEAD_NONE = 0
	}
}
namespace Pelvira.Symbols.Specification
{
	public enum SpecLeaderOrder
	{
		SL_ORDER_INVERSE = 0x2,
		SL_ORDER_STRAIGHT = 0x1,
		SL_ORDER_AUTO = 0
	}
}
namespace Pelvira.Symbols.Specification
{
	public enum SpecLeaderOrientation
	{
		SL_ORIENT_VERT = 0x1,
		SL_ORIENT_HORZ = 0
	}
}
namespace Pelvira.Symbols.Specification
{
	public enum SpecLeaderOriginType
	{
		SL_ORIGIN_NOLEADER = 0x2,
		SL_ORIGIN_POINT = 0x1,
		SL_ORIGIN_LINE = 0
	}
}
namespace Pelvira.Symbols.Specification
{
	public enum SpecSelectionType
	{
		tSelectRecordsUnitedInPerformace = 0x4,
		tSelectPositionPerformances = 0x3,
		tSelectWithPositions = 0x2,
		tSelectPartition = 0x1,
		tSelectAll = 0
	}
}
namespace Pelvira.Symbols.Specification
{
	public enum SpecStandartFields
	{
		iCount = 0x6,
		iFile = 0xC,
		/// <summary>
		/// iTechId stands apart at 0x3E7 (999), outside the 0 to 0x1B run of the other field codes,
		/// and codes 0xD, 0x14, 0x15 and 0x18 are not used.
		/// </summary>
		iTechId = 0x3E7,
		iAdditionalPartition = 0x1B,
		iDefaultPartition = 0x1A,
		iShowCount = 0x19,
		iTehReqVars = 0x17,
		iStdPartString = 0x16,
		iAttributes = 0x13,
		iSortOrder = 0x12,
		iFileLastModifyTime = 0x11,
		iTCHlParam = 0x10,
		iTCHlKod = 0xF,
		iTCHrUID = 0xE,
		iPerformance = 0xB,
		iMaterial = 0xA,
		iPurchase = 0x9,
		iMass = 0x8,
		iNote = 0x7,
		iName = 0x5,
		iMark = 0x4,
		iZone = 0x2,
		iFormat = 0x1,
		iPartition = 0,
		iPosition = 0x3
	}
}
namespace Pelvira.Symbols.Specification
{
	public enum SpecStandartPartitions
	{
		/// <summary>
		/// User partitions start at 0x64 (100), well above the standard partitions 0 to 7.
		/// </summary>
		ptnUserPartition = 0x64,
		ptnPackages = 0x7,
		ptnMaterials = 0x6,
		ptnOther = 0x5,
		ptnStandart = 0x4,
		ptnDetails = 0x3,
		ptnUnits = 0x2,
		ptnComplexes = 0x1,
		ptnDocumentation = 0
	}
}
namespace Pelvira.Symbols.Specification
{
	public enum SpecType
	{
		tSpcWiring = 0x4,
		tSpcLeader = 0x3,
		tSpcTypeB = 0x2,
		tSpcTypeA = 0x1,
		tSpcSimple = 0,
		/// <summary>
		/// -1 marks an undefined specification, so tSpcSimple, at 0, is the default value of the
		/// enum.
		/// </summary>
		tSpcUndefined = -1
	}
}
