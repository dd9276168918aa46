/*
 * Resolves, once per SlimDataTable, the column index of each field that is read from a row,
 * grouped by the kind of model item the row describes: entities, properties, relations, validation
 * rules, interfaces, model actions, entity views, permissions, named set definitions, triggers and
 * cultures. The constructor does every lookup by column name through GetOrdinal and stores each
 * result in a property with a private setter, so an instance is fixed once built. Several
 * properties look up the same column name and so hold the same index. The table's columns must be
 * in place before construction; columns added, removed or reordered later are not reflected in the
 * cached indexes.
 */
using DaldaVia.Data.Database;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Holds one int column index per field, and its values only make sense for rows of the table
    /// given to the constructor.
    /// </summary>
    internal class DeserializeDataTableOrdinals
    {
        /// <summary>
        /// All lookups run here in sequence. Whatever GetOrdinal yields for a given name, including
        /// a name the table lacks, is decided by SlimDataTable and stored unchanged.
        /// </summary>
        public DeserializeDataTableOrdinals(SlimDataTable table)
        {
            // Entity columns. SYS_EntityName is looked up again for validation rules and triggers
            // further down, so EntityNameOrdinal, ValidationEntityNameOrdinal and
            // TriggerEntityNameOrdinal end up holding the same index.
            EntityUuidOrdinal = table.GetOrdinal("SYS_EntityUuid");
            EntityNameOrdinal = table.GetOrdinal("SYS_EntityName");
            EntityTypeNameOrdinal = table.GetOrdinal("SYS_EntityTypeName");
            EntityInvariantFriendlyName = table.GetOrdinal("SYS_EntityInvariantFriendlyName");
            // EntitySyncBehavior is read from the column named SYS_SyncContent rather than one
            // named after the property, so searching for the property's name will not find its
            // column.
            EntitySyncBehavior = table.GetOrdinal("SYS_SyncContent");
            EntityPersistBehavior = table.GetOrdinal("SYS_EntityPersistBehavior");
            EntityReadOnlyExpression = table.GetOrdinal("SYS_ReadOnlyExpression");
            SystemEntityOrdinal = table.GetOrdinal("SYS_SystemEntity");
            EntityOwnership = table.GetOrdinal("SYS_EntityOwnership");
            EntityDefaultFormName = table.GetOrdinal("SYS_DefaultFormName");
            EntityDefaultListName = table.GetOrdinal("SYS_DefaultListName");
            EntityDefaultRelationListName = table.GetOrdinal("SYS_DefaultRelationListName");
            EntityAuditMode = table.GetOrdinal("SYS_AuditMode");
            EntityIsGenericRelationEntity = table.GetOrdinal("SYS_IsGenericRelationEntity");

            // Property columns. SYS_IsNullable, SYS_DefaultValueExpression and
            // SYS_EvaluateDefaultValueExpression are looked up again in the relation group below,
            // so the property and relation ordinals for these three columns coincide.
            PropertyUuidOrdinal = table.GetOrdinal("SYS_PropertyUuid");
            PropertyNameOrdinal = table.GetOrdinal("SYS_PropertyName");
            PropertyTypeNameOrdinal = table.GetOrdinal("SYS_PropertyTypeName");
            PropertyLengthPrecisionOrdinal = table.GetOrdinal("SYS_PropertyLengthPrecision");
            PropertyIsNullableOrdinal = table.GetOrdinal("SYS_IsNullable");
            PropertyInvariantFriendlyName = table.GetOrdinal("SYS_PropertyInvariantFriendlyName");
            PropertyIsDefaultDisplayProperty = table.GetOrdinal("SYS_IsDefaultDisplayProperty");
            PropertyPersistBehavior = table.GetOrdinal("SYS_PropertyPersistBehavior");
            PropertyDefaultValueExpression = table.GetOrdinal("SYS_DefaultValueExpression");
            PropertyEvaluateDefaultValueExpression = table.GetOrdinal("SYS_EvaluateDefaultValueExpression");
            PropertySystemPropertyOrdinal = table.GetOrdinal("SYS_SystemProperty");
            PropertyOwnership = table.GetOrdinal("SYS_PropertyOwnership");
            PropertyDefaultAggregateFunction = table.GetOrdinal("SYS_DefaultAggregateFunction");

            // Relation columns. The back-reference name and its friendly name come from the
            // SYS_BackReferenceName and SYS_BackReferenceInvariantFriendlyName columns of the same
            // row.
            RelationUuidOrdinal = table.GetOrdinal("SYS_RelationUuid");
            RelationNameOrdinal = table.GetOrdinal("SYS_RelationName");
            RelationDimensionEntityNameOrdinal = table.GetOrdinal("SYS_DimensionEntityName");
            RelationTypeNameOrdinal = table.GetOrdinal("SYS_RelationTypeName");
            RelationInvariantFriendlyName = table.GetOrdinal("SYS_RelationInvariantFriendlyName");
            RelationPersistBehavior = table.GetOrdinal("SYS_RelationPersistBehavior");
            RelationBackReferenceName = table.GetOrdinal("SYS_BackReferenceName");
            RelationSystemRelationOrdinal = table.GetOrdinal("SYS_SystemRelation");
            RelationOwnership = table.GetOrdinal("SYS_RelationOwnership");
            RelationBackreferenceInvariantFriendlyName = table.GetOrdinal("SYS_BackReferenceInvariantFriendlyName");
            // Same column as PropertyIsNullableOrdinal, so a property row and a relation row read
            // nullability from one shared column.
            RelationIsNullable = table.GetOrdinal("SYS_IsNullable");
            RelationOnDeleteAction = table.GetOrdinal("SYS_OnDeleteAction");
            RelationDefaultValueExpression = table.GetOrdinal("SYS_DefaultValueExpression");
            RelationEvaluateDefaultValueExpression = table.GetOrdinal("SYS_EvaluateDefaultValueExpression");
            // SYS_Condition is shared by four groups: RelationCondition,
            // ValidationRuleConditionOrdinal, ModelActionExecutionConditionOrdinal and
            // PermissionConditionOrdinal all resolve to this one column. What its value means
            // therefore depends on the kind of row being read.
            RelationCondition = table.GetOrdinal("SYS_Condition");
            RelationCorrespondingRelation = table.GetOrdinal("SYS_CorrespondingRelation");

            // Validation rule columns. The condition and entity name reuse the shared
            // SYS_Condition and SYS_EntityName columns, and SYS_Message is looked up again later
            // as PermissionMessage.
            ValidationRuleUuidOrdinal = table.GetOrdinal("SYS_ValidationRuleUuid");
            ValidationRuleConditionOrdinal = table.GetOrdinal("SYS_Condition");
            ValidationRuleMessageOrdinal = table.GetOrdinal("SYS_Message");
            ValidationRuleNameOrdinal = table.GetOrdinal("SYS_ValidationRuleName");
            ValidationRulePerpetratorOrdinal = table.GetOrdinal("SYS_Perpetrator");
            ValidationEntityNameOrdinal = table.GetOrdinal("SYS_EntityName");
            ValidationRulesSystemRuleOrdinal = table.GetOrdinal("SYS_SystemRule");
            ValidationRuleOwnership = table.GetOrdinal("SYS_ValidationRuleOwnership");
            // SYS_IsDisabled is also resolved for PermissionIsDisabled and
            // TriggerIsDisabledOrdinal, which gives three properties one index.
            ValidationRuleIsDisabled = table.GetOrdinal("SYS_IsDisabled");

            // Interface columns. The interface's identifier comes from the
            // SYS_ModelEntityInterfaceUuid column rather than a column named after the interface
            // type.
            InterfaceTypeUuidOrdinal = table.GetOrdinal("SYS_ModelEntityInterfaceUuid");
            InterfaceTypeNameOrdinal = table.GetOrdinal("SYS_InterfaceTypeName");
            InterfaceSystemInterface = table.GetOrdinal("SYS_SystemInterface");
            InterfaceOwnership = table.GetOrdinal("SYS_InterfaceOwnership");

            // The unprefixed CreationVersion, LastUpdateVersion and CurrentSyncSource columns are
            // resolved again for model actions, entity views, permissions, named set definitions,
            // triggers and cultures. Those seven groups therefore share these three indexes.
            EntityCreationVersion = table.GetOrdinal("CreationVersion");
            EntityLastUpdateVersion = table.GetOrdinal("LastUpdateVersion");
            EntityCurrentSyncSource = table.GetOrdinal("CurrentSyncSource");

            // Properties, validation rules and interfaces each look up their own prefixed version
            // and sync-source columns, so their ordinals name separate columns from the entity
            // ones.
            PropertyCreationVersion = table.GetOrdinal("PropertyCreationVersion");
            PropertyLastUpdateVersion = table.GetOrdinal("PropertyLastUpdateVersion");
            PropertyCurrentSyncSource = table.GetOrdinal("PropertyCurrentSyncSource");

            ValidationCreationVersion = table.GetOrdinal("ValidationCreationVersion");
            ValidationLastUpdateVersion = table.GetOrdinal("ValidationLastUpdateVersion");
            ValidationCurrentSyncSource = table.GetOrdinal("ValidationCurrentSyncSource");

            InterfaceCreationVersion = table.GetOrdinal("InterfaceCreationVersion");
            InterfaceLastUpdateVersion = table.GetOrdinal("InterfaceLastUpdateVersion");
            InterfaceCurrentSyncSource = table.GetOrdinal("InterfaceCurrentSyncSource");

            // A single column that is looked up outside the per-kind groups.
            LocalModelVersion = table.GetOrdinal("SYS_LocalModelVersion");

            // Model action columns. The execution condition comes from the shared SYS_Condition
            // column, while the availability condition is read from SYS_AvailabilityMetadata.
            ModelActionUuidOrdinal = table.GetOrdinal("SYS_ModelActionUuid");
            ModelActionNameOrdinal = table.GetOrdinal("SYS_ModelActionName");
            ModelActionInvariantFriendlyNameOrdinal = table.GetOrdinal("SYS_ModelActionInvariantFriendlyName");
            ModelActionExecutionConditionOrdinal = table.GetOrdinal("SYS_Condition");
            ModelActionAvailabilityConditionOrdinal = table.GetOrdinal("SYS_AvailabilityMetadata");
            ModelActionParameterOrdinal = table.GetOrdinal("SYS_Parameter");
            // SYS_Binding is looked up again as TriggerBindingOrdinal, so actions and triggers
            // share this index.
            ModelActionBindingOrdinal = table.GetOrdinal("SYS_Binding");
            ModelActionCreationVersionOrdinal = table.GetOrdinal("CreationVersion");
            ModelActionLastUpdateVersionOrdinal = table.GetOrdinal("LastUpdateVersion");
            ModelActionCurrentSyncSourceOrdinal = table.GetOrdinal("CurrentSyncSource");
            ModelActionSystemActionOrdinal = table.GetOrdinal("SYS_SystemAction");
            ModelActionOwnership = table.GetOrdinal("SYS_ModelActionOwnership");
            ModelActionRunsOnUIThread = table.GetOrdinal("SYS_RunsOnUIThread");
            ModelActionShowInFormsExpressionOrdinal = table.GetOrdinal("SYS_ShowInFormsExpression");
            ModelActionShowInListsExpressionOrdinal = table.GetOrdinal("SYS_ShowInListsExpression");
            ModelActionExecuteWithoutPromptOrdinal = table.GetOrdinal("SYS_ExecuteWithoutPrompt");

            // Entity view columns. SYS_Configuration and SYS_TargetEntityName are looked up only
            // for this group, while its version columns are the shared unprefixed ones.
            EntityViewUuidOrdinal = table.GetOrdinal("SYS_EntityViewUuid");
            EntityViewNameOrdinal = table.GetOrdinal("SYS_EntityViewName");
            EntityViewInvariantFriendlyNameOrdinal = table.GetOrdinal("SYS_EntityViewInvariantFriendlyName");
            EntityViewTypeNameOrdinal = table.GetOrdinal("SYS_EntityViewTypeName");
            EntityViewConfigurationOrdinal = table.GetOrdinal("SYS_Configuration");
            EntityViewOwnershipOrdinal = table.GetOrdinal("SYS_EntityViewOwnership");
            EntityViewTargetEntityNameOrdinal = table.GetOrdinal("SYS_TargetEntityName");
            EntityViewCreationVersionOrdinal = table.GetOrdinal("CreationVersion");
            EntityViewLastUpdateVersionOrdinal = table.GetOrdinal("LastUpdateVersion");
            EntityViewCurrentSyncSourceOrdinal = table.GetOrdinal("CurrentSyncSource");

            // Permission columns. Condition, message, disabled flag, ownership and version columns
            // all reuse names resolved by other groups.
            PermissionUuidOrdinal = table.GetOrdinal("SYS_PermissionUuid");
            PermissionNameOrdinal = table.GetOrdinal("SYS_PermissionName");
            PermissionInvariantFriendlyNameOrdinal = table.GetOrdinal("SYS_PermissionInvariantFriendlyName");
            PermissionTypeNameOrdinal = table.GetOrdinal("SYS_PermissionTypeName");
            PermissionConditionOrdinal = table.GetOrdinal("SYS_Condition");
            // The five Relation_SYS_ columns are resolved separately, one for each kind of item
            // named in the matching property: entity, property, relation, model action and entity
            // view.
            PermissionRelationEntityOrdinal = table.GetOrdinal("Relation_SYS_Entity");
            PermissionRelationPropertyOrdinal = table.GetOrdinal("Relation_SYS_Property");
            PermissionRelationRelationOrdinal = table.GetOrdinal("Relation_SYS_Relation");
            PermissionRelationActionOrdinal = table.GetOrdinal("Relation_SYS_ModelAction");
            PermissionRelationEntityViewOrdinal = table.GetOrdinal("Relation_SYS_EntityView");
            // SYS_Ownership is shared by permissions, named set definitions and triggers.
            // Entities, properties, relations, validation rules, interfaces, model actions, entity
            // views and cultures each read a prefixed ownership column instead.
            PermissionOwnershipOrdinal = table.GetOrdinal("SYS_Ownership");
            PermissionCreationVersion = table.GetOrdinal("CreationVersion");
            PermissionLastUpdateVersion = table.GetOrdinal("LastUpdateVersion");
            PermissionCurrentSyncSource = table.GetOrdinal("CurrentSyncSource");
            PermissionAccessType = table.GetOrdinal("SYS_AccessType");
            PermissionMessage = table.GetOrdinal("SYS_Message");
            PermissionIsDisabled = table.GetOrdinal("SYS_IsDisabled");

            // Named set definition columns. SYS_Query and SYS_EvaluationPolicy are looked up only
            // here.
            NamedSetDefinitionUuid = table.GetOrdinal("SYS_NamedSetDefinitionUuid");
            NamedSetDefinitionName = table.GetOrdinal("SYS_NamedSetDefinitionName");
            NamedSetDefinitionInvariantFriendlyName = table.GetOrdinal("SYS_NamedSetDefinitionInvariantFriendlyName");
            NamedSetDefinitionQuery = table.GetOrdinal("SYS_Query");
            NamedSetDefinitionEvaluationPolicy = table.GetOrdinal("SYS_EvaluationPolicy");
            NamedSetDefinitionOwnership = table.GetOrdinal("SYS_Ownership");
            NamedSetDefinitionCreationVersion = table.GetOrdinal("CreationVersion");
            NamedSetDefinitionLastUpdateVersion = table.GetOrdinal("LastUpdateVersion");
            NamedSetDefinitionCurrentSyncSource = table.GetOrdinal("CurrentSyncSource");

            // Trigger columns. The entity name, binding, disabled flag, ownership and version
            // columns all reuse columns already looked up by earlier groups.
            TriggerUuidOrdinal = table.GetOrdinal("SYS_TriggerUuid");
            TriggerNameOrdinal = table.GetOrdinal("SYS_TriggerName");
            TriggerTypeOrdinal = table.GetOrdinal("SYS_TriggerType");
            TriggerEntityNameOrdinal = table.GetOrdinal("SYS_EntityName");
            TriggerInvariantFriendlyNameOrdinal = table.GetOrdinal("SYS_TriggerInvariantFriendlyName");
            TriggerExecutionModeOrdinal = table.GetOrdinal("SYS_ExecutionMode");
            TriggerExecutionTimeOrdinal = table.GetOrdinal("SYS_ExecutionTime");
            TriggerUseTransactionOrdinal = table.GetOrdinal("SYS_UseTransaction");
            TriggerBindingOrdinal = table.GetOrdinal("SYS_Binding");
            TriggerIsDisabledOrdinal = table.GetOrdinal("SYS_IsDisabled");
            TriggerOwnershipOrdinal = table.GetOrdinal("SYS_Ownership");
            TriggerCreationVersionOrdinal = table.GetOrdinal("CreationVersion");
            TriggerLastUpdateVersionOrdinal = table.GetOrdinal("LastUpdateVersion");
            TriggerCurrentSyncSourceOrdinal = table.GetOrdinal("CurrentSyncSource");

            // Culture columns.
            CultureUuidOrdinal = table.GetOrdinal("SYS_CultureUuid");
            CultureNameOrdinal = table.GetOrdinal("SYS_CultureName");
            CultureInvariantFriendlyNameOrdinal = table.GetOrdinal("SYS_CultureInvariantFriendlyName");
            // The fallback culture is read from a Relation_ prefixed column, like the permission
            // target columns.
            CultureFallbackCultureOrdinal = table.GetOrdinal("Relation_SYS_FallbackCulture");
            CultureOwnershipOrdinal = table.GetOrdinal("SYS_CultureOwnership");
            CultureIsDefaultCulture = table.GetOrdinal("SYS_IsDefaultCulture");
            CultureCreationVersionOrdinal = table.GetOrdinal("CreationVersion");
            CultureLastUpdateVersionOrdinal = table.GetOrdinal("LastUpdateVersion");
            CultureCurrentSyncSourceOrdinal = table.GetOrdinal("CurrentSyncSource");
        }

        /// <summary>
        /// Only the constructor sets the properties below, so each one holds the index GetOrdinal
        /// returned for the column named there and does not change afterwards.
        /// </summary>
        public int EntityUuidOrdinal { get; private set; } 

        public int EntityNameOrdinal { get; private set; } 

        public int EntityTypeNameOrdinal { get; private set; }

        public int EntityInvariantFriendlyName { get; private set; }

        public int EntitySyncBehavior { get; private set; }

        public int EntityReadOnlyExpression { get; private set; }

        public int SystemEntityOrdinal { get; private set; }

        public int EntityDefaultRelationListName { get; private set; }

        /// <summary>
        /// These three hold the same indexes as the matching version properties of model actions,
        /// entity views, permissions, named set definitions, triggers and cultures.
        /// </summary>
        public int EntityCreationVersion { get; private set; }
        public int EntityLastUpdateVersion { get; private set; }
        public int EntityCurrentSyncSource { get; private set; }
        public int EntityDefaultFormName { get; private set; }
        public int EntityDefaultListName { get; private set; }
        public int EntityPersistBehavior { get; private set; }
        public int EntityOwnership { get; private set; }
        public int EntityAuditMode { get; private set; }
        public int EntityIsGenericRelationEntity { get; private set; }
        /// <summary>
        /// PropertyIsNullableOrdinal, PropertyDefaultValueExpression and
        /// PropertyEvaluateDefaultValueExpression hold the same values as RelationIsNullable,
        /// RelationDefaultValueExpression and RelationEvaluateDefaultValueExpression.
        /// </summary>
        public int PropertyUuidOrdinal { get; private set; }

        public int PropertyNameOrdinal { get; private set; }

        public int PropertyTypeNameOrdinal { get; private set; }

        public int PropertyLengthPrecisionOrdinal { get; private set; }

        public int PropertyIsNullableOrdinal { get; private set; }

        public int PropertyInvariantFriendlyName { get; private set; }

        public int PropertyIsDefaultDisplayProperty { get; private set; }

        public int PropertyCreationVersion { get; private set; }

        public int PropertyLastUpdateVersion { get; private set; }

        public int PropertyCurrentSyncSource { get; private set; }

        public int PropertySystemPropertyOrdinal { get; private set; }

        public int PropertyPersistBehavior { get; private set; }

        public int PropertyDefaultValueExpression { get; private set; }
        public int PropertyOwnership { get; private set; }
        public int PropertyDefaultAggregateFunction { get; private set; }
        public int PropertyEvaluateDefaultValueExpression { get; private set; }

        /// <summary>
        /// RelationCondition holds the shared SYS_Condition index, not the index of a column used
        /// only by relations.
        /// </summary>
        public int RelationUuidOrdinal { get; private set; }

        public int RelationNameOrdinal { get; private set; }

        public int RelationDimensionEntityNameOrdinal { get; private set; }

        public int RelationTypeNameOrdinal { get; private set; }

        public int RelationInvariantFriendlyName { get; private set; }

        public int RelationBackReferenceName { get; private set; }

        public int RelationPersistBehavior { get; private set; }

        public int RelationSystemRelationOrdinal { get; private set; }
        public int RelationOwnership { get; private set; }
        public int RelationBackreferenceInvariantFriendlyName { get; private set; }
        public int RelationIsNullable { get; private set; }
        public int RelationOnDeleteAction { get; private set; }
        public int RelationDefaultValueExpression { get; private set; }
        public int RelationEvaluateDefaultValueExpression { get; private set; }
        public int RelationCondition { get; private set; }
        public int RelationCorrespondingRelation { get; private set; }

        /// <summary>
        /// ValidationEntityNameOrdinal equals EntityNameOrdinal because both are looked up from
        /// SYS_EntityName.
        /// </summary>
        public int ValidationRuleUuidOrdinal { get; private set; }

        public int ValidationRuleNameOrdinal { get; private set; }

        public int ValidationEntityNameOrdinal { get; private set; }

        public int ValidationRuleConditionOrdinal { get; private set; }

        public int ValidationRulePerpetratorOrdinal { get; private set; }

        public int ValidationRuleMessageOrdinal { get; private set; }

        public int ValidationCreationVersion { get; private set; }

        public int ValidationLastUpdateVersion { get; private set; }

        public int ValidationCurrentSyncSource { get; private set; }

        public int ValidationRuleIsDisabled { get; private set; }

        public int ValidationRulesSystemRuleOrdinal { get; private set; }
        public int ValidationRuleOwnership { get; private set; }
        /// <summary>
        /// Interface ordinals. Unlike most groups, their version properties resolve prefixed
        /// columns.
        /// </summary>
        public int InterfaceTypeNameOrdinal { get; private set; }

        public int InterfaceTypeUuidOrdinal { get; private set; }

        public int InterfaceCreationVersion { get; private set; }

        public int InterfaceLastUpdateVersion { get; private set; }

        public int InterfaceCurrentSyncSource { get; private set; }

        public int InterfaceSystemInterface { get; private set; }
        public int InterfaceOwnership { get; private set; }
        /// <summary>
        /// ModelActionCreationVersionOrdinal and the two version properties after it hold the same
        /// indexes as EntityCreationVersion, EntityLastUpdateVersion and EntityCurrentSyncSource.
        /// </summary>
        public int ModelActionUuidOrdinal { get; private set; }
        public int ModelActionNameOrdinal { get; private set; }
        public int ModelActionInvariantFriendlyNameOrdinal { get; private set; }
        public int ModelActionExecutionConditionOrdinal { get; private set; }
        public int ModelActionAvailabilityConditionOrdinal { get; private set; }
        public int ModelActionParameterOrdinal { get; private set; }
        public int ModelActionBindingOrdinal { get; private set; }
        public int ModelActionCreationVersionOrdinal { get; private set; }
        public int ModelActionLastUpdateVersionOrdinal { get; private set; }
        public int ModelActionCurrentSyncSourceOrdinal { get; private set; }
        public int ModelActionSystemActionOrdinal { get; private set; }
        public int ModelActionOwnership { get; private set; }
        public int ModelActionRunsOnUIThread { get; private set; }
        public int ModelActionShowInFormsExpressionOrdinal { get; private set; }
        public int ModelActionShowInListsExpressionOrdinal { get; private set; }
        public int ModelActionExecuteWithoutPromptOrdinal { get; private set; }
        /// <summary>
        /// EntityViewConfigurationOrdinal points at SYS_Configuration, a column that no other group
        /// looks up.
        /// </summary>
        public int EntityViewUuidOrdinal { get; private set; }
        public int EntityViewNameOrdinal { get; private set; }
        public int EntityViewInvariantFriendlyNameOrdinal { get; private set; }
        public int EntityViewTypeNameOrdinal { get; private set; }
        public int EntityViewConfigurationOrdinal { get; private set; }
        public int EntityViewTargetEntityNameOrdinal { get; private set; }
        public int EntityViewOwnershipOrdinal { get; private set; }
        public int EntityViewCreationVersionOrdinal { get; private set; }
        public int EntityViewLastUpdateVersionOrdinal { get; private set; }
        public int EntityViewCurrentSyncSourceOrdinal { get; private set; }

        /// <summary>
        /// PermissionConditionOrdinal, PermissionMessage and PermissionIsDisabled repeat indexes
        /// that validation-rule properties also hold.
        /// </summary>
        public int PermissionUuidOrdinal { get; private set; }

        public int PermissionNameOrdinal { get; private set; }

        public int PermissionInvariantFriendlyNameOrdinal { get; private set; }

        public int PermissionTypeNameOrdinal { get; private set; }

        public int PermissionConditionOrdinal { get; private set; }

        public int PermissionRelationEntityOrdinal { get; private set; }

        public int PermissionRelationPropertyOrdinal { get; private set; }

        public int PermissionRelationRelationOrdinal { get; private set; }

        public int PermissionRelationActionOrdinal { get; private set; }

        public int PermissionRelationEntityViewOrdinal { get; private set; }

        public int PermissionOwnershipOrdinal { get; private set; }
        public int PermissionCreationVersion { get; private set; }
        public int PermissionLastUpdateVersion { get; private set; }
        public int PermissionCurrentSyncSource { get; private set; }
        public int PermissionAccessType { get; private set; }
        public int PermissionMessage { get; private set; }
        public int PermissionIsDisabled { get; private set; }
        /// <summary>
        /// Named set definition ordinals. These names lack the Ordinal suffix but hold column
        /// indexes like the rest.
        /// </summary>
        public int NamedSetDefinitionUuid { get; private set; }
        public int NamedSetDefinitionName { get; private set; }
        public int NamedSetDefinitionInvariantFriendlyName { get; private set; }
        public int NamedSetDefinitionQuery { get; private set; }
        public int NamedSetDefinitionEvaluationPolicy { get; private set; }
        public int NamedSetDefinitionOwnership { get; private set; }
        public int NamedSetDefinitionCreationVersion { get; private set; }
        public int NamedSetDefinitionLastUpdateVersion { get; private set; }
        public int NamedSetDefinitionCurrentSyncSource { get; private set; }
        /// <summary>
        /// TriggerEntityNameOrdinal, TriggerBindingOrdinal, TriggerIsDisabledOrdinal and
        /// TriggerOwnershipOrdinal repeat indexes held by entity, model action, validation and
        /// permission properties.
        /// </summary>
        public int TriggerUuidOrdinal { get; private set; }
        public int TriggerEntityNameOrdinal { get; private set; }
        public int TriggerNameOrdinal { get; private set; }
        public int TriggerInvariantFriendlyNameOrdinal { get; private set; }
        public int TriggerExecutionModeOrdinal { get; private set; }
        public int TriggerExecutionTimeOrdinal { get; private set; }
        public int TriggerUseTransactionOrdinal { get; private set; }
        public int TriggerIsDisabledOrdinal { get; private set; }
        public int TriggerOwnershipOrdinal { get; private set; }
        public int TriggerBindingOrdinal { get; private set; }
        public int TriggerCreationVersionOrdinal { get; private set; }
        public int TriggerLastUpdateVersionOrdinal { get; private set; }
        public int TriggerCurrentSyncSourceOrdinal { get; private set; }
        public int TriggerTypeOrdinal { get; private set; }
        /// <summary>
        /// CultureFallbackCultureOrdinal points at the Relation_SYS_FallbackCulture column.
        /// </summary>
        public int CultureUuidOrdinal { get; private set; }
        public int CultureNameOrdinal { get; private set; }
        public int CultureInvariantFriendlyNameOrdinal { get; private set; }
        public int CultureFallbackCultureOrdinal { get; private set; }
        public int CultureOwnershipOrdinal { get; private set; }
        public int CultureCreationVersionOrdinal { get; private set; }
        public int CultureLastUpdateVersionOrdinal { get; private set; }
        public int CultureCurrentSyncSourceOrdinal { get; private set; }
        public int CultureIsDefaultCulture { get; private set; }
        /// <summary>
        /// Index of SYS_LocalModelVersion, which the constructor resolves apart from the per-kind
        /// groups.
        /// </summary>
        public int LocalModelVersion { get; private set; }
    }
}
