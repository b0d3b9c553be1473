/*
 * Drives the client update in three steps: a check with a configured updater, a download of each
 * package in the returned task document, and an activation of each package that records its
 * version in Release.xml. AutoUpdate ties these together and, when an update is needed, hands the
 * download and activation to the progress dialog, which calls them on a worker thread. CheckUpdate
 * must run first because it stores the task document the later two steps read. Progress from
 * downloaders and processors is re-raised through Progressing, and failures are reported through
 * LastError and the update log.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
namespace RALTAVIO.Deployment.UpdateService
{
    /// <summary>
    /// 更新服务逻辑类
    /// </summary>
    public class UpdateService:IUpdateService
    {
   
        XmlDocument localVersionDocument;
        XmlDocument taskDocument;

        /// <summary>
        /// Holds the message of the most recent failure; successful calls do not clear it.
        /// </summary>
        private string lastError = string.Empty;
        public UpdateService()
        {
            PrepareClientPath();
        }
        public string LastError
        {
            get
            {
                return lastError;
            }
        }

        public event ProgressEventHandler Progressing;
        /// <summary>
        /// 需要更新
        /// </summary>
        public bool NeedUpdate { get; private set; }

       /// <summary>
       /// 执行更新
       /// </summary>
       /// <param name="localVersionDocument">当前文档</param>
       /// <returns></returns>
        public bool AutoUpdate(XmlDocument localVersionDocument)
        {

            try
            {

                // Constructing IndexDocument creates Release.xml if it is absent, and
                // CheckDocument rebuilds it if nodes are missing, so ActivateUpdate can rely on
                // its General and BranchList nodes. Any I/O or XML error here ends the update with
                // LastError set.
                IndexDocument id = new IndexDocument();
                id.CheckDocument();

            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                return false;
            }


            this.localVersionDocument = localVersionDocument;
            if (!CheckUpdate(this.localVersionDocument))

            {
                return false;
            }

            // A successful check with nothing to update counts as success without showing the
            // dialog.
            if (!NeedUpdate)
            {
                return true;
            }
          using(var monitor = new FrmProgressMonitor(this))
          {
              // The dialog closes with OK only when both download and activation succeed, so any
              // other result makes AutoUpdate return false.
              return monitor.ShowDialog() == DialogResult.OK;
          }
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        /// <param name="localVersionDocument">当前文档</param>
        /// <returns>检查是否成功</returns>
        public bool CheckUpdate(XmlDocument localVersionDocument)
        {
            this.localVersionDocument = localVersionDocument;
            try
            {
                var updater =Factory.GetUpdater();
                if (updater == null)
                {
                    lastError = "根据配置文件加载IUpdater失败!";
                    Utilities.WriteUpdateLog("根据配置文件加载IUpdater失败");

                    return false;
                }

                // TaskDocument is read for logging even when the check fails. NeedUpdate and the
                // task document are stored whatever the result.
                var result = updater.CheckUpdates(this.localVersionDocument);
                Utilities.WriteUpdateLog("任务文档内容如下:\r\n" + updater.TaskDocument.OuterXml);
                if (!result)
                {
                    lastError = updater.LastError;
                }
                NeedUpdate = updater.NeedUpdate;
                this.taskDocument = updater.TaskDocument;
                Utilities.WriteUpdateLog("检查更新结果:" + result);
                return result;
            }
            catch (Exception ex)
            {
                Utilities.WriteUpdateLog("检查更新异常:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 下载更新
        /// </summary>
        /// <returns>是否成功</returns>
        public bool DownloadUpdate()
        {
            try
            {
                //顺序下载
                var nodes = taskDocument.SelectNodes("UpdateResponse/TaskList/Package");
                foreach (XmlNode node in nodes)
                {
                    // The package's downloader attribute names the configuration section that
                    // Factory loads, so different packages can use different downloaders.
                    var downloader = Factory.GetDownloader(node.Attributes["downloader"].Value);
                    if (downloader == null)
                    {
                        lastError = string.Format("加载名称为 {0} 的IDownloader对象失败!",node.Attributes["downloader"].Value );
                        Utilities.WriteUpdateLog(lastError);
                        return false;
                    }

                    downloader.MaxSpeed = EnvironmentData.ClientSettings.MaxDownloadSpeed;
                    // Each package gets a new downloader, and each one is subscribed, so progress
                    // from every package flows to the same Progressing event.
                    downloader.Progressing += downloader_Progressing;

                    if (!downloader.Download(node))
                    {
                        lastError = downloader.LastError;
                        Utilities.WriteUpdateLog("下载更新失败:" + downloader.LastError);
                        return false;
                    }
                    Utilities.WriteUpdateLog("下载更新成功");
                }
                return true;
            }
            catch (Exception ex)
            {
                Utilities.WriteUpdateLog("下载更新异常:" + ex.Message);
                return false;
            }
        }

        void downloader_Progressing(object sender, ProgressEventArgs e)
        {
            OnProgressing(sender, e);
        }

        /// <summary>
        /// 更新激活
        /// </summary>
        /// <returns>是否成功</returns>
        public bool ActivateUpdate()
        {
            Utilities.WriteUpdateLog("开始应用更新");
            try
            {
                var nodes = taskDocument.SelectNodes("UpdateResponse/TaskList/Package");
                foreach (XmlNode node in nodes)
                {
                     // Reports a starting message for the package before its processor is loaded.
                     OnProgressing(this, new ProgressEventArgs(node, 100, 0, "初始化补丁应用组件..."));
                    var processor = Factory.GetIActivationProcessor(node.Attributes["processor"].Value);
                    if (processor == null)
                    {
                        lastError = string.Format("加载名称为 {0} 的IActivationProcessor对象失败!", node.Attributes["processor"].Value);
                        Utilities.WriteUpdateLog(lastError);
                        return false;
                    }

                    processor.Progressing += processor_Progressing;

                    if (!processor.Activate(node))
                    {
                        lastError = processor.LastError;
                        Utilities.LogException("FrmProgressMonitor", new Exception(lastError));
                        


                        return false;
                    }
                     // The index is reopened and saved after each successful activation, so if a
                     // later package fails, the earlier packages stay recorded.
                     var indexDoc = new IndexDocument();
                     var name =node.Attributes["name"].Value;
                     // The name is searched case-insensitively, anywhere in the string, for "GE."
                     // first and then "BR."; a name with neither still saves the index unchanged.
                     if (name.IndexOf("GE.", StringComparison.OrdinalIgnoreCase) >= 0)
                     {
                         indexDoc.SetGeneralVersion(node.Attributes["version"].Value, node.Attributes["versionHash"].Value);
                     }
                     else if (name.IndexOf("BR.", StringComparison.OrdinalIgnoreCase) >= 0)
                     {
                       // The branch id defaults to the two characters after the first three, e.g.
                       // "BR.07abc" gives "07"; an id attribute on the package overrides it.
                       var branchId= name.Substring(3,2);
                       if (null != node.Attributes["id"])
                       {
                           branchId = node.Attributes["id"].Value;
                       }
                         indexDoc.SetBranchVersion(branchId, node.Attributes["version"].Value, node.Attributes["versionHash"].Value);
                     }

                     indexDoc.SaveDocument();
                }
                Utilities.WriteUpdateLog("应用更新成功");
                return true;
            }
            catch (Exception ex)
            {
                Utilities.WriteUpdateLog(string.Format("应用更新失败:{0}", ex.Message));
                lastError = string.Format("应用更新失败:{0}", ex.Message);
                return false;
            }
        }

        void processor_Progressing(object sender, ProgressEventArgs e)
        {
            OnProgressing(sender, e);
        }


        protected void OnProgressing(object sender, ProgressEventArgs e)
        {
            // With no subscribers the event is not raised; handlers run on the thread that raised
            // it.
            if (Progressing != null)
            {
                Progressing(sender, e);
            }
        }

        private void PrepareClientPath()
        {
            try{
            if (!Directory.Exists(EnvironmentData.ClientSettings.ClientPath))
            {
                Directory.CreateDirectory(EnvironmentData.ClientSettings.ClientPath);
                // The access rule is applied only to directories created here, not to ones that
                // already existed.
                Utilities.SetDirAccessRule(EnvironmentData.ClientSettings.ClientPath);
            }
            if (!Directory.Exists(EnvironmentData.ClientSettings.ReleasePath))
            {
                Directory.CreateDirectory(EnvironmentData.ClientSettings.ReleasePath);
                Utilities.SetDirAccessRule(EnvironmentData.ClientSettings.ReleasePath);
            }
            if (!Directory.Exists(EnvironmentData.ClientSettings.PackagePath))
            {
                Directory.CreateDirectory(EnvironmentData.ClientSettings.PackagePath);
                 Utilities.SetDirAccessRule(EnvironmentData.ClientSettings.PackagePath);
            }
            }
            catch(Exception ex)
            {
                Utilities.WriteUpdateLog( string.Format("创建客户端路径出现异常:{0}",ex.Message));
                // The exception is logged and rethrown, so the constructor fails when any client
                // directory cannot be created.
                throw ex;
            }
        }
    }
}
