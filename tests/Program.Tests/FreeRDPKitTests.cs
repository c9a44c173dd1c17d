/*
 * Tests IFreeRDPKitConnectOptions.ValidateAndConvertToJson through a DispatchProxy that stands in
 * for a caller's options object. Options.With builds a proxy whose getters answer from a
 * per-instance dictionary seeded with Hostname "host", so each case starts from a usable host and
 * changes only the properties it names. One test checks the JSON a valid set produces. One theory
 * checks that each bad set throws an exact exception type whose ParamName names the property.
 * Another checks that the checks tied to remote assistance, Hyper-V, a gateway or a proxy apply
 * only once that mode is chosen.
 */
using System.Reflection;
using System.Text.Json;
using ValviRex.FreeRDPKit;

namespace Program.Tests;

public class FreeRDPKitTests
{
    /// <summary>The caller's options: named overrides, else the interface's Default* value, else the type's default.</summary>
    public class Options : DispatchProxy
    {
        private Dictionary<string, object?> values = new();

        public static IFreeRDPKitConnectOptions With(params (string Name, object? Value)[] overrides)
        {
            var options = Create<IFreeRDPKitConnectOptions, Options>();
            var values = ((Options)(object)options).values;
            // Set before the overrides, so a case can replace it, including with null or a blank
            // string.
            values["Hostname"] = "host";
            foreach (var (name, value) in overrides) values[name] = value;
            return options;
        }

        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            // Only property getters are expected here: cutting the four-character get_ prefix
            // turns get_Port into Port, the key With stored.
            var name = targetMethod!.Name["get_".Length..];
            // A stored null is returned as null, which is how a case sets Hostname to null instead
            // of falling back to a default.
            if (values.TryGetValue(name, out var value)) return value;
            var fallback = typeof(IFreeRDPKitConnectOptions).GetProperty("Default" + name);
            // A Default property that is missing or gives null falls through to the return type's
            // zero value, for example 0 for a ushort port or null for a string.
            return fallback?.GetValue(null) ?? (targetMethod.ReturnType.IsValueType ? Activator.CreateInstance(targetMethod.ReturnType) : null);
        }
    }

    [Fact]
    public void ValidOptionsBecomeJsonWithAttributeKeysEnumNumbersAndSeconds()
    {
        var json = IFreeRDPKitConnectOptions.ValidateAndConvertToJson(Options.With(
            ("ColorDepth", FRDPColorDepth.Bit32), ("KeepAliveInterval", TimeSpan.FromMinutes(2))));
        var root = JsonDocument.Parse(json).RootElement;
        Assert.Equal("host", root.GetProperty("hostname").GetString());
        Assert.Equal(3389, root.GetProperty("port").GetInt32());
        Assert.Equal(32, root.GetProperty("colorDepth").GetInt32());
        Assert.Equal(7, root.GetProperty("networkConnectionType").GetInt32());
        Assert.Equal(9, root.GetProperty("tcpACKTimeout").GetDouble());
        Assert.Equal(120, root.GetProperty("keepAliveInterval").GetDouble());
        Assert.True(root.TryGetProperty("enableTLSEncryption", out _));
    }

    public static TheoryData<(string, object?)[], Type, string> Rejected => new()
    {
        { [("Hostname", " ")], typeof(ArgumentException), "options.Hostname" },
        { [("Hostname", null)], typeof(ArgumentNullException), "options.Hostname" },
        { [("Port", (ushort)0)], typeof(ArgumentOutOfRangeException), "options.Port" },
        { [("ScreenWidth", 0u), ("ScreenHeight", 0u)], typeof(ArgumentOutOfRangeException), "options.ScreenHeight" },
        { [("ScreenWidth", 0u)], typeof(ArgumentOutOfRangeException), "options.ScreenWidth" },
        { [("IsHyperV", true)], typeof(ArgumentNullException), "options.HyperVInstance" },
        { [("IsHyperV", true), ("HyperVInstance", "vm"), ("HyperVPort", (ushort)0)], typeof(ArgumentOutOfRangeException), "options.HyperVPort" },
        { [("IsRemoteAssistance", true), ("Hostname", "")], typeof(ArgumentNullException), "options.RemoteAssistanceFilePath" },
        { [("ProxyType", (FRDPProxyType)99)], typeof(ArgumentOutOfRangeException), "options.ProxyType" },
        { [("GatewayUsageMethod", FRDPGatewayUsageMethod.Always)], typeof(ArgumentNullException), "options.GatewayHostname" },
        { [("GatewayUsageMethod", FRDPGatewayUsageMethod.Always), ("GatewayHostname", "gw"), ("GatewayPort", (ushort)0)], typeof(ArgumentOutOfRangeException), "options.GatewayPort" },
        { [("ProxyType", FRDPProxyType.Socks5)], typeof(ArgumentNullException), "options.ProxyHostname" },
        { [("ProxyType", FRDPProxyType.Http), ("ProxyHostname", "proxy"), ("ProxyPort", (ushort)0)], typeof(ArgumentOutOfRangeException), "options.ProxyPort" },
    };

    [Theory]
    [MemberData(nameof(Rejected))]
    public void InvalidOptionsThrowNamingTheProperty((string, object?)[] overrides, Type exception, string parameter)
    {
        // Assert.Throws with a Type requires exactly that type, not a subclass; the cast works
        // because ArgumentNullException and ArgumentOutOfRangeException both derive from
        // ArgumentException.
        var thrown = Assert.Throws(exception, () => IFreeRDPKitConnectOptions.ValidateAndConvertToJson(Options.With(overrides)));
        Assert.Equal(parameter, ((ArgumentException)thrown).ParamName);
    }

    public static TheoryData<(string, object?)[]> Accepted => new()
    {
        { [("IsRemoteAssistance", true), ("Hostname", ""), ("Port", (ushort)0), ("ScreenWidth", 0u), ("RemoteAssistanceFilePath", "ra.msrcincident")] },
        { [("IsHyperV", true), ("HyperVInstance", "vm"), ("ScreenWidth", 0u), ("ScreenHeight", 0u)] },
        { [("GatewayPort", (ushort)0), ("ProxyPort", (ushort)0)] },
    };

    [Theory]
    [MemberData(nameof(Accepted))]
    public void OptionalPartsAreCheckedOnlyOnceChosen((string, object?)[] overrides)
        => Assert.NotEmpty(IFreeRDPKitConnectOptions.ValidateAndConvertToJson(Options.With(overrides)));
}
