// Stand-in for the deploy server's IDownloader plug-in: the deploy server can't be had here.
// 把补丁包文件从部署服务器目录分块复制到ClientSettings.PackagePath,按MaxSpeed(KB/s)限速。
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;
using RALTAVIO.Deployment.UpdateService;

namespace RALTAVIO.Deployment.DeployServer
{
    public class Downloader : IDownloader
    {
        public int MaxSpeed { get; set; }
        public string LastError { get; private set; }
        public event ProgressEventHandler Progressing;

        public bool Download(XmlNode package)
        {
            string name = package.Attributes["name"].Value;
            string file = package.Attributes["file"].Value;
            try
            {
                using (FileStream source = File.OpenRead(Path.Combine(EnvironmentData.ServerSettings.DeployServer, file)))
                using (FileStream target = File.Create(Path.Combine(EnvironmentData.ClientSettings.PackagePath, Path.GetFileName(file))))
                {
                    byte[] buffer = new byte[8192];
                    long copied = 0;
                    int read;
                    Stopwatch watch = Stopwatch.StartNew();
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        target.Write(buffer, 0, read);
                        copied += read;
                        if (MaxSpeed > 0)
                        {
                            long wait = copied * 1000 / (MaxSpeed * 1024L) - watch.ElapsedMilliseconds;
                            if (wait > 0) Thread.Sleep((int)wait);
                        }
                        if (Progressing != null)
                        {
                            Progressing(this, new ProgressEventArgs(package, 100, (int)(copied * 100 / source.Length),
                                string.Format("正在下载 {0}...", name)));
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
        }
    }
}
