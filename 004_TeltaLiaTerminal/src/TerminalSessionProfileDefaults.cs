using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TeltaLia.Terminal;

// Defaults shared by the settings dialog and its caret-anchored flyout (the latter cannot depend on
// the app layer, so the constants live here).
internal static class TerminalSessionProfileDefaults
{
    /// <summary>
    /// Chosen once at type initialization. Windows and any other platform fall back to Consolas.
    /// </summary>
    public static readonly string DefaultMonoFont = RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? "Menlo"
        : RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "DejaVu Sans Mono" : "Consolas";
}
