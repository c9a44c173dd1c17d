/*
 * Answers the Proxmox.TagOrderGet command with one row per QEMU or LXC guest, plus the cluster's
 * tag ordering repeated on every row. HandleRequest declares the columns, reads the ReturnFakeData
 * argument and then fills rows from one of two sources: live data or fixed sample rows. The row
 * count it reports is whatever number that source returns. The live path connects through
 * ProxmoxConnectionManager, reads the cluster resources and then, on a best-effort basis, the
 * cluster options, and it always logs out in a finally block. AddRows takes its values by
 * position, so both row sources must keep to the column order declared here.
 */
using System;
using System.Collections.Generic;
using CytaTro.Server.DraroTec;
using ElviNia;
using ElviNia.Dto;

namespace DraroTec.ManagementEndpoint.Module.Proxmox;

/// <summary>
/// Command: Proxmox.TagOrderGet
/// 
/// Return the guests (QEMU virtual machines and LXC containers) of a Proxmox VE host with their
/// status, resource usage, tags and the cluster's tag ordering. One row per guest.
/// </summary>
internal class ProxmoxTagOrderGetCommand : ProxmoxCommandBase
{
	/// <summary>
	/// Matched case-sensitively (ordinal) against the argument names in HandleRequest.
	/// </summary>
	private const string ReturnFakeDataArgumentName         = "ReturnFakeData";
	private const string DebugTagReturnFakeData             = "debug-configured;debug-accent";
	private const string DebugTagReturnFakeDataColumnHeader = "debug-configured:B03721:FFFFFF";

	public override string Name { get; } = "Proxmox.TagOrderGet";

	public ProxmoxTagOrderGetCommand()
	{
		// The value goes through bool.TryParse, so anything other than "true" or "false" in any
		// casing, for example "yes" or "1", leaves the live path in effect.
		this.Arguments.Add(new RalteBexModuleCommandArgument(name: ReturnFakeDataArgumentName, description: "Headless engine-mechanics only: when true, skips the live Proxmox calls and returns representative sample rows so the row shape can be verified end-to-end without a Proxmox host. Leave false in normal operation.", isRequired: false, defaultValue: "false", true));
	}

	public override void HandleRequest(CytaTro.Server.DraroTec.DraroTecRequest request, CytaTro.Server.DraroTec.ResponseBuilder responseBuilder)
	{
		this.PrepareRequest(request, responseBuilder);

		bool returnFakeData = false;

		// The column order must match the positional values in every AddRows call in AddLiveRows
		// and AddFakeRows; adding or moving a column means changing all of them.
		responseBuilder.AddColumn("VMID", "VMID", typeof(string), false, false, false);
		responseBuilder.AddColumn("Name", "Name", typeof(string), true, false, false);
		responseBuilder.AddColumn("Node", "Node", typeof(string), true, false, false);
		responseBuilder.AddColumn("Type", "Type", typeof(string), true, false, false);
		responseBuilder.AddColumn("Status", "Status", typeof(string), true, false, false);
		// Status carries the display form from FormatStatus and StatusRaw the value as Proxmox
		// sent it, e.g. "Running" and "running".
		responseBuilder.AddColumn("StatusRaw", "StatusRaw", typeof(string), false, false, false);
		responseBuilder.AddColumn("Template", "Template", typeof(bool), true, false, false);
		responseBuilder.AddColumn("Uptime", "Uptime", typeof(long), true, false, false);
		responseBuilder.AddColumn("CPU", "CPU Usage", typeof(double), true, false, false);
		responseBuilder.AddColumn("MaxCPU", "CPU Cores", typeof(double), true, false, false);
		responseBuilder.AddColumn("Memory", "Memory Used", typeof(long), true, false, false);
		responseBuilder.AddColumn("MaxMemory", "Memory Total", typeof(long), true, false, false);
		responseBuilder.AddColumn("Disk", "Disk", typeof(long), true, false, false);
		responseBuilder.AddColumn("MaxDisk", "Disk Total", typeof(long), true, false, false);
		responseBuilder.AddColumn("HAState", "HAState", typeof(string), true, false, false);
		responseBuilder.AddColumn("Pool", "Pool", typeof(string), true, false, false);
		responseBuilder.AddColumn("Tags", "Tags", typeof(string), true, false, false);
		responseBuilder.AddColumn("Lock", "Lock State", typeof(string), true, false, false);
		// Holds the same cluster-wide ordering string on every row, empty when it could not be
		// read.
		responseBuilder.AddColumn("TagOrder", "TagOrder", typeof(string), false, false, false);
		// False on live rows and true on sample rows, so consumers can tell the two apart.
		responseBuilder.AddColumn("FakeData", "FakeData", typeof(bool), false, false, false);
		responseBuilder.AddColumn("Host", "Host", typeof(string), false, false, false);

		foreach (RalteBexModuleCommandArgument argument in this.Arguments)
		{
			if (string.Equals(argument.Name, ReturnFakeDataArgumentName, StringComparison.Ordinal))
			{
				// When parsing fails, TryParse sets returnFakeData to false, so a bad value never
				// turns sample mode on.
				bool.TryParse(argument.GetArgumentValue(request.Parameters), out returnFakeData);
			}
		}

		int rowCount;
		if (returnFakeData)
		{
			rowCount = ProxmoxTagOrderGetCommand.AddFakeRows(request, responseBuilder);
		}
		else
		{
			rowCount = this.AddLiveRows(request, responseBuilder);
		}

		// Set only after the rows are added, from the count the chosen source returned.
		responseBuilder.SetRowCount(rowCount);
	}

