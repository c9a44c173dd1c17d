/*
 * Data holders that System.Text.Json fills from the Proxmox VE cluster endpoints named in their
 * summaries, with no behaviour of their own. Only the hyphenated keys are mapped by
 * JsonPropertyName, so the other properties match the API's lower-case keys only if the reading
 * code's serializer options match names case-insensitively.
 */
using System.Text.Json.Serialization;

namespace ElviNia.Dto;

/// <summary>Ein Eintrag von /cluster/resources.</summary>
public class ProxmoxResource
{
    public string Id { get; set; }
    public string Type { get; set; }
    public string Node { get; set; }
    public long VmId { get; set; }
    public string Name { get; set; }
    public string Status { get; set; }
    /// <summary>
    /// A 0/1 flag kept as int, since System.Text.Json will not read a JSON number into a bool.
    /// </summary>
    public int Template { get; set; }
    public long Uptime { get; set; }
    public double Cpu { get; set; }
    public double MaxCpu { get; set; }
    public long Mem { get; set; }
    public long MaxMem { get; set; }
    public long Disk { get; set; }
    public long MaxDisk { get; set; }
    public string HaState { get; set; }
    public string Pool { get; set; }
    public string Tags { get; set; }
    public string Lock { get; set; }
}

/// <summary>Ein Eintrag von /cluster/status (Cluster oder Node).</summary>
public class ProxmoxClusterStatusItem
{
    public string Type { get; set; }
    public string Id { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Online and Local are also 0/1 numbers, read as int for the same reason as Template.
    /// </summary>
    public int Online { get; set; }
    public int Local { get; set; }
    public long NodeId { get; set; }
    public string Ip { get; set; }
}

/// <summary>Antwort von /cluster/options.</summary>
public class ProxmoxClusterOptions
{
    [JsonPropertyName("tag-style")]
    public ProxmoxTagStyle TagStyle { get; set; }
}

/// <summary>Die Tag-Darstellung des Clusters (Option tag-style).</summary>
public class ProxmoxTagStyle
{
    /// <summary>Sortierung der Tags: <c>config</c> oder <c>alphabetical</c>.</summary>
    public string Ordering { get; set; }
    [JsonPropertyName("color-map")]
    public string ColorMap { get; set; }
    public string Shape { get; set; }
    /// <summary>
    /// Nullable, so a missing key stays null instead of reading as 0.
    /// </summary>
    [JsonPropertyName("case-sensitive")]
    public int? CaseSensitive { get; set; }
}
