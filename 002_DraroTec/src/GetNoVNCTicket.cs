/*
 * Answers the proxmoxnovnc command by logging in once. For each node/type/vmid entry in the
 * Instances argument, it asks Proxmox for a VNC proxy ticket and writes one row pairing the ticket
 * and CSRF token with the client's host and base URL. Entries are processed in order, and the
 * client is logged out in finally however the loop ends.
 */
using CytaTro.Server.DraroTec;
using ElviNia;
using DraroTec.ManagementEndpoint.Module;

/// <summary>Generates Proxmox VNC tickets for the requested instances.</summary>
internal class GetNoVNCTicket : ProxmoxCommandBase
{
    private const string ArgumentInstances = "Instances";

    public override string Name => "proxmoxnovnc";

    public GetNoVNCTicket()
    {
        this.Arguments.Add(new RalteBexModuleCommandArgument(ArgumentInstances, "Semicolon-separated list of instances in the node/type/vmid format.", true, "", true));
    }

    public override void HandleRequest(DraroTecRequest request, ResponseBuilder builder)
    {
        this.PrepareRequest(request, builder);
        this.ValidateArguments(request.Parameters);

        var instances = string.Empty;
        foreach (var argument in this.Arguments)
        {
            // An ordinal, case-sensitive name match; Instances is the only argument this command
            // declares.
            if (string.Equals(argument.Name, ArgumentInstances))
            {
                instances = argument.GetArgumentValue(request.Parameters);
            }
        }

        builder.AddColumn("Node", "Node", typeof(string), false, false, false);
        builder.AddColumn("InstanceType", "InstanceType", typeof(string), false, false, false);
        builder.AddColumn("InstanceId", "InstanceId", typeof(string), false, false, false);
        builder.AddColumn("Ticket", "Ticket", typeof(string), false, false, true);
        builder.AddColumn("CsrfPreventionToken", "CsrfPreventionToken", typeof(string), false, false, false);
        builder.AddColumn("Host", "Host", typeof(string), false, false, true);
        builder.AddColumn("BaseUrl", "BaseUrl", typeof(string), false, false, true);
        builder.AddColumn("ConnectionName", "ConnectionName", typeof(string), true, false, false);

        ProxmoxClient? proxmox = null;

        try
        {
            proxmox = DraroTec.ManagementEndpoint.Module.Proxmox.ProxmoxConnectionManager.ConnectAndLogin(Scheme, Port, request, DisableServerCertificateValidation);

            // Empty pieces from doubled or trailing semicolons are skipped below.
            foreach (var instanceSpec in instances.Split(';'))
            {
                if (string.IsNullOrEmpty(instanceSpec)) continue;

                var instanceSpecParts = instanceSpec.Split('/');
                // An entry such as pve1/qemu throws and ends the request; there is no per-entry
                // recovery here, so one bad entry stops all later ones.
                if (instanceSpecParts.Length != 3)
                {
                    throw new JaldeVel($"Proxmox VNC arguments are invalid: `{instanceSpec}` is not in the `node/type/vmid` format.");
                }

                var node = instanceSpecParts[0];
                var type = instanceSpecParts[1];
                var vmid = instanceSpecParts[2];

                // Failures from this call are not caught per entry, so any error ends the whole
                // request, unlike the warning path in the metrics command.
                var ticket = proxmox.CreateVncProxyAsync(node, type, vmid, true).GetAwaiter().GetResult();

                // A null ticket still yields a row, with empty Ticket and CsrfPreventionToken
                // values.
                builder.AddRows(
                    node,
                    type,
                    vmid,
                    ticket?.Ticket ?? string.Empty,
                    ticket?.CsrfPreventionToken ?? string.Empty,
                    proxmox.Host ?? string.Empty,
                    proxmox.BaseUrl ?? string.Empty,
                    request.ConnectionName);
            }
        }
        finally
        {
            DraroTec.ManagementEndpoint.Module.Proxmox.ProxmoxConnectionManager.Logout(proxmox);
        }
    }
}
