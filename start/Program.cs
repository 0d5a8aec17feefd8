using System;
using UnityEngine;

/// <summary>
/// The start: launches the game as the engine would, then runs one typed command a line from
/// standard input until quit, end of input or Application.Quit.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Launcher.Boot(args);
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string output = Launcher.Execute(line);
            if (output.Length > 0) Console.WriteLine(output);
        }
        // The end of input closes the game as the window would.
        if (!EngineHost.QuitRequested) Launcher.Execute("quit");
        return 0;
    }
}
