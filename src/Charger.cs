/*
 * Carries out the charge that Charge sets up. Once the wind-up timer passes, Update moves the NPC
 * one raycast-checked step per frame along Dir until the distance runs out or something in mask
 * blocks it, then hands control back to the FSM. A physics collision also ends the charge, and
 * player hits take dmg.
 */
using Assets.Scripts.NPC;
using Cinemachine;
using UnityEngine;

public class Charger : MonoBehaviour
{
    public bool Charging = false;
    public bool StartedCharging = false;

    public float TDistance = 0f;
    public float distRemaining = 0f;

    public float Speed = 0f;

    public float dmg = 0f;

    public float timer = 0f;
    public Vector3 Dir;

    public LayerMask mask;

    [HideInInspector]
    private NpcController NpcController;
    [HideInInspector]
    public Animator Animator;

    public CinemachineImpulseSource ImpulseSource;

    public void Start()
    {
        NpcController = GetComponent<NpcController>();
        Animator = GetComponent<Animator>();
        ImpulseSource = GetComponent<CinemachineImpulseSource>();
    }

    private void Update()
    {
        // Waits until timer, which is cast time plus wind-up, has passed, and pauses while hp is 0
        // or below.
        if (Charging && timer < Time.time && NpcController.hp > 0)
        {
            
            Animator.SetBool("IsCharging", true);
            Charge();
        }
    }

    public void Charge()
    {
        // Stops once the remaining distance is no more than one frame's step: at Speed 10 and 0.02
        // s frames the step is 0.2.
        if (distRemaining <= Speed * Time.deltaTime)
        {
            Animator.SetBool("IsCharging", false);
            Charging = false;
            NpcController.FSMAttached = AttachedStatus.Attached;
            return;
        }

        var dist = Speed * Time.deltaTime;

        // The ray starts at the collider point nearest a spot 3 units ahead, so it probes from the
        // NPC's leading edge.
        var hit = Physics2D.Raycast(gameObject.GetComponent<Collider2D>().ClosestPoint(transform.position + Dir * 3), Dir, dist, mask);
        Debug.DrawRay(gameObject.GetComponent<Collider2D>().ClosestPoint(transform.position + Dir * 3), Dir * dist, Color.red, 0.5f);
        if (hit.collider == null)
        {
            transform.position += Dir * dist;
        }
        else
        {
            Debug.Log("hit " + hit.transform.name);
            if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                hit.collider.GetComponent<Controller>().Damage(dmg);
            }

            ImpulseSource.GenerateImpulse();
            Animator.SetBool("IsCharging", false);
            Charging = false;
            NpcController.FSMAttached = AttachedStatus.Attached;
        }


        
        // Distance is counted down even on the frame that ends in a hit.
        distRemaining -= dist;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!Charging) return;
        // A collision during the wind-up still cancels the charge, but without shake or damage.
        if (timer < Time.time)
        {
            ImpulseSource.GenerateImpulse();
            if (collision.transform.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                collision.collider.GetComponent<Controller>().Damage(dmg);
            }
        }

        Animator.SetBool("IsCharging", false);
        Charging = false;
        NpcController.FSMAttached = AttachedStatus.Attached;


    }
}
