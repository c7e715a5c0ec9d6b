/*
 * Decision that is true when current hp, as a percentage of the model's Health, falls below
 * HealthThresholdPercent, which defaults to 1.
 */
using Assets.Scripts.NPC;
using UnityEngine;

namespace Assets.Scripts.FSM.Decisions
{
    [CreateAssetMenu(menuName = "Finite State Machine/Decisions/Health")]
    public class HealthCheckDecision : AI.FSM.Decisions.Decision
    {
        public float HealthThresholdPercent = 1f;

        public override bool Evaluate(NpcController controller)
        {
            float healthPercent = controller.hp / controller.Model.Health * 100f;
            return healthPercent < HealthThresholdPercent;
        }
    }
}
