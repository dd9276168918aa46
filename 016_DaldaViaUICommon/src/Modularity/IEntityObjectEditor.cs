/*
 * Contract for an editor whose selected EntityObject can be read and set.
 */
using DaldaVia.Data;

namespace DaldaVia.UI.Common.Modularity
{
    public interface IEntityObjectEditor
    {
        EntityObject SelectedItem { set; get; }
    }
}
