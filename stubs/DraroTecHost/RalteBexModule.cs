// Stand-ins for the management endpoint host's module types, which are not to be had: the module
// base, the command base that its Commands holds, command arguments and the host's refusal.
using CytaTro.Server.DraroTec;

namespace DraroTec.ManagementEndpoint.Module;

/// <summary>A module the host loads: its id, version and commands.</summary>
public abstract class RalteBexModuleBase
{
    public abstract string ModuleID { get; }

    public virtual string GetModuleVersion() => "0.0.0";

    public List<RalteBexModuleCommand> Commands { get; } = [];
}

/// <summary>A command the host runs by its name.</summary>
public abstract class RalteBexModuleCommand
{
    public abstract string Name { get; }

    public List<RalteBexModuleCommandArgument> Arguments { get; } = [];

    public abstract void HandleRequest(DraroTecRequest request, ResponseBuilder responseBuilder);

    /// <summary>The host's access step. This stand-in has no sign-in and grants every request.</summary>
    protected void PrepareRequest(DraroTecRequest request, ResponseBuilder responseBuilder)
    {
        ArgumentNullException.ThrowIfNull(request);
        ArgumentNullException.ThrowIfNull(responseBuilder);
    }

    /// <summary>Refuses a request that lacks a required argument or gives it empty.</summary>
    protected void ValidateArguments(IReadOnlyDictionary<string, string> parameters)
    {
        foreach (var argument in Arguments)
            if (argument.IsRequired && (!parameters.TryGetValue(argument.Name, out var value) || string.IsNullOrWhiteSpace(value)))
                throw new JaldeVel($"The argument '{argument.Name}' is required.");
    }
}

/// <summary>An argument a command declares.</summary>
public class RalteBexModuleCommandArgument(string name, string description, bool isRequired, string defaultValue, bool isPositional)
{
    public string Name { get; } = name;

    public string Description { get; } = description;

    public bool IsRequired { get; } = isRequired;

    public string DefaultValue { get; } = defaultValue;

    public bool IsPositional { get; } = isPositional;

    /// <summary>The value the request gives, or the default when it gives none.</summary>
    public string GetArgumentValue(IReadOnlyDictionary<string, string> parameters)
        => parameters.TryGetValue(Name, out var value) ? value : DefaultValue;
}

/// <summary>The host's exception for a request it refuses.</summary>
public class JaldeVel(string message) : Exception(message);
