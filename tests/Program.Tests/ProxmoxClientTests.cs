using System.Net;
using ElviNia;
using ElviNia.Dto;
using Microsoft.AspNetCore.Builder;
using ProxmoxStandIn;

namespace Program.Tests;

/// <summary>The Proxmox VE stand-in (stubs/ProxmoxStandIn), started in the test process on a free loopback port.</summary>
public sealed class StandIn : IAsyncLifetime
{
    WebApplication app = null!;

    public string Url { get; private set; } = "";

    public async Task InitializeAsync()
    {
        app = StandInServer.Build(["--state", Path.Combine(AppContext.BaseDirectory, "state.json"),
            "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning"]);
        await app.StartAsync();
        // Urls holds the port actually chosen for port 0 only after StartAsync.
        Url = app.Urls.First();
    }

    public async Task DisposeAsync() => await app.DisposeAsync();

    public async Task<ProxmoxClient> Password()
    {
        var client = new ProxmoxClient(Url, ProxmoxAuth.WithPassword("root", "pam", "standin-root"));
        await client.LoginAsync();
        return client;
    }

    public ProxmoxClient Token() => new(Url, ProxmoxAuth.WithToken("root", "pam", "ci", "3f1c2b7e-ci-secret"));
}

public class ProxmoxClientTests(StandIn standIn) : IClassFixture<StandIn>
{
    [Fact]
    public async Task PasswordLoginCarriesTheTicketAndTokenModeTheHeader()
    {
        using var password = await standIn.Password();
        Assert.StartsWith("PVE:root@pam:", password.Session);
        Assert.Equal(4, (await password.GetClusterResourcesAsync()).Count);
        using var token = standIn.Token();
        // Token mode keeps no session; each request carries the header instead.
        Assert.Null(token.Session);
        Assert.Equal("PVEAPIToken=root@pam!ci=3f1c2b7e-ci-secret", token.WebSocketAuthorizationHeader);
    }

    [Fact]
    public async Task WritesCarryTheCsrfTokenAndChangeTheConfig()
    {
        using var client = await standIn.Password();
        await client.SetDescriptionAsync("pve2", "lxc", "200", "changed by test");
        var config = await client.GetConfigAsync("pve2", "lxc", "200");
        Assert.Equal("changed by test", config.Get("description"));
        Assert.Equal("2", config.Get("cores"));
    }

    [Fact]
    public async Task WaitForTaskReturnsOnceTheTaskStopsAndThrowsOnFailureOrTimeout()
    {
        using var client = standIn.Token();
        var upid = await client.ChangeStateAsync("pve1", "qemu", "9000", "start");
        Assert.StartsWith("UPID:pve1:", upid);
        // A one-tick timeout expires before the task can stop, and the test expects the exception
        // to carry RequestTimeout.
        var slow = await Assert.ThrowsAsync<ProxmoxApiException>(() => client.WaitForTaskAsync("pve1", upid, TimeSpan.FromTicks(1), TimeSpan.FromMilliseconds(10)));
        Assert.Equal(HttpStatusCode.RequestTimeout, slow.StatusCode);
        var done = await client.WaitForTaskAsync("pve1", upid, TimeSpan.FromSeconds(10), TimeSpan.FromMilliseconds(10));
        Assert.Equal(("stopped", "OK"), (done.Status, done.ExitStatus));
        // The state file holds this UPID as a finished task with a failed exit status, and the
        // exception's Body must carry that status.
        var failed = await Assert.ThrowsAsync<ProxmoxApiException>(() => client.WaitForTaskAsync("pve2", "UPID:pve2:00002B3C:00BADBAD:6760A1C0:vzdump:200:root@pam:", TimeSpan.FromSeconds(10), TimeSpan.FromMilliseconds(10)));
        Assert.Equal("job errors", failed.Body);
    }

    [Fact]
    public async Task GuestAgentReadsAreNullWithoutAgent()
    {
        using var client = standIn.Token();
        Assert.Equal(5_006_000_000L, await client.TryGetGuestDiskUsedAsync("pve1", "100"));
        Assert.Null(await client.TryGetGuestDiskUsedAsync("pve1", "101"));
        Assert.Equal(12345L, await client.GetVmGuestUptimeAsync("pve1", "100"));
        Assert.Null(await client.GetVmGuestUptimeAsync("pve1", "101"));
    }

    [Fact]
    public async Task ErrorsSurfaceAsProxmoxApiExceptionOrArgumentException()
    {
        using var client = standIn.Token();
        var missing = await Assert.ThrowsAsync<ProxmoxApiException>(() => client.GetStatusCurrentAsync("pve1", "qemu", "999"));
        Assert.Equal(HttpStatusCode.InternalServerError, missing.StatusCode);
        await Assert.ThrowsAsync<ArgumentException>(() => client.GetStatusCurrentAsync("pve1", "vm", "100"));
    }
}
