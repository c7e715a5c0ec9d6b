/*
 * Runs an NPC's current State each frame: all of its actions first, then its transitions, and then
 * the state timer advances. NpcController calls UpdateStateMachine from its Update while the FSM
 * is attached and hp is above zero. RemainInState is a marker meaning stay put. Moving to any
 * other state replaces CurrentState and zeroes StateTimeElapsed.
 */
using System;
using Assets.Scripts.AI.FSM.States;
using Assets.Scripts.AI.FSM.Transitions;
using Assets.Scripts.NPC;
using UnityEngine;

namespace Assets.Scripts.AI.FSM
{
    public class StateMachine : MonoBehaviour
    {
        public State CurrentState;
        public State RemainInState;

        [HideInInspector] public float StateTimeElapsed;

        public void UpdateStateMachine(NpcController controller)
        {
            ExecuteActions(controller);
            CheckTransitions(controller);

            StateTimeElapsed += Time.deltaTime;
        }

        public void DisconnectController(NpcController controller)
        {

        }

        void ExecuteActions(NpcController controller)
        {
            foreach(Actions.Action item in CurrentState.Actions)
            {
                item.Execute(controller);
            }   
        }

        void CheckTransitions(NpcController controller)
        {
            // Transitions are tried in array order; the first whose decision is true moves to its
            // TrueState and ends the loop.
            foreach(Transition item in CurrentState.Transitions)
            {
                bool decision = item.Decision.Evaluate(controller);

                if (decision)
                {
                    TransitionToState(item.TrueState);
                    break;
                }

                TransitionToState(item.FalseState);
            }
        }

        void TransitionToState(State nextState)
        {
            if (nextState != RemainInState)
            {
                CurrentState = nextState;
                OnExitState();
            }
        }

        void OnExitState()
        {
            StateTimeElapsed = 0;
        }
    }
}
