/*
 * NPC component that caches its rigidbody, pathfinder and state machine, takes its stats from an
 * NpcModel asset, and runs the state machine only while FSMAttached is Attached and hp is above
 * zero. FSM actions and decisions read and write its public flags, such as IsPathfinding, IsMoving
 * and CanMove. Spell channelling and the stomp detach the state machine, and coroutines reattach
 * it after a delay. FSMAttached starts Detached, and this class sets it to Attached only in those
 * delayed coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AI.FSM;
using Assets.Scripts.AI.FSM.Actions;
using Assets.Scripts.Core;
using Assets.Scripts.Data.Model;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    /// <summary>
    /// These attributes guarantee that Awake's lookups for the rigidbody, state machine and
    /// pathfinder find a component.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(StateMachine))]
    [RequireComponent(typeof(Pathfinder))]
    public class NpcController : Controller
    {
        [HideInInspector] public bool IsMoving = false;
        [HideInInspector] public bool CanMove = true;

        // Finite State Machine
        [HideInInspector] public StateMachine StateMachine = null;
        [HideInInspector] public AttachedStatus FSMAttached;

        [HideInInspector] public Rigidbody2D Rigidbody = null;

        // Patrol
        [HideInInspector] public int NextWaypointIndex = 0;

        [HideInInspector] public SpriteRenderer SpriteRenderer;
        [HideInInspector] public Pathfinder Pathfinder;

        public NpcModel Model = null;

        /// <summary>
        /// PatrolAction only moves the NPC when this list holds two or more points.
        /// </summary>
        public List<Transform> WayPoints = null;

        public LayerMask LineOfSightMask;

        [HideInInspector] public bool HasHands;
        public GameObject castObject = null;
        public Animator HandAnimator = null;

        private Vector2[] path;
        private int targetIndex;
        /// <summary>
        /// Actions set this when they start the Pathfinder, and Update clears it whenever the state
        /// machine does not run, so the next run starts pathfinding again.
        /// </summary>
        [HideInInspector] public bool IsPathfinding = false;

        /// <summary>
        /// When true, every frame writes hp / maxhp into the on-screen enemy health slider.
        /// </summary>
        [HideInInspector] public bool UpdateHealthFrame = false;
        public bool CanAttack = true;

        private bool _isAiActive;
        /// <summary>
        /// Guards ChannelFireballs so that a second call during a channel is ignored.
        /// </summary>
        private bool _isChannelling = false;

        /// <summary>
        /// Makes HasSeenPlayer's speech and log happen once per NPC.
        /// </summary>
        private bool _hasSeenPlayer = false;

        [HideInInspector] public Cinemachine.CinemachineImpulseSource ImpulseSource = null;

        /// <summary>
        /// Model must be assigned before Awake, because health and scale are read from it here.
        /// </summary>
        private void Awake()
        {
            StateMachine = GetComponent<StateMachine>();
            Rigidbody = GetComponent<Rigidbody2D>();
            SpriteRenderer = GetComponent<SpriteRenderer>();
            Pathfinder = GetComponent<Pathfinder>();

            ImpulseSource = GetComponent<Cinemachine.CinemachineImpulseSource>();

            HasHands = HandAnimator != null;

            // Start with the FSM detached
            FSMAttached = AttachedStatus.Detached;

            // Set initial health
            hp = Model.Health;
            maxhp = Model.Health;

            ScaleSelf();
        }

        public override void Start()
        {
            base.Start();
        }

        void Update()
        {
            if (FSMAttached == AttachedStatus.Attached && hp > 0)
            {
                StateMachine.UpdateStateMachine(this);
            }

            else
            {
                IsPathfinding = false;
            }

            if (UpdateHealthFrame)
            {
                GameManager.instance.UI.enemyhp.value = hp / maxhp;
            }
        }

        public void resetHP()
        {
            hp = Model.Health;
            maxhp = Model.Health;
        }

        public void ScaleSelf()
        {
            // A LocalScale of 0 leaves the scale alone; a value of 2 gives (2,2,1).
            if (Model.LocalScale == 0f) return;
            transform.localScale = new Vector3(Model.LocalScale, Model.LocalScale, 1f);
        }

        public void StartAttackingAnim()
        {
            if (Animator.GetBool("IsAttacking"))
                return;

            Animator.SetBool("IsAttacking", true);
        }

        public void TriggerFSMAttached(float seconds)
        {
            // If the FSM is already attached there is nothing to do; otherwise it reattaches after
            // the given delay.
            if (FSMAttached == AttachedStatus.Attached)
                return;

            
            StartCoroutine(ReattachStateMachine(seconds));
        }

        public IEnumerator ReattachStateMachine(float timer) 
        {
            // The status is tested only before the wait, so the reattach and the IsAttacking reset
            // happen even if the FSM was attached in the meantime.
            if (FSMAttached == AttachedStatus.Detached)
            {
                yield return new WaitForSeconds(timer);
                FSMAttached = AttachedStatus.Attached;
                Animator.SetBool("IsAttacking", false);
                
            }
        }

        public void Flip()
        {
            var scale = transform.localScale;
            scale.x *= -1;
            transform.localScale = scale;
        }

        public void ChannelFireballs(Spell spell)
        {

            if (_isChannelling) return;
                _isChannelling = true;

            // Detaching halts the state machine for the whole channel, and ChannelSpell reattaches
            // it afterwards.
            FSMAttached = AttachedStatus.Detached;

            StartCoroutine(ChannelSpell(spell, 10));
        }

        /// <summary>
        /// Ten casts 0.5 s apart keep the FSM detached for about 5 s, plus the 1 s reattach delay,
        /// so roughly 6 s in all.
        /// </summary>
        IEnumerator ChannelSpell(Spell spell, int numberOfCasts)
        {
            Animator.SetBool("IsChanelling", true);

            while(numberOfCasts > 0)
            {

                if (castObject == null)
                {
                    yield break;
                }


                // Turns to face the target: flip when the target is left of the NPC while the x
                // scale is positive, or right of it while the x scale is negative.
                if(Pathfinder.target.position.x < transform.position.x && transform.localScale.x > 0)
               {
                    Flip();
                }
               else
                if (Pathfinder.target.position.x > transform.position.x && transform.localScale.x < 0)
               {
                    Flip();
                }

                spell.Channled = true;
                spell.wait = false;
                spell.Cast(castObject.transform.position, Pathfinder.target.position, gameObject);

                yield return new WaitForSeconds(.5f);
                numberOfCasts--;
                spell.Channled = false;
                spell.wait = true;

            }

            _isChannelling = false;
            Animator.SetBool("IsChanelling", false);

            StartCoroutine(ReattachStateMachine(1f));
        }

        private void FaceSpriteInDirectionOfMovement(Vector3 direction)
        {
            SpriteRenderer.flipX = direction.x < 0;
        }

        /// <summary>
        /// Schedules CanAttack to come back after Model.AttackSpeed seconds, and does nothing while
        /// attacking is allowed.
        /// </summary>
        public void CheckAttack()
        {
            if (!CanAttack)
            {
                StartCoroutine(ResetAttack());
            }
        }

        public IEnumerator ResetAttack()
        {
            yield return new WaitForSeconds(Model.AttackSpeed);
            CanAttack = true;
        }

        /// <summary>
        /// Plays the stomp for 0.5 s with the FSM detached, then reattaches it and fires a
        /// Cinemachine impulse.
        /// </summary>
        public void DoThaStomp()
        {
            Animator.SetBool("IsStomping", true);
            FSMAttached = AttachedStatus.Detached;

            StartCoroutine(ResetStompAnimation());
        }

        private IEnumerator ResetStompAnimation()
        {
            yield return new WaitForSeconds(.5f);
            Animator.SetBool("IsStomping", false);
            FSMAttached = AttachedStatus.Attached;
            ImpulseSource.GenerateImpulse();
        }

        public void Attack()
        {
            Debug.Log("ATTACK!");
        }

        /// <summary>
        /// Only the first call has an effect: it triggers the SpeechController's Sighted if one is
        /// attached, then logs.
        /// </summary>
        public void HasSeenPlayer()
        {
            if (_hasSeenPlayer) return;

            if (GetComponent<SpeechController>() != null)
                GetComponent<SpeechController>().Sighted();

            _hasSeenPlayer = true;
            Debug.Log(transform.name + " has seen Player");
        }

        public void DestroySelf()
        {
            Destroy(transform.gameObject);
        }

        /// <summary>
        /// Editor gizmos: a look-range sphere in the current state's colour, and black path lines
        /// starting at targetIndex, where the first segment runs from the NPC itself and later ones
        /// join consecutive points.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (StateMachine != null && StateMachine.CurrentState != null)
            {
                Gizmos.color = StateMachine.CurrentState.StateGizmoColour;
                
                Gizmos.DrawWireSphere(transform.position, Model.LookRange);
            }

            if (path != null)
            {
                for (int i = targetIndex; i < path.Length; i++)
                {
                    Gizmos.color = Color.black;

                    if (i == targetIndex)
                    {
                        Gizmos.DrawLine(transform.position, path[i]);
                        
                    }
                    else
                    {
                        Gizmos.DrawLine(path[i - 1], path[i]);
                    }
                }
            }
        }
    }
}
