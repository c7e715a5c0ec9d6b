/*
 * One decision plus the state to enter when it evaluates true or false.
 */
using System;
using Assets.Scripts.AI.FSM.States;
using Assets.Scripts.AI.FSM.Decisions;

namespace Assets.Scripts.AI.FSM.Transitions
{
    [Serializable]
    public class Transition
    {
        public Decision Decision;
        public State TrueState;
        public State FalseState;
    }
}
