/// <summary>
/// Payload sent through GameEvents. It carries the object that asked for the close.
/// </summary>
public class UnemiShouldCloseEvent
{
	#region Fields
	private object _sender;
	#endregion

	#region Constructors
	public UnemiShouldCloseEvent(object sender)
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
