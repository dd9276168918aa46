/*
 * Opens application parts in response to the routed ShowApplicationPart command carrying a
 * Hyperlink, or to OpenApplicationPartEventArgs. The hyperlink path works out the dock position
 * from the modifier keys, then finds the enclosing container, the source part and the source pane
 * in the visual tree. It looks up the exported ApplicationPart whose metadata matches the
 * hyperlink's configuration type and gives it the source's data context connection. Both entry
 * points end in the overload that shows the part either in a modal window or through the
 * container. A single static CommandBinding, created in the type initializer, is attached to each
 * modal window opened here, so hyperlinks inside such a window are handled too.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DockPosition = DaldaVia.Data.DataModel.View.DockPosition;

namespace DaldaVia.Windows.Controls.Events.DefaultHandler
{
    /// <summary>
    /// Default handler class for the OpenApplicationPart event.
    /// </summary>
    public class DefaultOpenApplicationPartHandler
    {
        /// <summary>
        /// The binding casts OriginalSource to Control and Parameter to Hyperlink, and it reports
        /// CanExecute as true in every case.
        /// </summary>
        static DefaultOpenApplicationPartHandler()
        {
            OpenApplicationPartBinding = new CommandBinding(DaldaViaCommands.ShowApplicationPart,
                                                            (o, e) =>
                                                            OpenApplicationPart(e.OriginalSource as Control,
                                                                                e.Parameter as Hyperlink),
                                                            (o, e) => e.CanExecute = true);
        }

        public static CommandBinding OpenApplicationPartBinding { get; private set; }

        /// <summary>
        /// Opens the application part.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="hyperlink">The hyperlink.</param>
        public static void OpenApplicationPart(Control source, Hyperlink hyperlink)
        {
            try
            {
                if (hyperlink.NavigateContent != null)
                {
                    DockPosition? dockPosition = hyperlink.DockPosition;
                    // Ctrl is checked before Alt, so Ctrl+Alt opens a tab. The position name is
                    // appended to Target unless Target already ends with it: "Orders" becomes
                    // "OrdersTab". Because the hyperlink itself is changed, a second Ctrl-click
                    // leaves "OrdersTab" as it is.
                    if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) // forcing open in new tab
                    {
                        dockPosition = DockPosition.Tab;
                        if (string.IsNullOrEmpty(hyperlink.Target))
                        {
                            hyperlink.Target = ((DockPosition)dockPosition).ToString();
                        }
                        else if (hyperlink.Target.EndsWith(dockPosition.ToString()) == false)
                        {
                            hyperlink.Target += ((DockPosition)dockPosition).ToString();
                        }
                    }
                    else if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt) // forcing open in new window
                    {
                        dockPosition = DockPosition.Floating;
                        if (string.IsNullOrEmpty(hyperlink.Target))
                        {
                            hyperlink.Target = ((DockPosition)dockPosition).ToString();
                        }
                        else if (hyperlink.Target.EndsWith(dockPosition.ToString()) == false)
                        {
                            hyperlink.Target += ((DockPosition)dockPosition).ToString();
                        }
                    }
                    

                    var container =
                        source.FindAncestor(typeof (IApplicationPartContainer), true) as IApplicationPartContainer;
                    var sourceApplicationPart = source.FindAncestor(typeof (ApplicationPart), true) as ApplicationPart;
                    // sourcePane is the pane in the nearest split container whose content is the
                    // source part. It stays null outside a split container or when no pane
                    // matches.
                    var splitContainer = source.FindAncestor(typeof (RadSplitContainer)) as RadSplitContainer;
                    RadPane sourcePane = null;
                    if (splitContainer != null)
                    {
                        sourcePane = splitContainer.ChildrenOfType<RadPane>().FirstOrDefault(p => p.Content == sourceApplicationPart);
                    }
                    
                    // Parts opened from outside any application part use the default connection;
                    // otherwise the new part shares the source part's connection.
                    DataContextConnection dataContextConnection = DataContextConnections.Default;
                    if (sourceApplicationPart != null)
                    {
                        dataContextConnection = sourceApplicationPart.DataContextConnection;
                    }

                    // Matches on the exact runtime type of NavigateContent. When no export
                    // matches, nothing opens and no message is shown.
                    var part =
                        CompositionCatalog.Current.GetExports<ApplicationPart, ApplicationPartMetadata>().FirstOrDefault(
                            e => e.Metadata.ApplicationPartConfigurationType == hyperlink.NavigateContent.GetType());
                    if (part != null)
                    {
                        // must do this first, since part initialization might call query
                        var applicationPart = part.Value;

                        applicationPart.DataContextConnection = dataContextConnection;
                        applicationPart.LoadConfiguration(hyperlink.NavigateContent as ConfigurationViewModel);

                        OpenApplicationPart(container, applicationPart, dockPosition, hyperlink.Title, hyperlink.Target, sourcePane);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while resolving or opening the part, including one from the part's
                // configuration, is shown as an error dialog rather than propagated to the
                // command.
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Opens the application part.
        /// </summary>
        /// <param name="eventArgs">The <see cref="OpenApplicationPartEventArgs" /> .</param>
        static public void OpenApplicationPart(OpenApplicationPartEventArgs eventArgs)
        {
            OpenApplicationPart(eventArgs.Container, eventArgs.Part, eventArgs.DockPosition, eventArgs.Title, eventArgs.Target, eventArgs.SourcePane);
        }

        /// <summary>
        /// Opens the application part.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="part">The part.</param>
        /// <param name="dockPosition">The dock position.</param>
        /// <param name="title">The title.</param>
        public static void OpenApplicationPart(IApplicationPartContainer container, ApplicationPart part,
                                               DockPosition? dockPosition, string title, string target, RadPane sourcePane)
        {
            // A null dock position falls back to the part's own default, so the checks below
            // always see a value.
            if (dockPosition == null)
            {
                dockPosition = part.DefaultDockPosition;
            }

            // With no container, or when a Window position is requested, the part is shown in a
            // modal dialog instead of being docked.
            if (container == null || dockPosition == DockPosition.Window)
            {
                var window = new ModalWindow();
                // bind the title of the content to the title of the window
                BindingOperations.SetBinding(window, ModalWindow.TitleProperty, new Binding("Content.Header") { Source = window });

                // The part's OnClosed runs when the modal window closes, because no container
                // exists here to do it.
                window.Closed += delegate(object s, WindowClosedEventArgs e)
                                     {
                                         var closedWindow = s as ModalWindow;
                                         if (closedWindow != null)
                                         {
                                             var ap = closedWindow.Content as ApplicationPart;
                                             if (ap != null)
                                             {
                                                 ap.OnClosed();
                                             }
                                         }
                                     };
                // A NaN width or height leaves that dimension at the window's own default.
                Size modalWindowSize = part.GetDefaultWindowSize();
                if (!double.IsNaN(modalWindowSize.Width))
                {
                    window.Width = modalWindowSize.Width;
                }

                if (!double.IsNaN(modalWindowSize.Height))
                {
                    window.Height = modalWindowSize.Height;
                }

                // Attaching the binding lets hyperlinks inside the modal window open further parts
                // through this class.
                window.AddCommandBinding(OpenApplicationPartBinding);

                window.Content = part;

                // Subscribers receive the window after it is sized and filled but before
                // ShowDialog blocks, so they can still adjust it.
                EventAggregator.Instance.GetEvent<PrepareWindowEvent>().Publish(new PrepareWindowEventArgs(window));

                window.ShowDialog();
            }
            else
            {
                container.Open(part, (DockPosition)dockPosition, target, title, sourcePane); // dockPosition is ensured to be not NULL at this point
            }
        }
    }
}
