namespace DaldaVia.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DaldaVia.Common;
    using DaldaVia.Data.Database;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.QueryLanguage;

    /// <summary>
    /// The environment
    /// </summary>
    public class Environment
    {
        /// <summary>
        /// Keyed by named set name. CloneForFork hands this same dictionary to the fork, so both
        /// see the same entries until one of them replaces NamedSets.
        /// </summary>
        private IDictionary<string, NamedSet> namedSets = new Dictionary<string, NamedSet>();
        private EntityObject currentUser;
        private EntityObject globalSettings;
        private IDataContext parentContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="Environment"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="currentUser">The current user.</param>
        public Environment(IDataContext context, EntityObject currentUser)
        {
            this.ParentContext = context;
            this.CurrentUser = currentUser;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Environment"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="currentUser">The current user.</param>
        /// <param name="globalSettings">The global settings.</param>
        public Environment(IDataContext context, EntityObject currentUser, EntityObject globalSettings)
            : this(context, currentUser)
        {
            this.GlobalSettings = globalSettings;
        }

        /// <summary>
        /// Gets or sets the current user.
        /// </summary>
        /// <value>
        /// The current user.
        /// </value>
        public EntityObject CurrentUser
        {
            get
            {
                return this.currentUser;
            }

            private set
            {
                this.currentUser = value;
            }
        }

        /// <summary>
        /// Gets or sets the global settings.
        /// </summary>
        /// <value>
        /// The global settings.
        /// </value>
        public EntityObject GlobalSettings
        {
            get
            {
                return this.globalSettings;
            }

            set
            {
                this.globalSettings = value;
            }
        }

        /// <summary>
        /// Gets the named sets.
        /// </summary>
        /// <value>
        /// The named sets.
        /// </value>
        public IDictionary<string, NamedSet> NamedSets
        {
            get
            {
                return this.namedSets;
            }

            set
            {
                this.namedSets = value;
            }
        }

        /// <summary>
        /// Gets or sets the parent context.
        /// </summary>
        /// <value>
        /// The parent context.
        /// </value>
        public IDataContext ParentContext
        {
            get
            {
                return this.parentContext;
            }

            set
            {
                this.parentContext = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="System.Object"/> with the specified property name.
        /// </summary>
        /// <value>
        /// The <see cref="System.Object"/>.
        /// </value>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>The object by the given name.</returns>
        public object this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case "CurrentUser":
                        // Only these two names resolve; any other name throws
                        // MissingMemberException.
                        return this.CurrentUser;

                    case "GlobalSettings":
                        return this.GlobalSettings;

                    default:
                        throw new MissingMemberException(string.Format("Cannot find unknown member '{0}'", propertyName));
                }
            }
        }

        /// <summary>
        /// Refreshes the named sets with the Every query policy.
        /// </summary>
        public void RefreshEveryQuerySets()
        {
            var context = this.ParentContext;
            // A separate environment is used for evaluation. The context's environment keeps its
            // current sets until the end.
            var tempEnvironment = new Environment(context, this.CurrentUser, this.GlobalSettings);

            // Only Logon sets are carried over. EveryQuery results from an earlier call are
            // dropped and evaluated again.
            var sets = context.Environment.NamedSets.Where(n => n.Value.Definition.EvaluationPolicy == EvaluationPolicy.Logon).ToDictionary(n => n.Key, n => n.Value);
            // The same dictionary is given to the evaluation environment, so each set added below
            // is visible to the queries that follow.
            tempEnvironment.NamedSets = sets;

            foreach (var namedSetDefinition in context.Model.NamedSetDefinitions.Where(n => n.EvaluationPolicy == EvaluationPolicy.EveryQuery))
            {
                var lookupSetName = LookupSetName(context.Model, namedSetDefinition.Name);

                // A set already added as a dependency of an earlier one is not evaluated twice.
                if (!sets.ContainsKey(lookupSetName))
                {
                    var usedSets = namedSetDefinition.Ast.FindElements<AstSet>();

                    // Sets this one uses are evaluated first, depth-first, so its query finds them
                    // in the environment.
                    foreach (var usedSetQuery in usedSets.Where(s => !sets.ContainsKey(LookupSetName(context.Model, s.Name))))
                    {
                        var usedLookupSetName = LookupSetName(context.Model, usedSetQuery.Name);
                        if (!sets.ContainsKey(usedLookupSetName))
                        {
                            this.RefreshEveryQuerySet(usedLookupSetName, sets, tempEnvironment);
                        }
                    }

                    sets.Add(lookupSetName, NamedSet.Create(namedSetDefinition, context, tempEnvironment));
                }
            }

            // Swapped in as a whole, and only at the end of the method.
            context.Environment.NamedSets = sets;
        }

        /// <summary>
        /// Tries to get named set by name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="namedSet">The named set.</param>
        /// <returns>A <see cref="bool"/> value that indicates whether named set with the given name has found</returns>
        public bool TryGetNamedSet(string name, out NamedSet namedSet)
        {
            return DictionaryLookup.TryGetValue(this.namedSets, name, out namedSet);
        }

        /// <summary>
        /// Gets a named set with the specified <paramref name="name"/>.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>A <see cref="NamedSet"/></returns>
        public NamedSet GetNamedSet(string name)
        {
            NamedSet namedSet;
            DictionaryLookup.TryGetValue(this.namedSets, name, out namedSet);
            return namedSet;
        }

        /// <summary>
        /// Refreshes the named sets with the Logon evaluation policy.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="environment">The environment containing the management objects for named sets.</param>
        public void RefreshLogonSets(DataContext context, Environment environment)
        {
            var newLogonNamedSets = new Dictionary<string, NamedSet>();

            // Definitions of every policy are evaluated in dependency order, so each query can use
            // the sets evaluated before it.
            foreach (var namedSetDefinition in OrderNamedSetsByDependencies(context, context.Model.NamedSetDefinitions))
            {
                var namedSet = NamedSet.Create(namedSetDefinition, context, environment);

                if ((namedSetDefinition.EvaluationPolicy == EvaluationPolicy.Logon))
                {
                    // Only Logon sets are kept in this environment. The others are still evaluated
                    // because later sets may use them.
                    newLogonNamedSets.Add(namedSetDefinition.Name, namedSet);
                }

                // Existing entries in the passed environment are not replaced, so a set already
                // there keeps its earlier instance.
                if (!environment.NamedSets.ContainsKey(namedSetDefinition.Name))
                {
                    environment.NamedSets.Add(namedSetDefinition.Name, namedSet);
                }
            }

            this.NamedSets = newLogonNamedSets;
        }

        /// <summary>
        /// Clones for fork.
        /// </summary>
        /// <param name="dataContext">The data context of the fork.</param>
        /// <returns>A copy of this environment for the given data context.</returns>
        internal Environment CloneForFork(IDataContext dataContext)
        {
            // The fork shares the named set dictionary and the user and settings records rather
            // than copies of them. It gets the fork's context as its parent.
            return new Environment(null, currentUser, globalSettings) { namedSets = namedSets, parentContext = dataContext };
        }

        /// <summary>
        /// Looks up the setname.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="setName">Name of the set.</param>
        /// <returns>The name of the named set definition.</returns>
        private static string LookupSetName(Model model, string setName)
        {
            // Keys are the Name stored on the definition, so a set name taken from a query is
            // looked up in the model and replaced by that Name.
            return model.NamedSetDefinitions[setName].Name;
        }

        /// <summary>
        /// Orders the given named sets by resolving order given by their inner set selects (so that selects are already evaluated before the query is evaluated)
        /// </summary>
        /// <param name="namedSetDefinitions">The named sets to be ordered.</param>
        /// <param name="context">The data context the named sets are for.</param>
        /// <returns>An array of named sets that are ordered by their interdependencies</returns>
        private static NamedSetDefinition[] OrderNamedSetsByDependencies(DataContext context, IEnumerable<NamedSetDefinition> namedSetDefinitions)
        {
            // Sets that use no other set come first, because nothing needs to be evaluated before
            // them.
            var result = namedSetDefinitions.Where(n => !n.Ast.FindElements<AstSet>().Any())
                .ToDictionary(k => k.ElementGuid, k => k);

            var remainingSets = namedSetDefinitions.Except(result.Values).ToList();

            var continuePass = true;

            // Each pass places every set whose used sets are all placed, and sets placed earlier
            // in the same pass count. Example: C uses nothing, B uses C, A uses B. C starts
            // placed, then B and A follow, in one pass if B comes before A in the list.
            while (remainingSets.Any() && continuePass)
            {
                continuePass = false;

                var addedInPass = new List<NamedSetDefinition>();

                foreach (var set in remainingSets.Where(n => !result.ContainsKey(n.ElementGuid)))
                {
                    var usedSets = set.Ast.FindElements<AstSet>();

                    if (usedSets.All(s => result.ContainsKey(context.Model.NamedSetDefinitions[s.Name].ElementGuid)))
                    {
                        result.Add(set.ElementGuid, set);
                        addedInPass.Add(set);
                        continuePass = true;
                    }
                }

                addedInPass.ForEach(itr => remainingSets.Remove(itr));
            }

            // A pass that places nothing leaves sets whose used sets can never be placed, and this
            // is reported as a cycle.
            if (!continuePass)
            {
                throw new InvalidOperationException("Cycle in named set definitions detected. Could not sort named set definitions.");
            }

            return result.Values.ToArray();
        }

        /// <summary>
        /// Refreshes the named set with the Every query policy.
        /// </summary>
        /// <param name="name">The name of the set.</param>
        /// <param name="sets">The sets that have been dynamically loaded so far.</param>
        /// <param name="environment">The environment with the named sets for the contidion evaluation</param>
        private void RefreshEveryQuerySet(string name, Dictionary<string, NamedSet> sets, Environment environment)
        {
            var context = this.ParentContext;

            NamedSetDefinition namedSetDefinition = null;
            context.Model.NamedSetDefinitions.TryGetValue(name, out namedSetDefinition);

            var usedSets = namedSetDefinition.Ast.FindElements<AstSet>();

            // Depth-first as in RefreshEveryQuerySets: used sets are added before this one.
            foreach (var usedSetQuery in usedSets.Where(s => !sets.ContainsKey(LookupSetName(context.Model, s.Name))))
            {
                var lookupSetName = LookupSetName(context.Model, usedSetQuery.Name);
                if (!sets.ContainsKey(lookupSetName))
                {
                    this.RefreshEveryQuerySet(lookupSetName, sets, environment);
                }
            }

            // Added under the definition's Name, matching the keys that LookupSetName produces.
            sets.Add(namedSetDefinition.Name, NamedSet.Create(namedSetDefinition, context, environment));
        }
    }
}
