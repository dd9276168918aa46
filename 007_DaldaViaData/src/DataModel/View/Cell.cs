using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
  /// <summary>
  /// A cell on a <see cref="View"/>, used to represent a very small piece of information formatting.
  /// </summary>
  [DataContract]
  public abstract class Cell : NamedDynamicObject, DaldaVia.Common.IWeakEventListener
  {
      /// <summary>
      /// Each setter only stores the value and raises a change notification; nothing checks ranges
      /// or how values relate, such as MinWidth against MaxWidth.
      /// </summary>
      private string header;
      private Type dataType;
      private bool isMandatory;
      private string foreground;
      private string background;
      private int? rowSpan;
      private int? colSpan;
      private double? minWidth;   
      private double? maxWidth;
      private double? width;
      private Hyperlink hyperlink;
      /// <summary>
      /// IsVisible, IsEnabled, IsReadOnly and IsColumnVisible are typed as object, so they can hold
      /// a bool or other content such as an expression; null means not set.
      /// </summary>
      private object isVisible;
      private object isEnabled;
      private object isReadOnly;
      private LabelPosition labelPosition;
      private object isColumnVisible;
      private DefaultAggregateFunction? aggregateFunction;

        /// <summary>
      /// Initializes a new instance of the <see cref="Cell"/> class.
      /// </summary>
      public Cell()
      {           
          // Subclasses replace this in their own constructors, which run after this one.
          DataType = typeof(string);
      }


      /// <summary>
      /// Gets or sets the header.
      /// </summary>
      /// <value>
      /// The header.
      /// </value>
      [DefaultValue(null)]
      public string Header
      {
          get
          {
              return header;
          }
          set
          {
              header = value;
              OnPropertyChanged("Header");
          }
      }

  
      /// <summary>
      /// Gets or sets the color of the foreground.
      /// </summary>
      /// <value>
      /// The color of the foreground.
      /// </value>
      [DefaultValue(null)]
      public string Foreground
      {
          get
          {
              return foreground;
          }
          set
          {
              foreground = value;
              OnPropertyChanged("Foreground");
          }
      }

      /// <summary>
      /// Gets or sets the color of the background.
      /// </summary>
      /// <value>
      /// The color of the background.
      /// </value>
      [DefaultValue(null)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public string Background
      {
          get
          {
              return background;
          }
          set
          {
              background = value;
              OnPropertyChanged("Background");
          }
      }
      /// <summary>
      /// Gets or sets the number of rows to span.
      /// </summary>
      /// <value>
      /// The number of rows to span.
      /// </value>
      [DefaultValue(null)]
      public int? RowSpan
      {
          get
          {
              return rowSpan;
          }
          set
          {
              rowSpan = value;
              OnPropertyChanged("RowSpan");
          }
      }

      /// <summary>
      /// Gets or sets the number of columns to span.
      /// </summary>
      /// <value>
      /// The number of columns to span.
      /// </value>
      [DefaultValue(null)]
      public int? ColSpan
      {
          get
          {
              return colSpan;
          }

          set
          {
              colSpan = value;
              OnPropertyChanged("ColSpan");
          }
      }

      /// <summary>
      /// Gets or sets the minimum width.
      /// </summary>
      /// <value>
      /// The minimum width.
      /// </value>
      [DefaultValue(null)]
      public double? MinWidth
      {
          get
          {
              return minWidth;
          }
          set
          {
              minWidth = value;
              OnPropertyChanged("MinWidth");

          }
      }

      /// <summary>
      /// Gets or sets the maximum width.
      /// </summary>
      /// <value>
      /// The maximum width.
      /// </value>
      [DefaultValue(null)]
      public double? MaxWidth
      {
          get
          {
              return maxWidth;
          }
          set
          {
              maxWidth = value;
              OnPropertyChanged("MaxWidth");
          }
      }

      /// <summary>
      /// Gets or sets the width.
      /// </summary>
      /// <value>
      /// The width.
      /// </value>
      [DefaultValue(null)]
      public double? Width
      {
          get
          {
              return width;
          }
          set
          {
              width = value;
              OnPropertyChanged("Width");
          }
      }

      /// <summary>
      /// Gets or sets the hyperlink.
      /// </summary>
      /// <value>
      /// The hyperlink.
      /// </value>
      [DefaultValue(null)]
      public Hyperlink Hyperlink
      {
          get
          {
              return hyperlink;
          }
          set
          {
              // Detaches from the old hyperlink before replacing it, so a cell is never left
              // listening to a hyperlink it no longer holds.
              if (hyperlink != null)
                  DaldaVia.Common.PropertyChangedEventManager.RemoveListener(hyperlink, this, string.Empty);
              hyperlink = value;
              if (hyperlink != null)
                  DaldaVia.Common.PropertyChangedEventManager.AddListener(hyperlink, this, string.Empty);
              OnPropertyChanged("Hyperlink");
          }
      }

      /// <summary>
      /// Gets or sets the visibile.
      /// </summary>
      /// <value>
      /// The visibile.
      /// </value>
      [DefaultValue(null)]
      public object IsVisible
      {
          get
          {
              return isVisible;
          }
          set
          {
              isVisible = value;
              OnPropertyChanged("IsVisible");
          }
      }

      /// <summary>
      /// Gets or sets the column visibility.
      /// </summary>
      /// <value>
      /// The column visibility.
      /// </value>
      [DefaultValue(null)]
      public object IsColumnVisible
      {
          get
          {
              return isColumnVisible;
          }
          set
          {
              isColumnVisible = value;
              OnPropertyChanged("IsColumnVisible");
          }
      }



      /// <summary>
      /// Gets or sets the enabled.
      /// </summary>
      /// <value>
      /// The enabled.
      /// </value>
      [DefaultValue(null)]
      public object IsEnabled
      {
          get
          {
              return isEnabled;
          }
          set
          {
              isEnabled = value;
              OnPropertyChanged("IsEnabled");
          }
      }

      /// <summary>
      /// Gets or sets the read only.
      /// </summary>
      /// <value>
      /// The read only.
      /// </value>
      [DefaultValue(null)]
      public object IsReadOnly
      {
          get
          {
              return isReadOnly;
          }
          set
          {
              isReadOnly = value;
              OnPropertyChanged("IsReadOnly");
          }
      }

      /// <summary>
      /// Gets or sets the label position.
      /// </summary>
      /// <value>
      /// The label position.
      /// </value>
      [DefaultValue(LabelPosition.Left)]
      public LabelPosition LabelPosition
      {
          get {
              return labelPosition;
          }
          set {
              labelPosition = value;
              OnPropertyChanged("LabelPosition");
          }
      }

      /// <summary>
      /// Gets or sets the default aggregate function.
      /// </summary>
      /// <value>
      /// The aggregate function.
      /// </value>
      [DefaultValue(null)]
      public DefaultAggregateFunction? AggregateFunction {
          get {
              return aggregateFunction;
          }
          set {
              aggregateFunction = value;
              OnPropertyChanged("AggregateFunction");
          }
      }

      /// <summary>
      /// Gets or sets the type of the data.
      /// </summary>
      /// <value>
      /// The type of the data.
      /// </value>
      [DefaultValue(null)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public Type DataType
      {
          get { return dataType; }
          set
          {
              dataType = value;
              OnPropertyChanged("DataType");
          }
      }

      /// <summary>
      /// Internal and hidden from designer serialization, so the flag is not written with the view,
      /// but Clone copies it.
      /// </summary>
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      internal bool IsMandatory
      {
          get
          {
              return isMandatory;
          }
          set
          {
              isMandatory = value;
              OnPropertyChanged("IsMandatory");
          }
      }


      /// <summary>
      /// Gets the names and values of all string properties.
      /// </summary>
      /// <returns></returns>
      public Dictionary<string, string> GetPropertyInfos()
      {
          Dictionary<string, string> ht = new Dictionary<string, string>();

          // Only public properties of type string are taken; object, nullable and enum settings
          // are left out.
          foreach (PropertyInfo prop in GetType().GetProperties().Where(p => p.PropertyType == typeof(string)))
          {
              // A null value is stored as an empty string, so a caller cannot tell null from "".
              string propVal = string.Empty;

              Object val = prop.GetValue(this, null);
              if (val != null)
                  propVal = val.ToString();

              // Add cannot meet a duplicate, because GetProperties returns each property name once
              // for the runtime type.
              ht.Add(prop.Name, propVal);
          }

          return ht;
      }

      /// <summary>
      /// Receives the weak event.
      /// </summary>
      /// <param name="managerType">Type of the manager.</param>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
      /// <returns></returns>
      public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
      {
          // Any change inside the hyperlink is reported as a change of Hyperlink, so listeners to
          // this cell refresh the link; true tells the manager the event was handled.
          OnPropertyChanged("Hyperlink");
          return true;
      }
   }
}
