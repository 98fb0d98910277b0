/*
 * Category, action, label and numeric value of one Google Analytics event, sent by
 * GoogleAnalytics.
 */
namespace LanvoRix.Tracking
{
    /// <summary>
    /// Google Analytics event.
    /// </summary>
    public class GoogleEvent : ITrackingEvent
    {
        public GoogleEvent()
        {
        }

        public GoogleEvent(string category, string action, string label, long value)
        {
            Category = category;
            Action = action;
            Label = label;
            Value = value;
        }

        public string Category { get; protected set; }

        public string Action { get; protected set; }

        public string Label { get; protected set; }

        /// <summary>
        /// Protected setters let subclasses fill the fields; Value is a long here, while
        /// GoogleConversion's Value is text.
        /// </summary>
        public long Value { get; protected set; }
    }
}
