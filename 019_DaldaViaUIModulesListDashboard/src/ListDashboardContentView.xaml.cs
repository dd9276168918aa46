/*
 * Hosts the docking area where each configured list is shown as a document pane, and keeps each
 * pane's filter in step with the shared filter form. The filter view model arrives through
 * ContentViewModel. Its ApplyFilter event rebuilds the panes only after the connection has
 * changed, then copies the filter values into every list. Pane activation is reported back to the
 * model. The docking layout is saved to user settings after each settled layout change, and
 * restored from there before panes are added.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Xml.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.ModelEntityControls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace DaldaVia.UI.Modules.ListDashboard
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ListDashboardContentView : ModuleView
    {
        internal ListDashboardModule module;

        public ListDashboardContentView()
        {
            InitializeComponent();
            this.DockSite.ActivePaneChanged += (sender, e) =>
            {
                if (this.ContentViewModel != null)
                {
                    // Content that is not a NamedList, or no active pane at all, sets ActiveList
                    // to null.
                    this.ContentViewModel.ActiveList = e.NewPane != null ? e.NewPane.Content as NamedList : null;
                }
            };
            this.DockSite.LayoutChangeEnded += (sender, e) =>
            {
                // Nothing is saved while any pane floats, so a stored layout never holds floating
                // panes; the next change made with everything docked saves it.
                if (!this.DockSite.Panes.Any(p => p.IsFloating))
                {
                    // After a drag and drop operation, save the layout of the DockSite.
                    using (MemoryStream ms = new MemoryStream())
                    {
                        this.DockSite.SaveLayout(ms);
                        // SaveLayout leaves the stream at its end, so it is rewound before
                        // XElement.Load reads it back.
                        ms.Seek(0, SeekOrigin.Begin);
                        XElement layout = XElement.Load(ms);
                        // save layout as current user setting
                        DaldaViaApplication.Current.ApplicationSettings.ListDashboardDockingLayout = layout.ToString();
                    }
                }
            };
        }

        private ListDashboardViewModel contentViewModel;
        public ListDashboardViewModel ContentViewModel
        {
            get
            {
                return this.contentViewModel;
            }
            set
            {
                this.contentViewModel = value;
                // Handlers attach to whichever model is assigned. A connection change marks the
                // panes stale, so the next ApplyFilter rebuilds them with the new connection.
                this.ContentViewModel.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "SelectedDataContextConnection")
                    {
                        listsLoaded = false;
                    }
                };
                this.ContentViewModel.ApplyFilter += (sender, e) =>
                {
                    LoadLists();
                    // This runs after LoadLists, so new lists are covered too. A list whose filter
                    // form does not exist yet is skipped here and handled again by
                    // NamedList_Loaded.
                    this.DockSite.ChildrenOfType<NamedList>().ToList().ForEach(list =>
                    {
                        SetListParameters(list);
                    });
                };
            }
        }

        private bool listsLoaded;
        /// <summary>
        /// Closes each existing list and empties every pane group. It then restores the saved
        /// layout and adds one pane per configured entry, so the restored layout can supply titled
        /// panes that AddPane reuses. The flag keeps repeated filter applications from rebuilding
        /// panes on the same connection.
        /// </summary>
        private void LoadLists()
        {
            if (!listsLoaded)
            {
                this.DockSite.ChildrenOfType<RadPaneGroup>().ToList().ForEach(paneGroup =>
                {
                    paneGroup.EnumeratePanes().ToList().ForEach(pane =>
                    {
                        if (pane.Content is NamedList oldList)
                        {
                            oldList?.OnClosed();
                        }
                    });
                    paneGroup.Items.Clear();
                });
                LoadRadDockingLayout();
                ContentViewModel.Configuration.Lists.ToList().ForEach(list =>
                {
                    var namedList = new NamedList()
                    {
                        DataContextConnection = ContentViewModel.SelectedDataContextConnection,
                        ListName = list.ListName,
                        ShowFilter = false,
                        Margin = new Thickness(20),
                    };
                    // Example: Header null and ListName "Orders" give "Orders". A header "=expr"
                    // evaluates "expr" against the connection's environment and uses the resulting
                    // string as the title.
                    var header = list.Header ?? list.ListName ?? string.Empty;
                    if (header.StartsWith("="))
                    {
                        header = ExpressionCompiler.Evaluate<string>(header.Substring(1), ContentViewModel.SelectedDataContextConnection.DataContext.Environment);
                    }
                    AddPane(header, namedList);
                    // SetListParameters detaches this handler once it has copied the filter
                    // values.
                    namedList.Loaded += NamedList_Loaded;
                });
                listsLoaded = true;
            }
        }

        private void NamedList_Loaded(object sender, RoutedEventArgs e)
        {
            SetListParameters(sender as NamedList);
            UpdateBorders();
        }

        /// <summary>
        /// Acts only when DocumentHost is a RadSplitContainer. A pane whose title equals the
        /// header, for example one restored from the layout, just receives the new list. Otherwise
        /// a new pane that cannot be closed is added to the last pane group; without any pane
        /// group, no pane is added.
        /// </summary>
        private void AddPane(string header, NamedList namedList)
        {
            RadDocumentPane documentPane = null;
            RadSplitContainer radSplitContainer = this.DockSite.DocumentHost as RadSplitContainer;
            if (radSplitContainer != null)
            {
                documentPane = radSplitContainer.EnumeratePanes().FirstOrDefault(p => p.Title.Equals(header)) as RadDocumentPane;
                if (documentPane == null)
                {
                    documentPane = new RadDocumentPane()
                    {
                        Title = header,
                        Content = namedList,
                        CanUserClose = false,
                    };
                    var paneGroup = radSplitContainer.ChildrenOfType<RadPaneGroup>().LastOrDefault();
                    paneGroup?.AddItem(documentPane, DockPosition.Left);
                    var currentPane = documentPane;
                    // Once a pane is floating and the left button is up (the drag has finished),
                    // the main window is reactivated through the dispatcher, after the current
                    // layout pass.
                    documentPane.LayoutUpdated += (sender, e) =>
                    {
                        if (currentPane.IsFloating && Mouse.LeftButton != MouseButtonState.Pressed)
                        {
                            Dispatcher.BeginInvoke(new Action(() => {
                                Application.Current.MainWindow.Activate();
                            }));
                        }
                    };
                }
                else
                {
                    documentPane.Content = namedList;
                }
            }
        }

        /// <summary>
        /// Copies into the list's filter entity every property and relation value of the shared
        /// filter entity that has a matching name on the list's side. It then refreshes the filter
        /// and reloads the data. Names present on only one side are ignored. If either form is not
        /// found yet, nothing changes and the Loaded handler stays attached, so the copy is retried
        /// on load.
        /// </summary>
        private void SetListParameters(NamedList list)
        {
            var listFilter = list.ChildrenOfType<FilterForm>().FirstOrDefault();
            var filter = ContentViewModel.FilterList.ChildrenOfType<FilterForm>().FirstOrDefault();
            if (listFilter != null && filter != null)
            {
                var filterEntity = filter.EntityObject;
                var listFilterEntity = listFilter.EntityObject;
                filterEntity.Entity.Properties.ToList().ForEach(property =>
                {
                    if (listFilterEntity.Entity.Properties.Contains(property.Name))
                    {
                        listFilterEntity.SetMember(property.Name, filterEntity.GetMember(property.Name));
                    }
                });
                filterEntity.Entity.Relations.ToList().ForEach(relation =>
                {
                    if (listFilterEntity.Entity.Relations.Contains(relation.Name))
                    {
                        listFilterEntity.SetMember(relation.Name, filterEntity.GetMember(relation.Name));
                    }
                });
                listFilter.UpdateFilter();
                list.ReloadData(false);
                list.Loaded -= NamedList_Loaded;
            }
        }

        private bool radDockingLayoutFixed;
        private void LoadRadDockingLayout()
        {
            // load the layout from the user settings
            string dockingLayout = DaldaViaApplication.Current.ApplicationSettings.ListDashboardDockingLayout;
            if (!string.IsNullOrEmpty(dockingLayout))
            {
                try
                {
                    // LoadLayout reads from a stream, so the stored string is turned into UTF-8
                    // bytes and the stream is rewound. A layout that fails to load is logged, and
                    // the panes are still added afterwards.
                    byte[] dockingLayoutBytes = Encoding.UTF8.GetBytes(dockingLayout);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        ms.Write(dockingLayoutBytes, 0, dockingLayoutBytes.Length);
                        ms.Seek(0, SeekOrigin.Begin);
                        this.DockSite.LoadLayout(ms);
                    }
                }
                catch (Exception ex)
                {
                    DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Error, ex);
                }
            }
            radDockingLayoutFixed = false;
        }

        private void UpdateBorders()
        {
            // Every rectangle whose stroke converts to exactly that ARGB string is made visible at
            // thickness 4 and opacity 0.3.
            this.DockSite.ChildrenOfType<Rectangle>().ToList().Where( r=>r.Stroke != null && r.Stroke.ToString().Equals("#FF25A0DA") ).ToList().ForEach(r =>
            {
                r.StrokeThickness = 4;
                r.Opacity = 0.3;
                r.Visibility = Visibility.Visible;
            });
        }
    }
}
