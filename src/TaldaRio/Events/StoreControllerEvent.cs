/*
 * Abstract base for store controller events that passes an optional hashtable payload on to
 * BaseEvent.
 */
using System.Collections;
using TaldaRio.Events;

namespace TaldaRio
{
    public abstract class StoreControllerEvent : BaseEvent
    {
        protected StoreControllerEvent(Hashtable data = null) : base(data) { }
    }
}
