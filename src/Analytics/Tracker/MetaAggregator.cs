using System;
using System.Collections.Generic;

namespace ValviNia.Analytics.Tracker
{
    /// <summary>
    /// Builds a packet: "base" holds what the events share, "packet" the events themselves.
    /// </summary>
    public class MetaAggregator : IConfigurable
    {
        public Configuration Configuration { get; set; }

        public JSONNode CreatePackage(IEnumerable<JSONNode> events)
        {
            var packet = new JSONArray();
            foreach (var node in events)
            {
                packet.Add(node);
            }

            return new JSONClass
            {
                {"base", new JSONClass
                {
                    {"module_version", Configuration.ModuleVersion},
                    {"send_time", DateTime.UtcNow.ToString("o")}
                }},
                {"packet", packet}
            };
        }
    }
}
