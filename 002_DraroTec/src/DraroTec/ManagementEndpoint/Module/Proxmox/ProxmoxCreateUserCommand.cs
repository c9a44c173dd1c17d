/*
 * Creates one Proxmox VE user from four request arguments and returns a single row with that user
 * id and the host it was created on. The constructor registers the arguments. HandleRequest
 * prepares and validates the request, copies each argument value into a local by matching its
 * name, declares the columns, then logs in, creates the user and logs out. The columns are
 * declared before any connection is opened, so a failed login propagates out after they exist but
 * before a row count is set.
 */
using System;
using CytaTro.Server.DraroTec;
using ElviNia;

namespace DraroTec.ManagementEndpoint.Module.Proxmox;

/// <summary>
/// Command: Proxmox.CreateUser
/// 
/// Create a Proxmox VE user. One row with the new user id.
/// </summary>
internal class ProxmoxCreateUserCommand : ProxmoxCommandBase
{
	private const string UserIdArgumentName       = "UserId";
	private const string UserPasswordArgumentName = "UserPassword";
	private const string EmailArgumentName        = "Email";
	private const string CommentArgumentName      = "Comment";

	public override string Name { get; } = "Proxmox.CreateUser";

	public ProxmoxCreateUserCommand()
	{
		this.Arguments.Add(new RalteBexModuleCommandArgument(name: UserIdArgumentName, description: "User id of the new user in the form user@realm.", isRequired: true, defaultValue: "", true));
		this.Arguments.Add(new RalteBexModuleCommandArgument(name: UserPasswordArgumentName, description: "Password of the new user (realms that keep passwords, such as pve).", isRequired: false, defaultValue: "", true));
		this.Arguments.Add(new RalteBexModuleCommandArgument(name: EmailArgumentName, description: "E-mail address of the new user.", isRequired: false, defaultValue: "", true));
		this.Arguments.Add(new RalteBexModuleCommandArgument(name: CommentArgumentName, description: "Comment on the new user.", isRequired: false, defaultValue: "", true));
	}

	public override void HandleRequest(CytaTro.Server.DraroTec.DraroTecRequest request, CytaTro.Server.DraroTec.ResponseBuilder responseBuilder)
	{
		this.PrepareRequest(request, responseBuilder);
		this.ValidateArguments(request.Parameters);

		string userId       = string.Empty;
		string userPassword = string.Empty;
		string email        = string.Empty;
		string comment      = string.Empty;

		// Values are picked by ordinal, case-sensitive name match, so a constant must equal the
		// registered argument name exactly or its local stays empty.
		foreach (RalteBexModuleCommandArgument argument in this.Arguments)
		{
			if (string.Equals(argument.Name, UserIdArgumentName, StringComparison.Ordinal))
			{
				userId = argument.GetArgumentValue(request.Parameters);
			}
			else if (string.Equals(argument.Name, UserPasswordArgumentName, StringComparison.Ordinal))
			{
				userPassword = argument.GetArgumentValue(request.Parameters);
			}
			else if (string.Equals(argument.Name, EmailArgumentName, StringComparison.Ordinal))
			{
				email = argument.GetArgumentValue(request.Parameters);
			}
			else if (string.Equals(argument.Name, CommentArgumentName, StringComparison.Ordinal))
			{
				comment = argument.GetArgumentValue(request.Parameters);
			}
		}

		responseBuilder.AddColumn("UserId", "UserId", typeof(string), false, false, false);
		responseBuilder.AddColumn("Host", "Host", typeof(string), false, false, false);

		// client stays null if ConnectAndLogin throws, and the finally block then passes null to
		// Logout. rowCount reaches 1 only when CreateUserAsync returns without an exception.
		ProxmoxClient? client   = null;
		int            rowCount = 0;

		try
		{
			client = ProxmoxConnectionManager.ConnectAndLogin(Scheme, Port, request, DisableServerCertificateValidation);

			// GetResult blocks until the call completes and rethrows its exception directly,
			// skipping the row and SetRowCount while Logout still runs.
			client.CreateUserAsync(userId, userPassword, email, comment, ct: default).GetAwaiter().GetResult();
			responseBuilder.AddRows(userId, ProxmoxArgsCommon.ProxmoxHostIpOrNameOrNameWithDomainFromRequest(request));
			rowCount++;
		}
		finally
		{
			ProxmoxConnectionManager.Logout(client);
		}

		// Reached only when no exception escaped the try block.
		responseBuilder.SetRowCount(rowCount);
	}
}
