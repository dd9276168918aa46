/*
 * Holds one key/value entry of a formatting profile, which can notify bindings of changes. At
 * construction, a key whose text starts with "=" is evaluated as an expression and the result is
 * stored in EvaluatedKey; any other key is copied over unchanged. Without a connection, the shared
 * expression compiler does the evaluation; with a connection, the entity object evaluates the key
 * against the connection's data context environment. Every property setter raises PropertyChanged
 * with its own name. Brush starts as the "OutlookBarBorder" application resource, and ResetBrush
 * sets it back to that resource.
 */
using System;
using System.Windows.Media;
using DaldaVia.Data;
using System.Runtime.Serialization;
using DaldaVia.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.UI.Common;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Configuration
{
    [DataContract]
    public class FormattingPropertyValue : System.ComponentModel.INotifyPropertyChanged
    {
        public FormattingPropertyValue(object key, object value, EntityObject entityObject, DataContextConnection dataContextConnection)
        {
            this.Key = key;

            // Only keys starting with "=" are expressions, and the "=" is stripped before
            // evaluation, so a key of "=X" evaluates "X".
            if (this.Key.ToString().StartsWith("="))
            {
                try
                {
                    object evaluatedKey = null;

                    // The entityObject argument is used only when a connection is given, so it is
                    // needed only in that case.
                    if (dataContextConnection == null)
                        evaluatedKey = DaldaVia.Data.DataModel.ExpressionCompiler.Evaluate<object>(this.Key.ToString().Substring(1));
                    else
                        evaluatedKey = entityObject.Evaluate<object>(this.Key.ToString().Substring(1), dataContextConnection.DataContext.Environment);

                    // A null result stays null; any other result is stored as its string form, so
                    // this branch never leaves a non-string object in EvaluatedKey.
                    if (evaluatedKey == null)
                        this.EvaluatedKey = null;
                    else
                        this.EvaluatedKey = evaluatedKey.ToString();
                }
                catch (Exception ex)
                {
                    // If evaluation throws, the error is logged and the expression text without
                    // its "=" is used instead, so a failing "=X" gives an EvaluatedKey of "X".
                    Logger.Write(LogLevel.Error, ex, "Could not evaluate expression '{0}' for formatting profiles.", this.Key.ToString().Substring(1));
                    this.EvaluatedKey = this.Key.ToString().Substring(1);
                }
            }
            else
            {
                // A plain key keeps its original type here, unlike an evaluated key, which becomes
                // a string.
                this.EvaluatedKey = this.Key;
            }

            this.Value = value;
            this.EntityObject = entityObject;
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        private object key;
        /// <summary>
        /// Gets/Sets the Key
        /// </summary>
        [DataMember]
        public object Key
        {
            get { return this.key; }
            set
            {
                this.key = value;
                this.OnPropertyChanged("Key");
            }
        }

        private object evaluatedKey;
        /// <summary>
        /// Gets/Sets the Evaluated Key
        /// </summary>
        [DataMember]
        public object EvaluatedKey
        {
            get { return this.evaluatedKey; }
            set
            {
                this.evaluatedKey = value;
                this.OnPropertyChanged("EvaluatedKey");
            }
        }

        private object value;
        /// <summary>
        /// Gets/Sets the Value
        /// </summary>
        [DataMember]
        public object Value
        {
            get { return this.value; }
            set
            {
                this.value = value;
                this.OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Unlike Key, EvaluatedKey and Value, this property and those after it have no DataMember
        /// attribute, so data contract serialization leaves them out.
        /// </summary>
        private decimal keyFigureValue;
        /// <summary>
        /// Gets/Sets the KeyFigureValue
        /// </summary>
        public decimal KeyFigureValue
        {
            get { return this.keyFigureValue; }
            set
            {
                this.keyFigureValue = value;
                this.OnPropertyChanged("KeyFigureValue");
            }
        }

        private decimal keyFigureValueInPercent;
        /// <summary>
        /// Gets/Sets the KeyFigureValueInPercent
        /// </summary>
        public decimal KeyFigureValueInPercent
        {
            get { return this.keyFigureValueInPercent; }
            set
            {
                this.keyFigureValueInPercent = value;
                this.OnPropertyChanged("KeyFigureValueInPercent");
            }
        }

        private bool hasValue;
        /// <summary>
        /// Gets / Sets the Has Value.
        /// </summary>
        public bool HasValue
        {
            get
            {
                return this.hasValue;
            }
            set
            {
                this.hasValue = value;
                this.OnPropertyChanged("HasValue");
            }
        }

        private EntityObject entityObject;
        /// <summary>
        /// Gets/Sets the EntityObject
        /// </summary>
        public EntityObject EntityObject
        {
            get { return this.entityObject; }
            set
            {
                this.entityObject = value;
                this.OnPropertyChanged("EntityObject");
            }
        }

        /// <summary>
        /// The "as" cast gives null if the resource is not a Brush.
        /// </summary>
        private Brush brush = ApplicationResources.FindResource("OutlookBarBorder") as Brush;
        public Brush Brush
        {
            get { return this.brush; }
            set
            {
                this.brush = value;
                this.OnPropertyChanged("Brush");
            }
        }

        /// <summary>
        /// Assigning through the property raises PropertyChanged("Brush"), so bound views update
        /// when the brush is reset.
        /// </summary>
        public void ResetBrush()
        {
            this.Brush = ApplicationResources.FindResource("OutlookBarBorder") as Brush;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so this check is what lets the setters run
            // during construction and when nothing is bound.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
