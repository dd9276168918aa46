using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Antlr.Runtime.Tree;
using DaldaVia.Data.QueryLanguage;
using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Defines a validation rule that is checked when an Entity Object is allowed to commit. A rule contains a boolean condition
    /// as well as a informational message that is displayed to the end user.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ValidationRule : ModelElement
    {
        /// <summary>The condition expression.</summary>
        private string condition;

        /// <summary>The expression AST.</summary>
        [JsonIgnore]
        private AstSourceContext expressionAst;

        /// <summary>The compiled CLR function.</summary>
        [JsonIgnore]
        private Func<EntityObject, object> function;

        /// <summary>The error message.</summary>
        private string message;

        /// <summary>The compiled condition.</summary>
        [JsonIgnore]
        private CompiledExpression<object> compiledCondition;

        /// <summary>Value indicating whether the rule is disabled.</summary>
        private bool isDisabled;

        /// <summary>
        /// Create an instance of the ValidationRule class.
        /// </summary>
        public ValidationRule()
        {
        }

        /// <summary>
        /// Create a copied instance of the ValidationRule class from the provided element.
        /// </summary>
        public ValidationRule(ValidationRule element)
            : base(element)
        {
            // Going through the Condition setter leaves the copy's compiled caches empty, so the
            // copy compiles its own condition on first use.
            Condition = element.Condition;
            IsDisabled = element.IsDisabled;
            Message = element.Message;
         Perpetrator = element.Perpetrator;
      }

        /// <summary>Initializes a new instance of the <see cref="T:DaldaVia.Data.DataModel.ValidationRule"></see> class
        /// from a user factory.</summary>
        /// <param name="properties">The properties for the validation rule.</param>
        public ValidationRule(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        #region Public properties

        /// <summary>The boolean property that is either true or false based on the condition for the issue being valid. The condition expression must be written in
        /// the OpenCollaboration Expression Language.</summary>
        [JsonProperty]
        public string Condition
        {
            get
            {
                return this.condition;
            }

            set
            {
                // Only a real change clears the compiled condition and function and raises a
                // change notification. Reassigning the same text keeps the compiled delegate.
                if (this.condition != value)
                {
                    this.condition = value;
                    this.compiledCondition = null;
                    function = null;
                    this.OnPropertyChanged("Condition");
                }
            }
        }

        /// <summary>
        /// Gets or sets the perpetrator.
        /// </summary>
        /// <value>
        /// The perpetrator.
        /// </value>
        [JsonProperty]
        public string Perpetrator
        {
            get;
            set;
        }

        /// <summary>The error message to display if the validation Expression evaluates to false.</summary>
        [JsonProperty]
        public string Message
        {
            get
            {
                return this.message;
            }

            set
            {
                // Unlike Condition, Message and IsDisabled raise a change notification on every
                // assignment, even when the value is unchanged.
                this.message = value;
                this.OnPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this validation rule is disabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is disabled; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty]
        public bool IsDisabled
        {
            get { return this.isDisabled; }
            set
            {
                this.isDisabled = value;
                this.OnPropertyChanged("IsDisabled");
            }
        }

        /// <summary>
        /// Gets the CLR function.
        /// </summary>
        /// <value>
        /// The function.
        /// </value>
        [JsonIgnore]
        public Func<EntityObject, object> Function
        {
            get
            {
                // Both caches are tested because CompiledCondition can fill compiledCondition
                // without the delegate. A missing delegate therefore recompiles even when a
                // compiled condition already exists.
                if (this.compiledCondition == null || function == null)
                {
                    this.compiledCondition = ExpressionCompiler.CompileExpression<object>(this.condition, this, true);
                    function = this.compiledCondition.Function;
                }

                return this.function;
            }
        }

        /// <summary>
        /// Gets the expression AST.
        /// </summary>
        /// <value>
        /// The expression AST.
        /// </value>
        [JsonIgnore]
        internal AstSourceContext ExpressionAst
        {
            get
            {
                // The AST is built and checked against ValidateValidationRule only while no
                // function has been compiled. After that the stored AST is returned unchecked, and
                // it stays null if it was never built.
                if (this.function == null)
                {
                    if (this.expressionAst == null)
                    {
                        this.expressionAst = ExpressionCompiler.BuildAstSourceContext(this.Condition);
                    }

                    // This throws NotSupportedException from ValidateValidationRule if any node of
                    // the tree is a query statement.
                    ExpressionCompiler.ValidateExpression(ValidateValidationRule, this.expressionAst);
                }

                return this.expressionAst;
            }
        }

        /// <summary>
        /// Gets the compiled condition.
        /// </summary>
        /// <value>
        /// The compiled condition.
        /// </value>
        [JsonIgnore]
        internal CompiledExpression<object> CompiledCondition
        {
            get
            {
                // This compiles without filling the function field. The Function getter compiles
                // again because its delegate is still null.
                if (this.compiledCondition == null)
                {
                    this.compiledCondition = ExpressionCompiler.CompileExpression<object>(this.condition, this, true);
                }

                return this.compiledCondition;
            }
        }

        /// <summary>
        /// Gets the participating members.
        /// </summary>
        /// <returns>The members that participate in this calculated property Expression.</returns>
        public IEnumerable<string> GetParticipatingMembers()
        {
            // This compiles the condition on first use. Syntax or semantic errors in Condition
            // surface here as exceptions, not as validation messages.
            return ExpressionCompiler.GetParticipatingMembers(this.CompiledCondition.Ast);
        }

        #endregion

        /// <summary>Accepts the specified visitor.</summary>
        /// <param name="visitor">The visitor.</param>
        public override void Accept(ModelElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>Validates the internal state of the current instance.</summary>
        /// <param name="messages">A list of validation messages that will be populated to. If the validation succeeds, this list will be <c>null</c>.</param>
        /// <param name="validateRecursively">Value indicating whether to validate complex properties recursively.</param>
        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {
            base.Validate(ref messages, validateRecursively);
            // A null or empty condition gets a single "must not be empty" message and is never
            // compiled.
            if (!string.IsNullOrEmpty(this.Condition))
            {
                // Any failure while compiling or reading the condition's type is reported as a
                // Condition message and never propagates. The specific catches must stay ahead of
                // the general Exception catch.
                try
                {
                    Type conditionType = null;
                    if (this.CompiledCondition == null)
                    {
                        this.compiledCondition = ExpressionCompiler.CompileExpression<object>(
                            this.Condition,
                            this,
                            true);
                    }

                    // Reading through CompiledCondition compiles on demand, so compile errors
                    // raised here land in the catches below.
                    conditionType = this.CompiledCondition.DataType;
                    var ast = this.CompiledCondition.Ast;

                    // This accepts bool and any type bool is assignable to, so a condition typed
                    // as object passes the type check.
                    if (!(typeof(bool).IsAssignableFrom(conditionType) || conditionType.IsAssignableFrom(typeof(bool))))
                    {
                        messages.Add(new PropertyValidationMessage()
                            {
                                TypeName = this.GetType().Name,
                                PropertyName = "Condition",
                                ErrorMessage = string.Format(
                                    CultureInfo.InvariantCulture,
                                    "The expression provided does not have the correct data type. Expected: {0} Actual: {1}",
                                    typeof(bool),
                                    conditionType)
                            });
                    }
                }
                catch (AbstractSyntaxException ex)
                {
                    messages.Add(
                        new PropertyValidationMessage()
                            {
                                TypeName = this.GetType().Name,
                                PropertyName = "Condition",
                                ErrorMessage =
                                    string.Format(
                                        CultureInfo.InvariantCulture,
                                        "The expression '{1}' provided has syntax errors: {0}",
                                        ex.FriendlyMessge,
                                        this.Condition)
                            });
                }
                catch (SemanticException ex)
                {
                    messages.Add(
                        new PropertyValidationMessage()
                            {
                                TypeName = this.GetType().Name,
                                PropertyName = "Condition",
                                ErrorMessage =
                                    string.Format(
                                        CultureInfo.InvariantCulture,
                                        "The expression '{1}' provided is not valid: {0}",
                                        ex.Message,
                                        this.Condition)
                            });
                }
                catch (MissingEnvironmentException)
                {
                    messages.Add(
                        new PropertyValidationMessage()
                            {
                                TypeName = this.GetType().Name,
                                PropertyName = "Condition",
                                ErrorMessage =
                                    string.Format(
                                        CultureInfo.InvariantCulture,
                                        "A validation rule must not contain a call to 'Environment'",
                                        this.Condition)
                            });
                }
                catch (NotSupportedException ex)
                {
                    messages.Add(
                        new PropertyValidationMessage()
                            {
                                TypeName = this.GetType().Name,
                                PropertyName = "Condition",
                                ErrorMessage =
                                    string.Format(
                                        CultureInfo.InvariantCulture,
                                        "The expression '{1}' provided is not valid: {0}",
                                        ex.Message,
                                        this.Condition)
                            });
                }
                catch (Exception ex)
                {
                    messages.Add(
                        new PropertyValidationMessage()
                            {
                                TypeName = this.GetType().Name,
                                PropertyName = "Condition",
                                ErrorMessage =
                                    string.Format(
                                        CultureInfo.InvariantCulture,
                                        "The expression '{1}' provided is not valid: {0}",
                                        ex.Message,
                                        this.Condition)
                            });
                }
            }
            else
            {
                messages.Add(
                    new PropertyValidationMessage()
                        {
                            TypeName = this.GetType().Name,
                            PropertyName = "Condition",
                            ErrorMessage =
                                string.Format(CultureInfo.InvariantCulture, "The expression must not be empty", new object[0])
                        });
            }

            // This is checked independently of the condition, so one rule can report both a
            // Condition and a Message error at once.
            if (string.IsNullOrEmpty(Message))
            {
                messages.Add(
                    new PropertyValidationMessage()
                        {
                            TypeName = this.GetType().Name,
                            PropertyName = "Message",
                            ErrorMessage =
                                string.Format(
                                    CultureInfo.InvariantCulture, "The error message must not be empty", new object[0])
                        });
            }
        }

        /// <summary>
        /// Validates the validation rule.
        /// </summary>
        /// <param name="tree">
        /// The tree.
        /// </param>
        private void ValidateValidationRule(DaldaViaCommonTree tree)
        {
            // Query statements are refused anywhere in the tree. The check recurses into every
            // child, so a statement nested inside an otherwise valid expression is also rejected.
            if (tree is AstStatement)
            {
                throw new NotSupportedException(string.Format(
                    CultureInfo.InvariantCulture,
                    "Queries are not supported in CalculatedProperties",
                    new object[0]));
            }

            // Children can be null, and such nodes end the recursion.
            if (tree.Children != null)
            {
                foreach (var child in tree.Children.Cast<DaldaViaCommonTree>())
                {
                    this.ValidateValidationRule(child);
                }
            }
        }
    }
}
