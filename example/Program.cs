// Starts the game as the phone would, then reads one command a line from standard input until it ends.
using System;
using UnityEngine;

GameHost host = new GameHost(Console.Out);
host.Start();
string line;
while (!EngineHost.HasQuit && (line = Console.ReadLine()) != null)
    host.Run(line);
EngineHost.Quit();
