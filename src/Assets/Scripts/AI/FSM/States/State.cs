/*
 * Asset made in the editor that lists one state's actions and outgoing transitions; its gizmo
 * colour tints NpcController's look-range sphere.
 */
using Assets.Scripts.AI.FSM.Actions;
using Assets.Scripts.AI.FSM.States;
using Assets.Scripts.AI.FSM.Transitions;
using UnityEngine;

namespace Assets.Scripts.AI.FSM.States
{
    [CreateAssetMenu(menuName = "Finite State Machine/States")]
    public class State : ScriptableObject
    {
        public Actions.Action[] Actions;
        public Transition[] Transitions;
        public Color StateGizmoColour = Color.grey;
    }
}
