/*
 * Holds the name of a query parameter, which must be neither null nor empty; the converter writes
 * it after an @.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
  public class Parameter : Expression
  {
    public Parameter(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        throw new ArgumentException("name");
      }

      this.Name = name;
    }

    public string Name { get; private set; }

    public override Node Accept(Visitor visitor)
    {
      return visitor.VisitParameter(this);
    }
  }
}
