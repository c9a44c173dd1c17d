/*
 * Wraps the Proxmox VE JSON API (`api2/json/...`) behind typed async calls for cluster, node,
 * user, guest, guest-agent and task endpoints. Every call goes through `BuildUri` and `ApplyAuth`,
 * then `EnsureSuccess` and `Deserialize`, and the `data` member of the JSON envelope is returned.
 * In ticket mode, `LoginAsync` must run first: it fills the shared `ticket` and `csrfToken` fields
 * that later requests read. In API-token mode, each request carries the token header and login
 * does nothing. Failed HTTP status codes and unparsable JSON both surface as
 * `ProxmoxApiException`.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ElviNia.Dto;

namespace ElviNia;

/// <summary>Minimaler Proxmox-VE-API-Client (PVE-Ticket- oder API-Token-Authentifizierung).</summary>
public class ProxmoxClient : IDisposable
{
    /// <summary>
    /// Shared by every `Deserialize` call; case-insensitive matching lets lowercase JSON keys such
    /// as `data` bind to PascalCase DTO properties.
    /// </summary>
    private static readonly JsonSerializerOptions jsonOptions = new()
    {
        PropertyNameCaseInsensitive = true,
    };
    /// <summary>Aktuelles CSRF-Token für mutierende Requests (CSRFPreventionToken).</summary>
    public string CsrfToken
    {
        get
        {
            // Null until `LoginAsync` succeeds in ticket mode, and stays null in API-token mode.
            return csrfToken;
        }
    }
    /// <summary>Host-Name der Basis-URL.</summary>
    public string Host => baseUri.Host;
    /// <summary>Die Basis-URL, z. B. https://pve1.example:8006/</summary>
    public string BaseUrl => baseUri.ToString();
    /// <summary>Das PVE-Ticket nach dem Login, im API-Token-Modus <c>null</c>.</summary>
    public string Session => ticket;
    /// <summary>
    /// Always ends with a slash, because both constructors append one; `BuildUri` relies on this so
    /// relative paths are appended instead of replacing the last segment.
    /// </summary>
    private readonly Uri baseUri;
    /// <summary>
    /// Its `Mode` decides, per request, whether `ApplyAuth` sends the token header or the ticket
    /// cookie.
    /// </summary>
    private readonly ProxmoxAuth auth;
    private readonly HttpClient http;
    /// <summary>
    /// True only for the constructor that builds its own `HttpClient`; `Dispose` checks it so an
    /// injected client is left to its caller.
    /// </summary>
    private readonly bool ownsHttpClient;
    /// <summary>
    /// Written only by `LoginAsync`; while it is blank, `ApplyAuth` rejects every request in ticket
    /// mode.
    /// </summary>
    private string ticket;
    private string csrfToken;
    /// <summary>
    /// Legt einen Client mit einem internen <see cref="HttpClient"/> an.
    /// </summary>
    /// <param name="baseUrl">Basis-URL, z. B. https://pve1.example:8006/</param>
    /// <param name="auth">Authentifizierungsdaten.</param>
    /// <param name="ignoreCertificateErrors">Zertifikatsfehler ignorieren (typisch bei Self-signed).</param>
    /// <param name="handler">Optionaler HTTP-Handler (z. B. für Tests).</param>
    public ProxmoxClient(string baseUrl, ProxmoxAuth auth, bool ignoreCertificateErrors = false, HttpMessageHandler handler = null)
    {
        // A blank URL is rejected here, before the `Uri` constructor could fail with a less
        // specific error.
        if (string.IsNullOrWhiteSpace(baseUrl))
        {
            throw new ArgumentNullException(nameof(baseUrl));
        }
        this.auth = auth ?? throw new ArgumentNullException(nameof(auth));
        if (!baseUrl.EndsWith("/", StringComparison.Ordinal))
        {
            baseUrl = baseUrl + "/";
        }
        baseUri = new Uri(baseUrl, UriKind.Absolute);
        // A handler passed in is used unchanged, so `ignoreCertificateErrors` has no effect when a
        // handler is supplied.
        if (handler == null)
        {
            HttpClientHandler clientHandler = new HttpClientHandler();
            if (ignoreCertificateErrors)
            {
                clientHandler.ServerCertificateCustomValidationCallback = (HttpRequestMessage request, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
                    =>
                {
                    return true;
                };
            }
            handler = clientHandler;
        }
        // With `disposeHandler` set, disposing `http` also disposes the handler, whether it was
        // created here or passed in.
        http = new HttpClient(handler, disposeHandler: true);
        ownsHttpClient = true;
    }
    /// <summary>
    /// Legt einen Client mit einem bereitgestellten <see cref="HttpClient"/> an.
    /// </summary>
    public ProxmoxClient(string baseUrl, ProxmoxAuth auth, HttpClient httpClient)
    {
        if (string.IsNullOrWhiteSpace(baseUrl))
        {
            throw new ArgumentNullException(nameof(baseUrl));
        }
        this.auth = auth ?? throw new ArgumentNullException(nameof(auth));
        // The injected client is used as is; this instance never disposes it.
        http = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        ownsHttpClient = false;
        // Same normalisation as the other constructor, so `BuildUri` behaves the same whichever
        // way the client was built.
        if (!baseUrl.EndsWith("/", StringComparison.Ordinal))
        {
            baseUrl = baseUrl + "/";
        }
        baseUri = new Uri(baseUrl, UriKind.Absolute);
    }
    /// <summary>Gibt den internen HttpClient frei, falls er von diesem Client erzeugt wurde.</summary>
    public void Dispose()
    {
        if (ownsHttpClient)
        {
            http.Dispose();
        }
    }
    /// <summary>
    /// Führt den Login per Benutzername/Passwort durch und speichert Ticket und CSRF-Token für weitere Aufrufe.
    /// </summary>
    public async Task LoginAsync(CancellationToken ct = default(CancellationToken))
    {
        // Token mode needs no ticket, so login returns at once; calling it is harmless in either
        // mode.
        if (auth.Mode == ProxmoxAuthMode.ApiToken)
        {
            return;
        }
        // Credentials go as a form body to `access/ticket`; `ApplyAuth` is skipped because no
        // ticket exists yet and it would throw.
        Dictionary<string, string> form = new Dictionary<string, string>();
        form["username"] = auth.Userid;
        form["password"] = auth.Password ?? string.Empty;
        using FormUrlEncodedContent content = new FormUrlEncodedContent(form);
        using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, BuildUri("access/ticket"));
        request.Content = content;
        using HttpResponseMessage response = await http.SendAsync(request, ct).ConfigureAwait(false);
        string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        // An HTTP error throws before parsing; a 2xx reply without a ticket is caught by the check
        // below.
        EnsureSuccess(response, body, "access/ticket");
        ProxmoxApiResponse<ProxmoxLoginTicket> result = Deserialize<ProxmoxApiResponse<ProxmoxLoginTicket>>(body);
        if (result?.Data == null || string.IsNullOrWhiteSpace(result.Data.Ticket))
        {
            throw new ProxmoxApiException(response.StatusCode, body, "Login fehlgeschlagen: kein Ticket erhalten.");
        }
        // Both values are replaced together, so a later login overwrites the previous session
        // state.
        ticket = result.Data.Ticket;
        csrfToken = result.Data.CsrfPreventionToken;
    }
    /// <summary>Holt /cluster/resources mit optionalem Typfilter (vm, qemu, lxc).</summary>
    public Task<List<ProxmoxResource>> GetClusterResourcesAsync(string resourceType = "vm", CancellationToken ct = default(CancellationToken))
    {
        // A blank filter omits the query string entirely; otherwise the value is escaped, so the
        // default gives `cluster/resources?type=vm`.
        string path = (string.IsNullOrWhiteSpace(resourceType) ? "cluster/resources" : "cluster/resources?type=" + Uri.EscapeDataString(resourceType));
        return GetAsync<List<ProxmoxResource>>(path, ct);
    }
    /// <summary>Holt /cluster/status (Quorum, Membership der Cluster-Nodes).</summary>
    public Task<List<ProxmoxClusterStatusItem>> GetClusterStatusAsync(CancellationToken ct = default(CancellationToken))
    {
        return GetAsync<List<ProxmoxClusterStatusItem>>("cluster/status", ct);
    }
    /// <summary>Holt /cluster/options.</summary>
    public Task<ProxmoxClusterOptions> GetClusterOptionsAsync(CancellationToken ct = default(CancellationToken))
    {
        return GetAsync<ProxmoxClusterOptions>("cluster/options", ct);
    }
    /// <summary>
    /// Setzt die Tag-Sortierung des Clusters: <c>PUT /cluster/options</c> mit <c>tag-style</c>. Da der Server
    /// die ganze Option ersetzt, werden die übrigen gelesenen Schlüssel unverändert mitgesendet.
    /// </summary>
    public async Task SetTagOrderingAsync(string ordering, CancellationToken ct = default(CancellationToken))
    {
        // Reads the current `tag-style` first, because the PUT below replaces the whole option and
        // unset subkeys would be lost.
        ProxmoxTagStyle current = (await GetClusterOptionsAsync(ct).ConfigureAwait(false))?.TagStyle;
        List<string> parts = new List<string>();
        if (current?.CaseSensitive != null)
        {
            parts.Add("case-sensitive=" + current.CaseSensitive);
        }
        if (!string.IsNullOrEmpty(current?.ColorMap))
        {
            parts.Add("color-map=" + current.ColorMap);
        }
        // Only `ordering` is always sent; the other subkeys go out only when the server reported
        // them. Example: a shape of `circle` and ordering `config` give
        // `ordering=config,shape=circle`.
        parts.Add("ordering=" + ordering);
        if (!string.IsNullOrEmpty(current?.Shape))
        {
            parts.Add("shape=" + current.Shape);
        }
        Dictionary<string, string> form = new Dictionary<string, string>();
        form["tag-style"] = string.Join(",", parts);
        await PutAsync<object>("cluster/options", form, ct).ConfigureAwait(false);
    }
    /// <summary>Holt /nodes/{node}/status (Laufzeit, CPU, Speicher, Versionen).</summary>
    public Task<ProxmoxNodeStatus> GetNodeStatusAsync(string node, CancellationToken ct = default(CancellationToken))
    {
        // The node name is percent-escaped, so a name containing `/` or spaces stays a single path
        // segment.
        return GetAsync<ProxmoxNodeStatus>($"nodes/{EscapePathSegment(node)}/status", ct);
    }
    /// <summary>Holt die verfügbaren Paket-Updates eines Nodes: <c>GET /nodes/{node}/apt/update</c>.</summary>
    public Task<List<ProxmoxAptUpdate>> GetAptUpdatesAsync(string node, CancellationToken ct = default(CancellationToken))
    {
        return GetAsync<List<ProxmoxAptUpdate>>($"nodes/{EscapePathSegment(node)}/apt/update", ct);
    }
    /// <summary>Legt einen Benutzer an: <c>POST /access/users</c>. Leere optionale Felder werden nicht gesendet.</summary>
    public Task CreateUserAsync(string userId, string password = null, string email = null, string comment = null, CancellationToken ct = default(CancellationToken))
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        // A null id becomes an empty string, leaving validation to the server.
        form["userid"] = userId ?? string.Empty;
        // Empty optional values are left out of the form rather than sent as empty fields.
        if (!string.IsNullOrEmpty(password))
        {
            form["password"] = password;
        }
        if (!string.IsNullOrEmpty(email))
        {
            form["email"] = email;
        }
        if (!string.IsNullOrEmpty(comment))
        {
            form["comment"] = comment;
        }
        return PostAsync<object>("access/users", form, ct);
    }
    /// <summary>Sperrt einen Benutzer: <c>PUT /access/users/{userid}</c> mit <c>enable=0</c>.</summary>
    public Task DisableUserAsync(string userId, CancellationToken ct = default(CancellationToken))
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        // The form carries only `enable`, so the user's other attributes are left unchanged by
        // this PUT.
        form["enable"] = "0";
        return PutAsync<object>("access/users/" + EscapePathSegment(userId), form, ct);
    }
    /// <summary>Holt /nodes/{node}/{type}/{vmid}/status/current.</summary>
    public Task<ProxmoxVmStatus> GetStatusCurrentAsync(string node, string type, string vmid, CancellationToken ct = default(CancellationToken))
    {
        return GetAsync<ProxmoxVmStatus>(BuildVmPath(node, type, vmid, "status/current"), ct);
    }
    /// <summary>Holt /nodes/{node}/{type}/{vmid}/config roh als Dictionary.</summary>
    public async Task<ProxmoxVmConfig> GetConfigAsync(string node, string type, string vmid, CancellationToken ct = default(CancellationToken))
    {
        // Parsed as a loose key/object dictionary, so config keys of any name are kept without a
        // typed DTO.
        Dictionary<string, object> raw = await GetAsync<Dictionary<string, object>>(BuildVmPath(node, type, vmid, "config"), ct).ConfigureAwait(false);
        // `Raw` is never null: an empty or `null` data member yields an empty dictionary.
        return new ProxmoxVmConfig
        {
            Raw = raw ?? new Dictionary<string, object>(),
        };
    }

    /// <summary>
    /// Holt die RRD-/Statistik-Daten eines VMs: <c>GET /nodes/{node}/{type}/{vmid}/rrddata</c>.
    /// <paramref name="timeframe"/> ist einer der Werte <c>hour</c>, <c>day</c>,
    /// <c>week</c>, <c>month</c>, <c>year</c>; übrige Parameter bleiben auf ihren
    /// serverseitigen Vorgaben.
    /// </summary>
    public Task<List<ProxmoxRrdData>> GetRrdDataAsync(string node, string type, string vmid, string timeframe = "hour", CancellationToken ct = default(CancellationToken))
    {
        // The query is appended to the suffix, which `BuildVmPath` does not escape, so `?`
        // survives while the timeframe value itself is escaped.
        return GetAsync<List<ProxmoxRrdData>>(BuildVmPath(node, type, vmid, "rrddata?timeframe=" + Uri.EscapeDataString(timeframe)), ct);
    }

    /// <summary>
    /// Holt die Netzwerk-Schnittstellen, die der QEMU-Guest-Agent meldet:
    /// <c>GET /nodes/{node}/qemu/{vmid}/agent/network-get-interfaces</c>.
    /// Wirft <see cref="ProxmoxApiException"/>, wenn kein Agent am Ziel antwortet.
    /// </summary>
    public Task<ProxmoxAgentInterfacesResponse> GetAgentInterfacesAsync(string node, string vmid, CancellationToken ct = default(CancellationToken))
    {
        // The path is fixed to `qemu` and built without `BuildVmPath`, so `node` and `vmid` are
        // not checked for blanks here.
        string path = $"nodes/{EscapePathSegment(node)}/qemu/{EscapePathSegment(vmid)}/agent/network-get-interfaces";
        return GetAsync<ProxmoxAgentInterfacesResponse>(path, ct);
    }

    /// <summary>
    /// Holt Dateisystem-Informationen, die der QEMU-Guest-Agent meldet:
    /// <c>GET /nodes/{node}/qemu/{vmid}/agent/get-fsinfo</c>.
    /// Liefert eine Liste je Dateisystem (Typ, Gesamt- und Verbrauchs-Bytes).
    /// </summary>
    public Task<ProxmoxAgentFsInfoResponse> GetAgentFsInfoAsync(string node, string vmid, CancellationToken ct = default(CancellationToken))
    {
        string path = $"nodes/{EscapePathSegment(node)}/qemu/{EscapePathSegment(vmid)}/agent/get-fsinfo";
        return GetAsync<ProxmoxAgentFsInfoResponse>(path, ct);
    }

    /// <summary>
    /// Summe der verbrauchten Bytes über die vom Guest-Agent gemeldeten Dateisysteme (get-fsinfo).
    /// <c>null</c>, wenn kein Agent erreichbar ist oder keine verwertbaren Daten vorliegen.
    /// </summary>
    public async Task<long?> TryGetGuestDiskUsedAsync(string node, string vmid, CancellationToken ct = default(CancellationToken))
    {
        // Only `ProxmoxApiException` is turned into null; cancellation and the not-logged-in
        // `InvalidOperationException` still propagate.
        try
        {
            ProxmoxAgentFsInfoResponse info = await GetAgentFsInfoAsync(node, vmid, ct).ConfigureAwait(false);
            if (info?.Result == null || info.FileSystems.Count == 0)
            {
                return null;
            }
            // `found` separates "no qualifying file system" (null) from a real sum of zero.
            long total = 0L;
            bool found = false;
            foreach (ProxmoxAgentFileSystem fileSystem in info.FileSystems)
            {
                // File systems reporting no total size, and in-memory or image types, are skipped.
                // Example: ext4 with 40 used, tmpfs with 5 used and a vfat with total 0 give 40.
                if (fileSystem.TotalBytes > 0L && !IsIgnoredFileSystem(fileSystem.Type))
                {
                    total += fileSystem.UsedBytes;
                    found = true;
                }
            }
            return found ? total : null;
        }
        catch (ProxmoxApiException)
        {
            return null;
        }
    }

    /// <summary>
    /// Laufzeit des Gasts in Sekunden, wie der QEMU-Guest-Agent sie meldet: die erste Zahl aus
    /// <c>/proc/uptime</c> über <c>GET agent/file-read</c>.
    /// <c>null</c>, wenn kein Agent erreichbar ist oder keine verwertbaren Daten vorliegen.
    /// </summary>
    public async Task<long?> GetVmGuestUptimeAsync(string node, string vmid, CancellationToken ct = default(CancellationToken))
    {
        // Reads the guest's `/proc/uptime` through the agent's file-read endpoint; any API error,
        // such as a missing agent, becomes null in the catch below.
        try
        {
            // The file name goes into the query string and must be escaped, because its slashes
            // would otherwise alter the URL.
            string path = $"nodes/{EscapePathSegment(node)}/qemu/{EscapePathSegment(vmid)}/agent/file-read?file=" + Uri.EscapeDataString("/proc/uptime");
            ProxmoxAgentFileRead file = await GetAsync<ProxmoxAgentFileRead>(path, ct).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(file?.Content))
            {
                return null;
            }
            // Example: content `12345.67 54321.00\n` is trimmed and split, giving `12345.67`.
            string seconds = file.Content.Trim().Split(' ')[0];
            // Parsed with the invariant culture so `.` is always the decimal separator; the cast
            // truncates, turning 12345.67 into 12345, and unparsable text yields null.
            return double.TryParse(seconds, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double uptime) ? (long)uptime : null;
        }
        catch (ProxmoxApiException)
        {
            return null;
        }
    }

    /// <summary>
    /// Used only by `TryGetGuestDiskUsedAsync` to leave memory-backed and read-only image file
    /// systems out of the used-bytes total.
    /// </summary>
    private static bool IsIgnoredFileSystem(string fileSystemType)
    {
        // A missing type counts as a real file system, so it is still included in the sum.
        if (string.IsNullOrWhiteSpace(fileSystemType))
        {
            return false;
        }
        // Lowercasing makes the match case-insensitive, so `TMPFS` is ignored too.
        string text = fileSystemType.ToLowerInvariant();
        if (text == "tmpfs"
            || text == "devtmpfs"
            || text == "squashfs")
        {
            return true;
        }
        return false;
    }

    /// <summary>Holt den Task-Status eines Nodes: <c>GET /nodes/{node}/tasks/{upid}/status</c>.</summary>
    public Task<ProxmoxTaskStatus> GetTaskStatusAsync(string node, string upid, CancellationToken ct = default(CancellationToken))
    {
        // The UPID contains colons, so it is escaped to stay one path segment.
        string path = $"nodes/{EscapePathSegment(node)}/tasks/{EscapePathSegment(upid)}/status";
        return GetAsync<ProxmoxTaskStatus>(path, ct);
    }
    /// <summary>
    /// Ändert den Zustand eines Gasts: <c>POST /nodes/{node}/{type}/{vmid}/status/{state}</c>.
    /// </summary>
    public async Task<string> ChangeStateAsync(string node, string type, string vmid, string state, CancellationToken ct = default(CancellationToken))
    {
        // The state is escaped as a segment, and `BuildVmPath` accepts only `qemu` or `lxc` as the
        // type.
        string path = BuildVmPath(node, type, vmid, "status/" + EscapePathSegment(state));
        // No form is sent, so the POST has no body; the returned string is the `data` member, for
        // example a task UPID that `WaitForTaskAsync` can take.
        return await PostAsync<string>(path, null, ct).ConfigureAwait(false);
    }
    /// <summary>
    /// Sends a PUT to the guest's `config` endpoint with only the `description` field; null is sent
    /// as an empty value.
    /// </summary>
    public Task SetDescriptionAsync(string node, string type, string vmid, string description, CancellationToken ct = default(CancellationToken))
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        form["description"] = description ?? string.Empty;
        return PutAsync<object>(BuildVmPath(node, type, vmid, "config"), form, ct);
    }
    /// <summary>
    /// Liefert das PVE-Ticket für eine Browser-noVNC-Sitzung im Ticket-Modus, sonst <c>null</c>.
    /// </summary>
    public string WebSocketAuthCookie
    {
        get
        {
            // Returns the ticket only in username/password mode, and it is still null before
            // `LoginAsync` has run.
            if (auth.Mode != ProxmoxAuthMode.UsernamePassword)
            {
                return null;
            }
            return ticket;
        }
    }
    /// <summary>
    /// Liefert im API-Token-Modus den vollständigen <c>Authorization</c>-Header-Wert
    /// (<c>PVEAPIToken=…</c>), sonst <c>null</c>.
    /// </summary>
    public string WebSocketAuthorizationHeader
    {
        get
        {
            // Returns the same header value that `ApplyAuth` sends in token mode, so a WebSocket
            // connection can authenticate the same way.
            if (auth.Mode != ProxmoxAuthMode.ApiToken)
            {
                return null;
            }
            return auth.ApiTokenHeader;
        }
    }
    /// <summary>Erzeugt ein VNC-Ticket via POST /nodes/{node}/{type}/{vmid}/vncproxy.</summary>
    public Task<ProxmoxVncTicket> CreateVncProxyAsync(string node, string type, string vmid, bool generateWebSocket = true, CancellationToken ct = default(CancellationToken))
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        // The API expects the flag as `1` or `0`.
        form["websocket"] = (generateWebSocket ? "1" : "0");
        return PostAsync<ProxmoxVncTicket>(BuildVmPath(node, type, vmid, "vncproxy"), form, ct);
    }
    /// <summary>
    /// Pollt den Task-Status bis er beendet ist oder <paramref name="timeout"/> verstrichen ist.
    /// Wirft <see cref="ProxmoxApiException"/> mit Status 408, wenn der Timeout überschritten wird.
    /// </summary>
    public async Task<ProxmoxTaskStatus> WaitForTaskAsync(string node, string upid, TimeSpan timeout, TimeSpan pollInterval, CancellationToken ct = default(CancellationToken))
    {
        // A zero or negative timeout falls back to 5 minutes, and a zero or negative interval
        // falls back to 500 ms.
        if (timeout <= TimeSpan.Zero)
        {
            timeout = TimeSpan.FromMinutes(5L);
        }
        if (pollInterval <= TimeSpan.Zero)
        {
            pollInterval = TimeSpan.FromMilliseconds(500L);
        }
        // Uses UTC, so local clock changes such as daylight saving do not move the deadline.
        DateTime deadline = DateTime.UtcNow + timeout;
        while (true)
        {
            // Each round polls before it checks the deadline, so a task that stops just as time
            // runs out is still returned. Example: a 1 s timeout with a 500 ms interval polls
            // about four times.
            ProxmoxTaskStatus status = await GetTaskStatusAsync(node, upid, ct).ConfigureAwait(false);
            if (string.Equals(status.Status, "stopped", StringComparison.OrdinalIgnoreCase))
            {
                // A blank exit status counts as success; any other value than `OK` (ignoring case)
                // throws with status 200 and the exit text as the body.
                if (!string.IsNullOrWhiteSpace(status.ExitStatus) && !string.Equals(status.ExitStatus, "OK", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ProxmoxApiException(HttpStatusCode.OK, status.ExitStatus, $"Task {upid} ist fehlgeschlagen: {status.ExitStatus}");
                }
                return status;
            }
            // Throws after the poll that first finds the deadline passed, so the total wait can
            // exceed `timeout` by up to one interval plus one request.
            if (DateTime.UtcNow > deadline)
            {
                throw new ProxmoxApiException(HttpStatusCode.RequestTimeout, null, $"Zeitüberschreitung beim Warten auf Task {upid} auf Node {node}.");
            }
            // The delay honours `ct`, so cancelling ends the wait with a cancellation exception
            // instead of a timeout.
            await Task.Delay(pollInterval, ct).ConfigureAwait(false);
        }
    }
    private async Task<T> GetAsync<T>(string relativePath, CancellationToken ct)
    {
        using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, BuildUri(relativePath));
        // GET requests are sent without the CSRF header; in ticket mode they still need a prior
        // login.
        ApplyAuth(request, false);
        using HttpResponseMessage response = await http.SendAsync(request, ct).ConfigureAwait(false);
        string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        EnsureSuccess(response, body, relativePath);
        ProxmoxApiResponse<T> result = Deserialize<ProxmoxApiResponse<T>>(body);
        // An empty body deserialises to null, and the type's default value is returned in that
        // case.
        return result != null ? result.Data : default(T);
    }
    private Task<T> PostAsync<T>(string relativePath, IDictionary<string, string> form, CancellationToken ct)
    {
        return SendFormAsync<T>(HttpMethod.Post, relativePath, form, ct);
    }
    private Task<T> PutAsync<T>(string relativePath, IDictionary<string, string> form, CancellationToken ct)
    {
        return SendFormAsync<T>(new HttpMethod("PUT"), relativePath, form, ct);
    }
    /// <summary>
    /// Shared by POST and PUT: it encodes the form, sends it with CSRF, and unwraps `data` the same
    /// way `GetAsync` does.
    /// </summary>
    private async Task<T> SendFormAsync<T>(HttpMethod method, string relativePath, IDictionary<string, string> form, CancellationToken ct)
    {
        HttpContent content = null;
        // A null form means the request has no body at all, rather than an empty form.
        if (form != null)
        {
            content = new FormUrlEncodedContent(form);
        }
        try
        {
            using HttpRequestMessage request = new HttpRequestMessage(method, BuildUri(relativePath));
            request.Content = content;
            // Mutating calls ask for the CSRF header, which is added only in ticket mode once a
            // token is known.
            ApplyAuth(request, true);
            using HttpResponseMessage response = await http.SendAsync(request, ct).ConfigureAwait(false);
            string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            EnsureSuccess(response, body, relativePath);
            ProxmoxApiResponse<T> result = Deserialize<ProxmoxApiResponse<T>>(body);
            return result != null ? result.Data : default(T);
        }
        finally
        {
            // The content is created before the `try`, so the `finally` disposes it even if
            // building or sending the request throws.
            content?.Dispose();
        }
    }
    private Uri BuildUri(string relativePath)
    {
        return new Uri(baseUri, "api2/json/" + relativePath.TrimStart('/'));
    }
    private void ApplyAuth(HttpRequestMessage request, bool includeCsrf)
    {
        // Token mode sends only the `Authorization` header and never a cookie or CSRF header.
        if (auth.Mode == ProxmoxAuthMode.ApiToken)
        {
            request.Headers.TryAddWithoutValidation("Authorization", auth.ApiTokenHeader);
            return;
        }
        // Guards every ticket-mode call made before `LoginAsync`, and fails before any network
        // traffic.
        if (string.IsNullOrWhiteSpace(ticket))
        {
            throw new InvalidOperationException("Nicht angemeldet: zuerst LoginAsync aufrufen.");
        }
        request.Headers.TryAddWithoutValidation("Cookie", "PVEAuthCookie=" + ticket);
        // The CSRF header is added only for mutating calls and only when login returned a token.
        if (includeCsrf && !string.IsNullOrWhiteSpace(csrfToken))
        {
            request.Headers.TryAddWithoutValidation("CSRFPreventionToken", csrfToken);
        }
    }
    /// <summary>
    /// Any non-2xx status throws, with the status code, reason phrase and request path in the
    /// message.
    /// </summary>
    private static void EnsureSuccess(HttpResponseMessage response, string body, string requestPath)
    {
        if (response.IsSuccessStatusCode)
        {
            return;
        }
        string text = $"HTTP {(int)response.StatusCode} {response.ReasonPhrase} bei {requestPath}";
        if (!string.IsNullOrWhiteSpace(body))
        {
            // Long bodies are cut for the message: a 600-character body keeps its first 512
            // characters plus `…`, while the full body stays in the exception.
            text = string.Concat(text, ": ", (body.Length > 512) ? body.Substring(0, 512) + "…" : body);
        }
        throw new ProxmoxApiException(response.StatusCode, body, text);
    }
    private static T Deserialize<T>(string body)
    {
        // An empty or whitespace body returns the default value instead of letting the parser
        // throw.
        if (string.IsNullOrWhiteSpace(body))
        {
            return default(T);
        }
        try
        {
            return JsonSerializer.Deserialize<T>(body, jsonOptions);
        }
        catch (JsonException ex)
        {
            // JSON errors are wrapped, so callers only need to catch `ProxmoxApiException`; the
            // original exception is kept as the inner exception.
            throw new ProxmoxApiException("Konnte JSON-Antwort nicht parsen: " + ex.Message, ex);
        }
    }
    private static string EscapePathSegment(string name)
    {
        // Null becomes an empty segment rather than an exception; `BuildVmPath` rejects blank
        // values before this point.
        return Uri.EscapeDataString(name ?? string.Empty);
    }
    private static string BuildVmPath(string node, string type, string vmid, string suffix)
    {
        if (string.IsNullOrWhiteSpace(node))
        {
            throw new ArgumentNullException(nameof(node));
        }
        if (string.IsNullOrWhiteSpace(type))
        {
            throw new ArgumentNullException(nameof(type));
        }
        if (string.IsNullOrWhiteSpace(vmid))
        {
            throw new ArgumentNullException(nameof(vmid));
        }
        // The type comparison is ordinal and case-sensitive, so `QEMU` is rejected; because of
        // this whitelist, the type is inserted without escaping.
        if (!string.Equals(type, "qemu", StringComparison.Ordinal) && !string.Equals(type, "lxc", StringComparison.Ordinal))
        {
            throw new ArgumentException(string.Concat("Ungültiger Typ '", type, "'"), nameof(type));
        }
        // `node` and `vmid` are escaped, but `suffix` is inserted verbatim so callers can pass
        // nested paths and query strings.
        return $"nodes/{EscapePathSegment(node)}/{type}/{EscapePathSegment(vmid)}/{suffix}";
    }
}
