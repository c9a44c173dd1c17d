namespace TeltaLia.Avalonia.Rendering;

/// <summary>
/// Binds a buffer's rows for search. A change of structure moves the version on and asks for
/// rebinding, after which the buffer hands out a new token.
/// </summary>
internal sealed class TerminalSearchChangeToken(int structureVersion, int activeStart)
{
    internal int StructureVersion { get; private set; } = structureVersion;

    internal int ActiveStart { get; } = activeStart;

    internal bool RequiresRebinding { get; private set; }

    internal void InvalidateStructure()
    {
        StructureVersion++;
        RequiresRebinding = true;
    }
}
