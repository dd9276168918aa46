# The default articles ('serviceTime' and 'travelCosts', which the invoice creation uses) are
# neither deleted nor given another code.
import clr
from System.Globalization import CultureInfo
from DaldaVia.Data.DataModel import ValidationException

def preventChangeDeleteDefault(actionContext):
	dc = actionContext.DataContext

	def fail(key):
		key = 'Trigger.APP_Article.APP_PreventChangeDeleteDefault.' + key
		raise ValidationException(key if dc.Localizer is None else dc.Localizer.GetLocalizedText(key, CultureInfo.CurrentUICulture))

	for article in actionContext.InputSet:
		stored = dc.SelectSingleWithParams({'Query': 'From A In APP_Article Where A.APP_ArticleUuid = @Id Select A', '@Id': article.ObjectUuid})
		if stored is None or stored.APP_Code not in ['serviceTime', 'travelCosts']:
			continue
		if article.IsDeleted:
			fail('DeleteNotAllowed')
		if article.APP_Code != stored.APP_Code:
			fail('ChangeOfCodeNotAllowed')
