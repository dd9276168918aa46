# The signal entities come with the standard data model and the tracker tables are system entities: nothing to add here.
