# Renders the invoice document of outgoing invoices as a PDF file with the report APP_InvoiceReport:
# one row per invoice item with the invoice, the customer address and the own company.
import clr
clr.AddReference('System.Data')
clr.AddReference('DaldaVia.Windows.Controls.Reporting')
from System import Array, DateTime, DBNull, Decimal, String
from System.Data import DataSet, DataTable
from System.Text import Encoding
from DaldaVia.Data.DataModel.Actions import FileActionResult
from DaldaVia.Windows.Controls.Reporting import ReportHelper

def createInvoiceReport(actionContext):
	dc = actionContext.DataContext

	def member(entityObject, name):
		return None if entityObject is None else getattr(entityObject, name)
	report = dc.SelectSingle('From R In APP_EntityViewReport Where R.APP_EntityViewReportName = \'APP_InvoiceReport\' Select R')
	company = dc.SelectSingle('From C In APP_Company Select C')
	columns = [('InvoiceNumber', String), ('InvoiceDate', DateTime), ('Description', String), ('InvoiceFAO', String), ('CustomerName', String), ('Street', String), ('ZipCode', String), ('Town', String),
		('CompanyName', String), ('Position', Decimal), ('ItemDescription', String), ('Quantity', Decimal), ('Unit', String), ('Price', Decimal), ('VatRate', Decimal), ('PriceSum', Decimal), ('PriceSumVat', Decimal),
		('Revenue', Decimal), ('GrossRevenue', Decimal)]
	table = DataTable('InvoiceReport')
	for name, type in columns:
		table.Columns.Add(name, clr.GetClrType(type))

	def add(row):
		table.Rows.Add(Array[object]([DBNull.Value if value is None else value for value in row]))

	numbers = []
	for selected in actionContext.InputSet:
		invoice = dc.SelectSingleWithParams({'Query': 'From I In APP_Invoice.Include(\'Project.Customer\') Where I.APP_InvoiceUuid = @Id Select I', '@Id': selected.ObjectUuid})
		customer = member(invoice.APP_Project, 'APP_Customer')
		numbers.append(invoice.APP_InvoiceNumber)
		head = [invoice.APP_InvoiceNumber, invoice.APP_InvoiceDate, invoice.APP_Description, invoice.APP_InvoiceFAO, member(customer, 'APP_CompanyName'),
			invoice.APP_Street, invoice.APP_ZipCode, invoice.APP_Town, member(company, 'APP_CompanyName')]
		totals = [invoice.APP_ReadOnlyRevenue, invoice.APP_GrossRevenue]
		details = list(dc.SelectWithParams({'Query': 'From D In APP_InvoiceDetail.Include(\'Unit\') Where D.APP_Invoice = @Id Order By D.APP_InvoiceDetailPosition Select D', '@Id': selected.ObjectUuid}))
		for detail in details:
			unit = detail.APP_Unit
			add(head + [detail.APP_InvoiceDetailPosition, detail.APP_Description, detail.APP_Quantity, member(unit, 'APP_Code'), detail.APP_Price, detail.APP_VatRate, detail.APP_PriceSum, detail.APP_PriceSumVat] + totals)
		if not details:
			add(head + [None] * 8 + totals)

	data = DataSet()
	data.Tables.Add(table)
	content = ReportHelper().RenderReport('PDF', Encoding.UTF8.GetString(report.APP_ReportDefinition), data)
	name = numbers[0] if len(numbers) == 1 and numbers[0] else 'Invoices'
	actionContext.ActionResult = FileActionResult(ContentType='application/pdf', FileDownloadName=name + '.pdf', FileContents=content)
