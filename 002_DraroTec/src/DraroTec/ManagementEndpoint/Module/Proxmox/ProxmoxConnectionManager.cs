using System;
using CytaTro.Server.DraroTec;
using ElviNia;

namespace DraroTec.ManagementEndpoint.Module.Proxmox;

/// <summary>
/// Owns the lifecycle of ProxmoxClient instances.
///
/// Commands never build a ProxmoxClient directly. They delegate the
/// connect-and-login step to a single call here:
///
///     ProxmoxClient client = ProxmoxConnectionManager.ConnectAndLogin(
///         scheme, port, request, disableServerCertificateValidation);
///
/// and pair it with a try/finally that calls
/// <c>ProxmoxConnectionManager.Logout(client)</c>:
///
///     try
///     {
///         // ... use client ...
///     }
///     finally
///     {
///         ProxmoxConnectionManager.Logout(client);
///     }
/// </summary>
public class ProxmoxConnectionManager
{
	public static ProxmoxClient ConnectAndLogin(string clientScheme, int clientPort, CytaTro.Server.DraroTec.DraroTecRequest request, bool disableServerCertificateValidation)
	{
		if (request == null)
		{
			throw new ArgumentNullException(nameof(request));
		}

		string host = ProxmoxArgsCommon.ProxmoxHostIpOrNameOrNameWithDomainFromRequest(request);

		if (string.IsNullOrEmpty(host))
		{
			throw new ArgumentException("'Host' argument is required but was empty.");
		}

		if (string.IsNullOrEmpty(clientScheme))
		{
			clientScheme = "https";
		}

		if (clientPort <= 0)
		{
			clientPort = 8006;
		}

		ProxmoxAuth           auth          = ProxmoxConnectionManager.BuildAuth(userString: ProxmoxArgsCommon.ProxmoxUserFromRequest(request), passwordString: ProxmoxArgsCommon.ProxmoxPasswordFromRequest(request));
		string           baseUrl       = $"{clientScheme}://{host}:{clientPort}/";
		ProxmoxClient    client        = new ProxmoxClient(baseUrl, auth, disableServerCertificateValidation, null);

		// Only password auth logs in here; token auth returns the client without a login call.
		if (auth.Mode == ProxmoxAuthMode.UsernamePassword)
		{
			try
			{
				client.LoginAsync(ct: default).GetAwaiter().GetResult();
			}
			catch
			{
				// The caller never receives the client when login fails, so it is disposed here
				// before rethrowing.
				ProxmoxConnectionManager.Logout(client);
				throw;
			}
		}

		return client;
	}

	/// <summary>
	/// Build a ProxmoxAuth from the user and password arguments.
	///
	/// Two formats are supported, distinguished by the presence of a '!' in the string:
	///   1) "user@realm!tokenid"  with secret  -- API token
	///   2) "user@realm"          with password -- username+password
	/// </summary>
	public static ProxmoxAuth BuildAuth(string userString, string passwordString)
	{
		string trimmedUser        = (userString ?? string.Empty).Trim();
		string passwordOrTokenSecret  = passwordString ?? string.Empty;

		// Split off the !tokenid -- everything after '!' is treated as a token id; everything
		// before is treated as the username side (which may include @realm).
		string  usernameAndRealm   = trimmedUser;
		string? tokenId       = null;
		int     bangIndex     = trimmedUser.IndexOf('!');

		// Only the first '!' splits. For "ops@pve!ci" the user part is "ops@pve" and the token id
		// is "ci".
		if (bangIndex >= 0)
		{
			usernameAndRealm = trimmedUser.Substring(0, bangIndex).Trim();
			tokenId          = trimmedUser.Substring(bangIndex + 1).Trim();
		}

		// Split user@realm.
		string  username          = usernameAndRealm;
		string? realm             = null;
		// The first '@' splits the user from the realm, so "ops@pve" gives user "ops" and realm
		// "pve".
		int     atIndex           = usernameAndRealm.IndexOf('@');

		if (atIndex >= 0)
		{
			username = usernameAndRealm.Substring(0, atIndex).Trim();
			realm    = usernameAndRealm.Substring(atIndex + 1).Trim();
		}

		// A missing or empty realm defaults to "pam", e.g. "ops" becomes user "ops" in realm
		// "pam".
		string realmIdOrEmpty = string.IsNullOrEmpty(realm) ? "pam" : realm!;

		// An empty token id, as in "ops@pve!", falls through to password mode.
		if (!string.IsNullOrEmpty(tokenId))
		{
			// Token secrets are trimmed; passwords below are not.
			passwordOrTokenSecret            = passwordOrTokenSecret.Trim();

			if (string.IsNullOrEmpty(passwordOrTokenSecret))
			{
				throw new ArgumentException("'Password' argument must contain the token secret when an API token id is supplied via 'User'.");
			}

			return ProxmoxAuth.WithToken(username, realmIdOrEmpty, tokenId, passwordOrTokenSecret);
		}

		// Password mode. The Password argument may legitimately contain whitespace inside a
		// passphrase, so we pass it verbatim (no Trim).
		if (string.IsNullOrEmpty(username))
		{
			throw new ArgumentException("'User' argument must supply a username (with optional '@realm') when used as a password.");
		}

		return ProxmoxAuth.WithPassword(username, realmIdOrEmpty, passwordOrTokenSecret);
	}

	/// <summary>Release the supplied ProxmoxClient.</summary>
	public static void Logout(ProxmoxClient? client)
	{
		// Accepts null so finally blocks can call it when connecting failed before a client was
		// assigned.
		if (client != null)
		{
			client.Dispose();
		}
	}
}
