/*
 * Holds a string literal; null is rejected but an empty string is allowed, and the converter
 * writes the value in double quotes.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
  public class StringConstant : Constant
  {
    public StringConstant(string value)
    {
      if (value == null)
      {
        throw new ArgumentException("value");
      }

      this.Value = value;
    }

    public string Value { get; private set; }

    public override Node Accept(Visitor visitor)
    {
      return visitor.VisitStringConstant(this);
    }
  }
}
