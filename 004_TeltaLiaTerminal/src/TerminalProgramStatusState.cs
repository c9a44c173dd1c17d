namespace TeltaLia.Terminal;

/// <summary>The state a semantic progress report carries.</summary>
public enum TerminalProgramStatusState
{
    /// <summary>Removes the identified context and its descendants, or every context for an empty id.</summary>
    Clear,
    /// <summary>The context is running.</summary>
    Working,
    /// <summary>The context waits for the user.</summary>
    Blocked,
    /// <summary>The context finished successfully.</summary>
    Succeeded,
    /// <summary>The context finished with an error.</summary>
    Failed,
    /// <summary>The context was interrupted before it finished.</summary>
    Cancelled,
}

/// <summary>What kind of program a status report describes.</summary>
public enum TerminalProgramStatusKind
{
    /// <summary>No kind was reported.</summary>
    None,
}
