/*
 * Adds system-owned entities, properties and relations to a writable persistency model and adjusts
 * ones that already exist, each method changing only the model it is given unless it also uses the
 * DataContext. The Install methods look the entity up first and add it only when it is missing, so
 * running them again changes nothing; several Update and Add methods instead write unconditionally
 * or check only that the entity exists. Relations fetch their target by indexer, so targets must
 * be installed first: Entity before Dead and Chunk, UserAccount before Device, Device before
 * SignalLineage and Chunk, NavigationSection before NavigationCommand, and UIModule before the
 * section-to-module relation. Entities and properties are looked up both by plain names and by
 * SYS_-prefixed names. Methods that use the DataContext first check for a SqlDataAdapter or
 * SqlDbClient, then rewrite stored navigation command rows, view markup or a SQL Server default
 * constraint.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Sync;
using System.Data.SqlClient;
using System.Data;
using System.Xaml;

namespace DaldaVia.Data.Database.Install
{
    /// <summary>
    /// Provides methods for installating system entities in the database and the entity model.
    /// </summary>
    /// <remarks>
    /// This class is one part of the database installation. It is responsible for installing and for updating
    /// persistency model entities that are marked as system entities.
    /// </remarks>
    internal class InstallSystemEntities
    {

        /// <summary>
        /// Installs or updates the System Entity: Dead
        /// </summary>
        public void InstallDead(Model writableModel)
        {
            // The guard makes a repeated call a no-op. Properties added to Dead after installation
            // come from UpdateDead.
            if (!writableModel.Entities.Contains("Dead"))
            {
                var modelEntity = new ModelEntity { Name = "Dead", Ownership = Ownership.System, ElementGuid = new Guid("7ce1ecb7-faf9-4fcf-a3f7-a036102a7433") };
                // Links each Dead row to an Entity, named Deads on the Entity side. Entity is
                // fetched by indexer, so it must already be in the model.
                modelEntity.Relations.Add(new Relation { Name = "DeadEntity", Target = writableModel.Entities["Entity"], BackReferenceName = "Deads", ElementGuid = new Guid("cdefa446-c351-4e0b-8b8b-12a4696e8c2b") });
                writableModel.Entities.Add(modelEntity);
            }
        }
        /// <summary>
        /// Installs or updates the System Entity: Dead
        /// </summary>
        public void UpdateDead(Model writableModel)
        {
            // Dead is fetched by indexer, so InstallDead must have run first. DeletionDate is
            // added only when the lookup finds no property of that name.
            if (!writableModel.Entities["Dead"].Properties.Contains("DeletionDate"))
            {
                // Three fractional digits give the deletion timestamp millisecond resolution.
                writableModel.Entities["Dead"].Properties.Add(new DateTimeProperty() { Name = "DeletionDate", FractionalSecondsPrecision = 3, ElementGuid = new Guid("16d41e2e-02d9-4fc6-ad8d-eb8db8bf9473") });
            }
        }

        /// <summary>
        /// Installs or updates the System Entity: User
        /// </summary>
        public void InstallUserAccount(Model writableModel)
        {
            if (!writableModel.Entities.Contains("UserAccount"))
            {
                // Starts with no properties or relations of its own. Device later links to it, and
                // AddSaltAndBlobEncryptionKeyToChunk can give it two binary columns.
                var modelEntity = new ModelEntity { Name = "UserAccount", ElementGuid = new Guid("2cd01510-de83-11de-8a39-0800200c9a66"), Ownership = Ownership.System, SyncBehavior = SyncContent.DataOnly };
                writableModel.Entities.Add(modelEntity);
            }
        }

        /// <summary>
        /// Switches Chunk content to compress-and-encrypt and gives UserAccount salt and key
        /// columns. UpdateChunkContentProcessing writes Compress to the same Content property, so
        /// whichever of the two runs last decides its value.
        /// </summary>
        public void AddSaltAndBlobEncryptionKeyToChunk(Model writableModel)
        {
            // Content processing is changed only when Chunk exists and has a Content property.
            // Otherwise this step is skipped.
            if (writableModel.Entities.Contains("Chunk") && writableModel.Entities["Chunk"].Properties.Contains("Content"))
            {
                ((BinaryProperty)writableModel.Entities["Chunk"].Properties["Content"]).ContentProcessing = ContentProcessing.CompressAndEncrypt;
            }
            // Both columns are added together, and only when neither lookup finds an existing
            // property. A UserAccount where one lookup succeeds gets neither column.
            if (writableModel.Entities.Contains("UserAccount") && !writableModel.Entities["UserAccount"].Properties.Contains("Salt") && !writableModel.Entities["UserAccount"].Properties.Contains("BlobEncryptionKey"))
            {
                // With no content processing and DatabaseStore, the salt bytes stay in the
                // database row rather than in the blob store that chunk content uses.
                var salt = new BinaryProperty { Name = "SYS_Salt", ContentProcessing = ContentProcessing.None, StorageType = StorageType.DatabaseStore, ElementGuid = new Guid("AEC49D33-45EB-4FCE-B78B-20FC4F45287B") };
                writableModel.Entities["UserAccount"].Properties.Add(salt);
                // The key column uses the same storage settings as the salt, so both are read
                // straight from the UserAccount row.
                var blobEncryptionKey = new BinaryProperty { Name = "SYS_BlobEncryptionKey", ContentProcessing = ContentProcessing.None, StorageType = StorageType.DatabaseStore, ElementGuid = new Guid("94ED457B-2F6D-4641-B847-B3355E989F67") };
                writableModel.Entities["UserAccount"].Properties.Add(blobEncryptionKey);
            }
        }

        /// <summary>
        /// Creates SignalTracker with a tracker name, a type name and a configuration text with its
        /// type. Nothing is added if the entity exists.
        /// </summary>
        public void InstallSignalTracker(Model writableModel)
        {
            if (!writableModel.Entities.Contains("SignalTracker"))
            {
                var modelEntity = new ModelEntity { Name = "SignalTracker", Ownership = Ownership.System, ElementGuid = new Guid("66b488e1-32b3-4b1a-8237-88374de97a23") };
                modelEntity.Properties.Add(new TextProperty { Name = "SignalTrackerName", MaxStorageSize = 64, ElementGuid = new Guid("9c05bb48-d192-494a-8c0d-e70f4b940235") });
                modelEntity.Properties.Add(new TextProperty { Name = "SignalTrackerTypeName", MaxStorageSize = 128, ElementGuid = new Guid("6a6254db-1440-41c7-8d11-008290d15cc2") });
                // Int32.MaxValue is the size limit here. Unlike the 64, 128 and 1024 limits of the
                // other columns, it puts no practical cap on the configuration text.
                modelEntity.Properties.Add(new TextProperty { Name = "Configuration", MaxStorageSize = Int32.MaxValue, ElementGuid = new Guid("b5d64440-ea9a-4819-9095-0e7c0d928800") });
                modelEntity.Properties.Add(new TextProperty { Name = "ConfigurationType", MaxStorageSize = 1024, ElementGuid = new Guid("003f338f-6e3c-4af0-9a4e-84885c56f280") });
                writableModel.Entities.Add(modelEntity);
            }
        }

        /// <summary>
        /// Installs or updates the System Entity: Device
        /// </summary>
        public void InstallDevice(Model writableModel)
        {
            if (!writableModel.Entities.Contains("Device"))
            {
                // Device has a name column and a link to its owning UserAccount.
                var modelEntity = new ModelEntity { Name = "Device", Ownership = Ownership.System, ElementGuid = new Guid("64c52511-c835-42cc-b13a-ba4e805ebf76"), SyncBehavior = SyncContent.DataOnly };
                modelEntity.Properties.Add(new TextProperty { Name = "DeviceName", MaxStorageSize = 1024, ElementGuid = new Guid("6495bd00-e32a-11de-8a39-0800200c9a66") });
                // UserAccount is fetched by indexer, so InstallUserAccount must run before this.
                // Each device then appears in the account's Devices back reference.
                modelEntity.Relations.Add(new Relation { Name = "UserAccount", Target = writableModel.Entities["UserAccount"], BackReferenceName = "Devices", ElementGuid = new Guid("6ab4d0e0-e32a-11de-8a39-0800200c9a66") });
                writableModel.Entities.Add(modelEntity);
            }
        }

        /// <summary>
        /// Installs or updates the System Entity: Lineage
        /// </summary>
        public void InstallLineage(Model writableModel)
        {
            // The guard checks the name SignalLineage, which is also the name the entity is
            // created under.
            if (!writableModel.Entities.Contains("SignalLineage"))
            {
                var modelEntity = new ModelEntity { Name = "SignalLineage", Ownership = Ownership.System, ElementGuid = new Guid("94ced557-5023-4518-8225-6f9117ce761e") };
                // Two fractional digits store both ends of the range to hundredths of a second.
                modelEntity.Properties.Add(new DateTimeProperty { Name = "BeginTime", FractionalSecondsPrecision = 2, ElementGuid = new Guid("7d8fef10-e32a-11de-8a39-0800200c9a66") });
                modelEntity.Properties.Add(new DateTimeProperty { Name = "EndTime", FractionalSecondsPrecision = 2, ElementGuid = new Guid("84387e40-e32a-11de-8a39-0800200c9a66") });
                // Device must already be installed, because the target is fetched by indexer.
                // Lineages are reached from a device as SignalLineages.
                modelEntity.Relations.Add(new Relation { Name = "Device", Target = writableModel.Entities["Device"], BackReferenceName = "SignalLineages", ElementGuid = new Guid("8abf2d90-e32a-11de-8a39-0800200c9a66") });
                writableModel.Entities.Add(modelEntity);
            }
        }

        /// <summary>
        /// Installs or updates the System Entity: Chunk
        /// </summary>
        public void InstallChunk(Model writableModel)
        {
            if (!writableModel.Entities.Contains("Chunk"))
            {
                // Chunk has physical and logical time ranges, a computed duration, a compressed
                // blob content and links to Device and Entity.
                var modelEntity = new ModelEntity { Name = "Chunk", Ownership = Ownership.System, SyncBehavior = SyncContent.DataOnly, ElementGuid = new Guid("dbf541bb-3403-44de-aa04-9b0735c2e5f3") };
                modelEntity.Properties.Add(new DateTimeProperty { Name = "BeginTime", FractionalSecondsPrecision = 2, ElementGuid = new Guid("22523cc0-e32a-11de-8a39-0800200c9a66") });
                modelEntity.Properties.Add(new DateTimeProperty { Name = "EndTime", FractionalSecondsPrecision = 2, ElementGuid = new Guid("22523cc1-e32a-11de-8a39-0800200c9a66") });
                modelEntity.Properties.Add(new DateTimeProperty { Name = "LogicalBeginTime", FractionalSecondsPrecision = 2, ElementGuid = new Guid("22523cc2-e32a-11de-8a39-0800200c9a66") });
                modelEntity.Properties.Add(new DateTimeProperty { Name = "LogicalEndTime", FractionalSecondsPrecision = 2, ElementGuid = new Guid("22523cc3-e32a-11de-8a39-0800200c9a66") });
                // The duration is computed from the two stored times. If the subtraction yields
                // days, as the factor 24 implies, a chunk from 08:00 to 14:00 gives 0.25 * 24 = 6
                // hours.
                modelEntity.Properties.Add(new CalculatedProperty { Name = "DurationInHours", Formula = "(Current.EndTime - Current.BeginTime) * 24", ElementGuid = new Guid("22523cc4-e32a-11de-8a39-0800200c9a66") });
                // Content is kept in the blob store and compressed. Later methods change its
                // ContentProcessing by casting the property to BinaryProperty.
                modelEntity.Properties.Add(new EntityObjectCollectionProperty() { Name = "Content", StorageType = StorageType.BlobStore, ContentProcessing = ContentProcessing.Compress, ElementGuid = new Guid("dec68510-e329-11de-8a39-0800200c9a66") });
                // Marks the generated entity as implementing the signal chunk interface, so chunk
                // objects can be handled through that interface.
                modelEntity.AddImplementedInterface("DaldaVia.Data.DataModel.Signals.IChunk");
                // ChunksOfDevice is the Device-side name. UpdateChunkDeviceBackReferenceName
                // writes the same value onto models where the relation already exists.
                modelEntity.Relations.Add(new Relation { Name = "Device", Target = writableModel.Entities["Device"], BackReferenceName = "ChunksOfDevice", ElementGuid = new Guid("22523cc5-e32a-11de-8a39-0800200c9a66") });
                // Device and Entity are both fetched by indexer, so both must be installed before
                // Chunk.
                modelEntity.Relations.Add(new Relation { Name = "Entity", Target = writableModel.Entities["Entity"], BackReferenceName = "Chunks", ElementGuid = new Guid("22523cc6-e32a-11de-8a39-0800200c9a66") });
                writableModel.Entities.Add(modelEntity);
            }
        }

        /// <summary>
        /// Update the System Entity: Chunk
        /// </summary>
        public void UpdateChunkDateTimeNullable(Model writableModel)
        {
            // This method looks the entity and its properties up by SYS_-prefixed names. All four
            // time properties must exist.
            ModelEntityBase chunkTable = writableModel.Entities["SYS_Chunk"];
            // Each time column is set to non-nullable only when it is still nullable. If only
            // SYS_BeginTime is nullable, exactly one write happens and the other three stay as
            // they are.
            if (chunkTable.Properties["SYS_BeginTime"].IsNullable)
            {
                chunkTable.Properties["SYS_BeginTime"].IsNullable = false;
            }
            if (chunkTable.Properties["SYS_EndTime"].IsNullable)
            {
                chunkTable.Properties["SYS_EndTime"].IsNullable = false;
            }
            if (chunkTable.Properties["SYS_LogicalBeginTime"].IsNullable)
            {
                chunkTable.Properties["SYS_LogicalBeginTime"].IsNullable = false;
            }
            if (chunkTable.Properties["SYS_LogicalEndTime"].IsNullable)
            {
                chunkTable.Properties["SYS_LogicalEndTime"].IsNullable = false;
            }
        }

        /// <summary>
        /// Update the System Entity: Chunk
        /// </summary>
        public void UpdateChunkDeviceBackReferenceName(Model writableModel)
        {
            // Overwrites the back reference name without a check. Chunk and its Device relation
            // must both exist.
            writableModel.Entities["Chunk"].Relations["Device"].BackReferenceName = "ChunksOfDevice";
        }

        /// <summary>
        /// Installs or updates the System Entity: Chunk
        /// </summary>
        public void UpdateChunkContentProcessing(Model writableModel)
        {
            ((BinaryProperty)writableModel.Entities["Chunk"].Properties["Content"]).ContentProcessing = ContentProcessing.Compress;
        }

        /// <summary>
        /// Installs or updates the System Entity: NavigationSection
        /// </summary>
        public void InstallNavigationSection(Model writableModel)
        {
            if (!writableModel.Entities.Contains("NavigationSection"))
            {
                // A section has an internal name, a friendly name used as its display property,
                // and a sort order.
                var modelEntity = new ModelEntity { Name = "NavigationSection", Ownership = Ownership.System, SyncBehavior = SyncContent.DataOnly, ElementGuid = new Guid("dd4d6d50-ddbd-11de-8a39-0800200c9a66") };
                modelEntity.Properties.Add(new TextProperty { Name = "NavigationSectionName", MaxStorageSize = 100, ElementGuid = new Guid("a50e6850-e32a-11de-8a39-0800200c9a66") });
                modelEntity.Properties.Add(new TextProperty { Name = "NavigationSectionInvariantFriendlyName", MaxStorageSize = 100, ElementGuid = new Guid("a8064b90-e32a-11de-8a39-0800200c9a66"), IsDefaultDisplayProperty = true });
                modelEntity.Properties.Add(new NumericProperty { Name = "SortOrder", ElementGuid = new Guid("aada2c10-e32a-11de-8a39-0800200c9a66") });
                writableModel.Entities.Add(modelEntity);
            }
        }

        /// <summary>
        /// Installs or updates the System Entity: NavigationCommand
        /// </summary>
        public void InstallNavigationCommand(Model writableModel)
        {
            // Nothing is added if NavigationCommand exists. Later columns come from the Update and
            // Install methods that follow.
            if (!writableModel.Entities.Contains("NavigationCommand"))
            {
                var modelEntity = new ModelEntity { Name = "NavigationCommand", Ownership = Ownership.System, SyncBehavior = SyncContent.DataOnly, ElementGuid = new Guid("cddcd4e0-ddbe-11de-8a39-0800200c9a66") };
                modelEntity.Properties.Add(new TextProperty { Name = "NavigationCommandName", MaxStorageSize = 100, ElementGuid = new Guid("d58c8020-e32a-11de-8a39-0800200c9a66") });
                modelEntity.Properties.Add(new TextProperty { Name = "NavigationCommandInvariantFriendlyName", MaxStorageSize = 100, ElementGuid = new Guid("da5f8c00-e32a-11de-8a39-0800200c9a66"), IsDefaultDisplayProperty = true });
                modelEntity.Properties.Add(new TextProperty { Name = "ApplicationPartTypeName", MaxStorageSize = 100, ElementGuid = new Guid("dc2d9540-e32a-11de-8a39-0800200c9a66") });
                // Configuration holds up to 4000 characters of markup.
                // UpdateNavigationCommandConfiguration rewrites these values in the stored rows.
                modelEntity.Properties.Add(new TextProperty { Name = "Configuration", MaxStorageSize = 4000, ElementGuid = new Guid("de2d83f0-e32a-11de-8a39-0800200c9a66") });
                modelEntity.Properties.Add(new NumericProperty { Name = "SortOrder", ElementGuid = new Guid("e19a9730-e32a-11de-8a39-0800200c9a66") });
                // NavigationSection must already be installed. Each section reaches its commands
                // through NavigationCommands.
                modelEntity.Relations.Add(new Relation { Name = "NavigationSection", Target = writableModel.Entities["NavigationSection"], BackReferenceName = "NavigationCommands", ElementGuid = new Guid("e4d5ec10-e32a-11de-8a39-0800200c9a66") });
                writableModel.Entities.Add(modelEntity);
            }
        }

        /// <summary>
        /// Installs or updates the System Entity: UIModule
        /// </summary>
        public void InstallModule(Model writableModel)
        {
            if (!writableModel.Entities.Contains("UIModule"))
            {
                var modelEntity = new ModelEntity { Name = "UIModule", Ownership = Ownership.System, ElementGuid = new Guid("b2cb2cd0-df24-11de-8a39-0800200c9a66"), SyncBehavior = SyncContent.DataOnly };
                // UIModule is created with four required columns, the name, friendly name, type
                // name and sort order. Configuration is left nullable.
                modelEntity.Properties.Add(new TextProperty { Name = "UIModuleName", IsNullable = false, MaxStorageSize = 100, ElementGuid = new Guid("f74947c0-e32a-11de-8a39-0800200c9a66") });
                modelEntity.Properties.Add(new TextProperty { Name = "UIModuleInvariantFriendlyName", IsNullable = false, MaxStorageSize = 100, ElementGuid = new Guid("fa7cfb80-e32a-11de-8a39-0800200c9a66"), IsDefaultDisplayProperty = true });
                modelEntity.Properties.Add(new TextProperty { Name = "UIModuleTypeName", IsNullable = false, MaxStorageSize = 100, ElementGuid = new Guid("fe7f49e0-e32a-11de-8a39-0800200c9a66") });
                modelEntity.Properties.Add(new TextProperty { Name = "Configuration", MaxStorageSize = 4000, ElementGuid = new Guid("0112c600-e32b-11de-8a39-0800200c9a66") });
                modelEntity.Properties.Add(new NumericProperty { Name = "SortOrder", IsNullable = false, ElementGuid = new Guid("033f42f0-e32b-11de-8a39-0800200c9a66") });
                writableModel.Entities.Add(modelEntity);
            }
        }

        /// <summary>
        /// Installs or updates the System Entity: UIModule
        /// </summary>
        public void UpdateUIModule(Model writableModel)
        {
            // Brings an existing UIModule to the same four non-nullable columns that InstallModule
            // sets and leaves Configuration alone. Does nothing when the entity is missing.
            if (writableModel.Entities.Contains("UIModule"))
            {
                ModelEntityBase uiModuleEntity = writableModel.Entities["UIModule"];
                // These four properties are fetched by indexer and must all exist on the entity.
                uiModuleEntity.Properties["UIModuleName"].IsNullable = false;
                uiModuleEntity.Properties["UIModuleInvariantFriendlyName"].IsNullable = false;
                uiModuleEntity.Properties["UIModuleTypeName"].IsNullable = false;
                uiModuleEntity.Properties["SortOrder"].IsNullable = false;
            }
        }

        /// <summary>
        /// Installs or updates NavigationSection / Relation: UIModule
        /// </summary>
        /// <remarks>
        /// Actually this is a workaround for an problem in the synchronizations setup where the sync configuration
        /// it not automatically adjusted but must be changed manually. This workaround is used to changed the
        /// synchronized entities manually.
        /// </remarks>
        public void UpdateNavigationSectionModuleRelation(Model writableModel)
        {
            // Adds the section-to-module relation only once. NavigationSection and UIModule must
            // both exist.
            if (!writableModel.Entities["NavigationSection"].Relations.Contains("UIModule"))
            {
                // No back reference name is set here. UpdateNavigationSectionBackReferenceName
                // later sets it to UIModules.
                writableModel.Entities["NavigationSection"].Relations.Add(new Relation { Name = "UIModule", Target = writableModel.Entities["UIModule"] });
            }
        }

        /// <summary>
        /// Installs or updates NavigationSection / Relation: UIModule
        /// </summary>
        /// <remarks>
        /// This method updates the back reference name. The reference name is renamed to 'UIModules' instead of 'UIModule'.
        /// </remarks>
        public void UpdateNavigationSectionBackReferenceName(Model writableModel)
        {
            // NavigationSection is fetched by indexer and must exist. If the UIModule relation is
            // absent, nothing changes.
            ModelEntityBase navigationSection = writableModel.Entities["NavigationSection"];
            if (navigationSection.Relations.Contains("UIModule"))
            {
                navigationSection.Relations["UIModule"].BackReferenceName = "UIModules";
            }
        }

        /// <summary>
        /// Installs or updates the System Entity: FormattingProfile
        /// </summary>
        public void InstallFormattingProfile(Model writableModel)
        {
            if (!writableModel.Entities.Contains("FormattingProfile"))
            {
                // FormattingProfile has the same column layout as NavigationCommand: name,
                // friendly display name, type name, 4000-character configuration and sort order.
                var modelEntity = new ModelEntity { Name = "FormattingProfile", Ownership = Ownership.System, ElementGuid = new Guid("32455185-4cf2-4094-8f18-6a3b843bc087"), SyncBehavior = SyncContent.DataOnly };
                modelEntity.Properties.Add(new TextProperty { Name = "FormattingProfileName", MaxStorageSize = 100, ElementGuid = new Guid("c6990bef-7a8d-429d-b8a9-cfcefa9beb50") });
                modelEntity.Properties.Add(new TextProperty { Name = "FormattingProfileInvariantFriendlyName", MaxStorageSize = 100, ElementGuid = new Guid("12db3be9-7738-4de6-ba62-13d9bcc51628"), IsDefaultDisplayProperty = true });
                modelEntity.Properties.Add(new TextProperty { Name = "FormattingProfileTypeName", MaxStorageSize = 100, ElementGuid = new Guid("cb511c02-a394-4997-91cd-28260fb3383f") });
                modelEntity.Properties.Add(new TextProperty { Name = "Configuration", MaxStorageSize = 4000, ElementGuid = new Guid("8bc66dfd-bf02-4745-ae27-656089991161") });
                modelEntity.Properties.Add(new NumericProperty { Name = "SortOrder", ElementGuid = new Guid("e29bf31c-5f8d-4170-85c3-9d9a27d22e52") });
                writableModel.Entities.Add(modelEntity);
            }
        }
        /// <summary>
        /// Makes the name, friendly name, type name and configuration of FormattingProfile
        /// non-nullable and leaves SortOrder as installed. All four properties must exist.
        /// </summary>
        public void UpdateFormattingProfileNullable(Model writableModel)
        {
            ModelEntityBase fpo = writableModel.Entities["FormattingProfile"];
            ModelProperty fpName = fpo.Properties["FormattingProfileName"];
            ModelProperty fpNameInvariantFriendlyName = fpo.Properties["FormattingProfileInvariantFriendlyName"];
            ModelProperty fpNameTypeName = fpo.Properties["FormattingProfileTypeName"];
            ModelProperty fpNameConfiguration = fpo.Properties["Configuration"];
            fpName.IsNullable = false;
            fpNameInvariantFriendlyName.IsNullable = false;
            fpNameTypeName.IsNullable = false;
            fpNameConfiguration.IsNullable = false;
        }
        /// <summary>
        /// Writes ModelAction as the friendly name of the ModelAction entity, which must exist.
        /// </summary>
        public void UpdateTcSysModelAction(Model writableModel)
        {
            writableModel.Entities["ModelAction"].InvariantFriendlyName = "ModelAction";
        }

        /// <summary>
        /// Installs or updates the System Entity: SyncClient
        /// </summary>
        public void InstallSyncClient(Model writableModel)
        {
            if (!writableModel.Entities.Contains("SyncClient"))
            {
                // SyncClient is the only entity here created with SyncContent.None. AuditTrail
                // uses DataUploadOnly and most others use DataOnly.
                var modelEntity = new ModelEntity { Name = "SyncClient", Ownership = Ownership.System, ElementGuid = new Guid("0ef11106-824c-4dac-990e-98af578650ee"), SyncBehavior = SyncContent.None };
                modelEntity.Properties.Add(new GuidProperty { Name = "ClientReplicaId", ElementGuid = new Guid("5ace7e41-4674-4e5f-82d0-2a04391ea5d9") });
                modelEntity.Properties.Add(new DateTimeProperty { Name = "InitialSync", ElementGuid = new Guid("dd44b73f-bd08-453d-bf90-477eb1b0a8be") });
                modelEntity.Properties.Add(new DateTimeProperty { Name = "LastSyncAttempt", ElementGuid = new Guid("edd94e5a-f9ad-411a-ab64-f0e8b0dd6454") });
                // Only LastSuccessfulSync gets three fractional digits.
                // UpdateLastSuccessfulSyncPrecision sets the same value on SyncClient entities
                // that already exist.
                modelEntity.Properties.Add(new DateTimeProperty { Name = "LastSuccessfulSync", FractionalSecondsPrecision = 3, ElementGuid = new Guid("7a88fafe-db56-4b44-9aa4-5f2d5da05cb3") });
                modelEntity.Properties.Add(new BooleanProperty { Name = "IsDeprecated", ElementGuid = new Guid("4af28a9b-3ce0-46e0-99e8-fa0dacac3ea3") });
                // Device is stored as a plain Guid property, not as a Relation, and is given no
                // ElementGuid.
                modelEntity.Properties.Add(new GuidProperty { Name = "Device" });
                writableModel.Entities.Add(modelEntity);
            }
        }

        /// <summary>
        /// Updates the System Entity: SyncClient
        /// </summary>
        public void UpdateSyncClient(Model writableModel)
        {
            // ClientVersion is added only when SyncClient exists and has no property of that name.
            if (writableModel.Entities.Contains("SyncClient") && !writableModel.Entities["SyncClient"].Properties.Contains("ClientVersion"))
            {
                writableModel.Entities["SyncClient"].Properties.Add(new TextProperty { Name = "ClientVersion", InvariantFriendlyName = "Client Version", ElementGuid = new Guid("40ce9fc8-f901-473e-b19c-c135fad1e4ec"), Ownership = Ownership.System });
            }
        }

        /// <summary>
        /// Updates the NavigationCommand configuration from xml into a json structure.
        /// </summary>
        public void UpdateNavigationCommandConfiguration(DataContext d, Model writableModel)
        {
            // Skipped when a create operation for SYS_NavigationCommand is still pending in this
            // model. Such a table has no existing rows to convert yet.
            if (!writableModel.PendingOperations.PendingOperations.Any(p => p is CreateOperation && p.Element.Name == "SYS_NavigationCommand"))
            {
                // Loads every navigation command row through the model-based query. The query set
                // evaluation is switched off for this read.
                var navigationCommands = d.DbClient.Select("From N In SYS_NavigationCommand Select N", writableModel, new SelectSettings() { SkipEveryQuerySetEvaluation = true });
                try
                {
                    // Only SQL Server databases are converted. Under any other adapter the rows
                    // are left as loaded and nothing is saved.
                    if (d.DbClient.DbDataAdapter is SqlDataAdapter)
                    {
                        // One transaction covers every save in the loop, so the rollback in the
                        // catch block undoes rows already rewritten in this run.
                        d.DbClient.BeginTransaction();
                        foreach (dynamic navigationCommand in navigationCommands)
                        {
                            string s = navigationCommand.Configuration.ToString();
                            // A configuration that mentions the XMLSchema-instance namespace URI,
                            // compared case-insensitively, is treated as element-style markup.
                            // Rows without it are skipped and not saved.
                            if (s.ToString().ToLower().Contains(System.Xml.Schema.XmlSchema.InstanceNamespace.ToLower()))
                            {
                                #region Convert string to XmlDocument
                                XmlDocument xmlDocument = new XmlDocument();
                                if (s.ToLower().Contains("namedlistconfiguration"))
                                {
                                    XmlAttribute listAttribute = xmlDocument.AppendChild(xmlDocument.CreateElement(null, "NamedListConfiguration", "http://www.daldavia.com/2009/ui/controls")).Attributes.Append(xmlDocument.CreateAttribute("ListName"));
                                    // The pattern is greedy and its dot does not match line
                                    // breaks, so the value is taken up to the last closing tag on
                                    // the same line. If nothing matches, the attribute value is
                                    // empty.
                                    var match = System.Text.RegularExpressions.Regex.Match(s, "<ListName>.+</ListName>");
                                    listAttribute.Value = match.Value.Replace("<ListName>", "").Replace("</ListName>", "");
                                }
                                else if (s.ToLower().Contains("websiteconfiguration"))
                                {
                                    XmlAttribute listAttribute = xmlDocument.AppendChild(xmlDocument.CreateElement(null, "WebSiteConfiguration", "http://www.daldavia.com/2009/ui/controls")).Attributes.Append(xmlDocument.CreateAttribute("Uri"));
                                    // Same extraction as for list names, applied to the Uri
                                    // element of a website configuration.
                                    var match = System.Text.RegularExpressions.Regex.Match(s, "<Uri>.+</Uri>");
                                    listAttribute.Value = match.Value.Replace("<Uri>", "").Replace("</Uri>", "");
                                }
                                #endregion
                                // If neither keyword was found, the document has no root, so the
                                // row is saved with an empty configuration.
                                navigationCommand.Configuration = xmlDocument.OuterXml;
                                d.SaveObject(navigationCommand);
                            }
                        }
                        // Commits only after every row has been processed.
                        d.DbClient.TryCommitTransaction();
                    }
                }
                catch (Exception ex)
                {
                    // Rolls back the shared transaction, logs the message and rethrows, so the
                    // caller sees the original exception.
                    d.DbClient.TryRollbackTransaction();
                    Logger.Write(LogLevel.Error, ex.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Sets three fractional digits on LastSuccessfulSync under SQL Server. The existence check
        /// reads the DataContext's model, while the change is written to writableModel.
        /// </summary>
        public void UpdateLastSuccessfulSyncPrecision(DataContext d, Model writableModel)
        {
            if (d.DbClient.DbDataAdapter is SqlDataAdapter)
            {
                if (d.Model.Entities.Contains("SyncClient"))
                {
                    ((writableModel.Entities["SyncClient"].Properties["LastSuccessfulSync"] as DateTimeProperty)).FractionalSecondsPrecision = 3;
                }
            }
        }

        public void InsertBackReferenceInvariantFriendlyNames(Model writableModel)
        {
            // Fills every relation whose back reference friendly name is null or empty with its
            // back reference name. For example, Chunk's Device relation gets ChunksOfDevice.
            foreach (Relation r in writableModel.Entities.SelectMany((e) => { return e.Relations; })
                .Where((r) => { return string.IsNullOrEmpty(r.BackReferenceInvariantFriendlyName); }))
            {
                r.BackReferenceInvariantFriendlyName = r.BackReferenceName;
            }
        }

        /// <summary>
        /// Updates Relation-Property Nulability
        /// </summary>
        public void UpdateNullableRelations(Model writableModel)
        {
            // Each relation on every entity ends up with IsNullable true, whatever its earlier
            // value was.
            foreach (Relation r in writableModel.Entities.SelectMany((e) => { return e.Relations; }))
            {
                r.IsNullable = false;
                r.IsNullable = true;
            }
        }

        /// <summary>
        /// Rewrites view markup for a multi-column layout under SQL Server. It strips two field
        /// attributes and wraps section contents in SectionColumn elements.
        /// </summary>
        public void UpdateListsAndFormsForMultiColumnLayout(DataContext d, Model writableModel)
        {
            if (d.DbClient.DbDataAdapter is SqlDataAdapter)
            {
                foreach (EntityView panel in writableModel.EntityViews)
                {
                    // Each EntityView's ConfigurationMarkup is parsed on its own. Markup that is
                    // not well-formed XML throws here and ends the loop.
                    XDocument configuration = XDocument.Parse(panel.ConfigurationMarkup);
                    // Builds the namespace in Clark notation, such as {ns}, so names like {ns}Form
                    // match elements in the view's default namespace.
                    var xmlns = "{" + configuration.Root.GetDefaultNamespace().NamespaceName + "}";
                    bool changed = false;
                    // The lambda closes over configuration and changed, so removing an attribute
                    // marks the current view as changed.
                    Action<string> removeAttributeFromFormAttributes = (attributeName) =>
                    {
                        // XDocument.Elements returns only the root element, so this matches only
                        // when the root is Form or List. It collects the direct children of form
                        // sections and of the list that carry the attribute. Union removes
                        // elements found twice, and ToList materialises them before any attribute
                        // is removed.
                        IEnumerable<XElement> formAttributes = configuration.Elements($"{xmlns}Form")
                            .SelectMany(f => f.Elements($"{xmlns}Tab"))
                            .SelectMany(t => t.Elements($"{xmlns}Section"))
                            .SelectMany(c => c.Elements().Where(a => a.Attribute(attributeName) != null))
                            .Union(configuration.Elements($"{xmlns}List")
                            .SelectMany(c => c.Elements().Where(a => a.Attribute(attributeName) != null))).ToList();
                        foreach (var formAttribute in formAttributes)
                        {
                            var attribute = formAttribute.Attribute(attributeName);
                            if (attribute != null)
                            {
                                attribute.Remove();
                                changed = true;
                            }
                        }
                    };
                    // DataType and IsMandatory are removed from both form fields and list columns.
                    removeAttributeFromFormAttributes("DataType");
                    removeAttributeFromFormAttributes("IsMandatory");
                    // Collects sections of a root Form and sections of forms nested under List >
                    // List.Filter.
                    IEnumerable<XElement> elementsToMove = configuration.Elements($"{xmlns}Form")
                            .SelectMany(f => f.Elements($"{xmlns}Tab"))
                            .SelectMany(t => t.Elements($"{xmlns}Section"))
                            .Union(configuration.Elements($"{xmlns}List")
                            .Elements($"{xmlns}List.Filter")
                            .Elements($"{xmlns}Form")
                            .SelectMany(f => f.Elements($"{xmlns}Tab"))
                            .SelectMany(t => t.Elements($"{xmlns}Section")));
                    // A section is wrapped when any child is not a SectionColumn. All of its
                    // children then move, so a section holding one SectionColumn and one field
                    // gets both inside a new SectionColumn.
                    foreach (XElement formElement in elementsToMove)
                    {
                        //change form only if its elements are not SectionColumn elements
                        if (formElement.Elements().Where(e => e.Name != $"{xmlns}SectionColumn").Count() > 0)
                        {
                            // The children are copied to a list before RemoveNodes detaches them.
                            // The detached elements are then added under the new column in their
                            // original order.
                            List<XElement> sectionElements = formElement.Elements().ToList();
                            formElement.RemoveNodes();
                            XElement sectionColumn = new XElement($"{xmlns}SectionColumn");
                            sectionElements.ForEach(c => sectionColumn.Add(c));
                            formElement.Add(sectionColumn);
                            changed = true;
                        }
                    }
                    //apply changed panel configuration
                    if (changed)
                    {
                        // Only changed views are written back, by parsing the updated markup with
                        // XamlServices into a View object. Unchanged views keep their
                        // configuration.
                        panel.Configuration = XamlServices.Parse(configuration.ToString()) as DaldaVia.Data.DataModel.View.View;
                    }
                }
            }
        }

        public void InstallAuditTrail(DataContext d, Model writableModel)
        {
            if (!writableModel.Entities.Contains("AuditTrail"))
            {
                // AuditTrail records who changed which entity object and when, together with a
                // compressed log. It is created only once.
                var modelEntity = new ModelEntity { Name = "AuditTrail", Ownership = Ownership.System, ElementGuid = new Guid("7FC9C896-C5C5-46A7-BAA9-6C41A7073866"), SyncBehavior = SyncContent.DataUploadOnly };
                modelEntity.Properties.Add(new GuidProperty { Name = "ClientReplicaId", ElementGuid = new Guid("84D9A7BE-0854-4FEA-8A03-00BEB407D443") });
                modelEntity.Properties.Add(new GuidProperty { Name = "EntityUuid", ElementGuid = new Guid("CBCD5B1C-5E47-4428-87EA-A57763A5D56C") });
                modelEntity.Properties.Add(new TextProperty { Name = "EntityName", ElementGuid = new Guid("CFCE61DB-528B-45CE-BAD0-5719AF5FA66C"), MaxStorageSize = 64 });
                modelEntity.Properties.Add(new GuidProperty { Name = "EntityObjectUuid", ElementGuid = new Guid("2168B178-B3F8-496E-A7E4-F2DCDD26AA7F") });
                modelEntity.Properties.Add(new TextProperty { Name = "EntityObjectDescription", ElementGuid = new Guid("E8FA66C6-4780-4E20-8AA9-FD20AA21AA53"), MaxStorageSize = 512, IsDefaultDisplayProperty = true });
                modelEntity.Properties.Add(new GuidProperty { Name = "UserDetailUuid", ElementGuid = new Guid("BEDA4FFF-B625-417B-9C09-1591A4A3B6EA") });
                modelEntity.Properties.Add(new TextProperty { Name = "Username", ElementGuid = new Guid("D5E30FDE-C8C8-4EF4-96F0-2B095A9119AB"), MaxStorageSize = 50 });
                // Seven fractional digits give the timestamp 100-nanosecond resolution.
                // UpdateAuditTrail raises existing entities to the same precision.
                modelEntity.Properties.Add(new DateTimeProperty { Name = "OperationTimestamp", ElementGuid = new Guid("13E4BB3F-45FF-4F14-8C81-BFF4008E7693"), FractionalSecondsPrecision = 7 });
                modelEntity.Properties.Add(new TextProperty { Name = "OperationType", ElementGuid = new Guid("8E412F74-A6B8-4D16-99C9-A1E8A4D28946"), MaxStorageSize = 10 });
                // LogContent is compressed binary with no encryption, unlike the
                // CompressAndEncrypt setting applied to chunk content.
                modelEntity.Properties.Add(new BinaryProperty { Name = "LogContent", ElementGuid = new Guid("83E71AAB-3840-48E9-B51F-C50095DBD1DE"), ContentProcessing = ContentProcessing.Compress });
                writableModel.Entities.Add(modelEntity);
            }
        }

        public void UpdateAuditTrail(DataContext d, Model writableModel)
        {
            if (writableModel.Entities.Contains("AuditTrail"))
            {
                if (writableModel.Entities["AuditTrail"].Properties.Contains("OperationTimestamp"))
                {
                    DateTimeProperty property = writableModel.Entities["AuditTrail"].Properties["OperationTimestamp"] as DateTimeProperty;
                    // Precision only ever increases: a value of 3 becomes 7, and a value of 7 or
                    // more stays as it is.
                    if (property.FractionalSecondsPrecision < 7)
                    {
                        property.FractionalSecondsPrecision = 7;
                    }
                }
            }
        }

        public void InstallNavigationCommandTargetProperty(DataContext d, Model writableModel)
        {
            // Uses the SYS_-prefixed names. It adds a nullable 50-character Target column only
            // when the entity exists and has no such property.
            if (writableModel.Entities.Contains("SYS_NavigationCommand") && !writableModel.Entities["SYS_NavigationCommand"].Properties.Contains("SYS_Target"))
            {
                writableModel.Entities["SYS_NavigationCommand"].Properties.Add(new TextProperty() { Name = "SYS_Target", InvariantFriendlyName = "Target", MaxStorageSize = 50, IsNullable = true, Ownership = Ownership.System });
            }
        }

        /// <summary>
        /// The only check is that SYS_UIModule exists. The three properties are not looked up
        /// before they are added.
        /// </summary>
        public void UpdateUIModuleAddColumns(Model writableModel)
        {
            if (writableModel.Entities.Contains("SYS_UIModule"))
            {
                ModelEntityBase uiModuleEntity = writableModel.Entities["SYS_UIModule"];
                // DefaultDataContext and the two expression columns each allow 1024 characters.
                uiModuleEntity.Properties.Add(new TextProperty { Name = "DefaultDataContext", MaxStorageSize = 1024, ElementGuid = new Guid("7c221e85-bd98-49ae-84d1-f9ecf133f51c"), Ownership = Ownership.System });
                uiModuleEntity.Properties.Add(new TextProperty { Name = "IsEnabledExpression", MaxStorageSize = 1024, ElementGuid = new Guid("a11befbc-a794-47f0-97f8-bf701245369d"), Ownership = Ownership.System });
                uiModuleEntity.Properties.Add(new TextProperty { Name = "IsVisibleExpression", MaxStorageSize = 1024, ElementGuid = new Guid("0388cd3d-a487-4e24-85a9-d63e3fb8f197"), Ownership = Ownership.System });
            }
        }

        public void UpdateNavigationSectionAddColumns(Model writableModel)
        {
            if (writableModel.Entities.Contains("SYS_NavigationSection"))
            {
                // Adds the same enabled and visible expression columns to navigation sections,
                // again checking only that the entity exists.
                ModelEntityBase uiModuleEntity = writableModel.Entities["SYS_NavigationSection"];
                uiModuleEntity.Properties.Add(new TextProperty { Name = "IsEnabledExpression", MaxStorageSize = 1024, ElementGuid = new Guid("A3F777B9-CD7D-4E3B-A9E3-95B1B80EE3AA"), Ownership = Ownership.System });
                uiModuleEntity.Properties.Add(new TextProperty { Name = "IsVisibleExpression", MaxStorageSize = 1024, ElementGuid = new Guid("87561740-C78E-4743-8EAA-71C325C999D4"), Ownership = Ownership.System });
            }
        }

        public void UpdateNavigationCommandAddColumns(Model writableModel)
        {
            if (writableModel.Entities.Contains("SYS_NavigationCommand"))
            {
                // Adds the same pair of expression columns to navigation commands, with the
                // entity's existence as the only check.
                ModelEntityBase uiModuleEntity = writableModel.Entities["SYS_NavigationCommand"];
                uiModuleEntity.Properties.Add(new TextProperty { Name = "IsEnabledExpression", MaxStorageSize = 1024, ElementGuid = new Guid("3D4421D2-D589-415C-A9C3-5035148D32E6"), Ownership = Ownership.System });
                uiModuleEntity.Properties.Add(new TextProperty { Name = "IsVisibleExpression", MaxStorageSize = 1024, ElementGuid = new Guid("A8EF4A74-A624-4073-9A24-FA2C69DAD060"), Ownership = Ownership.System });
            }
        }

        public void UpdateUIModuleIconKey(Model writableModel)
        {
            ModelEntityBase uiModuleEntity = null;
            // TryGetValue avoids the indexer, so a model without SYS_UIModule is left unchanged.
            // The icon key property itself is not looked up first.
            if (writableModel.Entities.TryGetValue("SYS_UIModule", out uiModuleEntity))
            {
                uiModuleEntity.Properties.Add(new TextProperty { Name = "SYS_UIModuleIconKey", MaxStorageSize = 1024, ElementGuid = new Guid("2e14740e-9ea7-409b-bbf3-aaa0da9bcc39"), Ownership = Ownership.System });
            }
        }

        public void AuditTrailTimestampDefaultValueAndChangedMembers(DataContext d, Model writableModel)
        {
            // SYS_AuditTrail is fetched by indexer and must exist. A 4000-character ChangedMembers
            // text is added when the lookup for SYS_ChangedMembers finds nothing.
            if (!writableModel.Entities["SYS_AuditTrail"].Properties.Contains("SYS_ChangedMembers"))
            {
                writableModel.Entities["SYS_AuditTrail"].Properties.Add(new TextProperty() { Name = "ChangedMembers", InvariantFriendlyName = "ChangedMembers", ElementGuid = new Guid("DD3B3C0E-6ED1-4E5B-A5CA-CA0DDE96D295"), MaxStorageSize = 4000 });
            }
        }

        public void AuditTrailIncreasedTimestampPrecision(DataContext d, Model writableModel)
        {
            // Runs only against SQL Server, and only when the audit table and its timestamp column
            // are in the model.
            SqlDbClient sqlDbClient = d.DbClient as SqlDbClient;
            if (sqlDbClient != null && writableModel.Entities.Contains("SYS_AuditTrail") && writableModel.Entities["SYS_AuditTrail"].Properties.Contains("SYS_OperationTimestamp"))
            {
                // Saves the model first, so the table and column exist in the database before the
                // scripts below alter their constraint.
                d.SaveModel(writableModel);
                // Doubles closing brackets for use inside bracketed identifiers. For example, a
                // schema ab]c becomes [ab]]c]. A null schema is treated as empty.
                var tenantSchema = (sqlDbClient.TenantSchema ?? string.Empty).Replace("]", "]]");
                // {0} is used inside a bracketed identifier and {1} inside a quoted string
                // literal. Type D asks OBJECT_ID for a default constraint, so the drop runs only
                // when one exists.
                var sqlScript = @"IF (OBJECT_ID('[{1}].[DF_SYS_AuditTrail_SYS_OperationTimestamp]', 'D') IS NOT NULL)
BEGIN
    ALTER TABLE [{0}].[SYS_AuditTrail] DROP CONSTRAINT [DF_SYS_AuditTrail_SYS_OperationTimestamp]
END";
                // The literal argument also doubles single quotes. For example, o'x becomes o''x
                // inside the OBJECT_ID string.
                sqlScript = string.Format(sqlScript, tenantSchema, tenantSchema.Replace("'", "''"));
                sqlDbClient.ExecuteScript(sqlScript);
                // Re-creates the default, so rows inserted without a timestamp get the server's
                // current UTC time from SYSUTCDATETIME.
                sqlScript = string.Format("ALTER TABLE [{0}].[SYS_AuditTrail] ADD CONSTRAINT [DF_SYS_AuditTrail_SYS_OperationTimestamp] DEFAULT SYSUTCDATETIME() FOR [SYS_OperationTimestamp]", tenantSchema);
                sqlDbClient.ExecuteScript(sqlScript);
            }
        }

        public void AddLastSuccessfulUploadToSyncClient(Model writableModel)
        {
            // LastSuccessfulUpload is added only when SyncClient exists and has no property of
            // that name.
            if (writableModel.Entities.Contains("SyncClient") && !writableModel.Entities["SyncClient"].Properties.Contains("LastSuccessfulUpload"))
            {
                writableModel.Entities["SyncClient"].Properties.Add(new DateTimeProperty { Name = "LastSuccessfulUpload", InvariantFriendlyName = "Last Successful Upload", ElementGuid = new Guid("35F5CD0E-4803-43C3-B54F-88FE9AF638D0"), Ownership = Ownership.System });
            }
        }

        public void AddOriginalUserDetailUuidToAuditTrail(DataContext d, Model writableModel)
        {
            // SYS_AuditTrail is fetched by indexer and must already exist. The property is added
            // once.
            if (!writableModel.Entities["SYS_AuditTrail"].Properties.Contains("SYS_OriginalUserDetailUuid"))
            {
                writableModel.Entities["SYS_AuditTrail"].Properties.Add(new GuidProperty { Name = "SYS_OriginalUserDetailUuid", InvariantFriendlyName = "OriginalUserDetailUuid", ElementGuid = new Guid("FC7CCC63-4247-49E8-A9AE-3740B5327FC8") });
            }
        }

        public void AddOriginalUsernameToAuditTrail(DataContext d, Model writableModel)
        {
            // Same pattern as the original user detail column, here for the original username
            // text.
            if (!writableModel.Entities["SYS_AuditTrail"].Properties.Contains("SYS_OriginalUsername"))
            {
                writableModel.Entities["SYS_AuditTrail"].Properties.Add(new TextProperty { Name = "SYS_OriginalUsername", InvariantFriendlyName = "OriginalUsername", ElementGuid = new Guid("1D0811D0-39EB-4816-BF8E-FF4118C665B1") });
            }
        }
    }
}
