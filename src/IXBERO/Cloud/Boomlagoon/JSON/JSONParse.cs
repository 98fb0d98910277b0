namespace IXBERO.Cloud.Boomlagoon.JSON
{
    /// <summary>
    /// Reads typed fields of a JSON object, with a default for a missing field or one of another
    /// type.
    /// </summary>
    public static class JSONParse
    {
        public static string StringField(JSONObject obj, string key, string defaultValue)
        {
            JSONValue value = obj.GetValue(key);
            return value != null && value.Type == JSONValueType.String ? value.Str : defaultValue;
        }

        public static bool BoolField(JSONObject obj, string key, bool defaultValue)
        {
            JSONValue value = obj.GetValue(key);
            return value != null && value.Type == JSONValueType.Boolean ? value.Boolean : defaultValue;
        }

        public static int IntField(JSONObject obj, string key, int defaultValue)
        {
            JSONValue value = obj.GetValue(key);
            return value != null && value.Type == JSONValueType.Number ? (int)value.Number : defaultValue;
        }
    }
}
