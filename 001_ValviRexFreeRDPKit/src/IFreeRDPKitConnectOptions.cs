using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValviRex.FreeRDPKit;

/// <summary>
/// Contains configuration settings for remote desktop connections, including connection parameters, display options,
/// and device redirection settings.
/// </summary>
/// <remarks>This options interface defines all required and optional parameters for establishing a Remote Desktop
/// Protocol (RDP) session using the FreeRDPKit. Properties are grouped by category to facilitate configuration of
/// display, authentication, and redirection features. Implementations of this interface can be used to customize the
/// behavior and appearance of RDP client sessions.</remarks>
public interface IFreeRDPKitConnectOptions
{
    /// <summary>
    /// Gets the port number used for standard Remote Desktop Protocol (RDP) connections.
    /// </summary>
    static ushort DefaultPort => 3389;
    /// <summary>
    /// Gets the default width, in pixels, used when no explicit width is specified.
    /// </summary>
    static uint DefaultScreenWidth => 1024;
    /// <summary>
    /// Gets the default screen height, in pixels, used when no explicit height is specified.
    /// </summary>
    static uint DefaultScreenHeight => 768;
    /// <summary>
    /// Gets the default port number used for connections to the gateway.
    /// </summary>
    static ushort DefaultGatewayPort => 443;
    /// <summary>
    /// Gets the default port number used for Hyper-V communication.
    /// </summary>
    static ushort DefaultHyperVPort => 2179;
    /// <summary>
    /// Gets the default port number used for proxy connections.
    /// </summary>
    static ushort DefaultProxyPort => 8080;
    /// <summary>
    /// Gets the default TCP acknowledgment timeout interval.
    /// </summary>
    static TimeSpan DefaultTcpAckTimeout => TimeSpan.FromSeconds(9);
    /// <summary>
    /// Gets the default timeout value used when establishing a TCP connection.
    /// </summary>
    static TimeSpan DefaultTcpConnectTimeout => TimeSpan.FromSeconds(15);
    /// <summary>
    /// Gets the default scaling factor applied to rendered elements.
    /// </summary>
    static double DefaultScaleFactor => 1.0;
    /// <summary>
    /// Gets the default maximum number of reconnect attempts that will be made before giving up.
    /// </summary>
    static uint DefaultMaxReconnectAttempts => 3;
    /// <summary>
    /// Gets the default color depth used when rendering images or graphics.
    /// </summary>
    static FRDPColorDepth DefaultColorDepth => FRDPColorDepth.Bit16;
    /// <summary>
    /// Gets the default TLS security level to use for encrypted connections.
    /// </summary>
    static FRDPTlsSecurityLevel DefaultTlsSecurityLevel => FRDPTlsSecurityLevel.Level0;
    /// <summary>
    /// Gets the minimum supported TLS version for secure connections.
    /// </summary>
    static FRDPTlsVersion DefaultTlsVersionMin => FRDPTlsVersion.Version10;
    /// <summary>
    /// Gets the maximum supported TLS version for secure network connections.
    /// </summary>
    static FRDPTlsVersion DefaultTlsVersionMax => FRDPTlsVersion.Unspecified;
    /// <summary>
    /// Gets the default method used to determine when FreeRDP connections should route through the default Remote Desktop Gateway (RD Gateway) using the same authentication credentials as the RDP connection.
    /// </summary>
    static FRDPGatewayUsageMethod DefaultGatewayUsageMethod => FRDPGatewayUsageMethod.Never;
    /// <summary>
    /// Gets the default transport type used for communication with the gateway.
    /// </summary>
    static FRDPGatewayTransportType DefaultGatewayTransportType => FRDPGatewayTransportType.Automatic;
    /// <summary>
    /// Gets the default authentication level used when authenticating to the remote system.
    /// </summary>
    static FRDPAuthenticationLevel DefaultAuthenticationLevel => FRDPAuthenticationLevel.WarnIfAuthenticationFails;
    /// <summary>
    /// Gets the default authentication package used when authenticating to the remote system.
    /// </summary>
    static FRDPAuthenticationPackage DefaultAuthenticationPackage => FRDPAuthenticationPackage.Negotiate;
    /// <summary>
    /// Gets the default network connection type to use when establishing a network connection.
    /// </summary>
    static FRDPNetworkConnectionType DefaultNetworkConnectionType => FRDPNetworkConnectionType.Autodetect;
    /// <summary>
    /// Gets the default graphics pipeline mode to use when no explicit mode is specified.
    /// </summary>
    static FRDPGraphicsPipelineMode DefaultGraphicsPipelineMode => FRDPGraphicsPipelineMode.ThinClient;
    /// <summary>
    /// Gets the default modifier key mapping for the Shift key.
    /// </summary>
    static FRDPModifierKey DefaultModifierKeyMappingShift => FRDPModifierKey.Shift;
    /// <summary>
    /// Gets the default modifier key mapping for the Ctrl key.
    /// </summary>
    static FRDPModifierKey DefaultModifierKeyMappingCtrl => FRDPModifierKey.Ctrl;
    /// <summary>
    /// Gets the default modifier key mapping for the Alt key.
    /// </summary>
    static FRDPModifierKey DefaultModifierKeyMappingAlt => FRDPModifierKey.Alt;
    /// <summary>
    /// Gets the default modifier key to map to the Meta key.
    /// </summary>
    static FRDPModifierKey DefaultModifierKeyMappingMeta => FRDPModifierKey.Meta;
    /// <summary>
    /// Gets the default proxy type to use when initiating connections.
    /// </summary>
    static FRDPProxyType DefaultProxyType => FRDPProxyType.None;
    /// <summary>
    /// Gets the default pixel format used for image data.
    /// </summary>
    static FRDPPixelFormat DefaultPixelFormat => FRDPPixelFormat.Bgrx32;

