/*
 * Binds a model action to a static method that is found by class name and method name and then
 * checked by reflection on the first Execute. Execute looks the type up through
 * DynamicTypeProvider and requires the method to carry TriggerMethodAttribute and to take exactly
 * one ExecutionContext. It then caches the MethodInfo and invokes it with the given context. Every
 * failed check is logged as a warning and thrown as InvalidOperationException.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using DaldaVia.Data.DataModel;
using System.Reflection;
using DaldaVia.Data.Extensibility;
using DaldaVia.Common;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.DataModel.Reports;
using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel.Actions
{
    [DataContract]
    [JsonObject(MemberSerialization.OptIn)]
    public class AssemblyBinding : ModelActionBinding
    {
        public AssemblyBinding() { }

        public AssemblyBinding(string className, string methodName)
        {
            this.className = className;
            this.methodName = methodName;
        }

        string className;
        [DataMember]
        public string ClassName
        {
            get { return className; }
            set
            {
                className = value;
                OnPropertyChanged(nameof(ClassName));
            }
        }
        string methodName;
        [DataMember]
        public string MethodName
        {
            get { return methodName; }
            set
            {
                methodName = value;
                OnPropertyChanged(nameof(MethodName));
            }
        }

        /// <summary>
        /// The cached MethodInfo is not copied, so the clone resolves and checks its target again
        /// on its first Execute.
        /// </summary>
        public override ModelActionBinding Clone()
        {
            return new AssemblyBinding(this.className, this.methodName) { Name = Name };
        }

        /// <summary>
        /// This is set only after every check passes, so a failed lookup leaves it null and the
        /// next Execute retries from the start.
        /// </summary>
        MethodInfo methodInfo;
        protected internal override void Execute(ExecutionContext context)
        {
            if (methodInfo == null)
            {
                Type t = null;

                t = DynamicTypeProvider.GetTriggerType(ClassName);

                if (t == null)
                {
                    string error = string.Format("Could not load assembly '{0}'.", ClassName);

                    Logger.Write(LogLevel.Warning, error);
                    throw new InvalidOperationException(error);
                }

                // Type.GetMethod with a name alone finds public methods and throws
                // AmbiguousMatchException when the name is overloaded.
                MethodInfo method = t.GetMethod(MethodName);

                if (method == null)
                {
                    string error = string.Format("Cannot find method with name '{0}'.", MethodName);

                    Logger.Write(LogLevel.Warning, error);
                    throw new InvalidOperationException(error);
                }

                if (!method.GetCustomAttributes(false).Any(x => x is TriggerMethodAttribute))
                {
                    string error = string.Format("The method '{0}' is not annotated with the TriggerMethod property.", MethodName);

                    Logger.Write(LogLevel.Warning, error);
                    throw new InvalidOperationException(error);
                }

                ParameterInfo[] prms = method.GetParameters();

                if (prms == null || prms.Length != 1)
                {
                    string error = string.Format("The method {0} needs to have exactly one parameter", MethodName);

                    Logger.Write(LogLevel.Warning, error);
                    throw new InvalidOperationException(error);


                }

                if (prms[0].ParameterType != typeof(ExecutionContext))
                {
                    string error = string.Format("The method {0} needs to have exactly one parameter of type 'ExecutionContext'", MethodName);

                    Logger.Write(LogLevel.Warning, error);
                    throw new InvalidOperationException(error);
                }

                methodInfo = method;
            }

            try
            {
                // A null target means the method must be static. An instance method makes
                // reflection throw, and the general handler below logs and rethrows that
                // exception.
                methodInfo.Invoke(null, new object[] { context });
            }
            catch (TargetInvocationException ex)
            {
                // Rethrowing the inner exception surfaces the trigger method's own error instead
                // of the reflection wrapper. Because it is thrown from a catch clause, it skips
                // the handler below and is not logged here.
                if (ex.InnerException != null)
                {
                    throw ex.InnerException;
                }

                Logger.Write(LogLevel.Error, ex.Message);
                throw;
            }
            catch (Exception exception)
            {
                Logger.Write(LogLevel.Warning, exception.Message);
                throw;
            }
        }

    }
}
