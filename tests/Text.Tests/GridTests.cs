/*
 * Tests the property grid by selecting an object, changing each property's editor control and
 * checking that the object receives the new value. The grid's single drawing PictureBox sits two
 * levels down. In it, each row is a label named after the property with its editor at the same
 * Top. Text boxes are committed by invoking the protected OnLeave. Check boxes, combo boxes and a
 * type-editor row's inner text box write back on change.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using Pelvira.Controls.McsPropertyGrid.Base;
using Xunit;

public class GridTests
{
    public enum Kind { Wall, Slab }

    public class Sample
    {
        public string Name { get; set; }
        public double Width { get; set; }
        public Kind Kind { get; set; }
        public bool Visible { get; set; }
        public Color Color { get; set; }
        public Font Font { get; set; }
    }

    public class PathEditor : System.Drawing.Design.UITypeEditor { }

    public class Counted
    {
        public uint Count { get; set; }
        [Editor(typeof(PathEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Path { get; set; }
    }

    /// <summary>
    /// Single throws unless there is exactly one such PictureBox, one label with this name and one
    /// non-label control at that label's Top.
    /// </summary>
    static Control Editor(McsPropertyGrid grid, string name)
    {
        Control rows = grid.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>())
            .SelectMany(c => c.Controls.Cast<Control>()).OfType<PictureBox>().Single();
        Label label = rows.Controls.OfType<Label>().Single(l => l.Text == name);
        return rows.Controls.Cast<Control>().Single(c => !(c is Label) && c.Top == label.Top);
    }

    [Fact]
    public void EditorsShowEachPropertyAndWriteTheEditBack()
    {
        // The Font row's editor text is compared with Font.ToString() while IsUITypeEditorsEnabled
        // is off.
        var sample = new Sample { Name = "W1", Width = 2.5, Kind = Kind.Slab, Visible = true, Color = Color.Red, Font = new Font(FontFamily.GenericSansSerif, 10) };
        using (var grid = new McsPropertyGrid { Size = new Size(400, 500), IsUITypeEditorsEnabled = false })
        {
            grid.CreateControl();
            grid.SelectedObject = sample;
            int changes = 0;
            // The four edits below must raise PropertyValueChanged four times in total.
            grid.PropertyValueChanged += (s, e) => changes++;

            // Each row is a label and its editor at the same height, in the grid's drawing box.
            Control rows = grid.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>())
                .SelectMany(c => c.Controls.Cast<Control>()).OfType<PictureBox>().Single();
            Func<string, Control> editor = name =>
            {
                Label label = rows.Controls.OfType<Label>().Single(l => l.Text == name);
                return rows.Controls.Cast<Control>().Single(c => !(c is Label) && c.Top == label.Top);
            };
            // OnLeave is protected, so reflection calls it to simulate focus leaving a box; the
            // Name and Width edits rely on it.
            MethodInfo leave = typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance);

            Assert.Equal("W1", editor("Name").Text);
            Assert.Equal(Color.Red.ToArgb(), editor("Color").BackColor.ToArgb());
            Assert.Equal(sample.Font.ToString(), editor("Font").Text);
            Assert.True(((CheckBox)editor("Visible")).Checked);

            editor("Name").Text = "W2";
            leave.Invoke(editor("Name"), new object[] { EventArgs.Empty });
            // Formatted with the current culture, so the text carries the machine's decimal
            // separator.
            editor("Width").Text = 3.75.ToString();
            leave.Invoke(editor("Width"), new object[] { EventArgs.Empty });
            var kind = (ComboBox)editor("Kind");
            // The combo box lists the enum's values in declaration order.
            Assert.Equal(new object[] { Kind.Wall, Kind.Slab }, kind.Items.Cast<object>());
            // No OnLeave follows the combo box or check box change; setting the value is enough
            // for the assertion below.
            kind.SelectedItem = Kind.Wall;
            ((CheckBox)editor("Visible")).Checked = false;

            Assert.Equal(new object[] { "W2", 3.75, Kind.Wall, false }, new object[] { sample.Name, sample.Width, sample.Kind, sample.Visible });
            Assert.Equal(4, changes);

            // A width that is no number stays unwritten.
            editor("Width").Text = "wide";
            // "wide" is not a double, so the property keeps 3.75 from the earlier edit.
            leave.Invoke(editor("Width"), new object[] { EventArgs.Empty });
            Assert.Equal(3.75, sample.Width);
        }
    }

    [Fact]
    public void AnUnsignedNumberIsWrittenBackWhenItsBoxIsLeft()
    {
        var sample = new Counted { Count = 3 };
        using (var grid = new McsPropertyGrid { Size = new Size(400, 500) })
        {
            grid.CreateControl();
            grid.SelectedObject = sample;
            Editor(grid, "Count").Text = "7";
            // Count is a uint, so the text "7" must come back as 7u.
            typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Editor(grid, "Count"), new object[] { EventArgs.Empty });
            Assert.Equal(7u, sample.Count);
        }
    }

    [Fact]
    public void TextTypedIntoATypeEditorRowIsWrittenBack()
    {
        var sample = new Counted { Path = "a.txt" };
        using (var grid = new McsPropertyGrid { Size = new Size(400, 500) })
        {
            grid.CreateControl();
            grid.SelectedObject = sample;
            // The Editor attribute makes Path's row a container; the text box inside it writes
            // back on each change, with no leave.
            TextBox box = Editor(grid, "Path").Controls.OfType<TextBox>().Single();
            Assert.Equal("a.txt", box.Text);
            box.Text = "b.txt";
            Assert.Equal("b.txt", sample.Path);
        }
    }

    [Fact]
    public void TheEditorsOfAnObjectSelectedAgainAreReleased()
    {
        using (var grid = new McsPropertyGrid { Size = new Size(400, 500) })
        {
            grid.CreateControl();
            grid.SelectedObject = new Counted { Count = 3 };
            Control old = Editor(grid, "Count");
            // Selecting another object disposes the previous editors and builds new ones showing
            // 4.
            grid.SelectedObject = new Counted { Count = 4 };
            Assert.True(old.IsDisposed);
            Assert.Equal("4", Editor(grid, "Count").Text);
        }
    }

    [Fact]
    public void ACategoryUncheckedByAClickIsDisabled()
    {
        using (var grid = new McsPropertyGrid { Size = new Size(400, 500), CategoriesEnabledButtonVisible = true })
        {
            grid.CreateControl();
            grid.SelectedObject = new Counted();
            CheckBox box = grid.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>())
                .SelectMany(c => c.Controls.Cast<Control>()).OfType<PictureBox>().Single().Controls.OfType<CheckBox>().Single();
            // A left-button mouse down precedes the uncheck, as in a click.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
            box.Checked = false;
            // Counted's properties carry no category attribute, so they fall in Misc, reported as
            // 0 once disabled.
            Assert.Equal(0, grid.IsCategoryEnabled("Misc"));
        }
    }
}
