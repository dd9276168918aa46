/*
 * Holds one node of the folder tree: a DirectoryInfo, its parent and children, and one of eight
 * SelectionStates. A node starts as Selected or Excluded when its path is in the owning tree's
 * lists and, when it has a parent, registers itself as a child and takes an inherited state.
 * Setting SelectionState raises PropertyChanged and then pushes matching states down to children
 * and up to the parent, and those assignments cascade again through the same setter. The command
 * cycles a node between states on user clicks, and the image property picks a bitmap named after
 * the state.
 */
namespace DaldaVia.Windows.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.IO;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// The owning DirectoryInfoTree must be passed before its lists are read, since the constructor
    /// reads them through ParentTree.
    /// </summary>
    public class DirectoryInfoTreeItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned directly at construction and in InitializeStates, which skips the setter, so
        /// those starting states raise no notifications and trigger no cascades.
        /// </summary>
        private SelectionStates selectionState = SelectionStates.NotSelected;

        public DirectoryInfoTreeItem(DirectoryInfoTreeItem parent, DirectoryInfo directoryInfo, DirectoryInfoTree parentTree)
        {
            Children = new List<DirectoryInfoTreeItem>();
            DirectoryInfo = directoryInfo;
            Parent = parent;
            ParentTree = parentTree;

            // Path matching is case-insensitive here; when a path appears in both lists, Excluded
            // wins because it is checked second.
            if (IsDirectorySelected(DirectoryInfo.FullName))
            {
                selectionState = SelectionStates.Selected;
            }

            if (IsDirectoryExcluded(DirectoryInfo.FullName))
            {
                selectionState = SelectionStates.Excluded;
            }

            // A root item has no parent and keeps just its list-derived state; a child adds itself
            // to the parent's Children and then reconciles its state with the parent and
            // ancestors.
            if (parent != null)
            {
                parent.Children.Add(this);
                this.InitializeStates();
            }

            // The command can always execute; each execution advances the state as
            // ChangeSelectionCommandMethod defines.
            ChangeSelectionCommand = new UI.Common.Commands.DelegateCommand<object>(
                canChangeSelection => true,
                this.ChangeSelectionCommandMethod);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DirectoryInfo DirectoryInfo { get; set; }

        /// <summary>
        /// The setter does not compare with the old value, so assigning the same state still
        /// notifies and re-runs the cascade.
        /// </summary>
        public SelectionStates SelectionState
        {
            get
            {
                return selectionState;
            }
            set
            {
                selectionState = value;
                OnPropertyChanged("SelectionState");
                // SelectionImage is computed from the state, so bindings to it need this separate
                // notification to reload the icon.
                OnPropertyChanged("SelectionImage");
                // The cascade runs after the notifications, so a parent or child observing the
                // change already sees the new state.
                this.UpdateDependentStates();
            }
        }

        public DirectoryInfoTreeItem Parent { get; set; }

        public List<DirectoryInfoTreeItem> Children { get; set; }

        public DirectoryInfoTree ParentTree { get; set; }

        public ICommand ChangeSelectionCommand { get; private set; }

        /// <summary>
        /// Builds a new bitmap on every read from a pack URI naming this assembly's Images folder
        /// and the state name; for Selected the file is Images/Selected.png.
        /// </summary>
        public BitmapImage SelectionImage
        {
            get
            {
                string imageName = SelectionState.ToString();

                BitmapImage icon = new BitmapImage();
                string assemblyName = this.GetType().Assembly.GetName().Name;
                string imageSource = string.Format("pack://application:,,,/{0};component/Images/{1}.png", assemblyName, imageName);

                icon.BeginInit();
                // OnLoad reads the whole image during EndInit and IgnoreImageCache skips the
                // shared image cache, so each call decodes the resource again.
                icon.CacheOption = BitmapCacheOption.OnLoad;
                icon.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                icon.UriSource = new Uri(imageSource);
                icon.EndInit();

                return icon;
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Click cycle: NotSelected and Selected toggle, Excluded and SelectedByInheritance toggle,
        /// the child-derived states map back to a base state, and ExcludedByInheritance has no
        /// case, so clicking such a node changes nothing.
        /// </summary>
        private void ChangeSelectionCommandMethod(object parameter)
        {
            switch (SelectionState)
            {
                case SelectionStates.NotSelected:
                    SelectionState = SelectionStates.Selected;
                    break;
                case SelectionStates.Selected:
                    SelectionState = SelectionStates.NotSelected;
                    break;
                case SelectionStates.Excluded:
                    SelectionState = SelectionStates.SelectedByInheritance;
                    break;
                case SelectionStates.SelectedByInheritance:
                    SelectionState = SelectionStates.Excluded;
                    break;
                case SelectionStates.ChildSelected:
                    SelectionState = SelectionStates.Selected;
                    break;
                case SelectionStates.SelectedChildExcluded:
                    SelectionState = SelectionStates.NotSelected;
                    break;
                case SelectionStates.SelectedByInheritanceChildExcluded:
                    SelectionState = SelectionStates.Excluded;
                    break;
            }
        }

        /// <summary>
        /// Propagates the new state: downward by assigning every child through the setter, which
        /// recurses, and upward by assigning the parent, which recurses toward the root.
        /// </summary>
        private void UpdateDependentStates()
        {
            switch (SelectionState)
            {
                case SelectionStates.NotSelected:
                    // Clearing a node clears its entire subtree; then the parent is cleared too,
                    // but only once none of its children remain in any other state.
                    this.Children.ForEach(d => d.SelectionState = SelectionStates.NotSelected);
                    if (this.Parent != null && this.Parent.SelectionState != SelectionStates.NotSelected)
                    {
                        if (this.Parent.Children.Count(c => c.SelectionState != SelectionStates.NotSelected) == 0)
                        {
                            this.Parent.SelectionState = SelectionStates.NotSelected;
                        }
                    }

                    break;
                case SelectionStates.Selected:
                    // Selecting a node marks all descendants as selected by inheritance, and the
                    // parent becomes ChildSelected, which the ChildSelected case then passes up to
                    // every ancestor.
                    this.Children.ForEach(d => d.SelectionState = SelectionStates.SelectedByInheritance);
                    if (this.Parent != null)
                    {
                        this.Parent.SelectionState = SelectionStates.ChildSelected;
                    }

                    break;
                case SelectionStates.Excluded:
                    // Excluding a node excludes its subtree by inheritance; a Selected parent
                    // becomes SelectedChildExcluded and a SelectedByInheritance parent becomes
                    // SelectedByInheritanceChildExcluded, and that change then climbs further
                    // through the case for those states.
                    this.Children.ForEach(d => d.SelectionState = SelectionStates.ExcludedByInheritance);
                    if (this.Parent != null && this.Parent.SelectionState == SelectionStates.Selected)
                    {
                        this.Parent.SelectionState = SelectionStates.SelectedChildExcluded;
                    }

                    if (this.Parent != null && this.Parent.SelectionState == SelectionStates.SelectedByInheritance)
                    {
                        this.Parent.SelectionState = SelectionStates.SelectedByInheritanceChildExcluded;
                    }

                    break;
                // Re-inheriting selection pushes SelectedByInheritance down; a parent marked
                // SelectedChildExcluded or SelectedByInheritanceChildExcluded is re-evaluated only
                // when every one of its children is now SelectedByInheritance.
                case SelectionStates.SelectedByInheritance:
                    this.Children.ForEach(d => d.SelectionState = SelectionStates.SelectedByInheritance);
                    if (this.Parent != null && this.Parent.SelectionState == SelectionStates.SelectedChildExcluded)
                    {
                        if (this.Parent.Children.Count(c => c.SelectionState != SelectionStates.SelectedByInheritance) == 0)
                        {
                            this.Parent.SelectionState = SelectionStates.Selected;
                        }
                    }

                    if (this.Parent != null && this.Parent.SelectionState == SelectionStates.SelectedByInheritanceChildExcluded)
                    {
                        if (this.Parent.Children.Count(c => c.SelectionState != SelectionStates.SelectedByInheritance) == 0)
                        {
                            this.Parent.SelectionState = SelectionStates.SelectedByInheritance;
                        }
                    }

                    break;
                case SelectionStates.ExcludedByInheritance:
                    this.Children.ForEach(d => d.SelectionState = SelectionStates.ExcludedByInheritance);
                    break;

                // ChildSelected changes no children and is passed up unchanged, so every ancestor
                // of a selected node ends up ChildSelected.
                case SelectionStates.ChildSelected:
                    if (this.Parent != null)
                    {
                        this.Parent.SelectionState = SelectionStates.ChildSelected;
                    }

                    break;

                // A child-excluded marker climbs only through Selected or SelectedByInheritance
                // ancestors and stops at the first ancestor in any other state.
                case SelectionStates.SelectedChildExcluded:
                case SelectionStates.SelectedByInheritanceChildExcluded:
                    if (this.Parent != null && this.Parent.SelectionState == SelectionStates.Selected)
                    {
                        this.Parent.SelectionState = SelectionStates.SelectedChildExcluded;
                    }

                    if (this.Parent != null && this.Parent.SelectionState == SelectionStates.SelectedByInheritance)
                    {
                        this.Parent.SelectionState = SelectionStates.SelectedByInheritanceChildExcluded;
                    }

                    break;
            }
        }

        /// <summary>
        /// Runs once from the constructor, only when there is a parent, to align a new child's
        /// list-derived state with the tree already built above it.
        /// </summary>
        private void InitializeStates()
        {
            DirectoryInfoTreeItem item = null;

            switch (SelectionState)
            {
                // Ancestors of a node read as selected are set through the property, so they
                // notify and cascade; the ChildSelected cascade also reaches each higher ancestor
                // from below.
                case SelectionStates.Selected:
                    item = this.Parent;
                    while (item != null)
                    {
                        item.SelectionState = SelectionStates.ChildSelected;
                        item = item.Parent;
                    }

                    break;
                // Ancestors of an excluded node are adjusted through the field, so they switch to
                // a child-excluded state without notification or cascade, and ancestors in other
                // states keep their values.
                case SelectionStates.Excluded:
                    item = this.Parent;
                    while (item != null)
                    {
                        switch (item.SelectionState)
                        {
                            case SelectionStates.Selected:
                                item.selectionState = SelectionStates.SelectedChildExcluded;
                                break;
                            case SelectionStates.SelectedByInheritance:
                                item.selectionState = SelectionStates.SelectedByInheritanceChildExcluded;
                                break;
                        }

                        item = item.Parent;
                    }

                    break;

                // A node in neither list copies the parent's inclusion: any selected flavour of
                // the parent makes it SelectedByInheritance, an excluded flavour makes it
                // ExcludedByInheritance, and otherwise it stays NotSelected.
                case SelectionStates.NotSelected:
                    switch (this.Parent.SelectionState)
                    {
                        case SelectionStates.Selected:
                        case SelectionStates.SelectedByInheritance:
                        case SelectionStates.SelectedChildExcluded:
                        case SelectionStates.SelectedByInheritanceChildExcluded:
                            selectionState = SelectionStates.SelectedByInheritance;
                            break;
                        case SelectionStates.Excluded:
                        case SelectionStates.ExcludedByInheritance:
                            selectionState = SelectionStates.ExcludedByInheritance;
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// An empty or null list matches nothing; otherwise the pipe-wrapped, upper-cased
        /// comparison matches whole entries without regard to case.
        /// </summary>
        private bool IsDirectorySelected(string directoryName)
        {
            if (String.IsNullOrEmpty(ParentTree.SelectedDirectories))
            {
                return false;
            }

            return ("|" + ParentTree.SelectedDirectories.ToUpper() + "|").IndexOf("|" + directoryName.ToUpper() + "|") >= 0;
        }

        private bool IsDirectoryExcluded(string directoryName)
        {
            if (String.IsNullOrEmpty(ParentTree.ExcludedDirectories))
            {
                return false;
            }

            return ("|" + ParentTree.ExcludedDirectories.ToUpper() + "|").IndexOf("|" + directoryName.ToUpper() + "|") >= 0;
        }

        /// <summary>
        /// Values start at 1, so the default value 0 of this enum is not one of the named states.
        /// </summary>
        public enum SelectionStates
        {
            NotSelected = 1,
            Selected = 2,
            Excluded = 3,
            SelectedByInheritance = 4,
            ExcludedByInheritance = 5,
            ChildSelected = 6,
            SelectedChildExcluded = 7,
            SelectedByInheritanceChildExcluded = 8
        }
    }
}
