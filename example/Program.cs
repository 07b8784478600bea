using System;
using System.IO;

/// <summary>
/// Starts the game at the menu and plays an input script: the file named on the command line, else play.txt.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string path = args.Length > 0 ? args[0] : File.Exists("example/play.txt") ? "example/play.txt" : Path.Combine(AppContext.BaseDirectory, "play.txt");
        Host.Start("Menu");
        Host.Run(File.ReadAllLines(path), Console.Out);
        Console.Out.WriteLine(Host.Quit ? "quit" : "end of script");
    }
}
