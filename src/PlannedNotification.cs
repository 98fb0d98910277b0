/*
 * Immutable description of a planned notification: delay in seconds, localized text, optional
 * sound and optional id.
 */
using CIG.Translation;

public class PlannedNotification {
	public PlannedNotification(int seconds, ILocalizedString description, bool sound = false, int? id = null) {
		Seconds = seconds;
		Sound = sound;
		Description = description;
		Id = id;
	}

	public int Seconds { get; private set; }
	public ILocalizedString Description { get; private set; }
	public bool Sound { get; private set; }
	public int? Id { get; private set; }

	/// <summary>
	/// Zero or negative delays are invalid.
	/// </summary>
	public bool IsValid {
		get {
			return Seconds > 0;
		}
	}
}
