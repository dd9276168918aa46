using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.Data.Database.Install;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Install;
using DaldaVia.Data.Scripting;
using BatchParameters = DaldaVia.Data.Install.BatchParameters;

namespace DaldaVia.Data.Database
{
    ///<summary>
    /// Enables the administrator to manage the installed batched on the database.
    ///</summary>
    public class InstallationManager
    {
        /// <summary>
        /// Initializes a new instance of <see cref="InstallationManager"/> for the given <paramref name="context"/>
        /// </summary>
        /// <param name="context">The <see cref="DataContext"/> for which the <see cref="InstallationManager"/> will be created</param>
        /// <param name="client">The underlying <see cref="DbClient"/></param>
        /// <param name="writableModel">Can be used to avoid calling <see cref="DataContext.GetWritableModel(bool)"/> with refresh = true</param>
        /// <param name="dataModelLanguage"></param>
        private InstallationManager(DataContext context, DbClient client, Model writableModel = null, string dataModelLanguage = null)
        {
            this.context = context;
            this.client = client;
            this.preprovidedWritableModel = writableModel;
            this.language = dataModelLanguage;
        }

        private DataContext context;
        private DbClient client;
        private Model writableModel;
        private string language;

        private Model preprovidedWritableModel;
        private Model WritableModel
        {
            get
            {
                // A caller-supplied model always wins. Otherwise the model is loaded once with
                // refresh and cached until the end of the next install or remove run.
                if (preprovidedWritableModel != null) return preprovidedWritableModel;
                if (writableModel == null)
                {
                    writableModel = context.GetWritableModel(true);
                }
                return writableModel;
            }
        }
        /// <summary>
        /// This is false when no model was supplied or loaded, so saving is skipped when no batch
        /// touched the model.
        /// </summary>
        private bool HasWritableModel { get { return preprovidedWritableModel != null || writableModel != null; } }

        /// <summary>
        /// Creates a new <see cref="InstallationManager"/> for the given <paramref name="context"/>
        /// </summary>
        /// <param name="context">The <see cref="DataContext"/> for which the <see cref="InstallationManager"/> should be created.</param>
        /// <param name="writableModel"></param>
        /// <param name="dataModelLanguage"></param>
        /// <returns>An instance of <see cref="InstallationManager"/> for the given <see cref="DataContext"/>.</returns>
        public static InstallationManager Create(DataContext context, Model writableModel = null, string dataModelLanguage = null)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            return new InstallationManager(context, context.DbClient, writableModel, dataModelLanguage);
        }

