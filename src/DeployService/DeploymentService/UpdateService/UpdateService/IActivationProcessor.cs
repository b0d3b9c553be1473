/*
 * Contract for activating one package node, with a success flag, a LastError text and a
 * Progressing event.
 */
using System.Xml;

namespace RALTAVIO.Deployment.UpdateService
{
    /// <summary>
    /// 升级执行器接口
    /// </summary>
    public interface IActivationProcessor
    {
        event ProgressEventHandler Progressing;
        bool Activate(XmlNode package);
        string LastError { get; }
    }
}
