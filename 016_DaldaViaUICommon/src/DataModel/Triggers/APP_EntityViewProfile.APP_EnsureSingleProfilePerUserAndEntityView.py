# A user has at most one default profile (column layout) per list.
import clr
from System.Globalization import CultureInfo
from DaldaVia.Data.DataModel import ValidationException

def ensureSingleDefaultProfile(actionContext):
	dc = actionContext.DataContext
	for profile in actionContext.InputSet:
		if profile.APP_IsDefault != True:
			continue
		others = dc.SelectWithParams({'Query': 'From P In APP_EntityViewProfile Where P.APP_UserDetail = @User And P.APP_EntityView = @View And P.APP_IsDefault = True And P.APP_EntityViewProfileUuid <> @Id Select P',
			'@User': profile.RelationIdentifiers['UserDetail'], '@View': profile.RelationIdentifiers['EntityView'], '@Id': profile.ObjectUuid})
		if len(list(others)) > 0:
			key = 'Trigger.APP_EntityViewProfile.APP_EnsureSingleProfilePerUserAndEntityView'
			raise ValidationException(key if dc.Localizer is None else dc.Localizer.GetLocalizedText(key, CultureInfo.CurrentUICulture))
