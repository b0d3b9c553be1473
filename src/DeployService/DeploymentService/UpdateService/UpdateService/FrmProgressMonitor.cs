/*
 * Modal dialog that runs the download and then the activation on a thread-pool thread once shown,
 * and mirrors the service's progress events into its labels and progress bar. Every call from the
 * worker reaches the controls through Invoke. The form closes itself with DialogResult.OK only
 * when both steps succeed, which is the result the caller's ShowDialog check looks for.
 */
using System;
using System.Windows.Forms;

namespace RALTAVIO.Deployment.UpdateService
{
    public partial class FrmProgressMonitor : Form
    {
        private UpdateService updateService;
        public FrmProgressMonitor(UpdateService service)
        {
            InitializeComponent();
            updateService = service;
            // The handler runs on whichever thread raises the event, which is the worker thread
            // during StartUpdate; that is why updateService_Progressing goes through Invoke.
            updateService.Progressing += updateService_Progressing;
        }

        void updateService_Progressing(object sender, ProgressEventArgs e)
        {
            this.Invoke((Action<ProgressEventArgs>)(OnShowProgress), e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Queued from OnShown, so the window handle exists before the worker first calls
            // Invoke.
            System.Threading.ThreadPool.QueueUserWorkItem(StartUpdate);
        }

        private void CloseFormCallback(bool updateSucess)
        {
            if (!updateSucess)
            {
                this.DialogResult = DialogResult.None;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
            this.Close();
        }
        private void CloseForm(bool updateSucess)
        {
            // Any exception from Invoke, for example once the form's handle is gone, is swallowed
            // so that the finally block in StartUpdate does not throw on the pool thread.
            try
            {
                this.Invoke((Action<bool>)CloseFormCallback, updateSucess);
            }
            catch
            {
            }
        }

        private void StartUpdate(Object state)
        {
            bool success = false;
            try
            {

                      //下载更新
                try
                {
                    this.Invoke((Action<String>)OnShowTitle, "下载更新");
                }
                catch
                {
                }
                
                success = updateService.DownloadUpdate();

                if (!success)
                {
                    // A failed download skips activation, and the finally block still closes the
                    // form with success false.
                    return;
                }
      
                //更新激活
                try
                {
                    this.Invoke((Action<String>)OnShowTitle, "应用更新");
                }
                catch
                {
                }
                success = updateService.ActivateUpdate();
                
            }
            catch
            {
            }
            finally
            {
                CloseForm(success);
            }
        }

 

        private void OnShowProgress(ProgressEventArgs e)
        {
            if (pbProgress.Maximum != e.MaxStep)
            {
                pbProgress.Value = 0;
                pbProgress.Maximum = e.MaxStep;
            }
            pbProgress.Value = (e.CurrentStep <= pbProgress.Maximum) ? e.CurrentStep : pbProgress.Maximum;
            lbMsg.Text = e.Message;
            var value = Convert.ToSingle(pbProgress.Value) * 100 / Convert.ToSingle(pbProgress.Maximum);
            lblRate.Text = string.Format("{0}%", value.ToString("F2"));

        }

        private void OnShowTitle(string title)
        {
            this.Text = title;
        }
    }
}
