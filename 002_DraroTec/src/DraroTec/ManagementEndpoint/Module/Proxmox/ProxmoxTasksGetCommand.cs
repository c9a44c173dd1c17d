/*
 * Answers Proxmox.TasksGet by waiting for each listed Proxmox task in turn and emitting one row
 * per nonblank entry with its final status. HandleRequest reads the arguments, declares the
 * columns and opens a single client for every task. For each entry it works out the node and the
 * UPID, waits for the task, and on a ProxmoxApiException records the message and tries one plain
 * status read. Logout runs in a finally block. The exit code is 1 when any task did not succeed,
 * and 0 otherwise.
 */
using System;
using CytaTro.Server.DraroTec;
using ElviNia;
using ElviNia.Dto;

namespace DraroTec.ManagementEndpoint.Module.Proxmox;

/// <summary>
/// Command: Proxmox.TasksGet
/// 
/// Wait for one or more Proxmox VE tasks to finish and return one row per task with its final
/// status. Entries are separated by ';' and given either as "node/UPID" or as a bare UPID whose
/// node is read from the UPID itself.
/// </summary>
internal class ProxmoxTasksGetCommand : ProxmoxCommandBase
{
	/// <summary>
	/// Argument names are matched ordinally (case-sensitive) in the loop in HandleRequest.
	/// </summary>
	private const string TasksArgumentName          = "Tasks";
	private const string TimeoutSecondsArgumentName = "TimeoutSeconds";
	private const string PollIntervalMsArgumentName = "PollIntervalMs";

	public override string Name { get; } = "Proxmox.TasksGet";

	public ProxmoxTasksGetCommand()
	{
		this.Arguments.Add(new RalteBexModuleCommandArgument(name: TasksArgumentName, description: "Semicolon-separated list of tasks to wait for. Each entry is either 'node/UPID' or a bare UPID (the node is then read from the UPID).", isRequired: true, defaultValue: "", true));
		// Each task gets this full timeout in turn, so three tasks at 300 seconds can wait up to
		// about 900 seconds in total.
		this.Arguments.Add(new RalteBexModuleCommandArgument(name: TimeoutSecondsArgumentName, description: "Maximum number of seconds to wait for each task.", isRequired: false, defaultValue: "300", true));
		this.Arguments.Add(new RalteBexModuleCommandArgument(name: PollIntervalMsArgumentName, description: "Interval in milliseconds between two task status polls.", isRequired: false, defaultValue: "500", true));
	}

