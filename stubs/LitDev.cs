// Stand-in for the LitDev extension to Small Basic, whose real build draws with WPF. It holds
// only the members that src/_SmallBasicProgram.cs calls, written from those calls, on the
// Windows Forms windows of the Small Basic stand-in (stubs/SmallBasic.cs).
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Microsoft.SmallBasic.Library;

namespace LitDev {
    public static class LDWindows {
        // Windows made here start hidden; window 0 is the first graphics window.
        public static Primitive Create() {
            Sb.Windows.Add(new Window(Sb.Windows.Count == 0));
            return Sb.Windows.Count - 1;
        }
        public static Primitive CurrentID { set { Sb.Current = (int)value.Number; } }
    }

    public static class LDGraphicsWindow {
        static Window W => Sb.W;
        // 0 is a window without a border.
        public static Primitive Style { set { W.FormBorderStyle = value.Number == 0 ? FormBorderStyle.None : FormBorderStyle.Sizable; } }
        // 0 is a window that can't be resized.
        public static Primitive Resize { set { W.Resizable(value.Number != 0); } }
        public static Primitive TopMost { set { W.TopMost = Sb.True(value); } }
        public static Primitive ShowInTaskbar { set { W.ShowInTaskbar = Sb.True(value); } }
        public static Primitive Icon { set { W.Icon = new System.Drawing.Icon(Sb.Path(value)); } }
        public static Primitive ExitOnClose { set { W.ExitOnClose = Sb.True(value); } }
        public static Primitive CancelClose { set { W.CancelClose = Sb.True(value); } }
        public static void BackgroundBrush(Primitive brush) { W.Back = Sb.Get<Gradient>(brush); W.Invalidate(); }
        // "Disabled" keeps the window of that title from being closed by its close button.
        public static void ExitButtonMode(Primitive title, Primitive mode) {
            foreach (var w in Sb.Windows.Where(w => w.Text == title.ToString())) w.NoClose = mode.ToString() == "Disabled";
        }
    }

    // The stand-in shows no error pop-ups at all, so these switches change nothing.
    public static class LDUtilities {
        public static Primitive ShowErrors { set { } }
        public static Primitive ShowNoShapeErrors { set { } }
        public static Primitive ShowFileErrors { set { } }
        public static Primitive IsNumber(Primitive text) => text.ToString() != "" && text.IsNumber;
    }

