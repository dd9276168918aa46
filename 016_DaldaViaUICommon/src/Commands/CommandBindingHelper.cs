using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace DaldaVia.UI.Common.Commands
{
   /// <summary>
   /// Extension methods for managing CommandBindings.
   /// </summary>
   public static class CommandBindingHelper
   {
      /// <summary>
      /// Add a command binding for a UIElement.
      /// </summary>
      /// <param name="element">The UIElement whose CommandBindings should be accessed.</param>
      /// <param name="binding">The CommandBinding which should be added.</param>
      public static void AddCommandBinding(this UIElement element, CommandBinding binding)
      {           
         element.CommandBindings.Add(binding);
      }

      /// <summary>
      /// Remove a command binding for a UIElement.
      /// </summary>
      /// <param name="element">The UIElement whose CommandBindings should be accessed.</param>
      /// <param name="binding">The CommandBinding which should be removed.</param>
      public static void RemoveCommandBinding(this UIElement element, CommandBinding binding)
      {
         element.CommandBindings.Remove(binding);
      }

      /// <summary>
      /// Query the existence of a command binding.
      /// </summary>
      /// <param name="element">The UIElement whose CommandBindings should be accessed.</param>
      /// <param name="binding">The CommandBinding which should be queried.</param>
      /// <returns>true if the command binding exists otherwise false</returns>
      public static bool ContainsCommandBinding(this UIElement element, CommandBinding binding)
      {
         return element.CommandBindings.Contains(binding);
      }

      /// <summary>
      /// Get the collection of command bindings for a UIElement.
      /// </summary>
      /// <param name="element">A UIElement.</param>
      /// <returns>The command bindings for the passed UIElement</returns>
      public static CommandBindingCollection GetCommandBindings(this UIElement element)
      {
         return element.CommandBindings;
      }

      /// <summary>
      /// Removes the command binding for the provided command.
      /// </summary>
      /// <param name="element">A UIElement.</param>
      /// <param name="boundCommand">The ICommand which was bound</param>
      public static void RemoveCommandBinding(this UIElement element, ICommand boundCommand)
      {
         // Only the first binding for the command is removed; any further bindings for the same
         // command stay in place.
         var commandBinding = element.CommandBindings.Cast<CommandBinding>().FirstOrDefault(x => x.Command == boundCommand);
         if (commandBinding != null)
         {
            // This uses the overload that takes a CommandBinding, which removes that exact binding
            // instance.
            RemoveCommandBinding(element, commandBinding);
         }
      }
   }
}
