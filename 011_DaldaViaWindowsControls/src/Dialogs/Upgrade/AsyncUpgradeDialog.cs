/*
 * Shows the upgrade steps in a window that runs on its own STA thread with its own dispatcher, so
 * it keeps repainting while the calling thread runs the upgrade. ShowUpgradeDialog starts that
 * thread and blocks until the window is shown. Done and Failed send state changes to the window's
 * thread through its dispatcher. WaitForClosingDialog ends the dialog: after success it closes the
 * window, after a failure it waits for the user to close it, and then it joins the thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DaldaVia.UI.Common.Upgrade;
using DaldaVia.Windows.Controls.Properties;

namespace DaldaVia.Windows.Controls.Dialogs.Upgrade
{
    /// <summary>
    /// Shows the steps of a database upgrade and their state in a window of its own UI thread, so it stays live while
    /// the calling thread runs the upgrade. A failed upgrade stays open until the user closes it.
    /// </summary>
    public class AsyncUpgradeDialog : IUpgradeObserver
    {
        /// <summary>
        /// Bound to the window's list. It is cleared, filled and updated only from code running on
        /// the window thread.
        /// </summary>
        private readonly ObservableCollection<UpgradeItem> items = new ObservableCollection<UpgradeItem>();
        /// <summary>
        /// Set once the window exists and is shown, so ShowUpgradeDialog returns only after window
        /// and failureText are assigned, which Invoke and Failed rely on.
        /// </summary>
        private readonly ManualResetEvent windowShown = new ManualResetEvent(false);
        private Thread thread;
        private Window window;
        private TextBlock failureText;
        private bool failed;

        public void ShowUpgradeDialog(IEnumerable<KeyValuePair<Guid, string>> items)
        {
            // ToList runs the projection on the calling thread, so the caller's enumerable is not
            // enumerated from the window thread.
            var steps = items.Select(i => new UpgradeItem(i.Key, i.Value)).ToList();
            this.failed = false;
            // Reset so that a repeated call waits for its own new window, not the signal left by
            // an earlier one.
            this.windowShown.Reset();
            this.thread = new Thread(() =>
            {
                this.items.Clear();
                steps.ForEach(this.items.Add);
                this.failureText = new TextBlock { TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
                var list = new ItemsControl { ItemsSource = this.items, DisplayMemberPath = "Text", Margin = new Thickness(0, 10, 0, 10) };
                var panel = new StackPanel { Margin = new Thickness(10) };
                panel.Children.Add(new TextBlock { Text = Resources.UpgradeDialog_Description, TextWrapping = TextWrapping.Wrap });
                panel.Children.Add(list);
                panel.Children.Add(this.failureText);
                this.window = new Window { Title = Resources.UpgradeDialog_Title, Content = panel, Width = 450, SizeToContent = SizeToContent.Height, WindowStartupLocation = WindowStartupLocation.CenterScreen, Topmost = true };
                this.window.Closing += (sender, e) =>
                {
                    // While the upgrade runs the window cannot be closed by the user.
                    if (!this.failed && this.items.Any(i => i.State == UpgradeItemState.NotDone))
                    {
                        MessageBox.Show(this.window, Resources.UpgradeDialog_AbortWarning, Resources.UpgradeDialog_Title);
                        e.Cancel = true;
                    }
                };
                // Shutting down this thread's dispatcher makes Dispatcher.Run return, which ends
                // the thread and lets the Join in WaitForClosingDialog return.
                this.window.Closed += (sender, e) => Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                this.window.Show();
                this.windowShown.Set();
                Dispatcher.Run();
            });
            // WPF windows need an STA thread. A background thread does not keep the process alive
            // if it is never joined.
            this.thread.SetApartmentState(ApartmentState.STA);
            this.thread.IsBackground = true;
            this.thread.Start();
            this.windowShown.WaitOne();
        }

        public void Done(Guid itemId)
        {
            this.Invoke(() => this.SetState(itemId, UpgradeItemState.Done));
        }

        /// <summary>
        /// The item (all open items when none is named) failed; the rest is skipped and the reason is shown.
        /// </summary>
        public void Failed(Guid? itemId, string reason)
        {
            this.Invoke(() =>
            {
                this.failed = true;
                foreach (var item in this.items.Where(i => i.State == UpgradeItemState.NotDone).ToList())
                {
                    // With step A done and B and C open, Failed(B) marks B failed and C skipped,
                    // while Failed(null) marks both B and C failed. Steps already done keep their
                    // state.
                    item.State = !itemId.HasValue || item.Id == itemId.Value ? UpgradeItemState.Failed : UpgradeItemState.Skipped;
                }

                this.failureText.Text = string.Format(Resources.UpgradeDialog_UpgradeFailedMessage, reason);
                this.failureText.Visibility = Visibility.Visible;
                this.window.Title = Resources.UpgradeDialog_UpgradeFailedCaption;
            });
        }

        /// <summary>
        /// Closes the window of a successful upgrade; after a failure waits until the user has closed it.
        /// </summary>
        public void WaitForClosingDialog()
        {
            if (this.thread == null)
            {
                return;
            }

            // After a failure nothing closes the window here, so the Join below blocks until the
            // user closes it.
            if (!this.failed)
            {
                this.Invoke(() => this.window.Close());
            }

            this.thread.Join();
            // Cleared so that a second call returns at once.
            this.thread = null;
        }

        /// <summary>
        /// Runs a nested frame on the calling thread's dispatcher until a background-priority item
        /// queued behind the work already waiting at higher priority runs.
        /// </summary>
        public void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        private void SetState(Guid itemId, UpgradeItemState state)
        {
            foreach (var item in this.items.Where(i => i.Id == itemId))
            {
                item.State = state;
            }
        }

        /// <summary>
        /// Blocks until the action has run on the window thread. When there is no window or the
        /// thread has ended, for example after the user closed a failed dialog, the action is
        /// dropped.
        /// </summary>
        private void Invoke(Action action)
        {
            if (this.window != null && this.thread != null && this.thread.IsAlive)
            {
                this.window.Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// One step shown in the dialog: its name and state as text.
        /// </summary>
        private class UpgradeItem : System.ComponentModel.INotifyPropertyChanged
        {
            private UpgradeItemState state;

            public UpgradeItem(Guid id, string name)
            {
                this.Id = id;
                this.Name = name;
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            public Guid Id { get; private set; }

            public string Name { get; private set; }

            public UpgradeItemState State
            {
                get
                {
                    return this.state;
                }

                set
                {
                    this.state = value;
                    if (this.PropertyChanged != null)
                    {
                        // The list displays Text, so a state change announces Text for the row to
                        // refresh.
                        this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Text"));
                    }
                }
            }

            public string Text
            {
                get
                {
                    string status;
                    switch (this.State)
                    {
                        case UpgradeItemState.Done:
                            status = Resources.UpgradeDialog_StatusDone;
                            break;
                        case UpgradeItemState.Failed:
                            status = Resources.UpgradeDialog_StatusFailed;
                            break;
                        case UpgradeItemState.Skipped:
                            status = Resources.UpgradeDialog_StatusSkipped;
                            break;
                        // Any other state is shown with the not-done status.
                        default:
                            status = Resources.UpgradeDialog_StatusNotDone;
                            break;
                    }

                    return this.Name + ": " + status;
                }
            }
        }
    }
}
