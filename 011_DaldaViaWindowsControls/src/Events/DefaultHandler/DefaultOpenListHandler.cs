/*
 * Shows a modal list dialog for picking an item and reports the pick to eventArgs.Response when
 * the dialog closes with a true result. The list comes from a named entity view or is generated
 * for a model entity. If the selected item's entity name is a model entity, the item is returned
 * directly; otherwise the entity is loaded by uuid with an async query. The main window's
 * ShowApplicationPart binding is reused, so hyperlinks inside the list keep working.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.Windows.Controls.ModelEntityControls;
using DaldaVia.Windows.Controls.Properties;
using System.Reactive.Linq;

namespace DaldaVia.Windows.Controls.Events.DefaultHandler
{
    /// <summary>
    /// Default handler class for the OpenList event.
    /// </summary>
    public class DefaultOpenListHandler
    {
        /// <summary>
        /// This event handler brings up a standard modal list window selecting and populating data.
        /// </summary>
        /// <param name="eventArgs">The <see cref="OpenListEventArgs" /> .</param>
        public static void Handler(OpenListEventArgs eventArgs)
        {
            var windowSize = new Size(NamedList.DefaultWidth, NamedList.DefaultHeight);
            var window = new ModalWindow();
            // The width is capped at the primary screen width minus 100, so a width of 1200 on a
            // 1024-pixel screen becomes 924. The height is not capped.
            window.Width = Math.Min(windowSize.Width, SystemParameters.PrimaryScreenWidth - 100);
            window.Height = windowSize.Height;
            window.SizeToContent = false;

            // The binding is found by its RoutedUICommand name. If the main window has none,
            // hyperlinks in the dialog have no handler.
            var hyperlinkCommandBinding =
                Application.Current.MainWindow.CommandBindings.Cast<CommandBinding>().Where(
                    c => c.Command is RoutedUICommand).FirstOrDefault(
                        c => ((RoutedUICommand)c.Command).Name == "ShowApplicationPart");
            if (hyperlinkCommandBinding != null)
            {
                window.CommandBindings.Add(hyperlinkCommandBinding);
            }

            var view = CompositionCatalog.Current.GetExportedValue<ListDialogView>();
            view.Model.DataContextConnection = eventArgs.DataContextConnection;
            view.Model.Condition = eventArgs.Condition;
            // ListName takes priority over ModelEntityName. If neither is set, the list and the
            // title are left unset.
            if (!string.IsNullOrEmpty(eventArgs.ListName))
            {
                view.Model.List = view.Model.DataContextConnection.DataContext.Model.EntityViews[eventArgs.ListName].Configuration as List;
                var entity = view.Model.DataContextConnection.DataContext.Model.EntityViews[eventArgs.ListName].TargetEntity;
                window.Title = eventArgs.DataContextConnection.DataContext.Localizer.GetLocalizedFriendlyName(entity, CultureInfo.CurrentUICulture);
            }
            else if (!string.IsNullOrEmpty(eventArgs.ModelEntityName))
            {
                // A generated list shows every column and allows editing and deleting.
                view.Model.List = new List { AutoGenerateColumns = true, ModelEntityName = eventArgs.ModelEntityName, AllowEdit = true, AllowDelete = true };
                var entity = view.Model.DataContextConnection.DataContext.Model.Entities[eventArgs.ModelEntityName];
                window.Title = eventArgs.DataContextConnection.DataContext.Localizer.GetLocalizedFriendlyName(entity, CultureInfo.CurrentUICulture);
            }

            window.Content = view;

            window.Closed += delegate(object sender, WindowClosedEventArgs ed)
            {
                // DialogResult is a nullable bool, so false or null sends no response;
                // view.OnClosed still runs in both cases.
                if (ed.DialogResult == true)
                {
                    if (eventArgs.Response != null && view.Model.SelectedItem != null)
                    {
                        if(view.Model.DataContextConnection.DataContext.Model.Entities.Contains(view.Model.SelectedItem.ModelEntityName))
                        {
                            eventArgs.Response(new OpenListClosedEventArgs(view.Model.SelectedItem));
                        }
                        else
                        {
                            // The selected item's ObjectUuid is passed as a query parameter rather
                            // than formatted into the query text.
                            var queryParameters = new[] { new QueryParameter("@ItemObjectUuid", view.Model.SelectedItem.ObjectUuid) };
                            if (eventArgs.ModelEntityName != null)
                            {
                                // The entity name fills both placeholders, so "Customer" gives
                                // "From T In Customer Where T.CustomerUuid = @ItemObjectUuid
                                // Select T". Response is called for each entity the query emits,
                                // on the dispatcher.
                                view.Model.DataContextConnection.DataContext.SelectSingleAsync(
                                    string.Format(
                                        "From T In {0} Where T.{0}Uuid = @ItemObjectUuid Select T",
                                        eventArgs.ModelEntityName),
                                    queryParameters).ObserveOnDispatcher().Subscribe(
                                        delegate(EntityObject entityObject)
                                            {
                                                eventArgs.Response(new OpenListClosedEventArgs(entityObject));
                                            });
                            }
                            else if (eventArgs.ListName != null)
                            {
                                var list = view.Model.DataContextConnection.DataContext.Model.EntityViews[eventArgs.ListName].Configuration as List;
                                // ModelEntityName is used first and EditModelEntityName second. If
                                // neither is set, the user is told, Response gets null, and the
                                // early return keeps OnClosed from running twice.
                                var modelEntityName = list.ModelEntityName ?? list.EditModelEntityName;
                                if (modelEntityName == null)
                                {
                                    ErrorDialog.ShowMessage(Resources.DefaultOpenListHandler_ModelEntityNameInListNotSet, null);
                                    eventArgs.Response(new OpenListClosedEventArgs(null));
                                    view.OnClosed();
                                    return;
                                }

                                view.Model.DataContextConnection.DataContext.SelectSingleAsync(
                                    string.Format(
                                        "From T In {0} Where T.{0}Uuid = @ItemObjectUuid Select T",
                                        modelEntityName),
                                    queryParameters).ObserveOnDispatcher().Subscribe(
                                        delegate(EntityObject entityObject)
                                            {
                                                eventArgs.Response(new OpenListClosedEventArgs(entityObject));
                                            });
                            }
                        }
                    }
                }

                // Runs on every close except the early return above, which has already called it.
                // The async queries may call Response after this point.
                view.OnClosed();
            };

            window.ShowDialog();
        }
    }
}
