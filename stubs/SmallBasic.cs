// Stand-in for Small Basic's own library (Microsoft.SmallBasic.Library), whose real build draws
// with WPF. It holds only the members that src/_SmallBasicProgram.cs calls, written from those
// calls, and draws real Windows Forms windows so the program runs under Mono. The window, shape
// and control bookkeeping that the LitDev, FC and SayPlus stand-ins share lives here too.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Microsoft.SmallBasic.Library {
    public delegate void SmallBasicCallback();

    // Text, number and array in one value. Arrays are copied on write, so no two values share one.
    public struct Primitive {
        string text;
        Dictionary<string, Primitive> items;
        public Primitive(string value) { text = value; items = null; }
        public static implicit operator Primitive(string value) => new Primitive(value);
        public static implicit operator Primitive(double value) => new Primitive(value.ToString(CultureInfo.InvariantCulture));
        public static implicit operator Primitive(bool value) => new Primitive(value ? "True" : "False");
        public static implicit operator bool(Primitive value) => value.ToString().Equals("True", StringComparison.OrdinalIgnoreCase);
        public override string ToString() => items == null ? text ?? "" : string.Concat(items.Select(p => p.Key + "=" + p.Value.ToString() + ";"));
        internal bool IsNumber => ToString() == "" || double.TryParse(ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        internal double Number => double.TryParse(ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
        internal int Count => items?.Count ?? 0;
        internal IEnumerable<Primitive> Values => items?.Values ?? Enumerable.Empty<Primitive>();

        public Primitive this[Primitive index] {
            get { return items != null && items.TryGetValue(index.ToString(), out var v) ? v : new Primitive(""); }
            set { this = SetArrayValue(value, this, index); }
        }
        // An empty value removes the index.
        public static Primitive SetArrayValue(Primitive value, Primitive array, Primitive index) {
            var copy = new Dictionary<string, Primitive>(StringComparer.OrdinalIgnoreCase);
            foreach (var p in array.items ?? copy) copy[p.Key] = p.Value;
            if (value.ToString() == "") copy.Remove(index.ToString());
            else copy[index.ToString()] = value;
            return new Primitive { items = copy };
        }

        static int Compare(Primitive a, Primitive b) =>
            a.IsNumber && b.IsNumber ? a.Number.CompareTo(b.Number) : string.CompareOrdinal(a.ToString(), b.ToString());
        public static Primitive operator +(Primitive a, Primitive b) =>
            a.IsNumber && b.IsNumber ? (Primitive)(a.Number + b.Number) : (Primitive)(a.ToString() + b.ToString());
        public static Primitive operator -(Primitive a, Primitive b) => a.Number - b.Number;
        public static Primitive operator *(Primitive a, Primitive b) => a.Number * b.Number;
        public static Primitive operator /(Primitive a, Primitive b) => a.Number / b.Number;
        public static Primitive operator ==(Primitive a, Primitive b) => Compare(a, b) == 0;
        public static Primitive operator !=(Primitive a, Primitive b) => Compare(a, b) != 0;
        public static Primitive operator <(Primitive a, Primitive b) => Compare(a, b) < 0;
        public static Primitive operator >(Primitive a, Primitive b) => Compare(a, b) > 0;
        public static Primitive operator <=(Primitive a, Primitive b) => Compare(a, b) <= 0;
        public static Primitive operator >=(Primitive a, Primitive b) => Compare(a, b) >= 0;
        public static Primitive op_And(Primitive a, Primitive b) => a && b;
        public static Primitive op_Or(Primitive a, Primitive b) => a || b;
        public override bool Equals(object other) => other is Primitive p && Compare(this, p) == 0;
        public override int GetHashCode() => ToString().GetHashCode();
    }

    // A rectangle or text shape, painted by its window.
    internal class Shape {
        internal string Name, Text;
        internal Window Window;
        internal float X, Y, Width, Height, PenWidth;
        internal Color Fill, Pen;
        internal Font Font;
        internal int Z;
        internal MethodInfo MouseDown, MouseMove;
        internal RectangleF Bounds => new RectangleF(X, Y, Width, Height);
        internal void Paint(Graphics g) {
            using (var brush = new SolidBrush(Fill)) {
                if (Text != null) { g.DrawString(Text, Font, brush, X, Y); return; }
                g.FillRectangle(brush, Bounds);
            }
            if (PenWidth > 0) using (var pen = new Pen(Pen, PenWidth)) g.DrawRectangle(pen, X, Y, Width, Height);
        }
    }

    // A gradient brush made by LDShapes.BrushGradient: the first colour to the last.
    internal class Gradient {
        internal Color From, To;
        internal bool Vertical;
        internal Brush For(RectangleF r) => new LinearGradientBrush(r, From, To, Vertical ? 90f : 0f);
    }

    // One graphics window: what was drawn on it, its shapes, and its controls as child controls.
    internal class Window : Form {
        internal readonly List<Action<Graphics>> Drawn = new List<Action<Graphics>>();
        internal readonly List<Shape> Shapes = new List<Shape>();
        internal Color Brush = Color.SlateBlue, Pen = Color.Black;
        internal float PenWidth = 2, FontSize = 12;
        internal string FontName = "Tahoma";
        /// <summary>
        /// Bold starts false in this stub, while Small Basic's graphics window draws text in bold
        /// until FontBold is set to False.
        /// </summary>
        internal bool Bold, ExitOnClose = true, CancelClose, NoClose;
        internal Gradient Back;
        Shape last;
        Point at;

        internal Window(bool shown) {
            DoubleBuffered = true;
            BackColor = Color.White;
            ClientSize = new Size(624, 441);
            StartPosition = FormStartPosition.Manual;
            if (shown) Show();
        }
        internal Font MakeFont() => new Font(FontName, FontSize, Bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel);
        internal void Draw(Action<Graphics> draw) { Drawn.Add(draw); Invalidate(); }
        internal void Resizable(bool yes) {
            if (FormBorderStyle != FormBorderStyle.None) FormBorderStyle = yes ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
        }

        protected override void OnPaint(PaintEventArgs e) {
            if (Back != null) using (var b = Back.For(ClientRectangle)) e.Graphics.FillRectangle(b, ClientRectangle);
            foreach (var draw in Drawn) draw(e.Graphics);
            foreach (var s in Shapes.OrderBy(s => s.Z)) s.Paint(e.Graphics);
        }
        protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); Pointer(e, true); }
        protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); Pointer(e, false); }

        // Calls the shape's registered subroutine on a press, and on a move with a button held for
        // each shape that the pointer passed since the last event.
        internal void Pointer(MouseEventArgs e, bool down) {
            Sb.Buttons = e.Button;
            if (down) { last = null; at = e.Location; }
            if (e.Button == MouseButtons.None) return;
            var topFirst = Shapes.OrderBy(s => s.Z).Where(s => (down ? s.MouseDown : s.MouseMove) != null).Reverse().ToList();
            int steps = Math.Max(Math.Abs(e.X - at.X), Math.Abs(e.Y - at.Y)) / 4 + 1;
            for (int k = 1; k <= steps; k++) {
                var p = new PointF(at.X + (e.X - at.X) * k / (float)steps, at.Y + (e.Y - at.Y) * k / (float)steps);
                var hit = topFirst.FirstOrDefault(s => s.Bounds.Contains(p));
                if (hit == null || hit == last) continue;
                last = hit;
                FC.FCControls.LastEventSource = hit.Name;
                (down ? hit.MouseDown : hit.MouseMove).Invoke(null, null);
            }
            at = e.Location;
        }

        // Closing a window with ExitOnClose ends the program; any other window only hides.
        protected override void OnFormClosing(FormClosingEventArgs e) {
            base.OnFormClosing(e);
            bool stays = CancelClose || NoClose;
            if (ExitOnClose && !stays) Environment.Exit(0);
            e.Cancel = true;
            if (!stays) Hide();
        }
    }

    // What the stand-ins share: windows, named shapes and controls, the pointer and the dialogs.
    internal static class Sb {
        internal static readonly List<Window> Windows = new List<Window>();
        internal static readonly Dictionary<string, object> Items = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, int> counts = new Dictionary<string, int>();
        internal static int Current;
        internal static MouseButtons Buttons;
        internal static SmallBasicCallback Clicked, ComboChanged;
        // Set by a test: dialogs then take their answers from it and note their messages in Shown.
        internal static Queue<string> Answers;
        internal static readonly List<string> Shown = new List<string>();

        // Window 0 is the first graphics window and shows as soon as it is made.
        internal static Window W {
            get {
                while (Windows.Count <= Current) Windows.Add(new Window(Windows.Count == 0));
                return Windows[Current];
            }
        }
        internal static string Name(string kind, object item) {
            counts.TryGetValue(kind, out var n);
            counts[kind] = ++n;
            Items[kind + n] = item;
            return kind + n;
        }
        internal static T Get<T>(Primitive name) where T : class => Items.TryGetValue(name.ToString(), out var o) ? o as T : null;
        internal static Primitive AddShape(string kind, Shape s) {
            s.Window = W;
            W.Shapes.Add(s);
            W.Invalidate();
            return s.Name = Name(kind, s);
        }
        internal static Primitive AddControl(string kind, Control c) {
            c.Font = W.MakeFont();
            W.Controls.Add(c);
            return Name(kind, c);
        }
        internal static bool True(Primitive value) => value || (value.ToString() != "False" && value.Number != 0);
        internal static Color Color(Primitive name) =>
            name.ToString().StartsWith("#") ? ColorTranslator.FromHtml(name.ToString()) : System.Drawing.Color.FromName(name.ToString());
        internal static string Hex(Color c) => $"#{c.R:X2}{c.G:X2}{c.B:X2}";
        // The program builds paths with "\\"; this system's separator stands in for it.
        internal static string Path(Primitive path) => path.ToString().Replace('\\', System.IO.Path.DirectorySeparatorChar);
        internal static Primitive Ask(Func<string> dialog) => Answers != null ? Answers.Dequeue() : dialog();
        internal static void Message(Primitive text, string title, MessageBoxIcon icon) {
            if (Answers != null) Shown.Add(text.ToString());
            else MessageBox.Show(text.ToString(), title, MessageBoxButtons.OK, icon);
        }
        internal static void Reset() {
            foreach (var w in Windows) { w.ExitOnClose = false; w.Dispose(); }
            Windows.Clear();
            Items.Clear();
            counts.Clear();
            Current = 0;
            Clicked = ComboChanged = null;
        }
    }

    public static class GraphicsWindow {
        static Window W => Sb.W;
        public static Primitive Width { set { W.ClientSize = new Size((int)value.Number, W.ClientSize.Height); } }
        public static Primitive Height { set { W.ClientSize = new Size(W.ClientSize.Width, (int)value.Number); } }
        public static Primitive Title { set { W.Text = value.ToString(); } }
        public static Primitive CanResize { set { W.Resizable(Sb.True(value)); } }
        public static Primitive BackgroundColor { set { W.BackColor = Sb.Color(value); } }
        public static Primitive BrushColor { set { W.Brush = Sb.Color(value); } }
        public static Primitive PenColor { set { W.Pen = Sb.Color(value); } }
        public static Primitive PenWidth { set { W.PenWidth = (float)value.Number; } }
        public static Primitive FontName { set { W.FontName = value.ToString(); } }
        public static Primitive FontSize { set { W.FontSize = (float)value.Number; } }
        public static Primitive FontBold { set { W.Bold = value; } }
        public static void Show() => W.Show();
        public static void Hide() => W.Hide();
        public static void DrawText(Primitive x, Primitive y, Primitive text) => DrawBoundText(x, y, 0, text);
        public static void DrawBoundText(Primitive x, Primitive y, Primitive width, Primitive text) {
            Font font = W.MakeFont();
            Color color = W.Brush;
            var box = new RectangleF((float)x.Number, (float)y.Number, (float)width.Number, W.ClientSize.Height);
            W.Draw(g => {
                using (var b = new SolidBrush(color)) {
                    if (box.Width > 0) g.DrawString(text.ToString(), font, b, box);
                    else g.DrawString(text.ToString(), font, b, box.X, box.Y);
                }
            });
        }
        public static void DrawLine(Primitive x1, Primitive y1, Primitive x2, Primitive y2) {
            var pen = new Pen(W.Pen, W.PenWidth);
            W.Draw(g => g.DrawLine(pen, (float)x1.Number, (float)y1.Number, (float)x2.Number, (float)y2.Number));
        }
        public static void DrawImage(Primitive path, Primitive x, Primitive y) {
            // Only a file path loads in this stub; Small Basic's DrawImage also accepts an
            // ImageList name or a web address.
            Image image = Image.FromFile(Sb.Path(path));
            W.Draw(g => g.DrawImage(image, (float)x.Number, (float)y.Number, image.Width, image.Height));
        }
    }

    public static class Shapes {
        public static Primitive AddRectangle(Primitive width, Primitive height) {
            var w = Sb.W;
            return Sb.AddShape("Rectangle", new Shape {
                Width = (float)width.Number, Height = (float)height.Number, Fill = w.Brush, Pen = w.Pen, PenWidth = w.PenWidth });
        }
        public static Primitive AddText(Primitive text) =>
            Sb.AddShape("Text", new Shape { Text = text.ToString(), Fill = Sb.W.Brush, Font = Sb.W.MakeFont() });
        public static void Move(Primitive name, Primitive x, Primitive y) {
            var s = Sb.Get<Shape>(name);
            if (s == null) return;
            s.X = (float)x.Number;
            s.Y = (float)y.Number;
            s.Window.Invalidate();
        }
        public static void SetText(Primitive name, Primitive text) {
            var s = Sb.Get<Shape>(name);
            if (s == null) return;
            s.Text = text.ToString();
            s.Window.Refresh();
        }
    }

    public static class Controls {
        public static event SmallBasicCallback ButtonClicked { add { Sb.Clicked += value; } remove { Sb.Clicked -= value; } }
        public static Primitive LastClickedButton { get; private set; }
        public static Primitive AddButton(Primitive caption, Primitive x, Primitive y) {
            var button = new Button { Text = caption.ToString(), AutoSize = true, Location = new Point((int)x.Number, (int)y.Number) };
            Primitive name = Sb.AddControl("Button", button);
            button.Click += (s, e) => { LastClickedButton = name; Sb.Clicked?.Invoke(); };
            return name;
        }
        public static void Move(Primitive name, Primitive x, Primitive y) {
            var c = Sb.Get<Control>(name);
            if (c != null) c.Location = new Point((int)x.Number, (int)y.Number);
        }
        public static void SetSize(Primitive name, Primitive width, Primitive height) {
            var c = Sb.Get<Control>(name);
            if (c == null) return;
            c.AutoSize = false;
            c.Size = new Size((int)width.Number, (int)height.Number);
        }
    }

    // The buttons of the mouse event being handled.
    public static class Mouse {
        /// <summary>
        /// This reads the buttons of the last mouse event, compared as a whole, so holding both
        /// buttons makes both properties false; Small Basic reports each button's own state at any
        /// time.
        /// </summary>
        public static Primitive IsLeftButtonDown => Sb.Buttons == MouseButtons.Left;
        public static Primitive IsRightButtonDown => Sb.Buttons == MouseButtons.Right;
    }

    public static class File {
        internal static string[] Lines(Primitive path) =>
            System.IO.File.Exists(Sb.Path(path)) ? System.IO.File.ReadAllLines(Sb.Path(path)) : new string[0];
        // Like the real library, a file that can't be written gives "FAILED" instead of an error.
        static Primitive Try(Action write) {
            try { write(); return "SUCCESS"; } catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException) { return "FAILED"; }
        }
        public static Primitive ReadLine(Primitive path, Primitive line) {
            var lines = Lines(path);
            int n = (int)line.Number;
            return n >= 1 && n <= lines.Length ? lines[n - 1] : "";
        }
        public static Primitive WriteLine(Primitive path, Primitive line, Primitive text) => Try(() => {
            var lines = Lines(path).ToList();
            while (lines.Count < line.Number) lines.Add("");
            lines[(int)line.Number - 1] = text.ToString();
            System.IO.File.WriteAllLines(Sb.Path(path), lines);
        });
        public static Primitive ReadContents(Primitive path) =>
            System.IO.File.Exists(Sb.Path(path)) ? System.IO.File.ReadAllText(Sb.Path(path)) : "";
        public static Primitive WriteContents(Primitive path, Primitive text) => Try(() => System.IO.File.WriteAllText(Sb.Path(path), text.ToString()));
        public static Primitive DeleteFile(Primitive path) => Try(() => System.IO.File.Delete(Sb.Path(path)));
    }

    public static class Text {
        public static Primitive GetCharacter(Primitive code) => ((char)(int)code.Number).ToString();
        public static Primitive EndsWith(Primitive text, Primitive end) => text.ToString().EndsWith(end.ToString(), StringComparison.Ordinal);
        public static Primitive GetSubText(Primitive text, Primitive start, Primitive length) {
            string s = text.ToString();
            int from = (int)start.Number - 1;
            return from < 0 || from >= s.Length ? "" : s.Substring(from, Math.Min((int)length.Number, s.Length - from));
        }
    }

    public static class Array {
        public static Primitive GetItemCount(Primitive array) => array.Count;
    }

    public static class Program {
        public static Primitive Directory => AppDomain.CurrentDomain.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar);
        public static void Delay(Primitive milliseconds) {
            int end = Environment.TickCount + (int)milliseconds.Number;
            while (Environment.TickCount < end) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }
    }

    // The program never writes to the text window, so it is never shown and there is nothing to wait for.
    public static class TextWindow {
        public static void PauseIfVisible() { }
    }
}

namespace Microsoft.SmallBasic.Library.Internal {
    public static class SmallBasicApplication {
        public static void BeginProgram() => Sb.Reset();
        // The windows stay up until the main window is closed, which ends the process.
        public static void EndProgram() {
            if (Sb.Answers == null) Application.Run();
        }
    }
}
