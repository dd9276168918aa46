using System;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using System.Collections.Generic;
using DaldaVia.Data.DataModel.Triggers;
using System.Reflection;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Linq;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using Microsoft.Scripting.Hosting;
using DaldaVia.Data.Database;

namespace DaldaVia.Data.Extensibility
{
    /// <summary>
    /// Methods for resolve functions by name 
    /// </summary>
    public static class DynamicTypeProvider
    {
        /// <summary>
        /// Keyed by provider name; shared static state with no locking, so registration and removal
        /// must not run concurrently with reads.
        /// </summary>
        private static IDictionary<string, ITypeNameProvider> typeNameProviders;
        private static Dictionary<string, Type> functionTypeCache;
        private static Dictionary<string, Type> interfaceTypeCache;
        private static Dictionary<string, Type> validationMethodTypeCache;

        /// <summary>
        /// Guards only the lazy build of the function cache; the interface and trigger caches are
        /// created and filled without it.
        /// </summary>
        private static object lockObject;
        /// <summary>
        /// The statics the constructor sets to the default type name provider  </summary>
        static DynamicTypeProvider()
        { 
            lockObject = new object();
            typeNameProviders = new Dictionary<string, ITypeNameProvider>();
        }

        /// <summary>
        /// Gets the type name providers  </summary>
        public static IDictionary<string, ITypeNameProvider> TypeNameProviders
        {
            /// <summary>
            /// Gets the  type name provider  </summary>
            get
            {
                return typeNameProviders;
            }
        }
        /// <summary>
        /// Gets the functions type  </summary>
        public static Dictionary<string, Type> FunctionTypes
        {
            /// <summary>
            /// Gets the   function type  </summary>
            get
            {
                // The first read builds the cache from this assembly's own function types, so
                // functions registered later are added on top of those.
                if (functionTypeCache == null)   
                    LoadAllFunctionsInAssembly();

                return functionTypeCache;
            }
        }

        /// <summary>
        /// Gets the interface type  </summary>
        public static Dictionary<string, Type> InterfaceTypes
        {
            /// <summary>
            /// Gets the   interface type  </summary>
            get
            {
                if (interfaceTypeCache == null)
                    interfaceTypeCache = new Dictionary<string, Type>();

                return interfaceTypeCache;
            }
        }

        /// <summary>
        /// Gets the trigger types  </summary>
        public static Dictionary<string, Type> TriggerTypes
        {
            /// <summary>
            /// Gets the  validation method type cache  </summary>
            get
            {
                if (validationMethodTypeCache == null)
                    validationMethodTypeCache = new Dictionary<string, Type>();
                
                return validationMethodTypeCache;
            }
        }

        /// <summary>
        /// Unregisters the given  type name provider  </summary>
        /// <param name="name">The type name.</param>
        public static void UnregisterTypeNameProvider(string name)
        {
            DynamicTypeProvider.typeNameProviders.Remove(name);
        }

        /// <summary>
        /// Cached all function metadata at application start  </summary>
        /// <param name="functionType">The function Type.</param>
        public static void RegisterFunction(Type functionType)
        {
            // Only the direct base type is tested, so a function deriving from AbstractFunction
            // through an intermediate class that is not itself assignable is rejected.
            if (typeof(DaldaVia.Data.QueryLanguage.Functions.AbstractFunction).IsAssignableFrom(functionType.BaseType))
            {
                Type value = null;
                // Registering the same type twice is a no-op; a different type under the same
                // short name throws.
                if (!FunctionTypes.ContainsKey(functionType.Name))
                {
                    FunctionTypes.Add(functionType.Name, functionType);
                }
                else if (FunctionTypes.TryGetValue(functionType.Name, out value) && value != functionType)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot add '{0}' to the function cache because another function with the same name already exists.", functionType.FullName));
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot add '{0}' to the function cache because it does not derive from 'AbstractFunction'.", functionType.FullName));
            }
        }

        /// <summary>
        /// Cached all function metadata at application start  </summary>
        /// <param name="methInfo">The function Type, method info.</param> 
        public static void RegisterFunction(MethodInfo methInfo)
        {
            if (methInfo == null)
                throw new ArgumentException("Must not be null.", "methInfo");

            if (!methInfo.IsStatic)
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot add '{0}' to the function cache because it is not static.", methInfo.Name));

            try
            {
                Type value = null;
                // Every call builds a new transient type, so a second registration of the same
                // method name never equals the cached type and always throws.
                Type functionType = ClrTypeBuilder.CreateTransientFunctionType(methInfo);
                if (!FunctionTypes.ContainsKey(methInfo.Name))
                {
                    FunctionTypes.Add(methInfo.Name, functionType);
                }
                else if (FunctionTypes.TryGetValue(methInfo.Name, out value) && value != functionType)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot add '{0}' to the function cache because another function with the same name already exists.", methInfo.Name));
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex, () =>
                {
                    return string.Format("An error occurred while creating type '{0}'.", methInfo.Name);
                });
                // Rethrows after logging so callers still see the duplicate-name or type-building
                // failure.
                throw;
            }
        }

