namespace Pelvira.Architecture.FloorPlans
{
	/// <summary>
	/// Holds the floor-plan enumerations.
	/// </summary>
	internal class FloorPlansEnums
	{
		/// <summary>
		/// Тип дверей
		/// </summary>
		public enum IfcDoorTypeOperationEnum : byte
		{
			/// <summary>
			/// Опрерация: одна створка, открывается влево
			/// </summary>
			SINGLE_SWING_LEFT = 0,

			/// <summary>
			///Опрерация: одна створка, открытвается вправо 
			/// </summary>
			SINGLE_SWING_RIGHT = 1,

			/// <summary>
			/// Опрерация: двойные двери, одновременное открывание, одна левая створка
			/// </summary>
			DOUBLE_DOOR_SINGLE_SWING = 2,

			/// <summary>
			/// Опрерация: двойные двери, одновременное открывание, обе створки открываются влево
			/// </summary>
			DOUBLE_DOOR_SINGLE_SWING_OPPOSITE_LEFT = 3,

			/// <summary>
			/// Опрерация: двойные двери, одновременное открывание, обе створки открываются вправо
			/// </summary>
			DOUBLE_DOOR_SINGLE_SWING_OPPOSITE_RIGHT = 4,

			/// <summary>
			/// Опрерация: две створки, независимо открывается влево
			/// </summary>
			DOUBLE_SWING_LEFT = 5,

			/// <summary>
			/// Опрерация: две створки, независимо открывается вправо
			/// </summary>
			DOUBLE_SWING_RIGHT = 6,

			/// <summary>
			/// Опрерация: двойные двери, две створки, независимо открывается, обе створки открываются и закрываются одновременно
			/// </summary>
			DOUBLE_DOOR_DOUBLE_SWING = 7,

			/// <summary>
			/// Опрерация: одна створка, открывается вбок влево (сдвижная влево)
			/// </summary>
			SLIDING_TO_LEFT = 8,

			/// <summary>
			/// Опрерация: одна створка, открывается вбок вправо (сдвижная вправо)
			/// </summary>
			SLIDING_TO_RIGHT = 9,

			/// <summary>
			/// Опрерация: двойные двери с раодвижными створками
			/// </summary>
			DOUBLE_DOOR_SLIDING = 10,

			/// <summary>
			/// Опрерация: одна створка, складывается вбок влево (складывающиеся)
			/// </summary>
			FOLDING_TO_LEFT = 11,

			/// <summary>
			/// Опрерация: одна створка, складывается вбок вправо (складывающиеся)
			/// </summary>
			FOLDING_TO_RIGHT = 12,

			/// <summary>
			/// Опрерация: двойные двери с складывающимися створками
			/// </summary>
			DOUBLE_DOOR_FOLDING = 13,

			/// <summary>
			/// Опрерация: вращающаяся одностворчатая дверь
			/// </summary>
			REVOLVING = 14,

			/// <summary>
			/// Опрерация: дверь с рольставнем
			/// </summary>
			ROLLINGUP = 15,

			/// <summary>
			/// Опрерация: поворотная с фиксированной левой створкой
			/// </summary>
			SWING_FIXED_LEFT = 16,

			/// <summary>
			/// Опрерация: поворотная с фиксированной правой створкой
			/// </summary>
			SWING_FIXED_RIGHT = 17,

			/// <summary>
			/// Опрерация: пользовательская
			/// </summary>
			USERDEFINED = 18,

			/// <summary>
			/// Опрерация: не указана
			/// </summary>
			NOTDEFINED = 19
		}

		/// <summary>
		/// Варинат генерации стен
		/// </summary>
		public enum WallSegmentType
		{
			/// <summary>
			/// Линейные
			/// </summary>
			Linear,

			/// <summary>
			/// Криволинейные
			/// </summary>
			Arc
		}
	}
}
