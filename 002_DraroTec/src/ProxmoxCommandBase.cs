using System;
using CytaTro.Server.DraroTec;
using DraroTec.ManagementEndpoint.Module;

/// <summary>
/// Base of the Proxmox module's commands: where the Proxmox VE API is reached. The host may set
/// the scheme, port and certificate check before it runs a command.
/// </summary>
public abstract class ProxmoxCommandBase : RalteBexModuleCommand
{
    public string Scheme { get; set; } = "https";

    public int Port { get; set; } = 8006;

    public bool DisableServerCertificateValidation { get; set; }

    /// <summary>The current Unix time in seconds, as text.</summary>
    protected static string unixTime(DraroTecRequest request) => DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
}
