/*
 * A Small Basic level editor that keeps a set of grid levels as rows of characters and lets the
 * user paint cells, switch, reorder, insert and delete levels, save and load them as text files,
 * and start the game on them. _Main builds five LitDev windows in turn: 0 splash, 1 editor, 2
 * about, 3 help and 4 progress. It then asks for the grid size and builds one rectangle per cell.
 * Every later action runs from the button, combo-box and cell mouse events. saveleveldatatoarray
 * turns cell colors into leveldata[level][row] strings, and loadleveldatafromarray paints those
 * strings back, so any level change must save first, then clear, then load. LDWindows.CurrentID
 * selects which window later GraphicsWindow calls affect, so each helper switches back to the
 * editor window 1 when it is done.
 */
using Microsoft.SmallBasic.Library;
using Microsoft.SmallBasic.Library.Internal;
using FC;
using LitDev;
using SayPlus;
internal sealed class _SmallBasicProgram {
    /// <summary>
    /// Pixels between the window top and the grid; cell (x, y) is placed at top y*20 + guispace, so
    /// row 1 starts at 105, below the toolbar separator drawn at 95.
    /// </summary>
    private static Primitive guispace;
    /// <summary>
    /// Level shown in the grid, 1-based; saveleveldatatoarray writes into this index and
    /// loadleveldatafromarray reads from it, so it must still name the old level whenever the grid
    /// is saved.
    /// </summary>
    private static Primitive currentlevel;
    /// <summary>
    /// Number of levels in use; loops that clear, validate or rebuild the level list run from 1 to
    /// this value.
    /// </summary>
    private static Primitive levelcount;
    /// <summary>
    /// One of four tool flags; btnclick sets the clicked tool to 1 and the other three to 0, and
    /// shapeclicked tests them in the order color area, wall, start, empty.
    /// </summary>
    private static Primitive colorareabtnselected;
    /// <summary>
    /// Either "Unnamed" or the path last loaded or saved; it is shown in the window title and is
    /// the target of the fast-save button.
    /// </summary>
    private static Primitive titlepath;
    /// <summary>
    /// Loop flag for the size prompts: 0 keeps asking, 1 accepts the value.
    /// </summary>
    private static Primitive inputcorrect;
    /// <summary>
    /// Grid width in cells, accepted only from 5 to 30; with 20-pixel cells, 30 columns end at x
    /// 620 inside the 640-pixel window.
    /// </summary>
    private static Primitive playfieldwidth;
    private static Primitive playfieldheight;
    private static Primitive backbrush;
    private static Primitive backbrush2;
    private static Primitive starttitle;
    private static Primitive starttext;
    /// <summary>
    /// Busy flag: most handlers run only while it is not 1 and set it for their duration. It starts
    /// at 1 in initialize_mainwindow and is cleared only at the end of createplayfield, so combo
    /// events before the grid exists are ignored.
    /// </summary>
    private static Primitive performinglevelaction;
    private static Primitive colorareabtn;
    private static Primitive wallbtn;
    private static Primitive startareabtn;
    private static Primitive emptycubebtn;
    private static Primitive newbtn;
    private static Primitive loadbtn;
    private static Primitive savebtn;
    private static Primitive quicksavebtn;
    private static Primitive savetestbtn;
    /// <summary>
    /// Level numbers 1..levelcount fed to the combo box. Its item count also bounds the save loops,
    /// which matches levelcount because entries set to "" are removed from a Small Basic array.
    /// </summary>
    private static Primitive levelnrlist;
    private static Primitive levelnrbox;
    private static Primitive blockcolor;
    private static Primitive movedownlevelbtn;
    private static Primitive moveuplevelbtn;
    private static Primitive insertlevelbtn;
    private static Primitive deleteselectedlevelbtn;
    private static Primitive deleteallbtn;
    private static Primitive aboutbtn;
    private static Primitive helpbtn;
    private static Primitive wallbtnselected;
    /// <summary>
    /// Red frame moved around the selected tool button; it is 4 pixels larger than a 100x25 button
    /// and sits 2 pixels up and left of it.
    /// </summary>
    private static Primitive selectshape;
    private static Primitive ldversion;
    private static Primitive historybox;
    private static Primitive nl;
    private static Primitive txt;
    private static Primitive closeabout;
    private static Primitive helpbox;
    private static Primitive hidehelp;
    private static Primitive loadsavetext;
    private static Primitive loadsaveprogressbar;
    private static Primitive percentdonetext;
    private static Primitive y;
    private static Primitive x;
    /// <summary>
    /// Grid of rectangle names indexed shape[x][y], both 1-based; the fill color of each rectangle
    /// is the editable level content.
    /// </summary>
    private static Primitive shape;
    /// <summary>
    /// Together with load, tells refreshsaveloadprogressbar which counters to show; callers set one
    /// to 1 and the other to 0 before each refresh.
    /// </summary>
    private static Primitive save;
    private static Primitive i;
    private static Primitive load;
    private static Primitive levelnr;
    /// <summary>
    /// Highest level number, taken from the last line of a loaded file; it also becomes levelcount.
    /// </summary>
    private static Primitive maxlevel;
    private static Primitive startareabtnselected;
    private static Primitive emptycubebtnselected;
    private static Primitive j;
    /// <summary>
    /// Level content as leveldata[level][row] strings, one character per cell: O color area, X
    /// wall, S start, space empty and ? unpainted.
    /// </summary>
    private static Primitive leveldata;
    private static Primitive gamepath;
    private static Primitive filepath;
    /// <summary>
    /// Set to 1 by a pre-save check when any level's first row holds nothing but ? cells or is
    /// empty; a 1 stops the write.
    /// </summary>
    private static Primitive notfirstrowusederror;
    /// <summary>
    /// Running line number for File.WriteLine over all levels; it advances for every row, including
    /// rows that are not written because they are empty.
    /// </summary>
    private static Primitive textfilelinenumber;
    /// <summary>
    /// Copy of the rows with every ? removed, which is the form written to level files.
    /// </summary>
    private static Primitive gameleveldata;
    /// <summary>
    /// Process id returned by the last game start; it is stopped before the next test start.
    /// </summary>
    private static Primitive lastprocessid;
    private static Primitive lastline;
    private static Primitive rowstring;
    private static Primitive currentrow;
    private static Primitive rowsfound;
    private static Primitive firstrowfound;
    private static Primitive secondrowfound;
    private static Primitive allrowsfound;
    private static Primitive firstrow;
    private static Primitive secondrow;
    private static Primitive levelnrtest;
    private static Primitive lastrow;
    private static Primitive levelrows;
    private static Primitive leveldatarow;
    /// <summary>
    /// Temporary copy of one level's rows, used while two levels swap places.
    /// </summary>
    private static Primitive saveleveldata;
    private static Primitive block;
    private static Primitive startblockfound;
    private static Primitive startblock;
    private static Primitive startareaplaced;
    /// <summary>
    /// Builds every window, then asks for width and height with one retry loop each, and only then
    /// creates the grid; after that the program is driven by events.
    /// </summary>
    internal static void _Main() {
        SmallBasicApplication.BeginProgram();
        // 85 pixels are left above the grid for the tool buttons; see createplayfield for the
        // resulting positions.
        guispace = 85;
        currentlevel = 1;
        levelcount = 1;
        initialize_startscreen();
        initialize_mainwindow();
        initialize_about();
        initialize_help();
        initialize_progessbarwindow();
        colorareabtnselected = 1;
        titlepath = "Unnamed";
        // Makes the editor window current before the prompts, because initialize_progessbarwindow
        // is the last window set up and also ends on window 1.
        LDWindows.CurrentID = 1;
        inputcorrect = 0;
        // Input passes only if it is non-empty, numeric and from 5 to 30. For example, "abc" fails
        // the number test, "4" fails the range test and "12" is accepted; each failure shows an
        // error and the prompt repeats.
        while ((inputcorrect == 0)) {
            FCDialogs.T_PromptDialogTitle = "SB-Maze Level Editor";
            playfieldwidth = FCDialogs.AskForTextLine("Playfieldwidth (5-30):");
            if ((playfieldwidth != "")) {
                if ((LDUtilities.IsNumber(playfieldwidth) == "True")) {
                    if (Primitive.op_And((playfieldwidth >= 5), 
                                (playfieldwidth <= 30))) {
                        inputcorrect = 1;
                    }
                    else {
                        inputcorrect = 0;
                    }
                }
                else {
                    inputcorrect = 0;
                }
            }
            else {
                inputcorrect = 0;
            }
            if ((inputcorrect == 0)) {
                FCDialogs.T_InformationDialogTitle = "SB-Maze Level Editor";
                FCDialogs.ShowMessageAsError("Invalid input!");
            }
        }
        // Resets the flag, because the width loop left it at 1 and the height loop would otherwise
        // never run.
        inputcorrect = 0;
        while ((inputcorrect == 0)) {
            FCDialogs.T_PromptDialogTitle = "SB-Maze Level Editor";
            playfieldheight = FCDialogs.AskForTextLine("Playfieldheight (5-30):");
            if ((playfieldheight != "")) {
                if ((LDUtilities.IsNumber(playfieldheight) == "True")) {
                    if (Primitive.op_And((playfieldheight >= 5), 
                                (playfieldheight <= 30))) {
                        inputcorrect = 1;
                    }
                    else {
                        inputcorrect = 0;
                    }
                }
                else {
                    inputcorrect = 0;
                }
            }
            else {
                inputcorrect = 0;
            }
            if ((inputcorrect == 0)) {
                FCDialogs.T_InformationDialogTitle = "SB-Maze Level Editor";
                FCDialogs.ShowMessageAsError("Invalid input!");
            }
        }
        // Both sizes are known now, so the grid can be built; createplayfield also clears the busy
        // flag so the event handlers start working.
        createplayfield();
        TextWindow.PauseIfVisible();
        SmallBasicApplication.EndProgram();
    }
    /// <summary>
    /// Sets up window 0 as a fixed-size splash with a gradient background and the text "Program is
    /// starting...". It stays visible until initialize_progessbarwindow hides it.
    /// </summary>
    internal static void initialize_startscreen() {
        LDWindows.CurrentID = 0;
        GraphicsWindow.Width = 320;
        GraphicsWindow.Height = 220;
        GraphicsWindow.FontSize = 30;
        GraphicsWindow.Title = "Start";
        GraphicsWindow.CanResize = 0;
        LDGraphicsWindow.Style = 0;
        LDGraphicsWindow.TopMost = "True";
        // Turns off LitDev's error pop-ups for general, shape and file errors, so failed file
        // reads return quietly.
        LDUtilities.ShowErrors = "False";
        LDUtilities.ShowNoShapeErrors = "False";
        LDUtilities.ShowFileErrors = "False";
        SPResolution.CenterGraphicsWindow();
        LDGraphicsWindow.Icon = (Program.Directory + "\\Logo.ico");
        GraphicsWindow.FontName = "Segoe UI";
        backbrush = LDShapes.BrushGradient("1=#0080FF;2=White", "V");
        backbrush2 = LDShapes.BrushGradient("1=#0080FF;2=LightBlue", "V");
        LDGraphicsWindow.BackgroundBrush(backbrush);
        GraphicsWindow.CanResize = "False";
        GraphicsWindow.PenColor = "Blue";
        LDShapes.BrushRectangle(backbrush2, 5, 5, 317, 237);
        GraphicsWindow.BrushColor = "DarkBlue";
        // Shows the wait cursor while the other windows are being built.
        LDCursors.Wait();
        GraphicsWindow.FontSize = 31;
        GraphicsWindow.DrawImage((Program.Directory + "\\Logo.ico"), 150, 20);
        starttitle = Shapes.AddText("SB-Maze Level Editor");
        Shapes.Move(starttitle, 10, 60);
        GraphicsWindow.FontSize = 24;
        GraphicsWindow.DrawText(95, 130, "Version 1.1");
        GraphicsWindow.FontSize = 12;
        GraphicsWindow.BrushColor = "Black";
        starttext = Shapes.AddText("Program is starting...");
        Shapes.Move(starttext, 10, 220);
        GraphicsWindow.BrushColor = "#0080FF";
    }
    /// <summary>
    /// Creates window 1, the editor, hidden at first, and lays out the tool, level and file buttons
    /// along the top 95 pixels. It hooks btnclick and cmbboxchange to the control events.
    /// </summary>
    internal static void initialize_mainwindow() {
        LDWindows.Create();
        LDWindows.CurrentID = 1;
        GraphicsWindow.Title = "SB-Maze Level Editor - Unnamed";
        LDGraphicsWindow.Icon = (Program.Directory + "\\Logo.ico");
        GraphicsWindow.PenWidth = 0.75;
        GraphicsWindow.PenColor = "Black";
        GraphicsWindow.Width = 640;
        GraphicsWindow.Height = 700;
        // Stays hidden until initialize_progessbarwindow shows it after the splash is removed.
        GraphicsWindow.Hide();
        GraphicsWindow.BackgroundColor = "WhiteSmoke";
        SPResolution.CenterGraphicsWindow();
        // Keeps cmbboxchange and the guarded buttons idle until createplayfield finishes.
        performinglevelaction = 1;
        GraphicsWindow.FontName = "Segoe UI";
        GraphicsWindow.FontBold = "False";
        GraphicsWindow.BrushColor = "Black";
        GraphicsWindow.DrawText(5, 5, "Blocks:");
        colorareabtn = Controls.AddButton("Colorarea", 5, 30);
        Controls.SetSize(colorareabtn, 100, 25);
        LDShapes.BrushColour(colorareabtn, "CornflowerBlue");
        wallbtn = Controls.AddButton("Wall", 115, 30);
        LDShapes.BrushColour(wallbtn, "#3e3e3e");
        Controls.SetSize(wallbtn, 100, 25);
        startareabtn = Controls.AddButton("Startblock", 5, 60);
        Controls.SetSize(startareabtn, 100, 25);
        LDShapes.BrushColour(startareabtn, "Orange");
        emptycubebtn = Controls.AddButton("Emptyblock", 115, 60);
        LDShapes.BrushColour(emptycubebtn, "LightGray");
        Controls.SetSize(emptycubebtn, 100, 25);
        GraphicsWindow.DrawText(405, 5, "Load / Save:");
        newbtn = Controls.AddButton("New", 405, 25);
        Controls.SetSize(newbtn, 95, 25);
        loadbtn = Controls.AddButton("Load", 500, 25);
        Controls.SetSize(loadbtn, 95, 25);
        savebtn = Controls.AddButton("Save", 500, 60);
        Controls.SetSize(savebtn, 70, 25);
        quicksavebtn = Controls.AddButton("FS", 570, 60);
        Controls.SetSize(quicksavebtn, 25, 25);
        LDDialogs.ToolTip(quicksavebtn, "Fast save");
        savetestbtn = Controls.AddButton("Test Level", 405, 60);
        Controls.SetSize(savetestbtn, 95, 25);
        GraphicsWindow.DrawText(235, 5, "Levelnumber:");
        // The list starts with a single level 1, matching levelcount = 1.
        levelnrlist[1] = 1;
        levelnrbox = LDControls.AddComboBox(levelnrlist, 65, 100);
        Controls.Move(levelnrbox, 320, 5);
        // Fires on user and programmatic selection changes; cmbboxchange checks the busy flag, so
        // selections made inside guarded handlers do not reload the grid a second time.
        LDControls.ComboBoxItemChanged += cmbboxchange;
        movedownlevelbtn = Controls.AddButton("▼", 235, 31);
        Controls.SetSize(movedownlevelbtn, 30, 25);
        LDDialogs.ToolTip(movedownlevelbtn, "Move level down");
        moveuplevelbtn = Controls.AddButton("▲", 265, 31);
        Controls.SetSize(moveuplevelbtn, 30, 25);
        LDDialogs.ToolTip(moveuplevelbtn, "Move level up");
        insertlevelbtn = Controls.AddButton("+", 325, 31);
        Controls.SetSize(insertlevelbtn, 30, 25);
        LDDialogs.ToolTip(insertlevelbtn, "Add Level");
        deleteselectedlevelbtn = Controls.AddButton("-", 355, 31);
        Controls.SetSize(deleteselectedlevelbtn, 30, 25);
        LDDialogs.ToolTip(deleteselectedlevelbtn, "Delete selected level");
        deleteallbtn = Controls.AddButton("Delete all blocks", 235, 60);
        Controls.SetSize(deleteallbtn, 150, 25);
        aboutbtn = Controls.AddButton("", 610, 25);
        LDShapes.SetImage(aboutbtn, (Program.Directory + "\\Info.ico"));
        Controls.SetSize(aboutbtn, 25, 25);
        helpbtn = Controls.AddButton("", 610, 60);
        LDShapes.SetImage(helpbtn, (Program.Directory + "\\Help.ico"));
        Controls.SetSize(helpbtn, 25, 25);
        // All buttons of windows 1 to 3 share this one handler, which compares the clicked name
        // with each stored button.
        Controls.ButtonClicked += btnclick;
        selectshape = Shapes.AddRectangle(104, 29);
        LDShapes.PenColour(selectshape, "Red");
        LDShapes.PenWidth(selectshape, 2);
        LDShapes.BrushColour(selectshape, "Transparent");
        // The frame is placed behind the buttons so it does not cover the selected button's face.
        LDShapes.ZIndex(selectshape, -1);
        // Starts around the Colorarea button at (5, 30), matching colorareabtnselected = 1 in
        // _Main.
        Shapes.Move(selectshape, 3, 28);
        GraphicsWindow.DrawLine(0, 95, 800, 95);
    }
    /// <summary>
    /// Creates window 2, the hidden About window, with fixed text, the LitDev version and a
    /// read-only version-history box. closeabout hides it again through btnclick.
    /// </summary>
    internal static void initialize_about() {
        LDWindows.Create();
        LDWindows.CurrentID = 2;
        GraphicsWindow.Width = 380;
        GraphicsWindow.Height = 345;
        GraphicsWindow.CanResize = "False";
        GraphicsWindow.Title = "About SB-Maze Level Editor";
        GraphicsWindow.Hide();
        LDGraphicsWindow.ShowInTaskbar = "False";
        LDGraphicsWindow.Icon = (Program.Directory + "\\Info.ico");
        GraphicsWindow.BackgroundColor = "WhiteSmoke";
        SPResolution.CenterGraphicsWindow();
        GraphicsWindow.PenColor = "Black";
        GraphicsWindow.FontName = "Segoe UI";
        GraphicsWindow.FontBold = "False";
        GraphicsWindow.FontSize = "12";
        GraphicsWindow.BrushColor = "Black";
        GraphicsWindow.FontSize = 32;
        GraphicsWindow.FontBold = "True";
        GraphicsWindow.DrawText(50, 1, "SB-Maze Level Editor");
        GraphicsWindow.DrawLine(0, 50, 390, 50);
        GraphicsWindow.FontSize = 12;
        GraphicsWindow.FontBold = "True";
        GraphicsWindow.DrawBoundText(5, 55, 340, "Leveleditor for my game SB-Maze, to quickly create and test levels!");
        GraphicsWindow.FontBold = "False";
        GraphicsWindow.DrawText(5, 105, "Programmed by: LanroNia");
        GraphicsWindow.DrawText(5, 120, "Version: 1.1");
        GraphicsWindow.DrawText(5, 135, "Date: 29.08.2021 - 23.12.2021");
        GraphicsWindow.DrawText(5, 150, "Programmed with:      MS Small Basic 1.2");
        ldversion = LDShell.Version;
        if ((ldversion == "0.0.0.0")) {
            ldversion = "?";
        }
        GraphicsWindow.DrawText(5, 165, ("Included LitDev-Extension Version: " 
                        + ldversion));
        GraphicsWindow.DrawText(5, 190, "Version history:");
        LDControls.RichTextBoxReadOnly = "True";
        LDControls.RichTextBoxTextAlignment = "Left";
        historybox = LDControls.AddRichTextBox(370, 100);
        Controls.Move(historybox, 5, 210);
        // Character 10 is a line feed and separates the history entries in the text box.
        nl = Text.GetCharacter(10);
        txt = txt + ("- Version 0.7 -" 
                    + (nl + ("first Version with working editor with mouse support, loading / saving of levels in textfiles, Testfunction" 
                    + (nl + ("" + (nl + ("- Version 0.9 -" + (nl + ("many bugfixes / improvements, Support for multiple levels in one single file, better error detection" + (nl + ("" + (nl + ("- Version 1.0 -" + (nl + ("Improvements, added Help - and About dialogs, nicer dialogboxes, removed Debug-Infos, Level-testing: kill last-opened process" + (nl + ("" + (nl + ("- Version 1.1 -" + (nl + "Improvements, Progressbar when loading and saving of levels, Now possible to save path to game as textfile (GamePath.txt)" + nl))))))))))))))))))));
        LDControls.RichTextBoxSetText(historybox, txt, "False");
        GraphicsWindow.DrawImage((Program.Directory + "\\Logo.ico"), 10, 9);
        GraphicsWindow.DrawImage((Program.Directory + "\\SB.ico"), 105, 150);
        closeabout = Controls.AddButton("Close", 230, 315);
        Controls.SetSize(closeabout, 145, 25);
        // Closing this window does not end the program.
        LDGraphicsWindow.ExitOnClose = "False";
        LDGraphicsWindow.CancelClose = "False";
        // The title bar exit button is disabled, so the window is closed only with the Close
        // button.
        LDGraphicsWindow.ExitButtonMode("About SB-Maze Level Editor", "Disabled");
        LDGraphicsWindow.TopMost = "True";
    }
    /// <summary>
    /// Creates window 3, the hidden Help window, which shows Help.rtf from the program folder in a
    /// read-only rich text box; hidehelp hides it through btnclick.
    /// </summary>
    internal static void initialize_help() {
        LDWindows.Create();
        LDWindows.CurrentID = 3;
        GraphicsWindow.CanResize = "True";
        GraphicsWindow.Width = 600;
        GraphicsWindow.Height = 350;
        LDGraphicsWindow.Resize = 0;
        SPResolution.CenterGraphicsWindow();
        LDGraphicsWindow.Icon = (Program.Directory + "\\Help.ico");
        LDGraphicsWindow.TopMost = "True";
        GraphicsWindow.Title = "Help";
        GraphicsWindow.Hide();
        LDGraphicsWindow.ShowInTaskbar = "False";
        LDGraphicsWindow.ExitOnClose = "False";
        LDGraphicsWindow.CancelClose = "False";
        LDGraphicsWindow.ExitButtonMode("Help", "Disabled");
        GraphicsWindow.BackgroundColor = "WhiteSmoke";
        GraphicsWindow.PenColor = "Black";
        helpbox = LDControls.AddRichTextBox(600, 313);
        // Makes the help text read-only by setting the control's IsReadOnly property directly.
        LDShapes.SetProperty(helpbox, "IsReadOnly", "True");
        LDControls.RichTextBoxLoad(helpbox, (Program.Directory + "\\Help.rtf"), "False");
        hidehelp = Controls.AddButton("Close", 440, 320);
        Controls.SetSize(hidehelp, 150, 25);
    }
    /// <summary>
    /// Creates window 4, the hidden progress window, with a status text, a horizontal bar and a
    /// percent label drawn above the bar. It then ends the start-up sequence by hiding the splash
    /// and showing the editor.
    /// </summary>
    internal static void initialize_progessbarwindow() {
        LDWindows.Create();
        LDWindows.CurrentID = 4;
        GraphicsWindow.Width = 324;
        GraphicsWindow.Height = 55;
        SPResolution.CenterGraphicsWindow();
        GraphicsWindow.Hide();
        GraphicsWindow.BackgroundColor = "WhiteSmoke";
        GraphicsWindow.Title = "Please wait...";
        LDGraphicsWindow.TopMost = "True";
        LDGraphicsWindow.Icon = (Program.Directory + "\\Logo.ico");
        GraphicsWindow.CanResize = "False";
        LDGraphicsWindow.ExitOnClose = "False";
        LDGraphicsWindow.CancelClose = "False";
        LDGraphicsWindow.ExitButtonMode("Please wait...", "Disabled");
        GraphicsWindow.PenColor = "Blue";
        LDCursors.Wait();
        loadsavetext = Shapes.AddText("");
        Shapes.Move(loadsavetext, 100, 5);
        loadsaveprogressbar = LDControls.AddProgressBar(315, 25, "H");
        Controls.Move(loadsaveprogressbar, 5, 27);
        LDShapes.PenColour(loadsaveprogressbar, "CornflowerBlue");
        percentdonetext = Shapes.AddText("");
        Shapes.Move(percentdonetext, 150, 31);
        // The percent label gets a higher z-index so it stays readable over the bar.
        LDShapes.ZIndex(percentdonetext, 2);
        // Keeps the splash up for half a second more before it is hidden.
        Program.Delay(500);
        // Switches to window 0 only to hide the splash, then makes the editor current and visible;
        // later code expects window 1 to be current.
        LDWindows.CurrentID = 0;
        GraphicsWindow.Hide();
        LDWindows.CurrentID = 1;
        GraphicsWindow.Show();
    }
    /// <summary>
    /// Creates a playfieldwidth x playfieldheight grid of 20x20 white rectangles, then hooks
    /// mouse-down and mouse-move of each to the handler named ShapeClicked, so holding a button
    /// while dragging paints several cells. For example, cell (1, 1) is placed at (20, 105) and
    /// cell (30, 30) at (600, 685).
    /// </summary>
    internal static void createplayfield() {
        for (y = 1; (y <= playfieldheight); y = (y + 1)) {
            for (x = 1; (x <= playfieldwidth); x = (x + 1)) {
                // Small Basic arrays are values, so the inner column is updated and then stored
                // back into the outer array; every nested write in this program follows this
                // pattern.
                shape = Primitive.SetArrayValue(Primitive.SetArrayValue(Shapes.AddRectangle(20, 20), shape[x], y), shape, x);
                Shapes.Move(shape[x][y], (x * 20), ((y * 20) + guispace));
                LDShapes.BrushColour(shape[x][y], "White");
            }
        }
        // Events are registered in a second pass, after every rectangle exists.
        for (y = 1; (y <= playfieldheight); y = (y + 1)) {
            for (x = 1; (x <= playfieldwidth); x = (x + 1)) {
                FCControls.RegisterMouseDownEvent(shape[x][y], "ShapeClicked");
                FCControls.RegisterMouseMoveEvent(shape[x][y], "ShapeClicked");
            }
        }
        // The grid exists now, so the guarded handlers may run.
        performinglevelaction = 0;
    }
    /// <summary>
    /// Shows window 4 and returns to the editor window.
    /// </summary>
    internal static void showsaveloadprogressbar() {
        LDWindows.CurrentID = 4;
        GraphicsWindow.Show();
        LDWindows.CurrentID = 1;
    }
    /// <summary>
    /// Hides window 4, returns to the editor window and resets the bar to 0 for the next use.
    /// </summary>
    internal static void hidesaveloadprogressbar() {
        LDWindows.CurrentID = 4;
        GraphicsWindow.Hide();
        LDWindows.CurrentID = 1;
        LDControls.ProgressBarValue(loadsaveprogressbar, 0);
    }
    /// <summary>
    /// Updates the progress window for the level about to be processed. In save mode it uses i of
    /// the list count (level 3 of 4 gives 75); in load mode it uses levelnr of maxlevel. The
    /// percentage is shown with up to one decimal.
    /// </summary>
    internal static void refreshsaveloadprogressbar() {
        LDWindows.CurrentID = 4;
        if ((save == 1)) {
            Shapes.SetText(loadsavetext, ("Saving Level: " 
                            + (i + ("/" + Array.GetItemCount(levelnrlist)))));
            LDControls.ProgressBarValue(loadsaveprogressbar, ((i / Array.GetItemCount(levelnrlist)) * 100));
            Shapes.SetText(percentdonetext, (LDMath.FixDecimal(((i / Array.GetItemCount(levelnrlist)) * 100), 1) 
                            + " %"));
        }
        else {
            if ((load == 1)) {
                Shapes.SetText(loadsavetext, ("Loading Level: " 
                                + (levelnr + ("/" + maxlevel))));
                LDControls.ProgressBarValue(loadsaveprogressbar, ((levelnr / maxlevel) * 100));
                Shapes.SetText(percentdonetext, (LDMath.FixDecimal(((levelnr / maxlevel) * 100), 1) 
                                + " %"));
            }
        }
        // Restores the editor as the current window, since the calling loops draw there next.
        LDWindows.CurrentID = 1;
    }
    /// <summary>
    /// Dispatches every button click through a series of independent comparisons with
    /// Controls.LastClickedButton. The file and level actions check and set performinglevelaction.
    /// </summary>
    internal static void btnclick() {
        // The four tool branches move the red frame onto the clicked button and leave exactly one
        // tool flag at 1.
        if ((Controls.LastClickedButton == colorareabtn)) {
            Shapes.Move(selectshape, 3, 28);
            colorareabtnselected = 1;
            wallbtnselected = 0;
            startareabtnselected = 0;
            emptycubebtnselected = 0;
        }
        if ((Controls.LastClickedButton == wallbtn)) {
            Shapes.Move(selectshape, 113, 28);
            wallbtnselected = 1;
            colorareabtnselected = 0;
            startareabtnselected = 0;
            emptycubebtnselected = 0;
        }
        if ((Controls.LastClickedButton == startareabtn)) {
            Shapes.Move(selectshape, 3, 58);
            startareabtnselected = 1;
            wallbtnselected = 0;
            colorareabtnselected = 0;
            emptycubebtnselected = 0;
        }
        if ((Controls.LastClickedButton == emptycubebtn)) {
            Shapes.Move(selectshape, 113, 58);
            emptycubebtnselected = 1;
            startareabtnselected = 0;
            wallbtnselected = 0;
            colorareabtnselected = 0;
        }
        // New: clears the grid and every stored row of every level, empties the level list, then
        // rebuilds it with one level and shows that level.
        if ((Controls.LastClickedButton == newbtn)) {
            titlepath = "Unnamed";
            GraphicsWindow.Title = ("SB-Maze Level Editor - " + titlepath);
            deleteall();
            // Each row of each level is cleared; the row count is playfieldheight because each
            // level holds one string per grid row.
            for (i = 1; (i <= levelcount); i = (i + 1)) {
                for (j = 1; (j <= playfieldheight); j = (j + 1)) {
                    leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue("", leveldata[i], j), leveldata, i);
                }
            }
            // Setting the entries to "" removes them from the array, so the combo list drops to
            // the single entry added below.
            for (i = 1; (i <= levelcount); i = (i + 1)) {
                levelnrlist[i] = "";
            }
            currentlevel = 1;
            levelcount = 1;
            for (i = 1; (i <= levelcount); i = (i + 1)) {
                levelnrlist[i] = i;
            }
            LDControls.ComboBoxContent(levelnrbox, levelnrlist);
            LDControls.ComboBoxSelect(levelnrbox, 1);
            // All rows are empty, so nothing is painted; the grid stays white from deleteall.
            loadleveldatafromarray();
            performinglevelaction = 0;
        }
        // Test Level: writes all levels to CustomLevels.lev in the folder named in GamePath.txt,
        // writes the selected level number to CustomLevelStartWith.txt, and starts the game with
        // the LoadCustomLevels argument.
        if ((Controls.LastClickedButton == savetestbtn)) {
            if ((performinglevelaction != 1)) {
                gamepath = File.ReadContents((Program.Directory + "\\GamePath.txt"));
                // An empty or unreadable GamePath.txt gives "" here and leads to the error message
                // at the end of this branch.
                if ((gamepath != "")) {
                    performinglevelaction = 1;
                    filepath = (gamepath + "\\CustomLevels.lev");
                    // Stores the grid first, so the current level's latest edits are included in
                    // the check and the file.
                    saveleveldatatoarray();
                    notfirstrowusederror = 0;
                    // A level fails when its first row has no painted cell. For example, "??X??"
                    // leaves "X" after removing ?, but "?????" leaves "" and sets the error flag.
                    for (i = 1; (i <= levelcount); i = (i + 1)) {
                        if (Primitive.op_Or((LDText.Replace(leveldata[i][1], "?", "") == ""), 
                                    (leveldata[i][1] == ""))) {
                            notfirstrowusederror = 1;
                        }
                    }
                    if ((notfirstrowusederror == 1)) {
                        FCDialogs.T_InformationDialogTitle = "SB-Maze Level Editor";
                        FCDialogs.ShowMessageAsInformation("One or more levels do not have blocks in the first row / no blocks at all!");
                    }
                    else {
                        // The file is removed first, so line numbers are written into a fresh file
                        // rather than into an old one.
                        File.DeleteFile(filepath);
                        textfilelinenumber = 0;
                        saveleveldatatoarray();
                        showsaveloadprogressbar();
                        // One pass per level: the progress window is refreshed, then each row has
                        // its ? cells removed and is written unless nothing is left.
                        for (i = 1; (i <= Array.GetItemCount(levelnrlist)); i = (i + 1)) {
                            load = 0;
                            save = 1;
                            refreshsaveloadprogressbar();
                            for (y = 1; (y <= playfieldheight); y = (y + 1)) {
                                textfilelinenumber = (textfilelinenumber + 1);
                                gameleveldata = Primitive.SetArrayValue(Primitive.SetArrayValue(LDText.Replace(leveldata[i][y], "?", ""), gameleveldata[i], y), gameleveldata, i);
                                if ((gameleveldata[i][y] != "")) {
                                    // Each line has the form LevelData[2][3] = "XX OS", with the
                                    // quotes made from character 34; this is the form the load
                                    // branch parses.
                                    File.WriteLine(filepath, textfilelinenumber, ("LevelData[" 
                                                    + (i + ("][" 
                                                    + (y + ("] = " 
                                                    + (Text.GetCharacter(34) 
                                                    + (gameleveldata[i][y] + Text.GetCharacter(34)))))))));
                                }
                            }
                        }
                        // Stops the game instance started by the previous test before starting a
                        // new one.
                        LDProcess.Stop(lastprocessid);
                        File.WriteContents((gamepath + "\\CustomLevelStartWith.txt"), LDControls.ComboBoxGetSelected(levelnrbox));
                        lastprocessid = LDProcess.Start((gamepath + "\\SB-Maze.exe"), "LoadCustomLevels");
                        // A process id of -1 means the game could not be started from the
                        // configured folder.
                        if ((lastprocessid == -1)) {
                            FCDialogs.T_InformationDialogTitle = "SB-Maze Level Editor";
                            FCDialogs.ShowMessageAsError("Could not start the game! Please check path in GamePath.txt!");
                        }
                    }
                    performinglevelaction = 0;
                    hidesaveloadprogressbar();
                }
                else {
                    FCDialogs.T_InformationDialogTitle = "SB-Maze Level Editor";
                    FCDialogs.ShowMessageAsError("No path to the game in the file! Please enter the path to the game into the GamePath.txt!");
                }
            }
        }
        // Save: asks for a target file, accepts only names ending in .lev or .LEV, checks every
        // level's first row, then writes all levels in the same line format as Test Level and
        // makes the file the current title path.
        if ((Controls.LastClickedButton == savebtn)) {
            if ((performinglevelaction != 1)) {
                performinglevelaction = 1;
                filepath = LDDialogs.SaveFile("Levelfiles|*.lev|All Files|*.*", "");
                if ((filepath != "")) {
                    // The extension test is case-sensitive for these two spellings only, so a name
                    // ending in .Lev is rejected.
                    if (Primitive.op_And((Text.EndsWith(filepath, ".lev") == "False"), 
                                (Text.EndsWith(filepath, ".LEV") == "False"))) {
                        FCDialogs.T_InformationDialogTitle = "SB-Maze Level Editor";
                        FCDialogs.ShowMessageAsError("File is no Levelfile!");
                    }
                    else {
                        saveleveldatatoarray();
                        notfirstrowusederror = 0;
                        for (i = 1; (i <= levelcount); i = (i + 1)) {
                            if (Primitive.op_Or((LDText.Replace(leveldata[i][1], "?", "") == ""), 
                                        (leveldata[i][1] == ""))) {
                                notfirstrowusederror = 1;
                            }
                        }
                        if ((notfirstrowusederror == 1)) {
                            FCDialogs.T_InformationDialogTitle = "SB-Maze Level Editor";
                            FCDialogs.ShowMessageAsError("One or more levels do not have blocks in the first row / no blocks at all!");
                        }
                        else {
                            // The title path is set before writing, so the fast-save button
                            // targets this file afterwards.
                            titlepath = filepath;
                            GraphicsWindow.Title = ("SB-Maze Level Editor - " + titlepath);
                            File.DeleteFile(filepath);
                            textfilelinenumber = 0;
                            saveleveldatatoarray();
                            showsaveloadprogressbar();
                            for (i = 1; (i <= Array.GetItemCount(levelnrlist)); i = (i + 1)) {
                                load = 0;
                                save = 1;
                                refreshsaveloadprogressbar();
                                for (y = 1; (y <= playfieldheight); y = (y + 1)) {
                                    textfilelinenumber = (textfilelinenumber + 1);
                                    gameleveldata = Primitive.SetArrayValue(Primitive.SetArrayValue(LDText.Replace(leveldata[i][y], "?", ""), gameleveldata[i], y), gameleveldata, i);
                                    if ((gameleveldata[i][y] != "")) {
                                        File.WriteLine(filepath, textfilelinenumber, ("LevelData[" 
                                                        + (i + ("][" 
                                                        + (y + ("] = " 
                                                        + (Text.GetCharacter(34) 
                                                        + (gameleveldata[i][y] + Text.GetCharacter(34)))))))));
                                    }
                                }
                            }
                        }
                    }
                }
                performinglevelaction = 0;
            }
            hidesaveloadprogressbar();
        }
        // Fast save: writes all levels to the file in titlepath, with the same first-row check and
        // line format as Save, and shows an error while the editor is still "Unnamed".
        if ((Controls.LastClickedButton == quicksavebtn)) {
            if ((performinglevelaction != 1)) {
                performinglevelaction = 1;
                if ((titlepath == "Unnamed")) {
                    FCDialogs.T_InformationDialogTitle = "SB-Maze Level Editor";
                    FCDialogs.ShowMessageAsError("No file opened!");
                }
                if (Primitive.op_And((titlepath != ""), 
                            (titlepath != "Unnamed"))) {
                    saveleveldatatoarray();
                    notfirstrowusederror = 0;
                    for (i = 1; (i <= levelcount); i = (i + 1)) {
                        if (Primitive.op_Or((LDText.Replace(leveldata[i][1], "?", "") == ""), 
                                    (leveldata[i][1] == ""))) {
                            notfirstrowusederror = 1;
                        }
                    }
                    if ((notfirstrowusederror == 1)) {
                        FCDialogs.T_InformationDialogTitle = "SB-Maze Level Editor";
                        FCDialogs.ShowMessageAsInformation("One or more levels do not have blocks in the first row / no blocks at all!");
                    }
                    else {
                        // Fast save reuses the last loaded or saved path as the target.
                        filepath = titlepath;
                        File.DeleteFile(filepath);
                        textfilelinenumber = 0;
                        saveleveldatatoarray();
                        showsaveloadprogressbar();
                        for (i = 1; (i <= Array.GetItemCount(levelnrlist)); i = (i + 1)) {
                            load = 0;
                            save = 1;
                            refreshsaveloadprogressbar();
                            for (y = 1; (y <= playfieldheight); y = (y + 1)) {
                                textfilelinenumber = (textfilelinenumber + 1);
                                gameleveldata = Primitive.SetArrayValue(Primitive.SetArrayValue(LDText.Replace(leveldata[i][y], "?", ""), gameleveldata[i], y), gameleveldata, i);
                                if ((gameleveldata[i][y] != "")) {
                                    File.WriteLine(filepath, textfilelinenumber, ("LevelData[" 
                                                    + (i + ("][" 
                                                    + (y + ("] = " 
                                                    + (Text.GetCharacter(34) 
                                                    + (gameleveldata[i][y] + Text.GetCharacter(34)))))))));
                                }
                            }
                        }
                    }
                }
                performinglevelaction = 0;
            }
            hidesaveloadprogressbar();
        }
        if ((Controls.LastClickedButton == loadbtn)) {
            if ((performinglevelaction != 1)) {
                performinglevelaction = 1;
                filepath = LDDialogs.OpenFile("Levelfiles|*.lev|All Files|*.*", "");
                if ((filepath != "")) {
                    if (Primitive.op_And((Text.EndsWith(filepath, ".lev") == "False"), 
                                (Text.EndsWith(filepath, ".LEV") == "False"))) {
                        FCDialogs.T_InformationDialogTitle = "SB-Maze Level Editor";
                        FCDialogs.ShowMessageAsError("File is no levelfile!");
                    }
                    else if ((Text.GetSubText(File.ReadLine(filepath, 1), 1, 12) != "LevelData[1]")) {
                        FCDialogs.T_InformationDialogTitle = "SB-Maze Level Editor";
                        FCDialogs.ShowMessageAsError("Invalid file!");
                    }
                    else {
                        titlepath = filepath;
                        GraphicsWindow.Title = ("SB-Maze Level Editor - " + titlepath);
                        deleteall();
                        // Clears stored rows before the new file's data is read in.
                        for (y = 1; (y <= (playfieldheight * levelcount)); y = (y + 1)) {
                            for (x = 1; (x <= levelcount); x = (x + 1)) {
                                leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue("", leveldata[x], y), leveldata, x);
                            }
                        }
                        for (i = 1; (i <= levelcount); i = (i + 1)) {
                            levelnrlist[i] = "";
                        }
                        // LDFile.Length is used here as the number of the last line to read.
                        lastline = LDFile.Length(filepath);
                        rowstring = File.ReadLine(filepath, lastline);
                        // Splitting the last line on "LevelData[" and then on "]" leaves the level
                        // number. For example, a last line LevelData[4][12] = "XX" gives 4, so
                        // four levels are loaded.
                        maxlevel = LDText.Split(rowstring, "LevelData[");
                        maxlevel = LDText.Split(maxlevel[1], "]");
                        maxlevel = maxlevel[1];
                        levelcount = maxlevel;
                        for (i = 1; (i <= maxlevel); i = (i + 1)) {
                            levelnrlist[i] = i;
                        }
                        LDControls.ComboBoxContent(levelnrbox, levelnrlist);
                        LDControls.ComboBoxSelect(levelnrbox, 1);
                        showsaveloadprogressbar();
                        // For each level, the scan below finds its first and last line, and then
                        // those lines are copied into leveldata[levelnr][1..].
                        for (levelnr = 1; (levelnr <= maxlevel); levelnr = (levelnr + 1)) {
                            currentrow = 0;
                            rowsfound = 0;
                            firstrowfound = 0;
                            secondrowfound = 0;
                            allrowsfound = 0;
                            firstrow = 0;
                            secondrow = 0;
                            // Scans from the top of the file for the first line of this level and
                            // stops at the first line that belongs to the next level or lies past
                            // the file's end; the line before that is this level's last row.
                            while ((allrowsfound == 0)) {
                                currentrow = (currentrow + 1);
                                rowstring = File.ReadLine(filepath, currentrow);
                                levelnrtest = LDText.Split(rowstring, "LevelData[");
                                levelnrtest = LDText.Split(levelnrtest[1], "]");
                                levelnrtest = levelnrtest[1];
                                if ((levelnr == levelnrtest)) {
                                    if ((firstrowfound != 1)) {
                                        firstrow = currentrow;
                                        firstrowfound = 1;
                                    }
                                }
                                else {
                                    if (Primitive.op_Or(((levelnr + 1) == levelnrtest), 
                                                (currentrow > lastline))) {
                                        if ((secondrowfound != 1)) {
                                            lastrow = (currentrow - 1);
                                            secondrowfound = 1;
                                            allrowsfound = 1;
                                        }
                                    }
                                }
                            }
                            levelrows = ((lastrow + 1) - firstrow);
                            leveldatarow = 0;
                            // The row index leveldatarow counts 1, 2, 3 from firstrow, so the
                            // prefix removed below matches only when the file's row numbers for
                            // this level run on from 1 without gaps.
                            for (i = firstrow; (i <= lastrow); i = (i + 1)) {
                                load = 1;
                                save = 0;
                                refreshsaveloadprogressbar();
                                rowstring = File.ReadLine(filepath, i);
                                leveldatarow = (leveldatarow + 1);
                                // Removes the "LevelData[n][r] = " prefix, leaving the quoted row
                                // text.
                                leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue(LDText.Replace(rowstring, ("LevelData[" 
                                                + (levelnr + ("][" 
                                                + (leveldatarow + "] = ")))), ""), leveldata[levelnr], leveldatarow), leveldata, levelnr);
                                // Removes the quote characters. The stored row then lacks the ?
                                // cells dropped on saving, so the shorter rows leave the cells
                                // past their end white when painted.
                                leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue(LDText.Replace(leveldata[levelnr][leveldatarow], Text.GetCharacter(34), ""), leveldata[levelnr], leveldatarow), leveldata, levelnr);
                            }
                        }
                        // Level 1 is shown after loading, matching the combo selection made above.
                        levelnr = 1;
                        currentlevel = 1;
                        loadleveldatafromarray();
                    }
                }
            }
            hidesaveloadprogressbar();
            performinglevelaction = 0;
        }
        // Add Level: stores the grid into the current level, clears it, appends an empty level at
        // the end, selects that level and shows it as blank.
        if ((Controls.LastClickedButton == insertlevelbtn)) {
            if ((performinglevelaction != 1)) {
                performinglevelaction = 1;
                saveleveldatatoarray();
                deleteall();
                levelcount = (levelcount + 1);
                for (i = 1; (i <= levelcount); i = (i + 1)) {
                    levelnrlist[i] = i;
                }
                for (i = 1; (i <= levelcount); i = (i + 1)) {
                    levelnrlist[i] = i;
                }
                LDControls.ComboBoxContent(levelnrbox, levelnrlist);
                // The busy flag is still 1, so the change event from this selection does not save
                // or reload.
                LDControls.ComboBoxSelect(levelnrbox, levelcount);
                currentlevel = levelcount;
                loadleveldatafromarray();
                performinglevelaction = 0;
            }
        }
        // Delete Level: removes the selected level by shifting every later level up one slot and
        // clearing the freed last slot; a file with one level is refused.
        if ((Controls.LastClickedButton == deleteselectedlevelbtn)) {
            if ((performinglevelaction != 1)) {
                performinglevelaction = 1;
                if ((levelcount == 1)) {
                    FCDialogs.T_InformationDialogTitle = "SB-Maze Level Editor";
                    FCDialogs.ShowMessageAsInformation("Not every level can be deleted. To delete this level use \'Delete All Blocks\'!");
                }
                else {
                    // The selected level is read from the combo box, not from currentlevel.
                    levelnr = LDControls.ComboBoxGetSelected(levelnrbox);
                    saveleveldatatoarray();
                    // Clears the deleted level's rows before the later levels are copied down over
                    // it.
                    for (i = 1; (i <= playfieldheight); i = (i + 1)) {
                        leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue("", leveldata[levelnr], i), leveldata, levelnr);
                    }
                    for (i = 1; (i <= levelcount); i = (i + 1)) {
                        levelnrlist[i] = "";
                    }
                    levelcount = (levelcount - 1);
                    for (i = 1; (i <= levelcount); i = (i + 1)) {
                        levelnrlist[i] = i;
                    }
                    LDControls.ComboBoxContent(levelnrbox, levelnrlist);
                    if ((levelnr < 1)) {
                        levelnr = 1;
                    }
                    // Selects the level before the deleted one. For example, deleting level 2 of 4
                    // selects level 1, moves level 3 into slot 2 and level 4 into slot 3, and
                    // clears slot 4, leaving three levels.
                    LDControls.ComboBoxSelect(levelnrbox, (levelnr - 1));
                    currentlevel = (levelnr - 1);
                    levelnr = (levelnr + 1);
                    // levelnr now names the first level after the deleted one; each row of level j
                    // is copied into j - 1, up to the old last level.
                    for (j = levelnr; (j <= (levelcount + 1)); j = (j + 1)) {
                        for (i = 1; (i <= playfieldheight); i = (i + 1)) {
                            leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue("", leveldata[(j - 1)], i), leveldata, (j - 1));
                            leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue(leveldata[j][i], leveldata[(j - 1)], i), leveldata, (j - 1));
                        }
                    }
                    for (i = 1; (i <= playfieldheight); i = (i + 1)) {
                        leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue("", leveldata[(levelcount + 1)], i), leveldata, (levelcount + 1));
                    }
                    // Deleting level 1 leaves currentlevel at 0, so level 1, which now holds the
                    // former level 2, is selected instead.
                    if ((currentlevel == 0)) {
                        currentlevel = 1;
                        LDControls.ComboBoxSelect(levelnrbox, currentlevel);
                    }
                    loadleveldatafromarray();
                }
                performinglevelaction = 0;
            }
        }
        // Move Up: swaps the selected level's rows with the level above using saveleveldata as a
        // temporary copy, then selects and shows the moved level in its new position.
        if ((Controls.LastClickedButton == moveuplevelbtn)) {
            if ((performinglevelaction != 1)) {
                performinglevelaction = 1;
                saveleveldatatoarray();
                levelnr = LDControls.ComboBoxGetSelected(levelnrbox);
                // Level 1 has no level above it, so the move is refused.
                if ((levelnr == 1)) {
                    FCDialogs.T_InformationDialogTitle = "SB-Maze Level Editor";
                    FCDialogs.ShowMessageAsError("Level can\'t be moved higher!");
                }
                else {
                    // Saves the rows of the level above and clears them, so the swap below cannot
                    // mix the two levels.
                    for (i = 1; (i <= playfieldheight); i = (i + 1)) {
                        saveleveldata = Primitive.SetArrayValue(Primitive.SetArrayValue(leveldata[(levelnr - 1)][i], saveleveldata[(levelnr - 1)], i), saveleveldata, (levelnr - 1));
                        leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue("", leveldata[(levelnr - 1)], i), leveldata, (levelnr - 1));
                    }
                    for (i = 1; (i <= playfieldheight); i = (i + 1)) {
                        leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue(leveldata[levelnr][i], leveldata[(levelnr - 1)], i), leveldata, (levelnr - 1));
                        leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue("", leveldata[levelnr], i), leveldata, levelnr);
                        leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue(saveleveldata[(levelnr - 1)][i], leveldata[levelnr], i), leveldata, levelnr);
                    }
                    // The shown level follows the moved content, one number lower; this relies on
                    // currentlevel matching the combo selection.
                    currentlevel = (currentlevel - 1);
                    LDControls.ComboBoxSelect(levelnrbox, currentlevel);
                    deleteall();
                    loadleveldatafromarray();
                }
                performinglevelaction = 0;
            }
        }
        // Move Down: the mirror of Move Up, swapping the selected level with the one below it; the
        // last level cannot move down.
        if ((Controls.LastClickedButton == movedownlevelbtn)) {
            if ((performinglevelaction != 1)) {
                performinglevelaction = 1;
                saveleveldatatoarray();
                levelnr = LDControls.ComboBoxGetSelected(levelnrbox);
                if ((levelnr == levelcount)) {
                    FCDialogs.T_InformationDialogTitle = "SB-Maze Level Editor";
                    FCDialogs.ShowMessageAsError("Level can\'t be moved lower!");
                }
                else {
                    for (i = 1; (i <= playfieldheight); i = (i + 1)) {
                        saveleveldata = Primitive.SetArrayValue(Primitive.SetArrayValue(leveldata[(levelnr + 1)][i], saveleveldata[(levelnr + 1)], i), saveleveldata, (levelnr + 1));
                        leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue("", leveldata[(levelnr + 1)], i), leveldata, (levelnr + 1));
                    }
                    for (i = 1; (i <= playfieldheight); i = (i + 1)) {
                        leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue(leveldata[levelnr][i], leveldata[(levelnr + 1)], i), leveldata, (levelnr + 1));
                        leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue("", leveldata[levelnr], i), leveldata, levelnr);
                        leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue(saveleveldata[(levelnr + 1)][i], leveldata[levelnr], i), leveldata, levelnr);
                    }
                    currentlevel = (currentlevel + 1);
                    LDControls.ComboBoxSelect(levelnrbox, currentlevel);
                    deleteall();
                    loadleveldatafromarray();
                }
                performinglevelaction = 0;
            }
        }
        // Paints every cell white without changing leveldata; the cleared grid reaches the array
        // at the next save of this level.
        if ((Controls.LastClickedButton == deleteallbtn)) {
            if ((performinglevelaction != 1)) {
                performinglevelaction = 1;
                deleteall();
                performinglevelaction = 0;
            }
        }
        // The help and about buttons switch to window 3 or 2 to show or hide it, then make the
        // editor current again.
        if ((Controls.LastClickedButton == helpbtn)) {
            LDWindows.CurrentID = 3;
            GraphicsWindow.Show();
            LDWindows.CurrentID = 1;
        }
        if ((Controls.LastClickedButton == hidehelp)) {
            LDWindows.CurrentID = 3;
            GraphicsWindow.Hide();
            LDWindows.CurrentID = 1;
        }
        if ((Controls.LastClickedButton == aboutbtn)) {
            LDWindows.CurrentID = 2;
            GraphicsWindow.Show();
            LDWindows.CurrentID = 1;
        }
        if ((Controls.LastClickedButton == closeabout)) {
            LDWindows.CurrentID = 2;
            GraphicsWindow.Hide();
            LDWindows.CurrentID = 1;
        }
    }
    /// <summary>
    /// Handles a level change in the combo box by storing the grid into the old level, clearing it,
    /// and loading the newly selected level. The order matters: currentlevel must still be the old
    /// level when saveleveldatatoarray runs, or the old grid would be written into the new level.
    /// </summary>
    internal static void cmbboxchange() {
        if ((performinglevelaction != 1)) {
            performinglevelaction = 1;
            saveleveldatatoarray();
            deleteall();
            currentlevel = LDControls.ComboBoxGetSelected(levelnrbox);
            // The flag is cleared before the load.
            performinglevelaction = 0;
            loadleveldatafromarray();
        }
    }
    /// <summary>
    /// Turns the grid colors of currentlevel into one string per row. Each cell color maps back to
    /// one character; the colors are the hex values of what the tools paint: CornflowerBlue O,
    /// #3e3e3e X, Orange S, LightGray space, White ?. For example, a 5-wide row White, wall, wall,
    /// CornflowerBlue, White becomes "?XXO?".
    /// </summary>
    internal static void saveleveldatatoarray() {
        levelnr = currentlevel;
        rowstring = "";
        for (y = 1; (y <= playfieldheight); y = (y + 1)) {
            for (x = 1; (x <= playfieldwidth); x = (x + 1)) {
                // Only the five listed colors add a character; a cell of any other color adds
                // nothing, which would make the row shorter.
                blockcolor = FCControls.GetBackground(shape[x][y]);
                if ((blockcolor == "#6495ED")) {
                    rowstring = (rowstring + "O");
                }
                else {
                    if ((blockcolor == "#3E3E3E")) {
                        rowstring = (rowstring + "X");
                    }
                    else {
                        if ((blockcolor == "#FFA500")) {
                            rowstring = (rowstring + "S");
                        }
                        else {
                            if ((blockcolor == "#D3D3D3")) {
                                rowstring = (rowstring + " ");
                            }
                            else {
                                if ((blockcolor == "#FFFFFF")) {
                                    rowstring = (rowstring + "?");
                                }
                            }
                        }
                    }
                }
            }
            // A row is stored only if it is not empty, and the next row then starts from "".
            if ((rowstring != "")) {
                leveldata = Primitive.SetArrayValue(Primitive.SetArrayValue(rowstring, leveldata[levelnr], y), leveldata, levelnr);
                rowstring = "";
            }
        }
    }
    /// <summary>
    /// Paints currentlevel's stored rows onto the grid, the reverse of saveleveldatatoarray. A cell
    /// is painted only when its character is one of the five codes, so cells past the end of a
    /// short or empty row keep their color; callers clear the grid with deleteall before loading
    /// for this reason.
    /// </summary>
    internal static void loadleveldatafromarray() {
        levelnr = currentlevel;
        for (y = 1; (y <= playfieldheight); y = (y + 1)) {
            rowstring = leveldata[levelnr][y];
            for (x = 1; (x <= playfieldwidth); x = (x + 1)) {
                // Takes the character at column x of row y; beyond the row's end this is "" and
                // the cell is left as it is.
                block = Text.GetSubText(leveldata[levelnr][y], x, 1);
                if ((block == "O")) {
                    LDShapes.BrushColour(shape[x][y], "#6495ED");
                }
                else {
                    if ((block == "X")) {
                        LDShapes.BrushColour(shape[x][y], "#3E3E3E");
                    }
                    else {
                        if ((block == "S")) {
                            LDShapes.BrushColour(shape[x][y], "#FFA500");
                        }
                        else {
                            if ((block == " ")) {
                                LDShapes.BrushColour(shape[x][y], "#D3D3D3");
                            }
                            else {
                                if ((block == "?")) {
                                    LDShapes.BrushColour(shape[x][y], "#FFFFFF");
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Paints every cell white; it changes only the grid, not leveldata.
    /// </summary>
    internal static void deleteall() {
        for (y = 1; (y <= playfieldheight); y = (y + 1)) {
            for (x = 1; (x <= playfieldwidth); x = (x + 1)) {
                LDShapes.BrushColour(shape[x][y], "White");
            }
        }
    }
    /// <summary>
    /// Runs on mouse-down and mouse-move over a cell. A held left button paints the cell with the
    /// selected tool, a held right button paints it white, and movement with no button held does
    /// nothing.
    /// </summary>
    internal static void shapeclicked() {
        if (Mouse.IsLeftButtonDown) {
            if ((colorareabtnselected == 1)) {
                LDShapes.BrushColour(FCControls.LastEventSource, "CornflowerBlue");
            }
            else {
                if ((wallbtnselected == 1)) {
                    LDShapes.BrushColour(FCControls.LastEventSource, "#3e3e3e");
                }
                else {
                    if ((startareabtnselected == 1)) {
                        // Stores the grid first, so the search below also sees start blocks
                        // painted since the last level change.
                        saveleveldatatoarray();
                        startblockfound = 0;
                        for (i = 1; (i <= playfieldheight); i = (i + 1)) {
                            // Searches each row of the current level for S, the start-block
                            // character.
                            startblock = LDText.FindAll(leveldata[currentlevel][i], "S");
                            if ((startblock != 0)) {
                                startblockfound = 1;
                            }
                        }
                        // Only one start block per level is allowed; to move it, the old one must
                        // first be painted over, for example with a right click.
                        if ((startblockfound == 1)) {
                            FCDialogs.T_InformationDialogTitle = "SB-Maze Level Editor";
                            FCDialogs.ShowMessageAsInformation("Only one startblock per level possible!");
                        }
                        else {
                            LDShapes.BrushColour(FCControls.LastEventSource, "Orange");
                        }
                    }
                    else {
                        if ((emptycubebtnselected == 1)) {
                            LDShapes.BrushColour(FCControls.LastEventSource, "LightGray");
                        }
                    }
                }
            }
        }
        else {
            if (Mouse.IsRightButtonDown) {
                if ((FCControls.GetBackground(FCControls.LastEventSource) == "Orange")) {
                    startareaplaced = 0;
                }
                // A right click erases the cell by painting it white, which saves as ?.
                LDShapes.BrushColour(FCControls.LastEventSource, "White");
            }
        }
    }
    public _SmallBasicProgram() {
    }
}
