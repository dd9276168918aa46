/*
 * Implements a filter form that turns the cells of a form definition into an editable filter
 * entity, then merges the values entered there with the conditions from an embedded filter control
 * into a query statement. The template parts are picked up in OnApplyTemplate. BuildFilterEntity
 * then generates the filter entity and records which member belongs to each bound cell in
 * generatedNames. On apply, UpdateFilter appends the combined WHERE text to the parsed
 * AstStatement and writes the result back to Statement. It also refreshes the readable FilterText
 * summary and raises FilterApplied. Full-text input is debounced by a 200 ms timer, and the form
 * rebuilds itself when Form or AstStatement changes after the template is applied.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Export;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Windows.Controls.Properties;
using Telerik.Windows.Controls;
using DaldaVia.UI.Common;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// A FilterForm that has Filter Control and FormSections It traverses the given FormDefinition to display only the cells that have a DataField into Filter form
    /// </summary>
    [TemplatePart(Name = "PART_FormTabControl", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "PART_ModelEntityFilter", Type = typeof(ModelEntityFilter))]
    [TemplatePart(Name = "PART_ModelEntityFilterContainer", Type = typeof(Control))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FilterForm : NamedForm
    {
        /// <summary>
        /// Content shown on the apply button; the constructor fills it from a resource string.
        /// </summary>
        public static readonly DependencyProperty ApplyContentProperty = DependencyProperty.Register("ApplyContent", typeof(object), typeof(FilterForm), new PropertyMetadata(null));
        public static readonly DependencyProperty HasFilterProperty = DependencyProperty.Register("HasFilter", typeof(bool), typeof(FilterForm), new PropertyMetadata(false));
        /// <summary>
        /// Holds the combined WHERE text built by UpdateFilter, without the statement around it.
        /// </summary>
        public static readonly DependencyProperty FilterConditionProperty = DependencyProperty.Register("FilterCondition", typeof(string), typeof(FilterForm), new PropertyMetadata(null));
        /// <summary>
        /// Changing Statement only re-parses it while AstStatement is still null (see
        /// OnStatementChanged).
        /// </summary>
        public static readonly DependencyProperty StatementProperty = DependencyProperty.Register("Statement", typeof(string), typeof(FilterForm), new PropertyMetadata(null, new PropertyChangedCallback(OnStatementChanged)));
        /// <summary>
        /// Mirrors DependencyEntityObject.IsValid; it is refreshed on apply, on template
        /// application and on every property change of that object.
        /// </summary>
        public static readonly DependencyProperty IsFilterValidProperty = DependencyProperty.Register("IsFilterValid", typeof(bool), typeof(FilterForm), new PropertyMetadata(false));
        /// <summary>
        /// Set from the full-text search box, either on Return or 200 ms after the last key.
        /// </summary>
        public static readonly DependencyProperty FullTextFilterValueProperty = DependencyProperty.Register("FullTextFilterValue", typeof(string), typeof(FilterForm), new PropertyMetadata(null));
        /// <summary>
        /// The default is false; OnAstStatementChanged always
        /// sets it to true or false.
        /// </summary>
        public static readonly DependencyProperty HasAstStatementProperty = DependencyProperty.Register("HasAstStatement", typeof(bool), typeof(FilterForm), new PropertyMetadata(false));
        /// <summary>
        /// Plain flag with no change callback; nothing in this class reads or writes it.
        /// </summary>
        public static readonly DependencyProperty IsCollapsedProperty = DependencyProperty.Register("IsCollapsed", typeof(bool), typeof(FilterForm), new PropertyMetadata(false));
        /// <summary>
        /// Assigned once in the constructor; its can-execute predicate always returns true.
        /// </summary>
        public static readonly DependencyProperty ApplyCommandProperty = DependencyProperty.Register("ApplyCommand", typeof(DelegateCommand), typeof(FilterForm), new PropertyMetadata(null));
        /// <summary>
        /// Starts as the "no filter" resource text so the summary is not empty before the first
        /// UpdateFilterText call.
        /// </summary>
        public static readonly DependencyProperty FilterTextProperty = DependencyProperty.Register("FilterText", typeof(string), typeof(FilterForm), new PropertyMetadata(Properties.Resources.FilterForm_NoFilterApplied));
        public static readonly DependencyProperty AdvancedFilterValueProperty = DependencyProperty.Register("AdvancedFilterValue", typeof(string), typeof(FilterForm), new PropertyMetadata(Properties.Resources.FilterForm_NoFilterApplied));
        /// <summary>
        /// Parsed form of the query; changing it rebuilds the filter entity once the template has
        /// been applied.
        /// </summary>
        internal static readonly DependencyProperty AstStatementProperty = DependencyProperty.Register("AstStatement", typeof(AstStatement), typeof(FilterForm), new PropertyMetadata(null, new PropertyChangedCallback(OnAstStatementChanged)));
        /// <summary>
        /// Query parameters produced for the filter entity, refilled by BuildFilterEntity and
        /// UpdateFilter.
        /// </summary>
        internal static readonly DependencyProperty QueryParametersProperty = DependencyProperty.Register("QueryParameters", typeof(ObservableCollection<QueryParameter>), typeof(FilterForm), new PropertyMetadata(null));

        /// <summary>
        /// Occurs when the filter has been applied.
        /// </summary>
        public event EventHandler<FilterAppliedEventArgs> FilterApplied;

        /// <summary>
        /// Points the default style key at FilterForm so the control picks up its own theme
        /// template.
        /// </summary>
        static FilterForm()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FilterForm), new FrameworkPropertyMetadata(typeof(FilterForm)));
        }

        /// <summary>
        /// Sets up the apply command, the Return/F5 key handling and the debounce timer; the timer
        /// is started only by key presses in the full-text box.
        /// </summary>
        public FilterForm()
        {
            this.ApplyContent = Properties.Resources.FilterForm_Apply;
            QueryParameters = new ObservableCollection<QueryParameter>();
            // Apply always goes through CheckFilter, so validation messages are shown before
            // ApplyFilter runs.
            ApplyCommand = new DelegateCommand(o =>
            {
                this.CheckFilter();
            }, o => true);
            this.KeyDown += FilterForm_KeyDown;

            timer = new DispatcherTimer();
            timer.Tick += Timer_Tick;
            // A 200 ms interval: each non-Return key in the full-text box restarts the timer, so
            // the value is read once typing pauses for that long.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
        }

        /// <summary>
        /// Gets or sets the SQL statement used to query data.
        /// </summary>
        public string Statement
        {
            // Reading the statement returns either the caller's text or, after UpdateFilter, the
            // statement with the filter's WHERE condition appended.
            get { return (string)GetValue(StatementProperty); }
            set { SetValue(StatementProperty, value); }
        }

        /// <summary>
        /// Gets the command that needs to process several actions based on the EntityCollection class.
        /// </summary>
        public DelegateCommand ApplyCommand
        {
            get { return (DelegateCommand)GetValue(ApplyCommandProperty); }
            private set { SetValue(ApplyCommandProperty, value); }
        }

        /// <summary>
        /// Returns a description of the current filter.
        /// </summary>
        public string FilterText
        {
            // Values joined as "Header: value" pairs separated by five spaces; the setter is
            // private because only UpdateFilterText writes it.
            get { return (string)GetValue(FilterTextProperty); }
            private set { SetValue(FilterTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the content used in apply button.
        /// </summary>
        public object ApplyContent
        {
            get { return GetValue(ApplyContentProperty); }
            private set { SetValue(ApplyContentProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the current FilterForm has a form.
        /// </summary>
        public bool HasFilter
        {
            // True whenever Form is non-null; OnFormChanged updates it.
            get { return (bool)GetValue(HasFilterProperty); }
            private set { SetValue(HasFilterProperty, value); }
        }

        /// <summary>
        /// Gets the filter condition generated from FormDefinition. If FormDefinition contains at least on FormSection, FilterCondition gets generated from all FormSections except StandardFieldWithDataField.
        /// For StandardFieldWithDataField FilterCondition will be generated from filter Contro
        /// </summary>
        public string FilterCondition
        {
            // Only UpdateFilter writes this value, and only when AstStatement is set.
            get { return (string)GetValue(FilterConditionProperty); }
            private set { SetValue(FilterConditionProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the current filter is valid.
        /// </summary>
        public bool IsFilterValid
        {
            get { return (bool)GetValue(IsFilterValidProperty); }
            private set { SetValue(IsFilterValidProperty, value); }
        }

        /// <summary>
        /// Gets or sets if Filter Form is Collapsed.
        /// </summary>
        public bool IsCollapsed
        {
            get { return (bool)GetValue(IsCollapsedProperty); }
            set { SetValue(IsCollapsedProperty, value); }
        }
        /// <summary>
        /// Gets or sets the full text search value.
        /// </summary>
        public string FullTextFilterValue
        {
            get { return (string)GetValue(FullTextFilterValueProperty); }
            set { SetValue(FullTextFilterValueProperty, value); }
        }
        /// <summary>
        /// Gets the description of the current Advanced filter
        /// </summary>
        public string AdvancedFilterValue
        {
            // Holds only the filter-control conditions, not the form fields or the full-text
            // value.
            get { return (string)GetValue(AdvancedFilterValueProperty); }
            set { SetValue(AdvancedFilterValueProperty, value); }
        }
        internal bool HasAstStatement
        {
            get { return (bool)GetValue(HasAstStatementProperty); }
            set { SetValue(HasAstStatementProperty, value); }
        }

        /// <summary>
        /// Parsed query that UpdateFilter extends with the filter condition and that
        /// CreateEntityObject uses to find the source entity.
        /// </summary>
        internal AstStatement AstStatement
        {
            get { return (AstStatement)GetValue(AstStatementProperty); }
            set { SetValue(AstStatementProperty, value); }
        }

        /// <summary>
        /// The constructor creates the collection, and later code clears and refills that same
        /// instance rather than replacing it, so bindings to it stay attached.
        /// </summary>
        internal ObservableCollection<QueryParameter> QueryParameters
        {
            get { return (ObservableCollection<QueryParameter>)GetValue(QueryParametersProperty); }
            set { SetValue(QueryParametersProperty, value); }
        }

        /// <summary>
        /// Maps each bound cell to the member name generated for it on the filter entity.
        /// BuildFilterEntity fills it, UpdateFilter passes it on, and UpdateEntityObject reads it
        /// per cell.
        /// </summary>
        Dictionary<Cell, string> generatedNames = new Dictionary<Cell, string>();
        /// <summary>
        /// One-shot debounce timer: Timer_Tick stops it before reading the full-text box.
        /// </summary>
        private readonly DispatcherTimer timer;
        private ModelEntityFilter filterControl;
        private UIElement filterControlContainer;
        private TextBox fullTextFilterTextBox;
        /// <summary>
        /// Set at the end of OnApplyTemplate; until then the change callbacks leave building the
        /// filter entity to OnApplyTemplate itself.
        /// </summary>
        private bool templateApplied;

        /// <summary>
        /// Creates new DaldaVia.Data.EntityObject instance for FilterForm entityName, using given FormDefinition.
        /// Properties with the same name as filtred one are copied to new entity object.
        /// </summary>
        /// <returns>Returns DaldaVia.Data.EntityObject instance.</returns>
        /// <exception cref="ArgumentNullException">AstStatement is not set.</exception>
        /// <exception cref="ArgumentOutOfRangeException">ModelEntity from AstStatement does not exist.</exception>
        public EntityObject CreateEntityObject()
        {
            // The source entity name comes from the FROM clause of AstStatement, so a parsed
            // statement is required.
            if (AstStatement == null)
                throw new ArgumentNullException("AstStatement", "AstStatement must not be null.");

            var modelEntity = DataContextConnection.DataContext.Model.Entities[AstStatement.FromClause.SourceEntityName];
            if (modelEntity == null)
                throw new ArgumentOutOfRangeException("AstStatement",
                    string.Format("ModelEntity {0} from AstStatement was not found.", AstStatement.FromClause.SourceEntityName));

            // Creates a fresh, empty entity of the queried type, then copies the filter values
            // into it.
            EntityObject entityObject = modelEntity.CreateEntityObject<EntityObject>(DataContextConnection.DataContext.Environment);
            return UpdateEntityObject(entityObject);
        }

        /// <summary>
        /// Updates DaldaVia.Data.EntityObject instance for FilterForm entityName, using given FormDefinition.
        /// Properties with the same name as filtred one are copied to new entity object.
        /// </summary>
        /// <returns>Returns DaldaVia.Data.EntityObject instance.</returns>
        public EntityObject UpdateEntityObject(EntityObject entityObject)
        {
            // Any exception in the copy, such as a cell missing from generatedNames, is only
            // logged. The entity is then returned with whatever members were already set.
            try
            {
                //Transfer filter data to entity
                if (this.HasFilter
                    && Form != null)
                {
                    // Walks every bound cell of the form; cells without a FilterPath are ignored.
                    foreach (var boundCell in ListConfigurationReflector.CollectBoundCells((Form)))
                    {
                        if (!string.IsNullOrEmpty(boundCell.FilterPath))
                        {
                            // Only the last segment of the path is used as the target member, e.g.
                            // "Customer.Address.City" gives "City".
                            var path = boundCell.FilterPath.Split('.').Last();

                            // The indexer throws when the cell has no generated name; the outer
                            // catch logs that case.
                            var propertyShadowName = this.generatedNames[boundCell];
                            ModelProperty modelProperty = null;
                            Relation modelRelation = null;
                            // The source member is looked up on this form's own filter entity
                            // (EntityObject), which may be a property or a relation.
                            EntityObject.Entity.Properties.TryGetValue(propertyShadowName, out modelProperty);
                            EntityObject.Entity.Relations.TryGetValue(propertyShadowName, out modelRelation);
                            if (modelProperty != null || modelRelation != null)
                            {
                                var value = EntityObject.GetMember(propertyShadowName);
                                if (value != null)
                                {
                                    var isStringWithValue = !string.IsNullOrEmpty(value as string);
                                    var isPropertyAssignable = entityObject.Entity.Properties.Contains(path) | entityObject.Entity.Relations.Contains(path);
                                    if (!isStringWithValue && isPropertyAssignable)
                                    {
                                        // Reads from the filter entity and writes into the entity
                                        // passed in, under the short path name.
                                        entityObject.SetMember(path, EntityObject.GetMember(propertyShadowName));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex, "Filter parameters could not be used for new entity object ({0}).", FormName);
            }

            // The same instance that was passed in is returned, modified in place.
            return entityObject;
        }

        /// <summary>
        /// Update Filter condition in Filter form
        /// </summary>
        public void UpdateFilter()
        {
            // Tracks whether anything precedes the filter-control condition, so " And " is only
            // inserted between two parts.
            bool isFilterConditionEmpty = true;
            var stringBuilder = new StringBuilder();

            if (this.filterControl != null)
            {
                // Refreshes the human-readable summary before the statement is rebuilt.
                this.UpdateFilterText();
            }

            // Values from the form fields only contribute while the dependency entity exists and
            // passes validation.
            if (DependencyEntityObject != null && DependencyEntityObject.IsValid)
            {
                // Condition text built from the form's fields and the current filter entity
                // values.
                var expandableFilterCondition = ListConfigurationReflector.BuildFilterCondition(Form, AstStatement, generatedNames, EntityObject);
                if (!string.IsNullOrEmpty(expandableFilterCondition))
                {
                    stringBuilder.Append(expandableFilterCondition);
                    isFilterConditionEmpty = false;
                }

                // Parameters are regenerated from the current entity values on every update.
                this.QueryParameters.Clear();
                foreach (var queryParameter in ListConfigurationReflector.CreateQueryParameters(Form, EntityObject, this.DataContextConnection))
                {
                    this.QueryParameters.Add(queryParameter);
                }
            }

            // Without a parsed statement there is nothing to append to, so Statement and
            // FilterCondition stay unchanged.
            if (AstStatement != null)
            {
                if (filterControl != null)
                {
                    // Lets the filter control recompute its own condition text before it is read.
                    // For example, form condition "A = 1" and control condition "B > 2" give "A =
                    // 1 And (B > 2)", while an empty form condition gives "(B > 2)".
                    filterControl.UpdateFilterCondition();
                    //appending filter condition from filter control
                    if (!string.IsNullOrEmpty(filterControl.FilterCondition))
                        stringBuilder.Append((isFilterConditionEmpty ? string.Empty : " And ") + "(" + filterControl.FilterCondition + ")");
                }
                //final compilation of statement condition
                try
                {
                    // The condition is appended to the stored AstStatement. Because AstStatement
                    // is non-null here, setting Statement below does not re-parse it, and the base
                    // tree stays the statement without this filter.
                    var newStatementSyntaxTree = this.AstStatement.AppendWhereCondition(stringBuilder.ToString());
                    // The second argument is passed as false; its effect depends on the
                    // translator.
                    this.Statement = TcqlTreeTranslator.ConvertToString(newStatementSyntaxTree, false);
                }
                catch (Exception ex)
                {
                    ErrorDialog.ShowErrorMessage(ex);
                }

                // Set even when building the statement failed, because it lies outside the try
                // block.
                this.FilterCondition = stringBuilder.ToString();
            }
            // Re-queries the apply command's state after Statement and FilterCondition change.
            this.ApplyCommand.InvalidateCanExecute();
        }

        /// <summary>
        /// Order matters: the form is resolved first, then the filter entity is built, then the
        /// base template is applied, and only then the filter is applied automatically.
        /// </summary>
        internal override void OnApplyTemplate(ItemsControl formTabControl, Grid formGrid)
        {
            // Either part may be missing from the template; later uses check for null.
            this.filterControl = GetTemplateChild("PART_ModelEntityFilter") as ModelEntityFilter;
            this.filterControlContainer = GetTemplateChild("PART_ModelEntityFilterContainer") as UIElement;

            //loading FilterForm from the model's entity views
            if (Form == null && !string.IsNullOrWhiteSpace(FormName))
            {
                // A FormName that is not among the model's entity views is logged and raised as an
                // exception.
                if (DataContextConnection.DataContext.Model.EntityViews.Contains(FormName) == false)
                {
                    Logger.Write(LogLevel.Error, "FormName {0} is not valid.", FormName);
                    throw new Exception(string.Format("FormName {0} is not valid.", FormName));
                }
                // The view's configuration becomes the Form, with its model entity name and
                // FormName cleared before Form is assigned.
                EntityView view = DataContextConnection.DataContext.Model.EntityViews[FormName];
                view.Configuration.ModelEntityName = null;
                this.FormName = null;

                //hack, because first must be setted back FormName to null and then set Form (and then set ModelEntityName)
                this.Form = (Form)view.Configuration;
                // BuildFilterEntity below replaces ModelEntityName with the name of the generated
                // filter entity.
                this.ModelEntityName = Form.ModelEntityName;
            }
            // Builds the filter entity now because the change callbacks skip it while
            // templateApplied is still false.
            BuildFilterEntity();
            this.ApplyCommand.InvalidateCanExecute();

            //executing base method
            //must be executed after ModelEntityName and Form initialization
            if (Form != null)
            {
                // The base template logic runs only with a form; it must run after Form and
                // ModelEntityName are set.
                base.OnApplyTemplate(formTabControl, formGrid);

                if (DependencyEntityObject != null)
                {
                    // Keeps IsFilterValid current as the dependency entity's values change.
                    DependencyEntityObject.PropertyChanged += DependencyEntityObject_PropertyChanged;
                    IsFilterValid = DependencyEntityObject.IsValid;
                }
            }

            if (this.filterControl != null)
            {
                // The filter control follows this form's AstStatement one way, so it sees the same
                // parsed query.
                filterControl.SetBinding(ModelEntityFilter.AstStatementProperty,
                    new Binding("AstStatement") { Source = this, Mode = BindingMode.OneWay });
            }

            this.fullTextFilterTextBox = this.GetTemplateChild("PART_FullTextSearchTextBox") as TextBox;
            if (fullTextFilterTextBox != null)
            {
                // Return commits the full-text value at once. Any other key restarts the 200 ms
                // timer, so Timer_Tick commits it after the pause.
                this.fullTextFilterTextBox.KeyUp +=
                    (sender, e) =>
                    {
                        if (e.Key == Key.Return)
                        {
                            // Stopping the timer prevents a pending tick from committing the same
                            // text again.
                            timer.Stop();
                            if (fullTextFilterTextBox != null)
                            {
                                this.FullTextFilterValue = fullTextFilterTextBox.Text;
                            }

                        }
                        else
                        {
                            timer.Stop();
                            timer.Start();
                        }

                    };
            }
            templateApplied = true;
            // The filter is applied automatically once loaded, or immediately when the filter
            // entity has no relations.
            if (FormIsLoaded || (EntityObject != null && EntityObject.Entity.Relations.Count == 0))
                ApplyFilter(true);
        }

        /// <summary>
        /// Checks for validation errors using the Filter field
        /// </summary>
        internal void CheckFilter()
        {
            // Validation errors on the form take precedence over errors of the dependency entity;
            // each is shown in a message dialog.
            var validationError = DaldaVia.UI.Common.Validator.Error(this);
            if (validationError == null)
            {
                if (DependencyEntityObject != null && DependencyEntityObject.IsValid == false)
                {
                    ErrorDialog.ShowMessage(DependencyEntityObject.Error, null);
                    return;
                }
                // Passing false marks this as a user-triggered apply in FilterApplied.
                ApplyFilter(false);
            }
            else
            {
                ErrorDialog.ShowMessage(validationError.ErrorContent.ToString(), null);
            }
        }
        /// <summary>
        /// Updates FilterForm and raises FilterApplied event.
        /// </summary>
        /// <param name="automaticallyAppliedOnLoad">Indicates whether filter was automatically applied on form load.</param>
        internal void ApplyFilter(bool automaticallyAppliedOnLoad)
        {
            try
            {
                // Returns silently when the dependency entity is invalid; CheckFilter is the path
                // that shows the message.
                if (DependencyEntityObject != null && DependencyEntityObject.IsValid == false)
                    return;
                // Clears any error stored by a previous failed build or apply.
                this.Error = string.Empty;
                this.UpdateFilter();
                // Raised only after UpdateFilter succeeds; any exception is logged, shown and
                // stored in Error instead.
                this.OnFilterApplied(automaticallyAppliedOnLoad);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
                this.Error = ex.ToString();
            }
        }

        /// <summary>
        /// Raises FilterApplied event.
        /// </summary>
        protected virtual void OnFilterApplied(bool automaticallyAppliedOnLoad)
        {
            // Refreshes IsFilterValid before listeners of FilterApplied run.
            if (DependencyEntityObject != null)
            {
                IsFilterValid = DependencyEntityObject.IsValid;
            }
            if (this.FilterApplied != null)
            {
                this.FilterApplied(this, new FilterAppliedEventArgs(automaticallyAppliedOnLoad));
            }
        }

        /// <summary>
        /// Composition event (e.g. binding propertychanged event).
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnFormChanged(DependencyPropertyChangedEventArgs e)
        {
            // HasFilter simply tracks whether a form is present.
            this.HasFilter = this.Form != null;
            // Before the template is applied, OnApplyTemplate builds the filter entity itself.
            if (templateApplied)
                BuildFilterEntity();
        }

        /// <summary>
        /// Parses Statement into AstStatement only when no tree exists yet. Later writes to
        /// Statement, including the one in UpdateFilter, leave the tree untouched.
        /// </summary>
        private static void OnStatementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var filterControl = d as FilterForm;
            if (filterControl != null && e.NewValue != null && filterControl.AstStatement == null)
            {
                // A statement that fails to parse lets the exception escape the property setter.
                var queryLanguageStatement = new QueryLanguageStatement(filterControl.Statement);
                queryLanguageStatement.Parse();
                filterControl.AstStatement = queryLanguageStatement.StatementSyntaxTree;
            }
        }


        /// <summary>
        /// Rebuilds the filter entity for a new, non-null tree once the template is applied.
        /// HasAstStatement and the command state are updated for every change, including a reset to
        /// null.
        /// </summary>
        private static void OnAstStatementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var filterControl = (FilterForm)d;
            if (e.NewValue != null && filterControl.templateApplied)
            {
                filterControl.BuildFilterEntity();
            }
            filterControl.HasAstStatement = e.NewValue != null;
            filterControl.ApplyCommand.InvalidateCanExecute();
        }

        /// <summary>
        /// Detaches from the dependency entity and drops the template parts. The null checks in the
        /// key and timer handlers then make late events do nothing.
        /// </summary>
        public override void OnClosed()
        {
            base.OnClosed();
            if (this.DependencyEntityObject != null)
            {
                this.DependencyEntityObject.PropertyChanged -= DependencyEntityObject_PropertyChanged;
            }
            this.filterControl = null;
            this.filterControlContainer = null;
            this.fullTextFilterTextBox = null;
        }

        /// <summary>
        /// Collects the export parameters describing the current filter.
        /// </summary>
        /// <returns>The export parameters of the filter control and the full text search.</returns>
        public IEnumerable<ExportParameter> CollectExportQueryParameters()
        {
            // Fetches the filter control lazily, in case this is called before OnApplyTemplate or
            // after OnClosed cleared the field; it throws if the template has no such part.
            if (this.filterControl == null)
            {
                this.filterControl = GetTemplateChild("PART_ModelEntityFilter") as ModelEntityFilter;
                if (this.filterControl == null)
                {
                    Logger.Write(LogLevel.Error, "filterControl in FilterForm could not be loaded");
                    throw new Exception("filterControl in FilterForm could not be loaded");
                }
            }

            var exportParameters = this.filterControl.CollectExportQueryParameters();
            // Adds the full-text search as one more parameter only when a value has been entered.
            if (!string.IsNullOrEmpty(this.FullTextFilterValue))
            {
                exportParameters = exportParameters.Concat(new[] { new ExportParameter(Properties.Resources.FilterForm_FullTextSearch, string.Empty, this.FullTextFilterValue) });
            }
            return exportParameters;
        }

        /// <summary>
        /// Keeps IsFilterValid in step with every property change of the dependency entity.
        /// </summary>
        void DependencyEntityObject_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            IsFilterValid = DependencyEntityObject.IsValid;
        }

        /// <summary>
        /// Builds the filter entity.
        /// </summary>
        private void BuildFilterEntity()
        {
            // Errors while building are logged, shown and stored in Error rather than thrown.
            try
            {
                // Both collections are reset first, so stale names and parameters never survive a
                // rebuild.
                this.generatedNames.Clear();
                this.QueryParameters.Clear();
                // A filter entity needs a form plus either a model entity name or a parsed
                // statement; otherwise only the grid is reloaded.
                if (Form != null && (!string.IsNullOrEmpty(Form.ModelEntityName) || AstStatement != null))
                {
                    var queryParameters = new List<QueryParameter>();
                    // Fills queryParameters and generatedNames as side effects while returning the
                    // generated entity type.
                    var entity = ListConfigurationReflector.BuildFilterEntity(this.Form, this.AstStatement,
                        this.DataContextConnection.DataContext.Model, queryParameters, generatedNames, this.DataContextConnection.DataContext);
                    foreach (var queryParameter in queryParameters)
                    {
                        this.QueryParameters.Add(queryParameter);
                    }
                    //setting ModelEntityName
                    //and Entity
                    this.ModelEntityName = entity.Name;
                    // A new, empty filter entity replaces the previous one, so values entered
                    // earlier are not carried over.
                    this.EntityObject = entity.CreateEntityObject<EntityObject>(this.DataContextConnection.DataContext.Environment);
                    //hack. ReloadFormGrid first time executes ApplyFilter with value null
                    //DependencyEntityObject must be setted from FilterForm.xaml - ModelEntityFilter.TransferablePropertyName="EntityObject"
                    if (TemplateApplied)
                    {
                        // The grid is reloaded for the new entity before the filter is applied,
                        // and the apply is marked as automatic.
                        ReloadFormGrid();
                        ApplyFilter(true);
                    }
                }
                else
                {
                    if (TemplateApplied)
                    {
                        ReloadFormGrid();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
                this.Error = ex.ToString();
            }
        }

        /// <summary>
        /// Builds two summaries. FilterText lists the form fields bound to "=Current.X", the
        /// full-text value and the filter-control conditions. AdvancedFilterValue lists only the
        /// filter-control conditions.
        /// </summary>
        private void UpdateFilterText()
        {
            var stringBuilder = new StringBuilder();
            var advancedStringBuilder = new StringBuilder();
            if (Form != null)
            {
                // Flattens tabs, sections, columns and fields, keeping only bound cells.
                foreach (var boundCell in Form.Tabs.SelectMany(t => t.Sections).SelectMany(s => s.SectionColumns).SelectMany(c => c.Fields).Where(c => c is BoundCell).Cast<BoundCell>())
                {
                    // Only cells whose content ends in "=Current." followed by word characters are
                    // summarized.
                    if (!string.IsNullOrEmpty(boundCell.Content) && Regex.IsMatch(boundCell.Content, @"(=Current\.(\w)+)\z"))
                    {
                        var rightValue = default(object);
                        // "=Current.City" becomes "City", the member read from the filter entity.
                        var nameInEntity = boundCell.Content.Replace("=Current.", string.Empty);

                        var rightValueType = typeof(object);
                        var format = default(string);
                        CellTemplateBuilder b = null;
                        try
                        {
                            // Without a connection, the template builder gets null context and
                            // name.
                            var builderContext = this.DataContextConnection != null ? this.DataContextConnection.DataContext : null;
                            var builderName = this.DataContextConnection != null ? this.DataContextConnection.Name : null;
                            // Any failure creating the builder is swallowed; the value is then
                            // shown without a format.
                            b = CellTemplateBuilder.Create(boundCell, this.EntityObject.Entity, builderContext, false, false, builderName);
                        }
                        catch { }
                        var header = boundCell.Header;

                        // Properties get their data type and a display format; relations only get
                        // their data type.
                        if (EntityObject.Entity.Properties.Contains(nameInEntity))
                        {
                            rightValue = EntityObject.GetMember(nameInEntity);
                            rightValueType = EntityObject.Entity.Properties[nameInEntity].DataType;
                            if (b != null)
                            {
                                format = b.GetFormat();
                            }
                        }
                        else if (EntityObject.Entity.Relations.Contains(nameInEntity))
                        {
                            rightValue = EntityObject.GetMember(nameInEntity);
                            rightValueType = EntityObject.Entity.Relations[nameInEntity].DataType;
                        }

                        //identifying nullable types
                        if (TypeExtension.IsNullableType(rightValueType))
                            rightValueType = Nullable.GetUnderlyingType(rightValueType);

                        //formating rightvalue
                        if (rightValue != null && (rightValue as string) != string.Empty)
                        {
                            // Dates and decimals are formatted with the builder's format; booleans
                            // become the localized true/false texts.
                            if (rightValueType == typeof(DateTime))
                            {
                                rightValue = ((DateTime)rightValue).ToString(format);
                            }
                            else if (rightValueType == typeof(decimal))
                            {
                                rightValue = ((decimal)rightValue).ToString(format);
                            }
                            else if (rightValueType == typeof(bool))
                            {
                                if ((bool)rightValue)
                                {
                                    rightValue = Properties.Resources.FilterForm_TrueText;
                                }
                                else
                                {
                                    rightValue = Properties.Resources.FilterForm_FalseText;
                                }
                            }

                            // A header starting with "=" is an expression, compiled against the
                            // entity and evaluated to get the display text.
                            if (header.StartsWith("="))
                            {
                                //evaluated expression
                                //for eval value of dynamic expression
                                var entity = this.EntityObject.Entity;
                                header = entity != null
                                    ? ExpressionCompiler.CompileEnvironmentExpression<string>(header.Substring(1), entity, false, null, null).Function(null,
                                        this.DataContextConnection.DataContext.Environment, null)
                                    : string.Empty;
                            }
                            // A trailing colon is dropped unless it is the whole header, e.g.
                            // "City:" becomes "City", because AppendFilterText adds its own colon.
                            if (header.EndsWith(":") && header.Length > 1)
                            {
                                header = header.Substring(0, header.Length - 1);
                            }

                            // Fields with a null or empty value never reach this call, so they are
                            // left out of the summary.
                            AppendFilterText(stringBuilder, header, rightValue);
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(this.FullTextFilterValue))
                AppendFilterText(stringBuilder, Properties.Resources.FilterForm_FullTextSearch, this.FullTextFilterValue);

            if (this.filterControl != null)
            {
                // The first item that has an operator is always included. After that, an item is
                // included only when it has a logical operator.
                bool isThisTheFirstLoop = true;
                foreach (var filterItem in this.filterControl.FilterItems)
                {
                    object rightValue = null;
                    string leftValue = string.Empty;
                    if (filterItem.FilterOperator != null
                                  && ((!string.IsNullOrEmpty(filterItem.FilterLogicalOperator)) | isThisTheFirstLoop))
                    {
                        // Property operands use their invariant friendly path; anything else uses
                        // ToString.
                        if (filterItem.LeftValue is ModelEntityFilterProperty)
                        {
                            leftValue = ((ModelEntityFilterProperty)filterItem.LeftValue).InvariantFriendlyPath;
                        }
                        else
                        {
                            leftValue = filterItem.LeftValue.ToString();
                        }

                        // For boolean and null operators on member access, a fixed word stands in
                        // for the right value. For other left tree types, the right value stays
                        // null.
                        if (filterItem.FilterOperator.IsBooleanOperator)
                        {
                            if (filterItem.LeftTreeType == ModelEntityFilterType.MemberAccess)
                            {
                                if (filterItem.FilterOperator.Type == ModelEntityFilterOperatorType.IS_TRUE)
                                {
                                    rightValue = Properties.Resources.FilterForm_TrueText;
                                }
                                else if (filterItem.FilterOperator.Type == ModelEntityFilterOperatorType.IS_FALSE)
                                {
                                    rightValue = Properties.Resources.FilterForm_FalseText;
                                }
                            }
                        }
                        else if (filterItem.FilterOperator.IsNullOperator)
                        {
                            if (filterItem.LeftTreeType == ModelEntityFilterType.MemberAccess)
                            {
                                if (filterItem.FilterOperator.Type == ModelEntityFilterOperatorType.IS_NULL)
                                {
                                    rightValue = "Null";
                                }
                                else if (filterItem.FilterOperator.Type == ModelEntityFilterOperatorType.IS_NOT_NULL)
                                {
                                    rightValue = "Not Null";
                                }
                            }
                        }
                        else if (filterItem.LeftValue is ModelEntityFilterProperty && ((ModelEntityFilterProperty)filterItem.LeftValue).Property is GuidProperty)
                        {
                            // Guid values are normalised through parsing; text that does not parse
                            // leaves the right value null.
                            Guid id;
                            if (Guid.TryParse(filterItem.RightValue.ToString(), out id))
                            {
                                rightValue = id.ToString();
                            }
                        }
                        else
                        {
                            rightValue = filterItem.RightValue;
                        }

                        // The same pair goes into both the full summary and the advanced one.
                        AppendFilterText(stringBuilder, leftValue, rightValue);
                        AppendFilterText(advancedStringBuilder, leftValue, rightValue);
                        // Cleared only after an item is actually appended.
                        isThisTheFirstLoop = false;
                    }
                }
            }

            // FilterText falls back to the "no filter" text, while AdvancedFilterValue is left as
            // an empty string.
            if (stringBuilder.Length == 0)
            {
                stringBuilder.Append(Properties.Resources.FilterForm_NoFilterApplied.ToString());
            }

            this.FilterText = stringBuilder.ToString();
            this.AdvancedFilterValue = advancedStringBuilder.ToString();
        }

        private void AppendFilterText(StringBuilder stringBuilder, string header, object value)
        {
            // Pairs are separated by five spaces, e.g. "City: Paris     Zip: 123".
            if (stringBuilder.Length > 0)
            {
                stringBuilder.Append("     ");
            }

            stringBuilder.Append(string.Format("{0}: {1}", header, value));
        }

        /// <summary>
        /// Fires 200 ms after the last non-Return key in the full-text box; it stops the timer
        /// first so each burst of typing is committed once.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
            // OnClosed clears the box reference, so a tick after closing does nothing.
            if (fullTextFilterTextBox != null)
            {
                this.FullTextFilterValue = fullTextFilterTextBox.Text;
                UpdateFilterText();
            }
        }

        /// <summary>
        /// Handles keys when pressed on TextBox.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        void FilterForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Return or F5 anywhere in the form applies the filter, just as the apply command
            // does.
            if (e.Key == Key.Return || e.Key == Key.F5)
            {
                Control control = null;
                control = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this)) as Control;
                if (control != null)
                {
                    // Moving focus away and back makes the focused control lose focus once, so
                    // bindings that update on lost focus push their values before CheckFilter
                    // reads them.
                    control.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    control.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));

                    control.IsEnabledChanged += base.FocusedElement_IsEnabledChanged;
                }
                //control is changed inside CheckFilter method, so reactivation is needed
                this.CheckFilter();
                // Marks the key as handled so Return or F5 is not processed further after the
                // filter has been applied.
                e.Handled = true;
            }
        }
    }
}