	public override void HandleRequest(CytaTro.Server.DraroTec.DraroTecRequest request, CytaTro.Server.DraroTec.ResponseBuilder responseBuilder)
	{
		this.PrepareRequest(request, responseBuilder);
		this.ValidateArguments(request.Parameters);

		string tasks          = string.Empty;
		// These defaults stay in force unless the argument parses to a positive integer: "0", "-5"
		// or "abc" all keep 300 here and 500 for the poll interval.
		int    timeoutSeconds = 300;
		int    pollIntervalMs = 500;

		foreach (RalteBexModuleCommandArgument argument in this.Arguments)
		{
			if (string.Equals(argument.Name, TasksArgumentName, StringComparison.Ordinal))
			{
				tasks = argument.GetArgumentValue(request.Parameters);
			}
			else if (string.Equals(argument.Name, TimeoutSecondsArgumentName, StringComparison.Ordinal))
			{
				if (int.TryParse(argument.GetArgumentValue(request.Parameters), out int parsedTimeout) && parsedTimeout > 0)
				{
					timeoutSeconds = parsedTimeout;
				}
			}
			else if (string.Equals(argument.Name, PollIntervalMsArgumentName, StringComparison.Ordinal) && int.TryParse(argument.GetArgumentValue(request.Parameters), out int parsedInterval) && parsedInterval > 0)
			{
				pollIntervalMs = parsedInterval;
			}
		}

		responseBuilder.AddColumn("Node", "Node", typeof(string), false, false, false);
		responseBuilder.AddColumn("Upid", "UPID", typeof(string), false, false, false);
		responseBuilder.AddColumn("Status", "Status", typeof(string), true, false, false);
		responseBuilder.AddColumn("ExitStatus", "Exit Status", typeof(string), true, false, false);
		responseBuilder.AddColumn("Succeeded", "Succeeded", typeof(bool), true, false, false);
		responseBuilder.AddColumn("StartTime", "Start Time", typeof(long), true, false, false);
		responseBuilder.AddColumn("Pid", "Pid", typeof(long), true, false, false);
		responseBuilder.AddColumn("Type", "Type", typeof(string), true, false, false);
		responseBuilder.AddColumn("Id", "Id", typeof(string), true, false, false);
		responseBuilder.AddColumn("User", "User", typeof(string), true, false, false);
		responseBuilder.AddColumn("Error", "Error", typeof(string), false, false, false);
		responseBuilder.AddColumn("Host", "Host", typeof(string), false, false, false);

		ProxmoxClient? client      = null;
		int            rowCount    = 0;
		// Drives the exit code; a task counts as failed whenever succeeded stays false, including
		// after an API error.
		int            failedCount = 0;

		try
		{
			// One login serves all entries; the finally releases it even when an entry throws.
			client = ProxmoxConnectionManager.ConnectAndLogin(Scheme, Port, request, DisableServerCertificateValidation);

			TimeSpan timeout      = TimeSpan.FromSeconds(timeoutSeconds);
			TimeSpan pollInterval = TimeSpan.FromMilliseconds(pollIntervalMs);

			// StringSplitOptions.None keeps empty pieces, which the blank check then skips, so
			// "a;;b;" yields two rows.
			foreach (string entry in tasks.Split(';', StringSplitOptions.None))
			{
				if (!string.IsNullOrWhiteSpace(entry))
				{
					string? node;
					string  upid;
					// The entry is split at the first '/', so "pve1/UPID:..." gives the node
					// "pve1"; a bare UPID must contain no '/'.
					int     slashIndex = entry.IndexOf('/');

					if (slashIndex < 0)
					{
						upid = entry.Trim();
						node = ProxmoxTasksGetCommand.NodeFromUpid(upid);

						if (string.IsNullOrEmpty(node))
						{
							// The exception leaves the loop and the method after the finally logs
							// out, so the remaining entries get no rows and neither SetRowCount
							// nor SetExitCode is called.
							throw new InvalidOperationException(string.Concat("Cannot determine the node of task '", upid, "'. Pass the task as 'node/UPID'."));
						}
					}
					else
					{
						node = entry.Substring(0, slashIndex).Trim();
						upid = entry.Substring(slashIndex + 1).Trim();
					}

					ProxmoxTaskStatus? status    = null;
					string             error     = string.Empty;
					bool               succeeded = false;

					try
					{
						status    = client.WaitForTaskAsync(node, upid, timeout, pollInterval, default).GetAwaiter().GetResult();
						// Success means a null or empty exit status, or "OK" in any casing: "ok"
						// counts, "job errors" does not. The second operand runs only when
						// ExitStatus is non-empty, so status is non-null there.
						succeeded = string.IsNullOrEmpty(status?.ExitStatus) || string.Equals(status.ExitStatus, "OK", StringComparison.OrdinalIgnoreCase);
					}
					catch (ProxmoxApiException exception)
					{
						error = exception.Message;

						try
						{
							// A follow-up read so the row can still show the state the task
							// reached; if it also fails, status stays null and the columns fall
							// back to empty strings and 0.
							status = client.GetTaskStatusAsync(node, upid, default).GetAwaiter().GetResult();
						}
						catch
						{
						}
					}

					if (!succeeded)
					{
						failedCount++;
					}

					// Values follow the column order declared above, with Error empty for tasks
					// that raised no API error.
					responseBuilder.AddRows(
						node,
						upid,
						status?.Status ?? string.Empty,
						status?.ExitStatus ?? string.Empty,
						succeeded,
						status?.StartTime ?? 0L,
						status?.Pid ?? 0L,
						status?.Type ?? string.Empty,
						status?.Id ?? string.Empty,
						status?.User ?? string.Empty,
						error,
						ProxmoxArgsCommon.ProxmoxHostIpOrNameOrNameWithDomainFromRequest(request));
					rowCount++;
				}
			}
		}
		finally
		{
			ProxmoxConnectionManager.Logout(client);
		}

		responseBuilder.SetRowCount(rowCount);
		// For example, three tasks with one failure give exit code 1; all succeeding, or no
		// entries at all, give 0.
		responseBuilder.SetExitCode(failedCount != 0 ? 1 : 0);
	}

	/// <summary>
	/// Read the node name out of a UPID ("UPID:node:..."). Returns null when the value is not a UPID
	/// or carries no node.
	/// </summary>
	internal static string? NodeFromUpid(string upid)
	{
		// Null or empty input returns null, which makes HandleRequest reject a bare entry.
		if (string.IsNullOrEmpty(upid))
		{
			return null;
		}

		// The "UPID:" prefix is matched case-insensitively, so "upid:pve1:rest" is accepted as
		// well.
		if (!upid.StartsWith("UPID:", StringComparison.OrdinalIgnoreCase))
		{
			return null;
		}

		// Looks for the next ':' after the five-character prefix; for "UPID:pve1:rest" that is
		// index 9, giving "pve1". A result of -1 means no colon follows, and 5 means an empty node
		// ("UPID::..."), and both return null.
		int nodeEnd = upid.IndexOf(':', 5);
		if (nodeEnd <= 5)
		{
			return null;
		}

		return upid.Substring(5, nodeEnd - 5);
	}
}
