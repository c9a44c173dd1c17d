// Stand-in for a Proxmox VE server, which is not to be had here: see StandInServer.cs.
// dotnet run --project stubs/ProxmoxStandIn -- --state stubs/ProxmoxStandIn/state.json --urls http://127.0.0.1:8006
ProxmoxStandIn.StandInServer.Build(args).Run();
