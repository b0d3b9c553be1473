/*
 * Contract for fetching one package node, with a speed cap, a success flag, a LastError text and a
 * Progressing event.
 */
using System.Xml;

namespace RALTAVIO.Deployment.UpdateService
{
    /// <summary>
    /// 下载器接口
    /// </summary>
    public interface IDownloader
    {
        /// <summary>
        /// 最大下载速度(KB/s),0为不限制
        /// </summary>
        int MaxSpeed { get; set; }
        event ProgressEventHandler Progressing;
        bool Download(XmlNode package);
        string LastError { get; }
    }
}
