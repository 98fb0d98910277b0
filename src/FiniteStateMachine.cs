using System;
using UnityEngine;

/// <summary>
/// Holds the states found on its GameObject and children (the HUD and every popup). Start calls
/// Init on each state and enters the initial state; SwitchState leaves the current state, enters
/// the new one and raises StateSwitchedEvent. CoverState and UncoverState put a state on top of
/// the current one and take it off again without leaving the one below.
/// </summary>
public class FiniteStateMachine : MonoBehaviour
{
    public delegate void StateSwitchedEventHandler(State oldState, State newState);

    public event StateSwitchedEventHandler StateSwitchedEvent;

    [SerializeField]
    private State _initialState;

    private State[] _states;

    public State CurrentState { get; private set; }

    private void Awake()
    {
        _states = GetComponentsInChildren<State>(true);
    }

    private void Start()
    {
        for (int i = 0; i < _states.Length; i++)
        {
            _states[i].Init();
        }

        if (_initialState != null)
        {
            SwitchState(_initialState);
        }
    }

    public T GetState<T>() where T : State
    {
        return (T)GetState(typeof(T));
    }

    /// <summary>
    /// The state of exactly this type, or else the first one assignable to it; null when none is
    /// found.
    /// </summary>
    public State GetState(Type type)
    {
        if (_states == null)
        {
            _states = GetComponentsInChildren<State>(true);
        }

        State assignable = null;
        for (int i = 0; i < _states.Length; i++)
        {
            State state = _states[i];
            if (state.GetType() == type)
            {
                return state;
            }
            if (assignable == null && type.IsInstanceOfType(state))
            {
                assignable = state;
            }
        }
        return assignable;
    }

    public void SwitchState(State newState)
    {
        SwitchState(newState, true);
    }

    public void SwitchState(State newState, bool openView)
    {
        State oldState = CurrentState;
        if (oldState != null)
        {
            oldState.Leave(newState);
        }

        CurrentState = newState;
        newState.EnterFromMachine(oldState, openView);

        if (StateSwitchedEvent != null)
        {
            StateSwitchedEvent(oldState, newState);
        }
    }

    /// <summary>
    /// Enters newState on top of the current state without leaving it, as a popup opened over
    /// another: the state below stays entered until it closes itself.
    /// </summary>
    public void CoverState(State newState)
    {
        State oldState = CurrentState;
        CurrentState = newState;
        newState.EnterFromMachine(oldState, true);

        if (StateSwitchedEvent != null)
        {
            StateSwitchedEvent(oldState, newState);
        }
    }

    /// <summary>
    /// Leaves the current state and returns to the state it covered, which was never left and so
    /// is not entered again.
    /// </summary>
    public void UncoverState(State coveredState)
    {
        State oldState = CurrentState;
        oldState.Leave(coveredState);
        CurrentState = coveredState;

        if (StateSwitchedEvent != null)
        {
            StateSwitchedEvent(oldState, coveredState);
        }
    }
}
