/*
 * Declares numeric codes for rod and distribution reinforcement: anchor bends, marks, views,
 * calculation modes and projection sides, plus bit masks for axis parts and extra parameters.
 */
namespace Pelvira.ReinforcementsObsolete
{
	public enum AxisFlags
	{
		/// <summary>
		/// The start and end parts each take their own pair of bits, and each anchor value includes
		/// its extension bit, so StartAnker | EndAnker gives 0x3 | 0xC = 0xF, which equals Full.
		/// </summary>
		Full = 0xF,
		EndAnker = 0xC,
		EndExtension = 0x4,
		StartAnker = 0x3,
		StartExtension = 0x1,
		Body = 0
	}
}
namespace Pelvira.ReinforcementsObsolete
{
	public enum CalculationModes
	{
		byLength = 0x2,
		byRunningMeters = 0x1,
		byItems = 0
	}
}
namespace Pelvira.ReinforcementsObsolete
{
	public enum ClampClosuresTypes
	{
		Bisector = 0x3,
		Tangent = 0x2,
		Streight = 0x1,
		Open = 0
	}
}
namespace Pelvira.ReinforcementsObsolete
{
	/// <summary>
	/// Codes 1 to 4 note the position and codes 5 to 0xA note the diameter and class; each group
	/// then adds amount, step or length to the note.
	/// </summary>
	public enum DistributionMarkTypes
	{
		None = 0,
		NoteDiameterClassLengthStep = 0xA,
		NoteDiameterClassLength = 0x9,
		NoteDiameterClassAmountStep = 0x8,
		NoteDiameterClassStep = 0x7,
		NoteDiameterClassAmount = 0x6,
		NoteDiameterClass = 0x5,
		NotePositionAmountStep = 0x4,
		NotePositionStep = 0x3,
		NotePositionAmount = 0x2,
		NotePosition = 0x1
	}
}
namespace Pelvira.ReinforcementsObsolete
{
	public enum DistributionNoteTypes
	{
		Simple = 0,
		Chain = 0x2,
		Comb = 0x1
	}
}
namespace Pelvira.ReinforcementsObsolete
{
	public enum DistributionViews
	{
		Sketch = 0x2,
		Editing = 0x3,
		Full = 0,
		Edges = 0x1
	}
}
namespace Pelvira.ReinforcementsObsolete
{
	public enum ExtParamFlags
	{
		FailIfOutside = 0x1000,
		Ankers = 0x200,
		IntermediateSegments = 0x20,
		BaseSegments = 0x10,
		Side = 0x2,
		Axis = 0x1,
		Body = 0x100
	}
}
namespace Pelvira.ReinforcementsObsolete
{
	/// <summary>
	/// Each AM value is the A value of the same angle plus 4, so AM90 = 2 + 4 = 6.
	/// </summary>
	public enum RodAnkers
	{
		None = 0,
		AM180 = 0x8,
		AM135 = 0x7,
		AM90 = 0x6,
		AM45 = 0x5,
		A180 = 0x4,
		A135 = 0x3,
		A90 = 0x2,
		A45 = 0x1
	}
}
namespace Pelvira.ReinforcementsObsolete
{
	public enum RodMarkTypes
	{
		None = 0,
		NoteDiameterClassLength = 0x3,
		NoteDiameterClass = 0x2,
		NotePosition = 0x1
	}
}
namespace Pelvira.ReinforcementsObsolete
{
	public enum RodViews
	{
		Sketch = 0x3,
		Simple = 0,
		OutlineWithoutAxis = 0x4,
		Filled = 0x1,
		Outline = 0x2
	}
}
namespace Pelvira.ReinforcementsObsolete
{
	public enum SourceProjectionSides
	{
		Origin = 0x3,
		Right = 0x2,
		Middle = 0x1,
		Left = 0
	}
}
namespace Pelvira.ReinforcementsObsolete
{
	public enum ViewAreaModes
	{
		Sketch = 0x1,
		Full = 0
	}
}
