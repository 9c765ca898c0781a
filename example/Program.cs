using System;
using UnityEngine;

/// <summary>
/// The start: loads the menu, then runs one frame a line of standard input until input ends or the
/// game quits. See Host.Feed for the lines.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Host.Start();
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            Host.Feed(line);
        }
    }
}
