using System;
using System.Collections.ObjectModel;

namespace DaldaVia.UI.Common.Modularity
{
    /// <summary>
    /// A named value handed from a configuration to the part it opens (e.g. a preset of a form field).
    /// </summary>
    public class Parameter
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// The parameters of a configuration; Changed is raised on every change of the list.
    /// </summary>
    public class ParameterCollection : Collection<Parameter>
    {
        public event EventHandler Changed;

        protected override void InsertItem(int index, Parameter item)
        {
            base.InsertItem(index, item);
            this.OnChanged();
        }

        protected override void SetItem(int index, Parameter item)
        {
            base.SetItem(index, item);
            this.OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.OnChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            this.OnChanged();
        }

        private void OnChanged()
        {
            var handler = this.Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
