/*
 * Gives script in a hosted WebBrowser page a COM-visible object with calls into the application.
 * It can fetch a token from a web service using the application's service credentials, write
 * persistent WinINet cookies, and open an entity's page dialog. The dialog's outcome goes back to
 * the page as a call to one of two script functions, made on the stored dispatcher.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Threading;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.Windows.Controls.Dialogs;

namespace DaldaVia.Windows.Controls
{
    [ComVisibleAttribute(true)]
    public class WebBrowserScriptInterface
    {
        /// <summary>
        /// InternetSetCookie from WinINet, the cookie store used by the WebBrowser control; it
        /// returns false on failure.
        /// </summary>
        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool InternetSetCookie(string lpszUrlName, string lpszCookieName, string lpszCookieData);

        public WebBrowserScriptInterface(System.Windows.Controls.WebBrowser webBrowser, DataContextConnection dataContextConnection, Dispatcher dispatcher)
        {
            WebBrowser = webBrowser;
            DataContextConnection = dataContextConnection;
            Loaded = false;
            Dispatcher = dispatcher;
        }

        public DataContextConnection DataContextConnection { get; set; }

        public System.Windows.Controls.WebBrowser WebBrowser { get; set; }

        public Dispatcher Dispatcher { get; set; }

        public bool Loaded { get; set; }

        /// <summary>
        /// Blocks the calling thread until the download finishes and returns the response body
        /// unchanged. A failed request throws WebException to the caller.
        /// </summary>
        public string GetBearerToken()
        {             
            string url = "https://apipreview.service.example/token";          

            String response = null;
            using (System.Net.WebClient wc = new System.Net.WebClient())
            {
                wc.Credentials = new System.Net.NetworkCredential(DaldaViaApplication.Current.ApplicationSettings.ServiceUser, DaldaViaApplication.Current.ApplicationSettings.ServicePassword);
                response = wc.DownloadString(url);
            }
            return response;
        }

        public void SetCookie(string url, string name, string data)
        {
            // Without an expires attribute, WinINet keeps the cookie for the session only. The "R"
            // format writes the RFC 1123 form, three months ahead in UTC.
            InternetSetCookie(url, name, data + "; expires = " + DateTime.UtcNow.AddMonths(3).ToString("R"));
        }

        public void ShowFormEvent(string entityObjectName, string uuid)
        {
            // new Guid throws on a string that is not a GUID, before any dialog opens.
            EntityObject entity = this.DataContextConnection.DataContext.GetObjectByUuid(new Guid(uuid));

            BaseDaldaViaPageDialog.ShowPage(entity, (response, windowPreviewClosedEventArgs) =>
            {
                // WebBrowser belongs to the dispatcher's thread, so the reaction to the dialog is
                // queued there.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (response == ShowFormEventResponse.Ok)
                        {
                            WebBrowser.InvokeScript("reloadData", entityObjectName, entity.ObjectUuid.ToString());
                        }
                        else
                        {
                            WebBrowser.InvokeScript("enableWindow");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Script failures, such as a function missing from the page, are logged
                        // together with their inner exceptions and shown to the user instead of
                        // being propagated.
                        string errorMessage = string.Empty;
                        Exception current = ex;
                        while (current != null)
                        {
                            errorMessage += current.ToString();
                            current = current.InnerException;
                        }

                        Logger.Write(LogLevel.Warning, "Could not invoke script: " + errorMessage);

                        ErrorDialog.ShowErrorMessage(ex);
                    }
                }));
            });
        }
    }
}
