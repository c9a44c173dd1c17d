/*
 * Lists the package updates available on every cluster node, one row per node and package. It
 * reads the cluster status and keeps entries typed node. For each such node it asks for that
 * node's apt updates, all over one logged-in client that the finally block logs out.
 */
using System;
using System.Collections.Generic;
using CytaTro.Server.DraroTec;
using ElviNia;
using ElviNia.Dto;

namespace DraroTec.ManagementEndpoint.Module.Proxmox;

/// <summary>
/// Command: Proxmox.UpdatesAvailableGet
/// 
/// Return the package updates available on each node of the cluster. One row per node and package.
/// </summary>
internal class ProxmoxUpdatesAvailableGetCommand : ProxmoxCommandBase
{
	public override string Name { get; } = "Proxmox.UpdatesAvailableGet";

	public override void HandleRequest(CytaTro.Server.DraroTec.DraroTecRequest request, CytaTro.Server.DraroTec.ResponseBuilder responseBuilder)
	{
		this.PrepareRequest(request, responseBuilder);

		responseBuilder.AddColumn("Node", "Node", typeof(string), false, false, false);
		responseBuilder.AddColumn("Package", "Package", typeof(string), false, false, false);
		responseBuilder.AddColumn("OldVersion", "Installed Version", typeof(string), true, false, false);
		responseBuilder.AddColumn("Version", "Version", typeof(string), true, false, false);
		responseBuilder.AddColumn("Title", "Title", typeof(string), true, false, false);
		responseBuilder.AddColumn("Origin", "Origin", typeof(string), true, false, false);
		responseBuilder.AddColumn("Priority", "Priority", typeof(string), true, false, false);
		responseBuilder.AddColumn("Host", "Host", typeof(string), false, false, false);

		ProxmoxClient? client   = null;
		int            rowCount = 0;

		try
		{
			client = ProxmoxConnectionManager.ConnectAndLogin(Scheme, Port, request, DisableServerCertificateValidation);
			// One entry per cluster node; the cluster entry itself is skipped.
			foreach (ProxmoxClusterStatusItem item in client.GetClusterStatusAsync(ct: default).GetAwaiter().GetResult() ?? new List<ProxmoxClusterStatusItem>())
			{
				if (!string.Equals(item.Type, "node", StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}

				// A null or empty update list adds nothing, so a node with no pending updates does
				// not appear in the response at all.
				foreach (ProxmoxAptUpdate update in client.GetAptUpdatesAsync(item.Name, ct: default).GetAwaiter().GetResult() ?? new List<ProxmoxAptUpdate>())
				{
					responseBuilder.AddRows(
						item.Name,
						update.Package ?? string.Empty,
						update.OldVersion ?? string.Empty,
						update.Version ?? string.Empty,
						update.Title ?? string.Empty,
						update.Origin ?? string.Empty,
						update.Priority ?? string.Empty,
						ProxmoxArgsCommon.ProxmoxHostIpOrNameOrNameWithDomainFromRequest(request));
					// Counts packages across all nodes: two nodes with three and five updates give
					// 8.
					rowCount++;
				}
			}
		}
		finally
		{
			ProxmoxConnectionManager.Logout(client);
		}

		responseBuilder.SetRowCount(rowCount);
	}
}
