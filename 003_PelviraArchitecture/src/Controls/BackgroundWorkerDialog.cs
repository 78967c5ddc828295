/*
 * A hidden, minimized form that runs a BackgroundWorker while it is shown and closes itself when
 * the worker completes. SetWorker must be called before the form is shown, because the worker
 * starts from the Shown event.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Pelvira.Architecture.Controls
{
  public partial class BackgroundWorkerDialog : Form
  {
    BackgroundWorker _worker;
    object _workerArgument;

    public BackgroundWorkerDialog()
    {
      InitializeComponent();
      Shown += CommandDialog_Shown;

      // Zero size, the minimized state and no taskbar entry keep the form out of sight; it only
      // hosts the worker run.
      Width = 0;
      Height = 0;
      ShowInTaskbar = false;
      WindowState = System.Windows.Forms.FormWindowState.Minimized;
    }

    void CommandDialog_Shown(object sender, EventArgs e)
    {
      if (_worker != null)
      {
        _worker.RunWorkerCompleted += worker_RunWorkerCompleted;
        _worker.RunWorkerAsync(_workerArgument);
      }
    }

    /// <summary>
    /// Событие вызывается работником по завершении работы.
    /// </summary>
    void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // Detaching first means a reused worker cannot close this form a second time.
      _worker.RunWorkerCompleted -= worker_RunWorkerCompleted;
      Close();
    }

    public void SetWorker(BackgroundWorker worker, object workerArgument)
    {
      _worker = worker;
      _workerArgument = workerArgument;
    }
  }
}
