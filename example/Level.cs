/*
 * Builds the whole scene in code when the scene manager loads Name, and keeps the pieces the
 * driver needs in static fields. Load registers Build under Name, loads it and steps once. Build
 * then makes the main camera, a player prefab and its instantiated copy, and the GameManager
 * object with pathfinding, room management and UI. After that it makes the two rooms with their
 * walls, NPCs, key and rock, then the checkpoints and the door. The helpers at the top cut
 * repetition: Make places objects in world coordinates, Box adds colliders and Asset makes
 * ScriptableObjects. StateOf and When wire the NPCs' state graphs from shared action and decision
 * assets.
 */
using System.Collections.Generic;
using Assets.Scripts.AI.FSM;
using Assets.Scripts.AI.FSM.Actions;
using Assets.Scripts.AI.FSM.Decisions;
using Assets.Scripts.AI.FSM.States;
using Assets.Scripts.AI.FSM.Transitions;
using Assets.Scripts.Data.Model;
using Assets.Scripts.FSM.Decisions;
using Assets.Scripts.NPC;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The level as the engine would load it from its scene: made in code from the project's own
/// components and assets, with blank placeholders for art and sound. The player starts at (-3, 0),
/// a checkpoint stands at (1, 0), the first room fills x 5..19, y -5..5 with gaps in its west and
/// east walls that its barriers close, the locked door stands at (23, 0), a second checkpoint at
/// (25, 0), and the second room fills x 27..37, y -4..4 with a gap in its west wall.
/// </summary>
public static class Level
{
    /// <summary>
    /// Both Register and Load use this key, so the builder and the load stay tied together.
    /// </summary>
    public const string Name = "Dungeon";

    public static Room Room, Room2;
    /// <summary>
    /// Set by Build; once an NPC's object is destroyed its field compares equal to null under
    /// Unity's object rules, so readers test for null before use.
    /// </summary>
    public static NpcController Imp, Brute, Imp2;
    public static Door Door;
    /// <summary>
    /// Kept so the driver can pass this same fireball asset to ChannelFireballs events.
    /// </summary>
    public static Spell EnemyFireball;

    /// <summary>
    /// Reads the instantiated player, not the prefab, so it works only once GameManager.instance
    /// and its currentPlayer are set.
    /// </summary>
    public static PlayerController Player => GameManager.instance.currentPlayer.GetComponent<PlayerController>();

    /// <summary>
    /// Returns a bit mask, not a layer index, so results combine with |; fields such as go.layer
    /// below take an index instead.
    /// </summary>
    static int Layer(string name) => LayerMask.GetMask(name);

    /// <summary>Registers the level with the scene manager, loads it and runs its first frame.</summary>
    public static void Load()
    {
        SceneManager.Register(Name, Build);
        Host.Load(Name);
        Host.Step();
    }

    static GameObject Make(string name, float x, float y, Transform parent = null)
    {
        var go = new GameObject(name);
        // The position is set before parenting and SetParent keeps world position, so x and y are
        // world coordinates: Waypoint A at (10, 3) under the room at x 12 ends with local position
        // (-2, 3).
        go.transform.position = new Vector3(x, y);
        if (parent != null) go.transform.SetParent(parent, true);
        return go;
    }

