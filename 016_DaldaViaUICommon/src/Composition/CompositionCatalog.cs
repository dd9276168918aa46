using System.ComponentModel.Composition.Hosting;
using DaldaVia.Common;

namespace DaldaVia.UI.Common.Composition
{
   /// <summary>
   /// Holds a default CompositionContainer for this applicaiton, e.g. to be used for MEF based dependency injection.
   /// </summary>
   public class CompositionCatalog
   {
      private CompositionCatalog()
      {
      }

      static CompositionContainer current;
      /// <summary>
      /// Provides access to the CompositionContainer for this application.
      /// </summary>
      public static CompositionContainer Current
      {
         get
         {
            // If nothing was assigned before the first read, an empty container is created and
            // logged, and later reads return that same instance. This lazy creation is not
            // thread-safe.
            if (current == null)
            {
               current = new CompositionContainer();
               Logger.Write(LogLevel.Error, "CompositionCatalog.Current implicitly generated empty CompositionContainer. If extension components are required an appropriate container/catalog has to be initialized/provided.");
            }
            return current;
         }
         set
         {
            // Assigning null makes the next read create an empty container again.
            current = value;
         }
      }
   }
}
