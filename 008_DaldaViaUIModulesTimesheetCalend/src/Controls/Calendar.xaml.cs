/*
 * Drives a WPF timesheet calendar control that shows month, week, work-week and day layouts over
 * one view model. The constructor takes the view model from the composition catalog, makes it the
 * DataContext and wires command, tooltip and focus handlers. The Loaded handler then builds the
 * grid cells once, restores the scroll position and hooks zoom and key handlers. View-model
 * property changes call LoadMonth and LoadDays, which hand Day objects to fixed arrays of
 * ContentControls, and UpdateColumnWidths, which narrows or widens day columns. Moving, resizing
 * and copying timesheets run as a press, move and release sequence that shares the drag fields and
 * ends in EndDragAndDrop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Composition;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using Telerik.Windows.Controls;
using DaldaVia.Data;
using System.Globalization;
using DaldaVia.Data.DataModel;
using DaldaVia.Programmability;
using DaldaVia.Data.Scripting;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using System.Threading;
using DaldaVia.Common;
using System.Windows.Media;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    /// <summary>
    /// Interaction logic for Calendar.xaml
    /// </summary>
    public partial class Calendar : UserControl
    {
        /// <summary>
        /// Smallest gap between two presses on a timesheet grid for the second press to arm a new
        /// drag. A press within 300 ms of the previous one cancels any drag instead, so a double
        /// click never starts a move.
        /// </summary>
        private static TimeSpan doubleClickThreshold = TimeSpan.FromMilliseconds(300);
        /// <summary>
        /// Floor width for every day column, and the exact width of columns pinned narrow in day
        /// and work-week views, where it is used as both MinWidth and MaxWidth.
        /// </summary>
        private static int minColumnWidth = 30;

        /// <summary>
        /// One cell per day of the month grid, six week rows by seven weekday columns. The index is
        /// Day.MonthIndex, which CreateCalendarLayout maps to grid column index % 7 and grid row
        /// index / 7 + 1. For example, index 9 lands in row 2, column 2.
        /// </summary>
        private ContentControl[] monthContent = new ContentControl[42];
        /// <summary>
        /// Seven week-view cells in WeekGrid, indexed by Day.MonthIndex % 7 like the month columns.
        /// Each sits in grid column index + 1, because column 0 is kept as wide as the hour labels.
        /// </summary>
        private ContentControl[] weekContent = new ContentControl[7];
        /// <summary>
        /// Cells parallel to weekContent for the core-time strip in WeekCoreTimeGrid.
        /// </summary>
        private ContentControl[] weekCoreTimeContent = new ContentControl[7];
        /// <summary>
        /// Cells parallel to weekContent for the day headers, placed in row 1 of WeekHeaderGrid.
        /// </summary>
        private ContentControl[] weekHeaderContent = new ContentControl[7];
        /// <summary>
        /// Cells parallel to weekContent for the duration-timesheet row. Unlike the other week
        /// cells they react to button presses and go through Content_MouseDown.
        /// </summary>
        private ContentControl[] weekDurationTimesheetsContent = new ContentControl[7];
        /// <summary>
        /// Time of the previous left press on a timesheet grid, compared with doubleClickThreshold
        /// on the next press.
        /// </summary>
        private DateTime lastClick;
        /// <summary>
        /// Time of the most recent press handled by Content_MouseDown.
        /// </summary>
        private DateTime lastContentClick;

        private TimesheetCalendarViewModel viewModel;
        /// <summary>
        /// Makes Calendar_Loaded do its work only once. Without it, a later Loaded event would add
        /// a second set of grid children and attach every handler again.
        /// </summary>
        private bool loaded;

        /// <summary>
        /// Monday of the week last pushed into the week cells. LoadDays skips refilling them while
        /// the selected day stays in this week and the month has not been reloaded.
        /// </summary>
        private DateTime lastSelectedWeek;
        /// <summary>
        /// Set by LoadMonth so that the next LoadDays refills the week cells even when the Monday
        /// is unchanged, because the month's Day objects may differ.
        /// </summary>
        private bool monthHasChanged;

        // Drag and Drop
        private Point mousePositionToTimesheet;
        /// <summary>
        /// Press position relative to DragDropCanvas. A later move of more than 1 unit from it
        /// (|dx| + |dy|) turns the press into a drag, and together with mousePositionToTimesheet it
        /// places the floating copy.
        /// </summary>
        private Point mousePositionToCanvas;
        
        /// <summary>
        /// True from an armed press on a timesheet until EndDragAndDrop. It gates move handling and
        /// the copy indicator on key events.
        /// </summary>
        private bool mouseIsPressed;
        /// <summary>
        /// Becomes true only after the pointer moves following a press. The release handler commits
        /// changes only when it is set, so a plain click on a timesheet changes nothing.
        /// </summary>
        private bool dragDropInitialized;
        /// <summary>
        /// The timesheet Grid being dragged. It holds mouse capture and is dimmed to 0.6 opacity
        /// during the drag, and EndDragAndDrop undoes both but leaves the reference in place.
        /// </summary>
        private Grid selectedGrid;
        /// <summary>
        /// Set when the press lands on a border showing the SizeNS cursor. A press within 5 units
        /// of its top sets resizeUp (changes the start); a press lower sets resizeDown (changes the
        /// end). Both are false for a plain move.
        /// </summary>
        private bool resizeUp;
        private bool resizeDown;
        /// <summary>
        /// Canvas top of the timesheet when the drag started. During a top resize the height
        /// becomes the original height plus how far the top rose. For example, with top 100 and
        /// height 60, dragging the top to 80 gives 60 - 80 + 100 = 80.
        /// </summary>
        private double resizeUpInitialTop;
       
        public Calendar()
        {
            viewModel = CompositionCatalog.Current.GetExportedValue<TimesheetCalendarViewModel>();
            DataContext = viewModel;
            // Added as a resource before InitializeComponent so that markup referring to this key
            // finds it while the XAML is parsed.
            Resources.Add("TimesheetCalendarViewModel", viewModel);
            InitializeComponent();
            Loaded += Calendar_Loaded;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            // Applied once here so the day columns have limits before any CalendarViewMode change
            // notification arrives.
            UpdateColumnWidths();
            // Gives the tooltip explicit Canvas coordinates. The unset default is NaN, and a NaN
            // difference never exceeds the move threshold in the MouseMove handler, so the tooltip
            // would never be positioned.
            TooltipBorder.SetValue(Canvas.LeftProperty, 0d);
            TooltipBorder.SetValue(Canvas.TopProperty, 0d);

            // Routes the shared ExecuteAction command to the view model, passing the parameter as
            // an action name, or null when it is not a string. CanExecute is marked handled so the
            // query does not bubble to ancestors.
            var commandBinding = new CommandBinding(DaldaViaCommands.ExecuteAction, 
                (o, e) => {
                    ViewModel.ExecuteAction(e.Parameter as string); 
                },
                (o, e) => {
                    e.CanExecute = ViewModel.CanExecuteAction(e.Parameter as string);
                    e.Handled = true;
                });
            CommandBindingHelper.AddCommandBinding(this, commandBinding);
            
            // In day view, hovering over point signals shows a tooltip that lists every
            // SignalContainer under the pointer for the selected day, ordered by begin time. In
            // every other view the tooltip is hidden and the canvas stops taking hits.
            MouseMove += (sender, e) =>
            {
                if (viewModel.CalendarViewMode == CalendarViewMode.Day)
                {
                    // Hit-tests at the pointer and keeps only elements whose DataContext is a
                    // SignalContainer that begins on the selected day.
                    var signalContainers = this.GetElementsAtPointOfType<PointSignalContainer>(e.GetPosition(this))
                        .Where(p => p.DataContext is SignalContainer)
                        .Select(p => p.DataContext as SignalContainer)
                        .Where(s => s.BeginTime.Date == viewModel.SelectedDay)
                        .OrderBy(s => s.BeginTime);

                    // Each signal is shown with a template found in RootGrid resources under its
                    // runtime type name plus "ToolTipTemplate". The query is deferred, so it runs
                    // again for Count() and again when the ItemsControl enumerates it.
                    var items = signalContainers.Select(s => new ContentControl
                    {
                        Content = s.Signal,
                        ContentTemplate = (DataTemplate)RootGrid.Resources[s.Signal.GetType().Name + "ToolTipTemplate"]
                    });

                    // The position is relative to the tooltip itself, so negative values or values
                    // beyond its size mean the pointer is outside it. The tooltip is hidden only
                    // once the pointer leaves a further 20-unit margin.
                    Point mousePos = e.GetPosition(TooltipBorder);
                    int distance = 20;

                    if (items.Count() > 0)
                    {
                        // The tooltip is refreshed when it is hidden, or when the pointer is at or
                        // left of its left edge (X under 5). Otherwise it keeps its position and
                        // content while the pointer stays inside the margin.
                        if (mousePos.X < 5 || TooltipBorder.Visibility == Visibility.Collapsed)
                        {
                            Point newPos = e.GetPosition(DragDropCanvas);
                            TooltipBorder.Visibility = Visibility.Visible;
                            
                            ((ItemsControl)((ScrollViewer)TooltipBorder.Child).Content).ItemsSource = items;
                            
                            // Moves the tooltip only when the new anchor is more than 15 units
                            // away horizontally or more than 10 vertically, so small pointer moves
                            // leave it where it is.
                            if (Math.Abs((double)TooltipBorder.GetValue(Canvas.LeftProperty) - newPos.X) > 15 || Math.Abs((double)TooltipBorder.GetValue(Canvas.TopProperty) - newPos.Y) > 10)
                            {
                                // Keeps the tooltip at least 80 high and 300 wide. If the space to
                                // the canvas bottom or right edge, less a 10 or 15 margin, is
                                // smaller, the tooltip shifts up or left by the shortfall. For
                                // example, with canvas height 500 and pointer Y 450, maxHeight is
                                // 40, so top becomes 450 - 40 = 410 and maxHeight becomes 80.
                                int minHeight = 80;
                                double maxHeight = DragDropCanvas.ActualHeight - newPos.Y - 10;
                                int minWidth = 300;
                                double maxWidth = DragDropCanvas.ActualWidth - newPos.X - 15;

                                double top = newPos.Y;
                                double left = newPos.X;

                                if (maxHeight < minHeight)
                                {
                                    top -= minHeight - maxHeight;
                                    maxHeight = minHeight;
                                }

                                if (maxWidth < minWidth)
                                {
                                    left -= minWidth - maxWidth;
                                    maxWidth = minWidth;
                                }

                                TooltipBorder.SetValue(Canvas.LeftProperty, left);
                                TooltipBorder.SetValue(Canvas.TopProperty, top);

                                TooltipBorder.MaxWidth = maxWidth;
                                TooltipBorder.MinWidth = minWidth;
                                TooltipBorder.MaxHeight = maxHeight;
                                TooltipBorder.MinHeight = minHeight;
                            }
                            // The canvas takes hits only while the tooltip is visible, so the
                            // tooltip can receive the mouse. Every hide path turns hits off again
                            // so the calendar below gets the input.
                            DragDropCanvas.IsHitTestVisible = true;
                        }
                        else if (mousePos.X < -distance || mousePos.Y < -distance || mousePos.X > TooltipBorder.ActualWidth + distance || mousePos.Y > TooltipBorder.ActualHeight + distance)
                        {
                            // Signals are under the pointer but it has left the tooltip and its
                            // margin, so the tooltip is hidden.
                            TooltipBorder.Visibility = Visibility.Collapsed;
                            DragDropCanvas.IsHitTestVisible = false;
                        }
                    }
                    else if (mousePos.X < -distance || mousePos.Y < -distance || mousePos.X > TooltipBorder.ActualWidth + distance || mousePos.Y > TooltipBorder.ActualHeight + distance)
                    {
                        // No signals are under the pointer and it is outside the tooltip margin.
                        // While inside the margin, the tooltip keeps its current state even with
                        // nothing below.
                        TooltipBorder.Visibility = Visibility.Collapsed;
                        DragDropCanvas.IsHitTestVisible = false;
                    }
                }
                else
                {
                    TooltipBorder.Visibility = Visibility.Collapsed;
                    DragDropCanvas.IsHitTestVisible = false;
                }
            };

            // Any left release makes the control focusable and focuses it, so keyboard input and
            // the routed ExecuteAction command are directed here.
            MouseLeftButtonUp += (sender, e) =>
            {
                Focusable = true;
                Focus();
            };
        }

        public TimesheetCalendarViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
        }

        /// <summary>
        /// Chooses the template for the floating drag copy. Month view always uses the month
        /// template. Otherwise a timesheet whose APP_IsDurationTimesheet member is true gets the
        /// duration template, and all others get the normal one. A null container gives empty
        /// content with the normal template outside month view.
        /// </summary>
        internal void SetDragDropContent(TimesheetContainer container)
        {
            if (viewModel.CalendarViewMode == CalendarViewMode.Month)
            {
                DragDropContent.ContentTemplate = RootGrid.Resources["MonthTimesheetTemplate"] as DataTemplate;
            }
            else if (container != null && container.Timesheet.GetMember("APP_IsDurationTimesheet") as bool? == true)
            {
                DragDropContent.ContentTemplate = RootGrid.Resources["DurationTimesheetTemplate"] as DataTemplate;
            }
            else
            {
                DragDropContent.ContentTemplate = RootGrid.Resources["TimesheetTemplate"] as DataTemplate;
            }
            DragDropContent.Content = container;
        }

        /// <summary>
        /// Can run with no drag active; it then only clears the floating copy and restores the
        /// arrow cursor. It runs on release, on Escape and on a quick second press. Clearing
        /// dragDropInitialized here is what stops a pending release from saving.
        /// </summary>
        internal void EndDragAndDrop()
        {
            if (selectedGrid != null)
            {
                selectedGrid.ReleaseMouseCapture();
                selectedGrid.Opacity = 1;
            }
            DragDropContent.ContentTemplate = null;
            DragDropContent.Content = null;
            mouseIsPressed = false;
            dragDropInitialized = false;
            SetCursor(Cursors.Arrow);
        }

        /// <summary>
        /// CreateCalendarLayout has to run before the template loop at the end, because that loop
        /// reads the cell arrays it fills.
        /// </summary>
        private void Calendar_Loaded(object sender, RoutedEventArgs e)
        {
            if (!loaded)
            {
                loaded = true;

                CreateCalendarLayout();

                // Sizes are known only after load, so the viewport height is passed to the view
                // model here and again on each resize.
                viewModel.CalendarScrollViewerActualHeight = CalendarScrollViewer.ActualHeight;

                // Restores the day scroll offset saved in application settings. Every later scroll
                // writes the offset back, so the position persists.
                CalendarScrollViewer.ScrollToVerticalOffset(ViewModel.ApplicationSettings.CalendarDayScrollPosition);

                CalendarScrollViewer.SizeChanged += (s1, e1) => viewModel.CalendarScrollViewerActualHeight = CalendarScrollViewer.ActualHeight;
                CalendarScrollViewer.ScrollChanged += (s1, e1) => ViewModel.ApplicationSettings.CalendarDayScrollPosition = CalendarScrollViewer.VerticalOffset;

                // Header detail depends on width: 770 or more gives Full, 490 up to under 770
                // gives Abbreviated, and anything below gives None. For example, a width of 600
                // gives Abbreviated.
                viewModel.WeekHeaderDisplayMode = RootGrid.ActualWidth >= 770 ? WeekHeaderDisplayMode.Full : RootGrid.ActualWidth >= 490 ? WeekHeaderDisplayMode.Abbreviated : WeekHeaderDisplayMode.None;
                RootGrid.SizeChanged += (sender1, e1) =>
                {
                    viewModel.WeekHeaderDisplayMode = RootGrid.ActualWidth >= 770 ? WeekHeaderDisplayMode.Full : RootGrid.ActualWidth >= 490 ? WeekHeaderDisplayMode.Abbreviated : WeekHeaderDisplayMode.None;
                };
                
                // Holding exactly Ctrl or exactly Alt while turning the wheel zooms the time axis
                // through the TimesheetCalendar export instead of scrolling. Ctrl+Alt together
                // scrolls normally.
                WeekGrid.MouseWheel += (sender1, e1) =>
                {
                    if (Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Alt)
                    {
                        var scheduleView = CompositionCatalog.Current.GetExportedValue<TimesheetCalendar>();
                        double mousePos = e1.GetPosition(CalendarScrollViewer).Y;
                        // The ratio is the pointer's fraction of the full content height, used to
                        // adjust the offset after zooming. For example, offset 200, pointer at
                        // 100, scrollable 600 and viewport 400 give 300 / 1000 = 0.3, so a
                        // returned zoomAdd of 50 moves the offset by 15.
                        double ratioScrollPosToWhole = (CalendarScrollViewer.VerticalOffset + mousePos) / (CalendarScrollViewer.ScrollableHeight + CalendarScrollViewer.ViewportHeight);
                        double zoomAdd = 0;
                        if (e1.Delta > 0)
                        {
                            zoomAdd = scheduleView.IncreaseZoom(false);
                            CalendarScrollViewer.ScrollToVerticalOffset(CalendarScrollViewer.VerticalOffset + zoomAdd * ratioScrollPosToWhole);
                        }
                        else
                        {
                            zoomAdd = scheduleView.DecreaseZoom(false);
                            CalendarScrollViewer.ScrollToVerticalOffset(CalendarScrollViewer.VerticalOffset - zoomAdd * ratioScrollPosToWhole);
                        }
                        // Marked handled so the ScrollViewer does not also scroll for the same
                        // wheel event.
                        e1.Handled = true;
                    }
                };

                // Key handlers go on the main window, so Ctrl and Escape are seen during a drag
                // even when this control lacks keyboard focus.
                Application.Current.MainWindow.KeyDown += MainWindow_KeyDown;
                Application.Current.MainWindow.KeyUp += MainWindow_KeyUp;

                // Templates are set after the cells exist. The counts 42 and 7 must match the
                // array sizes and the loops in CreateCalendarLayout.
                for (int i = 0; i < 42; i++)
                {
                    monthContent[i].ContentTemplate = MonthGrid.Resources["DayInMonthTemplate"] as DataTemplate;
                }
                for (int i = 0; i < 7; i++)
                {
                    weekContent[i].ContentTemplate = WeekGrid.Resources["DayInWeekTemplate"] as DataTemplate;
                    weekCoreTimeContent[i].ContentTemplate = WeekCoreTimeGrid.Resources["DayInWeekCoreTimeTemplate"] as DataTemplate;
                    weekHeaderContent[i].ContentTemplate = WeekHeaderGrid.Resources["DayInWeekHeaderTemplate"] as DataTemplate;
                    weekDurationTimesheetsContent[i].ContentTemplate = DurationTimesheetGrid.Resources["DayInWeekDurationTimesheetTemplate"] as DataTemplate;
                }
            }
        }

        /// <summary>
        /// On a SelectedMonth change, month cells load before the week cells, because LoadDays
        /// reads the monthHasChanged flag that LoadMonth sets. A SelectedDay change alone refreshes
        /// only the week cells and the column widths.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CalendarViewMode")
            {
                UpdateColumnWidths();
            }
            else if (e.PropertyName == "SelectedMonth")
            {
                LoadMonth();
                LoadDays();
            }
            else if (e.PropertyName == "SelectedDay")
            {
                LoadDays();
            }
        }

        /// <summary>
        /// Selects the day of the clicked cell within the current month. Both left and right
        /// releases arrive here, and cells whose content is not a Day are ignored.
        /// </summary>
        private void Content_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var day = ((ContentControl)sender).Content as Day;
            if (day != null)
            {
                viewModel.SelectDay(viewModel.SelectedMonth.BeginTime, day.BeginTime);
            }
        }

        private void Content_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Content_MouseDown(sender, e, true);
        }

        private void Content_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Content_MouseDown(sender, e, false);
        }

        /// <summary>
        /// Handles presses in the duration-timesheet row. A double click edits an existing
        /// APP_Timesheet, or otherwise creates a new timesheet and adds it. A single click selects
        /// the timesheet under the pointer, or on empty day space selects the day.
        /// </summary>
        private void Content_MouseDown(object sender, MouseButtonEventArgs e, bool left)
        {
            Point mousePos = e.GetPosition(this);
            TimesheetContainer timesheetContainer = null;
            FrameworkElement originalSourceElement = e.OriginalSource as FrameworkElement;
            if (originalSourceElement != null)
            {
                timesheetContainer = originalSourceElement.DataContext as TimesheetContainer;
                // ClickCount comes from WPF's own double-click detection, independent of
                // doubleClickThreshold.
                if (e.ClickCount == 2)
                {
                    if (timesheetContainer != null && timesheetContainer.Timesheet.ModelEntityName == "APP_Timesheet")
                    {
                        viewModel.EditTimesheet(timesheetContainer.Timesheet);
                    }
                    else
                    {
                        // The new entity arrives on an observable, and ObserveOnDispatcher moves
                        // the callback to the UI thread before it touches the view model. Its
                        // fields are set through dynamic, so a wrong member name fails only at run
                        // time. The new timesheet spans SelectedDay to one hour later.
                        var createNewTimesheet = viewModel.CreateNewTimesheet();
                        createNewTimesheet
                            .ObserveOnDispatcher()
                            .Subscribe(eo =>
                            {
                                dynamic newTimesheet = eo;
                                newTimesheet.APP_BeginTime = viewModel.SelectedDay;
                                newTimesheet.APP_EndTime = viewModel.SelectedDay.AddHours(1);
                                viewModel.AddTimesheet(true, newTimesheet, true);
                            },
                            ex =>
                            {
                                // Creation errors are logged at Info level and shown to the user.
                                // The completion callback does nothing.
                                DaldaVia.Common.Logger.Write(LogLevel.Info, ex);
                                ErrorDialog.ShowErrorMessage(ex);
                            },
                            () =>
                            {

                            });
                    }
                }
                else if (timesheetContainer != null)
                {
                    // Passes the timesheet id, whether Ctrl is held, its day and which button was
                    // pressed. Ctrl is tested as a bit, so Ctrl combined with other modifiers
                    // still counts.
                    viewModel.SelectTimesheet(
                        timesheetContainer.Timesheet.ObjectUuid,
                        (Keyboard.Modifiers & ModifierKeys.Control) != 0,
                        timesheetContainer.BeginTime.Date,
                        left);
                }
                else
                {
                    // Empty space on a day: if SelectDay returns false, the selection is cleared
                    // and UpdateSelectedItemsDuration is called.
                    var day = originalSourceElement.DataContext as Day;
                    if (day != null && !viewModel.SelectDay(viewModel.SelectedMonth.BeginTime, day.BeginTime))
                    {
                        viewModel.ClearSelectedItems();
                        viewModel.UpdateSelectedItemsDuration();
                    }
                }
            }
            else
            {
                // A source that is not a FrameworkElement, such as a content element inside text,
                // clears the selection.
                viewModel.ClearSelectedItems();
            }
            lastContentClick = DateTime.Now;
            e.Handled = true;  // otherwise the double click is triggered in the main window
        }

        /// <summary>
        /// Gives each day column the same limits in all five parallel grids (main, header, core
        /// time, hour lines and duration header) so they stay aligned. Day view leaves only the
        /// selected weekday unbounded; work week pins Saturday and Sunday at minColumnWidth. Other
        /// views leave all seven unbounded, with minColumnWidth as the floor.
        /// </summary>
        private void UpdateColumnWidths()
        {
            // Weekday minimums apply in every view. The weekend minimums are set inside each
            // branch below.
            MondayColumn.MinWidth = minColumnWidth;
            TuesdayColumn.MinWidth = minColumnWidth;
            WednesdayColumn.MinWidth = minColumnWidth;
            ThursdayColumn.MinWidth = minColumnWidth;
            FridayColumn.MinWidth = minColumnWidth;

            MondayColumnHeader.MinWidth = minColumnWidth;
            TuesdayColumnHeader.MinWidth = minColumnWidth;
            WednesdayColumnHeader.MinWidth = minColumnWidth;
            ThursdayColumnHeader.MinWidth = minColumnWidth;
            FridayColumnHeader.MinWidth = minColumnWidth;

            MondayColumnCoreTime.MinWidth = minColumnWidth;
            TuesdayColumnCoreTime.MinWidth = minColumnWidth;
            WednesdayColumnCoreTime.MinWidth = minColumnWidth;
            ThursdayColumnCoreTime.MinWidth = minColumnWidth;
            FridayColumnCoreTime.MinWidth = minColumnWidth;

            MondayColumnHourLines.MinWidth = minColumnWidth;
            TuesdayColumnHourLines.MinWidth = minColumnWidth;
            WednesdayColumnHourLines.MinWidth = minColumnWidth;
            ThursdayColumnHourLines.MinWidth = minColumnWidth;
            FridayColumnHourLines.MinWidth = minColumnWidth;

            MondayColumnDurationTimesheetsHeader.MinWidth = minColumnWidth;
            TuesdayColumnDurationTimesheetsHeader.MinWidth = minColumnWidth;
            WednesdayColumnDurationTimesheetsHeader.MinWidth = minColumnWidth;
            ThursdayColumnDurationTimesheetsHeader.MinWidth = minColumnWidth;
            FridayColumnDurationTimesheetsHeader.MinWidth = minColumnWidth;

            // For example, a Wednesday SelectedDay leaves only the Wednesday columns without a
            // cap, while the other six are held at exactly 30 wide.
            if (viewModel.CalendarViewMode == CalendarViewMode.Day)
            {
                MondayColumn.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Monday ? double.PositiveInfinity : minColumnWidth;
                TuesdayColumn.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Tuesday ? double.PositiveInfinity : minColumnWidth;
                WednesdayColumn.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Wednesday ? double.PositiveInfinity : minColumnWidth;
                ThursdayColumn.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Thursday ? double.PositiveInfinity : minColumnWidth;
                FridayColumn.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Friday ? double.PositiveInfinity : minColumnWidth;
                SaturdayColumn.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Saturday ? double.PositiveInfinity : minColumnWidth;
                SundayColumn.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Sunday ? double.PositiveInfinity : minColumnWidth;
                SaturdayColumn.MinWidth = minColumnWidth;
                SundayColumn.MinWidth = minColumnWidth;

                MondayColumnHeader.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Monday ? double.PositiveInfinity : minColumnWidth;
                TuesdayColumnHeader.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Tuesday ? double.PositiveInfinity : minColumnWidth;
                WednesdayColumnHeader.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Wednesday ? double.PositiveInfinity : minColumnWidth;
                ThursdayColumnHeader.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Thursday ? double.PositiveInfinity : minColumnWidth;
                FridayColumnHeader.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Friday ? double.PositiveInfinity : minColumnWidth;
                SaturdayColumnHeader.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Saturday ? double.PositiveInfinity : minColumnWidth;
                SundayColumnHeader.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Sunday ? double.PositiveInfinity : minColumnWidth;
                SaturdayColumnHeader.MinWidth = minColumnWidth;
                SundayColumnHeader.MinWidth = minColumnWidth;

                MondayColumnCoreTime.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Monday ? double.PositiveInfinity : minColumnWidth;
                TuesdayColumnCoreTime.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Tuesday ? double.PositiveInfinity : minColumnWidth;
                WednesdayColumnCoreTime.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Wednesday ? double.PositiveInfinity : minColumnWidth;
                ThursdayColumnCoreTime.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Thursday ? double.PositiveInfinity : minColumnWidth;
                FridayColumnCoreTime.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Friday ? double.PositiveInfinity : minColumnWidth;
                SaturdayColumnCoreTime.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Saturday ? double.PositiveInfinity : minColumnWidth;
                SundayColumnCoreTime.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Sunday ? double.PositiveInfinity : minColumnWidth;
                SaturdayColumnCoreTime.MinWidth = minColumnWidth;
                SundayColumnCoreTime.MinWidth = minColumnWidth;

                MondayColumnHourLines.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Monday ? double.PositiveInfinity : minColumnWidth;
                TuesdayColumnHourLines.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Tuesday ? double.PositiveInfinity : minColumnWidth;
                WednesdayColumnHourLines.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Wednesday ? double.PositiveInfinity : minColumnWidth;
                ThursdayColumnHourLines.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Thursday ? double.PositiveInfinity : minColumnWidth;
                FridayColumnHourLines.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Friday ? double.PositiveInfinity : minColumnWidth;
                SaturdayColumnHourLines.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Saturday ? double.PositiveInfinity : minColumnWidth;
                SundayColumnHourLines.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Sunday ? double.PositiveInfinity : minColumnWidth;
                SaturdayColumnHourLines.MinWidth = minColumnWidth;
                SundayColumnHourLines.MinWidth = minColumnWidth;

                MondayColumnDurationTimesheetsHeader.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Monday ? double.PositiveInfinity : minColumnWidth;
                TuesdayColumnDurationTimesheetsHeader.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Tuesday ? double.PositiveInfinity : minColumnWidth;
                WednesdayColumnDurationTimesheetsHeader.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Wednesday ? double.PositiveInfinity : minColumnWidth;
                ThursdayColumnDurationTimesheetsHeader.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Thursday ? double.PositiveInfinity : minColumnWidth;
                FridayColumnDurationTimesheetsHeader.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Friday ? double.PositiveInfinity : minColumnWidth;
                SaturdayColumnDurationTimesheetsHeader.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Saturday ? double.PositiveInfinity : minColumnWidth;
                SundayColumnDurationTimesheetsHeader.MaxWidth = viewModel.SelectedDay.DayOfWeek == DayOfWeek.Sunday ? double.PositiveInfinity : minColumnWidth;
                SaturdayColumnDurationTimesheetsHeader.MinWidth = minColumnWidth;
                SundayColumnDurationTimesheetsHeader.MinWidth = minColumnWidth;
            }
            else
            {
                // In the non-day views, Monday to Friday drop any cap left over from day view.
                MondayColumn.MaxWidth = double.PositiveInfinity;
                TuesdayColumn.MaxWidth = double.PositiveInfinity;
                WednesdayColumn.MaxWidth = double.PositiveInfinity;
                ThursdayColumn.MaxWidth = double.PositiveInfinity;
                FridayColumn.MaxWidth = double.PositiveInfinity;

                MondayColumnHeader.MaxWidth = double.PositiveInfinity;
                TuesdayColumnHeader.MaxWidth = double.PositiveInfinity;
                WednesdayColumnHeader.MaxWidth = double.PositiveInfinity;
                ThursdayColumnHeader.MaxWidth = double.PositiveInfinity;
                FridayColumnHeader.MaxWidth = double.PositiveInfinity;

                MondayColumnCoreTime.MaxWidth = double.PositiveInfinity;
                TuesdayColumnCoreTime.MaxWidth = double.PositiveInfinity;
                WednesdayColumnCoreTime.MaxWidth = double.PositiveInfinity;
                ThursdayColumnCoreTime.MaxWidth = double.PositiveInfinity;
                FridayColumnCoreTime.MaxWidth = double.PositiveInfinity;

                MondayColumnHourLines.MaxWidth = double.PositiveInfinity;
                TuesdayColumnHourLines.MaxWidth = double.PositiveInfinity;
                WednesdayColumnHourLines.MaxWidth = double.PositiveInfinity;
                ThursdayColumnHourLines.MaxWidth = double.PositiveInfinity;
                FridayColumnHourLines.MaxWidth = double.PositiveInfinity;

                MondayColumnDurationTimesheetsHeader.MaxWidth = double.PositiveInfinity;
                TuesdayColumnDurationTimesheetsHeader.MaxWidth = double.PositiveInfinity;
                WednesdayColumnDurationTimesheetsHeader.MaxWidth = double.PositiveInfinity;
                ThursdayColumnDurationTimesheetsHeader.MaxWidth = double.PositiveInfinity;
                FridayColumnDurationTimesheetsHeader.MaxWidth = double.PositiveInfinity;

                // Work week shows the weekend columns as strips fixed at minColumnWidth.
                if (viewModel.CalendarViewMode == CalendarViewMode.WorkWeek)
                {
                    SaturdayColumn.MinWidth = minColumnWidth;
                    SundayColumn.MinWidth = minColumnWidth;
                    SaturdayColumn.MaxWidth = minColumnWidth;
                    SundayColumn.MaxWidth = minColumnWidth;

                    SaturdayColumnHeader.MinWidth = minColumnWidth;
                    SundayColumnHeader.MinWidth = minColumnWidth;
                    SaturdayColumnHeader.MaxWidth = minColumnWidth;
                    SundayColumnHeader.MaxWidth = minColumnWidth;

                    SaturdayColumnCoreTime.MinWidth = minColumnWidth;
                    SundayColumnCoreTime.MinWidth = minColumnWidth;
                    SaturdayColumnCoreTime.MaxWidth = minColumnWidth;
                    SundayColumnCoreTime.MaxWidth = minColumnWidth;

                    SaturdayColumnHourLines.MinWidth = minColumnWidth;
                    SundayColumnHourLines.MinWidth = minColumnWidth;
                    SaturdayColumnHourLines.MaxWidth = minColumnWidth;
                    SundayColumnHourLines.MaxWidth = minColumnWidth;

                    SaturdayColumnDurationTimesheetsHeader.MinWidth = minColumnWidth;
                    SundayColumnDurationTimesheetsHeader.MinWidth = minColumnWidth;
                    SaturdayColumnDurationTimesheetsHeader.MaxWidth = minColumnWidth;
                    SundayColumnDurationTimesheetsHeader.MaxWidth = minColumnWidth;
                }
                else
                {
                    // Any other view lets Saturday and Sunday grow like the weekdays.
                    SaturdayColumn.MinWidth = minColumnWidth;
                    SundayColumn.MinWidth = minColumnWidth;
                    SaturdayColumn.MaxWidth = double.PositiveInfinity;
                    SundayColumn.MaxWidth = double.PositiveInfinity;

                    SaturdayColumnHeader.MinWidth = minColumnWidth;
                    SundayColumnHeader.MinWidth = minColumnWidth;
                    SaturdayColumnHeader.MaxWidth = double.PositiveInfinity;
                    SundayColumnHeader.MaxWidth = double.PositiveInfinity;

                    SaturdayColumnCoreTime.MinWidth = minColumnWidth;
                    SundayColumnCoreTime.MinWidth = minColumnWidth;
                    SaturdayColumnCoreTime.MaxWidth = double.PositiveInfinity;
                    SundayColumnCoreTime.MaxWidth = double.PositiveInfinity;

                    SaturdayColumnHourLines.MinWidth = minColumnWidth;
                    SundayColumnHourLines.MinWidth = minColumnWidth;
                    SaturdayColumnHourLines.MaxWidth = double.PositiveInfinity;
                    SundayColumnHourLines.MaxWidth = double.PositiveInfinity;

                    SaturdayColumnDurationTimesheetsHeader.MinWidth = minColumnWidth;
                    SundayColumnDurationTimesheetsHeader.MinWidth = minColumnWidth;
                    SaturdayColumnDurationTimesheetsHeader.MaxWidth = double.PositiveInfinity;
                    SundayColumnDurationTimesheetsHeader.MaxWidth = double.PositiveInfinity;
                }
            }
        }

        /// <summary>
        /// Builds the grid children that the markup lacks: 8 vertical hour lines, 7 cells in each
        /// of the four week grids, 48 half-hour rows with a label on every hour, and the month
        /// grid's separators and 42 cells. A second run would add a duplicate set of children and
        /// rows.
        /// </summary>
        private void CreateCalendarLayout()
        {
            Border border;
            TextBlock textBlock;
            ContentControl content;
            // A culture built from the UI culture name with user overrides, read only for its AM
            // and PM designators.
            CultureInfo currentUICulture = new CultureInfo(Thread.CurrentThread.CurrentUICulture.Name, true);

            // Column 0 holds the hour labels, so day cell k goes into grid column k + 1. The
            // eighth pass adds only a border.
            for (int column = 0; column < 8; column++)
            {
                border = new Border();
                border.BorderThickness = new Thickness(0, 0, 1, 0);
                border.BorderBrush = (Brush)Application.Current.Resources["TimesheetHourlineBorder"];
                border.SetValue(Grid.ColumnProperty, column);
                border.SetValue(Grid.RowProperty, 0);
                // Each vertical line spans all 48 half-hour rows created below.
                border.SetValue(Grid.RowSpanProperty, 48);
                WeekHourLinesGrid.Children.Add(border);

                if (column < 7)
                {
                    content = new ContentControl();
                    // Both left and right releases on a week cell select its day.
                    content.MouseLeftButtonUp += new MouseButtonEventHandler(Content_MouseLeftButtonUp);
                    content.MouseRightButtonUp += new MouseButtonEventHandler(Content_MouseLeftButtonUp);
                    content.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                    content.VerticalContentAlignment = VerticalAlignment.Stretch;
                    content.SetValue(Grid.ColumnProperty, column + 1);
                    weekContent[column] = content;
                    WeekGrid.Children.Add(content);

                    content = new ContentControl();
                    content.MouseLeftButtonUp += new MouseButtonEventHandler(Content_MouseLeftButtonUp);
                    content.MouseRightButtonUp += new MouseButtonEventHandler(Content_MouseLeftButtonUp);
                    content.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                    content.VerticalContentAlignment = VerticalAlignment.Stretch;
                    content.SetValue(Grid.ColumnProperty, column + 1);
                    weekCoreTimeContent[column] = content;
                    WeekCoreTimeGrid.Children.Add(content);

                    content = new ContentControl();
                    content.MouseLeftButtonUp += new MouseButtonEventHandler(Content_MouseLeftButtonUp);
                    content.MouseRightButtonUp += new MouseButtonEventHandler(Content_MouseLeftButtonUp);
                    content.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                    content.VerticalContentAlignment = VerticalAlignment.Stretch;
                    content.SetValue(Grid.ColumnProperty, column + 1);
                    // Header cells sit in row 1 of WeekHeaderGrid.
                    content.SetValue(Grid.RowProperty, 1);
                    weekHeaderContent[column] = content;
                    WeekHeaderGrid.Children.Add(content);

                    // The duration row reacts to presses rather than releases, through
                    // Content_MouseDown, which handles selection, editing and creation.
                    content = new ContentControl();
                    content.MouseLeftButtonDown += new MouseButtonEventHandler(Content_MouseLeftButtonDown);
                    content.MouseRightButtonDown += new MouseButtonEventHandler(Content_MouseRightButtonDown);
                    content.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                    content.VerticalContentAlignment = VerticalAlignment.Stretch;
                    content.SetValue(Grid.ColumnProperty, column + 1);
                    weekDurationTimesheetsContent[column] = content;
                    DurationTimesheetGrid.Children.Add(content);
                }
            }

            // Forty-eight rows give half-hour resolution. Even rows get a label spanning two rows,
            // which makes one label per hour.
            for (int row = 0; row < 48; row++)
            {
                WeekHourLinesGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                if (row % 2 == 0)
                {
                    textBlock = new TextBlock();
                    // Cultures without an AM designator get 24-hour labels from 0 to 23; all
                    // others get 12-hour labels. For example, row 26 gives hour 13, then h = 1 and
                    // "1 PM"; row 0 gives h = 0, shown as "12 AM".
                    if (string.IsNullOrEmpty(currentUICulture.DateTimeFormat.AMDesignator))
                    {
                        textBlock.Text = (row / 2).ToString();
                    }
                    else
                    {
                        int h = row / 2 % 12;
                        if (h == 0)
                        {
                            h = 12;
                        }
                        if (row >= 24)
                        {
                            textBlock.Text = h.ToString() + " " + currentUICulture.DateTimeFormat.PMDesignator;
                        }
                        else
                        {
                            textBlock.Text = h.ToString() + " " + currentUICulture.DateTimeFormat.AMDesignator;
                        }
                    }
                    textBlock.Style = (Style)Application.Current.Resources["DayHeaderTextBlock"];
                    textBlock.SetValue(Grid.RowProperty, row);
                    textBlock.SetValue(Grid.RowSpanProperty, 2);
                    textBlock.HorizontalAlignment = HorizontalAlignment.Right;
                    WeekHourLinesGrid.Children.Add(textBlock);
                    // When the first label changes size, column 0 in all five grids is set to the
                    // hour-line grid's measured column 0 width, rounded up. This gives the label
                    // column one whole-number width everywhere; a measured 37.4 becomes 38.
                    if (row == 0)
                    {
                        textBlock.SizeChanged += (sender, e) =>
                        {
                            WeekHourLinesGrid.ColumnDefinitions[0].Width = new GridLength(Math.Ceiling(WeekHourLinesGrid.ColumnDefinitions[0].ActualWidth));
                            WeekHeaderGrid.ColumnDefinitions[0].Width = new GridLength(Math.Ceiling(WeekHourLinesGrid.ColumnDefinitions[0].ActualWidth));
                            DurationTimesheetGrid.ColumnDefinitions[0].Width = new GridLength(Math.Ceiling(WeekHourLinesGrid.ColumnDefinitions[0].ActualWidth));
                            WeekCoreTimeGrid.ColumnDefinitions[0].Width = new GridLength(Math.Ceiling(WeekHourLinesGrid.ColumnDefinitions[0].ActualWidth));
                            WeekGrid.ColumnDefinitions[0].Width = new GridLength(Math.Ceiling(WeekHourLinesGrid.ColumnDefinitions[0].ActualWidth));
                        };
                    }
                }
            }

            // Month grid: one bottom border for each of rows 0 to 6, spanning all seven columns.
            for (int row = 0; row < 7; row++)
            {
                border = new Border();
                border.BorderThickness = new Thickness(0, 0, 0, 1);
                border.BorderBrush = (Brush)Application.Current.Resources["TimesheetHourlineBorder"];
                border.SetValue(Grid.RowProperty, row);
                border.SetValue(Grid.ColumnSpanProperty, 7);
                MonthGrid.Children.Add(border);
            }
            // The outer counter serves twice. Plus one, it is the grid column of six vertical
            // separators between the seven day columns; plus one, it is also the week row of the
            // cells made inside.
            for (int column = 0; column < 6; column++)
            {
                border = new Border();
                border.BorderThickness = new Thickness(1, 0, 0, 0);
                border.BorderBrush = (Brush)Application.Current.Resources["TimesheetHourlineBorder"];
                border.SetValue(Grid.ColumnProperty, column + 1);
                border.SetValue(Grid.RowProperty, 1);
                border.SetValue(Grid.RowSpanProperty, 6);
                MonthGrid.Children.Add(border);

                for (int row = 0; row < 7; row++)
                {
                    content = new ContentControl();
                    content.MouseLeftButtonUp += new MouseButtonEventHandler(Content_MouseLeftButtonUp);
                    content.MouseRightButtonUp += new MouseButtonEventHandler(Content_MouseLeftButtonUp);
                    content.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                    content.VerticalContentAlignment = VerticalAlignment.Stretch;
                    content.SetValue(Grid.ColumnProperty, row);
                    content.SetValue(Grid.RowProperty, column + 1);
                    // The index is weekday position + 7 × week, matching Day.MonthIndex, so
                    // LoadMonth can place each day directly.
                    monthContent[row + 7 * column] = content;
                    MonthGrid.Children.Add(content);
                }
            }
        }
        
        /// <summary>
        /// Puts each Day of the selected month into the cell at its MonthIndex. An index outside 0
        /// to 41 throws, and cells no day covers keep their earlier content.
        /// </summary>
        private void LoadMonth()
        {
            foreach (var day in viewModel.SelectedMonth.Days)
            {
                monthContent[day.MonthIndex].Content = day;
            }
            monthHasChanged = true;
        }

        /// <summary>
        /// Refills the week cells only when the selected day's Monday differs from the last one or
        /// the month was reloaded. Column widths are updated on every call, because day view
        /// depends on the selected weekday.
        /// </summary>
        private void LoadDays()
        {
            DateTime firstDay = viewModel.SelectedDay.FirstDayOfWeek(DayOfWeek.Monday);
            if (firstDay != lastSelectedWeek || monthHasChanged)
            {
                lastSelectedWeek = firstDay;
                monthHasChanged = false;
                DateTime lastDay = firstDay.AddDays(7);
                // Takes only days whose whole span lies between the Monday and the next Monday.
                // Days of that week missing from SelectedMonth.Days are not placed, so their cells
                // keep earlier content.
                foreach (var day in viewModel.SelectedMonth.Days.Where(d => d.BeginTime >= firstDay && d.EndTime <= lastDay))
                {
                    // MonthIndex % 7 is the day's weekday position, the same one
                    // CreateCalendarLayout used for columns. For example, MonthIndex 16 fills week
                    // cell 2.
                    weekContent[day.MonthIndex % 7].Content = day;
                    weekCoreTimeContent[day.MonthIndex % 7].Content = day;
                    weekHeaderContent[day.MonthIndex % 7].Content = day;
                    weekDurationTimesheetsContent[day.MonthIndex % 7].Content = day;
                }
            }

            UpdateColumnWidths();
        }

        /// <summary>
        /// Arms a move or resize on a timesheet. The press counts only when the view model is idle,
        /// the timesheet is not read-only and Update permission is granted. A press within the
        /// double-click threshold ends any drag instead.
        /// </summary>
        private void TimesheetGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DateTime.Now - lastClick > doubleClickThreshold)
            {
                var selectedItem = (sender as Grid).DataContext as TimesheetContainer;
                if (!viewModel.IsBusy && selectedItem != null && !selectedItem.Timesheet.IsReadOnly
                    && DaldaVia.Data.Security.PermissionEvaluator.HasInitialEntityPermission(selectedItem.Timesheet, DaldaVia.Data.Security.PermissionType.Update))
                {
                    dragDropInitialized = false;
                    mouseIsPressed = true;
                    Border originalBorder = e.OriginalSource as Border;
                    resizeUp = false;
                    resizeDown = false;
                    // Resize handles are recognised by their SizeNS cursor. A press within the top
                    // 5 units means the top handle.
                    if (originalBorder != null && originalBorder.Cursor == Cursors.SizeNS)
                    {
                        if (e.GetPosition(originalBorder).Y <= 5)
                        {
                            resizeUp = true;
                        }
                        else
                        {
                            resizeDown = true;
                        }
                    }

                    // Records both offsets now: the canvas position detects when motion begins,
                    // and the offset inside the grid keeps the floating copy at the same grab
                    // point.
                    mousePositionToCanvas = e.GetPosition(DragDropCanvas);

                    selectedGrid = sender as Grid;
                    // Capture keeps move and release events coming to this grid even after the
                    // pointer leaves it.
                    selectedGrid.CaptureMouse();

                    mousePositionToTimesheet = e.GetPosition(selectedGrid);

                    if (resizeDown || resizeUp)
                    {
                        SetCursor(Cursors.SizeNS);
                    }
                }
            }
            else
            {
                EndDragAndDrop();
            }
            // Updated on every press, including presses that do not arm a drag.
            lastClick = DateTime.Now;
        }

        /// <summary>
        /// The copy and no-drop indicators follow the pointer, offset 15 units down and right, on
        /// every move even when no drag is active.
        /// </summary>
        private void TimesheetGrid_MouseMove(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(DragDropCanvas);

            CopyCursor.SetValue(Canvas.TopProperty, p.Y + 15);
            CopyCursor.SetValue(Canvas.LeftProperty, p.X + 15);
            NoCursor.SetValue(Canvas.TopProperty, p.Y + 15);
            NoCursor.SetValue(Canvas.LeftProperty, p.X + 15);

            // Moves are ignored while the view model reports busy.
            if (mouseIsPressed && !viewModel.IsBusy)
            {
                if (dragDropInitialized)
                {
                    if (resizeDown)
                    {
                        // Bottom resize: the new height is the pointer's Y inside the floating
                        // copy. Zero or negative heights are ignored.
                        var newHeight = e.GetPosition(DragDropContent).Y;
                        if (newHeight > 0)
                        {
                            DragDropContent.Height = newHeight;
                        }
                    }
                    else if (resizeUp)
                    {
                        // Top resize keeps the bottom edge fixed. The top follows the pointer
                        // minus the grab offset, and the height grows by the distance the top rose
                        // (see resizeUpInitialTop).
                        var newTop = p.Y - mousePositionToTimesheet.Y;
                        var newHeight = selectedGrid.ActualHeight - newTop + resizeUpInitialTop;
                        if (newHeight > 0)
                        {
                            DragDropContent.SetValue(Canvas.TopProperty, newTop);
                            DragDropContent.Height = newHeight;
                        }
                    }
                    else
                    {
                        // Plain move: the copy's top-left corner tracks the pointer minus the grab
                        // offset.
                        DragDropContent.SetValue(Canvas.LeftProperty, p.X - mousePositionToTimesheet.X);
                        DragDropContent.SetValue(Canvas.TopProperty, p.Y - mousePositionToTimesheet.Y);
                    }

                    // Cursor feedback: the no-drop indicator outside a valid target, the copy
                    // indicator when only Ctrl is held, resize arrows while resizing, and the
                    // arrow otherwise. SetCursor treats Wait and IBeam as signals for its
                    // overlays.
                    if (!CanDrop(e))
                    {
                        SetCursor(Cursors.Wait);
                    }
                    else if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        SetCursor(Cursors.IBeam);
                    }
                    else if (resizeUp || resizeDown)
                    {
                        SetCursor(Cursors.SizeNS);
                    }
                    else
                    {
                        SetCursor(Cursors.Arrow);
                    }
                }
                else if (Math.Abs(mousePositionToCanvas.X - p.X) + Math.Abs(mousePositionToCanvas.Y - p.Y) > 1)
                {
                    // The first move of more than 1 unit turns the press into a drag. The source
                    // is dimmed, and a floating copy of the same size is placed exactly over it.
                    dragDropInitialized = true;

                    selectedGrid.Opacity = 0.6;

                    // Recorded here for the top-resize height formula used on later moves.
                    resizeUpInitialTop = mousePositionToCanvas.Y - mousePositionToTimesheet.Y;
                    DragDropContent.SetValue(Canvas.LeftProperty, mousePositionToCanvas.X - mousePositionToTimesheet.X);
                    DragDropContent.SetValue(Canvas.TopProperty, mousePositionToCanvas.Y - mousePositionToTimesheet.Y);
                    DragDropContent.Width = selectedGrid.ActualWidth;
                    DragDropContent.Height = selectedGrid.ActualHeight;
                    var tsContainer = selectedGrid.DataContext as TimesheetContainer;

                    SetDragDropContent(tsContainer);
                }
            }
        }

        /// <summary>
        /// Commits a drag only when one actually began and the drop point passes CanDrop. A drop on
        /// the duration row makes the timesheet a duration timesheet on that day, keeping its
        /// DurationInHours. A drop on a day panel sets times rounded by CalendarDayPanel.RoundTime.
        /// Ctrl copies instead of moving.
        /// </summary>
        private void TimesheetGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (dragDropInitialized)
            {
                try
                {
                    DateTime? oldDay = null;
                    DateTime? newDay = null;
                    // Both targets are looked up. The duration row wins when the pointer is over
                    // both.
                    var timesheet = GetTimesheetPanel(e);
                    var durationTimesheet = GetDurationTimesheetBorder(e);
                    if (CanDrop(e))
                    {
                        var tsContainer = selectedGrid.DataContext as TimesheetContainer;
                        if (durationTimesheet != null)
                        {
                            if (tsContainer != null && !tsContainer.Timesheet.IsReadOnly
                                && DaldaVia.Data.Security.PermissionEvaluator.HasInitialEntityPermission(tsContainer.Timesheet, DaldaVia.Data.Security.PermissionType.Update))
                            {
                                // The member is unboxed as decimal before converting to double, so
                                // it must hold a decimal.
                                double duration = (double)(decimal)tsContainer.Timesheet.GetMember("DurationInHours");
                                var day = durationTimesheet.DataContext as Day;
                                oldDay = ((IDuration)tsContainer.Timesheet).BeginTime.Date;

                                if (day != null)
                                {
                                    newDay = day.BeginTime;
                                    // With Ctrl, a clone is added to the month and saved, running
                                    // from the day's BeginTime for the same duration, while the
                                    // original stays put. For example, a duration of 2.5 ends 2.5
                                    // hours after that BeginTime.
                                    if (Keyboard.Modifiers == ModifierKeys.Control)
                                    {
                                        var ts = tsContainer.Timesheet.Clone(true, true);
                                        ts.SetMember("BeginTime", day.BeginTime);
                                        ts.SetMember("EndTime", day.BeginTime.AddHours(duration));
                                        ts.SetMember("IsDurationTimesheet", true);
                                        viewModel.SelectedMonth.Timesheets.Add(new TimesheetContainer(ts));

                                        viewModel.SaveTimesheet(ts, oldDay.Value.Date, day.BeginTime.Date);
                                    }
                                    else
                                    {
                                        // Without Ctrl, the original moves to that day and is
                                        // saved with both its old and new day.
                                        tsContainer.Timesheet.SetMember("BeginTime", day.BeginTime);
                                        tsContainer.Timesheet.SetMember("EndTime", day.BeginTime.AddHours(duration));
                                        tsContainer.Timesheet.SetMember("IsDurationTimesheet", true);

                                        viewModel.SaveTimesheet(tsContainer.Timesheet, oldDay.Value.Date, day.BeginTime.Date);
                                    }
                                }
                            }
                        }
                        else if (timesheet != null)
                        {
                            // The new start comes from the top of the floating copy. Pointer Y in
                            // the panel minus pointer Y in the copy gives the copy's top in panel
                            // coordinates, which is converted to a time and rounded.
                            DateTime newBeginTime = CalendarDayPanel.RoundTime(timesheet.GetTime(new Point(0, e.GetPosition(timesheet).Y - e.GetPosition(DragDropContent).Y)));
                            if (tsContainer != null && !tsContainer.Timesheet.IsReadOnly
                                && DaldaVia.Data.Security.PermissionEvaluator.HasInitialEntityPermission(tsContainer.Timesheet, DaldaVia.Data.Security.PermissionType.Update))
                            {
                                oldDay = ((IDuration)tsContainer.Timesheet).BeginTime.Date;
                                newDay = newBeginTime.Date;

                                decimal? duration = ((IDuration)tsContainer.Timesheet).DurationInHours;
                                // A top resize changes only BeginTime; the end time stays as it
                                // was.
                                if (resizeUp)
                                {
                                    tsContainer.Timesheet.SetMember("BeginTime", newBeginTime);
                                    viewModel.SaveTimesheet(tsContainer.Timesheet, newBeginTime.Date);
                                }
                                else if (resizeDown)
                                {
                                    // A bottom resize takes the end time from the copy's bottom
                                    // edge, its top plus its actual height. BeginTime is left
                                    // untouched.
                                    DateTime newEndTime = CalendarDayPanel.RoundTime(timesheet.GetTime(new Point(0, e.GetPosition(timesheet).Y - e.GetPosition(DragDropContent).Y + DragDropContent.ActualHeight)));
                                    tsContainer.Timesheet.SetMember("EndTime", newEndTime);
                                    viewModel.SaveTimesheet(tsContainer.Timesheet, newBeginTime.Date);
                                }
                                else if (Keyboard.Modifiers == ModifierKeys.Control)
                                {
                                    // A Ctrl copy keeps the duration and is cloned into the data
                                    // environment of the selected connection.
                                    var ts = tsContainer.Timesheet.Clone(true, true, ViewModel.SelectedDataContextConnection.DataContext.Environment);
                                    ts.SetMember("BeginTime", newBeginTime);
                                    ts.SetMember("EndTime", newBeginTime.AddHours((double)duration.Value));
                                    ts.SetMember("IsDurationTimesheet", false);
                                    viewModel.SelectedMonth.Timesheets.Add(new TimesheetContainer(ts));
                                    viewModel.SaveTimesheet(ts, oldDay.Value.Date, newBeginTime.Date);
                                }
                                else if ((DateTime)tsContainer.Timesheet.GetMember("BeginTime") != newBeginTime)
                                {
                                    // A move is saved only when the rounded start actually
                                    // changed, so a drop back onto the same slot writes nothing.
                                    // The end time keeps the original duration.
                                    tsContainer.Timesheet.SetMember("BeginTime", newBeginTime);
                                    tsContainer.Timesheet.SetMember("EndTime", newBeginTime.AddHours((double)duration.Value));
                                    tsContainer.Timesheet.SetMember("IsDurationTimesheet", false);
                                    viewModel.SaveTimesheet(tsContainer.Timesheet, oldDay.Value.Date, newBeginTime.Date);
                                }
                            }
                        }
                        if (oldDay != null && newDay != null)
                        {
                            // The old and new days found in the selected month raise a
                            // TimesheetsDay change so their displays refresh. The resize branches
                            // also set both days.
                            viewModel.SelectedMonth.Days.Where(d => d.BeginTime == oldDay.Value || d.BeginTime == newDay.Value).ToList().ForEach(d => d.NotifyPropertyChanged("TimesheetsDay"));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged and shown, and the month's timesheets are reloaded.
                    DaldaVia.Common.Logger.Write(LogLevel.Error, ex);
                    ErrorDialog.ShowErrorMessage(ex);
                    ViewModel.SelectedMonth.ReloadTimesheets();
                }
            }
            // Cleanup runs after every release, with or without a drag. The template timesheets
            // are reloaded and the event is marked handled.
            EndDragAndDrop();
            ViewModel.LeftMouseButtonPressed = false;
            ViewModel.LoadTemplateTimesheets(false);
            e.Handled = true;
        }

        /// <summary>
        /// Updates the copy indicator when Ctrl is pressed during a drag, unless the no-drop
        /// indicator is showing. Escape cancels the drag without saving.
        /// </summary>
        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (NoCursor.Visibility != Visibility.Visible)
            {
                if (mouseIsPressed && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    SetCursor(Cursors.IBeam);
                }
                else
                {
                    SetCursor(Cursors.Arrow);
                }
            }
            if (e.Key == Key.Escape)
            {
                EndDragAndDrop();
            }
        }

        /// <summary>
        /// Does the same as KeyDown without the Escape handling, so releasing Ctrl switches back to
        /// the arrow.
        /// </summary>
        private void MainWindow_KeyUp(object sender, KeyEventArgs e)
        {
            if (NoCursor.Visibility != Visibility.Visible)
            {
                if (mouseIsPressed && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    SetCursor(Cursors.IBeam);
                }
                else
                {
                    SetCursor(Cursors.Arrow);
                }
            }
        }

        /// <summary>
        /// Finds the CalendarDayPanel named TimesheetEntriesTimePanel under the pointer, searching
        /// MonthGrid in month view and WeekGrid otherwise. It returns null when there is none.
        /// </summary>
        private CalendarDayPanel GetTimesheetPanel(MouseEventArgs e)
        {
            var parent = WeekGrid;
            if (viewModel.CalendarViewMode == CalendarViewMode.Month)
            {
                parent = MonthGrid;
            }
            DurationTimesheetGrid.GetElementsAtPointOfType<Border>(e.GetPosition(parent));
            return parent.GetElementsAtPointOfType<CalendarDayPanel>(e.GetPosition(parent)).FirstOrDefault(element => element.Name == "TimesheetEntriesTimePanel");
        }

        /// <summary>
        /// Finds a Border in the duration row whose DataContext is a Day, or returns null.
        /// </summary>
        private FrameworkElement GetDurationTimesheetBorder(MouseEventArgs e)
        {
            var parent = DurationTimesheetGrid;
            return parent.GetElementsAtPointOfType<Border>(e.GetPosition(parent)).FirstOrDefault(element => element.DataContext is Day);
        }

        /// <summary>
        /// A drop is allowed within the visible height of the scroll viewer that holds the day
        /// panel, or anywhere over a duration-row day. For example, a pointer 10 units above the
        /// viewer gives p.Y = -10 and is refused unless it is over the duration row.
        /// </summary>
        private bool CanDrop(MouseEventArgs e)
        {
            var scrollViewer = GetTimesheetPanel(e).ParentOfType<ScrollViewer>();
            var p = e.GetPosition(scrollViewer);
            return ((scrollViewer != null && p.Y >= 0 && p.Y <= scrollViewer.ActualHeight) || GetDurationTimesheetBorder(e) != null);
        }

        /// <summary>
        /// IBeam shows the copy indicator and Wait shows the no-drop indicator; both leave the real
        /// cursor as it was. Any other cursor is applied to the control and hides both indicators.
        /// </summary>
        private void SetCursor(Cursor cursor)
        {
            if (cursor == Cursors.IBeam)
            {
                CopyCursor.Visibility = Visibility.Visible;
                NoCursor.Visibility = Visibility.Collapsed;
            }
            else if (cursor == Cursors.Wait)
            {
                CopyCursor.Visibility = Visibility.Collapsed;
                NoCursor.Visibility = Visibility.Visible;
            }
            else
            {
                Cursor = cursor;
                CopyCursor.Visibility = Visibility.Collapsed;
                NoCursor.Visibility = Visibility.Collapsed;
            }
        }
    }
}
