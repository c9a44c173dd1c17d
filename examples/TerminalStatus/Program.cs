// Reads status reports from standard input, one a line:
//   STATE ID [app=APP] [progress=0-100] [title=TITLE...]
// applies each to a TerminalProgramStatusStore and prints the retained records after each line.
using TeltaLia.Terminal;

var store = new TerminalProgramStatusStore();
var number = 0;
while (Console.ReadLine() is { } line)
{
    // The counter goes up before blank lines are skipped, so reported numbers match the input's
    // line numbers.
    number++;
    if (string.IsNullOrWhiteSpace(line)) continue;
    // Splits into at most two parts, the state word and the remainder kept whole; the line is not
    // blank, so words[0] exists.
    var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    // TryParse also accepts numbers such as 9, which IsDefined then rejects.
    if (!Enum.TryParse<TerminalProgramStatusState>(words[0], true, out var state) || !Enum.IsDefined(state))
    {
        Console.WriteLine($"line {number}: unknown state '{words[0]}', skipped");
        continue;
    }
    var rest = words.Length > 1 ? words[1] : "";
    // Everything after title= is the title, spaces included: "Working build app=make title=Step 2"
    // gives the title "Step 2" and the fields build and app=make.
    var titleAt = rest.IndexOf("title=", StringComparison.Ordinal);
    var title = titleAt < 0 ? "" : rest[(titleAt + 6)..];
    var fields = (titleAt < 0 ? rest : rest[..titleAt]).Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // A first field holding '=' is not an id, which leaves the id empty.
    var id = fields.Length > 0 && !fields[0].Contains('=') ? fields[0] : "";
    string app = "";
    // Stays null unless a progress field holds 0 to 100; byte.TryParse already rejects negative
    // values and values above 255.
    byte? progress = null;
    var valid = true;
    foreach (var field in fields.Skip(id.Length > 0 ? 1 : 0))
    {
        if (field.StartsWith("app=")) app = field[4..];
        else if (field.StartsWith("progress=") && byte.TryParse(field[9..], out var value) && value <= 100) progress = value;
        else valid = false;
    }
    if (!valid)
    {
        Console.WriteLine($"line {number}: cannot read '{line}', skipped");
        continue;
    }
    var changed = store.Apply(new TerminalProgramStatus(state, id, Progress: progress, App: app, Title: title));
    Console.WriteLine($"line {number}: {(changed ? "changed" : "unchanged")}, {store.Records.Count} retained");
    foreach (var record in store.Records)
        Console.WriteLine($"  {record.Id,-16} {record.State,-10} {store.GetApplication(record.Id),-10} {record.Progress?.ToString() ?? "-",3} {record.Title}");
}
