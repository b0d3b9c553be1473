// Stand-in for the deploy server's IActivationProcessor plug-in: the deploy server can't be had here.
// 把下载的zip补丁包解压到ClientSettings.ReleasePath,覆盖已有文件。
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;
using RALTAVIO.Deployment.UpdateService;

namespace RALTAVIO.Deployment.DeployServer
{
    public class ZipProcessor : IActivationProcessor
    {
        public string LastError { get; private set; }
        public event ProgressEventHandler Progressing;

        public bool Activate(XmlNode package)
        {
            string file = Path.GetFileName(package.Attributes["file"].Value);
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(EnvironmentData.ClientSettings.PackagePath, file)))
                {
                    for (int i = 0; i < zip.Entries.Count; i++)
                    {
                        ZipArchiveEntry entry = zip.Entries[i];
                        string target = Path.Combine(EnvironmentData.ClientSettings.ReleasePath, entry.FullName);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        if (entry.Name.Length > 0)
                        {
                            entry.ExtractToFile(target, true);
                        }
                        if (Progressing != null)
                        {
                            Progressing(this, new ProgressEventArgs(package, zip.Entries.Count, i + 1,
                                string.Format("正在应用 {0}", entry.FullName)));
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
