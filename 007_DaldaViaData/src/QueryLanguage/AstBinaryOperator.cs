using System;
using System.ComponentModel;
using System.Globalization;
using Antlr.Runtime;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage
{
	/// <summary>
	/// 004 Binary operator (AstBinaryOperator)
	/// </summary>
	[Serializable]
	internal sealed class AstBinaryOperator : DaldaViaCommonTree
	{
		public AstBinaryOperator()
		: base()
		{
		}
		
		public AstBinaryOperator(IToken token)
		: base(token)
		{
		}

		public DaldaViaCommonTree Left
		{
			get
			{
				if (Children.Count > 0)
				{
					return Children[0] as DaldaViaCommonTree;
				}
				return null;
			}
		}

		public DaldaViaCommonTree Right
		{
			get
			{
				if (Children.Count > 1)
				{
					return Children[1] as DaldaViaCommonTree;
				}
				return null;
			}
		}
		
		/// <summary>
		/// Gets the CLR type of the binary expression using the CLR type of the operands 
		/// </summary>
		/// <returns></returns>
		/// <remarks>If the operands have different result types the CLR type is determined using the following rule:
		/// If only one of the operands is nullable type then the Nullable type of the other operand is the result type of this binary expression</remarks>
		public override Type GetClrType()
		{
			Type left = Left.GetClrType();
			Type right = Right.GetClrType();

			//Special case in TC because timestamps are stored (datetime) and the difference between two timestamps shall be returned (decimal)
			if ((left == typeof(System.DateTime) || left == typeof(System.DateTime?)) && (right == typeof(System.DateTime) || right == typeof(System.DateTime?)))
			{
				//Special case handling for DateTime subtraction in TC
				if (Type == 68)
				{
					//do not change the GetClrType because of special handling of DateTime query calculations in Evaluator.Visit(AstBinaryOperator node) 
					NeedsConversion = true;
					ConversionTargetType = typeof(System.DateTime);
					return (left == typeof(System.DateTime?) || right == typeof(System.DateTime?)) ? typeof(System.Decimal?) : typeof(System.Decimal);
				}
			}

			//Special case support in TC to allow operations between string and Non-String values
			if (Type == 86 && (left == typeof(string) || right == typeof(string)))
			{
				Left.NeedsConversion = true;
				Left.ConversionTargetType = typeof(string);
				Right.NeedsConversion = true;
				Right.ConversionTargetType = typeof(string);
				return typeof(string);
			}
			
			if (left == right)
			{
				return left;
			}
			// A nullable side wins when it converts to the other, e.g. int? with int gives int?.
			if (left != right && left.IsNullableType() && new NullableConverter(left).CanConvertTo(right))
			{
				return left;
			}
			if (left != right && right.IsNullableType() && new NullableConverter(right).CanConvertTo(left))
			{
				return right;
			}
			
			// Any other mismatch, such as int with string outside the type-86 case, is rejected.
			throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The result types of the binary expression are not equal. Left: {0} Right: {1}", left.ToString(), right.ToString()));
		}

		/// <summary>
		/// Checks the left and right operands that they are evaluatable
		/// </summary>
		/// <returns></returns>
		internal protected override bool IsEvaluatable()
		{
			return Left.IsEvaluatable() && Right.IsEvaluatable();
		}
		
		/// <summary>
		/// Starts the verification of the defined element.
		/// </summary>
		/// <param name="modelElement"></param>
		protected override void Validate(DataModel.ModelElement modelElement)
		{
			base.Validate(modelElement);
			// Validation rules:
			// The left and the right operands must have the same type or convertible type (without conversion information loss)
			// In case of "Not Equals" or "Equals" constant NULL is allowed as right operand
			Type left = Left.GetClrType();
			Type right = Right.GetClrType();

			//Special case support in TC to allow operations between string and Non-String values
			if (Type == 86 && (left == typeof(string) || right == typeof(string)))
			{
				Left.NeedsConversion = true;
				Left.ConversionTargetType = typeof(string);
				Right.NeedsConversion = true;
				Right.ConversionTargetType = typeof(string);
				return;
			}

			// Only an exact underlying-type match is allowed, e.g. int? with int passes while int?
			// with decimal throws.
			if (left != right && left.IsNullableType())
			{
				if (left.GetGenericArguments()[0] != right)
				{
					throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The result types of the comparison expression are not equal and cannot be converted into each other. Left: {0} Right: {1}", left.ToString(), right.ToString()));
				}
			} else if (left != right && right.IsNullableType())
			{
				if (right.GetGenericArguments()[0] != left)
				{
					throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The result types of the comparison expression are not equal and cannot be converted into each other. Left: {0} Right: {1}", left.ToString(), right.ToString()));
				}
			} else if (left != right && left != null && right != null)
			{
				throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The result types of the comparison expression are not equal. Left: {0} Right: {1}", left.ToString(), right.ToString()));
			}
		}

		/// <summary>
		/// Validates the environment
		/// Optimizes the syntax tree by applying query optimizations
		/// </summary>
		/// <param name="modelElement"></param>
		protected override void ValidateEnvironment(DataModel.ModelElement modelElement)
		{
			base.ValidateEnvironment(modelElement);
			OptimizeTree(modelElement);
		}
		
		protected override void OptimizeTree(DataModel.ModelElement modelElement)
		{
			// Children are replaced in place, so Left and Right return the optimized nodes
			// afterwards.
			base.OptimizeTree(modelElement);
			ReplaceChildren(0, 0, Left.OptimizedTree);
			ReplaceChildren(1, 1, Right.OptimizedTree);
		}
	}
}
