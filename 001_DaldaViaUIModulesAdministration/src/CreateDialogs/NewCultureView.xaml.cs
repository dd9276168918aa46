/*
 * Backs a modal dialog for adding a culture. The view builds its view model, wires the submit
 * command and binds to it. The view model offers two pick lists: the cultures already in the model
 * and every culture the runtime knows. Submitting closes the dialog with a true result only when
 * validation of the view reports no error. DataContextConnection must be assigned before the lists
 * are used and before CultureName is validated, because both the lists and the duplicate check
 * read the model through that connection.
 */
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Properties;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewCultureView : Dialog
    {
        [ImportingConstructor]
        public NewCultureView(NewCultureViewModel model)
        {
            this.InitializeComponent();
            this.Model = model;
            // The command can always execute. It sets the dialog result only when Validator.Error
            // returns null for this view, so an invalid choice keeps the dialog open.
            this.Model.SubmitDialogCommand = new DelegateCommand<object>(o => true, o =>
                {
                    if (Validator.Error(this) == null)
                    {
                        this.SetDialogResult(true);
                    }
                });

            this.DataContext = model;
        }

        public NewCultureViewModel Model { get; private set; }
    }

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewCultureViewModel : ViewModel
    {
        DataContextConnection dataContextConnection;

        public NewCultureViewModel()
        {
            this.Cultures = new System.Collections.ObjectModel.ObservableCollection<DaldaVia.Data.DataModel.Culture>();
            this.CultureInfos = new System.Collections.ObjectModel.ObservableCollection<CultureInfo>();
        }

        public DataContextConnection DataContextConnection {
            get { return dataContextConnection; }
            set { 
                this.dataContextConnection = value;
                // Setting the connection fills both lists. Model cultures are sorted by
                // InvariantFriendlyName and runtime cultures by EnglishName.
                this.DataContextConnection.DataContext.Model.Cultures.OrderBy(c => c.InvariantFriendlyName).ToList().ForEach(c => this.Cultures.Add(c));
                CultureInfo.GetCultures(CultureTypes.AllCultures).OrderBy(c => c.EnglishName).ToList().ForEach(c => this.CultureInfos.Add(c));
                
                }
        }

        public CultureInfo CultureName { get; set; }

        public Data.DataModel.Culture FallbackCulture { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<Data.DataModel.Culture> Cultures { get; private set; }

        public System.Collections.ObjectModel.ObservableCollection<System.Globalization.CultureInfo> CultureInfos { get; private set; }

        public ICommand SubmitDialogCommand { get; set; }

        protected override string Validate(string property)
        {
            string result = string.Empty;

            // A null or empty property name also runs this check. A culture counts as existing
            // when a model culture's NonPrefixedName equals the chosen CultureInfo.Name. For
            // example, picking a culture named "de-DE" fails if a model culture has
            // NonPrefixedName "de-DE".
            if (property == "CultureName" || string.IsNullOrEmpty(property))
            {
                if (this.CultureName == null)
                {
                    result = Resources.NewCulture_NameRequired;
                }
                else if (this.DataContextConnection.DataContext.Model.Cultures.FirstOrDefault(c => c.NonPrefixedName == this.CultureName.Name) != null)
                {
                    result = Resources.NewCulture_CultureAlreadyExists;
                }
            }

            return result;
        }
    }
}
