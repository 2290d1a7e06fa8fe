/*
 * Pairs a command name with its event and stamps ReceivedTime with TimeUtils.CurrentTimeMillis at
 * the moment of construction.
 */
using TaldaRio;
using Sfs2X.Core;

namespace TaldaRio
{
    public class ServerCommand
    {
        public ServerCommand(string name, BaseEvent evt)
        {
            Name = name;
            SmartFoxEvent = evt;
            ReceivedTime = TimeUtils.CurrentTimeMillis();
        }

        public string Name { get; private set; }
        public BaseEvent SmartFoxEvent { get; private set; }
        public long ReceivedTime { get; private set; }
    }
}
