using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CytaTro.Server.DraroTec;
using DraroTec.ManagementEndpoint.Module;
using DraroTec.ManagementEndpoint.Module.Proxmox;
using ElviNia;

namespace Program.Tests;

/// <summary>Runs the module's commands as the host does, against the Proxmox VE stand-in.</summary>
public class ProxmoxCommandTests(StandIn standIn) : IClassFixture<StandIn>
{
    internal const string TokenUser = "root@pam!ci", TokenSecret = "3f1c2b7e-ci-secret";
    const string FailedTask = "UPID:pve2:00002B3C:00BADBAD:6760A1C0:vzdump:200:root@pam:";

    static DraroTecRequest TokenRequest()
    {
        var request = new DraroTecRequest { ConnectionName = "lab", ConfigurationName = "pve-lab" };
        request.Parameters["Host"] = "127.0.0.1";
        request.Parameters["User"] = TokenUser;
        request.Parameters["Password"] = TokenSecret;
        return request;
    }

    internal static ResponseBuilder Run(StandIn standIn, RalteBexModuleCommand command, params (string Name, string Value)[] arguments)
    {
        var request = TokenRequest();
        foreach (var (name, value) in arguments) request.Parameters[name] = value;
        var proxmox = (ProxmoxCommandBase)command;
        proxmox.Scheme = "http";
        proxmox.Port = new Uri(standIn.Url).Port;
        var builder = new ResponseBuilder();
        command.HandleRequest(request, builder);
        return builder;
    }

    internal static object? Cell(ResponseBuilder builder, int row, string column)
        => builder.Rows[row][builder.Columns.FindIndex(c => c.Name == column)];

    [Fact]
    public void TagOrderGetListsGuestsWithTheClusterTagOrder()
    {
        var live = Run(standIn, new ProxmoxTagOrderGetCommand());
        Assert.Equal(4, live.RowCount);
        Assert.All(live.Rows, row => Assert.Contains(row[3], new object[] { "qemu", "lxc" }));
        Assert.Equal(["config"], live.Rows.Select(r => r[18]).Distinct());
        Assert.Equal((true, "127.0.0.1"), (Cell(live, 2, "Template"), Cell(live, 2, "Host")));
        var fake = Run(standIn, new ProxmoxTagOrderGetCommand(), ("ReturnFakeData", "true"), ("Host", ""));
        Assert.Equal(6, fake.RowCount);
        Assert.All(fake.Rows, row => Assert.Equal(true, row[19]));
    }

    [Fact]
    public void TasksGetReadsNodeFromUpidAndKeepsFailedRows()
    {
        var builder = Run(standIn, new ProxmoxTasksGetCommand(),
            ("Tasks", $"UPID:pve1:00001A2B:00C0FFEE:6760A0B0:qmstart:100:root@pam:;;pve2/{FailedTask}"), ("PollIntervalMs", "10"));
        Assert.Equal((2, 1), (builder.RowCount, builder.ExitCode));
        Assert.Equal(("pve1", true), (Cell(builder, 0, "Node"), Cell(builder, 0, "Succeeded")));
        Assert.Equal(("job errors", false), (Cell(builder, 1, "ExitStatus"), Cell(builder, 1, "Succeeded")));
        Assert.Throws<InvalidOperationException>(() => Run(standIn, new ProxmoxTasksGetCommand(), ("Tasks", "not-a-upid")));
        Assert.Throws<JaldeVel>(() => Run(standIn, new ProxmoxTasksGetCommand()));
    }

    [Fact]
    public void ServerInfoAndClusterStatusDescribeTheConnection()
    {
        var token = Run(standIn, new GetServerInfo());
        Assert.Equal(new object?[] { "127.0.0.1", "", "pve-lab", "lab" }, Assert.Single(token.Rows));
        var password = Run(standIn, new GetServerInfo(), ("User", "root@pam"), ("Password", "standin-root"));
        Assert.StartsWith("PVE:root@pam:", (string)Cell(password, 0, "Session")!);
        var cluster = Run(standIn, new GetClusterStatus());
        Assert.Equal(2, cluster.RowCount);
        Assert.Equal(new object?[] { "pve1", "node/pve1", true, true, 1L, "pve-lab", "lab" }, cluster.Rows[0]);
    }

