using System.Collections;

namespace TaldaRio.Events
{
    /// <summary>
    /// Base of the events raised through GlobalEventManager.
    /// </summary>
    public class BaseEvent
    {
        private readonly Hashtable data;

        public BaseEvent(Hashtable data = null)
        {
            this.data = data;
        }
    }
}
