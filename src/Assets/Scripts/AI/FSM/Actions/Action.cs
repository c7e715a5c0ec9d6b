/*
 * Base asset for one per-frame NPC behaviour, run by StateMachine on each update.
 */
using Assets.Scripts.NPC;
using UnityEngine;

namespace Assets.Scripts.AI.FSM.Actions
{
    public abstract class Action : ScriptableObject
    {
        public abstract void Execute(NpcController controller);
    }
}
