/*
 * Looks up the current status of each task listed in the Tasks argument, one row per task, without
 * waiting for any of them. Each entry yields a node and a UPID. The entry is split at its first
 * slash, or, for a bare UPID, the node comes from ProxmoxTasksGetCommand.NodeFromUpid. One status
 * request per task then runs over one logged-in client that the finally block logs out.
 */
using System;
using CytaTro.Server.DraroTec;
using ElviNia;
using ElviNia.Dto;

namespace DraroTec.ManagementEndpoint.Module.Proxmox;

/// <summary>
/// Command: Proxmox.TaskStatusGet
/// 
/// Return the current status of one or more Proxmox VE tasks without waiting for them. Entries are
/// separated by ';' and given either as "node/UPID" or as a bare UPID whose node is read from the
/// UPID itself.
/// </summary>
internal class ProxmoxTaskStatusGetCommand : ProxmoxCommandBase
{
	private const string TasksArgumentName = "Tasks";

	public override string Name { get; } = "Proxmox.TaskStatusGet";

	public ProxmoxTaskStatusGetCommand()
	{
		this.Arguments.Add(new RalteBexModuleCommandArgument(name: TasksArgumentName, description: "Semicolon-separated list of tasks. Each entry is either 'node/UPID' or a bare UPID (the node is then read from the UPID).", isRequired: true, defaultValue: "", true));
	}

	public override void HandleRequest(CytaTro.Server.DraroTec.DraroTecRequest request, CytaTro.Server.DraroTec.ResponseBuilder responseBuilder)
	{
		this.PrepareRequest(request, responseBuilder);
		this.ValidateArguments(request.Parameters);

		string tasks = string.Empty;

		foreach (RalteBexModuleCommandArgument argument in this.Arguments)
		{
			if (string.Equals(argument.Name, TasksArgumentName, StringComparison.Ordinal))
			{
				tasks = argument.GetArgumentValue(request.Parameters);
			}
		}

		responseBuilder.AddColumn("Node", "Node", typeof(string), false, false, false);
		responseBuilder.AddColumn("Upid", "UPID", typeof(string), false, false, false);
		responseBuilder.AddColumn("Status", "Status", typeof(string), true, false, false);
		responseBuilder.AddColumn("ExitStatus", "Exit Status", typeof(string), true, false, false);
		responseBuilder.AddColumn("StartTime", "Start Time", typeof(long), true, false, false);
		responseBuilder.AddColumn("Type", "Type", typeof(string), true, false, false);
		responseBuilder.AddColumn("Id", "Id", typeof(string), true, false, false);
		responseBuilder.AddColumn("User", "User", typeof(string), true, false, false);
		responseBuilder.AddColumn("Host", "Host", typeof(string), false, false, false);

		ProxmoxClient? client   = null;
		int            rowCount = 0;

		try
		{
			client = ProxmoxConnectionManager.ConnectAndLogin(Scheme, Port, request, DisableServerCertificateValidation);

			// Empty and whitespace-only pieces between semicolons are skipped, so a trailing ';'
			// adds no row.
			foreach (string entry in tasks.Split(';', StringSplitOptions.None))
			{
				if (string.IsNullOrWhiteSpace(entry))
				{
					continue;
				}

				// Only the first slash splits: "pve1/abc/def" gives node "pve1" and UPID
				// "abc/def", with both halves trimmed. An entry with no slash is trimmed whole and
				// used as the UPID.
				int     slashIndex = entry.IndexOf('/');
				string  upid       = (slashIndex < 0 ? entry : entry.Substring(slashIndex + 1)).Trim();
				string? node       = slashIndex < 0 ? ProxmoxTasksGetCommand.NodeFromUpid(upid) : entry.Substring(0, slashIndex).Trim();

				// An entry starting with '/' gives an empty node and fails here, as does a bare
				// UPID from which no node is read. Tasks earlier in the list have already been
				// queried when this throws.
				if (string.IsNullOrEmpty(node))
				{
					throw new InvalidOperationException(string.Concat("Cannot determine the node of task '", upid, "'. Pass the task as 'node/UPID'."));
				}

				// A null status still produces a row, with empty strings and a start time of 0.
				ProxmoxTaskStatus status = client.GetTaskStatusAsync(node, upid, ct: default).GetAwaiter().GetResult();
				responseBuilder.AddRows(
					node,
					upid,
					status?.Status ?? string.Empty,
					status?.ExitStatus ?? string.Empty,
					status?.StartTime ?? 0L,
					status?.Type ?? string.Empty,
					status?.Id ?? string.Empty,
					status?.User ?? string.Empty,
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
