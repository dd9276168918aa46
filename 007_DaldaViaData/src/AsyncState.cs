/*
 * Pairs a caller's AsyncCallback with its state object so both travel through an asynchronous
 * operation as one value.
 */
namespace DaldaVia.Data
{
   using System;

   /// <summary>
   /// The state of an asynchronous operation.
   /// </summary>
   internal class AsyncState
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="AsyncState"/> class.
      /// </summary>
      /// <param name="callback">A user defined asynchronous callback.</param>
      /// <param name="state">The state to be passed to the user defined callback.</param>
      internal AsyncState(AsyncCallback callback, object state)
      {
         // Both values are stored as given, and null is accepted for either one. The internal
         // setters can replace them later.
         this.Callback = callback;
         this.State = state;
      }

      /// <summary>
      /// Gets or sets a user defined asynchronous callback.
      /// </summary>
      internal AsyncCallback Callback { get; set; }

      /// <summary>
      /// Gets or sets the state to be passed to the user defined callback.
      /// </summary>
      internal object State { get; set; }
   }
}
