/*
 * Exception that records the name of the action that failed alongside the usual message and inner
 * exception. For serialization, GetObjectData writes Action under the key "Action" and the
 * protected (info, context) constructor reads it back from the same key, so the two keys must stay
 * equal.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel
{
    [Serializable]
    public class ExecuteActionException : Exception
    {
        private string action;

        public string Action
        {
            get
            {
                return action;
            }
            set
            {
                action = value;
            }
        }

        public ExecuteActionException(string action)
            : this(action, null, null)
        {
            this.action = action;
        }

        public ExecuteActionException(string action, string message)
            : this(action, message, null)
        {
            this.action = action;
        }

        public ExecuteActionException(string action, string message, Exception innerException)
            : base(message, innerException)
        {
            this.action = action;
        }

        /// <summary>
        /// This overload takes the action from its argument, not from info, so any stored "Action"
        /// entry is ignored.
        /// </summary>
        protected ExecuteActionException(string action, SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.action = action;
        }

        protected ExecuteActionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.action = info.GetString("Action");
        }

        /// <summary>
        /// The base data is written first, then the action name is stored under "Action".
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Action", action);
        }
    }

}
