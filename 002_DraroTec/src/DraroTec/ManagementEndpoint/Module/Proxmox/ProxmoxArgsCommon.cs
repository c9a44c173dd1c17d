using CytaTro.Server.DraroTec;

namespace DraroTec.ManagementEndpoint.Module.Proxmox;

/// <summary>
/// The connection arguments every Proxmox command reads from its request: Host, User and
/// Password. A missing argument reads as an empty string.
/// </summary>
public static class ProxmoxArgsCommon
{
	public static string ProxmoxHostIpOrNameOrNameWithDomainFromRequest(CytaTro.Server.DraroTec.DraroTecRequest request) => ProxmoxArgsCommon.Read(request, "Host");

	public static string ProxmoxUserFromRequest(CytaTro.Server.DraroTec.DraroTecRequest request) => ProxmoxArgsCommon.Read(request, "User");

	public static string ProxmoxPasswordFromRequest(CytaTro.Server.DraroTec.DraroTecRequest request) => ProxmoxArgsCommon.Read(request, "Password");

	private static string Read(CytaTro.Server.DraroTec.DraroTecRequest request, string name)
	{
		return request.Parameters.TryGetValue(name, out string? value) ? value : string.Empty;
	}
}
