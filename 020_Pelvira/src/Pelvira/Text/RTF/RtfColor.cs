/*
 * Packs a color into one int: blue in the low byte, green above it, red above that, and the top
 * bit marking the "default" (unset) color. Equality, hashing and ToInt compare the whole int, so
 * Default is not equal to black even though both report R, G and B as zero. The implicit
 * conversions to and from the WPF Color drop the default bit.
 */
namespace Pelvira.Text.Rtf
{
	using System;
	using System.Windows.Media;

	/// <summary>
	/// 色を表現する構造体.
	/// </summary>
	public struct RtfColor
	{
		/// <summary>
		/// Only the top bit is set, so R, G and B all read 0 from this value.
		/// </summary>
		public static RtfColor Default = new RtfColor { _drgb = unchecked((int)0x80000000) };
		private const int DefMask = -2147483648;
		private int _drgb;

		public RtfColor(byte r, byte g, byte b)
		{
			this._drgb = (r << 16) | (g << 8) | b;
		}

		public RtfColor(int drgb)
		{
			this._drgb = drgb;
		}



		/// <summary>
		/// 赤成分を取得または設定する.
		/// </summary>
		public byte R
		{
			get
			{
				return (byte)(this._drgb >> 16);
			}
			set
			{
				// The mask keeps only green and blue, so setting any component also clears the
				// default bit; the G and B setters do the same with their own masks.
				this._drgb = (this._drgb & 0xFFFF) | (value << 16);
			}
		}

		/// <summary>
		/// 緑成分を取得または設定する.
		/// </summary>
		public byte G
		{
			get
			{
				return (byte)(this._drgb >> 8);
			}
			set
			{
				this._drgb = (this._drgb & 0xFF00FF) | (value << 8);
			}
		}

		/// <summary>
		/// 青成分を取得または設定する.
		/// </summary>
		public byte B
		{
			get
			{
				return (byte)this._drgb;
			}
			set
			{
				this._drgb = (this._drgb & 0xFFFF00) | value;
			}
		}

		/// <summary>
		/// デフォルトの色であるかどうかを取得または設定する.
		/// </summary>
		public bool IsDefault
		{
			get
			{
				return (this._drgb & RtfColor.DefMask) != 0;
			}
			set
			{
				if(value)
				{
					// Setting true throws away the components too, while setting false keeps them.
					this._drgb = RtfColor.DefMask;
				}
				else
				{
					this._drgb &= ~(RtfColor.DefMask);
				}
			}
		}



		public static implicit operator Color(RtfColor color)
		{
			return Color.FromRgb(color.R, color.G, color.B);
		}

		public static implicit operator RtfColor(Color color)
		{
			return new RtfColor(color.R, color.G, color.B);
		}

		public static bool operator ==(RtfColor color1, RtfColor color2)
		{
			return color1._drgb == color2._drgb;
		}

		public static bool operator !=(RtfColor color1, RtfColor color2)
		{
			return color1._drgb != color2._drgb;
		}

		public override bool Equals(object obj)
		{
			if(obj is RtfColor)
			{
				return _drgb == ((RtfColor)obj)._drgb;
			}

			return false;
		}

		public override int GetHashCode()
		{
			return _drgb;
		}

		public void Set(byte r, byte g, byte b)
		{
			_drgb = (r << 16) | (g << 8) | b;
		}

		public int ToInt()
		{
			return _drgb;
		}

		/// <summary>
		/// For example (255,128,0) gives "\red255\green128\blue0", and the default color gives an
		/// empty string, so its table entry is just the separator.
		/// </summary>
		public string ToRtf()
		{
			if(IsDefault)
			{
				return string.Empty;
			}
			else
			{
				return "\\red" + R + "\\green" + G + "\\blue" + B;
			}
		}

		public override string ToString()
		{
			if(IsDefault)
			{
				return "Default";
			}
			else
			{
				return String.Concat("R:", R, " G:", G, " B:", B);
			}
		}
	}
}
