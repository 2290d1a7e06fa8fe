namespace TaldaRio.UI.UITypes
{
    /// <summary>
    /// Base of the data models: remembers whether the data changed since it was last shown.
    /// </summary>
    public abstract class DataProvider
    {
        public bool IsDirty { get; private set; }

        protected void SetDirty(bool dirty)
        {
            IsDirty = dirty;
        }
    }
}
