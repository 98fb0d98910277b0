using LanvoRix;
using UnityEngine;

public class GUIView : MonoBehaviour
{
    public State State;

    protected GameObject _localGO;
    protected bool IsOpen
    {
        get { return _isOpen; }
    }

    private bool _isOpen;


    public virtual void Init()
    {
        _localGO = gameObject;
        // Turns the object on first and then closes it, so every view starts in the closed state.
        _localGO.SetActive(true);

        Close();
    }

    public virtual void Open()
    {
        gameObject.SetActive(true);
        _isOpen = true;
    }

    public virtual void Open(State oldState)
    {
        Open();
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
        _isOpen = false;

        // we need to call this here as a safeguard in case an exception happens after the Awake()
        // and before this object gets destroyed
        Singleton<CIGInterstitialManager>.Instance.OnPopupClosed(this);
    }

    public virtual void Close(State newState)
    {
        Close();
    }
}
