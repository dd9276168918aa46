# The members every signal entity has beside its own: whether its record is complete (Finalized) and the recording
# run, the signal lineage, it belongs to (Lineage). Added to the signal entities of the model that lack them.
Context.EnableSystemMode()
model = Context.GetWritableModel()
for entity in list(model.Entities):
	if entity.Name.startswith('APP_') and entity.Name.endswith('Signal'):
		if not entity.Properties.Contains('APP_Finalized'):
			entity.Properties.Add(BooleanProperty(Name='APP_Finalized'))
		if not entity.Relations.Contains('APP_Lineage'):
			entity.Relations.Add(Relation(Name='APP_Lineage', Target=model.Entities['SignalLineage'], BackReferenceName=entity.Name[4:] + 's', IsNullable=True))
Context.SaveModel(model)
Context.RefreshModel()
Context.DisableSystemMode()
