using System;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh game for each test: an empty scene, the clock at zero and the scripts' static counts
/// set back as a domain reload would.
/// </summary>
public abstract class Game
{
    protected Game()
    {
        Host.Reset();
        SetStatic(typeof(EyeSnap), "eyesPlaced", 0);
        SetStatic(typeof(MouthGolem), "fruitPlaced", 0);
        SetStatic(typeof(MouthGolem), "mouthFull", false);
        SetStatic(typeof(MeltingIce), "golemIceMelted", 0);
        SetStatic(typeof(MeltingIce), "gemIceMelted", 0);
    }

    static void SetStatic(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }

    protected static GameObject Make(string name, GameObject parent = null) => PlantingCorner.Make(name, parent);

    protected static Material Paint(float r, float g, float b) => PlantingCorner.Paint(r, g, b);

    // Steps frames until the given seconds have passed.
    protected static void Run(float seconds, float frame = 0.02f)
    {
        for (float t = 0f; t < seconds - 1e-4f; t += frame)
        {
            Host.Step(frame);
        }
    }

    protected static void Send(Component target, string message, object argument) => target.gameObject.SendMessage(message, argument);
}