	/// <summary>
	/// Connect to the live host, read the guest resources and the cluster tag ordering, and emit
	/// one row per QEMU / LXC guest.
	/// </summary>
	private int AddLiveRows(CytaTro.Server.DraroTec.DraroTecRequest request, CytaTro.Server.DraroTec.ResponseBuilder responseBuilder)
	{
		ProxmoxClient? client = null;

		try
		{
			// The connect call sits inside the try so the finally logs out; if it throws, client
			// stays null and Logout ignores it.
			client = ProxmoxConnectionManager.ConnectAndLogin(Scheme, Port, request, DisableServerCertificateValidation);

			// A null list yields zero rows, and the finally still logs out.
			List<ProxmoxResource> resources = client.GetClusterResourcesAsync("vm", default).GetAwaiter().GetResult();
			if (resources == null)
			{
				return 0;
			}

			string tagOrder = string.Empty;
			// Best effort: any exception from the options call is swallowed, and a null options
			// object or tag style also leaves tagOrder empty, so the guest rows are still
			// returned.
			try
			{
				ProxmoxClusterOptions options  = client.GetClusterOptionsAsync(ct: default).GetAwaiter().GetResult();
				ProxmoxTagStyle?      tagStyle = options?.TagStyle;
				tagOrder = tagStyle?.Ordering ?? string.Empty;
			}
			catch
			{
			}

			// Row emission stays outside the try above so a failing AddRows is not swallowed.
			int rowsAdded = 0;
			foreach (ProxmoxResource resource in resources)
			{
				// Only qemu and lxc entries become rows, whatever else the resource list contains,
				// so rowsAdded can be smaller than resources.Count.
				if (ProxmoxTagOrderGetCommand.IsGuestType(resource.Type))
				{
					// Template arrives as a number and is reported as true only when it equals 1.
					// Null strings become empty so every row has a value in every column.
					responseBuilder.AddRows(
						resource.VmId.ToString(),
						resource.Name ?? string.Empty,
						resource.Node ?? string.Empty,
						resource.Type ?? string.Empty,
						ProxmoxTagOrderGetCommand.FormatStatus(resource.Status),
						resource.Status ?? string.Empty,
						resource.Template == 1,
						resource.Uptime,
						resource.Cpu,
						resource.MaxCpu,
						resource.Mem,
						resource.MaxMem,
						resource.Disk,
						resource.MaxDisk,
						resource.HaState ?? string.Empty,
						resource.Pool ?? string.Empty,
						resource.Tags ?? string.Empty,
						resource.Lock ?? string.Empty,
						tagOrder,
						false,
						ProxmoxArgsCommon.ProxmoxHostIpOrNameOrNameWithDomainFromRequest(request));
					rowsAdded++;
				}
			}

			// Returned from inside the try, so the finally logs out before the count reaches
			// HandleRequest.
			return rowsAdded;
		}
		finally
		{
			ProxmoxConnectionManager.Logout(client);
		}
	}

