using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.UI.Common.Dialogs
{
    /// <summary>
    /// Shows the progress of a long job in a modal window: the job's task starts when the dialog is
    /// shown, Cancel cancels it (the window closes with false), and OnFinished closes the window
    /// with true.
    /// </summary>
    public class ProgressDialog : UserControl
    {
        private readonly ProgressBar progressBar = new ProgressBar { Height = 20, Margin = new Thickness(10) };

        public ProgressDialog()
        {
            var cancelButton = new Button { Content = Properties.Resources.ProgressDialog_Cancel, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(10, 0, 10, 10), Padding = new Thickness(10, 2, 10, 2), IsCancel = true };
            cancelButton.Click += (sender, e) =>
            {
                if (this.Cancellation != null)
                {
                    this.Cancellation.Cancel();
                }

                this.SetDialogResult(false);
            };

            var panel = new StackPanel { MinWidth = 300 };
            panel.Children.Add(this.progressBar);
            panel.Children.Add(cancelButton);
            this.Content = panel;

            this.Loaded += (sender, e) =>
            {
                if (this.Task != null && this.Task.Status == TaskStatus.Created)
                {
                    this.Task.Start();
                }
            };
        }

        public double Minimum
        {
            get { return this.progressBar.Minimum; }
            set { this.progressBar.Minimum = value; }
        }

        public double Maximum
        {
            get { return this.progressBar.Maximum; }
            set { this.progressBar.Maximum = value; }
        }

        public double Value
        {
            get { return this.progressBar.Value; }
            set { this.progressBar.Value = value; }
        }

        /// <summary>
        /// The job, not yet started.
        /// </summary>
        public Task Task { get; set; }

        public CancellationTokenSource Cancellation { get; set; }

        public void OnFinished()
        {
            this.SetDialogResult(true);
        }
    }
}
