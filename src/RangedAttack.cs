/*
 * An attack action that casts one weighted-random spell at the NPC's pathfinding target. It fires
 * only when the NPC may attack, its FSM is attached, the target is within AttackRange and, if
 * RequiresLOS, a raycast meets a Player-layer collider. After a cast it clears CanAttack and calls
 * CheckAttack.
 */
using Assets.Scripts.AI.FSM.Actions;
using Assets.Scripts.NPC;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Finite State Machine/Actions/Ranged Attack")]
public class RangedAttack : AttackAction
{
    public int Id;
    public float AttackRange;
    public string Name;
    public bool RequiresLOS = true;
    public List<SpellWeight> Spells;
    public Dictionary<Spell, int> AvailableSpells;

    /// <summary>
    /// Rebuilds the spell-to-weight lookup each time the asset is enabled; a spell listed twice
    /// makes Add throw.
    /// </summary>
    private void OnEnable()
    {
        AvailableSpells = new Dictionary<Spell, int>();
        foreach (var spellWeight in Spells) { AvailableSpells.Add(spellWeight.Spell, spellWeight.Weight); }
    }

    public override void Attack(NpcController controller)
    {
        // dont attack if not confirmed
        if (controller.CanAttack && controller.FSMAttached == AttachedStatus.Attached)
        {
            if (MathUtil.WithinRange(controller.transform.position, controller.Pathfinder.target.position, AttackRange))
            {
                bool canAttack = true;

                if (RequiresLOS)
                {
                    canAttack = false;

                    // The ray runs from the NPC toward the target and stops at the target's
                    // distance.
                    Vector3 raycast = controller.Pathfinder.target.position - controller.transform.position;
                    float distance = raycast.magnitude;
                    // The mask holds only the Player layer's bit, so a hit means a Player-layer
                    // collider lies within that distance along the line.
                    int layerMask = 1 << LayerMask.NameToLayer("Player");
                    RaycastHit2D hit = Physics2D.Raycast(controller.transform.position, raycast.normalized, distance, layerMask);

                    if (hit.collider != null) { canAttack = true; }
                }

                if (canAttack)
                {
                    Spell spell = null;

                    // With several spells a weighted pick is made; a single spell is taken
                    // directly.
                    if (AvailableSpells.Count > 1)
                    {
                        spell = WeightedRandomizer.From(AvailableSpells).TakeOne();
                    }
                    else if (AvailableSpells.Count > 0)
                    {
                        spell = AvailableSpells.FirstOrDefault().Key;
                    }
                    else
                    {
                        Debug.LogError("no spells found");
                    }

                    Vector3 pos = controller.transform.position;
                    // The spell starts at castObject when one is assigned, else at the NPC's own
                    // position.
                    if (controller.castObject != null) pos = controller.castObject.transform.position;
                    if (spell != null) spell.Cast(pos, controller.Pathfinder.target.position, controller.gameObject);
                    // CanAttack is cleared even if no spell was found, so an NPC with an empty
                    // list still goes through CheckAttack.
                    controller.CanAttack = false;
                    controller.CheckAttack();
                    return;
                }
            }
        }
    }
}
