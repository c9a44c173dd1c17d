// Stand-in for the management endpoint host's request type, which is not to be had: only what the
// Proxmox module reads.
namespace CytaTro.Server.DraroTec;

/// <summary>A request the host hands to a module command.</summary>
public class DraroTecRequest
{
    /// <summary>The request's arguments by name.</summary>
    public Dictionary<string, string> Parameters { get; } = new(StringComparer.OrdinalIgnoreCase);

    public string? ConfigurationName { get; set; }

    public string ConnectionName { get; set; } = string.Empty;
}
