/*
 * Plays the level as the player to check movement and facing, mana regeneration, the roll, the
 * fireball, the beam, damage and healing, NPC death and item pickup. Each case holds keys or the
 * mouse through Input, advances the host by frames or seconds, and reads back position, mana, hp
 * and animator flags.
 */
using System.Linq;
using Assets.Scripts.NPC;
using Cinemachine;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void WalksAtMoveSpeedNoFasterOnDiagonals_FacesTheMouse_HandsTurnOnlyWhileAttacking()
    {
        var player = Game.Start();
        Game.Mouse(-10, 0);
        Game.Hold("d", 1);
        Host.Step();
        Assert.Equal(2, player.transform.position.x, 1);

        Input.Hold("w", true);
        Game.Hold("d", 1);
        Input.Hold("w", false);
        Host.Step();
        Assert.Equal(5, (player.transform.position - new Vector3(2, 0)).magnitude, 1);
        // With the mouse at (-10, 0), the player faces left, with x scale -1, even while walking
        // right.
        Assert.Equal(-1, player.transform.localScale.x);

        var hands = player.PlayerHands;
        // With the mouse 100 up and 100 right of the hands, the player turns right. The hands turn
        // only once mouse0 is pressed, and then to atan2(100, 100) = 45 degrees.
        Game.Mouse(hands.position.x + 100, hands.position.y + 100);
        Host.Step();
        Assert.Equal(1, player.transform.localScale.x);
        Assert.Equal(0, hands.rotation.eulerAngles.z, 1);
        Game.Press("mouse0");
        Assert.Equal(45, hands.rotation.eulerAngles.z, 0);
    }

    [Fact]
    public void ManaRegeneratesPerSecond_TimesTheMultiplierInACompletedRoom_UpToItsMaximum()
    {
        var player = Game.Start();
        player.mana = 0;
        Host.Run(1);
        // Mana regenerates 5 per second, and 15 in a room marked complete, three times as much.
        // Ten more seconds stop it at 100.
        Assert.Equal(5, player.mana, 1);

        // The override is set in beforeStart so that it is in place before the first frame.
        player = Game.Start(() => Level.Room.CompleteOveride = true);
        player.mana = 0;
        Host.Run(1);
        Assert.Equal(15, player.mana, 1);
        Host.Run(10);
        Assert.Equal(100, player.mana);
    }

    /// <summary>Presses space while holding the given movement keys.</summary>
    static void Roll(params string[] keys)
    {
        foreach (var key in keys) Input.Hold(key, true);
        Game.Press("space");
        foreach (var key in keys) Input.Hold(key, false);
    }

    [Fact]
    public void SpaceRollsDodgeDistanceForItsManaAndAWallStopsIt()
    {
        var player = Game.Start();
        Roll("d");
        Host.Run(0.3f);
        Assert.InRange(player.transform.position.x, -0.3f, 0.05f);
        // The roll's cost, offset by 0.3 seconds of regeneration, leaves mana between 86 and 87.
        Assert.InRange(player.mana, 86, 87);

        Game.Put(player, 2.5f, 3);
        // From (2.5, 3) a roll right ends between x 3 and 3.6. From (-3, 0) a diagonal roll still
        // covers only 2.7 to 3.05 units.
        Roll("d");
        Host.Run(0.3f);
        Assert.InRange(player.transform.position.x, 3, 3.6f);
        Assert.False(player.Animator.GetBool("IsDashing"));

        Game.Put(player, -3, 0);
        Roll("d", "w");
        Host.Run(0.3f);
        Assert.InRange((player.transform.position - new Vector3(-3, 0)).magnitude, 2.7f, 3.05f);
    }

    [Fact]
    public void TheLeftButtonCastsAFireballThatHurtsTheEnemyItHits()
    {
        var player = Game.Start();
        Game.Walk(player, 6, 2);
        var shake = player.GetComponent<CinemachineImpulseSource>();
        Game.Mouse(9, 2);
        // The cast costs 10 mana, fires one impulse of amplitude 0.2 and plays the clip named
        // fireball; 0.3 seconds later the imp has 35 hp and the fireball is gone.
        Game.Press("mouse0");

        Assert.NotNull(Game.Find("PlayerFireball"));
        Assert.Equal(90, player.mana, 0);
        Assert.Equal((1, 0.2f), (shake.impulses, shake.lastAmplitude));
        Assert.Equal("fireball", player.AudioSource.lastOneShot.name);
        Host.Run(0.3f);
        Assert.Equal(35, Level.Imp.hp);
        Assert.Null(Game.Find("PlayerFireball"));
    }

    [Fact]
    public void NoCastWithoutManaOrDuringTheCooldown_NoRollWithoutMana()
    {
        var player = Game.Start();
        Game.Mouse(-20, 0);
        // Two presses one frame apart make one fireball because the second falls in the cooldown.
        // Later, 9 mana is too little to cast, 14 is too little to roll, and the failed roll takes
        // no mana.
        Game.Press("mouse0");
        Game.Press("mouse0");
        Assert.Single(Object.FindObjectsOfType<Projectile>());

        Host.Run(0.5f);
        player.mana = 9;
        Game.Press("mouse0");
        Assert.Single(Object.FindObjectsOfType<Projectile>());

        player.mana = 14;
        Roll("d");
        Assert.False(player.Animator.GetBool("IsDashing"));
        Assert.Equal(14, player.mana, 0);
    }

    [Fact]
    public void HoldingTheBeamOnAnEnemyDrainsManaHurtsAndPushesItUntilReleased()
    {
        var player = Game.Start();
        Game.Walk(player, 6, 2);
        var imp = Level.Imp;
        Game.Put(imp, 9, 2);
        // Detached, the imp moves only by the beam. Held one second, the beam ends 0.35 to 0.45
        // short of the imp, pushes it from x 9 to 10–10.3 and brings its hp to 30–32.
        imp.FSMAttached = AttachedStatus.Detached;
        Game.Mouse(9, 2);
        Input.Hold("mouse1", true);
        Host.Run(1);

        var beam = player.ChanneledSpell;
        Assert.InRange(beam.GetComponent<LineRenderer>().GetPosition(1).x, imp.transform.position.x - 0.45f, imp.transform.position.x - 0.35f);
        Assert.InRange(imp.hp, 30, 32);
        Assert.InRange(imp.transform.position.x, 10, 10.3f);
        Assert.InRange(player.mana, 89, 91);

        // Releasing mouse1 destroys the beam and ends the attack within one frame.
        Input.Hold("mouse1", false);
        Host.Step();
        Assert.True(beam == null);
        Assert.False(player.IsAttacking);
    }

    [Fact]
    public void DamageHurtsForHalfASecond_AHeavyHitStunsAnNpc_HealAndManaClamp()
    {
        var player = Game.Start();
        player.Damage(10);
        Assert.True(player.Animator.GetBool("IsHurt"));
        Assert.Same(player.HurtClip, player.AudioSource.lastOneShot);
        Host.Run(0.55f);
        Assert.False(player.Animator.GetBool("IsHurt"));
        player.Heal(500);
        player.ManaUp(500);
        Assert.Equal((100f, 100f), (player.hp, player.mana));

        Game.Walk(player, 6, 2);
        var imp = Level.Imp;
        // 35 damage detaches the imp for about half a second, a stun.
        imp.Damage(35);
        Assert.Equal(AttachedStatus.Detached, imp.FSMAttached);
        Host.Run(0.55f);
        Assert.Equal(AttachedStatus.Attached, imp.FSMAttached);
    }

    [Fact]
    public void AnNpcDiesOnce_DropsItsItemUntouchedAtItsFeet_LeavesTheRoom_AndIsRemoved()
    {
        var player = Game.Start();
        Game.Walk(player, 6, -4);
        var imp = Level.Imp;
        imp.Damage(100);
        imp.Damage(10);

        Assert.Equal(-40, imp.hp);
        Assert.All(imp.GetComponents<Collider2D>(), c => Assert.True(c.isTrigger));
        Assert.True(imp.Animator.GetBool("IsDead"));
        Assert.DoesNotContain(imp, Level.Room.NPCs);
        var item = Object.FindObjectsOfType<ItemObject>().Single();
        Assert.Equal(imp.transform.position, item.transform.position);
        // The log is captured so that any exception printed during the 2.6 seconds of death and
        // removal is caught.
        var log = Game.Output(() => Host.Run(2.6f));
        Assert.True(imp == null);
        Assert.DoesNotContain("Exception", log);
        Assert.True(item.GetComponent<SpriteRenderer>().enabled);

        player.hp = 50;
        // Walking onto the dropped item, which is still visible, heals the player from 50 to 80.
        Game.Walk(player, item.transform.position.x, item.transform.position.y);
        Assert.Equal(80, player.hp);
    }

    [Fact]
    public void TouchingADroppedItemHealsOrGivesMana()
    {
        var player = Game.Start();
        player.hp = 50;
        var health = Level.Imp.Model.items[0];
        // The health item lies in the path of half a second of walking right. On touch it heals 30
        // and hides its sprite, then it is destroyed within half a second.
        health.Drop(new Vector3(-1, 0));
        Game.Hold("d", 0.5f);
        Host.Step();
        var item = Object.FindObjectsOfType<ItemObject>().Single();
        Assert.Equal(80, player.hp);
        Assert.False(item.GetComponent<SpriteRenderer>().enabled);
        Host.Run(0.5f);
        Assert.True(item == null);

        // A mana item reuses the health prefab with type Mana and amount 20, and two frames on it
        // raise mana from 10 to 30.
        var mana = ScriptableObject.Asset<Item>("Mana", i => { i.itemPrefab = health.itemPrefab; i.amount = 20; i.type = Item.ItemType.Mana; });
        player.mana = 10;
        mana.Drop(player.transform.position);
        Host.Step();
        Host.Step();
        Assert.Equal(30, player.mana, 0);
    }
}
