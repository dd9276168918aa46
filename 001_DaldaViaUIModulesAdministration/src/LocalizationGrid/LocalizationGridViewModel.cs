/*
 * Builds and maintains a tree of editable localization rows for a data model, pairing each row
 * with an application-level and a user-level string localizer taken from two DefaultLocalizer
 * instances. The top level holds six collection-marker rows: Entities, EntityViews, Lists, Forms,
 * Actions and GenericKeys. Add methods mirror model elements as nested rows (entities with their
 * properties, relations, validation rules and permissions; actions; lists and forms; generic
 * keys). Remove methods call DeleteCultures on a row and detach it from its parent. Child rows are
 * found by key through FindItem, so a parent row must be in the tree before its children are added
 * or removed. All rows are built through CreateRowViewModel, which ties each row's Dirty change to
 * the grid's Dirty flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using ValidationRule = DaldaVia.Data.DataModel.ValidationRule;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Data.Security;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration.LocalizationGrid
{
	/// <summary>
	/// View model behind the localization grid: exposes the row tree, the culture columns, search
	/// and the add/remove generic-key commands, and raises PropertyChanged so bindings follow its
	/// state.
	/// </summary>
	public class LocalizationGridViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Backing field for Dirty; ClearDirty writes it directly, so no "Dirty" notification is
		/// raised from there.
		/// </summary>
		private bool dirty;
		/// <summary>
		/// Both localizers start empty and are filled through MergeLocalizer; every row reads its
		/// strings from them by element name through their indexers.
		/// </summary>
		private DefaultLocalizer appLocalizer = new DefaultLocalizer();
		private DefaultLocalizer userLocalizer = new DefaultLocalizer();
		private string newGenericKey;
		/// <summary>
		/// Changing the selection re-evaluates RemoveSelectedKeyCommand, whose CanExecute depends
		/// on this row.
		/// </summary>
		private RowViewModel selectedItem;
		private string searchTerm;
		/// <summary>
		/// Subset of the top-level rows shown at the root; ResetRows rebuilds it by key so it keeps
		/// pointing at the rows currently in Items.
		/// </summary>
		private ObservableCollection<RowViewModel> displayRoot = new ObservableCollection<RowViewModel>();
		/// <summary>
		/// The grid starts read-only until a caller sets IsReadOnly to false.
		/// </summary>
		private bool isReadOnly = true;

		public LocalizationGridViewModel()
		{
			// Items must exist before ResetRows runs, since ResetRows looks rows up in it and then
			// fills it.
			this.Items = new ObservableCollection<RowViewModel>();
			this.Cultures = new ObservableCollection<CultureColumn>();
			this.AddGenericKeyCommand = new DelegateCommand(x => this.AddGenericKey(), x => this.CanAddGenericKey());
			this.RemoveSelectedKeyCommand = new DelegateCommand(x => this.RemoveSelectedKey(), x => this.CanRemoveSelectedKey());
			this.ResetRows();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public event EventHandler GenericKeyAdded;

		/// <summary>
		/// Not assigned in this class; it must be set before SearchTerm changes, because the
		/// SearchTerm setter executes it without a null check.
		/// </summary>
		public ICommand SearchCommand
		{
			get;
			set;
		}

		public DefaultLocalizer ApplicationSpecificLocalizer
		{
			get
			{
				return this.appLocalizer;
			}
		}

		public DefaultLocalizer UserSpecificLocalizer
		{
			get
			{
				return this.userLocalizer;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return this.isReadOnly;
			}
			set
			{
				if (this.isReadOnly != value)
				{
					this.isReadOnly = value;
					this.OnPropertyChanged("IsReadOnly");
				}
			}
		}

		public string SearchTerm
		{
			get
			{
				return this.searchTerm;
			}
			set
			{
				if (this.searchTerm != value)
				{
					this.searchTerm = value;
					// The search runs with the new term before listeners are told that SearchTerm
					// changed.
					this.SearchCommand.Execute(this.searchTerm);
					this.OnPropertyChanged("SearchTerm");
				}
			}
		}

		public ObservableCollection<RowViewModel> Items { get; private set; }

		public ObservableCollection<CultureColumn> Cultures { get; private set; }

		public DelegateCommand AddGenericKeyCommand { get; private set; }

		public DelegateCommand RemoveSelectedKeyCommand { get; private set; }

		public string NewGenericKey
		{
			get
			{
				return this.newGenericKey;
			}
			set
			{
				if (this.newGenericKey != value)
				{
					this.newGenericKey = value;
					// CanAddGenericKey depends on this value, so the add command's enabled state
					// is refreshed on every change.
					this.AddGenericKeyCommand.InvalidateCanExecute();
					this.OnPropertyChanged("NewGenericKey");
				}
			}
		}

		/// <summary>
		/// Each shortcut property searches Items by key on every read, so after ResetRows it
		/// returns whatever row currently holds that key, or null if none does.
		/// </summary>
		public RowViewModel Entities
		{
			get
			{
				return this.FindRow("Entities");
			}
		}

		public RowViewModel Lists
		{
			get
			{
				return this.FindRow("Lists");
			}
		}

		public RowViewModel GenericKeys
		{
			get
			{
				return this.FindRow("GenericKeys");
			}
		}

		public RowViewModel Forms
		{
			get
			{
				return this.FindRow("Forms");
			}
		}

		public RowViewModel Actions
		{
			get
			{
				return this.FindRow("Actions");
			}
		}

		public ObservableCollection<RowViewModel> DisplayRoot
		{
			get
			{
				return this.displayRoot;
			}
			set
			{
				if (this.displayRoot != value)
				{
					this.displayRoot = value;
					this.OnPropertyChanged("DisplayRoot");
				}
			}
		}

		/// <summary>
		/// Set to true by the add and remove methods, and also copied from any row whose Dirty
		/// changes, through the handler attached in CreateRowViewModel.
		/// </summary>
		public bool Dirty
		{
			get
			{
				return this.dirty;
			}
			set
			{
				if (this.dirty != value)
				{
					this.dirty = value;
					this.OnPropertyChanged("Dirty");
				}
			}
		}

		public RowViewModel SelectedItem
		{
			get
			{
				return this.selectedItem;
			}
			set
			{
				if (this.selectedItem != value)
				{
					this.selectedItem = value;
					this.OnPropertyChanged("SelectedItem");
					// Runs after the notification, so the command re-checks CanRemoveSelectedKey
					// against the new selection.
					this.RemoveSelectedKeyCommand.InvalidateCanExecute();
				}
			}
		}

		/// <summary>
		/// Sets the field without raising "Dirty", then asks each top-level row to clear its own
		/// state.
		/// </summary>
		public void ClearDirty()
		{
			this.dirty = false;
			foreach (RowViewModel rowViewModel in this.Items)
			{
				rowViewModel.ClearDirty();
			}
		}

		/// <summary>
		/// Reuses any marker row already present under the same key and creates only the missing
		/// ones, so existing subtrees survive a reset; the six rows are then put back in a fixed
		/// order.
		/// </summary>
		public void ResetRows()
		{
			RowViewModel entities = this.FindRow("Entities") ?? this.CreateRowViewModel("Entities", RowType.CollectionMarker, null, null);
			RowViewModel entityViews = this.FindRow("EntityViews") ?? this.CreateRowViewModel("EntityViews", RowType.CollectionMarker, null, null);
			RowViewModel lists = this.FindRow("Lists") ?? this.CreateRowViewModel("Lists", RowType.CollectionMarker, null, null);
			RowViewModel forms = this.FindRow("Forms") ?? this.CreateRowViewModel("Forms", RowType.CollectionMarker, null, null);
			RowViewModel actions = this.FindRow("Actions") ?? this.CreateRowViewModel("Actions", RowType.CollectionMarker, null, null);
			RowViewModel genericKeys = this.FindRow("GenericKeys") ?? this.CreateRowViewModel("GenericKeys", RowType.CollectionMarker, null, null);
			// Items is cleared only after the lookups above, because FindRow searches Items and
			// would find nothing afterwards.
			this.Items.Clear();
			this.Items.Add(entities);
			this.Items.Add(entityViews);
			this.Items.Add(lists);
			this.Items.Add(forms);
			this.Items.Add(actions);
			this.Items.Add(genericKeys);
			// The keys are copied to an array first, because clearing DisplayRoot would otherwise
			// empty the sequence being read. For example, if DisplayRoot held Lists then Forms, it
			// ends up holding the current Lists and Forms rows in the same order.
			var displayRootKeys = this.DisplayRoot.Select(x => x.Key).ToArray();
			if (displayRootKeys != null)
			{
				this.DisplayRoot.Clear();
				foreach (var key in displayRootKeys)
				{
					var item = this.FindRow(key);
					// Keys that no longer match a top-level row are dropped from DisplayRoot.
					if (item != null)
						DisplayRoot.Add(item);
				}
			}

			// Notifies bindings of the shortcut properties, since they may now resolve to
			// different row instances.
			this.OnPropertyChanged("Entities");
			this.OnPropertyChanged("EntityViews");
			this.OnPropertyChanged("Lists");
			this.OnPropertyChanged("Forms");
			this.OnPropertyChanged("Actions");
			this.OnPropertyChanged("GenericKeys");
		}

		/// <summary>
		/// Merges into the existing localizer objects rather than replacing them, so rows built
		/// earlier keep reading the same instances. Generic keys found in either source then
		/// receive rows.
		/// </summary>
		public void MergeLocalizer(DefaultLocalizer appLocalizer, DefaultLocalizer userLocalizer)
		{
			this.appLocalizer.MergeFrom(appLocalizer);
			this.userLocalizer.MergeFrom(userLocalizer);
			this.CreateNonExistingGenericKeyViewModels();
		}

		/// <summary>
		/// Expects the entity row to be present under Entities; its cultures are deleted before the
		/// row is detached.
		/// </summary>
		public void RemoveLocalizer(ModelEntityBase entity)
		{
			RowViewModel entityVM = this.Entities.FindItem(entity.Name);
			entityVM.DeleteCultures();
			this.Entities.Items.Remove(entityVM);
			this.Dirty = true;
		}

		/// <summary>
		/// Adds rows for generic keys that either localizer knows but the GenericKeys row lacks.
		/// For example, app keys {a, b}, user keys {b, c} and existing rows {a} give new rows b and
		/// c, each inserted in key order. Dirty is not changed here.
		/// </summary>
		public void CreateNonExistingGenericKeyViewModels()
		{
			var existingGenericKeyViewModels = this.GenericKeys.Items.ToDictionary(x => x.Key);
			var existingGenericKeyCultures =
				this.appLocalizer.GenericKeys.Select(x => x.Key).Union(this.userLocalizer.GenericKeys.Select(x => x.Key)).ToArray();
			var missingGenericKeys = existingGenericKeyCultures.Distinct().Where(x => !existingGenericKeyViewModels.ContainsKey(x)).ToArray();
			foreach (var key in missingGenericKeys)
			{
				this.GenericKeys.Items.AddSortedByKey(this.CreateGenericKey(key));
			}
		}

		public void RemoveLocalizer(ModelEntityBase entity, ModelProperty property)
		{
			// Walks Entities, then the entity row, then its "Properties" marker row, where each
			// property row is stored.
			RowViewModel entityVM = this.Entities.FindItem(entity.Name).FindItem("Properties");
			RowViewModel propertyVM = entityVM.FindItem(property.Name);
			propertyVM.DeleteCultures();
			entityVM.Items.Remove(propertyVM);
			this.Dirty = true;
		}

		public void RemoveLocalizer(ModelEntityBase entity, Relation relation)
		{
			RowViewModel entityVM = this.Entities.FindItem(entity.Name).FindItem("Relations");
			RowViewModel relationVM = entityVM.FindItem(relation.Name);
			relationVM.DeleteCultures();
			entityVM.Items.Remove(relationVM);
			this.Dirty = true;
		}

		/// <summary>
		/// The localizer lookups run before the duplicate check; if a row for the action already
		/// exists, nothing is added and Dirty is left as it was.
		/// </summary>
		public void AddLocalizer(ModelAction action)
		{
			var actionFriendlyName = this.appLocalizer.Actions[action.Name].FriendlyName;
			var actionUserFriendlyName = this.userLocalizer.Actions[action.Name].FriendlyName;
			if (!this.Actions.Items.Any(x => x.Key == action.Name))
			{
				var actionVM = this.CreateRowViewModel(action.Name, RowType.Action, actionFriendlyName, actionUserFriendlyName);
				this.Actions.Items.AddSortedByKey(actionVM);

				// Every action row gets a "Permissions" marker, which
				// AddModelElementPermissionLocalizer later looks up by that exact key.
				var permissionsVM = this.CreateRowViewModel("Permissions", RowType.CollectionMarker, null, null);
				actionVM.Items.AddSortedByKey(permissionsVM);

				foreach (var item in action.Permissions)
				{
					// The action row is inserted before this loop because AddLocalizer(action,
					// permission) finds it again through Actions by name.
					this.AddLocalizer(action, item);
				}

				this.Dirty = true;
			}
		}

		public void RemoveLocalizer(ModelAction action)
		{
			RowViewModel actionVM = this.Actions.FindItem(action.Name);
			actionVM.DeleteCultures();
			this.Actions.Items.Remove(actionVM);
			this.Dirty = true;
		}

		/// <summary>
		/// Reads both action localizers and passes them as the permissioned-element localizers for
		/// the new permission row.
		/// </summary>
		public void AddLocalizer(ModelAction action, Permission permission)
		{
			var appActionLocalizer = this.appLocalizer.Actions[action.Name];
			var userActionLocalizer = this.userLocalizer.Actions[action.Name];

			this.AddModelElementPermissionLocalizer(this.Actions.FindItem(action.Name), action, permission, appActionLocalizer, userActionLocalizer, RowType.ActionPermission);

			this.Dirty = true;
		}

		/// <summary>
		/// Builds a permission row with an "ErrorMessage" child and inserts it in key order under
		/// the element row's "Permissions" child. No existing-key check is made here, so callers
		/// must not add the same permission twice.
		/// </summary>
		public void AddModelElementPermissionLocalizer(RowViewModel elementRVM, ModelElement modelElement, Permission permission, PermissionedElementLocalizer app, PermissionedElementLocalizer user, RowType rowType)
		{
			var appPermissionFriendlyName = app.Permissions[permission.Name].FriendlyName;
			var userPermissionFriendlyName = user.Permissions[permission.Name].FriendlyName;
			var appPermissionErrorMessage = app.Permissions[permission.Name].ErrorMessage;
			var userPermissionErrorMessage = user.Permissions[permission.Name].ErrorMessage;
			var permissionVM = this.CreateRowViewModel(permission.Name, rowType, appPermissionFriendlyName, userPermissionFriendlyName);
			permissionVM.Items.AddSortedByKey(this.CreateRowViewModel("ErrorMessage", RowType.ErrorMessage, appPermissionErrorMessage, userPermissionErrorMessage));
			elementRVM.FindItem("Permissions").Items.AddSortedByKey(permissionVM);

			this.Dirty = true;
		}

		public void RemoveLocalizer(ModelAction action, Permission permission)
		{
			RowViewModel permissionsVM = this.Actions.FindItem(action.Name).FindItem("Permissions");
			RowViewModel permissionVM = permissionsVM.FindItem(permission.Name);

			permissionVM.DeleteCultures();
			permissionsVM.Items.Remove(permissionVM);
			this.Dirty = true;
		}

		/// <summary>
		/// The list and form wrappers set Dirty even when the helper found an existing row and
		/// added nothing.
		/// </summary>
		public void AddListLocalizer(EntityView list)
		{
			this.AddEntityViewLocalizer(this.Lists, list, RowType.List);
			this.Dirty = true;
		}

		public void AddListLocalizer(EntityView list, Permission permission)
		{
			this.AddEntityViewLocalizer(this.Lists, list, permission, RowType.ListPermission);
			this.Dirty = true;
		}

		public void RemoveListLocalizer(EntityView list, Permission permission)
		{
			RemoveEntityViewLocalizer(this.Lists, list, permission);
			this.Dirty = true;
		}

		public void RemoveListLocalizer(EntityView list)
		{
			RemoveEntityViewLocalizer(this.Lists, list);
			this.Dirty = true;
		}

		/// <summary>
		/// A key with no row is ignored, and Dirty is only set when a row was actually removed.
		/// </summary>
		public void RemoveGenericKey(string key)
		{
			var keyRVM = this.GenericKeys.FindItem(key);
			if (keyRVM != null)
			{
				keyRVM.DeleteCultures();
				this.GenericKeys.Items.Remove(keyRVM);
				this.Dirty = true;
			}
		}

		public void AddFormLocalizer(EntityView form)
		{
			this.AddEntityViewLocalizer(this.Forms, form, RowType.Form);
			this.Dirty = true;
		}

		public void AddFormLocalizer(EntityView form, Permission permission)
		{
			this.AddEntityViewLocalizer(this.Forms, form, permission, RowType.FormPermission);
			this.Dirty = true;
		}

		public void RemoveFormLocalizer(EntityView form, Permission permission)
		{
			RemoveEntityViewLocalizer(this.Forms, form, permission);
			this.Dirty = true;
		}

		public void RemoveFormLocalizer(EntityView form)
		{
			RemoveEntityViewLocalizer(this.Forms, form);
			this.Dirty = true;
		}

		/// <summary>
		/// Only the first call for an entity name builds rows; later calls leave the tree and Dirty
		/// untouched.
		/// </summary>
		public void AddLocalizer(ModelEntityBase entity)
		{
			var entityFriendlyName = this.appLocalizer.Entities[entity.Name].FriendlyName;
			var entityUserFriendlyName = this.userLocalizer.Entities[entity.Name].FriendlyName;
			if (!this.Entities.Items.Any(x => x.Key == entity.Name))
			{
				var entityVM = this.CreateRowViewModel(entity.Name, RowType.Entity, entityFriendlyName, entityUserFriendlyName);
				// The four marker rows are appended with Add, so they keep this fixed order
				// instead of being sorted by key; the child add methods look them up by these
				// exact names.
				entityVM.Items.Add(this.CreateRowViewModel("Properties", RowType.CollectionMarker, null, null));
				entityVM.Items.Add(this.CreateRowViewModel("Relations", RowType.CollectionMarker, null, null));
				entityVM.Items.Add(this.CreateRowViewModel("ValidationRules", RowType.CollectionMarker, null, null));
				entityVM.Items.Add(this.CreateRowViewModel("Permissions", RowType.CollectionMarker, null, null));
				this.Entities.Items.AddSortedByKey(entityVM);

				// The entity row was inserted above, so each child add method can find it through
				// Entities by name.
				foreach (var item in entity.Properties)
				{
					this.AddLocalizer(entity, item);
				}

				foreach (var item in entity.Relations)
				{
					this.AddLocalizer(entity, item);
				}

				foreach (var item in entity.ValidationRules)
				{
					this.AddLocalizer(entity, item);
				}

				foreach (var item in entity.Permissions)
				{
					this.AddLocalizer(entity, item);
				}

				this.Dirty = true;
			}
		}

		public void AddLocalizer(ModelEntityBase entity, ModelProperty property)
		{
			var entityVM = this.Entities.FindItem(entity.Name);
			var appPropLocalizer = this.appLocalizer.Entities[entity.Name].Properties[property.Name];
			var userPropLocalizer = this.userLocalizer.Entities[entity.Name].Properties[property.Name];
			var propertiesVM = entityVM.FindItem("Properties");
			if (!propertiesVM.Items.Any(x => x.Key == property.Name))
			{
				var appFriendlyName = appPropLocalizer.FriendlyName;
				var userFriendlyName = userPropLocalizer.FriendlyName;
				var propertyVM = this.CreateRowViewModel(property.Name, RowType.EntityProperty, appFriendlyName, userFriendlyName);
				// The property row gets its own "Permissions" marker before it is inserted, and
				// permission rows are added only after insertion because AddLocalizer(entity,
				// property, permission) finds the property row by walking the tree.
				propertyVM.Items.AddSortedByKey(this.CreateRowViewModel("Permissions", RowType.CollectionMarker, null, null));
				propertiesVM.Items.AddSortedByKey(propertyVM);

				foreach (var item in property.Permissions)
				{
					this.AddLocalizer(entity, property, item);
				}

				this.Dirty = true;
			}
		}

		public void AddLocalizer(ModelEntityBase entity, Relation relation)
		{
			var entityVM = this.Entities.FindItem(entity.Name);
			var appRelationLocalizer = this.appLocalizer.Entities[entity.Name].Relations[relation.Name];
			var userRelationLocalizer = this.userLocalizer.Entities[entity.Name].Relations[relation.Name];
			var appBRLocalizer = this.appLocalizer.Entities[entity.Name].Relations[relation.Name].BackReferenceFriendlyName;
			var userBRLocalizer = this.userLocalizer.Entities[entity.Name].Relations[relation.Name].BackReferenceFriendlyName;
			var relationsVM = entityVM.FindItem("Relations");
			if (!relationsVM.Items.Any(x => x.Key == relation.Name))
			{
				var appFriendlyName = appRelationLocalizer.FriendlyName;
				var userFriendlyName = userRelationLocalizer.FriendlyName;
				var propertyVM = this.CreateRowViewModel(relation.Name, RowType.EntityRelation, appFriendlyName, userFriendlyName);
				// The back-reference row reuses the EntityRelation row type. It is appended before
				// the "Permissions" marker, so it stays first among the relation's children.
				propertyVM.Items.Add(this.CreateRowViewModel("BackReferenceName", RowType.EntityRelation, appBRLocalizer, userBRLocalizer));
				propertyVM.Items.Add(this.CreateRowViewModel("Permissions", RowType.CollectionMarker, null, null));
				relationsVM.Items.AddSortedByKey(propertyVM);

				foreach (var item in relation.Permissions)
				{
					this.AddLocalizer(entity, relation, item);
				}

				this.Dirty = true;
			}
		}

		public void AddLocalizer(ModelEntityBase entity, ValidationRule validationRule)
		{
			// Both the entity row and its "ValidationRules" marker must already exist; the rule
			// row gets an "ErrorMessage" child but no permissions.
			var validationRulesVM = this.Entities.FindItem(entity.Name).FindItem("ValidationRules");
			if (!validationRulesVM.Items.Any(x => x.Key == validationRule.Name))
			{
				var appFriendlyName = this.appLocalizer.Entities[entity.Name].ValidationRules[validationRule.Name].FriendlyName;
				var userFriendlyName = this.userLocalizer.Entities[entity.Name].ValidationRules[validationRule.Name].FriendlyName;
				var appErrorMessageLocalizers = appLocalizer.Entities[entity.Name].ValidationRules[validationRule.Name].ErrorMessage;
				var userErrorMessageLocalizers = userLocalizer.Entities[entity.Name].ValidationRules[validationRule.Name].ErrorMessage;
				var validationRuleVM = this.CreateRowViewModel(validationRule.Name, RowType.EntityValidationRule, appFriendlyName, userFriendlyName);
				validationRuleVM.Items.Add(this.CreateRowViewModel("ErrorMessage", RowType.ErrorMessage, appErrorMessageLocalizers, userErrorMessageLocalizers));
				validationRulesVM.Items.AddSortedByKey(validationRuleVM);

				this.Dirty = true;
			}
		}

		public void AddLocalizer(ModelEntityBase entity, Permission permission)
		{
			var entityVM = this.Entities.FindItem(entity.Name);
			var appPermissionLocalizer = this.appLocalizer.Entities[entity.Name].Permissions[permission.Name];
			var userPermissionLocalizer = this.userLocalizer.Entities[entity.Name].Permissions[permission.Name];

			var permissionsVM = entityVM.FindItem("Permissions");
			// Permission rows under an entity are added at most once per name; a repeated call
			// changes nothing.
			if (!permissionsVM.Items.Any(x => x.Key == permission.Name))
			{
				permissionsVM.Items.AddSortedByKey(
					this.CreatePermissionRowViewModel(permission.Name, RowType.EntityPermission, appPermissionLocalizer, userPermissionLocalizer));
				this.Dirty = true;
			}
		}

		public void RemoveLocalizer(ModelEntityBase entity, Permission permission)
		{
			RowViewModel permissionsVM = this.Entities.FindItem(entity.Name).FindItem("Permissions");
			RowViewModel permissionVM = permissionsVM.FindItem(permission.Name);

			permissionVM.DeleteCultures();
			permissionsVM.Items.Remove(permissionVM);
			this.Dirty = true;
		}

		public void AddLocalizer(ModelEntityBase entity, ModelProperty property, Permission permission)
		{
			// Walks entity, "Properties" and property name to reach the row that owns the new
			// permission; Dirty is set inside AddModelElementPermissionLocalizer.
			var entityPropertyRVM = this.Entities.FindItem(entity.Name).FindItem("Properties").FindItem(property.Name);
			var appPropertyLocalizer = this.appLocalizer.Entities[entity.Name].Properties[property.Name];
			var userPropertyLocalizer = this.userLocalizer.Entities[entity.Name].Properties[property.Name];

			this.AddModelElementPermissionLocalizer(
				entityPropertyRVM,
				property,
				permission,
				appPropertyLocalizer,
				userPropertyLocalizer,
				RowType.EntityPropertyPermission);
		}

		public void AddLocalizer(ModelEntityBase entity, Relation relation, Permission permission)
		{
			var entityRelationRVM = this.Entities.FindItem(entity.Name).FindItem("Relations").FindItem(relation.Name);
			var appRelationLocalizer = this.appLocalizer.Entities[entity.Name].Relations[relation.Name];
			var userRelationLocalizer = this.userLocalizer.Entities[entity.Name].Relations[relation.Name];

			this.AddModelElementPermissionLocalizer(
				entityRelationRVM,
				relation,
				permission,
				appRelationLocalizer,
				userRelationLocalizer,
				RowType.EntityRelationPermission);
		}

		public void RemoveLocalizer(ModelEntityBase entity, ModelProperty property, Permission permission)
		{
			// Walks entity, "Properties", property and "Permissions" to reach the collection that
			// holds the permission row.
			RowViewModel permissionCollectionVM = this.Entities.FindItem(entity.Name).FindItem("Properties").FindItem(property.Name).FindItem("Permissions");
			RowViewModel permissionVM = permissionCollectionVM.FindItem(permission.Name);

			permissionVM.DeleteCultures();
			permissionCollectionVM.Items.Remove(permissionVM);
			this.Dirty = true;
		}

		public void RemoveLocalizer(ModelEntityBase entity, Relation relation, Permission permission)
		{
			RowViewModel permissionCollectionVM = this.Entities.FindItem(entity.Name).FindItem("Relations").FindItem(relation.Name).FindItem("Permissions");
			RowViewModel permissionVM = permissionCollectionVM.FindItem(permission.Name);

			permissionVM.DeleteCultures();
			permissionCollectionVM.Items.Remove(permissionVM);
			this.Dirty = true;
		}

		public void RemoveLocalizer(ModelEntityBase entity, ValidationRule validationRule)
		{
			RowViewModel validationRulesVM = this.Entities.FindItem(entity.Name).FindItem("ValidationRules");
			RowViewModel validationRuleVM = validationRulesVM.FindItem(validationRule.Name);

			validationRuleVM.DeleteCultures();
			validationRulesVM.Items.Remove(validationRuleVM);
			this.Dirty = true;
		}

		/// <summary>
		/// Builds a generic-key row from the value stored under the same key in each localizer.
		/// </summary>
		public RowViewModel CreateGenericKey(string key)
		{
			return this.CreateRowViewModel(
				key,
				RowType.GenericKey,
				this.appLocalizer.GenericKeys[key],
				this.userLocalizer.GenericKeys[key]);
		}

		public void AddGenericKey()
		{
			// The same duplicate test as CanAddGenericKey is repeated here, so a direct call with
			// an existing key does nothing.
			if (!this.GenericKeys.Items.Any(x => x.Key == this.NewGenericKey))
			{
				var newKeyVM = this.CreateGenericKey(this.NewGenericKey);
				// Appended with Add rather than AddSortedByKey, so a newly typed key appears after
				// the existing keys.
				this.GenericKeys.Items.Add(newKeyVM);
				this.SelectedItem = newKeyVM;
				// Clearing the input goes through the NewGenericKey setter, which disables the add
				// command again until another key is typed.
				this.NewGenericKey = string.Empty;

				if (this.GenericKeyAdded != null) this.GenericKeyAdded(this, null);

				this.Dirty = true;
			}
		}

		/// <summary>
		/// Disabled when the input is null, empty or already used by a generic-key row.
		/// </summary>
		public bool CanAddGenericKey()
		{
			return !string.IsNullOrEmpty(this.NewGenericKey) && !this.GenericKeys.Items.Any(x => x.Key == this.NewGenericKey);
		}

		public bool CanRemoveSelectedKey()
		{
			// Only generic-key rows that are purely user defined can be removed; application keys
			// and other row types cannot.
			return this.SelectedItem != null && this.SelectedItem.RowType == RowType.GenericKey && this.SelectedItem.IsPurelyUserDefined;
		}

		public void RemoveSelectedKey()
		{
			if (this.CanRemoveSelectedKey())
			{
				// The confirmation dialog reports its result through the Closed callback, so the
				// removal happens only once the dialog closes.
				RadWindow.Confirm(
					new DialogParameters
					{
						Header = Properties.Resources.LocalizationGrid_ConfirmDeleteTitle,
						Content = string.Format(Properties.Resources.LocalizationGrid_ConfirmDeleteDescription, this.SelectedItem.Key),
						Closed = (s, e) =>
						{
							// A null result (dialog dismissed) or false (declined) leaves the key
							// in place.
							if (e.DialogResult.HasValue)
							{
								if (e.DialogResult.Value)
								{
									// The row is read from SelectedItem when the dialog closes,
									// and the selection is cleared before removal so the remove
									// command is re-evaluated.
									var keyRVM = SelectedItem;
									this.SelectedItem = null;
									this.RemoveGenericKey(keyRVM.Key);
								}
							}
						}
					});
			}
		}

		/// <summary>
		/// Permission rows always get one "ErrorMessage" child built from the same pair of
		/// permission localizers.
		/// </summary>
		public RowViewModel CreatePermissionRowViewModel(string name, RowType type, PermissionLocalizer app, PermissionLocalizer user)
		{
			var permissionVM = this.CreateRowViewModel(name, type, app.FriendlyName, user.FriendlyName);
			permissionVM.Items.Add(this.CreateRowViewModel("ErrorMessage", RowType.ErrorMessage, app.ErrorMessage, user.ErrorMessage));
			return permissionVM;
		}

		public RowViewModel CreateRowViewModel(string key, RowType rowType, StringLocalizer appStringLocalizer, StringLocalizer userStringLocalizer)
		{
			var rvm = new RowViewModel(key, rowType, appStringLocalizer, userStringLocalizer);
			// Each row's Dirty change is copied onto the grid. For example, editing a cell that
			// sets the row's Dirty to true makes the grid's Dirty true and raises "Dirty".
			rvm.PropertyChanged += (sender, args) => { if (args.PropertyName == "Dirty") { var row = sender as RowViewModel; this.Dirty = row.Dirty; } };
			return rvm;
		}

		/// <summary>
		/// Adds rows in key order only for keys that have none; existing rows and Dirty are left
		/// unchanged.
		/// </summary>
		public void EnsureGenericKeysArePresent(List<string> keys)
		{
			foreach (var key in keys)
			{
				if (this.GenericKeys.FindItem(key) == null)
				{
					var rvm = CreateRowViewModel(key, RowType.GenericKey, this.ApplicationSpecificLocalizer.GenericKeys[key], this.UserSpecificLocalizer.GenericKeys[key]);
					this.GenericKeys.Items.AddSortedByKey(rvm);
				}
			}
		}

		/// <summary>
		/// Keys are collected first and removed afterwards, because removing from GenericKeys.Items
		/// while enumerating it would break the loop. A key is pruned only when neither localizer
		/// holds any culture for it.
		/// </summary>
		public void PruneEmptyUserDefinedGenericKeys()
		{
			var toBeRemovedList = new List<string>();
			foreach (var item in this.GenericKeys.Items)
			{
				if (!item.UserLocalizer.Cultures.Any() && !item.AppLocalizer.Cultures.Any())
				{
					toBeRemovedList.Add(item.Key);
				}
			}

			foreach (var removedKey in toBeRemovedList)
			{
				this.RemoveGenericKey(removedKey);
			}
		}

		/// <summary>
		/// Depth-first search across the top-level rows in their order; the first match wins, and
		/// null means no match anywhere.
		/// </summary>
		public RowViewModel FindRow(RowType rowType, string key)
		{
			foreach (var row in this.Items)
			{
				var match = this.FindRow(row, rowType, key);

				if (match != null)
				{
					return match;
				}
			}

			return null;
		}

		/// <summary>
		/// Checks the row itself, then each child, recursing into a child whose own type or key
		/// does not match.
		/// </summary>
		public RowViewModel FindRow(RowViewModel row, RowType rowType, string key)
		{
			if (this.CompareRowTypes(row, rowType) && row.Key == key)
			{
				return row;
			}

			foreach (var item in row.Items)
			{
				if (this.CompareRowTypes(item, rowType) && item.Key == key)
				{
					return item;
				}
				else
				{
					var match = this.FindRow(item, rowType, key);
					if (match != null)
					{
						return match;
					}
				}
			}

			return null;
		}

		protected void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// These static helpers leave Dirty alone; the public list and form methods set it after
		/// calling them.
		/// </summary>
		private static void RemoveEntityViewLocalizer(RowViewModel parentingCollection, EntityView view)
		{
			RowViewModel viewRVM = parentingCollection.FindItem(view.Name);

			viewRVM.DeleteCultures();
			parentingCollection.Items.Remove(viewRVM);
		}

		private static void RemoveEntityViewLocalizer(RowViewModel parentingCollection, EntityView view, Permission permission)
		{
			// Expects both the view row and its "Permissions" marker to exist under the given
			// collection.
			RowViewModel permissionsVM = parentingCollection.FindItem(view.Name).FindItem("Permissions");
			RowViewModel permissionVM = permissionsVM.FindItem(permission.Name);

			permissionVM.DeleteCultures();
			permissionsVM.Items.Remove(permissionVM);
		}

		/// <summary>
		/// Adds a view permission row only if none with that name exists under the view's
		/// "Permissions" marker; Dirty is left to the caller.
		/// </summary>
		private void AddEntityViewLocalizer(RowViewModel parentingCollection, EntityView view, Permission permission, RowType rowType)
		{
			var appLocalizer = this.appLocalizer.EntityViews[view.Name].Permissions[permission.Name];
			var userLocalizer = this.userLocalizer.EntityViews[view.Name].Permissions[permission.Name];
			var permissionsVM = parentingCollection.FindItem(view.Name).FindItem("Permissions");
			if (!permissionsVM.Items.Any(x => x.Key == permission.Name))
			{
				var permissionVM = this.CreatePermissionRowViewModel(permission.Name, rowType, appLocalizer, userLocalizer);
				permissionsVM.Items.AddSortedByKey(permissionVM);
			}
		}

		/// <summary>
		/// Reads the view's friendly-name localizers from both sources, and builds the view row
		/// with its "Permissions" marker only when no row with that name exists yet.
		/// </summary>
		private void AddEntityViewLocalizer(RowViewModel parentingCollection, EntityView view, RowType rowType)
		{
			var appFriendlyNameLocalizer = this.appLocalizer.EntityViews[view.Name].FriendlyName;
			var userFriendlyNameLocalizer = this.userLocalizer.EntityViews[view.Name].FriendlyName;

			if (!parentingCollection.Items.Any(x => x.Key == view.Name))
			{
				var viewVM = this.CreateRowViewModel(view.Name, rowType, appFriendlyNameLocalizer, userFriendlyNameLocalizer);
				var permissionsVM = this.CreateRowViewModel("Permissions", RowType.CollectionMarker, null, null);
				viewVM.Items.AddSortedByKey(permissionsVM);
				parentingCollection.Items.AddSortedByKey(viewVM);

				// Form views get FormPermission rows; any other row type, including List, gets
				// ListPermission rows.
				RowType permissionsRowType = rowType == RowType.Form ? RowType.FormPermission : RowType.ListPermission;
				foreach (var item in view.Permissions)
				{
					// The view row was inserted above, so the permission overload can find it
					// under the parenting collection by name.
					this.AddEntityViewLocalizer(parentingCollection, view, item, permissionsRowType);
				}
			}
		}

		/// <summary>
		/// Searches only the top-level rows, not their children; returns null when no key matches.
		/// </summary>
		private RowViewModel FindRow(string key)
		{
			foreach (var row in this.Items)
			{
				if (row.Key == key)
					return row;
			}

			return null;
		}

		/// <summary>
		/// A row matches its own type exactly. When searching for EntityPermission, property and
		/// relation permission rows also match, so FindRow(RowType.EntityPermission, "Read") can
		/// return a property's "Read" row if the search reaches it first.
		/// </summary>
		private bool CompareRowTypes(RowViewModel row, RowType compareType)
		{
			if (row.RowType != compareType)
			{
				if (row.RowType != RowType.EntityPropertyPermission || compareType != RowType.EntityPermission)
				{
					if (row.RowType != RowType.EntityRelationPermission || compareType != RowType.EntityPermission)
					{
						return false;
					}
				}
			}

			return true;
		}
	}
}
