# Sets the latest sequence number of an invoice number prefix, so that the next automatic invoice
# number with this prefix continues after the given sequence.
def setInvoiceNumber(actionContext):
	dc = actionContext.DataContext
	prefix = actionContext.Parameter.APP_InvoiceNumberPrefix
	invoiceNumber = dc.SelectSingleWithParams({'Query': 'From N In APP_InvoiceNumber Where N.APP_InvoiceNumberPrefix = @Prefix Select N', '@Prefix': prefix})
	if invoiceNumber is None:
		invoiceNumber = dc.CreateAPP_InvoiceNumber({'APP_InvoiceNumberPrefix': prefix})
	invoiceNumber.APP_LatestSequenceNumber = actionContext.Parameter.APP_InvoiceSequence
	dc.SaveObject(invoiceNumber)
