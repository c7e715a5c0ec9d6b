/*
 * Tracks health and mana for a player or NPC and runs the hurt and death sequence. Damage lowers
 * hp, plays the hurt animation and sound, and calls Death once hp reaches zero. Death disables
 * physical collisions, handles NPC or player cleanup, and starts DestroySelf after the death
 * animation. A dead player is respawned at the current checkpoint when CheckpointManager.Reset
 * returns true, and otherwise the scene reloads.
 */
using Assets.Scripts.Core;
using UnityEngine;
public class Controller : MonoBehaviour
{
    public float hp;
    public float mana;
    public float maxhp;
    public float maxmana;

    [HideInInspector]
    public Animator Animator;
    public AudioSource AudioSource;
    public AudioClip HurtClip;
    public AudioClip DeathClip;
    public virtual void Start()
    {
        Animator = GetComponent<Animator>();
    }

    public void Damage(float amount)
    {
        // Already dead: later hits are ignored, so Death runs only once.
        if (hp <= 0) return;
        if(Animator != null)
        {
            // The reset coroutine starts only on the first hit of a hurt window, so IsHurt clears
            // 0.5 seconds after that hit, even if more hits follow.
            if (!Animator.GetBool("IsHurt"))
            {
                StartCoroutine(ResetHurtAnimation());
            }
            Animator.SetBool("IsHurt", true);
            if (AudioSource != null)
            {
                AudioUtil.RandomizeClipPitchAndPlay(AudioSource, HurtClip, 0.75f, 1.25f);
            }
        }
        
        hp -= amount * dmgTakenMulti;
        if(hp <= 0)
        {
            Death();
        }
        // This compares the raw hit with the hp that remains. For example, hp 10 hit for 15
        // becomes -5, which triggers Death and also this check.
        if(amount > hp)
        {
            HandleNpcDmg();
        }
    }

    System.Collections.IEnumerator ResetHurtAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        Animator.SetBool("IsHurt", false);

    }

    System.Collections.IEnumerator DestroySelf(float timer)
    {
        if(AudioSource != null)
        AudioUtil.RandomizeClipPitchAndPlay(AudioSource, DeathClip, 0.75f, 1.25f);
        // Greys the sprite right away, while the object stays in the scene until the timer ends.
        GetComponent<SpriteRenderer>().color = Color.grey;
        yield return new WaitForSeconds(timer);
           
        if(GetComponent<PlayerController>() != null) 
        {
            if(GameManager.instance.GetComponent<CheckpointManager>().Reset() == true)
            {
                var player = GetComponent<PlayerController>();
                if(GameManager.instance.playerPrefab != null)
                {
                    // Spawns a new player and points the UI at its PlayerController before this
                    // object is destroyed.
                    GameManager.instance.currentPlayer = Instantiate(GameManager.instance.playerPrefab);
                    GameManager.instance.UI.PC = GameManager.instance.currentPlayer.GetComponent<PlayerController>();
                    GameManager.instance.currentPlayer.transform.position = (Vector2)GameManager.instance.GetComponent<CheckpointManager>().CurrentCheckpoint.transform.position;
                }

                Destroy(gameObject); 
            }
            else
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    float dmgTakenMulti = 1;

    public virtual void Heal(float amount)
    {
        // Adds the amount, then clamps to 0..maxhp. For example, hp 90 healed by 25 with maxhp 100
        // gives 100.
        hp = Mathf.Clamp(hp += amount, 0, maxhp);
    }

    void HandleNpcDmg()
    {
        var c = GetComponent<Assets.Scripts.NPC.NpcController>();
        if(c != null)
        {
            if (c.FSMAttached == Assets.Scripts.NPC.AttachedStatus.Attached)
            {
                // The NPC state machine is detached and reattached after 0.5 seconds, which
                // briefly interrupts the NPC's behaviour.
                c.FSMAttached = Assets.Scripts.NPC.AttachedStatus.Detached;
                StartCoroutine(c.ReattachStateMachine(.5f));
            }
        }
    }
    public void Death()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        
        var cols = GetComponents<Collider2D>();
        foreach (var col in cols)
        {
            // Colliders become triggers, so the corpse no longer blocks movement but still exists
            // during the death delay.
            col.isTrigger = true;
        }


        var c = GetComponent<Assets.Scripts.NPC.NpcController>();
        if (c != null)
        {
            if (c.Model.bossEnemy == true)
            {
                GameManager.instance.UI.bossHPPanel.SetActive(false);
            }

            HandleNpcDeath(c);
        }   
        else
        {
            PlayerController p = GetComponent<PlayerController>();
            if (p != null)
            {
                p.IsActive = false;
            }

           
        }

        float timer = 0;
        if (Animator != null)
        {
            // Leaves time for the death animation. Without an Animator, DestroySelf runs its
            // cleanup immediately.
            timer = 2.5f;
            Animator.SetBool("IsDead", true);
        }
        

        StartCoroutine(DestroySelf(timer));
    }

    public void HandleNpcDeath(Assets.Scripts.NPC.NpcController controller)
    {
        controller.gameObject.layer = LayerMask.NameToLayer("Default");
        controller.FSMAttached = Assets.Scripts.NPC.AttachedStatus.Detached;
        if (controller.Model.SpawnItem == true)
        {
            // An item drops only when the roll exceeds dropchance. For example, with dropchance
            // 0.8 an item drops about 20% of the time.
            if (Random.value > controller.Model.dropchance)
            {
                controller.Model.items[Random.Range(0, controller.Model.items.Length)].Drop(transform.position);
            }
        }
        // Other listeners are told to forget this NPC by its transform instance id, then to check
        // whether the room is cleared.
        EventAggregator.TriggerIntEvent("RemoveNPC", controller.transform.GetInstanceID());
        EventAggregator.TriggerEvent("CheckRoomComplete");
    }

    public void ManaUp(float amount)
    {
        mana = Mathf.Clamp(mana += amount, 0, maxmana);
    }
}
