/*
 * ListView is a result view backed by a data-model List and flags whether it is the default one.
 * Its setters are internal.
 */
using System.Collections.Generic;
using Telerik.Windows.Controls;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls.ResultViews
{
    public class ListView : ResultViewBase
    {
        public List List { get; internal set; }
        public bool IsDefaultListView { get; internal set; }
    }
}
