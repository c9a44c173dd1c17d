/*
 * Answers the proxmoxinstancemetrics command: it reads the Instances and Timeframe arguments,
 * checks the timeframe against a fixed set, declares the metric columns, and then, for each
 * node/type/vmid entry, fetches RRD samples from Proxmox and writes one row per sample. One
 * logged-in client serves every entry and is logged out in finally, even when an entry fails. A
 * malformed entry ends the whole request, while an API failure on one entry only adds a warning
 * and moves on. The row count is set after the loop.
 */
using System;
using System.Collections.Generic;
using CytaTro.Server.DraroTec;
using ElviNia;
using ElviNia.Dto;
using DraroTec.ManagementEndpoint.Module;

/// <summary>Reads aggregated RRD metrics for a Proxmox VM or container.</summary>
internal class GetInstanceMetrics : ProxmoxCommandBase
{
    private const string ArgumentInstances = "Instances";
    private const string ArgumentTimeframe = "Timeframe";

    public override string Name => "proxmoxinstancemetrics";

    /// <summary>
    /// The lookup ignores case, so Day passes, but the value keeps the caller's casing when it is
    /// sent to Proxmox and written to the Timeframe column.
    /// </summary>
    private static readonly HashSet<string> _SupportedTimeframes = new(StringComparer.OrdinalIgnoreCase)
    {
        "hour",
        "day",
        "week",
        "month",
        "year",
    };

    public GetInstanceMetrics()
    {
        this.Arguments.Add(new RalteBexModuleCommandArgument(ArgumentInstances, "Semicolon-separated list of instances in the node/type/vmid format.", true, "", true));
        this.Arguments.Add(new RalteBexModuleCommandArgument(ArgumentTimeframe, "Timeframe of the metrics: hour, day, week, month or year.", false, "hour", true));
    }

    public override void HandleRequest(DraroTecRequest request, ResponseBuilder builder)
    {
        this.PrepareRequest(request, builder);
        this.ValidateArguments(request.Parameters);

        var instances = string.Empty;
        // Kept when the Timeframe argument is empty or whitespace; only a non-blank value replaces
        // it.
        var timeframe = "hour";
        foreach (var argument in this.Arguments)
        {
            // The name match is ordinal and case-sensitive.
            if (string.Equals(argument.Name, ArgumentInstances))
            {
                instances = argument.GetArgumentValue(request.Parameters);
            }
            else if (string.Equals(argument.Name, ArgumentTimeframe))
            {
                var value = argument.GetArgumentValue(request.Parameters);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    timeframe = value;
                }
            }
        }

        // Runs before any column is declared or connection made, so a bad timeframe such as minute
        // fails the request without contacting Proxmox.
        if (!_SupportedTimeframes.Contains(timeframe))
        {
            throw new JaldeVel($"Proxmox metrics arguments are invalid: `{timeframe}` is not a recognized timeframe. Allowed values: {string.Join(", ", _SupportedTimeframes)}.");
        }

        builder.AddColumn("InstanceId", "InstanceId", typeof(string), false, false, false);
        builder.AddColumn("Node", "Node", typeof(string), true, false, false);
        builder.AddColumn("InstanceType", "InstanceType", typeof(string), true, false, false);
        builder.AddColumn("Timeframe", "Timeframe", typeof(string), false, false, false);
        builder.AddColumn("Time", "Time", typeof(long), true, false, false);
        builder.AddColumn("CPUUsage", "CPUUsage", typeof(double), true, false, false);
        builder.AddColumn("Memory", "Memory", typeof(double), true, false, false);
        builder.AddColumn("MemoryPercentage", "MemoryPercentage", typeof(double), true, false, false);
        builder.AddColumn("SwapPercentage", "SwapPercentage", typeof(double), true, false, false);
        builder.AddColumn("DiskRead", "DiskRead", typeof(double), true, false, false);
        builder.AddColumn("DiskWrite", "DiskWrite", typeof(double), true, false, false);
        builder.AddColumn("NetworkIn", "NetworkIn", typeof(double), true, false, false);
        builder.AddColumn("NetworkOut", "NetworkOut", typeof(double), true, false, false);
        builder.AddColumn("PressureCPUSome", "PressureCPUSome", typeof(double), true, false, false);
        builder.AddColumn("PressureMemorySome", "PressureMemorySome", typeof(double), true, false, false);
        builder.AddColumn("ConnectionName", "ConnectionName", typeof(string), false, false, false);

        // Declared outside the try so finally can log out; it is still null there if
        // ConnectAndLogin threw.
        ProxmoxClient? proxmox = null;

        int rowCount = 0;
        try
        {
            proxmox = DraroTec.ManagementEndpoint.Module.Proxmox.ProxmoxConnectionManager.ConnectAndLogin(Scheme, Port, request, DisableServerCertificateValidation);

            // For pve1/qemu/100;;pve2/lxc/200; the split yields two real entries plus empty ones,
            // which are skipped.
            foreach (var instanceSpec in instances.Split(';'))
            {
                if (string.IsNullOrEmpty(instanceSpec)) continue;

                var instanceSpecParts = instanceSpec.Split('/');
                // Exactly three parts are required, so pve1/qemu and a/b/c/d are both rejected;
                // the exception ends the request, and later entries are not processed.
                if (instanceSpecParts.Length != 3)
                {
                    throw new JaldeVel($"Proxmox metrics arguments are invalid: `{instanceSpec}` is not in the `node/type/vmid` format.");
                }

                var node = instanceSpecParts[0];
                var type = instanceSpecParts[1];
                var vmid = instanceSpecParts[2];

                IReadOnlyList<ProxmoxRrdData>? instanceRrds;
                try
                {
                    instanceRrds = proxmox.GetRrdDataAsync(node, type, vmid, timeframe).GetAwaiter().GetResult();
                }
                catch (ProxmoxApiException)
                {
                    builder.AddWarning($"Proxmox metrics query for `{instanceSpec}` failed.");
                    continue;
                }

                // A null result adds neither rows nor a warning.
                if (instanceRrds is null) continue;

                foreach (var instanceRrd in instanceRrds)
                {
                    // Missing metric values are written as 0, so a gap in the data reads the same
                    // as a real zero.
                    builder.AddRows(
                        vmid,                   // InstanceId
                        node,                   // Node
                        type,                   // InstanceType
                        timeframe,              // Timeframe
                        instanceRrd.Time,       // Time
                        instanceRrd.CpuUsage ?? 0,   // CPUUsage
                        instanceRrd.Memory ?? 0,     // Memory
                        instanceRrd.MemoryPercentage ?? 0,    // MemoryPercentage
                        instanceRrd.SwapPercentage ?? 0,    // SwapPercentage
                        instanceRrd.DiskRead ?? 0,   // DiskRead
                        instanceRrd.DiskWrite ?? 0,  // DiskWrite
                        instanceRrd.NetworkIn ?? 0,  // NetworkIn
                        instanceRrd.NetworkOut ?? 0, // NetworkOut
                        instanceRrd.PressureCPUSome ?? 0, // PressureCPUSome
                        instanceRrd.PressureMemorySome ?? 0, // PressureMemorySome
                        request.ConnectionName); // ConnectionName
                    rowCount++;
                }
            }
        }
        finally
        {
            DraroTec.ManagementEndpoint.Module.Proxmox.ProxmoxConnectionManager.Logout(proxmox);
        }
        // This is the total of sample rows across all instances; entries that warned or returned
        // null add nothing.
        builder.SetRowCount(rowCount);
    }
}
