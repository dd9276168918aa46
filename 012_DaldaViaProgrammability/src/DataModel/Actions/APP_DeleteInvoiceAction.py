# Deletes outgoing invoices: their time sheet entries are no longer billed (invoice and billed
# hourly rate are cleared), their invoice items are deleted, then the invoices themselves.
def deleteInvoice(actionContext):
	dc = actionContext.DataContext
	for selected in actionContext.InputSet:
		for timesheet in dc.SelectWithParams({'Query': 'From T In APP_Timesheet Where T.APP_Invoice = @Invoice Select T', '@Invoice': selected.ObjectUuid}):
			timesheet.APP_Invoice = None
			timesheet.APP_HourlyRateBilled = None
			dc.SaveObject(timesheet)
		for detail in dc.SelectWithParams({'Query': 'From D In APP_InvoiceDetail Where D.APP_Invoice = @Invoice Select D', '@Invoice': selected.ObjectUuid}):
			dc.DeleteObject(detail)
		invoice = dc.SelectSingleWithParams({'Query': 'From I In APP_Invoice Where I.APP_InvoiceUuid = @Invoice Select I', '@Invoice': selected.ObjectUuid})
		if invoice is not None:
			dc.DeleteObject(invoice)
