/*
 * Base for data-context functions that replace their own node with another query tree built by
 * Substitute, so that one function can be written in terms of others. Subclasses use the two
 * CheckArgumentType overloads to reject arguments whose CLR type does not fit, by throwing
 * ArgumentException instead of returning false. Both overloads read the type from the child cast
 * to DaldaViaCommonTree, so any other node type fails the cast. A child whose type is still
 * null is let through only when it is an AstParameter, because the type of such a parameter is not
 * known yet.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Antlr.Runtime.Tree;

    /// <summary>
    /// Function that can be substituted by another <see cref="DaldaViaCommonTree"/>. Allows for easy function composition and reuse.
    /// </summary>
    internal abstract class SelfSubstitutingFunction : DataContextFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelfSubstitutingFunction"/> class.
        /// </summary>
        internal SelfSubstitutingFunction()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelfSubstitutingFunction" /> class.
        /// </summary>
        /// <param name="context">DataContext</param>
        internal SelfSubstitutingFunction(DataContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Substitutes the current function, which lazily gives the other function.
        /// </summary>
        /// <param name="function">Function Tree</param>
        /// <returns>A new <see cref="DaldaViaCommonTree"/></returns>
        protected internal abstract DaldaViaCommonTree Substitute(AstFunction function);

        /// <summary>
        /// Checks if the given functions parameter is of the given type.
        /// </summary>
        /// <param name="child">Child node</param>
        /// <param name="name">Name of parameter</param>
        /// <param name="index">Index of argument in function</param>
        /// <param name="type">Which type to compare</param>
        /// <exception cref="ArgumentNullException">If <paramref name="child"/> or <paramref name="type"/> is null</exception>
        /// <exception cref="ArgumentException">If the <paramref name="child"/> is not compatible -> the parameter is not of the given <paramref name="type"/></exception>
        protected void CheckArgumentType(ITree child, string name, int index, Type type)
        {
            // The check uses IsAssignableFrom, not equality. For example, an expected decimal?
            // accepts a decimal child, because Nullable<T> is assignable from T, but an expected
            // decimal rejects a decimal? child.
            Type t = ((DaldaViaCommonTree)child).GetClrType();

            // IsAssignableFrom returns false for a null type, so an untyped child always reaches
            // the inner check.
            if (!type.IsAssignableFrom(t))
            {
                // If child type is not set => we still cant tell what the type of the parameter is. This would mean that the user has typed in an undefined parameter => This should be tested in the constructor.
                if (t != null || !(child is AstParameter))
                {
                    // In the message, {3} is the concrete subclass name and {2} is the expected
                    // type, so the arguments are not in the order of the placeholders.
                    throw new ArgumentException(string.Format("Argument {0} ({1}) of {3} has to be of type {2}.", index, name, type.FullName, this.GetType().Name));
                }
            }
        }

        /// <summary>
        /// Checks if the given functions parameter is one of the given types.
        /// </summary>
        /// <param name="child">Child node</param>
        /// <param name="name">Name of parameter</param>
        /// <param name="index">Index of argument in function</param>
        /// <param name="types">Types to compare</param>
        /// <exception cref="ArgumentNullException">If <paramref name="child"/> or <paramref name="types"/> is null</exception>
        /// <exception cref="ArgumentException">If the <paramref name="child"/> is not compatible -> the parameter is not any of the given <paramref name="types"/></exception>
        protected void CheckArgumentType(ITree child, string name, int index, IEnumerable<Type> types)
        {
            Type childType = ((DaldaViaCommonTree)child).GetClrType();

            // The argument passes if any one of the types accepts the child's type, under the same
            // assignability rule as the single-type overload.
            bool any = types.Any(type => type.IsAssignableFrom(childType));

            if (!any)
            {
                // If child type is not set => we still cant tell what the type of the parameter is. This would mean that the user has typed in an undefined parameter => This should be tested in the constructor.
                if (childType != null || !(child is AstParameter))
                {
                    // The sequence of types is enumerated a second time here to list every allowed
                    // type in the message.
                    var typeString = string.Join(", ", types.Select(t => t.FullName));
                    throw new ArgumentException(string.Format("Argument {0} ({1}) of {3} has to be of one of the types {2}.", index, name, typeString, this.GetType().Name));
                }
            }
        }
    }
}
