# There is only one company (the own company on the invoices).
import clr
from System.Globalization import CultureInfo
from DaldaVia.Data.DataModel import ValidationException

def companyInsertBeforeSave(actionContext):
	dc = actionContext.DataContext
	if dc.SelectSingle('From C In APP_Company Select C') is not None:
		key = 'Trigger.APP_CompanyOnInsertBeforeSaveTrigger.OnlyOneEntryPossible'
		raise ValidationException(key if dc.Localizer is None else dc.Localizer.GetLocalizedText(key, CultureInfo.CurrentUICulture))
