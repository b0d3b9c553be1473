using System.Xml;

namespace RALTAVIO.Deployment.UpdateService
{
    /// <summary>
    /// 升级器接口
    /// </summary>
    public interface IUpdater
    {
        /// <summary>
        /// 检查更新
        /// </summary>
        /// <param name="localVersionDocument">当前文档</param>
        /// <returns>检查是否成功</returns>
        bool CheckUpdates(XmlDocument localVersionDocument);
        /// <summary>
        /// 任务文档: UpdateResponse/TaskList/Package
        /// </summary>
        XmlDocument TaskDocument { get; }
        string LastError { get; }
        /// <summary>
        /// CheckUpdates returning true only means the check ran; NeedUpdate separately says whether
        /// TaskDocument holds packages.
        /// </summary>
        bool NeedUpdate { get; }
    }
}
