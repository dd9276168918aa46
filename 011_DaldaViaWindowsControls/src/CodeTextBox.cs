/*
 * A TextBox whose only change is a default style looked up by its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.Windows.Controls
{
    public class CodeTextBox : TextBox
    {
        static CodeTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CodeTextBox), new FrameworkPropertyMetadata(typeof(CodeTextBox)));
        }
    }
}
