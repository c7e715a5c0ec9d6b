/*
 * Decision that holds true while the NPC's own GameObject is active, regardless of whether its
 * parents are active.
 */
using Assets.Scripts.NPC;
using UnityEngine;

namespace Assets.Scripts.AI.FSM.Decisions
{
    [CreateAssetMenu(menuName = "Finite State Machine/Decisions/ActiveState")]
    public class ActiveStateDecision : Decision
    {
        public override bool Evaluate(NpcController controller)
        {
            return controller.gameObject.activeSelf;
        }
    }
}
