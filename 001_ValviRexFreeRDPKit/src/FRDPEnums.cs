namespace ValviRex.FreeRDPKit;

/// <summary>
/// Specifies the color depth, in bits per pixel, of the remote session (RDP file setting session bpp).
/// </summary>
public enum FRDPColorDepth
{
    /// <summary>
    /// 8 bits per pixel (256 colors).
    /// </summary>
    Bit8 = 8,
    /// <summary>
    /// 15 bits per pixel.
    /// </summary>
    Bit15 = 15,
    /// <summary>
    /// 16 bits per pixel.
    /// </summary>
    Bit16 = 16,
    /// <summary>
    /// 24 bits per pixel.
    /// </summary>
    Bit24 = 24,
    /// <summary>
    /// 32 bits per pixel.
    /// </summary>
    Bit32 = 32,
}

/// <summary>
/// Specifies the TLS security level applied to encrypted connections.
/// </summary>
public enum FRDPTlsSecurityLevel
{
    /// <summary>
    /// Security level 0, everything is permitted.
    /// </summary>
    Level0 = 0,
    /// <summary>
    /// Security level 1.
    /// </summary>
    Level1 = 1,
    /// <summary>
    /// Security level 2.
    /// </summary>
    Level2 = 2,
    /// <summary>
    /// Security level 3.
    /// </summary>
    Level3 = 3,
    /// <summary>
    /// Security level 4.
    /// </summary>
    Level4 = 4,
    /// <summary>
    /// Security level 5, the strictest.
    /// </summary>
    Level5 = 5,
}

/// <summary>
/// Specifies a TLS protocol version.
/// </summary>
public enum FRDPTlsVersion
{
    /// <summary>
    /// No version is specified; the library default applies.
    /// </summary>
    Unspecified = 0,
    /// <summary>
    /// TLS 1.0.
    /// </summary>
    Version10 = 1,
    /// <summary>
    /// TLS 1.1.
    /// </summary>
    Version11 = 2,
    /// <summary>
    /// TLS 1.2.
    /// </summary>
    Version12 = 3,
    /// <summary>
    /// TLS 1.3.
    /// </summary>
    Version13 = 4,
}

/// <summary>
/// Specifies when a connection routes through a Remote Desktop Gateway (RDP file setting gatewayusagemethod).
/// </summary>
public enum FRDPGatewayUsageMethod
{
    /// <summary>
    /// Don't use an RD Gateway server.
    /// </summary>
    Never = 0,
    /// <summary>
    /// Always use an RD Gateway server.
    /// </summary>
    Always = 1,
    /// <summary>
    /// Use an RD Gateway server if a direct connection cannot be made.
    /// </summary>
    Detect = 2,
    /// <summary>
    /// Use the default RD Gateway server settings.
    /// </summary>
    Default = 3,
    /// <summary>
    /// Don't use an RD Gateway server for local addresses.
    /// </summary>
    BypassLocal = 4,
}

/// <summary>
/// Specifies the transport used to communicate with the gateway.
/// </summary>
public enum FRDPGatewayTransportType
{
    /// <summary>
    /// The transport is chosen automatically.
    /// </summary>
    Automatic = 0,
    /// <summary>
    /// HTTP transport.
    /// </summary>
    Http = 1,
    /// <summary>
    /// RPC transport.
    /// </summary>
    Rpc = 2,
}

/// <summary>
/// Specifies what happens when server authentication fails (RDP file setting authentication level).
/// </summary>
public enum FRDPAuthenticationLevel
{
    /// <summary>
    /// Connect without warning.
    /// </summary>
    ConnectIfAuthenticationFails = 0,
    /// <summary>
    /// Don't connect.
    /// </summary>
    DoNotConnectIfAuthenticationFails = 1,
    /// <summary>
    /// Show a warning and let the user decide.
    /// </summary>
    WarnIfAuthenticationFails = 2,
}

