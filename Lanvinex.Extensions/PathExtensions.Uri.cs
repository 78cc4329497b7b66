/*
 * Converts between file-system paths and slash-separated URI paths. ToUri turns backslashes into
 * slashes, removes colons and can escape the result, while FromUri reverses this, restoring a
 * drive colon or a leading UNC prefix.
 */
using System;

namespace Lanvinex.Extensions {
    public static partial class PathExtensions {
        public static string ToUri(this string path, bool urlEconding = true) {
            if (!string.IsNullOrEmpty(path)) {
                path = path.Trim().Replace(@"\", "/");
                path = path.Replace(@"//", "/");
                // Dropping the colon turns 'C:\Temp\a.txt' into 'C/Temp/a.txt', and FromUri with
                // oneLetterIsDrive puts the colon back.
                path = path.Replace(":", string.Empty);

                if (path.StartsWith(@"\\")) {
                    path = path.Substring(1);
                }

                if (urlEconding) {
                    path = path.ToUriEscape();
                    // Escaping would also encode the separators, so encoded slashes in either hex
                    // case are turned back into '/'.
                    path = path.Replace(StringExtensions.ToUrlEncoding(@"/").ToUpper(), @"/");
                    path = path.Replace(StringExtensions.ToUrlEncoding(@"/").ToLower(), @"/");
                }
            }

            return path;
        }


        public static string FromUri(this string url, bool oneLetterIsDrive, bool isUnc) {
            if (!string.IsNullOrEmpty(url)) {
                url = url.FromUriEscape().Replace(@"/", @"\");

                if (oneLetterIsDrive) {
                    string[] parts = url.Split(@"\");

                    if (parts != null && parts.Length > 1) {
                        // A single-letter first segment followed by further segments is read as a
                        // drive, and the method returns at once without the UNC step.
                        if (parts[0].Length.Equals(1) && Char.IsLetter(parts[0][0])) {
                            url = parts[0] + ':' + url.Substring(1);
                            return url;
                        }
                    }
                }

                // Prepends backslashes until the text starts with two, so 'server\share' and
                // '\server\share' both become '\\server\share'.
                if (isUnc && !url.StartsWith(@"\\")) {
                    url = (url.StartsWith(@"\") ? @"\" : @"\\") + url;
                }
            }

            return url;
        }
    }
}
