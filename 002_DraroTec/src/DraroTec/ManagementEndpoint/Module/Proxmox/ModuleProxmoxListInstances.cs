/*
 * Reports one row per guest listed in a semicolon-separated argument of node/type/id triples.
 * HandleRequest declares the column layout, opens a client through ProxmoxConnectionManager, reads
 * each guest's current status and config, and adds a row. For one guest type in one status, the
 * uptime comes from a separate guest query. FormatStatus and DescribeConfigValue turn raw values
 * into display text. A failed status lookup adds a warning and skips that guest. A failed config
 * lookup only blanks the config-derived cells.
 */
using System;
using System.Text.Json.Serialization;
using ElviNia;
using ElviNia.Dto;

namespace DraroTec.ManagementEndpoint.Module.Proxmox;

internal class ModuleProxmoxListInstances : ProxmoxCommandBase
{

    private const string InstancesLabel = "Instances";
    public override string Name =>
pumrk.isilq(10756);


    public ModuleProxmoxListInstances()
    {
        base.Arguments.Add(
            new RalteBexModuleCommandArgument(pumrk.isilq(10596), pumrk.isilq(12197), true, "", true)
        );
    }

    public override void HandleRequest(
        CytaTro.Server.DraroTec.DraroTecRequest request,
        CytaTro.Server.DraroTec.ResponseBuilder response)

    {
        // Request preparation and argument validation run before any argument value is read.
        base.PrepareRequest(request, response);
        base.ValidateArguments(request.Parameters);

        // If no argument matches, the empty string splits into one blank segment, which is
        // skipped, so the response has no rows and a count of 0.
        string filterCsv = string.Empty;
        foreach (var arg in base.Arguments)
            if (arg.Name == pumrk.isilq(11645))
                filterCsv = arg.GetArgumentValue(request.Parameters);

        // AddRows takes its values in this column order: 21 columns and 21 values. A new column
        // needs a value at the same position in the AddRows call.
        response.AddColumn(
            pumrk.isilq(11460),
            pumrk.isilq(11460),
            typeof(string), isList: false, false, false);
        response.AddColumn(
            pumrk.isilq(8268),
            pumrk.isilq(8268),
            typeof(string), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(8287),
            pumrk.isilq(8287),
            typeof(string), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(8307),
            pumrk.isilq(8307),
            typeof(string), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(9567),
            pumrk.isilq(9567),
            typeof(string), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(9588),
            pumrk.isilq(9588),
            typeof(string), isList: false, false, false);
        response.AddColumn(
            pumrk.isilq(9630),
            pumrk.isilq(9630),
            typeof(long), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(9666),
            pumrk.isilq(9691),
            typeof(double), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(9697),
            pumrk.isilq(9320),
            typeof(double), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(9331),
            pumrk.isilq(9331),
            typeof(string), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(9350),
            pumrk.isilq(9350),
            typeof(string), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(9358),
            pumrk.isilq(9373),
            typeof(long), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(9380),
            pumrk.isilq(9390),
            typeof(long), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(9401),
            pumrk.isilq(9401),
            typeof(long), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(9434),
            pumrk.isilq(9451),
            typeof(long), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(9460),
            pumrk.isilq(9460),
            typeof(string), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(15107),
            pumrk.isilq(15175),
            typeof(string), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(15205),
            pumrk.isilq(15205),
            typeof(string), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(15230),
            pumrk.isilq(15255),
            typeof(bool), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(15271),
            pumrk.isilq(15271),
            typeof(long), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(15283),
            pumrk.isilq(15283),
            typeof(string), isList: false, false, false);

        // Counts only the rows actually added, so skipped guests are not included in SetRowCount.
        int totalInstances = 0;
        // Declared outside the try so the finally block can dispose it; it stays null if
        // connecting throws.
        ProxmoxClient? client = null;
        try
        {
            client = ProxmoxConnectionManager.ConnectAndLogin(Scheme, Port, request, DisableServerCertificateValidation);

            // StringSplitOptions.None keeps empty segments: "nodeA/t/100;;nodeB/t/101;" yields
            // four segments, and the two blank ones are skipped below.
            string[] seeds = filterCsv.Split(';', StringSplitOptions.None);
            foreach (string raw in seeds)
            {
                if (string.IsNullOrWhiteSpace(raw)) continue;
                // Each segment must have exactly three parts: "nodeA/t/100" gives node "nodeA",
                // type "t" and vmid "100". Any other count throws, which ends the whole request
                // after the rows already added.
                string[] parts = raw.Split('/', StringSplitOptions.None);
                if (parts.Length != 3)
                    throw new ArgumentException(pumrk.isilq(15316) + raw + pumrk.isilq(15342));

                string node = parts[0], type = parts[1], vmid = parts[2];

                ProxmoxVmStatus? status;
                try
                {
                    // GetAwaiter().GetResult() blocks on the async call and rethrows the original
                    // exception rather than an AggregateException, so the ProxmoxApiException
                    // catch below can match it.
                    status = client.GetStatusCurrentAsync(node, type, vmid).GetAwaiter().GetResult();
                }
                catch (ProxmoxApiException)
                {
                    // Missing resource is a data miss, not a fatal error.
                    response.AddWarning(pumrk.isilq(14876) + raw + pumrk.isilq(14914));
                    // Skips the row without incrementing totalInstances.
                    continue;
                }

                // Stays null if the config call throws. Every cfg-based cell then falls back to an
                // empty string, and DescribeConfigValue returns empty.
                ProxmoxVmConfig? cfg = null;
                try
                {
                    cfg = client.GetConfigAsync(node, type, vmid).GetAwaiter().GetResult();
                }
                catch (ProxmoxApiException) { }

                // Starts from the status uptime, or 0 when no status was returned.
                long uptime = status is not null ? status.Uptime : 0L;
                // The type check ignores case. The guest uptime call is outside any try, so an
                // exception from it ends the request. A null result keeps the status uptime.
                if (type.Equals(pumrk.isilq(14916), StringComparison.OrdinalIgnoreCase)
                    && string.Equals(status?.Status, pumrk.isilq(14938), StringComparison.OrdinalIgnoreCase))
                {
                    var u = client.GetVmGuestUptimeAsync(node, vmid).GetAwaiter().GetResult();
                    if (u.HasValue) uptime = u.Value;
                }

                // The template flag is true only when Template is exactly 1; null or any other
                // number gives false.
                response.AddRows(
                    vmid,
                    node,
                    type,
                    status?.Name ?? string.Empty,
                    FormatStatus(status?.Status),
                    status?.Status ?? string.Empty,
                    status?.Pid ?? 0L,
                    status?.Cpu ?? 0.0,
                    status?.Cpus ?? 0.0,
                    cfg?.Get(pumrk.isilq(14946)) ?? string.Empty,
                    cfg?.Get(pumrk.isilq(14959)) ?? string.Empty,
                    status?.Mem ?? 0L,
                    status?.MaxMem ?? 0L,
                    uptime,
                    status?.MaxDisk ?? 0L,
                    cfg?.Get(pumrk.isilq(14974)) ?? string.Empty,
                    DescribeConfigValue(type, cfg),
                    status?.Lock ?? string.Empty,
                    (status?.Template ?? 0) == 1,
                    status?.Disk ?? 0L,
                    unixTime(request)
                );
                totalInstances++;
            }
        }
        finally
        {
            // Runs on success and on exceptions alike, so the client is released even when a
            // malformed segment throws.
            client?.Dispose();
        }
        // Not reached if the loop threw.
        response.SetRowCount(totalInstances);
    }

