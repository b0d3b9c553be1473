/*
 * Loads Release.xml from the configured client path when it exists, or else passes an empty
 * document. It runs AutoUpdate on that document, prints the result with LastError, and exits 0 on
 * success and 1 on failure.
 */
using System;
using System.IO;
using System.Xml;
using RALTAVIO.Deployment.UpdateService;

/// <summary>
/// 示例宿主程序: 读取本地Release.xml并执行自动更新
/// </summary>
static class Program
{
    [STAThread]
    static int Main()
    {
        XmlDocument localVersionDocument = new XmlDocument();
        string release = Path.Combine(EnvironmentData.ClientSettings.ClientPath, "Release.xml");
        if (File.Exists(release)) localVersionDocument.Load(release);

        UpdateService service = new UpdateService();
        bool result = service.AutoUpdate(localVersionDocument);
        Console.WriteLine("AutoUpdate: {0} {1}", result, service.LastError);
        return result ? 0 : 1;
    }
}
