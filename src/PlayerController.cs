/*
 * Reads input every frame while the player is active. It turns the sprite toward the mouse,
 * regenerates mana and walks via the Rigidbody's velocity, and on space it starts a dash that
 * moves the transform in raycast-checked steps while walking is suspended. Mouse buttons cast the
 * two equipped spells behind one shared cooldown. A channeled right spell keeps its spawned object
 * in ChanneledSpell, feeds it through UpdateChanneled while held and mana lasts, and destroys it
 * on release. Attack flags are mirrored to the hand animator, and ResetGame disables input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Events;
using Cinemachine;

public class PlayerController : Controller
{
    
    public Transform PlayerHands;
    public Animator HandAnimator;
    [HideInInspector]
    private Animator PlayerAnimator;

    [Header("Audio")]
    public AudioSource ChannelAudioSource;
    public AudioClip WalkAudioClip;
    public AudioClip DashAudioClip;

    [Header("Model")]
    public PlayerModel model;
    private Spell spellRight;
    private Spell spellLeft;

    //Basic references
    private GameObject GO;
    private Rigidbody2D RB;

    //Cooldowns
    private float cdtime;
    /// <summary>
    /// This is non-null only while a dash is running, and a new dash cannot start until it is
    /// cleared.
    /// </summary>
    private Roll roll;

    //Vars
    public GameObject ChanneledSpell;
    /// <summary>
    /// Update does nothing while this is false. Start sets it, and DisablePlayer clears it.
    /// </summary>
    public bool IsActive;

    [Header("Attack State")]
    public bool IsAttacking = false;
    private bool _isRightHandAttacking = false;
    private bool _isLeftHandAttacking = false;
    private bool _isChanneling = false;
    private bool _channelAudioPlaying = false;
    private bool _isMoving = false;

    private CinemachineImpulseSource ImpulseSource;

    private ParticleSystem DodgeParticleSystem;

    private bool _nextFootStep = true;


    
    /// <summary>
    /// Facingright
    /// </summary>
    public bool FacingRight = true;

    enum ActionState
    {
        Neutral,
        Rolling
    }

    /// <summary>
    /// While Rolling, walking velocity is not applied.
    /// </summary>
    private ActionState aState = ActionState.Neutral;
    

    //Basic Attack Cooldown
    private bool cd = false;
    //Start is called before the first frame update
    void Start()
    {
        hp = model.HP;
        mana = model.Mana;
        maxhp = model.maxHP;
        maxmana = model.MaxMana;

        // The left spell ID comes from GameManager, and the right slot takes SpellID 2.
        ChangeActiveSpell(0, GameManager.instance.playerStartingSpellLeft);
        ChangeActiveSpell(1, 2);
        
        GO = this.gameObject;

        RB = GO.GetComponent<Rigidbody2D>();

        Animator = GetComponent<Animator>();

        ImpulseSource = GetComponent<CinemachineImpulseSource>();
        // Zero gain means no shake until a spell sets its own CameraShake.
        ImpulseSource.m_ImpulseDefinition.m_AmplitudeGain = 0f;

        DodgeParticleSystem = GetComponentInChildren<ParticleSystem>();
        DodgeParticleSystem.Stop();

        PlayerAnimator = GetComponent<Animator>();

        IsActive = true;

        // On ResetGame the player halts and stops reading input.
        EventAggregator.SubscribeToEvent("ResetGame", DisablePlayer);


    }

    public void DisablePlayer()
    {
        Animator.SetBool("IsMoving", false);

        RB.velocity = Vector2.zero;

        IsActive = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(IsActive)
        {
            var worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // Faces the mouse. The sprite flips only when the scale's x does not already match,
            // which relies on x being exactly 1 or -1.
            bool right = worldPoint.x > transform.position.x;

            if(!right)
            {
                if(transform.localScale.x != -1)
                {
                    FlipSprite();
                }
            }
            else
            {
                if (transform.localScale.x != 1)
                {
                    FlipSprite();
                }
            }

            // Regeneration is per second and scaled once the room is complete: 5 per second with
            // multiplier 3 gives 15 per second.
            float currm = 1f;
            if(GameManager.instance.GetComponent<RoomManager>().IsRoomComplete())
                currm = model.ManaChargeMultiplyer;

            ManaUp(model.ManaRegenperSecond * currm * Time.deltaTime);

            Vector2 dir = Vector2.zero;

            // Opposite keys cancel, so W and S together give no vertical movement.
            if(Input.GetKey("w"))
            {
                dir += Vector2.up;
                
            }
            if (Input.GetKey("s"))
            {
                dir += Vector2.down;

            }
            if (Input.GetKey("a"))
            {
                dir += Vector2.left;

            }
            if (Input.GetKey("d"))
            {
                dir += Vector2.right;

            }

            if (dir != Vector2.zero)
            {
                WalkAudio();
            }
            //Docking mode
            if (Input.GetKeyDown("space"))
            {
                // A dash needs no dash running and mana for dodgeManaCost. Its speed is
                // dodgeDistance / DodgeTime, so 3 units in 0.25 s moves 12 per second. With no key
                // held the direction is zero and the dash plays without moving.
                if (roll == null && mana >= model.dodgeManaCost)
                {
                    DodgeParticleSystem.Play();
                    PlayerAnimator.SetBool("IsDashing", true);

                    Assets.Scripts.Core.AudioUtil.RandomizeClipPitchAndPlay(AudioSource, DashAudioClip, 0.75f, 1.25f);
                    HandAnimator.SetBool("IsDashing", true);
                    mana -= model.dodgeManaCost;
                    aState = ActionState.Rolling;
                    roll = new(model.dodgeDistance, model.dodgeDistance/model.DodgeTime, dir.normalized);
                }
            }

            // Normalized so diagonal walking and rolling are no faster than straight.
            dir = dir.normalized;
            if (dir != Vector2.zero)
            {
                Animator.SetBool("IsMoving", true);
                _isMoving = true;
            }
            else
            {
                Animator.SetBool("IsMoving", false);
                _isMoving = false;
            }

            if(aState == ActionState.Rolling)
            {
                // The dash ends when what remains is no more than one frame's step.
                if(roll.distRemaining <= roll.rollSpeed * Time.deltaTime)
                {
                    aState = ActionState.Neutral;
                    roll = null;
                    DodgeParticleSystem.Stop();
                    PlayerAnimator.SetBool("IsDashing", false);
                    HandAnimator.SetBool("IsDashing", false);
                }
                else
                {
                    var dist = roll.rollSpeed * Time.deltaTime;
                    // Probes 0.5 units ahead from the collider's edge against collisionMask. Any
                    // hit ends the dash instead of moving into it.
                    var hit = Physics2D.Raycast(gameObject.GetComponent<Collider2D>().ClosestPoint(transform.position + roll.rollDir * dist), roll.rollDir, 0.5f, model.collisionMask);
                    if(hit.collider == null)
                    {
                        // The dash moves the transform itself, not the Rigidbody.
                        transform.position += roll.rollDir * dist;
                        roll.distRemaining -= dist;
                    }
                    else
                    {
                        DodgeParticleSystem.Stop();
                        roll.distRemaining -= dist;
                        aState = ActionState.Neutral;
                        PlayerAnimator.SetBool("IsDashing", false);
                        HandAnimator.SetBool("IsDashing", false);
                        roll = null;
                    }
                }
            }

            // Walking resumes in Neutral, including on the frame a dash ends.
            if(aState == ActionState.Neutral)
                Move(model.moveSpeed, dir);

            // Both hands share one cooldown, so a cast with either blocks both until cdtime.
            // Channel updates and release handling also run only while it is clear.
            if(!cd)
            {
                if(spellRight != null)
                {
                    if(!spellRight.Channled)
                    {
                        if(Input.GetMouseButtonDown(1))
                        {
                            AttemptCast(spellRight);
                        }
                    }
                    else
                    {
                        if (Input.GetMouseButton(1))
                        {
                            // Unity objects compare equal to null once destroyed, so a beam
                            // destroyed by its own UpdateCast leads to a fresh cast here.
                            if (ChanneledSpell == null)
                            {
                                // The 'as' cast selects the ChanneledSpell overload, and a right
                                // spell of another type gives null, which does nothing.
                                // ChannelCast may return null, and then a later frame tries again.
                                AttemptCast(spellRight as ChanneledSpell);
                                if (spellRight.ManaCost < mana)
                                {
                                    _isChanneling = true;
                                    IsAttacking = true;
                                }
                                else
                                {
                                    _isChanneling = false;
                                    IsAttacking = false;
                                    ChannelAudioSource.Stop();
                                }
                            }
                            else
                                UpdateChanneled(spellRight as ChanneledSpell);
                        }
                        else
                        {
                            // Releasing the button ends the channel and removes its object.
                            if(ChanneledSpell != null)
                            {
                                Destroy(ChanneledSpell);

                                ChanneledSpell = null;
                                _isChanneling = false;
                                IsAttacking = false;
                                ChannelAudioSource.Stop();
                            }
                        }
                    }
                }

                if (spellLeft != null)
                {
                    // The left hand cannot cast while a channel object exists.
                    if (ChanneledSpell == null)
                    {
                        if (!spellLeft.Channled)
                        {
                            if (Input.GetMouseButtonDown(0))
                            {
                                AttemptCast(spellLeft);
                            }
                        }
                        else
                        {
                            // A left spell flagged as channeled goes through the tap overload,
                            // repeating while held as often as the cooldown allows.
                            if (Input.GetMouseButton(0))
                            {
                                AttemptCast(spellLeft);
                            }
                        }
                    }
                }
            }
            else
            {
                // When the cooldown runs out, the attack state is cleared too.
                if (Time.time >= cdtime)
                {
                    cd = false;
                    IsAttacking = false;
                }
            }
            
            UpdateAttackAnimation();
        }
    }

    /// <summary>
    /// Restores the same stats that Start sets.
    /// </summary>
    public void resetHP()
    {
        hp = model.HP;
        mana = model.Mana;
        maxhp = model.maxHP;
        maxmana = model.MaxMana;
    }

    public void FlipSprite()
    {
        FacingRight = !FacingRight;

        Vector3 s = transform.localScale;
        s.x *= -1;
        transform.localScale = s;
    }

    /// <summary>
    /// pos 0 is the left hand and 1 the right; 2 or any other value changes nothing. The first
    /// model spell with a matching SpellID is chosen.
    /// </summary>
    public void ChangeActiveSpell(int pos, int newspellID)
    {
        switch(pos)
        {
            case 0:
                spellLeft = model.Spells.FirstOrDefault( Spell => Spell.SpellID == newspellID);
                Debug.Log("left spell is now" + spellLeft.spellName);
                break;
            case 1:
                spellRight = model.Spells.FirstOrDefault(Spell => Spell.SpellID == newspellID);
                Debug.Log("right spell is now" + spellRight.spellName);
                break;
            case 2:
                return;
        }
    }

    private void Move(float speed, Vector3 direction)
    {
        // The Vector3 is narrowed to Vector2 for the Rigidbody, dropping z.
        RB.velocity = speed * direction;
    }



    /// <summary>
    /// Holds per-dash state, and Update counts distRemaining down each frame.
    /// </summary>
    public class Roll
    {
        public Vector3 rollDir;
        public float TDistance = 0;
        public float distRemaining = 0;
        public float rollSpeed = 0;

        public Roll(float dist, float speed, Vector3 dir)
        {
            TDistance = dist;
            distRemaining = dist;
            rollSpeed = speed;
            rollDir = dir;
        }
    }

    private void resetChannelAudio()
    {
        _channelAudioPlaying = false;
    }

    private void UpdateChanneled(ChanneledSpell spell)
    {
        // Mana drains at ManaCost per second: ManaCost 30 at 0.02 s frames takes 0.6 per frame.
        // When a frame's share can't be paid, the channel stops and its object is destroyed.
        if (mana >= spell.ManaCost * Time.deltaTime)
        {
            mana -= spell.ManaCost * Time.deltaTime;
            _isChanneling = true;
            IsAttacking = true;
            ImpulseSource.m_ImpulseDefinition.m_AmplitudeGain = spell.CameraShake;
            ImpulseSource.GenerateImpulse();
            // Shake and UpdateCast run on every frame the channel is held.
            spell.UpdateCast(transform.position, ChanneledSpell);
            ChannelAudioSource.clip = spell.SpellAudio;
            if (!ChannelAudioSource.isPlaying)
                ChannelAudioSource.Play();
            
        }
        else
        {
            ChannelAudioSource.Stop();
            _isChanneling = false;
            IsAttacking = false;
            Destroy(ChanneledSpell);

            ChanneledSpell = null;
        }

        UpdateAttackAnimation();
    }

    void AttemptCast(ChanneledSpell spell)
    {
        if (spell == null)
            return;

        // Starting a channel needs the full ManaCost but deducts none, because the drain happens
        // in UpdateChanneled.
        if (mana >= spell.ManaCost)
        {
            cdtime = Time.time + spell.SpellCD;
            cd = true;
            IsAttacking = true;
            ChanneledSpell = spell.ChannelCast(transform.position);

        }
    }

    void AttemptCast(Spell spell)
    {
        if (spell == null)
            return;

        if (mana >= spell.ManaCost)
        {
            // Switch which hand plays
            if (!_isRightHandAttacking) {
                // The first cast uses the right hand, and later casts alternate between hands.
                _isRightHandAttacking = true;
                _isLeftHandAttacking = false;
            } else {
                _isRightHandAttacking = false;
                _isLeftHandAttacking = true;
            }
            UpdateAttackAnimation();
            ImpulseSource.m_ImpulseDefinition.m_AmplitudeGain = spell.CameraShake;
            ImpulseSource.GenerateImpulse();

            cdtime = Time.time + spell.SpellCD;
            cd = true;
            IsAttacking = true;
            mana -= spell.ManaCost;
            Assets.Scripts.Core.AudioUtil.RandomizeClipPitchAndPlay(AudioSource, spell.SpellAudio, 0.75f, 1.25f);
            // The target is the mouse position in world space.
            spell.Cast(transform.position, Camera.main.ScreenToWorldPoint(Input.mousePosition));
        }
    }

    /// <summary>
    /// Pushes the attack flags to the hand animator each frame and after casts. Without a hand
    /// animator, nothing is set.
    /// </summary>
    void UpdateAttackAnimation()
    {
        if (HandAnimator != null)
        {
            HandAnimator.SetBool("IsAttacking", IsAttacking);
            HandAnimator.SetBool("IsChannelling", _isChanneling);
            HandAnimator.SetBool("LeftHandAttacking", _isLeftHandAttacking);
            HandAnimator.SetBool("RightHandAttacking", _isRightHandAttacking);
        }
    }

    private void WalkAudio()
    {
        // A coroutine resets the flag after a random 0.2 to 0.4 s, so holding a key plays steps at
        // that uneven interval.
        if (_nextFootStep)
        {
            Assets.Scripts.Core.AudioUtil.RandomizeClipPitchAndPlay(AudioSource, WalkAudioClip, 0.75f, 1.25f);
            _nextFootStep = false;
            StartCoroutine(ResetFootStep());
        }
    }

    IEnumerator ResetFootStep()
    {
        float timer = UnityEngine.Random.Range(0.2f, 0.4f);
        yield return new WaitForSeconds(timer);
        _nextFootStep = true;
    }
}
