namespace DaldaVia.UI.Modules.Navigation
{

    public partial class NavigationView
    {
    }
}
