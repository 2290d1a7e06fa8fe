namespace TaldaRio.Events
{
    /// <summary>
    /// A travel has ended: the new scene is in.
    /// </summary>
    public class AppLifeCycleTravelCompletedEvent : BaseEvent
    {
        public AppLifeCycleTravelCompletedEvent(string newScene)
        {
            NewScene = newScene;
        }

        public string NewScene { get; private set; }
    }
}
