using System;
using TaldaRio.Extensions;

namespace TaldaRio
{
    /// <summary>A log category of the log settings: whether it logs by default, and the name the admin menu shows.</summary>
    [Serializable]
    public class LogCatItem : ICopyable<LogCatItem>
    {
        public string Category;
        public bool Enabled;
        public string FriendlyName;

        public LogCatItem GenerateCopy()
        {
            LogCatItem item = new LogCatItem();
            item.Category = Category.Copy();
            item.Enabled = Enabled;
            item.FriendlyName = FriendlyName.Copy();
            return item;
        }
    }
}
