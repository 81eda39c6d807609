/*
 * Starts the host at the main menu, then runs one trimmed command per line until end of input,
 * "quit" or an app quit. Blank and "#" lines are skipped. With redirected input each command is
 * echoed, so the output reads as a transcript. An exception becomes one "error:" line, and the
 * loop goes on.
 */
using System;
using UnityEngine;

// The example: starts at the main menu, then runs one command a line from standard input.
public static class Program
{
    public static void Main()
    {
        Host.Start();
        string line;
        while (!Application.isQuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "quit")
            {
                break;
            }
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            try
            {
                Console.Write(Host.Run(line));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            }
        }
    }
}
