/*
 * Holds live register values read from a device and the monitoring state around them. FileRegister
 * keys values first by an address's scope and then by address, and PLCUpdate pairs such a set with
 * a 64-bit mask of updated instances. UpdateRegisters stores incoming values in a concurrent
 * dictionary and raises PLCUpdated. Each read of Registers then folds that dictionary into the
 * scoped FileRegister.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

using MelsaVio.Ladder;
using MelsaVio.Misc;

namespace MelsaVio.Device;

public class FileRegister
{
    private Dictionary<FileScope, Dictionary<MonitorAddress, int>> registers = new();

    public int ScopeCount => registers.Count;

    /// <summary>
    /// Merges rather than replaces: existing addresses are overwritten, others are kept, and a
    /// scope's map is created when its first address appears.
    /// </summary>
    public void Add(IDictionary<MonitorAddress, int> registers)
    {
        foreach (var (key, value) in registers)
        {
            if (!this.registers.ContainsKey(key.Scope))
            {
                this.registers.Add(key.Scope, new());
            }

            this.registers[key.Scope][key] = value;
        }
    }

    public Dictionary<MonitorAddress, int>? this[FileScope scope]
    {
        get
        {
            registers.TryGetValue(scope, out var values);
            return values;
        }
    }

    /// <summary>
    /// A missing address reads as 0, just like a stored zero; TryGetValue tells the two apart.
    /// </summary>
    public int this[MonitorAddress address]
    {
        get
        {
            TryGetValue(address, out var value);
            return value;
        }
        set
        {
            if (!registers.ContainsKey(address.Scope))
            {
                registers[address.Scope] = new();
            }

            registers[address.Scope][address] = value;
        }
    }

    public bool TryGetValue(MonitorAddress address, out int value)
    {
        value = 0;
        return registers.TryGetValue(address.Scope, out var values) && values.TryGetValue(address, out value);
    }

    /// <summary>
    /// Builds a new flat map on each read, so the result is a snapshot that later writes don't
    /// change.
    /// </summary>
    public Dictionary<MonitorAddress, int> Values
    {
        get
        {
            Dictionary<MonitorAddress, int> values = new();
            foreach (var (_, regsByScope) in registers)
            {
                foreach (var (address, value) in regsByScope)
                {
                    values[address] = value;
                }
            }

            return values;
        }
    }
}

public class PLCUpdate
{
    public long UpdatedInstances { get; set; }
    public FileRegister Files { get; set; } = new();

    public bool IsEmpty => UpdatedInstances == 0 && Files.ScopeCount == 0;

    /// <summary>
    /// Tests bit i of the mask; instance 3, for example, checks the value 8.
    /// </summary>
    public bool IsInstanceUpdated(int i)
    {
        return (UpdatedInstances & (1L << i)) != 0;
    }
}

public static class Monitor
{
    public const int IDLE_POLLING = 50;
    public const int ACTIVE_POLLING = 25;
    public static bool Monitoring { get; private set; } = false;
    public static BitArray MonitoredInstances { get; } = new(64);
    public static bool[] MonitoredECATSlaves { get; } = new bool[128];
    public static bool[] MonitoredJALDANIXSlaves { get; } = new bool[64];
    public static event Action<bool>? StateChanged;
    public static event Action<PLCUpdate>? PLCUpdated;

    [StructLayout(LayoutKind.Sequential)] 
    public class StatusRequest : ICompilable
    {
        public ulong monitoredInstances;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ulong[] monitoredSlaves = new ulong[3];
        public ushort statusID;
        public byte controlBits;

        /// <summary>
        /// BinaryWriter is little-endian, so the record is an 8-byte instance mask, three 8-byte
        /// slave words, a 2-byte status ID and one control byte, 35 bytes in all.
        /// </summary>
        public bool Compile(BinaryWriter writer)
        {
            writer.Write(monitoredInstances);
            foreach (var slaves in monitoredSlaves)
                writer.Write(slaves);
            writer.Write(statusID);
            writer.Write(controlBits);
            return true;
        }
    }

    private static FileRegister registers = new();
    private static ConcurrentDictionary<MonitorAddress, int> SafeRegisters { get; } = new();

    public static PLCUpdate CurrentState => new() { Files = Registers };

    /// <summary>
    /// Each read first merges SafeRegisters into the shared register, so this getter has a side
    /// effect and returns the shared instance.
    /// </summary>
    public static FileRegister Registers
    {
        get
        {
            registers.Add(SafeRegisters);
            return registers;
        }
    }

    public static ushort StatusID { get; set; }

    /// <summary>
    /// Both stores must be emptied, or the next Registers read would bring old values back.
    /// </summary>
    public static void ClearRegisters()
    {
        registers = new();
        SafeRegisters.Clear();
    }

    /// <summary>
    /// Does nothing without an active session. Only the off-to-on transition resets StatusID and
    /// the stored values and re-initializes the session monitor. StateChanged fires before
    /// Monitoring changes, so handlers still read the previous value.
    /// </summary>
    public static void ToggleMonitoring(bool newState)
    {
        if (Session.Get(out var session))
        {
            if (newState)
            {
                if (!Monitoring)
                {
                    StatusID = 0;
                    ClearRegisters();

                    session.InitMonitor();
                    session.PollPeriod = ACTIVE_POLLING;
                }
            }
            else
            {
                session.PollPeriod = IDLE_POLLING;
            }

            StateChanged?.Invoke(newState);
            Monitoring = newState;
        }
    }

    public static bool MonitorCW { get; set; } = false;

    public static void ToggleInstance(uint instanceID, bool value)
    {
        if (instanceID < MonitoredInstances.Length)
        {
            MonitoredInstances[(int)instanceID] = value;
        }
    }

    public static void ToggleSlave(uint slaveID, bool value)
    {
        if (slaveID < MonitoredECATSlaves.Length)
        {
            MonitoredECATSlaves[(int)slaveID] = value;
        }
    }

    /// <summary>
    /// Only the register values are kept here; the instance mask reaches PLCUpdated handlers alone.
    /// </summary>
    public static void UpdateRegisters(PLCUpdate update)
    {
        foreach (var (addr, value) in update.Files.Values)
        {
            SafeRegisters[addr] = value;
        }

        PLCUpdated?.Invoke(update);
    }
}
