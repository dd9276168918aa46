# A formatting profile without a key figure expression keeps no key figure settings: its format
# pattern is cleared and the key figure is neither shown in percent nor based on the planned hours.
import clr
from System import String

def formattingProfileBeforeSave(actionContext):
	for profile in actionContext.InputSet:
		if profile.IsDeleted or not String.IsNullOrWhiteSpace(profile.APP_KeyFigureExpression):
			continue
		profile.APP_KeyFigureFormatPattern = None
		profile.APP_ShowKeyFigureInPercent = False
		profile.APP_UsePlannedHoursOfWorkAsBaseForKeyFigure = False
