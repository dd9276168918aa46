/*
 * Source reading the deleted-object records of an entity: DeadOf(entity).
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    /// <summary>
    /// Query source naming the entity whose deleted records are read. The constructor rejects a
    /// null or empty name with ArgumentException. Accept dispatches to VisitDeadOfSource.
    /// </summary>
    public class DeadOfSource : QuerySource
    {
        public DeadOfSource(string entityName)
        {
            if (string.IsNullOrEmpty(entityName))
                throw new ArgumentException("entityName");

            EntityName = entityName;
        }

        public string EntityName { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitDeadOfSource(this);
        }
    }
}
