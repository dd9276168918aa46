/*
 * Holds a wizard's window title and its ordered list of page definitions, which starts empty.
 */
using System.Collections.Generic;

namespace DaldaVia.Windows.Controls.Wizard
{
  public sealed class WizardDefinition
  {
    public WizardDefinition()
    {
      Pages = new List<WizardPageDefinition>();
    }

    public List<WizardPageDefinition> Pages { get; set; }

    public string WindowTitle { get; set; }
  }
}
