/*
 * Immutable validation result holding the message text, the member names it concerns and the rule
 * that produced it; the rule is null when none is given.
 */
using System.Collections.Generic;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data
{
    public class ValidationMessage
    {
        public ValidationMessage(string message, IEnumerable<string> participatingMembers, ValidationRule validationRule = null)
        {
            this.Message = message;
            this.ParticipatingMembers = participatingMembers;
            this.ValidationRule = validationRule;
        }

        public string Message { get; private set; }
        public IEnumerable<string> ParticipatingMembers { get; private set; }
        public ValidationRule ValidationRule { get; private set; }
    }
}
