using System.Runtime.CompilerServices;
using TeltaLia.Avalonia.Rendering;

namespace TeltaLia.Terminal;
/// <summary>Foreground OSC 133/OSC 7002/semantic-prompt state retained independently of a visible renderer.</summary>
public readonly record struct TerminalPromptState(bool Seen, TerminalSemanticContent Content,
    bool ClearAtEndOfLine, TerminalPromptClick Click, TerminalPromptRedraw Redraw);

/// <summary>A visible range of anchored viewport rows, inclusive at both endpoints.</summary>
public readonly record struct TerminalSelectionRange(int StartColumn, int StartRow, int EndColumn, int EndRow,
    bool Rectangle = false)
{
    /// <summary>Returns the same anchors in top-left to bottom-right order.</summary>
    public TerminalSelectionRange Normalize() => StartRow < EndRow || StartRow == EndRow && StartColumn <= EndColumn
        ? this : new(EndColumn, EndRow, StartColumn, StartRow, Rectangle);
}
