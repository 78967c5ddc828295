using System.Drawing;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Штриховка.
	/// </summary>
	internal class HatchNode : ArchNodeBase
	{
		public HatchNode(INodeStorage nodeStorage)
			: base(nodeStorage)
		{
		}

		public HatchNode(MaterialLayerNode owner)
			: base(owner)
		{
		}

		#region Hatch properties

		/// <summary>
		/// Угол поворота штриховки вокруг начала привязки (точки [0,0,0]).
		/// </summary>
		public double Angle
		{
			get { return GetProperty<double>(HatchPropertyName.Angle, 0); }
			set { SetProperty(HatchPropertyName.Angle, value); }
		}

		/// <summary>
		/// Масштаб элементов узора ( 1 - применяется масштаб, задаваемый в стиле штриха ).
		/// </summary>
		public double Scale
		{
			// Scale and Spacing default to 1, which the property comments describe as using the
			// value from the hatch style.
			get { return GetProperty<double>(HatchPropertyName.Scale, 1); }
			set { SetProperty(HatchPropertyName.Scale, value); }
		}

		/// <summary>
		/// Расстояние между линиями ( 1 - применяется расстояние, задаваемый в стиле штриха ).
		/// </summary>
		public double Spacing
		{
			get { return GetProperty<double>(HatchPropertyName.Spacing, 1); }
			set { SetProperty(HatchPropertyName.Spacing, value); }
		}

		/// <summary>
		/// Флаг смещения строк - сдвоенность узора ( false - расстояния, задаваемые в стиле штриха ).
		/// </summary>
		public bool IsTwinnedPattern
		{
			get { return GetProperty<bool>(HatchPropertyName.TwinnedPattern, false); }
			set { SetProperty(HatchPropertyName.TwinnedPattern, value); }
		}

		/// <summary>
		/// Имя узора.
		/// </summary>
		public string PatternName
		{
			get { return GetProperty<string>(HatchPropertyName.PatternName, null); }
			set { SetProperty(HatchPropertyName.PatternName, value); }
		}

		/// <summary>
		/// Цвет фона.
		/// </summary>
		public Color BackgroundColor
		{
			get { return Color.FromArgb(GetProperty(HatchPropertyName.BackgroundColor, 0)); }
			set { SetProperty(HatchPropertyName.BackgroundColor, value.ToArgb()); }
		}

		/// <summary>
		/// Тип штриховки
		/// </summary>
		public HatchStyle PatternStyle
		{
			get { return GetProperty<HatchStyle>(HatchPropertyName.PatternStyle, HatchStyle.Normal); }
			set { SetProperty(HatchPropertyName.PatternStyle, value); }
		}

		/// <summary>
		/// Тип штриховки
		/// </summary>
		public PatternType PatternType
		{
			get { return GetProperty<PatternType>(HatchPropertyName.PatternType, PatternType.UserDefined); }
			set { SetProperty(HatchPropertyName.PatternType, value); }
		}

		/// <summary>
		/// Точка привязки штриховки.
		/// В MultiCAD штриховка расчитывается так, чтобы начало узора лежало в точке с координатами X=0, Y=0.
		/// Для того, чтобы можно было штриховать любую область с одной и той же точкой привязки,
		/// свойство используется как смещение относительно точки [0.0, 0.0, 0.0].
		/// </summary>
		public Point3d? Origin
		{
			// When no origin is stored, the value is null, meaning the origin is automatic.
			get { return GetProperty<Point3d?>(HatchPropertyName.Origin, null); }
			set
			{
				if (value.HasValue)
				{
					SetProperty(HatchPropertyName.Origin, value.Value);
				}
				else
				{
					// Null removes the property instead of storing a null value, so a later read
					// returns the default.
					NodeStorage.RemovePrjProperty(HatchPropertyName.Origin);
				}
			}
		}

		#endregion

		/// <summary>
		/// These are persisted key names; changing them hides values that are already saved.
		/// </summary>
		private static class HatchPropertyName
		{
			public const string PatternName = "patternName";
			public const string PatternType = "patternType";
			public const string Scale = "scale";
			public const string TwinnedPattern = "twinnedPattern";
			public const string Angle = "angle";
			public const string Spacing = "spacing";
			public const string PatternStyle = "patternStyle";
			public const string BackgroundColor = "backgroundColor";
			public const string Origin = "origin";
		}
	}
}
