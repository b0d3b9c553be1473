using System.IO;
using System.Linq;
using System.Xml;
using System;
using System.Xml.Xsl;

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

        void CreateEmptyDocument()
        {
            document = new XmlDocument();
            XmlDeclaration xd = document.CreateXmlDeclaration("1.0", "utf-8", "yes");
            document.AppendChild(xd);
            System.Xml.XmlNode xmlRelease = document.CreateNode(System.Xml.XmlNodeType.Element, "Release", "");
            document.AppendChild(xmlRelease);
            System.Xml.XmlNode xmlCurrentVersion = document.CreateNode(System.Xml.XmlNodeType.Element, "CurrentVersion", "");
            xmlRelease.AppendChild(xmlCurrentVersion);
            System.Xml.XmlNode xmlGeneral = document.CreateNode(System.Xml.XmlNodeType.Element, "General", "");
            xmlCurrentVersion.AppendChild(xmlGeneral);
            XmlAttribute xaBuild = document.CreateAttribute("version");
            (xaBuild).Value = "";
            xmlGeneral.Attributes.Append(xaBuild);
            XmlAttribute xaHashCode = document.CreateAttribute("hash");
            (xaHashCode).Value = "";
            xmlGeneral.Attributes.Append(xaHashCode);
            System.Xml.XmlNode xmlBranchList = document.CreateNode(System.Xml.XmlNodeType.Element, "BranchList", "");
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
            if (!valid)
            {
                Utilities.WriteUpdateLog("本地Release.xml文档格式非法,重新生成空的格式文档.");
                CreateEmptyDocument();
                SaveDocument();
            }
         }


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

             var xmlSortedBranchNodes = from XmlNode pNode in xmlBranchNodes
                                        where (pNode.Attributes["id"].Value == branchId)
                          select pNode;

             XmlNode xmlBranch = null;
             if (xmlSortedBranchNodes.Count() == 0)
            {
                xmlBranch = document.CreateNode(System.Xml.XmlNodeType.Element, "Branch", "");
                 xmlBranchList.AppendChild(xmlBranch);
                  XmlAttribute xaBranchId = document.CreateAttribute("id");
            xmlBranch.Attributes.Append(xaBranchId);
            (xaBranchId).Value = branchId;
            XmlAttribute xaBuild = document.CreateAttribute("version");
            xmlBranch.Attributes.Append(xaBuild);
            (xaBuild).Value = version;

            XmlAttribute xaHashCode = document.CreateAttribute("hash");
            xmlBranch.Attributes.Append(xaHashCode);
            (xaHashCode).Value = hash;
            }
            else
             {
                 xmlBranch = xmlSortedBranchNodes.First();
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
