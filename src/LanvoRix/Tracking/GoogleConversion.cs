/*
 * The data for one AdWords conversion report, which GoogleAnalytics passes field by field to
 * AdWordsReportConversion.
 */
namespace LanvoRix.Tracking
{
    /// <summary>
    /// AdWords conversion, reported through the Google bindings.
    /// </summary>
    public class GoogleConversion : ITrackingEvent
    {
        /// <summary>
        /// Empty template: all fields are null or false. GoogleAnalytics uses it to ask a game
        /// event for a conversion.
        /// </summary>
        public GoogleConversion()
        {
        }

        public GoogleConversion(string conversionId, string label, string value, bool isRepeatable)
        {
            ConversionId = conversionId;
            Label = label;
            Value = value;
            IsRepeatable = isRepeatable;
        }

        public string ConversionId { get; protected set; }

        public string Label { get; protected set; }

        public string Value { get; protected set; }

        public bool IsRepeatable { get; protected set; }
    }
}
