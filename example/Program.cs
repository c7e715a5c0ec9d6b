using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Assets.Scripts.NPC;
using UnityEngine;

/// <summary>
/// Plays the level from typed lines, in frames of 1/60 s:
///   down K | up K | press K   hold, release, or hold for one frame a key (w a s d space) or a
///                             mouse button (mouse0 mouse1)
///   mouse X Y                 the mouse over world point X,Y
///   wait S                    run the game S seconds
///   event NPC METHOD          an animation event on the NPC (Imp, Brute, Imp2): DoThaStomp, or
///                             ChannelFireballs with the enemies' fireball
///   status                    the player, the NPCs, the rooms, the door and the UI
/// </summary>
public static class Program
{
    static readonly string[] Keys = { "w", "a", "s", "d", "space", "mouse0", "mouse1" };

    public static void Main() => Run(Console.In);

    public static void Run(TextReader input)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Level.Load();
        for (string line; (line = input.ReadLine()) != null;)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            try
            {
                if (!Command(words)) Console.WriteLine("error: unknown line: " + line);
            }
            catch (Exception e) when (e is FormatException or IndexOutOfRangeException)
            {
                Console.WriteLine("error: bad arguments: " + line);
            }
        }
    }

    static bool Command(string[] words)
    {
        switch (words[0])
        {
            case "down" or "up" or "press" when Keys.Contains(words[1]):
                Input.Hold(words[1], words[0] != "up");
                if (words[0] == "press")
                {
                    Host.Step();
                    Input.Hold(words[1], false);
                }
                return true;
            case "mouse":
                Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(float.Parse(words[1]), float.Parse(words[2])));
                return true;
            case "wait":
                Host.Run(float.Parse(words[1]));
                return true;
            case "event":
                var npc = new[] { Level.Imp, Level.Brute, Level.Imp2 }.FirstOrDefault(n => n != null && n.name == words[1]);
                if (npc == null) return false;
                if (words[2] == "DoThaStomp") npc.DoThaStomp();
                else if (words[2] == "ChannelFireballs") npc.ChannelFireballs(Level.EnemyFireball);
                else return false;
                return true;
            case "status":
                Status();
                return true;
        }
        return false;
    }

    static void Status()
    {
        var p = Level.Player;
        Console.WriteLine($"[{Time.time,6:F2}] player pos={(Vector2)p.transform.position} hp={p.hp:F1} mana={p.mana:F1} " +
            $"facing={(p.transform.localScale.x > 0 ? "right" : "left")} active={p.IsActive}");
        foreach (var (name, npc) in new[] { ("Imp", Level.Imp), ("Brute", Level.Brute), ("Imp2", Level.Imp2) })
            Console.WriteLine(npc == null ? $"         npc {name} gone" :
                $"         npc {name} active={npc.gameObject.activeSelf} hp={npc.hp:F1} state={npc.StateMachine.CurrentState.name} pos={(Vector2)npc.transform.position}");
        foreach (var room in new[] { Level.Room, Level.Room2 })
            Console.WriteLine($"         room {room.Id} active={room.IsActive} complete={room.IsComplete} camera={room.RoomCamera.Priority} " +
                $"barrier={(room.Barriers.Count == 0 ? "none" : room.Barriers[0].activeSelf ? "up" : "down")} " +
                $"key={(!room.HasKey ? "none" : room.KeyToDrop == null ? "used" : room.KeyToDrop.activeSelf ? "shown" : "hidden")}");
        var door = Level.Door;
        Console.WriteLine($"         door locked={door.locked} keysneeded={door.keysneeded} present={door != null}");
        var ui = GameManager.instance.UI;
        Console.WriteLine($"         ui panel={ui.panels.FindIndex(x => x.activeSelf)} playerCamera={GameManager.instance.GetComponent<RoomManager>().PlayerCamera.Priority} bossPanel={(ui.bossHPPanel.activeSelf ? "on" : "off")} " +
            $"bossSlider={ui.enemyhp.value:F2} hp={ui.playerhp.value:F2} mana={ui.playermana.value:F2}");
    }
}
