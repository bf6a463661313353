using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace MelsaVio.Device;

/// <summary>
/// Represents the protocol for the JALDANIX status.
/// </summary>
public readonly struct JALDANIXStatus : ISpanObject<JALDANIXStatus>, IEquatable<JALDANIXStatus>
{
    /// <summary>
    /// Gets the JALDANIX detected status of the slave.
    /// Use <see cref="IsJALDANIXDetected(int)"/> to check if a specific slave is detected.
    /// Value MSb ... LSb corresponds to the slaves 7 ... 0.
    /// </summary>
    public required ulong JALDANIXDetected { get; init; }

    /// <summary>
    /// Gets the JALDANIX power status of the slave.
    /// Use <see cref="IsJALDANIXPowered(int)"/> to check if a specific slave is powered.
    /// Value MSb ... LSb corresponds to the slaves 7 ... 0.
    /// </summary>
    public required ulong VSIIOPower { get; init; }

    /// <summary>
    /// Reserved bytes.
    /// </summary>
    public required uint[] Reserved { get; init; }

    /// <summary>
    /// Checks if the JALDANIX of a specific slave is detected.
    /// </summary>
    public bool IsJALDANIXDetected(int slave) => (JALDANIXDetected & (1ul << slave)) != 0;

    /// <summary>
    /// Checks if the JALDANIX of a specific slave is powered.
    /// </summary>
    public bool IsJALDANIXPowered(int slave) => (VSIIOPower & (1ul << slave)) != 0;

    /// <inheritdoc/>
    public override bool Equals([NotNullWhen(true)] object obj)
    {
        if (obj is JALDANIXStatus status)
        {
            return Equals(status);
        }

        return false;
    }

    /// <inheritdoc/>
    public bool Equals(JALDANIXStatus other)
    {
        // Reserved is left out of equality and hashing, so reports that differ only in reserved
        // words compare equal.
        return JALDANIXDetected.Equals(other.JALDANIXDetected) && VSIIOPower.Equals(other.VSIIOPower);
    }


    /// <inheritdoc/>
    public override int GetHashCode()
    {
        return HashCode.Combine(JALDANIXDetected, VSIIOPower);
    }

    /// <inheritdoc/>
    public static bool operator ==(JALDANIXStatus left, JALDANIXStatus right)
    {
        return left.Equals(right);
    }

    /// <inheritdoc/>
    public static bool operator !=(JALDANIXStatus left, JALDANIXStatus right)
    {
        return !(left == right);
    }

    /// <inheritdoc/>
    public int Size => sizeof(ulong) + sizeof(ulong) + (sizeof(uint) * 5);

    /// <inheritdoc/>
    public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out JALDANIXStatus obj)
    {
        SpanReader spanReader = new(span);

        JALDANIXStatus status;
        try
        {
            // The wire layout is 8 bytes detected mask, 8 bytes power mask, then five reserved
            // words, giving 8 + 8 + 20 = 36 bytes, which matches Size.
            status = new JALDANIXStatus()
            {
                JALDANIXDetected = spanReader.ReadULong(),
                VSIIOPower = spanReader.ReadULong(),
                Reserved = spanReader.ReadUInts(5).ToArray(),
            };
        }
        catch
        {
            // A span too short for all 36 bytes, or any other read failure, gives false and a
            // default value.
            obj = default;
            return false;
        }

        obj = status;
        return true;
    }

}
