using System;
using System.Collections.Generic;
using System.Text;

namespace TaldaRio.Extensions
{
    public static class URLExtensions
    {
        // Appends the params to the url's query string as they are (a caller may pass a value that carries more params)
        public static string BuildURL(this string url, Dictionary<string, string> parameters)
        {
            if (parameters == null || parameters.Count == 0)
                return url;

            var sb = new StringBuilder(url);
            var separator = url.Contains("?") ? '&' : '?';

            foreach (var pair in parameters)
            {
                sb.Append(separator);
                sb.Append(pair.Key);
                sb.Append('=');
                sb.Append(pair.Value);
                separator = '&';
            }

            return sb.ToString();
        }
    }
}
