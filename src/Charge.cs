/*
 * Sets up an NPC's charge. The FSM is detached, and Charger is loaded with direction, distance,
 * speed, damage, wind-up end time and collision mask. Charger's Update then performs the charge
 * and reattaches the FSM.
 */
using Assets.Scripts.NPC;
using UnityEngine;

[CreateAssetMenu(fileName = "SpellAsset", menuName = "Spells/Charge")]
public class Charge : Spell
{
    public float chargeDistance = 1;

    public float windUp = 1f;

    public override void Cast(Vector3 pos, Vector3 tarpos, GameObject npcGO)
    {
        //detach fsm
        npcGO.GetComponent<NpcController>().FSMAttached = AttachedStatus.Detached;

        //readjust fields
        var currcharger = npcGO.GetComponent<Charger>();

        currcharger.Dir = (tarpos - pos).normalized;
        currcharger.distRemaining = chargeDistance;
        currcharger.Speed = TravelSpeed;
        currcharger.dmg = this.Damage;
        // Movement starts windUp seconds after the cast.
        currcharger.timer = Time.time + windUp;
        currcharger.mask = npcGO.GetComponent<NpcController>().Model.collisionMask;

        //Set to a state that has an update function
        currcharger.Charging = true;
    }
}
