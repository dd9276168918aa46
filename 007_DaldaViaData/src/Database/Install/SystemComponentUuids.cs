/*
 * Holds fixed Guid identifiers for named system components as static readonly fields, so every
 * caller compares against the same values instead of building them from strings each time.
 */
namespace DaldaVia.Data.Database.Install
{
    using System;

    public static class SystemComponentUuids
    {
        public static readonly Guid LogicalRelations = new Guid("d79a942e-20bf-4084-a946-c27954acc33b");
        public static readonly Guid GenericRelationEntities = new Guid("c4923393-cb3f-42cf-b78a-925b8b4c456f");
        public static readonly Guid ShowInFormsListsExpressions = new Guid("2c32dd39-d0d4-4d93-91da-bd1e4ff696a4");
        public static readonly Guid TableValuedParameterTypes = new Guid("5bc56aa0-daec-4b3d-94c1-79476b5cdb2c");
        public static readonly Guid ModelActionExecuteWithoutPrompt = new Guid("72ad214b-2bd8-4ef8-88c8-0367fe4b5a5a");
    }
}
