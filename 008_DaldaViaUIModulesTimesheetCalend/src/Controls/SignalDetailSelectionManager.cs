/*
 * Keeps a static registry of SignalDetailItem controls that opt in through the attached IsEnabled
 * property. It syncs each item's IsSelected with whether its DataContext is in the view model's
 * SelectedSignalDetails. Registering sets the initial state, NotifySelectionChanged refreshes
 * every registered item, and ClearItems drops them all.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.UI.Common.Composition;
using System.Windows.Controls;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    public class SignalDetailSelectionManager : DependencyObject
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(SignalDetailSelectionManager), new PropertyMetadata(OnIsEnabledChanged));

        /// <summary>
        /// The list is static, so it is shared across all views. It holds each item until that
        /// item's IsEnabled turns false or ClearItems runs.
        /// </summary>
        private static List<SignalDetailItem> controls = new List<SignalDetailItem>();
        private static SignalDetailsViewModel viewModel = CompositionCatalog.Current.GetExportedValue<SignalDetailsViewModel>();

        public static void ClearItems()
        {
            controls.Clear();
        }

        public static void NotifySelectionChanged()
        {
            controls.ForEach(c => c.IsSelected = viewModel.SelectedSignalDetails.Contains(c.DataContext));
        }

        public static void SetIsEnabled(DependencyObject obj, bool isEnabled)
        {
            obj.SetValue(IsEnabledProperty, isEnabled);
        }

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only SignalDetailItem targets are supported; for any other object the cast yields
            // null.
            SignalDetailItem control = d as SignalDetailItem;

            if ((bool)e.NewValue)
            {
                if (!controls.Contains(control))
                {
                    controls.Add(control);
                    // The item gets its current selection state at registration, so it is correct
                    // before the next NotifySelectionChanged.
                    control.IsSelected = viewModel.SelectedSignalDetails.Contains(control.DataContext);
                }
            }
            else
            {
                if (controls.Contains(control))
                {
                    controls.Remove(control);
                }
            }
        }
    }
}
