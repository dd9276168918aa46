using System;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Data;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.Events;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.UI.Modules.Navigation
{
	/// <summary>
	/// Provides the content ViewModel for the Navigation.
	/// </summary>
	[Export, PartCreationPolicy(CreationPolicy.NonShared)]
	public class NavigationContentViewModel : ViewModel
	{
		#region Fields
		private NavigationViewModel navigationViewModel;
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="NavigationContentViewModel"/> class.
		/// </summary>
		public NavigationContentViewModel()
		{
			
		}

		#endregion

		#region Events
		/// <summary>
		/// Occurs when the content need to open new tab.
		/// </summary>
		public event EventHandler<TabOpenEventArgs> OpenTabEvent;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the OpenAppliactionPart action.
		/// </summary>
		public Action<EntityObject, UI.Common.DataContextConnection, bool> OpenApplicationPart { get; set; }

		/// <summary>
		/// Gets or sets the module ViewModel.
		/// </summary>
		public NavigationViewModel NavigationViewModel 
		{ 
			get { return navigationViewModel; }
			set
			{
				if (navigationViewModel != value)
				{
					navigationViewModel = value;
					// PropertyChanged is raised only on an actual change. Assigning the same
					// instance again raises nothing.
					OnPropertyChanged("NavigationViewModel");
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Opens a new tab.
		/// </summary>
		/// <param name="control">The control to place in the tab.</param>
		/// <param name="dockPosition">The position at which to dock the new tab.</param>
		/// <param name="target">The target to open the tab in. This is either the full path to the tab in case
		/// that dock position is relative to the path, or the tag name of the tab that should be split for the
		/// other postion options.</param>
		/// <param name="title">The title of the tab.</param>
		/// <param name="sourcePane">The source pane that is used when DockPosition is relative to source pane.</param>
		public void OpenTab(Control control, DockPosition dockPosition, string target, string title, RadPane sourcePane)
		{
			// This method does not open anything itself. It raises OpenTabEvent, which
			// NavigationContentView handles by calling its Open. With no subscriber the request is
			// dropped.
			OnOpenTabEvent(control, dockPosition, target, title, sourcePane);
		}

		/// <summary>
		/// Executes the navigation command.
		/// </summary>
		/// <param name="entityObject">The command to execute.</param>
		/// <param name="dataContextConnection">The data context connection.</param>
		/// <param name="newTab">if set to <c>true</c> a new tab will be opened.</param>
		public void ExecuteNavigationCommand(EntityObject entityObject, UI.Common.DataContextConnection dataContextConnection, bool newTab)
		{
			// OpenApplicationPart is assigned in the NavigationContentView constructor. If it is
			// null, this call throws NullReferenceException.
			this.OpenApplicationPart(entityObject, dataContextConnection, newTab);
		}

		/// <summary>
		/// Called when opening a tab.
		/// </summary>
		/// <param name="control">The control to place in the tab.</param>
		/// <param name="dockPosition">The position at which to dock the new tab.</param>
		/// <param name="target">The target to open the tab in. This is either the full path to the tab in case
		/// that dock position is relative to the path, or the tag name of the tab that should be split for the
		/// other postion options.</param>
		/// <param name="title">The title of the tab.</param>
		/// <param name="sourcePane">The source pane that is used when DockPosition is relative to the source pane.</param>
		protected virtual void OnOpenTabEvent(Control control, DockPosition dockPosition, string target, string title, RadPane sourcePane)
		{
			// With no subscriber nothing happens. The event arguments carry all five parameters
			// unchanged, including a null source pane or target.
			if (OpenTabEvent != null)
			{
				OpenTabEvent(this, new TabOpenEventArgs() { Control = control, DockPosition = dockPosition, Target = target, Title = title, SourcePane = sourcePane });
			}
		}
		#endregion
	}
}