    /// <summary>
    /// Gets the path of the FreeRDP configuration file to load.
    /// </summary>
    [JsonPropertyName("configPath")]
    string ConfigPath { get; }
    /// <summary>
    /// Gets the name of the server to connect to.
    ///
    /// <para>Required when IsRemoteAssistance is false.</para>
    /// </summary>
    [JsonPropertyName("hostname")]
    string Hostname { get; }
    /// <summary>
    /// Gets the TCP port number used for the connection. Default is 3389.
    /// 
    /// <para>
    /// Required when IsRemoteAssistance is false.
    /// </para>
    /// </summary>
    [JsonPropertyName("port")]
    ushort Port { get; }
    /// <summary>
    /// Gets the width of the screen, in pixels.
    /// </summary>
    [JsonPropertyName("screenWidth")]
    uint ScreenWidth { get; }
    /// <summary>
    /// Gets the height of the screen, in pixels.
    /// </summary>
    [JsonPropertyName("screenHeight")]
    uint ScreenHeight { get; }
    /// <summary>
    /// Gets the username used to identify the user.
    /// </summary>
    [JsonPropertyName("username")]
    string Username { get; }
    /// <summary>
    /// Gets the domain name associated with the current resource or operation.
    /// </summary>
    [JsonPropertyName("domain")]
    string Domain { get; }
    /// <summary>
    /// Gets the password used for authentication.
    /// </summary>
    [JsonPropertyName("password")]
    string Password { get; }
    /// <summary>
    /// Gets a value indicating whether the connection is to the console session.
    /// </summary>
    [JsonPropertyName("connectToConsole")]
    bool ConnectToConsole { get; }
    /// <summary>
    /// Gets a value indicating whether restricted administration mode is enabled.
    /// </summary>
    [JsonPropertyName("restrictedAdminMode")]
    bool RestrictedAdminMode { get; }
    /// <summary>
    /// Gets a value indicating whether remote credential guard is enabled. Default is false.
    /// <para>Reference: https://learn.microsoft.com/en-us/windows-server/security/credentials-protection-and-management/remote-credential-guard </para>
    /// </summary>
    [JsonPropertyName("remoteCredentialGuard")]
    bool RemoteCredentialGuard { get; }
    /// <summary>
    /// Gets a value indicating whether the display should automatically resize to fit the window.
    /// </summary>
    [JsonPropertyName("smartSize")]
    bool SmartSize { get; }
    /// <summary>
    /// Gets a value indicating whether the system will automatically attempt to reconnect if the connection is lost.
    /// </summary>
    [JsonPropertyName("smartReconnect")]
    bool SmartReconnect { get; }
    /// <summary>
    /// Gets the color depth setting used for display rendering. Default is 16-bit.
    /// </summary>
    [JsonPropertyName("colorDepth")]
    FRDPColorDepth ColorDepth { get; }
    /// <summary>
    /// Gets a value indicating whether the client is allowed to use wallpaper images as the desktop background.
    /// </summary>
    [JsonPropertyName("allowWallpaper")]
    bool AllowWallpaper { get; }
    /// <summary>
    /// Gets a value indicating whether animations are allowed in the user interface.
    /// </summary>
    [JsonPropertyName("allowAnimations")]
    bool AllowAnimations { get; }
    /// <summary>
    /// Gets a value indicating whether font smoothing is enabled for the text display.
    /// </summary>
    [JsonPropertyName("fontSmoothing")]
    bool FontSmoothing { get; }
    /// <summary>
    /// Gets a value indicating whether the contents of windows are displayed while being dragged.
    /// </summary>
    [JsonPropertyName("showWindowContentsWhileDragging")]
    bool ShowWindowContentsWhileDragging { get; }
    /// <summary>
    /// Gets a value indicating whether themes are displayed for the current context.
    /// </summary>
    [JsonPropertyName("showThemes")]
    bool ShowThemes { get; }
    /// <summary>
    /// Gets a value indicating whether printer redirection is enabled during client-server connections.
    /// </summary>
    [JsonPropertyName("redirectPrinters")]
    bool RedirectPrinters { get; }
    /// <summary>
    /// Gets a value indicating whether disk drive redirection is enabled during client-server connections.
    /// </summary>
    [JsonPropertyName("redirectDiskDrives")]
    bool RedirectDiskDrives { get; }
    /// <summary>
    /// Gets the mode used to determine whether to redirect remote audio to the client.
    /// </summary>
    [JsonPropertyName("audioRedirectionMode")]
    FRDPAudioRedirectionMode AudioRedirectionMode { get; }
    /// <summary>
    /// Gets a value indicating whether microphone input redirection is enabled.
    /// </summary>
    [JsonPropertyName("redirectMicrophones")]
    bool RedirectMicrophones { get; }
    /// <summary>
    /// Gets a value indicating whether camera usage is enabled.
    /// </summary>
    [JsonPropertyName("redirectCameras")]
    bool RedirectCameras { get; }
    /// <summary>
    /// Gets a value indicating whether desktop composition (transparency and blur effects) is enabled in the user interface.
    /// </summary>
    [JsonPropertyName("enableDesktopComposition")]
    bool EnableDesktopComposition { get; }
    /// <summary>
    /// Gets a value indicating whether RemoteFX compression and transport are enabled for graphics redirection.
    /// </summary>
    [JsonPropertyName("enableRemoteFX")]
    bool EnableRemoteFX { get; }
    /// <summary>
    /// Gets a value indicating whether bitmap caching is enabled for improved graphics performance.
    /// </summary>
    [JsonPropertyName("enableBitmapCaching")]
    bool EnableBitmapCaching { get; }
    /// <summary>
    /// Gets a value indicating whether glyph caching is enabled for font rendering.
    /// </summary>
    [JsonPropertyName("enableGlyphCaching")]
    bool EnableGlyphCaching { get; }
    /// <summary>
    /// Gets a value indicating whether offscreen bitmap caching is enabled for improved graphics performance.
    /// </summary>
    [JsonPropertyName("enableOffscreenCaching")]
    bool EnableOffscreenCaching { get; }
    /// <summary>
    /// Gets a value indicating whether TLS encryption is enabled for network communication.
    /// </summary>
    [JsonPropertyName("enableTLSEncryption")]
    bool EnableTlsEncryption { get; }
    /// <summary>
    /// Gets a value indicating whether Azure Active Directory security is enabled for authentication.
    /// </summary>
    [JsonPropertyName("enableAADSecurity")]
    bool EnableAADSecurity { get; }
    /// <summary>
    /// Gets a value indicating whether network-level authentication (NLA) is enabled.
    /// </summary>
    [JsonPropertyName("enableNLA")]
    bool EnableNLA { get; }
    /// <summary>
    /// Gets the current TLS security level for secure communications.
    /// </summary>
    [JsonPropertyName("tlsSecurityLevel")]
    FRDPTlsSecurityLevel TlsSecurityLevel { get; }
    /// <summary>
    /// Gets the minimum TLS version.
    /// </summary>
    [JsonPropertyName("minTLSVersion")]
    FRDPTlsVersion TlsVersionMin { get; }
    /// <summary>
    /// Gets the maximum TLS version.
    /// </summary>
    [JsonPropertyName("maxTLSVersion")]
    FRDPTlsVersion TlsVersionMax { get; }
    /// <summary>
    /// Gets a value indicating whether data compression is enabled for network transmissions.
    /// </summary>
    [JsonPropertyName("enableCompression")]
    bool EnableCompression { get; }
    /// <summary>
    /// Gets the keyboard layout identifier used for input processing.
    /// </summary>
    [JsonPropertyName("keyboardLayout")]
    string KeyboardLayout { get; }
    /// <summary>
    /// Gets a value indicating whether clipboard data is redirected between client and server sessions.
    /// </summary>
    [JsonPropertyName("redirectClipboard")]
    bool RedirectClipboard { get; }
    /// <summary>
    /// Gets the method used to determine when FreeRDP connections should route through the default Remote Desktop Gateway (RD Gateway) using the same authentication credentials as the RDP connection.
    ///
    /// <para>
    /// Reference: https://learn.microsoft.com/en-us/windows-server/remote/remote-desktop-services/clients/rdp-files#gatewayusagemethod
    /// </para>
    /// </summary>
    [JsonPropertyName("gatewayUsageMethod")]
    FRDPGatewayUsageMethod GatewayUsageMethod { get; }
    /// <summary>
    /// Gets the transport type used for communication with the gateway.
    /// </summary>
    [JsonPropertyName("gatewayTransportType")]
    FRDPGatewayTransportType GatewayTransportType { get; }
    /// <summary>
    /// Gets the hostname of the gateway server.
    /// </summary>
    [JsonPropertyName("gatewayHostname")]
    string GatewayHostname { get; }
    /// <summary>
    /// Gets the port number used for the gateway connection.
    /// </summary>
    [JsonPropertyName("gatewayPort")]
    ushort GatewayPort { get; }
    /// <summary>
    /// Gets the username used for authentication with the gateway.
    /// </summary>
    [JsonPropertyName("gatewayUsername")]
    string GatewayUsername { get; }
    /// <summary>
    /// Gets the domain name used for authentication with the gateway.
    /// </summary>
    [JsonPropertyName("gatewayDomain")]
    string GatewayDomain { get; }
    /// <summary>
    /// Gets the password used for authentication with the gateway service.
    /// </summary>
    [JsonPropertyName("gatewayPassword")]
    string GatewayPassword { get; }
    /// <summary>
    /// Gets the gateway access token for one-time connections.
    /// </summary>
    [JsonPropertyName("gatewayAccessToken")]
    string GatewayAccessToken { get; }
    /// <summary>
    /// Gets a value indicating whether the Windows key is redirected during remote sessions.
    /// </summary>
    [JsonPropertyName("redirectWindowsKey")]
    bool RedirectWindowsKey { get; }
    /// <summary>
    /// Gets the program or alias to run at startup, used with SetShell. Alias can be Taskmgr or Notepad.
    ///
    /// <para>
    /// Reference: https://learn.microsoft.com/en-us/windows-server/remote/remote-desktop-services/clients/rdp-files#alternate-shell
    /// </para>
    /// </summary>
    [JsonPropertyName("startProgram")]
    string StartProgram { get; }
    /// <summary>
    /// Gets the directory path used to specify the working directory for the start program.
    ///
    /// <para>
    /// Reference: https://learn.microsoft.com/en-us/windows-server/remote/remote-desktop-services/clients/rdp-files#shell-working-directory
    /// </para>
    /// </summary>
    [JsonPropertyName("startProgramWorkDir")]
    string StartProgramWorkDir { get; }
    /// <summary>
    /// Gets a value indicating whether the shell window is maximized.
    /// </summary>
    [JsonPropertyName("maximizeShell")]
    bool MaximizeShell { get; }
    /// <summary>
    /// Gets the name of the RemoteApp program to start after connecting.
    /// </summary>
    [JsonPropertyName("remoteAppProgram")]
    string RemoteAppProgram { get; }
    /// <summary>
    /// Gets a value indicating whether the text cursor is allowed to blink within the FreeRDP window.
    /// </summary>
    [JsonPropertyName("allowTextCursorBlinking")]
    bool AllowTextCursorBlinking { get; }
    /// <summary>
    /// Gets a value indicating whether the mouse cursor shadow effect is allowed.
    /// </summary>
    [JsonPropertyName("allowMouseCursorShadow")]
    bool AllowMouseCursorShadow { get; }
    /// <summary>
    /// Gets a value indicating whether this connection is for Hyper-V.
    /// </summary>
    [JsonPropertyName("isHyperV")]
    bool IsHyperV { get; }
    /// <summary>
    /// Gets the identifier or name of the Hyper-V instance.
    /// 
    /// <para>Required when IsHyperV is true.</para>
    /// </summary>
    [JsonPropertyName("hyperVInstance")]
    string HyperVInstance { get; }
    /// <summary>
    /// Gets the port number used for Hyper-V communication.
    /// 
    /// <para>Required when IsHyperV is true.</para>
    /// </summary>
    [JsonPropertyName("hyperVPort")]
    ushort HyperVPort { get; }
    /// <summary>
    /// Gets the printers to redirect.
    ///
    /// <para>
    /// Reference: https://learn.microsoft.com/en-us/windows-server/remote/remote-desktop-services/clients/rdp-files#redirectprinters
    /// </para>
    /// </summary>
    [JsonPropertyName("printersToRedirect")]
    string PrintersToRedirect { get; }
    /// <summary>
    /// Gets the drives to redirect.
    ///
    /// <para>
    /// Reference: https://learn.microsoft.com/en-us/windows-server/remote/remote-desktop-services/clients/rdp-files#drivestoredirect
    /// </para>
    /// </summary>
    [JsonPropertyName("drivesToRedirect")]
    string DrivesToRedirect { get; }
    /// <summary>
    /// Gets the authentication level applied to remote connections.
    /// </summary>
    [JsonPropertyName("authenticationLevel")]
    FRDPAuthenticationLevel AuthenticationLevel { get; }
    /// <summary>
    /// Gets the authentication package used for verifying credentials.
    /// </summary>
    [JsonPropertyName("authenticationPackage")]
    FRDPAuthenticationPackage AuthenticationPackage { get; }
    /// <summary>
    /// Gets the interval at which keep-alive signals are sent to maintain a persistent connection.
    /// </summary>
    [JsonPropertyName("keepAliveInterval")]
    [JsonConverter(typeof(TimeSpanToSecondsConverter))]
    TimeSpan KeepAliveInterval { get; }
    /// <summary>
    /// Gets a value indicating whether Unicode keyboard events are enabled.
    /// </summary>
    [JsonPropertyName("enableUnicodeKeyboardEvents")]
    bool EnableUnicodeKeyboardEvents { get; }
    /// <summary>
    /// Gets a value indicating whether the connection displays using the full screen.
    /// </summary>
    [JsonPropertyName("fullscreen")]
    bool Fullscreen { get; }
    /// <summary>
    /// Gets a value indicating whether multiple monitors are enabled.
    /// </summary>
    [JsonPropertyName("useMultiMon")]
    bool UseMultiMon { get; }
    /// <summary>
    /// Gets the screen ID located in the settings app.
    /// </summary>
    [JsonPropertyName("screenID")]
    uint ScreenID { get; }
    /// <summary>
    /// Gets a value indicating whether Retina resolution is used.
    /// </summary>
    [JsonPropertyName("useRetinaResolution")]
    bool UseRetinaResolution { get; }
    /// <summary>
    /// Gets the scaling factor used for rendering content.
    /// </summary>
    [JsonPropertyName("scaleFactor")]
    double ScaleFactor { get; }
    /// <summary>
    /// Gets the virtual desktop scale factor. Applies only when smart sizing is enabled.
    /// </summary>
    [JsonPropertyName("virtualScaleFactor")]
    double VirtualScaleFactor { get; }
    /// <summary>
    /// Gets a value indicating whether automatic reconnection is enabled if the connection is lost.
    /// </summary>
    [JsonPropertyName("enableAutoReconnect")]
    bool EnableAutoReconnect { get; }
    /// <summary>
    /// Gets the maximum number of reconnection attempts allowed.
    ///
    /// <para>Defaults to three (3).</para>
    /// </summary>
    [JsonPropertyName("maxReconnectAttempts")]
    uint MaxReconnectAttempts { get; }
    /// <summary>
    /// Gets the load balancing information used to route the connection.
    /// </summary>
    [JsonPropertyName("loadBalanceInfo")]
    string LoadBalanceInfo { get; }
    /// <summary>
    /// Gets a value indicating whether smart cards are redirected.
    /// </summary>
    [JsonPropertyName("redirectSmartCards")]
    bool RedirectSmartCards { get; }
    /// <summary>
    /// Gets a value indicating whether the password contains a smart card PIN.
    /// </summary>
    [JsonPropertyName("passwordContainsSmartCardPIN")]
    bool PasswordContainsSmartCardPIN { get; }
    /// <summary>
    /// Gets a value indicating whether authentication requires a smart card.
    /// </summary>
    [JsonPropertyName("authenticateWithSmartCard")]
    bool AuthenticateWithSmartCard { get; }
    /// <summary>
    /// Gets a value indicating whether web authentication redirection is enabled.
    /// </summary>
    [JsonPropertyName("redirectWebAuthn")]
    bool RedirectWebAuthn { get; }
    /// <summary>
    /// Gets a value indicating whether all convenience key combinations, such as ALT+TAB, will be forwarded.
    /// </summary>
    [JsonPropertyName("enableConvenienceKeyForwards")]
    bool EnableConvenienceKeyForwards { get; }
    /// <summary>
    /// Gets a value indicating whether this session is for a remote assistance request.
    /// </summary>
    [JsonPropertyName("isRemoteAssistance")]
    bool IsRemoteAssistance { get; }
    /// <summary>
    /// Gets the file path for remote assistance
    ///
    /// <para>Required when IsRemoteAssistance is true.</para>
    /// </summary>
    [JsonPropertyName("remoteAssistanceFilePath")]
    string RemoteAssistanceFilePath { get; }
    /// <summary>
    /// Gets the network connection type used for communication.
    /// </summary>
    [JsonPropertyName("networkConnectionType")]
    FRDPNetworkConnectionType NetworkConnectionType { get; }
    /// <summary>
    /// Gets a value indicating whether the graphics pipeline is enabled.
    /// </summary>
    [JsonPropertyName("enableGraphicsPipeline")]
    bool EnableGraphicsPipeline { get; }
    /// <summary>
    /// Gets a value indicating whether AVC-formatted H.264 video is enabled.
    /// </summary>
    [JsonPropertyName("enableGraphicsPipelineAVC444")]
    bool EnableGraphicsPipelineAVC444 { get; }
    /// <summary>
    /// Gets the mode used by the graphics pipeline for rendering.
    /// </summary>
    [JsonPropertyName("graphicsPipelineMode")]
    FRDPGraphicsPipelineMode GraphicsPipelineMode { get; }
    /// <summary>
    /// Gets the modifier key mapping for the Shift key.
    /// </summary>
    [JsonPropertyName("modifierKeyMappingShift")]
    FRDPModifierKey ModifierKeyMappingShift { get; }
    /// <summary>
    /// Gets the modifier key mapping for the Ctrl key.
    /// </summary>
    [JsonPropertyName("modifierKeyMappingCtrl")]
    FRDPModifierKey ModifierKeyMappingCtrl { get; }
    /// <summary>
    /// Gets the modifier key mapping for the Alt key.
    /// </summary>
    [JsonPropertyName("modifierKeyMappingAlt")]
    FRDPModifierKey ModifierKeyMappingAlt { get; }
    /// <summary>
    /// Gets the modifier key to map to the Meta key.
    /// </summary>
    [JsonPropertyName("modifierKeyMappingMeta")]
    FRDPModifierKey ModifierKeyMappingMeta { get; }
    /// <summary>
    /// Gets the hostname used to identify the client machine during connection.
    /// </summary>
    [JsonPropertyName("clientHostname")]
    string ClientHostname { get; }
    /// <summary>
    /// Gets the type of proxy connection to use.
    /// </summary>
    [JsonPropertyName("proxyType")]
    FRDPProxyType ProxyType { get; }
    /// <summary>
    /// Gets the hostname of the proxy server.
    /// </summary>
    [JsonPropertyName("proxyHostname")]
    string ProxyHostname { get; }
    /// <summary>
    /// Gets the TCP port number used by the proxy connection.
    /// </summary>
    [JsonPropertyName("proxyPort")]
    ushort ProxyPort { get; }
    /// <summary>
    /// Gets the username used for authentication with the proxy service.
    /// </summary>
    [JsonPropertyName("proxyUsername")]
    string ProxyUsername { get; }
    /// <summary>
    /// Gets the password used for authentication with the proxy server.
    /// </summary>
    [JsonPropertyName("proxyPassword")]
    string ProxyPassword { get; }
    /// <summary>
    /// Gets a value indicating whether rendering requires dirty rectangle callbacks.
    ///
    /// <para>
    /// When enabled (YES), parts of the screen that change (dirty rectangles) are redrawn efficiently, which is faster for remote sessions.
    /// </para>
    ///
    /// <para>
    /// When disabled (NO), the screen is redrawn whole each time.
    /// </para>
    /// </summary>
    [JsonPropertyName("requiresDirtyRectCallbacks")]
    bool RequiresDirtyRectCallbacks { get; }
    /// <summary>
    /// Gets a value indicating whether TCP keep-alive is enabled for the network connection.
    /// </summary>
    [JsonPropertyName("enableTCPKeepAlive")]
    bool EnableTcpKeepAlive { get; }
    /// <summary>
    /// Gets the timeout interval for TCP acknowledgment responses. Default is nine (9) seconds.
    /// </summary>
    [JsonPropertyName("tcpACKTimeout")]
    [JsonConverter(typeof(TimeSpanToSecondsConverter))]
    TimeSpan TcpAckTimeout { get; }
    /// <summary>
    /// Gets the timeout duration for establishing a TCP connection. Default is fifteen (15) seconds.
    /// </summary>
    [JsonPropertyName("tcpConnectTimeout")]
    [JsonConverter(typeof(TimeSpanToSecondsConverter))]
    TimeSpan TcpConnectTimeout { get; }
    /// <summary>
    /// Gets a value indicating whether the system main queue should be used for processing events.
    /// </summary>
    [JsonPropertyName("useSystemMainQueue")]
    bool UseSystemMainQueue { get; }
    /// <summary>
    /// Gets a value indicating whether clipboard handling is performed externally.
    /// </summary>
    [JsonPropertyName("externalClipboardHandling")]
    bool ExternalClipboardHandling { get; }
    /// <summary>
    /// Gets the pixel format used for rendering image data.
    /// </summary>
    [JsonPropertyName("pixelFormat")]
    FRDPPixelFormat PixelFormat { get; }
    /// <summary>
    /// Gets the key code mode used for processing keyboard input.
    /// </summary>
    [JsonPropertyName("keyCodeMode")]
    FRDPKeyCodeMode KeyCodeMode { get; }
    /// <summary>
    /// Gets the dynamic virtual channels that are registered in the RDP Session.
    ///
    /// <para>
    /// These should be in the format name1,name2,name3.
    /// </para>
    /// </summary>
    [JsonPropertyName("customDynamicVirtualChannels")]
    string CustomDynamicVirtualChannels { get; }

