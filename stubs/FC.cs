// Stand-in for the FC extension to Small Basic: its dialogs and the mouse events of shapes. It holds
// only the members that src/_SmallBasicProgram.cs calls, written from those calls, on the Windows
// Forms windows of the Small Basic stand-in (stubs/SmallBasic.cs).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.SmallBasic.Library;

namespace FC {
    public static class FCDialogs {
        public static Primitive T_PromptDialogTitle { get; set; }
        public static Primitive T_InformationDialogTitle { get; set; }
        // The line typed, "" when the dialog is closed without OK.
        public static Primitive AskForTextLine(Primitive prompt) => Sb.Ask(() => {
            using (var form = new Form { Text = T_PromptDialogTitle.ToString(), ClientSize = new Size(300, 90), FormBorderStyle = FormBorderStyle.FixedDialog,
                                         StartPosition = FormStartPosition.CenterScreen, MaximizeBox = false, MinimizeBox = false, TopMost = true }) {
                var line = new TextBox { Location = new Point(10, 30), Width = 280 };
                var ok = new Button { Text = "OK", Location = new Point(215, 60), DialogResult = DialogResult.OK };
                form.Controls.AddRange(new Control[] { new Label { Text = prompt.ToString(), Location = new Point(10, 8), AutoSize = true }, line, ok });
                form.AcceptButton = ok;
                return form.ShowDialog() == DialogResult.OK ? line.Text : "";
            }
        });
        public static void ShowMessageAsError(Primitive text) => Sb.Message(text, T_InformationDialogTitle.ToString(), MessageBoxIcon.Error);
        public static void ShowMessageAsInformation(Primitive text) => Sb.Message(text, T_InformationDialogTitle.ToString(), MessageBoxIcon.Information);
    }

    public static class FCControls {
        static readonly Dictionary<string, MethodInfo> subroutines = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        // The shape whose event is being handled.
        public static Primitive LastEventSource { get; internal set; }

        // The subroutine of that name, case ignored, in the program that registers it.
        static MethodInfo Subroutine(Assembly program, Primitive name) {
            if (!subroutines.TryGetValue(name.ToString(), out var sub))
                subroutines[name.ToString()] = sub = program.GetTypes()
                    .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    .First(m => m.Name.Equals(name.ToString(), StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == 0);
            return sub;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterMouseDownEvent(Primitive shape, Primitive subroutine) {
            var s = Sb.Get<Shape>(shape);
            if (s != null) s.MouseDown = Subroutine(Assembly.GetCallingAssembly(), subroutine);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterMouseMoveEvent(Primitive shape, Primitive subroutine) {
            var s = Sb.Get<Shape>(shape);
            if (s != null) s.MouseMove = Subroutine(Assembly.GetCallingAssembly(), subroutine);
        }
        // The fill as upper-case #RRGGBB.
        public static Primitive GetBackground(Primitive name) {
            switch (Sb.Get<object>(name)) {
                case Shape s: return Sb.Hex(s.Fill);
                case Control c: return Sb.Hex(c.BackColor);
                default: return "";
            }
        }
    }
}
