using System;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// Event data of <see cref="FilterForm.FilterApplied"/>.
    /// </summary>
    public class FilterAppliedEventArgs : EventArgs
    {
        public FilterAppliedEventArgs(bool automaticallyAppliedOnLoad)
        {
            this.AutomaticallyAppliedOnLoad = automaticallyAppliedOnLoad;
        }

        /// <summary>
        /// True when the filter was applied by the form loading, false when the user applied it.
        /// </summary>
        public bool AutomaticallyAppliedOnLoad { get; private set; }
    }
}
