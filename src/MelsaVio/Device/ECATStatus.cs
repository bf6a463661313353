using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace MelsaVio.Device;

/// <summary>
/// Represents the protocol for the EtherCAT status.
/// </summary>
public readonly struct ECATStatus : ISpanObject<ECATStatus>, IEquatable<ECATStatus>
{
    /// <summary>
    /// Defines if a EtherCAT slave is online.
    /// </summary>
    public required uint[] ECATOnline { get; init; }

    /// <summary>
    /// Gets the state of EtherCAT slaves.
    /// </summary>
    public required ECATState[] ECATSlaveState { get; init; }

    /// <summary>
    /// Gets the state of the EtherCAT Mode of Operation.
    /// </summary>
    public required ECATState ModeOfOperation { get; init; }

    /// <summary>
    /// Gets a value indicating whether an overlap is detected.
    /// </summary>
    public required bool OverlapDetected { get; init; }

    /// <summary>
    /// Reserved bytes.
    /// </summary>
    public required uint[] Reserved { get; init; }

    /// <summary>
    /// Indicates if a EtherCAT slave is online.
    /// </summary>
    /// <param name="slave">Target EtherCAT slave</param>
    /// <returns><see langword="true"/> if the EtherCAT slave is online, otherwise <see langword="false"/>.</returns>
    public bool IsECATOnline(int slave)
    {
        // Slaves past the stored words report offline rather than throwing.
        if (slave / 32 >= ECATOnline.Length)
        {
            return false;
        }

        // Each word covers 32 slaves. For example, slave 37 reads word 1, bit 5.
        return (ECATOnline[slave / 32] >> (slave % 32) & 0x01) != 0;
    }

    /// <inheritdoc/>
    public override bool Equals([NotNullWhen(true)] object obj)
    {
        if (obj is ECATStatus status)
        {
            return Equals(status);
        }
        return false;
    }

    /// <inheritdoc/>
    public bool Equals(ECATStatus other)
    {
        // The arrays are compared element by element; Reserved does not take part.
        return ((ReadOnlySpan<uint>)ECATOnline).SequenceEqual(other.ECATOnline) && ECATSlaveState.SequenceEqual(other.ECATSlaveState) && ModeOfOperation == other.ModeOfOperation && OverlapDetected == other.OverlapDetected;
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        var hash = new HashCode();
        foreach (var value in (ReadOnlySpan<uint>)ECATOnline)
        {
            hash.Add(value);
        }
        foreach (var state in (ReadOnlySpan<ECATState>)ECATSlaveState)
        {
            hash.Add(state);
        }
        hash.Add(ModeOfOperation);
        return hash.ToHashCode();
    }

    /// <inheritdoc/>
    public static bool operator ==(ECATStatus left, ECATStatus right)
    {
        return left.Equals(right);
    }

    /// <inheritdoc/>
    public static bool operator !=(ECATStatus left, ECATStatus right)
    {
        return !(left == right);
    }

    /// <inheritdoc/>
    public int Size => 128;

    /// <inheritdoc/>
    public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out ECATStatus obj)
    {
        // The wire order differs from the property order. It is the overlap word, 4 online words,
        // 64 state bytes, the mode word, then 10 reserved words, giving 4 + 16 + 64 + 4 + 40 = 128
        // bytes, which matches Size.
        SpanReader spanReader = new(span);

        ECATStatus status;
        try
        {
            // Only bit 0 of the first word is kept.
            var overlapDetected = (spanReader.ReadUInt() & 0x01) != 0;
            var ecatOnline = spanReader.ReadUInts(4).ToArray();

            // 64 bytes of 4-bit states fill exactly 128 slots, one per slave covered by the four
            // online words.
            var ecatSlaveState = new ECATState[128];
            var states = spanReader.ReadBytes(64).ToArray();
            for (int i = 0; i < states.Length; i++)
            {
                // The low nibble holds the even slave and the high nibble the odd one. For
                // example, byte 0x52 gives slave 0 state 2 and slave 1 state 5.
                ecatSlaveState[i * 2] = (ECATState)(states[i] & 0x0F);
                ecatSlaveState[i * 2 + 1] = (ECATState)(states[i] >> 4 & 0x0F);
            }

            var modeOfOperation = (ECATState)spanReader.ReadUInt();
            var reserved = spanReader.ReadUInts(10).ToArray();

            status = new ECATStatus()
            {
                ECATOnline = ecatOnline,
                ECATSlaveState = ecatSlaveState,
                ModeOfOperation = modeOfOperation,
                OverlapDetected = overlapDetected,
                Reserved = reserved
            };
        }
        catch
        {
            obj = default;
            return false;
        }

        obj = status;
        return true;
    }
}
