using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows.Markup;
using System.Data.Common;
using Antlr.Runtime;

namespace DaldaVia.Data.Install
{
    /// <summary>
    /// Represents a group of installation components.
    /// </summary>
    [ContentProperty("Components")]
    public class InstallationGroup : InstallationComponent
    {
        /// <summary>
        /// A group is itself a component, so groups nest; the duplicate check in
        /// InstallationComponentCollection walks into nested groups.
        /// </summary>
        InstallationComponentCollection components = new InstallationComponentCollection();
        /// <summary>
        /// The collection of installation components.
        /// </summary>
        public InstallationComponentCollection Components
        {
            get { return components; }
        }

        /// <summary>
        /// Double dispatch: each subclass calls the Visit overload for its own type, so a visitor
        /// handles every component kind without type tests.
        /// </summary>
        internal override void DispatchVisitor(InstallationComponentVisitor visitor)
        {
            visitor.Visit(this);
        }

    }

    /// <summary>
    /// Represents a .Net assembly containing an installation method.
    /// </summary>
    public class CompiledInstallationComponent : InstallationComponent
    {
        /// <summary>
        /// The name of the assembly containing the installation method.
        /// </summary>
        public string AssemblyName { get; set; }
        /// <summary>
        /// The name of the type where the instllation method is defined.
        /// </summary>
        public string TypeName { get; set; }
        /// <summary>
        /// The name of the installation method.
        /// </summary>
        public string MethodName { get; set; }

        internal override void DispatchVisitor(InstallationComponentVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Base class for installation components implemented using IronPython.
    /// </summary>
    [ContentProperty("Script")]
    public abstract class InstallationScript : InstallationComponent
    {
        /// <summary>
        /// Starts empty rather than null so readers of Script never see null unless a caller
        /// assigns it.
        /// </summary>
        private string script = string.Empty;

        /// <summary>
        /// The IronPython script to execute.
        /// </summary>
        public string Script
        {
            get { return script; }
            set 
            {
                script = value;
            }
        }

    }

    /// <summary>
    /// Represents generic IronPython installation components containing a script.
    /// </summary>
    public class PythonInstallationScript : InstallationScript
    {
        internal override void DispatchVisitor(InstallationComponentVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Represents an installation component with a script for modifying system tables.
    /// </summary>
    public class SystemObjectInstall : InstallationComponent
    {
        /// <summary>
        /// Starts empty rather than null, like ContentTemplate below.
        /// </summary>
        string matchCriteriaQuery = string.Empty;

        public string ContentTemplate { 
            get { return contentTemplate;} 
            set { contentTemplate = value;} 
        }
        private string contentTemplate = string.Empty;
        /// <summary>
        /// Gets or sets a TCQL query for the elements which should be updated.
        /// </summary>
        public string MatchCriteriaQuery
        {
            get { return matchCriteriaQuery; }
            set { matchCriteriaQuery = value; }
        }

        private StatementExecution matchCriteriaCondition;

        public StatementExecution MatchCriteriaCondition
        {
            get 
            {
                return matchCriteriaCondition;
            }
            set
            {
                matchCriteriaCondition = value;
            }
        }

        internal override void DispatchVisitor(InstallationComponentVisitor visitor)
        {

            visitor.Visit(this);
        }


    }

    /// <summary>
    /// Represents a top level installation component for a feature.
    /// </summary>
    [ContentProperty("InstallComponents")]
    public class Feature : InstallationComponent
    {
        /// <summary>
        /// A regular expression used to validate the version number of the minimun application required.
        /// </summary>
        static Regex versionValidationRegex = 
            new Regex(@"\A\d+\.\d+\.\d+(\.\d+)?\z", RegexOptions.Compiled);

        /// <summary>
        /// Default accepts any application version; it matches the validation regex, so the default
        /// never needs the setter.
        /// </summary>
        string minimumApplicationVersion = "0.0.0.0";
        /// <summary>
        /// The minimum version of the application required for the bundled feature to be
        /// installed.
        /// </summary>
        public string MinimumApplicationVersion
        {
            get { return minimumApplicationVersion; }
            set
            {
                // The pattern is anchored, so the whole value must be a dotted version number;
                // a null value throws from Regex before this check.
                if (!versionValidationRegex.IsMatch(value))
                {
                    throw new ArgumentException("value");

                }
                minimumApplicationVersion = value;
            }
        }

        /// <summary>
        /// Holds the ComponentUuid values of other features; the list itself is never replaced,
        /// only filled.
        /// </summary>
        Collection<Guid> featurePrerequisites = new Collection<Guid>();
        /// <summary>
        /// Collection of EntityUuid's specifying installed Features required by this feature.
        /// </summary>
        public Collection<Guid> FeaturePrerequisites
        {
            get { return featurePrerequisites; }
        }

        /// <summary>
        /// Install and uninstall lists are separate collections, so the same component instance can
        /// appear in both without tripping the duplicate check.
        /// </summary>
        InstallationComponentCollection uninstallComponents = new InstallationComponentCollection();
        /// <summary>
        /// Collection of installation components used when uninstalling the feature.
        /// </summary>
        public InstallationComponentCollection UninstallComponents
        {
            get { return uninstallComponents; }
        }

        InstallationComponentCollection installComponents = new InstallationComponentCollection();
        /// <summary>
        /// Collection of installation components used when installing the feature.
        /// </summary>
        public InstallationComponentCollection InstallComponents
        {
            get { return installComponents; }
        }


        internal override void DispatchVisitor(InstallationComponentVisitor visitor)
        {
            visitor.Visit(this);
        }
    }



}
