using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: builds the scene, then runs the engine stand-in's loop. Console commands (show,
/// click, press, release, drag, type, key, gui, set, focus, wait, quit) are read from standard input
/// between frames; the end of the input quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scene.Build();
        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        while (!EngineHost.QuitRequested && !EngineConsole.QuitRequested && !lines.IsCompleted)
        {
            string line;
            if (lines.TryTake(out line))
            {
                string output = EngineConsole.Execute(line);
                if (!string.IsNullOrEmpty(output))
                {
                    Console.WriteLine(output);
                }
            }
            else
            {
                EngineHost.RunUntil(() => lines.Count > 0 || lines.IsAddingCompleted || EngineHost.QuitRequested, 1f);
            }
        }
    }
}
