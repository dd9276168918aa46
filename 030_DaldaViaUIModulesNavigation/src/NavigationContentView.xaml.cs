using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.Data.Security;
using DaldaVia.Data.DataModel;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Modules.Navigation.Properties;
using DaldaVia.UI.Shell;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using Telerik.Windows.Controls.Docking;
using System.ComponentModel.Design;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.Events;
using DaldaVia.Windows.Controls.ModelEntityControls;
using DockPosition = DaldaVia.Data.DataModel.View.DockPosition;

namespace DaldaVia.UI.Modules.Navigation
{
	/// <summary>
	/// Interaction logic for NavigationContentView.xaml.
	/// </summary>
	[Export, PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class NavigationContentView : ModuleView, INotifyPropertyChanged, IApplicationPartContainer
	{
		private NavigationContentViewModel contentViewModel;
        private DateTime lastPaneOpenTime = DateTime.MinValue;
        private RadPane lastOpenedPane;
		private CommandBinding closeCommandBinding;

		/// <summary>
		/// Initializes a new instance of the <see cref="NavigationContentView"/> class.
		/// </summary>
		/// <param name="model">The model.</param>
		[ImportingConstructor]
		public NavigationContentView(NavigationContentViewModel model)
		{


			// The context menu template binds its header to "CloseTab" with DynamicResource, so it
			// resolves from this view's resources. The header is the label followed directly by
			// the shortcut text, with no separator added.
			Resources.Add("CloseTab",  Properties.Resources.NavigationModule_CloseTab + Properties.Resources.NavigationModule_CloseTabShortcut);
			
			this.contentViewModel = model;
			// The model is set before InitializeComponent so bindings in the XAML see it from the
			// start.
			DataContext = model;
			InitializeComponent();
            // Handlers are attached only after InitializeComponent, because DockSite and the other
            // named elements are assigned there.
            DockSite.PreviewClose += this.DockSite_PreviewClose;
            DockSite.Close += DockSite_Close;
            DockSite.PreviewShowCompass += (sender, e) => 
            { 
                // While dragging over no pane group, all four side indicators are hidden. Only the
                // center indicator of the compass stays offered.
                if (e.TargetGroup == null) 
                {
                    e.Compass.IsLeftIndicatorVisible = false;
                    e.Compass.IsRightIndicatorVisible = false;
                    e.Compass.IsTopIndicatorVisible = false;
                    e.Compass.IsBottomIndicatorVisible = false;
                }
            };
			DockSite.ActivePaneChanged += delegate(object s, ActivePangeChangedEventArgs e)
			{
				// The shell title becomes "<module name> - <pane title>". For example, module
				// "Time" and pane "Bookings" give "Time - Bookings". A null module name gives " -
				// Bookings".
				if (e.NewPane != null)
				{
					var shellView = CompositionCatalog.Current.GetExportedValue<ShellView>();
					var environment = contentViewModel.NavigationViewModel.SelectedDataContextConnection.DataContext.Environment;
                    var displayNameResult = ExpressionCompiler.EvaluateOptionalExpression(contentViewModel.NavigationViewModel.Module, "SYS_UIModuleInvariantFriendlyName", environment);
                    shellView.Model.CurrentModuleTitle = (displayNameResult == null ? string.Empty : displayNameResult.ToString()) + " - " + e.NewPane.Title;
				}

				// Commands go to the active pane. With no active pane the command target falls
				// back to the default.
				if (e.NewPane != null)
				{
					contentViewModel.NavigationViewModel.CommandTarget = e.NewPane;
				}
				else
				{
					contentViewModel.NavigationViewModel.ResetToDefaultCommandTarget();
				}
			};

			this.ContentViewModel.OpenTabEvent += delegate(object sender, TabOpenEventArgs e)
			{
				this.Open(e.Control, e.DockPosition, e.Target, e.Title, e.SourcePane);
			};

			// Until this assignment OpenApplicationPart is null, and the view model cannot execute
			// navigation commands.
			this.ContentViewModel.OpenApplicationPart = ExecuteNavigationCommand;

            this.DockSite.ActivePaneChanged += (sender, e) =>
                {
                    // A pane that Open added less than 50 ms ago and that is deactivated at once
                    // gets focus and activation back, so the pane just opened stays active.
                    if (DateTime.Now.Subtract(lastPaneOpenTime) < new TimeSpan(0, 0, 0, 0, 50) && e.OldPane == lastOpenedPane)
                    {
                        lastOpenedPane.Focus();
                        DockSite.ActivePane = lastOpenedPane;
                    }

                    // This runs on every activation change. It does nothing when no pane ends up
                    // active.
                    SetFocusToFirstInputControl();
                };

            this.DockSite.KeyDown += (sender, e) =>
                {
                    if (e.Key == Key.F4 || e.Key == Key.W)
                    {
                        // Modifiers must be exactly Control, so Ctrl+Shift+W or Ctrl+Alt+F4 do not
                        // hide the pane.
                        if (Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            RadPane paneToClose = DockSite.ActivePane;
                            if (paneToClose != null)
                            {
                                paneToClose.IsHidden = true;

                                // After hiding, focus moves to whichever pane the docking control
                                // has made active, and then to its first input control.
                                if (DockSite.ActivePane != null)
                                {
                                    DockSite.ActivePane.Focus();
                                    SetFocusToFirstInputControl();
                                }
                            }
                        }
                    }
                };
		}

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Gets or sets the model.
		/// </summary>
		public NavigationContentViewModel ContentViewModel
		{
			get { return this.contentViewModel; }
			set { this.contentViewModel = value; }
		}

		/// <summary>
		/// Opens a new tab.
		/// </summary>
		/// <param name="control">The control to place in the tab.</param>
		/// <param name="dockPosition">The position at which to dock the new tab.</param>
		/// <param name="target">The target to open the tab in. This is either the full path to the tab in case
		/// that dock position is relative to the path, or the tag name of the tab that should be split for the
		/// other postion options.</param>
		/// <param name="title">The title of the tab.</param>
		/// <param name="sourcePane">The source pane that is used when DockPosition is relative to the source pane.</param>
		public void Open(Control control, DockPosition dockPosition, string target, string title, RadPane sourcePane)
		{
			// With InSourcePane the given source pane is used as is. Otherwise the first pane in
			// SplitContainer whose Tag text equals target is reused. A null or empty target never
			// matches, so a new pane is created.
			RadPane tab = null;
			// If dockposition is relative to the source, select the source pane. Otherwise try to find the target pane with the tag target.
			if (dockPosition == DockPosition.InSourcePane)
			{
				tab = sourcePane;
			}
			else if (!String.IsNullOrEmpty(target))
			{			
				tab = SplitContainer.ChildrenOfType<RadPane>().FirstOrDefault(p => p.Tag != null && p.Tag.ToString() == target);
			}

			ApplicationPart applicationPart = control as ApplicationPart;

			// If there is no tab found, create a new one.
			if (tab == null)
			{
				// Insert a new tab.
				if (dockPosition != DockPosition.New && dockPosition != DockPosition.InSourcePane)
				{
					// A control that is itself a RadPane is docked directly. Anything else is
					// wrapped in a DocumentView that takes the title, the close context menu and
					// the control's command bindings, so those commands also work with focus on
					// the tab.
					if (control is RadPane)
					{
						tab = control as RadPane;
					}
					else
					{
						// Else wrap the control in a TabItem.
						DocumentView tabItem = new DocumentView();
						// Content that is not an ApplicationPart gets no data context connection.
						tabItem.Model.DataContextConnection = applicationPart != null ? applicationPart.DataContextConnection : null;
						tabItem.Model.Title = title;
						tabItem.Content = control;
                        tabItem.ContextMenuTemplate = (DataTemplate)Resources["ContextMenuTemplate"];
						tabItem.CommandBindings.Clear();

						foreach (CommandBinding commandBinding in control.CommandBindings.Cast<CommandBinding>())
						{
							tabItem.CommandBindings.Add(commandBinding);
						}

						tab = tabItem;
					}
					
					// Set the tag to the name of the tab so we can find it back later.
					if (!String.IsNullOrEmpty(target))
					{
						// The tag is what the lookup above matches on. A later open with the same
						// target replaces this pane's content instead of adding a pane.
						tab.Tag = target;
					}

                    // Bottom and any position not listed add the pane as a tab (Center). Only
                    // BottomDocked docks it to the bottom edge.
                    Telerik.Windows.Controls.Docking.DockPosition paneDockPosition = Telerik.Windows.Controls.Docking.DockPosition.Center;
                    switch (dockPosition)
                    {
                        case DockPosition.Top:
                            paneDockPosition = Telerik.Windows.Controls.Docking.DockPosition.Top;
                            break;
                        case DockPosition.Bottom:
                            paneDockPosition = Telerik.Windows.Controls.Docking.DockPosition.Center;
                            break;
                        case DockPosition.Right:
                            paneDockPosition = Telerik.Windows.Controls.Docking.DockPosition.Right;
                            break;
                        case DockPosition.Left:
                            paneDockPosition = Telerik.Windows.Controls.Docking.DockPosition.Left;
                            break;
                        case DockPosition.BottomDocked:
                            paneDockPosition = Telerik.Windows.Controls.Docking.DockPosition.Bottom;
                            break;
                    }

                    tab.CanUserPin = false;

					// Try to find the active tabgroup. If not found, use the outer tabgroup.
					var group = SplitContainer.EnumeratePanes().FirstOrDefault(p => p.IsActive);
					if (group != null)
					{
                        group.PaneGroup.AddItem(tab, paneDockPosition);
					}
					else
					{
                        PaneGroup.AddItem(tab, paneDockPosition);
					}
					
					// Select the new tab and give it focus.
					tab.IsSelected = true;
					tab.Focus();
                    DockSite.ActivePane = tab;
				}
			}
			else
			{
                var tabItem = tab as DocumentView;
                if (tabItem != null)
                {
                    tabItem.Model.Title = title;
                    tabItem.CommandBindings.Clear();
                }

				// Close the current control.
                var appPart = tab.Content as ApplicationPart;

                if (appPart != null)
                {
                    appPart.OnClosed();
                }

				tab.Content = null;

                // Clearing ActivePane first makes the assignment below a real change, so the
                // activation handlers run again for the reused pane.
                DockSite.ActivePane = null;

				// Insert a new control into the tab.
				tab.Content = control;

                // Bindings of the previous content are dropped and only the new control's bindings
                // are copied onto the pane.
                tab.CommandBindings.Clear();

                // The focus of the RadPane is managed automatically by RadDocking. Manually request the focus chage 
                // of the added window, to prevent selecting an previously selected item on the same UserControl.
                foreach (CommandBinding commandBinding in control.CommandBindings.Cast<CommandBinding>())
                {
                    tab.CommandBindings.Add(commandBinding);
                }

                tab.IsSelected = true;
                tab.Focus();
                DockSite.ActivePane = tab;
			}

            // These two fields feed the 50 ms check in the ActivePaneChanged handler.
            this.lastOpenedPane = tab;
            this.lastPaneOpenTime = DateTime.Now;
		}

		/// <summary>
		/// Called when the module needs to unload.
		/// </summary>
		public void OnClose()
		{
            // After this, the view no longer consults OnClosing of the hosted ApplicationParts.
            this.DockSite.PreviewClose -= DockSite_PreviewClose;

			// From here on ContentViewModel is null, and the view cannot be used again because its
			// named elements are released below.
			this.contentViewModel = null;

			this.DockSite.Items.Clear();
			PaneGroup.Items.Clear();

			this.Content = null;
			this.DockSite = null;
			this.PaneGroup = null;
		}

		/// <summary>
		/// Executes the navigation command within the module.
		/// </summary>
		/// <param name="navigationCommand">The navigation command to execute.</param>
		/// <param name="dataContextConnection">The data context connection.</param>
		/// <param name="newTab">if set to <c>true</c> a new tab will be opened.</param>
		public void ExecuteNavigationCommand(EntityObject navigationCommand, UI.Common.DataContextConnection dataContextConnection, bool newTab)
		{
			// Commands without ApplicationPartTypeName do nothing.
			if (navigationCommand.GetMember("ApplicationPartTypeName") != null)
			{
				string applicationPartName = navigationCommand.GetMember("ApplicationPartTypeName").ToString();

				// The export is matched by the string form of its metadata type against the stored
				// name. The first match wins.
				Lazy<ApplicationPart, ApplicationPartMetadata> applicationPart = CompositionCatalog.Current.GetExports<ApplicationPart, ApplicationPartMetadata>().FirstOrDefault(e => e.Metadata.Type.ToString() == applicationPartName);

				if (applicationPart != null)
				{
					ConfigurationViewModel applicationPartConfiguration = ConfigurationViewModel.DeserializeConfigurationViewModel(navigationCommand, applicationPart.Metadata.ApplicationPartConfigurationType);

					Permission failingPermission = null;

					// A missing configuration counts as denied and shows the generic message. A
					// failing permission shows its own localized message in the current UI
					// culture.
					if (applicationPartConfiguration != null)
					{
						failingPermission = applicationPartConfiguration.FailingPermission(dataContextConnection.DataContext);
					}

					if (applicationPartConfiguration != null && failingPermission == null)
					{
						applicationPart.Value.DataContextConnection = dataContextConnection;

						applicationPart.Value.Loaded += delegate(object o, RoutedEventArgs e)
						{
							((ApplicationPart)o).Focus();
						};				

						applicationPart.Value.LoadConfiguration(applicationPartConfiguration);
						
						// Publish an event for other (application) modules.
						bool isDialogWindow = applicationPart.Value is NamedForm;
                        // With newTab the command's Target is ignored. An empty Target is passed
                        // as null.
                        string target = newTab ? null : (String)navigationCommand.GetMember("Target");
                        target = (String.IsNullOrEmpty(target)) ? null : target;
                        var nameResult = ExpressionCompiler.EvaluateOptionalExpression(navigationCommand, "NavigationCommandInvariantFriendlyName", dataContextConnection.DataContext.Environment);
                        string title = nameResult != null ? nameResult.ToString() : "(null)";
						EventAggregator.Instance.GetEvent<OpenApplicationPartEvent>().Publish(new OpenApplicationPartEventArgs(isDialogWindow ? null : this, applicationPart.Value, isDialogWindow ? (DockPosition?)null : DockPosition.Bottom, title, target, null));
					}
					else
					{
						if (failingPermission == null)
						{
							ErrorDialog.ShowMessage(Properties.Resources.Navigation_PermissionOnCommandDenied);
						}
						else
						{
							ErrorDialog.ShowMessage(dataContextConnection.DataContext.Localizer.GetLocalizedMessage(failingPermission, System.Threading.Thread.CurrentThread.CurrentUICulture));
						}
					}
				}
				else
				{
					// An unknown type name is only logged, and the user sees no message.
					Logger.Write(DaldaVia.Common.LogLevel.Error, string.Format("Could not find application part: {0}", applicationPartName));
				}
			}
		}

        /// <summary>
        /// Called when a property value is changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed.</param>
        protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

        private void DockSite_PreviewClose(object sender, StateChangeEventArgs e)
        {
            // OnClosing is asked for every pane. One refusal cancels the close for all panes in
            // the event.
            foreach (var pane in e.Panes)
            {
                ApplicationPart applicationPart = pane.Content as ApplicationPart;

                // Cancel the close event if the view should not be closed.
                if (applicationPart != null && !applicationPart.OnClosing())
                {
                    e.Handled = true;
                }
            }
        }

        private void DockSite_Close(object sender, StateChangeEventArgs e)
        {
            foreach (var pane in e.Panes)
            {
                ContentControl tabpane = pane;

                DocumentView tabItem = tabpane as DocumentView;
                if (tabItem != null)
                {
                    tabItem.OnClosed();
                }

                tabpane.Content = null;

                // If the closed pane was the command target, the target falls back to the default
                // so commands do not go to a closed pane.
                if (tabpane == ContentViewModel.NavigationViewModel.CommandTarget)
                {
                    contentViewModel.NavigationViewModel.ResetToDefaultCommandTarget();
                }
            }
        }

        private void SetFocusToFirstInputControl()
        {
            if (DockSite.ActivePane != null)
            {
                UIElement content = DockSite.ActivePane.Content as UIElement;
                if (content != null)
                {
                    UIElement firstElem = content.GetFirstInputControl();

                    if (firstElem != null)
                    {
                        firstElem.Focus();
                    }
                }
            }
        }
	}
}
