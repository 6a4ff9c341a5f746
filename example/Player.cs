// The player's commands: each typed line becomes what a phone and the engine would give the game.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

public class Player
{
    public const string Usage = "commands: wait S | tap X Y | swipe X1 Y1 X2 Y2 | click NAME | screen | pause | resume | button NAME LABEL | inspect NAME | quit";
    private const float FrameTime = 1 / 60f;
    private readonly bool realTime;

    /// <summary>In real time the game runs as the clock goes; otherwise its frames run as fast as they come.</summary>
    public Player(bool realTime) => this.realTime = realTime;

    /// <summary>Runs one command line; false once the player has quit.</summary>
    public bool Execute(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        try
        {
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "wait":
                    Run(Number(1));
                    break;
                case "tap":
                    Host.Touch(new Vector2(Number(1), Number(2)));
                    Run(FrameTime);
                    Host.Touch(null);
                    Run(FrameTime);
                    break;
                case "swipe":
                    Vector2 from = new(Number(1), Number(2)), to = new(Number(3), Number(4));
                    for (int i = 0; i <= 10; i++)
                    {
                        Host.Touch(from + (to - from) * (i / 10f));
                        Run(FrameTime);
                    }
                    Host.Touch(null);
                    Run(FrameTime);
                    break;
                case "click":
                    if (!Host.Click(words[1])) Host.Print($"no button {words[1]} is on screen and on");
                    Run(FrameTime);
                    break;
                case "screen":
                    Host.Describe().ForEach(Host.Print);
                    break;
                case "pause":
                    Host.Pause(true);
                    break;
                case "resume":
                    Host.Pause(false);
                    Run(FrameTime);
                    break;
                case "button":
                    if (!Host.PressButton(words[1], string.Join(" ", words.Skip(2)))) Host.Print($"no inspector button \"{string.Join(" ", words.Skip(2))}\" on {words[1]}");
                    break;
                case "inspect":
                    var fields = Host.Inspect(words[1]);
                    if (fields.Count == 0) Host.Print($"nothing named {words[1]} is in the scene or its assets");
                    fields.ForEach(Host.Print);
                    break;
                case "quit":
                    Host.Quit();
                    return false;
                default:
                    Host.Print(Usage);
                    break;
            }
        }
        catch (Exception e) when (e is FormatException or IndexOutOfRangeException)
        {
            Host.Print(Usage);
        }
        return true;
    }

    private void Run(float seconds)
    {
        if (!realTime)
        {
            Host.Run(seconds, FrameTime);
            return;
        }
        var clock = Stopwatch.StartNew();
        double last = 0;
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            Thread.Sleep(TimeSpan.FromSeconds(FrameTime));
            var now = clock.Elapsed.TotalSeconds;
            Host.Step((float)(now - last));
            last = now;
        }
    }
}
