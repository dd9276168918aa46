/*
 * A view model for one filter row: a left operand, an operator, a right operand and a logical
 * connector, each with a type tag. Setting LeftValue drives most of the behavior. It picks the
 * right-side type and a default value from the chosen property's data type, or, for a relation,
 * starts an asynchronous query that fills RightValueCandidates on the dispatcher. The Is…Compare
 * properties inspect whichever side is a member access and decide which operator set
 * ValidOperators offers. The owning filter listens to PropertyChanged and sets
 * LogicalOperatorAllowed from the row's position.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using System.Collections.Concurrent;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Data;
using System.Reactive.Linq;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    public class ModelEntityFilterItem : ViewModel
    {
        #region private fields
        /// <summary>
        /// Shared by all rows and filled once in the static constructor; "And" comes first, so it
        /// is the default connector for new rows.
        /// </summary>
        private static ObservableCollection<string> logicalOperators;
        private ModelEntityFilterOperator filterOperator;
        private string filterLogicalOperator;
        private bool logicalOperatorAllowed;
        private object leftValue;
        private object rightValue;
        private ModelEntityFilterType leftTreeType;
        private ModelEntityFilterType rightTreeType;
        private AstRelationalOperator astOperator;
        private IDataContext dataContext;
        /// <summary>
        /// Subscription of the current candidate query; it is disposed when another relation is
        /// chosen, so results from the earlier query stop arriving.
        /// </summary>
        private IDisposable rightValueCandidateFetch;
        #endregion private fields

        #region properties

        /// <summary>
        /// Static constructor.
        /// </summary>
        static ModelEntityFilterItem()
        {
            logicalOperators = new ObservableCollection<string>();

            logicalOperators.Add("And");
            logicalOperators.Add("Or");
        }

        /// <summary>
        /// Starts empty and is replaced with a new collection each time a relation is chosen on the
        /// left side.
        /// </summary>
        private ObservableCollection<EntityObject> rightValueCandidates = new ObservableCollection<EntityObject>();

        public ModelEntityFilterOperator FilterOperator
        {
            get { return this.filterOperator; }
            set
            {
                this.filterOperator = value;
                // Raising "Error" as well makes bound validation re-query the row.
                this.OnPropertyChanged("FilterOperator");
                this.OnPropertyChanged("Error");
            }
        }

        public string FilterLogicalOperator
        {
            get { return this.filterLogicalOperator; }
            set
            {
                this.filterLogicalOperator = value;
                this.OnPropertyChanged("FilterLogicalOperator");
                this.OnPropertyChanged("Error");
            }
        }

        public bool LogicalOperatorAllowed
        {
            get { return this.logicalOperatorAllowed; }
            set
            {
                // Notifies only on an actual change, because the filter reassigns this value for
                // every row on each collection change.
                if (this.logicalOperatorAllowed != value)
                {
                    this.logicalOperatorAllowed = value;
                    this.OnPropertyChanged("LogicalOperatorAllowed");
                    this.OnPropertyChanged("Error");
                }
            }
        }

        /// <summary>
        /// Checks run in this order: boolean, relation, text, null, then general property
        /// operators. A bool? property therefore gets BooleanOperators even though IsNullCompare
        /// also matches it, while a byte[] property falls through to NullOperators.
        /// </summary>
        public ModelEntityFilterOperator[] ValidOperators
        {
            get
            {
                if (this.IsBooleanCompare)
                    return ModelEntityFilterOperator.BooleanOperators;
                else if (this.IsRelationCompare)
                    return ModelEntityFilterOperator.RelationOperators;
                else if (this.IsTextCompare)
                    return ModelEntityFilterOperator.TextOperators;
                else if (this.IsNullCompare == true)
                    return ModelEntityFilterOperator.NullOperators;

               return ModelEntityFilterOperator.PropertyOperators;
            }
        }

        /// <summary>
        /// Only a member-access left side is checked, and it must be a ModelElement; rows with any
        /// other left type count as complete whatever their values are.
        /// </summary>
        public bool IsComplete
        {
            get
            {
                switch (this.LeftTreeType)
                {
                    case ModelEntityFilterType.MemberAccess:
                        if (this.LeftValue is ModelElement)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    default:
                        return true;
                }
            }
        }

        public ObservableCollection<string> LogicalOperators
        {
            get { return logicalOperators; }
        }

        /// <summary>
        /// The right type and its default value are reset only when the type changes. Switching
        /// from one decimal property to another keeps the entered number, while switching from a
        /// string property to a decimal one sets 0.0m and Numeric.
        /// </summary>
        public object LeftValue
        {
            get { return this.leftValue; }
            set
            {
                this.leftValue = value;

                OnPropertyChanged("LeftValue");

                if (this.LeftValue is ModelEntityFilterProperty && ((ModelEntityFilterProperty)this.LeftValue).Property is ModelProperty)
                {
                    var def = (ModelProperty)((ModelEntityFilterProperty)this.LeftValue).Property;
                    Type type = def.DataType;

                    // Both the plain and the nullable forms of each value type map to the same
                    // right-side type.
                    if (type == typeof(DateTime) || type == typeof(DateTime?))
                    {
                        if (this.RightTreeType != ModelEntityFilterType.DateTime)
                        {
                            this.RightValue = DateTime.Today;
                            this.RightTreeType = ModelEntityFilterType.DateTime;
                        }
                    }
                    else if (type == typeof(Decimal) || type == typeof(Decimal?))
                    {
                        if (this.RightTreeType != ModelEntityFilterType.Numeric)
                        {
                            this.RightValue = 0.0m;
                            this.RightTreeType = ModelEntityFilterType.Numeric;
                        }
                    }
                    else if (type == typeof(bool) || type == typeof(bool?))
                    {
                        if (this.RightTreeType != ModelEntityFilterType.Boolean)
                        {
                            this.RightValue = true;
                            this.RightTreeType = ModelEntityFilterType.Boolean;
                        }
                    }
                    else if (type == typeof(Guid) || type == typeof(Guid?))
                    {
                        if (this.RightTreeType != ModelEntityFilterType.Guid)
                        {
                            this.RightValue = string.Empty;
                            this.RightTreeType = ModelEntityFilterType.Guid;
                        }
                    }
                    else if (type == typeof(String))
                    {
                        if (this.RightTreeType != ModelEntityFilterType.String)
                        {
                            this.RightValue = string.Empty;
                            this.RightTreeType = ModelEntityFilterType.String;
                        }
                    }
                    else if (type == typeof(byte[]))
                    {
                        if (this.RightTreeType != ModelEntityFilterType.Boolean)
                        {
                            this.RightValue = true;
                            this.RightTreeType = ModelEntityFilterType.Boolean;
                        }
                    }
                }
                else if ((this.LeftValue is ModelEntityFilterProperty) && (((ModelEntityFilterProperty)this.LeftValue).Property is Relation))
                {
                    if (this.RightTreeType != (ModelEntityFilterType.EntityObject))
                    {
                        this.RightTreeType = ModelEntityFilterType.EntityObject;
                    }

                    var relation = (Relation)((ModelEntityFilterProperty)this.LeftValue).Property;

                    if (rightValueCandidateFetch != null)
                    {
                        rightValueCandidateFetch.Dispose();
                        rightValueCandidateFetch = null;
                    }
                    // A fresh collection is assigned; the subscription adds to the field, so items
                    // go to whichever collection is current.
                    this.RightValueCandidates = new ObservableCollection<EntityObject>();

                    // Builds a query over every object of the relation's target, e.g. "From X In
                    // Customer Select X" for target Customer.
                    var data = this.dataContext.SelectAsync("From X In " + relation.Target.Name + " Select X", null, null);
                    // ObserveOnDispatcher runs the adds on the UI thread. Completion and error
                    // both re-raise the candidate and right-value notifications so the bindings
                    // refresh; the error itself is not reported.
                    rightValueCandidateFetch = data.ObserveOnDispatcher().Subscribe(c => { rightValueCandidates.Add(c); }, ex => { OnPropertyChanged("RightValueCandidates"); OnPropertyChanged("RightValue"); }, () => { OnPropertyChanged("RightValueCandidates"); OnPropertyChanged("RightValue"); });
                    // The old right value refers to the previous target, so it is cleared.
                    this.RightValue = null;
                }
                else if (this.LeftValue is EntityObject)
                {
                    this.LeftTreeType = ModelEntityFilterType.EntityObject;
                }
                else if (this.LeftValue == null)
                {
                    this.LeftValue = ModelEntityFilterType.Null;
                }

                // Notifying ValidOperators after every assignment makes the operator list rebind
                // to the new left side.
                OnPropertyChanged("ValidOperators");
                OnPropertyChanged("Error");
            }
        }
        
        public object RightValue
        {
            get { return this.rightValue; }
            set
            {
                this.rightValue = value;
                OnPropertyChanged("RightValue");
            }
        }

        public ObservableCollection<EntityObject> RightValueCandidates
        {
            get { return this.rightValueCandidates; }
            set
            {
                this.rightValueCandidates = value;
                OnPropertyChanged("RightValueCandidates");
            }
        }

        /// <summary>
        /// True when either side is a member access to a bool or bool? property.
        /// </summary>
        public bool IsBooleanCompare
        {
            get
            {
                if (this.LeftTreeType == ModelEntityFilterType.MemberAccess && this.LeftValue != null)
                {
                    var lVal = this.LeftValue as ModelEntityFilterProperty;
                    if (lVal != null)
                    {
                        var AttrB = lVal.Property as ModelProperty;
                        if (AttrB != null)
                        {
                            if (AttrB.DataType == typeof(bool) || AttrB.DataType == typeof(bool?))
                            {
                                return true;
                            }
                        }
                    }
                }

                if (this.RightTreeType == ModelEntityFilterType.MemberAccess && this.RightValue != null)
                {
                    var rVal = this.RightValue as ModelEntityFilterProperty;
                    if (rVal != null)
                    {
                        var AttrB = rVal.Property as ModelProperty;
                        if (AttrB != null)
                        {
                            if (AttrB.DataType == typeof(bool) || AttrB.DataType == typeof(bool?))
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// True when either side is a member access to a byte[] or bool? property.
        /// </summary>
        public bool IsNullCompare
        {
            get
            {
                if (this.LeftTreeType == ModelEntityFilterType.MemberAccess && this.LeftValue != null)
                {
                    var lVal = this.LeftValue as ModelEntityFilterProperty;
                    if (lVal != null)
                    {
                        var AttrB = lVal.Property as ModelProperty;
                        if (AttrB != null)
                        {
                            if (AttrB.DataType == typeof(byte[]) || AttrB.DataType == typeof(bool?))
                            {
                                return true;
                            }
                        }
                    }
                }

                if (this.RightTreeType == ModelEntityFilterType.MemberAccess && this.RightValue != null)
                {
                    var rVal = this.RightValue as ModelEntityFilterProperty;
                    if (rVal != null)
                    {
                        var AttrB = rVal.Property as ModelProperty;
                        if (AttrB != null)
                        {
                            if (AttrB.DataType == typeof(byte[]) || AttrB.DataType == typeof(bool?))
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// True when either side is a member access whose element is a Relation.
        /// </summary>
        public bool IsRelationCompare
        {
            get
            {
                if (this.LeftTreeType == ModelEntityFilterType.MemberAccess && this.LeftValue != null)
                {
                    var lVal = this.LeftValue as ModelEntityFilterProperty;
                    if (lVal != null)
                    {
                        if (lVal.Property is Relation)
                        {
                            return true;
                        }
                    }
                }

                if (this.RightTreeType == ModelEntityFilterType.MemberAccess && this.RightValue != null)
                {
                    var lVal = this.RightValue as ModelEntityFilterProperty;
                    if (lVal != null)
                    {
                        if (lVal.Property is Relation)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// True for a text property, or for a calculated property whose data type is string, on
        /// either side.
        /// </summary>
        public bool IsTextCompare
        {
            get
            {
                if (this.LeftTreeType == ModelEntityFilterType.MemberAccess && this.LeftValue != null)
                {
                    var lVal = this.LeftValue as ModelEntityFilterProperty;
                    if (lVal != null)
                    {
                        if (lVal.Property is TextProperty || (lVal.Property is CalculatedProperty && ((ModelProperty)lVal.Property).DataType == typeof(string)))
                        {
                            return true;
                        }
                    }
                }

                if (this.RightTreeType == ModelEntityFilterType.MemberAccess && this.RightValue != null)
                {
                    var lVal = this.RightValue as ModelEntityFilterProperty;
                    if (lVal != null)
                    {
                        if (lVal.Property is TextProperty || (lVal.Property is CalculatedProperty && ((ModelProperty)lVal.Property).DataType == typeof(string)))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        public ModelEntityFilterType LeftTreeType
        {
            get { return this.leftTreeType; }
            set
            {
                this.leftTreeType = value;
                OnPropertyChanged("LeftTreeType");
            }
        }

        public ModelEntityFilterType RightTreeType
        {
            get { return this.rightTreeType; }
            set
            {
                this.rightTreeType = value;
                OnPropertyChanged("RightTreeType");
            }
        }

        internal AstRelationalOperator AstOperator
        {
            get { return this.astOperator; }
            set
            {
                this.astOperator = value;
                OnPropertyChanged("AstOperator");
                // Also notifies "DataType" so that bindings depending on the operator refresh.
                OnPropertyChanged("DataType");
            }
        }
        #endregion properties

        #region constructors
        /// <summary>
        /// The data context is kept for relation candidate queries; the connector starts as "And",
        /// the first logical operator.
        /// </summary>
        public ModelEntityFilterItem(IDataContext dataContext) : base()
        {
            this.dataContext = dataContext;
            this.FilterLogicalOperator = this.LogicalOperators.First();
        }
        #endregion constructors
    }
}
