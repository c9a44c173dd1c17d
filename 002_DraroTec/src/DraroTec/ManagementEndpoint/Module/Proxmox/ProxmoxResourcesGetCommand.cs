/*
 * Lists the cluster's resources, one row per resource, with identity, status, CPU, memory, disk
 * and uptime figures, optionally narrowed by the Type argument. The argument value is read by name
 * and passed to the API unchanged. One login, one call and a logout in the finally block frame the
 * request.
 */
using System;
using System.Collections.Generic;
using CytaTro.Server.DraroTec;
using ElviNia;
using ElviNia.Dto;

namespace DraroTec.ManagementEndpoint.Module.Proxmox;

/// <summary>
/// Command: Proxmox.ResourcesGet
/// 
/// Return the cluster's resources, optionally of one type only. One row per resource.
/// </summary>
internal class ProxmoxResourcesGetCommand : ProxmoxCommandBase
{
	private const string TypeArgumentName = "Type";

	public override string Name { get; } = "Proxmox.ResourcesGet";

	public ProxmoxResourcesGetCommand()
	{
		// The argument is optional with an empty default. Its value is not checked against the
		// listed types here, so any other text goes to the API as given.
		this.Arguments.Add(new RalteBexModuleCommandArgument(name: TypeArgumentName, description: "Resource type to return: vm, storage, node or sdn. Empty returns all resources.", isRequired: false, defaultValue: "", true));
	}

	public override void HandleRequest(CytaTro.Server.DraroTec.DraroTecRequest request, CytaTro.Server.DraroTec.ResponseBuilder responseBuilder)
	{
		this.PrepareRequest(request, responseBuilder);
		this.ValidateArguments(request.Parameters);

		string type = string.Empty;

		foreach (RalteBexModuleCommandArgument argument in this.Arguments)
		{
			if (string.Equals(argument.Name, TypeArgumentName, StringComparison.Ordinal))
			{
				type = argument.GetArgumentValue(request.Parameters);
			}
		}

		responseBuilder.AddColumn("Id", "Id", typeof(string), false, false, false);
		responseBuilder.AddColumn("Type", "Type", typeof(string), true, false, false);
		responseBuilder.AddColumn("Node", "Node", typeof(string), true, false, false);
		responseBuilder.AddColumn("Name", "Name", typeof(string), true, false, false);
		responseBuilder.AddColumn("Status", "Status", typeof(string), true, false, false);
		responseBuilder.AddColumn("CPU", "CPU Usage", typeof(double), true, false, false);
		responseBuilder.AddColumn("MaxCPU", "CPU Cores", typeof(double), true, false, false);
		responseBuilder.AddColumn("Memory", "Memory Used", typeof(long), true, false, false);
		responseBuilder.AddColumn("MaxMemory", "Memory Total", typeof(long), true, false, false);
		responseBuilder.AddColumn("Disk", "Disk", typeof(long), true, false, false);
		responseBuilder.AddColumn("MaxDisk", "Disk Total", typeof(long), true, false, false);
		responseBuilder.AddColumn("Uptime", "Uptime", typeof(long), true, false, false);
		responseBuilder.AddColumn("Host", "Host", typeof(string), false, false, false);

		ProxmoxClient? client   = null;
		int            rowCount = 0;

		try
		{
			client = ProxmoxConnectionManager.ConnectAndLogin(Scheme, Port, request, DisableServerCertificateValidation);

			// A null result becomes an empty list, so the response then has no rows and a row
			// count of 0 rather than failing.
			foreach (ProxmoxResource resource in client.GetClusterResourcesAsync(type, ct: default).GetAwaiter().GetResult() ?? new List<ProxmoxResource>())
			{
				// Text fields fall back to empty strings when null, while the numeric fields are
				// passed on without any fallback.
				responseBuilder.AddRows(
					resource.Id ?? string.Empty,
					resource.Type ?? string.Empty,
					resource.Node ?? string.Empty,
					resource.Name ?? string.Empty,
					resource.Status ?? string.Empty,
					resource.Cpu,
					resource.MaxCpu,
					resource.Mem,
					resource.MaxMem,
					resource.Disk,
					resource.MaxDisk,
					resource.Uptime,
					ProxmoxArgsCommon.ProxmoxHostIpOrNameOrNameWithDomainFromRequest(request));
				// Counts every resource returned, so with a Type of vm the row count equals the
				// number of guests the API reports.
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
