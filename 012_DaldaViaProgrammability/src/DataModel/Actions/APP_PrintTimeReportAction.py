# Prints the time report (report APP_TimeReport) of users for a period, as PDF or as Excel file:
# one row per time sheet entry of the users between the start and the end date.
import clr
clr.AddReference('System.Data')
clr.AddReference('DaldaVia.Windows.Controls.Reporting')
from System import Array, DateTime, DBNull, Decimal, String
from System.Data import DataSet, DataTable
from System.Text import Encoding
from DaldaVia.Data.DataModel.Actions import FileActionResult
from DaldaVia.Windows.Controls.Reporting import ReportHelper

def printTimeReport(actionContext):
	dc = actionContext.DataContext

	def member(entityObject, name):
		return None if entityObject is None else getattr(entityObject, name)
	begin = actionContext.Parameter.APP_StartDate
	end = actionContext.Parameter.APP_EndDate
	isPdf = actionContext.Parameter.APP_IsPdf != False
	report = dc.SelectSingle('From R In APP_EntityViewReport Where R.APP_EntityViewReportName = \'APP_TimeReport\' Select R')
	columns = [('User', String), ('Date', DateTime), ('BeginTime', DateTime), ('EndTime', DateTime), ('DurationInHours', Decimal), ('Customer', String), ('Project', String), ('Task', String), ('Location', String), ('Description', String)]
	table = DataTable('TimeReport')
	for name, type in columns:
		table.Columns.Add(name, clr.GetClrType(type))

	for user in actionContext.InputSet:
		query = 'From T In APP_Timesheet.Include(\'UserDetail\').Include(\'Project.Customer\').Include(\'Task\') Where T.APP_UserDetail = @User And T.APP_BeginTime >= @Begin And T.APP_BeginTime < @End Order By T.APP_BeginTime Select T'
		for t in dc.SelectWithParams({'Query': query, '@User': user.ObjectUuid, '@Begin': begin, '@End': end.AddDays(1)}):
			project = t.APP_Project
			customer = member(project, 'APP_Customer')
			row = [t.APP_UserDetail.APP_Fullname, t.APP_DateActual, t.APP_BeginTime, t.APP_EndTime, t.APP_DurationInHours,
				member(customer, 'APP_Code'), member(project, 'APP_Code'), member(t.APP_Task, 'APP_Code'), t.APP_Location, t.APP_Description]
			table.Rows.Add(Array[object]([DBNull.Value if value is None else value for value in row]))

	data = DataSet()
	data.Tables.Add(table)
	content = ReportHelper().RenderReport('PDF' if isPdf else 'EXCELOPENXML', Encoding.UTF8.GetString(report.APP_ReportDefinition), data)
	actionContext.ActionResult = FileActionResult(ContentType='application/pdf' if isPdf else 'application/vnd.openxmlformats-officedocument.spreadsheetml.sheet',
		FileDownloadName='TimeReport' + ('.pdf' if isPdf else '.xlsx'), FileContents=content)
