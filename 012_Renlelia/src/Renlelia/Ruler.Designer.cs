using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;

namespace Renlelia {
	public class Ruler : UserControl {
		private string bigTick = "\x01C0"; //Длинный штрих
		private string smallTick = "\x00B7"; //Короткий штрих
		private Font font = new Font("Microsoft Sans Serif", 7.5f);
		private PaintEventArgs ePaintArgs;
		private Graphics graphics;
		private float offset;

		private int tickCount;
		private float remainder;

		private Bitmap ThumbImageUp = Ruler.rulerup;
		private Bitmap ThumbImageDown = Ruler.rulerdown;
		private Bitmap ThumbImageBoth = Ruler.rulerboth;

		private bool mouseEventThumbDown = false;
		private bool mouseEventThumbUp = false;
		private bool mouseEventThumbUp2 = false;
		private bool mouseEventThumbBoth = false;

		private float ThumbDownHeight;
		private float ThumbDownWidth;
		private float ThumbUpHeight;
		private float ThumbUpWidth;
		private float ThumbBothHeight;
		private float ThumbBothWidth;
		public RectangleF rect;

		public float SemiOffset { 
			get{
				return offset / 2;
			}
		}
		public float PixelsInCent;
		public float MinRulerStepInInches;

		private bool _thumbDownVisibility = true;
		private bool _thumbUpVisibility = true;
		private bool _thumbBothVisibility = true;
		private bool _thumbUp2Visibility = true;
		
		private PointF ThumbDown;
		public float DownPosition {
			get {
				return ThumbDown.X;
			}
			set {
				if (value != ThumbDown.X) {
					ThumbDown.X = value;
					Invalidate();
				}
			}
		}

		private PointF ThumbUp;
		public float UpPosition {
			get {
				return ThumbUp.X;
			}
			set {
				if (value != ThumbUp.X) {
					ThumbUp.X = value;
					BothPosition = value;
					Invalidate();
				}
			}
		}

		private PointF ThumbUp2;
		public float Up2Position {
			get {
				return ThumbUp2.X;
			}
			set {
				if (value != ThumbUp2.X) {
					ThumbUp2.X = value;
					Invalidate();
				}
			}
		}

		private PointF ThumbBoth;
		public float BothPosition {
			get {
				return ThumbBoth.X;
			}
			set {
				if (value != ThumbBoth.X) {
					ThumbBoth.X = value;
				}
			}
		}
		public bool ThumbDownVisibility {
			get {
				return _thumbDownVisibility;
			}
			set {
				if (value != _thumbDownVisibility) {
					_thumbDownVisibility = value;
					if (!_thumbDownVisibility) {
						ThumbBothVisibility = value;
					} else {
						Invalidate();
					}
				}
			}
		}
		public bool ThumbUpVisibility {
			get {
				return _thumbUpVisibility;
			}
			set {
				if (value != _thumbUpVisibility) {
					_thumbUpVisibility = value;
					Invalidate();
				}
			}
		}
		public bool ThumbBothVisibility {
			get {
				return _thumbBothVisibility;
			}
			set {
				if (value != _thumbBothVisibility) {
					_thumbBothVisibility = value;
					Invalidate();
				}
			}
		}
		public bool ThumbUp2Visibility {
			get {
				return _thumbUp2Visibility;
			}
			set {
				if (value != _thumbUp2Visibility) {
					_thumbUp2Visibility = value;
					Invalidate();
				}

			}
		}

		public void InitGraphicElements(float rectWidth) {
			rect = new RectangleF(0, 5, rectWidth, 15);
			font = new Font("Microsoft Sans Serif", 7.5f);
			ThumbImageUp = Ruler.rulerup;
			ThumbUpHeight = ThumbImageUp.Height;
			ThumbUpWidth = ThumbImageUp.Width;
			ThumbImageDown = Ruler.rulerdown;
			ThumbDownHeight = ThumbImageDown.Height;
			ThumbDownWidth = ThumbImageDown.Width;
			ThumbImageBoth = Ruler.rulerboth;
			ThumbBothHeight = ThumbImageBoth.Height;
			ThumbBothWidth = ThumbImageBoth.Width;
			ThumbImageUp.MakeTransparent(Color.Black);
			ThumbImageDown.MakeTransparent(Color.Black);
			ThumbImageBoth.MakeTransparent(Color.Black);
			offset = TextRenderer.MeasureText(bigTick, font).Width / 2f;
			graphics = CreateGraphics();
			PixelsInCent = (float)((double)graphics.DpiY / 2.54);
			MinRulerStepInInches = PixelsInCent / 4;
			rect.Width = rectWidth;
			tickCount = (int)(rect.Width / PixelsInCent);
			remainder = rect.Width % PixelsInCent;
		}
		public event EventHandler ThumbDownChanged = delegate { };
		public event EventHandler ThumbUpChanged = delegate { };
		public event EventHandler ThumbUp2Changed = delegate { };
		public event EventHandler ThumbBothChanged = delegate { };

