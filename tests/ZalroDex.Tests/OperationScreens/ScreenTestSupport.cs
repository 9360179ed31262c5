/*
 * Test doubles for the operation screens, typed against the screens assembly via the extern alias.
 * RecordingDashboard answers GETs synchronously from a preset table and records posts and deletes.
 * MessageListener records mediator messages by name. Session puts a bartender and store into the
 * screens' local state. Tests must fill Answers before a screen issues a GET, or the lookup
 * throws.
 */
extern alias screens;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WPF.MVVMFramework.Services.CommonServices;
using ZalroDex.Common.Models;
using IDashboardService = screens::ZalroDex.Services.ServiceInterfaces.IDashboardService;
using CurrentLocalState = screens::ZalroDex.Operation.LocalState.CurrentLocalState;

namespace ZalroDex.Tests.OperationScreens
{
    /// <summary>
    /// A dashboard that answers GETs from a table (by the method's first path segment) at once,
    /// and records posts.
    /// </summary>
    public class RecordingDashboard : IDashboardService
    {
        /// <summary>
        /// Keyed by the first path segment, so "orders/l1/42" reads the "orders" entry; a missing
        /// key throws KeyNotFoundException before the callback runs.
        /// </summary>
        public readonly Dictionary<string, object> Answers = new Dictionary<string, object>();
        /// <summary>
        /// Full method strings in call order, including sync GETs, which route through
        /// CallDashboardGetMethod.
        /// </summary>
        public readonly List<string> Gets = new List<string>();
        /// <summary>
        /// Method and payload pairs in post order, from both the fire-and-forget and sync post
        /// forms.
        /// </summary>
        public readonly List<Tuple<string, object>> Posts = new List<Tuple<string, object>>();
        /// <summary>
        /// Only CallDashboardDeleteMethod adds here; the sync delete returns true without
        /// recording.
        /// </summary>
        public readonly List<string> Deletes = new List<string>();

        public bool IsAdminMode { get; set; }
        public bool IsProducerAdminMode { get; set; }
        public bool IsSystemAdminMode { get; set; }
        /// <summary>
        /// Always online with no pending exception, so screens never take their offline or error
        /// paths.
        /// </summary>
        public bool HasConnectivity => true;
        public Exception CurrentException => null;

        /// <summary>
        /// Sign-in and password calls throw NotSupportedException, so screens under test must not
        /// use them.
        /// </summary>
        public void AuthenticateUser(string companyId, string userName, string password, string operationsVersion, DateTime operationsReleaseDate, string operatingSystem, Action<object> callback) => throw new NotSupportedException();
        public void AuthenticateProducerUser(string producerId, string userName, string password, string operationsVersion, DateTime operationsReleaseDate, Action<object> callback) => throw new NotSupportedException();
        public void ChangePassword(string companyId, string userName, string oldPassword, string newPassword, Action<object> callback) => throw new NotSupportedException();

        public void CallDashboardGetMethod(string methodString, Type T, Action<object> callback, string queryString = "")
        {
            Gets.Add(methodString);
            // The callback runs on the caller's thread before this returns; T and queryString are
            // ignored.
            callback(Answers[methodString.Split('/')[0]]);
        }

        public void CallDashboardGetMethodSync(string methodString, Type T, Action<object> callback) => CallDashboardGetMethod(methodString, T, callback);
        /// <summary>
        /// Unlike the callback forms, this does not add to Gets.
        /// </summary>
        public Task<object> DashboardGetMethodAsync(string methodString, Type T) => Task.FromResult(Answers[methodString.Split('/')[0]]);
        public void CallDashboardPostMethod(string methodString, object objectToSend) => Posts.Add(Tuple.Create(methodString, objectToSend));

        public bool CallDashboardPostMethodSync(string methodString, object objectToSend)
        {
            Posts.Add(Tuple.Create(methodString, objectToSend));
            return true;
        }

        public void CallDashboardDeleteMethod(string methodString)
        {
            Deletes.Add(methodString);
        }

        public bool CallDashboardDeleteMethodSync(string methodString, object objectToSend) => true;

        /// <summary>
        /// Exact match on the method string; returns payloads in post order, or an empty list.
        /// </summary>
        public List<object> Posted(string method) => Posts.Where(p => p.Item1 == method).Select(p => p.Item2).ToList();
    }

    /// <summary>
    /// Records the messages the screens send to the main window and to each other.
    /// </summary>
    public class MessageListener
    {
        public readonly List<string> Heard = new List<string>();
        /// <summary>
        /// Only the two object-carrying sinks add here, so indices do not line up with Heard.
        /// </summary>
        public readonly List<object> Arguments = new List<object>();

        /// <summary>
        /// The bool payload is dropped; only the message name is kept.
        /// </summary>
        [MediatorMessageSink("updatetapstatus", ParameterType = typeof(bool))]
        public void TapStatus(bool update) => Heard.Add("updatetapstatus");

        [MediatorMessageSink("updatebottlestatus", ParameterType = typeof(bool))]
        public void BottleStatus(bool update) => Heard.Add("updatebottlestatus");

        [MediatorMessageSink("getcurrentorders")]
        public void CurrentOrders() => Heard.Add("getcurrentorders");

        [MediatorMessageSink("selectmainteancerecord", ParameterType = typeof(MaintenanceRecord))]
        public void MaintenanceRecord(MaintenanceRecord record)
        {
            Heard.Add("selectmainteancerecord");
            Arguments.Add(record);
        }

        [MediatorMessageSink("selectorderitem", ParameterType = typeof(OrderItem))]
        public void OrderItem(OrderItem orderItem)
        {
            Heard.Add("selectorderitem");
            Arguments.Add(orderItem);
        }
    }

    public static class Session
    {
        /// <summary>
        /// One shared static instance, so a test that changes its fields affects every later
        /// SignIn.
        /// </summary>
        public static readonly StoreLocation Store = new StoreLocation
        {
            CompanyId = "c1", CompanyName = "Tap Room", LocationId = "l1", StoreName = "Downtown", AdditionalCleanerName = "Enzyme"
        };

        /// <summary>
        /// A signed-in bartender at <see cref="Store"/>, in the linked screens' own session state.
        /// </summary>
        public static CurrentLocalState SignIn()
        {
            // Sets user and store on the object GetCurrentLocalState returns, replacing any
            // earlier user and store.
            var state = CurrentLocalState.GetCurrentLocalState();
            state.CurrentUser = new User { Id = "u1", DisplayName = "Sam" };
            state.StoreLocation = Store;
            return state;
        }
    }
}
