/*
 * Reads the SmartFox address from the game host's XML and keeps the last good one in PlayerPrefs.
 * Parse gives either a Maintenance with a message, for unreadable, maintenance or incomplete XML,
 * or a configuration stamped with the time it was read. SaveCache and LoadCache store and restore
 * that configuration as JSON under CACHE_KEY.
 */
using System;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace TaldaRio
{
    /// <summary>
    /// The SmartFox server to connect to, read from the game host's sfsConfig.xml
    /// (&lt;SmartFoxConfig&gt;&lt;ip/&gt;&lt;port/&gt;&lt;zone/&gt;&lt;/SmartFoxConfig&gt;, or &lt;maintenance&gt;message&lt;/maintenance&gt; inside it)
    /// </summary>
    public class TalsavikConfiguration
    {
        private const string CACHE_KEY = "TalsavikConfiguration.cache";

        public struct Maintenance
        {
            private readonly string message;

            public Maintenance(string message)
            {
                // A default Maintenance still holds a null message, which string.Format prints as
                // empty.
                this.message = message ?? string.Empty;
            }

            public string DebugText()
            {
                return string.Format("Maintenance: {0}", message);
            }
        }

        public string Host { get; private set; }
        public int Port { get; private set; }
        public string Zone { get; private set; }
        public long Timestamp { get; private set; }

        public TalsavikConfiguration(string host, int port, string zone, long timestamp)
        {
            Host = host;
            Port = port;
            Zone = zone;
            Timestamp = timestamp;
        }

        public static Either<Maintenance, TalsavikConfiguration> Parse(string xml)
        {
            XElement root;
            try
            {
                root = XElement.Parse(xml);
            }
            catch (Exception)
            {
                return Either<Maintenance, TalsavikConfiguration>.Left(new Maintenance("Unreadable configuration"));
            }

            // Checked before ip and port, so a maintenance message wins even when an address is
            // also given.
            XElement maintenance = root.Element("maintenance");
            if (maintenance != null)
                return Either<Maintenance, TalsavikConfiguration>.Left(new Maintenance(maintenance.Value));

            // A missing element casts to null, and a port such as "80a" fails TryParse, so both
            // count as incomplete.
            string host = (string)root.Element("ip");
            int port;
            if (string.IsNullOrEmpty(host) || !int.TryParse((string)root.Element("port"), out port))
                return Either<Maintenance, TalsavikConfiguration>.Left(new Maintenance("Incomplete configuration"));

            // A missing zone is kept as null; Timestamp is the time of this parse, not one sent by
            // the server.
            return Either<Maintenance, TalsavikConfiguration>.Right(
                new TalsavikConfiguration(host, port, (string)root.Element("zone"), TimeUtils.CurrentTimeMillis()));
        }

        public static TalsavikConfiguration LoadCache()
        {
            string cache = PlayerPrefs.GetString(CACHE_KEY, null);
            if (string.IsNullOrEmpty(cache))
                return null;
            try
            {
                JObject json = JObject.Parse(cache);
                // A missing field or wrong type throws in these casts and, like broken JSON, gives
                // null.
                return new TalsavikConfiguration((string)json["host"], (int)json["port"], (string)json["zone"], (long)json["timestamp"]);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void SaveCache()
        {
            JObject json = new JObject();
            json["host"] = Host;
            json["port"] = Port;
            json["zone"] = Zone;
            json["timestamp"] = Timestamp;
            // Same keys as LoadCache reads; Save writes the prefs out at once.
            PlayerPrefs.SetString(CACHE_KEY, json.ToString());
            PlayerPrefs.Save();
        }
    }
}
