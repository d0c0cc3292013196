/*
 * ChangeState calls Exit on the old state, binds the new state to this machine, then calls its
 * Enter. Update runs the current state's Execute once per frame. A state can switch to another
 * through its protected ChangeState, which only works once SetFSM has given it its machine.
 */
using System;
using UnityEngine;

/// <summary>
/// A state machine: the current state runs Execute every frame.
/// </summary>
public class FSM : MonoBehaviour
{
    [Serializable]
    public class State
    {
        protected FSM fsm;

        public virtual void Enter()
        {
        }

        public virtual void Execute()
        {
        }

        public virtual void Exit()
        {
        }

        protected void ChangeState(State _newState)
        {
            fsm.ChangeState(_newState);
        }

        public void SetFSM(FSM _fsm)
        {
            fsm = _fsm;
        }
    }

    /// <summary>
    /// This is null until the first ChangeState, so Update does nothing before then.
    /// </summary>
    private State currentState;

    public State GetCurrentState()
    {
        return currentState;
    }

    public void ChangeState(State _newState)
    {
        if (currentState != null)
        {
            currentState.Exit();
        }
        currentState = _newState;
        currentState.SetFSM(this);
        currentState.Enter();
    }

    void Update()
    {
        if (currentState != null)
        {
            currentState.Execute();
        }
    }
}