	/// <summary>True when the resource type is a QEMU virtual machine or an LXC container.</summary>
	private static bool IsGuestType(string type)
	{
		// Case-insensitive, so "QEMU" matches; a null type matches neither value and returns
		// false.
		return string.Equals(type, "qemu", StringComparison.OrdinalIgnoreCase) || string.Equals(type, "lxc", StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Synthesise a representative row set without touching the network.
	/// </summary>
	private static int AddFakeRows(CytaTro.Server.DraroTec.DraroTecRequest request, CytaTro.Server.DraroTec.ResponseBuilder responseBuilder)
	{
		// Six fixed rows follow the live column order, three qemu and three lxc, with one template
		// of each type, and every row marks FakeData as true.
		responseBuilder.AddRows("100", "vm-web01", "pve01", "qemu", "Running", "running", false, 12345L, 0.045, 4d, 1073741824L, 4294967296L, 5368709120L, 21474836480L, "none", "default", string.Empty, string.Empty, "config", true, ProxmoxArgsCommon.ProxmoxHostIpOrNameOrNameWithDomainFromRequest(request));
		responseBuilder.AddRows("101", "vm-db01", "pve01", "qemu", "Stopped", "stopped", false, 0L, 0d, 4d, 0L, 4294967296L, 0L, 21474836480L, "none", "default", string.Empty, "backup", "config", true, ProxmoxArgsCommon.ProxmoxHostIpOrNameOrNameWithDomainFromRequest(request));
		responseBuilder.AddRows("9000", "vm-template01", "pve01", "qemu", "Stopped", "stopped", true, 0L, 0d, 8d, 0L, 8589934592L, 0L, 64424509440L, "none", "default", string.Empty, string.Empty, "config", true, ProxmoxArgsCommon.ProxmoxHostIpOrNameOrNameWithDomainFromRequest(request));
		responseBuilder.AddRows("200", "ct-app01", "pve01", "lxc", "Running", "running", false, 6789L, 0.025, 2d, 536870912L, 2147483648L, 1073741824L, 8589934592L, "none", "default", "prod", string.Empty, "config", true, ProxmoxArgsCommon.ProxmoxHostIpOrNameOrNameWithDomainFromRequest(request));
		responseBuilder.AddRows("201", "ct-app02", "pve01", "lxc", "Stopped", "stopped", false, 0L, 0d, 1d, 0L, 536870912L, 0L, 8589934592L, "none", "default", string.Empty, string.Empty, "config", true, ProxmoxArgsCommon.ProxmoxHostIpOrNameOrNameWithDomainFromRequest(request));
		responseBuilder.AddRows("202", "ct-template01", "pve01", "lxc", "Stopped", "stopped", true, 0L, 0d, 2d, 0L, 2147483648L, 0L, 8589934592L, "none", "default", string.Empty, string.Empty, "config", true, ProxmoxArgsCommon.ProxmoxHostIpOrNameOrNameWithDomainFromRequest(request));

		// Must equal the number of AddRows calls above, because it becomes the reported row count.
		return 6;
	}

	/// <summary>
	/// Turn a raw guest status into its display form; unknown values get their first letter upper-cased.
	/// </summary>
	private static string FormatStatus(string status)
	{
		// Null or empty status gives an empty display string, which also keeps status[0] below
		// from failing.
		if (string.IsNullOrEmpty(status))
		{
			return string.Empty;
		}

		// The lowered copy is used only for comparison; the fallback below works on the original
		// text.
		string lowerStatus = status.ToLowerInvariant();

		if (lowerStatus == "running")
		{
			return "Running";
		}

		if (lowerStatus == "stopped")
		{
			return "Stopped";
		}

		if (lowerStatus == "paused")
		{
			return "Paused";
		}

		if (lowerStatus == "suspended")
		{
			return "Suspended";
		}

		// Only the first character changes: "prelaunch" becomes "Prelaunch" and "MIGRATE" stays
		// "MIGRATE".
		return char.ToUpperInvariant(status[0]) + status.Substring(1);
	}
}
