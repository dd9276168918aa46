/*
 * Default deletion for the DeleteEntityObjects event. Handler either asks the user to confirm or,
 * for a silent event, goes straight to Delete. Delete removes the objects on the event's data
 * context one at a time. Results come back on the event's dispatcher: OnCompleted after the last
 * deletion, or an error dialog plus OnError after the first failure.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.Windows.Controls.Properties;

namespace DaldaVia.Windows.Controls.Events.DefaultHandler
{
    /// <summary>
    /// Default handler of the DeleteEntityObjects event: asks for confirmation (unless silent) and deletes the
    /// objects one after the other on the event's connection.
    /// </summary>
    public class DefaultDeleteEntityObjectHandler
    {
        /// <summary>
        /// One shared instance, created when the type is first used.
        /// </summary>
        private static readonly DefaultDeleteEntityObjectHandler current = new DefaultDeleteEntityObjectHandler();

        public static DefaultDeleteEntityObjectHandler Current
        {
            get { return current; }
        }

        /// <summary>
        /// OnCompleted runs once every object is deleted; a failure stops the run, is shown and goes to OnError.
        /// Declining the confirmation ends the run with OnCompleted and nothing deleted.
        /// </summary>
        public void Handler(DeleteEntityObjectsEventArgs eventArgs)
        {
            // Silent events skip the confirmation entirely.
            if (eventArgs.Silent)
            {
                this.Delete(eventArgs);
                return;
            }

            RadWindow.Confirm(
                new DialogParameters { Header = Resources.App_ConfirmDeleteTitle, Content = Resources.App_ConfirmDeleteDescription, Closed = (sender, e) =>
                {
                    // A dialog closed without a choice has a null DialogResult and counts as
                    // declining.
                    if (e.DialogResult == true)
                    {
                        this.Delete(eventArgs);
                    }
                    else if (eventArgs.OnCompleted != null)
                    {
                        eventArgs.OnCompleted();
                    }
                }
                });
        }

        private void Delete(DeleteEntityObjectsEventArgs eventArgs)
        {
            var dataContext = eventArgs.DataContextConnection.DataContext;
            // An empty uuid list completes at once, so OnCompleted is still called.
            eventArgs.EntityObjectUuids.ToObservable()
                .Select(uuid => Observable.Defer(() =>
                {
                    var entityObject = dataContext.GetObjectByUuid(uuid);
                    // An uuid with no object fails the sequence, so the objects after it are not
                    // deleted.
                    if (entityObject == null)
                    {
                        throw new InvalidOperationException(Resources.App_ObjectCannotBeDeleted);
                    }

                    // Concat waits for each delete task to finish before starting the next, so
                    // deletions run in uuid order and never overlap.
                    return dataContext.DeleteObjectAsync(entityObject).ToObservable();
                }))
                .Concat()
                .ObserveOn(eventArgs.Dispatcher)
                .Subscribe(
                    _ => { },
                    ex =>
                    {
                        Logger.Write(LogLevel.Error, ex, "Objects of {0} could not be deleted.", eventArgs.ModelEntityName);
                        // With two or more uuids the message says not all objects could be
                        // deleted, since earlier ones may already be gone.
                        ErrorDialog.ShowMessage(eventArgs.EntityObjectUuids.Count() > 1 ? Resources.App_NotAllObjectsCanBeDeleted : Resources.App_ObjectCannotBeDeleted, ex);
                        if (eventArgs.OnError != null)
                        {
                            eventArgs.OnError(ex);
                        }
                    },
                    () =>
                    {
                        if (eventArgs.OnCompleted != null)
                        {
                            eventArgs.OnCompleted();
                        }
                    });
        }
    }
}
