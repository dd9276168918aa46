/*
 * Base for select clauses, holding a row limit where -1 means unlimited.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
  public abstract class Select : Node
  {
    public Select(int topCount)
    {
      // Values below -1 are rejected; zero passes and counts as a limit, written as Top(0).
      if (topCount < -1)
      {
        throw new ArgumentException("topCount");
      }

      this.TopCount = topCount;
    }

    public bool IsTopLimited { get { return this.TopCount > -1; } }
    public int TopCount { get; private set; }
  }
}
