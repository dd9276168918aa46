/*
 * Adds two free-text settings, Action and EntityObject, to a bound cell; each setter stores the
 * value and then raises a change notification named after its property.
 */
using System;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    [DataContract]
    public class ActionCell : BoundCell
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
                // Raised after the field is assigned, so a listener that reads Action gets the new
                // value.
                OnPropertyChanged("Action");
            }
        }

        private string entityObject;
        public string EntityObject
        {
            get
            {
                return entityObject;
            }
            set
            {
                entityObject = value;
                OnPropertyChanged("EntityObject");
            }
        }
    }
}
