/*
 * Edits one formatting profile entity and its list of background colour entries in a dialog, then
 * saves or deletes them through the connection's full data context. The constructor wraps the
 * profile in a DependencyEntityObject, builds the commands, and hooks key, mouse, grid and
 * configuration events so that Validate recomputes Error and HasError after most edits. Colour
 * entries live in FormattingProfileConfiguration.BackgroundValues; removed entries that already
 * have an entity are only queued in colorsToRemove, and Save deletes them and creates entities for
 * new entries. Save and Delete publish ModelEntityDataUpdatedEvent for the profile's entity, and
 * the dialog result reports whether anything was saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Modules.TimesheetCalendar.Properties;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.Editor;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Configuration
{
    public partial class FormattingProfileView : Dialog
    {
        /// <summary>
        /// Replacing this value runs OnFormattingProfileChanged, which calls Validate, so the
        /// constructor must set the connection before assigning it.
        /// </summary>
        public static readonly DependencyProperty FormattingProfileProperty =
            DependencyProperty.Register("FormattingProfile", typeof(DependencyEntityObject), typeof(FormattingProfileView), new PropertyMetadata(OnFormattingProfileChanged));

        public static readonly DependencyProperty FormattingProfileConfigurationProperty =
            DependencyProperty.Register("FormattingProfileConfiguration", typeof(FormattingProfileConfiguration), typeof(FormattingProfileView), null);

        /// <summary>
        /// Set by Validate only on its no-error branch, to true when APP_BackgroundExpression holds
        /// a non-empty string; while an error is shown it keeps its previous value.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorExpressionExistsProperty =
            DependencyProperty.Register("BackgroundColorExpressionExists", typeof(bool), typeof(FormattingProfileView), new PropertyMetadata(false));

        public static readonly DependencyProperty IsPublicProperty =
            DependencyProperty.Register("IsPublic", typeof(bool), typeof(FormattingProfileView), new PropertyMetadata(false));

        /// <summary>
        /// Holds the first message Validate finds, or an empty string when nothing is wrong;
        /// HasError is derived from it at the end of Validate.
        /// </summary>
        public static readonly DependencyProperty ErrorProperty =
            DependencyProperty.Register("Error", typeof(string), typeof(FormattingProfileView), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty HasErrorProperty =
            DependencyProperty.Register("HasError", typeof(bool), typeof(FormattingProfileView), new PropertyMetadata(false));

        public static readonly DependencyProperty SelectedDataContextConnectionProperty =
            DependencyProperty.Register("SelectedDataContextConnection", typeof(DataContextConnection), typeof(FormattingProfileView), null);

        /// <summary>
        /// Entities of colour entries removed in the grid, waiting to be deleted by the next
        /// successful Save, which then clears the list. Entries with no entity are not stored yet,
        /// so they are never queued here.
        /// </summary>
        private readonly List<EntityObject> colorsToRemove;

        /// <summary>
        /// Becomes true after a successful Save; CloseCommand and DeleteCommand use it as the
        /// dialog result, so closing after a Save without close still returns true.
        /// </summary>
        private bool changesSaved;

        public FormattingProfileView(EntityObject formattingProfile, FormattingProfileConfiguration formattingProfileConfiguration, DataContextConnection dataContextConnection)
        {
            // Added before InitializeComponent so that resource references to this key in the
            // markup can resolve while it is being loaded.
            this.Resources.Add("SelectedDataContextConnection", dataContextConnection);
            this.InitializeComponent();

            // Must come before the FormattingProfile assignment below, because that assignment
            // triggers Validate, which reads this connection's DataContext.
            this.SelectedDataContextConnection = dataContextConnection;

            this.DataContext = this;
            this.AddButton.DataContext = this;

            this.colorsToRemove = new List<EntityObject>();

            // A profile without an APP_UserDetail is shown as public; Save writes this flag back
            // as either null or the current user.
            this.IsPublic = formattingProfile.GetMember("APP_UserDetail") == null;

            // The wrapper is built on DataContext, while every save and delete in this class goes
            // through FullDataContext.
            this.FormattingProfile = DependencyEntityObject.Create(formattingProfile, this.SelectedDataContextConnection.DataContext);
            this.FormattingProfileConfiguration = formattingProfileConfiguration;
            // Ctrl+Enter saves and closes; see FormattingProfileView_KeyUp.
            this.KeyUp += this.FormattingProfileView_KeyUp;

            // Closing always succeeds; the result is true only if some Save has already stored the
            // profile.
            this.CloseCommand = new DelegateCommand<object>(o => true, o => this.SetDialogResult(this.changesSaved));
            this.SaveAndCloseCommand = new DelegateCommand<object>(o => true, o => this.Save(true));
            this.SaveCommand = new DelegateCommand<object>(o => true, o => this.Save(false));
            // Enabled only with delete permission on the profile. After confirmation it deletes
            // every APP_FormattingProfileColor row whose profile uuid matches, then the profile
            // itself, publishes the update event and closes; on an exception the error is shown
            // and logged and the dialog stays open.
            this.DeleteCommand = new DelegateCommand<object>(
                o => PermissionEvaluator.HasEntityPermission(this.FormattingProfile.EntityObject, PermissionType.Delete),
                o => RadWindow.Confirm(string.Format(Properties.Resources.FormattingProfile_ConfirmDeleteProfile, this.FormattingProfile.EntityObject.GetMember("Name")), (sender, e1) =>
                {
                    if (e1.DialogResult == true)
                    {
                        try
                        {
                            // The uuid is passed as a query parameter, not spliced into the query
                            // text.
                            foreach (var color in this.SelectedDataContextConnection.FullDataContext.Select("From C In APP_FormattingProfileColor Where C.APP_FormattingProfile.APP_FormattingProfileUuid = @FormattingProfileUuid Select C",
                                new[]{
                                        new QueryParameter("@FormattingProfileUuid", this.FormattingProfile.EntityObject.ObjectUuid)}))
                            {
                                // The colour rows are deleted before the profile they reference.
                                this.SelectedDataContextConnection.FullDataContext.DeleteObject(color);
                            }

                            this.SelectedDataContextConnection.FullDataContext.DeleteObject(this.FormattingProfile.EntityObject);
                            EventAggregator.Instance.GetEvent<ModelEntityDataUpdatedEvent>().Publish(new ModelEntityDataUpdatedEventArgs(this.FormattingProfile.EntityObject.Entity, null, false, this.SelectedDataContextConnection.ConnectionType));
                            // The result is changesSaved, so deleting a profile that was never
                            // saved in this dialog closes with false.
                            this.SetDialogResult(this.changesSaved);
                        }
                        catch (Exception ex)
                        {
                            ErrorDialog.ShowErrorMessage(ex);
                            Logger.Write(LogLevel.Error, ex);
                        }
                    }
                }));

            // Needs both a key text and a chosen colour, otherwise an alert is shown and nothing
            // is added. The new entry has no entity yet; Save creates and stores it. Unlike
            // LoadColorsCommand, this path does not look for an entry with the same key.
            this.AddPropertyCommand = new DelegateCommand<object>(
                o => true,
                o =>
                {
                    if (string.IsNullOrEmpty(this.NewPropertyKey.Text) || !this.NewPropertyValue.SelectedColor.HasValue)
                    {
                        RadWindow.Alert(Properties.Resources.FormattingProfile_ColorAndValueRequired);
                        return;
                    }

                    this.FormattingProfileConfiguration.BackgroundValues.Add(new FormattingPropertyValue(this.NewPropertyKey.Text, this.NewPropertyValue.SelectedColor, null, this.SelectedDataContextConnection));

                    this.NewPropertyValue.SelectedColor = null;
                    this.NewPropertyKey.Text = string.Empty;

                    // Clearing and reassigning ItemsSource makes the grid rebind to the
                    // collection, so the changed rows are shown whether or not the collection
                    // raises change notifications; the same pair of lines follows each bulk change
                    // below.
                    this.ColorGridView.ItemsSource = null;
                    this.ColorGridView.ItemsSource = this.FormattingProfileConfiguration.BackgroundValues;
                });

            // Enabled only while the background expression editor has text.
            this.LoadColorsCommand = new DelegateCommand<object>(
                o => !string.IsNullOrEmpty(this.BackgroundTextBox.SourceCode),
                o =>
                {
                    // Pushes the editor text into the bound profile first, so the stored
                    // expression matches the one used in the query.
                    this.BackgroundTextBox.GetBindingExpression(ExpressionEditor.SourceCodeProperty).UpdateSource();

                    // The expression text is spliced in twice, as sort key and as Value; for an
                    // expression T.Status the query reads From T In Timesheet Order By T.Status
                    // Select New With { .Value = T.Status, .ItemCount = Count() }. An invalid
                    // expression therefore shows up as a query failure in the error handler below.
                    var daldaViaQuery = $"From T In Timesheet Order By {this.BackgroundTextBox.SourceCode} Select New With {{ .Value = {this.BackgroundTextBox.SourceCode}, .ItemCount = Count() }}";

                    var values = new List<string>();
                    // Results are observed on the dispatcher, so the values list and the grid are
                    // only touched on the UI thread; rows whose Value is null are skipped.
                    this.SelectedDataContextConnection.FullDataContext.SelectAsync(daldaViaQuery).ObserveOnDispatcher().Subscribe(
                        eo =>
                        {
                            var val = eo.GetMember("Value");
                            if (val != null)
                            {
                                values.Add(val.ToString());
                            }
                        },
                        ex =>
                        {
                            // After an error the completion handler does not run, so no colours
                            // are added.
                            ErrorDialog.ShowErrorMessage(DaldaVia.UI.Modules.TimesheetCalendar.Properties.Resources.FormattingProfileView_BackgroundExpressionNotValid, ex.ToString());
                            Logger.Write(LogLevel.Error, ex);
                        },
                        () =>
                        {
                            // Values are sorted as strings, and each one not yet present as a key
                            // gets the brush resource Color1 to Color32 in turn, wrapping back to
                            // Color1 after 32. The counter only advances for added values: with an
                            // existing key A and values A, B, C, B gets Color1 and C gets Color2.
                            // A value repeated in the results is skipped the second time because
                            // the first copy was already added.
                            var count = 1;
                            foreach (var value in values.OrderBy(v => v))
                            {
                                if (this.FormattingProfileConfiguration.BackgroundValues.FirstOrDefault(b => b.Key.ToString() == value) == null)
                                {
                                    // FindResource throws if a ColorN resource is missing, and the
                                    // cast needs a SolidColorBrush.
                                    var color = ((SolidColorBrush)Application.Current.FindResource("Color" + count)).Color;

                                    this.FormattingProfileConfiguration.BackgroundValues.Add(new FormattingPropertyValue(value, color, null, this.SelectedDataContextConnection));

                                    count++;
                                    if (count > 32)
                                    {
                                        count = 1;
                                    }
                                }
                            }

                            this.ColorGridView.ItemsSource = null;
                            this.ColorGridView.ItemsSource = this.FormattingProfileConfiguration.BackgroundValues;
                        });
                });

            // Enabled under the same condition as LoadColorsCommand. After confirmation every
            // entry is removed, and those that already have an entity are queued for deletion on
            // the next Save.
            this.DeleteAllColorsCommand = new DelegateCommand<object>(
                o => !string.IsNullOrEmpty(this.BackgroundTextBox.SourceCode),
                o => RadWindow.Confirm(Properties.Resources.FormattingProfile_ConfirmDeleteAllColors, (sender1, e1) =>
                {
                    if (e1.DialogResult == true)
                    {
                        try
                        {
                            // Iterates over an array copy because the loop removes from the
                            // collection it would otherwise be enumerating.
                            foreach (var colorToAdd in this.FormattingProfileConfiguration.BackgroundValues.ToArray())
                            {
                                this.FormattingProfileConfiguration.BackgroundValues.Remove(colorToAdd);
                                if (colorToAdd.EntityObject != null)
                                {
                                    this.colorsToRemove.Add(colorToAdd.EntityObject);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrorDialog.ShowErrorMessage(ex);
                            Logger.Write(LogLevel.Error, ex);
                        }

                        // The grid is rebound even when removing an entry threw.
                        this.ColorGridView.ItemsSource = null;
                        this.ColorGridView.ItemsSource = this.FormattingProfileConfiguration.BackgroundValues;
                    }
                }));

            // Only single-row deletions are accepted; deleting several rows at once is cancelled.
            // For one row the user is asked first, and a refusal sets e.Cancel.
            this.ColorGridView.Deleting += (sender, e) =>
                {
                    if (e.Items.Count() == 1)
                    {
                        RadWindow.Confirm(Properties.Resources.FormattingProfile_ConfirmDeleteColor, (sender1, e1) =>
                        {
                            if (e1.DialogResult == true)
                            {
                                try
                                {
                                    // The removed entity is only queued here; the store is not
                                    // changed until Save.
                                    if (e.Items.First() is FormattingPropertyValue colorToAdd)
                                    {
                                        this.FormattingProfileConfiguration.BackgroundValues.Remove(colorToAdd);
                                        if (colorToAdd.EntityObject != null)
                                        {
                                            this.colorsToRemove.Add(colorToAdd.EntityObject);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ErrorDialog.ShowErrorMessage(ex);
                                    Logger.Write(LogLevel.Error, ex);
                                }
                            }
                            else
                            {
                                e.Cancel = true;
                            }
                        });
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                };

            // Keeps a row selected: if nothing is selected, the first entry is chosen, or null
            // when the list is empty. The SelectionChanged handler below applies the same rule.
            this.ColorGridView.Loaded += (sender, e) =>
                {
                    if (this.ColorGridView.SelectedItems.Count == 0)
                    {
                        this.ColorGridView.SelectedItem = this.FormattingProfileConfiguration.BackgroundValues.FirstOrDefault();
                    }
                };

            this.ColorGridView.SelectionChanged += (sender, e) =>
                {
                    if (this.ColorGridView.SelectedItems.Count == 0)
                    {
                        this.ColorGridView.SelectedItem = this.FormattingProfileConfiguration.BackgroundValues.FirstOrDefault();
                    }
                };

            // Validate runs on key and mouse release anywhere in the dialog, on every
            // configuration property change, and on key release in each expression editor.
            this.KeyUp += (sender, e) =>
                {
                    this.Validate();
                };

            this.MouseUp += (sender, e) =>
                {
                    this.Validate();
                };

            this.FormattingProfileConfiguration.PropertyChanged += (sender, e) =>
                {
                    this.Validate();
                };

            this.CaptionTextBox.KeyUp += (sender, e) =>
                {
                    this.Validate();
                };

            this.FooterTextBox.KeyUp += (sender, e) =>
                {
                    this.Validate();
                };

            this.BackgroundTextBox.KeyUp += (sender, e) =>
                {
                    this.Validate();
                };

            this.KeyFigureExpressionTextBox.KeyUp += (sender, e) =>
            {
                this.Validate();
            };
        }

        public DependencyEntityObject FormattingProfile
        {
            get { return (DependencyEntityObject)this.GetValue(FormattingProfileProperty); }
            set { this.SetValue(FormattingProfileProperty, value); }
        }

        public FormattingProfileConfiguration FormattingProfileConfiguration
        {
            get { return (FormattingProfileConfiguration)this.GetValue(FormattingProfileConfigurationProperty); }
            set { this.SetValue(FormattingProfileConfigurationProperty, value); }
        }

        public ICommand SaveCommand { get; private set; }

        public ICommand SaveAndCloseCommand { get; private set; }

        public ICommand DeleteCommand { get; private set; }

        public ICommand CloseCommand { get; private set; }

        public ICommand AddPropertyCommand { get; private set; }

        public ICommand LoadColorsCommand { get; private set; }

        public ICommand DeleteAllColorsCommand { get; private set; }

        public bool IsPublic
        {
            get { return (bool)this.GetValue(IsPublicProperty); }
            set { this.SetValue(IsPublicProperty, value); }
        }

        public string Error
        {
            get { return (string)this.GetValue(ErrorProperty); }
            set { this.SetValue(ErrorProperty, value); }
        }

        public bool HasError
        {
            get { return (bool)this.GetValue(HasErrorProperty); }
            set { this.SetValue(HasErrorProperty, value); }
        }

        public bool BackgroundColorExpressionExists
        {
            get { return (bool)this.GetValue(BackgroundColorExpressionExistsProperty); }
            set { this.SetValue(BackgroundColorExpressionExistsProperty, value); }
        }

        public DataContextConnection SelectedDataContextConnection
        {
            get { return (DataContextConnection)this.GetValue(SelectedDataContextConnectionProperty); }
            set { this.SetValue(SelectedDataContextConnectionProperty, value); }
        }

        /// <summary>
        /// Revalidates whenever the FormattingProfile property is given a new value.
        /// </summary>
        private static void OnFormattingProfileChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FormattingProfileView instance)
            {
                instance.Validate();
            }
        }

        /// <summary>
        /// Builds one error message by priority: the generic validator, then the profile's own
        /// validity, then permissions, and, only when those find nothing, the four expression
        /// editors in order caption, footer, background and key figure. The first message found
        /// wins, and HasError follows from it.
        /// </summary>
        private void Validate()
        {
            // UpdateTarget reloads these controls from their bound sources, so values changed on
            // the entity by other code are shown before validating.
            this.FormattingProfileNameTextBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            this.KeyFigureFormatPatternTextBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            this.ShowKeyFigureInPercentCheckBox.GetBindingExpression(ToggleButton.IsCheckedProperty).UpdateTarget();
            this.UsePlannedHoursOfWorkAsBaseForKeyFigureCheckBox.GetBindingExpression(ToggleButton.IsCheckedProperty).UpdateTarget();

            try
            {
                // A non-null result counts as an error, and its ErrorContent becomes the message.
                var genericValidation = Validator.Error(this);
                var missingPermissions = PermissionEvaluator.GetUnsatisfiedEntityCrudPermissions(this.FormattingProfile.EntityObject, this.SelectedDataContextConnection.DataContext.Environment);

                // Insert permission is checked only for a new entity and update permission only
                // for an existing one, so at most one of these two flags can be true.
                var addError = !PermissionEvaluator.HasEntityPermission(this.FormattingProfile.EntityObject, PermissionType.Insert) && this.FormattingProfile.EntityObject.IsNew;
                var updateError = !PermissionEvaluator.HasEntityPermission(this.FormattingProfile.EntityObject, PermissionType.Update) && !this.FormattingProfile.EntityObject.IsNew;

                if (this.FormattingProfile == null || !this.FormattingProfile.IsValid || genericValidation != null
                    || addError
                    || updateError)
                {
                    if (genericValidation != null)
                    {
                        this.Error = genericValidation.ErrorContent.ToString();
                    }
                    else if (!this.FormattingProfile.IsValid)
                    {
                        this.Error = this.FormattingProfile.Error;
                    }
                    else if ((addError || updateError) && missingPermissions != null && missingPermissions.Count() > 0)
                    {
                        // Each missing permission is localized for the current UI culture and the
                        // messages are joined with the localized or text on its own line between
                        // them; for two permissions the result is message1, newline, or, newline,
                        // message2. The Count check keeps the unseeded Aggregate from throwing on
                        // an empty sequence.
                        this.Error = missingPermissions.Select(p => this.SelectedDataContextConnection.DataContext.Localizer.GetLocalizedMessage(p, Thread.CurrentThread.CurrentUICulture)).Aggregate((message, next) => message + "\n" + Properties.Resources.FormattingProfile_Or + "\n" + next);
                    }
                    else if (addError)
                    {
                        this.Error = Properties.Resources.FormattingProfile_NoInsertPermission;
                    }
                    else if (updateError)
                    {
                        this.Error = Properties.Resources.FormattingProfile_NoUpdatePermission;
                    }
                }
                else
                {
                    this.Error = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes the error text, which makes HasError true and stops Save.
                this.Error = ex.ToString();
            }

            if (string.IsNullOrEmpty(this.Error))
            {
                // Starts from the profile's own error text before the editors are checked.
                this.Error = this.FormattingProfile.Error;

                // take over errors from the expression editors to make them visible here
                // have to do this because of the expression editors not behaving like textboxes when it comes to errors
                var error = this.CaptionTextBox.GetBindingExpression(ExpressionEditor.SourceCodeProperty).ValidationError;
                // If the editor has no validation error, or its error comes from
                // DataErrorValidationRule while the profile now reports none, the editor is
                // reloaded from its source; otherwise its message is used if no earlier message
                // was found. The three blocks below repeat this for the other editors.
                if (error == null || (error.RuleInError is DataErrorValidationRule && string.IsNullOrEmpty(this.FormattingProfile.Error)))
                {
                    this.CaptionTextBox.GetBindingExpression(ExpressionEditor.SourceCodeProperty).UpdateTarget();
                }
                else
                {
                    if (string.IsNullOrEmpty(this.Error))
                    {
                        this.Error = error.ErrorContent.ToString();
                    }
                }

                error = this.FooterTextBox.GetBindingExpression(ExpressionEditor.SourceCodeProperty).ValidationError;
                if (error == null || (error.RuleInError is DataErrorValidationRule && string.IsNullOrEmpty(this.FormattingProfile.Error)))
                {
                    this.FooterTextBox.GetBindingExpression(ExpressionEditor.SourceCodeProperty).UpdateTarget();
                }
                else
                {
                    if (string.IsNullOrEmpty(this.Error))
                    {
                        this.Error = error.ErrorContent.ToString();
                    }
                }

                error = this.BackgroundTextBox.GetBindingExpression(ExpressionEditor.SourceCodeProperty).ValidationError;
                if (error == null || (error.RuleInError is DataErrorValidationRule && string.IsNullOrEmpty(this.FormattingProfile.Error)))
                {
                    this.BackgroundTextBox.GetBindingExpression(ExpressionEditor.SourceCodeProperty).UpdateTarget();
                }
                else
                {
                    if (string.IsNullOrEmpty(this.Error))
                    {
                        this.Error = error.ErrorContent.ToString();
                    }
                }

                error = this.KeyFigureExpressionTextBox.GetBindingExpression(ExpressionEditor.SourceCodeProperty).ValidationError;
                if (error == null || (error.RuleInError is DataErrorValidationRule && string.IsNullOrEmpty(this.FormattingProfile.Error)))
                {
                    this.KeyFigureExpressionTextBox.GetBindingExpression(ExpressionEditor.SourceCodeProperty).UpdateTarget();
                }
                else
                {
                    if (string.IsNullOrEmpty(this.Error))
                    {
                        this.Error = error.ErrorContent.ToString();
                    }
                }

                // Computed only when no earlier step has set an error.
                this.BackgroundColorExpressionExists = !string.IsNullOrEmpty(this.FormattingProfile.GetMember("APP_BackgroundExpression") as string);
            }

            this.HasError = !string.IsNullOrEmpty(this.Error);
        }

        /// <summary>
        /// Saves the profile and its colour entries, then closes with true when close is set;
        /// validation errors are shown in an alert instead and nothing is stored.
        /// </summary>
        private void Save(bool close)
        {
            try
            {
                // Pushes the focused TextBox's text into its source first, so text typed just
                // before Ctrl+Enter or a command is part of what is validated and saved.
                if (FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this)) is TextBox textBox && textBox.Visibility == Visibility.Visible)
                {
                    textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                }

                this.Validate();

                if (!this.HasError)
                {
                    // Public profiles store no user; private ones are tied to the current user of
                    // the environment.
                    if (this.IsPublic)
                    {
                        this.FormattingProfile.EntityObject.SetMember("APP_UserDetail", null);
                    }
                    else
                    {
                        this.FormattingProfile.EntityObject.SetMember("APP_UserDetail", this.SelectedDataContextConnection.DataContext.Environment.CurrentUser);
                    }

                    // The profile is saved first, then queued colour entities are deleted and the
                    // queue is emptied, then each entry is created if needed and saved.
                    this.SelectedDataContextConnection.FullDataContext.SaveObject(this.FormattingProfile.EntityObject);
                    foreach (var color in this.colorsToRemove)
                    {
                        this.SelectedDataContextConnection.FullDataContext.DeleteObject(color);
                    }

                    this.colorsToRemove.Clear();

                    foreach (var value in this.FormattingProfileConfiguration.BackgroundValues)
                    {
                        if (value.EntityObject == null)
                        {
                            // New entries get a fresh APP_FormattingProfileColor entity linked to
                            // the profile. Storing it on the entry makes a later Save update the
                            // same row, and lets a later removal queue it for deletion.
                            value.EntityObject = this.SelectedDataContextConnection.DataContext.Model.Entities["APP_FormattingProfileColor"].CreateEntityObject<EntityObject>(this.SelectedDataContextConnection.DataContext.Environment);
                            value.EntityObject.SetMember("APP_FormattingProfile", FormattingProfile.EntityObject);
                        }

                        // The caption keeps at most the first 100 characters of the key text; a
                        // 130-character key is stored as characters 0 to 99.
                        value.EntityObject.SetMember("APP_Caption", value.Key.ToString().Length > 100 ? value.Key.ToString().Substring(0, 100) : value.Key.ToString());
                        value.EntityObject.SetMember("APP_Color", value.Value);
                        this.SelectedDataContextConnection.FullDataContext.SaveObject(value.EntityObject);
                    }

                    // Recorded so that a later Close still reports that something was saved.
                    this.changesSaved = true;
                    EventAggregator.Instance.GetEvent<ModelEntityDataUpdatedEvent>().Publish(new ModelEntityDataUpdatedEventArgs(this.FormattingProfile.EntityObject.Entity, null, false, this.SelectedDataContextConnection.ConnectionType));

                    // Without close the dialog stays open after saving.
                    if (close)
                    {
                        this.SetDialogResult(true);
                    }
                }
                else
                {
                    RadWindow.Alert(this.Error);
                }
            }
            catch (Exception ex)
            {
                // Failures anywhere in the save are logged at fatal level and shown;
                // colorsToRemove is only cleared once the profile save and the queued deletes have
                // gone through.
                Logger.Write(LogLevel.Fatal, ex, $"Could not save formatting profile.");
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        private void FormattingProfileView_KeyUp(object sender, KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+Enter does not save.
            if (e.Key == Key.Return && Keyboard.Modifiers == ModifierKeys.Control)
            {
                this.Save(true);
            }
        }
    }
}
