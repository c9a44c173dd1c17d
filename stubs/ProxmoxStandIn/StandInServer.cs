// Stand-in for a Proxmox VE server. It is not Proxmox VE: it answers, on loopback, the parts of the
// HTTP API under api2/json that ElviNia's ProxmoxClient and the Proxmox module call, wrapped as
// {"data": ...}, from a JSON state file (--state) that it holds in memory, and from the requests.
// Like Proxmox VE it logs in the users of its state with their password, and refuses with 401 a
// request without a known ticket cookie or API token, or a write in ticket mode without the
// CSRF header.
using System.Net;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace ProxmoxStandIn;

/// <summary>
/// Build loads the state file once into one JsonObject, and every request under api2/json runs
/// Handle while holding gate, so the state, the ticket table and the per-task read counts are only
/// touched under that lock. Handle lets a login through without credentials, then matches the
/// path's segments and hands guest paths to Guest, which may go on to StartTask or Agent. Changes
/// stay in memory and are not written back to the file.
/// </summary>
public sealed class StandInServer
{
    readonly JsonObject state;
    readonly Dictionary<string, (string User, string Csrf)> tickets = [];
    readonly Dictionary<string, int> taskReads = [];
    readonly Lock gate = new();

    StandInServer(JsonObject state) => this.state = state;

