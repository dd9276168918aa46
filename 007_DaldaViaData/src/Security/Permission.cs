/*
 * Models a permission on a model element: a condition expression, the permission type it governs,
 * a message and a disabled flag, serialized to JSON by opt-in while compiled state is left out.
 * Setting Condition discards both cached compiled forms, so Function and CompiledCondition
 * recompile lazily on their next access. Validate compiles the condition and adds messages rather
 * than throwing. It flags an empty condition, a literal True or False, a non-boolean result, a
 * named set evaluated on every query, a zero access type and a missing message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.Security
{
    /// <summary>
    /// A conditional access permission defined on a model element.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Permission : ModelElement
    {
        private string condition;
        private PermissionType accessType;
        private string message;

        /// <summary>
        /// Cached delegate of the compiled condition; cleared together with compiledCondition
        /// whenever Condition changes.
        /// </summary>
        [JsonIgnore]
        private Func<EntityObject, Environment, IEnumerable<QueryParameter>, object> function;

        [JsonIgnore]
        private CompiledEnvironmentExpression<object> compiledCondition;

        private bool isDisabled;

        public Permission()
        {
        }

        /// <summary>
        /// Copy constructor. The four settings go through their setters, so each raises
        /// PropertyChanged and AccessType is range-checked again. Compiled state is not copied and
        /// is rebuilt on demand.
        /// </summary>
        public Permission(Permission element)
            : base(element)
        {
            this.AccessType = element.AccessType;
            this.Condition = element.Condition;
            this.IsDisabled = element.IsDisabled;
            this.Message = element.Message;
        }

        public Permission(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        [JsonProperty]
        public string Condition
        {
            get
            {
                return this.condition;
            }

            set
            {
                // Only a real change clears the caches and notifies; assigning the same text keeps
                // the compiled condition.
                if (this.condition != value)
                {
                    this.condition = value;
                    this.compiledCondition = null;
                    this.function = null;
                    this.OnPropertyChanged("Condition");
                }
            }
        }

        [JsonProperty]
        public PermissionType AccessType
        {
            get
            {
                return this.accessType;
            }

            set
            {
                // Accepts 0 to 63 inclusive, and 64 or a negative value throws. Zero passes here,
                // but Validate later reports it as a missing permission type.
                if ((int)value < 0 || (int)value > 63)
                {
                    throw new ArgumentOutOfRangeException();
                }

                this.accessType = value;
                this.OnPropertyChanged("AccessType");
            }
        }

        [JsonProperty]
        public string Message
        {
            get
            {
                return this.message;
            }

            set
            {
                this.message = value;
                this.OnPropertyChanged("Message");
            }
        }

        [JsonIgnore]
        public Func<EntityObject, Environment, IEnumerable<QueryParameter>, object> Function
        {
            get
            {
                // Recompiles when either cache is empty, which after a Condition change means
                // both. This compile uses this permission as the expression's context.
                if (this.compiledCondition == null || this.function == null)
                {
                    this.compiledCondition = ExpressionCompiler.CompileEnvironmentExpression<object>(this.condition, this, true, null, null);
                    this.function = this.compiledCondition.Function;
                }

                return this.function;
            }
        }

        [JsonProperty]
        public bool IsDisabled
        {
            get
            {
                return this.isDisabled;
            }

            set
            {
                this.isDisabled = value;
                this.OnPropertyChanged("IsDisabled");
            }
        }

        [JsonIgnore]
        internal CompiledEnvironmentExpression<object> CompiledCondition
        {
            get
            {
                if (this.compiledCondition == null)
                {
                    // Compiles only when nothing is cached, resolving the condition against the
                    // parent element. The field is also assigned by Validate and by Function.
                    this.compiledCondition = ExpressionCompiler.CompileEnvironmentExpression<object>(this.Condition, this.Parent, true, null, null);
                }

                return this.compiledCondition;
            }
        }

        public override void Accept(ModelElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {
            // Base checks run first and their messages are kept. Every check below appends to the
            // same list, and none stops the others.
            base.Validate(ref messages, validateRecursively);

            if (!string.IsNullOrEmpty(this.Condition))
            {
                // Compiles against this permission with bool as the expected type and may add its
                // own messages. A null result skips the literal, type and named-set checks below.
                this.compiledCondition = ExpressionCompiler.Validate<CompiledEnvironmentExpression<object>, object>(ref messages, "Condition", this.Condition, this, typeof(bool), true);
                if (this.compiledCondition != null)
                {
                    Type dataType = this.CompiledCondition.DataType;
                    AstSourceContext ast = this.CompiledCondition.Ast;
                    // A condition whose first AST child is a boolean literal, such as a plain
                    // True, is rejected as a permission.
                    if (ast.Children != null && ast.Children.Count > 0)
                    {
                        var literal = ast.Children[0] as AstLiteral;
                        if (literal != null && literal.IsBoolean)
                        {
                            messages.Add(new PropertyValidationMessage
                            {
                                TypeName = this.GetType().Name,
                                PropertyName = "Condition",
                                ErrorMessage = "'True' or 'False' are not valid permission."
                            });
                        }
                    }

                    Type expectedType = typeof(bool);
                    // Compatibility in either direction counts as a match. A result typed object
                    // passes because object is assignable from bool, while a string-typed
                    // condition fails both tests and is reported.
                    if (!expectedType.IsAssignableFrom(dataType) && !dataType.IsAssignableFrom(expectedType))
                    {
                        messages.Add(new PropertyValidationMessage
                        {
                            TypeName = this.GetType().Name,
                            PropertyName = "Condition",
                            ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The expression provided does not have the correct data type. Expected: {0} Actual: {1}", expectedType, dataType)
                        });
                    }

                    // The model is looked up only if the condition uses a named set, and then once
                    // for all of them.
                    var model = new Lazy<Model>(() => Model.GetModel(this), false);
                    foreach (AstSet namedSet in this.CompiledCondition.Ast.FindElements<AstSet>())
                    {
                        // Expects each referenced set to be defined in the model. Sets with
                        // EvaluationPolicy EveryQuery are barred from permissions.
                        if (model.Value.NamedSetDefinitions[namedSet.Name].EvaluationPolicy == EvaluationPolicy.EveryQuery)
                        {
                            messages.Add(new PropertyValidationMessage
                            {
                                TypeName = this.GetType().Name,
                                PropertyName = "Condition",
                                ErrorMessage = string.Format(CultureInfo.InvariantCulture, "Named set '{0}' has EvaluationPolicy EveryQuery and may only be used in queries and not in permissions.", namedSet.Name)
                            });
                        }
                    }
                }
            }
            else
            {
                messages.Add(new PropertyValidationMessage
                {
                    TypeName = this.GetType().Name,
                    PropertyName = "Condition",
                    ErrorMessage = "The condition of a permission must not be empty."
                });
            }

            if (this.AccessType == 0)
            {
                messages.Add(new PropertyValidationMessage
                {
                    TypeName = this.GetType().Name,
                    PropertyName = "AccessType",
                    ErrorMessage = "A permission must have a permission type."
                });
            }

            if (string.IsNullOrEmpty(this.Message))
            {
                messages.Add(new PropertyValidationMessage
                {
                    TypeName = this.GetType().Name,
                    PropertyName = "Message",
                    ErrorMessage = "A permission must have a message."
                });
            }
        }
    }
}
