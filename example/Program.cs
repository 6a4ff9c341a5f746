// Starts the game in the player: builds the scene, runs its first frames, then reads one command a line
// from standard input (see Player.Usage). Options: --prefs FILE, --cheats, --bot.
using System;
using System.Globalization;
using UnityEngine;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
int prefs = Array.IndexOf(args, "--prefs");
Host.UsePrefs(prefs >= 0 && prefs + 1 < args.Length ? args[prefs + 1] : null);
Host.Load(() => Scene.Build(Array.IndexOf(args, "--cheats") >= 0, Array.IndexOf(args, "--bot") >= 0));
var player = new Player(realTime: true);
player.Execute("wait 0.1");
for (string line; (line = Console.ReadLine()) != null;)
    if (!player.Execute(line))
        return;
player.Execute("quit");
