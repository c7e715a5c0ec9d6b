/*
 * Reports the player as spotted when a Player-tagged collider on the Player layer overlaps a
 * circle of LookRange around the NPC. Other layers cannot block the check. A positive result also
 * calls HasSeenPlayer, which acts only the first time.
 */
using Assets.Scripts.NPC;
using UnityEngine;

namespace Assets.Scripts.AI.FSM.Decisions
{
    [CreateAssetMenu(menuName = "Finite State Machine/Decisions/Range")]
    public class TargetSpottedDecision : Decision
    {
        public override bool Evaluate(NpcController controller)
        {
            if (CheckLineOfSight(controller))
            {
                controller.HasSeenPlayer();
                return true;
            }

            return false;
        }

        bool CheckLineOfSight(NpcController controller)
        {
            int layerMask = 1 << LayerMask.NameToLayer("Player");

            RaycastHit2D hit = Physics2D.CircleCast(controller.transform.position,
                controller.Model.LookRange,
                Vector2.zero,
                0f,
                layerMask);

            return hit && hit.collider.CompareTag("Player");
        }
    }
}
