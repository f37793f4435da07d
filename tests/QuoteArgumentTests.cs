using System.Reflection;
using AutoMate.Importing;
using Xunit;

namespace AutoMate.Importing.Tests
{
    /// <summary>
    /// The password reaches ImportUtil.exe through TaskImporter's private QuoteArgument, which
    /// must follow the Windows command-line rule so the utility reads back the very password typed.
    /// </summary>
    public class QuoteArgumentTests
    {
        private static string Quote(string value)
        {
            var method = typeof(TaskImporter).GetMethod("QuoteArgument", BindingFlags.NonPublic | BindingFlags.Static);
            return (string)method.Invoke(null, new object[] { value });
        }

        [Fact]
        public void QuotesPasswordByTheWindowsCommandLineRule()
        {
            Assert.Equal(@"""secret""", Quote("secret"));
            Assert.Equal(@"""my secret""", Quote("my secret"));
            Assert.Equal(@"""a\""b""", Quote(@"a""b"));
            Assert.Equal(@"""a\\\""b""", Quote(@"a\""b"));
            Assert.Equal(@"""c:\x\\""", Quote(@"c:\x\"));
            Assert.Equal(@"""x\\\\""", Quote(@"x\\"));
            Assert.Equal(@"""a\\b""", Quote(@"a\\b"));
            Assert.Equal(@"""""", Quote(null));
        }
    }
}