    /// <summary>
    /// A null config gives an empty string. For the one type compared here (ordinal, so
    /// case-sensitive, unlike the check in HandleRequest), a non-blank config value is wrapped in
    /// fixed prefix and suffix text, and a blank one gives fixed fallback text. Any other type
    /// returns the raw value, or empty when it is absent.
    /// </summary>
    private static string DescribeConfigValue(string vmType, ProxmoxVmConfig? cfg)
    {
        if (cfg == null) return string.Empty;
        if (vmType.Equals(pumrk.isilq(14354), StringComparison.Ordinal))
        {
            string mem = cfg.Get(pumrk.isilq(14358))!;
            return !string.IsNullOrWhiteSpace(mem) ? pumrk.isilq(14365) + mem + pumrk.isilq(14377) : pumrk.isilq(14379);
        }
        return cfg.Get(pumrk.isilq(14358)) ?? string.Empty;
    }
    /// <summary>
    /// Blank input gives an empty string. Four values, compared on a lower-cased copy, map to fixed
    /// labels. Anything else keeps its original casing except for an upper-cased first character,
    /// so "abc" becomes "Abc" and "aBC" becomes "ABC".
    /// </summary>
    private static string FormatStatus(string? name)
    {
        if (string.IsNullOrWhiteSpace(name)) return string.Empty;
        string n = name.ToLowerInvariant();
        if (n == pumrk.isilq(14389)) return pumrk.isilq(14422);
        if (n == pumrk.isilq(14397)) return pumrk.isilq(14430);
        if (n == pumrk.isilq(14405)) return pumrk.isilq(14438);
        if (n == pumrk.isilq(14412)) return pumrk.isilq(14445);
        return char.ToUpperInvariant(name[0]) + name[1..];
    }
}
