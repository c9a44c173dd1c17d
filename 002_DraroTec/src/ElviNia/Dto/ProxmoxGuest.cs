using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ElviNia.Dto;

/// <summary>Antwort von /nodes/{node}/{type}/{vmid}/status/current.</summary>
public class ProxmoxVmStatus
{
    public string Name { get; set; }
    /// <summary>Roher Status, z. B. <c>running</c>.</summary>
    public string Status { get; set; }
    public long Uptime { get; set; }
    public double Cpu { get; set; }
    public double Cpus { get; set; }
    public long Mem { get; set; }
    public long MaxMem { get; set; }
    public long Disk { get; set; }
    public long MaxDisk { get; set; }
    public long Pid { get; set; }
    public string Lock { get; set; }
    public int Template { get; set; }
}

/// <summary>Die Konfiguration eines Gasts, roh als Dictionary.</summary>
public class ProxmoxVmConfig
{
    public Dictionary<string, object> Raw { get; set; } = new Dictionary<string, object>();

    /// <summary>Der Wert eines Schlüssels als Text, oder <c>null</c>.</summary>
    public string Get(string key)
    {
        if (key == null || !Raw.TryGetValue(key, out object value) || value == null)
        {
            return null;
        }
        return value is JsonElement { ValueKind: JsonValueKind.String } element ? element.GetString() : value.ToString();
    }
}

/// <summary>Eine Zeile von /nodes/{node}/{type}/{vmid}/rrddata.</summary>
public class ProxmoxRrdData
{
    public long Time { get; set; }
    [JsonPropertyName("cpu")]
    public double? CpuUsage { get; set; }
    [JsonPropertyName("mem")]
    public double? Memory { get; set; }
    [JsonPropertyName("maxmem")]
    public double? MaxMemory { get; set; }
    public double? Swap { get; set; }
    public double? MaxSwap { get; set; }
    public double? DiskRead { get; set; }
    public double? DiskWrite { get; set; }
    [JsonPropertyName("netin")]
    public double? NetworkIn { get; set; }
    [JsonPropertyName("netout")]
    public double? NetworkOut { get; set; }
    public double? PressureCPUSome { get; set; }
    public double? PressureMemorySome { get; set; }

    /// <summary>Belegter Speicher in Prozent von <c>maxmem</c>.</summary>
    [JsonIgnore]
    public double? MemoryPercentage => MaxMemory > 0 ? Memory * 100 / MaxMemory : null;

    /// <summary>Belegter Swap in Prozent von <c>maxswap</c>.</summary>
    [JsonIgnore]
    public double? SwapPercentage => MaxSwap > 0 ? Swap * 100 / MaxSwap : null;
}

/// <summary>Antwort von agent/network-get-interfaces.</summary>
public class ProxmoxAgentInterfacesResponse
{
    public List<ProxmoxAgentInterface> Result { get; set; }
}

/// <summary>Eine Netzwerk-Schnittstelle, wie der Guest-Agent sie meldet.</summary>
public class ProxmoxAgentInterface
{
    [JsonPropertyName("hardware-address")]
    public string HardwareAddress { get; set; }
    [JsonPropertyName("ip-addresses")]
    public List<ProxmoxAgentIpAddress> IpAddresses { get; set; }
}

/// <summary>Eine IP-Adresse einer Agent-Schnittstelle.</summary>
public class ProxmoxAgentIpAddress
{
    [JsonPropertyName("ip-address")]
    public string IpAddress { get; set; }
}

/// <summary>Antwort von agent/get-fsinfo.</summary>
public class ProxmoxAgentFsInfoResponse
{
    public List<ProxmoxAgentFileSystem> Result { get; set; }

    /// <summary>Die gemeldeten Dateisysteme, leer ohne Ergebnis.</summary>
    [JsonIgnore]
    public List<ProxmoxAgentFileSystem> FileSystems => Result ?? new List<ProxmoxAgentFileSystem>();
}

/// <summary>Ein Dateisystem, wie der Guest-Agent es meldet.</summary>
public class ProxmoxAgentFileSystem
{
    public string Type { get; set; }
    [JsonPropertyName("total-bytes")]
    public long TotalBytes { get; set; }
    [JsonPropertyName("used-bytes")]
    public long UsedBytes { get; set; }
}

/// <summary>Antwort von GET agent/file-read.</summary>
public class ProxmoxAgentFileRead
{
    public string Content { get; set; }
}

/// <summary>Antwort von /nodes/{node}/tasks/{upid}/status.</summary>
public class ProxmoxTaskStatus
{
    /// <summary><c>running</c> oder <c>stopped</c>.</summary>
    public string Status { get; set; }
    public string ExitStatus { get; set; }
    public long StartTime { get; set; }
    public long Pid { get; set; }
    public string Type { get; set; }
    public string Id { get; set; }
    public string User { get; set; }
}
