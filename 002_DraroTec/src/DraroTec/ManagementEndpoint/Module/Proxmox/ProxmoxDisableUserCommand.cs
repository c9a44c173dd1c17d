/*
 * Disables one Proxmox VE user named by the required UserId argument and returns one row with that
 * id and the host. The order of steps is prepare, validate, read the argument by name, declare
 * columns, log in, call the API, log out in a finally block, then set the row count.
 */
using System;
using CytaTro.Server.DraroTec;
using ElviNia;

namespace DraroTec.ManagementEndpoint.Module.Proxmox;

/// <summary>
/// Command: Proxmox.DisableUser
/// 
/// Disable a Proxmox VE user. One row with the user id.
/// </summary>
internal class ProxmoxDisableUserCommand : ProxmoxCommandBase
{
	private const string UserIdArgumentName = "UserId";

	public override string Name { get; } = "Proxmox.DisableUser";

	public ProxmoxDisableUserCommand()
	{
		this.Arguments.Add(new RalteBexModuleCommandArgument(name: UserIdArgumentName, description: "User id of the user to disable in the form user@realm.", isRequired: true, defaultValue: "", true));
	}

	public override void HandleRequest(CytaTro.Server.DraroTec.DraroTecRequest request, CytaTro.Server.DraroTec.ResponseBuilder responseBuilder)
	{
		this.PrepareRequest(request, responseBuilder);
		this.ValidateArguments(request.Parameters);

		string userId = string.Empty;

		foreach (RalteBexModuleCommandArgument argument in this.Arguments)
		{
			if (string.Equals(argument.Name, UserIdArgumentName, StringComparison.Ordinal))
			{
				userId = argument.GetArgumentValue(request.Parameters);
			}
		}

		responseBuilder.AddColumn("UserId", "UserId", typeof(string), false, false, false);
		responseBuilder.AddColumn("Host", "Host", typeof(string), false, false, false);

		// If login fails, client is still null when Logout runs in the finally block, and the row
		// count is never set.
		ProxmoxClient? client   = null;
		int            rowCount = 0;

		try
		{
			client = ProxmoxConnectionManager.ConnectAndLogin(Scheme, Port, request, DisableServerCertificateValidation);

			// An exception here skips the row, so no row is returned for a user that could not be
			// disabled.
			client.DisableUserAsync(userId, ct: default).GetAwaiter().GetResult();
			responseBuilder.AddRows(userId, ProxmoxArgsCommon.ProxmoxHostIpOrNameOrNameWithDomainFromRequest(request));
			rowCount++;
		}
		finally
		{
			ProxmoxConnectionManager.Logout(client);
		}

		responseBuilder.SetRowCount(rowCount);
	}
}
