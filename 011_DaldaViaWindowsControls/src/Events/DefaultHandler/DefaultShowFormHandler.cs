/*
 * Default form display for the ShowForm event. Handler first checks that a named form exists in
 * the model and reports ErrorOccured if it does not. It then fills a NamedForm either with the
 * given object or with a configuration to load, and puts it in a ModalWindow titled from the event
 * or the entity. When the window closes, one response is derived from the form's state and the
 * dialog result and sent through ResponseCallback.
 */
using System;
using System.Globalization;
using System.Windows;
using Telerik.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.UI.Common.Events;
using DaldaVia.Windows.Controls.ModelEntityControls;
using DaldaVia.Windows.Controls.Properties;

namespace DaldaVia.Windows.Controls.Events.DefaultHandler
{
    /// <summary>
    /// Default handler of the ShowForm event: opens the form of the entity object in a modal window and
    /// tells the requester how it was closed.
    /// </summary>
    public class DefaultShowFormHandler
    {
        /// <summary>
        /// One shared instance, created when the type is first used.
        /// </summary>
        private static readonly DefaultShowFormHandler current = new DefaultShowFormHandler();

        public static DefaultShowFormHandler Current
        {
            get { return current; }
        }

        /// <summary>
        /// The form named in the event (else the entity's default form) shows the event's object, or the object
        /// with the event's uuid. Forms that only collect values (flags ApplyCancel and None) are not saved; they
        /// answer Apply. A saved form answers SaveAndClose, a form whose object was deleted Delete, else Cancel.
        /// </summary>
        public void Handler(ShowFormEventArgs eventArgs)
        {
            var dataContext = eventArgs.DataContextConnection.DataContext;
            // An empty form name skips this check and falls back to the entity's default form.
            if (!string.IsNullOrEmpty(eventArgs.FormName) && !dataContext.Model.EntityViews.Contains(eventArgs.FormName))
            {
                ErrorDialog.ShowErrorMessage(Resources.DefaultShowFormHandler_FormDoesNotExistTitle, string.Format(Resources.DefaultShowFormHandler_FormDoesNotExist, eventArgs.FormName));
                if (eventArgs.ResponseCallback != null)
                {
                    eventArgs.ResponseCallback(ShowFormEventResponse.ErrorOccured, null);
                }

                return;
            }

            // Saving is skipped for collect-only forms, and they answer Apply instead of
            // SaveAndClose when confirmed.
            var collectOnly = eventArgs.Flags == ShowFormFlags.ApplyCancel || eventArgs.Flags == ShowFormFlags.None;
            var form = new NamedForm { DataContextConnection = eventArgs.DataContextConnection, SkipSave = collectOnly };
            // The object's own entity name wins over the one in the event.
            var modelEntityName = eventArgs.EntityObject != null ? eventArgs.EntityObject.ModelEntityName : eventArgs.ModelEntityName;
            if (eventArgs.EntityObject != null)
            {
                if (!string.IsNullOrEmpty(eventArgs.FormName))
                {
                    form.FormName = eventArgs.FormName;
                }
                else
                {
                    form.ModelEntityName = modelEntityName;
                }

                form.EntityObject = eventArgs.EntityObject;
            }
            else
            {
                // Without an object, the form loads one by uuid; a missing uuid passes null.
                form.LoadConfiguration(new NamedFormConfiguration
                {
                    FormName = eventArgs.FormName,
                    ModelEntityName = modelEntityName,
                    EntityObjectUuid = eventArgs.EntityObjectUuid.HasValue ? eventArgs.EntityObjectUuid.Value.ToString() : null
                });
            }

            var window = new ModalWindow { Content = form };
            // Title order: the event's title, then the localized name of a known entity, then the
            // raw entity name, which may be null.
            window.Title = eventArgs.Title
                ?? (modelEntityName != null && dataContext.Model.Entities.Contains(modelEntityName)
                    ? dataContext.Localizer.GetLocalizedFriendlyName(dataContext.Model.Entities[modelEntityName], CultureInfo.CurrentUICulture)
                    : modelEntityName);

            // The PreviewClosed arguments are kept so the callback gets them; the value is null if
            // PreviewClosed was not raised before Closed.
            WindowPreviewClosedEventArgs previewClosedEventArgs = null;
            window.PreviewClosed += (sender, e) => previewClosedEventArgs = e;
            window.Closed += (sender, e) =>
            {
                // The form is told it closed even when nobody waits for a response.
                form.OnClosed();
                if (eventArgs.ResponseCallback == null)
                {
                    return;
                }

                ShowFormEventResponse response;
                // Deletion is checked first. A deleted object answers Delete whatever the dialog
                // result was.
                if (form.EntityObject != null && form.EntityObject.IsDeleted)
                {
                    response = ShowFormEventResponse.Delete;
                }
                else if (e.DialogResult == true)
                {
                    response = collectOnly ? ShowFormEventResponse.Apply : ShowFormEventResponse.SaveAndClose;
                }
                else
                {
                    response = ShowFormEventResponse.Cancel;
                }

                eventArgs.ResponseCallback(response, previewClosedEventArgs);
            };

            if (eventArgs.FormOpenedCallback != null)
            {
                // The opened callback runs when the window has loaded, not when it is created.
                window.Loaded += (sender, e) => eventArgs.FormOpenedCallback();
            }

            window.ShowDialog();
        }
    }
}
