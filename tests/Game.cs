using System.Linq;
using Assets.Scripts.AI.FSM.Actions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the example's level for a test and plays its input.</summary>
static class Game
{
    /// <summary>Loads the level, runs beforeStart, then its first frame; returns the player.</summary>
    public static PlayerController Start(System.Action beforeStart = null)
    {
        foreach (var key in new[] { "w", "a", "s", "d", "space", "mouse0", "mouse1" }) Input.Hold(key, false);
        Random.InitState(7);
        SceneManager.Register(Level.Name, Level.Build);
        Host.Load(Level.Name);
        beforeStart?.Invoke();
        Host.Step();
        return Level.Player;
    }

    public static void Press(string key)
    {
        Input.Hold(key, true);
        Host.Step();
        Input.Hold(key, false);
    }

    public static void Hold(string key, float seconds)
    {
        Input.Hold(key, true);
        Host.Run(seconds);
        Input.Hold(key, false);
    }

    public static void Mouse(float x, float y) => Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, y));

    public static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True((expected - actual).magnitude < 0.01f, $"expected {expected}, found {actual}");

    public static void Put(Component c, float x, float y) => c.transform.position = new Vector3(x, y);

    /// <summary>Puts the player at x,y for two frames: inside the room, it wakes and its NPCs start.</summary>
    public static void Walk(PlayerController player, float x, float y)
    {
        Put(player, x, y);
        Host.Step();
        Host.Step();
    }

    /// <summary>The brute's ranged attack, from its attack state.</summary>
    public static RangedAttack BruteRanged =>
        (RangedAttack)Level.Brute.StateMachine.CurrentState.Transitions[0].TrueState.Actions[1];

    /// <summary>What run prints to the console.</summary>
    public static string Output(System.Action run)
    {
        var output = new System.IO.StringWriter();
        var console = System.Console.Out;
        System.Console.SetOut(output);
        try
        {
            run();
        }
        finally
        {
            System.Console.SetOut(console);
        }
        return output.ToString();
    }

    public static int Count<T>() where T : Object => Object.FindObjectsOfType<T>().Length;

    public static GameObject Find(string prefix) =>
        Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name.StartsWith(prefix));
}
