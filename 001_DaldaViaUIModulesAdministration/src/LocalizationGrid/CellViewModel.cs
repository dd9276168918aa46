using System.ComponentModel;

namespace DaldaVia.UI.Modules.Administration.LocalizationGrid
{
    /// <summary>
    /// One culture's text of one localization row, for a cell editor to bind to. Reading falls
    /// back to the application text; writing goes to the row's user localizer.
    /// </summary>
    public class CellViewModel : INotifyPropertyChanged
    {
        private readonly RowViewModel row;

        public CellViewModel(RowViewModel row, string culture)
        {
            this.row = row;
            this.Culture = culture;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Culture { get; private set; }

        public string Text
        {
            get { return this.row.GetTextForCulture(this.Culture); }
            set { this.row.SetTextForCulture(this.Culture, value); }
        }

        public bool IsUserDefined
        {
            get { return this.row.IsUserDefined(this.Culture); }
        }

        /// <summary>
        /// The row's texts changed: bindings read them again.
        /// </summary>
        public void NotifyFieldsUpdated()
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(Text)));
                this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsUserDefined)));
            }
        }
    }
}