		public Ruler() {
			InitializeComponent();
		}

		protected override CreateParams CreateParams {
			get {
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= 0x02000000;    //WS_EX_COMPOSITED;
				return cp;
			}
		}

		public void InitThumbPositionsDefault(){
			ThumbDown    = new PointF(rect.X + offset / 2, rect.Y);
			ThumbUp      = new PointF(rect.X + offset / 2, rect.Y + ThumbUpHeight);
			ThumbUp2     = new PointF((tickCount - 0.5f) * PixelsInCent + offset / 2, rect.Y + ThumbUpHeight);
			ThumbBoth    = new PointF(rect.X + offset / 2, rect.Y + 3 * (ThumbUpHeight / 2) + 1);
		}

		public void InitThumbPositions(float downPos,float upPos,float up2Pos) {
			ThumbUp2 = new PointF( up2Pos, 
								   rect.Y + ThumbUpHeight);
			ThumbUp2Changed(this, new EventArgs());
			if (upPos < 0 || upPos > up2Pos || upPos + downPos <= 0 || upPos + downPos > up2Pos){
				InitThumbPositionsDefault();
			}
			else{
				ThumbDown    = new PointF( upPos + downPos,
										   rect.Y);
				ThumbUp      = new PointF( upPos, 
									       rect.Y + ThumbUpHeight);
				ThumbBoth    = new PointF( upPos, 
										   rect.Y + 3 * (ThumbUpHeight / 2));
				ThumbUp2     = new PointF( up2Pos, 
										   rect.Y + ThumbUpHeight);

			}
			Invalidate();
		}

		private void DrawBorder() {
			Pen borderPen = new Pen(new SolidBrush(Color.LightGray), 0.2f);
			graphics.DrawLine(borderPen, new PointF(rect.X, rect.Y), new PointF(rect.Right, rect.Y));
			graphics.DrawLine(borderPen, new PointF(rect.X, rect.Bottom), new PointF(rect.Right, rect.Bottom));
			graphics.DrawLine(borderPen, new PointF(rect.X, rect.Y), new PointF(rect.X, rect.Bottom));
			graphics.DrawLine(borderPen, new PointF(rect.Right - 1, rect.Y), new PointF(rect.Right - 1, rect.Bottom));
		}

