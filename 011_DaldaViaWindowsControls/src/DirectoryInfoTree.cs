/*
 * Keeps two pipe-separated path lists, SelectedDirectories and ExcludedDirectories, in step with a
 * tree of DirectoryInfoTreeItem nodes rooted at every ready drive. RootDirectories builds a new
 * root node for each drive and subscribes to its PropertyChanged. Whenever a subscribed node
 * reports a SelectionState change, the handler adds the node's full path to one list or removes it
 * from both. Nodes read these same lists when they are constructed to choose their starting state,
 * so the lists should hold their values before the roots are requested. Only changes to
 * SelectedDirectories raise the bubbling SelectedDirectoriesChanged routed event.
 */
using DaldaVia.UI.Common.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.Windows.Controls
{
    using System.Collections;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Controls.Primitives;

    public class DirectoryInfoTree : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// Bubbling routed event whose arguments carry the old and new SelectedDirectories strings;
        /// OnSelectedDirectoriesChanged raises it.
        /// </summary>
        public static readonly RoutedEvent SelectedDirectoriesChangedEvent = EventManager.RegisterRoutedEvent(
   "SelectedDirectoriesChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(DirectoryInfoTree));
        /// <summary>
        /// Static backing fields assigned in the static constructor; they are not readonly because
        /// the instance properties further down can replace them.
        /// </summary>
        private static DependencyProperty selectedDirectoriesProperty;
        private static DependencyProperty excludedDirectoriesProperty;

        static DirectoryInfoTree()
        {
            // SelectedDirectories gets a change callback that raises the routed event;
            // ExcludedDirectories is registered without one, so edits to it raise nothing.
            selectedDirectoriesProperty = DependencyProperty.Register(
           "SelectedDirectories",
           typeof(string),
           typeof(DirectoryInfoTree),
           new PropertyMetadata(new PropertyChangedCallback(OnSelectedDirectoriesInvalidated)));

            excludedDirectoriesProperty = DependencyProperty.Register(
           "ExcludedDirectories",
           typeof(string),
           typeof(DirectoryInfoTree));

            // Makes WPF look up the default style keyed by this type, so the control's look comes
            // from its theme template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DirectoryInfoTree),
               new FrameworkPropertyMetadata(typeof(DirectoryInfoTree)));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Each read enumerates the drives again and returns new root items, so a binding that
        /// re-reads this gets a fresh tree whose nodes take their states from the current lists.
        /// </summary>
        public IEnumerable<DirectoryInfoTreeItem> RootDirectories
        {
            get 
            {
                var directories = DriveInfo.GetDrives().Where(
                    d => d.IsReady == true).Select(d => new DirectoryInfoTreeItem(null, d.RootDirectory, this)).ToList();

                foreach(DirectoryInfoTreeItem item in directories)
                {
                    // Only the root items are subscribed here, so the lists follow state changes
                    // raised by these roots.
                    item.PropertyChanged += DirectoryInfoTreeItem_PropertyChanged;
                }

                return directories;

            }
        }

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

        /// <summary>
        /// Turns one node's SelectionState change into list edits; states other than Selected,
        /// Excluded and NotSelected (the inherited and child-derived ones) leave both lists
        /// unchanged.
        /// </summary>
        public void DirectoryInfoTreeItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectionState")
            {
                DirectoryInfoTreeItem item = sender as DirectoryInfoTreeItem;

                // Null lists become empty strings first, because AddDirectory and RemoveDirectory
                // read Length and would fail on null.
                if (SelectedDirectories == null)
                {
                    SelectedDirectories = string.Empty;
                }

                if (ExcludedDirectories == null)
                {
                    ExcludedDirectories = string.Empty;
                }

                switch (item.SelectionState)
                {
                    case DirectoryInfoTreeItem.SelectionStates.Selected:
                        SelectedDirectories = this.AddDirectory(SelectedDirectories, item.DirectoryInfo.FullName);
                        ExcludedDirectories = this.RemoveDirectory(ExcludedDirectories, item.DirectoryInfo.FullName);
                        break;
                    case DirectoryInfoTreeItem.SelectionStates.Excluded:
                        ExcludedDirectories = this.AddDirectory(ExcludedDirectories, item.DirectoryInfo.FullName);
                        SelectedDirectories = this.RemoveDirectory(SelectedDirectories, item.DirectoryInfo.FullName);
                        break;
                    // A node set back to NotSelected is removed from both lists, since it may
                    // previously have been recorded in either.
                    case DirectoryInfoTreeItem.SelectionStates.NotSelected:
                        SelectedDirectories = this.RemoveDirectory(SelectedDirectories, item.DirectoryInfo.FullName);
                        ExcludedDirectories = this.RemoveDirectory(ExcludedDirectories, item.DirectoryInfo.FullName);
                        break;
                }
            }
        }

        /// <summary>
        /// Virtual, so a subclass can override it and add behaviour or suppress the routed event.
        /// </summary>
        protected virtual void OnSelectedDirectoriesChanged(string oldValue, string newValue)
        {
            RoutedPropertyChangedEventArgs<string> routedArgs = new RoutedPropertyChangedEventArgs<string>(oldValue, newValue);
            routedArgs.RoutedEvent = SelectedDirectoriesChangedEvent;
            this.RaiseEvent(routedArgs);
        }

        protected void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Static callback that the dependency property system calls only when the stored value
        /// actually differs; it forwards to the instance method.
        /// </summary>
        private static void OnSelectedDirectoriesInvalidated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DirectoryInfoTree)d).OnSelectedDirectoriesChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>
        /// Appends a path unless it is already present, comparing exactly as written. Wrapping both
        /// sides in pipes matches whole entries only: with "C:\A|C:\AB", adding "C:\A" finds
        /// "|C:\A|" and is skipped, while "C:\B" is appended to give "C:\A|C:\AB|C:\B".
        /// </summary>
        private string AddDirectory(string directories, string directory)
        {
            if (("|" + directories + "|").IndexOf("|" + directory + "|") == -1)
            {
                // A separator goes in only when the list already has content, so an empty list
                // becomes just the path with no leading pipe.
                directories += directories.Length > 0 ? "|" : string.Empty;
                directories += directory;
            }
            return directories;
        }

        /// <summary>
        /// Deletes one whole entry together with one neighbouring pipe. Traced on "A|B|C": removing
        /// "B" finds "|B|" at 2, so Remove(1, 2) drops "|B" and leaves "A|C"; removing "A" finds
        /// index 0, so Remove(0, 2) drops "A|" and leaves "B|C"; removing the only entry "A" from
        /// "A" gives Remove(0, 1) and an empty string.
        /// </summary>
        private string RemoveDirectory(string directories, string directory)
        {
            // An index in the pipe-wrapped string equals the entry's start position in the
            // unwrapped one, because the leading pipe shifts everything by one.
            int directoryIndex = ("|" + directories + "|").IndexOf("|" + directory + "|");
            if (directoryIndex >= 0)
            {
                directories = directories.Remove(directoryIndex - (directoryIndex == 0 ? 0 : 1), directory.Length + (directories.Length > directory.Length ? 1 : 0));
            }
            return directories;
        }

        /// <summary>
        /// Walks down the children recursively, adding each child's path only while the child has
        /// the given state; a child with another state stops the descent on that branch.
        /// </summary>
        private string AddChildDirectories(string directories, DirectoryInfoTreeItem dir, DirectoryInfoTreeItem.SelectionStates state)
        {
            foreach (DirectoryInfoTreeItem childDir in dir.Children)
            {
                if (childDir.SelectionState == state)
                {
                    directories = this.AddDirectory(directories, childDir.DirectoryInfo.FullName);
                    directories = this.AddChildDirectories(directories, childDir, state);
                }
            }
            return directories;
        }

        /// <summary>
        /// Subscribes the handler to an item and, recursively, to every item already in its
        /// Children list.
        /// </summary>
        private void RegisterPropertyChangedEventHandlerToDirectoryInfoTreeItem(DirectoryInfoTreeItem item)
        {
            item.PropertyChanged += DirectoryInfoTreeItem_PropertyChanged;
            foreach (DirectoryInfoTreeItem child in item.Children)
            {
                this.RegisterPropertyChangedEventHandlerToDirectoryInfoTreeItem(child);
            }
        }
    }
}
