using System;
using System.Diagnostics.CodeAnalysis;

namespace MelsaVio.Device;

/// <summary>
/// Represents the protocol for an connection instance.
/// </summary>
public readonly struct InstanceStatus : ISpanObject<InstanceStatus>, IEquatable<InstanceStatus>
{
    /// <summary>
    /// Gets a value indicating whether the instance is running.
    /// </summary>
    public bool Running { get; init; }

    /// <summary>
    /// Gets a value indicating whether the instance is initialized.
    /// </summary>
    public bool Initialized { get; init; }

    /// <summary>
    /// Gets the cycle time, in milliseconds.
    /// </summary>
    public required byte CycleTime { get; init; }

    /// <inheritdoc/>
    public int Size => 1 + sizeof(byte);

    /// <inheritdoc/>
    public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out InstanceStatus obj)
    {
        // The record is two bytes: a flag byte, then the cycle time byte.
        SpanReader spanReader = new(span);

        InstanceStatus instanceStatus;

        try
        {
            // Only bit 0 (Running) and bit 1 (Initialized) are used; other bits are ignored. For
            // example, 0x03 sets both and 0x02 sets only Initialized.
            var flags = spanReader.ReadByte();
            instanceStatus = new InstanceStatus()
            {
                Running = (flags & 0x01) != 0,
                Initialized = (flags & 0x02) != 0,
                CycleTime = spanReader.ReadByte(),
            };
        }
        catch
        {
            // Any exception raised while reading, such as from a span shorter than two bytes,
            // yields false with a default value.
            obj = default;
            return false;
        }

        obj = instanceStatus;
        return true;
    }

    /// <inheritdoc/>
    public override bool Equals([NotNullWhen(true)] object obj)
    {
        if (obj is InstanceStatus status)
        {
            return Equals(status);
        }

        return false;
    }

    /// <inheritdoc/>
    public bool Equals(InstanceStatus other)
    {
        // All three fields take part here and in GetHashCode, so equal values hash alike.
        return Running == other.Running && Initialized == other.Initialized && CycleTime == other.CycleTime;
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        return HashCode.Combine(Running, Initialized, CycleTime);
    }

    /// <inheritdoc/>
    public override string ToString()
    {
        return "Running=" + Running.ToString();
    }

    /// <inheritdoc/>
    public static bool operator ==(InstanceStatus left, InstanceStatus right)
    {
        return left.Equals(right);
    }

    /// <inheritdoc/>
    public static bool operator !=(InstanceStatus left, InstanceStatus right)
    {
        return !(left == right);
    }
}
