/*
 * Moves keyboard focus into a content control after it loads, using a Loaded handler that detaches
 * itself once it has focused an inner TextBox or control.
 */
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls;

using DaldaVia.UI.Common;

namespace DaldaVia.Windows.Controls.ModelEntityControls {
	public static class NamedFormHelper {
		public static void FocusOnLoaded(this ContentControl control) {
			control.Loaded += Handler;
		}

		private static void Handler(object sender, RoutedEventArgs args) {
			var contentControl = sender as ContentControl;
			if (contentControl != null) {
				var contentPresenter = contentControl.FindChildByType<ContentControl>();
				// If an inner ContentControl holds something other than a TextBox, nothing is
				// focused and the handler stays attached.
				if (contentPresenter != null) {
					var textBox = contentPresenter.Content as TextBox;
					if (textBox != null) {
						textBox.SetFocusToControl();
						contentControl.Loaded -= Handler;
						return;
					}
				}
				else {
					var element = contentControl.FindChildByType<Control>();
					if (element != null) {
						element.Focus();
						contentControl.Loaded -= Handler;
					}
				}
			}
		}
	}
}
