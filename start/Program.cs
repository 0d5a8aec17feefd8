using System;

/// <summary>
/// The start: does what the engine does when the game is launched.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("start: the engine stand-in is not in place yet");
        return 0;
    }
}
