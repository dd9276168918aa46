# Outgoing invoices are created and renumbered on the server only, their invoice numbers are
# unique, and an invoice has either a deviating net revenue or invoice items, not both.
import clr
from System import Decimal, String
from System.Globalization import CultureInfo
from DaldaVia.Data import DataContextType
from DaldaVia.Data.DataModel import ValidationException

def invoiceInsertUpdateBeforeSave(actionContext):
	dc = actionContext.DataContext

	def fail(key):
		key = 'Trigger.APP_Invoice.APP_InsertUpdateBeforeSaveTrigger.' + key
		raise ValidationException(key if dc.Localizer is None else dc.Localizer.GetLocalizedText(key, CultureInfo.CurrentUICulture))

	for invoice in actionContext.InputSet:
		stored = None if invoice.IsNew else dc.SelectSingleWithParams({'Query': 'From I In APP_Invoice Where I.APP_InvoiceUuid = @Id Select I', '@Id': invoice.ObjectUuid})
		if (stored is None or stored.APP_InvoiceNumber != invoice.APP_InvoiceNumber) and dc.DataContextType == DataContextType.Client and not dc.IsSystemMode:
			fail('OnlyServerAllowed')

		if not String.IsNullOrEmpty(invoice.APP_InvoiceNumber) and invoice.APP_InvoiceNumberIsSet != False:
			others = dc.SelectWithParams({'Query': 'From I In APP_Invoice Where I.APP_InvoiceNumber = @Number And I.APP_InvoiceUuid <> @Id Select I', '@Number': invoice.APP_InvoiceNumber, '@Id': invoice.ObjectUuid})
			if len(list(others)) > 0:
				fail('InvoiceNumberNotUnique')

		if invoice.APP_DeviatingRevenue is not None and (invoice.APP_InvoiceDetailCount or Decimal.Zero) > Decimal.Zero:
			fail('NoCombinationOfDeviatingRevenueAndGrossRevenueAllowed')
