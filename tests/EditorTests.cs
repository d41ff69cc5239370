/*
 * Drives the level editor end to end: it starts the program's entry point, queues answers for its
 * dialogs, clicks its buttons found through private fields and presses the mouse on grid cells. It
 * then checks cell colours, window visibility, messages and written files. Every test body goes
 * through Run onto one background STA thread fed from a shared queue, and Run blocks until the
 * body ends, so tests never overlap. Start wipes all of the program's private static fields before
 * calling _Main, so no state carries over between tests. Files go in a temp folder made for this
 * run, and the Test Level tests reset GamePath.txt to empty when they finish.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using FC;
using Microsoft.SmallBasic.Library;
using Xunit;
using File = System.IO.File;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the program through _SmallBasicProgram._Main(), hands the dialogs their
// answers, clicks its buttons and presses the mouse on its cells, all on one thread as in the program.
public class EditorTests {
    /// <summary>
    /// Only the thread started in the static constructor consumes this queue; Run adds one job per
    /// test and waits for it.
    /// </summary>
    static readonly BlockingCollection<Action> jobs = new BlockingCollection<Action>();
    /// <summary>
    /// A new GUID per run keeps files saved by earlier runs out of the load tests.
    /// </summary>
    static readonly string folder = Path.Combine(Path.GetTempPath(), "maze-tests-" + Guid.NewGuid().ToString("N"));

    static EditorTests() {
        // The thread is a background thread, so its endless wait on GetConsumingEnumerable does
        // not keep the test process alive.
        var thread = new Thread(() => { foreach (var job in jobs.GetConsumingEnumerable()) job(); }) { IsBackground = true };
        // The apartment must be set before Start; Windows Forms controls and dialogs expect a
        // single-threaded apartment.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        Directory.CreateDirectory(folder);
    }
    static void Run(Action test) {
        Exception error = null;
        using (var done = new ManualResetEventSlim()) {
            // The catch keeps the consumer thread alive for later tests, and done.Set comes after
            // it so Wait returns on failure as well as success.
            jobs.Add(() => { try { test(); } catch (Exception e) { error = e; } done.Set(); });
            done.Wait();
        }
        // Rethrows on the xUnit thread with the original stack trace, so assertion failures are
        // reported against the right test.
        if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
    }

    /// <summary>
    /// GetField returns null for a misspelled name, which then fails with a NullReferenceException
    /// rather than a clear message.
    /// </summary>
    static Primitive Field(string name) =>
        (Primitive)typeof(_SmallBasicProgram).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
    // A fresh start: the program's state is cleared as a new process would have it.
    static void Start(params string[] answers) {
        // Resets every private static field, including the grid, the level list and lastprocessid,
        // to the state a new process would have.
        foreach (var f in typeof(_SmallBasicProgram).GetFields(BindingFlags.Static | BindingFlags.NonPublic)) f.SetValue(null, default(Primitive));
        // The queue is replaced rather than appended to, so answers a previous test left unused
        // are dropped.
        Sb.Answers = new Queue<string>(answers);
        Sb.Shown.Clear();
        _SmallBasicProgram._Main();
    }
    static void Click(string button, params string[] answers) {
        // Answers are queued before the click so that a dialog opened by the button finds them
        // waiting.
        foreach (var a in answers) Sb.Answers.Enqueue(a);
        Sb.Get<Button>(Field(button)).PerformClick();
    }
    /// <summary>
    /// Cells are 20 pixels square: +10 aims at the cell centre and the 95 offset places row 1. For
    /// example, cell (2,3) becomes (50,155). Press and DragTo differ only in click count (1 or 0)
    /// and the last flag, and a DragTo after a Press paints the cells in between.
    /// </summary>
    static void Press(int x, int y, MouseButtons button = MouseButtons.Left) =>
        Sb.Windows[1].Pointer(new MouseEventArgs(button, 1, x * 20 + 10, y * 20 + 95, 0), true);
    static void DragTo(int x, int y, MouseButtons button = MouseButtons.Left) =>
        Sb.Windows[1].Pointer(new MouseEventArgs(button, 0, x * 20 + 10, y * 20 + 95, 0), false);
    /// <summary>
    /// The tests expect an empty string for a position outside the grid.
    /// </summary>
    static string Cell(int x, int y) => FCControls.GetBackground(Field("shape")[x][y]).ToString();
    static ComboBox Levels => Sb.Get<ComboBox>(Field("levelnrbox"));
    static string Last => Sb.Shown.LastOrDefault();
    /// <summary>
    /// White is an unpainted cell, and the others are the four block kinds. Start_ has an
    /// underscore so it does not clash with the Start method.
    /// </summary>
    const string White = "#FFFFFF", Wall = "#3E3E3E", Color = "#6495ED", Start_ = "#FFA500", Empty = "#D3D3D3";

    [Fact]
    public void StartAsksUntilBothSizesAreValidThenShowsAWhiteGrid() => Run(() => {
        // Six answers give four "Invalid input!" messages and a 12 by 7 grid, so "", "abc", "31"
        // and "4" are each rejected and the question is asked again.
        Start("", "abc", "31", "12", "4", "7");
        Assert.Equal(new[] { "Invalid input!", "Invalid input!", "Invalid input!", "Invalid input!" }, Sb.Shown);
        Assert.False(Sb.Windows[0].Visible);
        Assert.True(Sb.Windows[1].Visible);
        // Expects exactly one 20-pixel shape in the editor window per cell: 12 × 7 = 84.
        Assert.Equal(12 * 7, Sb.Items.Values.OfType<Shape>().Count(s => s.Window == Sb.Windows[1] && s.Width == 20));
        Assert.All(from x in Enumerable.Range(1, 12) from y in Enumerable.Range(1, 7) select Cell(x, y), c => Assert.Equal(White, c));
        // Column 13 and row 8 lie just past the grid, so both must read as empty.
        Assert.Equal("", Cell(13, 1) + Cell(1, 8));
    });

    [Fact]
    public void HelpAndAboutOpenAndClose() => Run(() => {
        Start("5", "5");
        Click("helpbtn");
        var help = Sb.Get<RichTextBox>(Field("helpbox"));
        Assert.True(Sb.Windows[3].Visible);
        Assert.True(help.ReadOnly);
        Assert.Contains("Startblock", help.Text);
        Click("hidehelp");
        Assert.False(Sb.Windows[3].Visible);
        Click("aboutbtn");
        Assert.True(Sb.Windows[2].Visible);
        Assert.Contains("- Version 1.1 -", Sb.Get<RichTextBox>(Field("historybox")).Text);
        Click("closeabout");
        Assert.False(Sb.Windows[2].Visible);
        Assert.True(Sb.Windows[1].Visible);
    });

    [Fact]
    public void BlockButtonsChooseWhatTheMousePaintsAndTheRightButtonClears() => Run(() => {
        Start("6", "6");
        var frame = Sb.Get<Shape>(Field("selectshape"));
        // Each tuple gives the button, its colour, where the selection frame must move and the row
        // to paint, so each block kind fills its own row from column 1 to 4.
        var blocks = new[] { ("wallbtn", Wall, 113, 28, 1), ("emptycubebtn", Empty, 113, 58, 2), ("colorareabtn", Color, 3, 28, 3), ("startareabtn", Start_, 3, 58, 4) };
        foreach (var (button, colour, fx, fy, y) in blocks) {
            Click(button);
            Assert.Equal((fx, fy), ((int)frame.X, (int)frame.Y));
            Press(1, y);
            DragTo(4, y);
            Assert.Equal(colour, Cell(1, y));
        }
        // Column 5 stays white because the drag in row 1 stopped at column 4.
        Assert.Equal(new[] { Wall, Wall, Wall, Wall, White }, Enumerable.Range(1, 5).Select(x => Cell(x, 1)));
        // Dragging with the right button from column 2 to 3 whitens only those two cells.
        Press(2, 1, MouseButtons.Right);
        DragTo(3, 1, MouseButtons.Right);
        Assert.Equal(new[] { Wall, White, White, Wall }, Enumerable.Range(1, 4).Select(x => Cell(x, 1)));
    });

    [Fact]
    public void OnlyOneStartBlockALevel() => Run(() => {
        Start("5", "5");
        Click("startareabtn");
        Press(2, 2);
        Assert.Equal(Start_, Cell(2, 2));
        Assert.Empty(Sb.Shown);
        // A second start block is refused with a message, and the cell is left white.
        Press(4, 4);
        Assert.Equal("Only one startblock per level possible!", Last);
        Assert.Equal(White, Cell(4, 4));
    });

    [Fact]
    public void DeleteAllBlocksWhitensTheGrid() => Run(() => {
        Start("5", "5");
        Press(1, 1);
        DragTo(5, 5);
        Click("deleteallbtn");
        Assert.All(from x in Enumerable.Range(1, 5) from y in Enumerable.Range(1, 5) select Cell(x, y), c => Assert.Equal(White, c));
    });

    [Fact]
    public void AddedLevelsKeepTheirBlocksWhenSwitching() => Run(() => {
        Start("5", "5");
        Press(1, 1);
        Click("insertlevelbtn");
        Assert.Equal(2, Levels.Items.Count);
        Assert.Equal(1, Levels.SelectedIndex);
        Assert.Equal(White, Cell(1, 1));
        Press(2, 2);
        // Changing SelectedIndex swaps the grid to that level's blocks.
        Levels.SelectedIndex = 0;
        Assert.Equal((Color, White), (Cell(1, 1), Cell(2, 2)));
        Levels.SelectedIndex = 1;
        Assert.Equal((White, Color), (Cell(1, 1), Cell(2, 2)));
    });

    [Fact]
    public void DeletingALevelMovesTheLaterOnesUp() => Run(() => {
        Start("5", "5");
        // With a single level, deleting is refused.
        Click("deleteselectedlevelbtn");
        Assert.StartsWith("Not every level can be deleted.", Last);
        // Level n gets a colour block at cell (n,1), so the shown cell tells which level is
        // displayed.
        for (int level = 1; level <= 3; level++) {
            if (level > 1) Click("insertlevelbtn");
            Press(level, 1);
        }
        Levels.SelectedIndex = 1;
        Click("deleteselectedlevelbtn");
        Assert.Equal(new object[] { "1", "2" }, Levels.Items.Cast<object>());
        Levels.SelectedIndex = 1;
        // After level 2 is deleted, index 1 shows the former level 3, because only cell (3,1) is
        // coloured.
        Assert.Equal((White, White, Color), (Cell(1, 1), Cell(2, 1), Cell(3, 1)));
    });

    [Fact]
    public void MovingALevelKeepsWhatWasJustPaintedOnIt() => Run(() => {
        Start("5", "5");
        Click("moveuplevelbtn");
        Assert.Equal("Level can't be moved higher!", Last);
        Click("insertlevelbtn");
        // Paints on level 2 and moves it without switching levels, so the stroke must travel with
        // the level.
        Press(2, 1);
        Click("moveuplevelbtn");
        Assert.Equal(0, Levels.SelectedIndex);
        Assert.Equal(Color, Cell(2, 1));
        Press(3, 1);
        Click("movedownlevelbtn");
        Assert.Equal(1, Levels.SelectedIndex);
        Assert.Equal((Color, Color), (Cell(2, 1), Cell(3, 1)));
        // The level is now last of two, so moving it lower is refused; index 0 holds the untouched
        // level.
        Click("movedownlevelbtn");
        Assert.Equal("Level can't be moved lower!", Last);
        Levels.SelectedIndex = 0;
        Assert.Equal((White, White), (Cell(2, 1), Cell(3, 1)));
    });

    [Fact]
    public void NewGoesBackToOneEmptyUnnamedLevel() => Run(() => {
        Start("5", "5");
        Press(1, 1);
        Click("insertlevelbtn");
        Press(2, 2);
        Click("newbtn");
        Assert.Equal("SB-Maze Level Editor - Unnamed", Sb.Windows[1].Text);
        Assert.Equal(new object[] { "1" }, Levels.Items.Cast<object>());
        Assert.Equal((White, White), (Cell(1, 1), Cell(2, 2)));
    });

    // Level 1 gets a wall and level 2 a colour area in every row's first cell, level 2 a wall beside row 3's.
    static void PaintTwoLevels() {
        Click("wallbtn");
        Press(1, 1);
        DragTo(1, 5);
        Click("insertlevelbtn");
        Press(2, 3);
        Click("colorareabtn");
        Press(1, 1);
        DragTo(1, 5);
    }
    /// <summary>
    /// Select's index is zero-based, hence y + 1. For example, Rows(2, "O", "OX") gives
    /// LevelData[2][1] = "O" and LevelData[2][2] = "OX".
    /// </summary>
    static string[] Rows(int level, params string[] rows) => rows.Select((r, y) => $"LevelData[{level}][{y + 1}] = \"{r}\"").ToArray();

    [Fact]
    public void SaveWritesEveryLevelAndFastSaveRewritesIt() => Run(() => {
        string path = Path.Combine(folder, "two.lev");
        Start("5", "5");
        // Before any save or load there is no file, so fast save only reports this.
        Click("quicksavebtn");
        Assert.Equal("No file opened!", Last);
        PaintTwoLevels();
        Click("savebtn", path);
        // A wall is written as X and a colour area as O. Trailing white cells write nothing, so a
        // 5-wide row holding one block is a single character.
        Assert.Equal(Rows(1, "X", "X", "X", "X", "X").Concat(Rows(2, "O", "O", "OX", "O", "O")), File.ReadAllLines(path));
        Assert.Equal("SB-Maze Level Editor - " + path, Sb.Windows[1].Text);
        Assert.Equal("Saving Level: 2/2", Sb.Get<Shape>(Field("loadsavetext")).Text);
        Assert.Equal("100.0 %", Sb.Get<Shape>(Field("percentdonetext")).Text);
        Assert.False(Sb.Windows[4].Visible);
        Click("wallbtn");
        Press(3, 3);
        Click("quicksavebtn");
        // Index 7 is level 2's third row (five lines for level 1, then three for level 2), now
        // with the wall at (3,3).
        Assert.Equal("LevelData[2][3] = \"OXX\"", File.ReadAllLines(path)[7]);
    });

    [Fact]
    public void LoadShowsEveryLevelOfAFile() => Run(() => {
        // The upper-case extension checks that .LEV is accepted as a level file.
        string path = Path.Combine(folder, "three.LEV");
        // In row 3 of level 1, the space must load as an empty block and O as colour area. Cells
        // past a string's end come back white, which clears the (5,5) block painted before
        // loading.
        File.WriteAllLines(path, Rows(1, "XX", "S", " O").Concat(Rows(2, "O")).Concat(Rows(3, "X", "X")));
        Start("5", "5");
        Press(5, 5);
        Click("loadbtn", path);
        Assert.Equal("SB-Maze Level Editor - " + path, Sb.Windows[1].Text);
        Assert.Equal(new object[] { "1", "2", "3" }, Levels.Items.Cast<object>());
        Assert.Equal("Loading Level: 3/3", Sb.Get<Shape>(Field("loadsavetext")).Text);
        Assert.Equal(new[] { Wall, Wall, Start_, Empty, Color, White }, new[] { Cell(1, 1), Cell(2, 1), Cell(1, 2), Cell(1, 3), Cell(2, 3), Cell(5, 5) });
        Levels.SelectedIndex = 2;
        Assert.Equal(new[] { Wall, Wall, White }, new[] { Cell(1, 1), Cell(1, 2), Cell(1, 3) });
    });

    [Fact]
    public void SavedLevelsLoadBackTheSame() => Run(() => {
        string path = Path.Combine(folder, "again.lev");
        Start("5", "5");
        PaintTwoLevels();
        Levels.SelectedIndex = 0;
        // Right-clicking removes level 1's row 3 wall, so that gap must survive the save and
        // reload.
        Press(1, 3, MouseButtons.Right);
        Click("savebtn", path);
        Click("newbtn");
        Click("loadbtn", path);
        Assert.Equal(new[] { Wall, White, Wall, White }, new[] { Cell(1, 1), Cell(1, 3), Cell(1, 5), Cell(2, 3) });
        Levels.SelectedIndex = 1;
        Assert.Equal(new[] { Color, Color, Wall }, new[] { Cell(1, 1), Cell(1, 5), Cell(2, 3) });
    });

    [Fact]
    public void SaveAndLoadRefuseWrongFiles() => Run(() => {
        string invalid = Path.Combine(folder, "invalid.lev"), empty = Path.Combine(folder, "empty.lev");
        // The file starts at level 2 with no level 1, which loading refuses as invalid.
        File.WriteAllLines(invalid, new[] { "LevelData[2][1] = \"X\"" });
        Start("5", "5");
        // A name not ending in .lev is refused before anything is written.
        Click("savebtn", Path.Combine(folder, "level.txt"));
        Assert.Equal("File is no Levelfile!", Last);
        // A block only in row 2 leaves row 1 empty, so the save is refused and no file is created.
        Press(1, 2);
        Click("savebtn", empty);
        Assert.Equal("One or more levels do not have blocks in the first row / no blocks at all!", Last);
        Assert.False(File.Exists(empty));
        Click("loadbtn", Path.Combine(folder, "level.txt"));
        Assert.Equal("File is no levelfile!", Last);
        Click("loadbtn", invalid);
        Assert.Equal("Invalid file!", Last);
        Assert.Equal("SB-Maze Level Editor - Unnamed", Sb.Windows[1].Text);
    });

    /// <summary>
    /// GamePath.txt names the game folder; an empty one gives the no-path message, so the tests
    /// restore it to empty in finally.
    /// </summary>
    static string GamePath => Path.Combine(Program.Directory.ToString(), "GamePath.txt");
    /// <summary>
    /// GetProcessById throws if no process with the stored id is running.
    /// </summary>
    static Process Game => Process.GetProcessById((int)Field("lastprocessid").Number);

    [Fact]
    public void TestLevelWritesTheLevelsAndRestartsTheGame() => Run(() => {
        string game = Directory.CreateDirectory(Path.Combine(folder, "game")).FullName;
        // Copying the game to a temp folder makes CustomLevels.lev and CustomLevelStartWith.txt
        // land there.
        File.Copy(Path.Combine(Program.Directory.ToString(), "SB-Maze.exe"), Path.Combine(game, "SB-Maze.exe"), true);
        File.WriteAllText(GamePath, game);
        try {
            Start("5", "5");
            PaintTwoLevels();
            Levels.SelectedIndex = 0;
            Click("savetestbtn");
            Assert.Equal(Rows(1, "X", "X", "X", "X", "X").Concat(Rows(2, "O", "O", "OX", "O", "O")), File.ReadAllLines(Path.Combine(game, "CustomLevels.lev")));
            // Level 1 (index 0) is selected, so the game is told to start with "1".
            Assert.Equal("1", File.ReadAllText(Path.Combine(game, "CustomLevelStartWith.txt")));
            var first = Game;
            // The game sleeps forever after reading the files, so it must still be running after a
            // second.
            Assert.False(first.WaitForExit(1000));
            Click("savetestbtn");
            // The second click ends the first game and starts a new one, whose id replaces
            // lastprocessid.
            Assert.True(first.WaitForExit(5000));
            Assert.False(Game.HasExited);
            Game.Kill();
            Assert.Empty(Sb.Shown);
        } finally { File.WriteAllText(GamePath, ""); }
    });

    [Fact]
    public void TestLevelRefusesAMissingGameOrAnEmptyFirstRow() => Run(() => {
        Start("5", "5");
        Click("savetestbtn");
        Assert.Equal("No path to the game in the file! Please enter the path to the game into the GamePath.txt!", Last);
        // This folder has no game executable, so the start only fails once the level check passes.
        File.WriteAllText(GamePath, Directory.CreateDirectory(Path.Combine(folder, "nogame")).FullName);
        try {
            Press(1, 2);
            Click("savetestbtn");
            Assert.Equal("One or more levels do not have blocks in the first row / no blocks at all!", Last);
            // With a block in row 1, the level check passes, and starting the game fails next.
            Press(1, 1);
            Click("savetestbtn");
            Assert.Equal("Could not start the game! Please check path in GamePath.txt!", Last);
        } finally { File.WriteAllText(GamePath, ""); }
    });
}
