/*
 * Drives an NPC toward its Pathfinder target and decides whether it is close enough, with a clear
 * line of sight, to stop. Pathfinding is started once and tracked through the controller's
 * IsPathfinding flag. IsWithinStoppingDistance is rewritten on each attached tick, so its value
 * comes from the latest check.
 */
using Assets.Scripts.NPC;
using UnityEngine;

namespace Assets.Scripts.AI.FSM.Actions
{
    [CreateAssetMenu(menuName = "Finite State Machine/Actions/Pursue")]
    public class PursueAction : Action
    {
        public override void Execute(NpcController controller)
        {
            if (controller.FSMAttached == AttachedStatus.Detached)
            {
                // Clearing the flag while detached makes the next attached tick call
                // BeginPathfinding again.
                controller.IsPathfinding = false;
                return;
            }

            controller.Pathfinder.WayPoint = Vector3.zero;
            if (!controller.IsPathfinding)
            {
                controller.IsPathfinding = true;
                controller.Pathfinder.BeginPathfinding();
            }

            if (controller.IsPathfinding)
            {
                Vector3 distanceToTarget = controller.Pathfinder.target.position - controller.transform.position;
                float distanceMagnitude = distanceToTarget.magnitude;
                // True when the target is no farther than PursueStoppingDistance, e.g. 3 units
                // away against a distance of 4.
                bool aiInSightRange = distanceMagnitude <= controller.Model.PursueStoppingDistance;

                if (aiInSightRange)
                {
                    // The ray only reaches as far as the target and tests only LineOfSightMask
                    // layers, so the first collider it hits is whatever lies in between; stopping
                    // needs that collider to be tagged Player.
                    RaycastHit2D hit = Physics2D.Raycast(controller.transform.position, distanceToTarget.normalized,
                        distanceMagnitude, controller.LineOfSightMask);

                    if (hit.collider != null)
                    {
                        // Red scene-view line from the hit object to the NPC, for debugging.
                        Debug.DrawLine(hit.transform.position, controller.transform.position, Color.red);
                        if (hit.collider.transform.CompareTag("Player"))
                        {
                            controller.Pathfinder.IsWithinStoppingDistance = true;
                        }

                        else
                        {
                            controller.Pathfinder.IsWithinStoppingDistance = false;
                        }
                            
                    }

                    else
                    {
                        controller.Pathfinder.IsWithinStoppingDistance = false;
                    }
                }

                else
                {
                    controller.Pathfinder.IsWithinStoppingDistance = false;
                }
            }
        }
    }
}
