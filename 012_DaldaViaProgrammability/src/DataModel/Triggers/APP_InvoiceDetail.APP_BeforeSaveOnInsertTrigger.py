# A new invoice item without a position (the position is not nullable, so a new item holds 0) is placed after
# the last item of its invoice.
import clr
from System import Decimal

def invoiceDetailBeforeSaveOnInsert(actionContext):
	dc = actionContext.DataContext
	for detail in actionContext.InputSet:
		if detail.APP_InvoiceDetailPosition is not None and detail.APP_InvoiceDetailPosition != Decimal.Zero:
			continue
		last = dc.SelectSingleWithParams({'Query': 'From D In APP_InvoiceDetail Where D.APP_Invoice = @Invoice Order By D.APP_InvoiceDetailPosition Desc Select D', '@Invoice': detail.RelationIdentifiers['Invoice']})
		detail.APP_InvoiceDetailPosition = Decimal.One if last is None else (last.APP_InvoiceDetailPosition or Decimal.Zero) + 1
