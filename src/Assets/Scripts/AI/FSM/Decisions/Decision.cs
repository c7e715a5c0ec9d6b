/*
 * Base asset for a yes/no test that a Transition uses to choose states.
 */
using Assets.Scripts.NPC;
using UnityEngine;

namespace Assets.Scripts.AI.FSM.Decisions
{
    public abstract class Decision : ScriptableObject
    {
        public abstract bool Evaluate(NpcController controller);
    }
}
