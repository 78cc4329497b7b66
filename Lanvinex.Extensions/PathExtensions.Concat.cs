/*
 * Joins path segments with exactly one directory separator at each seam, skipping null or empty
 * segments and keeping the first non-empty segment as given.
 */
using System;

namespace Lanvinex.Extensions {
    public static partial class PathExtensions {
        public static string Concat(params string[] parts) {
            string path = string.Empty;

            foreach (string p in parts) {
                if (!string.IsNullOrEmpty(p)) {
                    if (string.IsNullOrEmpty(path)) {
                        path = p;

                    } else {
                        // When both sides carry a separator, only one leading character is
                        // removed. With '\' as the separator, 'a\' plus '\b' gives 'a\b', and 'a'
                        // plus 'b' also gives 'a\b'.
                        if (path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) {
                            path += p.StartsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? p.Substring(1) : p;

                        } else {
                            path += p.StartsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? p : System.IO.Path.DirectorySeparatorChar + p;
                        }
                    }
                }
            }

            return path;
        }
    }
}
