/*
 * Converts a file by running ImportUtil.exe from the application's exe directory and maps its exit
 * code to AML3ConversionResult. If the utility reports BadPassword, a PasswordDialog is shown on
 * the UI thread through Dispatcher.Invoke, and the utility is re-run once with the entered
 * password. Cancelling the dialog yields Canceled. Both overloads block the calling thread until
 * the utility exits. The two-argument overload also shows a wait cursor for the whole run and
 * records the accepted password in LastPasswordUsed. The one-argument overload converts in place
 * and leaves the cursor as the caller set it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using AutoMate.Importing.Dialogs;
using AutoMate.Utilities.v11;

namespace AutoMate.Importing
{
    public static class TaskImporter
    {
        /// <summary>
        /// Only the two-argument overload writes this. It holds the password whenever the user
        /// accepted the dialog, even if the retry then failed.
        /// </summary>
        public static string LastPasswordUsed {get; private set;}

        public static AML3ConversionResult UpgradeAmlFormat(string incomingFilePath, string outputFilePath)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                Mouse.OverrideCursor = Cursors.Wait;
            }));

            // Cleared first so a password from an earlier call is not reported for this one.
            LastPasswordUsed = string.Empty;

            var startInformation = new ProcessStartInfo();
            startInformation.FileName = Path.Combine(InfoManager.GetExePath(), @"ImportUtil.exe");
            // A null output path converts in place: ("a.aml", null) gives "a.aml" /o "a.aml" /d.
            // The paths are only wrapped in quotes, while the password is escaped through
            // QuoteArgument.
            startInformation.Arguments = "\"" + incomingFilePath + "\" /o \"" + (outputFilePath ?? incomingFilePath) + "\" /d";
            // CreateNoWindow only takes effect when UseShellExecute is false.
            startInformation.UseShellExecute = false;
            startInformation.CreateNoWindow = true;

            var import = new Process { StartInfo = startInformation };
            import.Start();
            import.WaitForExit();
            // Exit codes with no matching name are kept as unnamed enum values and are not checked
            // here.
            var result = (AML3ConversionResult)import.ExitCode;

            if (result == AML3ConversionResult.BadPassword)
            {
                // These are written inside the lambda and read after it. Dispatcher.Invoke is
                // synchronous, so they are set by the time it returns.
                bool? dialogResult = null;
                string password = string.Empty;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // The pointer is normal while the dialog is open; the wait cursor is restored
                    // for the retry.
                    Mouse.OverrideCursor = null;
                    var dlg = new PasswordDialog();
                    dialogResult = dlg.ShowDialog();
                    password = dlg.Password;
                    Mouse.OverrideCursor = Cursors.Wait;
                }));

                // Only OK gives true. Cancel or closing the window gives false, which becomes
                // Canceled without re-running the utility.
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    LastPasswordUsed = password;
                    // There is a single retry, so a second BadPassword is returned to the caller
                    // as is.
                    startInformation.Arguments = "\"" + incomingFilePath + "\" /o \"" + (outputFilePath ?? incomingFilePath) + "\" /p "
                        + QuoteArgument(password) + " /d";
                    import.StartInfo = startInformation;
                    import.Start();
                    import.WaitForExit();
                    result = (AML3ConversionResult)import.ExitCode;
                }
                else
                {
                    result = AML3ConversionResult.Canceled;
                }
            }
            import.Dispose();

            // Clears the wait cursor on every return path of this method, including Canceled.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                Mouse.OverrideCursor = null;
            }));

            return result;
        }

        /// <summary>
        /// In-place variant: the output path equals the input, and LastPasswordUsed is never
        /// touched.
        /// </summary>
        public static AML3ConversionResult UpgradeAmlFormat(string incomingFilePath)
        {
            var startInformation = new ProcessStartInfo();
            startInformation.FileName = Path.Combine(InfoManager.GetExePath(), @"ImportUtil.exe");
            startInformation.Arguments = "\"" + incomingFilePath + "\" /o \"" + incomingFilePath + "\" /d";
            startInformation.UseShellExecute = false;
            startInformation.CreateNoWindow = true;

            var import = new Process {StartInfo = startInformation};
            import.Start();
            import.WaitForExit();
            var result = (AML3ConversionResult)import.ExitCode;

            if (result == AML3ConversionResult.BadPassword)
            {
                bool? dialogResult = null;
                string password = string.Empty;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // The dialog changes the cursor as it opens and closes, so the caller's own is
                    // put back afterwards.
                    var cursor = Mouse.OverrideCursor;
                    var dlg = new PasswordDialog();
                    dialogResult = dlg.ShowDialog();
                    password = dlg.Password;
                    Mouse.OverrideCursor = cursor;
                }));

                if (dialogResult.HasValue && dialogResult.Value)
                {
                    startInformation.Arguments = "\"" + incomingFilePath + "\" /o \"" + incomingFilePath + "\" /p "  
                        + QuoteArgument(password) + " /d";
                    import.StartInfo = startInformation;
                    import.Start();
                    import.WaitForExit();
                    result = (AML3ConversionResult)import.ExitCode;
                }
                else
                {
                    result = AML3ConversionResult.Canceled;
                }
            }
            import.Dispose();

            return result;
        }

        /// <summary>
        /// Wraps a value in double quotes using the Windows command-line escaping rules.
        /// Backslashes stay literal unless they precede a quote. A run of n backslashes before a
        /// quote becomes 2n+1 followed by the quote, and trailing backslashes are doubled. For
        /// example, a\"b becomes "a\\\"b", x\ becomes "x\\", and a\b stays "a\b".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var builder = new StringBuilder("\"");
            int backslashes = 0;
            // A null value is treated as empty and yields "", an empty quoted argument.
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    // Backslashes are held back until the next character shows whether they must
                    // be doubled.
                    continue;
                }
                if (c == '"')
                    builder.Append('\\', backslashes * 2 + 1);
                else
                    builder.Append('\\', backslashes);
                backslashes = 0;
                builder.Append(c);
            }
            // Trailing backslashes are doubled so that the closing quote is not read as escaped.
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }
    }
}
