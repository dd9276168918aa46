# Requests the cancellation of running imports: the task state of each selected import log (the state
# whose id is the log's import task id) is marked as cancellation requested.
def cancelImport(actionContext):
	dc = actionContext.DataContext
	for log in actionContext.InputSet:
		if log.APP_ImportTaskId is None:
			continue
		state = dc.SelectSingleWithParams({'Query': 'From S In APP_ImportTaskState Where S.APP_ImportTaskStateUuid = @Id Select S', '@Id': log.APP_ImportTaskId})
		if state is not None and state.APP_CancellationRequested != True:
			state.APP_CancellationRequested = True
			dc.SaveObject(state)
