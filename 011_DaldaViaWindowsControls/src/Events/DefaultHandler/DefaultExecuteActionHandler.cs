/*
 * Runs a model action when an execute request arrives, along one of three paths. If the action has
 * a parameter, a ShowFormEvent is published so the user can fill in a new parameter entity. If it
 * has none, the user may first be asked to confirm, or the action runs at once. Every path that
 * goes ahead calls DispatchExecuteAction, which runs the action synchronously on the UI thread or
 * asynchronously through the data context, with results delivered back on the dispatcher. Both
 * execution paths trace the action and open file results. On success they pass the ActionResult to
 * eventArgs.Finished; on error they show a dialog through ShowTypedExceptionDialog and then call
 * eventArgs.Canceled.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Telerik.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Tracing;
using DaldaVia.Windows.Controls.Properties;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace DaldaVia.Windows.Controls.Events.DefaultHandler
{
    /// <summary>
    /// Default handler class for the ExecuteRequest event.
    /// </summary>
    public class DefaultExecuteActionHandler
    {
        /// <summary>
        /// This event handler brings up a standard modal application part window where the action is executed against the passed parameter.
        /// </summary>
        /// <param name="eventArgs">The <see cref="ExecuteActionEventArgs" /> .</param>
        public static void Handler(ExecuteActionEventArgs eventArgs)
        {
            ModelAction action = eventArgs.Action;
            // A parameterized action needs user input first. A fresh entity object of the
            // parameter's model entity is created in the connection's environment, shown in a
            // form, and the action runs only after the form answers Ok or Apply.
            if (action.Parameter != null)
            {
                EntityObject parameter = action.Parameter.GetModelEntity().CreateEntityObject<EntityObject>(eventArgs.DataContextConnection.DataContext.Environment);

                var typedParameter = eventArgs.Action.Parameter as TypedParameter;
                // Only a TypedParameter carries a form name; any other parameter kind passes null
                // as formName.
                var modelEntityForm = typedParameter != null ? typedParameter.ModelEntityForm : null;
                ShowFormEventArgs eventMsg = new ShowFormEventArgs(entityObject: parameter,
                                                               dataContextConnection: eventArgs.DataContextConnection,
                                                               formName: modelEntityForm,
                                                               title: null,
                                                               responseCallback: delegate (ShowFormEventResponse r, WindowPreviewClosedEventArgs windowPreviewClosedEventArgs)
                                                                {
                                                                    // The preview-closed args are passed on so the
                                                                    // synchronous path can set Cancel and keep the form
                                                                    // open. Any response other than Ok or Apply goes to
                                                                    // eventArgs.Canceled, if that is set.
                                                                    if (r == ShowFormEventResponse.Ok || r == ShowFormEventResponse.Apply)
                                                                        DispatchExecuteAction(eventArgs, parameter,
                                                                                              windowPreviewClosedEventArgs);
                                                                    else if (eventArgs.Canceled != null)
                                                                        eventArgs.Canceled();
                                                                },
                                                               flags: ShowFormFlags.None);
                EventAggregator.Instance.GetEvent<ShowFormEvent>().Publish(eventMsg);
            }
            else if (eventArgs.Confirm.HasValue && eventArgs.Confirm.Value || eventArgs.Confirm.HasValue == false && action.ExecuteWithoutPrompt == false)
            {
                // Because && binds tighter than ||, this branch is reached when Confirm is
                // explicitly true, or when Confirm is unset and the action does not set
                // ExecuteWithoutPrompt. Confirm set to false always skips the prompt. The action
                // name is localized for the current UI culture to fill in the confirmation text.
                var actionName =
                    eventArgs.DataContextConnection.DataContext.Localizer.GetLocalizedFriendlyName(
                        action, CultureInfo.CurrentUICulture);
                ShowConfirmExecutionDialog(delegate
                                           {
                                               DispatchExecuteAction(eventArgs, null, null);
                                           }, eventArgs.Canceled, actionName);
            }
            else
            {
                // No parameter and no prompt, so the action runs directly and there is no form to
                // hold open.
                DispatchExecuteAction(eventArgs, null, null);
            }
        }

        /// <summary>
        /// Routes on RunsOnUIThread. Only the synchronous path receives
        /// windowPreviewClosedEventArgs, because the async path returns before the result exists
        /// and so cannot stop a window from closing.
        /// </summary>
        public static void DispatchExecuteAction(ExecuteActionEventArgs eventArgs, EntityObject parameter, WindowPreviewClosedEventArgs windowPreviewClosedEventArgs)
        {
            if (eventArgs.Action.RunsOnUIThread)
            {
                ExecuteAction(eventArgs, parameter, windowPreviewClosedEventArgs);
            }
            else
            {
                ExecuteActionAsync(eventArgs, parameter);
            }
        }

        /// <summary>
        /// Only an explicit true DialogResult runs confirmedAction; false, or null when the window
        /// is closed without a choice, runs cancelledAction. Either callback may be null and is
        /// then skipped.
        /// </summary>
        public static void ShowConfirmExecutionDialog(Action confirmedAction, Action cancelledAction, string actionName)
        {
            RadWindow.Confirm(string.Format(Resources.DefaultExecuteActionHandler_ConfirmExecute, actionName),
                              delegate(object sender, WindowClosedEventArgs e)
                              {
                                  if (e.DialogResult.HasValue && e.DialogResult.Value)
                                  {
                                      if (confirmedAction != null)
                                          confirmedAction();
                                  }
                                  else
                                  {
                                      if (cancelledAction != null)
                                          cancelledAction();
                                  }
                              });
        }

        /// <summary>
        /// Validation errors show only their message. A JsonDeserializationException whose
        /// ServerExceptionType names ValidationException is treated the same way, using the
        /// server's message, so server-side validation looks like local validation. Any other
        /// exception gets the full error dialog.
        /// </summary>
        private static void ShowTypedExceptionDialog(Exception ex)
        {
            if (ex is ValidationException)
            {
                ErrorDialog.ShowMessage(ex.Message, null);
            }
            else if (ex is JsonDeserializationException && ((JsonDeserializationException)ex).ServerExceptionType == typeof(ValidationException).FullName)
            {
                ErrorDialog.ShowMessage(((JsonDeserializationException)ex).ServerMessage, null);
            }
            else
            {
                ErrorDialog.ShowErrorMessage(ex);
            }

        }

        /// <summary>
        /// Uses the InputSet overload when InputSet is set and the InputSetUuids overload
        /// otherwise. The task becomes an observable observed on the dispatcher, so
        /// ProcessActionResult and the callbacks run on the UI thread.
        /// </summary>
        private static void ExecuteActionAsync(ExecuteActionEventArgs eventArgs, EntityObject parameter)
        {
            // A null or empty action name is traced as "unknown".
            var traceActionName = string.IsNullOrEmpty(eventArgs.Action.Name) ? "unknown" : eventArgs.Action.Name;
            Tracing.Instance.EnterAction(traceActionName, "ModelAction");
            // Finally calls LeaveAction whether the sequence completes or fails, so the trace
            // entry is closed on both outcomes.
            Observable.Finally(eventArgs.InputSet != null ? eventArgs.DataContextConnection.DataContext.ExecuteActionAsync(eventArgs.Action, eventArgs.InputSet, eventArgs.ModelEntity, parameter).ToObservable().ObserveOnDispatcher()
                                    : eventArgs.DataContextConnection.DataContext.ExecuteActionAsync(eventArgs.Action, eventArgs.InputSetUuids, eventArgs.ModelEntity, parameter).ToObservable().ObserveOnDispatcher(), () => Tracing.Instance.LeaveAction(traceActionName))
                .Subscribe(ar =>
                    {
                        ProcessActionResult(ar);
                        if (eventArgs.Finished != null)
                        {
                            eventArgs.Finished.Invoke(ar);
                        }
                    }, ex =>
                        {
                            // On failure Finished is not called; the user sees the error, and the
                            // caller learns of it through Canceled.
                            ShowTypedExceptionDialog(ex);
                            if (eventArgs.Canceled != null)
                                eventArgs.Canceled();
                        });
        }

        private static void ExecuteAction(ExecuteActionEventArgs eventArgs, EntityObject parameter, WindowPreviewClosedEventArgs windowPreviewClosedEventArgs)
        {
            try
            {
                // Same tracing name rule and the same InputSet-or-uuids overload choice as the
                // async path, but here the call blocks until the result is returned.
                var traceActionName = string.IsNullOrEmpty(eventArgs.Action.Name) ? "unknown" : eventArgs.Action.Name;
                Tracing.Instance.EnterAction(traceActionName, "ModelAction");

                ActionResult result = null;
                // using inputSet (if available)
                if (eventArgs.InputSet != null)
                {
                    result = eventArgs.DataContextConnection.DataContext.ExecuteAction(eventArgs.Action,
                                                                                              eventArgs.InputSet,
                                                                                              eventArgs.ModelEntity,
                                                                                              parameter);
                }
                else
                {
                    result = eventArgs.DataContextConnection.DataContext.ExecuteAction(eventArgs.Action,
                                                                                              eventArgs.InputSetUuids,
                                                                                              eventArgs.ModelEntity,
                                                                                              parameter);
                }
                
                // File results are opened before Finished is invoked, so the caller's callback
                // runs after the file has been launched.
                ProcessActionResult(result);

                Tracing.Instance.LeaveAction(traceActionName);

                // keep the form open if the action did not succeed
                if (windowPreviewClosedEventArgs!=null && !result.Succeeded())
                {
                    windowPreviewClosedEventArgs.Cancel = true;
                }

                if (eventArgs.Finished != null)
                {
                    eventArgs.Finished(result);
                }

            }
            catch (Exception ex)
            {
                ShowTypedExceptionDialog(ex);
                // An exception also keeps the parameter form open, so the user can correct the
                // input and retry.
                if (windowPreviewClosedEventArgs != null)
                    windowPreviewClosedEventArgs.Cancel = true;
                if (eventArgs.Canceled != null)
                    eventArgs.Canceled();
            }
        }

        /// <summary>
        /// Only a FileActionResult is acted on. Its bytes are written to the temp folder under the
        /// file-name part of FileDownloadName, so "reports/a.pdf" becomes "a.pdf", replacing any
        /// existing file of that name. The file is then started. Errors are shown here rather than
        /// rethrown, so Finished still runs afterwards.
        /// </summary>
        private static void ProcessActionResult(ActionResult result)
        {
            if (result.Result != null)
            {
                if (result.Result is FileActionResult)
                {
                    try
                    {
                        var fileActionResult = result.Result as FileActionResult;
                        string tempFile = Path.Combine(Path.GetTempPath(), Path.GetFileName(fileActionResult.FileDownloadName));
                        File.WriteAllBytes(tempFile, fileActionResult.FileContents);
                        Process.Start(tempFile); // opens default program
                    }
                    catch (Exception ex)
                    {
                        ErrorDialog.ShowErrorMessage(ex);
                    }
                }
           }
        }
    }
}
