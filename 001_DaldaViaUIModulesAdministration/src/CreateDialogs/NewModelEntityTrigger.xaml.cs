/*
 * Backs a modal dialog that asks for a trigger name on a model entity and turns it into a new
 * trigger. The view wires a submit command that closes the dialog with a true result only when
 * Validator.Error finds no error on the view. The view model validates the name against the
 * entity's existing triggers and builds the trigger object in CreateSelectedInstance. ModelEntity
 * must be set before validation runs, because the duplicate check reads its Triggers.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.Linq;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.Windows.Controls;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.UI.Modules.Administration.Properties;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewModelEntityTrigger : Dialog
    {
        [ImportingConstructor]
        public NewModelEntityTrigger(NewModelEntityTriggerModel model)
        {
            this.InitializeComponent();
            this.DataContext = model;
            this.Model = model;
            this.Model.SubmitDialogCommand = new DelegateCommand<object>(o => true, o =>
                {
                    if (Validator.Error(this) == null)
                    {
                        this.SetDialogResult(true);
                    }
                });
        }

        public NewModelEntityTriggerModel Model { get; private set; }
    }

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewModelEntityTriggerModel : ViewModel
    {
        private string triggerName;

        public NewModelEntityTriggerModel()
        {
        }

        public ICommand SubmitDialogCommand { get; set; }

        public DaldaVia.Data.DataModel.ModelEntityBase ModelEntity { get; set; }

        public string TriggerName
        {
            get { return this.triggerName; }
            set { this.triggerName = value; this.OnPropertyChanged("TriggerName"); }
        }

        /// <summary>
        /// Builds a new, enabled trigger from TriggerName and uses that name for both Name and
        /// InvariantFriendlyName. It applies fixed defaults: run on every save, as a before-save
        /// trigger, with a new IronPythonBinding. The trigger is only returned, not added to
        /// ModelEntity.
        /// </summary>
        public Trigger CreateSelectedInstance()
        {
            var result = new Trigger();
            result.Name = this.TriggerName;
            result.InvariantFriendlyName = this.TriggerName;

            result.IsDisabled = false;
            result.ExecutionMode = TriggerExecutionMode.OnEverySave;
            // ExecutionTime is a flags value. The four flags are combined with bitwise OR so one
            // trigger covers insert, update and delete before commit.
            result.ExecutionTime = TriggerExecutionTime.OnInsert | TriggerExecutionTime.OnUpdate | TriggerExecutionTime.OnDelete | TriggerExecutionTime.BeforeCommit;
            result.TriggerType = TriggerType.BeforeSave;
            result.Binding = new IronPythonBinding();

            return result;
        }

        protected override string Validate(string property)
        {
            string result = string.Empty;

            // The first failure wins: a missing name, then an invalid identifier, then a name
            // already on the entity as given or with the USR_ prefix.
            if (property == "TriggerName" || string.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(this.TriggerName))
                {
                    result = Resources.NewModelEntityTrigger_NameRequired;
                }
                else if (!this.TriggerName.IsValidIdentifier())
                {
                    result = Resources.NewModelEntityTrigger_NameNotValid;
                }
                else if (this.ModelEntity.Triggers.Contains(this.TriggerName) || this.ModelEntity.Triggers.Contains("USR_" + this.TriggerName))
                {
                    result = Resources.NewModelEntityTrigger_TriggerAlreadyExists;
                }
            }

            return result;
        }
    }
}