    /// <summary>
    /// Checks the options and only then serializes them, so no JSON is produced for an invalid set.
    /// Checks run in the order written and the first failure throws, so a caller with several
    /// problems sees only the first. Missing or blank strings throw ArgumentNullException or
    /// ArgumentException. Zero ports and sizes, and undefined enum values, throw
    /// ArgumentOutOfRangeException. The returned string holds every serialized property, including
    /// the credential properties declared above.
    /// </summary>
    internal static string ValidateAndConvertToJson(IFreeRDPKitConnectOptions options)
    {
        // This comes first because every later check reads a member of options.
        ArgumentNullException.ThrowIfNull(options);

        // A remote assistance session is described by its file, so it needs no hostname or port.
        // In that branch Hostname and Port are not checked at all, and an empty hostname or a zero
        // port goes into the JSON as is.
        if (options.IsRemoteAssistance)
        {
            // Null throws ArgumentNullException and an empty or whitespace-only path throws
            // ArgumentException. The parameter name in either exception is the argument text
            // "options.RemoteAssistanceFilePath".
            ArgumentException.ThrowIfNullOrWhiteSpace(options.RemoteAssistanceFilePath);
        }
        else
        {
            // Whitespace-only hostnames are rejected along with null and empty ones.
            ArgumentException.ThrowIfNullOrWhiteSpace(options.Hostname);
            // A ushort cannot be negative, so zero is the only port value rejected here. Any value
            // from 1 to 65535 passes.
            ArgumentOutOfRangeException.ThrowIfZero(options.Port);
        }

        // Only ordinary connections must give a screen size. Hyper-V and remote assistance
        // sessions may leave width and height at zero.
        if (!options.IsHyperV && !options.IsRemoteAssistance)
        { 
            // Height is checked before width, so when both are zero the exception names
            // options.ScreenHeight.
            ArgumentOutOfRangeException.ThrowIfZero(options.ScreenHeight);
            ArgumentOutOfRangeException.ThrowIfZero(options.ScreenWidth);
        }

        // This check is separate from the remote assistance branch. With both IsHyperV and
        // IsRemoteAssistance true, both the assistance file path and the Hyper-V instance and port
        // are required, and the hostname is not.
        if (options.IsHyperV)
        {
            // The Hyper-V instance is required in addition to the hostname and port checked above,
            // unless this is also a remote assistance session.
            ArgumentException.ThrowIfNullOrWhiteSpace(options.HyperVInstance);
            // DefaultHyperVPort is 2179. A Hyper-V connection fails here only if HyperVPort is
            // explicitly zero.
            ArgumentOutOfRangeException.ThrowIfZero(options.HyperVPort);
        }

        // A cast can put any integer of the underlying type into an enum property, for example
        // (FRDPProxyType)99. These checks reject such values before they reach the native client.
        // Enum.IsDefined matches single named members only, so an OR-ed combination that is not
        // itself a named member is rejected too. Each property is checked on its own, so adding a
        // new enum property to the interface needs its own line here to be covered.
        ThrowIfInvalidEnumValue(options.AudioRedirectionMode);
        ThrowIfInvalidEnumValue(options.AuthenticationLevel);
        ThrowIfInvalidEnumValue(options.AuthenticationPackage);
        ThrowIfInvalidEnumValue(options.ColorDepth);
        ThrowIfInvalidEnumValue(options.GatewayTransportType);
        ThrowIfInvalidEnumValue(options.GatewayUsageMethod);
        ThrowIfInvalidEnumValue(options.GraphicsPipelineMode);
        ThrowIfInvalidEnumValue(options.KeyCodeMode);
        ThrowIfInvalidEnumValue(options.ModifierKeyMappingAlt);
        ThrowIfInvalidEnumValue(options.ModifierKeyMappingCtrl);
        ThrowIfInvalidEnumValue(options.ModifierKeyMappingMeta);
        ThrowIfInvalidEnumValue(options.ModifierKeyMappingShift);
        ThrowIfInvalidEnumValue(options.NetworkConnectionType);
        ThrowIfInvalidEnumValue(options.PixelFormat);
        ThrowIfInvalidEnumValue(options.ProxyType);
        ThrowIfInvalidEnumValue(options.TlsSecurityLevel);

        // The gateway is optional. With DefaultGatewayUsageMethod being Never, hostname and port
        // are demanded only once a caller picks another usage method. Enum validity was checked
        // above, so this comparison sees a defined value.
        if (options.GatewayUsageMethod != FRDPGatewayUsageMethod.Never)
        {
            // Gateway credentials and the access token are not required here, only where to
            // connect.
            ArgumentException.ThrowIfNullOrWhiteSpace(options.GatewayHostname);
            // DefaultGatewayPort is 443. The check fails only when the port has been set to zero.
            ArgumentOutOfRangeException.ThrowIfZero(options.GatewayPort);
        }

        // The same pattern as the gateway: with DefaultProxyType being None, no proxy host or port
        // is needed unless a proxy type is chosen.
        if (options.ProxyType != FRDPProxyType.None)
        {
            // Proxy username and password are not required, so an unauthenticated proxy needs only
            // a hostname and a port.
            ArgumentException.ThrowIfNullOrWhiteSpace(options.ProxyHostname);
            // DefaultProxyPort is 8080. Only an explicit zero is rejected.
            ArgumentOutOfRangeException.ThrowIfZero(options.ProxyPort);
        }

        // Serialization uses the type info for the interface taken from the JsonConnectOptions
        // context. The JSON member names therefore come from the JsonPropertyName attributes
        // declared here, such as "hostname" and "tlsSecurityLevel", not from the C# property
        // names. Renaming an attribute changes the key the native client receives. The three
        // TimeSpan properties are written through TimeSpanToSecondsConverter as their attributes
        // direct.
        return JsonSerializer.Serialize(options, JsonConnectOptions.Default.IFreeRDPKitConnectOptions);
    }

    /// <summary>
    /// StackTraceHidden leaves this helper out of the exception's stack trace, so the top frame is
    /// the validating method that called it. CallerArgumentExpression fills paramName with the
    /// caller's argument text, so a failing proxy type reports "options.ProxyType". Callers should
    /// not pass paramName themselves unless they want to override that text. The struct, Enum
    /// constraint is what allows the generic Enum.IsDefined overload below.
    /// </summary>
    [StackTraceHidden]
    internal static void ThrowIfInvalidEnumValue<T>(
        T value,
        [CallerArgumentExpression(nameof(value))] string? paramName = null)
        where T : struct, Enum
    {
        // The generic overload compares against the named members of T. A value of zero passes
        // only if T declares a member with that value.
        if (!Enum.IsDefined(value))
        {
            // The exception carries only the parameter name. The offending numeric value is not
            // included in the message.
            throw new ArgumentOutOfRangeException(paramName);
        }
    }
}
