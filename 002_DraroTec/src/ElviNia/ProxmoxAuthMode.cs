namespace ElviNia;

/// <summary>Die Authentifizierungsart eines <see cref="ProxmoxAuth"/>.</summary>
public enum ProxmoxAuthMode
{
    /// <summary>API-Token im <c>Authorization</c>-Header.</summary>
    ApiToken,
    /// <summary>Benutzername und Passwort, gegen ein PVE-Ticket getauscht.</summary>
    UsernamePassword,
}
