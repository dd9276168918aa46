using System.Windows.Input;

namespace DaldaVia.UI.Common.MouseWheel
{
    /// <summary>
    /// A mouse wheel turn (up, down or either) with modifier keys, as an input gesture of a command.
    /// </summary>
    public class MouseWheelGesture : MouseGesture
    {
        public MouseWheelGesture()
            : base(MouseAction.WheelClick)
        {
        }

        public MouseWheelAction MouseWheelAction { get; set; }

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            var args = inputEventArgs as MouseWheelEventArgs;
            if (args == null || Keyboard.Modifiers != this.Modifiers)
            {
                return false;
            }

            switch (this.MouseWheelAction)
            {
                case MouseWheelAction.WheelUp:
                    return args.Delta > 0;
                case MouseWheelAction.WheelDown:
                    return args.Delta < 0;
                default:
                    return true;
            }
        }
    }
}
