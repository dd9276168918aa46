/*
 * Trigger methods for global settings. PreventInsertOrDelete always throws a ValidationException,
 * and its message is read in the current user's culture when one is set. RefreshEnvironment
 * reloads the data context's environment and logs any failure instead of rethrowing it.
 */
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Common;
using System.Threading;
using System.Globalization;
using ExecutionContext = DaldaVia.Data.DataModel.Actions.ExecutionContext;

namespace DaldaVia.UI.Common.DataModel.Trigger
{
	[ModelEntityTrigger]
	public static class GlobalSettings
	{
		[TriggerMethod]
		public static void PreventInsertOrDelete(ExecutionContext context)
		{
			// The caller's UI culture is kept here and restored in the finally block, so the
			// thread does not stay in the user's culture after the exception leaves.
			CultureInfo previousUICulture = Thread.CurrentThread.CurrentUICulture;
			// only works when client connected
			try {
				// Each link of the chain is checked for null. Any other error, such as an unknown
				// culture name, is swallowed by the empty catch, and the message then uses the
				// thread's existing culture.
				if (context != null && context.DataContext != null &&
					context.DataContext.Environment != null && context.DataContext.Environment.CurrentUser != null) {
					Data.EntityObject cultureInfo = context.DataContext.Environment.CurrentUser.GetMember("APP_CultureInfo") as Data.EntityObject;
					if (cultureInfo != null) {
						// override Culture for Message
						Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(cultureInfo.GetMember("APP_CultureInfoName").ToString());
					}
				}
			} catch {
			}
			try {
				// The resource text is read while the user's culture is in effect, so the message
				// is localized for that user.
				throw new ValidationException(DaldaVia.UI.Common.Properties.Resources.GlobalSettings_OnlyOneRecord);
			} finally {
				Thread.CurrentThread.CurrentUICulture = previousUICulture;
			}
		}

		[TriggerMethod]
		public static void RefreshEnvironment(ExecutionContext context)
		{
			try {
				context.DataContext.RefreshEnvironment();
			} catch (System.Exception ex) {
				// The error is written to the log and not rethrown, so a failed refresh does not
				// surface to the trigger's caller.
				Logger.Write(LogLevel.Error, "RefreshEnvironment failed: {0}\r\n{1}", ex.Message, ex.StackTrace);
			}
		}
	}
}
