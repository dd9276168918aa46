/*
 * A WPF control that lets a user build a list of filter rows over one model entity and turns them
 * into a query-language condition string. Setting AstStatement and DataContextConnection, in
 * either order, runs LoadModelEntityProperties, which clears the rows and looks up the entity
 * named in the statement's FROM clause. Assigning ModelEntity then fills ModelEntityProperties
 * through its change callback. The add and delete commands edit FilterItems, and any collection or
 * row edit sets FilterHasChanges. UpdateFilterCondition joins the rows into FilterCondition using
 * the FROM alias, raises FilterApplied and clears FilterHasChanges. CollectExportQueryParameters
 * reads the same rows but returns friendly paths for export.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reactive.Concurrency;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Export;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using Telerik.Windows.Controls;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    public class ModelEntityFilter : Control
    {
        #region properties

        /// <summary>
        /// The change callback recomputes ModelEntityProperties from the new entity; the setter is
        /// private and is called only from LoadModelEntityProperties.
        /// </summary>
        public static readonly DependencyProperty ModelEntityProperty = DependencyProperty.Register("ModelEntity", typeof(ModelEntityBase), typeof(ModelEntityFilter), new PropertyMetadata(null, OnModelEntityChanged));
        
        /// <summary>
        /// Built in the constructor; running it reads DataContextConnection.DataContext, so the
        /// connection must already be set.
        /// </summary>
        public ICommand AddFilterItemCommand { get; private set; }

        public ICommand DeleteFilterItemCommand { get; private set; }

        public static readonly DependencyProperty FilterItemsProperty = DependencyProperty.Register("FilterItems", typeof(ObservableCollection<ModelEntityFilterItem>), typeof(ModelEntityFilter), new PropertyMetadata(null));

        public static readonly DependencyProperty ModelEntityPropertiesProperty = DependencyProperty.Register("ModelEntityProperties", typeof(IEnumerable<ModelEntityFilterProperty>), typeof(ModelEntityFilter), new PropertyMetadata(null));

        /// <summary>
        /// Each change reloads the entity properties; loading needs both this and AstStatement to
        /// be non-null, so whichever of the two arrives second does the work.
        /// </summary>
        public static readonly DependencyProperty DataContextConnectionProperty
            = DependencyProperty.Register("DataContextConnection", typeof(DataContextConnection), typeof(ModelEntityFilter), new PropertyMetadata(null, OnDataContextConnectionDPChanged));

        public ModelEntityBase ModelEntity
        {
            get { return (ModelEntityBase)GetValue(ModelEntityProperty); }
            private set { SetValue(ModelEntityProperty, value); }
        }

        public ObservableCollection<ModelEntityFilterItem> FilterItems
        {
            get { return (ObservableCollection<ModelEntityFilterItem>)GetValue(FilterItemsProperty); }
            set { SetValue(FilterItemsProperty, value); }
        }

        public IEnumerable<ModelEntityFilterProperty> ModelEntityProperties
        {
            get { return (IEnumerable<ModelEntityFilterProperty>)GetValue(ModelEntityPropertiesProperty); }
            set { SetValue(ModelEntityPropertiesProperty, value); }
        }

        public DataContextConnection DataContextConnection
        {
            get { return (DataContextConnection)GetValue(DataContextConnectionProperty); }
            set { SetValue(DataContextConnectionProperty, value); }
        }

        /// <summary>
        /// Set to true by any row or collection change and reset to false only after
        /// UpdateFilterCondition has published a condition.
        /// </summary>
        public static readonly DependencyProperty FilterHasChangesProperty = DependencyProperty.Register("FilterHasChanges", typeof(bool), typeof(ModelEntityFilter), new PropertyMetadata(false));

        public static readonly DependencyProperty FilterConditionProperty = DependencyProperty.Register("FilterCondition", typeof(string), typeof(ModelEntityFilter), new PropertyMetadata(null));

        /// <summary>
        /// Its FromClause supplies both the alias used in every member path and the entity name
        /// looked up on load; the callback loads only for a non-null value.
        /// </summary>
        internal static readonly DependencyProperty AstStatementProperty = DependencyProperty.Register("AstStatement", typeof(AstStatement), typeof(ModelEntityFilter), new PropertyMetadata(null, OnAstStatementChanged));

        public string FilterCondition
        {
            get { return ((string)GetValue(FilterConditionProperty)); }
            private set { SetValue(FilterConditionProperty, value); }
        }

        public bool FilterHasChanges
        {
            get { return (bool)GetValue(FilterHasChangesProperty); }
            set { SetValue(FilterHasChangesProperty, value); }
        }

        internal AstStatement AstStatement
        {
            get { return ((AstStatement)GetValue(AstStatementProperty)); }
            set { SetValue(AstStatementProperty, value); }
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Raised by UpdateFilterCondition after FilterCondition is assigned and before
        /// FilterHasChanges is cleared, so handlers still see the flag set.
        /// </summary>
        public event EventHandler<EventArgs> FilterApplied;

        #endregion

        #region constructors
        /// <summary>
        /// Static constructor
        /// </summary>
        static ModelEntityFilter()
        {
            // set the default style
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModelEntityFilter), new FrameworkPropertyMetadata(typeof(ModelEntityFilter)));
        }

        #endregion constructors

        #region override
        /// <summary>
        /// Constructor
        /// </summary>
        public ModelEntityFilter() : base()
        {
            // create filter items
            this.FilterItems = new ObservableCollection<ModelEntityFilterItem>();

            // register for events
            this.FilterItems.CollectionChanged += FilterItems_CollectionChanged;

            // attach to commands
            this.AddFilterItemCommand = new DelegateCommand((o) =>
            {
                // The row gets the data context so that choosing a relation on its left side can
                // query candidate objects.
                ModelEntityFilterItem item = new ModelEntityFilterItem(this.DataContextConnection.DataContext);
                // Subscribing here lets edits inside the new row mark the filter as changed.
                item.PropertyChanged += FilterItem_PropertyChanged;
                // Adding raises CollectionChanged, which recomputes which rows may show a logical
                // operator.
                FilterItems.Add(item);
            });

            this.DeleteFilterItemCommand = new DelegateCommand((o) =>
            {
                ModelEntityFilterItem item = o as ModelEntityFilterItem;
                if (item != null)
                {
                    // The handler is detached before removal so a removed row can no longer set
                    // FilterHasChanges.
                    item.PropertyChanged -= FilterItem_PropertyChanged;
                    this.FilterItems.Remove(item);
                }
            });
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
        #endregion override

        #region methods
        /// <summary>
        /// Returns one parameter per row that reports IsComplete. Passing true for friendly names
        /// makes member sides come out as InvariantFriendlyPath instead of alias-qualified paths,
        /// and each row's FilterLogicalOperator is not used. AstStatement must be set, because its
        /// alias is read for every row.
        /// </summary>
        public IEnumerable<ExportParameter> CollectExportQueryParameters()
        {
            List<ExportParameter> returnValue = new List<ExportParameter>();

            foreach (var item in this.FilterItems)
            {
                if (item.IsComplete)
                {
                    string leftValue = this.GetStatementPart(item.LeftTreeType, item.LeftValue, this.AstStatement.FromClause.Alias, true);
                    string rightValue = this.GetStatementPart(item.RightTreeType, item.RightValue, this.AstStatement.FromClause.Alias, true);

                    returnValue.Add(new ExportParameter(leftValue, item.FilterOperator.Description, rightValue));
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Builds FilterCondition from the rows in order. Any exception inside the loop is caught
        /// and rethrown as a plain Exception that carries only the message; in that case
        /// FilterCondition, the event and the change flag are left as they were.
        /// </summary>
        internal void UpdateFilterCondition()
        {
            string errorMessage = string.Empty;
            try
            {
                StringBuilder sb = new StringBuilder();

                bool firstFilter = true;
                foreach (var item in this.FilterItems)
                {
                    // A row is written only if it has an operator and is either the first written
                    // row or has a connector. Example: rows A (no operator), B (And), C (Or) give
                    // "B … Or C …", because B becomes the first written row and gets no connector.
                    if (item.FilterOperator != null && (!string.IsNullOrEmpty(item.FilterLogicalOperator) || firstFilter))
                    {
                        // Remembers where this row begins so a rejected Guid row can be cut off
                        // again.
                        int rowStart = sb.Length;
                        if (!firstFilter)
                            sb.Append(" " + item.FilterLogicalOperator + " ");

                        // Boolean operators compare the left property with a literal; with alias X
                        // and path Active this gives "X.Active = True ".
                        if (item.FilterOperator.IsBooleanOperator)
                        {
                            // left is always a property

                            if (item.LeftTreeType == ModelEntityFilterType.MemberAccess)
                            {
                                // Passing false gives the alias-qualified form, e.g. "X.Active",
                                // rather than the friendly path.
                                sb.Append(GetStatementPart(item.LeftTreeType, item.LeftValue, this.AstStatement.FromClause.Alias, false));
                                if (item.FilterOperator.Type == ModelEntityFilterOperatorType.IS_TRUE)
                                {
                                    sb.Append(" = True ");
                                }
                                else if (item.FilterOperator.Type == ModelEntityFilterOperatorType.IS_FALSE)
                                {
                                    sb.Append(" = False ");
                                }
                            }
                        }
                        else if (item.FilterOperator.IsNullOperator)
                        {
                            // left is always a property
                            if (item.LeftTreeType == ModelEntityFilterType.MemberAccess)
                            {
                                // Null checks write, for example, "X.Name = Null " or "X.Name <>
                                // Null ".
                                sb.Append(GetStatementPart(item.LeftTreeType, item.LeftValue, this.AstStatement.FromClause.Alias, false));
                                if (item.FilterOperator.Type == ModelEntityFilterOperatorType.IS_NULL)
                                {
                                    sb.Append(" = Null ");
                                }
                                else if (item.FilterOperator.Type == ModelEntityFilterOperatorType.IS_NOT_NULL)
                                {
                                    sb.Append(" <> Null ");
                                }
                            }
                        }
                        else if (item.LeftValue is ModelEntityFilterProperty && ((ModelEntityFilterProperty)item.LeftValue).Property is GuidProperty)
                        {
                            // handling for filter with left being a member access (=property) of type GUID
                            // right can only be a GUID

                            Guid targetGuid;
                            // An invalid Guid leaves this row out, its connector included, but does
                            // not stop the loop. The message is thrown only after the condition from
                            // the other rows has been published.
                            if (Guid.TryParse(item.RightValue.ToString(), out targetGuid))
                            {
                                // Guid.TryParse accepts the text with or without braces;
                                // GetStatementPart then adds braces to the right side only where
                                // they are missing.
                                sb.Append(GetStatementPart(item.LeftTreeType, item.LeftValue, this.AstStatement.FromClause.Alias));
                                sb.Append(" " + item.FilterOperator.Description + " ");
                                sb.Append(GetStatementPart(item.RightTreeType, item.RightValue, this.AstStatement.FromClause.Alias));
                            }
                            else
                            {
                                errorMessage = "Please enter a valid Guid.";
                                // Truncating to rowStart also removes the connector written for
                                // this row. firstFilter is not cleared by the continue, so the
                                // next written row is still treated as the first.
                                sb.Length = rowStart;
                                continue;
                            }
                        }
                        else
                        {
                            // default
                            sb.Append(GetStatementPart(item.LeftTreeType, item.LeftValue, this.AstStatement.FromClause.Alias));
                            sb.Append(" " + item.FilterOperator.Description + " ");
                            // For example alias X, path Amount, operator description ">" and
                            // numeric 5 give "X.Amount > 5".
                            sb.Append(GetStatementPart(item.RightTreeType, item.RightValue, this.AstStatement.FromClause.Alias));
                        }
                        // Cleared only after a row has actually been written, so rows skipped
                        // earlier never start the connector sequence.
                        firstFilter = false;
                    }
                }

                // This is published even when a Guid row was rejected; the message is thrown after
                // this point.
                this.FilterCondition = sb.ToString();

                this.OnFilterApplied();
                this.FilterHasChanges = false;
            }
            catch (Exception exception)
            {
                // An exception message replaces any Guid message collected earlier.
                errorMessage = exception.Message;
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                throw new Exception(errorMessage);
            }
        }

        protected virtual void OnFilterApplied()
        {
            if (this.FilterApplied != null)
                this.FilterApplied(this, new EventArgs());
        }
        #endregion methods

        #region delegates
        /// <summary>
        /// A null entity yields an empty list, so bindings show no properties. Otherwise the call
        /// reads DataContextConnection.DataContext, which is already set when this runs from
        /// LoadModelEntityProperties. ToArray evaluates the property list once.
        /// </summary>
        private static void OnModelEntityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ModelEntityFilter filter = (ModelEntityFilter)d;

            ModelEntityBase modelEntity = e.NewValue as ModelEntityBase;
            if (modelEntity == null)
            {
                filter.ModelEntityProperties = new List<ModelEntityFilterProperty>();
                return;
            }

            filter.ModelEntityProperties = modelEntity.GetAllFilterProperties(filter.DataContextConnection.DataContext).ToArray();
        }

        private static void OnAstStatementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ModelEntityFilter filter = (ModelEntityFilter)d;

            if (filter.AstStatement != null)
                filter.LoadModelEntityProperties();
        }

        private static void OnDataContextConnectionDPChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ModelEntityFilter filter = (ModelEntityFilter)d;
            filter.LoadModelEntityProperties();
        }

        /// <summary>
        /// Runs only when both the statement and the connection are set. CollectionChanged is
        /// detached around Clear so that a reload does not mark the filter as changed. Lookup
        /// errors are logged and shown in a dialog instead of being propagated.
        /// </summary>
        private void LoadModelEntityProperties()
        {
            if (this.AstStatement != null && this.DataContextConnection != null)
            {
                try
                {
                    this.FilterItems.CollectionChanged -= FilterItems_CollectionChanged;
                    this.FilterItems.Clear();
                    this.ModelEntity = this.DataContextConnection.DataContext.Model.GetModelEntity(this.AstStatement.FromClause.SourceEntityName);

                    this.FilterItems.CollectionChanged += FilterItems_CollectionChanged;
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Error, ex);
                    ErrorDialog.ShowErrorMessage(ex);
                }
            }
        }

        /// <summary>
        /// Only the first row may not carry a logical operator. For example, after the first of
        /// three rows is deleted, the former second row becomes first and loses it. Any change
        /// marks the filter dirty.
        /// </summary>
        private void FilterItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // reset the logical operator stuff 
            foreach (var item in this.FilterItems)
                if (item == this.FilterItems.First())
                    item.LogicalOperatorAllowed = false;
                else
                    item.LogicalOperatorAllowed = true;

            this.FilterHasChanges = true;
        }

        /// <summary>
        /// Only edits to operands, operand types, the operator or the connector count as changes;
        /// notifications such as "Error" or "ValidOperators" are ignored.
        /// </summary>
        private void FilterItem_PropertyChanged(object source, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case "LeftValue":
                case "RightValue":
                case "FilterLogicalOperator":
                case "LeftTreeType":
                case "RightTreeType":
                case "FilterOperator":
                    this.FilterHasChanges = true;
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// Maps a parsed tree node to a row value. A boolean literal becomes a
        /// BooleanFilterProperty, other literals return their raw value, and member accesses are
        /// looked up by dotted path; any other node becomes its string form.
        /// </summary>
        private object Convert(DaldaViaCommonTree item)
        {
            if (item is AstLiteral)
            {
                AstLiteral literal = item as AstLiteral;
                if (item.TypeName == "LITERALBOOLEAN")
                {
                    return new BooleanFilterProperty() { Value = bool.Parse(literal.Value.ToString()), InvariantFriendlyValue = literal.Value.ToString() };
                }
                else
                    return literal.Value;
            }
            else if (item is AstMemberAccess)
            {
                AstMemberAccess memberAccess = item as AstMemberAccess;

                string path = memberAccess.Member;

                // Prefixing the reversed reference path restores the original order: Member Name
                // with references [Customer, Address] becomes "Customer.Address.Name".
                if (memberAccess.HasRelationReferencePath)
                    memberAccess.RelationReferencePath.Reverse().ToList().ForEach(r => { path = r + "." + path; });

                return this.ModelEntity.GetAllFilterProperties(this.DataContextConnection.DataContext).FirstOrDefault(p => p.Path == path);
            }

            return TcqlTreeTranslator.ConvertToString(item, false);
        }

        /// <summary>
        /// Turns one operand into condition text according to its type. A relation with alias X,
        /// path Customer and target Customer gives "X.Customer.CustomerUuid". A decimal 1.5 is
        /// written as "1.5" regardless of culture. A null numeric becomes "Null", and an unknown
        /// type gives an empty string.
        /// </summary>
        private string GetStatementPart(ModelEntityFilterType filterType, object filterValue, string alias, bool useFriendlyNames = false)
        {
            switch (filterType)
            {
                case ModelEntityFilterType.MemberAccess:
                    if (useFriendlyNames)
                    {
                        // Friendly paths are used only for export parameters.
                        return ((ModelEntityFilterProperty)filterValue).InvariantFriendlyPath;
                    }
                    else
                    {
                        if (((ModelEntityFilterProperty)filterValue).Property is Relation)
                        {
                            ModelEntityFilterProperty filterProperty = (ModelEntityFilterProperty)filterValue;
                            Relation filterPropertyRelation = filterProperty.Property as Relation;
                            return $"{alias}.{filterProperty.Path}.{filterPropertyRelation.Target.Name}Uuid";
                        }
                        else
                        {
                            return alias + "." + ((ModelEntityFilterProperty)filterValue).Path;
                        }
                    }


                case ModelEntityFilterType.String:
                    return ConditionBuilder.ToTCQLString(filterValue.ToString());

                case ModelEntityFilterType.Guid:
                    string guid = filterValue.ToString();
                    // Braces are added only where missing, so both "{g}" and "g" end up as "{g}".
                    if (!guid.StartsWith("{")) guid = "{" + guid;
                    if (!guid.EndsWith("}")) guid += "}";

                    return guid;

                case ModelEntityFilterType.EntityObject:
                    return ((filterValue != null) ? ConditionBuilder.ToTCQLString(((EntityObject)filterValue).ObjectUuid) : ConditionBuilder.TCQLNullString);

                case ModelEntityFilterType.Null:
                    return ConditionBuilder.TCQLNullString;

                case ModelEntityFilterType.DateTime:
                    return ConditionBuilder.ToTCQLString(((DateTime)filterValue));

                case ModelEntityFilterType.Boolean:
                    // Yields bool.ToString(), that is "True" or "False".
                    return ((BooleanFilterProperty)filterValue).Value.ToString();

                case ModelEntityFilterType.Numeric:
                    if (filterValue is decimal)
                        return ((decimal)filterValue).ToString(CultureInfo.InvariantCulture.NumberFormat);
                    else if (filterValue != null)
                        return filterValue.ToString();
                    else
                        return "Null";

                case ModelEntityFilterType.FreeText:
                    return filterValue.ToString();

                default:
                    return string.Empty;
            }
        }
        #endregion delegates
    }
}
