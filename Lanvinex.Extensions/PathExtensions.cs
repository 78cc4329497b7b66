/*
 * Builds file paths under the local application data folder and file names stamped with the
 * current local time.
 */
using System;

namespace Lanvinex.Extensions
{
    public static partial class PathExtensions
    {
        /// <summary>
        /// Returns an empty string when either argument is null or empty. Otherwise it creates the
        /// subfolder if it is missing, as a side effect, but never creates the file itself.
        /// </summary>
        public static string GetLocalAppUserFile(string subFolder, string fileName)
        {
            if (string.IsNullOrEmpty(subFolder) || string.IsNullOrEmpty(fileName))
                return string.Empty;

            // Monta o caminho da pasta
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), subFolder);
            // Monta o nome para o arquivo
            string arquivo = System.IO.Path.Combine(path, fileName);

            if (!System.IO.Directory.Exists(path))
                System.IO.Directory.CreateDirectory(path);

            return arquivo;
        }


        /// <summary>
        /// Retorna o nome de arquivo para a data atual
        /// </summary>
        public static string GetNowFileName()
        {
            // Empty strings make the four-argument overload skip the folder, prefix, suffix and
            // extension.
            return GetNowFileName(string.Empty, string.Empty, string.Empty, string.Empty);
        }


        public static string GetNowFileName(string extension)
        {
            return GetNowFileName(string.Empty, string.Empty, string.Empty, extension);
        }

        /// <summary>
        /// Retorna o nome de arquivo para a data atual
        /// </summary>
        public static string GetNowFileName(string folder, string prefix, string sufix, string extension)
        {
            // Uses local time to the second, so two calls within the same second produce the same
            // name.
            DateTime now = DateTime.Now;

            // Month, day, hour, minute and second are padded to two digits, giving the pattern
            // yyyy_MM_dd_HH_mm_ss.
            string file = now.Year.ToString()
                + '_' + now.Month.ToString().PadLeft(2, '0')
                + '_' + now.Day.ToString().PadLeft(2, '0')
                + '_' + now.Hour.ToString().PadLeft(2, '0')
                + '_' + now.Minute.ToString().PadLeft(2, '0')
                + '_' + now.Second.ToString().PadLeft(2, '0');

            // The prefix is joined with an underscore but the suffix is appended directly, so
            // prefix 'log' and suffix '-a' give 'log_yyyy_MM_dd_HH_mm_ss-a'.
            if (!string.IsNullOrEmpty(prefix))
                file = prefix + '_' + file;


            if (!string.IsNullOrEmpty(sufix))
                file = file + sufix;

            // A missing leading dot is added, so both 'txt' and '.txt' end the name with '.txt'.
            if (!string.IsNullOrEmpty(extension))
                file = file + (extension.StartsWith(".") ? extension : "." + extension);

            // A trailing backslash is added to the folder before combining it with the name.
            if (!string.IsNullOrEmpty(folder))
                file = System.IO.Path.Combine(folder + (folder.EndsWith("\\") ? string.Empty : "\\"), file);

            return file;
        }
    }
}
