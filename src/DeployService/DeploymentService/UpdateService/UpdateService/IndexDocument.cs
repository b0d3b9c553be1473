/*
 * Keeps a local Release.xml in the client folder that records the installed general version and
 * per-branch versions, each with a hash. The constructor loads the file or writes a fresh
 * skeleton, and CheckDocument replaces a file that lacks the expected nodes. The Set methods
 * change only the in-memory XmlDocument, so SaveDocument must follow for their changes to reach
 * disk.
 */
using System.IO;
using System.Linq;
using System.Xml;
using System;

namespace RALTAVIO.Deployment.UpdateService
{
    /// <summary>
    /// 文件索引文档
    /// </summary>
    public class IndexDocument
    {
        string file ;
        XmlDocument document;

        public IndexDocument()
        {
              file = Path.Combine(EnvironmentData.ClientSettings.ClientPath, "Release.xml");
             // A malformed existing file makes Load throw instead of falling back to the skeleton;
             // only missing nodes are repaired, and that happens in CheckDocument.
             if(!File.Exists(file))
             {
                 CreateEmptyDocument();
                 SaveDocument();
             }
             else
             {
                 document = new XmlDocument();
                 document.Load(file);
             }
        }

        /// <summary>
        /// Produces Release/CurrentVersion containing a General element with empty version and hash
        /// attributes, plus an empty BranchList. The other methods navigate this layout by fixed
        /// paths.
        /// </summary>
        void CreateEmptyDocument()
        {
            document = new XmlDocument();
            XmlDeclaration xd = document.CreateXmlDeclaration("1.0", "utf-8", "yes");
            document.AppendChild(xd);
            XmlNode xmlRelease = document.CreateNode(XmlNodeType.Element, "Release", "");
            document.AppendChild(xmlRelease);
            XmlNode xmlCurrentVersion = document.CreateNode(XmlNodeType.Element, "CurrentVersion", "");
            xmlRelease.AppendChild(xmlCurrentVersion);
            XmlNode xmlGeneral = document.CreateNode(XmlNodeType.Element, "General", "");
            xmlCurrentVersion.AppendChild(xmlGeneral);
            XmlAttribute xaVersion = document.CreateAttribute("version");
            xaVersion.Value = "";
            xmlGeneral.Attributes.Append(xaVersion);
            XmlAttribute xaHashCode = document.CreateAttribute("hash");
            xaHashCode.Value = "";
            xmlGeneral.Attributes.Append(xaHashCode);
            XmlNode xmlBranchList = document.CreateNode(XmlNodeType.Element, "BranchList", "");
            xmlCurrentVersion.AppendChild(xmlBranchList);

        }
        public void CheckDocument()
        {
            bool valid = true;
            if (document.SelectSingleNode("Release/CurrentVersion/General") == null)
            {
                valid = false;
            }
            if (document.SelectSingleNode("Release/CurrentVersion/BranchList") == null)
            {
                valid = false;
            }
            // Regeneration discards the whole existing file, including any recorded branches, and
            // saves at once.
            if (!valid)
            {
                Utilities.WriteUpdateLog("本地Release.xml文档格式非法,重新生成空的格式文档.");
                CreateEmptyDocument();
                SaveDocument();
            }
         }


        /// <summary>
        /// Expects General to carry version and hash attributes, as the skeleton does; a document
        /// loaded from a file without them throws here.
        /// </summary>
        public void SetGeneralVersion(string version,string hash)
        {
            var generalNode = document.SelectSingleNode("Release/CurrentVersion/General");
            generalNode.Attributes["version"].Value = version;
            generalNode.Attributes["hash"].Value = hash;
        }

        public void SetBranchVersion(string branchId, string version, string hash)
        {

            var xmlBranchList = document.SelectSingleNode("Release/CurrentVersion/BranchList");

             var xmlBranchNodes = xmlBranchList.SelectNodes("Branch");

             // Matching is an exact, case-sensitive comparison on the id attribute, and each
             // existing Branch must carry an id or the lookup throws.
             var xmlMatchedBranchNodes = from XmlNode pNode in xmlBranchNodes
                                        where (pNode.Attributes["id"].Value == branchId)
                          select pNode;

             XmlNode xmlBranch = null;
             // A new branch gets id, version and hash attributes. If several branches share an id,
             // only the first is updated.
             if (xmlMatchedBranchNodes.Count() == 0)
            {
                xmlBranch = document.CreateNode(XmlNodeType.Element, "Branch", "");
                 xmlBranchList.AppendChild(xmlBranch);
                  XmlAttribute xaBranchId = document.CreateAttribute("id");
            xmlBranch.Attributes.Append(xaBranchId);
            xaBranchId.Value = branchId;
            XmlAttribute xaVersion = document.CreateAttribute("version");
            xmlBranch.Attributes.Append(xaVersion);
            xaVersion.Value = version;

            XmlAttribute xaHashCode = document.CreateAttribute("hash");
            xmlBranch.Attributes.Append(xaHashCode);
            xaHashCode.Value = hash;
            }
            else
             {
                 xmlBranch = xmlMatchedBranchNodes.First();
                 xmlBranch.Attributes["version"].Value = version;
                 xmlBranch.Attributes["hash"].Value = hash;
             }
            
            
        }
        public void SaveDocument()
        {
              document.Save(file);
        }
    }
}
