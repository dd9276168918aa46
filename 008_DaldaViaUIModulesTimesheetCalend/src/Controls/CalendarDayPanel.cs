/*
 * Lays out timesheet and signal items as time-proportional blocks on one calendar day, and turns
 * mouse input on that day into selection, editing and creation of timesheets. ArrangeOverride maps
 * each child's begin and end to a vertical span of the day, where 1440 minutes fill the panel
 * height; when overlapping is off, it first splits overlapping items into side-by-side columns.
 * Both mouse buttons go through shared down and up handlers, which call the view model to select
 * items or to create timesheets on double-click. A single press on empty space starts a drag: the
 * move handler gets a new timesheet from the view model, and the owning Calendar's drag-drop
 * content shows it while the end time follows the pointer. The release handler then saves it, or
 * queues a job when the entity is still a temporary one. The press, move and release handlers
 * share the drag fields, so they must run in that order.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DaldaVia.UI.Common.Composition;
using System.Runtime.Serialization.Json;
using System.ComponentModel.Composition.Hosting;
using DaldaVia.UI.Common.Events;
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Composition;
using System.Reactive.Linq;
using DaldaVia.Data;
using System.Reactive.Subjects;
using System.Globalization;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using DaldaVia.SignalProcessing;
using DaldaVia.UI.Modules.TimesheetCalendar.Properties;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    public class CalendarDayPanel : DayPanel
    {
        public static readonly DependencyProperty AdaptToLocalTimeProperty = DependencyProperty.Register(
            "AdaptToLocalTime",
            typeof(bool),
            typeof(CalendarDayPanel),
            new PropertyMetadata(false));

        public static readonly DependencyProperty DisplayItemsOverlappingProperty = DependencyProperty.Register(
            "DisplayItemsOverlapping",
            typeof(bool),
            typeof(CalendarDayPanel),
            new PropertyMetadata(true));

        public static readonly DependencyProperty ItemMarginProperty = DependencyProperty.Register(
            "ItemMargin",
            typeof(double),
            typeof(CalendarDayPanel),
            new PropertyMetadata(0.0));
        
        /// <summary>
        /// Threshold for double clicks; the handlers below use the event's ClickCount rather than
        /// this value.
        /// </summary>
        private static TimeSpan doubleClickThreshold = TimeSpan.FromMilliseconds(300);

        private DateTime lastClick;

        /// <summary>
        /// Timesheet entity being created by dragging; it is read and written dynamically through
        /// BeginTime and EndTime, and is null whenever no drag creation is in progress.
        /// </summary>
        private dynamic newTimesheet;

        /// <summary>
        /// Y of the mouse press within this panel; it is the top edge of the dragged timesheet,
        /// from which its begin and end times are computed.
        /// </summary>
        private double newTimesheetTop;

        /// <summary>
        /// Y of the mouse press relative to the owning Calendar, below its header grid; it is used
        /// as the Canvas.Top of the drag-drop content.
        /// </summary>
        private double newTimesheetY;

        /// <summary>
        /// False from the press until the first move, which requests the new timesheet; later moves
        /// only resize it.
        /// </summary>
        private bool newTimesheetInitialized;

        private TimesheetCalendarViewModel viewModel;

        /// <summary>
        /// Last move event; Create and UpdateDragDropTimesheet read pointer positions from it, so
        /// it must be set before either runs.
        /// </summary>
        private MouseEventArgs lastMouseMoveEventArgs;

        /// <summary>
        /// Horizontal inset, in pixels, of the drag-drop content on each side of the items control.
        /// </summary>
        private static double timesheetMargin = 15;

        /// <summary>
        /// Column layout for one child when items must not overlap: Group is a cluster of items
        /// that overlap one another in time, Position is the zero-based column within it,
        /// NumberOfItems is the column count of the group, and EndTime is used to find a free
        /// column.
        /// </summary>
        private class DictionaryRating
        {
            public int Group { get; set; }

            public int NumberOfItems { get; set; }

            public int Position { get; set; }

            public DateTime EndTime { get; set; }
        }

        /// <summary>
        ///     A temporary timesheet indicates, that no timesheet has been selected. The selected calendar day
        ///     is used as timesheet day. The timesheet is deleted if moved to another day.
        /// </summary>

        private bool temporaryDragDropTimesheet;

        /// <summary>
        /// True from a left or right press on empty space inside a Calendar until any button is
        /// released; it gates drag creation and tells the async callback whether to save at once.
        /// </summary>
        private bool mouseIsPressed;

        /// <summary>
        /// The panel starts out unable to take focus; a press makes it focusable only long enough
        /// to call Focus, and the GotFocus handler turns focus off again.
        /// </summary>
        public CalendarDayPanel()
        {
            Focusable = false;
            MouseLeftButtonDown += CalendarDayPanel_MouseLeftButtonDown;
            MouseLeftButtonUp += CalendarDayPanel_MouseLeftButtonUp;
            MouseMove += CalendarDayPanel_MouseMove;
            MouseRightButtonDown += CalendarDayPanel_MouseRightButtonDown;
            MouseRightButtonUp += CalendarDayPanel_MouseRightButtonUp;

            viewModel = CompositionCatalog.Current.GetExportedValue<TimesheetCalendarViewModel>();

            GotFocus += (sender, e) => { Focusable = false; };
        }

        public bool AdaptToLocalTime
        {
            get { return (bool) GetValue(AdaptToLocalTimeProperty); }
            set { SetValue(AdaptToLocalTimeProperty, value); }
        }

        public bool DisplayItemsOverlapping
        {
            get { return (bool) GetValue(DisplayItemsOverlappingProperty); }
            set { SetValue(DisplayItemsOverlappingProperty, value); }
        }

        public double ItemMargin
        {
            get { return (double) GetValue(ItemMarginProperty); }
            set { SetValue(ItemMarginProperty, value); }
        }

        /// <summary>
        /// Snaps a time to the nearest multiple of the configured snap interval within the day,
        /// rounding exact halves down, and drops seconds. With a 15-minute interval, 10:08 gives
        /// 608 % 15 = 8, which is more than 7, so it becomes 10:15; 10:07 gives 7, so it becomes
        /// 10:00. Seconds are ignored by the int cast before rounding and cut off by the final
        /// rebuild from date, hour and minute.
        /// </summary>
        public static DateTime RoundTime(DateTime dateTime)
        {
            var roundInterval = DaldaViaApplication.Current.ApplicationSettings.TimesheetSnapInterval.TotalMinutes;
            var newTime = dateTime;
            var roundedMinutes = (int) newTime.TimeOfDay.TotalMinutes % roundInterval;
            if (roundedMinutes > (int) (roundInterval / 2))
                newTime = newTime.AddMinutes(roundInterval - roundedMinutes);
            else
                newTime = newTime.AddMinutes(roundedMinutes*-1);
            return newTime.Date.AddHours(newTime.Hour).AddMinutes(newTime.Minute);
        }

        /// <summary>
        /// Maps a vertical position to a time on Day, with the panel height standing for 24 hours;
        /// with ActualHeight 720, Y 360 gives 720 minutes, which is 12:00. Minutes are truncated,
        /// not rounded.
        /// </summary>
        public override DateTime GetTime(Point point)
        {
            return Day.AddMinutes((int) (1440/ActualHeight*point.Y));
        }

        /// <summary>
        /// Takes the widest child as the width only when the width is unbounded, and measures the
        /// children only in that case; an unbounded height falls back to 800 pixels so the day
        /// still has a finite scale.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0;
            double height = 0;
            if (availableSize.Width == double.PositiveInfinity)
            {
                foreach (UIElement element in Children)
                {
                    element.Measure(availableSize);
                    width = Math.Max(element.DesiredSize.Width, width);
                }
            }
            else
            {
                width = availableSize.Width;
            }

            if (availableSize.Height == double.PositiveInfinity)
            {
                height = 800;
            }
            else
            {
                height = availableSize.Height;
            }

            return new Size(width, height);
        }

        /// <summary>
        /// Has two passes: an optional column assignment that runs only when
        /// DisplayItemsOverlapping is false, and then the positioning of every child. A child whose
        /// times can't be resolved is not arranged.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Dictionary<UIElement, DictionaryRating> layoutResult = new Dictionary<UIElement, DictionaryRating>();
            if (!DisplayItemsOverlapping)
            {
                // Only ContentPresenters whose content is an IDuration, and non-presenter children
                // with attached start and end times, take part in the column layout.
                Dictionary<UIElement, IDuration> durations = new Dictionary<UIElement, IDuration>();
                foreach (UIElement element in this.Children)
                {
                    var presenter = element as System.Windows.Controls.ContentPresenter;

                    if (presenter != null)
                    {
                        var duration = presenter.Content as IDuration;
                        if (duration != null)
                            durations.Add(element, duration);
                    }
                    else
                        durations.Add(element, new DaldaVia.Data.DataModel.Duration(DayPanel.GetStartTime(element), DayPanel.GetEndTime(element)));
                }

                // Sorting by begin and then by end lets one sweep assign columns greedily.
                var i =
                    durations.OrderBy(d => d.Value.BeginTime).ThenBy(d => d.Value.EndTime);
                var group = 0;
                int position = 0;
                DateTime lastEndTime = DateTime.MinValue;
                foreach (var d in i)
                {
                    // An item that starts at or after the latest end seen so far overlaps nothing
                    // before it, so it opens a new group with column 0.
                    if (d.Value.BeginTime >= lastEndTime)
                    {
                        group++;
                        position = 0;
                    }
                    else
                    {
                        // Within the group, take the latest end of each column and pick the column
                        // that frees up first. For A 9:00-10:00, B 9:30-11:00 and C 10:00-10:30: A
                        // gets column 0; B starts before 10:00, so it gets new column 1; C starts
                        // at 10:00, when column 0 is free, so it reuses column 0.
                        var earliestFreeColumn = layoutResult.Where(d2 => d2.Value.Group == group).GroupBy(d2 => d2.Value.Position).Select(g => g.MaxBy(d2 => d2.Value.EndTime)).MinBy(d2 => d2.Value.EndTime);
                        if (d.Value.BeginTime >= earliestFreeColumn.Value.EndTime)
                        {
                            position = earliestFreeColumn.Value.Position;
                        }
                        else {
                            // No column is free yet, so the item opens a new column whose index is
                            // the number of distinct columns already in the group.
                            position = layoutResult.Where(d2 => d2.Value.Group == group).Select(d2 => d2.Value.Position).Distinct().Count();
                        }
                    }

                    layoutResult.Add(d.Key, new DictionaryRating() { Group = group, Position = position, EndTime = d.Value.EndTime });
                    position++;
                    if (d.Value.EndTime > lastEndTime)
                        lastEndTime = d.Value.EndTime;
                }
                foreach (var duration in layoutResult)
                {
                    // Each item learns how many columns its group needs, which sets how narrow it
                    // is drawn; in the A, B, C example all three get 2.
                    duration.Value.NumberOfItems = layoutResult.Where(d => d.Value.Group == duration.Value.Group).Select(d => d.Value.Position).Distinct().Count();
                }
            }

            // Resolves each child's time span from its content in this order: a signal container
            // holding a duration or point signal, a timesheet container's timesheet, content that
            // is itself an IDuration, and then any SignalBase.
            foreach (UIElement element in this.Children)
            {
                DateTime? startTime = null;
                DateTime? endTime = null;
                var presenter = element as System.Windows.Controls.ContentPresenter;
                if (presenter != null)
                {
                    DaldaVia.SignalProcessing.SignalTypes.DurationSignal durationSignal = null;
                    DaldaVia.SignalProcessing.SignalTypes.PointSignal pointSignal = null;
                    IDuration duration = null;
                    SignalBase signal = null;

                    var container = presenter.Content as SignalContainer;
                    if (container != null)
                    {
                        durationSignal = container.Signal as DaldaVia.SignalProcessing.SignalTypes.DurationSignal;
                        pointSignal = container.Signal as DaldaVia.SignalProcessing.SignalTypes.PointSignal;
                    }
                    else
                    {
                        var timesheetContainer = presenter.Content as TimesheetContainer;
                        if (timesheetContainer != null)
                            duration = timesheetContainer.Timesheet as IDuration;

                        if (duration == null)
                            duration = presenter.Content as IDuration;
                        
                        if (duration == null)
                            signal = presenter.Content as SignalBase;                        
                    }

                    if (durationSignal != null)
                    {
                        startTime = durationSignal.BeginTime;
                        endTime = durationSignal.EndTime;
                    }
                    else if (pointSignal != null)
                    {
                        startTime = pointSignal.EventTime;
                        endTime = pointSignal.EventTime;
                    }
                    else if (duration != null)
                    {
                        startTime = duration.BeginTime;
                        endTime = duration.EndTime;

                        // A duration with no end, or with an end before its begin, is drawn as one
                        // hour long.
                        if (!endTime.HasValue || endTime.Value < startTime.Value)
                            endTime = startTime.Value.AddHours(1);
                    }
                    else if (signal != null)
                    {
                        // A plain signal is placed only when its whole extent lies within Day;
                        // otherwise it is left unarranged.
                        if (signal.MinExtent >= Day && signal.MaxExtent <= Day.AddDays(1))
                        {
                            startTime = signal.MinExtent;
                            endTime = signal.MaxExtent;
                        }
                    }
                }
                else
                {
                    startTime = GetStartTime(element);
                    endTime = GetEndTime(element);
                }

                if (startTime.HasValue && endTime.HasValue)
                {
                    if (AdaptToLocalTime)
                    {
                        startTime = startTime.Value.ToLocalTime();
                        endTime = endTime.Value.ToLocalTime();
                    }

                    // Auf den heutigen Tag begrenzen
                    if (startTime.Value.Date != DateTime.MinValue && startTime.Value.Date < Day.Date) 
                        startTime = Day.Date;

                    // An end after Day is clipped to the last millisecond of Day, so the block
                    // stops at the bottom edge; like the start clip, this is skipped for times on
                    // the DateTime.MinValue date.
                    if (startTime.Value.Date != DateTime.MinValue && endTime.Value.Date > Day.Date) 
                        endTime = Day.Date.AddDays(1).AddMilliseconds(-1);

                    // Top and height are the time of day and the duration as fractions of 1440
                    // minutes; with a height of 960, 06:00 gives top 240, and 06:00 to 07:30 gives
                    // height 60.
                    double top = startTime.Value.Subtract(startTime.Value.Date).TotalMinutes / 1440 * finalSize.Height;
                    double height = endTime.Value.Subtract(startTime.Value).TotalMinutes / 1440 * finalSize.Height;

                    double margin = ItemMargin;
                    double width = finalSize.Width - 2 * ItemMargin;
                    
                    // Splits the width into equal columns with 2-pixel gaps. For width 300 and 3
                    // columns, each is (300 - 4) / 3 = 98.67, and column 2 starts at 2 * 98.67 + 4
                    // = 201.33 past the margin.
                    if (!DisplayItemsOverlapping && layoutResult[element].NumberOfItems > 1)
                    {
                        width = (width - ((layoutResult[element].NumberOfItems - 1) * 2)) / layoutResult[element].NumberOfItems;
                        margin += layoutResult[element].Position * width + layoutResult[element].Position * 2;
                    }
                    // A point signal has zero length, so it is stretched to the full panel height
                    // to stay visible.
                    if (height == 0)
                    {
                        System.Windows.Controls.ContentPresenter pointPresenter = element as System.Windows.Controls.ContentPresenter;
                        if (pointPresenter != null)
                        {
                            SignalContainer container = pointPresenter.Content as SignalContainer;
                            if (container != null && container.Signal is DaldaVia.SignalProcessing.SignalTypes.PointSignal)
                            {
                                height = finalSize.Height;
                            }
                        }
                    }
                    
                    if (width < 0) width = 0;
                    // Elements with negative height are not arranged.
                    if (height >= 0)
                        element.Arrange(new Rect(margin, top, width, height));
                }
            }
            return finalSize;
        }

        /// <summary>
        /// Left and right buttons share one down handler and one up handler; the flag tells the
        /// view model which button was used.
        /// </summary>
        private void CalendarDayPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CalendarDayPanel_MouseDown(sender, e, true);
        }

        private void CalendarDayPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CalendarDayPanel_MouseButtonUp(sender, e);
        }

        private void CalendarDayPanel_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            CalendarDayPanel_MouseButtonUp(sender, e);
        }

        private void CalendarDayPanel_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            CalendarDayPanel_MouseDown(sender, e, false);
        }

        /// <summary>
        /// Routes a press by the DataContext of the element under the pointer: a timesheet is
        /// selected and edited on double-click, a signal is selected and turned into a timesheet on
        /// double-click, and empty space clears the selection, then creates a one-hour timesheet on
        /// double-click or starts a drag on a single press. Control held down is passed on, so the
        /// selection is extended rather than replaced.
        /// </summary>
        private void CalendarDayPanel_MouseDown(object sender, MouseButtonEventArgs e, bool left)
        {
            // This flag is set for right presses too, and the shared up handler clears it.
            viewModel.LeftMouseButtonPressed = true;

            Focusable = true;
            Focus();
            var position = e.GetPosition(this);

            TimesheetContainer timesheet = null;
            SignalContainer selectedSignal = null;

            // Presses at or above the top edge only update lastClick and mark the event handled.
            if (position.Y > 0)
            {
                var sourceElement = e.OriginalSource as FrameworkElement;
                if (sourceElement != null)
                {
                    timesheet = sourceElement.DataContext as TimesheetContainer;
                    selectedSignal = sourceElement.DataContext as SignalContainer;
                    KeyValuePair<DaldaVia.Data.EntityObject, DeviceContainer>? selectedDevice = null;
                    var parentItemsControl = sourceElement.ParentOfType<System.Windows.Controls.ItemsControl>();
                    if (parentItemsControl != null)
                    {
                        // The device row is taken from the enclosing ItemsControl, whose
                        // DataContext is an entity-to-DeviceContainer pair.
                        selectedDevice = parentItemsControl.DataContext as KeyValuePair<EntityObject, DeviceContainer>?;
                    }


                    if (timesheet != null)
                    {
                        viewModel.SelectTimesheet(timesheet.Timesheet.ObjectUuid, (Keyboard.Modifiers & ModifierKeys.Control) != 0, Day, left);
                        // Only entities of model APP_Timesheet open the editor on double-click;
                        // other timesheet-like entities are only selected.
                        if (e.ClickCount == 2 && timesheet.Timesheet.ModelEntityName == "APP_Timesheet")
                        {
                            viewModel.EditTimesheet(timesheet.Timesheet);
                        }
                    }
                    else if (selectedSignal != null)
                    {
                        viewModel.SelectSignal(selectedSignal, (Keyboard.Modifiers & ModifierKeys.Control) != 0, Day, left);

                        // Set selected device
                        if(selectedDevice.HasValue && selectedDevice.Value.Key != viewModel.SelectedDevice)
                            viewModel.SelectedDevice = selectedDevice.Value.Key;

                        if (e.ClickCount == 2)
                        {
                            // The timesheet entity is delivered asynchronously and filled in on
                            // the dispatcher thread, because it is a UI-bound object; failures are
                            // logged and shown in a dialog.
                            viewModel.CreateNewTimesheet().ObserveOnDispatcher().Subscribe(
                                eo =>
                                {
                                    dynamic timesheetContainer = eo;

                                    timesheetContainer.APP_BeginTime = RoundTime(selectedSignal.BeginTime);
                                    timesheetContainer.APP_EndTime = RoundTime(selectedSignal.EndTime);

                                    // A signal that snaps to zero or negative length, such as a
                                    // short call rounded to the same slot, gets a one-hour
                                    // timesheet instead.
                                    if (timesheetContainer.APP_EndTime <= timesheetContainer.APP_BeginTime)
                                        timesheetContainer.APP_EndTime = RoundTime(timesheetContainer.APP_BeginTime.AddHours(1));

                                    var calendarSignal = selectedSignal.Signal as CalendarSignal;
                                    if (calendarSignal != null)
                                    {
                                        // No convertion to remote machine time here because the appointment will be converted in the
                                        // SaveCreateTimesheetResult method.
                                        ((EntityObject)timesheetContainer).SetTextMemberTruncated("APP_Description", calendarSignal.Description);
                                        ((EntityObject)timesheetContainer).SetTextMemberTruncated("APP_Location", calendarSignal.Location);
                                    }

                                    var phonecallSignal = selectedSignal.Signal as PhoneCallSignal;

                                    if (phonecallSignal != null)
                                    {
                                        // The booking text uses remote party and number as "party
                                        // (number)", or whichever one exists, or "?" when neither
                                        // does.
                                        var hasRemoteParty = !string.IsNullOrWhiteSpace(phonecallSignal.RemoteParty);
                                        var hasPhoneNumber = !string.IsNullOrWhiteSpace(phonecallSignal.PhoneNumber);

                                        var sPhoneCall = "?";
                                        if (hasRemoteParty && hasPhoneNumber)
                                            sPhoneCall = string.Format("{0} ({1})", phonecallSignal.RemoteParty, phonecallSignal.PhoneNumber);
                                        else if (hasRemoteParty)
                                            sPhoneCall = phonecallSignal.RemoteParty;
                                        else if (hasPhoneNumber)
                                            sPhoneCall = phonecallSignal.PhoneNumber;

                                        var bookingDescription = String.Format(Properties.Resources.PhoneCallSignal_BookingDescriptionTemplate, sPhoneCall);

                                        ((EntityObject)timesheetContainer).SetTextMemberTruncated("APP_Description", bookingDescription);
                                    }

                                    viewModel.AddTimesheet(false, timesheetContainer, true);
                                },
                                ex =>
                                {
                                    Logger.Write(LogLevel.Error, ex);
                                    ErrorDialog.ShowErrorMessage(ex);
                                },
                                () => { });
                        }
                    }
                    else
                    {
                        viewModel.ClearSelectedItems(false);

                        if (e.ClickCount == 2)
                        {
                            viewModel.CreateNewTimesheet().ObserveOnDispatcher().Subscribe(
                                eo =>
                                {
                                    dynamic timesheetContainer = eo;

                                    // The begin time is the clicked position, worked out as in
                                    // GetTime and snapped; the end is one hour later, snapped
                                    // again.
                                    timesheetContainer.APP_BeginTime = RoundTime(Day.AddMinutes((int)(1440/ActualHeight*position.Y)));
                                    timesheetContainer.APP_EndTime = RoundTime(timesheetContainer.APP_BeginTime.AddHours(1));
                                    viewModel.AddTimesheet(false, timesheetContainer, true);
                                },
                                ex =>
                                {
                                    Logger.Write(LogLevel.Error, ex);
                                    ErrorDialog.ShowErrorMessage(ex);
                                },
                                () => { });
                        }
                        else
                        {
                            // A single press on empty space selects this day and records the press
                            // position for a possible drag; it needs an enclosing Calendar and a
                            // selected month.
                            var calendar = this.ParentOfType<Calendar>();
                            if (calendar != null && viewModel.SelectedMonth != null)
                            {
                                viewModel.SelectDay(viewModel.SelectedMonth.BeginTime, Day);
                                viewModel.UpdateSelectedItemsDuration(false);

                                // The Calendar's Y minus its header height is where the drag-drop
                                // content starts, while position.Y within this panel gives the
                                // begin time.
                                newTimesheetY = e.GetPosition(calendar).Y - calendar.HeaderGrid.ActualHeight;
                                newTimesheetTop = position.Y;
                                newTimesheetInitialized = false;

                                mouseIsPressed = true;

                                // Capturing the mouse keeps move and release events coming here
                                // while the drag leaves the panel.
                                CaptureMouse();
                            }
                        }
                    }
                }
            }
            lastClick = DateTime.Now;
            e.Handled = true;
        }

        /// <summary>
        /// Ends a press. A timesheet already obtained through the drag is saved at once; a
        /// temporary one only registers a pending job, and the async callback in the move handler
        /// removes that job and saves once the real entity arrives.
        /// </summary>
        private void CalendarDayPanel_MouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            viewModel.LeftMouseButtonPressed = false;
            mouseIsPressed = false;

            if (newTimesheet != null)
            {
                if (temporaryDragDropTimesheet)
                {
                    viewModel.AddJob(Properties.Resources.TimesheetCalendar_CreateTimesheet);
                }
                else
                {
                    SaveDragDropTimesheet();
                }
            }
            ReleaseMouseCapture();
        }

        /// <summary>
        /// The end time comes from the press position plus the height the drag content reached. The
        /// timesheet is added only if it lasts longer than zero and starts on the selected day, or
        /// the view mode isn't 0. Either way the drag ends and newTimesheet is cleared, so a later
        /// release does nothing.
        /// </summary>
        private void SaveDragDropTimesheet()
        {
            var calendar = this.ParentOfType<Calendar>();
            if (calendar != null && newTimesheet != null)
            {
                newTimesheet.EndTime = RoundTime(Day.AddMinutes((int) (1440/ActualHeight*(newTimesheetTop + calendar.DragDropContent.Height))));
                if ((newTimesheet.BeginTime.Date == calendar.ViewModel.SelectedDay || calendar.ViewModel.CalendarViewMode != 0) && newTimesheet.BeginTime != newTimesheet.EndTime)
                {
                    calendar.ViewModel.AddTimesheet(false, newTimesheet, true);
                }

                newTimesheet = null;
                calendar.EndDragAndDrop();
            }
        }

        /// <summary>
        /// Drag creation runs only for the panel named TimesheetEntriesTimePanel, and only while a
        /// press on empty space is active; the first move requests the entity and later moves
        /// resize it.
        /// </summary>
        private void CalendarDayPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.mouseIsPressed && this.Name == "TimesheetEntriesTimePanel")
            {
                Calendar calendar = this.ParentOfType<Calendar>();
                this.lastMouseMoveEventArgs = e;
                if (calendar != null)
                {
                    if (this.newTimesheetInitialized)
                    {
                        UpdateDragDropTimesheet();
                        return;
                    }

                    this.newTimesheetInitialized = true;

                    // Avoid that a new timesheet record is created and will be deleted for every small move
                    DaldaVia.Data.EntityObject temporaryTimesheet = null;
                    // The view model may hand back a temporary entity at once through the out
                    // parameter, while the real one arrives later through the callback.
                    viewModel.CreateNewTimesheet(out temporaryTimesheet).ObserveOnDispatcher().Subscribe(
                        eo =>
                        {
                            // Without a temporary entity, the callback's entity is the first one
                            // to show, so the drag visual is built here.
                            if (temporaryTimesheet == null)
                            {
                                // Save the new timesheet
                                newTimesheet = eo;
                                CreateDragDropTimesheet();
                            }
                            else
                            {
                                // Use the temporary timesheet as base, but use the right instance of (if you use
                                // temporaryTimesheet every change would also change the instance of the
                                // temporary timesheet)
                                IDuration container = eo as IDuration;
                                // Otherwise the times set on the temporary entity while dragging
                                // are copied to the real entity, so the drag goes on with no
                                // visible jump.
                                container.BeginTime = (DateTime)temporaryTimesheet.GetMember("BeginTime");
                                container.EndTime = (DateTime)temporaryTimesheet.GetMember("EndTime");

                                newTimesheet = container;
                            }

                            temporaryDragDropTimesheet = false;
                                    
                            // The button came up before the entity arrived, so the release handler
                            // couldn't save; the pending job is removed and the save is done here.
                            if (!mouseIsPressed)
                            {
                                viewModel.RemoveAllJobs(Properties.Resources.TimesheetCalendar_CreateTimesheet);
                                SaveDragDropTimesheet();
                            }
                        },
                        ex =>
                        {
                            ErrorDialog.ShowErrorMessage(ex);
                            Logger.Write(LogLevel.Error, ex);
                        },
                        () => { });

                    // This assignment runs after Subscribe returns, before the dispatcher-posted
                    // callback, which sets the flag back to false.
                    temporaryDragDropTimesheet = temporaryTimesheet != null;
                    if (temporaryDragDropTimesheet)
                    {
                        newTimesheet = temporaryTimesheet;
                        CreateDragDropTimesheet();
                        return;
                    }

                    // With no temporary entity there is nothing to draw yet, so a 50 ms timer
                    // waits until the entity arrives or the button is released, then resizes the
                    // visual once and refreshes the Calendar's layout before stopping.
                    DispatcherTimer timer = new DispatcherTimer();
                    timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                    timer.Tick += delegate(object sender1, EventArgs e1)
                    {
                        if (!this.mouseIsPressed || (this.newTimesheetInitialized && this.newTimesheet != null))
                        {
                            UpdateDragDropTimesheet();
                            calendar.UpdateLayout();
                            timer.Stop();
                        }
                    };
                    timer.Start();
                }
            }
        }

        /// <summary>
        /// Sets the begin time from the press position and places the Calendar's drag-drop content
        /// over this column. Its left edge is the items control's X within the Calendar, found as
        /// the difference of the two pointer positions, plus timesheetMargin; it starts at zero
        /// height and grows in UpdateDragDropTimesheet.
        /// </summary>
        private void CreateDragDropTimesheet()
        {
            this.newTimesheet.BeginTime = RoundTime(Day.AddMinutes((int)(1440/ActualHeight*newTimesheetTop)));
            System.Windows.Controls.ItemsControl items = this.ParentOfType<System.Windows.Controls.ItemsControl>();
            if (items != null)
            {
                Calendar calendar = this.ParentOfType<Calendar>();
                TimesheetContainer container = new TimesheetContainer(newTimesheet);
                Point materialItemsControlPosition = this.lastMouseMoveEventArgs.GetPosition(items);
                Point calendarPosition = this.lastMouseMoveEventArgs.GetPosition(calendar);
                calendar.DragDropContent.SetValue(System.Windows.Controls.Canvas.LeftProperty, (calendarPosition.X - materialItemsControlPosition.X) + timesheetMargin);
                calendar.DragDropContent.SetValue(System.Windows.Controls.Canvas.TopProperty, this.newTimesheetY);
                double width = items.ActualWidth - (2.0 * timesheetMargin);
                if (width < 0.0)
                {
                    width = 0.0;
                }
                calendar.DragDropContent.Width = width;
                calendar.DragDropContent.Height = 0.0;
                calendar.SetDragDropContent(container);
            }
        }

        /// <summary>
        /// Stretches the dragged timesheet to the pointer. Only a downward drag, a positive offset,
        /// changes anything. The end is snapped from the press position plus the offset; with
        /// ActualHeight 1440, top 540 (09:00) and offset 90 give 10:30. The visual grows only while
        /// the end stays on the begin date or is exactly midnight after it.
        /// </summary>
        private void UpdateDragDropTimesheet()
        {
            if (this.mouseIsPressed && this.newTimesheet != null)
            {
                Calendar calendar = this.ParentOfType<Calendar>();
                double offset = this.lastMouseMoveEventArgs.GetPosition(calendar.DragDropContent).Y;
                if (offset > 0.0)
                {
                    this.newTimesheet.EndTime = RoundTime(Day.AddMinutes((int) (1440/ActualHeight*(this.newTimesheetTop + offset))));
                    if (this.newTimesheet.BeginTime.Date == this.newTimesheet.EndTime.Date
                        || (this.newTimesheet.BeginTime.Date.AddDays(1) == this.newTimesheet.EndTime.Date && this.newTimesheet.EndTime.TimeOfDay == TimeSpan.Zero))
                    {
                        calendar.DragDropContent.Height = offset;
                    }
                }
            }
        }
    }
}
