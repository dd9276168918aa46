/*
 * Defines a read-only property whose value is computed from a formula string by ExpressionCompiler
 * rather than stored. The compiled expression, its result type and its evaluation delegate are
 * each built on first access and cached in fields. Assigning a different Formula clears all three
 * caches, so the next read recompiles. PreCompileFormula is the only place that compiles, and
 * DataType, Function and Validate all reach it. Validate turns compile failures and entity-typed
 * results into PropertyValidationMessage entries instead of letting exceptions escape.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Functions;
using DaldaVia.Data.Security;

namespace DaldaVia.Data.DataModel
{
    [DataContract]
    [FriendlyTypeName("Calculated")]
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class CalculatedProperty : ModelProperty
    {
        private string formula;

        private string formatPattern;
        /// <summary>
        /// Cached evaluation delegate taken from the compiled formula; null until Function is first
        /// read and again after Formula changes.
        /// </summary>
        [JsonIgnore]
        private Func<EntityObject, object> function;
        /// <summary>
        /// Cached result type; it stays null when compiling fails, so each DataType read tries
        /// again.
        /// </summary>
        [JsonIgnore]
        private Type resultingType;
        /// <summary>
        /// Cached compile result; only PreCompileFormula assigns it, and the Formula setter clears
        /// it.
        /// </summary>
        [JsonIgnore]
        private CompiledExpression<object> compiledFormula;

        private bool showTime;

        /// <summary>
        /// Creates a new CalculatedProperty object.
        /// </summary>
        public CalculatedProperty()
        {
        }

        /// <summary>
        /// Copies only Formula, FormatPattern and ShowTime; the caches start empty, so the copy
        /// compiles on its own first use.
        /// </summary>
        public CalculatedProperty(CalculatedProperty element) : base(element)
        {
            this.Formula = element.Formula;
            this.FormatPattern = element.FormatPattern;
            this.ShowTime = element.ShowTime;
        }

        /// <summary>
        /// Creates a new CalculatedProperty object
        /// </summary>
        public CalculatedProperty(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        /// <summary>
        /// Gets or sets an expression to evalute the value of this property.
        /// </summary>
        [DataMember]
        public string Formula
        {
            get { return formula; }
            set
            {
                // Assigning the same text skips the reset, so the caches and the notifications are
                // kept.
                if (formula != value)
                {
                    formula = value;
                    function = null;
                    resultingType = null;
                    compiledFormula = null;
                    OnPropertyChanged("Formula");
                    // DataType is announced as changed too, because it is derived from the
                    // formula.
                    OnPropertyChanged("DataType");
                }
            }
        }

        /// <summary>
        /// Gets or sets a pattern for easier display of the value.
        /// </summary>
        [DataMember]
        public string FormatPattern
        {
            get { return formatPattern; }
            set
            {
                formatPattern = value;
                OnPropertyChanged("FormatPattern");
            }
        }

        /// <summary>
        /// Gets or sets if Time should be shown if a datetime property is formatted for display.
        /// </summary>
        [DataMember]
        public bool ShowTime
        {
            get { return showTime; }
            set
            {
                showTime = value;
                OnPropertyChanged("ShowTime");
            }
        }

        /// <summary>
        /// Gets the type of the property.
        /// </summary>
        [JsonIgnore]
        public override Type DataType
        {
            get
            {
                try
                {
                    // Any exception from compiling is swallowed and null is returned, so callers
                    // must handle a null type for a broken or missing formula.
                    if (resultingType == null)
                    {
                        resultingType = this.CompiledFormula.DataType;
                    }
                    return resultingType;
                }
                catch
                {
                }
                return null;
            }
        }

        [JsonIgnore]
        public override object ClrDefaultValue
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a function to evalute the value of this property.
        /// </summary>
        [JsonIgnore]
        public Func<EntityObject, object> Function
        {
            get
            {
                // The first read raises a DataType notification, because building the delegate may
                // compile the formula and fix the result type.
                if (this.function == null)
                {
                    function = this.CompiledFormula.Function;
                    OnPropertyChanged("DataType");
                }
                return function;
            }
        }

        [JsonIgnore]
        internal CompiledExpression<object> CompiledFormula
        {
            // Each read runs PreCompileFormula, which returns at once once a result is cached;
            // compile exceptions reach the caller.
            get
            {
                this.PreCompileFormula();
                return compiledFormula;
            }
        }

        /// <summary>
        /// Not supported for Calculated Properties
        /// </summary>
        public override object Convert(object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported for Calculated Properties
        /// </summary>
        public override bool ValidateValue(object value, out string errorMessage)
        {
            // Any value passes, because values are computed and never assigned.
            errorMessage = null;
            return true;
        }

        internal void PreCompileFormula(Stack<CalculatedProperty> visitedCalculatedProperties = null)
        {
            // Double-checked: the unlocked test keeps reads cheap after compiling, and the test
            // inside the lock stops two threads compiling the same formula twice.
            if (this.compiledFormula == null)
            {
                lock (this)
                {
                    if (this.compiledFormula == null)
                    {
                        // The compiler gets its own copy of the visited-properties stack, so
                        // whatever it pushes while following other calculated properties leaves
                        // the caller's stack unchanged; with no stack given, null is passed.
                        Stack<CalculatedProperty> clonedStack = visitedCalculatedProperties != null
                                                    ? new Stack<CalculatedProperty>(visitedCalculatedProperties)
                                                    : null;

                        compiledFormula = ExpressionCompiler.CompileExpression<object>(this.Formula, this, true, clonedStack);
                        this.OnPropertyChanged("DataType");
                    }
                }
            }
        }

        /// <summary>
        /// Base checks run first. A non-empty formula is then checked for write permissions,
        /// compiled, and checked for an entity result; an empty formula adds one message and is not
        /// compiled.
        /// </summary>
        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {
            base.Validate(ref messages, validateRecursively);
            if (!String.IsNullOrEmpty(this.Formula))
            {
                // Any Write permission is reported, because the value can never be written.
                if (this.Permissions.Any(p => p.AccessType == PermissionType.Write))
                {
                    messages.Add(new PropertyValidationMessage
                    {
                        TypeName = this.GetType().Name,
                        PropertyName = "Permissions",
                        ErrorMessage = string.Format(CultureInfo.InvariantCulture, "A calculated property must not have a write permission as a calculated property is under no circumstance writable."),
                    });
                }

                // Each listed exception type maps to its own Formula message and anything else
                // lands in the final catch, so no compile error leaves Validate.
                try
                {
                    this.PreCompileFormula();
                }
                catch (AbstractSyntaxException e)
                {
                    messages.Add(new PropertyValidationMessage
                    {
                        TypeName = this.GetType().Name,
                        PropertyName = "Formula",
                        ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The expression '{1}' provided has syntax errors: {0}", e.FriendlyMessge, this.Formula)
                    });
                }
                catch (SemanticException e)
                {
                    messages.Add(new PropertyValidationMessage
                    {
                        TypeName = this.GetType().Name,
                        PropertyName = "Formula",
                        ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The expression '{1}' provided is not valid: {0}", e.Message, this.Formula)
                    });
                }
                catch (MissingEnvironmentException)
                {
                    messages.Add(new PropertyValidationMessage
                    {
                        TypeName = this.GetType().Name,
                        PropertyName = "Formula",
                        ErrorMessage = string.Format(CultureInfo.InvariantCulture, "A calculated property must not contain a call to 'Environment'", this.Formula)
                    });
                }
                catch (MissingFunctionException e)
                {
                    messages.Add(new PropertyValidationMessage
                    {
                        TypeName = this.GetType().Name,
                        PropertyName = "Formula",
                        ErrorMessage = e.Message
                    });
                }
                catch (NotSupportedException e)
                {
                    messages.Add(new PropertyValidationMessage
                    {
                        TypeName = this.GetType().Name,
                        PropertyName = "Formula",
                        ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The expression '{1}' provided is not valid: {0}", e.Message, this.Formula)
                    });
                }
                catch (Exception e)
                {
                    messages.Add(new PropertyValidationMessage
                    {
                        TypeName = this.GetType().Name,
                        PropertyName = "Formula",
                        ErrorMessage = e.Message
                    });
                }
                // forbid entities as dataType
                if (typeof(EntityObject).IsAssignableFrom(this.DataType))
                {
                    // After a failed compile DataType is null and IsAssignableFrom(null) is false,
                    // so a broken formula gets only its compile message and not this one as well.
                    messages.Add(new PropertyValidationMessage
                    {
                        TypeName = this.GetType().Name,
                        PropertyName = "Formula",
                        ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The formula of the calculated property {0} has the unsupported result type 'EntityObject'. Using the :DisplayValue() function on the relation or accessing a single property instead of a related object can provide a solution.", GetHumanReadableMemberPath())
                    });
                }
            }
            else
            {
                messages.Add(new PropertyValidationMessage
                {
                    TypeName = this.GetType().Name,
                    PropertyName = "Formula",
                    ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The formula of the calculated property '{0}' must not be empty.", this.Name)
                });
            }
        }
    }
}
