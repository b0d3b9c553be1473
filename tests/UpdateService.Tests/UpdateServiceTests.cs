/*
 * xUnit tests for the Release.xml document and the update flow; parallel runs are turned off
 * because every test wipes and recreates the same configured folders. xUnit builds a new class
 * instance for each test, so ClientTestBase's constructor clears the parent of ClientPath each
 * time, and every case starts without Release.xml. UpdateFlowTests lay out a deploy server folder
 * holding DeployServer.dll, an Index.xml and zip packages, then drive UpdateService and check the
 * extracted files and recorded versions.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RALTAVIO.Deployment.UpdateService.Tests
{
    /// <summary>
    /// 每个测试从空的客户端目录开始,路径来自App.config
    /// </summary>
    public abstract class ClientTestBase
    {
        protected static readonly string ReleaseFile = Path.Combine(EnvironmentData.ClientSettings.ClientPath, "Release.xml");

        protected ClientTestBase()
        {
            // The parent of ClientPath is deleted, so everything else under it goes too. For a
            // root ClientPath, GetDirectoryName gives null and Directory.Exists(null) is false, so
            // nothing is deleted.
            string root = Path.GetDirectoryName(EnvironmentData.ClientSettings.ClientPath);
            if (Directory.Exists(root)) Directory.Delete(root, true);
            Directory.CreateDirectory(EnvironmentData.ClientSettings.ClientPath);
        }

        protected static XmlDocument Load()
        {
            XmlDocument document = new XmlDocument();
            document.Load(ReleaseFile);
            return document;
        }

        protected static string Read(string xpath)
        {
            XmlNode node = Load().SelectSingleNode(xpath);
            return node == null ? null : node.Value;
        }
    }

    public class IndexDocumentTests : ClientTestBase
    {
        [Fact]
        public void CreatesEmptyReleaseDocumentWhereThereIsNone()
        {
            // The constructor alone is expected to write Release.xml with an empty General version
            // and an empty BranchList.
            new IndexDocument();

            XmlDocument document = Load();
            Assert.Equal("", document.SelectSingleNode("Release/CurrentVersion/General/@version").Value);
            Assert.False(document.SelectSingleNode("Release/CurrentVersion/BranchList").HasChildNodes);
        }

        [Theory]
        [InlineData("<Release><CurrentVersion><BranchList><Branch id='01' version='1' hash='h'/></BranchList></CurrentVersion></Release>")]
        [InlineData("<Release><CurrentVersion><General version='1' hash='h'/></CurrentVersion></Release>")]
        public void CheckDocumentRebuildsDocumentMissingGeneralOrBranchList(string xml)
        {
            // Each input lacks either BranchList or General; CheckDocument is expected to rebuild
            // the empty layout, losing the branch 01 or general version 1 that was there.
            File.WriteAllText(ReleaseFile, xml);

            new IndexDocument().CheckDocument();

            Assert.Equal("", Read("Release/CurrentVersion/General/@version"));
            Assert.Null(Read("Release/CurrentVersion/BranchList/Branch/@id"));
        }

        [Fact]
        public void VersionsAreSavedAndABranchIsAddedOnceThenUpdated()
        {
            IndexDocument first = new IndexDocument();
            first.SetGeneralVersion("2.0", "g2");
            first.SetBranchVersion("01", "1.0", "b1");
            first.SaveDocument();
            // A fresh instance reads the saved file: general 2.0/g2 must survive, branch 01 must
            // change in place to 1.1/b2, and no Branch[2] may exist.
            IndexDocument second = new IndexDocument();
            second.SetBranchVersion("01", "1.1", "b2");
            second.SaveDocument();

            Assert.Equal("2.0", Read("Release/CurrentVersion/General/@version"));
            Assert.Equal("g2", Read("Release/CurrentVersion/General/@hash"));
            Assert.Equal("1.1", Read("Release/CurrentVersion/BranchList/Branch[@id='01']/@version"));
            Assert.Equal("b2", Read("Release/CurrentVersion/BranchList/Branch[@id='01']/@hash"));
            Assert.Null(Read("Release/CurrentVersion/BranchList/Branch[2]/@id"));
        }
    }

    /// <summary>
    /// 更新流程: 插件由Factory从部署服务器目录加载(stubs/DeployServer)
    /// </summary>
    public class UpdateFlowTests : ClientTestBase
    {
        const string General = "<Package name='GE.Client' version='2.0' versionHash='g2' file='GE.zip' downloader='FileDownloader' processor='ZipProcessor'/>";
        const string Packages = General +
            "<Package name='BR.01.Client' version='1.1' versionHash='b1' file='BR01.zip' downloader='FileDownloader' processor='ZipProcessor'/>";

        static readonly string DeployServer = EnvironmentData.ServerSettings.DeployServer;

        static void LayOutDeployServer(string packages)
        {
            Directory.CreateDirectory(DeployServer);
            // File.Copy does not overwrite, so the dll must not already be in the deploy server
            // folder.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeployServer.dll"), Path.Combine(DeployServer, "DeployServer.dll"));
            File.WriteAllText(Path.Combine(DeployServer, "Index.xml"), "<PackageList>" + packages + "</PackageList>");
        }

        /// <summary>
        /// Disposing the writer before the archive flushes the entry text before the archive's
        /// directory is written.
        /// </summary>
        static void Zip(string file, string entry, string content)
        {
            using (ZipArchive zip = ZipFile.Open(Path.Combine(DeployServer, file), ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entry).Open()))
            {
                writer.Write(content);
            }
        }

        [Fact]
        public void CheckUpdateNeedsUpdateOnlyWhenIndexVersionsDiffer()
        {
            LayOutDeployServer(Packages);
            UpdateService service = new UpdateService();
            XmlDocument local = new XmlDocument();
            // General 1.0 differs from index 2.0 while branch 01 matches 1.1, so NeedUpdate is
            // expected to be true; once general is also 2.0, both match and NeedUpdate must be
            // false.
            local.LoadXml("<Release><CurrentVersion><General version='1.0'/><BranchList><Branch id='01' version='1.1'/></BranchList></CurrentVersion></Release>");

            Assert.True(service.CheckUpdate(local));
            Assert.True(service.NeedUpdate);

            local.SelectSingleNode("Release/CurrentVersion/General/@version").Value = "2.0";
            Assert.True(service.CheckUpdate(local));
            Assert.False(service.NeedUpdate);
        }

        [Fact]
        public void AutoUpdateDownloadsActivatesAndRecordsVersions()
        {
            LayOutDeployServer(Packages);
            Zip("GE.zip", "app/main.txt", "general");
            Zip("BR01.zip", "branch.txt", "branch");
            UpdateService service = new UpdateService();

            // An empty local document holds no versions, so both packages are expected to be
            // applied; LastError becomes the assertion's failure message.
            Assert.True(service.AutoUpdate(new XmlDocument()), service.LastError);

            Assert.Equal("general", File.ReadAllText(Path.Combine(EnvironmentData.ClientSettings.ReleasePath, "app/main.txt")));
            Assert.Equal("branch", File.ReadAllText(Path.Combine(EnvironmentData.ClientSettings.ReleasePath, "branch.txt")));
            Assert.Equal("2.0", Read("Release/CurrentVersion/General/@version"));
            Assert.Equal("1.1", Read("Release/CurrentVersion/BranchList/Branch[@id='01']/@version"));
        }

        [Fact]
        public void DownloadUpdateFailsForDownloaderWithoutConfigSection()
        {
            // Only the downloader name changes, so the failure is expected at DownloadUpdate, with
            // exactly the message asserted below.
            LayOutDeployServer(Packages.Replace("'FileDownloader'", "'NoSuchDownloader'"));
            UpdateService service = new UpdateService();
            service.CheckUpdate(new XmlDocument());

            Assert.False(service.DownloadUpdate());
            Assert.Equal("加载名称为 NoSuchDownloader 的IDownloader对象失败!", service.LastError);
        }

        [Fact]
        public void ActivateUpdateFailsWithProcessorErrorOnBrokenPackage()
        {
            LayOutDeployServer(General);
            // Text that is not a valid zip still copies, so the download succeeds and the error
            // surfaces only at activation.
            File.WriteAllText(Path.Combine(DeployServer, "GE.zip"), "not a zip");
            UpdateService service = new UpdateService();
            service.CheckUpdate(new XmlDocument());
            Assert.True(service.DownloadUpdate());

            Assert.False(service.ActivateUpdate());
            Assert.NotEmpty(service.LastError);
            // LastError must be the processor's own message rather than a generic 应用更新失败 text, and
            // Release.xml must not be written.
            Assert.DoesNotContain("应用更新失败", service.LastError);
            Assert.False(File.Exists(ReleaseFile));
        }
    }
}
