/*
 * Hosts the administration module's docked panes. Windows published on AddWindowEvent are docked
 * into the group of the active pane and made active; non-pane controls passed to Open are first
 * wrapped in a DocumentView. RemoveWindowEvent or the docking Close event tears a pane down. Each
 * change of active pane rebuilds the shell title and points the object explorer's command target
 * at the pane's content, so commands reach the focused editor. Open records the pane it last
 * opened and when, so an activation change that moves away from that pane within 50 ms is
 * reversed. Closing goes through DocumentView.OnClosing, which can cancel, and then through
 * OnClosed and release of the content.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Shell;
using DaldaVia.UI.Modules.Administration.Events;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using Telerik.Windows.Controls.Docking;
using DockPosition = DaldaVia.Data.DataModel.View.DockPosition;

namespace DaldaVia.UI.Modules.Administration
{
	/// <summary>
	/// Interaction logic for AdministrationView.xaml
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public partial class AdministrationView : ModuleView, INotifyPropertyChanged, DaldaVia.Windows.Controls.IApplicationPartContainer
	{
		AdministrationViewModel model;
		/// <summary>
		/// Set by Open together with lastOpenedPane. The second ActivePaneChanged handler compares
		/// against both to undo a deactivation that comes right after opening.
		/// </summary>
		DateTime lastPaneOpenTime = DateTime.MinValue;
		RadPane lastOpenedPane = null;

		[ImportingConstructor]
		public AdministrationView(AdministrationViewModel model)
		{
			InitializeComponent();

			DataContext = model;
			this.model = model;

			// The view is exported Shared, so this one instance receives every add and remove
			// request published on the aggregator.
			EventAggregator.Instance.GetEvent<AddWindowEvent>().Subscribe(AddWindow);
			EventAggregator.Instance.GetEvent<RemoveWindowEvent>().Subscribe(ClosePane);

			DockSite.PreviewClose += DockSite_PreviewClose;
			DockSite.Close += DockSite_Close;

			DockSite.PreviewShowCompass += (sender, e) =>
			{
				// When the drag is not over a pane group, all four side indicators of the compass
				// are hidden.
				if ((e.TargetGroup == null))
				{
					e.Compass.IsLeftIndicatorVisible = false;
					e.Compass.IsRightIndicatorVisible = false;
					e.Compass.IsTopIndicatorVisible = false;
					e.Compass.IsBottomIndicatorVisible = false;
				}
			};

			DockSite.ActivePaneChanged += (s, e) =>
			{
				UpdateWindowTitle(e.NewPane);

				if (e.NewPane != null)
				{
					// Content that is a UIElement becomes the command target, so routed commands
					// reach the editor itself; any other content falls back to the pane.
					if (e.NewPane.Content is UIElement)
					{
						this.model.AdministrationModule.ObjectExplorer.ViewModel.CommandTarget = (e.NewPane.Content as UIElement);
					}
					else
					{
						this.model.AdministrationModule.ObjectExplorer.ViewModel.CommandTarget = e.NewPane;
					}
				}
				else
				{
					this.model.AdministrationModule.ObjectExplorer.ViewModel.ResetToDefaultCommandTarget();
				}
			};

			DockSite.ActivePaneChanged += (sender, e) =>
			{
				// Example: Open records time t. If at t+20 ms the active pane moves away from
				// lastOpenedPane, that pane is focused and made active again. At t+60 ms, or when
				// a different pane loses activation, the change stands.
				if (lastOpenedPane != null && DateTime.Now.Subtract(lastPaneOpenTime) < new TimeSpan(0, 0, 0, 0, 50) && e.OldPane == lastOpenedPane)
				{
					lastOpenedPane.Focus();
					DockSite.ActivePane = lastOpenedPane;
				}

				SetFocusToFirstInputControl();
			};

			DockSite.KeyDown += (sender, e) =>
			{
				// Ctrl+F4 and Ctrl+W hide the active pane. Modifiers must be exactly Control, so
				// Ctrl+Shift+W does nothing.
				if ((e.Key == Key.F4) || (e.Key == Key.W))
				{
					if (Keyboard.Modifiers == ModifierKeys.Control)
					{
						RadPane pane = DockSite.ActivePane;
						if (pane != null)
						{
							pane.IsHidden = true;

							// After hiding, the docking may have chosen another active pane; focus
							// then moves to that pane's first input control.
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

		public event PropertyChangedEventHandler PropertyChanged;

		public AdministrationViewModel Model
		{
			get { return model; }
			set
			{
				if (model != value)
				{
					model = value;
					OnPropertyChanged("Model");
				}
			}
		}

		/// <summary>
		/// Opens a new window.
		/// </summary>
		public void AddWindow(RadPane window)
		{
			UpdateWindowTitle(window);
			// An empty target skips the lookup, so each call adds a pane. The window is a RadPane
			// and is docked as is, so the empty title is never applied to it.
			Open(window, DockPosition.Fill, String.Empty, String.Empty, null);
		}

		/// <summary>
		/// Opens a new window in a specified position.
		/// </summary>
		/// <param name="control">the control or ModuleView</param>
		public void Open(Control control, DockPosition dockPosition, string target, string title, RadPane sourcePane)
		{
			// A non-empty target identifies a reusable pane by its Tag. A match gets the new
			// content and title instead of a new pane being created.
			RadPane existingPane = null;
			if (!String.IsNullOrEmpty(target))
			{
				existingPane = SplitContainer.ChildrenOfType<RadPane>().FirstOrDefault(p => p.Tag != null && p.Tag.ToString() == target);
			}

			ApplicationPart part = control as ApplicationPart;

			var newTitle = title;
			// The connection name is prefixed, e.g. connection "Prod" and title "Users" give "Prod
			// - Users".
			if (part != null && part.DataContextConnection != null)
			{
				newTitle = part.DataContextConnection.Name + " - " + newTitle;
			}

			// With no reusable pane and position Pop, nothing is docked, but lastOpenedPane is
			// still overwritten, with null.
			if (existingPane == null)
			{
				// Open a new window
				if (dockPosition != DockPosition.Pop)
				{
					if (control is RadPane)
					{
						existingPane = control as RadPane;
					}
					else
					{
						// The wrapper's own command bindings are replaced by the control's, so
						// commands routed to the pane resolve to the control's handlers.
						var document = new DocumentView();
						document.Model.Title = newTitle;
						document.Content = control;

						document.CommandBindings.Clear();
						foreach (CommandBinding commandBinding in control.CommandBindings.Cast<CommandBinding>())
						{
							document.CommandBindings.Add(commandBinding);
						}
						existingPane = document;
					}

					if (!String.IsNullOrEmpty(target))
					{
						existingPane.Tag = target;
					}

					// Center is the default, so Fill and any position without a case dock at
					// Center.
					var newPosition = Telerik.Windows.Controls.Docking.DockPosition.Center;
					switch (dockPosition)
					{
						case DockPosition.Left:
							{
								newPosition = Telerik.Windows.Controls.Docking.DockPosition.Left;
								break;
							}

						case DockPosition.Fill:
							{
								newPosition = Telerik.Windows.Controls.Docking.DockPosition.Center;
								break;
							}

						case DockPosition.Right:
							{
								newPosition = Telerik.Windows.Controls.Docking.DockPosition.Right;
								break;
							}

						case DockPosition.Bottom:
							{
								newPosition = Telerik.Windows.Controls.Docking.DockPosition.Bottom;
								break;
							}

						case DockPosition.Top:
							{
								newPosition = Telerik.Windows.Controls.Docking.DockPosition.Top;
								break;
							}
					}

					// The pane goes into the group of the currently active pane under
					// SplitContainer if there is one, otherwise into the root PaneGroup.
					var activePane = SplitContainer.EnumeratePanes().FirstOrDefault(p => p.IsActive);
					if (activePane != null)
					{
						activePane.PaneGroup.AddItem(existingPane, newPosition);
					}
					else
					{
						PaneGroup.AddItem(existingPane, newPosition);
					}

					// The pane is selected, focused and set as ActivePane, so the
					// ActivePaneChanged handlers run for it.
					existingPane.IsSelected = true;
					existingPane.Focus();
					DockSite.ActivePane = existingPane;
				}
			}
			else
			{
				existingPane.Title = newTitle;
				existingPane.Content = control;
				existingPane.IsSelected = true;
				existingPane.Focus();
				DockSite.ActivePane = existingPane;
			}

			// Recorded for the 50 ms re-activation check in the constructor.
			lastOpenedPane = existingPane;
			lastPaneOpenTime = DateTime.Now;
		}

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		protected void UpdateWindowTitle(RadPane pane)
		{
			try
			{
				var shellView = CompositionCatalog.Current.GetExportedValue<ShellView>();
				var dataContextConnection = model.AdministrationModule.ObjectExplorer.ViewModel.SelectedDataContextConnection;
				// The title is the module's evaluated friendly-name expression plus " - " and the
				// pane title; for a null pane only the module part remains.
				var title = ExpressionCompiler.EvaluateOptionalExpression(model.Module, "SYS_UIModuleInvariantFriendlyName", dataContextConnection.DataContext.Environment);

				shellView.Model.CurrentModuleTitle = (title != null ? title.ToString() : string.Empty) + (pane != null ? (" - " + pane.Title) : string.Empty);
			}
			catch (Exception e)
			{
				// Any failure, such as no selected connection, is logged instead of thrown, so a
				// title problem does not break pane handling.
				Logger.Write(LogLevel.Fatal, e, "Could not update window title.");
			}
		}

		private void DockSite_PreviewClose(object sender, StateChangeEventArgs e)
		{
			foreach (RadPane pane in e.Panes)
			{
				DocumentView documentView = pane as DocumentView;
				if (documentView != null)
				{
					// If one DocumentView refuses, Handled becomes true and the whole batch stays
					// open, but every pane is still asked.
					if (!documentView.OnClosing())
					{
						e.Handled = true;
					}
				}
			}
		}

		private void ClosePane(RadPane pane)
		{
			var objectExplorer = Model.AdministrationModule.ObjectExplorer.ViewModel;
			// When the closing pane or its content is the explorer's command target, the target is
			// reset before the pane goes away.
			if (pane.Content == objectExplorer.CommandTarget || pane == objectExplorer.CommandTarget)
			{
				objectExplorer.ResetToDefaultCommandTarget();
			}

			// A DocumentView does its cleanup in OnClosed. Other panes notify their
			// ApplicationPart content and are removed from the docking explicitly.
			DocumentView documentView = pane as DocumentView;
			if (documentView != null)
			{
				documentView.OnClosed();
			}
			else
			{
				ApplicationPart part = pane.Content as ApplicationPart;
				if (part != null)
				{
					part.OnClosed();
				}
				pane.RemoveFromParent();
			}
			// Clearing Content detaches the control from the pane.
			pane.Content = null;
		}

		private void DockSite_Close(object sender, StateChangeEventArgs e)
		{
			foreach (RadPane pane in e.Panes)
			{
				ClosePane(pane);
			}

			// Once no panes remain, the title falls back to the module name alone.
			if (DockSite.Panes.Count() == 0)
			{
				UpdateWindowTitle(null);
			}
		}

		/// <summary>
		/// Focuses the first input control inside the active pane's content. It does nothing when
		/// there is no active pane, the content is not a UIElement, or no input control is found.
		/// </summary>
		private void SetFocusToFirstInputControl()
		{
			if (DockSite.ActivePane != null)
			{
				UIElement content = (DockSite.ActivePane.Content as UIElement);
				if (content != null)
				{
					UIElement control = content.GetFirstInputControl();
					if (control != null)
					{
						control.Focus();
					}
				}
			}
		}
	}
}
