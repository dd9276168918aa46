# The 'Structure Invoice Number Prefix' of the global settings is an expression over @InvoiceDate
# that the automatic invoice numbering evaluates: it must be syntactically correct.
import clr
from System import DateTime, Exception, String
from System.Globalization import CultureInfo
from DaldaVia.Data.DataModel import ValidationException

def globalSettingsBeforeSave(actionContext):
	dc = actionContext.DataContext
	for settings in actionContext.InputSet:
		structure = settings.APP_InvoiceNumberPrefixStructure
		if String.IsNullOrWhiteSpace(structure):
			continue
		try:
			dc.SelectSingleWithParams({'Query': 'From G In APP_GlobalSettings Select New With { .Prefix = ' + structure + ' }', '@InvoiceDate': DateTime.Today})
		except Exception:
			key = 'Trigger.APP_GlobalSettingsBeforeSave.InvoiceNumberPrefixStructureIsIncorrect'
			raise ValidationException(key if dc.Localizer is None else dc.Localizer.GetLocalizedText(key, CultureInfo.CurrentUICulture))
