using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Shell.IconProvider;

namespace DaldaVia.UI.Shell
{
    /// <summary>
    /// Display data for one module bar entry: enabled and visible state, header text, and small and
    /// large icons from providers or default images.
    /// </summary>
    public class ShellModuleViewModel
    {
        private const string AdministrationModuleTypeName = "DaldaVia.UI.Modules.Administration.AdministrationModule";
        private const string TimesheetModuleTypeName = "DaldaVia.UI.Modules.Timesheet.TimesheetModule";
        private const string TimesheetCalendarModuleTypeName = "DaldaVia.UI.Modules.TimesheetCalendar.TimesheetCalendarModule";
        private const string NavigationModuleTypeName = "DaldaVia.UI.Modules.Navigation.NavigationModule";
        private const string SignalTrackerModuleTypeName = "DaldaVia.UI.Modules.SignalTracker.SignalTrackerModule";
        private const string UIModuleIconKeyProperty = "SYS_UIModuleIconKey";

        /// <summary>
        /// Initializes a new instance of the <see cref="ShellModuleViewModel" /> class.
        /// </summary>
        /// <param name="dataContextConnection">The data context connection.</param>
        /// <param name="module">The module.</param>
        public ShellModuleViewModel(DataContextConnection dataContextConnection, EntityObject module)
        {
            this.DataContextConnection = dataContextConnection;
            this.Module = module;
        }

        /// <summary>
        /// Gets the data context connection.
        /// </summary>
        /// <value>The data context connection.</value>
        public DataContextConnection DataContextConnection { get; private set; }

