using System.ComponentModel;
using System.Windows;
using DaldaVia.Data;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    /// <seealso cref="System.Windows.DependencyObject" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public class TemplateObject : DependencyObject, INotifyPropertyChanged
    {
        private string title;

        private TimesheetContainer entityObject;

        private EntityObject timesheetTemplate;

        /// <summary>
        /// False until a non-null timesheet template is assigned; only the TimesheetTemplate setter
        /// changes it.
        /// </summary>
        private bool isEditable;

        /// <summary>
        /// The always open form
        /// </summary>
        private bool alwaysOpenForm;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.title = value;
                this.OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Gets or sets the entity object.
        /// </summary>
        /// <value>The entity object.</value>
        public TimesheetContainer EntityObject
        {
            get
            {
                return this.entityObject;
            }

            set
            {
                this.entityObject = value;
                this.OnPropertyChanged("EntityObject");
            }
        }

        /// <summary>
        /// Gets or sets the timesheet template.
        /// </summary>
        /// <value>The timesheet template.</value>
        public EntityObject TimesheetTemplate
        {
            get
            {
                return this.timesheetTemplate;
            }

            set
            {
                this.timesheetTemplate = value;
                // Reads the field assigned just above, so a null template makes the item
                // non-editable. The IsEditable notification is raised before the TimesheetTemplate
                // notification, and handlers of either already see the new template.
                this.IsEditable = this.TimesheetTemplate != null;
                this.OnPropertyChanged("TimesheetTemplate");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is editable.
        /// </summary>
        /// <value><c>true</c> if this instance is editable; otherwise, <c>false</c>.</value>
        public bool IsEditable
        {
            get
            {
                return this.isEditable;
            }

            // Private so that editability cannot drift from whether a template is present.
            private set
            {
                this.isEditable = value;
                this.OnPropertyChanged("IsEditable");
            }
        }

        /// <summary>
        /// Gets or sets the always open form.
        /// </summary>
        /// <value>The always open form.</value>
        public bool AlwaysOpenForm
        {
            get
            {
                return this.alwaysOpenForm;
            }

            set
            {
                this.alwaysOpenForm = value;
                this.OnPropertyChanged("AlwaysOpenForm");
            }
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, nothing is raised.
            if (this.PropertyChanged != null)
            {
                // Raised on every set, even when the new value equals the old one.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
