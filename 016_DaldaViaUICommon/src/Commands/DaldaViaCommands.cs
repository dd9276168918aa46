/*
 * Creates the application's routed commands once, in a static constructor, and exposes them as
 * static properties; the constructor also adds shortcuts to WPF's built-in zoom and New commands.
 * A RoutedUICommand holds only a name, display text and input gestures, so its handler must come
 * from a CommandBinding somewhere along the routed event path. Two properties instead hold
 * DelegateCommand instances that carry their own actions: one forces full garbage collections and
 * one turns on query logging. Every property is assigned the first time any member of the class is
 * touched, and the private setters keep any code outside the class from replacing them.
 */
using System.Windows.Input;
using DaldaVia.UI.Common.MouseWheel;
using PresentationNavigationCommands = System.Windows.Input.NavigationCommands;
using PresentationApplicationCommands = System.Windows.Input.ApplicationCommands;
using Telerik.Windows.Controls;


namespace DaldaVia.UI.Common.Commands
{
    using System.Windows;


    /// <summary>
    /// Every member is static, so code reaches the commands through the class name and never needs
    /// an instance.
    /// </summary>
    public class DaldaViaCommands
    {
        /// <summary>
        /// Runs once, before the first access to any static member. The gestures added to the
        /// built-in WPF commands therefore exist only after something has touched this class.
        /// Because this is a type initializer, an exception here, such as an invalid KeyGesture,
        /// makes every later access throw TypeInitializationException.
        /// </summary>
        static DaldaViaCommands()
        {
            // NavigationCommands.IncreaseZoom is a shared WPF instance, so these gestures apply
            // everywhere in the process. Key.OemPlus is the main-keyboard plus key and Key.Add is
            // the numeric-keypad plus key, which gives two keys for the same command.
            PresentationNavigationCommands.IncreaseZoom.InputGestures.Add(new KeyGesture(Key.OemPlus, ModifierKeys.Control));
            PresentationNavigationCommands.IncreaseZoom.InputGestures.Add(new KeyGesture(Key.Add, ModifierKeys.Control));
            // Holding Control and turning the wheel one step up maps to zoom in; the matching
            // DecreaseZoom entry maps a step down to zoom out.
            PresentationNavigationCommands.IncreaseZoom.InputGestures.Add(new MouseWheelGesture() { Modifiers = ModifierKeys.Control, MouseWheelAction = MouseWheelAction.WheelUp });
            
            // Mirrors the zoom-in set: OemMinus is the main-keyboard minus key and Subtract is the
            // keypad minus key.
            PresentationNavigationCommands.DecreaseZoom.InputGestures.Add(new KeyGesture(Key.OemMinus, ModifierKeys.Control));
            PresentationNavigationCommands.DecreaseZoom.InputGestures.Add(new KeyGesture(Key.Subtract, ModifierKeys.Control));
            PresentationNavigationCommands.DecreaseZoom.InputGestures.Add(new MouseWheelGesture() { Modifiers = ModifierKeys.Control, MouseWheelAction = MouseWheelAction.WheelDown });

            PresentationApplicationCommands.New.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Control));

            // The RoutedUICommand constructor takes the display text first and the name second.
            // Both are the same string here, and the owner type is this class.
            UpdateModel = new RoutedUICommand("UpdateModel", "UpdateModel", typeof(DaldaViaCommands));
            
            CloseTab = new RoutedUICommand("CloseTab", "CloseTab", typeof(DaldaViaCommands));
            
            Export = new RoutedUICommand("Export", "Export", typeof(DaldaViaCommands));
            
            ExportSelected = new RoutedUICommand("ExportSelected", "ExportSelected", typeof(DaldaViaCommands));

            QuickExport = new RoutedUICommand("QuickExport", "QuickExport", typeof(DaldaViaCommands));
            // Ctrl+E is the only shortcut among the export and import commands; Export,
            // ExportSelected and Import fire only from bound controls or from code.
            QuickExport.InputGestures.Add(new KeyGesture(Key.E, ModifierKeys.Control));

            Import = new RoutedUICommand("Import", "Import", typeof(DaldaViaCommands));

