# The members every signal entity has beside its own: whether its record is complete (Finalized) and the recording
# run, the signal lineage, it belongs to (Lineage). Added to the signal entities of the model that lack them.
Context.EnableSystemMode()
model = Context.GetWritableModel()
for entity in list(model.Entities):
	# str() gives the entity's name: entity.Name would be its property called Name where it has one.
	name = str(entity)
	if name.startswith('APP_') and name.endswith('Signal'):
		if not entity.Properties.Contains('APP_Finalized'):
			entity.Properties.Add(BooleanProperty(Name='APP_Finalized', IsNullable=False))
		if not entity.Relations.Contains('APP_Lineage'):
			entity.Relations.Add(Relation(Name='APP_Lineage', Target=model.Entities['SignalLineage'], BackReferenceName=name[4:] + 's', IsNullable=True))
Context.SaveModel(model)
Context.RefreshModel()
Context.DisableSystemMode()
