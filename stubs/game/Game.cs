// Stand-in for the game that the editor's Test Level button starts (SB-Maze.exe), which this
// repository does not hold. Started with LoadCustomLevels, it reads the files the editor wrote
// into its folder, says what it read and runs until it is stopped; it plays nothing.
using System;
using System.IO;
using System.Linq;
using System.Threading;

static class Game {
    static void Main(string[] args) {
        if (args.FirstOrDefault() != "LoadCustomLevels") {
            Console.WriteLine("Start with LoadCustomLevels to play the levels in CustomLevels.lev.");
            return;
        }
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        int levels = File.ReadAllLines(Path.Combine(folder, "CustomLevels.lev"))
            .Where(line => line.StartsWith("LevelData["))
            .Select(line => line.Substring(10, line.IndexOf(']') - 10)).Distinct().Count();
        string start = File.ReadAllText(Path.Combine(folder, "CustomLevelStartWith.txt"));
        Console.WriteLine($"Read {levels} levels from CustomLevels.lev, starting with level {start}.");
        Thread.Sleep(Timeout.Infinite);
    }
}
