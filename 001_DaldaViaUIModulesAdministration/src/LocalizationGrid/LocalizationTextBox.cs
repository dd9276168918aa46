/*
 * Provides a templated control for one localization grid cell. It locates the matching
 * RowViewModel and exposes that row's CellViewModel for a culture through Cell. Changes to
 * ParentingRow, Key, SubKey, Culture or Element all route to LoadValue, which recomputes Cell from
 * the current values; changes to IsReadOnly and Cell do not. LoadValue finds the row in one of two
 * ways: by walking down from ParentingRow along the path implied by a model element, or by a plain
 * Key. SubKey then narrows the result to a child row. Because bindings may set these properties in
 * any order, every change reruns the lookup.
 */
using System.Windows;
using System.Windows.Controls;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Security;

namespace DaldaVia.UI.Modules.Administration.LocalizationGrid
{
    public class LocalizationTextBox : Control
    {
        /// <summary>
        /// Each property registered with OnPropertyChanged re-resolves the cell whenever its value
        /// changes.
        /// </summary>
        public static readonly DependencyProperty ParentingRowProperty = DependencyProperty.Register(nameof(ParentingRow), typeof(RowViewModel), typeof(LocalizationTextBox), new PropertyMetadata(null, OnPropertyChanged));

        public static readonly DependencyProperty KeyProperty = DependencyProperty.Register(nameof(Key), typeof(string), typeof(LocalizationTextBox), new PropertyMetadata(null, OnPropertyChanged));

        public static readonly DependencyProperty SubKeyProperty = DependencyProperty.Register(nameof(SubKey), typeof(string), typeof(LocalizationTextBox), new PropertyMetadata(null, OnPropertyChanged));

        public static readonly DependencyProperty CultureProperty = DependencyProperty.Register(nameof(Culture), typeof(string), typeof(LocalizationTextBox), new PropertyMetadata(null, OnPropertyChanged));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(LocalizationTextBox), new PropertyMetadata(false));

        /// <summary>
        /// Cell is the output of the lookup. It has no change callback, so assigning it does not
        /// start another lookup.
        /// </summary>
        public static readonly DependencyProperty CellProperty = DependencyProperty.Register(nameof(Cell), typeof(CellViewModel), typeof(LocalizationTextBox));

        public static readonly DependencyProperty ElementProperty = DependencyProperty.Register(nameof(Element), typeof(ModelElement), typeof(LocalizationTextBox), new PropertyMetadata(null, OnPropertyChanged));

        static LocalizationTextBox()
        {
            // Points the default style key at this type, so the control takes its template from
            // the theme style keyed by LocalizationTextBox.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LocalizationTextBox), new FrameworkPropertyMetadata(typeof(LocalizationTextBox)));
        }

        public ModelElement Element
        {
            get { return (ModelElement)GetValue(ElementProperty); }
            set { SetValue(ElementProperty, value); }
        }

        public RowViewModel ParentingRow
        {
            get { return (RowViewModel)this.GetValue(ParentingRowProperty); }
            set { this.SetValue(ParentingRowProperty, value); }
        }

        public CellViewModel Cell
        {
            get { return (CellViewModel)this.GetValue(CellProperty); }
            set { this.SetValue(CellProperty, value); }
        }

        public string Key
        {
            get { return (string)this.GetValue(KeyProperty); }
            set { this.SetValue(KeyProperty, value); }
        }

        public string SubKey
        {
            get { return (string)this.GetValue(SubKeyProperty); }
            set { this.SetValue(SubKeyProperty, value); }
        }

        public string Culture
        {
            get { return (string)this.GetValue(CultureProperty); }
            set { this.SetValue(CultureProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)this.GetValue(IsReadOnlyProperty); }
            set { this.SetValue(IsReadOnlyProperty, value); }
        }

        protected static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var instance = source as LocalizationTextBox;
            instance?.LoadValue();
        }

        private void LoadValue()
        {
            // Nothing happens until both a parent row and a culture are known. Cell keeps its
            // previous value in that case and also whenever no row is found.
            if (ParentingRow != null && !string.IsNullOrEmpty(this.Culture))
            {
                RowViewModel row = null;

                // An element is used only when it has a parent. An element without a parent falls
                // through to the Key lookup below.
                if (Element != null && Element.Parent != null)
                {
                    // A permission's row sits under its owner's row. So the owner is visited, and
                    // each callback walks the owner's path down to its Permissions group and then
                    // to the permission by name. For a property owner the path is Properties, then
                    // the property name, then Permissions, then the permission name.
                    if (Element is Permission)
                    {
                        Element.Parent.Accept(new ModelElementDelegateVisitor
                        {
                            OnModelProperty = property =>
                            {
                                row = ParentingRow.FindItem("Properties").FindItem(property.Name)
                                    .FindItem("Permissions").FindItem(Element.Name);
                            },
                            OnRelation = relation =>
                            {
                                row = ParentingRow.FindItem("Relations").FindItem(relation.Name)
                                    .FindItem("Permissions").FindItem(Element.Name);
                            },
                            OnModelEntityBase = entity =>
                            {
                                row = ParentingRow.FindItem("Permissions")
                                    .FindItem(Element.Name);
                            },
                            OnEntityView = entityView =>
                            {
                                row = ParentingRow.FindItem("Permissions")
                                    .FindItem(Element.Name);
                            },
                            OnModelAction = action =>
                            {
                                row = ParentingRow.FindItem("Permissions")
                                    .FindItem(Element.Name);
                            }
                        });
                    }
                    else
                    {
                        // For any other element, the element itself is visited. Entities, entity
                        // views and actions use ParentingRow directly. Properties, relations and
                        // validation rules are looked up by name under their named group.
                        Element.Accept(new ModelElementDelegateVisitor
                        {
                            OnModelEntityBase = entity =>
                            {
                                row = this.ParentingRow;
                            },
                            OnModelProperty = property =>
                            {
                                row = ParentingRow.FindItem("Properties").FindItem(property.Name);
                            },
                            OnRelation = relation =>
                            {
                                row = ParentingRow.FindItem("Relations").FindItem(relation.Name);
                            },
                            OnValidationRule = vr =>
                            {
                                row = ParentingRow.FindItem("ValidationRules").FindItem(vr.Name);
                            },
                            OnEntityView = ev =>
                            {
                                row = this.ParentingRow;
                            },
                            OnModelAction = ev =>
                            {
                                row = this.ParentingRow;
                            }
                        });
                    }
                }
                else
                if (!string.IsNullOrEmpty(Key))
                {
                    row = ParentingRow.FindItem(Key);
                }

                if (row != null)
                {
                    // SubKey selects a child of the found row. The row then creates or reuses the
                    // cell for Culture, so one culture always yields the same CellViewModel
                    // instance for that row.
                    if (!string.IsNullOrEmpty(SubKey))
                    {
                        row = row.FindItem(SubKey);
                    }

                    if (row != null)
                    {
                        Cell = row.GetViewModelForCulture(Culture);
                    }
                }
            }
        }
    }
}
