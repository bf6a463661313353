/*
 * Decodes the master status message from a byte span and compares decoded values. Create reads a
 * flag word, an FWException object and a section mask, then an optional JALDANIX body and an
 * optional ECAT body, chosen by the mask in that order, and builds the struct from them. Size adds
 * two uint words, the exception's size and the sizes of whichever sections are present. Equality
 * and hashing cover all seven properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MelsaVio.Device;

/// <summary>
/// Represents the protocol for the master communication.
/// </summary>
public readonly struct MasterStatus : ISpanObject<MasterStatus>, IEquatable<MasterStatus>
{
    /// <summary>
    /// A struct whose properties have initializers must declare a constructor, so this empty one
    /// lets the defaults below compile.
    /// </summary>
    public MasterStatus() { }

    /// <summary>
    /// Supported sections in the protocol.
    /// </summary>
    [Flags]
    public enum Section
    {
        /// <summary>
        /// Virtually attached IO Section.
        /// </summary>
        JALDANIX = 0x01,

        /// <summary>
        /// Analoge Section.
        /// </summary>
        ASI = 0x02,

        /// <summary>
        /// EtherCAT Section.
        /// </summary>
        ECAT = 0x04,

        /// <summary>
        /// EtherNet/IP Section.
        /// </summary>
        EIP = 0x08,
    }

    /// <inheritdoc/>
    public required bool Running
    {
        get;
        init;
    } = false;

    /// <inheritdoc/>
    public required bool IOPower
    {
        get;
        init;
    } = false;

    /// <inheritdoc/>
    public required bool GatewayMode
    {
        get;
        init;
    } = false;

    /// <inheritdoc/>
    public required FWException Exception
    {
        get;
        init;
    } = default;

    /// <inheritdoc cref="Section"/>
    public required Section SupportedSections
    {
        get;
        init;
    } = 0;

    /// <inheritdoc/>
    public required JALDANIXStatus? JALDANIXStatus
    {
        get;
        init;
    } = null;

    /// <inheritdoc/>
    public required ECATStatus? ECATStatus
    {
        get;
        init;
    } = null;

    /// <inheritdoc/>
    public bool Equals(MasterStatus other)
    {
        if (Running != other.Running)
        {
            return false;
        }

        if (GatewayMode != other.GatewayMode)
        {
            return false;
        }

        if (IOPower != other.IOPower)
        {
            return false;
        }

        if (!EqualityComparer<FWException>.Default.Equals(Exception, other.Exception))
        {
            return false;
        }

        if (SupportedSections != other.SupportedSections)
        {
            return false;
        }

        // Lifted nullable comparison: two nulls are equal, one null is unequal, and otherwise
        // JALDANIXStatus equality applies, which looks only at the detected and power words and
        // ignores Reserved.
        if (JALDANIXStatus != other.JALDANIXStatus)
        {
            return false;
        }

        // Same lifted rule; ECATStatus equality compares the online words, slave states, mode of
        // operation and overlap flag, but not Reserved.
        if (ECATStatus != other.ECATStatus)
        {
            return false;
        }

        return true;
    }

    /// <inheritdoc/>
    public override bool Equals(object obj)
    {
        if (obj is MasterStatus masterStatus)
        {
            return Equals(masterStatus);
        }

        return false;
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        var hash = new HashCode();
        hash.Add(Running);
        hash.Add(GatewayMode);
        hash.Add(IOPower);
        hash.Add(Exception);
        hash.Add(SupportedSections);
        hash.Add(JALDANIXStatus);
        hash.Add(ECATStatus);
        return hash.ToHashCode();
    }

    /// <inheritdoc/>
    public int Size
    {
        get
        {
            var sum = 0;
            sum += sizeof(uint) * 2;
            sum += Exception.Size;
            // An absent section adds 0. For example, with only JALDANIX present the total is 8 +
            // Exception.Size + 36, since JALDANIXStatus is two ulongs plus five uints.
            sum += JALDANIXStatus?.Size ?? 0;
            // ECATStatus reports a fixed 128 whenever present.
            sum += ECATStatus?.Size ?? 0;
            return sum;
        }
    }

    /// <inheritdoc/>
    public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out MasterStatus obj)
    {
        SpanReader spanReader = new(span);
        MasterStatus masterStatus;

        try
        {
            // Bit 0x01 is IOPower, 0x02 GatewayMode and 0x04 Running; other bits are dropped. For
            // example, 0x05 gives IOPower and Running true and GatewayMode false.
            var flags = spanReader.ReadUInt();
            var exception = spanReader.ReadSpanObject<FWException>();
            // The cast keeps any bits outside the four defined flags, so they survive in
            // SupportedSections.
            var sections = (Section)spanReader.ReadUInt();

            // Only the JALDANIX and ECAT sections carry a body, with JALDANIX read before ECAT when both are
            // set. ASI and EIP flags are kept in SupportedSections but no bytes are consumed for
            // them.
            JALDANIXStatus? jaldanixStatus = null;
            if (sections.HasFlag(Section.JALDANIX))
            {
                jaldanixStatus = spanReader.ReadSpanObject<JALDANIXStatus>();
            }

            ECATStatus? ecatStatus = null;
            if (sections.HasFlag(Section.ECAT))
            {
                ecatStatus = spanReader.ReadSpanObject<ECATStatus>();
            }

            masterStatus = new MasterStatus()
            {
                IOPower = (flags & 0x01) != 0,
                GatewayMode = (flags & 0x02) != 0,
                Running = (flags & 0x04) != 0,
                Exception = exception,
                SupportedSections = sections,
                JALDANIXStatus = jaldanixStatus,
                ECATStatus = ecatStatus
            };
        }
        catch (Exception)
        {
            // Any exception from reading, such as a span too short for a section, ends in a
            // default value and false rather than a throw.
            obj = default;
            return false;
        }

        obj = masterStatus;
        return true;
    }
}
