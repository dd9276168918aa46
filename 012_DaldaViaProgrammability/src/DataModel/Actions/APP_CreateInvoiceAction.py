# Creates an outgoing invoice from time sheet entries of one project: the entries' hours per task
# and hourly rate become invoice items of the article 'serviceTime', their journey distances one item
# of the article 'travelCosts' (no items when a deviating revenue is given), and each entry is
# marked as billed with the hourly rate it was billed at.
import clr
from System import DateTime, Decimal, String
from System.Globalization import CultureInfo
from DaldaVia.Data.DataModel import ValidationException

def createInvoice(actionContext):
	dc = actionContext.DataContext

	def member(entityObject, name):
		return None if entityObject is None else getattr(entityObject, name)
	parameter = actionContext.Parameter

	def fail(key, *args):
		text = 'Action.APP_CreateInvoiceAction.' + key
		if dc.Localizer is not None:
			text = dc.Localizer.GetLocalizedText(text, CultureInfo.CurrentUICulture)
		raise ValidationException(String.Format(text, *args))

	def single(query, **parameters):
		arguments = {'Query': query}
		for name in parameters:
			arguments['@' + name] = parameters[name]
		return dc.SelectSingleWithParams(arguments)

	def create(entityName, values):
		entityObject = getattr(dc, 'Create' + entityName)(values)
		dc.SaveObject(entityObject)
		return entityObject

	def value(name):
		return None if parameter is None else getattr(parameter, name)

	timesheets = []
	for selected in actionContext.InputSet:
		timesheet = single('From T In APP_Timesheet.Include(\'Project\').Include(\'Task\') Where T.APP_TimesheetUuid = @Id Select T', Id=selected.ObjectUuid)
		if timesheet.APP_Project is None:
			fail('NoProjectAssigned')
		if timesheet.RelationIdentifiers['Invoice'] is not None:
			fail('AlreadyBilled')
		timesheets.append(timesheet)

	if len(set(t.APP_Project.ObjectUuid for t in timesheets)) != 1:
		fail('ProjectsNotEqual')

	project = single('From P In APP_Project.Include(\'Customer\') Where P.APP_ProjectUuid = @Id Select P', Id=timesheets[0].APP_Project.ObjectUuid)
	if project is None:
		fail('ProjectNotFound')

	billable = [t for t in timesheets if t.APP_Billable == True]
	for timesheet in billable:
		if timesheet.APP_HourlyRateActual is None:
			if timesheet.APP_Task is None:
				fail('NoProjectOrTaskAssigned', timesheet.APP_Description)
			fail('HourlyRateIsMissing')

	company = single('From C In APP_Company Select C')
	if company is None or company.RelationIdentifiers['Country'] is None:
		fail('CountryOfCompanyIsMissing')

	service = single('From A In APP_Article.Include(\'Unit\') Where A.APP_Code = \'serviceTime\' Select A')
	if service is None:
		fail('ServiceArticleNotFound')
	journeys = [t for t in billable if (t.APP_JourneyDistance or Decimal.Zero) > Decimal.Zero]
	travel = single('From A In APP_Article.Include(\'Unit\') Where A.APP_Code = \'travelCosts\' Select A')
	if journeys and travel is None:
		fail('TravelCostsArticleNotFound')

	customer = project.APP_Customer
	deviatingRevenue = value('APP_DeviatingRevenue')
	invoice = create('APP_Invoice', {
		'APP_Project': project,
		'APP_InvoiceDate': value('APP_InvoiceDate') or DateTime.Today,
		'APP_InvoiceNumber': value('APP_InvoiceNumber'),
		'APP_InvoiceNumberIsSet': value('APP_InvoiceNumberIsSet') == True,
		'APP_Description': value('APP_InvoiceDescription'),
		'APP_DeviatingRevenue': deviatingRevenue,
		'APP_ServiceStartDate': value('APP_ServiceStartDate') or min(t.APP_BeginTime for t in timesheets).Date,
		'APP_ServiceEndDate': value('APP_ServiceEndDate') or max(t.APP_EndTime for t in timesheets).Date,
		'APP_PaymentTarget': project.APP_PaymentTarget if project.APP_PaymentTarget is not None else member(customer, 'APP_PaymentTarget'),
		'APP_InvoiceFAO': project.APP_InvoiceFAOActual,
		'APP_Street': member(customer, 'APP_Street'),
		'APP_ZipCode': member(customer, 'APP_ZipCode'),
		'APP_Town': member(customer, 'APP_Town'),
		'APP_Country': None if customer is None else customer.RelationIdentifiers['Country']})

	if deviatingRevenue is None:
		items = {}
		for timesheet in billable:
			key = (timesheet.RelationIdentifiers['Task'], timesheet.APP_HourlyRateActual)
			items.setdefault(key, []).append(timesheet)
		for (task, rate), entries in items.items():
			description = service.APP_ArticleDescription if entries[0].APP_Task is None else entries[0].APP_Task.APP_CodeAndDescription
			create('APP_InvoiceDetail', {'APP_Invoice': invoice, 'APP_Task': entries[0].APP_Task, 'APP_Unit': service.APP_Unit, 'APP_Description': description,
				'APP_Quantity': sum((t.APP_DurationInHours for t in entries), Decimal.Zero), 'APP_Price': rate, 'APP_VatRate': service.APP_VatRate})
		if journeys:
			create('APP_InvoiceDetail', {'APP_Invoice': invoice, 'APP_Unit': travel.APP_Unit, 'APP_Description': travel.APP_ArticleDescription,
				'APP_Quantity': sum((t.APP_JourneyDistance for t in journeys), Decimal.Zero), 'APP_Price': travel.APP_Price, 'APP_VatRate': travel.APP_VatRate})

	for timesheet in timesheets:
		timesheet.APP_Invoice = invoice
		timesheet.APP_HourlyRateBilled = timesheet.APP_HourlyRateActual
		dc.SaveObject(timesheet)
