/*
 * Tests drive a live scene through helpers: Game.Start yields the player, Game.Walk moves it,
 * Host.Run and Host.Step advance time, and Level finds scene objects such as the room, door and
 * enemies. Each test then reads visible state, such as camera priorities, active flags, hp and UI
 * slider values, to pin down how rooms, doors, checkpoints, the UI and EventAggregator work
 * together. Several tests reach a completed room the same way: walk to (6,-4), then deal 100
 * damage to Imp and 200 to Brute.
 */
using System.Collections.Generic;
using Assets.Scripts.NPC;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// The property looks up the GameManager singleton on every access, so after a scene reload it
    /// reads whichever manager is current then.
    /// </summary>
    static RoomManager Rooms => GameManager.instance.GetComponent<RoomManager>();

    [Fact]
    public void EnteringWakesTheRoom_KillingItsNpcsCompletesIt_LeavingItPutsItToSleep()
    {
        var player = Game.Start();
        var room = Level.Room;
        Game.Walk(player, 6, -4);
        // Entering the room raises its camera to 2 over the player camera's 1; leaving swaps these
        // back.
        Assert.Equal((2, 1), (room.RoomCamera.Priority, Rooms.PlayerCamera.Priority));
        Assert.All(room.Barriers, b => Assert.True(b.activeSelf));
        Assert.All(room.NPCs, n => Assert.Equal((true, AttachedStatus.Attached, room.Waypoints), (n.gameObject.activeSelf, n.FSMAttached, n.WayPoints)));
        Assert.True(GameManager.instance.UI.bossHPPanel.activeSelf);
        Assert.InRange(room.Lights[0].intensity, 0, 0.1f);
        Host.Run(2);
        // Lights start near zero and are about 3 after two seconds; precision 1 compares to one
        // decimal place.
        Assert.Equal(3, room.Lights[0].intensity, 1);

        Level.Imp.Damage(100);
        Level.Brute.Damage(200);
        Assert.True(room.IsComplete);
        Assert.All(room.Barriers, b => Assert.False(b.activeSelf));
        Assert.True(room.KeyToDrop.activeSelf);

        Game.Walk(player, -3, 0);
        Assert.False(room.IsActive);
        Assert.Equal((1, 2), (room.RoomCamera.Priority, Rooms.PlayerCamera.Priority));
        Host.Run(2);
        Assert.Equal(0, room.Lights[0].intensity, 1);
    }

    [Fact]
    public void AnOverriddenRoomNeverLocks_AnIncompleteRoomCannotBeLeft_TheEndWaitsForEveryRoom()
    {
        // The callback runs before the walk and sets CompleteOveride, so entering neither raises
        // the barriers nor activates the Imp.
        var player = Game.Start(() => Level.Room.CompleteOveride = true);
        Game.Walk(player, 6, -4);
        Assert.False(Level.Room.Barriers[0].activeSelf);
        Assert.False(Level.Imp.gameObject.activeSelf);

        // A fresh Game.Start without the override shows that walking out of an incomplete room
        // leaves it active.
        player = Game.Start();
        Game.Walk(player, 6, -4);
        Game.Walk(player, -3, 0);
        Assert.True(Level.Room.IsActive);

        Level.Imp.Damage(100);
        Level.Brute.Damage(200);
        Assert.True(Level.Room.IsComplete);
        // Completing this room shows panels[0] and leaves the player active, unlike the end of the
        // game, where panels[1] appears and the player stops.
        Assert.True(GameManager.instance.UI.panels[0].activeSelf);
        Assert.True(player.IsActive);
    }

    [Fact]
    public void EachKeyCountsDownItsDoorOnce_AnUnlockedDoorIsRemovedOnTouch_ALockedOneStays()
    {
        var player = Game.Start();
        var door = Level.Door;
        // Two keys are needed: the room's key at (-6,0) and a copy at (-6,3).
        door.keysneeded = 2;
        var key = Level.Room.KeyToDrop;
        key.transform.position = new Vector3(-6, 0);
        key.SetActive(true);
        Object.Instantiate(key, new Vector3(-6, 3), Quaternion.identity);

        Game.Walk(player, 23, 0);
        Assert.True(door != null);
        // The second pass crosses the same spot at y=0 and the count stays at 1, so one key counts
        // only once.
        foreach (var (y, keysneeded) in new[] { (0, 1), (0, 1), (3, 0) })
        {
            Game.Walk(player, -3, y);
            Game.Walk(player, -6, y);
            Assert.Equal((keysneeded, keysneeded > 0), (door.keysneeded, door.locked));
        }
        // Unity's overloaded == treats a destroyed object as null, so this checks that the key was
        // destroyed.
        Assert.True(key == null);
        Game.Walk(player, 23, 0);
        Assert.True(door == null);
    }

    [Fact]
    public void AtDeathThePlayerComesBackAtTheTouchedCheckpointAndItsObjectsReset()
    {
        var player = Game.Start();
        Game.Walk(player, 1, 0);
        Assert.Equal("Checkpoint", GameManager.instance.GetComponent<CheckpointManager>().CurrentCheckpoint.name);

        Game.Walk(player, 6, -4);
        Host.Run(1);
        var imp = Level.Imp;
        Level.Brute.Damage(1000);
        Host.Run(2.6f);
        imp.Damage(30);
        player.Damage(1000);
        // Steps at most 200 frames, waiting for the player object to be destroyed.
        for (int frame = 0; player != null && frame < 200; frame++) Host.Step();
        Assert.True(player == null);

        // The Imp had moved and taken damage before the death. The checkpoint puts it back to
        // these values.
        Assert.Equal((new Vector3(9, 2), 60f, true), (imp.transform.position, imp.hp, imp.gameObject.activeSelf));
        var respawned = Level.Player;
        // One frame lets the UI pick up the respawned player.
        Host.Step();
        Assert.Same(respawned, GameManager.instance.UI.PC);
        Assert.Equal((new Vector3(1, 0), 100f), (respawned.transform.position, respawned.hp));
    }

    [Fact]
    public void WithoutACheckpointThePlayersDeathReloadsTheScene()
    {
        var player = Game.Start();
        var manager = GameManager.instance;
        player.Damage(1000);
        Host.Run(2.6f);

        // The old manager being destroyed shows that the scene reloaded.
        Assert.True(manager == null);
        Assert.Equal(100, Level.Player.hp);
    }

    [Fact]
    public void TheEndOfTheGameStopsThePlayerAndReloadsTheScene15sLater()
    {
        var player = Game.Start();
        Game.Walk(player, 6, -4);
        Level.Imp.Damage(100);
        Level.Brute.Damage(200);
        Game.Walk(player, 30, 0);
        // Holding "d" through the ending checks that movement input is ignored, since velocity
        // stays zero.
        Input.Hold("d", true);
        Level.Imp2.Damage(100);
        Host.Step();
        Assert.True(GameManager.instance.UI.panels[1].activeSelf);
        Assert.False(player.IsActive);
        Assert.Equal(Vector2.zero, player.GetComponent<Rigidbody2D>().velocity);

        var room = Level.Room;
        // 14.5 s and then a further 0.6 s bracket the 15-second reload.
        Host.Run(14.5f);
        Assert.True(room != null);
        Host.Run(0.6f);
        Assert.True(room == null);
        Input.Hold("d", false);

        // The new scene's rooms and manager meet through the events again.
        Game.Walk(Level.Player, 6, -4);
        Assert.Equal((true, 1), (Level.Room.IsActive, Rooms.PlayerCamera.Priority));
    }

    [Fact]
    public void TheUiShowsTheBossAndThePlayersHpAndManaAndOnePanel()
    {
        var player = Game.Start();
        var ui = GameManager.instance.UI;
        Game.Walk(player, 6, -4);
        Level.Brute.Damage(30);
        player.Damage(25);
        player.mana = 50;
        Host.Step();
        // Sliders show fractions: 0.8 for the Brute after 30 damage, 0.75 for the player after 25
        // damage, 0.5 for mana at 50.
        Assert.Equal((0.8f, 0.75f, 0.5f), (ui.enemyhp.value, ui.playerhp.value, ui.playermana.value));

        ui.PanelChange(1);
        Assert.Equal((false, true), (ui.panels[0].activeSelf, ui.panels[1].activeSelf));
        Level.Brute.Damage(500);
        Assert.False(ui.bossHPPanel.activeSelf);
    }

    [Fact]
    public void EventsFireUntilUnsubscribed_IntAndPlainNamesApart_UnknownNamesDoNothing()
    {
        int plain = 0, sum = 0;
        UnityAction count = () => plain++;
        UnityAction<int> add = x => sum += x;
        // "Test" is used in both the plain and the int tables, and each trigger reaches only its
        // own kind. That gives plain 1 and sum 5, later triggers add nothing, and an unknown name
        // does nothing.
        EventAggregator.SubscribeToEvent("Test", count);
        EventAggregator.SubscribeToIntEvent("Test", add);
        EventAggregator.TriggerEvent("Test");
        EventAggregator.TriggerIntEvent("Test", 5);
        EventAggregator.UnsubscribeFromEvent("Test", count);
        EventAggregator.UnsubscribeFromIntEvent("Test", add);
        EventAggregator.TriggerEvent("Test");
        EventAggregator.TriggerIntEvent("Test", 5);
        EventAggregator.TriggerEvent("NobodyListens");

        Assert.Equal((1, 5), (plain, sum));
    }
}
