/*
 * Works out which operations the current environment allows on model entities, their members,
 * actions and functions. It runs each permission's compiled condition and combines the outcomes as
 * PermissionType bit flags. RefreshPermissions or InitializePermissions evaluate the conditions
 * and cache the flags on the EntityObject in Permission and MemberPermissions;
 * InitializePermissions also copies them into InitialPermission and InitialMemberPermissions. The
 * Has… checks then only test bits in those cached values, while the GetUnsatisfied… methods and
 * HasModelEntityPermission run conditions again. A static table built from PermissionTypeInfo
 * limits which types apply to which target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Antlr.Runtime.Tree;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.Security
{
    /// <summary>
    /// Determines permission for any object in a given context
    /// </summary>
    public static class PermissionEvaluator
    {
        /// <summary>
        /// Get all valid PermissionTypes per PermissionTarget
        /// </summary>
        private static Dictionary<PermissionTarget, HashSet<PermissionType>> permissionTypeCache;
        
        /// <summary>
        /// Groups the fixed PermissionTypeInfo list by target, so for example ModelEntity maps to
        /// Read, Write, Insert, Update and Delete and ModelAction maps to Execute only; GroupBy
        /// yields each target once, so Add never meets a duplicate key.
        /// </summary>
        static PermissionEvaluator()
        {
            permissionTypeCache = new Dictionary<PermissionTarget, HashSet<PermissionType>>();
            foreach (var grouping in PermissionTypeInfo.GetInformation().GroupBy(i => i.Target)){
                permissionTypeCache.Add(grouping.Key, new HashSet<PermissionType>(grouping.Select(i => i.Identifier)));
            }
        }
        
        /// <summary>
        /// Test permission (non-conditional)
        /// </summary>
        /// <param name="permissions">A list of permission objects</param>
        /// <param name="permissionTarget">The target element type of the permission objects</param>
        public static bool HasPermissionForGivenPermissionTarget(Permission[] permissions, PermissionTarget permissionTarget, Environment environment,
              PermissionType permissionType)
        {
            // None and ModelProperty are rejected; per-member checks go through
            // HasMemberPermission on an EntityObject instead.
            if (permissionTarget == PermissionTarget.None || permissionTarget == PermissionTarget.ModelProperty)
            {
                throw new ArgumentException(
                    $"This method is not inteded for the use with 'ModelEntity' or 'ModelProperty'.\n " +
                    $"Use the corresponding methods 'HasEntityPermission' or 'HasMemberPermission' instead");
            }

            // Only enabled permissions whose AccessType equals the requested type exactly are
            // considered, so a Write permission is not counted when Read is asked for.
            var enabledPermissions = permissions.Where(p => !p.IsDisabled && p.AccessType == permissionType).ToList();

            // No matching permission means nothing restricts the target and access is granted;
            // otherwise at least one condition, run with no entity object, must hold.
            return enabledPermissions.Count <= 0 || AnyPermissionValid(enabledPermissions, null, environment);
        }

        /// <summary>
        /// Returns a list of unsatisfied permissions for an EntityObject
        /// </summary>
        /// <returns>List&lt;Permission&gt; or NULL (if no unsatisfiedCrudPermissions exist)</returns>
        public static IEnumerable<Permission> GetUnsatisfiedEntityCrudPermissions(EntityObject entityObject, Environment environment)
        {
            IEnumerable<Permission> unsatisfiedCrudPermissions = null;
            // The entity state picks which permission kinds apply: Insert for new objects, Delete
            // for deleted ones and Update otherwise, each together with Write.
            if (entityObject.IsNew)
            {
                unsatisfiedCrudPermissions = entityObject.Entity.Permissions.Where(p => (p.AccessType == PermissionType.Insert || p.AccessType == PermissionType.Write) &&
                                                                            !p.IsDisabled &&
                                                                            !AnyPermissionValid(new[] { p }, entityObject, environment));
            }
            else if(entityObject.IsDeleted)
            {
                unsatisfiedCrudPermissions = entityObject.Entity.Permissions.Where(p => (p.AccessType == PermissionType.Delete || p.AccessType == PermissionType.Write) &&
                                                                             !p.IsDisabled &&
                                                                             !AnyPermissionValid(new[] { p }, entityObject, environment));
            }
            else
            {
                unsatisfiedCrudPermissions = entityObject.Entity.Permissions.Where(p => (p.AccessType == PermissionType.Update || p.AccessType == PermissionType.Write) &&
                                                                             !p.IsDisabled &&
                                                                             !AnyPermissionValid(new[] { p }, entityObject, environment));
            }

            // The sequences are lazy: Count runs the conditions here, and the caller runs them
            // again when it enumerates the returned sequence. An empty result is turned into null.
            if (unsatisfiedCrudPermissions != null && unsatisfiedCrudPermissions.Count() > 0)
            {
                return unsatisfiedCrudPermissions;
            }

            return null;
        }

        /// <summary>
        /// Returns a list of unsatisfied field permissions for an EntityObject
        /// </summary>
        public static Dictionary<string, Permission[]> GetUnsatisfiedFieldPermissions(EntityObject entityObject, Environment environment)
        {
            // Unlike the entity-level method, this returns an empty dictionary rather than null
            // when nothing is unsatisfied. Keys are property names; values hold failing Read and
            // Write permissions together.
            Dictionary<string, Permission[]> result = new Dictionary<string, Permission[]>();

            // Properties are only inspected when the cached entity flags grant Read; a property
            // whose cached member check fails contributes its enabled Read permissions whose
            // conditions are false right now.
            if (HasEntityPermission(entityObject, PermissionType.Read))
            {
                foreach (var prop in entityObject.Entity.Properties)
                {
                    if (!HasMemberPermission(entityObject, prop.Name, PermissionType.Read))
                    {
                        Permission[] unsatisfiedReadPermissions = prop.Permissions.Where(p =>
                                                                                        p.AccessType == PermissionType.Read &&
                                                                                        !p.IsDisabled &&
                                                                                        !AnyPermissionValid(new[] { p }, entityObject, environment)).ToArray();
                        // A property can fail the cached member check yet have no failing
                        // condition at this moment, so empty arrays are not stored.
                        if(unsatisfiedReadPermissions.Any()) 
                            result.Add(prop.Name, unsatisfiedReadPermissions);
                    }
                }
            }

            if (HasEntityPermission(entityObject, PermissionType.Write))
            {
                foreach (var prop in entityObject.Entity.Properties)
                {
                    if (!HasMemberPermission(entityObject, prop.Name, PermissionType.Write))
                    {
                        IEnumerable<Permission> unsatisfiedWritePermissions = prop.Permissions.Where(p =>
                                                                                                p.AccessType == PermissionType.Write &&
                                                                                                !p.IsDisabled &&
                                                                                                !AnyPermissionValid(new[] { p }, entityObject, environment));

                        Permission[] unsatisfiedPermissionsForProperty;
                        // Write failures are appended to any Read failures already stored for the
                        // same property, so one entry can hold both kinds; the indexer then
                        // replaces the earlier entry.
                        if (result.TryGetValue(prop.Name, out unsatisfiedPermissionsForProperty))
                        {
                            unsatisfiedPermissionsForProperty = unsatisfiedPermissionsForProperty.Concat(unsatisfiedWritePermissions).ToArray();
                        }
                        else
                        {
                            unsatisfiedPermissionsForProperty = unsatisfiedWritePermissions.ToArray();
                        }

                        if (unsatisfiedPermissionsForProperty.Any())
                            result[prop.Name] = unsatisfiedPermissionsForProperty;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Checks whether the current EntityObject has a given permissionType.
        /// </summary>
        /// <returns>true if permission is available</returns>
        public static bool HasEntityPermission(EntityObject entityObject, PermissionType permissionType)
        {
            // Reads only the flags cached by RefreshPermissions or InitializePermissions; no
            // condition is evaluated here.
            return ContainsFlag(entityObject.Permission, permissionType);
        }

        /// <summary>
        /// Checks whether a given ModelEntityBase has a permission for a given permissionType.
        /// This should only be used as a preflight-check so that no unnecessary model queries need to be issued.
        /// </summary>
        /// <returns>Maybe true if permission is available, Maybe false if permission is not available, Null if this cannot be decided easily</returns>
        public static bool? HasModelEntityPermission(IDataContext dataContext, ModelEntityBase modelEntity, PermissionType permissionType)
        {
            // Only the three CRUD kinds are supported; Read, Write and any other type throw.
            if (permissionType != PermissionType.Insert && permissionType != PermissionType.Update && permissionType != PermissionType.Delete) 
                throw new ArgumentException("Cannot check for the specified permission type.", nameof(permissionType));

            // Get list of permissions that are relevant for the specified permissionType
            var permissionsToCheck = modelEntity.EnabledPermissions.Where(p => ContainsFlag(p.AccessType, permissionType)).ToList();
            
            /* 
             * Return true if:
             *  The actual global permissionType is not even defined
             *  OR No Insert, Update, Delete and Read permissions are defined, indicating a model for which minimal permission checks are done
             *  <b>Careful:</b> This basically means that everybody can do everything on earth, as long as it's not explicitly restricted
             */
            bool? hasPermission = modelEntity.EnabledPermissions.Where(p => ContainsFlag(p.AccessType, PermissionType.Insert) ||
                                                                          ContainsFlag(p.AccessType, PermissionType.Update) ||
                                                                          ContainsFlag(p.AccessType, PermissionType.Delete) ||
                                                                          ContainsFlag(p.AccessType, PermissionType.Read)).ToList().Count == 0;

            // The answer is tri-state. It starts as true only when no enabled permission carries
            // an Insert, Update, Delete or Read flag, else false. A condition with member accesses
            // or one that throws sets null, a later condition that evaluates true still overrides
            // that, and a false result changes nothing. Example: a first permission reading an
            // entity member and a second evaluating false give null; if the second evaluated true
            // the result would be true.
            foreach (var permission in permissionsToCheck)
            {
                try
                {
                    // If we have dynamic member accesses in the condition, we can't really decide on our own
                    if (permission.CompiledCondition.MemberAccesses.Count() > 0)
                    {
                        // Member accesses need an entity instance, which this check does not have,
                        // so the answer becomes undecided and the remaining permissions are still
                        // tried.
                        hasPermission = null;
                        continue;
                    }

                    // Compile expression that evaluates the permission to boolean value
                    var expr = DataModel.ExpressionCompiler.CompileEnvironmentExpression<bool>(permission.Condition, modelEntity, false, null, dataContext.Model);

                    // Evaluate expression with given context and parameters
                    bool result = expr.Function(null, dataContext.Environment, null);

                    // If Any permission check returns true, we have the right permission
                    if (result == true)
                    {
                        // One true condition settles the answer, so the remaining permissions are
                        // skipped.
                        hasPermission = true;
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Common.Logger.Write(Common.LogLevel.Warning, ex, "Permission '{0}' with condition '{1}' cannot be evaluated.", permission.Name, permission.Condition);
                    // A failing condition makes the answer undecided rather than a denial.
                    hasPermission = null;
                }
            }

            return hasPermission;
        }

        /// <summary>
        /// Checks whether the current EntityObject has a given MemberPermission.
        /// </summary>
        /// <returns>true if permission is available</returns>
        public static bool HasMemberPermission(EntityObject entityObject, string memberName, PermissionType permissionType)
        {
            // A name that is not in the content map yields false rather than an exception.
            int index = entityObject.ContentMap.TryGetIndex(memberName);
            if (index == -1)
            {
                return false;
            }

            // The entity must hold the flag as well as the member slot, so an entity without Write
            // denies Write on every member whatever the member flags say.
            return HasMemberPermission(HasEntityPermission(entityObject, permissionType),
                                       index,
                                       entityObject.MemberPermissions,
                                       permissionType);
        }

        /// <summary>
        /// Refreshes the Permissions of an EntityObject container
        /// </summary>
        internal static void RefreshPermissions(EntityObject entityObject, Environment environment)
        {
            ContentMap eoMap = entityObject.ContentMap;

            // An entity with no enabled permissions gets Write; otherwise its flags come from
            // evaluating its own conditions, including the CRUD ones.
            if (entityObject.Entity.EnabledPermissions.Count > 0)
            {
                List<Permission> entityPermissions = entityObject.Entity.EnabledPermissions.ToList();
                entityObject.Permission = GetPermissionTypesForEntity(entityObject, environment, entityPermissions);
            }
            else
            {
                entityObject.Permission = PermissionType.Write;
            }

            // Each property and relation found in the content map gets its own Read/Write flags
            // from that member's enabled permissions; members missing from the map keep whatever
            // value their slot already had.
            foreach (var prop in entityObject.Entity.Properties)
            {
                int propIndex = eoMap.TryGetIndex(prop.Name);
                if (propIndex != -1 && prop != null)
                {
                    entityObject.MemberPermissions[propIndex] = GetReadWritePermissions(entityObject, environment, prop.EnabledPermissions);
                }
            }

            foreach (var rel in entityObject.Entity.AllRelations)
            {
                int relIndex = eoMap.TryGetIndex(rel.Name);
                if (relIndex != -1 && rel != null)
                {
                    entityObject.MemberPermissions[relIndex] =
                        GetReadWritePermissions(entityObject, environment, rel.EnabledPermissions);
                }
            }
        }

        /// <summary>
        /// Either forces one value onto the entity and every member slot, or evaluates the
        /// conditions through RefreshPermissions; in both cases the result is then copied as the
        /// initial state that the HasInitial… methods read later.
        /// </summary>
        internal static void InitializePermissions(EntityObject entityObject, Environment environment, PermissionType? forcedPermissionType = null)
        {
            if (forcedPermissionType.HasValue)
            {
                entityObject.Permission = forcedPermissionType.Value;
                for (int i = 0; i < entityObject.MemberPermissions.Length; i++)
                {
                    entityObject.MemberPermissions[i] = forcedPermissionType.Value;
                }
            }
            else
            {
                RefreshPermissions(entityObject, environment);
            }

            // CopyTo requires InitialMemberPermissions to be at least as long as
            // MemberPermissions, otherwise it throws.
            entityObject.MemberPermissions.CopyTo(entityObject.InitialMemberPermissions, 0);
            entityObject.InitialPermission = entityObject.Permission;
        }

        /// <summary>
        /// Checks if an EntityObject initially had the given PermissionType
        /// </summary>
        internal static bool HasInitialEntityPermission(EntityObject entityObject, PermissionType permissionType)
        {
            // Only the types the table lists for ModelEntity (Read, Write, Insert, Update, Delete)
            // pass; Execute, Allowed or None throw.
            if (!IsValidPermissionIdentifier(permissionType, PermissionTarget.ModelEntity))
            {
                throw new ArgumentException($"Permission {permissionType} not applicable to entity.");
            }
            return ContainsFlag(entityObject.InitialPermission, permissionType);
        }

        /// <summary>
        /// Checks whether the current EntityObject has a given MemberPermission.
        /// </summary>
        /// <returns>true if permission is available</returns>
        internal static bool HasMemberPermission(EntityObject entityObject, int index, PermissionType permissionType)
        {
            return HasMemberPermission(HasEntityPermission(entityObject, permissionType),
                                       index,
                                       entityObject.MemberPermissions,
                                       permissionType);
        }

        /// <summary>
        /// Checks if an EntityObject initially had the given Permissions, defined by the given member name 
        /// </summary>
        internal static bool HasInitialMemberPermission(EntityObject entityObject, string memberName, PermissionType permissionType)
        {
            int index = entityObject.ContentMap.TryGetIndex(memberName);

            // Write on a member is checked against the entity-level kind matching the object's
            // state: Insert when new, Delete when deleted, Update otherwise, while the member slot
            // must still hold the Write flag.
            if (permissionType == PermissionType.Write)
            {
                if (entityObject.IsNew)
                {
                    return HasMemberPermission(HasInitialEntityPermission(entityObject, PermissionType.Insert),
                                        index,
                                        entityObject.InitialMemberPermissions,
                                        permissionType);
                }
                else if (entityObject.IsDeleted)
                {
                    return HasMemberPermission(HasInitialEntityPermission(entityObject, PermissionType.Delete),
                                        index,
                                        entityObject.InitialMemberPermissions,
                                        permissionType);
                }
                else
                {
                    return HasMemberPermission(HasInitialEntityPermission(entityObject, PermissionType.Update),
                                        index,
                                        entityObject.InitialMemberPermissions,
                                        permissionType);
                }
            }
            else
            {
                // Other types use the same type at entity level, so they must be valid ModelEntity
                // types or HasInitialEntityPermission throws.
                return HasMemberPermission(HasInitialEntityPermission(entityObject, permissionType),
                                        index,
                                        entityObject.InitialMemberPermissions,
                                        permissionType);
            }
        }

        /// <summary>
        /// Checks if an EntityObject initially had the given Permissions, defined by the given member index 
        /// </summary>
        internal static bool HasInitialMemberPermission(EntityObject entityObject, int index, PermissionType permissionType)
        {
            // Same state-based mapping as the name-based overload, starting from an index the
            // caller already resolved.
            if (permissionType == PermissionType.Write)
            {
                if (entityObject.IsNew)
                {
                    return HasMemberPermission(HasInitialEntityPermission(entityObject, PermissionType.Insert),
                                        index,
                                        entityObject.InitialMemberPermissions,
                                        permissionType);
                }
                else if (entityObject.IsDeleted)
                {
                    return HasMemberPermission(HasInitialEntityPermission(entityObject, PermissionType.Delete),
                                        index,
                                        entityObject.InitialMemberPermissions,
                                        permissionType);
                }
                else
                {
                    return HasMemberPermission(HasInitialEntityPermission(entityObject, PermissionType.Update),
                                        index,
                                        entityObject.InitialMemberPermissions,
                                        permissionType);
                }
            }
            else
            {
                return HasMemberPermission(HasInitialEntityPermission(entityObject, permissionType),
                                        index,
                                        entityObject.InitialMemberPermissions,
                                        permissionType);
            }
        }

        /// <summary>
        /// Reduces a set of permissions to Write, Read or None. Permissions are split by exact
        /// AccessType and each group is evaluated with the given entity object, where an empty
        /// group counts as not satisfied.
        /// </summary>
        internal static PermissionType GetReadWritePermissions(EntityObject entityObject, Environment environment, List<Permission> permissions)
        {
            PermissionType result = PermissionType.None;

            List<Permission> writePermissions = permissions.Where(p => p.AccessType == PermissionType.Write).ToList();
            List<Permission> readPermissions = permissions.Where(p => p.AccessType == PermissionType.Read).ToList();
            List<Permission> crudPermissions = permissions.Where(p => p.AccessType == PermissionType.Insert ||
                                                                      p.AccessType == PermissionType.Update ||
                                                                      p.AccessType == PermissionType.Delete).ToList();

            bool hasWrite = writePermissions.Count > 0;
            bool hasRead = readPermissions.Count > 0;
            bool hasCrud = crudPermissions.Count > 0;
            // All three groups are evaluated up front, so every condition in the list runs even
            // when one group already decides the result.
            bool conditionWrite = AnyPermissionValid(writePermissions, entityObject, environment);
            bool conditionRead = AnyPermissionValid(readPermissions, entityObject, environment);
            bool conditionCrud = AnyPermissionValid(crudPermissions, entityObject, environment);

            // Write is granted when no Read, Write or CRUD permission is defined at all, or when
            // any Write condition holds.
            if (!hasWrite && !hasRead && !hasCrud || hasWrite && conditionWrite)
            {
                result = PermissionType.Write;
            }
            else if (!hasWrite && conditionRead ||
                   hasWrite && !conditionWrite && (conditionRead || !hasRead))     // W defined, but no valid condition for W
            {
                // Read is granted when no Write permission exists and some Read condition holds,
                // or when Write permissions exist but all fail and Read either holds or is not
                // defined. Example: one failing Write and no Read gives Read; one failing Read
                // alone gives None, as does a set with only CRUD permissions.
                result = PermissionType.Read;
            }

            return result;
        }

        /// <summary>
        /// Starts from the Read/Write result and, when Write is missing, adds Insert, Update and
        /// Delete bits for each kind whose exact-type permissions have a condition that holds.
        /// Example: one failing Write permission, no Read permission and a true Insert condition
        /// give Read | Insert.
        /// </summary>
        internal static PermissionType GetPermissionTypesForEntity(EntityObject entityObject, Environment environment, List<Permission> permissions)
        {
            PermissionType result = GetReadWritePermissions(entityObject, environment, permissions);

            // With Write granted the CRUD conditions are not run at all.
            if ((result & PermissionType.Write) != PermissionType.Write) // only evaluate crud permissions for non-Write EntityObjects
            {
                if (AnyPermissionValid(permissions.Where(p => p.AccessType == PermissionType.Insert), entityObject, environment))
                {
                    result |= PermissionType.Insert;
                }
                if (AnyPermissionValid(permissions.Where(p => p.AccessType == PermissionType.Update), entityObject, environment))
                {
                    result |= PermissionType.Update;
                }
                if (AnyPermissionValid(permissions.Where(p => p.AccessType == PermissionType.Delete), entityObject, environment))
                {
                    result |= PermissionType.Delete;
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether the permissions of a given list can be satisified statically.
        /// </summary>
        internal static bool HasMatchingStaticallyEvaluatablePermission(this Environment environment, List<Permission> permissions, PermissionType permissionType)
        {
            // Works without an entity object: a permission whose top expression node is
            // evaluatable counts as static and is run with a null entity.
            try
            {
                // An empty list imposes no restriction.
                if (!permissions.Any())
                    return true;

                var staticPermissions = permissions.Where(r => ((DaldaViaCommonTree)r.CompiledCondition.Ast.Children[0]).IsEvaluatable());
                var dynamicPermissions = permissions.Where(r => !((DaldaViaCommonTree)r.CompiledCondition.Ast.Children[0]).IsEvaluatable());

                // The static answer is used only when static permissions exist and no dynamic
                // permission has exactly the requested type; otherwise, including when every
                // permission is dynamic, the method returns false.
                if (staticPermissions.Any() && !dynamicPermissions.Any(x => x.AccessType == permissionType)) //if we have static permissions, we do not appy dynamic permissions
                {
                    return ContainsFlag(GetReadWritePermissions(null, environment, staticPermissions.ToList()), permissionType);
                }
            }
            catch (Exception ex)
            {
                // Errors while classifying or evaluating are logged and end in false.
                Common.Logger.Write(Common.LogLevel.Warning, "An exception occurred while evaluating permissions for custom filters: {0}", ex.Message);
            }

            return false;
        }

        /// <summary>
        /// A target missing from the table, such as None, yields false.
        /// </summary>
        internal static bool IsValidPermissionIdentifier(PermissionType permissionType, PermissionTarget target)
        {
            //checking if the provided permission is valid for the given target
            HashSet<PermissionType> validTypes = null;
            return permissionTypeCache.TryGetValue(target, out validTypes) && validTypes.Contains(permissionType);
        }

        /// <summary>
        /// An empty sequence yields false; evaluation stops at the first permission whose function
        /// returns true.
        /// </summary>
        private static bool AnyPermissionValid(IEnumerable<Permission> perm, EntityObject entityObject, Environment environment)
        {
            return perm.Any(p => (bool)p.Function(entityObject, environment, null));
        }

        /// <summary>
        /// The index must be a valid slot of the given array; the entity flag is tested first and
        /// short-circuits.
        /// </summary>
        private static bool HasMemberPermission(bool hasEntityPermission, int index, PermissionType[] permissions, PermissionType permissionType)
        {
            return hasEntityPermission && ContainsFlag(permissions[index], permissionType);
        }

        /// <summary>
        /// True only when every bit of permissionType is set in permission. Example: Read | Insert
        /// contains Insert but not Read | Update; asking for None is always true.
        /// </summary>
        private static bool ContainsFlag(PermissionType permission, PermissionType permissionType)
        {
            if ((permission & permissionType) == permissionType)
            {
                return true;
            }

            return false;
        }
    }
}