    [Fact]
    public async Task ClientAndCommandsRefuseAnUntrustedCertificateByDefault()
    {
        using var key = RSA.Create(2048);
        using var certificate = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        var server = Task.Run(async () =>
        {
            for (var i = 0; i < 2; i++)
            {
                using var tls = new SslStream((await listener.AcceptTcpClientAsync()).GetStream());
                try { await tls.AuthenticateAsServerAsync(certificate); } catch (Exception) { }
            }
        });
        using var client = new ProxmoxClient($"https://127.0.0.1:{port}/", ProxmoxAuth.WithPassword("root", "pam", "standin-root"));
        Assert.IsType<AuthenticationException>((await Assert.ThrowsAsync<HttpRequestException>(() => client.LoginAsync())).InnerException);
        var refused = Assert.Throws<HttpRequestException>(() => new GetClusterStatus { Port = port }.HandleRequest(TokenRequest(), new ResponseBuilder()));
        Assert.IsType<AuthenticationException>(refused.InnerException);
        await server;
        listener.Stop();
    }

    [Fact]
    public void NoVncTicketIsMadePerInstanceSpec()
    {
        var builder = Run(standIn, new GetNoVNCTicket(), ("Instances", "pve1/qemu/100;"));
        Assert.StartsWith("PVEVNC:", (string)Cell(builder, 0, "Ticket")!);
        Assert.Equal("http://127.0.0.1:" + new Uri(standIn.Url).Port + "/", Cell(builder, 0, "BaseUrl"));
        Assert.Throws<JaldeVel>(() => Run(standIn, new GetNoVNCTicket(), ("Instances", "pve1/qemu")));
    }

    [Fact]
    public void InstanceMetricsGiveRrdRowsAndWarnForAFailingInstance()
    {
        var builder = Run(standIn, new GetInstanceMetrics(), ("Instances", "pve1/qemu/100;pve1/qemu/999;pve2/lxc/200"), ("Timeframe", "day"));
        Assert.Equal(3, builder.RowCount);
        Assert.Equal((25.0, 50.0), (Cell(builder, 0, "MemoryPercentage"), Cell(builder, 1, "MemoryPercentage")));
        Assert.Equal(0.0, Cell(builder, 2, "SwapPercentage"));
        Assert.Contains("pve1/qemu/999", Assert.Single(builder.Warnings));
        Assert.Throws<JaldeVel>(() => Run(standIn, new GetInstanceMetrics(), ("Instances", "pve1/qemu/100"), ("Timeframe", "decade"), ("Host", "")));
    }

    [Fact]
    public void HiddenNameCommandsDeclareTheirColumnsUnderPlaceholderNames()
    {
        Assert.Equal(21, Run(standIn, new ModuleProxmoxListInstances(), ("pumrk#10596", "pve1/qemu/100")).Columns.Count);
        Assert.Equal(9, Run(standIn, new ModuleProxmoxListVMs(), ("pumrk#12248", "pve1/qemu/100")).Columns.Count);
        Assert.Throws<JaldeVel>(() => Run(standIn, new ModuleProxmoxListVMs()));
    }

    [Theory]
    [InlineData("ops@pve!ci", " s ", ProxmoxAuthMode.ApiToken, "ops", "pve", "ci", "s")]
    [InlineData(" ops ", " pass ", ProxmoxAuthMode.UsernamePassword, "ops", "pam", null, " pass ")]
    [InlineData("ops@pve!", "pass", ProxmoxAuthMode.UsernamePassword, "ops", "pve", null, "pass")]
    public void BuildAuthTellsTokenFromPassword(string user, string password, ProxmoxAuthMode mode, string name, string realm, string? tokenId, string secret)
    {
        var auth = ProxmoxConnectionManager.BuildAuth(user, password);
        Assert.Equal((mode, name, realm, tokenId), (auth.Mode, auth.Username, auth.Realm, auth.TokenId));
        Assert.Equal(secret, tokenId is null ? auth.Password : auth.TokenSecret);
    }

    [Fact]
    public void BuildAuthRefusesATokenIdWithoutSecret()
        => Assert.Throws<ArgumentException>(() => ProxmoxConnectionManager.BuildAuth("ops@pve!ci", " "));
}
