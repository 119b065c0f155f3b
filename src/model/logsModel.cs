/*
 * Describes one activity log entry for JSON upload. It is built from a positional string array,
 * and the JSON names come from the attributes rather than the C# property names.
 */
using Newtonsoft.Json;


namespace SolriVia.model
{
    [JsonObject("logs")]
    class LogsModel
    {
        [JsonProperty("windowTitle")]
        public string WindowTitle { get; set; }

        [JsonProperty("machineName")]
        public string MachineName { get; set; }

        [JsonProperty("licenseKey")]
        public string LicenseKey { get; set; }

        [JsonProperty("appName")]
        public string AppName { get; set; }

        [JsonProperty("start_time")]
        public string StartTime { get; set; }

        [JsonProperty("end_time")]
        public string EndTime { get; set; }

        [JsonProperty("doc_count")]
        public long DocCount { get; set; }

        /// <summary>
        /// property needs at least six items, in the order title, start, end, machine, app, count.
        /// For example, "12" at index 5 gives DocCount 12. A non-numeric or out-of-range count
        /// makes long.Parse throw. LicenseKey always starts empty.
        /// </summary>
        public LogsModel(string[] property)
        {
            WindowTitle = property[0];
            StartTime = property[1];
            EndTime = property[2];
            MachineName = property[3];
            LicenseKey = "";
            AppName = property[4];
            DocCount =long.Parse(property[5]);
        }
    }
}
