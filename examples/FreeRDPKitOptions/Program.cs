// Reads option values from a JSON file keyed by the JSON names of IFreeRDPKitConnectOptions,
// builds the caller's options object and prints what ValidateAndConvertToJson returns.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using ValviRex.FreeRDPKit;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: FreeRDPKitOptions <options.json>");
    return 2;
}

var values = JsonDocument.Parse(File.ReadAllText(args[0])).RootElement;
var options = FileConnectOptions.Create(values);
try
{
    Console.WriteLine(IFreeRDPKitConnectOptions.ValidateAndConvertToJson(options));
    return 0;
}
catch (ArgumentException exception)
{
    Console.Error.WriteLine(exception.Message);
    return 1;
}

/// <summary>
/// The caller's implementation of the options: each property reads its JSON name from the file;
/// a member left out takes the interface's Default* value, or the type's default.
/// </summary>
public class FileConnectOptions : DispatchProxy
{
    private JsonElement values;

    public static IFreeRDPKitConnectOptions Create(JsonElement values)
    {
        var options = DispatchProxy.Create<IFreeRDPKitConnectOptions, FileConnectOptions>();
        ((FileConnectOptions)(object)options).values = values;
        return options;
    }

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
    {
        var property = typeof(IFreeRDPKitConnectOptions).GetProperties().Single(p => p.GetMethod == targetMethod);
        var name = property.GetCustomAttribute<JsonPropertyNameAttribute>()!.Name;
        if (values.TryGetProperty(name, out var value))
        {
            var serializerOptions = new JsonSerializerOptions();
            if (property.GetCustomAttribute<JsonConverterAttribute>() is { ConverterType: { } converter })
                serializerOptions.Converters.Add((JsonConverter)Activator.CreateInstance(converter)!);
            return value.Deserialize(property.PropertyType, serializerOptions);
        }
        var fallback = typeof(IFreeRDPKitConnectOptions).GetProperty("Default" + property.Name, BindingFlags.Public | BindingFlags.Static);
        if (fallback is not null) return fallback.GetValue(null);
        return property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null;
    }
}
