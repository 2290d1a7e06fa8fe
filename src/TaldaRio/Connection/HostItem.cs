namespace TaldaRio
{
    /// <summary>
    /// A SmartFox server of the zone
    /// </summary>
    public class HostItem
    {
        public string Host;
        public int Port;
    }
}
