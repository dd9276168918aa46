/*
 * Turns query-language expression text into compiled, typed functions bound to model elements, and
 * evaluates them. Each compile path parses the text into a syntax tree and makes it the single
 * child of an AstSourceContext aliased "Current". That context is validated against the nearest
 * model entity. ExpressionTreeTranslator then builds a LINQ lambda from that child, and the code
 * gathers the member names, relation paths and member-access nodes the expression uses. Three
 * lambda shapes are built: one taking only the current EntityObject, which rejects Environment
 * references; one taking the current object, an Environment and query parameters; and one taking
 * only an Environment. The public Evaluate, Validate and GetParticipating helpers sit on top of
 * these, keep no state between calls, and the string-taking ones parse their text again on every
 * call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using DaldaVia.Common;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Contains methods for compiling expressions in evaluating the resulting function.
    /// </summary>
    /// <remarks>
    /// The CompileEnvironmentExpression methods provide the possibility to use the Environment 
    /// property of an EntityObject.
    /// </remarks>
    public static class ExpressionCompiler
    {
        public static IAstNode BuildSyntaxTree(string expression)
        {
            // The parsed tree is attached beneath a fresh empty root rather than returned
            // directly, and no model element is involved, so nothing is checked against a model.
            IAstNode tree = new DaldaViaCommonTree();
            QueryLanguageExpression queryLanguageExpression = ParseExpression(expression);
            new QueryLanguageTreeAdaptor().AddChild(tree, queryLanguageExpression.ExpressionSyntaxTree);

            return tree;
        }
        
        public static void ValidateExpression(string expression)
        {
            // Only parsing is done and the result is discarded, so the check is syntax only;
            // nothing is resolved against a model.
            ParseExpression(expression);
        }

        /// <summary>
        /// Attempts to construct the function from the expression. Errors are not thrown, instead
        /// messages is filled with them.
        /// </summary>
        public static T1 Validate<T1, T2>(
            ref IList<PropertyValidationMessage> messages,
            string propertyName, 
            string expression,
            ModelElement element,
            Type expectedDataType,
            bool isEnvironmentalizedExpression ) 
            where T1 : CompiledExpressionBase<T2>
        {
            // Unlike the failures caught below, an empty expression is not turned into a message
            // but thrown, so callers must skip empty properties themselves.
            if (string.IsNullOrEmpty(expression)) 
                throw new ArgumentException("expression");

            // Stays null when any exception is caught, so the method then returns null alongside
            // the message it added.
            CompiledExpressionBase<T2> function = null;

            try
            {
                CompiledExpressionBase<object> compiledFunction;
                // Both branches compile to object with ignorePermissions true; the plain branch
                // throws MissingEnvironmentException when the text references Environment, which
                // the matching catch below reports.
                if (!isEnvironmentalizedExpression)
                {
                    // Attempt to ignore permissions. This is in line with pre-compiling these lambdas.
                    compiledFunction = CompileExpression<object>(expression, element, true);
                }
                else
                {
                    // Attempt to ignore permissions. This is in line with pre-compiling these lambdas.
                    compiledFunction = CompileEnvironmentExpression<object>(expression, element, true);
                }

                // DataType carries the type inferred by the translator, not the object type the
                // lambda was converted to.
                var resultingType = compiledFunction.DataType;
                var ast = compiledFunction.Ast;

                var expected = expectedDataType;
                // Assignability is checked in both directions, so only unrelated types fail:
                // expected object with actual string passes, expected string with actual object
                // also passes, expected int with actual string adds a message. A mismatch only
                // adds a message; the compiled function is still returned.
                if (!expected.IsAssignableFrom(resultingType) && !resultingType.IsAssignableFrom(expected))
                {
                    messages.Add(new PropertyValidationMessage()
                    {
                        TypeName = element.GetType().Name,
                        PropertyName = propertyName,
                        ErrorMessage = string.Format(CultureInfo.InvariantCulture,
                            "The expression '{2}' provided does not have the correct data type. Expected: {0} Actual: {1}",
                            expected, resultingType, expression)
                    });
                }
                // The compiled object is typed on object, so this as-cast gives a value only when
                // it is also a CompiledExpressionBase<T2>, for example when T2 is object;
                // otherwise the result is null without any message.
                function = compiledFunction as CompiledExpressionBase<T2>;
            }
            catch (AbstractSyntaxException ex)
            {
                // Syntax errors report the exception's FriendlyMessge text, while the other
                // catches use Message.
                messages.Add(new PropertyValidationMessage()
                {
                    TypeName = element.GetType().Name,
                    PropertyName = propertyName,
                    ErrorMessage = string.Format(CultureInfo.InvariantCulture,
                        "The expression '{1}' provided has syntax errors: {0}", ex.FriendlyMessge, expression)
                });
            }
            catch (SemanticException ex)
            {
                messages.Add(new PropertyValidationMessage()
                {
                    TypeName = element.GetType().Name,
                    PropertyName = propertyName,
                    ErrorMessage = string.Format(CultureInfo.InvariantCulture,
                        "The expression '{1}' provided is not valid: {0}", ex.Message, expression)
                });
            }
            catch (MissingEnvironmentException)
            {
                messages.Add(new PropertyValidationMessage()
                {
                    TypeName = element.GetType().Name,
                    PropertyName = propertyName,
                    ErrorMessage = string.Format(CultureInfo.InvariantCulture,
                        "The expression must not contain a call to 'Environment'",
                        expression)
                });
            }
            catch (NotSupportedException ex)
            {
                messages.Add(new PropertyValidationMessage()
                {
                    TypeName = element.GetType().Name,
                    PropertyName = propertyName,
                    ErrorMessage = string.Format(CultureInfo.InvariantCulture,
                        "The expression '{1}' provided is not valid: {0}", ex.Message, expression)
                });
            }
            catch (Exception ex)
            {
                // Any remaining exception type is reported the same way as a semantic error, using
                // its Message.
                messages.Add(new PropertyValidationMessage()
                {
                    TypeName = element.GetType().Name,
                    PropertyName = propertyName,
                    ErrorMessage = string.Format(CultureInfo.InvariantCulture,
                        "The expression '{1}' provided is not valid: {0}", ex.Message, expression)
                });
            }
            // The cast to T1 likewise yields null when the runtime object is not a T1, e.g. a
            // plain compiled expression requested as a CompiledEnvironmentExpression type.
            return function as T1;
        }

        /// <summary>
        /// Finds members used in the expression. This includes nav prop and environment properties
        /// </summary>
        public static List<String> GetParticipatingMembers(string expression)
        {
            // Builds a context with no model element, so nothing is validated or bound to an
            // entity; only the syntax tree is scanned.
            return GetParticipatingMembers(BuildAstSourceContext(expression));
        }

        /// <summary>
        /// Validates against the element's entity, or its nearest entity ancestor, before scanning,
        /// with permissions enforced because ignorePermissions is false on this path.
        /// </summary>
        public static List<String> GetParticipatingMembers(string expression, ModelElement element )
        {
            return GetParticipatingMembers(BuildAstSourceContext(expression, element, null));
        }

        /// <summary>
        /// Get the accessed properties of a model element.
        /// </summary>
        /// <param name="expression">The expression that contains the accessed properties.</param>
        /// <param name="element">The model element.</param>
        /// <param name="model">The model relative to which the expression is evaluated.</param>
        /// <returns>The accessed properties for the model element.</returns>
        public static IEnumerable<IAstMemberAccessNode> GetParticipatingProperties(string expression, ModelElement element, Model model = null)
        {
            // Parses and validates the text, then returns the member-access and environment-access
            // nodes, member accesses first.
            return GetParticipatingProperties(BuildAstSourceContext(expression, element, model));
        }

        public static List<String> GetParticipatingRelations(string expression, ModelElement element, Model model = null)
        {
            // Returns dotted relation paths as built by the context overload further down.
            return GetParticipatingRelations(BuildAstSourceContext(expression, element, model));
        }

        /// <summary>
        /// Evaluates a generic expression
        /// </summary>
        /// <remarks>
        /// You cannot use this method with expressions using the Environment property.
        /// </remarks>
        /// <typeparam name="T">The expected result type of the evaluation</typeparam>
        /// <param name="expression">The expression</param>
        /// <returns>The result of the evaluation</returns>
        public static T Evaluate<T>(string expression)
        {
            // The compiled function is invoked with a null current object, so only expressions
            // that need no EntityObject, such as constants, evaluate; any Environment reference
            // makes compilation throw MissingEnvironmentException.
            return CompileExpression<T>(expression).Function(null);
        }

        /// <summary>
        /// Evaluates a generic expression including environment properties
        /// </summary>
        /// <typeparam name="T">The expected result type of the evaluation</typeparam>
        /// <param name="expression">The expression</param>
        /// <param name="environment">The environment the expression is to be evaluated in</param>
        /// <param name="current">An optional current object, if the expression should be evaluated relative to a given 
        /// entityobject</param>
        /// <returns>The result of the evaluation</returns>
        public static T Evaluate<T>(string expression, Environment environment, EntityObject current = null)
        {
            // The current object's entity is preferred; when current is null the environment's
            // model is used, so environment must then be non-null.
            ModelElement modelElement = current != null ? current.Entity : environment.ParentContext.Model;

            // An empty parameter list is passed, so the expression gets no query parameter values
            // here; the argument order is current, environment, parameters.
            return
                CompileEnvironmentExpression<T>(expression, modelElement)
                    .Function(current, environment, new List<QueryParameter>());
        }

        /// <summary>
        /// Evaluates the expression stored into the statemant property
        /// </summary>
        public static T EvaluateExpressionMember<T>(EntityObject source, string propertyName, Environment environment, T fallbackValue)
        {
            try
            {
                // The direct cast throws InvalidCastException when the member holds a non-string;
                // that is caught below and yields the fallback.
                string expression = (string)source.GetMember(propertyName);
                // A null or empty expression returns the fallback without logging anything.
                if (!String.IsNullOrEmpty(expression))
                {
                    return source.Evaluate<T>(expression, environment);
                }
            }
            catch (Exception e)
            {
                // Every failure, whether from the cast, compilation or evaluation, is logged as a
                // warning and swallowed, so callers only ever see the fallback value.
                Logger.Write(LogLevel.Warning, "error while evaluating expression in property '{0}': '{1}'", propertyName, e);
            }
            return fallbackValue;
        }


        /// <summary>
        /// Determines the result type of an expression query
        /// </summary>
        /// <param name="expression">The expression</param>
        /// <param name="current">the current modelEntity against which the expression will be evaluated</param>
        /// <param name="model">the model against which the expression will be evaluated</param>
        /// <param name="parameters">Any parameters to be used in the expression</param>
        /// <returns>Returns the result type of the expression query</returns>
        public static Type EvaluateResultType(string expression, ModelEntityBase current, Model model, IEnumerable<QueryParameter> parameters = null)
        {
            // current wins over model; when both are null the element is null and compilation
            // throws ArgumentException.
            var modelelement = current ?? (ModelElement)model;

            // The expression is fully built and compiled just to read its inferred DataType; model
            // is only used when the source context is validated.
            var resultingCurrentType = ExpressionCompiler.CompileEnvironmentExpression<object>(expression, modelelement, parameters: parameters, model:model).DataType;
            return resultingCurrentType;
        }

        /// <summary>
        /// Evaluate an optional expression. The value of an optional expression, i.e. statement property, always starts with '='. 
        /// This method first check if the value starts with '=', 
        /// if so evaluates the expression without the '=', If that fails, its returns the expression itself.
        /// If it doesn't start with '=', its returns the value itself.
        /// </summary>
        /// <param name="eo">EntityObject</param>
        /// <param name="environment">Environment</param>
        /// <returns>The result of evaluating the expression.</returns>
        public static object EvaluateOptionalExpression(EntityObject eo, string propertyName, Environment environment)
        {
            string val = eo.GetMember(propertyName) as string;
            // Example: a value "=Price" is evaluated as "Price"; a value "Price" is returned
            // unchanged, and a non-string member, which the as-cast turns into null, returns null.
            if (val != null && val.StartsWith("="))
            {
                try
                {
                    return eo.Evaluate<object>(val.Substring(1), environment);
                }
                catch (Exception e)
                {
                    // The error is logged at a lower level than exactly okay, but there might be a lot of formulas,
                    // where this property does not already contain a expression.
                    Logger.Write(LogLevel.Warning, "Failed to evaluate optional expression, returning expression: {0}", e);
                    // On failure the original text, still starting with '=', is returned, so the
                    // result is then a string.
                    return val;
                }
            }
            return val;
        }

        #region CompileExpression
        /// <summary>
        /// Entry point for plain expressions: rejects empty text with a logged ArgumentException,
        /// parses, and compiles against the optional model element.
        /// </summary>
        internal static CompiledExpression<T> CompileExpression<T>(string expression, ModelElement modelElement = null, bool ignorePermissions = false, Stack<CalculatedProperty> visitedCalculatedProperties = null)
        {
            if (string.IsNullOrEmpty(expression))
            {
                const string message = "Function cannot be generated from empty expression";
                Logger.Write(LogLevel.Error, message);
                throw new ArgumentException(message);
            }

            QueryLanguageExpression queryLanguageExpression = new QueryLanguageExpression(expression);
            queryLanguageExpression.Parse();
            // Attaching the caller's stack of calculated properties to the tree lets
            // BuildAstSourceContext copy it onto the source context it builds.
            queryLanguageExpression.ExpressionSyntaxTree.VisitedCalculatedProperties = visitedCalculatedProperties;
            return CompileExpression<T>(expression, queryLanguageExpression.ExpressionSyntaxTree, modelElement, ignorePermissions);
        }

        /// <summary>
        /// The lambda is stored as an expression tree and not compiled here, unlike the environment
        /// variants, which call Compile before constructing their result.
        /// </summary>
        internal static CompiledExpression<T> CompileExpression<T>(string originalExpression, DaldaViaCommonTree queryLanguageExpression, ModelElement modelElement, bool ignorePermissions, Model model = null)
        {
            Type resultingType;
            var sourceContext = BuildAstSourceContext(queryLanguageExpression, modelElement, ignorePermissions, model);
            // Any AstFrom node in the context means a query rather than a single value, so
            // compilation ends with NotSupportedException.
            if (sourceContext.FindElements<AstFrom>().Count > 0)
            {
                // This should not happen, as an ASTSourceContext is not created if the expression is no valid expression
                throw new NotSupportedException("You cannot use a query as an expression");
            }

            // This lambda has no Environment parameter, so environment references are rejected
            // before translation; Validate turns this exception into its own message.
            if (sourceContext.FindElements<AstEnvironmentAccess>().Count > 0)
            {
                throw new MissingEnvironmentException("The expression must not contain a reference to Environment.\nTo use references to Environment, use CompileEnvironmentExpression");
            }

            // Translation runs only after both checks, so on this path the translator never sees
            // an AstFrom or environment access.
            Expression<Func<EntityObject, T>> lambda = BuildLambda<T>(sourceContext, out resultingType, ignorePermissions);
            List<string> participtaingMembers = GetParticipatingMembers(sourceContext);
            List<string> participatingRelations = GetParticipatingRelations(sourceContext);
            IEnumerable<IAstMemberAccessNode> participatingProperties = GetParticipatingProperties(sourceContext);

            // originalExpression keeps the caller's text rather than a form regenerated from the
            // tree.
            return new CompiledExpression<T>(originalExpression, sourceContext, resultingType, participtaingMembers, participatingRelations, participatingProperties, lambda);
        }

        /// <summary>
        /// Compiles an already parsed tree against a source context supplied by the caller, without
        /// building or validating a new one; permissions are always ignored here.
        /// </summary>
        internal static CompiledExpression<T> CompileExpression<T>(DaldaViaCommonTree ast, ModelEntity modelEntity, Environment environment, AstSourceContext srcContext)
        {
            var currentEntityObjectArgument = Expression.Parameter(typeof(EntityObject), "Current");
            var environmentArgument = Expression.Parameter(typeof(Environment), "Environment");
            Type resultingType = null;

            // The translator receives the tree itself rather than a context child, with
            // srcContext.SourceEntity as the source entity.
            var lambda = Expression.Lambda(
                Expression.Convert(ExpressionTreeTranslator.ConvertToExpressionTree(ast, currentEntityObjectArgument, environmentArgument,
                    srcContext.SourceEntity, out resultingType, true), typeof(T)), currentEntityObjectArgument) as Expression<Func<EntityObject, T>>;

            var participtaingMembers = GetParticipatingMembers(srcContext);
            var participatingRelations = GetParticipatingRelations(srcContext);
            IEnumerable<IAstMemberAccessNode> participatingProperties = GetParticipatingProperties(srcContext);

            // The stored text is regenerated from the tree; the relation and property helpers read
            // srcContext.Children[0], so the context must already hold the tree as its first
            // child.
            return new CompiledExpression<T>(TcqlTreeTranslator.ConvertToString(ast), srcContext, resultingType, participtaingMembers, participatingRelations, participatingProperties, lambda);
        }
        #endregion

        #region CompileEnvironmentExpression
        /// <summary>
        /// Same empty-text check as the plain path; the text is then passed on so the result keeps
        /// the caller's wording.
        /// </summary>
        internal static CompiledEnvironmentExpression<T> CompileEnvironmentExpression<T>(string expression, ModelElement modelElement, bool ignorePermissions = false, IEnumerable<QueryParameter> parameters = null, Model model = null)
        {
            if (string.IsNullOrEmpty(expression))
            {
                const string message = "Function cannot be generated from empty expression";
                Logger.Write(LogLevel.Error, message);
                throw new ArgumentException(message);
            }

            var qle = new QueryLanguageExpression(expression);
            qle.Parse();

            return CompileEnvironmentExpression<T>(qle.ExpressionSyntaxTree, modelElement, ignorePermissions, parameters, model, expression);
        }

        internal static CompiledEnvironmentExpression<T> CompileEnvironmentExpression<T>(DaldaViaCommonTree syntaxTree, ModelElement modelElement, bool ignorePermissions = false, IEnumerable<QueryParameter> parameters = null, Model model = null, string expression = null)
        {
            // A model element is required even when the expression uses only the environment; the
            // failure is logged before ArgumentException is thrown.
            if (modelElement == null)
            {
                Logger.Write(LogLevel.Error, "A model element is needed to compile a environment expression.");
                throw new ArgumentException("A model element is needed to compile a environment expression.");
            }

            // Callers that hand in only a tree get text regenerated from it.
            expression = expression ?? TcqlTreeTranslator.ConvertToString(syntaxTree);
            Type resultingType;
            // Parameters are registered on the source context so the tree is validated against
            // them; their values are supplied again when the compiled delegate is invoked.
            var sourceContext = BuildAstSourceContext(syntaxTree, modelElement, ignorePermissions, model, parameters);
            // Compiled immediately into a delegate taking current object, environment and
            // parameters, in that order.
            var lambda = BuildEnvironmentLambda<T>(sourceContext, out resultingType, ignorePermissions, parameters).Compile();
            var participtaingMembers = GetParticipatingMembers(sourceContext);
            var participatingRelations = GetParticipatingRelations(sourceContext);
            IEnumerable<IAstMemberAccessNode> participatingProperties = GetParticipatingProperties(sourceContext);

            return new CompiledEnvironmentExpression<T>(expression, sourceContext, resultingType, participtaingMembers, participatingRelations, participatingProperties, lambda);
        }
        #endregion

        /// <summary>
        /// Compiles and evaluates a partial environment expression
        /// </summary>
        /// <param name="syntaxTree">The expression syntax tree</param>
        /// <param name="modelElement">A model element needed for execute access checks</param>
        /// <param name="ignorePermissions">Should the model element be ignored, when checking permissions (default is false)?</param>
        /// <param name="parameters">Any parameters the MUST be used in the expression</param>
        /// <param name="model">The model the expression is evaluated relative to</param>
        /// <param name="environment">The environment the expression is evaluated in</param>
        /// <returns>The result of the expression</returns>
        /// <remarks>
        /// The compiled expression is evaluated with null EntityObject
        /// </remarks>
        internal static object EvaluateExpression(DaldaViaCommonTree syntaxTree, ModelElement modelElement, bool ignorePermissions = false, IEnumerable<QueryParameter> parameters = null, Model model = null, Environment environment = null)
        {
            // Same model-element requirement as CompileEnvironmentExpression; nothing is cached,
            // so each call builds, validates and compiles the tree anew.
            if (modelElement == null)
            {
                Logger.Write(LogLevel.Error, "A model element is needed to compile a environment expression.");
                throw new ArgumentException("A model element is needed to compile a environment expression.");
            }

            Type resultingType;
            var sourceContext = BuildAstSourceContext(syntaxTree, modelElement, ignorePermissions, model, parameters);
            var lambda = BuildEnvironmentLambda<object>(sourceContext, out resultingType, ignorePermissions, parameters).Compile();
            // Invoked with a null current object and the same parameters used for validation, so
            // the expression can rely only on the environment and those parameters; environment
            // itself defaults to null.
            return lambda(null, environment, parameters);
        }

        /// <summary>
        /// Compiles an impartial environment expression, that is an expression using ONLY the environment as source.
        /// </summary>
        /// <typeparam name="T">The result of the expression</typeparam>
        /// <param name="expression">The expression</param>
        /// <param name="modelElement">A model element needed for execute access checks</param>
        /// <param name="ignorePermissions">Should the model element be ignored, when checking permissions (default is false)?</param>
        /// <param name="model">The model the expression is evaluated relative to</param>
        /// <returns>A compiled environment expression</returns>
        internal static CompiledImpartialEnvironmentExpression<T> CompileImpartialEnvironmentExpression<T>(string expression, ModelElement modelElement, bool ignorePermissions = false, Model model = null)
        {
            // The model element is checked before the text, so a call missing both reports the
            // model element.
            if (modelElement == null)
            {
                Logger.Write(LogLevel.Error, "A model element is needed to compile a environment expression.");
                throw new ArgumentException("A model element is needed to compile a environment expression.");
            }


            if (string.IsNullOrEmpty(expression))
            {
                const string message = "Function cannot be generated from empty expression";
                Logger.Write(LogLevel.Error, message);
                throw new ArgumentException(message);
            }

            var qle = new QueryLanguageExpression(expression);
            qle.Parse();

            Type resultingType;
            var sourceContext = BuildAstSourceContext(qle.ExpressionSyntaxTree, modelElement, ignorePermissions, model);
            // The compiled delegate takes only an Environment.
            var lambda = BuildImpartialEnvironmentLambda<T>(sourceContext, out resultingType, ignorePermissions).Compile();
            var participtaingMembers = GetParticipatingMembers(sourceContext);
            var participatingRelations = GetParticipatingRelations(sourceContext);
            IEnumerable<IAstMemberAccessNode> participatingProperties = GetParticipatingProperties(sourceContext);

            return new CompiledImpartialEnvironmentExpression<T>(expression, sourceContext, resultingType, participtaingMembers, participatingRelations, participatingProperties, lambda);
        }

        internal static AstSourceContext BuildAstSourceContext(string expression)
        {
            // Resolves to the string overload with no model element and no model, so no validation
            // runs and SourceEntity stays unset.
            return BuildAstSourceContext(expression, null);
        }

        /// <summary>
        /// Collects distinct names in first-seen order, searching the whole context rather than
        /// only its first child as the two helpers below do.
        /// </summary>
        internal static List<string> GetParticipatingMembers(AstSourceContext sourceContext)
        {
            var participatingMembers = new List<String>();
            var members = sourceContext.FindElements<AstMemberAccess>();

            foreach (var member in members)
            {
                if (member.HasRelationReferencePath)
                {
                    // ElementAt(Count() - 1) picks the last relation segment instead of the
                    // member: path Order.Customer with member Name records Customer.
                    var relationName = member.RelationReferencePath.ElementAt(member.RelationReferencePath.Count() - 1);

                    if (!participatingMembers.Contains(relationName))
                        participatingMembers.Add(relationName);
                }
                else if (!participatingMembers.Contains(member.Member))
                    participatingMembers.Add(member.Member);
            }
            return participatingMembers;
        }


        /// <summary>
        /// Gets the accessed properties in a source context.
        /// </summary>
        /// <param name="sourceContext">The source context.</param>
        /// <returns>The accessed properties.</returns>
        internal static IEnumerable<IAstMemberAccessNode> GetParticipatingProperties(AstSourceContext sourceContext)
        {
            // Unlike GetParticipatingMembers, this returns the access nodes themselves, so callers
            // get the full nodes rather than names.
            var participatingProperties = new List<IAstMemberAccessNode>();

            // Both searches start at the context's first child, which BuildAstSourceContext adds
            // to every context it builds.
            var environmentAccesses = ((DaldaViaCommonTree)sourceContext.Children[0]).FindElements<AstEnvironmentAccess>();
            var memberAccesses = ((DaldaViaCommonTree)sourceContext.Children[0]).FindElements<AstMemberAccess>();
            // the entire current expression may itself be a member or environment access
            var rootEnvironmentAccess = sourceContext.Children[0] as AstEnvironmentAccess;
            if (rootEnvironmentAccess != null)
            {
                environmentAccesses.Add(rootEnvironmentAccess);
            }
            var rootMemberAccess = sourceContext.Children[0] as AstMemberAccess;
            if (rootMemberAccess != null)
            {
                memberAccesses.Add(rootMemberAccess);
            }

            // Member accesses are added before environment accesses, and Contains drops repeats,
            // so a root node found twice is listed once.
            foreach (var memberAccess in memberAccesses)
            {
                if (!participatingProperties.Contains(memberAccess))
                {
                    participatingProperties.Add(memberAccess);
                }
            }

            foreach (var environmentAccess in environmentAccesses)
            {
                if (!participatingProperties.Contains(environmentAccess))
                {
                    participatingProperties.Add(environmentAccess);
                }
            }

            return participatingProperties;
        }

        /// <summary>
        /// Builds dotted relation paths: path Order.Customer with a plain member Name gives
        /// "Order.Customer", and with a relation member Address gives "Order.Customer.Address". A
        /// member with no path counts only when it is itself a relation. Environment accesses are
        /// skipped, and results are distinct in first-seen order.
        /// </summary>
        internal static List<String> GetParticipatingRelations(AstSourceContext sourceContext)
        {
            var participatingRelations = new List<String>();

            var members = ((DaldaViaCommonTree)sourceContext.Children[0]).FindElements<AstMemberAccess>();
            // the entire current expression may itself be a member access
            var asMemberAccess = sourceContext.Children[0] as AstMemberAccess;
            if (asMemberAccess != null)
            {
                members.Add(asMemberAccess);
            }

            foreach (AstMemberAccess member in members)
            {
                if (!member.IsEnvironmentAccess)
                {
                    if (member.HasRelationReferencePath)
                    {
                        // Each segment is appended with a trailing dot; the TrimEnd below removes
                        // the final dot when the member itself is not appended.
                        var sb = string.Empty;
                        foreach (var path in member.RelationReferencePath)
                        {
                            sb += path + ".";
                        }

                        if (member.MemberIsRelation)
                        {
                            sb += member.Member;
                        }

                        sb = sb.TrimEnd(new char[]{'.'});

                        if (!participatingRelations.Contains(sb))
                            participatingRelations.Add(sb);
                    }
                    else if (!participatingRelations.Contains(member.Member))
                    {
                        if (member.MemberIsRelation)
                        {
                            participatingRelations.Add(member.Member);
                        }
                    }
                }
            }

            return participatingRelations;
        }

        /// <summary>
        /// Runs a caller-supplied validation over an already built context; exceptions from the
        /// delegate propagate unchanged.
        /// </summary>
        internal static void ValidateExpression(ValiationDelegate customValidation, AstSourceContext sourceContext)
        {
            customValidation(sourceContext);
        }

        #region BuildLambda

        /// <summary>
        /// Builds the single-parameter Current lambda that the plain CompileExpression stores
        /// uncompiled.
        /// </summary>
        private static Expression<Func<EntityObject, T>> BuildLambda<T>(AstSourceContext abstractSyntaxTree, out Type resultingType, bool ignorePermissions)
        {
            var currentEntityObjectArgument = Expression.Parameter(typeof(EntityObject), "Current");
            var environmentArgument = Expression.Parameter(typeof(Environment), "Environment");


            // The body is translated from the context's first child using its SourceEntity;
            // converting to T boxes value-typed results when T is object.
            var lambda = Expression.Lambda(
                Expression.Convert(ExpressionTreeTranslator.ConvertToExpressionTree(
                    abstractSyntaxTree.Children[0] as DaldaViaCommonTree, currentEntityObjectArgument,
                    environmentArgument, abstractSyntaxTree.SourceEntity, out resultingType, ignorePermissions), typeof
                    (T)), currentEntityObjectArgument) as Expression<Func<EntityObject, T>>;

            return lambda;
        }

        private static Expression<Func<EntityObject, Environment, IEnumerable<QueryParameter>, T>> BuildEnvironmentLambda<T>(AstSourceContext abstractSyntaxTree, out Type resultingType, bool ignorePermissions, IEnumerable<QueryParameter> parameters = null)
        {
            var currentEntityObjectArgument = Expression.Parameter(typeof(EntityObject), "Current");
            var environmentArgument = Expression.Parameter(typeof(Environment), "Environment");
            var parameterArgument = Expression.Parameter(typeof(IEnumerable<QueryParameter>), "ExpressionParameters");

            // The lambda's parameter order is current, environment, parameters, which is the order
            // callers of Function must follow.
            var lambda = Expression.Lambda(
                Expression.Convert(ExpressionTreeTranslator.ConvertToExpressionTree(
                    abstractSyntaxTree.Children[0] as DaldaViaCommonTree, currentEntityObjectArgument,
                    environmentArgument, abstractSyntaxTree.SourceEntity, out resultingType, ignorePermissions, parameterArgument), typeof(T)), 
                    currentEntityObjectArgument, environmentArgument, parameterArgument) as Expression<Func<EntityObject, Environment, IEnumerable<QueryParameter>, T>>;

            return lambda;
        }

        /// <summary>
        /// There is no current-object parameter, so null is passed to the translator in its place.
        /// </summary>
        private static Expression<Func<Environment, T>> BuildImpartialEnvironmentLambda<T>(AstSourceContext abstractSyntaxTree, out Type resultingType, bool ignorePermissions)
        {
            var environmentArgument = Expression.Parameter(typeof(Environment), "Environment");
            var lambda = Expression.Lambda(
                Expression.Convert(ExpressionTreeTranslator.ConvertToExpressionTree(
                    abstractSyntaxTree.Children[0] as DaldaViaCommonTree, null,
                environmentArgument, abstractSyntaxTree.SourceEntity, out resultingType, ignorePermissions), typeof(T)),
                environmentArgument) as Expression<Func<Environment, T>>;

            return lambda;
        }

        #endregion

        #region BuildAst

        /// <summary>
        /// Parses without binding to any model; used by BuildSyntaxTree and ValidateExpression.
        /// </summary>
        private static QueryLanguageExpression ParseExpression(string expression)
        {
            var queryLanguageExpression = new QueryLanguageExpression(expression);
            queryLanguageExpression.Parse();

            return queryLanguageExpression;
        }

        private static AstSourceContext BuildAstSourceContext(string expression, ModelElement modelElement, Model model = null)
        {
            var queryLanguageExpression = new QueryLanguageExpression(expression);

            queryLanguageExpression.Parse();

            // Always passes ignorePermissions false, so the public GetParticipating helpers
            // validate with permissions enforced.
            return BuildAstSourceContext(queryLanguageExpression.ExpressionSyntaxTree, modelElement, false, model);
        }

        private static AstSourceContext BuildAstSourceContext(DaldaViaCommonTree syntaxTree, ModelElement modelElement, bool ignorePermissions, Model model, IEnumerable<QueryParameter> parameters = null)
        {
            // Every context gets the alias "Current" and takes over the calculated-property stack
            // CompileExpression attached to the tree, or null otherwise.
            AstSourceContext sourceContext = new AstSourceContext {Alias = "Current", VisitedCalculatedProperties = syntaxTree.VisitedCalculatedProperties};

            #region Parameters
            // Parameters are added before the tree is attached and validated, so they are already
            // present when Validate runs.
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    sourceContext.AddParameter(parameter);
                }
            }
            #endregion

            // The tree becomes the context's first child; the lambda builders and participating
            // helpers read it back as Children[0].
            new QueryLanguageTreeAdaptor().AddChild(sourceContext, syntaxTree);

            if (modelElement != null)
            {
                // A ModelEntityBase is used directly; otherwise the nearest ancestor that is one
                // is searched, so an element nested under an entity resolves to that entity.
                var element = modelElement as ModelEntityBase ?? modelElement.FindAncestor(me => me is ModelEntityBase) as ModelEntityBase;

                if (element != null)
                {
                    sourceContext.SourceEntity = element;
                    sourceContext.Validate((ModelEntity)sourceContext.SourceEntity, ignorePermissions, model);
                }
                else
                {
                    // When no entity is found, validation runs against the element itself and the
                    // source entity is taken from the first nested AstSourceContext in the tree,
                    // looked up after Validate.
                    sourceContext.Validate(modelElement, ignorePermissions, model);
                    // If the tree holds no nested context, SourceEntity stays null.
                    var srcContext = syntaxTree.FindElements<AstSourceContext>().FirstOrDefault();
                    if (null != srcContext)
                    {
                        sourceContext.SourceEntity = srcContext.SourceEntity;
                    }
                }
            }

            return sourceContext;
        }
        #endregion
    }
}
