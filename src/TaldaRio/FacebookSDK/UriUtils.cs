/*
 * Parses absolute URIs and splits their query strings into key-value pairs, and forwards the CDN
 * root URL from ProjectSettings. StringUtils capitalizes text.
 */
using System;
using System.Collections.Generic;

namespace TaldaRio
{
    public static class UriUtils
    {
        /// <summary>The absolute URI of the text, or null</summary>
        public static Uri TryParseUri(string text)
        {
            Uri uri;
            return Uri.TryCreate(text, UriKind.Absolute, out uri) ? uri : null;
        }

        /// <summary>The query arguments of the URI (unescaped when asked)</summary>
        public static Dictionary<string, string> TryParseQueryArgs(Uri uri, bool unescape)
        {
            Dictionary<string, string> args = new Dictionary<string, string>();
            // Uri.Query keeps its leading '?', which is trimmed before splitting.
            string query = uri.Query.TrimStart('?');
            // Empty pieces are dropped, so "a=1&&b=2" gives only a and b.
            foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Split at the first '=' only: "k=a=b" gives key k with value "a=b", and "x" with
                // no '=' gives x with an empty value.
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                // Only values turn '+' into a space before unescaping; a repeated key keeps its
                // last value. For example, "?n=Jo+Li&x" gives n="Jo Li" and x="".
                args[unescape ? Uri.UnescapeDataString(key) : key] = unescape ? Uri.UnescapeDataString(value.Replace('+', ' ')) : value;
            }
            return args;
        }

        /// <summary>The root URL of the game's CDN</summary>
        public static string GetCDNUrl()
        {
            return ProjectSettings.GetCDNUrl();
        }
    }

    public static class StringUtils
    {
        public static string Capitalize(string text)
        {
            // Null or empty text is returned as it is; only the first character changes, so "abc
            // def" becomes "Abc def".
            return string.IsNullOrEmpty(text) ? text : char.ToUpperInvariant(text[0]) + text.Substring(1);
        }
    }
}
