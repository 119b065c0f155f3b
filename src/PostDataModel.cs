/*
 * Wraps one raw row as a LogsModel under the "logs" key, together with the app version, as a
 * dictionary payload.
 */
using System.Collections.Generic;
using SolriVia.model;

namespace SolriVia
{
    class PostDataModel
    {
        public PostDataModel(string[] rowdata)
        {
            Postdata.Add(Constants.logs, new LogsModel(rowdata));
            Postdata.Add("version", Constants.version);
        }

        /// <summary>
        /// The initializer runs before the constructor body, so Postdata exists when the
        /// constructor adds to it.
        /// </summary>
        public Dictionary<string, object> Postdata { get; set; } = new Dictionary<string, object>();
    }
}
