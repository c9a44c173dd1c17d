using TeltaLia.Terminal;

namespace TeltaLia.Avalonia.Rendering;

/// <summary>Reads the OSC 133 prompt marking of physical rows; the terminal view hands its own in.</summary>
internal interface ITerminalPromptRowReader
{
    bool TryReadPrompt(uint row, out TerminalSemanticPrompt prompt);
}

/// <summary>Reads prompt lines and, within the row last read, whether a cell holds input.</summary>
internal interface ITerminalPromptLineReader
{
    bool TryReadRow(uint row, out TerminalPromptLine line);

    bool TryReadInputCell(int column, out bool isInput);
}
