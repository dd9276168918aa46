/*
 * Makes text properties of the signal entities and their cleansed counterparts nullable. A single
 * batch walks a table that maps each entity name to property names and sets IsNullable on every
 * listed property found in the model. Entities or properties the model lacks are skipped without
 * error. CreateBatches exposes this one batch.
 */
namespace DaldaVia.Programmability.DataModel.Version_1_30 {
	using System.Collections.Generic;
	using DaldaVia.UI.Common.Version;
	using DaldaVia.Data;
	using DaldaVia.Data.Install;
	using DaldaVia.Data.DataModel;
	using DaldaVia.Data.DataModel.Actions;
	using DaldaVia.Programmability.DataModel;
	using DaldaVia.Programmability.DataModel.Localization;
	using DaldaVia.Programmability.DataModel.EntityViews;

	/// <summary>
	/// Provides methods that upgrade the solution to a certain version.
	/// </summary>
	[Feature("5039B54F-68E3-4669-9419-EFF02969A776", "Minor changes for 1.30.", false)]
	public class Feature {

		/// <summary>
		/// Makes Text signal entity properties nullable.
		/// </summary>
		/// <param name="parameters"></param>
		[Batch("04952F0D-059C-4239-A42F-75FEF8F8886A", BatchMode.OnceCreateNew, false)]
		public static void NullableSignalTextProperties(BatchParameters parameters) {
			// Declared outside the loops to receive the TryGetValue out values, and reused on
			// every iteration.
			ModelEntityBase entity = null;
			ModelProperty property = null;
			// Keys are entity names and values are the property names to make nullable. Add throws
			// on a duplicate key, so each entity may appear only once.
			var nullablesDictionary = new System.Collections.Generic.Dictionary<string, string[]>();
			// Add all previously not nullable properties by entity type name
			nullablesDictionary.Add("APP_PhoneCallSignal", new string[] { "APP_Direction", "APP_NumberType", "APP_PhoneNumber", "APP_RemoteParty" });
			nullablesDictionary.Add("APP_ShortMessageSignal", new string[] { "APP_Direction", "APP_NumberType", "APP_PhoneNumber", "APP_RemoteParty", "APP_Subject" });
			nullablesDictionary.Add("APP_ChangeSetSignal", new string[] { "APP_Id", "APP_ArtifactUri", "APP_Changes", "APP_ChangeSetComment", "APP_Committer", "APP_Notes", "APP_Owner", "APP_WorkItems" });
			nullablesDictionary.Add("APP_WorkItemChangeSignal", new string[] { "APP_Id", "APP_Revision", "APP_CreatedDate", "APP_AreaPath", "APP_AssignedTo", "APP_Changes", "APP_CreatedBy", "APP_Description", "APP_History", "APP_IterationPath", "APP_NodeName", "APP_Project", "APP_Reason", "APP_Title", "APP_Type", "APP_Uri", "APP_WorkItemState" });
			nullablesDictionary.Add("APP_CleansedPhoneCallSignal", new string[] { "APP_Direction", "APP_NumberType", "APP_PhoneNumber", "APP_RemoteParty" });
			nullablesDictionary.Add("APP_CleansedShortMessageSignal", new string[] { "APP_Direction", "APP_NumberType", "APP_PhoneNumber", "APP_RemoteParty", "APP_Subject" });
			nullablesDictionary.Add("APP_CleansedChangeSetSignal", new string[] { "APP_Id", "APP_ArtifactUri", "APP_Changes", "APP_ChangeSetComment", "APP_Committer", "APP_Notes", "APP_Owner", "APP_WorkItems" });
			nullablesDictionary.Add("APP_CleansedWorkItemChangeSignal", new string[] { "APP_Id", "APP_Revision", "APP_CreatedDate", "APP_AreaPath", "APP_AssignedTo", "APP_Changes", "APP_CreatedBy", "APP_Description", "APP_History", "APP_IterationPath", "APP_NodeName", "APP_Project", "APP_Reason", "APP_Title", "APP_Type", "APP_Uri", "APP_WorkItemState" });
			// For example, APP_PhoneCallSignal has four names, and each one found in
			// entity.Properties becomes nullable. An entity missing from the model skips its whole
			// list.
			foreach (var nullableType in nullablesDictionary) {
				if (parameters.Model.Entities.TryGetValue(nullableType.Key, out entity)) {
					foreach (string nullableProperty in nullableType.Value) {
						if (entity.Properties.TryGetValue(nullableProperty, out property)) {
							// Only the flag on the in-memory model is changed. Setting it on a
							// property that is already nullable changes nothing, so running this
							// again is harmless.
							property.IsNullable = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates the batches for this version.
		/// </summary>
		public static BatchDelegate[] CreateBatches() {
			// The only batch for this version.
			return new BatchDelegate[] {
				NullableSignalTextProperties,
			};
		}
	}
}
