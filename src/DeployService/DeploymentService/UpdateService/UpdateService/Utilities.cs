/*
 * Shared helpers: a timestamped line log appended to UpdateService.log in the application base
 * directory, an exception logger built on it, and a call that grants the current Windows user
 * inherited full control of a directory.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace RALTAVIO.Deployment.UpdateService
{
    /// <summary>
    /// 工具类
    /// </summary>
    public static class Utilities
    {
        private static readonly object logLock = new object();

        /// <summary>
        /// 写更新日志
        /// </summary>
        public static void WriteUpdateLog(string message)
        {
            // Serialises appends from threads of this process so that lines don't interleave;
            // writes from other processes are not covered.
            lock (logLock)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateService.log"),
                    string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, message, Environment.NewLine));
            }
        }

        /// <summary>
        /// 记录异常
        /// </summary>
        public static void LogException(string source, Exception ex)
        {
            // The exception is formatted through its ToString, so its type, message and stack
            // trace all land in one entry.
            WriteUpdateLog(string.Format("{0} 异常:{1}", source, ex));
        }

        /// <summary>
        /// 设置目录访问权限: 当前用户完全控制,子目录及文件继承
        /// </summary>
        public static void SetDirAccessRule(string path)
        {
            try
            {
                DirectoryInfo directory = new DirectoryInfo(path);
                DirectorySecurity security = directory.GetAccessControl();
                // Adds to the existing rules rather than replacing them; the inherit flags carry
                // full control to subfolders and files as well as the directory itself.
                security.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User,
                    FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None, AccessControlType.Allow));
                directory.SetAccessControl(security);
            }
            catch (PlatformNotSupportedException ex)
            {
                WriteUpdateLog(string.Format("设置目录 {0} 访问权限失败:{1}", path, ex.Message));
            }
        }
    }
}
