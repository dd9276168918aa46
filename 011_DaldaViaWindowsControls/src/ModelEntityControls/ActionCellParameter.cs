using System.Windows;
using DaldaVia.Data;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// Command parameter of an action cell (see ActionCellTemplateBuilder): the action to run on the
    /// entity object of the row. A Freezable, so its bindings see the cell's data context.
    /// </summary>
    public class ActionCellParameter : Freezable
    {
        public static readonly DependencyProperty ActionNameProperty =
            DependencyProperty.Register("ActionName", typeof(string), typeof(ActionCellParameter), new PropertyMetadata(null));

        public static readonly DependencyProperty EntityObjectProperty =
            DependencyProperty.Register("EntityObject", typeof(EntityObject), typeof(ActionCellParameter), new PropertyMetadata(null));

        public string ActionName
        {
            get { return (string)GetValue(ActionNameProperty); }
            set { SetValue(ActionNameProperty, value); }
        }

        public EntityObject EntityObject
        {
            get { return (EntityObject)GetValue(EntityObjectProperty); }
            set { SetValue(EntityObjectProperty, value); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new ActionCellParameter();
        }
    }
}
