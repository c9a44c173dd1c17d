/*
 * Answers the proxmoxserverinfo command by logging in to the configured Proxmox endpoint and
 * returning a single row with the client's host and session and the request's configuration and
 * connection names; the client is logged out in finally.
 */
using CytaTro.Server.DraroTec;
using ElviNia;

/// <summary>Returns connection information for the configured Proxmox endpoint.</summary>
internal class GetServerInfo : ProxmoxCommandBase
{
    public override string Name => "proxmoxserverinfo";

    public override void HandleRequest(DraroTecRequest request, ResponseBuilder builder)
    {
        this.PrepareRequest(request, builder);

        builder.AddColumn("Host", "Host", typeof(string), false, false, true);
        builder.AddColumn("Session", "Session", typeof(string), false, false, true);
        builder.AddColumn("ConfigurationName", "ConfigurationName", typeof(string), false, false, false);
        builder.AddColumn("ConnectionName", "ConnectionName", typeof(string), true, false, false);

        ProxmoxClient? proxmox = null;

        try
        {
            // The row shows the session opened by this login, which the logout below closes again.
            proxmox = DraroTec.ManagementEndpoint.Module.Proxmox.ProxmoxConnectionManager.ConnectAndLogin(Scheme, Port, request, DisableServerCertificateValidation);

            // A null host, session or configuration name is written as an empty string.
            builder.AddRows(
                    proxmox.Host ?? string.Empty,
                    proxmox.Session ?? string.Empty,
                    request.ConfigurationName ?? string.Empty,
                    request.ConnectionName);
        }
        finally
        {
            DraroTec.ManagementEndpoint.Module.Proxmox.ProxmoxConnectionManager.Logout(proxmox);
        }
    }
}
