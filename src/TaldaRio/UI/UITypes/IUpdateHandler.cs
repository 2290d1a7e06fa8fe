namespace TaldaRio.UI.UITypes
{
    /// <summary>
    /// Called every frame by GameController once registered with GameController.RegisterUpdateCallback.
    /// </summary>
    public interface IUpdateHandler
    {
        /// <summary>
        /// Node answers with isActiveAndEnabled, so inactive nodes are not updated.
        /// </summary>
        bool CanUpdate();
        int GetUpdateOrder();
        void HandleUpdate();
        void HandleLateUpdate();
    }
}
