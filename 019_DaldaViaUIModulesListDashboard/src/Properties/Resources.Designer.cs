namespace DaldaVia.UI.Modules.ListDashboard.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("DaldaVia.UI.Modules.ListDashboard.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string ListDashboardConfiguration_FilterList
        {
            get { return ResourceManager.GetString("ListDashboardConfiguration_FilterList", resourceCulture); }
        }

        public static string ListDashboardConfiguration_FilterListRequired
        {
            get { return ResourceManager.GetString("ListDashboardConfiguration_FilterListRequired", resourceCulture); }
        }

        public static string ListDashboardConfiguration_Lists
        {
            get { return ResourceManager.GetString("ListDashboardConfiguration_Lists", resourceCulture); }
        }

        public static string ListDashboardConfiguration_ListsRequired
        {
            get { return ResourceManager.GetString("ListDashboardConfiguration_ListsRequired", resourceCulture); }
        }

        public static string ListDashboardConfiguration_Settings
        {
            get { return ResourceManager.GetString("ListDashboardConfiguration_Settings", resourceCulture); }
        }

        public static string ListDashboardFilterForm_Apply
        {
            get { return ResourceManager.GetString("ListDashboardFilterForm_Apply", resourceCulture); }
        }

        public static string ListDashboardModule_OpeningDataContext
        {
            get { return ResourceManager.GetString("ListDashboardModule_OpeningDataContext", resourceCulture); }
        }

        public static string ListDashboardModule_ResetLayout
        {
            get { return ResourceManager.GetString("ListDashboardModule_ResetLayout", resourceCulture); }
        }

        public static string ListDashboardModule_RibbonTitle
        {
            get { return ResourceManager.GetString("ListDashboardModule_RibbonTitle", resourceCulture); }
        }

        public static string ListDashboardRibbonTab_List
        {
            get { return ResourceManager.GetString("ListDashboardRibbonTab_List", resourceCulture); }
        }
    }
}
