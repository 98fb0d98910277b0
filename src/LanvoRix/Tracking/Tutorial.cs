using System.Collections.Generic;

namespace LanvoRix.Tracking
{
    /// <summary>
    /// A tutorial event (begin, step, finish, quit) with a readable description; sent to Google
    /// Analytics in the "Tutorial" category.
    /// </summary>
    public class Tutorial : IGameEvent
    {
        public string EventName { get; protected set; }
        public string Description { get; protected set; }

        public Tutorial(string eventName, string description)
        {
            EventName = eventName;
            Description = description;
        }

        public ITrackingEvent Convert(ITrackingEvent type)
        {
            if (type is GoogleEvent)
            {
                return new GoogleEvent("Tutorial", EventName, Description, 0L);
            }
            return null;
        }

        public List<ITrackingEvent> ConvertToMany(ITrackingEvent type)
        {
            return null;
        }
    }
}
