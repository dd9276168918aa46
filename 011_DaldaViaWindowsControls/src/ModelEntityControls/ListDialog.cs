/*
 * Shows a list of entities in a dialog and returns the one the user picks. The view gets its view
 * model through a MEF importing constructor, uses it as DataContext, and installs the submit
 * command on it. Both the submit command and the list's ItemSelected event accept exactly one
 * selected item, store it in SelectedItem and close the dialog with a true result. Both types are
 * exported non-shared, so each import gets a new instance.
 */
namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows.Input;

    using DaldaVia.Data;
    using DaldaVia.Data.DataModel.View;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Modularity;
    using DaldaVia.Windows.Controls.Properties;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ListDialogView : Dialog
    {
        [ImportingConstructor]
        public ListDialogView(ListDialogViewModel model)
        {
            this.Model = model;
            // Set before InitializeComponent so bindings created there resolve against the model
            // at once.
            this.DataContext = model;

            this.InitializeComponent();

            this.Model.SubmitDialogCommand = new Telerik.Windows.Controls.DelegateCommand(
                o =>
                {
                    if (this.ResultList.SelectedItems.Count == 1)
                    {
                        // The as cast gives null when the selected row is not an EntityObject.
                        this.Model.SelectedItem = this.ResultList.SelectedItems[0] as EntityObject;
                        this.SetDialogResult(true);
                    }
                    else
                    {
                        // Zero or several selections keep the dialog open and show a message.
                        ErrorDialog.ShowMessage(Properties.Resources.ListDialogView_NoItemSelected, null);
                    }
                },
                o => true);

            this.ResultList.ItemSelected += (sender, e) =>
            {
                if (this.ResultList.SelectedItems.Count == 1)
                {
                    this.Model.SelectedItem = this.ResultList.SelectedItems[0] as EntityObject;
                    this.SetDialogResult(true);
                    // Marked handled only when the selection was taken; otherwise the event is
                    // left as it is.
                    e.Handled = true;
                }
            };
        }

        public ListDialogViewModel Model { get; private set; }

        /// <summary>
        /// Forwards the close notification to the result list.
        /// </summary>
        public void OnClosed()
        {
            this.ResultList.OnClosed();
        }
    }

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ListDialogViewModel : ViewModel
    {
        private DataContextConnection dataContextConnection;
        private List list;
        private String condition;
        private Int32? maximumNumberOfRows;

        public ListDialogViewModel()
        {
        }

        /// <summary>
        /// The internal setter means only code in this assembly, such as the view, writes the
        /// chosen item.
        /// </summary>
        public EntityObject SelectedItem { get; internal set; }

        /// <summary>
        /// Each property setter raises PropertyChanged with its own name, even when the value is
        /// unchanged.
        /// </summary>
        public DataContextConnection DataContextConnection
        {
            get { return this.dataContextConnection; }
            set { this.dataContextConnection = value; this.OnPropertyChanged("DataContextConnection"); }
        }

        public List List
        {
            get { return this.list; }
            set { this.list = value; this.OnPropertyChanged("List"); }
        }

        public string Condition
        {
            get { return this.condition; }
            set { this.condition = value; this.OnPropertyChanged("Condition"); }
        }

        public Int32? MaximumNumberOfRows
        {
            get { return this.maximumNumberOfRows; }
            set { this.maximumNumberOfRows = value; this.OnPropertyChanged("MaximumNumberOfRows"); }
        }

        /// <summary>
        /// A plain auto-property with no change notification; the view assigns it after
        /// InitializeComponent.
        /// </summary>
        public ICommand SubmitDialogCommand { get; set; }
    }
}
