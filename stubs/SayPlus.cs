// Stand-in for the SayPlus extension to Small Basic: only SPResolution.CenterGraphicsWindow, which
// src/_SmallBasicProgram.cs calls, on the Windows Forms windows of stubs/SmallBasic.cs.
using System.Drawing;
using System.Windows.Forms;
using Microsoft.SmallBasic.Library;

namespace SayPlus {
    public static class SPResolution {
        public static void CenterGraphicsWindow() {
            var w = Sb.W;
            var screen = Screen.PrimaryScreen.WorkingArea;
            w.Location = new Point(screen.X + (screen.Width - w.Width) / 2, screen.Y + (screen.Height - w.Height) / 2);
        }
    }
}
