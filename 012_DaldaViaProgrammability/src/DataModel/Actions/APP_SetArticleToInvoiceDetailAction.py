# Takes the description, price, VAT rate and unit of an article into one invoice item.
import clr
from System.Globalization import CultureInfo
from DaldaVia.Data.DataModel import ValidationException

def setArticleToInvoiceDetail(actionContext):
	dc = actionContext.DataContext

	def fail(key):
		key = 'Action.APP_SetArticleToInvoiceDetailAction.' + key
		raise ValidationException(key if dc.Localizer is None else dc.Localizer.GetLocalizedText(key, CultureInfo.CurrentUICulture))

	details = list(actionContext.InputSet)
	if len(details) != 1:
		fail('OnlyOneEntryPossible')
	article = dc.SelectSingleWithParams({'Query': 'From A In APP_Article Where A.APP_ArticleUuid = @Id Select A', '@Id': actionContext.Parameter.RelationIdentifiers['Article']})
	if article is None:
		fail('NoArticleLoaded')

	detail = dc.SelectSingleWithParams({'Query': 'From D In APP_InvoiceDetail Where D.APP_InvoiceDetailUuid = @Id Select D', '@Id': details[0].ObjectUuid})
	detail.APP_Description = article.APP_ArticleDescription
	detail.APP_Price = article.APP_Price
	detail.APP_VatRate = article.APP_VatRate
	detail.APP_Unit = article.RelationIdentifiers['Unit']
	dc.SaveObject(detail)
