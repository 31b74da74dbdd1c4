// The start: does the engine's part — registers the scenes, loads the first, runs frames at a fixed step and
// reads a user's commands on standard input, one a line (see README); the engine's log and what the commands
// show go to standard output.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        GameHost.Launch();
        string line;
        while (!GameHost.Quitting && (line = Console.ReadLine()) != null)
        {
            string shown = GameHost.Do(line);
            if (!string.IsNullOrEmpty(shown)) Console.WriteLine(shown);
        }
        return 0;
    }
}
