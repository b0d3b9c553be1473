namespace RALTAVIO.Deployment.UpdateService
{
    /// <summary>
    /// 进度事件委托
    /// </summary>
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
}
