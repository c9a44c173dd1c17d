/*
 * Bundles the Proxmox command set into one module under a fixed module id, and reports the module
 * version from the assembly that holds this class. The constructor registers every command, in
 * list order, on the module base's Commands collection, so each module instance starts with its
 * own fresh command objects.
 */
using System.Reflection;

namespace DraroTec.ManagementEndpoint.Module.Proxmox;

public class ModuleProxmox : RalteBexModuleBase
{
	public override string ModuleID => "DraroTec.ManagementEndpoint.Module.Proxmox";

	/// <summary>
	/// If the assembly carries no version, Version is null and the null-forgiving operator lets
	/// ToString throw a NullReferenceException.
	/// </summary>
	public override string GetModuleVersion() => Assembly.GetAssembly(typeof(ModuleProxmox))!.GetName().Version!.ToString();

	public ModuleProxmox()
	{
		this.Commands.Add(new ProxmoxTagOrderGetCommand());
		this.Commands.Add(new ProxmoxTagOrderSetCommand());
		this.Commands.Add(new ProxmoxUpdatesAvailableGetCommand());
		this.Commands.Add(new ProxmoxCreateUserCommand());
		this.Commands.Add(new ProxmoxDisableUserCommand());
		this.Commands.Add(new ProxmoxNodeStatusGetCommand());
		this.Commands.Add(new ProxmoxResourcesGetCommand());
		this.Commands.Add(new ProxmoxTaskStatusGetCommand());
		this.Commands.Add(new ProxmoxStartTaskCommand());
		this.Commands.Add(new ProxmoxTasksGetCommand());
		this.Commands.Add(new GetServerInfo());
		this.Commands.Add(new GetClusterStatus());
		this.Commands.Add(new GetNoVNCTicket());
		this.Commands.Add(new GetInstanceMetrics());
		this.Commands.Add(new ModuleProxmoxListInstances());
		this.Commands.Add(new ModuleProxmoxListVMs());
	}
}
