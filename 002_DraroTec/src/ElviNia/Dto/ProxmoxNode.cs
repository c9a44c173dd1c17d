/*
 * Data holders that System.Text.Json fills from a node's status and its apt update listing. Memory
 * and RootFs share one used/total shape in bytes, and CpuInfo is a nested object that stays null
 * when its key is missing.
 */
using System.Text.Json.Serialization;

namespace ElviNia.Dto;

/// <summary>Antwort von /nodes/{node}/status.</summary>
public class ProxmoxNodeStatus
{
    public long Uptime { get; set; }
    public double Cpu { get; set; }
    public ProxmoxNodeCpuInfo CpuInfo { get; set; }
    public ProxmoxNodeUsage Memory { get; set; }
    public ProxmoxNodeUsage RootFs { get; set; }
    public string PveVersion { get; set; }
    /// <summary>
    /// The API names the kernel field kversion, hence the explicit mapping.
    /// </summary>
    [JsonPropertyName("kversion")]
    public string KernelVersion { get; set; }
}

/// <summary>CPU-Angaben eines Nodes.</summary>
public class ProxmoxNodeCpuInfo
{
    public long Cpus { get; set; }
}

/// <summary>Belegt und gesamt, in Bytes.</summary>
public class ProxmoxNodeUsage
{
    public long Used { get; set; }
    public long Total { get; set; }
}

/// <summary>Ein verfügbares Paket-Update aus /nodes/{node}/apt/update.</summary>
public class ProxmoxAptUpdate
{
    public string Package { get; set; }
    public string OldVersion { get; set; }
    public string Version { get; set; }
    public string Title { get; set; }
    public string Origin { get; set; }
    public string Priority { get; set; }
}
