namespace DaldaVia.Windows.Controls.Theming.DaldaViaStandard
{
    /// <summary>
    /// The application-wide resources the programs merge at start: title, colour brushes and module icons.
    /// </summary>
    public partial class DaldaViaStandardTheme
    {
        public DaldaViaStandardTheme()
        {
            this.InitializeComponent();
        }
    }
}
