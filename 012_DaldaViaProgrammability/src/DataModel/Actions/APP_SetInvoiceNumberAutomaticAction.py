# Gives outgoing invoices without a set invoice number the next number: the prefix is the global
# settings' 'Structure Invoice Number Prefix' expression evaluated for the invoice date, followed by
# the next sequence number of that prefix with the configured number of digits (a new prefix
# starts at 1 when the sequence restarts on a change of prefix).
import clr
from System import Decimal, String
from System.Globalization import CultureInfo
from DaldaVia.Data.DataModel import ValidationException

def setInvoiceNumberAutomatic(actionContext):
	dc = actionContext.DataContext

	def fail(key):
		key = 'Action.APP_SetInvoiceNumberAutomaticAction.' + key
		raise ValidationException(key if dc.Localizer is None else dc.Localizer.GetLocalizedText(key, CultureInfo.CurrentUICulture))

	settings = dc.SelectSingle('From G In APP_GlobalSettings Select G')
	structure = settings.APP_InvoiceNumberPrefixStructure
	digits = settings.APP_NumberOfInvoiceSequenceDigits
	if String.IsNullOrWhiteSpace(structure):
		fail('InvoiceNumberStructureMissing')
	if digits is None:
		fail('NumberOfInvoiceSequenceDigitsMissing')

	for selected in actionContext.InputSet or []:
		invoice = dc.SelectSingleWithParams({'Query': 'From I In APP_Invoice Where I.APP_InvoiceUuid = @Id Select I', '@Id': selected.ObjectUuid})
		if invoice is None or invoice.APP_InvoiceNumberIsSet == True:
			continue
		prefix = dc.SelectSingleWithParams({'Query': 'From G In APP_GlobalSettings Select New With { .Prefix = ' + structure + ' }', '@InvoiceDate': invoice.APP_InvoiceDate}).Prefix
		if settings.APP_RestartInvoiceSequenceOnChange == False:
			invoiceNumber = dc.SelectSingle('From N In APP_InvoiceNumber Select N')
		else:
			invoiceNumber = dc.SelectSingleWithParams({'Query': 'From N In APP_InvoiceNumber Where N.APP_InvoiceNumberPrefix = @Prefix Select N', '@Prefix': prefix})
		if invoiceNumber is None:
			invoiceNumber = dc.CreateAPP_InvoiceNumber({'APP_LatestSequenceNumber': Decimal.Zero})
		sequence = (invoiceNumber.APP_LatestSequenceNumber or Decimal.Zero) + 1
		invoiceNumber.APP_InvoiceNumberPrefix = prefix
		invoiceNumber.APP_LatestSequenceNumber = sequence
		dc.SaveObject(invoiceNumber)

		invoice.APP_InvoiceNumber = prefix + str(int(sequence)).zfill(int(digits))
		invoice.APP_InvoiceNumberIsSet = True
		dc.SaveObject(invoice)
