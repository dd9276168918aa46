/*
 * Holds one formatting profile's settings as a bindable object. Each scalar property setter stores
 * the value and then raises PropertyChanged with that property's name. It raises the event on
 * every assignment, even when the new value equals the old one, so bound views refresh each time.
 * The three background value collections are created empty in the constructor, so they start
 * non-null. Their auto-property setters raise no notification, and no value is validated here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DaldaVia.UI.Common;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Configuration
{
    public class FormattingProfileConfiguration : INotifyPropertyChanged
    {
        private Guid objectUuid;
        private string backgroundExpression;
        private string captionExpression;
        private string footerExpression;
        private string keyFigureExpression;
        /// <summary>
        /// Defaults to 0 until assigned, like every other unset field here.
        /// </summary>
        private decimal keyFigureBaseValue;
        private string keyFigureFormatPattern;
        private bool showKeyFigureInPercent;
        private bool usePlannedHoursOfWorkAsBaseForKeyFigure;
        private DataContextConnection selectedDataContextConnection;

        public FormattingProfileConfiguration()
        {
            // Created here so callers can add items straight away without a null check; replacing
            // any of these instances later raises no PropertyChanged.
            this.BackgroundValues = new List<FormattingPropertyValue>();
            this.VisibleBackgroundValues = new ObservableCollection<FormattingPropertyValue>();
            this.LoadedBackgroundValues = new ObservableCollection<FormattingPropertyValue>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid ObjectUuid 
        { 
            get => this.objectUuid; 
            set { this.objectUuid = value; this.OnPropertyChanged("ObjectUuid"); }
        }

        public string BackgroundExpression 
        { 
            get => this.backgroundExpression;
            set { this.backgroundExpression = value; this.OnPropertyChanged("BackgroundExpression"); } 
        }

        public string CaptionExpression
        {
            get => this.captionExpression;
            set { this.captionExpression = value; this.OnPropertyChanged("CaptionExpression"); }
        }

        public string FooterExpression
        {
            get => this.footerExpression;
            set { this.footerExpression = value; this.OnPropertyChanged("FooterExpression"); }
        }

        public string KeyFigureExpression
        {
            get => this.keyFigureExpression;
            set { this.keyFigureExpression = value; this.OnPropertyChanged("KeyFigureExpression"); }
        }

        public decimal KeyFigureBaseValue
        {
            get => this.keyFigureBaseValue;
            set { this.keyFigureBaseValue = value; this.OnPropertyChanged("KeyFigureBaseValue"); }
        }

        public string KeyFigureFormatPattern
        {
            get => this.keyFigureFormatPattern;
            set { this.keyFigureFormatPattern = value; this.OnPropertyChanged("KeyFigureFormatPattern"); }
        }

        public bool ShowKeyFigureInPercent
        {
            get => this.showKeyFigureInPercent;
            set { this.showKeyFigureInPercent = value; this.OnPropertyChanged("ShowKeyFigureInPercent"); }
        }

        public bool UsePlannedHoursOfWorkAsBaseForKeyFigure
        {
            get => this.usePlannedHoursOfWorkAsBaseForKeyFigure;
            set { this.usePlannedHoursOfWorkAsBaseForKeyFigure = value; this.OnPropertyChanged("UsePlannedHoursOfWorkAsBaseForKeyFigure"); }
        }

        public DataContextConnection SelectedDataContextConnection
        {
            get => this.selectedDataContextConnection;
            set { this.selectedDataContextConnection = value; this.OnPropertyChanged("SelectedDataContextConnection"); }
        }

        /// <summary>
        /// A plain List, so adding or removing items notifies nobody; only the two
        /// ObservableCollection properties report item changes through CollectionChanged.
        /// </summary>
        public List<FormattingPropertyValue> BackgroundValues { get; set; }

        /// <summary>
        /// Bindings attached to this instance keep watching it if the property is later given a new
        /// collection, because the setter raises no change event.
        /// </summary>
        public ObservableCollection<FormattingPropertyValue> VisibleBackgroundValues { get; set; }

        public ObservableCollection<FormattingPropertyValue> LoadedBackgroundValues { get; set; }

        /// <summary>
        /// The null-conditional call makes raising safe when nothing is subscribed. Setters pass
        /// their names as string literals, so renaming a property means updating its string too, or
        /// listeners will match the wrong name.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
