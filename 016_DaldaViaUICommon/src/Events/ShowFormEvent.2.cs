/*
 * Defines an event that asks for a form to be shown for an entity object, plus its args. There are
 * six constructors, and each one fills a different subset of the properties; the rest stay null.
 * Four constructors take a model entity name and form name and set Flags to
 * SaveSaveAndCloseCancel. The other two take explicit ShowFormFlags, never set ModelEntityName,
 * and only the second of them sets FormName and Title. The entity comes either as an EntityObject
 * or as a Guid, and exactly one of the two is set. Object-based constructors leave
 * EntityObjectUuid null, and Guid-based ones always give it a value. SourceControl and
 * DockPosition are set only by the overloads that take them. ResponseCallback is called with a
 * ShowFormEventResponse and the Telerik WindowPreviewClosedEventArgs.
 */
using System;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using Telerik.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.Data.DataModel.View;
using System.Windows.Controls;

namespace DaldaVia.UI.Common.Events
{
    public class ShowFormEventArgs
    {
        /// <summary>
        /// Default flags; SourceControl, DockPosition and EntityObjectUuid stay null.
        /// </summary>
        public ShowFormEventArgs(EntityObject entityObject, DataContextConnection dataContextConnection, String modelEntityName, String formName, String title, Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> responseCallback) 
        {
            this.EntityObject = entityObject;
            this.DataContextConnection = dataContextConnection;
            this.ModelEntityName = modelEntityName;
            this.FormName = formName;
            this.Title = title; 
            this.ResponseCallback = responseCallback;
            this.Flags = ShowFormFlags.SaveSaveAndCloseCancel;
        }
        /// <summary>
        /// Same as the previous overload, but also records the control the request came from.
        /// </summary>
        public ShowFormEventArgs(EntityObject entityObject, DataContextConnection dataContextConnection, String modelEntityName, String formName, String title, Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> responseCallback, Control sourceControl)
        {
            this.EntityObject = entityObject;
            this.DataContextConnection = dataContextConnection;
            this.ModelEntityName = modelEntityName;
            this.FormName = formName;
            this.Title = title;
            this.ResponseCallback = responseCallback;
            this.Flags = ShowFormFlags.SaveSaveAndCloseCancel;
            this.SourceControl = sourceControl;
        }

        /// <summary>
        /// Identifies the entity only by Guid, so a handler must load the object, because
        /// EntityObject stays null.
        /// </summary>
        public ShowFormEventArgs(Guid entityObjectUuid, DataContextConnection dataContextConnection, String modelEntityName, String formName, String title, Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> responseCallback)
        {
            this.EntityObjectUuid = entityObjectUuid;
            this.DataContextConnection = dataContextConnection;
            this.ModelEntityName = modelEntityName;
            this.FormName = formName;
            this.Title = title; 
            this.ResponseCallback = responseCallback;
            this.Flags = ShowFormFlags.SaveSaveAndCloseCancel;
        }

        public ShowFormEventArgs(Guid entityObjectUuid, DataContextConnection dataContextConnection, String modelEntityName, String formName, String title, Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> responseCallback, Control sourceControl)
        {
            this.EntityObjectUuid = entityObjectUuid;
            this.DataContextConnection = dataContextConnection;
            this.ModelEntityName = modelEntityName;
            this.FormName = formName;
            this.Title = title;
            this.ResponseCallback = responseCallback;
            this.Flags = ShowFormFlags.SaveSaveAndCloseCancel;
            this.SourceControl = sourceControl;
        }

        /// <summary>
        /// The only constructor that sets DockPosition; every other overload leaves it null.
        /// </summary>
        public ShowFormEventArgs(Guid entityObjectUuid, DataContextConnection dataContextConnection, String modelEntityName, String formName, String title, Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> responseCallback, Control sourceControl, DockPosition? dockPosition)
        {
            this.EntityObjectUuid = entityObjectUuid;
            this.DataContextConnection = dataContextConnection;
            this.ModelEntityName = modelEntityName;
            this.FormName = formName;
            this.Title = title;
            this.ResponseCallback = responseCallback;
            this.Flags = ShowFormFlags.SaveSaveAndCloseCancel;
            this.SourceControl = sourceControl;
            this.DockPosition = dockPosition;
        }

        /// <summary>
        /// Sets only the object, the connection, the callback and the flags. Title, FormName and
        /// ModelEntityName stay null, so a handler must derive them from the object.
        /// </summary>
        public ShowFormEventArgs(EntityObject entityObject, DataContextConnection dataContextConnection, Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> responseCallback, ShowFormFlags flags) 
        {
            this.EntityObject = entityObject;
            this.DataContextConnection = dataContextConnection;
            this.ResponseCallback = responseCallback;
            this.Flags = flags;
        }

        /// <summary>
        /// Like the previous overload, but also supplies FormName and Title; ModelEntityName still
        /// stays null.
        /// </summary>
        public ShowFormEventArgs(EntityObject entityObject, DataContextConnection dataContextConnection, String formName, String title, Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> responseCallback, ShowFormFlags flags) 
        {
            this.EntityObject = entityObject;
            this.DataContextConnection = dataContextConnection;
            this.FormName = formName;
            this.Title = title;
            this.ResponseCallback = responseCallback;
            this.Flags = flags;
        }

        public EntityObject EntityObject { get; private set; }

        /// <summary>
        /// Nullable so that object-based requests can be told apart from Guid-based ones: a value
        /// is present only when a Guid constructor was used.
        /// </summary>
        public Guid? EntityObjectUuid { get; private set; }

        public Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> ResponseCallback { get; private set; }

        /// <summary>
        /// The only settable member. It starts null, and a publisher may attach it after
        /// construction.
        /// </summary>
        public Action FormOpenedCallback { get; set; }

        public ShowFormFlags Flags { get; private set; }

        public String Title { get; private set; }

        public String FormName { get; private set; }

        public String ModelEntityName { get; private set; }

        public DataContextConnection DataContextConnection { get; private set; }

        public Control SourceControl { get; private set; }

        public DockPosition? DockPosition { get; private set; }
    }

    public class ShowFormEvent : CompositePresentationEvent<ShowFormEventArgs>
    {
    }
}
