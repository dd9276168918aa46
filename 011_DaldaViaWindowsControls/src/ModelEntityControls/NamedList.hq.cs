using System;
using DaldaVia.Data;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    public partial class NamedList
    {
        /// <summary>
        /// The fields of the hidden nested piece hq (NamedList.Closures.cs) whose own declaration is missing;
        /// declared only so that the piece compiles (nothing creates an hq).
        /// </summary>
        private sealed partial class hq
        {
            public NamedList bbs;

            public EntityObject changedEntityObject;

            public bool showAll;

            public Action reload;
        }
    }
}
