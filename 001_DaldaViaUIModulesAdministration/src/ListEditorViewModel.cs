/*
 * The list editor is the shared entity view editor, with the List type stamped on save and the
 * new-list title.
 */
using System.ComponentModel.Composition;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ListEditorViewModel : EntityViewEditorViewModel
    {
        public ListEditorViewModel()
            : base(typeof(DaldaVia.Data.DataModel.View.List), Properties.Resources.ListEditor_NewList)
        {
        }
    }
}
