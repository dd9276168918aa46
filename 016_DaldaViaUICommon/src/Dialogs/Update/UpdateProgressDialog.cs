/*
 * Shows a line of text above a progress bar in a vertical panel of at least 300 units width. The
 * properties pass values straight to those two controls, so the caller sets the step text, the
 * range and the value, and the dialog draws them. Unlike ProgressDialog, it has no Cancel button,
 * starts no task and never closes itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.UI.Common.Dialogs.Update
{
    /// <summary>
    /// Shows the step and the progress of a software update.
    /// </summary>
    public class UpdateProgressDialog : UserControl
    {
        /// <summary>
        /// The text has no bottom margin, because the bar's own 10-unit margin keeps the two apart.
        /// </summary>
        private readonly TextBlock stepText = new TextBlock { Margin = new Thickness(10, 10, 10, 0) };

        private readonly ProgressBar progressBar = new ProgressBar { Height = 20, Margin = new Thickness(10) };

        public UpdateProgressDialog()
        {
            var panel = new StackPanel { MinWidth = 300 };
            panel.Children.Add(this.stepText);
            panel.Children.Add(this.progressBar);
            this.Content = panel;
        }

        public string CurrentStep
        {
            get { return this.stepText.Text; }
            set { this.stepText.Text = value; }
        }

        /// <summary>
        /// Minimum and Maximum set the bar's range. The bar coerces Value into that range, so a
        /// value above Maximum draws as a full bar.
        /// </summary>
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
    }
}
