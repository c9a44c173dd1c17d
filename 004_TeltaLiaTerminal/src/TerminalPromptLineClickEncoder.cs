/*
 * Turns a click on a prompt's editable input into a run of left or right cursor-key presses.
 * TryEncode walks from the cursor cell toward the click row by row, following semantic wrap links,
 * and counts one arrow for each cell the reader marks as input. EncodeArrows writes that many
 * three-byte escape sequences. It fails when a read fails, when no arrows are counted, or when the
 * count would exceed the array limit.
 */
using System.Runtime.CompilerServices;
using TeltaLia.Avalonia.Rendering;

namespace TeltaLia.Terminal;
internal readonly record struct TerminalPromptLine(
    TerminalSemanticPrompt Prompt,
    bool WrapsToNext,
    bool IsWrapContinuation);

internal static class TerminalPromptLineClickEncoder
{
    internal static bool Supports(TerminalPromptClick policy) => policy is TerminalPromptClick.Line or TerminalPromptClick.ConservativeVertical or TerminalPromptClick.ConservativeLine or TerminalPromptClick.ConservativeMultiple;

    internal static bool TryEncode<T>(ref T reader, int columns, (int X, uint Y) cursor, (int X, uint Y) click,
        TerminalSemanticContent cursorContent, bool applicationCursorKeys, out byte[] sequence) where T : struct, ITerminalPromptLineReader
    {
        sequence = [];
        // There is nothing to send when the click hits the cursor itself or the cursor's cell is
        // neither input content nor occupied.
        if (cursor == click || !reader.TryReadRow(cursor.Y, out var first) ||
            !reader.TryReadInputCell(cursor.X, out var occupied) ||
            cursorContent != TerminalSemanticContent.Input && !occupied) return false;
        // The click lies to the right if it is on a later row, or on the same row at a larger
        // column.
        var right = cursor.Y < click.Y || cursor.Y == click.Y && cursor.X < click.X;
        var arrows = 0; var row = cursor.Y; var prompt = first;
        do {
            if (right && row != cursor.Y && prompt.Prompt != TerminalSemanticPrompt.PromptContinuation) return EncodeArrows(arrows, right, applicationCursorKeys, out sequence);
            // With 80 columns and the cursor at column 5, moving left starts at 4, and earlier
            // rows start at 79.
            var column = right ? row == cursor.Y ? cursor.X + 1 : 0 : row == cursor.Y ? cursor.X - 1 : columns - 1;
            // The unsigned cast turns -1 into a huge value, so this single test bounds both ends.
            for (; unchecked((uint)column) < columns; column += right ? 1 : -1) {
                bool isInput;
                if (!reader.TryReadInputCell(column, out isInput)) return false;
                if (!isInput) continue;
                // The cap keeps count * 3 within the largest allowed array length.
                if (arrows == Array.MaxLength / 3) return false;
                arrows++;
                if (row == click.Y && column == click.X) return EncodeArrows(arrows, right, applicationCursorKeys, out sequence);
            }
            // At the end of the wrap chain, moving right from an occupied cell adds one more press
            // beyond the last counted input cell.
            if (right ? !prompt.WrapsToNext : !prompt.IsWrapContinuation) {
                if (right && occupied) { if (arrows == Array.MaxLength / 3) return false; arrows++; }
                return EncodeArrows(arrows, right, applicationCursorKeys, out sequence);
            }
            // The row containing the destination edit position is the terminal cursor's line.
            // Stop a stale semantic wrap rather than walking a different cached continuation chain.
            if (row == click.Y) return EncodeArrows(arrows, right, applicationCursorKeys, out sequence);
            row = right ? row + 1 : row - 1;
        } while (reader.TryReadRow(row, out prompt));
        return false;
    }

    private static bool EncodeArrows(int count, bool right, bool applicationCursorKeys, out byte[] sequence)
    {
        sequence = [];
        // A count of zero leaves the empty sequence in place and reports failure.
        if (count == 0) return false;
        // DEC private cursor keys use ESC O, ordinary cursor mode uses ESC [.
        sequence = new byte[count * 3]; var introducer = applicationCursorKeys ? (byte)'O' : (byte)'[';
        var key = right ? (byte)'C' : (byte)'D';
        for (var offset = 0; offset < sequence.Length; offset += 3) { sequence[offset] = 0x1B; sequence[offset + 1] = introducer; sequence[offset + 2] = key; }
        return true;
    }
}
