/*
 * Base for attack behaviours: Execute just forwards to Attack, so subclasses implement only
 * Attack.
 */
using Assets.Scripts.NPC;
using UnityEngine;

namespace Assets.Scripts.AI.FSM.Actions
{
    public abstract class AttackAction : Action
    {
        public abstract void Attack(NpcController controller);

        public override void Execute(NpcController controller)
        {
            Attack(controller);
        }
    }
}
