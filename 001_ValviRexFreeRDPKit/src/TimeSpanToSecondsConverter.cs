using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValviRex.FreeRDPKit;

/// <summary>
/// Writes a <see cref="TimeSpan"/> as its number of seconds and reads such a number back.
/// </summary>
public sealed class TimeSpanToSecondsConverter : JsonConverter<TimeSpan>
{
    /// <summary>
    /// Reads a number of seconds.
    /// </summary>
    public override TimeSpan Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => TimeSpan.FromSeconds(reader.GetDouble());

    /// <summary>
    /// Writes the span as a number of seconds.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, TimeSpan value, JsonSerializerOptions options)
        => writer.WriteNumberValue(value.TotalSeconds);
}
