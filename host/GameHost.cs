// The host's commands: what a user does to the running game (see README), shared by the start and the tests.
using System;
using System.Globalization;
using UnityEngine;

public static class GameHost
{
    /// <summary>Starts the engine afresh.</summary>
    public static void Start()
    {
        Engine.Reset();
        Engine.Step();
    }

    /// <summary>Carries out one command line; returns what it shows.</summary>
    public static string Do(string line)
    {
        string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return "";
        switch (w[0])
        {
            case "wait":
                Engine.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
                return "";
            case "pause":
                Engine.ApplicationPause(true);
                return "";
            case "resume":
                Engine.ApplicationPause(false);
                return "";
            default:
                return "unknown command: " + w[0];
        }
    }
}
