/*
 * Drives the example level frame by frame to check the NPCs: state machine timing and transition
 * order, wandering, patrol and pursuit, the imp's and brute's spells, enrage, speech bubbles and
 * bounces. Each case starts from Game.Start and usually walks the player into the room to wake it.
 * It then runs the host for set seconds and reads back positions, health, animator flags and
 * impulse counts. Some cases skip the level's own logic by forcing a state, detaching the FSM or
 * casting a spell by hand.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AI.FSM.Decisions;
using Assets.Scripts.AI.FSM.States;
using Assets.Scripts.AI.FSM.Transitions;
using Assets.Scripts.FSM.Decisions;
using Assets.Scripts.NPC;
using Cinemachine;
using UnityEngine;
using Xunit;

public class NpcTests
{
    static State StateOf(string name, params Transition[] transitions) =>
        ScriptableObject.Asset<State>(name, s => s.Transitions = transitions);

    [Fact]
    public void TheStateMachineActsThenTakesATransition_ResettingItsClock()
    {
        var player = Game.Start();
        Game.Walk(player, 6, -4);
        Game.Walk(player, -3, 0);
        var imp = Level.Imp;
        // One second in ImpWander puts its clock near 1, and the range allows for whole frames of
        // 1/60.
        Host.Run(1);
        Assert.Equal("ImpWander", imp.StateMachine.CurrentState.name);
        Assert.InRange(imp.StateMachine.StateTimeElapsed, 0.9f, 1.1f);

        // Standing three units to the imp's left moves it into ImpAttack, and the clock must
        // restart: 0.05 is three frames.
        Game.Walk(player, imp.transform.position.x - 3, imp.transform.position.y);
        Assert.Equal("ImpAttack", imp.StateMachine.CurrentState.name);
        Assert.InRange(imp.StateMachine.StateTimeElapsed, 0, 0.05f);
    }

    [Fact]
    public void DetachedOrDeadNpcsRunNoActions_TheFirstTrueDecisionWins()
    {
        var player = Game.Start();
        Game.Walk(player, 6, -4);
        var imp = Level.Imp;
        var start = imp.transform.position;
        // The imp is detached for one second and then dead for one second, and in neither case may
        // it move.
        imp.FSMAttached = AttachedStatus.Detached;
        Host.Run(1);
        imp.FSMAttached = AttachedStatus.Attached;
        imp.hp = 0;
        Host.Run(1);
        Assert.Equal(start, imp.transform.position);

        var fsm = imp.StateMachine;
        // These hand-built states check transition order by calling UpdateStateMachine directly
        // rather than through the host.
        State a = StateOf("A"), b = StateOf("B"), c = StateOf("C");
        var never = ScriptableObject.Asset<HealthCheckDecision>("Never", d => d.HealthThresholdPercent = -1);
        var always = ScriptableObject.Asset<ScanDecision>("Always", d => { });
        // Both transitions decide true, and the first one's TrueState a must win over the second's
        // b.
        fsm.CurrentState = StateOf("Two true", new Transition { Decision = always, TrueState = a, FalseState = c },
            new Transition { Decision = always, TrueState = b, FalseState = c });
        // Alive again at 60 hp; the expected b below shows that the -1 percent health check comes
        // out false here.
        imp.hp = 60;
        fsm.UpdateStateMachine(imp);
        Assert.Same(a, fsm.CurrentState);
        // A false first transition must not settle the state, even though its FalseState is c: the
        // second, true transition still gives b.
        fsm.CurrentState = StateOf("False then true", new Transition { Decision = never, TrueState = a, FalseState = c },
            new Transition { Decision = always, TrueState = b, FalseState = fsm.RemainInState });
        fsm.UpdateStateMachine(imp);
        Assert.Same(b, fsm.CurrentState);
    }

    [Fact]
    public void NpcsWanderOnTheFloor_PatrolTheWaypoints_AndPursueToTheirStoppingDistance()
    {
        var player = Game.Start();
        Game.Walk(player, 6, -4);
        Game.Walk(player, -3, 0);
        var imp = Level.Imp;
        var brute = Level.Brute;
        var waypoint = brute.NextWaypointIndex;
        // Five seconds let the imp leave its start at (9, 2) and the brute move on from its first
        // waypoint.
        Host.Run(5);
        var floor = Level.Room.GetComponentsInChildren<Collider2D>().First(c => c.CompareTag("Floor"));
        Assert.NotEqual(new Vector3(9, 2), imp.transform.position);
        // ClosestPoint returns the point itself when that point lies inside the collider, so a gap
        // under 0.1 puts the wander target on the floor.
        Assert.InRange((floor.ClosestPoint(imp.Pathfinder.WayPoint) - (Vector2)imp.Pathfinder.WayPoint).magnitude, 0, 0.1f);
        Assert.NotEqual(waypoint, brute.NextWaypointIndex);

        // With the player at (6, 2) the imp pursues. It must halt 2 to 3 units away with a
        // negative x scale, then hold that gap to two decimals for half a second.
        Game.Walk(player, 6, 2);
        Host.Run(3);
        var gap = (imp.transform.position - player.transform.position).magnitude;
        Assert.InRange(gap, 2, 3);
        Assert.True(imp.Pathfinder.IsWithinStoppingDistance);
        Assert.True(imp.transform.localScale.x < 0);
        Host.Run(0.5f);
        Assert.Equal(gap, (imp.transform.position - player.transform.position).magnitude, 2);
    }

    [Fact]
    public void PatrolNeverPicksTheSameWaypointTwiceInARow()
    {
        var player = Game.Start();
        Game.Walk(player, 6, -4);
        Game.Walk(player, -3, 0);
        var brute = Level.Brute;
        // All three waypoints sit on the brute, so each is reached at once and a new pick is made
        // every frame; the zip pairs each pick with the one before it.
        brute.WayPoints = Enumerable.Range(0, 3).Select(i => new GameObject("Waypoint").transform).ToList();
        brute.WayPoints.ForEach(w => w.position = brute.transform.position);
        var picks = new List<int>();
        for (int i = 0; i < 60; i++)
        {
            Host.Step();
            picks.Add(brute.NextWaypointIndex);
        }
        Assert.Equal(3, picks.Distinct().Count());
        Assert.All(picks.Skip(1).Zip(picks), p => Assert.NotEqual(p.First, p.Second));
    }

    [Fact]
    public void InRangeTheImpCastsItsFireballAtThePlayer_ThenWaitsItsAttackSpeed()
    {
        var player = Game.Start();
        Game.Walk(player, 6, 2);
        // One frame after the player wakes the room at (6, 2), the imp has one fireball out and
        // cannot attack.
        Host.Step();
        Assert.Equal(1, Game.Count<Projectile>());
        Assert.False(Level.Imp.CanAttack);
        // By 1.4 seconds that fireball has hit for 10 and is gone with no new one out; another
        // appears by 1.6 seconds, which bounds the wait.
        Host.Run(1.4f);
        Assert.Equal(90, player.hp);
        Assert.Equal(0, Game.Count<Projectile>());
        Host.Run(0.2f);
        Assert.Equal(1, Game.Count<Projectile>());
    }

    [Fact]
    public void NoRangedAttackOutOfRange()
    {
        var player = Game.Start();
        Game.Walk(player, 6, -4);
        player.transform.position = new Vector3(-3, 0);
        // Forces the imp into the state its first transition leads to while the player stands far
        // off at (-3, 0), so the distance alone must stop any cast.
        Level.Imp.StateMachine.CurrentState = Level.Imp.StateMachine.CurrentState.Transitions[0].TrueState;
        Host.Run(2);
        Assert.Equal(0, Game.Count<Projectile>());
        Assert.True(Level.Imp.CanAttack);
    }

    [Fact]
    public void TheChargeWindsUpRunsItsDistanceAndHurtsThePlayerItHits_ABoulderItHitsBreaks()
    {
        var player = Game.Start();
        var brute = Level.Brute;
        Game.Put(brute, -3, 4);
        brute.gameObject.SetActive(true);
        // Set false so the brute starts no attack of its own while the charges below are cast by
        // hand; Spells[0] is the charge.
        brute.CanAttack = false;
        Host.Step();
        var charge = Game.BruteRanged.Spells[0].Spell;

        charge.Cast(brute.transform.position, new Vector3(-10, 4), brute.gameObject);
        // At 0.45 seconds the brute is still at x -3, winding up. A second later it is near -9,
        // six units on and short of the target at -10.
        Host.Run(0.45f);
        Assert.Equal(-3, brute.transform.position.x, 2);
        Host.Run(1);
        Assert.Equal(-9, brute.transform.position.x, 0);
        Assert.Equal(AttachedStatus.Attached, brute.FSMAttached);

        Game.Put(brute, -3, 4);
        charge.Cast(brute.transform.position, player.transform.position, brute.gameObject);
        Host.Run(1);
        // A charge into the player costs the player 20 hp, fires one impulse and leaves the brute
        // between y 1 and 1.5.
        Assert.Equal(80, player.hp);
        Assert.Equal(1, brute.GetComponent<CinemachineImpulseSource>().impulses);
        Assert.InRange(brute.transform.position.y, 1, 1.5f);

        var rock = Level.Room.GetComponentInChildren<BreakableBoulder>();
        Game.Put(rock, 0, 1.3f);
        // Charging into a boulder at (0, 1.3) stops the brute between x -2 and -1. The rock plays
        // its death and is destroyed within two more seconds, after which it compares equal to
        // null.
        charge.Cast(brute.transform.position, rock.transform.position, brute.gameObject);
        Host.Run(1);
        Assert.True(rock.Animator.GetBool("IsDead"));
        Assert.InRange(brute.transform.position.x, -2, -1);
        Host.Run(2);
        Assert.True(rock == null);
    }

    [Fact]
    public void UnderHalfHealthTheBruteEnragesWithSteamEars()
    {
        var player = Game.Start();
        Game.Walk(player, 12, 2);
        var brute = Level.Brute;
        // 80 damage takes the brute under half health. Two seconds let it switch to BruteEnraged,
        // swap its model and double the size of its x scale.
        brute.Damage(80);
        Host.Run(2);

        Assert.Equal("BruteEnraged", brute.StateMachine.CurrentState.name);
        Assert.Equal("BruteEnraged", brute.Model.name);
        Assert.Equal(2, Mathf.Abs(brute.transform.localScale.x));
        Assert.True(brute.GetComponent<Enrager>().SteamEars.activeSelf);
        Assert.True(brute.Animator.GetBool("IsEnrage"));
    }

    [Fact]
    public void ChannelFireballsCastsTenHalfASecondApartFacingTheTarget_StompPausesThenShakes()
    {
        var player = Game.Start();
        Game.Walk(player, 6, -4);
        player.hp = 1000;
        var imp = Level.Imp;
        // ChannelFireballs is called twice, yet exactly ten distinct fireballs appear over 300
        // frames (five seconds). The set keeps fireballs already destroyed, and the imp stays
        // detached throughout.
        imp.ChannelFireballs(Level.EnemyFireball);
        imp.ChannelFireballs(Level.EnemyFireball);
        var fireballs = new HashSet<Projectile>();
        for (int i = 0; i < 300; i++)
        {
            Host.Step();
            fireballs.UnionWith(Object.FindObjectsOfType<Projectile>());
            Assert.Equal(AttachedStatus.Detached, imp.FSMAttached);
        }
        Assert.Equal(10, fireballs.Count);
        Assert.True(imp.transform.localScale.x < 0);
        Host.Run(1.1f);
        Assert.Equal(AttachedStatus.Attached, imp.FSMAttached);

        var brute = Level.Brute;
        // The stomp sets IsStomping and detaches the brute at once; 0.55 seconds later both are
        // undone and one impulse has fired.
        brute.DoThaStomp();
        Assert.Equal((true, AttachedStatus.Detached), (brute.Animator.GetBool("IsStomping"), brute.FSMAttached));
        Host.Run(0.55f);
        Assert.Equal((false, AttachedStatus.Attached), (brute.Animator.GetBool("IsStomping"), brute.FSMAttached));
        Assert.Equal(1, brute.GetComponent<CinemachineImpulseSource>().impulses);
    }

    [Fact]
    public void ABoulderFallsGrowingOnTheTargetsCell_ThenHurtsThePlayerUnderIt()
    {
        var player = Game.Start();
        var spell = Game.BruteRanged.Spells[1].Spell;
        // With one-unit cells, the target at (-2.6, 0.3) floors to cell (-3, 0), where the boulder
        // appears and grows to about 0.5 scale in half a second.
        Game.Put(player, -2.6f, 0.3f);
        spell.Cast(Vector3.zero, player.transform.position, null);
        var boulder = Object.FindObjectsOfType<Boulder>().Single();
        Assert.Equal(new Vector3(-3, 0), boulder.transform.position);
        Host.Run(0.5f);
        Assert.Equal(0.5f, boulder.transform.localScale.x, 1);
        Host.Run(0.55f);

        // On landing the boulder takes 15 hp, pushes the player to about (-1.8, 0.9) and leaves a
        // trigger dust cloud that is gone 0.8 seconds later.
        Assert.Equal(85, player.hp);
        Game.Near(new Vector3(-1.8f, 0.9f), player.transform.position);
        Assert.True(boulder == null);
        var dust = Game.Find("DustCloud");
        Assert.True(dust.GetComponent<Collider2D>().isTrigger);
        Host.Run(0.8f);
        Assert.True(dust == null);

        // A boulder on (-3, 4), away from the player, does no damage but its cloud still fires one
        // impulse. Find returns this cloud because the first one was destroyed.
        spell.Cast(Vector3.zero, new Vector3(-3, 4), null);
        Host.Run(1.05f);
        Assert.Equal(85, player.hp);
        Assert.Equal(1, Game.Find("DustCloud").GetComponent<CinemachineImpulseSource>().impulses);
    }

    [Fact]
    public void TheBruteRoarsOnStart_TheImpSpeaksOnItsFirstSighting_EachForItsHangTime()
    {
        var player = Game.Start();
        Game.Walk(player, 6, 2);
        // Bubbles are found by name prefix: the brute's roar at (16, -1.5) and the imp's line half
        // a unit above the imp. The roar lasts under 1.5 seconds and the imp's line under 2.
        var roar = Game.Find("Speech: Roar!");
        var speech = Game.Find("Speech: Who");
        Game.Near(new Vector3(16, -1.5f), roar.transform.position);
        Game.Near(Level.Imp.transform.position + new Vector3(0, 0.5f), speech.transform.position);
        Host.Run(1.5f);
        Assert.True(roar == null);
        Host.Run(0.5f);
        Assert.True(speech == null);

        // Leaving the room and coming back in makes no new bubble, so only the first sighting
        // speaks.
        Game.Walk(player, -3, 0);
        Game.Walk(player, 6, 2);
        Assert.Null(Game.Find("Speech"));
    }

    [Fact]
    public void TheBruteBouncesOffEnemiesAndWalls()
    {
        var player = Game.Start();
        // The brute starts half a unit left of the imp. Within half a second it is pushed left of
        // -3.2, and the imp does not move.
        Level.Brute.transform.position = new Vector3(-3, 10);
        Level.Imp.transform.position = new Vector3(-2.5f, 10);
        Level.Brute.gameObject.SetActive(true);
        Level.Imp.gameObject.SetActive(true);
        Host.Run(0.5f);
        Assert.True(Level.Brute.transform.position.x < -3.2f);
        Assert.Equal(-2.5f, Level.Imp.transform.position.x);

        // Placed at x 21.9, the brute must be pushed back under 21.8 within 0.2 seconds.
        Game.Put(Level.Brute, 21.9f, 0);
        Host.Run(0.2f);
        Assert.True(Level.Brute.transform.position.x < 21.8f);
    }
}
