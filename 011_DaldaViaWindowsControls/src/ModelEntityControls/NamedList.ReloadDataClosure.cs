using System;
using DaldaVia.Data;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    public partial class NamedList
    {
        /// <summary>
        /// The fields of the hidden nested piece ReloadDataClosure (NamedList.Closures.cs) whose own declaration is missing;
        /// declared only so that the piece compiles (nothing creates a ReloadDataClosure).
        /// </summary>
        private sealed partial class ReloadDataClosure
        {
            public NamedList namedList;

            public EntityObject changedEntityObject;

            public bool showAll;

            public Action reload;
        }
    }
}