        /// <summary>
        /// Cached all interface metadata at application start  </summary>
        /// <param name="interfaceType">The interface Type.</param>
        public static void RegisterInterface(Type interfaceType)  
        {
            // Keyed by full name, so two interfaces with the same short name in different
            // namespaces can coexist; duplicates are silently ignored.
            if (interfaceType.GetCustomAttributes(false).Any(a => a is ModelEntityInterfaceAttribute))
            {
                if (!InterfaceTypes.ContainsKey(interfaceType.FullName))
                {
                    InterfaceTypes.Add(interfaceType.FullName, interfaceType);
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot add '{0}' to the interface cache because it does not have the 'ModelEntityInterface' attribute.", interfaceType.FullName));
            }
        }

        /// <summary>
        /// Cached all eventTypes at application start  </summary>
        /// <param name="triggerType">The triggerTypes Type</param>
        public static void RegisterTriggerMethod(Type triggerType)
        {
            // Requires ModelEntityTriggerAttribute, although the error message names
            // 'ModelEntityValidation'.
            if (triggerType.GetCustomAttributes(false).Any(a => a is ModelEntityTriggerAttribute))
            {
                if (!TriggerTypes.ContainsKey(triggerType.FullName))
                {
                    TriggerTypes.Add(triggerType.FullName, triggerType);
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot add '{0}' to the validation type cache because it does not have the 'ModelEntityValidation' attribute.", triggerType.FullName));
            }
        }
        
        /// <summary>
        /// Gets the function type  </summary>
        /// <param name="typeName">The type name.</param>
        /// <returns>Returns the resolved Type.</returns>
        public static Type GetFunctionType(string typeName)
        {
            return GetType(typeName, DynamicTypeProvider.FunctionTypes);
        }

        /// <summary>
        /// Gets the interface type  </summary>
        /// <param name="interfaceTypeName">The interface type name.</param>
        /// <returns>Returns the resolved Type.</returns>
        public static Type GetInterfaceType(string interfaceTypeName)
        {
            return GetType(interfaceTypeName, DynamicTypeProvider.InterfaceTypes);
        }

        /// <summary>
        /// Gets the trigger type  </summary>
        /// <param name="triggerTypeName">The trigger type name.</param>
        /// <returns>Returns the resolved validation Type.</returns>
        public static Type GetTriggerType(string triggerTypeName)
        {
            return GetType(triggerTypeName, DynamicTypeProvider.TriggerTypes);
        }

        /// <summary>
        /// Gets the types of functions of a certain base class. Useful when building UI that offers available functions under certain conditions. </summary>
        /// <typeparam name="T">The desired function type T constraint to DaldaVia.Data.QueryLanguage.Functions.AbstractFunction.</typeparam>
        /// <returns>IEnumerable{KeyValuePair{string, Type}}.</returns>
        internal static IEnumerable<KeyValuePair<string, Type>> GetFunctions<T>()
            where T : DaldaVia.Data.QueryLanguage.Functions.AbstractFunction
        {
            // Filters on the direct base type only, so T must be the immediate base of a function
            // for it to match.
            return DynamicTypeProvider.FunctionTypes.Where(t => typeof(T).IsAssignableFrom(t.Value.BaseType));
        }
         
        private static void LoadAllFunctionsInAssembly()
        {
            // Checked again inside the lock so only one thread builds the cache, and it swaps in
            // a complete dictionary, never a half-filled one.
            if (functionTypeCache == null)
            {
                lock(lockObject)
                {
                    if (functionTypeCache != null)
                        return;
                    Dictionary<string, Type> newFunctionTypeCache = new Dictionary<string, Type>();
                    // Dictionary.Add throws if two function classes in this assembly share a short
                    // name in different namespaces.
                    var types = typeof(DynamicTypeProvider).Assembly.GetTypes().Where(t => typeof(DaldaVia.Data.QueryLanguage.Functions.AbstractFunction).IsAssignableFrom(t.BaseType));
                    foreach (Type type in types)
                    {
                        newFunctionTypeCache.Add(type.Name, type);
                    }
                    // Assigned only after filling so readers never observe a partially built
                    // cache.
                    functionTypeCache = newFunctionTypeCache;
                }  
            }
        }

        private static Type GetType(string typeName, IDictionary<string, Type> cache)
        {
            Type result = null;
            if (cache.TryGetValue(typeName, out result))
            {
                return result;
            }
            else
            {
            // Falls back to Type.GetType, which without an assembly-qualified name searches only
            // the calling assembly and mscorlib.
            result = Type.GetType(typeName);
            if (result != null)
                return result;

            throw new TypeLoadException(string.Format("Unable to load type '{0}'.", typeName));
            }
        }
    }
}