    /// <summary>Builds the server from the command line: --state FILE and the usual --urls.</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var path = builder.Configuration["state"] ?? throw new ArgumentException("--state FILE is required.");
        var server = new StandInServer(JsonNode.Parse(File.ReadAllText(path))!.AsObject());
        var app = builder.Build();
        app.Map("/api2/json/{**path}", async (HttpContext context, string path) =>
        {
            var form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : null;
            lock (server.gate) return server.Handle(context.Request, path, form);
        });
        return app;
    }

    static IResult Data(JsonNode? data) => Results.Json(new JsonObject { ["data"] = data });

    static IResult Error(HttpStatusCode status, string message)
        => Results.Json(new JsonObject { ["data"] = null, ["message"] = message }, statusCode: (int)status);

    IResult Handle(HttpRequest request, string path, IFormCollection? form)
    {
        var method = request.Method;
        string Form(string key) => form?[key].ToString() ?? "";
        if (method == "POST" && path == "access/ticket") return Login(Form("username"), Form("password"));
        var user = Authenticate(request, method != "GET");
        if (user is null) return Error(HttpStatusCode.Unauthorized, "authentication failure");

        switch (path.Split('/'))
        {
            case ["cluster", "resources"] when method == "GET":
                return Resources(request.Query["type"].ToString());
            case ["cluster", "status"] when method == "GET":
                return Data(ClusterStatus());
            case ["cluster", "options"] when method == "GET":
                return Data(Obj("cluster")["options"]?.DeepClone());
            case ["cluster", "options"] when method == "PUT":
                var options = (Obj("cluster")["options"] ??= new JsonObject()).AsObject();
                if (form?["tag-style"].ToString() is { Length: > 0 } tagStyle)
                    options["tag-style"] = new JsonObject(tagStyle.Split(',').Select(p => p.Split('=', 2))
                        .Select(p => KeyValuePair.Create(p[0], p.Length < 2 ? "" : p[0] == "case-sensitive" ? (JsonNode?)int.Parse(p[1]) : p[1])));
                return Data(null);
            case ["access", "users"] when method == "POST":
                var newUser = Form("userid");
                if (!newUser.Contains('@')) return Error(HttpStatusCode.BadRequest, "userid: invalid format");
                if (Obj("users").ContainsKey(newUser)) return Error(HttpStatusCode.InternalServerError, $"create user failed: user '{newUser}' already exists");
                var created = new JsonObject { ["enable"] = 1 };
                foreach (var key in new[] { "password", "email", "comment" })
                    if (Form(key).Length > 0) created[key] = Form(key);
                Obj("users")[newUser] = created;
                return Data(null);
            case ["access", "users", var userId] when method == "PUT":
                if (Obj("users")[userId] is not JsonObject existing) return Error(HttpStatusCode.InternalServerError, $"update user failed: no such user ('{userId}')");
                foreach (var (key, value) in form ?? FormCollection.Empty)
                    existing[key] = key == "enable" ? int.Parse(value.ToString()) : value.ToString();
                return Data(null);
            case ["nodes", var node, "status"] when method == "GET":
                return Obj("nodes")[node] is JsonObject status ? Data(status["status"]?.DeepClone()) : Error(HttpStatusCode.InternalServerError, $"no such node '{node}'");
            case ["nodes", var node, "apt", "update"] when method == "GET":
                return Obj("nodes")[node] is JsonObject host ? Data(host["apt"]?.DeepClone() ?? new JsonArray()) : Error(HttpStatusCode.InternalServerError, $"no such node '{node}'");
            case ["nodes", var node, "tasks", var upid, "status"] when method == "GET":
                return TaskStatus(node, upid);
            case ["nodes", var node, var type, var vmid, .. var rest] when type is "qemu" or "lxc":
                var guest = Guests().FirstOrDefault(g => (string?)g["node"] == node && (string?)g["type"] == type && g["vmid"]?.ToString() == vmid);
                if (guest is null) return Error(HttpStatusCode.InternalServerError, $"Configuration file 'nodes/{node}/{type}/{vmid}.conf' does not exist");
                return Guest(request, guest, rest, user, form);
            default:
                return Error(HttpStatusCode.NotFound, $"Method '{method} /{path}' not implemented");
        }
    }

    JsonObject Obj(string name) => state[name]!.AsObject();

    IEnumerable<JsonObject> Guests() => state["guests"]!.AsArray().Select(g => g!.AsObject());

    IResult Login(string username, string password)
    {
        if (Obj("users")[username] is not JsonObject user || (string?)user["password"] != password || (int?)user["enable"] == 0)
            return Error(HttpStatusCode.Unauthorized, "authentication failure");
        // Tickets stay valid for as long as the process runs, whereas Proxmox VE tickets expire
        // after two hours.
        var ticket = $"PVE:{username}:{DateTimeOffset.UtcNow.ToUnixTimeSeconds():X8}::{Convert.ToHexString(RandomNumberGenerator.GetBytes(24))}";
        var csrf = $"{DateTimeOffset.UtcNow.ToUnixTimeSeconds():X8}:{Convert.ToHexString(RandomNumberGenerator.GetBytes(16))}";
        tickets[ticket] = (username, csrf);
        return Data(new JsonObject { ["ticket"] = ticket, ["CSRFPreventionToken"] = csrf, ["username"] = username });
    }

    /// <summary>The user of the request's API token or ticket cookie; a write by ticket needs the CSRF token.</summary>
    string? Authenticate(HttpRequest request, bool write)
    {
        var authorization = request.Headers.Authorization.ToString();
        if (authorization.StartsWith("PVEAPIToken=", StringComparison.Ordinal))
        {
            var token = authorization["PVEAPIToken=".Length..];
            var split = token.IndexOf('=');
            return split > 0 && (string?)Obj("tokens")[token[..split]] == token[(split + 1)..] ? token[..token.IndexOf('!')] : null;
        }
        if (!request.Cookies.TryGetValue("PVEAuthCookie", out var ticket) || !tickets.TryGetValue(ticket, out var session))
            return null;
        return !write || request.Headers["CSRFPreventionToken"] == session.Csrf ? session.User : null;
    }

    IResult Resources(string type)
    {
        if (type is not ("" or "vm" or "storage" or "node" or "sdn"))
            return Error(HttpStatusCode.BadRequest, $"type: value '{type}' does not have a value in the enumeration 'vm, storage, node, sdn'");
        var resources = new JsonArray();
        // Every node is listed here with status online, even one whose state has online 0, which
        // cluster/status does honour; Proxmox VE reports an offline node as such.
        if (type is "" or "node")
            foreach (var (name, node) in Obj("nodes"))
                resources.Add(new JsonObject
                {
                    ["id"] = $"node/{name}", ["type"] = "node", ["node"] = name, ["status"] = "online",
                    ["cpu"] = node!["status"]?["cpu"]?.DeepClone(), ["maxcpu"] = node["status"]?["cpuinfo"]?["cpus"]?.DeepClone(),
                    ["mem"] = node["status"]?["memory"]?["used"]?.DeepClone(), ["maxmem"] = node["status"]?["memory"]?["total"]?.DeepClone(),
                    ["disk"] = node["status"]?["rootfs"]?["used"]?.DeepClone(), ["maxdisk"] = node["status"]?["rootfs"]?["total"]?.DeepClone(),
                    ["uptime"] = node["status"]?["uptime"]?.DeepClone(),
                });
        if (type is "" or "vm")
            foreach (var guest in Guests())
            {
                var resource = Resource(guest);
                resource["id"] = $"{guest["type"]}/{guest["vmid"]}";
                resources.Add(resource);
            }
        if (type is "" or "storage" && state["storage"] is JsonArray storage)
            foreach (var entry in storage)
                resources.Add(entry!.DeepClone());
        return Data(resources);
    }

    /// <summary>A guest's own fields, without the parts the state keeps beside them.</summary>
    static JsonObject Resource(JsonObject guest)
    {
        var resource = guest.DeepClone().AsObject();
        foreach (var key in new[] { "config", "rrd", "agent" }) resource.Remove(key);
        return resource;
    }

    JsonArray ClusterStatus()
    {
        var nodes = Obj("nodes");
        // Quorate is always 1 here, whereas Proxmox VE derives it from the cluster's votes.
        var status = new JsonArray { new JsonObject { ["type"] = "cluster", ["id"] = "cluster", ["name"] = state["cluster"]?["name"]?.DeepClone(), ["nodes"] = nodes.Count, ["quorate"] = 1 } };
        var nodeId = 0;
        foreach (var (name, node) in nodes)
            status.Add(new JsonObject
            {
                ["type"] = "node", ["id"] = $"node/{name}", ["name"] = name, ["nodeid"] = ++nodeId,
                ["online"] = node!["online"]?.DeepClone() ?? 1, ["local"] = nodeId == 1 ? 1 : 0, ["ip"] = node["ip"]?.DeepClone(),
            });
        return status;
    }

    IResult TaskStatus(string node, string upid)
    {
        if (Obj("tasks")[upid] is not JsonObject task || (string?)task["node"] != node)
            return Error(HttpStatusCode.InternalServerError, $"no such task '{upid}'");
        // A started task reads as running once, and as stopped with exit status OK after that.
        if ((string?)task["status"] == "running" && taskReads.TryGetValue(upid, out var reads) && reads > 0)
        {
            task["status"] = "stopped";
            task["exitstatus"] = "OK";
        }
        taskReads[upid] = taskReads.GetValueOrDefault(upid) + 1;
        return Data(task.DeepClone());
    }

    IResult Guest(HttpRequest request, JsonObject guest, string[] rest, string user, IFormCollection? form)
    {
        var method = request.Method;
        var config = guest["config"] ??= new JsonObject();
        switch (rest)
        {
            case ["status", "current"] when method == "GET":
                var status = Resource(guest);
                status["cpus"] = guest["maxcpu"]?.DeepClone();
                return Data(status);
            case ["config"] when method == "GET":
                return Data(config.DeepClone());
            case ["config"] when method == "PUT":
                // Each form field is stored as a string exactly as given, without the key and
                // value checks Proxmox VE applies to a guest config.
                foreach (var (key, value) in form ?? FormCollection.Empty) config[key] = value.ToString();
                return Data(null);
            case ["rrddata"] when method == "GET":
                return Data(guest["rrd"]?.DeepClone() ?? new JsonArray());
            case ["status", var action] when method == "POST":
                return StartTask(guest, action, user);
            case ["vncproxy"] when method == "POST":
                // The port is always 5900, whereas Proxmox VE hands out a free port for each
                // proxy.
                return Data(new JsonObject { ["port"] = "5900", ["ticket"] = $"PVEVNC:{Convert.ToHexString(RandomNumberGenerator.GetBytes(16))}", ["user"] = user });
            case ["agent", var command] when (string?)guest["type"] == "qemu":
                return Agent(guest, command, request.Query["file"].ToString());
            default:
                return Error(HttpStatusCode.NotImplemented, $"Method '{method} {string.Join('/', rest)}' not implemented");
        }
    }

    IResult StartTask(JsonObject guest, string action, string user)
    {
        string? next = action switch
        {
            "start" or "resume" or "reboot" or "reset" => "running",
            "stop" or "shutdown" => "stopped",
            "suspend" => "paused",
            _ => null,
        };
        if (next is null || action == "reset" && (string?)guest["type"] != "qemu")
            return Error(HttpStatusCode.NotImplemented, $"Method 'POST status/{action}' not implemented");
        // The guest's status changes at once, before its task is ever read; in Proxmox VE it
        // changes as the task runs.
        guest["status"] = next;
        var node = (string)guest["node"]!;
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var pid = Random.Shared.Next(1000, 99999);
        var type = ((string?)guest["type"] == "qemu" ? "qm" : "vz") + action;
        var upid = $"UPID:{node}:{pid:X8}:{now:X8}:{now:X8}:{type}:{guest["vmid"]}:{user}:";
        Obj("tasks")[upid] = new JsonObject
        {
            ["upid"] = upid, ["node"] = node, ["status"] = "running", ["starttime"] = now, ["pid"] = pid,
            ["type"] = type, ["id"] = guest["vmid"]?.ToString(), ["user"] = user,
        };
        return Data(upid);
    }

    /// <summary>
    /// The guest agent's answers. Of the guest's files, file-read knows only /proc/uptime, read from
    /// the guest's uptime.
    /// </summary>
    IResult Agent(JsonObject guest, string command, string file)
    {
        if (guest["agent"] is not JsonObject agent)
            return Error(HttpStatusCode.InternalServerError, "QEMU guest agent is not running");
        return command switch
        {
            "network-get-interfaces" => Data(new JsonObject { ["result"] = agent["interfaces"]?.DeepClone() ?? new JsonArray() }),
            "get-fsinfo" => Data(new JsonObject { ["result"] = agent["fsinfo"]?.DeepClone() ?? new JsonArray() }),
            "file-read" when file == "/proc/uptime" => Data(new JsonObject { ["content"] = $"{guest["uptime"]}.00 0.00\n", ["truncated"] = false }),
            "file-read" => Error(HttpStatusCode.InternalServerError, $"Agent error: Failed to open file '{file}': No such file or directory"),
            _ => Error(HttpStatusCode.NotImplemented, $"agent command '{command}' not implemented"),
        };
    }
}
