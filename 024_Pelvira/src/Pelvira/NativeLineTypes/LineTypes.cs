using System;

namespace Pelvira.NativeLineTypes
{
  /// <summary>
  /// BYOBJECT is 0 and the default, SYSTEM_BYOBJECT is -1, and MAX_INDEX (80) is one past the last
  /// style, so valid styles run from 1 to 79.
  /// </summary>
  public enum LineTypes
  {
    /// <summary>
    /// Current linetype (defined by own link)
    /// </summary>
    BYOBJECT = 0,
    /// <summary>
    /// Defined by system
    /// </summary>
    SYSTEM_BYOBJECT = -1,
    /// <summary>
    /// No barrier
    /// </summary>
    BORDER_NO_BARRIER = 1,
    /// <summary>
    /// Rock barrier lower than one meter
    /// </summary>
    BORDER_ROCK_LESS_ONE_METER = 2,
    /// <summary>
    /// Rock barrier higher than one meter
    /// </summary>
    BORDER_ROCK_MORE_ONE_METER = 3,
    /// <summary>
    /// Stone barrier higher than one meter
    /// </summary>
    BORDER_BRICK_MORE_ONE_METER = 4,
    /// <summary>
    /// Metal barrier
    /// </summary>
    BORDER_METAL_FULL = 5,
    /// <summary>
    /// Metal barrier on rock foundation
    /// </summary>
    BORDER_METAL_ON_ROCK_FOUNDATION = 6,
    /// <summary>
    /// Metal barrier on stone foundation
    /// </summary>
    BORDER_METAL_ON_BRICK_FOUNDATION = 7,
    /// <summary>
    /// Metal barrier with rock colums
    /// </summary>
    BORDER_METAL_ON_ROCK_COLUMN = 8,
    /// <summary>
    /// Metal barrier with stone colums
    /// </summary>
    BORDER_METAL_ON_BRICK_COLUMN = 9,
    /// <summary>
    /// Wood barrier
    /// </summary>
    BORDER_WOOD_FULL = 10,
    /// <summary>
    /// Wood barrier on rock foundation
    /// </summary>
    BORDER_WOOD_ON_ROCK_FOUNDATION = 11,
    /// <summary>
    /// Wood barrier on stone foundation
    /// </summary>
    BORDER_WOOD_ON_BRICK_FOUNDATION = 12,
    /// <summary>
    /// Wood barrier with rock colums
    /// </summary>
    BORDER_WOOD_ON_ROCK_COLUMN = 13,
    /// <summary>
    /// Wood barrier with stone colums
    /// </summary>
    BORDER_WOOD_ON_BRICK_COLUMN = 14,
    /// <summary>
    /// Wicker fence
    /// </summary>
    BORDER_WICKER_FENCE = 15,
    /// <summary>
    /// Barbed wire fence
    /// </summary>
    BORDER_WICKER_FENCE_BARBED_WIRE = 16,
    /// <summary>
    /// Welded wire fabric fence
    /// </summary>
    BORDER_WICKER_FENCE_WIRE_FABRIC = 17,
    /// <summary>
    /// High voltage cable electrical line
    /// </summary>
    LINEOBJECT_CABLE_ELINE_HIGH_VOLTAGE = 18,
    /// <summary>
    /// Low voltage cable electrical line
    /// </summary>
    LINEOBJECT_CABLE_ELINE_LOW_VOLTAGE = 19,
    /// <summary>
    /// High voltage aerial electrical line
    /// </summary>
    LINEOBJECT_AIR_ELINE_HIGH_VOLTAGE = 20,
    /// <summary>
    /// Low voltage aerial electrical line
    /// </summary>
    LINEOBJECT_AIR_ELINE_LOW_VOLTAGE = 21,
    /// <summary>
    /// Surface water pipeline
    /// </summary>
    LINEOBJECT_WATER_PIPELINE_GROUND = 22,
    /// <summary>
    /// Underground water pipeline
    /// </summary>
    LINEOBJECT_WATER_PIPELINE_UNDERGROUND = 23,
    /// <summary>
    /// Surface gas pipeline
    /// </summary>
    LINEOBJECT_GAS_PIPELINE_GROUND = 24,
    /// <summary>
    /// Underground gas pipeline
    /// </summary>
    LINEOBJECT_GAS_PIPELINE_UNDERGROUND = 25,
    /// <summary>
    /// Surface drainage
    /// </summary>
    LINEOBJECT_DRAINAGE_GROUND = 26,
    /// <summary>
    /// Underground drainage
    /// </summary>
    LINEOBJECT_DRAINAGE_UNDERGROUND = 27,
    /// <summary>
    /// Gulley
    /// </summary>
    LINEOBJECT_DRAINAGE_GULLEY = 28,
    /// <summary>
    /// Hot water pipeline
    /// </summary>
    LINEOBJECT_HOT_WATER_PIPELINE = 29,
    /// <summary>
    /// Oil pipeline
    /// </summary>
    LINEOBJECT_OIL_PIPELINE = 30,
    /// <summary>
    /// Box
    /// </summary>
    LINEOBJECT_BOX = 31,
    /// <summary>
    /// Channel
    /// </summary>
    LINEOBJECT_CHANNEL = 32,
    /// <summary>
    /// Trestlework on pair concretes
    /// </summary>
    LINEOBJECT_TRESTLEWORK_ON_PAIR_CONCRETES = 33,
    /// <summary>
    /// Air communication line
    /// </summary>
    LINEOBJECT_AIR_COMMUNICATION_LINE = 34,
    /// <summary>
    /// Double line
    /// </summary>
    LINEOBJECT_DOUBLE_LINE = 35,
    /// <summary>
    /// Two Double lines (used for railway)
    /// </summary>
    LINEOBJECT_TWO_DOUBLE_LINES = 36,
    /// <summary>
    /// Casing
    /// </summary>
    LINEOBJECT_CASING = 37,
    /// <summary>
    /// Drain pipe
    /// </summary>
    LINEOBJECT_DRAIN_PIPE = 38,
    /// <summary>
    /// Drain network
    /// </summary>
    LINEOBJECT_DRAIN_NETWORK = 39,
    /// <summary>
    /// Drain boot
    /// </summary>
    LINEOBJECT_DRAIN_BOOT = 40,
    /// <summary>
    /// Slop
    /// </summary>
    LINEOBJECT_SLOPE = 41,
    /// <summary>
    /// Drinkable water pipeline
    /// </summary>
    LINEOBJECT_WATER_PIPELINE_DRINKABLE = 42,
    /// <summary>
    /// Surface technical water pipeline
    /// </summary>
    LINEOBJECT_WATER_PIPELINE_TECHNICAL = 43,
    /// <summary>
    /// Underground technical water pipeline
    /// </summary>
    LINEOBJECT_WATER_PIPELINE_ECONOMIC = 44,
    /// <summary>
    /// Domestic drainage
    /// </summary>
    LINEOBJECT_DRAINAGE_DOMESTIC = 45,
    /// <summary>
    /// Pressure drainage
    /// </summary>
    LINEOBJECT_DRAINAGE_PRESSURE = 46,
    /// <summary>
    /// Railway on new concrete sleepers
    /// </summary>
    PPR_IRON_ROAD_CONSTANT = 47,
    /// <summary>
    /// Railway on returned old concrete sleepers
    /// </summary>
    PPR_IRON_ROAD_RAISED = 48,
    /// <summary>
    /// Temporal railway
    /// </summary>
    PPR_IRON_ROAD_TEMPORAL = 49,
    /// <summary>
    /// Removed railway
    /// </summary>
    PPR_IRON_ROAD_REMOVED = 50,
    /// <summary>
    /// Temporal aerial line
    /// </summary>
    PPR_ELINE_TEMPORAL_AIR_HIGH_TOWER = 51,
    /// <summary>
    /// Temporal surface line
    /// </summary>
    PPR_ELINE_TEMPORAL_GROUND = 52,
    /// <summary>
    /// Temporal underground line
    /// </summary>
    PPR_ELINE_TEMPORAL_UNDERGROUND = 53,
    /// <summary>
    /// Isolated surface line
    /// </summary>
    PPR_ELINE_GROUND_CONTOUR = 54,
    /// <summary>
    /// Isolated conductor line
    /// </summary>
    PPR_ELINE_CONNECT_CONDUCTOR = 55,
    /// <summary>
    /// Temporal surface water pipeline
    /// </summary>
    PPR_WATER_PIPELINE_TEMPORAL_ECONOMIC = 56,
    /// <summary>
    /// Surface technical water pipeline
    /// </summary>
    PPR_WATER_PIPELINE_INDUSTRIAL = 57,
    /// <summary>
    /// Surface drinkable water pipeline
    /// </summary>
    PPR_WATER_PIPELINE_CONSTANT = 58,
    /// <summary>
    /// Surface hot constant pipeline
    /// </summary>
    PPR_WATER_PIPELINE_HOT_CONSTANT = 59,
    /// <summary>
    /// Surface hot industrial pipeline
    /// </summary>
    PPR_WATER_PIPELINE_HOT_INDUSTRIAL = 60,
    /// <summary>
    /// Temporal drainage
    /// </summary>
    PPR_DRAINAGE_TEMPORAL = 61,
    /// <summary>
    /// Industrial drainage
    /// </summary>
    PPR_DRAINAGE_INDUSTRIAL = 62,
    /// <summary>
    /// Constant drainage
    /// </summary>
    PPR_DRAINAGE_CONSTANT = 63,
    /// <summary>
    /// Constant gulley
    /// </summary>
    PPR_DRAINAGE_GULLEY = 64,
    /// <summary>
    /// Temporal underground fire control network
    /// </summary>
    PPR_FIRE_CONTROL_TEMPORAL_NETWORK = 65,
    /// <summary>
    /// Surface barrier of desighed construction
    /// </summary>
    PPR_BORDER_CONSTANT = 66,
    /// <summary>
    /// Surface barrier of temorary construction
    /// </summary>
    PPR_BORDER_RAISED = 67,
    /// <summary>
    /// Temporal barrier of desighed construction
    /// </summary>
    PPR_BORDER_TEMPORAL = 68,
    /// <summary>
    /// Barrier with additional large-scale inventory
    /// </summary>
    PPR_BORDER_INVENTORY = 69,
    /// <summary>
    /// Essential barrier of desighed construction
    /// </summary>
    PPR_BORDER_REMOVED = 70,
    /// <summary>
    /// Barrier of desighed construction along waterside
    /// </summary>
    PPR_BORDER_GROOVED = 71,
    /// <summary>
    /// Temporal warning area limiting line
    /// </summary>
    PPR_TECHNICS_CRANE_ZONE_WARNING_LINE = 72,
    /// <summary>
    /// Temporal probitted area limiting line
    /// </summary>
    PPR_TECHNICS_CRANE_ZONE_LIMITING_LINE = 73,
    /// <summary>
    /// Machine working path limiting line
    /// </summary>
    PPR_TECHNICS_MACHINE_WORKING_TRAVEL = 74,
    /// <summary>
    /// Machine idling path limiting line
    /// </summary>
    PPR_TECHNICS_MACHINE_IDLING_TRAVEL = 75,
    /// <summary>
    /// Undercraine lines
    /// </summary>
    PPR_TECHNICS_UNDERCRANE_LINES = 76,
    /// <summary>
    /// Text line
    /// </summary>
    ENGINEER_TEXT_LINE = 77,
    /// <summary>
    /// Width line
    /// </summary>
    ENGINEER_WIDTH_LINE = 78,
    /// <summary>
    /// Width round line
    /// </summary>
    ENGINEER_WIDTH_ROUND_LINE = 79,
    /// <summary>
    /// Maximum linetype index
    /// </summary>
    MAX_INDEX = 80,
  }
}