		protected override void OnPaint(PaintEventArgs e) {
			ePaintArgs = e;
			graphics = CreateGraphics();
			PixelsInCent = (float)((double)graphics.DpiY / 2.54);
			PointF tickPoint;
			SolidBrush blackBrush = new SolidBrush(Color.Black);
			SolidBrush whiteBrush = new SolidBrush(Color.White);
			graphics.FillRectangle(whiteBrush, rect);
			DrawBorder();
			tickCount = (int)(rect.Width / PixelsInCent);
			remainder = rect.Width % PixelsInCent;
			for (int i = 0; i < tickCount; i++) {
				if (i == 0) {
					tickPoint = new PointF(rect.X + i * PixelsInCent, rect.Y);
					graphics.DrawString(bigTick, font, blackBrush, tickPoint);
				}
				if (i >= 1) {
					String s = i.ToString();
					SizeF count = TextRenderer.MeasureText(s, font);
					tickPoint = new PointF(rect.X + i * PixelsInCent - count.Width / 2 + offset, rect.Y);
					graphics.DrawString(s, font, blackBrush, tickPoint);
				}

				tickPoint = new PointF(rect.X + i * PixelsInCent + PixelsInCent / 2, rect.Y);
				graphics.DrawString(bigTick, font, blackBrush, tickPoint);

				tickPoint = new PointF(rect.X + i * PixelsInCent + PixelsInCent / 4, rect.Y);
				graphics.DrawString(smallTick, font, blackBrush, tickPoint);

				tickPoint = new PointF(rect.X + i * PixelsInCent + 3 * (PixelsInCent / 4), rect.Y);
				graphics.DrawString(smallTick, font, blackBrush, tickPoint);
			}
			String numStr = tickCount.ToString();
			SizeF numSize = TextRenderer.MeasureText(numStr, font);
			float lastVisibleTick = tickCount * PixelsInCent;
			tickPoint = new PointF(rect.X + lastVisibleTick - numSize.Width / 2 + offset, rect.Y);
			graphics.DrawString(numStr, font, blackBrush, tickPoint);
			if (PixelsInCent / 4 < remainder) {
				tickPoint = new PointF(rect.X + lastVisibleTick + PixelsInCent / 4, rect.Y);
				graphics.DrawString(smallTick, font, blackBrush, tickPoint);
				if (PixelsInCent / 2 < remainder) {
					tickPoint = new PointF(rect.X + lastVisibleTick + PixelsInCent / 2, rect.Y);
					graphics.DrawString(bigTick, font, blackBrush, tickPoint);
					if (3 * (PixelsInCent / 4) < remainder) {
						tickPoint = new PointF(rect.X + lastVisibleTick + 3 * (PixelsInCent / 4), rect.Y);
						graphics.DrawString(smallTick, font, blackBrush, tickPoint);
					}
				}
			}
			if (_thumbDownVisibility) {
				graphics.DrawImage(ThumbImageDown, new PointF(ThumbDown.X - ThumbDownWidth / 2, ThumbDown.Y - ThumbDownHeight / 2));
			}
			if(_thumbUpVisibility){
				graphics.DrawImage(ThumbImageUp, new PointF(ThumbUp.X - ThumbUpWidth / 2, ThumbUp.Y - ThumbUpHeight / 2));
			}
			if(_thumbUp2Visibility){
				graphics.DrawImage(ThumbImageUp, new PointF(ThumbUp2.X - ThumbUpWidth / 2, ThumbUp2.Y - ThumbUpHeight / 2));
			}
			if(_thumbBothVisibility){
				graphics.DrawImage(ThumbImageBoth, new PointF(ThumbBoth.X - ThumbBothWidth / 2, ThumbBoth.Y - ThumbBothHeight / 2));
			}
			
			base.OnPaint(e);
		}

		public void Ruler_MouseDown(object sender, MouseEventArgs e) {
			if (e.X >= ThumbDown.X - ThumbDownWidth / 2 && e.X <= ThumbDown.X + ThumbDownWidth / 2 && e.Y >= ThumbDown.Y - ThumbDownHeight / 2 && e.Y <= ThumbDown.Y + ThumbDownHeight / 2
				&& _thumbDownVisibility) {
				mouseEventThumbDown = true;
			}

			if (e.X >= ThumbUp.X - ThumbUpWidth / 2 && e.X <= ThumbUp.X + ThumbUpWidth / 2 && e.Y >= ThumbUp.Y - ThumbUpHeight / 2 && e.Y <= ThumbUp.Y + ThumbUpHeight / 2
				&& _thumbUpVisibility) {
				mouseEventThumbUp = true;
			}

			if (e.X >= ThumbUp2.X - ThumbUpWidth / 2 && e.X <= ThumbUp2.X + ThumbUpWidth / 2 && e.Y >= ThumbUp2.Y - ThumbUpHeight / 2 && e.Y <= ThumbUp2.Y + ThumbUpHeight / 2
				&& _thumbUp2Visibility) {
				mouseEventThumbUp2 = true;
			}
			if (e.X >= ThumbBoth.X - ThumbBothWidth / 2 && e.X <= ThumbBoth.X + ThumbBothWidth / 2 && e.Y >= ThumbBoth.Y - ThumbBothHeight / 2 && e.Y <= ThumbBoth.Y + ThumbBothHeight / 2
				&& _thumbBothVisibility) {
				mouseEventThumbBoth = true;
			}
		}

