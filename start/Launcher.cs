using System;
using System.Globalization;
using System.IO;
using Steamworks;
using UnityEngine;

/// <summary>
/// Does the engine's part of a launch: reads the settings, registers prefabs and scenes, loads the
/// lobby and runs frames. Execute runs one typed command (see README).
/// </summary>
public static class Launcher
{
    public const string GameSceneName = "Game";
    public static void Boot(string[] args)
    {
        GameScene.Cheats = false;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--steam-id": SteamSettings.SteamID = ulong.Parse(args[++i], CultureInfo.InvariantCulture); break;
                case "--name": SteamSettings.PersonaName = args[++i]; break;
                case "--data": EngineHost.DataFolder = Path.GetFullPath(args[++i]); break;
                case "--cheats": GameScene.Cheats = true; break;
                default:
                    // "Con:<id>" is read by Dravelin_Network itself from the process arguments.
                    if (!args[i].StartsWith(Dravelin_Network.CONNECT))
                        Console.WriteLine("start: unknown setting " + args[i]);
                    break;
            }
        }
        Directory.CreateDirectory(EngineHost.DataFolder);
        Prefabs.Register();
        LobbyScene.RegisterPrefabs();
        EngineHost.RegisterScene(LobbyScene.Name, LobbyScene.Build);
        EngineHost.RegisterScene(GameSceneName, GameScene.Build);
        EngineHost.LoadFirstScene(LobbyScene.Name);
        EngineHost.Frame();
    }

    /// <summary>Runs one typed command and returns what it prints.</summary>
    public static string Execute(string line) => Commands.Run(line);
}