        /// <summary>
        /// Gets the module.
        /// </summary>
        /// <value>The module.</value>
        public EntityObject Module { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get
            {
                // If the module has no enable expression, the default is true, so modules without
                // one are enabled.
                bool result = ExpressionCompiler.EvaluateExpressionMember<bool>(this.Module, "SYS_IsEnabledExpression", this.DataContextConnection.DataContext.Environment, true);
                if (!result)
                {
                    // Administrators always get the administration module, even when its
                    // expression evaluates to false. The role check only runs when the expression
                    // has already denied access.
                    if (this.TypeName == AdministrationModuleTypeName &&
                        this.DataContextConnection.DataContext.UserHasAdminRole(null))
                        result = true;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible
        {
            get
            {
                bool result = ExpressionCompiler.EvaluateExpressionMember<bool>(this.Module, "SYS_IsVisibleExpression", this.DataContextConnection.DataContext.Environment, true);
                if (!result)
                {
                    // Same administrator override as IsEnabled, so administrators can always see
                    // administration even when the configured expression hides it.
                    if (this.TypeName == AdministrationModuleTypeName &&
                        this.DataContextConnection.DataContext.UserHasAdminRole(null))
                        result = true;
                }

                return result;
            }

        }

        /// <summary>
        /// Gets the header.
        /// </summary>
        /// <value>The header.</value>
        public string Header
        {
            // The friendly name comes from an optional expression on the module entity, evaluated
            // in the current data context environment.
            get { return ExpressionCompiler.EvaluateOptionalExpression(this.Module, "SYS_UIModuleInvariantFriendlyName", this.DataContextConnection.DataContext.Environment).ToString(); }
        }

        public ImageSource SmallIcon
        {
            get
            {
                string iconKey = this.ModuleIconKey;
                if (!string.IsNullOrEmpty(iconKey))
                {
                    // registered Icon provider is responsible for handling this module type
                    ImageSource smallIcon = GetSmallIconFromIconProvider(iconKey);
                    if (smallIcon != null)
                    {
                        return smallIcon;
                    }
                }
                // Reached when there is no icon key or no provider returned an icon. The mapped
                // key must exist in the application resources, because FindResource throws for
                // missing keys.
                return GetImageResource(MapTypeNameToSmallImage(this.TypeName));
            }
        }


        public ImageSource LargeIcon
        {
            get
            {
                string iconKey = this.ModuleIconKey;
                if (!string.IsNullOrEmpty(iconKey))
                {
                    // registered Icon provider is responsible for handling this module type
                    ImageSource largeIcon = GetLargeIconFromIconProvider(iconKey);
                    if (largeIcon != null)
                    {
                        return largeIcon;
                    }
                }
                return GetImageResource(MapTypeNameToLargeImage(this.TypeName));
            }
        }

        private static ImageSource GetSmallIconFromIconProvider(string iconKey)
        {
            // ask all providers for icon that is registered under this key
            foreach (IModuleIconProvider moduleIconProvider in CompositionCatalog.Current.GetExportedValues<IModuleIconProvider>())
            {
                var icon = moduleIconProvider.GetSmallIcon(iconKey);
                if (icon != null)
                {
                    return icon;

                }

            }
            return null;
        }

        private static ImageSource GetLargeIconFromIconProvider(string iconKey)
        {
            // ask all providers for icon that is registered under this key
            foreach (var moduleIconProvider in CompositionCatalog.Current.GetExportedValues<IModuleIconProvider>())
            {
                var icon = moduleIconProvider.GetLargeIcon(iconKey);
                if (icon != null)
                {
                    return icon;
                }
            }
            return null;
        }

        private static ImageSource GetImageResource(string resourceKey)
        {
            // FindResource throws an error if resource is not defined
            Image image = Application.Current.FindResource(resourceKey) as Image;
            // Only resources that are Image elements supply a source. A resource of any other type
            // gives null here rather than an exception.
            if (image != null)
            {
                return image.Source;
            }
            return null;
        }

        private static string MapTypeNameToLargeImage(string type)
        {
            switch (type)
            {
                case TimesheetModuleTypeName:
                    return "Timesheet";
                case TimesheetCalendarModuleTypeName:
                    return "Timesheet";
                case AdministrationModuleTypeName:
                    return "Administration";
                case NavigationModuleTypeName:
                    return "Navigation";
                case SignalTrackerModuleTypeName:
                    return "Stopwatch";
                // Any unrecognised module type, including null, gets the generic image.
                default:
                    return "Generic";
            }
        }

        private static string MapTypeNameToSmallImage(string type)
        {
            switch (type)
            {
                case TimesheetModuleTypeName:
                    return "TimesheetSmall";
                case TimesheetCalendarModuleTypeName:
                    return "TimesheetSmall";
                case AdministrationModuleTypeName:
                    return "AdministrationSmall";
                case NavigationModuleTypeName:
                    return "NavigationSmall";
                case SignalTrackerModuleTypeName:
                    return "StopwatchSmall";
                default:
                    return "GenericSmall";
            }
        }

        /// <summary>
        /// Gets the name of the Type
        /// </summary>
        public string TypeName
        {
            get
            {
                var type = Module.GetMember("UIModuleTypeName").ToString();

                // Plain timesheet modules are reported as the calendar module, so every comparison
                // against TypeName and the icon lookup treat both types the same way.
                if (type == TimesheetModuleTypeName)
                {
                    // Change to TimesheetCalendar
                    type = TimesheetCalendarModuleTypeName;
                }

                return type;
            }
        }

        public string ModuleIconKey
        {
            get
            {
                // The icon key is read only when the entity model defines the property. Modules
                // whose model lacks it get null and use the type-based default image.
                if (HasUIModuleIconSupport(this.Module.Entity))
                {
                    return (string)this.Module.GetMember(UIModuleIconKeyProperty);
                }

                return null;
            }
        }


        /// <summary>
        /// The module the shell selects when nothing was selected before: the visible, enabled module of the given
        /// type name (the module named on the command line), else the first visible, enabled one; null when none is.
        /// </summary>
        public static ShellModuleViewModel SelectFirst(IEnumerable<ShellModuleViewModel> modules, string moduleToLoad)
        {
            var selectable = modules.Where(m => m.IsVisible && m.IsEnabled).ToList();
            return selectable.FirstOrDefault(m => m.TypeName == moduleToLoad) ?? selectable.FirstOrDefault();
        }

        private static bool HasUIModuleIconSupport(ModelEntityBase uimodule)
        {

            // Checks the model's property definitions, not whether a value is set. A defined but
            // empty key still ends up at the default image.
            return uimodule.Properties.Contains(UIModuleIconKeyProperty);
        }
    }
}
