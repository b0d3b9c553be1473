/*
 * Immutable progress report: the constructor sets the package node, the step counts and the
 * message once, and the private setters keep them fixed afterwards. CurrentStep out of MaxStep
 * gives the fraction done, and no range check is made on either value.
 */
using System;
using System.Xml;

namespace RALTAVIO.Deployment.UpdateService
{
    /// <summary>
    /// 进度事件参数
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(XmlNode package, int maxStep, int currentStep, string message)
        {
            Package = package;
            MaxStep = maxStep;
            CurrentStep = currentStep;
            Message = message;
        }
        /// <summary>
        /// 当前处理的补丁包节点
        /// </summary>
        public XmlNode Package { get; private set; }
        public int MaxStep { get; private set; }
        public int CurrentStep { get; private set; }
        public string Message { get; private set; }
    }
}
