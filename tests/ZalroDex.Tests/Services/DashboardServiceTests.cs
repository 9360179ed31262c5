/*
 * Exercises DashboardService over real HTTP. Most tests use StandInServer, which starts the stub
 * server on a free port and sets the static ServerAddress. Two tests start their own LocalListener
 * to inspect requests or force failures. Answer turns callback calls into awaitable tasks with a
 * ten-second limit, and Companies reads through the sync GET. The "Services" collection runs these
 * tests one at a time because the address and byte totals are static.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.Common.Utilities;
using ZalroDex.Services.Services;

namespace ZalroDex.Tests.Services
{
    /// <summary>
    /// DashboardService against stubs/DashboardServer (seeded with company1, location1, the user
    /// manager/tapHouse1 and the producer user brewer/mashTun1), or against a LocalListener.
    /// </summary>
    [Collection("Services")]
    public class DashboardServiceTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own server and service; Dispose stops the server and clears
        /// the address.
        /// </summary>
        private readonly StandInServer _standIn = new StandInServer();
        private readonly DashboardService _service;

        public DashboardServiceTests()
        {
            _service = _standIn.Service;
        }

        public void Dispose()
        {
            _standIn.Dispose();
        }

        /// <summary>
        /// The callback is the completion source's SetResult. RunContinuationsAsynchronously keeps
        /// the code after an await from running inline on the thread that calls back. A second
        /// callback would throw, and no callback within ten seconds makes WaitAsync throw
        /// TimeoutException.
        /// </summary>
        private static Task<object> Answer(Action<Action<object>> call)
        {
            var answer = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            call(answer.SetResult);
            return answer.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

        private List<Company> Companies(DashboardService service)
        {
            // This stays null if the callback has not run when the sync GET returns, for example
            // after a failed call.
            List<Company> companies = null;
            service.CallDashboardGetMethodSync("Company", typeof(List<Company>), result => companies = (List<Company>)result);
            return companies;
        }

        [Fact]
        public async Task SignIn_answers_the_user_for_the_right_password_and_null_for_a_wrong_one()
        {
            // The right password answers user1, and a wrong one calls back with null.
            var user = (User)await Answer(callback => _service.AuthenticateUser("company1", "manager", "tapHouse1", "1.2.3", DateTime.Now, "Linux", callback));
            var wrong = await Answer(callback => _service.AuthenticateUser("company1", "manager", "tapHouse2", "1.2.3", DateTime.Now, "Linux", callback));
            var producer = (ProducerUser)await Answer(callback => _service.AuthenticateProducerUser("brewery1", "brewer", "mashTun1", "1.2.3", DateTime.Now, callback));

            Assert.Equal("user1", user.Id);
            Assert.Null(wrong);
            Assert.Equal("producerUser1", producer.Id);
        }

        [Fact]
        public async Task ChangePassword_needs_the_old_password_and_keeps_a_slash_in_the_new_one()
        {
            // The first change succeeds. Repeating it with the now-old password fails, and signing
            // in with the new password shows the slash and space arrived intact.
            var changed = await Answer(callback => _service.ChangePassword("company1", "manager", "tapHouse1", "new/pw 2", callback));
            var again = await Answer(callback => _service.ChangePassword("company1", "manager", "tapHouse1", "other", callback));
            var user = await Answer(callback => _service.AuthenticateUser("company1", "manager", "new/pw 2", "1.2.3", DateTime.Now, "Linux", callback));

            Assert.Equal(true, changed);
            Assert.Equal(false, again);
            Assert.NotNull(user);
        }

        [Fact]
        public async Task Get_reads_documents_in_the_callback_sync_and_task_forms()
        {
            var location = (StoreLocation)await Answer(callback => _service.CallDashboardGetMethod("StoreLocation/company1/location1", typeof(StoreLocation), callback));
            // The task form takes no callback and is awaited directly.
            var locations = (IEnumerable<StoreLocation>)await _service.DashboardGetMethodAsync("StoreLocations/company1", typeof(IEnumerable<StoreLocation>));

            Assert.Equal("Example Pub Downtown", location.StoreName);
            Assert.Equal("location1", Assert.Single(locations).LocationId);
            Assert.Equal("Example Pub", Assert.Single(Companies(_service)).CompanyName);
        }

        [Fact]
        public async Task Post_stores_and_Delete_removes_a_document()
        {
            Assert.True(_service.CallDashboardPostMethodSync("Company", new Company { CompanyName = "Second Pub" }));
            _service.CallDashboardPostMethod("Company", new Company { Id = "company3", CompanyName = "Third Pub" });
            // The async post returns before the document is stored, so this polls until the seeded
            // company and both new ones are listed.
            await LocalListener.Eventually(() => Companies(_service).Count == 3);

            // The second company was posted without an Id, so its Id is read back from the
            // listing.
            var second = Companies(_service).Single(c => c.CompanyName == "Second Pub");
            _service.CallDashboardDeleteMethod("Company/" + second.Id);

            await LocalListener.Eventually(() => Companies(_service).Count == 2);
            Assert.DoesNotContain(Companies(_service), c => c.Id == second.Id);
        }

        [Fact]
        public async Task Modes_reach_their_paths_and_the_sync_and_task_gets_send_their_headers()
        {
            // The listener answers "[]" to every path, so only the request URLs matter.
            using (var listener = new LocalListener(_ => "[]"))
            {
                // The address is set before the service is constructed.
                DashboardService.ServerAddress = listener.Address;
                var service = new DashboardService();
                Companies(service);
                service.IsAdminMode = true;
                Companies(service);
                service.IsProducerAdminMode = true;
                await service.DashboardGetMethodAsync("Company", typeof(List<Company>));
                service.IsSystemAdminMode = true;
                Companies(service);
                service.IsSystemAdminMode = false;
                Companies(service);

                // The paths pair in order with the five calls: default, admin, producer admin,
                // system admin, then system admin switched off with the other two flags still set.
                Assert.Equal(new[]
                {
                    "/DashboardServer/v4/Dashboard/Company", "/DashboardServer/v3/DashboardAdmin/Company",
                    "/DashboardServer/v3/ProducerAdmin/Company", "/v3/SystemAdmin/Company", "/v4/Dashboard/Company"
                }, listener.Requests.Select(r => r.Url));
                // Every request, including the sync and task GETs, must send Accept:
                // application/json.
                Assert.All(listener.Requests, r => Assert.Equal("application/json", r.Headers["Accept"]));
            }
        }

        [Fact]
        public void Each_answer_counts_its_characters_and_one_api_access()
        {
            // The totals are static, so the test compares their change across one call rather than
            // absolute values.
            var bytes = ByteTransferTotal.TotalBytesTransferred;
            var accesses = ByteTransferTotal.TotalApiAccessCount;

            Companies(_service);

            // The byte total grows by the character length of the stub's JSON answer, and the
            // access count grows by one.
            Assert.Equal(bytes + "[{\"Id\":\"company1\",\"CompanyName\":\"Example Pub\",\"DateCreated\":\"2026-01-01T00:00:00\"}]".Length, ByteTransferTotal.TotalBytesTransferred);
            Assert.Equal(accesses + 1, ByteTransferTotal.TotalApiAccessCount);
        }

        [Fact]
        public async Task A_failed_call_sets_CurrentException_or_clears_HasConnectivity_and_calls_nobody_back()
        {
            using (var listener = new LocalListener(_ => "[]"))
            {
                DashboardService.ServerAddress = listener.Address;
                var service = new DashboardService();
                // A first successful call leaves HasConnectivity true.
                await Answer(callback => service.CallDashboardGetMethod("Company", typeof(List<Company>), callback));
                Assert.True(service.HasConnectivity);

                // From here on, every response carries status 500.
                listener.Status = 500;
                var called = false;
                // The failing callback GET clears HasConnectivity in the background, so the test
                // polls for it.
                service.CallDashboardGetMethod("Company", typeof(List<Company>), _ => called = true);
                await LocalListener.Eventually(() => !service.HasConnectivity);
                service.CallDashboardGetMethodSync("Company", typeof(List<Company>), _ => called = true);
                // A failing sync GET leaves the WebException in CurrentException.
                Assert.IsType<WebException>(service.CurrentException);
                // After failures, the task GET yields null, the sync post and delete return false,
                // and no callback has run.
                Assert.Null(await service.DashboardGetMethodAsync("Company", typeof(List<Company>)));
                Assert.False(service.CallDashboardPostMethodSync("Company", new Company()));
                Assert.False(service.CallDashboardDeleteMethodSync("Company/company1", null));
                Assert.False(called);
            }
        }
    }
}