/// <summary>
/// Specifies the authentication package used to verify credentials.
/// </summary>
public enum FRDPAuthenticationPackage
{
    /// <summary>
    /// Negotiate between Kerberos and NTLM.
    /// </summary>
    Negotiate = 0,
    /// <summary>
    /// Kerberos.
    /// </summary>
    Kerberos = 1,
    /// <summary>
    /// NTLM.
    /// </summary>
    Ntlm = 2,
}

/// <summary>
/// Specifies the network connection type (RDP file setting connection type).
/// </summary>
public enum FRDPNetworkConnectionType
{
    /// <summary>
    /// Modem (56 Kbps).
    /// </summary>
    Modem = 1,
    /// <summary>
    /// Low-speed broadband (256 Kbps to 2 Mbps).
    /// </summary>
    BroadbandLow = 2,
    /// <summary>
    /// Satellite (2 Mbps to 16 Mbps, high latency).
    /// </summary>
    Satellite = 3,
    /// <summary>
    /// High-speed broadband (2 Mbps to 10 Mbps).
    /// </summary>
    BroadbandHigh = 4,
    /// <summary>
    /// WAN (10 Mbps or higher, high latency).
    /// </summary>
    Wan = 5,
    /// <summary>
    /// LAN (10 Mbps or higher).
    /// </summary>
    Lan = 6,
    /// <summary>
    /// The connection type is detected automatically.
    /// </summary>
    Autodetect = 7,
}

/// <summary>
/// Specifies the mode of the graphics pipeline.
/// </summary>
public enum FRDPGraphicsPipelineMode
{
    /// <summary>
    /// Thin client mode.
    /// </summary>
    ThinClient = 0,
    /// <summary>
    /// Small cache mode.
    /// </summary>
    SmallCache = 1,
}

/// <summary>
/// Specifies a modifier key.
/// </summary>
public enum FRDPModifierKey
{
    /// <summary>
    /// The Shift key.
    /// </summary>
    Shift = 0,
    /// <summary>
    /// The Ctrl key.
    /// </summary>
    Ctrl = 1,
    /// <summary>
    /// The Alt key.
    /// </summary>
    Alt = 2,
    /// <summary>
    /// The Meta key.
    /// </summary>
    Meta = 3,
}

/// <summary>
/// Specifies the type of proxy used to connect.
/// </summary>
public enum FRDPProxyType
{
    /// <summary>
    /// No proxy.
    /// </summary>
    None = 0,
    /// <summary>
    /// An HTTP proxy.
    /// </summary>
    Http = 1,
    /// <summary>
    /// A SOCKS5 proxy.
    /// </summary>
    Socks5 = 2,
}

/// <summary>
/// Specifies the pixel format of image data.
/// </summary>
public enum FRDPPixelFormat
{
    /// <summary>
    /// 32 bits per pixel, blue, green, red, unused.
    /// </summary>
    Bgrx32 = 0,
    /// <summary>
    /// 32 bits per pixel, blue, green, red, alpha.
    /// </summary>
    Bgra32 = 1,
    /// <summary>
    /// 32 bits per pixel, red, green, blue, unused.
    /// </summary>
    Rgbx32 = 2,
    /// <summary>
    /// 32 bits per pixel, red, green, blue, alpha.
    /// </summary>
    Rgba32 = 3,
}

/// <summary>
/// Specifies where remote audio is played (RDP file setting audiomode).
/// </summary>
public enum FRDPAudioRedirectionMode
{
    /// <summary>
    /// Play sounds on this computer.
    /// </summary>
    PlayOnThisComputer = 0,
    /// <summary>
    /// Play sounds on the remote computer.
    /// </summary>
    PlayOnRemoteComputer = 1,
    /// <summary>
    /// Do not play sounds.
    /// </summary>
    DoNotPlay = 2,
}

/// <summary>
/// Specifies how key codes are sent for keyboard input.
/// </summary>
public enum FRDPKeyCodeMode
{
    /// <summary>
    /// Keys are sent as scan codes.
    /// </summary>
    Scancode = 0,
    /// <summary>
    /// Keys are sent as virtual key codes.
    /// </summary>
    VirtualKeyCode = 1,
}
