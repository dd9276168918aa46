using System.Windows.Controls;

namespace DaldaVia.UI.Configuration
{
	/// <summary>
	/// Interaction logic for AccountConfigurationWelcomeControl.xaml
	/// </summary>
	public partial class AccountConfigurationWelcomeControl : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AccountConfigurationWelcomeControl"/> class.
		/// </summary>
		public AccountConfigurationWelcomeControl()
		{
			// The XAML holds only the language combo box; the wizard reloads its texts when the
			// culture changes.
			InitializeComponent();
		}
	}
}
