using DraroTec.ManagementEndpoint.Module.Proxmox;
using ElviNia.Dto;
using static Program.Tests.ProxmoxCommandTests;

namespace Program.Tests;

/// <summary>The module's commands found by Name in ModuleProxmox's list, as the host finds them.</summary>
public class ModuleProxmoxTests(StandIn standIn) : IClassFixture<StandIn>
{
    readonly ModuleProxmox module = new();

    CytaTro.Server.DraroTec.ResponseBuilder Run(string name, params (string, string)[] arguments)
        => ProxmoxCommandTests.Run(standIn, module.Commands.Single(c => c.Name == name), arguments);

    [Fact]
    public void ModuleHoldsSixteenDistinctCommands()
    {
        Assert.Equal(16, module.Commands.Select(c => c.Name).Distinct().Count());
        Assert.Contains(module.Commands, c => c is GetInstanceMetrics);
    }

    [Fact]
    public async Task TagOrderSetChangesWhatTagOrderGetShowsAndKeepsTheColorMap()
    {
        Assert.Equal("alphabetical", Cell(Run("Proxmox.TagOrderSet", ("TagOrder", "alphabetical")), 0, "TagOrder"));
        // Column 18 of every row TagOrderGet gives must show the new order.
        Assert.All(Run("Proxmox.TagOrderGet").Rows, row => Assert.Equal("alphabetical", row[18]));
        using var client = standIn.Token();
        Assert.Equal("prod:ff0000:ffffff;web:00aa00", (await client.GetClusterOptionsAsync()).TagStyle.ColorMap);
    }

    [Fact]
    public void NodeCommandsGiveOneRowPerNodeOrUpdate()
    {
        var updates = Run("Proxmox.UpdatesAvailableGet");
        Assert.Equal(new object?[] { "pve1", "pve-manager", "9.0.3", "9.0.5", "Proxmox Virtual Environment management tools", "Proxmox", "important", "127.0.0.1" }, Assert.Single(updates.Rows));
        var status = Run("Proxmox.NodeStatusGet");
        // Two rows, one for each node in the state.
        Assert.Equal(2, status.RowCount);
        Assert.Equal((16L, 68719476736L, "Linux 6.14.8-2-pve"), (Cell(status, 0, "CPUs"), Cell(status, 0, "MemoryTotal"), Cell(status, 0, "KernelVersion")));
    }

    [Fact]
    public void UsersAreCreatedAndDisabled()
    {
        Assert.Equal("bob@pve", Cell(Run("Proxmox.CreateUser", ("UserId", "bob@pve"), ("UserPassword", "pw"), ("Email", "bob@lab.test")), 0, "UserId"));
        var disabled = Run("Proxmox.DisableUser", ("UserId", "bob@pve"));
        Assert.Equal(new object?[] { "bob@pve", "127.0.0.1" }, Assert.Single(disabled.Rows));
        Assert.Throws<ProxmoxApiException>(() => Run("Proxmox.DisableUser", ("UserId", "nobody@pve")));
    }

    [Fact]
    public void ResourcesGetKeepsOnlyTheGivenType()
    {
        var builder = Run("Proxmox.ResourcesGet", ("Type", "storage"));
        Assert.Equal(1, builder.RowCount);
        Assert.Equal("storage/pve1/local", Cell(builder, 0, "Id"));
    }

    [Fact]
    public void StartTaskFeedsTaskStatusGetAndTasksGet()
    {
        var started = Run("Proxmox.StartTask", ("Instances", "pve1/qemu/101;pve2/lxc/200"), ("State", "start"));
        // Each task id is node/UPID, joined from columns 0 and 4 of StartTask's rows and separated
        // by semicolons.
        var tasks = string.Join(";", started.Rows.Select(row => $"{row[0]}/{row[4]}"));
        Assert.Equal(["running", "running"], Run("Proxmox.TaskStatusGet", ("Tasks", tasks)).Rows.Select(row => row[2]));
        var done = Run("Proxmox.TasksGet", ("Tasks", tasks), ("PollIntervalMs", "10"));
        // The second read finds each task stopped with OK, so TasksGet ends with two rows and exit
        // code 0.
        Assert.Equal((2, 0), (done.RowCount, done.ExitCode));
        var bare = Run("Proxmox.TaskStatusGet", ("Tasks", (string)started.Rows[0][4]!));
        Assert.Equal(("pve1", "stopped", "qmstart"), (Cell(bare, 0, "Node"), Cell(bare, 0, "Status"), Cell(bare, 0, "Type")));
        Assert.Throws<ProxmoxApiException>(() => Run("Proxmox.StartTask", ("Instances", "pve1/qemu/100"), ("State", "explode")));
    }
}
