namespace ElviNia;

/// <summary>
/// Authentication material used by <see cref="ProxmoxClient"/>: either a
/// Proxmox API token or a username/password credential (which is exchanged for
/// a PVE ticket on demand).
/// </summary>
public class ProxmoxAuth
{
    /// <summary>Which auth mode this instance represents.</summary>
    public ProxmoxAuthMode Mode { get; set; }

    /// <summary>Username.</summary>
    public string? Username { get; set; }

    /// <summary>Realm, e.g. "pam".</summary>
    public string? Realm { get; set; }

    /// <summary>Password (password mode).</summary>
    public string? Password { get; set; }

    /// <summary>API token id (token mode).</summary>
    public string? TokenId { get; set; }

    /// <summary>API token secret (token mode).</summary>
    public string? TokenSecret { get; set; }

    /// <summary>Builds an API-token credential.</summary>
    public static ProxmoxAuth WithToken(string username, string realm, string tokenId, string tokenSecret)
    {
        // Whitespace-only values count as missing, and each check throws before any instance is
        // built. All four parts end up in ApiTokenHeader.
        if (string.IsNullOrWhiteSpace(username)) throw new ArgumentException("Username is required for API tokens.");
        if (string.IsNullOrWhiteSpace(realm)) throw new ArgumentException("Realm is required for API tokens.");
        if (string.IsNullOrWhiteSpace(tokenId)) throw new ArgumentException("Token id is required.");
        if (string.IsNullOrWhiteSpace(tokenSecret)) throw new ArgumentException("Token secret is required.");

        // For username "root", realm "pam", token id "ci" and secret "s", ApiTokenHeader becomes
        // "PVEAPIToken=root@pam!ci=s".
        return new ProxmoxAuth
        {
            Mode = ProxmoxAuthMode.ApiToken,
            Username = username,
            Realm = realm,
            TokenId = tokenId,
            TokenSecret = tokenSecret,
        };
    }

    /// <summary>Builds a username/password credential (resolved to a PVE ticket).</summary>
    public static ProxmoxAuth WithPassword(string username, string realm, string password)
    {
        // Userid joins these two as "user@realm", so both are required.
        if (string.IsNullOrWhiteSpace(username)) throw new ArgumentException("Username is required.");
        if (string.IsNullOrWhiteSpace(realm)) throw new ArgumentException("Realm is required.");

        // A null password is stored as an empty string, so Password is never null in this mode.
        // Only the username and realm are checked here.
        return new ProxmoxAuth
        {
            Mode = ProxmoxAuthMode.UsernamePassword,
            Username = username,
            Realm = realm,
            Password = password ?? string.Empty,
        };
    }

    /// <summary>The "userId" used in the password ticket request, e.g. "root@pam".</summary>
    internal string Userid => $"{Username}@{Realm}";

    /// <summary>The API token auth header value, e.g. "PVEAPIToken=user@realm!id=secret".</summary>
    internal string ApiTokenHeader => $"PVEAPIToken={Userid}!{TokenId}={TokenSecret}";
}
