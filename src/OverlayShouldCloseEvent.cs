/// <summary>
/// Event payload that records only which object asked overlays to close; Sender returns it
/// unchanged.
/// </summary>
public class OverlayShouldCloseEvent
{
	#region Fields
	private object _sender;
	#endregion

	#region Constructors
	public OverlayShouldCloseEvent(object sender)
	{
		_sender = sender;
	}
	#endregion

	#region Properties
	public object Sender
	{
		get
		{
			return _sender;
		}
	}
	#endregion
}
