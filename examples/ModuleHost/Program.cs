// Does the management endpoint host's part for the Proxmox module, and no more:
//   ModuleHost                                  prints the module id, version and command names
//   ModuleHost [--scheme S] [--port P] [--skip-certificate-check] COMMAND [Name=Value ...]
// runs COMMAND with the Name=Value words as the request's parameters, pointed at the Proxmox API
// given by --scheme and --port (accepting any server certificate with --skip-certificate-check),
// and prints its columns, rows, row count, exit code and warnings.
using CytaTro.Server.DraroTec;
using DraroTec.ManagementEndpoint.Module.Proxmox;

var module = new ModuleProxmox();
var words = new Queue<string>(args);
string? scheme = null;
int? port = null;
var skipCertificateCheck = false;
while (words.TryPeek(out var option) && option.StartsWith("--"))
{
    words.Dequeue();
    if (option == "--scheme") scheme = words.Dequeue();
    else if (option == "--port") port = int.Parse(words.Dequeue());
    else if (option == "--skip-certificate-check") skipCertificateCheck = true;
    else { Console.Error.WriteLine($"unknown option {option}"); return 2; }
}
if (words.Count == 0)
{
    Console.WriteLine($"{module.ModuleID} {module.GetModuleVersion()}");
    foreach (var each in module.Commands) Console.WriteLine($"  {each.Name}");
    return 0;
}

var name = words.Dequeue();
var command = module.Commands.FirstOrDefault(c => c.Name == name);
if (command is null)
{
    Console.Error.WriteLine($"no command '{name}'");
    return 2;
}
if (command is ProxmoxCommandBase proxmox)
{
    proxmox.Scheme = scheme ?? proxmox.Scheme;
    proxmox.Port = port ?? proxmox.Port;
    proxmox.DisableServerCertificateValidation = skipCertificateCheck;
}
var request = new DraroTecRequest { ConnectionName = "ModuleHost" };
foreach (var word in words)
{
    var split = word.IndexOf('=');
    if (split < 0) { Console.Error.WriteLine($"'{word}' is not Name=Value"); return 2; }
    request.Parameters[word[..split]] = word[(split + 1)..];
}

var builder = new ResponseBuilder();
try
{
    command.HandleRequest(request, builder);
}
catch (Exception exception)
{
    Console.Error.WriteLine(exception.Message);
    return 1;
}
Console.WriteLine(string.Join(" | ", builder.Columns.Select(c => c.Name)));
foreach (var row in builder.Rows) Console.WriteLine(string.Join(" | ", row));
Console.WriteLine($"rows: {builder.RowCount?.ToString() ?? "-"}, exit code: {builder.ExitCode}");
foreach (var warning in builder.Warnings) Console.WriteLine($"warning: {warning}");
return 0;
