namespace DaldaVia.Data.QueryLanguage.Functions
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using Antlr.Runtime;
	using DaldaVia.Data.DataModel;
	using DaldaVia.Data.Extensibility;

	/// <summary>
	/// Transient function manager class.
	/// </summary>
	/// <remarks>
	/// This class should contain all the (Tcql) related 'logic'.
	/// It provides methods to assemble clr types and clr methods.
	/// </remarks>
	internal class InMemoryFunctionLinker
	{
		#region Methods

		#region public

		/// <summary>
		/// Calls the main method of the transient function.
		/// </summary>
		/// <param name="function">The function containing the parameter values for the transient call.</param>
		/// <returns>The value provided by the transient function.</returns>
		internal static object CallMainMethod(AstFunction function)
		{
            // Children[0] holds the function name, arguments start at Children[1].
            var typeName = function.Payload.GetType().Name;
			var mainMethod = InMemoryFunctionLinker.FindOverloadOfMainMethod(function);
			var source = function.FindAncestor<ISourceContextProvider>(function).SourceContext;
			var parameters = InMemoryFunctionLinker.MapParameters(
				function,
				source,
				mainMethod,
				type => type.ParameterType,
				(type, value) => value);

			// Invoked on the payload object, which must be an instance of the type declaring the
			// found Main.
			return mainMethod.Invoke(function.Payload, parameters);
		}

		/// <summary>
		/// Calls the on load method of the transient function.
		/// </summary>
		/// <param name="functionType">The type of the transient function to load.</param>
		/// <param name="function">The function containing the parameter values for the transient call.</param>
		internal static void CallOnLoadMethod(Type functionType, AstFunction function)
		{
			var source = function.FindAncestor<ISourceContextProvider>(function).SourceContext;
			var onLoadMethod = InMemoryFunctionLinker.FindOverloadOfOnLoadMethod(function);

			// A null result means no OnLoad method matched, and loading is then a no-op.
			if (onLoadMethod != null)
			{
				// Each argument is wrapped in FunctionParameter<T>, T being the generic argument
				// of the declared parameter type, to match the OnLoad signature.
				var parameters = InMemoryFunctionLinker.MapParameters(
					function,
					source,
					onLoadMethod,
					parameterInfo => typeof(FunctionParameter<>).MakeGenericType(parameterInfo.ParameterType.GetGenericArguments()[0]),
					(type, value) => Activator.CreateInstance(type, value));

				onLoadMethod.Invoke(function.Payload, parameters);
			}
		}

		#region common helper

		/// <summary>
		/// Maps the functions parameters to the compliant transient method parameters.
		/// </summary>
		/// <param name="function">The function containing the parameter values for the transient call.</param>
		/// <param name="astSourceContext">The AST source context.</param>
		/// <param name="methodToMap">The transient method on which the parameters should be mapped.</param>
		/// <param name="typeProvider">The method that decides which type (CLR) will be set in the parameter array (usually the ParameterInfo type will be used).</param>
		/// <param name="valueProvider">The method that decides which value will be set in the parameter array (usually the raw value will be used: returning the value parameter).</param>
		/// <returns>An array of matching method parameters.</returns>
		/// <remarks>The <paramref name="methodToMap"/> parameter count must match with the <paramref name="function"/> parameter count. </remarks>
		internal static object[] MapParameters(AstFunction function, AstSourceContext astSourceContext, MethodInfo methodToMap, Func<ParameterInfo, Type> typeProvider, Func<Type, object, object> valueProvider)
		{
			// Assumes the call has at least as many arguments as the method has parameters;
			// Children is indexed directly.
			var methodParameters = methodToMap.GetParameters();
			var parameters = new object[methodParameters.Count()];

			Action<Type, object, int> setParameterValue = (pType, value, index) =>
			{
				// Only rejects null for plain value types; reference types and Nullable<T> accept
				// null.
				if (!pType.IsNullableType() && pType.IsValueType && value == null && pType != typeof(Nullable<>))
				{
					throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Cannot assign null to a not nullable parameter"));
				}

				parameters[index] = valueProvider(pType, value);
			};

			var functionChildIndex = 1; // consider child 0 as function name
			var methodParameterIndex = 0;

			foreach (var methodParameterInfo in methodParameters)
			{
				var methodParameterType = typeProvider(methodParameterInfo);
				var parameter = function.Children[functionChildIndex] as AstParameter;
				var argument = function.Children[functionChildIndex] as DaldaViaCommonTree;
				var literal = function.Children[functionChildIndex] as AstLiteral;
				var literalFunc = function.Children[functionChildIndex] as AstFunction;
				var envParam = function.Children[functionChildIndex] as AstEnvironmentAccess;

				// The value is taken from the function call
				if (parameter != null)
				{
					object value;
					// When the named parameter is absent, the slot stays null and no check runs.
					if (astSourceContext.TryGetParameterValue(parameter.Text, out value))
					{
						setParameterValue(methodParameterType, value, methodParameterIndex);
					}
				}
				else if (literal != null)
				{
					setParameterValue(methodParameterType, literal.Value, methodParameterIndex);
				}
				else if (literalFunc != null)
				{
					// Functions that cannot be evaluated here pass null instead of a value.
					if (literalFunc.IsEvaluatable())
					{
						var value = ExpressionCompiler.EvaluateExpression(literalFunc, astSourceContext.SourceEntity, true, astSourceContext.Parameters, null, function.Environment);
						setParameterValue(methodParameterType, value, methodParameterIndex);
					}
					else
					{
						setParameterValue(methodParameterType, null, methodParameterIndex);
					}
				}
				else if (envParam != null)
				{
					// dynamic lets the unwrapped literal value be of any type; a non-literal
					// environment value becomes null.
					dynamic value = envParam.Value as AstLiteral; // as defined by CalculateEnvironment()

					// unwrap the literal
					if (value != null)
					{
						value = value.Value;
					}

					setParameterValue(methodParameterType, value, methodParameterIndex);
				}
				else
				{
					// set null, since the parameter may be nullable and we cannot use any 'default'
					setParameterValue(methodParameterType, null, methodParameterIndex);
				}

				// Argument and parameter indexes advance together, offset by one for the name
				// child.
				functionChildIndex++;
				methodParameterIndex++;
			}

			return parameters;
		}

		/// <summary>
		/// Finds the MethodInfo representing the reflection based main method of the transient function.
		/// </summary>
		/// <param name="function">The function that is used to define the correct reflection main method.</param>
		/// <returns>A <see cref="System.Reflection.MethodInfo"/> representing the main method.</returns>
		internal static MethodInfo FindOverloadOfMainMethod(AstFunction function)
		{
			if (function == null)
			{
				throw new ArgumentException("Parameter must not be null.", "function");
			}

			// The type is looked up by the function name; only non-public instance methods named
			// Main qualify.
			var functionType = DynamicTypeProvider.GetFunctionType(function.Children[0].Text);
			var typeName = functionType.Name;

			var methods = functionType
				.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
				.Where(m => m.Name == "Main");

			Func<MethodInfo, IEnumerable<Type>> typeMappingProvider = methodInfo => methodInfo.GetParameters().Select(p => p.ParameterType);

			var methodInfo = InMemoryFunctionLinker.FindOverload(
						function,
						methods,
						typeMappingProvider);

			if (methodInfo == null)
			{
				// The message echoes the call as query text to show which overload was requested.
				throw new MissingMethodException(String.Format("The overload '{0}' does not exist", TcqlTreeTranslator.ConvertToString(function, preserveEscapedFormOfLiteral: false)));
			}

			return methodInfo;
		}

		/// <summary>
		/// Maps the functions parameters to a wrapping FunctionTreeDefinition object and the transient methods call parameter.
		/// </summary>
		/// <param name="function">The function containing the parameter values for the transient call.</param>
		/// <param name="param">The param.</param>
		/// <param name="environmentExpression">The Environment expression.</param>
		/// <param name="expressionParameters">The Expression Parameters expression.</param>
		/// <param name="ignorePermissions">if set to <c>true</c> [ignore permissions].</param>
		/// <param name="modelEntity">The model entity.</param>
		/// <param name="mainMethod">The main method.</param>
		/// <param name="astSourceContext">The AST source context.</param>
		/// <returns>An array of matching method parameters.</returns>
		/// <remarks>The <paramref name="mainMethod"/> parameter count must match with the <paramref name="function"/> parameter count. </remarks>
		internal static Expression[] MapMethodParameters(AstFunction function, ParameterExpression param, ParameterExpression environmentExpression, ParameterExpression expressionParameters, bool ignorePermissions, ModelEntityBase modelEntity, MethodInfo mainMethod, AstSourceContext astSourceContext)
		{
			// The inferred type from the translator is not used further.
			Type innerType = null;
			var methodParameters = mainMethod.GetParameters();
			var parameters = new Expression[methodParameters.Count()];

			Action<Type, object, int> setParameterValue = (pType, value, index) =>
			{
				// As in MapParameters, null is refused only for plain value types; reference types
				// and Nullable<T> accept null.
				if (!pType.IsNullableType() && pType.IsValueType && value == null)
				{
					throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Cannot assign null to a not nullable parameter"));
				}

				// Constants are typed with the parameter type so Expression.Call binds without
				// conversion.
				parameters[index] = Expression.Constant(value, pType);
			};

			var functionChildIndex = 1; // consider child 0 as function name
			var methodParameterIndex = 0;

			foreach (var methodParameterInfo in methodParameters)
			{
				var methodParameterType = methodParameterInfo.ParameterType;
				var parameter = function.Children[functionChildIndex] as AstParameter;
				var literal = function.Children[functionChildIndex] as AstLiteral;
				var nullLiteral = function.Children[functionChildIndex] as AstNullLiteral;

				if (parameter != null)
				{
					// The value is taken from the parameter constant
					object value;
					if (astSourceContext.TryGetParameterValue(parameter.Text, out value))
					{
						setParameterValue(methodParameterType, value, methodParameterIndex);
					}
				}
				else if (literal != null)
				{
					setParameterValue(methodParameterType, literal.Value, methodParameterIndex);
				}
				else if (nullLiteral != null)
				{
					setParameterValue(methodParameterType, null, methodParameterIndex);
				}
				else
				{
					// The value is taken from the AstFunction
					parameters[methodParameterIndex] = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[functionChildIndex] as DaldaViaCommonTree, param, environmentExpression, modelEntity, out innerType, ignorePermissions, expressionParameters);
				}

				functionChildIndex++;
				methodParameterIndex++;
			}

			return parameters;
		}

		/// <summary>
		/// Finds the MethodInfo representing the reflection based transient method of the transient function.
		/// </summary>
		/// <param name="function">The function that is used to define the correct reflection transient method.</param>
		/// <returns>A <see cref="System.Reflection.MethodInfo"/> representing the transient method.</returns>
		internal static MethodInfo FindTransientMethod(AstFunction function)
		{
			if (function == null)
			{
				throw new ArgumentException("Parameter must not be null.", "function");
			}

			var functionType = DynamicTypeProvider.GetFunctionType(function.Children[0].Text);
			var typeName = functionType.Name;

			// Looks for non-public static methods named after the function itself, not Main.
			var methods = functionType
				.GetMethods(BindingFlags.NonPublic | BindingFlags.Static)
				.Where(m => m.Name == function.Children[0].Text);

			Func<MethodInfo, IEnumerable<Type>> typeMappingProvider = methodInfo => methodInfo.GetParameters().Select(p => p.ParameterType);

			var methodInfo = InMemoryFunctionLinker.FindOverload(
						function,
						methods,
						typeMappingProvider);

			if (methodInfo == null)
			{
				throw new MissingMethodException(String.Format("The overload '{0}' does not exist", TcqlTreeTranslator.ConvertToString(function, preserveEscapedFormOfLiteral: false)));
			}

			return methodInfo;
		}

		/// <summary>
		/// Validates the specified function.
		/// </summary>
		/// <param name="function">The function.</param>
		/// <param name="modelElement">The model element.</param>
		/// <param name="meth">The meth.</param>
		/// <param name="typeProvider">The type provider.</param>
		/// <returns><c>true</c> if the function is valid; <c>false</c> otherwise.</returns>
		internal static bool ValidateParams(AstFunction function, ModelElement modelElement, MethodInfo meth, Func<ParameterInfo, Type> typeProvider)
		{
			var methodParameters = meth.GetParameters();
			var index = 1;

			foreach (var methodParameter in methodParameters)
			{
				// Fails with InvalidCastException if an argument child is not a
				// DaldaViaCommonTree.
				var childType = ((DaldaViaCommonTree)function.Children[index]).GetClrType();
				var methodType = typeProvider(methodParameter);
				// A nullable argument passes if its underlying type equals the method type, e.g.
				// DateTime? against DateTime.
				if (childType != methodType && childType.IsNullableType() && childType.GetGenericArguments()[0] != methodType)
				{
					return false;
				}

				// A non-null argument type also passes for a Nullable<T> parameter when T equals
				// it; a null argument type is skipped here.
				if (childType != null && childType != methodType && methodType.IsNullableType() && methodType.GetGenericArguments()[0] != childType)
				{
					return false;
				}

				index++;
			}

			return true;
		}

		/// <summary>
		/// Finds the MethodInfo representing the reflection based OnLoad method of the transient function.
		/// </summary>
		/// <param name="function">The function that is used to define the correct reflection OnLoad method.</param>
		/// <returns>A <see cref="System.Reflection.MethodInfo"/> representing the OnLoad method.</returns>
		internal static MethodInfo FindOverloadOfOnLoadMethod(AstFunction function)
		{
			if (function == null)
			{
				throw new ArgumentException("Parameter must not be null.", "function");
			}

			var functionType = DynamicTypeProvider.GetFunctionType(function.Children[0].Text);
			var typeName = functionType.Name;

			// Any non-public instance method carrying OnLoadAttribute is a candidate, whatever its
			// name.
			var methodsWithAttributeOnLoad = functionType
				.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
				.Where(m => m.GetCustomAttributes(typeof(OnLoadAttribute), false).Count() > 0)
				.ToList();

			// Compares by T in each FunctionParameter<T> parameter.
			Func<MethodInfo, IEnumerable<Type>> typeMappingProvider = methodInfo => methodInfo.GetParameters().Select(p => p.ParameterType.GetGenericArguments()[0]);

			var methodInfo = InMemoryFunctionLinker.FindOverload(
						function,
						methodsWithAttributeOnLoad,
						typeMappingProvider);

			return methodInfo;
		}
		#endregion
		#endregion

		#region private

		/// <summary>
		/// Returns the first candidate in reflection order that matches; candidates need equal
		/// parameter count, then per position either assignability, a nullable argument whose
		/// underlying type fits and is evaluatable, or a null argument type for a nullable
		/// parameter.
		/// </summary>
		private static MethodInfo FindOverload(AstFunction function, IEnumerable<MethodInfo> methods, Func<MethodInfo, IEnumerable<Type>> typeProvider)
		{
			// Skip(1) drops the name child; OfType drops children that are not
			// DaldaViaCommonTree, which would shift positions against Children indexing
			// elsewhere.
			var functionChildren = function.Children
			   .Skip(1)
			   .OfType<DaldaViaCommonTree>();

			var functionParameterTypes = functionChildren
				.Select(f => f.GetClrType())
				.ToList();

			return methods
				.Where(methodInfo =>
				{
					var methodTypeIter = typeProvider(methodInfo);

					if (methodTypeIter.Count() != functionParameterTypes.Count)
					{
						return false;
					}

					for (var index = 0; index < functionParameterTypes.Count; index++)
					{
						if (!methodTypeIter.ElementAt(index).IsAssignableFrom(functionParameterTypes[index]))
						{
							var isEvaluatable = functionChildren.ElementAt(index).IsEvaluatable();
							if (!(functionParameterTypes[index].IsNullableType() && methodTypeIter.ElementAt(index).IsAssignableFrom(functionParameterTypes[index].GetGenericArguments()[0]) && isEvaluatable))
							{
								if (!(functionParameterTypes[index] == null && methodTypeIter.ElementAt(index).IsNullableType()))
								{
									return false;
								}
							}
						}
					}

					return true;
				})
				.FirstOrDefault();
		}
		#endregion
		#endregion
	}
}
