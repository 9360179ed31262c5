/*
 * Checks that TapManagementService sends a GET to the listener for PowerDown, PowerUp and Refresh,
 * in that call order, and that an unparsable address neither throws nor adds a request.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZalroDex.Services.Services;

namespace ZalroDex.Tests.Services
{
    [Collection("Services")]
    public class TapManagementServiceTests
    {
        [Fact]
        public async Task Power_down_up_and_refresh_reach_the_tap_screen_and_a_bad_address_is_only_logged()
        {
            using (var screen = new LocalListener(_ => "ok"))
            {
                var service = new TapManagementService();
                var address = "127.0.0.1:" + screen.Port;

                service.PowerDown(address);
                // The service calls are not awaited, so the test awaits the request count after
                // each one, which keeps the recorded order fixed.
                await LocalListener.Eventually(() => screen.Requests.Count == 1);
                service.PowerUp(address);
                await LocalListener.Eventually(() => screen.Requests.Count == 2);
                service.Refresh(address);
                await LocalListener.Eventually(() => screen.Requests.Count == 3);
                // No wait follows this call, so the three-path assertion below only shows that no
                // request from the bad address had arrived by then.
                service.Refresh("not an address");

                Assert.Equal(new[] { "/api/v1/powerdown", "/api/v1/powerup", "/api/v1/refresh" }, screen.Requests.Select(r => r.Url));
                Assert.All(screen.Requests, r => Assert.Equal("GET", r.Method));
            }
        }
    }
}
