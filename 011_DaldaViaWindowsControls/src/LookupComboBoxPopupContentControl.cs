/*
 * Popup content for a lookup combo box that holds five commands and a set of status and display
 * flags as WPF dependency properties, so styles, templates and bindings can read them and react to
 * changes. The class has no fields or logic of its own; every value lives in the dependency
 * property system and comes back as its registered default until something assigns it. The command
 * properties have internal setters, while the flag properties can be set by any caller.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Each property pairs a CLR wrapper with a static registration, and the wrapper only calls
    /// GetValue or SetValue, so bindings and code reach the same stored value.
    /// </summary>
    public class LookupComboBoxPopupContentControl : ContentControl
    {
        #region Public properties

        /// <summary>
        /// Until code in this assembly assigns it, the getter returns the registered default null,
        /// so a binding to it gets no command.
        /// </summary>
        public DelegateCommand LoadAllItemsCommand
        {
            get { return (DelegateCommand)GetValue(LoadAllItemsCommandProperty); }
            internal set { SetValue(LoadAllItemsCommandProperty, value); }
        }
        /// <summary>
        /// The registered name must match the wrapper's name so XAML bindings and the wrapper refer
        /// to one property. This field is public, so SetValue on it still works from outside the
        /// assembly despite the internal setter.
        /// </summary>
        public static readonly DependencyProperty LoadAllItemsCommandProperty =
            DependencyProperty.Register("LoadAllItemsCommand", typeof(DelegateCommand), typeof(LookupComboBoxPopupContentControl), new PropertyMetadata(null));



        /// <summary>
        /// Same pattern as LoadAllItemsCommand: it reads null until assigned, and only code in this
        /// assembly can assign it through the wrapper.
        /// </summary>
        public DelegateCommand ReloadItemsCommand
        {
            get { return (DelegateCommand)GetValue(ReloadItemsCommandProperty); }
            internal set { SetValue(ReloadItemsCommandProperty, value); }
        }
        public static readonly DependencyProperty ReloadItemsCommandProperty =
            DependencyProperty.Register("ReloadItemsCommand", typeof(DelegateCommand), typeof(LookupComboBoxPopupContentControl), new PropertyMetadata(null));


        public DelegateCommand AddItemCommand
        {
            get { return (DelegateCommand)GetValue(AddItemCommandProperty); }
            internal set { SetValue(AddItemCommandProperty, value); }
        }
        public static readonly DependencyProperty AddItemCommandProperty =
            DependencyProperty.Register("AddItemCommand", typeof(DelegateCommand), typeof(LookupComboBoxPopupContentControl), new PropertyMetadata(null));


        public DelegateCommand EditSelectionCommand
        {
            get { return (DelegateCommand)GetValue(EditSelectionCommandProperty); }
            internal set { SetValue(EditSelectionCommandProperty, value); }
        }
        public static readonly DependencyProperty EditSelectionCommandProperty =
            DependencyProperty.Register("EditSelectionCommand", typeof(DelegateCommand), typeof(LookupComboBoxPopupContentControl), new PropertyMetadata(null));


        public DelegateCommand OpenListCommand
        {
            get { return (DelegateCommand)GetValue(OpenListCommandProperty); }
            internal set { SetValue(OpenListCommandProperty, value); }
        }
        public static readonly DependencyProperty OpenListCommandProperty =
           DependencyProperty.Register("OpenListCommand", typeof(DelegateCommand), typeof(LookupComboBoxPopupContentControl), new PropertyMetadata(null));


        /// <summary>
        /// Defaults to false; a binding or caller sets it and the getter only casts the stored
        /// value back to bool.
        /// </summary>
        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public static readonly DependencyProperty IsBusyProperty =
         DependencyProperty.Register("IsBusy", typeof(bool), typeof(LookupComboBoxPopupContentControl), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to false, so it reads as no further rows until something sets it.
        /// </summary>
        public bool MoreRowsAvailable
        {
            get { return (bool)GetValue(MoreRowsAvailableProperty); }
            set { SetValue(MoreRowsAvailableProperty, value); }
        }

        public static readonly DependencyProperty MoreRowsAvailableProperty =
         DependencyProperty.Register("MoreRowsAvailable", typeof(bool), typeof(LookupComboBoxPopupContentControl), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to 0 and is stored as given, with no range check, so a negative count is
        /// accepted.
        /// </summary>
        public int NumberOfItems
        {
            get { return (int)GetValue(NumberOfItemsProperty); }
            set { SetValue(NumberOfItemsProperty, value); }
        }

        public static readonly DependencyProperty NumberOfItemsProperty =
         DependencyProperty.Register("NumberOfItems", typeof(int), typeof(LookupComboBoxPopupContentControl), new PropertyMetadata(0));

        
        
        /// <summary>
        /// This and the other two icon flags below default to false and stay false until set.
        /// </summary>
        public bool ShowEditIcon
        {
            get { return (bool)GetValue(ShowEditIconProperty); }
            set { SetValue(ShowEditIconProperty, value); }
        }

        public static readonly DependencyProperty ShowEditIconProperty =
         DependencyProperty.Register("ShowEditIcon", typeof(bool), typeof(LookupComboBoxPopupContentControl), new PropertyMetadata(false));


        public bool ShowAddIcon
        {
            get { return (bool)GetValue(ShowAddIconProperty); }
            set { SetValue(ShowAddIconProperty, value); }
        }

        public static readonly DependencyProperty ShowAddIconProperty =
         DependencyProperty.Register("ShowAddIcon", typeof(bool), typeof(LookupComboBoxPopupContentControl), new PropertyMetadata(false));

        public bool ShowDeleteIcon
        {
            get { return (bool)GetValue(ShowDeleteIconProperty); }
            set { SetValue(ShowDeleteIconProperty, value); }
        }

        public static readonly DependencyProperty ShowDeleteIconProperty =
         DependencyProperty.Register("ShowDeleteIcon", typeof(bool), typeof(LookupComboBoxPopupContentControl), new PropertyMetadata(false));


        /// <summary>
        /// Unlike the other flags, this one is registered with a default of true, so reading it
        /// before any assignment gives true.
        /// </summary>
        public bool ShowListAllowed
        {
            get { return (bool)GetValue(ShowListAllowedProperty); }
            set { SetValue(ShowListAllowedProperty, value); }
        }

        public static readonly DependencyProperty ShowListAllowedProperty =
            DependencyProperty.Register("ShowListAllowed", typeof(bool), typeof(LookupComboBoxPopupContentControl), new PropertyMetadata(true));
        #endregion
    }
}
