/*
 * Validate has an empty body: calls leave the message list unchanged and read none of their
 * arguments.
 */
using System.Collections.Generic;

namespace DaldaVia.Data.DataModel
{
    internal class DefaultExpressionValidator
    {
        internal static void Validate(ref IList<PropertyValidationMessage> messages, object defaultValueEnabled, string[] injectionBlackList)
        {
            
        }
    }
}
