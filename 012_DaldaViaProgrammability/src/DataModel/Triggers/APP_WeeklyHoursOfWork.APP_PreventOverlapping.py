# A user has at most one weekly hours of work entry for each day: an entry must not overlap
# (from its valid from to its valid until date) another entry of the same user.
import clr
from System.Globalization import CultureInfo
from DaldaVia.Data.DataModel import ValidationException

def preventOverlapping(actionContext):
	dc = actionContext.DataContext
	for entry in actionContext.InputSet:
		if entry.IsDeleted:
			continue
		overlapping = dc.SelectWithParams({'Query': 'From W In APP_WeeklyHoursOfWork Where W.APP_UserDetail = @User And W.APP_WeeklyHoursOfWorkUuid <> @Id And W.APP_ValidFrom <= @ValidUntil And W.APP_ValidUntil >= @ValidFrom Select W',
			'@User': entry.RelationIdentifiers['UserDetail'], '@Id': entry.ObjectUuid, '@ValidFrom': entry.APP_ValidFrom, '@ValidUntil': entry.APP_ValidUntil})
		if len(list(overlapping)) > 0:
			key = 'Trigger.APP_WeeklyHoursOfWork.APP_PreventOverlapping'
			raise ValidationException(key if dc.Localizer is None else dc.Localizer.GetLocalizedText(key, CultureInfo.CurrentUICulture))
