/*
 * Talks to a dashboard web API through _apiUrl, a format string whose {0} takes the method path.
 * Each mode setter rebuilds that base URL, and the last mode set wins; every call method then
 * formats it with its own method string. Asynchronous GETs and the authentication calls share one
 * completion handler, DashboardMethodCompleted. That handler uses the QueueObject passed as user
 * state to deserialize the reply into the requested type and invoke the callback. Synchronous
 * methods download or upload inline. Failures are logged and stored in CurrentException rather
 * than thrown, and HasConnectivity is updated only from asynchronous completions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using ZalroDex.Common.Models;
using ZalroDex.Common.netfx.System;
using ZalroDex.Common.Utilities;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using WPF.MVVMFramework.ViewModelLocator;
using System.Web;

namespace ZalroDex.Services.Services
{
    [ExportService(App.CurrentViewMode, typeof(ServiceInterfaces.IDashboardService))]
    public class DashboardService : ServiceInterfaces.IDashboardService
    {
        /// <summary>
        /// Travels with each asynchronous request as its user state, so the shared completion
        /// handler knows which type to deserialize into and which callback to call.
        /// </summary>
        private class QueueObject
        {
            public readonly Type T;
            public readonly Action<object> Callback;

            public QueueObject(Type T, Action<object> callback)
            {
                this.T = T;
                Callback = callback;
            }
        }

        public bool IsAdminMode
        {
            get { return _isAdminMode; }
            // Each mode setter overwrites _apiUrl, so setting one mode after another discards the
            // earlier mode's address, and setting a mode to false falls back to version 4 of
            // Dashboard. Example: true gives .../v3/DashboardAdmin/{0}. Only this setter honors
            // UseDevServer.
            set
            {
                _isAdminMode = value;
                string apiMethod = _isAdminMode ? "DashboardAdmin" : "Dashboard";
                string apiVersion = _isAdminMode ? "3" : "4";
                _apiUrl = UseDevServer ? "https://devserver.example/DashboardServer/v" + apiVersion + "/" + apiMethod + "/{0}" : ServerAddresses.Apply(ServerAddress, "https://server.example/DashboardServer/v" + apiVersion + "/" + apiMethod + "/{0}");
            }
        }

        public bool IsProducerAdminMode
        {
            get { return _isProducerAdminMode; }
            set
            {
                _isProducerAdminMode = value;
                string apiMethod = _isProducerAdminMode ? "ProducerAdmin" : "Dashboard";
                string apiVersion = _isProducerAdminMode ? "3" : "4";
                // Producer admin mode ignores UseDevServer and builds on the remote server
                // address, replaced by ServerAddress when that is set.
                _apiUrl = ServerAddresses.Apply(ServerAddress, "https://server.example/DashboardServer/v" + apiVersion + "/" + apiMethod + "/{0}");
            }
        }

        public bool IsSystemAdminMode
        {
            get { return _isSystemAdminMode; }
            set
            {
                _isSystemAdminMode = value;
                string apiMethod = _isSystemAdminMode ? "SystemAdmin" : "Dashboard";
                string apiVersion = _isSystemAdminMode ? "3" : "4";
                // System admin mode targets a local port rather than the remote server, though
                // ServerAddress, when set, still replaces it.
                _apiUrl = ServerAddresses.Apply(ServerAddress, "http://localhost:40152/v" + apiVersion + "/" + apiMethod + "/{0}");
            }
        }

        /// <summary>
        /// Read only inside the IsAdminMode setter, so it must be assigned before that setter runs
        /// to have any effect.
        /// </summary>
        public static bool UseDevServer { get; set; }

        /// <summary>
        /// When set (e.g. "http://127.0.0.1:5000/"), takes the place of the scheme, host and port of
        /// the server addresses above and of the default one, for services created or modes set
        /// afterwards; the dev server of UseDevServer stays. Null keeps the addresses as written.
        /// Starts from the ZALRODEX_SERVER_ADDRESS environment variable.
        /// </summary>
        public static string ServerAddress { get; set; } = Environment.GetEnvironmentVariable("ZALRODEX_SERVER_ADDRESS");

        private static readonly ILog Log = LogManager.GetLogger(typeof(DashboardService));
        /// <summary>
        /// Used for the request bodies of the async and sync POST methods; TypeNameHandling.All
        /// writes a $type property naming the .NET type of each serialized object.
        /// </summary>
        private readonly JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };
        /// <summary>
        /// Used only for asynchronous replies: with TypeNameHandling.None any $type in the reply is
        /// ignored and the queued type alone decides the result, while Replace swaps in new
        /// collections instead of appending to ones a constructor created.
        /// </summary>
        private readonly JsonSerializerSettings _jsonDeserializerSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };
        private bool _isAdminMode;
        private bool _isProducerAdminMode;
        private bool _isSystemAdminMode;
        /// <summary>
        /// Default endpoint before any mode is set. It is computed when the instance is
        /// constructed, so a later change to ServerAddress reaches only new instances or later mode
        /// changes.
        /// </summary>
        private string _apiUrl = ServerAddresses.Apply(ServerAddress, "https://server.example/DashboardServer/v4/Dashboard/{0}");
        /// <summary>
        /// Starts false and changes only when an asynchronous download completes; synchronous calls
        /// never touch it.
        /// </summary>
        private bool _hasConnectivity;
        public bool HasConnectivity { get { return _hasConnectivity; } }
        /// <summary>
        /// Reset to null at the start of each call, so it holds the latest failure; overlapping
        /// calls can overwrite each other's value.
        /// </summary>
        public Exception CurrentException { get; private set; }

        public DashboardService()
        {
            // Reads the logging configuration from a file in the working directory on every
            // construction.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.exe.log4net"));
            // ServicePointManager is process-wide, so this handler and the TLS 1.2 setting apply
            // to every HTTP request in the process, and each new instance subscribes the handler
            // once more.
            ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        public void AuthenticateUser(string companyId, string userName, string password, string operationsVersion, DateTime operationsReleaseDate, string operatingSystem, Action<object> callback)
        {
            var client = new CustomWebClient();
            client.Encoding = new UTF8Encoding();
            using (client)
            {
                client.DownloadStringCompleted += DashboardMethodCompleted;

                client.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                // The pipe-joined fields are UTF-8 encoded, Base64 encoded and then URL-encoded,
                // which turns '+', '/' and '=' into %2b, %2f and %3d. Example: "a|b" becomes
                // "YXxi".
                var credentials = $"{companyId}|{userName}|{password}|{operationsVersion}|{operationsReleaseDate.ToEpochTime()}|{operatingSystem}";
                var byteCredentials = Encoding.UTF8.GetBytes(credentials);
                var encodedCredentials = HttpUtility.UrlEncode(Convert.ToBase64String(byteCredentials));
                client.Headers.Add(HttpRequestHeader.Authorization, encodedCredentials);

                var queObject = new QueueObject(typeof(User), callback);

                var uri = new Uri(string.Format(_apiUrl, "AuthenticateUser2"), UriKind.Absolute);
                // Returns at once. DashboardMethodCompleted later deserializes the reply into a
                // User and passes it to callback; on a network error the callback is not called.
                client.DownloadStringAsync(uri, queObject);
            }
        }

        public void AuthenticateProducerUser(string producerId, string userName, string password, string operationsVersion, DateTime operationsReleaseDate, Action<object> callback)
        {
            var client = new CustomWebClient();
            client.Encoding = new UTF8Encoding();
            using (client)
            {
                client.DownloadStringCompleted += DashboardMethodCompleted;

                client.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                // Unlike AuthenticateUser, the pipe-joined credentials go into the header as
                // written, without Base64 or URL encoding, and the request targets
                // AuthenticateUser rather than AuthenticateUser2.
                client.Headers.Add(HttpRequestHeader.Authorization, $"{producerId}|{userName}|{password}|{operationsVersion}|{operationsReleaseDate.ToEpochTime()}");

                var queObject = new QueueObject(typeof(ProducerUser), callback);

                var uri = new Uri(string.Format(_apiUrl, "AuthenticateUser"), UriKind.Absolute);
                client.DownloadStringAsync(uri, queObject);
            }
        }

        public void ChangePassword(string companyId, string userName, string oldPassword, string newPassword, Action<object> callback)
        {
            var client = new CustomWebClient();
            client.Encoding = new UTF8Encoding();
            using (client)
            {
                // The header carries the old credentials in the same Base64 and URL-encoded form
                // as AuthenticateUser.
                string credentials = string.Format("{0}|{1}|{2}", companyId, userName, oldPassword);
                byte[] byteCredentials = Encoding.UTF8.GetBytes(credentials);
                string encodedCredentials = HttpUtility.UrlEncode(Convert.ToBase64String(byteCredentials));

                client.DownloadStringCompleted += DashboardMethodCompleted;
                client.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                client.Headers.Add(HttpRequestHeader.Authorization, encodedCredentials);

                // The reply is deserialized as a bool.
                var queObject = new QueueObject(typeof(bool), callback);

                // The new password travels URL-encoded in the path; for example "new+pass" gives
                // ChangePassword2/new%2bpass.
                var uri = new Uri(string.Format(_apiUrl, string.Format("ChangePassword2/{0}", HttpUtility.UrlEncode(newPassword))), UriKind.Absolute);
                client.DownloadStringAsync(uri, queObject);
            }
        }

        public void CallDashboardGetMethod(string methodString, Type T, Action<object> callback, string queryString = "")
        {
            Log.Debug("Calling Get Method: " + methodString);
            try
            {
                CurrentException = null;
                var queueObject = new QueueObject(T, callback);
                var dashboardClient = new CustomWebClient();
                dashboardClient.Encoding = new UTF8Encoding();
                using (dashboardClient)
                {
                    dashboardClient.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    dashboardClient.Headers.Add(HttpRequestHeader.Accept, "application/json");
                    dashboardClient.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                    dashboardClient.DownloadStringCompleted += DashboardMethodCompleted;

                    // UrlEncode escapes '/' as lowercase %2f, and Replace turns it back so a
                    // method string can name a multi-segment path while other characters stay
                    // encoded. Example: "Orders/Open Items" becomes "Orders%2fOpen+Items" and then
                    // "Orders/Open+Items". The query string is appended as given, without
                    // encoding, and only when it is non-empty.
                    var uri = new Uri(string.Format(_apiUrl, HttpUtility.UrlEncode(methodString).Replace("%2f","/")) + (!string.IsNullOrEmpty(queryString) ? "?" + queryString : ""), UriKind.Absolute);
                    dashboardClient.DownloadStringAsync(uri, queueObject);
                }
            }
            catch (Exception ex)
            {
                // Only exceptions raised while building or starting the request end up here;
                // failures of the download itself surface in DashboardMethodCompleted.
                CurrentException = ex;
                Log.Error("Exception while performing GET method", ex);
            }
        }

        public void CallDashboardGetMethodSync(string methodString, Type T, Action<object> callback)
        {
            Log.Debug("Calling Get Method: " + methodString);
            try
            {
                CurrentException = null;
                var dashboardClient = new CustomWebClient();
                dashboardClient.Encoding = new UTF8Encoding();
                using (dashboardClient)
                {
                    // Unlike the async GET, the method string is inserted without URL encoding,
                    // and no query string is supported.
                    var uri = new Uri(string.Format(_apiUrl, methodString), UriKind.Absolute);
                    dashboardClient.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    dashboardClient.Headers.Add(HttpRequestHeader.Accept, "application/json");
                    dashboardClient.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                    var dashboardMethodResult = dashboardClient.DownloadString(uri);
                    // Adds the response's character count to the transfer total.
                    ByteTransferTotal.AddBytes(dashboardMethodResult.Length, 1);
                    // Deserialized with Json.NET defaults rather than _jsonDeserializerSettings.
                    // If the download or the parsing throws, callback is never called and the
                    // error is left in CurrentException.
                    var callbackObject = JsonConvert.DeserializeObject(dashboardMethodResult, T);
                    Log.Debug("Completed Dashboard Download Method Sync Call");
                    callback(callbackObject);
                }
            }
            catch (Exception ex)
            {
                CurrentException = ex;
                Log.Error("Exception while performing GET method", ex);
            }

        }

        /// <summary>
        /// The method contains no await, so the download runs synchronously on the caller's thread
        /// and the returned task is already complete. The result is null on any failure, which
        /// callers cannot tell apart from a reply that deserialized to null.
        /// </summary>
        public async Task<object> DashboardGetMethodAsync(string methodString, Type T)
        {
            try
            {
                CurrentException = null;
                var dashboardClient = new CustomWebClient();
                dashboardClient.Encoding = new UTF8Encoding();
                using (dashboardClient)
                {
                    var uri = new Uri(string.Format(_apiUrl, methodString), UriKind.Absolute);
                    dashboardClient.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    dashboardClient.Headers.Add(HttpRequestHeader.Accept, "application/json");
                    dashboardClient.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                    var dashboardMethodResult = dashboardClient.DownloadString(uri);
                    ByteTransferTotal.AddBytes(dashboardMethodResult.Length, 1);
                    var callbackObject = JsonConvert.DeserializeObject(dashboardMethodResult, T);
                    Log.Debug("Completed Dashboard Download Method Sync Call");
                    return callbackObject;
                }
            }
            catch (Exception ex)
            {
                CurrentException = ex;
                Log.Error("Exception while performing GET method", ex);
            }
            return null;
        }

        public void CallDashboardPostMethod(string methodString, object objectToSend)
        {
            try
            {
                CurrentException = null;
                Log.Debug("Calling Post Method: " + methodString);
                var dashboardClient = new CustomWebClient();
                dashboardClient.Encoding = new UTF8Encoding();
                using (dashboardClient)
                {
                    dashboardClient.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    dashboardClient.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                    var uri = new Uri(string.Format(_apiUrl, methodString), UriKind.Absolute);
                    var jsonObject = JsonConvert.SerializeObject(objectToSend, _jsonSerializerSettings);
                    // Starts the upload without waiting and attaches no completion handler, so a
                    // failure after the request starts is neither logged nor stored in
                    // CurrentException.
                    dashboardClient.UploadStringAsync(uri, jsonObject);
                }
            }
            catch (Exception ex)
            {
                CurrentException = ex;
                Log.Error("Exception while performing POST async method", ex);
            }
        }

        public bool CallDashboardPostMethodSync(string methodString, object objectToSend)
        {
            try
            {
                CurrentException = null;
                Log.Debug("Calling Post Method Sync: " + methodString);
                var dashboardClient = new CustomWebClient();
                dashboardClient.Encoding = new UTF8Encoding();
                using (dashboardClient)
                {
                    dashboardClient.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    dashboardClient.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                    var uri = new Uri(string.Format(_apiUrl, methodString), UriKind.Absolute);
	                string jsonObject = JsonConvert.SerializeObject(objectToSend, _jsonSerializerSettings);
                    // The response body is not examined; true means only that the upload finished
                    // without an exception.
                    var responseString = dashboardClient.UploadString(uri, jsonObject);
                    return true;
                }
            }
            catch (Exception ex)
            {
                CurrentException = ex;
                Log.Error("Exception while performing POST sync method", ex);
                return false;
            }
        }

        public void CallDashboardDeleteMethod(string methodString)
        {
            try
            {
                CurrentException = null;
                Log.Debug("Calling Delete Method: " + methodString);
                var dashboardClient = new CustomWebClient();
                dashboardClient.Encoding = new UTF8Encoding();
                using (dashboardClient)
                {
                    dashboardClient.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    dashboardClient.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                    var uri = new Uri(string.Format(_apiUrl, methodString), UriKind.Absolute);
                    // Sends a DELETE with an empty body without waiting; as with the async POST, a
                    // failure after the request starts goes unreported.
                    dashboardClient.UploadStringAsync(uri, "DELETE", string.Empty);
                }
            }
            catch (Exception ex)
            {
                CurrentException = ex;
                Log.Error("Exception while performing DELETE method", ex);
            }
        }

        public bool CallDashboardDeleteMethodSync(string methodString, object objectToSend)
        {
            try
            {
                CurrentException = null;
                Log.Debug("Calling Delete Method sync: " + methodString);
                var dashboardClient = new CustomWebClient();
                dashboardClient.Encoding = new UTF8Encoding();
                using (dashboardClient)
                {
                    dashboardClient.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    dashboardClient.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                    var uri = new Uri(string.Format(_apiUrl, methodString), UriKind.Absolute);
                    // Serialized with default settings, so unlike the POST methods this body
                    // carries no $type properties.
                    string jsonObject = JsonConvert.SerializeObject(objectToSend);
                    var responseString = dashboardClient.UploadString(uri, "DELETE", jsonObject);
                    return true;
                }
            }
            catch (Exception ex)
            {
                CurrentException = ex;
                Log.Error("Exception while performing DELETE method sync", ex);
                return false;
            }
        }

        private void DashboardMethodCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    // do not set CurrentException as a method can not return nothing
                    Log.Error("Server Error while executing dashboard method: " + e.Error);
                    // The callback is not invoked here, so a caller waiting on it receives no
                    // signal of the failure.
                    _hasConnectivity = false;
                }
                else
                {
                    _hasConnectivity = true;
                    // A completion without user state marks connectivity as true but discards the
                    // reply.
                    if (e.UserState != null)
                    {
                        var queueObject = (QueueObject)e.UserState;
                        var callback = queueObject.Callback;
                        var type = queueObject.T;
                        ByteTransferTotal.AddBytes(e.Result.Length, 1);
                        var obj = JsonConvert.DeserializeObject(e.Result, type, _jsonDeserializerSettings);
                        Log.Debug("Completed Dashboard Download Method Call");
                        callback(obj);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached by malformed JSON, by a reply that cannot convert to the queued type, or
                // by an exception thrown from the callback itself.
                CurrentException = ex;
                Log.Error("Exception while completing download method", ex);
            }
        }

        private static bool ValidateRemoteCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors)
        {
            // Accepts a certificate only when the default chain and name checks report no errors.
            return policyErrors == SslPolicyErrors.None;
        }
    }
}
