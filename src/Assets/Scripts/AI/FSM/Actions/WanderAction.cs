/*
 * Sends an idle NPC to random floor points within its look range. When the NPC may move and is not
 * already pathfinding, a sampled point that lands on a Floor-tagged collider is handed to the
 * Pathfinder. IsPathfinding is cleared once the NPC sits exactly on that waypoint, so a new point
 * gets chosen.
 */
using Assets.Scripts.NPC;
using UnityEngine;

namespace Assets.Scripts.AI.FSM.Actions
{
    [CreateAssetMenu(menuName = "Finite State Machine/Actions/Wander")]
    public class WanderAction : Action
    {
        public override void Execute(NpcController controller)
        {
            Wander(controller);
        }

        void Wander(NpcController controller)
        {
            if (!controller.IsMoving && controller.CanMove)
            {
                // Every layer except Enemy is cast against.
                int mask = 1 << LayerMask.NameToLayer("Enemy");
                mask = ~mask;

                if (!controller.IsPathfinding)
                {
                    Vector3 randomPosition = RandomNavCircle(controller.transform.position,
                        controller.Model.LookRange, mask);

                    // Vector3.zero is RandomNavCircle's no-hit result, so a failed sample is
                    // simply retried on the next tick.
                    if (randomPosition != Vector3.zero)
                    {
                        controller.IsPathfinding = true;
                        controller.Pathfinder.WayPoint = randomPosition;
                        controller.Pathfinder.BeginPathfinding();
                    }
                }

                // checking if reached the waypoint
                if (controller.transform.position == controller.Pathfinder.WayPoint && controller.IsPathfinding)
                {
                    controller.IsPathfinding = false;
                }
            }
        }

        private Vector3 RandomNavCircle(Vector3 origin, float dist, int layerMask)
        {
            // The unit-circle sample is scaled by dist and then offset: origin (5,2), dist 4 and
            // sample (0.5,-0.25) give (7,1,0).
            Vector3 randomDirection = Random.insideUnitCircle * dist;
            randomDirection += origin;

            // A tiny circle cast with zero direction acts as an overlap test at the sampled point.
            RaycastHit2D hit = Physics2D.CircleCast(randomDirection, 0.1f, Vector2.zero, dist, layerMask);

            if (hit && hit.transform.CompareTag("Floor"))
            {
                return randomDirection;
            }

            return Vector3.zero;
        }
    }
}
