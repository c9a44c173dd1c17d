using System.Buffers.Text;
using TeltaLia.Avalonia.Rendering;

namespace TeltaLia.Terminal;
/// <summary>Maximal OSC 133 prompt block containing a vertical coordinate.</summary>
internal static class TerminalPromptClickEncoder
{
    /// <summary>Finds the physical prompt row whose OSC 133 block contains <paramref name="cursorRow"/>.</summary>
    internal static bool TryFindPrompt<T>(T reader, uint cursorRow, out uint promptRow, bool includeRetainedContinuation = false) where T : struct, ITerminalPromptRowReader
    {
        promptRow = 0U;
        // Walks upward. Row is unsigned, so the zero check at the end stops the loop before it
        // wraps.
        for (var row = cursorRow;; row--) {
            TerminalSemanticPrompt prompt;
            if (!reader.TryReadPrompt(row, out prompt)) return false;
            if (prompt == TerminalSemanticPrompt.Prompt) { promptRow = row; return true; }
            // Viewport rows begin at retained depth zero. A block opened above that compact origin
            // has physically survived; an unknown production sink keeps the conservative no-click behavior.
            if (prompt == TerminalSemanticPrompt.PromptContinuation) {
                for (var candidate = row;; candidate--) {
                    TerminalSemanticPrompt candidatePrompt;
                    if (candidate == 0 || !reader.TryReadPrompt(candidate - 1U, out candidatePrompt)) {
                        // The chain runs to the top or to an unreadable row. Row 0 is reported
                        // only for a chain that reaches the top when retained continuations are
                        // requested.
                        promptRow = includeRetainedContinuation && candidate == 0 ? 0U : row;
                        return true;
                    }
                    if (candidatePrompt == TerminalSemanticPrompt.None) { promptRow = candidate; return true; }
                    // The continuation chain sits directly under a prompt row.
                    if (candidatePrompt == TerminalSemanticPrompt.Prompt) { promptRow = candidate - 1U; return true; }
                }
            }
            if (row == 0) return false;
        }
    }

    /// <summary>Encodes one SGR 1006 left-button press and matching release.</summary>
    internal static byte[] Encode(int column, uint row)
    {
        // The prefix is 5 bytes. With two 10-digit numbers, ';' and 'M', the press is at most 27,
        // and the release that repeats it with 'm' brings the total to 54, within 64.
        Span<byte> sequence = stackalloc byte[64]; "\x1B[<0;"u8.CopyTo(sequence); int written;
        // SGR columns are 1-based, and the row is written as given.
        Utf8Formatter.TryFormat((uint)(column + 1), sequence[5..], out written);
        var offset = 5 + written; sequence[offset++] = (byte)';';
        Utf8Formatter.TryFormat(row, sequence[offset..], out written); offset += written;
        sequence[offset++] = (byte)'M';
        sequence[..offset].CopyTo(sequence[offset..]); offset *= 2; sequence[offset - 1] = (byte)'m';
        return sequence[..offset].ToArray();
    }
}
