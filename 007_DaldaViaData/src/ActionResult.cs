/*
 * Carries the outcome of running an action: its text output, the entities it modified, an optional
 * exception and an action-specific result object. All values are fixed at construction, and
 * Succeeded works out success from the exception alone.
 */
namespace DaldaVia.Data
{
   using System;
   using System.Collections.Generic;

   using DaldaVia.Data.DataModel;
   using DaldaVia.Data.DataModel.Actions;

   /// <summary>
   /// Holds the result of an action execution.
   /// </summary>
   public class ActionResult
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="ActionResult"/> class.
      /// </summary>
      /// <param name="output">The action's output string.</param>
      /// <param name="modifiedInputSet">The action's output entity set.</param>
      /// <param name="exception">An exception thrown during execution.</param>
      /// <param name="result">A result object whose type is action specific.</param>
      public ActionResult(string output, IEnumerable<EntityObject> modifiedInputSet, Exception exception = null, IActionResult result = null)
      {
         this.Output = output;
         // The sequence reference is kept as passed and is not enumerated here, so a lazy sequence
         // is evaluated only when a caller reads it.
         this.ModifiedInputSet = modifiedInputSet;
         this.Exception = exception;
         this.Result = result;
      }

      /// <summary>
      /// Gets the action's output string.
      /// </summary>
      public string Output { get; private set; }

      /// <summary>
      /// Gets the action's output entity set.
      /// </summary>
      public IEnumerable<EntityObject> ModifiedInputSet { get; private set; }

      /// <summary>
      /// Gets an execution exception.
      /// </summary>
      public Exception Exception { get; private set; }

      /// <summary>
      /// Gets a result object, whose type is action specific.
      /// </summary>
      public IActionResult Result { get; private set; }

      /// <summary>
      /// Check wheter this action succeeded or not.
      /// If the action had a <see cref="ValidationException"/>, but not a <see cref="ScriptingException"/>, the validation exception is ignored and succes is <c>true</c>.
      /// </summary>
      /// <returns><c>true</c> if action has succeeded, else <c>false</c>.
      /// <para>
      /// If the action had a threw a <see cref="ValidationException"/>, but not a <see cref="ScriptingException"/>, the validation exception is ignored and succes is <c>true</c>.</para>
      /// </returns>
      public bool Succeeded()
      {
         // Success depends only on Exception, never on Output or Result. Example: no exception
         // gives true and a ValidationException gives true. A ScriptingException gives false even
         // if it is also a ValidationException, and any other exception gives false.
         return this.Exception == null || (this.Exception is ValidationException && !(this.Exception is ScriptingException));
      }
   }
}
