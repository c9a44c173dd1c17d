// Stand-in for the management endpoint host's response builder, which is not to be had: the calls
// the Proxmox module makes, and what the host reads back.
namespace CytaTro.Server.DraroTec;

/// <summary>A declared column of a response.</summary>
public record ResponseColumn(string Name, string DisplayName, Type Type, bool IsList, bool IsKey, bool IsHidden);

/// <summary>Collects a command's columns, rows, row count, exit code and warnings.</summary>
public class ResponseBuilder
{
    public List<ResponseColumn> Columns { get; } = [];

    public List<object?[]> Rows { get; } = [];

    public int? RowCount { get; private set; }

    public int ExitCode { get; private set; }

    public List<string> Warnings { get; } = [];

    public void AddColumn(string name, string displayName, Type type, bool isList, bool isKey, bool isHidden)
        => Columns.Add(new(name, displayName, type, isList, isKey, isHidden));

    /// <summary>Adds one row, its values in column order.</summary>
    public void AddRows(params object?[] values)
    {
        if (values.Length != Columns.Count)
            throw new ArgumentException($"A row needs {Columns.Count} values, not {values.Length}.", nameof(values));
        Rows.Add(values);
    }

    public void SetRowCount(int rowCount) => RowCount = rowCount;

    public void SetExitCode(int exitCode) => ExitCode = exitCode;

    public void AddWarning(string warning) => Warnings.Add(warning);
}
