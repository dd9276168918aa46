/*
 * Represents one section of a navigation tree, backed by an entity object. It holds the section's
 * commands and its parent tree, and watches the entity's property changes so that a change to its
 * sort order asks the tree to re-sort. It can also turn the section into script text and publish
 * that text through the event aggregator.
 */
using System.ComponentModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Collections;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Commands;
using DaldaVia.Common;
using DaldaVia.Data.Export.Model;

namespace DaldaVia.UI.Modules.Navigation.Configuration
{
    public class NavigationTreeSection : NavigationTreeNode
    {
        private SortableObservableCollection<NavigationTreeCommand> commands;
        private NavigationTree tree;

        public NavigationTreeSection()
        {
            // The command passes its parameter to ViewScript, so the section that gets rendered is
            // the one supplied by the command's caller.
            this.ViewScriptCommand = new DelegateCommand<NavigationTreeSection>(this.ViewScript);
        }

        public NavigationTree Tree
        {
            get
            {
                return this.tree;
            }

            set
            {
                this.tree = value;
                this.OnPropertyChanged("Tree");
            }
        }

        public Data.EntityObject SectionObject
        {
            get
            {
                return this.BackingObject;
            }
            set
            {
                // The handler is detached from the old entity first, so a replaced entity can no
                // longer trigger sorting through this node; null is accepted on either side.
                if (this.BackingObject != null)
                {
                    this.BackingObject.PropertyChanged -= this.SectionObjectPropertyChanged;
                }
                this.BackingObject = value;
                if (this.BackingObject != null)
                {
                    this.BackingObject.PropertyChanged += this.SectionObjectPropertyChanged;
                }
                this.OnPropertyChanged("SectionObject");
            }
        }

        public DelegateCommand<NavigationTreeSection> ViewScriptCommand { get; set; }

        public SortableObservableCollection<NavigationTreeCommand> Commands
        {
            get
            {
                return this.commands;
            }
            set
            {
                this.commands = value;
                this.OnPropertyChanged("Commands");
            }
        }

        public void ViewScript(NavigationTreeSection section)
        {
            var generator = new NavigationSectionPythonGenerator();
            // Assumes the given section has an entity whose "NavigationSectionName" member holds a
            // string.
            generator.WriteNavigationSection(section.BackingObject, (string)section.BackingObject.GetMember("NavigationSectionName"));
            var result = generator.TransformText();
            EventAggregator.Instance.GetEvent<DisplayScriptEvent>().Publish(result);
        }

        public void RequestSorting()
        {
            // Unlike the property-change handler, this does not check for a null tree.
            this.Tree.RequestSorting();
        }

        public void UpdateDataContextConnection(DataContextConnection dataContextConnection)
        {
            // Hands the same connection to each command; Commands must have been assigned first.
            foreach (NavigationTreeCommand command in this.Commands)
            {
                command.DataContextConnection = dataContextConnection;
            }
        }

        private void SectionObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to the sort-order property triggers a re-sort, and only once a tree is
            // attached.
            if (e.PropertyName == "SYS_SortOrder" && this.Tree != null)
            {
                this.Tree.RequestSorting();
            }
        }
    }
}
