/*
 * Lets a user edit the navigation sections and commands that belong to one UI module, using entity
 * objects from the data context held in DataContextConnection. ReloadNavigationTree queries the
 * sections whose UIModule matches Parent, and all commands, then builds a new NavigationTree that
 * replaces Tree and empties DeletedObjects. The create, delete and move methods change that
 * in-memory tree and the SYS_SortOrder members of its entities. Removed entities are queued in
 * DeletedObjects until Save writes the surviving sections and commands, deletes the queued objects
 * and publishes a DataUpdatedEvent. Nearly every edit ends in Validate, which raises change
 * notifications for Error and IsValid.
 */
using System;
using System.Collections.Generic;
using DaldaVia.Data;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using System.Linq;
using DaldaVia.UI.Modules.Navigation.Properties;
using DaldaVia.UI.Modules.Navigation.Configuration;
using DaldaVia.UI.Common.Events;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;

namespace DaldaVia.UI.Modules.Navigation
{
  /// <summary>
  /// MEF exports this view model; with the NonShared policy each import receives its own instance,
  /// so each has its own tree, selection and deletion queue.
  /// </summary>
  [Export]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  public class NavigationModuleConfiguration : ConfigurationViewModel
  {
    /// <summary>
    /// Backing field for Tree; it is replaced only through the private setter, which
    /// ReloadNavigationTree calls.
    /// </summary>
    private NavigationTree tree;

    /// <summary>
    /// DeletedObjects is created here so Delete and Save can use it before any tree has been
    /// loaded.
    /// </summary>
    public NavigationModuleConfiguration()
    {
      this.DeletedObjects = new ObservableCollection<Data.EntityObject>();
    }

    public NavigationTree Tree
    {
      get
      {
        return this.tree;
      }

      // Hands the current connection to the new tree before notifying. RootNodes is raised too
      // because it is computed from Tree.
      private set
      {
        this.tree = value;
        this.tree.UpdateDataContextConnection(this.dataContextConnection);
        this.OnPropertyChanged("Tree");
        this.OnPropertyChanged("RootNodes");
      }
    }

    private DataContextConnection dataContextConnection;

    public DataContextConnection DataContextConnection
    {
      get
      {
        return this.dataContextConnection;
      }

      set
      {
        // The equality check skips redundant tree updates and notifications. While Tree is still
        // null the connection is only stored, and the Tree setter applies it later.
        if (this.dataContextConnection != value)
        {
          this.dataContextConnection = value;
          if (this.Tree != null)
          {
            this.Tree.UpdateDataContextConnection(this.dataContextConnection);
          }
          this.OnPropertyChanged("DataContextConnection");
        }
      }
    }


    /// <summary>
    /// Wraps Tree in a one-element array so a tree view can show the tree itself as its single
    /// root. A new array is built on every read, and it holds one null entry while Tree is null.
    /// </summary>
    public IEnumerable<NavigationTree> RootNodes
    {
      get
      {
        return new NavigationTree[] { this.Tree };
      }
    }

    private NavigationTreeNode selectedItem;
    public NavigationTreeNode SelectedItem
    {
      get
      {
        return this.selectedItem;
      }

      // Raises a notification on every assignment, including when the same node is set again.
      set
      {
        this.selectedItem = value;
        this.OnPropertyChanged("SelectedItem");
      }
    }

    /// <summary>
    /// Entity objects removed from the tree and waiting to be deleted by Save; ReloadNavigationTree
    /// is the only member that empties it.
    /// </summary>
    public ObservableCollection<Data.EntityObject> DeletedObjects { get; private set; }


    ObservableCollection<Type> applicationPartTypes = null;
    /// <summary>
    /// Created on first read; nothing in this class adds types to it.
    /// </summary>
    public ObservableCollection<Type> ApplicationPartTypes
    {
      get
      {
        if (applicationPartTypes == null)
        {
          applicationPartTypes = new ObservableCollection<Type>();
        }
        return applicationPartTypes;
      }
    }


    /// <summary>
    /// Requires Tree and DataContextConnection to be set. Each section is saved first, then each of
    /// its commands saves its configuration view, then each command object is saved. Only after
    /// that are the queued deletions run. Deleted sections are no longer in Tree.Sections, so they
    /// are not saved again.
    /// </summary>
    public override void Save()
    {
      this.Tree.Sections.ToList().ForEach(s =>
      {
        this.DataContextConnection.DataContext.SaveObject(s.SectionObject);
        s.Commands.ToList().ForEach(c => c.SaveConfigurationView());
        s.Commands.ToList().ForEach(c => this.DataContextConnection.DataContext.SaveObject(c.CommandObject));
      });

      this.DeletedObjects.ToList().ForEach(n => this.DataContextConnection.DataContext.DeleteObject(n));

      // Tells other parts of the app that navigation sections and commands changed, so they can reload.
      EventAggregator.Instance.GetEvent<DataUpdatedEvent>().Publish(Common.EntityObjectTypes.NavigationSections | Common.EntityObjectTypes.NavigationCommands);
    }

    /// <summary>
    /// Builds a new NavigationCommand entity with the resource default names, sort order 1 and a
    /// link to the given section. Any property change on it revalidates, so clearing a name in an
    /// editor updates Error at once. The command is added to the section, the section is re-sorted
    /// by SYS_SortOrder, and the new command becomes the selection.
    /// </summary>
    public void CreateCommand(NavigationTreeSection section)
    {
      Data.EntityObject eo = this.DataContextConnection.DataContext.Model.Entities["NavigationCommand"].CreateEntityObject<Data.EntityObject>();
      eo.SetMember("SYS_NavigationCommandName", Properties.Resources.NavigationModuleConfiguration_NewLink);
      eo.SetMember("SYS_NavigationCommandInvariantFriendlyName", Properties.Resources.NavigationModuleConfiguration_NewLink);
      eo.SetMember("SYS_SortOrder", 1);
      eo.SetMember("SYS_NavigationSection", section.SectionObject);
      eo.PropertyChanged += (s, e) =>
      {
        this.Validate();
      };

      NavigationTreeCommand command = new NavigationTreeCommand(this.DataContextConnection) { CommandObject = eo, Section = section };
      section.Commands.Add(command);
      section.Commands.Sort(cmd => cmd.CommandObject.GetMember("SYS_SortOrder"));
      this.SelectedItem = command;
      command.IsSelected = true;
      this.Validate();
    }

    /// <summary>
    /// Gives toMove the sort order after + 1. It then walks neighbouring pairs in the collection's
    /// current order and breaks each tie by adding 1 to the later item, or to the earlier item when
    /// the later one is toMove, so toMove keeps its value. Example: X(1), Y(2), Z(3) with
    /// MoveAfter(X, Z) sets Z to 2; Y and Z then tie, b is Z, so Y becomes 3, giving X1, Z2, Y3.
    /// The collection itself is not re-sorted here.
    /// </summary>
    public void MoveAfter(NavigationTreeSection after, NavigationTreeSection toMove)
    {
      // Clears the selection when the moved node is selected; MoveSelectionUp and
      // MoveSelectionDown restore it afterwards.
      if (toMove == this.SelectedItem)
      {
        this.SelectedItem = null;
      }
      decimal sectionSortOrder = (decimal)after.SectionObject.GetMember("SYS_SortOrder");
      toMove.SectionObject.SetMember("SYS_SortOrder", sectionSortOrder + 1);
      var otherSections = this.Tree.Sections;
      for (int i = 0; i < otherSections.Count - 1; i++)
      {
        NavigationTreeSection a = otherSections.ElementAt(i);
        NavigationTreeSection b = otherSections.ElementAt(i + 1);
        if (a.SectionObject.GetMember("SYS_SortOrder").Equals(b.SectionObject.GetMember("SYS_SortOrder")))
        {
          if (b != toMove)
          {
            b.SectionObject.SetMember("SYS_SortOrder", (decimal)b.SectionObject.GetMember("SYS_SortOrder") + 1);
          }
          else
          {
            a.SectionObject.SetMember("SYS_SortOrder", (decimal)a.SectionObject.GetMember("SYS_SortOrder") + 1);
          }
        }

      }
      this.Validate();
    }

    /// <summary>
    /// Works like the section overload, except that a command can first be moved into after's
    /// section. Renumbering then covers only that section's commands.
    /// </summary>
    public void MoveAfter(NavigationTreeCommand after, NavigationTreeCommand toMove)
    {
      if (toMove == this.SelectedItem)
      {
        this.SelectedItem = null;
      }
      // Sections are compared by ObjectUuid. When they differ, the command leaves its old
      // collection and is appended to the target section's collection before its sort order is
      // set.
      if (after.Section.SectionObject.ObjectUuid != toMove.Section.SectionObject.ObjectUuid)
      {
        toMove.Section.Commands.Remove(toMove);
        toMove.Section = after.Section;
        after.Section.Commands.Add(toMove);
      }
      decimal commandSortOrder = (decimal) after.CommandObject.GetMember("SYS_SortOrder");
      toMove.CommandObject.SetMember("SYS_SortOrder", commandSortOrder + 1);
      var sectionCommands = after.Section.Commands;
      // Runs to Count - 2 because each step reads items i and i + 1; a section with zero or one
      // command does no iterations.
      for (int i = 0; i < sectionCommands.Count - 1; i++)
      {
        NavigationTreeCommand a = sectionCommands.ElementAt(i);
        NavigationTreeCommand b = sectionCommands.ElementAt(i + 1);
        if (a.CommandObject.GetMember("SYS_SortOrder").Equals(b.CommandObject.GetMember("SYS_SortOrder")))
        {
          if (b != toMove)
          {
            b.CommandObject.SetMember("SYS_SortOrder", (decimal)b.CommandObject.GetMember("SYS_SortOrder") + 1);
          }
          else
          {
            a.CommandObject.SetMember("SYS_SortOrder", (decimal)a.CommandObject.GetMember("SYS_SortOrder") + 1);
          }
        }

      }
      this.Validate();
    }

    /// <summary>
    /// Gives toMove the sort order before - 1, then adds 1 to the later item of every neighbouring
    /// pair that ties. Example: P(1), Q(3), R(5) with MoveBefore(Q, R) sets R to 2, producing no
    /// ties, so the sort orders read P1, R2, Q3.
    /// </summary>
    public void MoveBefore(NavigationTreeCommand before, NavigationTreeCommand toMove)
    {
      if (toMove == this.SelectedItem)
      {
        this.SelectedItem = null;
      }
      if (before.Section.SectionObject.ObjectUuid != toMove.Section.SectionObject.ObjectUuid)
      {
        toMove.Section.Commands.Remove(toMove);
        toMove.Section = before.Section;
        before.Section.Commands.Add(toMove);
      }
      decimal commandSortOrder = (decimal)before.CommandObject.GetMember("SYS_SortOrder");
      toMove.CommandObject.SetMember("SYS_SortOrder", commandSortOrder - 1);
      var sectionCommands = before.Section.Commands;
      for (int i = 0; i < sectionCommands.Count - 1; i++)
      {
        NavigationTreeCommand a = sectionCommands.ElementAt(i);
        NavigationTreeCommand b = sectionCommands.ElementAt(i + 1);
        if (a.CommandObject.GetMember("SYS_SortOrder").Equals(b.CommandObject.GetMember("SYS_SortOrder")))
        {
          b.CommandObject.SetMember("SYS_SortOrder", (decimal)b.CommandObject.GetMember("SYS_SortOrder") + 1);
        }
      }
      this.Validate();
    }


    /// <summary>
    /// Same scheme as the command overload, applied to the sections of before's tree.
    /// </summary>
    public void MoveBefore(NavigationTreeSection before, NavigationTreeSection toMove)
    {
      if (toMove == this.SelectedItem)
      {
        this.SelectedItem = null;
      }
      decimal sectionSortOrder = (decimal)before.SectionObject.GetMember("SYS_SortOrder");
      toMove.SectionObject.SetMember("SYS_SortOrder", sectionSortOrder - 1);
      var otherSections = before.Tree.Sections;
      for (int i = 0; i < otherSections.Count - 1; i++)
      {
        NavigationTreeSection a = otherSections.ElementAt(i);
        NavigationTreeSection b = otherSections.ElementAt(i + 1);
        if (a.SectionObject.GetMember("SYS_SortOrder").Equals(b.SectionObject.GetMember("SYS_SortOrder")))
        {
          b.SectionObject.SetMember("SYS_SortOrder", (decimal)b.SectionObject.GetMember("SYS_SortOrder") + 1);
        }
      }
      this.Validate();
    }
    /// <summary>
    /// Creates a NavigationSection entity with the default names, sort order 1 and Parent as its UI
    /// module. It wraps the entity in a section with an empty command list, adds it to the tree,
    /// re-sorts by SYS_SortOrder and selects it. Edits to the entity trigger revalidation.
    /// </summary>
    public void CreateSection()
    {
      Data.EntityObject eo = this.DataContextConnection.DataContext.Model.Entities["NavigationSection"].CreateEntityObject<Data.EntityObject>();
      eo.SetMember("SYS_NavigationSectionName", Properties.Resources.NavigationModuleConfiguration_NewSection);
      eo.SetMember("SYS_NavigationSectionInvariantFriendlyName", Properties.Resources.NavigationModuleConfiguration_NewSection);
      eo.SetMember("SYS_SortOrder", 1);
      eo.SetMember("SYS_UIModule", this.Parent);
      eo.PropertyChanged += (s, e) =>
      {
        this.Validate();
      };

      NavigationTreeSection section = new NavigationTreeSection() { SectionObject = eo, Tree = this.Tree, Commands = new Common.Collections.SortableObservableCollection<NavigationTreeCommand>() };
      this.Tree.Sections.Add(section);
      this.Tree.Sections.Sort(sec => sec.SectionObject.GetMember("SYS_SortOrder"));
      section.IsSelected = true;
      this.SelectedItem = section;
      this.Validate();
    }

    /// <summary>
    /// When a section is deleted, its commands are queued first and the section entity last.
    /// Selection moves to the item that took the section's index, or to the tree root if none did.
    /// Example: deleting B from [A, B, C] selects C, which is now at index 1, while deleting C at
    /// index 2 selects the tree because 2 equals the new Count. A null node, or any other node
    /// type, only triggers revalidation.
    /// </summary>
    public void Delete(NavigationTreeNode node)
    {
      if (node != null && node is NavigationTreeSection)
      {
        NavigationTreeSection section = node as NavigationTreeSection;
        // The index is read before removal, so afterwards the same index points at the following
        // sibling.
        int indexOfDeleteSection = this.Tree.Sections.IndexOf(section);
        this.Tree.Sections.Remove(section);
        section.Commands.ToList().ForEach(c => this.DeletedObjects.Add(c.CommandObject));
        if (indexOfDeleteSection >= 0 && indexOfDeleteSection < this.Tree.Sections.Count)
        {
          this.Tree.Sections[indexOfDeleteSection].IsSelected = true;
        }
        else
        {
          this.Tree.IsSelected = true;
        }

        section.Tree = null;
        this.DeletedObjects.Add(section.SectionObject);
      }
      else if (node != null && node is NavigationTreeCommand)
      {
        NavigationTreeCommand command = node as NavigationTreeCommand;
        command.IsSelected = false;
        // Single throws unless exactly one section in the tree contains the command.
        NavigationTreeSection section = this.Tree.Sections.Where(s => s.Commands.Contains(command)).Single();
        int indexOfDeleteCommand = section.Commands.IndexOf(command);
        section.Commands.Remove(command);
        // Same rule as for sections: the next command takes the selection, and the section takes
        // it when the deleted command was last.
        if (indexOfDeleteCommand >= 0 && indexOfDeleteCommand < section.Commands.Count)
        {
          section.Commands[indexOfDeleteCommand].IsSelected = true;
        }
        else
        {
          section.IsSelected = true;
        }

        command.Section = null;

        this.DeletedObjects.Add(command.CommandObject);
      }
      this.Validate();
    }

    /// <summary>
    /// The selection is saved first because MoveBefore clears SelectedItem when the moved node is
    /// selected. After the move it is restored and marked selected. Only a node with a predecessor
    /// in its own collection is moved, so the first item stays where it is. At most one branch
    /// runs, because the node is either a section or a command.
    /// </summary>
    public void MoveSelectionUp()
    {
      NavigationTreeNode selectedNode = this.SelectedItem;
      if (this.SelectedItem != null)
      {
        var selectedSection = this.SelectedItem as NavigationTreeSection;
        if (selectedSection != null
          && selectedSection.Tree.Sections.Count > 1
          && selectedSection.Tree.Sections.IndexOf(selectedSection) > 0)
        {
          NavigationTreeSection previousSection = selectedSection.Tree.Sections[selectedSection.Tree.Sections.IndexOf(selectedSection) - 1];
          this.MoveBefore(previousSection, selectedSection);
        }
        var selectedCommand = this.SelectedItem as NavigationTreeCommand;
        if (selectedCommand != null
          && selectedCommand.Section.Commands.Count > 1
          && selectedCommand.Section.Commands.IndexOf(selectedCommand) > 0)
        {
          NavigationTreeCommand previousCommand = selectedCommand.Section.Commands[selectedCommand.Section.Commands.IndexOf(selectedCommand) - 1];
          this.MoveBefore(previousCommand, selectedCommand);
        }
        this.SelectedItem = selectedNode;
        this.SelectedItem.IsSelected = true;
      }
      this.Validate();
    }

    /// <summary>
    /// Mirror of MoveSelectionUp, using MoveAfter with the following sibling. The index test stops
    /// the last item from moving.
    /// </summary>
    public void MoveSelectionDown()
    {
      NavigationTreeNode selectedNode = this.SelectedItem;
      if (this.SelectedItem != null)
      {
        var selectedSection = this.SelectedItem as NavigationTreeSection;
        if (selectedSection != null
          && selectedSection.Tree.Sections.IndexOf(selectedSection) < selectedSection.Tree.Sections.Count - 1)
        {
          NavigationTreeSection nextSection = selectedSection.Tree.Sections[selectedSection.Tree.Sections.IndexOf(selectedSection) + 1];
          this.MoveAfter(nextSection, selectedSection);
        }

        var selectedCommand = this.SelectedItem as NavigationTreeCommand;
        if (selectedCommand != null
          && selectedCommand.Section.Commands.IndexOf(selectedCommand) < selectedCommand.Section.Commands.Count - 1)
        {
          NavigationTreeCommand nextCommand = selectedCommand.Section.Commands[selectedCommand.Section.Commands.IndexOf(selectedCommand) + 1];
          this.MoveAfter(nextCommand, selectedCommand);
        }
        this.SelectedItem = selectedNode;
        this.SelectedItem.IsSelected = true;
      }
      this.Validate();
    }

    /// <summary>
    /// Does nothing while Parent is null. Sections are filtered by the module's uuid in the query,
    /// but commands are loaded for all modules and assigned to sections in memory by matching the
    /// uuid of their SYS_NavigationSection member. Each loaded entity revalidates on property
    /// change.
    /// </summary>
    public void ReloadNavigationTree()
    {
      if (this.Parent != null)
      {
        Data.QueryLanguage.QueryParameter[] parameter = new Data.QueryLanguage.QueryParameter[]
        {
          new Data.QueryLanguage.QueryParameter("@UIModuleUuid", this.Parent.ObjectUuid)
        };

        Data.EntityObject[] sections = this.DataContextConnection.DataContext.Select("From N In NavigationSection.Include('UIModule') Where N.UIModule.UIModuleUuid = @UIModuleUuid Order By N.SYS_SortOrder Select N", parameter).ToArray();
        Data.EntityObject[] navigationCommands = this.DataContextConnection.DataContext.Select("From N In NavigationCommand.Include('NavigationSection') Order By N.SYS_SortOrder Select N").ToArray();

        var newTree = new NavigationTree();
        // Re-sorts the sections and their commands by SYS_SortOrder, then marks the earlier
        // selection as selected again. It reads this.Tree when it runs, not newTree.
        newTree.SortHandler = () =>
        {
          var selectedItem = this.SelectedItem;
          this.Tree.Sections.Sort(sec => sec.SectionObject.GetMember("SYS_SortOrder"));
          this.Tree.Sections.ToList().ForEach(s =>
          {
            s.Commands.Sort(c => c.CommandObject.GetMember("SYS_SortOrder"));
          });
          if (selectedItem != null)
          {
            selectedItem.IsSelected = true;
          }
        };
        newTree.Sections = new Common.Collections.SortableObservableCollection<NavigationTreeSection>(
          sections.Select(s =>
          {
            s.PropertyChanged += (sender, e) => this.Validate();
            var ret = new NavigationTreeSection() { SectionObject = s, Tree = newTree };
            ret.Commands = new Common.Collections.SortableObservableCollection<NavigationTreeCommand>(
              navigationCommands.Where(nc => ((Data.EntityObject)nc.GetMember("SYS_NavigationSection")).ObjectUuid == s.ObjectUuid).Select(nc =>
                 {
                   nc.PropertyChanged += (sender, e) => this.Validate();
                   return new NavigationTreeCommand(this.DataContextConnection) { CommandObject = nc, Section = ret };
                 }));
            return ret;

          })

        );
        // The old selection is cleared before the swap so that no node from the discarded tree
        // stays selected.
        if (this.SelectedItem != null)
        {
          this.SelectedItem.IsSelected = false;
        }
        this.SelectedItem = null;
        this.Tree = newTree;
        // Pending deletions referred to entities of the discarded tree, so they are dropped.
        this.DeletedObjects.Clear();
      }
    }

    /// <summary>
    /// Checks only when the whole object is validated (property is null); per-property requests
    /// return an empty string, which means valid. Sections are checked in order, and for each one
    /// the invariant name comes before the name, then its commands. The first failure found is
    /// returned. Example: a section with a name but an empty invariant name yields
    /// InvariantFriendlyNameRequired.
    /// </summary>
    protected override string Validate(string property)
    {
      if (property == null && this.Tree != null)
      {
        foreach (var section in this.Tree.Sections)
        {
          if (string.IsNullOrEmpty(section.SectionObject.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string))
          {
            return Properties.Resources.NavigationModuleConfiguration_InvariantFriendlyNameRequired;
          }
          if (string.IsNullOrEmpty(section.SectionObject.GetMember("SYS_NavigationSectionName") as string))
          {
            return Properties.Resources.NavigationModuleConfiguration_NameRequired;
          }
          foreach (var command in section.Commands)
          {
            if (string.IsNullOrEmpty(command.CommandObject.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string))
            {
              return Properties.Resources.NavigationModuleConfiguration_InvariantFriendlyNameRequired;
            }
            if (string.IsNullOrEmpty(command.CommandObject.GetMember("SYS_NavigationCommandName") as string))
            {
              return Properties.Resources.NavigationModuleConfiguration_NameRequired;
            }
          }
        }
      }
      return string.Empty;


    }
    /// <summary>
    /// Raises change notifications for Error and IsValid so bound views read both values again
    /// after an edit.
    /// </summary>
    private void Validate()
    {
      this.OnPropertyChanged("Error");
      this.OnPropertyChanged("IsValid");
    }
  }
}
