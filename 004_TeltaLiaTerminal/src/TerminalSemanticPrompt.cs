namespace TeltaLia.Terminal;

/// <summary>The OSC 133 prompt marking of a row.</summary>
public enum TerminalSemanticPrompt
{
    /// <summary>The row is not part of a prompt.</summary>
    None,
    /// <summary>The row starts a prompt.</summary>
    Prompt,
    /// <summary>The row continues the prompt of the row above.</summary>
    PromptContinuation,
}

/// <summary>The OSC 133 content kind at the cursor.</summary>
public enum TerminalSemanticContent
{
    /// <summary>Command output.</summary>
    Output,
    /// <summary>Command line input typed at the prompt.</summary>
    Input,
    /// <summary>Prompt text written by the shell.</summary>
    Prompt,
}

/// <summary>How the shell accepts clicks on its prompt (OSC 133 click options).</summary>
public enum TerminalPromptClick
{
    /// <summary>Clicks are not sent to the shell.</summary>
    None,
    /// <summary>The shell reads clicks as SGR mouse events.</summary>
    Events,
    /// <summary>Clicks move the cursor within the prompt line with arrow keys.</summary>
    Line,
    /// <summary>Clicks move the cursor across the lines of a multi-line prompt.</summary>
    Multiple,
    /// <summary>Vertical movement limited to the prompt's own lines.</summary>
    ConservativeVertical,
    /// <summary>Line movement limited to the input the shell reported.</summary>
    ConservativeLine,
    /// <summary>Multi-line movement limited to the input the shell reported.</summary>
    ConservativeMultiple,
}

/// <summary>Whether the shell redraws its prompt after a resize (OSC 133 redraw option).</summary>
public enum TerminalPromptRedraw
{
    /// <summary>The shell does not redraw; the terminal keeps the prompt rows.</summary>
    Disabled,
    /// <summary>The shell redraws the whole prompt.</summary>
    Enabled,
    /// <summary>The shell redraws only the prompt's last line.</summary>
    LastLine,
}
