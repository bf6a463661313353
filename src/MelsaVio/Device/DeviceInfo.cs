using System.Diagnostics.CodeAnalysis;

namespace MelsaVio.Device;

/// <summary>
/// A controller's answer to FWUPG_IPFW_INFO (scan and connect), 104 bytes: the platform
/// signature, the binary specs, the firmware and bootloader version texts (16 bytes each) and the
/// hardware revision with a reserved word. Longer replies are accepted; the rest is ignored.
/// </summary>
public readonly struct DeviceInfo : ISpanObject<DeviceInfo>
{
    public required PlatformSignature PlatformSig { get; init; }
    public required BinarySpecs BinarySpecs { get; init; }
    public required string FirmwareVersion { get; init; }
    public required string BootloaderVersion { get; init; }
    public required ushort HardwareRevision { get; init; }

    public int Size => 104;

    public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out DeviceInfo obj)
    {
        var reader = new SpanReader(span);

        try
        {
            // The initializer runs in source order, which is the wire order.
            obj = new()
            {
                PlatformSig = reader.ReadSpanObject<PlatformSignature>(),
                BinarySpecs = reader.ReadSpanObject<BinarySpecs>(),
                FirmwareVersion = reader.ReadString(16),
                BootloaderVersion = reader.ReadString(16),
                HardwareRevision = reader.ReadUShort(),
            };
            // Reserved word; reading it makes a reply that stops short fail.
            reader.ReadUShort();

            return true;
        }
        catch { }

        obj = default;

        return false;
    }
}
