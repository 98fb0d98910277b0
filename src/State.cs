using UnityEngine;

/// <summary>
/// One state of a FiniteStateMachine, paired with the view it opens. The machine calls Init once
/// at start-up, then Leave on the old state and Enter on the new one at every switch.
/// </summary>
public class State : MonoBehaviour
{
    [SerializeField]
    private GUIView _view;

    /// <summary>
    /// True between Enter and Leave; coroutines of a state stop their work once it is false.
    /// </summary>
    protected bool _isInState;

    /// <summary>
    /// Passed on by the one-argument Enter, so that both Enter overloads run once per switch
    /// whichever one a subclass overrides.
    /// </summary>
    private bool _openViewOnEnter = true;

    public GUIView View
    {
        get { return _view; }
    }

    /// <summary>
    /// Called by the machine once every state has awoken. The view is pointed at this state and
    /// starts closed.
    /// </summary>
    public virtual void Init()
    {
        if (_view != null)
        {
            _view.State = this;
            _view.Init();
        }
    }

    public virtual void Enter(State oldState)
    {
        bool openView = _openViewOnEnter;
        _openViewOnEnter = true;
        Enter(oldState, openView);
    }

    /// <summary>
    /// openView is false when the machine returns to a state whose view is still open, such as the
    /// HUD under the last closed popup.
    /// </summary>
    public virtual void Enter(State oldState, bool openView)
    {
        _isInState = true;
        if (openView && _view != null)
        {
            _view.Open(oldState);
        }
    }

    /// <summary>
    /// The view stays as it is: a state left for a popup on top of it keeps showing.
    /// </summary>
    public virtual void Leave(State newState)
    {
        _isInState = false;
    }

    internal void EnterFromMachine(State oldState, bool openView)
    {
        _openViewOnEnter = openView;
        Enter(oldState);
    }
}
