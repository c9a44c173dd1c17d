/*
 * Reports one row per cluster node with uptime, CPU, memory, root file system and version figures
 * taken from that node's status. It lists the cluster status and keeps only entries typed node. It
 * then makes one further status request per node, all over the one logged-in client that the
 * finally block logs out.
 */
using System;
using System.Collections.Generic;
using CytaTro.Server.DraroTec;
using ElviNia;
using ElviNia.Dto;

namespace DraroTec.ManagementEndpoint.Module.Proxmox;

/// <summary>
/// Command: Proxmox.NodeStatusGet
/// 
/// Return the status of each node of the cluster: uptime, CPU, memory, root file system and
/// versions. One row per node.
/// </summary>
internal class ProxmoxNodeStatusGetCommand : ProxmoxCommandBase
{
	public override string Name { get; } = "Proxmox.NodeStatusGet";

	/// <summary>
	/// This class declares no arguments, and this method calls no ValidateArguments.
	/// </summary>
	public override void HandleRequest(CytaTro.Server.DraroTec.DraroTecRequest request, CytaTro.Server.DraroTec.ResponseBuilder responseBuilder)
	{
		this.PrepareRequest(request, responseBuilder);

		responseBuilder.AddColumn("Node", "Node", typeof(string), false, false, false);
		responseBuilder.AddColumn("Uptime", "Uptime", typeof(long), true, false, false);
		responseBuilder.AddColumn("CPU", "CPU Usage", typeof(double), true, false, false);
		responseBuilder.AddColumn("CPUs", "CPU Cores", typeof(long), true, false, false);
		responseBuilder.AddColumn("MemoryUsed", "Memory Used", typeof(long), true, false, false);
		responseBuilder.AddColumn("MemoryTotal", "Memory Total", typeof(long), true, false, false);
		responseBuilder.AddColumn("RootFsUsed", "Root FS Used", typeof(long), true, false, false);
		responseBuilder.AddColumn("RootFsTotal", "Root FS Total", typeof(long), true, false, false);
		responseBuilder.AddColumn("PveVersion", "PVE Version", typeof(string), true, false, false);
		responseBuilder.AddColumn("KernelVersion", "Kernel Version", typeof(string), true, false, false);
		responseBuilder.AddColumn("Host", "Host", typeof(string), false, false, false);

		ProxmoxClient? client   = null;
		int            rowCount = 0;

		try
		{
			client = ProxmoxConnectionManager.ConnectAndLogin(Scheme, Port, request, DisableServerCertificateValidation);
			// One entry per cluster node; the cluster entry itself is skipped.
			foreach (ProxmoxClusterStatusItem item in client.GetClusterStatusAsync(ct: default).GetAwaiter().GetResult() ?? new List<ProxmoxClusterStatusItem>())
			{
				// The match ignores case, so an entry typed "Node" counts as a node as well.
				if (!string.Equals(item.Type, "node", StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}

				// A null status still yields a row: every figure falls back to 0 and each version
				// string to empty. A missing CpuInfo, Memory or RootFs does the same for its own
				// fields only. Each node costs one extra request, made in cluster status order.
				ProxmoxNodeStatus status = client.GetNodeStatusAsync(item.Name, ct: default).GetAwaiter().GetResult();
				responseBuilder.AddRows(
					item.Name,
					status?.Uptime ?? 0L,
					status?.Cpu ?? 0d,
					status?.CpuInfo?.Cpus ?? 0L,
					status?.Memory?.Used ?? 0L,
					status?.Memory?.Total ?? 0L,
					status?.RootFs?.Used ?? 0L,
					status?.RootFs?.Total ?? 0L,
					status?.PveVersion ?? string.Empty,
					status?.KernelVersion ?? string.Empty,
					ProxmoxArgsCommon.ProxmoxHostIpOrNameOrNameWithDomainFromRequest(request));
				rowCount++;
			}
		}
		finally
		{
			ProxmoxConnectionManager.Logout(client);
		}

		responseBuilder.SetRowCount(rowCount);
	}
}
