// Stand-in for the deploy server's IUpdater plug-in: the deploy server can't be had here.
// 读取部署服务器目录中的Index.xml,与本地版本文档比较,版本不同的补丁包进入任务文档。
using System;
using System.IO;
using System.Xml;
using RALTAVIO.Deployment.UpdateService;

namespace RALTAVIO.Deployment.DeployServer
{
    public class Updater : IUpdater
    {
        public XmlDocument TaskDocument { get; private set; }
        public string LastError { get; private set; }
        public bool NeedUpdate { get; private set; }

        public bool CheckUpdates(XmlDocument localVersionDocument)
        {
            TaskDocument = new XmlDocument();
            XmlNode taskList = TaskDocument.AppendChild(TaskDocument.CreateElement("UpdateResponse"))
                .AppendChild(TaskDocument.CreateElement("TaskList"));
            NeedUpdate = false;
            try
            {
                XmlDocument index = new XmlDocument();
                index.Load(Path.Combine(EnvironmentData.ServerSettings.DeployServer, "Index.xml"));
                foreach (XmlElement package in index.SelectNodes("//Package"))
                {
                    if (LocalVersion(localVersionDocument, package) != package.GetAttribute("version"))
                    {
                        taskList.AppendChild(TaskDocument.ImportNode(package, true));
                    }
                }
                NeedUpdate = taskList.HasChildNodes;
                return true;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 本地文档中的版本,分支号的取法与UpdateService.ActivateUpdate相同
        /// </summary>
        private static string LocalVersion(XmlDocument localVersionDocument, XmlElement package)
        {
            string name = package.GetAttribute("name");
            string xpath = null;
            if (name.IndexOf("GE.", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                xpath = "Release/CurrentVersion/General/@version";
            }
            else if (name.IndexOf("BR.", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                string branchId = package.HasAttribute("id") ? package.GetAttribute("id") : name.Substring(3, 2);
                xpath = string.Format("Release/CurrentVersion/BranchList/Branch[@id='{0}']/@version", branchId);
            }
            XmlNode version = xpath == null ? null : localVersionDocument.SelectSingleNode(xpath);
            return version == null ? null : version.Value;
        }
    }
}
