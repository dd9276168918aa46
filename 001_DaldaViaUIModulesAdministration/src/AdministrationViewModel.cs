/*
 * Holds the administration module's state and its commands for opening files from disk. Each open
 * method shows a file dialog. On confirmation it gets an editor view from the composition catalog,
 * binds the view to the connection currently selected in the object explorer and loads the file
 * into it. It then publishes the view on AddWindowEvent, where AdministrationView docks it. A
 * Loaded handler focuses each view once it is in the visual tree.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel.Composition;
using System.IO;
using DaldaVia.Data;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Properties;
using DaldaVia.UI.Modules.Administration.Events;

namespace DaldaVia.UI.Modules.Administration
{
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class AdministrationViewModel : ViewModel
	{
		EntityObject module;
		AdministrationModule administrationModule;

		public AdministrationViewModel()
		{

		}

		/// <summary>
		/// Must be set before any open method runs, because they read the selected connection
		/// through it.
		/// </summary>
		public AdministrationModule AdministrationModule
		{
			get { return administrationModule; }
			set
			{
				if (administrationModule != value)
				{
					administrationModule = value;
					OnPropertyChanged("AdministrationModule");
				}
			}
		}

		/// <summary>
		/// AdministrationView evaluates this entity's friendly-name expression to build the shell
		/// title.
		/// </summary>
		public EntityObject Module
		{
			get { return module; }
			set
			{
				if (module != value)
				{
					module = value;
					OnPropertyChanged("Module");
				}
			}
		}		

		public void OpenTCQLStatement()
		{
			Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
			dialog.AddExtension = true;
			dialog.DefaultExt = ".tcql";
			dialog.Filter = Resources.Administration_OpenTCQLFilter;
			dialog.Title = Resources.Administration_OpenTCQLTitle;

			var result = dialog.ShowDialog();
			string filename = dialog.FileName;

			// ShowDialog returns false or null on cancel; only true opens a document.
			if ((result.HasValue) && (result == true))
			{
				var dataContextConnection = this.AdministrationModule.ObjectExplorer.ViewModel.SelectedDataContextConnection;

				var document = CompositionCatalog.Current.GetExportedValue<TcqlView>();
				// The view gets its connection and file before it is published, so it is filled
				// when AdministrationView docks it.
				document.ViewModel.DataContextConnection = dataContextConnection;
				document.Loaded += (o, e) =>
				{
					((TcqlView)o).Focus();
				};
				document.ViewModel.OpenFile(filename);
				EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(document);
			}
		}

		public void OpenPythonScript()
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.AddExtension = true;
            // Several scripts can be chosen; each file gets its own ScriptView and pane.
            dialog.Multiselect = true;
			dialog.DefaultExt = ".py";
			dialog.Filter = Resources.Administration_OpenPythonFilter;
			dialog.Title = Resources.Administration_OpenPythonTitle;

			var result = dialog.ShowDialog();
			if ((result.HasValue) && (result == true))
			{
			    foreach (string filename in dialog.FileNames)
			    {
			        var dataContextConnection = this.AdministrationModule.ObjectExplorer.ViewModel.SelectedDataContextConnection;

			        var document = CompositionCatalog.Current.GetExportedValue<ScriptView>();
			        document.ViewModel.DataContextConnection = dataContextConnection;
			        document.Loaded += (o, e) => { ((ScriptView) o).Focus(); };
			        document.ViewModel.OpenFile(filename);
			        EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(document);
			    }
			}
		}

		public void Open()
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.AddExtension = true;
			dialog.DefaultExt = ".tcql";
			dialog.Filter = Resources.Administration_OpenFileFilter;
			dialog.Title = Resources.Administration_OpenFileTitle;

			var result = dialog.ShowDialog();
			string filename = dialog.FileName;

			if ((result.HasValue) && (result == true))
			{
				var dataContextConnection = this.AdministrationModule.ObjectExplorer.ViewModel.SelectedDataContextConnection;
				// Routing uses an exact, case-sensitive comparison of the extension: "a.tcql"
				// opens a TcqlView, "a.py" opens a ScriptView, and "A.PY" or any other extension
				// opens nothing.
				if (Path.GetExtension(filename).Equals(".tcql"))
				{
					var document = CompositionCatalog.Current.GetExportedValue<TcqlView>();
					// Here the view is set up through Prepare with the connection, whereas the
					// dedicated open methods assign DataContextConnection directly.
					document.ViewModel.Prepare(dataContextConnection);
					document.Loaded += (o, e) =>
					{
						((TcqlView)o).Focus();
					};
					document.ViewModel.OpenFile(filename);
					EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(document);
				}
				else if (Path.GetExtension(filename).Equals(".py"))
				{
					var document = CompositionCatalog.Current.GetExportedValue<ScriptView>();
					document.ViewModel.Prepare(dataContextConnection);
					document.Loaded += (o, e) =>
					{
						((ScriptView)o).Focus();
					};
					document.ViewModel.OpenFile(filename);
					EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(document);
				}
				else if (Path.GetExtension(filename).Equals(".xaml"))
				{
					// An installation group: its features are installed or removed from the editor.
					var document = CompositionCatalog.Current.GetExportedValue<InstallationGroupView>();
					var viewModel = (InstallationGroupViewModel)document.Model;
					viewModel.Prepare(dataContextConnection);
					viewModel.OpenFile(filename);
					EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(document);
				}
			}
		}
	}
}
