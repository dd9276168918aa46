using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
  
    /// <summary>
  /// Binds a cell to a <see cref="string"/> type property and provides the language picker.
  /// </summary>
  [DataContract]
  public class MultiLanguageTextCell : TextCell
  {
      /// <summary>
      /// Both values are nullable so that null means "not set"; no range check is done, so zero or
      /// negative numbers are stored as given.
      /// </summary>
      private int? height;
      private int? maxLength;
      
      /// <summary>
      /// Gets or sets the height.
      /// </summary>
      [DefaultValue(null)]
      public int? Height
      {
          get
          {
              return height;
          }
          set
          {
              height = value;
              OnPropertyChanged("Height");
          }
      }
      
      /// <summary>
      /// Gets or sets the max length.
      /// </summary>
      /// <value>
      /// The length of the max.
      /// </value>
      [DefaultValue(null)]
      public int? MaxLength
      {
          get
          {
              return maxLength;
          }
          set
          {
              maxLength = value;
              OnPropertyChanged("MaxLength");
          }
      }
      
      /// <summary>
      /// Initializes a new instance of the <see cref="MultiLanguageTextCell" /> class.
      /// </summary>
      public MultiLanguageTextCell()
      {
         
      }
    }
}
