using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The start: builds the scene, loads it and plays the typed commands, one a line, on standard
/// input. Options: --server URL (default: the GAME_SERVER variable), --data DIR, --test-mode.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        bool testMode = false;
        string server = Environment.GetEnvironmentVariable("GAME_SERVER");
        string data = Path.Combine(Directory.GetCurrentDirectory(), "data");
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--server": server = args[++i]; break;
                case "--data": data = args[++i]; break;
                case "--test-mode": testMode = true; break;
                default:
                    Console.Error.WriteLine("usage: Host [--server URL] [--data DIR] [--test-mode]");
                    Environment.Exit(2);
                    break;
            }
        }
        Start(server, data, testMode, new ErrorLog(Console.Error));
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.Write(Commands.Run(line));
        }
    }

    /// <summary>
    /// A fresh engine with the scene built and loaded, and its first frame run.
    /// </summary>
    public static void Start(string server, string data, bool testMode, TextWriter errors)
    {
        Engine.Reset();
        Engine.serverUrl = server;
        Engine.dataPath = data;
        Engine.offline = false;
        Engine.log = errors;
        Directory.CreateDirectory(data);
        Scene.Build(testMode);
        Engine.LoadScene();
        Engine.Frame();
    }
}

/// <summary>
/// Passes on the errors and exceptions of the engine's log, and keeps them; the game's own debug
/// lines are dropped.
/// </summary>
public class ErrorLog : TextWriter
{
    public List<string> errors = new List<string>();
    TextWriter target;

    public ErrorLog(TextWriter target)
    {
        this.target = target;
    }

    public override Encoding Encoding
    {
        get { return Encoding.UTF8; }
    }

    public override void WriteLine(string value)
    {
        if (value.StartsWith("Error") || value.StartsWith("Exception"))
        {
            errors.Add(value);
            target.WriteLine(value);
        }
    }
}
