/*
 * View model for the options dialog. It collects every composed OptionPage, sorted by title,
 * wrapped in containers. It keeps the selected page and lets the selection move only when there is
 * no validation error. Save calls each page's Save, persists the application settings once, and
 * warns when any page asks for a restart.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Options;
using DaldaVia.UI.Shell.Properties;

namespace DaldaVia.UI.Shell.Options
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export]
	public class OptionViewModel : ViewModel
	{
		private IEnumerable<OptionPageContainer> pages;
		private OptionPageContainer selectedPage;
		private ICommand submitDialogCommand;

		public OptionViewModel()
		{
			// ToList materialises the pages once, so Count and First below, and later reads, don't
			// query the composition catalog again.
			this.Pages = CompositionCatalog
				.Current
				.GetExportedValues<OptionPage>()
				.OrderBy(op => op.Title)
				.Select(o => new OptionPageContainer(o.Title, o))
				.ToList();

			if (this.Pages.Count() > 0)
			{
				this.SelectedPage = this.Pages.First();
			}

			// The Executed handler is empty and CanExecute is always true, so the bound command is
			// enabled but does nothing through this binding.
			this.ShowSignalCleanupDialogCommandBinding = new CommandBinding(DaldaViaCommands.ShowSignalCleanupDialog, (o, e) => {}, (o, e) =>
				{
					e.CanExecute = true;
				}
			);
		}

		public IEnumerable<OptionPageContainer> Pages
		{
			get
			{
				return this.pages;
			}

			private set
			{
				this.pages = value;
				this.OnPropertyChanged("Pages");
			}
		}

		public OptionPageContainer SelectedPage
		{
			get
			{
				return this.selectedPage;
			}

			set
			{
				// The outgoing page is run through Validator.Error first. The new selection is
				// then taken only when Error is null or empty, so an invalid page keeps the
				// selection.
				if (this.selectedPage != null)
				{
					Validator.Error(this.selectedPage);
				}

				if (string.IsNullOrEmpty(this.Error))
				{
					this.selectedPage = value;
					this.OnPropertyChanged("SelectedPage");
				}
			}
		}

		public ICommand SubmitDialogCommand
		{
			get
			{
				return this.submitDialogCommand;
			}

			set
			{
				this.submitDialogCommand = value;
				this.OnPropertyChanged("SubmitDialogCommand");
			}
		}

		public CommandBinding ShowSignalCleanupDialogCommandBinding { get; private set; }

		public void Save()
		{
			var restart = false;

			// The |= operator doesn't short-circuit, so every page saves even after one returns
			// true. For example, results false, true and false give restart = true, and all three
			// pages are saved.
			this.Pages.ToList().ForEach(p => restart |= p.OptionPage.Save());

			// Saving these settings is a explicit user command and will be immediately applied when requested.
			// Therefore we have to save the settings directly without actually closing the application.
			DaldaViaApplication.Current.ApplicationSettings.Save();

			if (restart)
			{
				RadWindow.Alert(Resources.Option_RestartRequired);
			}
		}

		/// <summary>
		/// Forwards validation to the model of the selected page; with no page selected, there is
		/// no error.
		/// </summary>
		protected override string Validate(string property)
		{
			// Validate current page
			if (this.SelectedPage != null)
				return this.SelectedPage.OptionPage.Model.DoValidation(property);
			return null;
		}
	}
}
