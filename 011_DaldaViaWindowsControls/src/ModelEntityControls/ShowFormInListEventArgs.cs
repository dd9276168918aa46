using System;
using DaldaVia.Data;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// Event data of <see cref="NamedList.ShowForm"/>: a handler that sets Handled opens the form itself.
    /// </summary>
    public class ShowFormInListEventArgs : EventArgs
    {
        public ShowFormInListEventArgs(EntityObject entityObject, Guid? entityObjectUuid, string modelEntityName)
        {
            this.EntityObject = entityObject;
            this.EntityObjectUuid = entityObjectUuid;
            this.ModelEntityName = modelEntityName;
        }

        public EntityObject EntityObject { get; private set; }

        public Guid? EntityObjectUuid { get; private set; }

        public string ModelEntityName { get; private set; }

        public bool Handled { get; set; }
    }
}
