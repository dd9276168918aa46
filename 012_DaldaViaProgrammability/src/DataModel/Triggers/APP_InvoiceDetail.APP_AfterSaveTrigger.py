# After invoice items are saved or deleted, their invoices get the sums of their items: the net
# revenue, the gross revenue (including VAT) and the number of items.
import clr
from System import Decimal

def invoiceDetailAfterSave(actionContext):
	dc = actionContext.DataContext
	for invoiceId in set(d.RelationIdentifiers['Invoice'] for d in actionContext.InputSet if d.RelationIdentifiers['Invoice'] is not None):
		invoice = dc.SelectSingleWithParams({'Query': 'From I In APP_Invoice Where I.APP_InvoiceUuid = @Invoice Select I', '@Invoice': invoiceId})
		if invoice is None:
			continue
		details = list(dc.SelectWithParams({'Query': 'From D In APP_InvoiceDetail Where D.APP_Invoice = @Invoice Select D', '@Invoice': invoiceId}))
		invoice.APP_Revenue = sum((d.APP_PriceSum or Decimal.Zero for d in details), Decimal.Zero)
		invoice.APP_GrossRevenue = sum((d.APP_PriceSumVat or Decimal.Zero for d in details), Decimal.Zero)
		invoice.APP_InvoiceDetailCount = Decimal(len(details))
		dc.SaveObject(invoice)
