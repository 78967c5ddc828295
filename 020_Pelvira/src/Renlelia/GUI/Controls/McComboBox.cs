/*
 * Owner-drawn, list-only ComboBox whose Mode fills Items with either colour swatches or
 * line-weight samples. Setting Mode raises ModeChanging, clears and refills Items, stores the new
 * mode and then raises ModeChanged. OnDrawItem renders each item by its type: a filled square plus
 * a name for a Color, a horizontal line of width Weight × LineWeightScale plus its number for a
 * LineWeight, and plain text for anything else. ColorValue and LineWeightValue read SelectedItem
 * back out and fall back to Color.Empty or NaN.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Renlelia.GUI.Controls
{
	/// <summary>
	/// ComboBox, способный отображать список цветов и линий разной ширины.
	/// </summary>
	public class McComboBox : ComboBox
	{
		/// <summary>
		/// Установка масштаба линий
		/// </summary>
		[Description("Масштаб образцов линий для элементов типа LineWeight.")]
		[DefaultValue(5.0)]
		public double LineWeightScale
		{
            get
            {
                return this.linewightScale;
            }
			
			// Zero or a negative value throws ArgumentOutOfRangeException, and an equal value is
			// ignored. The setter does not repaint; the new scale takes effect the next time items
			// are drawn.
			set
			{
                if (value <= 0)
                    throw new ArgumentOutOfRangeException();                
	       
                if (value != this.linewightScale)
                {
                    this.linewightScale = value;
                    this.OnLineWeightScaleChanged(this, new EventArgs());
                }
			}
		}

        public event EventHandler LineWeightScaleChanged;

        protected virtual void OnLineWeightScaleChanged(Object sender, EventArgs e) {
            if (LineWeightScaleChanged != null)
                LineWeightScaleChanged(sender, e);          
        }
		
		/// <summary>
		/// Returns NaN whenever the selection is not a LineWeight, including when nothing is
		/// selected or the box is in Color mode.
		/// </summary>
		public virtual double LineWeightValue
		{
			get
			{
                if (this.SelectedItem is LineWeight)
                    return (SelectedItem as LineWeight).Weight;
                else return double.NaN;
			}
		}

        #region Color

        /// <summary>
        /// Display names for special colours. Color equality compares name and known-colour state
        /// as well as ARGB, so FromArgb(255, 0, 0, 0) is a separate key from Color.Black.
        /// </summary>
        private static Dictionary<Color, string> ColorNames = new Dictionary<Color, string>();

        /// <summary>
        /// Sentinel colours that differ only in alpha (255, 254, 253, 252) over black.
        /// </summary>
        private static Color colorByLineType = Color.FromArgb(255, 0, 0, 0);
        private static Color colorByLayer = Color.FromArgb(254, 0, 0, 0);
        private static Color colorByBlock = Color.FromArgb(253, 0, 0, 0);
        private static Color colorByObject = Color.FromArgb(252, 0, 0, 0);
        private static Color ColorOther = Color.FromArgb(240, 0, 0, 0);

        /// <summary>
        /// Registers four sentinels under resource-string names and Color.Empty as "Нет".
        /// ColorOther is not added, so Color mode does not list it.
        /// </summary>
        static McComboBox()
        {
            ColorNames.Add(colorByBlock, Brilelio.Properties.Resources.IDS_ByBlock);
            ColorNames.Add(colorByLayer, Brilelio.Properties.Resources.IDS_ByLayer);
            ColorNames.Add(colorByObject, Brilelio.Properties.Resources.IDS_ByObject);
            ColorNames.Add(colorByLineType, Brilelio.Properties.Resources.IDS_ByLineType);
            ColorNames.Add(Color.Empty, "Нет");
        }

        /// <summary>
        /// Color.Empty is returned both when the selection is not a Color and when the Color.Empty
        /// item itself is selected, so callers cannot tell these two cases apart.
        /// </summary>
        public virtual Color ColorValue
        {
            get
            {
                if (this.SelectedItem is Color)
                    return (Color)this.SelectedItem;
                else return Color.Empty;
            }
        }

        #endregion

        /// <summary>
        /// Тип списка.
        /// </summary>
        public enum ComboBoxMode
        {
            Undefined = 0,
            Color = 1,
            LineWeight = 2
        }

        [DefaultValue(ComboBoxMode.Undefined)]
        public ComboBoxMode Mode
        {
            get {return this.mode ;}

            set {
                // Assigning the current mode does nothing: no events fire and Items is left
                // untouched. Both events receive the same EventArgs instance.
                if (value != this.mode)
                {  
                    EventArgs e = new EventArgs();
                    OnModeChanging(this, e);
                    
                	switch(value)
                    {  
                        case ComboBoxMode.Color:
                            this.Items.Clear();
                            this.Items.Add(Color.Red);
                            this.Items.Add(Color.Yellow);
                            this.Items.Add(Color.Green);
                            this.Items.Add(Color.Cyan);
                            this.Items.Add(Color.Blue);
                            this.Items.Add(Color.Magenta);
                            this.Items.Add(Color.Black);
                            // Appends the five ColorNames keys after the seven standard colours,
                            // giving 12 items in total.
                            foreach (Color c in ColorNames.Keys)
                                this.Items.Add(c);
                            break;
                    
                        // Wraps each of the 24 defaultLineWeights values in a LineWeight, keeping
                        // their order.
                        case ComboBoxMode.LineWeight:
                            this.Items.Clear();                
                    	    for (int i=0;i<defaultLineWeights.Length;i++)
					       this.Items.Add(new LineWeight(this.defaultLineWeights[i]));
					       break;

                        // Undefined only empties the list.
                        case ComboBoxMode.Undefined:
                             this.Items.Clear();
                             break;
                    }
                    this.mode = value;
                    OnModeChanged(this, e);
               }
            }
        }

        public event EventHandler ModeChanged;
        protected virtual void OnModeChanged(object sender, EventArgs e)
        {
            if (ModeChanged != null)
                ModeChanged(sender, e);
        }

        public event EventHandler ModeChanging;
        protected virtual void OnModeChanging(object sender, EventArgs e)
        {
            if (ModeChanging != null)
                ModeChanging(sender, e);
        }

        private ComboBoxMode mode;

        /// <summary>
        /// Ширина образца линии.
        /// </summary>
        public sealed class LineWeight
        {
            public double Weight { get; private set; }

            public LineWeight(double weight)
            {
                this.Weight = weight;
            }

            /// <summary>
            /// For example, 0.25 becomes "0.25", 2 becomes "2.00" and 0 becomes "0.00". The decimal
            /// separator follows the current culture.
            /// </summary>
            public override string ToString()
            {
                return this.Weight.ToString("#####################0.00");
            }

            /// <summary>
            /// Two instances are equal when their Weight values are exactly equal, so new
            /// LineWeight(0.25) matches the preset 0.25 item.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is LineWeight))
                    return false;
                else return ((obj as LineWeight).Weight == this.Weight);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Presets in ascending order, listed in this order in LineWeight mode.
        /// </summary>
        private readonly double[] defaultLineWeights = { 0.000,  0.05,  0.09,  0.13,  0.15,  0.18,  0.20,  0.25,  0.30,  0.35,
                                                         0.40,  0.50,  0.53,  0.60,  0.70,  0.80,  0.90,  1.00,  1.06,  1.20,
                                                         1.40,  1.58,  2.00,  2.11};

        private double linewightScale = 5.0;

        /// <summary>
        /// With OwnerDrawFixed, OnDrawItem does all item painting at a uniform ItemHeight.
        /// DropDownList stops the user from typing free text.
        /// </summary>
        public McComboBox() : base()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Any change of style is set straight back to DropDownList. Base is not called, so
        /// DropDownStyleChanged subscribers are not notified.
        /// </summary>
        protected override void OnDropDownStyleChanged(EventArgs e)
        {
	       this.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            
            // e.BackColor reflects the item's selection state, so filling the whole bounds first
            // clears the old paint and shows the highlight.
            using (SolidBrush brush = new SolidBrush(e.BackColor))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
            
            // Index is -1 when there is no item to draw, for example in the edit portion with
            // nothing selected; then only the background is filled.
            if (e.Index >= 0)
            {
                if (this.Items[e.Index] is Color)
                {
                    // Color
                    using (SolidBrush brush = new SolidBrush((Color)this.Items[e.Index]))
                    {
                        // Swatch of side ItemHeight−3, placed 5 px from the left and 1 px down.
                        // With ItemHeight 15 it is 12×12, and the text at X+6+15 = X+21 starts
                        // just right of it.
                        e.Graphics.FillRectangle(brush, e.Bounds.X+5, e.Bounds.Y+1, ItemHeight - 3, ItemHeight - 3);
                    }
                    // Line around box of color
                    e.Graphics.DrawRectangle(Pens.Black,e.Bounds.X+5, e.Bounds.Y+1, ItemHeight - 3, ItemHeight - 3 );
                 
                    // Text
                    using (SolidBrush brush = new SolidBrush(e.ForeColor))
                    {
                        // Special colours use their ColorNames text, and all others fall back to
                        // their KnownColor name, for example Color.Red → "Red".
                        String name = null;
                        ColorNames.TryGetValue((Color)this.Items[e.Index], out name);
                        e.Graphics.DrawString(name ?? ((Color)this.Items[e.Index]).ToKnownColor().ToString(), this.Font, brush,
                            e.Bounds.X + 6 + ItemHeight, e.Bounds.Y);
                    }
                }
                else
                    if (this.Items[e.Index] is LineWeight)
                    {
                        // LineWeight
                        using (Pen pen = new Pen(e.ForeColor) { Width = (float)((this.Items[e.Index] as LineWeight).Weight * this.linewightScale)})
                        {
                            // The line runs 50 px, from X+5 to X+55, at the vertical centre. A
                            // weight of 0.50 at scale 5.0 gives a 2.5 px pen, and the text starts
                            // at X+60, clear of the line.
                            e.Graphics.DrawLine(pen, e.Bounds.X + 5, e.Bounds.Y + e.Bounds.Height*0.5f, e.Bounds.X + 55, e.Bounds.Y + e.Bounds.Height * 0.5f);   
                        }
                        // Text
                        using (SolidBrush brush = new SolidBrush(e.ForeColor))
                        {
                            e.Graphics.DrawString(((LineWeight)this.Items[e.Index]).ToString(), this.Font, brush,
                                e.Bounds.X + 60, e.Bounds.Y);
                        }
                    }
                    else
                    {
                        // Other
                        using (SolidBrush brush = new SolidBrush(e.ForeColor))
                        {
                            // Items of any other type are drawn as text produced by
                            // Pelvira.Util.ObjectToString.
                            e.Graphics.DrawString(Pelvira.Util.ObjectToString(this.Items[e.Index]), this.Font, brush,
                                e.Bounds.X + 3, e.Bounds.Y);
                        }
                    }
                
            }
        }
    }
}
