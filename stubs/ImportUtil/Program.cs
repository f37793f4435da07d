// Stand-in for the bundled ImportUtil.exe converter, which is the maker's own and is not rebuilt.
// It takes the command line that TaskImporter builds and answers with the exit codes that
// AML3ConversionResult names, but copies the input as it is instead of upgrading its format.
// Its own plain convention: an input whose first line is "password=<text>" is protected by <text>.
using System;
using System.IO;

namespace ImportUtil
{
    public static class Program
    {
        private const int Success = 0;
        private const int FileDoesNotExist = 2;
        private const int OutputFileError = 3;
        private const int BadPassword = 5;
        private const int InvalidParameter = 6;

        private const string PasswordPrefix = "password=";

        /// <summary>
        /// Expects "&lt;in&gt;" /o "&lt;out&gt;" [/p "&lt;password&gt;"] /d.
        /// </summary>
        public static int Main(string[] args)
        {
            var withPassword = args.Length == 6 && args[3] == "/p";
            if (!(args.Length == 4 || withPassword) || args[1] != "/o" || args[args.Length - 1] != "/d")
            {
                return InvalidParameter;
            }

            var inputPath = args[0];
            var outputPath = args[2];
            if (!File.Exists(inputPath))
            {
                return FileDoesNotExist;
            }

            var content = File.ReadAllBytes(inputPath);
            string firstLine;
            using (var reader = new StreamReader(new MemoryStream(content)))
            {
                firstLine = reader.ReadLine() ?? string.Empty;
            }
            if (firstLine.StartsWith(PasswordPrefix, StringComparison.Ordinal)
                && (!withPassword || args[4] != firstLine.Substring(PasswordPrefix.Length)))
            {
                return BadPassword;
            }

            try
            {
                File.WriteAllBytes(outputPath, content);
            }
            catch (Exception)
            {
                return OutputFileError;
            }
            return Success;
        }
    }
}
