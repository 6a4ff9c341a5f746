// The test's side of the player: a fresh start of the game in the player's scene, run on simulated time
// through the player's own commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Session
{
    private readonly Player player = new(realTime: false);

    /// <summary>Starts the game. keepPrefs starts it again on what the last run saved; setup runs before
    /// the scene loads, on the saved state; loaded runs on the loaded scene before its first frame.</summary>
    public Session(bool cheats = false, bool bot = false, bool keepPrefs = false, Action setup = null, Action loaded = null)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Host.Echo = false;
        Host.Reset(keepPrefs, typeof(GameController).Assembly, typeof(Host).Assembly);
        setup?.Invoke();
        Host.Load(() => Scene.Build(cheats, bot));
        loaded?.Invoke();
        Run("wait 0.1");
    }

    public void Run(params string[] lines)
    {
        foreach (var line in lines) player.Execute(line);
    }

    /// <summary>Lets the game run a second at a time until the condition holds.</summary>
    public void WaitFor(Func<bool> condition, int seconds = 120)
    {
        for (int i = 0; i < seconds && !condition(); i++) Run("wait 1");
        Assert.True(condition());
    }

    public List<string> Screen() => Host.Describe();
    public bool Shows(string line) => Screen().Contains(line);
    public static bool Printed(string text) => Host.Output.Any(l => l.Contains(text));
    public static double Money => Find<CurrencyManager>().CurrentValue;
    public static List<Grass> Blades => Field<List<Grass>>(Find<GrassField>(), "grasses");
    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>A finger swipe between two points of the field (world x, z).</summary>
    public void Swipe(float x1, float z1, float x2, float z2)
    {
        Vector3 a = Camera.main.WorldToScreenPoint(new Vector3(x1, 0, z1)), b = Camera.main.WorldToScreenPoint(new Vector3(x2, 0, z2));
        Run(FormattableString.Invariant($"swipe {a.x} {a.y} {b.x} {b.y}"));
    }

    public void Tap(Vector3 world)
    {
        var point = Camera.main.WorldToScreenPoint(world);
        Run(FormattableString.Invariant($"tap {point.x} {point.y}"));
    }

    public static T Field<T>(object target, string name)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
            if (type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) is { } field)
                return (T)field.GetValue(target);
        throw new MissingFieldException(name);
    }

    public static void SetField(object target, string name, object value) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!.SetValue(target, value);
}
