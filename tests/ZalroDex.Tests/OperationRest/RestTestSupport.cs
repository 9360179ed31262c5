/*
 * Supplies test doubles for screens linked through the rest alias. FakeDashboard answers every GET
 * at once from its Answers table and records posts and password changes. RestListener receives
 * mediator messages and keeps the last payload of each. RestSession fills the session state with
 * one signed-in user at one venue. A test seeds Answers and PasswordChangeAnswer and calls SignIn
 * before building a screen, then checks Posts, Posted, PasswordChanges and the RestListener
 * fields.
 */
extern alias rest;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WPF.MVVMFramework.Services.CommonServices;
using ZalroDex.Common.Models;
using IDashboardService = rest::ZalroDex.Services.ServiceInterfaces.IDashboardService;
using CurrentLocalState = rest::ZalroDex.Operation.LocalState.CurrentLocalState;

namespace ZalroDex.Tests.OperationRest
{
    /// <summary>
    /// A dashboard that answers GETs from a table keyed by the whole method path, at once, and
    /// records posts and password changes.
    /// </summary>
    public class FakeDashboard : IDashboardService
    {
        /// <summary>
        /// The key must match the method string exactly, path segments included, and the
        /// queryString argument plays no part. A missing key makes the dictionary indexer throw
        /// KeyNotFoundException. A value is handed back as stored, so it must already be the type
        /// the screen casts to.
        /// </summary>
        public readonly Dictionary<string, object> Answers = new Dictionary<string, object>();
        /// <summary>
        /// Both post forms append here in call order, as pairs of method string and sent object.
        /// </summary>
        public readonly List<Tuple<string, object>> Posts = new List<Tuple<string, object>>();
        /// <summary>
        /// Each entry holds companyId, userName, oldPassword and newPassword in that order.
        /// </summary>
        public readonly List<string[]> PasswordChanges = new List<string[]>();
        /// <summary>
        /// This is what ChangePassword hands to its callback; it is false unless a test sets it.
        /// </summary>
        public bool PasswordChangeAnswer;

        public bool IsAdminMode { get; set; }
        public bool IsProducerAdminMode { get; set; }
        public bool IsSystemAdminMode { get; set; }
        public bool HasConnectivity => true;
        public Exception CurrentException => null;

        /// <summary>
        /// Neither sign-in call is supported here; reaching one throws.
        /// </summary>
        public void AuthenticateUser(string companyId, string userName, string password, string operationsVersion, DateTime operationsReleaseDate, string operatingSystem, Action<object> callback) => throw new NotSupportedException();
        public void AuthenticateProducerUser(string producerId, string userName, string password, string operationsVersion, DateTime operationsReleaseDate, Action<object> callback) => throw new NotSupportedException();

        public void ChangePassword(string companyId, string userName, string oldPassword, string newPassword, Action<object> callback)
        {
            PasswordChanges.Add(new[] { companyId, userName, oldPassword, newPassword });
            // The callback runs before ChangePassword returns, so the screen sees the answer
            // synchronously.
            callback(PasswordChangeAnswer);
        }

        /// <summary>
        /// All three GET forms answer before returning; the task form comes back already completed.
        /// </summary>
        public void CallDashboardGetMethod(string methodString, Type T, Action<object> callback, string queryString = "") => callback(Answers[methodString]);
        public void CallDashboardGetMethodSync(string methodString, Type T, Action<object> callback) => callback(Answers[methodString]);
        public Task<object> DashboardGetMethodAsync(string methodString, Type T) => Task.FromResult(Answers[methodString]);
        public void CallDashboardPostMethod(string methodString, object objectToSend) => Posts.Add(Tuple.Create(methodString, objectToSend));

        /// <summary>
        /// The sync post reports success for every call.
        /// </summary>
        public bool CallDashboardPostMethodSync(string methodString, object objectToSend)
        {
            Posts.Add(Tuple.Create(methodString, objectToSend));
            return true;
        }

        /// <summary>
        /// Both delete forms throw if a screen calls them.
        /// </summary>
        public void CallDashboardDeleteMethod(string methodString) => throw new NotSupportedException();
        public bool CallDashboardDeleteMethodSync(string methodString, object objectToSend) => throw new NotSupportedException();

        /// <summary>
        /// Keeps only the objects posted under this exact method string, in posting order, and
        /// returns an empty list when there are none.
        /// </summary>
        public List<object> Posted(string method) => Posts.Where(p => p.Item1 == method).Select(p => p.Item2).ToList();
    }

    /// <summary>
    /// Records what the screens hand to the windows they open and to the settings window.
    /// </summary>
    public class RestListener
    {
        /// <summary>
        /// Each field holds the last payload its sink received and stays null until a matching
        /// message arrives.
        /// </summary>
        public List<ItemPrice> OptionalPrices;
        public string UpdatedPricingFormula;

        /// <summary>
        /// The sink string must match the message name the screen sends, character for character.
        /// </summary>
        [MediatorMessageSink("selectoptionalrpices", ParameterType = typeof(List<ItemPrice>))]
        public void OptionalPricesSent(List<ItemPrice> prices) => OptionalPrices = prices;

        [MediatorMessageSink("updatepricingformula", ParameterType = typeof(string))]
        public void PricingFormulaUpdated(string formula) => UpdatedPricingFormula = formula;

        public EventLog EventInstance;

        [MediatorMessageSink("selecteventinstance", ParameterType = typeof(EventLog))]
        public void EventInstanceSent(EventLog eventInstance) => EventInstance = eventInstance;
    }

    public static class RestSession
    {
        /// <summary>
        /// A signed-in manager at a venue, in the linked screens' own session state.
        /// </summary>
        public static CurrentLocalState SignIn()
        {
            // The fields set below replace whatever the returned state held, and that same object
            // is returned.
            var state = CurrentLocalState.GetCurrentLocalState();
            // The user's single role is at location l1 and the company is c1, matching the
            // StoreLocation set below.
            state.CurrentUser = new User
            {
                Id = "u1", CompanyId = "c1", UserName = "sam", DisplayName = "Sam",
                UserRoles = new List<UserRole> { new UserRole { LocationId = "l1", CanDesignPrintMenus = true, CanReadPrivateNotices = true } }
            };
            state.CurrentCompanyId = "c1";
            // Beer and Cider are supported on tap and Wine in bottles, and HasBottles is set.
            state.StoreLocation = new StoreLocation
            {
                CompanyId = "c1", CompanyName = "Tap Room", LocationId = "l1", StoreName = "Downtown", TimeZone = "",
                BarLogoUrl = "https://logo.example/bar.png", HasBottles = true,
                SupportedBeverageTypes = new List<SupportedBeverageType>
                {
                    new SupportedBeverageType { BeverageType = "Beer", OnTap = true },
                    new SupportedBeverageType { BeverageType = "Cider", OnTap = true },
                    new SupportedBeverageType { BeverageType = "Wine", InBottles = true }
                }
            };
            // No beverage categories are given, and two glassware names are given.
            state.BeverageCategories = new List<BeverageCategory>();
            state.Glassware = new List<string> { "Pint", "Tulip" };
            return state;
        }
    }
}
