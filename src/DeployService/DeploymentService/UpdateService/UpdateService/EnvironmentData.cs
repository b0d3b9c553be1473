/*
 * Each property re-reads its key through GetSetting on every access, and nothing is kept in
 * fields. ServerSettings gives the deploy server location; ClientSettings gives the client,
 * release and package paths and a speed limit.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;

namespace RALTAVIO.Deployment.UpdateService
{
    /// <summary>
    /// 环境数据,读取宿主程序配置文件的UpdateServiceGroup/ServerSettings与UpdateServiceGroup/ClientSettings节
    /// </summary>
    public static class EnvironmentData
    {
        public static class ServerSettings
        {
            /// <summary>
            /// 部署服务器
            /// </summary>
            public static string DeployServer { get { return GetSetting("ServerSettings", "DeployServer"); } }
        }

        /// <summary>
        /// A missing MaxDownloadSpeed key or section gives 0, because Convert.ToInt32 maps a null
        /// string to 0; non-numeric text throws FormatException.
        /// </summary>
        public static class ClientSettings
        {
            public static string ClientPath { get { return GetSetting("ClientSettings", "ClientPath"); } }
            public static string ReleasePath { get { return GetSetting("ClientSettings", "ReleasePath"); } }
            public static string PackagePath { get { return GetSetting("ClientSettings", "PackagePath"); } }
            /// <summary>
            /// 最大下载速度(KB/s),0为不限制
            /// </summary>
            public static int MaxDownloadSpeed { get { return Convert.ToInt32(GetSetting("ClientSettings", "MaxDownloadSpeed")); } }
        }

        /// <summary>
        /// Returns null when the section is absent or is not a NameValueCollection, and also null
        /// for a missing key.
        /// </summary>
        private static string GetSetting(string sectionName, string key)
        {
            NameValueCollection section = ConfigurationManager.GetSection("UpdateServiceGroup/" + sectionName) as NameValueCollection;
            return section == null ? null : section[key];
        }
    }
}