            Execute = new RoutedUICommand("Execute", "Execute", typeof(DaldaViaCommands));
            Execute.InputGestures.Add(new KeyGesture(Key.F5));
            
            ClearOutput = new RoutedUICommand("ClearOutput", "ClearOutput", typeof(DaldaViaCommands));
            // Ctrl+D is also given to SwitchToDayView.
            ClearOutput.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Control));

            GoToToday = new RoutedUICommand("GoToToday", "GoToToday", typeof(DaldaViaCommands));
            GoToToday.InputGestures.Add(new KeyGesture(Key.T, ModifierKeys.Control));

            GoToNextMonth = new RoutedUICommand("GoToNextMonth", "GoToNextMonth", typeof(DaldaViaCommands));
            // GoToNextMonth and NavigateForward both take Ctrl+N.
            GoToNextMonth.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control));

            NavigateForward = new RoutedUICommand("NavigateForward", "NavigateForward", typeof(DaldaViaCommands));
            NavigateForward.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control));
            // Alt+N is a second gesture, and only NavigateForward has it. NavigateBack repeats
            // this pattern with P.
            NavigateForward.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Alt));

            // GoToNextWeek and GoToNextDay get no gestures.
            GoToNextWeek = new RoutedUICommand("GoToNextWeek", "GoToNextWeek", typeof(DaldaViaCommands));
            // The name and the display text passed here are both "GoToNextDay".
            GoToNextDay = new RoutedUICommand("GoToNextDay", "GoToNextDay", typeof(DaldaViaCommands));
            GoToPreviousMonth = new RoutedUICommand("GoToPreviousMonth", "GoToPreviousMonth", typeof(DaldaViaCommands));
            // Ctrl+P is shared with NavigateBack, matching the Ctrl+N pair above.
            GoToPreviousMonth.InputGestures.Add(new KeyGesture(Key.P, ModifierKeys.Control));
            
            NavigateBack = new RoutedUICommand("NavigateBack", "NavigateBack", typeof(DaldaViaCommands));
            NavigateBack.InputGestures.Add(new KeyGesture(Key.P, ModifierKeys.Control));
            NavigateBack.InputGestures.Add(new KeyGesture(Key.P, ModifierKeys.Alt));

            GoToPreviousWeek = new RoutedUICommand("GoToPreviousWeek", "GoToPreviousWeek", typeof(DaldaViaCommands));
            // The name and the display text passed here are both "GoToPreviousDay".
            GoToPreviousDay = new RoutedUICommand("GoToPreviousDay", "GoToPreviousDay", typeof(DaldaViaCommands));

            AddTimesheet = new RoutedUICommand("AddTimesheet", "AddTimesheet", typeof(DaldaViaCommands));
            // A second owner of Ctrl+I, alongside ApplicationCommands.New.
            AddTimesheet.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Control));
            AddDurationTimesheet = new RoutedUICommand("AddDurationTimesheet", "AddDurationTimesheet", typeof(DaldaViaCommands));
            AddEntityObject = new RoutedUICommand("AddEntityObject", "AddEntityObject", typeof(DaldaViaCommands));

            EditTimesheet = new RoutedUICommand("EditTimesheet", "EditTimesheet", typeof(DaldaViaCommands));
            // Return and Delete pass KeyGesture's checks with ModifierKeys.None because they are
            // not letter or digit keys. A letter or digit needs Control, Alt or Windows, or the
            // constructor throws inside this type initializer.
            EditTimesheet.InputGestures.Add(new KeyGesture(Key.Return, ModifierKeys.None));
            EditEntityObject = new RoutedUICommand("EditEntityObject", "EditEntityObject", typeof(DaldaViaCommands));

            DeleteTimesheet = new RoutedUICommand("DeleteTimesheet", "DeleteTimesheet", typeof(DaldaViaCommands));
            // Only DeleteTimesheet gets the Delete key; DeleteItem has no gesture.
            DeleteTimesheet.InputGestures.Add(new KeyGesture(Key.Delete, ModifierKeys.None));
            DeleteItem = new RoutedUICommand("DeleteItem", "DeleteItem", typeof(DaldaViaCommands));


            Edit = new RoutedUICommand("Edit", "Edit", typeof(DaldaViaCommands));
            // Edit and EditTimesheet both answer plain Return.
            Edit.InputGestures.Add(new KeyGesture(Key.Return, ModifierKeys.None));

            // The display text "Edit Center" contains a space, but the name "EditCenter" does not.
            // Code that matches on RoutedCommand.Name must use the second argument.
            EditCenter = new RoutedUICommand("Edit Center", "EditCenter", typeof(DaldaViaCommands));
            EditCenter.InputGestures.Add(new KeyGesture(Key.Return, ModifierKeys.Control));

            EditRight = new RoutedUICommand("Edit Right", "EditRight", typeof(DaldaViaCommands));
            // Together with Edit and EditCenter, this splits the Return key by modifier: no
            // modifier, Control, and Alt.
            EditRight.InputGestures.Add(new KeyGesture(Key.Return, ModifierKeys.Alt));

            Clone = new RoutedUICommand("Clone", "Clone", typeof(DaldaViaCommands));
            // Ctrl+O is also given to ShowOptionsDialog below.
            Clone.InputGestures.Add(new KeyGesture(Key.O, ModifierKeys.Control));

            // The command's Name is "EditProfile", not the property name, and its text is "Edit
            // profile".
            EditSelectedFormattingProfile = new RoutedUICommand("Edit profile", "EditProfile", typeof(DaldaViaCommands));

            StartSignalTracker = new RoutedUICommand("StartSignalTracker", "StartSignalTracker", typeof(DaldaViaCommands));
            StopSignalTracker = new RoutedUICommand("StopSignalTracker", "StopSignalTracker", typeof(DaldaViaCommands));
            PauseSignalTrackers = new RoutedUICommand("PauseSignalTrackers", "PauseSignalTrackers", typeof(DaldaViaCommands));

            ShowOptionsDialog = new RoutedUICommand("ShowOptionsDialog", "ShowOptionsDialog", typeof(DaldaViaCommands));
            ShowOptionsDialog.InputGestures.Add(new KeyGesture(Key.O, ModifierKeys.Control));
            
            ShowSignalCleanupDialog = new RoutedUICommand("ShowSignalCleanupDialog", "ShowSignalCleanupDialog", typeof(DaldaViaCommands));

            StartSync = new RoutedUICommand("StartSync", "StartSync", typeof(DaldaViaCommands));
            ShowSyncDialog = new RoutedUICommand("ShowSyncDialog", "ShowSyncDialog", typeof(DaldaViaCommands));

            MoveUp = new RoutedUICommand("MoveUp", "MoveUp", typeof(DaldaViaCommands));
            MoveDown = new RoutedUICommand("MoveDown", "MoveDown", typeof(DaldaViaCommands));
            
            Exit = new RoutedUICommand("Exit", "Exit", typeof(DaldaViaCommands));

            // This command and InstallFeatures and UninstallFeatures are created as
            // RoutedUICommand but stored in ICommand properties. Callers that need the Text or
            // InputGestures members must cast.
            GetNewestVersion = new RoutedUICommand("GetNewestVersion", "GetNewestVersion", typeof(DaldaViaCommands));

            DoCleansing = new RoutedUICommand("DoCleansing", "DoCleansing", typeof(DaldaViaCommands));
            CheckBlobs = new RoutedUICommand("CheckBlobs", "CheckBlobs", typeof(DaldaViaCommands));
            FindUnreferencedBlobs = new RoutedUICommand("FindUnreferencedBlobs", "FindUnreferencedBlobs", typeof(DaldaViaCommands));

            InstallFeatures = new RoutedUICommand("InstallFeatures", "InstallFeatures", typeof(DaldaViaCommands));
            UninstallFeatures = new RoutedUICommand("UninstallFeatures", "UninstallFeatures", typeof(DaldaViaCommands));

            RefreshDay = new RoutedUICommand("RefreshDay", "RefreshDay", typeof(DaldaViaCommands));

            Refresh = new RoutedUICommand("Refresh", "Refresh", typeof(DaldaViaCommands));
            // ModifierKeys.None has the same effect as the one-argument form used for Execute.
            Refresh.InputGestures.Add(new KeyGesture(Key.F5, ModifierKeys.None));

            SwitchCalendarView = new RoutedUICommand("SwitchCalendarView", "SwitchCalendarView", typeof(DaldaViaCommands));
            SelectDayInCalendar = new RoutedUICommand("SelectDayInCalendar", "SelectDayInCalendar", typeof(DaldaViaCommands));

            SwitchToDayView = new RoutedUICommand("SwitchToDayView", "SwitchToDayView", typeof(DaldaViaCommands));
            // Ctrl+D, shared with ClearOutput.
            SwitchToDayView.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Control));
            
            SwitchToWorkWeekView = new RoutedUICommand("SwitchToWorkWeekView", "SwitchToWorkWeekView", typeof(DaldaViaCommands));
            // The calendar view switches use Control with D, R, W and M. SwitchCalendarView and
            // SelectDayInCalendar get no shortcut.
            SwitchToWorkWeekView.InputGestures.Add(new KeyGesture(Key.R, ModifierKeys.Control));
            
            SwitchToWeekView = new RoutedUICommand("SwitchToWeekView", "SwitchToWeekView", typeof(DaldaViaCommands));
            SwitchToWeekView.InputGestures.Add(new KeyGesture(Key.W, ModifierKeys.Control));
            
            SwitchToMonthView = new RoutedUICommand("SwitchToMonthView", "SwitchToMonthView", typeof(DaldaViaCommands));
            SwitchToMonthView.InputGestures.Add(new KeyGesture(Key.M, ModifierKeys.Control));

            ShowApplicationPart = new RoutedUICommand("Show Application Part", "ShowApplicationPart", typeof(DaldaViaCommands));

            ExecuteAction = new RoutedUICommand("Execute Action", "ExecuteAction", typeof(DaldaViaCommands));
            ExecuteViewAction = new RoutedUICommand("Execute View Action", "ExecuteViewAction", typeof(DaldaViaCommands));
            ExecuteActionCell = new RoutedUICommand("Execute Action Cell", "ExecuteActionCell", typeof(DaldaViaCommands));

            // This DelegateCommand runs its own action and needs no CommandBinding. The lambda
            // ignores its parameter o.
            RunFullGarbageCollection = new DelegateCommand((o) =>
            {
                // 1073741824 bytes is 2^30, or 1 GiB. Reporting it as unmanaged memory pressure
                // makes the collector weigh the heap as that much larger, which pushes it toward
                // collecting.
                System.GC.AddMemoryPressure(1073741824);
                System.GC.Collect();
                System.GC.WaitForFullGCComplete();

                // The first Collect finds finalizable objects but only queues their finalizers.
                // Waiting for those finalizers and then collecting generation 2 again reclaims the
                // objects themselves.
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect(2);
                // Removes exactly the amount added above so the extra pressure does not stay in
                // effect. If either value changes, the other must change with it.
                System.GC.RemoveMemoryPressure(1073741824);
            });

            // A second DelegateCommand that changes a setting on the data layer instead of raising
            // a routed command.
            EnableFullTSQLDump = new DelegateCommand((o) =>
            {
                // With no application server, or one that is not yet initialized, the command does
                // nothing and reports nothing.
                if (DataContextConnections.ApplicationServer != null)
                {
                    if (DataContextConnections.ApplicationServer.Initialized)
                    {
                        // Nothing in this class clears the flag again, and running the command a
                        // second time just sets it again.
                        DataContextConnections.ApplicationServer.FullDataContext.DbClient.DumpFullQueryToLog = true;
                    }
                }
            });

            RefreshModel = new RoutedUICommand("RefreshModel", "RefreshModel", typeof(DaldaViaCommands));
            
            CopyDataFeed = new RoutedUICommand("CopyDataFeed", "CopyDataFeed", typeof(DaldaViaCommands));

            Copy = new RoutedUICommand("Copy", "Copy", typeof(DaldaViaCommands));
            // This command is separate from WPF's ApplicationCommands.Copy, which also uses
            // Ctrl+C. Handlers bound to one command do not receive the other. Ctrl+Insert is an
            // additional gesture for copy.
            Copy.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control));
            Copy.InputGestures.Add(new KeyGesture(Key.Insert, ModifierKeys.Control));

            Paste = new RoutedUICommand("Paste", "Paste", typeof(DaldaViaCommands));
            Paste.InputGestures.Add(new KeyGesture(Key.V, ModifierKeys.Control));
            // Shift+Insert is an additional gesture for paste, as Ctrl+Insert is for copy.
            Paste.InputGestures.Add(new KeyGesture(Key.Insert, ModifierKeys.Shift));

            PasteAndKeepTime = new RoutedUICommand("PasteAndKeepTime", "PasteAndKeepTime", typeof(DaldaViaCommands));
            // Ctrl+B keeps pasting-while-keeping-time apart from the plain Paste gestures.
            PasteAndKeepTime.InputGestures.Add(new KeyGesture(Key.B, ModifierKeys.Control));

            SaveTimesheetAsTemplate = new RoutedUICommand("SaveTimesheetAsTemplate", "SaveTimesheetAsTemplate", typeof(DaldaViaCommands));

            ClearSelectedTemplate = new RoutedUICommand("ClearSelectedTemplate", "ClearSelectedTemplate", typeof(DaldaViaCommands));
            // Escape is accepted without a modifier because it is not a letter or digit key.
            ClearSelectedTemplate.InputGestures.Add(new KeyGesture(Key.Escape));

            CreateTimesheetByTemplate = new RoutedUICommand("CreateTimesheetByTemplate", "CreateTimesheetByTemplate", typeof(DaldaViaCommands));

            ExpandAllGroups = new RoutedUICommand("ExpandAllGroups", "ExpandAllGroups", typeof(DaldaViaCommands));

            CollapseAllGroups = new RoutedUICommand("CollapseAllGroups", "CollapseAllGroups", typeof(DaldaViaCommands));

            SaveListAsExcel = new RoutedUICommand("SaveListAsExcel", "SaveListAsExcel", typeof(DaldaViaCommands));

            SaveListAsPdf = new RoutedUICommand("SaveListAsPdf", "SaveListAsPdf", typeof(DaldaViaCommands));

            SaveListAsWord = new RoutedUICommand("SaveListAsWord", "SaveListAsWord", typeof(DaldaViaCommands));

            DownloadRDL = new RoutedUICommand("DownloadRDL", "DownloadRDL", typeof(DaldaViaCommands));

            UploadNewRDL = new RoutedUICommand("UploadNewRDL", "UploadNewRDL", typeof(DaldaViaCommands));

            // This and the reporting-view commands below get no gestures; only bound controls or
            // code can raise them.
            SwitchViewCommand = new RoutedUICommand("SwitchViewCommand", "SwitchViewCommand", typeof(DaldaViaCommands));

            SaveReportCommand = new RoutedUICommand("SaveReportCommand", "SaveReportCommand", typeof(DaldaViaCommands));

            AddReportingServicesViewFromFileCommand = new RoutedUICommand("AddReportingServicesViewFromFileCommand", "AddReportingServicesViewFromFileCommand", typeof(DaldaViaCommands));

            RemoveReportingServicesViewFromFileCommand = new RoutedUICommand("RemoveReportingServicesViewFromFileCommand", "RemoveReportingServicesViewFromFileCommand", typeof(DaldaViaCommands));

            RemoveReportingServicesViewFromDatabaseCommand = new RoutedUICommand("RemoveReportingServicesViewFromDatabaseCommand", "RemoveReportingServicesViewFromDatabaseCommand", typeof(DaldaViaCommands));

            EditReportingServicesViewCommand = new RoutedUICommand("EditReportingServicesViewCommand", "EditReportingServicesViewCommand", typeof(DaldaViaCommands));

            ToggleFilterContent = new RoutedUICommand("ToggleFilterContent", "ToggleFilterContent", typeof(DaldaViaCommands));
            // Ctrl+T is shared with GoToToday.
            ToggleFilterContent.InputGestures.Add(new KeyGesture(Key.T, ModifierKeys.Control));
        }

        /// <summary>
        /// The private setter means only this class assigns the property. The static constructor
        /// has set it before any getter can return.
        /// </summary>
        public static RoutedUICommand UpdateModel
        {
            get;
            private set;
        }
        public static RoutedUICommand CloseTab
        {
            get;
            private set;
        }

        public static RoutedUICommand Export
        {
            get;
            private set;
        }

        public static RoutedUICommand ExportSelected
        {
            get;
            private set;
        }

        public static RoutedUICommand QuickExport
        {
            get;
            private set;
        }

        public static RoutedUICommand Import
        {
            get;
            private set;
        }

        public static RoutedUICommand Execute
        {
            get;
            private set;
        }

        public static RoutedUICommand ClearOutput 
        {
            get;
            private set;
        }

        /// <summary>
        /// The navigation properties use the single-line auto-property form; they behave the same
        /// as the expanded ones.
        /// </summary>
        public static RoutedUICommand GoToToday { get; private set; }

        public static RoutedUICommand GoToNextMonth { get; private set; }

        public static RoutedUICommand GoToNextWeek { get; private set; }

        public static RoutedUICommand GoToNextDay { get; private set; }

        public static RoutedUICommand GoToPreviousMonth { get; private set; }

        public static RoutedUICommand GoToPreviousWeek { get; private set; }

        public static RoutedUICommand GoToPreviousDay { get; private set; }

        public static RoutedUICommand NavigateBack { get; private set; }

        public static RoutedUICommand NavigateForward { get; private set; }

        public static RoutedUICommand AddTimesheet
        {
            get;
            private set;
        }

        public static RoutedUICommand AddDurationTimesheet
        {
            get;
            private set;
        }

        public static RoutedUICommand AddEntityObject
        {
            get;
            private set;
        }

        public static RoutedUICommand EditTimesheet
        {
            get;
            private set;
        }

        public static RoutedUICommand EditEntityObject
        {
            get;
            private set;
        }

        public static RoutedUICommand DeleteTimesheet
        {
            get;
            private set;
        }

        public static RoutedUICommand Edit
        {
            get;
            private set;
        }

        public static RoutedUICommand EditCenter
        {
            get;
            private set;
        }

        public static RoutedUICommand EditRight
        {
            get;
            private set;
        }

        public static RoutedUICommand Clone
        {
            get;
            private set;
        }

        /// <summary>
        /// The property name differs from the command's Name, "EditProfile", set in the
        /// constructor.
        /// </summary>
        public static RoutedUICommand EditSelectedFormattingProfile
        {
            get;
            private set;
        }

        public static RoutedUICommand StartSignalTracker
        {
            get;
            private set;
        }

        public static RoutedUICommand StopSignalTracker
        {
            get;
            private set;
        }

        public static RoutedUICommand PauseSignalTrackers
        {
            get;
            private set;
        }

        public static RoutedUICommand ShowOptionsDialog
        {
            get;
            private set;
        }

        public static RoutedUICommand ShowSignalCleanupDialog
        {
            get;
            private set;
        }

        public static RoutedUICommand StartSync
        {
            get;
            private set;
        }

        public static RoutedUICommand ShowSyncDialog
        {
            get;
            private set;
        }

        public static RoutedUICommand MoveUp
        {
            get;
            private set;
        }

        public static RoutedUICommand MoveDown
        {
            get;
            private set;
        }

        public static RoutedUICommand Exit
        {
            get;
            private set;
        }

        public static RoutedUICommand CheckBlobs
        {
            get;
            private set;
        }

        public static RoutedUICommand DoCleansing
        {
            get;
            private set;
        }

        public static RoutedUICommand FindUnreferencedBlobs
        {
            get;
            private set;
        }

        public static RoutedUICommand RefreshDay
        {
            get;
            private set;
        }

        public static RoutedUICommand Refresh
        {
            get;
            private set;
        }

        public static RoutedUICommand SelectDayInCalendar
        {
            get;
            private set;
        }

        public static RoutedUICommand SwitchCalendarView
        {
            get;
            private set;
        }

        public static RoutedUICommand SwitchToDayView
        {
            get;
            private set;
        }

        public static RoutedUICommand SwitchToWorkWeekView
        {
            get;
            private set;
        }

        public static RoutedUICommand SwitchToWeekView
        {
            get;
            private set;
        }

        public static RoutedUICommand SwitchToMonthView
        {
            get;
            private set;
        }

        /// <summary>
        /// Unlike DeleteTimesheet, this command has no keyboard gesture.
        /// </summary>
        public static RoutedUICommand DeleteItem
        {
            get;
            private set;
        }     

        public static RoutedUICommand ShowApplicationPart
        {
            get;
            private set;
        }

        public static RoutedUICommand ExecuteAction
        {
            get;
            private set;
        }

        public static RoutedUICommand ExecuteViewAction
        {
            get;
            private set;
        }

        public static RoutedUICommand ExecuteActionCell
        {
            get;
            private set;
        }

        /// <summary>
        /// Typed ICommand, although the constructor stores a RoutedUICommand here.
        /// </summary>
        public static ICommand GetNewestVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds a DelegateCommand, which is why the type is ICommand rather than RoutedUICommand.
        /// </summary>
        public static ICommand RunFullGarbageCollection
        {
            get;
            private set;
        }

        /// <summary>
        /// Only has an effect once the application server exists and is initialized when the
        /// command runs.
        /// </summary>
        public static ICommand EnableFullTSQLDump
        {
            get;
            private set;
        }

        public static ICommand InstallFeatures
        {
            get;
            private set;
        }

        public static ICommand UninstallFeatures
        {
            get;
            private set;
        }

        public static RoutedUICommand RefreshModel
        {
            get;
            private set;
        }

        public static RoutedUICommand CopyDataFeed
        {
            get;
            private set;
        }

        /// <summary>
        /// Has two gestures, Ctrl+C and Ctrl+Insert, and is independent of
        /// ApplicationCommands.Copy.
        /// </summary>
        public static RoutedUICommand Copy
        {
            get;
            private set;
        }

        public static RoutedUICommand Paste
        {
            get;
            private set;
        }

        public static RoutedUICommand PasteAndKeepTime
        {
            get;
            private set;
        }

        public static RoutedUICommand SaveTimesheetAsTemplate
        {
            get;
            private set;
        }

        public static RoutedUICommand ClearSelectedTemplate
        {
            get;
            private set;
        }

        public static RoutedUICommand CreateTimesheetByTemplate
        {
            get;
            private set;
        }

        public static RoutedUICommand ExpandAllGroups
        {
            get;
            private set;
        }

        public static RoutedUICommand CollapseAllGroups
        {
            get;
            private set;
        }

        public static RoutedUICommand SaveListAsPdf
        {
            get;
            private set;
        }

        public static RoutedUICommand SaveListAsWord
        {
            get;
            private set;
        }

        public static RoutedUICommand SaveListAsExcel
        {
            get;
            private set;
        }

        public static RoutedUICommand DownloadRDL
        {
            get;
            private set;
        }

        public static RoutedUICommand UploadNewRDL
        {
            get;
            private set;
        }

        /// <summary>
        /// The Command suffix is part of both this property's name and the command name string it
        /// carries.
        /// </summary>
        public static RoutedUICommand SwitchViewCommand { get; private set; }

        public static RoutedUICommand SaveReportCommand { get; private set; }

        public static RoutedUICommand AddReportingServicesViewFromFileCommand { get; private set; }

        public static RoutedUICommand RemoveReportingServicesViewFromFileCommand { get; private set; }

        public static RoutedUICommand RemoveReportingServicesViewFromDatabaseCommand { get; private set; }

        public static RoutedUICommand EditReportingServicesViewCommand { get; private set; }

        /// <summary>
        /// Shares Ctrl+T with GoToToday, so the active CommandBindings decide which command the
        /// shortcut raises.
        /// </summary>
        public static RoutedUICommand ToggleFilterContent { get; private set; }
    }
}