    /// <summary>
    /// Returns the same object so calls chain, as in Box(Make(...)); a trigger detects overlaps
    /// without blocking movement.
    /// </summary>
    static GameObject Box(GameObject go, float width, float height, bool trigger = false)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return go;
    }

    static T Asset<T>(string name, System.Action<T> fill) where T : ScriptableObject, new() => ScriptableObject.Asset(name, fill);

    /// <summary>
    /// A named clip with no sample data.
    /// </summary>
    static AudioClip Clip(string name) => new AudioClip { name = name };

    static GameObject FireballPrefab(string name, int contactLayers)
    {
        // Kept as a prefab outside the scene; ProjectileSpell.Cast instantiates it on each cast.
        // contactLayers is a mask built with Layer.
        var go = GameObject.Prefab(name);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Rigidbody2D>();
        var circle = go.AddComponent<CircleCollider2D>();
        circle.radius = 0.2f;
        circle.isTrigger = true;
        go.AddComponent<CinemachineImpulseSource>();
        var projectile = go.AddComponent<Projectile>();
        projectile.ContactLayers = contactLayers;
        projectile.CollisionCameraShake = 0.1f;
        return go;
    }

    /// <summary>
    /// Each call makes its own asset, both named Fireball: the player's is id 1 with damage 25 and
    /// speed 12, the enemies' is id 3 with damage 10 and speed 8. ProjectileSpell.Cast moves each
    /// shot onto LayerName's layer.
    /// </summary>
    static ProjectileSpell Fireball(int id, float damage, float speed, GameObject prefab) => Asset<ProjectileSpell>("Fireball", s =>
    {
        s.SpellID = id;
        s.spellName = "Fireball";
        s.Damage = damage;
        s.TravelSpeed = speed;
        s.ManaCost = 10;
        s.SpellCD = 0.4f;
        s.CameraShake = 0.2f;
        s.LayerName = "Ignore Raycast";
        s.SpellAudio = Clip("fireball");
        s.spellPrefab = prefab;
    });

    static State StateOf(string name, Action[] actions, params Transition[] transitions) =>
        Asset<State>(name, s => { s.Actions = actions; s.Transitions = transitions; });

    /// <summary>
    /// Every transition in this file passes the shared remain asset as FalseState, and the two
    /// attack states pass it for both branches.
    /// </summary>
    static Transition When(Decision decision, State trueState, State falseState) =>
        new Transition { Decision = decision, TrueState = trueState, FalseState = falseState };

    static NpcModel NpcData(string name, float health, float speed, float attackSpeed, float scale, bool boss) => Asset<NpcModel>(name, m =>
    {
        m.Name = name;
        m.Health = health;
        m.MoveSpeed = speed;
        // Pursuit is a quarter faster: the imp's 2 gives 2.5, the brute's 1.5 gives 1.875 and the
        // enraged brute's 2.5 gives 3.125.
        m.PursueSpeed = speed * 1.25f;
        m.AttackSpeed = attackSpeed;
        m.LookRange = 6;
        m.PursueStoppingDistance = 3;
        m.collisionMask = Layer("Enviroment") | Layer("Player");
        m.LocalScale = scale;
        m.bossEnemy = boss;
    });

    static NpcController Npc(string name, float x, float y, Transform room, NpcModel model, State start, State remain)
    {
        // Placed in world coordinates, then parented to the room so it moves and activates with
        // it.
        var go = Box(Make(name, x, y, room), 0.8f, 0.8f);
        // A layer index, unlike the masks from Layer.
        go.layer = 10;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        var npc = go.AddComponent<NpcController>();
        npc.Model = model;
        npc.LineOfSightMask = Layer("Enviroment") | Layer("Player");
        npc.HurtClip = Clip("hurt");
        npc.AudioSource = go.AddComponent<AudioSource>();
        // No StateMachine is added in this method, so one must already be on the object once
        // NpcController is added; these two lines have to follow that AddComponent.
        go.GetComponent<StateMachine>().CurrentState = start;
        go.GetComponent<StateMachine>().RemainInState = remain;
        return npc;
    }

    // A dormant room: its camera, a Floor-tagged floor, its walls and a light. The room and its floor
    // are on Ignore Raycast, and the floor is made before the walls, so that a point on it finds the
    // floor first. The room's own trigger is added last, after its NPCs.
    static Room MakeRoom(string name, int id, string roomName, float x, float width, float height, params (string, float, float, float, float)[] walls)
    {
        var go = Make(name, x, 0);
        var room = go.AddComponent<Room>();
        room.Id = id;
        room.Name = roomName;
        // Priority 1 sits below the player camera's 2 set in Build.
        room.RoomCamera = Make("RoomCamera", x, 0, go.transform).AddComponent<CinemachineVirtualCamera>();
        room.RoomCamera.Priority = 1;
        var floor = Box(Make("Floor", x, 0, go.transform), width, height, true);
        floor.tag = "Floor";
        // The chained assignment puts both the floor and the room's own object on the Ignore
        // Raycast layer.
        floor.layer = go.layer = LayerMask.NameToLayer("Ignore Raycast");
        // Each tuple is name, centre x, centre y, width and height, all in world units.
        foreach (var (wall, wx, wy, w, h) in walls)
            Box(Make(wall, wx, wy, go.transform), w, h).layer = 8;
        Make("Light", x, 0, go.transform).AddComponent<Light>();
        return room;
    }

    public static void Build()
    {
        // Made first; the driver converts mouse positions through Camera.main, which finds the
        // camera by this tag.
        Make("Main Camera", 0, 0).AddComponent<Camera>().tag = "MainCamera";

        // The player: a fireball in the left hand, a beam on the right button.
        var beamPrefab = GameObject.Prefab("Beam");
        beamPrefab.AddComponent<LineRenderer>();
        beamPrefab.AddComponent<Beam>();
        var beam = Asset<BeamSpell>("Beam", s =>
        {
            s.SpellID = 2;
            s.spellName = "Beam";
            s.Channled = true;
            s.Damage = 30;
            s.ManaCost = 15;
            s.CameraShake = 0.05f;
            s.SpellAudio = Clip("beam");
            s.effect = Asset<KnockBackEffect>("BeamPush", e => e.force = 0.02f);
            s.spellPrefab = beamPrefab;
        });
        var model = Asset<PlayerModel>("PlayerData", m =>
        {
            // Chained assignments start the player at full health and full mana.
            m.HP = m.maxHP = 100;
            m.Mana = m.MaxMana = 100;
            m.ManaRegenperSecond = 5;
            m.moveSpeed = 5;
            m.collisionMask = Layer("Enviroment");
            m.DodgeTime = 0.2f;
            m.dodgeDistance = 3;
            m.dodgeManaCost = 15;
            m.ManaChargeMultiplyer = 3;
            // Index 0 is the fireball and index 1 the beam.
            m.Spells = new List<Spell> { Fireball(1, 25, 12, FireballPrefab("PlayerFireball", Layer("Enviroment") | Layer("Enemy"))), beam };
        });
        // Everything added to this prefab must come before the Instantiate below, which copies it
        // into the scene.
        var player = Box(GameObject.Prefab("Player"), 0.8f, 0.8f);
        player.tag = "Player";
        player.layer = 9;
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Animator>();
        player.AddComponent<CinemachineImpulseSource>();
        player.AddComponent<SpriteRenderer>();
        Make("DodgeParticles", 0, 0, player.transform).AddComponent<ParticleSystem>();
        var hands = Make("Hands", 0.3f, 0, player.transform);
        var pc = player.AddComponent<PlayerController>();
        pc.model = model;
        // One AudioSource serves both fields.
        pc.AudioSource = pc.ChannelAudioSource = player.AddComponent<AudioSource>();
        pc.HurtClip = Clip("hurt");
        pc.PlayerHands = hands.transform;
        pc.HandAnimator = hands.AddComponent<Animator>();
        hands.AddComponent<HandsPointAtMouse>();

        // The game manager's object, with the UI's sliders and panels.
        var gm = Make("GameManager", 12, 0);
        var manager = gm.AddComponent<GameManager>();
        gm.AddComponent<CheckpointManager>();
        gm.AddComponent<DoorManaer>();
        var pathfinding = gm.AddComponent<Pathfinding>();
        pathfinding.unwalkableMask = Layer("Enviroment");
        pathfinding.gridWorldSize = new Vector2(52, 14);
        manager.grid = gm.AddComponent<Grid>();
        var playerCamera = Make("PlayerCamera", 0, 0).AddComponent<CinemachineVirtualCamera>();
        // Above the room cameras' priority 1.
        playerCamera.Priority = 2;
        gm.AddComponent<RoomManager>().PlayerCamera = playerCamera;
        var ui = manager.UI = gm.AddComponent<UI_Controller>();
        ui.bossHPPanel = Make("BossPanel", 0, 0);
        ui.enemyhp = Make("BossSlider", 0, 0, ui.bossHPPanel.transform).AddComponent<Slider>();
        // The boss panel starts hidden, and below it EndPanel at index 1 does too, so PlayPanel at
        // index 0 is the only panel shown.
        ui.bossHPPanel.SetActive(false);
        ui.playerhp = Make("HpSlider", 0, 0).AddComponent<Slider>();
        ui.playermana = Make("ManaSlider", 0, 0).AddComponent<Slider>();
        ui.panels = new List<GameObject> { Make("PlayPanel", 0, 0), Make("EndPanel", 0, 0) };
        ui.panels[1].SetActive(false);
        manager.playerPrefab = player;
        // The copy at (-3, 0), not the prefab, is what Player and the UI read.
        manager.currentPlayer = Object.Instantiate(player, new Vector3(-3, 0), Quaternion.identity);
        ui.PC = manager.currentPlayer.GetComponent<PlayerController>();

        var checkpoint = Box(Make("Checkpoint", 1, 0), 1, 6, true).AddComponent<Checkpoint>();

        // The west upper wall at y 3.25 with height 3.5 spans y 1.5..5 and the lower one -5..-1.5,
        // leaving a gap from -1.5 to 1.5 that the 3-tall barrier fills exactly. The 16-wide north
        // and south walls reach x 4..20, out to the side walls' outer edges.
        Room = MakeRoom("Room", 1, "Hall", 12, 14, 10,
            ("WallNorth", 12f, 5.5f, 16f, 1f), ("WallSouth", 12f, -5.5f, 16f, 1f),
            ("WallWestUpper", 4.5f, 3.25f, 1f, 3.5f), ("WallWestLower", 4.5f, -3.25f, 1f, 3.5f),
            ("WallEastUpper", 19.5f, 3.25f, 1f, 3.5f), ("WallEastLower", 19.5f, -3.25f, 1f, 3.5f),
            ("BarrierWest", 4.5f, 0f, 1f, 3f), ("BarrierEast", 19.5f, 0f, 1f, 3f));
        var room = Room.gameObject;
        Make("Waypoint A", 10, 3, room.transform);
        Make("Waypoint B", 15, -3, room.transform);
        // DoorID 1 matches the Door's ID set below.
        Box(Make("Key", 7, -3, room.transform), 0.6f, 0.6f, true).AddComponent<Key>().DoorID = 1;
        var rock = Box(Make("Rock", 12, -2, room.transform), 1, 1);
        rock.AddComponent<Animator>();
        rock.AddComponent<BreakableBoulder>();

        // The imp wanders, then chases the player and throws fireballs at it.
        var remain = Asset<State>("RemainInState", s => { });
        // spotted and pursue are single assets shared by the imps and the brute.
        var spotted = Asset<TargetSpottedDecision>("Spotted", d => { });
        var pursue = Asset<PursueAction>("Pursue", a => { });
        var fireballPrefab = FireballPrefab("EnemyFireball", Layer("Enviroment") | Layer("Player"));
        // Stored in EnemyFireball for the driver's ChannelFireballs events.
        EnemyFireball = Fireball(3, 10, 8, fireballPrefab);
        var impRanged = Asset<RangedAttack>("ImpRanged", a =>
        {
            a.AttackRange = 6;
            a.Spells = new List<SpellWeight> { new SpellWeight { Spell = EnemyFireball, Weight = 1 } };
        });
        var impAttack = StateOf("ImpAttack", new Action[] { pursue, impRanged },
            When(Asset<ActiveStateDecision>("Active", d => { }), remain, remain));
        var impWander = StateOf("ImpWander", new Action[] { Asset<WanderAction>("Wander", a => { }) }, When(spotted, impAttack, remain));
        var potion = Box(GameObject.Prefab("HealthPotion"), 0.5f, 0.5f, true);
        potion.AddComponent<SpriteRenderer>();
        potion.AddComponent<AudioSource>().clip = Clip("pickup");
        potion.AddComponent<ItemObject>();
        // Health 60, speed 2, attack speed 1.5, scale 1, not a boss; this one model is shared by
        // both imps, so a change to it reaches both.
        var impModel = NpcData("Imp", 60, 2, 1.5f, 1, false);
        impModel.SpawnItem = true;
        impModel.dropchance = 0;
        impModel.items = new[] { Asset<Item>("Health", i => { i.itemPrefab = potion; i.amount = 30; i.type = Item.ItemType.health; }) };
        Imp = Npc("Imp", 9, 2, room.transform, impModel, impWander, remain);
        // The cast point, half a unit right of the imp in world terms.
        Imp.castObject = Make("Hand", 9.5f, 2, Imp.transform);
        var speech = Imp.gameObject.AddComponent<SpeechController>();
        speech.onSight = true;
        speech.hangTime = 2;
        speech.textobjects.Add(GameObject.Prefab("Speech: Who goes there?"));

        // The boss brute roars, patrols, then charges and drops boulders; under half health it enrages.
        var dust = Box(GameObject.Prefab("DustCloud"), 1, 1, true);
        dust.AddComponent<CinemachineImpulseSource>();
        dust.AddComponent<DustCloudDestroy>();
        var falling = Box(GameObject.Prefab("FallingBoulder"), 1, 1, true);
        // The falling boulder prefab keeps a reference to the dust cloud prefab.
        falling.AddComponent<Boulder>().boulderGO = dust;
        var bruteRanged = Asset<RangedAttack>("BruteRanged", a =>
        {
            a.AttackRange = 7;
            a.Spells = new List<SpellWeight>
            {
                new SpellWeight { Weight = 1, Spell = Asset<Charge>("Charge", s => { s.SpellID = 4; s.Damage = 20; s.TravelSpeed = 10; s.chargeDistance = 6; s.windUp = 0.5f; }) },
                new SpellWeight { Weight = 2, Spell = Asset<BoulderSpell>("BoulderDrop", s =>
                {
                    s.SpellID = 5;
                    s.Damage = 15;
                    s.timer = 1;
                    s.spellPrefab = falling;
                    s.effect = Asset<KnockBackEffect>("BoulderPush", e => e.force = 1);
                }) },
            };
        });
        // Given to EnrageAttack as EnrageStats: 150 health, speed 2.5 against the normal brute's
        // 1.5, and scale 2 against 1.5.
        var enraged = NpcData("BruteEnraged", 150, 2.5f, 1.5f, 2, true);
        var bruteEnraged = StateOf("BruteEnraged", new Action[] { Asset<EnrageAttack>("Enrage", a => a.EnrageStats = enraged), pursue, bruteRanged },
            When(Asset<ScanDecision>("Scan", d => { }), remain, remain));
        var bruteAttack = StateOf("BruteAttack", new Action[] { pursue, bruteRanged },
            When(Asset<HealthCheckDecision>("HalfHealth", d => d.HealthThresholdPercent = 50), bruteEnraged, remain));
        var brutePatrol = StateOf("BrutePatrol", new Action[] { Asset<PatrolAction>("Patrol", a => { }) }, When(spotted, bruteAttack, remain));
        Brute = Npc("Brute", 16, -2, room.transform, NpcData("Brute", 150, 1.5f, 2.5f, 1.5f, true), brutePatrol, remain);
        var brute = Brute.gameObject;
        brute.AddComponent<CinemachineImpulseSource>();
        brute.AddComponent<Charger>();
        // At (16, -1.5), half a unit above the brute; it starts hidden, and the Enrager holds it
        // as SteamEars.
        var ears = Make("SteamEars", 16, -1.5f, Brute.transform);
        ears.SetActive(false);
        brute.AddComponent<Enrager>().SteamEars = ears;
        var roar = brute.AddComponent<SpeechController>();
        roar.onStart = true;
        roar.hangTime = 1.5f;
        roar.textobjects.Add(GameObject.Prefab("Speech: Roar!"));
        brute.AddComponent<Bounce>().force = 0.02f;
        // A second collider, a trigger, on top of the solid 0.8 box from Npc.
        brute.AddComponent<CircleCollider2D>().isTrigger = true;
        // The room's own trigger, matching the floor's 14 by 10 area.
        Box(room, 14, 10, true);

        // The checkpoint at x 1 resets the first room's imp and brute.
        checkpoint.resetObjects.AddRange(new[] { Imp.gameObject, brute });
        // A solid 1 by 3 block at (23, 0) on wall layer 8, between the two rooms.
        Door = Box(Make("Door", 23, 0), 1, 3).AddComponent<Door>();
        Door.gameObject.layer = 8;
        Door.ID = 1;

        // Behind the door, a checkpoint that resets the second room, and that room with an imp.
        var checkpoint2 = Box(Make("Checkpoint2", 25, 0), 1, 6, true).AddComponent<Checkpoint>();
        // A 10 by 8 floor at x 32 gives x 27..37 and y -4..4. The west walls, each 2.5 tall at y
        // ±2.75, leave a gap from -1.5 to 1.5, and no barrier is listed to close it.
        Room2 = MakeRoom("Room2", 2, "Crypt", 32, 10, 8,
            ("WallNorth", 32f, 4.5f, 12f, 1f), ("WallSouth", 32f, -4.5f, 12f, 1f), ("WallEast", 37.5f, 0f, 1f, 8f),
            ("WallWestUpper", 26.5f, 2.75f, 1f, 2.5f), ("WallWestLower", 26.5f, -2.75f, 1f, 2.5f));
        // Reuses the imp's model and wander state graph.
        Imp2 = Npc("Imp2", 33, 2, Room2.transform, impModel, impWander, remain);
        Imp2.castObject = Make("Hand", 33.5f, 2, Imp2.transform);
        // Room2's trigger matches its 10 by 8 floor.
        Box(Room2.gameObject, 10, 8, true);
        // Checkpoint2 resets only Imp2.
        checkpoint2.resetObjects.Add(Imp2.gameObject);
    }
}
