/*
 * Validates text typed into a bound field by compiling it as an expression against the entity
 * named by TargetEntity in the connection's data model. When DataType is narrowed from object, it
 * also checks the compiled expression's data type.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common;
using ValidationRule = System.Windows.Controls.ValidationRule;

namespace DaldaVia.Windows.Controls.BindingValidation
{
	public class ExpressionValidationRule : ValidationRule
	{
		public ExpressionValidationRule()
		{
			this.DataType = typeof (object);
		}

		public string TargetEntity { get; set; }
		public Type   DataType     { get; set; }

		public DataContextConnection DataContextConnection { get; set; }

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			// Null, non-string and empty values pass without being compiled.
			if (value is string expression && !string.IsNullOrEmpty(expression))
			{
				try
				{
					// The entity lookup sits inside the try, so a missing connection or an unknown
					// entity name also becomes a failed result carrying that exception's message.
					var compiled = ExpressionCompiler.CompileExpression<Object>(expression, this.DataContextConnection.DataContext.Model.Entities[this.TargetEntity], false);
					if (this.DataType != typeof (object))
					{
						// The rule rejects the value unless the compiled DataType is assignable
						// from the configured DataType.
						if (!compiled.DataType.IsAssignableFrom(this.DataType))
							return new ValidationResult(false, string.Format(Properties.Resources.ExpressionValidationRule_WrongType, this.DataType.ToString()));
					}
				}
				catch (Exception e)
				{
					return new ValidationResult(false, e.Message);
				}
			}
			return new ValidationResult(true, null);
		}
	}
}
