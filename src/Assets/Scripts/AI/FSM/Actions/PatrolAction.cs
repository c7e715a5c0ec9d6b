/*
 * Moves an NPC among its WayPoints in random order, using the controller's Pathfinder and the
 * shared IsPathfinding flag. Each tick it aims the Pathfinder at the current waypoint and starts
 * pathfinding once. On arrival it picks a different random waypoint.
 */
using Assets.Scripts.NPC;
using UnityEngine;

namespace Assets.Scripts.AI.FSM.Actions
{
    [CreateAssetMenu(menuName = "Finite State Machine/Actions/Patrol")]
    public class PatrolAction : Action
    {
        public override void Execute(NpcController controller)
        {
            if (controller.FSMAttached == AttachedStatus.Detached)
            {
                return;
            }

            // Two or more waypoints are needed because RandomIndex loops until it draws a
            // different index, and with one waypoint it would never stop.
            if (controller.WayPoints.Count > 1)
                Patrol(controller);
        }

        void Patrol(NpcController controller)
        {
            controller.Pathfinder.WayPoint = controller.WayPoints[controller.NextWaypointIndex].position;
            if (!controller.IsPathfinding)
            {
                controller.IsPathfinding = true;
                controller.Pathfinder.BeginPathfinding();
            }

            Vector3 distanceToWayPoint = controller.Pathfinder.WayPoint - controller.transform.position;
            float distanceMagnitude = distanceToWayPoint.magnitude;
            // Arrival uses the model's pursue stopping distance.
            controller.Pathfinder.IsWithinStoppingDistance = distanceMagnitude <= controller.Model.PursueStoppingDistance;

            if (controller.Pathfinder.IsWithinStoppingDistance)
            {
                controller.NextWaypointIndex = RandomIndex(0, controller.WayPoints.Count, controller.NextWaypointIndex);
                controller.Pathfinder.WayPoint = controller.WayPoints[controller.NextWaypointIndex].position;
            }
        }

        /// <summary>
        /// Random.Range excludes max, so with 3 waypoints and current index 1 it draws from 0 to 2
        /// until it gets 0 or 2.
        /// </summary>
        int RandomIndex(int min, int max, int currentIndex)
        {
            int index = currentIndex;

            while (index == currentIndex)
                index = Random.Range(min, max);

            return index;
        }
    }
}
