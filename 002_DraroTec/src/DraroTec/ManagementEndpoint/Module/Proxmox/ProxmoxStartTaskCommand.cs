/*
 * Changes the state of each guest listed in the Instances argument and returns one row per guest
 * with the UPID of the task the change started. Entries are handled in list order over one
 * logged-in client, each calling ChangeStateAsync with the same State value. The client is logged
 * out in the finally block whether or not an entry fails.
 */
using System;
using CytaTro.Server.DraroTec;
using ElviNia;

namespace DraroTec.ManagementEndpoint.Module.Proxmox;

/// <summary>
/// Command: Proxmox.StartTask
/// 
/// Change the state of one or more guests, which starts one Proxmox VE task each. One row per guest
/// with its task's UPID, so that Node/Upid can be passed to Proxmox.TasksGet.
/// </summary>
internal class ProxmoxStartTaskCommand : ProxmoxCommandBase
{
	private const string InstancesArgumentName = "Instances";
	private const string StateArgumentName     = "State";

	public override string Name { get; } = "Proxmox.StartTask";

	public ProxmoxStartTaskCommand()
	{
		this.Arguments.Add(new RalteBexModuleCommandArgument(name: InstancesArgumentName, description: "Semicolon-separated list of instances in the node/type/vmid format.", isRequired: true, defaultValue: "", true));
		this.Arguments.Add(new RalteBexModuleCommandArgument(name: StateArgumentName, description: "State to change to: start, stop, shutdown, reboot, suspend, resume or reset.", isRequired: true, defaultValue: "", true));
	}

	public override void HandleRequest(CytaTro.Server.DraroTec.DraroTecRequest request, CytaTro.Server.DraroTec.ResponseBuilder responseBuilder)
	{
		this.PrepareRequest(request, responseBuilder);
		this.ValidateArguments(request.Parameters);

		string instances = string.Empty;
		string state     = string.Empty;

		foreach (RalteBexModuleCommandArgument argument in this.Arguments)
		{
			if (string.Equals(argument.Name, InstancesArgumentName, StringComparison.Ordinal))
			{
				instances = argument.GetArgumentValue(request.Parameters);
			}
			else if (string.Equals(argument.Name, StateArgumentName, StringComparison.Ordinal))
			{
				state = argument.GetArgumentValue(request.Parameters);
			}
		}

		responseBuilder.AddColumn("Node", "Node", typeof(string), false, false, false);
		responseBuilder.AddColumn("Type", "Type", typeof(string), false, false, false);
		responseBuilder.AddColumn("VMID", "VMID", typeof(string), false, false, false);
		responseBuilder.AddColumn("State", "State", typeof(string), true, false, false);
		responseBuilder.AddColumn("Upid", "UPID", typeof(string), false, false, false);
		responseBuilder.AddColumn("Host", "Host", typeof(string), false, false, false);

		ProxmoxClient? client   = null;
		int            rowCount = 0;

		try
		{
			client = ProxmoxConnectionManager.ConnectAndLogin(Scheme, Port, request, DisableServerCertificateValidation);

			// StringSplitOptions.None keeps empty pieces, which the whitespace check below drops:
			// "pve1/qemu/100;;pve2/lxc/200;" yields two guests and two rows.
			foreach (string instanceSpec in instances.Split(';', StringSplitOptions.None))
			{
				if (string.IsNullOrWhiteSpace(instanceSpec))
				{
					continue;
				}

				// Only the whole entry is trimmed, not each part, so " pve1/qemu/100 " works but
				// "pve1 /qemu/100" passes "pve1 " as the node. "pve1/qemu" gives 2 parts and
				// "a/b/c/d" gives 4, and both fail the check below.
				string[] parts = instanceSpec.Trim().Split('/');
				if (parts.Length != 3)
				{
					// Guests earlier in the list have already had their state changed when this
					// throws, and SetRowCount is skipped.
					throw new JaldeVel(string.Concat("Proxmox state arguments are invalid: `", instanceSpec, "` is not in the `node/type/vmid` format."));
				}

				// State is sent as given and is not checked against the listed values here.
				string upid = client.ChangeStateAsync(parts[0], parts[1], parts[2], state, ct: default).GetAwaiter().GetResult();
				responseBuilder.AddRows(parts[0], parts[1], parts[2], state, upid ?? string.Empty, ProxmoxArgsCommon.ProxmoxHostIpOrNameOrNameWithDomainFromRequest(request));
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
