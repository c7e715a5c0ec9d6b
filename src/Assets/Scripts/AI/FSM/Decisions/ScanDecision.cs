/*
 * Decision that always returns true, so any transition using it always takes its TrueState.
 */
using Assets.Scripts.NPC;
using UnityEngine;

namespace Assets.Scripts.AI.FSM.Decisions
{
    [CreateAssetMenu(menuName = "Finite State Machine/Decisions/Scan")]
    public class ScanDecision : Decision
    {
        public override bool Evaluate(NpcController controller)
        {
            return true;
        }
    }
}
