using System.Text.RegularExpressions;

namespace TaldaRio
{
	/// <summary>
	/// A pattern with * (any text) and ? (any character) as a regular expression over the whole text.
	/// </summary>
	public class Wildcard : Regex
	{
		public Wildcard(string pattern, RegexOptions options) : base("^" + Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$", options)
		{
		}
	}
}
