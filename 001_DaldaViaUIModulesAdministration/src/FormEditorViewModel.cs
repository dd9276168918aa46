/*
 * The form editor is the shared entity view editor, with the Form type stamped on save and the
 * new-form title.
 */
using System.ComponentModel.Composition;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FormEditorViewModel : EntityViewEditorViewModel
    {
        public FormEditorViewModel()
            : base(typeof(DaldaVia.Data.DataModel.View.Form), Properties.Resources.FormEditor_NewForm)
        {
        }
    }
}
