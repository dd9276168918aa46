/*
 * Contract for wizard view models that announce finishing and page changes.
 */
using System;

namespace DaldaVia.Windows.Controls.Wizard
{
    public interface IWizardViewModel
    {
        event EventHandler<FinishedEventArgs> Finished;

        event EventHandler CurrentPageChanging;
    }
}
