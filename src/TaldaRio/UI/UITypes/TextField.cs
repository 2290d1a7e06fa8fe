namespace TaldaRio.UI.UITypes
{
    /// <summary>
    /// A widget where the user types a text.
    /// </summary>
    public class TextField : Widget
    {
        private string text = string.Empty;

        public void SetText(string value)
        {
            text = value;
        }

        public string GetText()
        {
            return text;
        }
    }
}
