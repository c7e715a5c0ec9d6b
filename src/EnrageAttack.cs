/*
 * An attack action that, the first time it runs on an NPC with an Enrager that isn't yet enraged,
 * flags it enraged, swaps its model to EnrageStats and rescales it.
 */
using Assets.Scripts.AI.FSM.Actions;
using Assets.Scripts.Data.Model;
using Assets.Scripts.NPC;
using UnityEngine;

[CreateAssetMenu(menuName = "Finite State Machine/Actions/Enrage")]
public class EnrageAttack : AttackAction
{
    public NpcModel EnrageStats;
    public override void Attack(NpcController controller)
    {
        var enrager = controller.GetComponent<Enrager>();

        if (enrager != null && !enrager.IsEnraged)
        {
            enrager.IsEnraged = true;
            controller.Model = EnrageStats;
            controller.ScaleSelf();
        }
    }
}
