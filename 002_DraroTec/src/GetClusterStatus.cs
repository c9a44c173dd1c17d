/*
 * Answers the proxmoxclusterstatus command by logging in to the Proxmox endpoint, fetching the
 * cluster status list and writing one row per entry whose type is node. The columns are declared
 * first, the client is logged out in a finally block however the request ends, and the row count
 * is set last.
 */
using System;
using CytaTro.Server.DraroTec;
using ElviNia;

/// <summary>Lists Proxmox cluster nodes as seen by the management endpoint.</summary>
internal class GetClusterStatus : ProxmoxCommandBase
{
    public override string Name => "proxmoxclusterstatus";

    public override void HandleRequest(DraroTecRequest request, ResponseBuilder builder)
    {
        this.PrepareRequest(request, builder);

        builder.AddColumn("Name", "Name", typeof(string), true, false, false);
        builder.AddColumn("Id", "Id", typeof(string), true, false, false);
        builder.AddColumn("Online", "Online", typeof(bool), true, false, false);
        builder.AddColumn("Local", "Local", typeof(bool), true, false, false);
        builder.AddColumn("NodeId", "NodeId", typeof(long), false, false, false);
        builder.AddColumn("SourceConfiguration", "SourceConfiguration", typeof(string), false, false, false);
        builder.AddColumn("ConnectionName", "ConnectionName", typeof(string), false, false, false);

        // Declared outside the try so the finally block can reach it; it is still null there if
        // ConnectAndLogin threw.
        ProxmoxClient? proxmox = null;

        int rowCount = 0;
        try
        {
            proxmox = DraroTec.ManagementEndpoint.Module.Proxmox.ProxmoxConnectionManager.ConnectAndLogin(Scheme, Port, request, DisableServerCertificateValidation);
            var nodes = proxmox.GetClusterStatusAsync().GetAwaiter().GetResult();

            // Returning here still runs the logout in finally but skips SetRowCount.
            if (nodes is null)
                return;
            foreach (var node in nodes)
            {
                // Entries of any other type are dropped; the match ignores case, so NODE also
                // passes.
                if (!string.Equals(node.Type, "node", StringComparison.OrdinalIgnoreCase)) continue;

                // Online and Local become true only for exactly 1; null or any other value gives
                // false.
                builder.AddRows(
                    node.Name ?? string.Empty,
                    node.Id ?? string.Empty,
                    node.Online is 1,
                    node.Local is 1,
                    node.NodeId,
                    request.ConfigurationName ?? string.Empty,
                    request.ConnectionName);
                rowCount++;
            }
        }
        finally
        {
            DraroTec.ManagementEndpoint.Module.Proxmox.ProxmoxConnectionManager.Logout(proxmox);
        }
        builder.SetRowCount(rowCount);
    }
}
