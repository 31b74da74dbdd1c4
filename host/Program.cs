// The start: does the engine's part — registers the scenes, loads the first, runs frames at a fixed step and
// reads a user's commands on standard input, one a line.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        GameHost.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            string shown = GameHost.Do(line);
            if (!string.IsNullOrEmpty(shown)) Console.WriteLine(shown);
        }
        return 0;
    }
}
