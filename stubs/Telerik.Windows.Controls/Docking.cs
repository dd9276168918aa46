// Stand-in for Telerik's docking: RadDocking holds split containers of pane groups (tab controls) of panes (tab items).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.Docking;

namespace Telerik.Windows.Controls
{
    public class RadDocking : ItemsControl
    {
        /// <summary>
        /// Each new value is appended to Items and the old one stays there, whereas Telerik's
        /// DocumentHost holds a single document area.
        /// </summary>
        public static readonly DependencyProperty DocumentHostProperty = DependencyProperty.Register("DocumentHost", typeof(object), typeof(RadDocking),
            new PropertyMetadata(null, (d, e) => ((RadDocking)d).Items.Add(e.NewValue)));

        private RadPane activePane;

        public RadDocking()
        {
            CommandBindings.Add(new CommandBinding(RadDockingCommands.Close, (s, e) =>
            {
                var pane = e.Parameter as RadPane ?? (e.OriginalSource as DependencyObject)?.ParentOfType<RadPane>() ?? ActivePane;
                if (pane != null) ClosePane(pane);
            }));
        }

        public event EventHandler<ActivePangeChangedEventArgs> ActivePaneChanged;

        public event EventHandler<StateChangeEventArgs> PreviewClose;

        public event EventHandler<StateChangeEventArgs> Close;

        /// <summary>
        /// Never raised here, as this stub has no dragging of panes and so shows no compass.
        /// </summary>
        public event EventHandler<PreviewShowCompassEventArgs> PreviewShowCompass;

        public event EventHandler LayoutChangeEnded;

        /// <summary>Shown as the first item.</summary>
        public object DocumentHost
        {
            get { return GetValue(DocumentHostProperty); }
            set { SetValue(DocumentHostProperty, value); }
        }

        public IEnumerable<RadPane> Panes => RadSplitContainer.PanesIn(Items);

        public RadPane ActivePane
        {
            get { return activePane; }
            set
            {
                if (activePane == value) return;
                var old = activePane;
                activePane = value;
                if (old != null) old.IsActive = false;
                if (value != null)
                {
                    value.IsActive = true;
                    value.IsSelected = true;
                }
                ActivePaneChanged?.Invoke(this, new ActivePangeChangedEventArgs(old, value));
            }
        }

        /// <summary>The stand-in keeps no layout: nothing is written or read.</summary>
        public void SaveLayout(Stream destination) { }

        public void LoadLayout(Stream source) { }

        private void ClosePane(RadPane pane)
        {
            var args = new StateChangeEventArgs(new[] { pane });
            PreviewClose?.Invoke(this, args);
            if (args.Handled) return;
            pane.IsHidden = true;
            Close?.Invoke(this, new StateChangeEventArgs(new[] { pane }));
            LayoutChangeEnded?.Invoke(this, EventArgs.Empty);
        }

        internal void OnPaneHidden(RadPane pane)
        {
            if (ActivePane == pane) ActivePane = Panes.FirstOrDefault(p => !p.IsHidden);
        }
    }

    public static class RadDockingCommands
    {
        public static RoutedUICommand Close { get; } = new RoutedUICommand("Close", "Close", typeof(RadDockingCommands));
    }

    public class RadSplitContainer : ItemsControl
    {
        public IEnumerable<RadPane> EnumeratePanes() => PanesIn(Items);

        internal static IEnumerable<RadPane> PanesIn(System.Collections.IEnumerable items)
        {
            foreach (var item in items)
            {
                if (item is RadPane pane) yield return pane;
                else if (item is ItemsControl container)
                    foreach (var inner in PanesIn(container.Items)) yield return inner;
            }
        }
    }

    public class RadPaneGroup : RadTabControl
    {
        public IEnumerable<RadPane> EnumeratePanes() => Items.OfType<RadPane>();

        /// <summary>The stand-in adds the pane to this group whatever the position.</summary>
        public void AddItem(RadPane pane, DockPosition dockPosition) => Items.Add(pane);

        public void RemoveFromParent() => (Parent as ItemsControl)?.Items.Remove(this);

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem is RadPane pane && this.ParentOfType<RadDocking>() is RadDocking docking) docking.ActivePane = pane;
        }
    }

    public class RadPane : RadTabItem
    {
        /// <summary>
        /// Setting Title here also overwrites Header, while in Telerik the two stay separate.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(RadPane),
            new PropertyMetadata(null, (d, e) => ((RadPane)d).Header = e.NewValue));

        public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.Register("IsHidden", typeof(bool), typeof(RadPane),
            new PropertyMetadata(false, OnIsHiddenChanged));

        public static readonly DependencyProperty ContextMenuTemplateProperty = DependencyProperty.Register("ContextMenuTemplate", typeof(DataTemplate), typeof(RadPane));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool IsHidden
        {
            get { return (bool)GetValue(IsHiddenProperty); }
            set { SetValue(IsHiddenProperty, value); }
        }

        public DataTemplate ContextMenuTemplate
        {
            get { return (DataTemplate)GetValue(ContextMenuTemplateProperty); }
            set { SetValue(ContextMenuTemplateProperty, value); }
        }

        public bool IsActive { get; internal set; }

        /// <summary>
        /// Always false, since this stub has no floating windows, unlike Telerik, where IsFloating
        /// is true for a pane in a tool window.
        /// </summary>
        public bool IsFloating => false;

        /// <summary>
        /// Neither flag is read here: the Close command binding closes any pane whatever
        /// CanUserClose says, and there is no pin button.
        /// </summary>
        public bool CanUserClose { get; set; } = true;

        public bool CanUserPin { get; set; } = true;

        public RadPaneGroup PaneGroup => ItemsControl.ItemsControlFromItemContainer(this) as RadPaneGroup ?? Parent as RadPaneGroup;

        public void RemoveFromParent() => PaneGroup?.Items.Remove(this);

        private static void OnIsHiddenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pane = (RadPane)d;
            pane.Visibility = (bool)e.NewValue ? Visibility.Collapsed : Visibility.Visible;
            if ((bool)e.NewValue) pane.ParentOfType<RadDocking>()?.OnPaneHidden(pane);
        }
    }

    public class RadDocumentPane : RadPane { }
}

namespace Telerik.Windows.Controls.Docking
{
    public enum DockPosition
    {
        Center,
        Left,
        Top,
        Right,
        Bottom,
    }

    public class ActivePangeChangedEventArgs : EventArgs
    {
        public ActivePangeChangedEventArgs(RadPane oldPane, RadPane newPane)
        {
            OldPane = oldPane;
            NewPane = newPane;
        }

        public RadPane OldPane { get; }

        public RadPane NewPane { get; }
    }

    public class StateChangeEventArgs : RoutedEventArgs
    {
        public StateChangeEventArgs(IEnumerable<RadPane> panes)
        {
            Panes = panes;
        }

        public IEnumerable<RadPane> Panes { get; }
    }

    public class PreviewShowCompassEventArgs : EventArgs
    {
        public RadPaneGroup TargetGroup { get; set; }

        public Compass Compass { get; } = new Compass();
    }

    public class Compass
    {
        public bool IsLeftIndicatorVisible { get; set; } = true;
        public bool IsRightIndicatorVisible { get; set; } = true;
        public bool IsTopIndicatorVisible { get; set; } = true;
        public bool IsBottomIndicatorVisible { get; set; } = true;
    }
}
