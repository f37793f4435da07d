using System;

namespace AutoMate.Utilities.v11
{
    /// <summary>
    /// Tells where the running program and the utilities bundled with it live.
    /// </summary>
    public static class InfoManager
    {
        /// <summary>
        /// The folder of the running program, where its bundled utilities such as ImportUtil.exe
        /// stand.
        /// </summary>
        public static string GetExePath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
