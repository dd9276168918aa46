# Assigns time sheet entries of the invoice's project to an existing outgoing invoice and marks
# them as billed at their current hourly rate. The invoice items are left as they are.
import clr
from System.Globalization import CultureInfo
from DaldaVia.Data.DataModel import ValidationException

def assignTimesheetToInvoice(actionContext):
	dc = actionContext.DataContext

	def text(key):
		key = 'Action.APP_AssignTimesheetToInvoiceAction.' + key
		return key if dc.Localizer is None else dc.Localizer.GetLocalizedText(key, CultureInfo.CurrentUICulture)

	invoice = dc.SelectSingleWithParams({'Query': 'From I In APP_Invoice Where I.APP_InvoiceUuid = @Id Select I', '@Id': actionContext.Parameter.RelationIdentifiers['Invoice']})
	timesheets = [dc.SelectSingleWithParams({'Query': 'From T In APP_Timesheet Where T.APP_TimesheetUuid = @Id Select T', '@Id': t.ObjectUuid}) for t in actionContext.InputSet]
	if invoice is None or any(t.RelationIdentifiers['Project'] is None or t.RelationIdentifiers['Project'] != invoice.RelationIdentifiers['Project'] for t in timesheets):
		raise ValidationException(text('WrongOrNoProjectAssigned'))

	for timesheet in timesheets:
		timesheet.APP_Invoice = invoice
		timesheet.APP_HourlyRateBilled = timesheet.APP_HourlyRateActual
		dc.SaveObject(timesheet)
	print(text('NoChangeOfInvoiceDetails'))
