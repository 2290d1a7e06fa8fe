namespace TaldaRio.UI.UITypes
{
    /// <summary>
    /// Base of the data models: remembers whether the data changed since it was last shown.
    /// </summary>
    public abstract class DataProvider
    {
        private bool dirty;

        protected void SetDirty(bool dirty)
        {
            this.dirty = dirty;
        }
    }
}
