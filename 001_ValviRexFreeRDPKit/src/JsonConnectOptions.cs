using System.Text.Json.Serialization;

namespace ValviRex.FreeRDPKit;

/// <summary>
/// Source-generated serialization context for <see cref="IFreeRDPKitConnectOptions"/>.
/// </summary>
[JsonSerializable(typeof(IFreeRDPKitConnectOptions))]
internal partial class JsonConnectOptions : JsonSerializerContext;