    public static class LDShapes {
        public static void BrushColour(Primitive name, Primitive colour) {
            switch (Sb.Get<object>(name)) {
                case Shape s: s.Fill = Sb.Color(colour); s.Window.Invalidate(); break;
                case Control c: c.BackColor = Sb.Color(colour); break;
            }
        }
        public static void PenColour(Primitive name, Primitive colour) {
            switch (Sb.Get<object>(name)) {
                case Shape s: s.Pen = Sb.Color(colour); s.Window.Invalidate(); break;
                case Control c: c.ForeColor = Sb.Color(colour); break;
            }
        }
        public static void PenWidth(Primitive name, Primitive width) {
            var s = Sb.Get<Shape>(name);
            if (s != null) s.PenWidth = (float)width.Number;
        }
        public static void ZIndex(Primitive name, Primitive z) {
            var s = Sb.Get<Shape>(name);
            if (s != null) s.Z = (int)z.Number;
        }
        public static void SetImage(Primitive name, Primitive path) {
            var b = Sb.Get<ButtonBase>(name);
            if (b != null) b.Image = System.Drawing.Image.FromFile(Sb.Path(path));
        }
        public static void SetProperty(Primitive name, Primitive property, Primitive value) {
            // Only IsReadOnly on a text box takes effect in this stub; LitDev sets whatever named
            // property the shape's element has.
            if (Sb.Get<TextBoxBase>(name) is TextBoxBase t && property.ToString() == "IsReadOnly") t.ReadOnly = Sb.True(value);
        }
        // colours is an array such as "1=#0080FF;2=White"; "V" runs the gradient from top to bottom.
        public static Primitive BrushGradient(Primitive colours, Primitive direction) {
            // Only the first and last colours of the array are kept here, so any colours between
            // them are dropped, unlike LitDev, whose gradient runs through every colour it is
            // given.
            var list = colours.ToString().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => Sb.Color(p.Substring(p.IndexOf('=') + 1))).ToList();
            return Sb.Name("Brush", new Gradient { From = list.First(), To = list.Last(), Vertical = direction.ToString() == "V" });
        }
        public static void BrushRectangle(Primitive brush, Primitive x, Primitive y, Primitive width, Primitive height) {
            var gradient = Sb.Get<Gradient>(brush);
            var pen = new System.Drawing.Pen(Sb.W.Pen, Sb.W.PenWidth);
            var r = new System.Drawing.RectangleF((float)x.Number, (float)y.Number, (float)width.Number, (float)height.Number);
            Sb.W.Draw(g => {
                using (var b = gradient.For(r)) g.FillRectangle(b, r);
                g.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
            });
        }
    }

    public static class LDCursors {
        public static void Wait() => Sb.W.Cursor = Cursors.WaitCursor;
    }

    public static class LDDialogs {
        static readonly ToolTip tips = new ToolTip();
        public static void ToolTip(Primitive name, Primitive text) {
            var c = Sb.Get<Control>(name);
            if (c != null) tips.SetToolTip(c, text.ToString());
        }
        // The chosen path, "" on cancel.
        public static Primitive OpenFile(Primitive filter, Primitive folder) => Sb.Ask(() => {
            using (var d = new OpenFileDialog { Filter = filter.ToString(), InitialDirectory = Sb.Path(folder) })
                return d.ShowDialog() == DialogResult.OK ? d.FileName : "";
        });
        public static Primitive SaveFile(Primitive filter, Primitive folder) => Sb.Ask(() => {
            using (var d = new SaveFileDialog { Filter = filter.ToString(), InitialDirectory = Sb.Path(folder) })
                return d.ShowDialog() == DialogResult.OK ? d.FileName : "";
        });
    }

    public static class LDControls {
        static bool filling;
        static HorizontalAlignment alignment;
        static bool readOnly;
        public static event SmallBasicCallback ComboBoxItemChanged { add { Sb.ComboChanged += value; } remove { Sb.ComboChanged -= value; } }
        public static Primitive RichTextBoxReadOnly { set { readOnly = Sb.True(value); } }
        public static Primitive RichTextBoxTextAlignment {
            set { alignment = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), value.ToString(), true); }
        }

        // The items are the array's values; the first is selected.
        public static Primitive AddComboBox(Primitive items, Primitive width, Primitive height) {
            var box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = (int)width.Number, DropDownHeight = (int)height.Number };
            box.SelectedIndexChanged += (s, e) => { if (!filling) Sb.ComboChanged?.Invoke(); };
            Primitive name = Sb.AddControl("ComboBox", box);
            ComboBoxContent(name, items);
            if (box.Items.Count > 0) { filling = true; box.SelectedIndex = 0; filling = false; }
            return name;
        }
        // New items keep the selected position where it still exists, without an ItemChanged.
        public static void ComboBoxContent(Primitive name, Primitive items) {
            var box = Sb.Get<ComboBox>(name);
            int selected = box.SelectedIndex;
            filling = true;
            box.Items.Clear();
            box.Items.AddRange(items.Values.Select(v => (object)v.ToString()).ToArray());
            box.SelectedIndex = Math.Min(selected, box.Items.Count - 1);
            filling = false;
        }
        // Items count from 1; a new selection raises ComboBoxItemChanged.
        public static void ComboBoxSelect(Primitive name, Primitive index) {
            var box = Sb.Get<ComboBox>(name);
            int i = (int)index.Number - 1;
            if (i >= 0 && i < box.Items.Count) box.SelectedIndex = i;
        }
        public static Primitive ComboBoxGetSelected(Primitive name) => Sb.Get<ComboBox>(name).SelectedIndex + 1;

        public static Primitive AddRichTextBox(Primitive width, Primitive height) =>
            Sb.AddControl("RichTextBox", new RichTextBox { Size = new System.Drawing.Size((int)width.Number, (int)height.Number), ReadOnly = readOnly });
        public static void RichTextBoxSetText(Primitive name, Primitive text, Primitive append) {
            var box = Sb.Get<RichTextBox>(name);
            if (Sb.True(append)) box.AppendText(text.ToString());
            else box.Text = text.ToString();
            box.SelectAll();
            box.SelectionAlignment = alignment;
            box.Select(0, 0);
        }
        // The program's call passes "False" as the last argument, which changes nothing here.
        public static void RichTextBoxLoad(Primitive name, Primitive path, Primitive option) =>
            Sb.Get<RichTextBox>(name).LoadFile(Sb.Path(path), RichTextBoxStreamType.RichText);

        /// <summary>
        /// The orientation argument is ignored, so every bar here is horizontal; LitDev draws a
        /// vertical bar when the orientation is "V".
        /// </summary>
        public static Primitive AddProgressBar(Primitive width, Primitive height, Primitive orientation) =>
            Sb.AddControl("ProgressBar", new ProgressBar { Size = new System.Drawing.Size((int)width.Number, (int)height.Number), Maximum = 100 });
        public static void ProgressBarValue(Primitive name, Primitive value) {
            var bar = Sb.Get<ProgressBar>(name);
            bar.Value = Math.Max(0, Math.Min(100, (int)value.Number));
            bar.Refresh();
        }
    }

    public static class LDShell {
        public static Primitive Version => typeof(LDShell).Assembly.GetName().Version.ToString();
    }

    public static class LDText {
        public static Primitive Replace(Primitive text, Primitive find, Primitive replacement) =>
            find.ToString() == "" ? text : (Primitive)text.ToString().Replace(find.ToString(), replacement.ToString());
        // The pieces between the separators, empty ones left out, from index 1.
        public static Primitive Split(Primitive text, Primitive separator) {
            Primitive pieces = "";
            int n = 0;
            foreach (var piece in text.ToString().Split(new[] { separator.ToString() }, StringSplitOptions.RemoveEmptyEntries)) pieces[++n] = piece;
            return pieces;
        }
        // The positions of every match, from index 1; no match gives an empty array, which equals 0.
        public static Primitive FindAll(Primitive text, Primitive find) {
            Primitive found = "";
            string t = text.ToString(), f = find.ToString();
            int n = 0;
            for (int i = f == "" ? -1 : t.IndexOf(f, StringComparison.Ordinal); i >= 0; i = t.IndexOf(f, i + 1, StringComparison.Ordinal)) found[++n] = i + 1;
            return found;
        }
    }

    public static class LDFile {
        // The number of lines in the file.
        public static Primitive Length(Primitive path) => File.Lines(path).Length;
    }

    public static class LDProcess {
        // The new process's id, -1 when it can't start.
        public static Primitive Start(Primitive path, Primitive arguments) {
            try {
                return Process.Start(new ProcessStartInfo(Sb.Path(path), arguments.ToString()) { UseShellExecute = false }).Id;
            } catch (Exception e) when (e is System.ComponentModel.Win32Exception || e is System.IO.FileNotFoundException) {
                return -1;
            }
        }
        // Nothing happens for an empty id or a process that has ended.
        public static void Stop(Primitive id) {
            if (id.ToString() == "") return;
            try { Process.GetProcessById((int)id.Number).Kill(); } catch (Exception e) when (e is ArgumentException || e is InvalidOperationException) { }
        }
    }

    public static class LDMath {
        public static Primitive FixDecimal(Primitive number, Primitive decimals) =>
            number.Number.ToString("F" + (int)decimals.Number, CultureInfo.InvariantCulture);
    }
}
