# Guards the master data of the users: users are never deleted, only tenant admins change the
# master data ('Enabled', 'Tenant Admin', first name, last name and user name), users do not disable
# themselves or drop their own tenant admin flag, and user names are valid and unique.
import clr
from System import String
from System.Globalization import CultureInfo
from DaldaVia.Data.DataModel import ValidationException

def provision(actionContext):
	dc = actionContext.DataContext

	def fail(reason):
		key = 'Trigger.APP_UserDetail.APP_UserProvisioning.' + reason
		raise ValidationException(key if dc.Localizer is None else dc.Localizer.GetLocalizedText(key, CultureInfo.CurrentUICulture))

	if dc.IsSystemMode:
		return

	current = dc.Environment.CurrentUser
	isTenantAdmin = current is not None and current.APP_IsTenantAdmin == True
	for user in actionContext.InputSet:
		if user.IsDeleted:
			fail('DeleteForbidden')

		username = user.APP_Username
		if String.IsNullOrWhiteSpace(username) or ' ' in username:
			fail('InvalidUsername')

		others = dc.SelectWithParams({'Query': 'From U In APP_UserDetail Where U.APP_Username = @Username And U.APP_UserDetailUuid <> @Id Select U', '@Username': username, '@Id': user.ObjectUuid})
		if len(list(others)) > 0:
			fail('DuplicateUsername')

		stored = None if user.IsNew else dc.SelectSingleWithParams({'Query': 'From U In APP_UserDetail Where U.APP_UserDetailUuid = @Id Select U', '@Id': user.ObjectUuid})
		masterData = ['APP_IsEnabled', 'APP_IsTenantAdmin', 'APP_Firstname', 'APP_Lastname', 'APP_Username']
		if not isTenantAdmin and (stored is None or any(getattr(stored, name) != getattr(user, name) for name in masterData)):
			fail('NoTenantAdmin')

		if current is not None and user.ObjectUuid == current.ObjectUuid and (user.APP_IsEnabled == False or (current.APP_IsTenantAdmin == True and user.APP_IsTenantAdmin != True)):
			fail('NoSelfDisable')
