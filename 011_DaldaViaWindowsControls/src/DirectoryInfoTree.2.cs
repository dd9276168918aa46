/*
 * Shows the ready drives as a tree of DirectoryInfoTreeItem nodes and turns per-folder choices
 * into two pipe-separated lists of full paths, SelectedDirectories and ExcludedDirectories. Each
 * root item built by RootDirectories reports SelectionState changes to
 * DirectoryInfoTreeItem_PropertyChanged. That handler moves the item's path between the two lists
 * with AddDirectory and RemoveDirectory. Each change of SelectedDirectories raises the bubbling
 * SelectedDirectoriesChanged routed event with the old and new strings. ExcludedDirectories raises
 * no such event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.Windows.Controls
{
    public class DirectoryInfoTree : Control, INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Builds a new list on every read, skipping drives that are not ready and giving each root
        /// a null parent. The handler is attached to these root items here, so reading the property
        /// twice yields two separate sets of items.
        /// </summary>
        public IEnumerable<DirectoryInfoTreeItem> RootDirectories { get
            {
                var selectionCollection = DriveInfo.GetDrives()
                    .Where(d => d.IsReady)
                    .Select(d => new DirectoryInfoTreeItem(null, d.RootDirectory, this))
                    .ToList();

                foreach (var item in selectionCollection)
                {
                    item.PropertyChanged += new PropertyChangedEventHandler(DirectoryInfoTreeItem_PropertyChanged);
                }

                return selectionCollection;
            } }

        public string SelectedDirectories
        {
            get { return (string)GetValue(selectedDirectoriesProperty); }
            set { SetValue(selectedDirectoriesProperty, value); }
        }

        public string ExcludedDirectories
        {
            get { return (string)GetValue(excludedDirectoriesProperty); }
            set { SetValue(excludedDirectoriesProperty, value); }
        }

        /// <summary>
        /// Exposes the static registration through an instance member; the setter writes the static
        /// field, so it affects every instance.
        /// </summary>
        public DependencyProperty SelectedDirectoriesProperty
        {
            get { return selectedDirectoriesProperty; }
            set { selectedDirectoriesProperty = value; }
        }

        public DependencyProperty ExcludedDirectoriesProperty
        {
            get { return excludedDirectoriesProperty; }
            set { excludedDirectoriesProperty = value; }
        }

        #endregion

        #region Event Handler

        public event PropertyChangedEventHandler PropertyChanged;

        public void DirectoryInfoTreeItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectionState")
            {
                var item = sender as DirectoryInfoTreeItem;
                // Null lists become empty strings first because AddDirectory and RemoveDirectory
                // read their Length.
                if(SelectedDirectories == null)
                {
                    SelectedDirectories = string.Empty;
                }
                if (ExcludedDirectories == null)
                {
                    ExcludedDirectories = string.Empty;
                }
                switch (item.SelectionState)
                {
                    // Selecting adds to the selected list and removes from the excluded list, and
                    // excluding does the reverse, so a path never sits in both. NotSelected
                    // removes it from each.
                    case DirectoryInfoTreeItem.SelectionStates.Selected:
                        // Each case assigns SelectedDirectories once, so one selection change
                        // raises SelectedDirectoriesChanged at most once, and only if the string
                        // actually changed.
                        SelectedDirectories = AddDirectory(SelectedDirectories, item.DirectoryInfo.FullName);
                        ExcludedDirectories = RemoveDirectory(ExcludedDirectories, item.DirectoryInfo.FullName);
                        break;

                    case DirectoryInfoTreeItem.SelectionStates.NotSelected:
                        SelectedDirectories = RemoveDirectory(SelectedDirectories, item.DirectoryInfo.FullName);
                        ExcludedDirectories = RemoveDirectory(ExcludedDirectories, item.DirectoryInfo.FullName);
                        break;

                    case DirectoryInfoTreeItem.SelectionStates.Excluded:
                        ExcludedDirectories = AddDirectory(ExcludedDirectories, item.DirectoryInfo.FullName);
                        SelectedDirectories = RemoveDirectory(SelectedDirectories, item.DirectoryInfo.FullName);
                        break;
                }
            }
        }

        #endregion

        #region Event Invocator

        /// <summary>
        /// Called from the SelectedDirectories change callback with the old and new pipe-separated
        /// strings.
        /// </summary>
        protected virtual void OnSelectedDirectoriesChanged(string oldValue, string newValue)
        {
            var args = new RoutedPropertyChangedEventArgs<string>(oldValue, newValue);
            args.RoutedEvent = DirectoryInfoTree.SelectedDirectoriesChangedEvent;
            this.RaiseEvent(args);
        }

        protected void OnPropertyChanged(String info)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if(handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

        #region Statics

        public static readonly RoutedEvent SelectedDirectoriesChangedEvent;
        private static DependencyProperty selectedDirectoriesProperty;
        private static DependencyProperty excludedDirectoriesProperty;

        static DirectoryInfoTree()
        {
            SelectedDirectoriesChangedEvent = EventManager.RegisterRoutedEvent("SelectedDirectoriesChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(DirectoryInfoTree));
            // Only SelectedDirectories gets a change callback. Both properties default to null,
            // which the item handler replaces with an empty string on first use.
            selectedDirectoriesProperty = DependencyProperty.Register("SelectedDirectories", typeof(string), typeof(DirectoryInfoTree), new PropertyMetadata(new PropertyChangedCallback(OnSelectedDirectoriesInvalidated)));
            excludedDirectoriesProperty = DependencyProperty.Register("ExcludedDirectories", typeof(string), typeof(DirectoryInfoTree));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DirectoryInfoTree), new FrameworkPropertyMetadata(typeof(DirectoryInfoTree)));
        }

        private static void OnSelectedDirectoriesInvalidated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DirectoryInfoTree source = (DirectoryInfoTree)d;
            source.OnSelectedDirectoriesChanged((string)e.OldValue, (string)e.NewValue);
        }

        #endregion

        #region Helpers

        private string AddDirectory(string directories, string directory)
        {
            // Wrapping both the list and the path in separators makes only whole entries match:
            // with "A|AB", adding "A" changes nothing while adding "B" gives "A|AB|B". An empty
            // list gets no leading separator.
            if (("|" + directories + "|").IndexOf("|" + directory + "|") == -1)
            {
                directories += directories.Length > 0 ? "|" : string.Empty;
                directories += directory;
            }
            return directories;
        }

        private string RemoveDirectory(string directories, string directory)
        {
            var pos = ("|" + directories + "|").IndexOf("|" + directory + "|");
            if (pos >= 0)
            {
                // pos is the path's index in the unpadded list. A middle or last entry takes the
                // separator before it, the first entry takes the one after it, and a lone entry
                // leaves an empty string. With "A|B|C", removing "B" finds pos 2 and removes two
                // characters from index 1, giving "A|C".
                directories = directories.Remove(pos - (pos == 0 ? 0 : 1), directory.Length + (directories.Length > directory.Length ? 1 : 0));
            }
            return directories;
        }

        /// <summary>
        /// Adds every child whose state equals state and recurses only through matching children,
        /// so a child in another state leaves its whole subtree out.
        /// </summary>
        private string AddChildDirectories(string directories, DirectoryInfoTreeItem dir, DirectoryInfoTreeItem.SelectionStates state)
        {
            foreach (var child in dir.Children)
            {
                if(child.SelectionState == state)
                {
                directories = AddDirectory(directories, child.DirectoryInfo.FullName);
                directories = AddChildDirectories(directories, child, state);
                }
            }
            return directories;
        }

        /// <summary>
        /// Attaches the selection handler to item and, recursively through Children, to every
        /// descendant.
        /// </summary>
        private void RegisterPropertyChangedEventHandlerToDirectoryInfoTreeItem(DirectoryInfoTreeItem item)
        {
            item.PropertyChanged += new PropertyChangedEventHandler(DirectoryInfoTreeItem_PropertyChanged);

            foreach(var child in item.Children)
            {
                RegisterPropertyChangedEventHandlerToDirectoryInfoTreeItem(child);
            }
        }

        #endregion
    }
}
