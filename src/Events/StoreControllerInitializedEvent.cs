/*
 * A store controller event that carries no data: its constructor calls the base with no arguments,
 * so the base payload stays null.
 */
using TaldaRio.Events;
using TaldaRio.PaymentSystem.Interface;

namespace TaldaRio
{
    public class StoreControllerInitializedEvent : StoreControllerEvent
    {
        public StoreControllerInitializedEvent() : base() { }
    }
}
