namespace TaldaRio
{
    /// <summary>
    /// A SmartFox server of the zone
    /// </summary>
    public class HostItem
    {
        public string Host;
        public int Port;

        public string Name
        {
            get { return Host + ":" + Port; }
        }

        // The server the client is connected to
        public bool IsCurrentHost()
        {
            return Host == GameClient.Instance.Host && Port == GameClient.Instance.Port;
        }
    }
}
