/*
 * Lists the network interfaces of each guest named in a semicolon-separated argument of
 * node/type/id triples, one row per interface. It reads each guest's config and parses its
 * numbered interface entries with ParseNetworkInterfaces. For one guest type, it also reads
 * agent-reported interfaces and groups their addresses by MAC with MapAgentAddresses. Config and
 * agent addresses are merged per interface by MAC, and each row records where its addresses came
 * from. If the config has no interfaces but agent data exists, each agent MAC becomes its own row.
 * A failed config lookup adds a warning and skips the guest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElviNia;
using ElviNia.Dto;

namespace DraroTec.ManagementEndpoint.Module.Proxmox;

internal class ModuleProxmoxListVMs : ProxmoxCommandBase
{

    private const string InstancesLabel = "Instances";
    public override string Name =>
pumrk.isilq(11058);

    public ModuleProxmoxListVMs()
    {
        base.Arguments.Add(
            new RalteBexModuleCommandArgument(pumrk.isilq(12248), pumrk.isilq(12258), true, "", true)
        );
    }

    public override void HandleRequest(
        CytaTro.Server.DraroTec.DraroTecRequest request,
        CytaTro.Server.DraroTec.ResponseBuilder response)
    {
        
        base.PrepareRequest(request, response);
        base.ValidateArguments(request.Parameters);

        // If no argument matches, the split below yields one blank segment and the response has
        // zero rows.
        string filterCsv = string.Empty;
        foreach (var arg in base.Arguments)
            if (arg.Name == pumrk.isilq(11625))
                filterCsv = arg.GetArgumentValue(request.Parameters);

        // Both AddRows calls below pass nine values, in this column order.
        response.AddColumn(
            pumrk.isilq(11635),
            pumrk.isilq(11635),
            typeof(string), isList: false, false, false);
        response.AddColumn(
            pumrk.isilq(11640),
            pumrk.isilq(11640),
            typeof(string), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(11655),
            pumrk.isilq(11655),
            typeof(string), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(11671),
            pumrk.isilq(11671),
            typeof(string), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(11731),
            pumrk.isilq(11756),
            typeof(string), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(11773),
            pumrk.isilq(11773),
            typeof(string), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(11275),
            pumrk.isilq(11349),
            typeof(string), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(8988),
            pumrk.isilq(8988),
            typeof(string), isList: true, false, false);
        response.AddColumn(
            pumrk.isilq(8458),
            pumrk.isilq(8458),
            typeof(string), isList: false, false, false);

        int totalInstances = 0;
        ProxmoxClient? client = null;
        try
        {
            client = ProxmoxConnectionManager.ConnectAndLogin(Scheme, Port, request, DisableServerCertificateValidation);

            // Empty segments are kept and skipped, so trailing or doubled ';' characters are
            // harmless.
            string[] seeds = filterCsv.Split(';', StringSplitOptions.None);
            foreach (string raw in seeds)
            {
                if (string.IsNullOrWhiteSpace(raw)) continue;
                string[] parts = raw.Split('/', StringSplitOptions.None);
                // A segment without exactly three '/'-separated parts throws and ends the request.
                // Rows added before it remain, and the client is still disposed.
                if (parts.Length != 3)
                    throw new ArgumentException(pumrk.isilq(8510) + raw + pumrk.isilq(8538));

                string node = parts[0], type = parts[1], vmid = parts[2];

                ProxmoxVmConfig? cfg = null;
                try
                {
                    // Here the config is the required lookup; its failure skips the guest, because
                    // interfaces come only from it.
                    cfg = client.GetConfigAsync(node, type, vmid).GetAwaiter().GetResult();
                }
                catch (ProxmoxApiException)
                {
                    response.AddWarning(pumrk.isilq(8585) + raw + pumrk.isilq(8623));
                    continue;
                }

                var interfaces = ParseNetworkInterfaces(type, cfg);

                ProxmoxAgentInterfacesResponse? agentResp = null;
                Dictionary<string, List<string>>? agentMap = null;
                // The agent is queried only for this type (ordinal match). If that call throws,
                // agentMap stays null and rows use config addresses only.
                if (type.Equals(pumrk.isilq(8688), StringComparison.Ordinal))
                {
                    try
                    {
                        agentResp = client.GetAgentInterfacesAsync(node, vmid).GetAwaiter().GetResult();
                        agentMap = MapAgentAddresses(agentResp);
                    }
                    catch (ProxmoxApiException) { }
                }

                // Runs only when agent data exists. An empty agent map emits nothing, so a guest
                // with no config interfaces and no agent addresses produces no rows. Each row gets
                // a blank name and bridge, and its MAC is the upper-cased key.
                if (interfaces.Count == 0 && agentMap != null)
                {
                    foreach (var kv in agentMap)
                    {
                        response.AddRows(
                            vmid, node, type,
                            string.Empty, kv.Key, string.Empty,
                            string.Join(pumrk.isilq(8273), kv.Value),
                            pumrk.isilq(8359),
                            unixTime(request)
                        );
                        totalInstances++;
                    }
                    // Skips the config-based loop, which would have nothing to iterate.
                    continue;
                }

                foreach (var iface in interfaces)
                {
                    
                    // Config addresses come first as a single string, which may already hold
                    // several joined values. Agent IPs are appended unless an identical whole
                    // string is already present.
                    var ips = new List<string>();
                    if (!string.IsNullOrWhiteSpace(iface.Addresses)) ips.Add(iface.Addresses);
                    if (agentMap != null && !string.IsNullOrWhiteSpace(iface.MacAddress) && agentMap.TryGetValue(iface.MacAddress.ToUpperInvariant(), out var agentIps))
                        foreach (string a in agentIps) if (!ips.Contains(a)) ips.Add(a);

                    // With no addresses, the config marker is used. With config addresses and any
                    // agent map, even one that added nothing, the combined marker is used.
                    // Otherwise the marker is config when config addresses exist and agent when
                    // they do not.
                    string source;
                    if (ips.Count == 0) source = pumrk.isilq(8380);
                    else if (!string.IsNullOrWhiteSpace(iface.Addresses) && agentMap != null)
                        source = pumrk.isilq(8396);
                    else source = !string.IsNullOrWhiteSpace(iface.Addresses)
                                  ? pumrk.isilq(8380)
                                  : pumrk.isilq(8359);

                    response.AddRows(
                        vmid,
                        node,
                        type,
                        iface.Name,
                        iface.MacAddress,
                        iface.Bridge,
                        string.Join(pumrk.isilq(8273), ips),
                        source,
                        unixTime(request)
                    );
                    totalInstances++;
                }
            }
        }
        finally
        {
            client?.Dispose();
        }
        response.SetRowCount(totalInstances);
    }

    /// <summary>
    /// Name is always set by the parser. MacAddress, Addresses and Bridge stay null when the entry
    /// lacks them, and are passed to AddRows as null.
    /// </summary>
    private struct NetworkInterfaceEntry
    {
        public string Name;
        public string MacAddress;
        public string Addresses;
        public string Bridge;
    }
    /// <summary>
    /// Probes keys made of a fixed prefix plus 0 to 63, skipping missing or blank values. Each
    /// value is split on ',' into key=value options; a token without '=' gets an empty value. One
    /// key sets the bridge, two keys add addresses (joined with a separator when both appear), and
    /// one key sets the MAC. Any other option whose value looks like a MAC fills the MAC only while
    /// it is still empty, and a later explicit MAC option overwrites it.
    /// </summary>
    private static List<NetworkInterfaceEntry> ParseNetworkInterfaces(string vmType, ProxmoxVmConfig? cfg)
    {
        var result = new List<NetworkInterfaceEntry>();
        if (cfg == null) return result;

        for (int i = 0; i < 64; i++)
        {
            string key = pumrk.isilq(9234) + i;
            string? val = cfg.Get(key);
            if (string.IsNullOrWhiteSpace(val)) continue;

            var e = new NetworkInterfaceEntry { Name = key };
            foreach (string part in val.Split(',', StringSplitOptions.None))
            {
                if (string.IsNullOrWhiteSpace(part)) continue;
                int eq = part.IndexOf('=');

                string optionKey, optionValue;
                if (eq < 0)
                {
                    optionKey = part.Trim();
                    optionValue = string.Empty;
                }
                else
                {
                    optionKey = part[..eq].Trim();
                    optionValue = part[(eq + 1)..].Trim();
                }

                if (optionKey.Equals(pumrk.isilq(9277), StringComparison.OrdinalIgnoreCase))
                    e.Bridge = optionValue;
                else if (optionKey.Equals(pumrk.isilq(9328), StringComparison.OrdinalIgnoreCase)
                      || optionKey.Equals(pumrk.isilq(9337), StringComparison.OrdinalIgnoreCase))
                {
                    if (string.IsNullOrWhiteSpace(e.Addresses)) e.Addresses = optionValue;
                    else e.Addresses = e.Addresses + pumrk.isilq(9341) + optionValue;
                }
                else if (optionKey.Equals(pumrk.isilq(9343), StringComparison.OrdinalIgnoreCase))
                    e.MacAddress = optionValue;
                else if (string.IsNullOrWhiteSpace(e.MacAddress) && !string.IsNullOrWhiteSpace(optionValue) && IsMacAddress(optionValue))
                    e.MacAddress = optionValue;
            }
            result.Add(e);
        }
        return result;
    }
    /// <summary>
    /// Requires exactly 17 characters, with ':' at indexes 2, 5, 8, 11 and 14 (where (i+1)%3 is 0)
    /// and hex digits elsewhere. "aa:bb:cc:dd:ee:ff" passes; the dash form "aa-bb-cc-dd-ee-ff"
    /// fails.
    /// </summary>
    private static bool IsMacAddress(string candidate)
    {
        if (string.IsNullOrWhiteSpace(candidate)) return false;
        if (candidate.Length != 17) return false;
        for (int i = 0; i < candidate.Length; i++)
        {
            char c = candidate[i];
            if ((i + 1) % 3 == 0) { if (c != ':') return false; }
            else if (!IsHexDigit(c)) return false;
        }
        return true;
    }
    private static bool IsHexDigit(char c)
        => (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F') || (c >= 'a' && c <= 'f');
    /// <summary>
    /// Skips agent interfaces that lack a hardware address or an address list. Keys are
    /// upper-cased, so repeated MACs merge into one list. A MAC whose addresses are all ignored
    /// still gets an empty list, which in the fallback path yields a row with an empty address
    /// cell.
    /// </summary>
    private static Dictionary<string, List<string>> MapAgentAddresses(ProxmoxAgentInterfacesResponse? resp)
    {
        var map = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        if (resp?.Result == null) return map;
        foreach (var iface in resp.Result)
        {
            if (string.IsNullOrWhiteSpace(iface?.HardwareAddress) || iface.IpAddresses == null) continue;
            string mac = iface.HardwareAddress.ToUpperInvariant();
            if (!map.TryGetValue(mac, out var ips)) { ips = new List<string>(); map[mac] = ips; }
            foreach (var a in iface.IpAddresses)
                if (!string.IsNullOrWhiteSpace(a?.IpAddress) && !IsIgnoredAddress(a.IpAddress))
                    ips.Add(a.IpAddress);
        }
        return map;
    }
    /// <summary>
    /// Matches two exact strings, or a prefix ignoring case. The null-forgiving operator relies on
    /// the caller passing only non-blank values.
    /// </summary>
    private static bool IsIgnoredAddress(string? s)
        => s == pumrk.isilq(9406)
        || s == pumrk.isilq(9421)
        || s!.StartsWith(pumrk.isilq(9429), StringComparison.OrdinalIgnoreCase);
}
