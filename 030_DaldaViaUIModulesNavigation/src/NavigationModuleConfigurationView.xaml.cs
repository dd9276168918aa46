/*
 * Hosts the editor for a navigation tree configuration: a tree of sections, each holding commands,
 * edited through routed commands and drag-and-drop. The constructor builds command bindings for
 * create, delete and move, attaches them to both the tree control and the view, and forwards them
 * to the NavigationModuleConfiguration taken from the base class. When the data context or its
 * connection changes, and after every save, the configuration gets the current connection, its
 * tree is reloaded and its list of application part types is rebuilt from the composition catalog.
 * Dragging is split across handlers that share the targetNode field: the Drop handler checks and
 * records the target, then the mouse-move handler that started the drag does the move once
 * DoDragDrop reports Move.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Navigation.Configuration;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Navigation
{
    /// <summary>
    /// Interaction logic for NavigationModuleConfigurationView.xaml
    /// </summary>
    [System.ComponentModel.Composition.Export]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class NavigationModuleConfigurationView : ConfigurationControl
    {
        /// <summary>
        /// Left-button press position relative to the tree, recorded by NavigationTree_MouseDown
        /// and compared in NavigationTree_MouseMove to decide when a drag begins.
        /// </summary>
        Point lastMouseDown;
        /// <summary>
        /// Drop target accepted by NavigationTree_Drop. NavigationTree_MouseMove reads it and then
        /// clears it after DoDragDrop returns, because the move happens on the drag source's side.
        /// </summary>
        NavigationTreeNode targetNode;

        public NavigationModuleConfigurationView()
        {
            InitializeComponent();

            // This binding and the next both use ApplicationCommands.New. WPF tries matching
            // bindings in order until one reports it can execute, so with nothing or the tree root
            // selected New creates a section, and with a section selected it creates a command in
            // that section.
            CreateSectionCommandBinding = new CommandBinding(ApplicationCommands.New,
                    delegate(object o, ExecutedRoutedEventArgs e)
                    {
                        Configuration.CreateSection();
                    },
                    delegate(object o, CanExecuteRoutedEventArgs e)
                    {
                        e.CanExecute = ConfigurationValid && (this.Configuration.SelectedItem == null || this.Configuration.SelectedItem is NavigationTree);
                    }
                );
            CreateCommandCommandBinding = new CommandBinding(ApplicationCommands.New,
                    delegate (object o, ExecutedRoutedEventArgs e)
                    {
                        Configuration.CreateCommand(this.Configuration.SelectedItem as NavigationTreeSection);
                    },
                    delegate (object o, CanExecuteRoutedEventArgs e)
                    {
                        e.CanExecute = ConfigurationValid && (this.Configuration.SelectedItem is NavigationTreeSection);
                    }
                );
            // The module's own DeleteItem command and the standard Delete command share one
            // handler pair, so both remove the current selection.
            DeleteItemCommandBinding = new CommandBinding(DaldaViaCommands.DeleteItem, OnDelete, CanDelete);
            DeleteCommandBinding = new CommandBinding(ApplicationCommands.Delete, OnDelete, CanDelete);
            // Moving is enabled for any selected node; what the move does is left to
            // MoveSelectionUp and MoveSelectionDown.
            MoveUpCommandBinding = new CommandBinding(DaldaViaCommands.MoveUp,
                    delegate (object o, ExecutedRoutedEventArgs e)
                    {
                        Configuration.MoveSelectionUp();
                    },
                    delegate (object o, CanExecuteRoutedEventArgs e)
                    {
                        e.CanExecute = ConfigurationValid && Configuration.SelectedItem != null;
                    }
                );
            MoveDownCommandBinding = new CommandBinding(DaldaViaCommands.MoveDown,
                    delegate (object o, ExecutedRoutedEventArgs e)
                    {
                        Configuration.MoveSelectionDown();
                    },
                    delegate (object o, CanExecuteRoutedEventArgs e)
                    {
                        e.CanExecute = ConfigurationValid && Configuration.SelectedItem != null;
                    }
                );

            // Each binding is registered on the tree and on the view itself, so the commands are
            // found whether they are raised inside the tree or elsewhere in the view.
            NavigationTree.CommandBindings.Add(CreateSectionCommandBinding);
            NavigationTree.CommandBindings.Add(CreateCommandCommandBinding);
            NavigationTree.CommandBindings.Add(DeleteItemCommandBinding);
            NavigationTree.CommandBindings.Add(DeleteCommandBinding);
            NavigationTree.CommandBindings.Add(MoveUpCommandBinding);
            NavigationTree.CommandBindings.Add(MoveDownCommandBinding);
            this.CommandBindings.Add(CreateSectionCommandBinding);
            this.CommandBindings.Add(CreateCommandCommandBinding);
            this.CommandBindings.Add(DeleteItemCommandBinding);
            this.CommandBindings.Add(DeleteCommandBinding);
            this.CommandBindings.Add(MoveUpCommandBinding);
            this.CommandBindings.Add(MoveDownCommandBinding);

            // A new connection and a new data context can each replace the configuration's inputs,
            // so either event refreshes the view model.
            this.DataContextConnectionChanged += delegate (object o, System.EventArgs e)
            {
                UpdateConfigurationViewModel();
            };
            this.DataContextChanged += delegate (object o, DependencyPropertyChangedEventArgs e)
            {
                UpdateConfigurationViewModel();
            };

            // Stored in the view's resources under the key "ViewScriptCommand" so XAML in this
            // view can reference it by that key.
            ViewScriptCommand = new DelegateCommand<object>(ViewScript);
            this.Resources.Add("ViewScriptCommand", ViewScriptCommand);
        }

        public CommandBinding CreateSectionCommandBinding { get; private set; }
        public CommandBinding CreateCommandCommandBinding { get; private set; }
        public CommandBinding DeleteItemCommandBinding { get; private set; }
        public CommandBinding DeleteCommandBinding { get; private set; }
        public CommandBinding MoveUpCommandBinding { get; private set; }
        public CommandBinding MoveDownCommandBinding { get; private set; }
        public DelegateCommand<object> ViewScriptCommand { get; private set; }

        /// <summary>
        /// Casts the base class configuration to the navigation type. A configuration of another
        /// type throws InvalidCastException here, while null passes through.
        /// </summary>
        NavigationModuleConfiguration Configuration { get { return (NavigationModuleConfiguration)base.Configuration; } }
        /// <summary>
        /// True whenever a configuration is present. Every CanExecute handler checks it first, so
        /// no command runs against a missing configuration.
        /// </summary>
        bool ConfigurationValid { get { return this.Configuration != null && this.Configuration != null;  } }

        /// <summary>
        /// Assigns the view's connection to the configuration before the tree is reloaded.
        /// ApplicationPartTypes is cleared before it is filled, so repeated calls, such as one
        /// after each save, don't pile up duplicates. It ends with one entry per ApplicationPart
        /// export in the catalog, taken from that export's metadata Type. With no configuration,
        /// nothing happens.
        /// </summary>
        public void UpdateConfigurationViewModel()
        {
            NavigationModuleConfiguration configuration = this.Configuration;
            if (configuration != null)
            {
                configuration.DataContextConnection = this.DataContextConnection;
                configuration.ReloadNavigationTree();
                configuration.ApplicationPartTypes.Clear();
                CompositionCatalog.Current.GetExports<ApplicationPart, ApplicationPartMetadata>().ToList().ForEach(m => configuration.ApplicationPartTypes.Add(m.Metadata.Type));
            }
        }

        public void ViewScript(object target)
        {
        }

        /// <summary>
        /// Runs the base save first, then refreshes the connection, the tree and the part types so
        /// the view shows the saved state.
        /// </summary>
        public override void OnSave()
        {
            base.OnSave();

            UpdateConfigurationViewModel();
        }

        /// <summary>
        /// Shared by both delete bindings; CanDelete ensures an item is selected before this runs.
        /// </summary>
        private void OnDelete(object source, ExecutedRoutedEventArgs eventArgs)
        {
            this.Configuration.Delete(this.Configuration.SelectedItem);
        }

        private void CanDelete(object source, CanExecuteRoutedEventArgs eventArgs)
        {
            eventArgs.CanExecute = ConfigurationValid && this.Configuration.SelectedItem != null;
        }

        /// <summary>
        /// Copies the tree control's selection into the configuration. A selected object that isn't
        /// a NavigationTreeNode sets the selection to null.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Configuration.SelectedItem = e.NewValue as NavigationTreeNode;
        }

        /// <summary>
        /// Starts a drag only while the left button is held and the pointer has moved more than 2
        /// units from the press on either axis. Pressing at (10,10) and moving to (13,10) gives a
        /// horizontal distance of 3 and starts a drag, while (11,11) does not. The tree root itself
        /// is never dragged.
        /// </summary>
        private void NavigationTree_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point currentPosition = e.GetPosition(NavigationTree);
                if ((System.Math.Abs(currentPosition.X - lastMouseDown.X) > 2.0) || (System.Math.Abs(currentPosition.Y - lastMouseDown.Y) > 2.0))
                {
                    NavigationTreeNode node = (NavigationTreeNode)NavigationTree.SelectedItem;
                    if ((node != null) && !(node is NavigationTree))
                    {
                        TreeViewItem item = GetContainerFromNode(node);
                        if (item != null)
                        {
                            // DoDragDrop blocks until the drop ends and returns the effect set by
                            // NavigationTree_Drop, which is Move only after that handler has
                            // stored a valid targetNode.
                            if (DragDrop.DoDragDrop(item, node, DragDropEffects.Move) == DragDropEffects.Move)
                            {
                                if (targetNode != null)
                                {
                                    // A command dropped on another command moves after it. A
                                    // command dropped on a section moves before that section's
                                    // first command. An empty section that doesn't already hold
                                    // the command takes it directly: the command is removed from
                                    // its old section's list and its Section reference is updated.
                                    if (node is NavigationTreeCommand)
                                    {
                                        NavigationTreeCommand source = node as NavigationTreeCommand;
                                        if (targetNode is NavigationTreeCommand)
                                        {
                                            Configuration.MoveAfter(targetNode as NavigationTreeCommand, source);
                                            node.IsSelected = true;
                                        }
                                        else if (targetNode is NavigationTreeSection)
                                        {
                                            NavigationTreeSection section = targetNode as NavigationTreeSection;
                                            if (section.Commands.Count > 0)
                                            {
                                                NavigationTreeCommand command = section.Commands[0];
                                                Configuration.MoveBefore(command, source);
                                                node.IsSelected = true;
                                            }
                                            else if (!section.Commands.Contains(source))
                                            {
                                                section.Commands.Add(source);
                                                source.Section.Commands.Remove(source);
                                                source.Section = section;
                                                node.IsSelected = true;
                                            }
                                        }
                                    }
                                    else if ((node is NavigationTreeSection) && (targetNode is NavigationTreeSection))
                                    {
                                        NavigationTreeSection target = targetNode as NavigationTreeSection;
                                        Configuration.MoveAfter(target, node as NavigationTreeSection);
                                        node.IsSelected = true;
                                    }
                                    // Cleared so a later drag can't reuse this target.
                                    targetNode = null;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree from the hit element until it finds a TreeViewItem. Returns
        /// null if it reaches the top or a parent that isn't a UIElement.
        /// </summary>
        private TreeViewItem GetNearestContainer(UIElement element)
        {
            TreeViewItem item = element as TreeViewItem;
            while ((item == null) && (element != null))
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
                item = element as TreeViewItem;
            }

            return item;
        }

        /// <summary>
        /// Finds the TreeViewItem used as the drag source for a node, which is the container of the
        /// node's parent. For a command, that is its section's container inside the first root
        /// item's container; for a section, it is its tree's container. Other nodes give null, as
        /// does ContainerFromItem for items whose containers haven't been generated.
        /// </summary>
        private TreeViewItem GetContainerFromNode(NavigationTreeNode node)
        {
            if (node is NavigationTreeCommand)
            {
                NavigationTreeCommand command = node as NavigationTreeCommand;
                var itemFromRoot = ((TreeViewItem)NavigationTree.ItemContainerGenerator.ContainerFromItem(NavigationTree.Items[0])).ItemContainerGenerator.ContainerFromItem(command.Section);
                if (itemFromRoot != null)
                    return itemFromRoot as TreeViewItem;
            }
            else if (node is NavigationTreeSection)
            {
                NavigationTreeSection section = node as NavigationTreeSection;
                return NavigationTree.ItemContainerGenerator.ContainerFromItem(section.Tree) as TreeViewItem;
            }
            return null;
        }

        /// <summary>
        /// Records only left-button presses, to match the left-button check in
        /// NavigationTree_MouseMove.
        /// </summary>
        private void NavigationTree_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                lastMouseDown = e.GetPosition(NavigationTree);
            }
        }

        /// <summary>
        /// Refuses the drop and marks the event handled up front, so every path that fails the
        /// checks reports None to DoDragDrop. The payload is looked up as a command first, then as
        /// a section. The target is the node in the Header of the nearest TreeViewItem under the
        /// drop point.
        /// </summary>
        private void NavigationTree_Drop(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;

            TreeViewItem nearestContainer = this.GetNearestContainer(e.OriginalSource as UIElement);
            if (nearestContainer != null)
            {
                NavigationTreeNode data = (NavigationTreeNode)e.Data.GetData(typeof(NavigationTreeCommand));
                if (data == null)
                {
                    data = (NavigationTreeNode)e.Data.GetData(typeof(NavigationTreeSection));
                }

                NavigationTreeNode dropTargetNode = (NavigationTreeNode)nearestContainer.Header;

                if ((data != null) && (dropTargetNode != null))
                {
                    // A command may land on any section or on a different command; a section may
                    // land only on a different section. Dropping a node on itself is rejected.
                    bool valid = false;
                    if (data is NavigationTreeCommand)
                    {
                        if (dropTargetNode is NavigationTreeSection)
                            valid = true;
                        else if (dropTargetNode is NavigationTreeCommand)
                            valid = dropTargetNode != data;
                    }
                    else if ((data is NavigationTreeSection) && (dropTargetNode is NavigationTreeSection))
                    {
                        valid = dropTargetNode != data;
                    }
                    if (valid)
                    {
                        targetNode = dropTargetNode;
                        e.Effects = DragDropEffects.Move;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the drag effect to None when the element under the pointer isn't a valid target for
        /// the dragged command or section, so the cursor shows whether a drop would be accepted.
        /// Dropping a node on itself passes this check and is refused only in NavigationTree_Drop.
        /// </summary>
        private void NavigationTree_CheckDropTarget(object sender, DragEventArgs e)
        {
            NavigationTreeCommand source = (NavigationTreeCommand)e.Data.GetData(typeof(NavigationTreeCommand));
            if (source != null)
            {
                var target = e.OriginalSource as UIElement;
                if (!IsValidDropTarget(target, source))
                    e.Effects = DragDropEffects.None;
            }
            NavigationTreeSection section = (NavigationTreeSection)e.Data.GetData(typeof(NavigationTreeSection));
            if (section != null)
            {
                var target = e.OriginalSource as UIElement;
                if (!IsValidDropTarget(target, section))
                    e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Returns true only when the nearest TreeViewItem's Header suits the source: a command
        /// accepts a command or section header, and a section accepts only a section header. A null
        /// target, no container or any other source type gives false.
        /// </summary>
        private bool IsValidDropTarget(UIElement target, NavigationTreeNode sourceNode)
        {
            if (target != null)
            {
                TreeViewItem nearestContainer = this.GetNearestContainer(target);
                if (nearestContainer != null)
                {
                    if (sourceNode is NavigationTreeCommand)
                    {
                        return ((nearestContainer.Header is NavigationTreeCommand) || (nearestContainer.Header is NavigationTreeSection));
                    }
                    else if (sourceNode is NavigationTreeSection)
                    {
                        return (nearestContainer.Header is NavigationTreeSection);
                    }
                }
            }

            return false;
        }
    }
}
