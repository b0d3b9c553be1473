/*
 * Contract for the update flow: CheckUpdate compares a local version document and sets NeedUpdate,
 * and DownloadUpdate and ActivateUpdate follow it, as the tests call them in that order.
 * AutoUpdate takes only the document.
 */
using System.Xml;

namespace RALTAVIO.Deployment.UpdateService
{
    /// <summary>
    /// 更新服务接口
    /// </summary>
    public interface IUpdateService
    {
        string LastError { get; }
        bool NeedUpdate { get; }
        event ProgressEventHandler Progressing;
        bool AutoUpdate(XmlDocument localVersionDocument);
        bool CheckUpdate(XmlDocument localVersionDocument);
        bool DownloadUpdate();
        bool ActivateUpdate();
    }
}