		public void Ruler_MouseMove(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Left) {
				if (mouseEventThumbDown && e.X > offset / 2 && e.X < Width - PixelsInCent / 2) {
					float x = e.X % (MinRulerStepInInches);
					if (x < (MinRulerStepInInches)) {
						float down = e.X - x + offset / 2;
						if (down + PixelsInCent <= ThumbUp2.X){
							ThumbDown.X = down;
							ThumbDownChanged(this, new EventArgs());
						}
					} else {
						float down = e.X + ((MinRulerStepInInches) - x) + offset / 2;
						if (down + PixelsInCent <= ThumbUp2.X) {
							ThumbDown.X = down;
							ThumbDownChanged(this, new EventArgs());
						}
					}
					Invalidate();
				}
				if (mouseEventThumbUp && e.X > offset / 2 && e.X < Width - PixelsInCent / 2) {
					float y = e.X % (MinRulerStepInInches);
					if (y < (MinRulerStepInInches)) {
						float up = e.X - y + offset / 2;
						if (up + PixelsInCent <= ThumbUp2.X) {
							ThumbUp.X = up;
							ThumbUpChanged(this, new EventArgs());
							ThumbBoth.X = up;
						}
					} else {
						float up = e.X + ((MinRulerStepInInches) - y) + offset / 2;
						if (up + PixelsInCent <= ThumbUp2.X) {
							ThumbUp.X = up;
							ThumbUpChanged(this, new EventArgs());
							ThumbBoth.X = up;
						}
					}
					Invalidate();

				}

				if (mouseEventThumbUp2 && e.X > offset / 2 && e.X < Width - PixelsInCent / 2) {
					float up2 = e.X % (MinRulerStepInInches);
					if (up2 < (MinRulerStepInInches)) {
						float i = e.X - up2 + offset / 2;
						if (i - PixelsInCent >= ThumbDown.X && i - PixelsInCent >= ThumbUp.X) {
							ThumbUp2.X = i;
							ThumbUp2Changed(this, new EventArgs());
						}
					} else {
						float i = e.X + ((MinRulerStepInInches) - up2) + offset / 2;
						if (i - PixelsInCent >= ThumbDown.X && i - PixelsInCent >= ThumbUp.X) {
							ThumbUp2.X = i;
							ThumbUp2Changed(this, new EventArgs());
						}
					}
					Invalidate();
				}

				if (mouseEventThumbBoth && e.X > offset / 2 && e.X < Width - PixelsInCent / 2) {
					float both = e.X % (MinRulerStepInInches);
					if (both < (MinRulerStepInInches)) {
						float down = ThumbDown.X - ThumbUp.X + e.X - both + offset / 2;
						float up = e.X - both + offset / 2;
						if (down >= offset / 2 - MinRulerStepInInches && down + PixelsInCent <= ThumbUp2.X && up >= offset / 2 - (MinRulerStepInInches) && up + PixelsInCent <= ThumbUp2.X) {
							ThumbDown.X = down;
							ThumbUp.X = up;
							ThumbBoth.X = up;
							ThumbBothChanged(this, new EventArgs());
						}
					} else {
						float down = ThumbDown.X - ThumbUp.X + e.X + ((MinRulerStepInInches) - both) + offset / 2;
						float up = e.X + ((MinRulerStepInInches) - both) + offset / 2;
						if (down >= offset / 2 - MinRulerStepInInches && down + PixelsInCent <= ThumbUp2.X && up >= offset / 2 - (MinRulerStepInInches) && up + PixelsInCent <= ThumbUp2.X) {
							ThumbDown.X = down;
							ThumbUp.X = up;
							ThumbBoth.X = up;
							ThumbBothChanged(this, new EventArgs());
						}
					}
					Invalidate();
				}
			}
		}

		public void Ruler_MouseUp(object sender, MouseEventArgs e) {
		    mouseEventThumbDown = false;
			mouseEventThumbUp = false;
			mouseEventThumbBoth = false;
			mouseEventThumbUp2 = false;
		}



		protected override void OnResize(EventArgs e) {
			rect.Width = Width;
			tickCount = (int)(rect.Width / PixelsInCent);
			ThumbUp2 = new PointF((tickCount - 1) * PixelsInCent + offset / 2, rect.Y + ThumbUpHeight);
			ThumbUp2Changed(this, new EventArgs());
			if (ePaintArgs != null) {
				OnPaint(ePaintArgs);
			}
			base.OnResize(e);
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private IContainer components;

		private void InitializeComponent() {
			SuspendLayout();
			AutoScaleDimensions = new SizeF(6.0F, 13.0F);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.Transparent;
			Name = "RichEdit_Ruler";
			Size = new Size(150, 30);
			ResumeLayout(false);
			MouseDown += new MouseEventHandler(Ruler_MouseDown);
			MouseMove += new MouseEventHandler(Ruler_MouseMove);
			MouseUp += new MouseEventHandler(Ruler_MouseUp);

		}
		public delegate void EventHandler(Object sender, EventArgs args);

		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					ResourceManager temp = new ResourceManager("Renlelia.Ruler", typeof(Ruler).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}

		public static Bitmap rulerboth {
			get {
				object obj = ResourceManager.GetObject("rulerboth", resourceCulture);
				return ((Bitmap)(obj));
			}
		}

		public static Bitmap rulerdown {
			get {
				object obj = ResourceManager.GetObject("rulerdown", resourceCulture);
				return ((Bitmap)(obj));
			}
		}

		public static Bitmap rulerup {
			get {
				object obj = ResourceManager.GetObject("rulerup", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
	}
}
