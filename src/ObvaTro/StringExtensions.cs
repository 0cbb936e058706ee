/*
 * Joins strings with a delimiter and extracts a file name from a URL.
 */
using System;
using UnityEngine;

namespace ObvaTro
{
    public static class StringExtensions
    {
        public static string Attach(this string source, string add, string delimeter)
        {
            // The delimiter is added only when both parts are non-empty; if source is empty, add
            // is returned as it is.
            if (string.IsNullOrEmpty(source))
            {
                return add;
            }
            else if (string.IsNullOrEmpty(add))
            {
                return source;
            }

            return source + delimeter + add;
        }

		public static string GetFileNameFromUrl(this string url)
		{
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri) == false)
			{
				DebugEmpty.LogErrorFormat(
					"StringExtensions.GetFileNameFromUrl({0}) is failed!",
					url
				);

				return string.Empty;
			}

			// LocalPath is unescaped and excludes the query and fragment, so the last path segment
			// is returned.
			return System.IO.Path.GetFileName(uri.LocalPath);
		}
    }
}
