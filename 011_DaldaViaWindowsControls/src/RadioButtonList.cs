/*
 * List control that loads entity objects from a data connection and keeps one selection in step
 * with SelectedEntityObject. Items load only after the template is applied. They come either from
 * an asynchronous query for ModelEntityName, collected on the dispatcher, or from a NamedList
 * reloaded for ListName. SetItemsSource then restores the selection from the uuid kept in Tag, or
 * picks the first item when SelectFirst is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;
using System.Windows;
using System.Collections.ObjectModel;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Common;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using DaldaVia.Windows.Controls.ModelEntityControls;
using System.Reactive.Linq;

namespace DaldaVia.Windows.Controls
{
    public class RadioButtonList : ListBase
    {
        /// <summary>
        /// Set once the template is applied. Until then ReloadItems only calls UpdateStatus, so
        /// OnApplyTemplate starts the first load.
        /// </summary>
        private bool initialized;

        internal bool DataLoaded { get; set; }

        static RadioButtonList()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioButtonList),
            new FrameworkPropertyMetadata(typeof(RadioButtonList)));
        }

        public RadioButtonList()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            initialized = true;

            if (!DataLoaded && AutoLoad)
            {
                ReloadItems();
            }
        }

        protected override void OnSelectedEntityObjectChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is EntityObject)
            {
                // The uuid is kept in Tag so the selection can be restored after a later load
                // replaces the items.
                Tag = (e.NewValue as EntityObject).ObjectUuid;
                var SelectedEntityObject = SelectedValue as EntityObject;
                var newSelectedEntityObject = e.NewValue as EntityObject;

                // When both values are entities, the selection changes only if their uuids differ.
                // Otherwise a reference comparison decides.
                if (SelectedEntityObject != null && newSelectedEntityObject != null)
                {
                    if(SelectedEntityObject.ObjectUuid != newSelectedEntityObject.ObjectUuid)
                        SelectItem(e.NewValue as EntityObject);
                }
                else if (SelectedValue != e.NewValue)
                {
                    SelectItem(e.NewValue as EntityObject);
                }
            }
            else
            {
                // Any value that is not an entity, including null, clears both Tag and the
                // selection.
                Tag = null;
                SelectItem(null);
            }
        }
        protected override void OnDataContextConnectionChanged(DependencyPropertyChangedEventArgs e)
        {
            // forceReload is false here, so a new connection triggers a reload only when AutoLoad
            // is set.
            ReloadItems(false);
        }

        protected override void ReloadItems(bool forceReload)
        {
            if (initialized)
            {
                if (DataContextConnection != null)
                {
                    if (forceReload || AutoLoad)
                    {
                        try
                        {
                            OnItemsLoading();

                            if (ModelEntityName != null && string.IsNullOrEmpty(ListName))
                            {
                                // Items are added one by one to a fresh collection, and
                                // ItemsSource is replaced only on completion. Query errors go to
                                // the error dialog instead of the catch below and leave the
                                // previous items in place.
                                string query = BuildQuery(null, null);

                                var ItemsCollection = new ObservableCollection<EntityObject>();
                                DataContextConnection.DataContext.SelectAsync(query).ObserveOnDispatcher().Subscribe(ItemsCollection.Add, ErrorDialog.ShowErrorMessage, () => { SetItemsSource(ItemsCollection); });
                            }
                            else if (ListName != null)
                            {
                                NamedList selectNamedList = new NamedList() { MaximumNumberOfRows = null, DataContextConnection = this.DataContextConnection,  ListName = ListName, Condition = Condition };
                                // The handler is attached before ReloadData so that no
                                // ItemsChanged raised by the reload is missed. A null Items list
                                // gives an empty source.
                                selectNamedList.ItemsChanged += (sender, e) =>
                                {
                                    var ItemsCollection = new ObservableCollection<EntityObject>();
                                    if (selectNamedList.Items != null)
                                        selectNamedList.Items.ToList().ForEach(i => ItemsCollection.Add(i));

                                    SetItemsSource(ItemsCollection);
                                };
                                selectNamedList.ReloadData(true);

                                // Turning the error into an exception sends it to the catch below,
                                // which logs it and reports it through OnErrorOccured.
                                if (!string.IsNullOrEmpty(selectNamedList.ExecutionError))
                                {
                                    throw new Exception(selectNamedList.ExecutionError);
                                }

                                if (string.IsNullOrEmpty(DisplayMemberPath))
                                {
                                    // When no DisplayMemberPath is set, it comes from the first
                                    // bound column whose content starts with "=Current.". For
                                    // example, "=Current.Name" gives "Name". If there is no such
                                    // column, the entity's default display property is used.
                                    var displayNameColumn = selectNamedList.List.Columns.Where(c => c is BoundCell).Cast<BoundCell>().Where(c => c.Content.StartsWith("=Current.")).FirstOrDefault();

                                    if (displayNameColumn != null)
                                    {
                                        DisplayMemberPath = displayNameColumn.Content.Replace("=Current.", string.Empty);
                                    }
                                    else 
                                    {
                                        if (selectNamedList.ModelEntity != null)
                                        {
                                            DisplayMemberPath = selectNamedList.ModelEntity.DefaultDisplayPropertyName;
                                        }
                                    }
                                }

                                selectNamedList.OnClosed();

                            }
                            else
                            {
                                // Reached only when both ListName and ModelEntityName are null.
                                // There is nothing to load, so loading is reported as finished at
                                // once.
                                OnItemsLoaded();
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Write(LogLevel.Error, ex);
                            OnErrorOccured(ex.ToString());
                        }
                    }
                }
            }
            UpdateStatus();
        }


        private void SetItemsSource(ObservableCollection<EntityObject> collection)
        {
            ItemsSource = collection;
            DataLoaded = true;

            if (Tag != null)
            {
                // Tag is parsed back into a Guid. If the remembered entity is not among the new
                // items, the selection is cleared instead of kept.
                var entityObject = collection.FirstOrDefault(i => i.ObjectUuid == (new Guid(Tag.ToString())));

                if (entityObject != null)
                {
                    SelectItem(entityObject);
                }
                else
                {
                    SelectItem(null);
                }
            }
            else if (SelectFirst && collection.Count > 0)
            {
                SelectItem(collection.First());
            }

            OnItemsLoaded();
        }

        private void SelectItem(EntityObject entityObject)
        {
            EntityObject itemToSelect = null;
            if (entityObject == null)
            {
                itemToSelect = null;
                SelectedItem = null;
                SelectedValue = null;
            }
            else
            {
                if (ItemsSource != null)
                {
                    // Matching is by ObjectUuid, so the item that gets selected is the instance
                    // from the list, not the one passed in. When ItemsSource is null, the
                    // selection is left unchanged.
                    itemToSelect = ItemsSource.Cast<EntityObject>()
                        .FirstOrDefault(item => item.ObjectUuid == entityObject.ObjectUuid);


                    SelectedItem = itemToSelect;
                    SelectedValue = itemToSelect;
                }
            }            
        }
    }
}
