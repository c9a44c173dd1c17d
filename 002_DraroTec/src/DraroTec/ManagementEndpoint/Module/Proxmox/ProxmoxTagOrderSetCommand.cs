/*
 * Sets the cluster's tag ordering from the required TagOrder argument and echoes the value back in
 * one row with the host. The argument is read by name and sent unchanged through one logged-in
 * client, which is logged out in the finally block.
 */
using System;
using CytaTro.Server.DraroTec;
using ElviNia;

namespace DraroTec.ManagementEndpoint.Module.Proxmox;

/// <summary>
/// Command: Proxmox.TagOrderSet
/// 
/// Set the cluster's tag ordering (the ordering of the tag-style option). One row with the new
/// order.
/// </summary>
internal class ProxmoxTagOrderSetCommand : ProxmoxCommandBase
{
	private const string TagOrderArgumentName = "TagOrder";

	public override string Name { get; } = "Proxmox.TagOrderSet";

	public ProxmoxTagOrderSetCommand()
	{
		this.Arguments.Add(new RalteBexModuleCommandArgument(name: TagOrderArgumentName, description: "Tag ordering to set: config (as configured on each guest) or alphabetical.", isRequired: true, defaultValue: "", true));
	}

	public override void HandleRequest(CytaTro.Server.DraroTec.DraroTecRequest request, CytaTro.Server.DraroTec.ResponseBuilder responseBuilder)
	{
		this.PrepareRequest(request, responseBuilder);
		this.ValidateArguments(request.Parameters);

		string tagOrder = string.Empty;

		foreach (RalteBexModuleCommandArgument argument in this.Arguments)
		{
			if (string.Equals(argument.Name, TagOrderArgumentName, StringComparison.Ordinal))
			{
				tagOrder = argument.GetArgumentValue(request.Parameters);
			}
		}

		responseBuilder.AddColumn("TagOrder", "TagOrder", typeof(string), false, false, false);
		responseBuilder.AddColumn("Host", "Host", typeof(string), false, false, false);

		ProxmoxClient? client   = null;
		int            rowCount = 0;

		try
		{
			client = ProxmoxConnectionManager.ConnectAndLogin(Scheme, Port, request, DisableServerCertificateValidation);

			// The value is not checked against config or alphabetical here. Whatever the caller
			// passes is sent, and the same text comes back in the row.
			client.SetTagOrderingAsync(tagOrder, ct: default).GetAwaiter().GetResult();
			responseBuilder.AddRows(tagOrder, ProxmoxArgsCommon.ProxmoxHostIpOrNameOrNameWithDomainFromRequest(request));
			rowCount++;
		}
		finally
		{
			ProxmoxConnectionManager.Logout(client);
		}

		// The count is 1 only when the call returned; an exception skips this line.
		responseBuilder.SetRowCount(rowCount);
	}
}
