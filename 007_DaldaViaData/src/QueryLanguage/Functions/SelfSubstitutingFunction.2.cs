/*
 * Base for data-context functions that are replaced by another tree instead of being translated.
 * Derived types implement Substitute and use CheckArgumentType to reject wrongly typed arguments
 * with an ArgumentException naming the argument index, its name, the expected type and the
 * function class.
 */
using Antlr.Runtime.Tree;
using System;
using System.Linq;
using System.Collections.Generic;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	internal abstract class SelfSubstitutingFunction : DataContextFunction
	{
		internal SelfSubstitutingFunction()
		{ }

		internal SelfSubstitutingFunction(DataContext context) :
			base(context)
		{ }

		protected internal abstract DaldaViaCommonTree Substitute(AstFunction function);

		protected void CheckArgumentType(ITree child, string name, int index, Type type)
		{
			var argumentType = (child as DaldaViaCommonTree).GetClrType();
			// An argument without a type is accepted only when it is an AstParameter.
			if (!type.IsAssignableFrom(argumentType))
				if (argumentType != null || !(child is AstParameter))
					throw new ArgumentException(String.Format("Argument {0} ({1}) of {3} has to be of type {2}.", index, name, type.FullName, this.GetType().Name));
		}

		protected void CheckArgumentType(ITree child, string name, int index, IEnumerable<Type> types)
		{
			Type childType = (child as DaldaViaCommonTree).GetClrType();  
			// Passes when any listed type accepts the argument; the message joins all full names
			// with commas.
			if (!types.Any(type => type.IsAssignableFrom(childType)))
				if (childType != null || !(child is AstParameter))
				{
					string typeNames = String.Join(", ", types.Select(t => t.FullName));
					throw new ArgumentException(String.Format("Argument {0} ({1}) of {3} has to be of one of the types {2}.", index, name, typeNames, this.GetType().Name));
				}
		}
	}
}
