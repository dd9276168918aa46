# Moves invoice items one position up within their invoice: each swaps its position with the previous item.
def sortInvoiceDetailUp(actionContext):
	dc = actionContext.DataContext
	for selected in actionContext.InputSet:
		detail = dc.SelectSingleWithParams({'Query': 'From D In APP_InvoiceDetail Where D.APP_InvoiceDetailUuid = @Id Select D', '@Id': selected.ObjectUuid})
		other = dc.SelectSingleWithParams({'Query': 'From D In APP_InvoiceDetail Where D.APP_Invoice = @Invoice And D.APP_InvoiceDetailPosition < @Position Order By D.APP_InvoiceDetailPosition Desc Select D',
			'@Invoice': detail.RelationIdentifiers['Invoice'], '@Position': detail.APP_InvoiceDetailPosition})
		if other is not None:
			position = detail.APP_InvoiceDetailPosition
			detail.APP_InvoiceDetailPosition = other.APP_InvoiceDetailPosition
			other.APP_InvoiceDetailPosition = position
			dc.SaveObject(detail)
			dc.SaveObject(other)
