using System.Collections;

namespace TaldaRio.Events
{
    /// <summary>
    /// Base of the events raised through GlobalEventManager.
    /// </summary>
    public class BaseEvent
    {
        public BaseEvent(Hashtable data = null)
        {
            Data = data;
        }

        public Hashtable Data { get; private set; }
    }
}
