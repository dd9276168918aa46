/*
 * Immutable outcome of an account configuration run, set once through the constructor and
 * read-only afterwards.
 */
namespace DaldaVia.UI.Shell
{
	public class AccountConfigurationResult
	{
		public bool UserPasswordValid { get; private set; }
		public bool RanToCompletion { get; private set; }
		public bool Failed { get; private set; }
		public bool RequestApplicationShutdown { get; private set; }

		public AccountConfigurationResult(bool credentialsValid, bool ranToCompletion, bool failed, bool requestApplicationShutdown)
		{
			// The credentialsValid argument is what UserPasswordValid reports.
			UserPasswordValid = credentialsValid;
			RanToCompletion = ranToCompletion;
			Failed = failed;
			RequestApplicationShutdown = requestApplicationShutdown;
		}
	}
}