        /// <summary>
        /// Creates a new <see cref="InstallationManager"/> for the given <paramref name="client"/>
        /// </summary>
        /// <param name="client">The <see cref="DbClient"/> for which the <see cref="InstallationManager"/> should be created.</param>
        /// <param name="writableModel"></param>
        /// <param name="dataModelLanguage"></param>
        /// <returns>An instance of <see cref="InstallationManager"/> for the given <see cref="DbClient"/>.</returns>
        public static InstallationManager Create(DbClient client, Model writableModel = null, string dataModelLanguage = null)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            // No DataContext is available here. Python batches, model saving and context-taking
            // compiled methods then cannot work.
            return new InstallationManager(null, client, writableModel, dataModelLanguage);
        }

        /// <summary>
        /// Gets the <see cref="FeatureStatus"/> of a specified feature based on the installed features.
        /// </summary>
        /// <param name="featureGuid">The guid of the feature to check.</param>
        /// <param name="installedFeatures">A list of all installed feature guids.</param>
        /// <returns>The <see cref="FeatureStatus"/> of the given feature.</returns>
        public static FeatureStatus GetFeatureStatus(Guid featureGuid, IEnumerable<Guid> installedFeatures)
        {
            if (installedFeatures.Any(f => f == featureGuid))
            {
                return FeatureStatus.Installed;
            }

            return FeatureStatus.NotInstalled;
        }

        /// <summary>
        /// Gets the <see cref="FeatureStatus"/> of the given <paramref name="feature"/>.
        /// The underlying database of the <see cref="InstallationManager"/> will set in relation to the feature's <see cref="Feature.ComponentUuid"/>
        /// </summary>
        /// <param name="feature">The feature whose status should be checked.</param>
        /// <returns>The status of the given <paramref name="feature"/></returns>
        public FeatureStatus GetFeatureStatus(Feature feature)
        {
            return this.GetFeatureStatus(feature.ComponentUuid);
        }

        /// <summary>
        /// Gets the <see cref="FeatureStatus"/> of a given feature based on the underlying database of the <see cref="InstallationManager"/>.
        /// </summary>
        /// <param name="featureGuid">The guid of the feature to check.</param>
        /// <returns>The <see cref="FeatureStatus"/> of the given feature.</returns>
        public FeatureStatus GetFeatureStatus(Guid featureGuid)
        {
            return GetFeatureStatus(featureGuid, client.GetInstalledFeatures());
        }

        /// <summary>
        /// Returns a  <see cref="System.Collections.IEnumerable"/> containing all known <see cref="InstallationComponent"/> that were not applied to the database yet.
        /// </summary>
        /// <param name="installBatch">A batch of <see cref="InstallationComponent"/> in the order they should be applied.</param>
        /// <param name="guidOfLastBatchToBeChecked">If given: checks only the batches up to this point</param>
        /// <returns>A <see cref="System.Collections.IEnumerable"/> containing all known <see cref="InstallationComponent"/> that were not applied to the database yet.</returns>
        public IEnumerable<InstallationComponent> GetMissingComponents(IEnumerable<InstallationComponent> installBatch, Guid? guidOfLastBatchToBeChecked)
        {
            var installedBatches = client.GetInstalledBatches();
            return GetComponentsUpToBatch(installBatch, guidOfLastBatchToBeChecked).Where(b =>
                installedBatches.Count(ib => ib.ComponentUuid == b.ComponentUuid) == 0 && CheckProviderPredicate(b)).ToList();
        }

        /// <summary>
        /// Gets all <see cref="InstallationComponent"/> of a given <see cref="Feature"/> that have not been applied to the database yet.
        /// If there are any of those, this hints that the underlying database has not been migrated against the most up to date version.
        /// </summary>
        /// <param name="feature">The feature whose batches should be checked.</param>
        /// <returns>A <see cref="System.Collections.IEnumerable"/> containing all <see cref="InstallationComponent"/> of a given <paramref name="feature"/> that have not been applied to the database yet.</returns>
        public IEnumerable<InstallationComponent> GetMissingComponents(Feature feature)
        {
            // Missing components are reported only for activated features. Calling this on an
            // inactive feature is treated as a caller error.
            if (GetFeatureStatus(feature) == FeatureStatus.NotInstalled)
            {
                throw new ArgumentException("Feature has not been installed", "feature");
            }
            return GetMissingComponents(feature.InstallComponents, null);
        }

        /// <summary>
        /// Installs all batches that are included in the given <see cref="InstallationComponent"/> list and haven't been applied to the connected database yet.
        /// </summary>
        /// <param name="installBatch">A batch of <see cref="InstallationComponent"/> in the order they should be applied</param>
        /// <param name="guidOfLastBatchToBeExecuted">If given: executes the update batches up to and including this batch.</param>
        public void InstallMissingUpdateBatches(IEnumerable<InstallationComponent> installBatch, Guid? guidOfLastBatchToBeExecuted = null)
        {
            InstallMissingUpdateBatches(installBatch, guidOfLastBatchToBeExecuted, ComponentInstallationOptions.RememberAndInstall);
        }

        /// <summary>
        /// Activates and Installs all the given <paramref name="features"/> to/on the current database.
        /// All the feature's prequisites as well as the prerequisites' install components are installed first.
        /// </summary>
        /// <param name="features">The features that should be installed.</param>
        public void ActivateAndInstallFeatures(IEnumerable<Feature> features)
        {
            ActivateAndInstallFeatures(features, ComponentInstallationOptions.RememberAndInstall);
        }

        /// <summary>
        /// Removes all the given <paramref name="features"/> from the underlying database.
        /// </summary>
        /// <param name="features">The features that should be removed.</param>
        /// <param name="ignoreNotInstalled">Use TRUE to ignore any features that are not installed</param>
        public void RemoveFeatures(IEnumerable<Feature> features, bool ignoreNotInstalled = false)
        {
            // The install order is reversed so that dependents are removed before the features
            // they rely on.
            var orderedFeatures = OrderByDependencies(features, true).Reverse();

            client.BeginTransaction();
            try
            {
                // This filter is applied lazily inside the transaction. Each status check
                // therefore runs just before that feature's removal, against the current database
                // state.
                if (ignoreNotInstalled)
                {
                    orderedFeatures = orderedFeatures.Where(f => GetFeatureStatus(f) == FeatureStatus.Installed);
                }
                foreach (Feature feature in orderedFeatures)
                {
                    RemoveFeature(feature);
                }
                // The model is saved before the commit so that model changes from the uninstall
                // components belong to the same transaction.
                if (HasWritableModel) context.SaveModel(WritableModel);
                client.CommitTransaction();
                if (writableModel != null) context.RefreshModel();
            }
            catch (Exception)
            {
                client.RollbackTransaction();
                throw;
            }
            finally
            {
                writableModel = null;
            }
        }

        /// <summary>
        /// Returns whether all the prerequisites of the given <see cref="Feature"/> are installed in the database.
        /// </summary>
        /// <param name="feature">The feature whose prerequisites should be checked.</param>
        /// <returns>A boolean indicating if all the given prerequisites are installed.</returns>
        public bool HasNecessaryPrerequisites(Feature feature)
        {
            var features = client.GetInstalledFeatures();
            // This is true only when every prerequisite GUID is among the installed features. A
            // feature with no prerequisites always passes.
            return feature.FeaturePrerequisites.Count(fp => features.Count(f => f == fp) == 0) == 0;
        }

        /// <summary>
        /// Gets the component status in comparison to a given list of installation components.
        /// This method indicates, whether one list contains more components (batches) than another list that contains the other component status flag.
        /// It also indicates, whether a list contains more mandatory components.
        /// </summary>
        /// <param name="installBatch">The list of components to check</param>
        /// <param name="installedBatchFilter">Filter for <see cref="InstalledBatchInformation"/>. Can be null.</param>
        /// <returns>A value of component status.</returns>
        public InstallationComponentStatus GetInstallationComponentStatus(IEnumerable<InstallationComponent> installBatch, Func<InstalledBatchInformation, bool> installedBatchFilter)
        {
            InstallationComponentStatus returnValue = InstallationComponentStatus.Matching;
            var installedBatches = client.GetInstalledBatches();
            if (installedBatchFilter != null)
            {
                installedBatches = installedBatches.Where(installedBatchFilter);
            }

            //Determine, whether database contains more binaries than the given comparison and whether these batches are mandatory.
            var databaseContainsMore =
                installedBatches.Where(b => installBatch.Count(ib => ib.ComponentUuid == b.ComponentUuid) == 0);
            // Only installed batches flagged as mandatory and unknown to the given list count
            // here. This set is a subset of the one above.
            var databaseContainsMoreMandatory = installedBatches.Where(b => b.Mandatory).Where(b => installBatch.Count(ib => ib.ComponentUuid == b.ComponentUuid) == 0);
            if (databaseContainsMore.Count() > 0)
            {
                returnValue |= InstallationComponentStatus.DatabaseContainsMore;
            }
            if (databaseContainsMoreMandatory.Count() > 0)
            {
                returnValue |= InstallationComponentStatus.DatabaseContainsMoreMandatory;
            }

            //Determine, whether binaries contains more batches than the given comparison and whether these batches are mandatory.
            var binaryBatches = installBatch.Where(CheckProviderPredicate);
            var binariesContainsMore =
                binaryBatches.Where(b => installedBatches.Count(ib => ib.ComponentUuid == b.ComponentUuid) == 0);
            var binariesContainsMoreMandatory = binaryBatches.Where(b => b.Mandatory).Where(b => installedBatches.Count(ib => ib.ComponentUuid == b.ComponentUuid) == 0);
            if (binariesContainsMore.Count() > 0)
            {
                returnValue |= InstallationComponentStatus.BinariesContainsMore;
            }
            if (binariesContainsMoreMandatory.Count() > 0)
            {
                returnValue |= InstallationComponentStatus.BinariesContainsMoreMandatory;
            }

            // The flags accumulate. For example, an older binary against a newer database yields
            // DatabaseContainsMore and possibly its Mandatory variant. The log text is built
            // lazily only at trace level.
            if (returnValue != 0)
            {
                Logger.Write(LogLevel.Trace, () => string.Format("InstallationComponentStatus:\r\ndatabaseMore:\r\n{0}\r\ndatabaseMoreMandatory:\r\n{1}\r\nbinariesMore:\r\n{2}\r\nbinariesMoreMandatory:\r\n{3}",
                    string.Join("\r\n", databaseContainsMore.Select(c => c.ComponentUuid.ToString())), 
                    string.Join("\r\n", databaseContainsMoreMandatory.Select(c => c.ComponentUuid.ToString())), 
                    string.Join("\r\n", binariesContainsMore.Select(c => c.ComponentUuid.ToString())), 
                    string.Join("\r\n", binariesContainsMoreMandatory.Select(c => c.ComponentUuid.ToString()))));
            }

            return returnValue;
        }

        /// <summary>
        /// Orders <see cref="Feature"/>s against their <see cref="Feature.FeaturePrerequisites"/>.
        /// </summary>
        /// <param name="features">The collection to sort</param>
        /// <param name="uninstall">Set to TRUE in uninstall context.</param>
        /// <returns>Sorted (uninstall: reverse sorted) collection</returns>
        public IEnumerable<Feature> OrderByDependencies(IEnumerable<Feature> features, bool uninstall)
        {
            var installedFeatures = client.GetInstalledFeatures();
            var installedGuids = new HashSet<Guid>();
            List<Feature> sorted = new List<Feature>();

            // During uninstall, prerequisites outside the given set count as satisfied even if
            // they are no longer installed, so the order depends only on links within the set.
            if (uninstall)
            {
                // Treat all prerequisites that are not part of the given features as already satisfied.
                foreach (var feature in features)
                {
                    foreach (var prerequisiteUuid in feature.FeaturePrerequisites.Where(prerequisite => !features.Any(fp => fp.ComponentUuid == prerequisite)))
                    {
                        installedGuids.Add(prerequisiteUuid);
                    }
                }
            }
            // This is a repeated pass for topological sorting. Each pass adds every feature whose
            // prerequisites are installed, already sorted, or treated as satisfied. For example,
            // with A needing B and both passed in, the first pass adds B and then A if B comes
            // first in the list, otherwise B on the first pass and A on the second.
            while (!features.All(f => sorted.Contains(f)))
            {
                bool success = false;
                foreach (var feature in features)
                {
                    if (!sorted.Contains(feature))
                    {
                        if (feature.FeaturePrerequisites.All(fp =>
                                installedGuids.Contains(fp) ||
                                (!uninstall && GetFeatureStatus(fp, installedFeatures) == FeatureStatus.Installed)))
                        {
                            sorted.Add(feature);
                            installedGuids.Add(feature.ComponentUuid);
                            success = true;
                        }
                    }

                }

                // A pass that adds nothing means that a prerequisite is neither supplied nor
                // installed, or that there is a cycle. Without this check the loop would never
                // end.
                if (!success)
                {
                    //Couldn't find any prerequeties for any of the given features, cancel
                    throw new ArgumentException("At least one dependencies cannot be found in the supplied list or the collection has circular dependencies.");
                }
            }
            return sorted;
        }

        /// <summary>
        /// Installs all batches that are included in the given <see cref="InstallationComponent"/> list and haven't been applied to the connected database yet.
        /// </summary>
        /// <param name="installBatch">A batch of <see cref="InstallationComponent"/> in the order they should be applied</param>
        /// <param name="guidOfLastBatchToBeExecuted">If given: executes the update batches up to and including this batch.</param>
        /// <param name="installationOption">The installation option</param>
        internal void InstallMissingUpdateBatches(IEnumerable<InstallationComponent> installBatch, Guid? guidOfLastBatchToBeExecuted, ComponentInstallationOptions installationOption)
        {
            InstallMissingUpdateBatches(installBatch, guidOfLastBatchToBeExecuted, installationOption, null);
        }

        /// <summary>
        /// Activates and Installs all the given <paramref name="features"/> to/on the current database.
        /// All the feature's prequisites as well as the prerequisites' install components are installed first.
        /// </summary>
        /// <param name="features">The features that should be installed.</param>
        /// <param name="installationOption">The installation option</param>
        internal void ActivateAndInstallFeatures(IEnumerable<Feature> features, ComponentInstallationOptions installationOption)
        {
            var orderedFeatures = OrderByDependencies(features, false);

            client.BeginTransaction();
            try
            {
                foreach (Feature feature in orderedFeatures)
                {
                    ActivateAndInstallFeature(feature, installationOption);
                }
                if (HasWritableModel) context.SaveModel(WritableModel);
                client.CommitTransaction();
                if (writableModel != null)  context.RefreshModel();
            }
            catch (Exception)
            {
                client.RollbackTransaction();
                throw;
            }
            finally
            {
                writableModel = null;
            }
        }

        /// <summary>
        /// Installs the missing components in an <paramref name="installationGroup"/>. <paramref name="guidOfLastBatchToBeExecuted"/> can be given optionally.
        /// </summary>
        /// <param name="installationGroup">The batch of <see cref="InstallationComponent"/> to perform the install</param>
        /// <param name="installationOption">The installation option</param>
        /// <param name="guidOfLastBatchToBeExecuted">The last GUID of a batch to be executed. Can be null.</param>
        /// <param name="featureGuid">The feature's UUID</param>
        internal void InstallInstallationGroup(InstallationGroup installationGroup, ComponentInstallationOptions installationOption, Guid? guidOfLastBatchToBeExecuted, Guid? featureGuid)
        {
            // The group itself is recorded only when the installation option remembers batches.
            // Its children are then installed with their own missing check.
            if (installationOption == ComponentInstallationOptions.None || installationOption == ComponentInstallationOptions.RememberAndInstall)
            {
                client.AddInstalledBatch(installationGroup.ComponentUuid, installationGroup.Mandatory, featureGuid);
            }
            InstallMissingUpdateBatches(installationGroup.Components, guidOfLastBatchToBeExecuted, installationOption, featureGuid);
        }

        /// <summary>
        /// Installs the script of a python batch
        /// </summary>
        /// <param name="pythonBatch">The batch to execute</param>
        /// <param name="installationOption">The installation option</param>
        /// <param name="featureGuid">The feature's UUID</param>
        internal void InstallPythonBatch(PythonInstallationScript pythonBatch, ComponentInstallationOptions installationOption, Guid? featureGuid)
        {
            // Scripts need a DataContext to run. An instance created from a DbClient alone always
            // fails here, even when only recording.
            if (context == null)
            {
                throw new InvalidOperationException("Cannot execute Python script if object has not been created based on a DataContext");
            }

            // None records without running, Install runs without recording, and RememberAndInstall
            // does both. The record is written before execution, so a failing script is undone
            // only through the transaction rollback.
            if (installationOption == ComponentInstallationOptions.None || installationOption == ComponentInstallationOptions.RememberAndInstall)
            {
                client.AddInstalledBatch(pythonBatch.ComponentUuid, pythonBatch.Mandatory, featureGuid);
            }
            // Provider-mismatched components fall through here. They are recorded as installed but
            // never executed.
            if (CheckProviderPredicate(pythonBatch))
            {
                if (installationOption == ComponentInstallationOptions.Install || installationOption == ComponentInstallationOptions.RememberAndInstall)
                {
                    // The script works on the model of this installation, as compiled batches do
                    // through BatchParameters.Model; it is saved with the batch records.
                    var host = new DataContextScriptHost();
                    var scope = host.CreateScope();
                    scope.SetVariable("WritableModel", WritableModel);
                    host.ExecuteScript(context, ExecutionInfo.FromString(pythonBatch.Script), false, scope, null);
                }
            }
        }

        /// <summary>
        /// Installs the assembly and method of a given compiled component. Runs the method afterwards.
        /// </summary>
        /// <param name="compiledBatch">The compiled batch to be installed.</param>
        /// <param name="installationOption">The installation option</param>
        /// <param name="featureGuid">The feature's UUID</param>
        internal void InstallCompiledBatch(CompiledInstallationComponent compiledBatch, ComponentInstallationOptions installationOption, Guid? featureGuid)
        {
            // This is checked before anything is recorded, so a misconfigured batch never leaves a
            // record behind.
            if (string.IsNullOrWhiteSpace(compiledBatch.TypeName) || string.IsNullOrWhiteSpace(compiledBatch.MethodName))
            {
                throw new InvalidOperationException("You have to specify type and method name for each compiled batch.");
            }

            if (installationOption == ComponentInstallationOptions.None || installationOption == ComponentInstallationOptions.RememberAndInstall)
            {
                client.AddInstalledBatch(compiledBatch.ComponentUuid, compiledBatch.Mandatory, featureGuid);
            }
            if (CheckProviderPredicate(compiledBatch))
            {
                if (installationOption == ComponentInstallationOptions.Install || installationOption == ComponentInstallationOptions.RememberAndInstall)
                {
                    // A blank assembly name is passed as null, so the type is looked up in the
                    // calling assembly. The type needs a public parameterless constructor.
                    object batchObject = Activator.CreateInstance(string.IsNullOrWhiteSpace(compiledBatch.AssemblyName) ? null : compiledBatch.AssemblyName, compiledBatch.TypeName).Unwrap();

                    // The method is looked up by name only among public members. An overloaded
                    // name makes this lookup throw an ambiguity exception.
                    var batchMethod = batchObject.GetType().GetMethod(compiledBatch.MethodName);
                    var parameters = batchMethod.GetParameters();

                    if (parameters.Count() == 0)
                    {
                        batchMethod.Invoke(batchObject, null);
                    }
                    else if (parameters.Count() == 1 && typeof(BatchParameters).IsAssignableFrom(parameters[0].ParameterType))
                    {
                        var batchParameters = new BatchParameters()
                        {
                            DataContext = context,
                            Model = WritableModel,
                            DbClient = client,
                            DataModelLanguage = language
                        };
                        batchMethod.Invoke(batchObject, new object[] { batchParameters });
                    }
                    else
                    {
                        bool takesClient = typeof(DbClient).IsAssignableFrom(parameters[0].ParameterType);
                        bool takesContext = typeof(DataContext).IsAssignableFrom(parameters[0].ParameterType);
                        // For a model argument, either the first or the second parameter may be
                        // the model. The branches below then accept only the exact shapes Model,
                        // DataContext, DbClient, or DataContext followed by Model.
                        bool takesModel = typeof(Model).IsAssignableFrom(parameters[0].ParameterType) || (parameters.Count() > 1 && typeof(Model).IsAssignableFrom(parameters[1].ParameterType));

                        // This is checked before any invocation, so a method that takes a
                        // DataContext never receives null.
                        if (takesContext && context == null)
                        {
                            throw new InvalidOperationException("Cannot call a method expecting a DataContext if object has not been created based on a DataContext");
                        }
                        if (parameters.Count() == 1 & takesContext && !takesModel)
                        {
                            batchMethod.Invoke(batchObject, new object[] { context });
                        }
                        else if (parameters.Count() == 1 & takesModel && !takesContext)
                        {
                            batchMethod.Invoke(batchObject, new object[] { WritableModel });
                        }
                        else if (parameters.Count() == 2 & takesModel & takesContext)
                        {
                            batchMethod.Invoke(batchObject, new object[] { context, WritableModel });
                        }
                        else if (parameters.Count() == 1 & takesClient && !takesModel)
                        {
                            batchMethod.Invoke(batchObject, new object[] { client });
                        }
                        else
                        {
                            throw new InvalidOperationException("Method for compiled batch has to except either no parameters or one of the following:\n * DataContext\n * DbClient\n * Model\n * DataContext, Model");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Installs the installation scripts for all system objects.
        /// </summary>
        /// <param name="systemObjectInstall">The system object install component.</param>
        /// <param name="installationOption">The installation option</param>
        /// <param name="featureGuid">The feature's UUID</param>
        internal void InstallSystemObjectInstall(SystemObjectInstall systemObjectInstall, ComponentInstallationOptions installationOption, Guid? featureGuid)
        {
            if (installationOption == ComponentInstallationOptions.None || installationOption == ComponentInstallationOptions.RememberAndInstall)
            {
                client.AddInstalledBatch(systemObjectInstall.ComponentUuid, systemObjectInstall.Mandatory, featureGuid);
            }
            if (CheckProviderPredicate(systemObjectInstall))
            {
                if (installationOption == ComponentInstallationOptions.Install || installationOption == ComponentInstallationOptions.RememberAndInstall)
                {
                    // An empty content template makes the component a record-only entry.
                    if (!string.IsNullOrWhiteSpace(systemObjectInstall.ContentTemplate))
                    {
                        var matchCriteriaQueryApplies = false;
                        // Without a match query, the query counts as not applying. The content
                        // then runs only when the condition is ExecuteIfNotExists.
                        if (!string.IsNullOrWhiteSpace(systemObjectInstall.MatchCriteriaQuery))
                        {
                            var template = new InstallSystemObjectsTemplates(client.DbDataAdapter.Dialect);
                            template.DispatchTemplate(systemObjectInstall.MatchCriteriaQuery, client.TenantSchema);
                            // Any scalar result of 1 or more counts as a match. For example, a
                            // count query returning 3 applies, and 0 does not.
                            matchCriteriaQueryApplies = client.ExecuteScalarQuery(template.TransformText()) >= 1;
                        }

                        if ((matchCriteriaQueryApplies &&
                             systemObjectInstall.MatchCriteriaCondition == StatementExecution.ExecuteIfExists)
                            || (!matchCriteriaQueryApplies &&
                                systemObjectInstall.MatchCriteriaCondition == StatementExecution.ExecuteIfNotExists))
                        {
                            var template = new InstallSystemObjectsTemplates(client.DbDataAdapter.Dialect);
                            template.DispatchTemplate(systemObjectInstall.ContentTemplate, client.TenantSchema);
                            var text = template.TransformText();
                            // A template can render to nothing for the current dialect. That case
                            // is skipped instead of sending an empty script.
                            if (!string.IsNullOrWhiteSpace(text))
                            {
                                client.SplitAndExecuteScript(text);
                            }
                        }
                    }
                }
            }
        }

        private void RemoveFeature(Feature feature)
        {
            if (GetFeatureStatus(feature) == FeatureStatus.NotInstalled)
            {
                throw new ArgumentException("Feature has not been activated yet. Therefore it cannot be removed", "feature");
            }

            //remove batches so they are visible as 'new' during the install
            foreach (var componentBatch in feature.InstallComponents)
            {
                client.RemoveInstalledBatch(componentBatch.ComponentUuid);
            }

            // Uninstall steps run with Install only, so they execute without being added to the
            // installed batches. This allows them to run again on a later removal.
            InstallMissingUpdateBatches(feature.UninstallComponents, null, ComponentInstallationOptions.Install);

            // The feature record is removed last, so if an uninstall step fails, the rollback
            // keeps the feature marked as installed.
            client.RemoveInstalledFeature(feature.ComponentUuid);
        }

        private void ActivateAndInstallFeature(Feature feature, ComponentInstallationOptions installationOption)
        {
            // An already-activated feature skips the prerequisite check and only gets its missing
            // install components applied. Calling this again is therefore how updates reach an
            // installed feature.
            if (GetFeatureStatus(feature) == FeatureStatus.NotInstalled)
            {
                if (HasNecessaryPrerequisites(feature))
                {
                    client.AddInstalledFeature(feature.ComponentUuid);
                }
                else
                {
                    string exceptionMessage =
                        "Underlying database has not all necessary prerequisites for installing the given feature.";

                    Logger.Write(LogLevel.Error, exceptionMessage);
                    throw new InvalidOperationException(exceptionMessage);
                }
            }

            // The feature GUID is passed along so that each recorded batch is linked to this
            // feature.
            InstallMissingUpdateBatches(feature.InstallComponents, null, installationOption, feature.ComponentUuid);
        }

        /// <summary>
        /// The sequence is lazy. The stop batch itself is yielded before enumeration ends, so the
        /// limit is inclusive. For the sequence A, B, C with a limit of B, the result is A and B.
        /// If the GUID is not present, everything is returned.
        /// </summary>
        private IEnumerable<InstallationComponent> GetComponentsUpToBatch(IEnumerable<InstallationComponent> installBatch, Guid? guidOfLastBatchToBeChecked)
        {
            foreach (var batch in installBatch)
            {
                yield return batch;

                if (guidOfLastBatchToBeChecked.HasValue && batch.ComponentUuid == guidOfLastBatchToBeChecked.Value)
                {
                    //Stop enumerating here, given batch has already been considered.
                    yield break;
                }
            }
        }

        /// <summary>
        /// Every public install and remove path runs through here, inside the caller's transaction
        /// when there is one. On failure it rolls back and rethrows. The cached writable model is
        /// always dropped in the finally block, so the next call starts from a fresh model. The
        /// missing list comes from the unfiltered lookup, so components for another provider are
        /// still visited. Each visitor method then records them and skips only the execution.
        /// </summary>
        private void InstallMissingUpdateBatches(IEnumerable<InstallationComponent> installBatch, Guid? guidOfLastBatchToBeExecuted, ComponentInstallationOptions installationOption, Guid? featureGuid)
        {
            client.BeginTransaction();
            try
            {
                bool isComponentForced = false;
                // The list is materialized before any visitor runs. Batches that the visitors
                // record during this loop therefore do not change which components are visited in
                // this pass.
                var missingComponents = this.GetMissingComponentsUnfiltered(installBatch, guidOfLastBatchToBeExecuted);

                var installer = new InstallationManagerComponentInstaller(this, installationOption, guidOfLastBatchToBeExecuted, featureGuid);
                foreach (var batch in missingComponents)
                {
                    //FIX: Issue with last batch being logged to installedbatches repeatedly even though it already was installed before.
                    if (guidOfLastBatchToBeExecuted.HasValue && batch.ComponentUuid == guidOfLastBatchToBeExecuted.Value)
                    {
                        isComponentForced = true;
                    }
                    batch.DispatchVisitor(installer);
                    if (isComponentForced)
                    {
                        break;
                    }
                }
                // The model is saved before the commit, so model changes made by compiled batches
                // are persisted in the same transaction as the batch records.
                if (HasWritableModel)
                {
                    context.SaveModel(WritableModel);
                }
                client.CommitTransaction();
                // Only a model fetched lazily through the getter triggers a refresh. A model
                // passed in by the caller is never refreshed here.
                if (writableModel != null) context.RefreshModel();
            }
            catch (Exception)
            {
                client.RollbackTransaction();
                throw;
            }
            finally
            {
                writableModel = null;
            }
        }
        /// <summary>
        /// The provider name must match exactly. "All" applies to every client, and the two named
        /// providers apply only to their matching client type. Any other name makes the component
        /// never execute, though it can still be recorded as installed.
        /// </summary>
        private bool CheckProviderPredicate(InstallationComponent component)
        {
            return (component.ProviderInvariantName == "All" ||
                    (component.ProviderInvariantName == "System.Data.SqlClient" && client is SqlDbClient) ||
                    (component.ProviderInvariantName == "System.Data.SqlServerCe.4.0" &&
                     client is SqlCompactDbClient));
        }
        /// <summary>
        /// This lookup has no provider filter, unlike the public GetMissingComponents. Installing
        /// uses it so that batches for other providers are still visited and recorded.
        /// </summary>
        private IEnumerable<InstallationComponent> GetMissingComponentsUnfiltered(IEnumerable<InstallationComponent> installBatch, Guid? guidOfLastBatchToBeChecked)
        {
            var installedBatches = client.GetInstalledBatches();
            return GetComponentsUpToBatch(installBatch, guidOfLastBatchToBeChecked).Where(b =>
                installedBatches.Count(ib => ib.ComponentUuid == b.ComponentUuid) == 0).ToList();
        }
    }
}
