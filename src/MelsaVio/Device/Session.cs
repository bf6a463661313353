using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MelsaVio.Ladder;
using static MelsaVio.Device.Comms;

namespace MelsaVio.Device;

/// <summary>
/// The live link with one controller. Connect opens it (one UDP socket bound to the chosen
/// adapter), reads the device, its project and its slave list, and then polls the status in the
/// background, raising MasterUpdated and InstancesUpdated on changes and feeding Monitor. Every
/// job (register writes, overrides, run/stop, download, SDOs, slave firmware) is a request on the
/// same socket; one request and its reply are never interleaved with another, so no waiter takes
/// a reply meant for someone else. Payload layouts are those of the device protocol notes.
/// </summary>
public class Session : IDisposable
{
    const int RESPONSE_TIMEOUT = 1000;
    const int FLASH_TIMEOUT = 5000;
    const int POLL_TIMEOUT = 500;
    /// <summary>
    /// Consecutive unanswered polls after which the device counts as gone.
    /// </summary>
    const int OFFLINE_POLLS = 5;
    const int EOE_CHUNK = 800;

    #region Static

    public static Session? Instance { get; private set; }
    public static bool Online => Instance != null;

    /// <summary>
    /// Fires with the new session after a connect, and with null when the session is lost or a
    /// download takes the device offline.
    /// </summary>
    public static event Action<Session?>? ConnectionChanged;
    /// <summary>
    /// Fires from the poll loop when the master status differs from the previous one.
    /// </summary>
    public static event Action<MasterStatus>? MasterUpdated;
    /// <summary>
    /// Fires from the poll loop when any instance status differs from the previous one.
    /// </summary>
    public static event Action<InstanceStatus[]>? InstancesUpdated;

    public static bool Get([NotNullWhen(true)] out Session? session)
    {
        session = Instance;
        return session != null;
    }

    /// <summary>
    /// Opens a session with the device from the given local adapter. On success it replaces the
    /// current session and ConnectionChanged fires; on failure the current session stays.
    /// </summary>
    public static bool Connect(IPAddress adapterIP, IPAddress deviceIP)
    {
        var socket = CreateSocket(adapterIP, 0);
        if (socket == null)
            return false;

        var session = new Session(socket, adapterIP, deviceIP);
        // The handshake runs on a pool thread, so waiting for it here cannot block the replies'
        // continuations when the caller is the UI thread.
        if (!Task.Run(session.OpenAsync).GetAwaiter().GetResult())
        {
            session.Dispose();
            return false;
        }

        var previous = Instance;
        previous?.Dispose();
        Instance = session;

        _ = Task.Run(session.PollLoop);
        ConnectionChanged?.Invoke(session);
        // The stored project is read last and set here, on the calling thread, so its listeners
        // already see the new session and a UI caller is not waiting while they invoke onto it.
        session.Device.Project = Task.Run(session.ReadProjectAsync).GetAwaiter().GetResult();
        return true;
    }

    /// <summary>
    /// Runs (run = true) or stops the instances whose bits are set in mask (bit i = scope ID i).
    /// </summary>
    public static void RunPrograms(ulong mask, bool run)
    {
        if (!Get(out var session))
            return;

        uint code = run ? LDR_PROG_RUN : LDR_PROG_STOP;
        int error = session.RunStop(mask, code);
        if (error != ERROR_NONE)
            IDE.NotifyUser(run ? NotifyType.ERROR_LADDER_RUN : NotifyType.ERROR_LADDER_STOP, GetErrorMessage(error));
    }

    #endregion

    readonly Socket socket;
    readonly SemaphoreSlim exchangeLock = new(1, 1);
    readonly CancellationTokenSource cancel = new();
    readonly byte[] rxBuffer = new byte[MAX_MSG_SIZE];
    readonly Queue<QueuedSlaveEvent> slaveEvents = new();
    Task? eventTask;
    bool disposed;
    /// <summary>
    /// EOESign for slave firmware frames: the BootKey of the sign the last verified image matched.
    /// </summary>
    uint firmwareKey;

    Session(Socket socket, IPAddress adapterIP, IPAddress deviceIP)
    {
        this.socket = socket;
        AdapterIP = adapterIP;
        DeviceIP = deviceIP;
    }

    public DeviceStatus Device { get; private set; } = null!;
    public IPAddress DeviceIP { get; }
    /// <summary>
    /// The local address the session's socket is bound to.
    /// </summary>
    public IPAddress AdapterIP { get; }
    /// <summary>
    /// Milliseconds between status polls (Monitor.IDLE_POLLING or ACTIVE_POLLING).
    /// </summary>
    public int PollPeriod { get; set; } = Monitor.IDLE_POLLING;

    #region Exchanges

    /// <summary>
    /// Sends one request and waits for its plain ACK. Returns ERROR_NONE, the device's NAK code,
    /// ERROR_NO_RESPONSE or ERROR_DEVICE_OFFLINE when nothing could be sent.
    /// </summary>
    int Request(Func<int> send, uint code, int timeout = RESPONSE_TIMEOUT)
    {
        exchangeLock.Wait();
        try
        {
            if (send() <= 0)
                return ERROR_DEVICE_OFFLINE;
            GetResponse(socket, code, timeout, out int error);
            return error;
        }
        catch (ObjectDisposedException)
        {
            return ERROR_DEVICE_OFFLINE;
        }
        finally
        {
            exchangeLock.Release();
        }
    }

    async Task<int> RequestAsync(Func<int> send, uint code, int timeout = RESPONSE_TIMEOUT)
    {
        await exchangeLock.WaitAsync().ConfigureAwait(false);
        try
        {
            if (send() <= 0)
                return ERROR_DEVICE_OFFLINE;
            var (_, error) = await GetResponseAsync(socket, code, timeout).ConfigureAwait(false);
            return error;
        }
        catch (ObjectDisposedException)
        {
            return ERROR_DEVICE_OFFLINE;
        }
        finally
        {
            exchangeLock.Release();
        }
    }

    /// <summary>
    /// Sends one request and waits for a reply that parses as T. The reply is default unless the
    /// error is ERROR_NONE.
    /// </summary>
    async Task<(int error, T? reply)> QueryAsync<T>(Func<int> send, uint code, int timeout = RESPONSE_TIMEOUT) where T : ISpanObject<T>
    {
        await exchangeLock.WaitAsync().ConfigureAwait(false);
        try
        {
            if (send() <= 0)
                return (ERROR_DEVICE_OFFLINE, default);
            var (_, error, reply) = await GetResponseAsync<T>(socket, rxBuffer, code, timeout).ConfigureAwait(false);
            return (error, reply);
        }
        catch (ObjectDisposedException)
        {
            return (ERROR_DEVICE_OFFLINE, default);
        }
        finally
        {
            exchangeLock.Release();
        }
    }

    Task<(int error, T? reply)> QueryAsync<T>(uint code, int timeout = RESPONSE_TIMEOUT) where T : ISpanObject<T>
    {
        return QueryAsync<T>(() => SendMessage(socket, DeviceIP, code), code, timeout);
    }

    #endregion

    #region Connect and status

    /// <summary>
    /// Reads the device information, its activations, the first status and the slave list. Only
    /// the device information and the status are required.
    /// </summary>
    async Task<bool> OpenAsync()
    {
        var (infoError, info) = await QueryAsync<DeviceInfo>(FWUPG_IPFW_INFO);
        if (infoError != ERROR_NONE)
            return false;

        // An unknown platform name falls back to the default platform, as project settings do.
        if (!Platform.Create(info.PlatformSig, out var platform))
            platform = Platform.Default;

        var (_, features) = await QueryAsync<MsgFeatureList>(FEATURE_STATUS);
        var activations = new SortedSet<Activation>(features.FeatureList?.Where(x => x.Activated != 0).Select(x => (Activation)x.Code) ?? Enumerable.Empty<Activation>());

        var (statusError, status) = await QueryAsync<RuntimeStatus>(() => SendMessage(socket, DeviceIP, CreateStatusRequest(), GET_STATUS), GET_STATUS);
        if (statusError != ERROR_NONE || status == null)
            return false;

        var gateway = status.MasterStatus.GatewayMode;
        Device = new DeviceStatus()
        {
            PlatformSig = info.PlatformSig,
            BinarySpecs = info.BinarySpecs,
            Platform = platform,
            PlatformConfig = platform.Configs.TryGetValue(gateway ? PlatformConfigType.Gateway : PlatformConfigType.PLC, out var config) ? config : PlatformConfig.Default,
            Activations = activations,
            HardwareRevision = info.HardwareRevision,
            BootloaderVersion = info.BootloaderVersion,
            FirmwareVersion = info.FirmwareVersion,
            GatewayModeProject = gateway,
            Status = status.MasterStatus,
            Instances = status.InstanceStatus,
        };
        Monitor.StatusID = status.StatusID;

        await GetSlaveDescList(RESPONSE_TIMEOUT);

        return true;
    }

    /// <summary>
    /// Uploads the stored project XML and its download time, and returns the project. A device
    /// without a project (NAK ERROR_NO_XML) gives null.
    /// </summary>
    async Task<Project?> ReadProjectAsync()
    {
        var (error, data) = await ReadBlockAsync(DownloadType.XML);
        if (error != ERROR_NONE || data == null)
            return null;

        var xmlProject = FileManager.XMLToObj<XMLProject>(Encoding.UTF8.GetString(data), out _);
        if (xmlProject == null || !xmlProject.ConvertFromXML(out var project))
            return null;

        var (timeError, time) = await QueryAsync<MsgCmd>((uint)ECATMessage.GET_MODTIME_ECL_PROJ);
        Device.ProjectTimestamp = timeError == ERROR_NONE ? DateTimeOffset.FromUnixTimeSeconds(time.Data).LocalDateTime : null;
        Device.ProjectName = xmlProject.Name ?? "";
        return project;
    }

    /// <summary>
    /// Reads a stored block chunk by chunk with READ_FLASH; each reply carries the block's total
    /// length in auxInfo.
    /// </summary>
    async Task<(int error, byte[]? data)> ReadBlockAsync(DownloadType type)
    {
        using var data = new MemoryStream();
        for (uint chunk = 0; ; chunk++)
        {
            var request = new MsgFileTransfer() { messageCounter = chunk, auxInfo = (uint)type };
            var (error, reply) = await QueryAsync<MsgFileTransfer>(() => SendMessage(socket, DeviceIP, request, READ_FLASH), READ_FLASH);
            if (error != ERROR_NONE)
                return (error, null);

            // A chunk out of step, or an empty one before the end, means the upload broke off.
            if (reply.messageCounter != chunk || reply.payloadSize > MAX_PROG_BYTES || (reply.payloadSize == 0 && data.Length < reply.auxInfo))
                return (ERROR_UPLOAD, null);

            data.Write(reply.payload, 0, (int)Math.Min(reply.payloadSize, reply.auxInfo - data.Length));
            if (data.Length >= reply.auxInfo)
                return (ERROR_NONE, data.ToArray());
        }
    }

    static Monitor.StatusRequest CreateStatusRequest()
    {
        var request = new Monitor.StatusRequest()
        {
            statusID = Monitor.StatusID,
            // Bit 0 asks for the control words, bit 1 says a monitor is open.
            controlBits = (byte)((Monitor.MonitorCW ? 1 : 0) | (Monitor.Monitoring ? 2 : 0)),
        };
        for (int i = 0; i < 64; i++)
        {
            if (Monitor.MonitoredInstances[i])
                request.monitoredInstances |= 1UL << i;
            if (Monitor.MonitoredJALDANIXSlaves[i])
                request.monitoredSlaves[0] |= 1UL << i;
        }
        // ECAT slots fill the second and third words.
        for (int i = 0; i < Monitor.MonitoredECATSlaves.Length; i++)
        {
            if (Monitor.MonitoredECATSlaves[i])
                request.monitoredSlaves[1 + i / 64] |= 1UL << (i % 64);
        }
        return request;
    }

    async Task PollLoop()
    {
        int failures = 0;
        while (!cancel.IsCancellationRequested)
        {
            var (_, status) = await QueryAsync<RuntimeStatus>(() => SendMessage(socket, DeviceIP, CreateStatusRequest(), GET_STATUS), GET_STATUS, POLL_TIMEOUT);
            if (cancel.IsCancellationRequested)
                return;

            if (status != null)
            {
                failures = 0;
                OnStatus(status);
            }
            else if (++failures >= OFFLINE_POLLS)
            {
                GoOffline();
                return;
            }

            try
            {
                await Task.Delay(PollPeriod, cancel.Token);
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }
    }

    void OnStatus(RuntimeStatus status)
    {
        var master = status.MasterStatus;
        bool masterChanged = !(Device.Status is MasterStatus previous && previous.Equals(master));
        bool instancesChanged = !Device.Instances.SequenceEqual(status.InstanceStatus);
        Device.Status = master;
        Device.Instances = status.InstanceStatus;
        Monitor.StatusID = status.StatusID;

        if (masterChanged)
            MasterUpdated?.Invoke(master);
        if (instancesChanged)
            InstancesUpdated?.Invoke(status.InstanceStatus);

        Monitor.UpdateRegisters(DecodePLCData(status));
    }

    /// <summary>
    /// PLCData holds PLCDataSize / 8 records with the LadderValue layout: int value, then index,
    /// file type, attribute and scope byte. Bit files arrive as whole 32-bit words.
    /// </summary>
    PLCUpdate DecodePLCData(RuntimeStatus status)
    {
        var update = new PLCUpdate();
        var specs = Device.Platform.LadderSpecs;
        int count = Math.Min((int)status.PLCDataSize, RuntimeStatus.PLC_DATA_SIZE) / 8;
        for (int i = 0; i < count; i++)
        {
            int offset = i * 8;
            var scope = specs.UnresolveScope(status.PLCData[offset + 7]);
            // Scope bytes that are neither global nor a slave slot are instance scopes, keyed the
            // way LadderInstance.Scope is.
            if (!scope.IsImplicit && !scope.IsSlaveScope)
            {
                scope = new FileScope(ScopeType.Instance, ScopeSubType.Absolute, scope.ID);
                update.UpdatedInstances |= 1L << scope.ID;
            }

            update.Files[new MonitorAddress()
            {
                Scope = scope,
                Type = (FileType)status.PLCData[offset + 5],
                Index = status.PLCData[offset + 4],
            }] = BitConverter.ToInt32(status.PLCData, offset);
        }
        return update;
    }

    /// <summary>
    /// Keeps Device.Slaves in step with the slave list, keyed by bus position.
    /// </summary>
    void UpdateSlaves(SlaveDescList list)
    {
        lock (Device.Slaves)
        {
            for (int i = 0; i < list.Descriptions.Length && i <= byte.MaxValue; i++)
            {
                var desc = list.Descriptions[i];
                if (desc.VendorID == 0)
                {
                    Device.Slaves.Remove((byte)i);
                    continue;
                }

                if (!Device.Slaves.TryGetValue((byte)i, out var slave))
                    Device.Slaves[(byte)i] = slave = new SlaveStatus() { PhysicalAddress = (byte)i };
                slave.AliasAddress = desc.AddressAlias;
            }

            foreach (var position in Device.Slaves.Keys.Where(x => x >= list.Descriptions.Length).ToList())
                Device.Slaves.Remove(position);
        }
    }

    void GoOffline()
    {
        if (Instance == this)
        {
            Instance = null;
            ConnectionChanged?.Invoke(null);
        }
        Dispose();
    }

    public void Dispose()
    {
        if (disposed)
            return;

        disposed = true;
        cancel.Cancel();
        socket.Dispose();
        Device?.Dispose();
    }

    #endregion

    #region Monitor and registers

    /// <summary>
    /// Tells the device a monitor starts, so it restarts its status cursor.
    /// </summary>
    public void InitMonitor()
    {
        Request(() => SendMessage(socket, DeviceIP, INIT_MONITOR), INIT_MONITOR);
    }

    public void SetFile(in IntAddress address, int value)
    {
        SetRegister(new LadderValue(ResolveScope(address.Scope), address, value));
    }

    public void SetFile(in BoolAddress address, int value)
    {
        SetRegister(new LadderValue(ResolveScope(address.Scope), address, value));
    }

    public void SetFile(in FloatAddress address, float value)
    {
        SetRegister(new LadderValue(ResolveScope(address.Scope), address, value));
    }

    void SetRegister(LadderValue value)
    {
        var message = new msgSetRegisterValue() { value = value };
        Request(() => SendMessage(socket, DeviceIP, message, SMARTASI_SET_REGISTER), SMARTASI_SET_REGISTER);
    }

    /// <summary>
    /// Instance scopes are their scope ID on the device, as in the instance configuration; all
    /// other scopes go through the platform's scope table.
    /// </summary>
    byte ResolveScope(FileScope scope)
    {
        return scope.Type == ScopeType.Instance ? scope.ID : Device.Platform.LadderSpecs.ResolveScope(scope);
    }

    /// <summary>
    /// Forces a slave channel: type IN or OUT with state 0 or 1, or uint.MaxValue to release it.
    /// BIN with uint.MaxValue channel clears a slave's overrides (all slaves with uint.MaxValue).
    /// </summary>
    public void SetSlaveOverride(FileType type, uint slaveID, uint channel, uint state)
    {
        var message = new MsgGeneric() { dwArg1 = (uint)type, dwArg2 = slaveID, dwArg3 = channel, dwArg4 = state };
        Request(() => SendMessage(socket, DeviceIP, message, SET_SLAVE_OVERRIDE), SET_SLAVE_OVERRIDE);
    }

    int RunStop(ulong mask, uint code)
    {
        var message = new MsgGeneric() { dwArg1 = (uint)mask, dwArg2 = (uint)(mask >> 32) };
        return Request(() => SendMessage(socket, DeviceIP, message, code), code);
    }

    #endregion

    #region Download

    /// <summary>
    /// Builds the project and downloads it. The build runs on the calling thread (it drives the
    /// output window); a failed build calls back with Compiler.ERROR_BUILD at once. The download
    /// runs behind a progress dialog with the device offline, then the session reconnects and the
    /// callback gets ERROR_NONE or the failure code.
    /// </summary>
    public void DownloadAll(Project project, Action<int> callback)
    {
        if (!Compiler.Instance.CompileLadders(project) || !BuildBlocks(project, out var blocks))
        {
            callback(Compiler.ERROR_BUILD);
            return;
        }

        // The device is offline for the download: polling stops and the views hear of it here, on
        // the calling thread.
        cancel.Cancel();
        if (Instance == this)
        {
            Instance = null;
            ConnectionChanged?.Invoke(null);
        }

        int result = ERROR_NONE;
        float progress = 0;
        ProgressDialog.MonitorActionProgress(() =>
        {
            result = Download(blocks, value => progress = value);
            Dispose();

            // The new session reads back what the device now holds.
            if (Connect(AdapterIP, DeviceIP))
                Instance!.PollPeriod = PollPeriod;
        }, () => progress, () =>
        {
            if (result != ERROR_NONE)
                IDE.NotifyUser(NotifyType.ERROR_LADDER_LOAD, GetErrorMessage(result));
            callback(result);
        }, "Downloading Project ...");
    }

    /// <summary>
    /// The blocks in download order: the project XML, the ladder binary (its BinaryConfig, then
    /// the built image), and the instance, slave and master configurations.
    /// </summary>
    static bool BuildBlocks(Project project, out List<(DownloadType Type, byte[] Data)> blocks)
    {
        blocks = [];

        // The XML carries the project name, so the device can report it.
        var xml = FileManager.ObjToXML(new XMLProject(project) { Name = Path.GetFileNameWithoutExtension(FileManager.ActiveProjectPath ?? "") }, out _);
        if (xml == null)
            return false;
        blocks.Add((DownloadType.XML, Encoding.UTF8.GetBytes(xml)));

        byte[] image;
        try
        {
            image = File.ReadAllBytes(Path.Combine(FileManager.WorkingPath, "ladder.hnc"));
        }
        catch (Exception)
        {
            return false;
        }
        if (project.LadderLibrary.BinaryConfig is not { } binaryConfig)
            return false;
        binaryConfig.binarySize = (uint)image.Length;
        blocks.Add((DownloadType.BIN, FileManager.StructToBytes(binaryConfig).Concat(image).ToArray()));

        foreach (var part in new object[] { project.InstanceLibrary, project.SlaveLibrary, project.ProjectSettings })
        {
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream);
            if (part is not IDownloadable downloadable || part is not ICompilable<Project> compilable || !compilable.Compile(project, writer))
                return false;
            writer.Flush();
            blocks.Add((downloadable.DownloadType, stream.ToArray()));
        }

        return true;
    }

    /// <summary>
    /// Stops every instance, then sends each block: START with its length, CONT per 512-byte
    /// chunk, END with its CRC-32.
    /// </summary>
    int Download(List<(DownloadType Type, byte[] Data)> blocks, Action<float> progress)
    {
        RunStop(ulong.MaxValue, LDR_PROG_STOP);

        int total = blocks.Sum(x => ((x.Data.Length + (int)MAX_PROG_BYTES - 1) / (int)MAX_PROG_BYTES) + 2);
        int done = 0;
        foreach (var (type, data) in blocks)
        {
            int chunks = (data.Length + (int)MAX_PROG_BYTES - 1) / (int)MAX_PROG_BYTES;

            var start = new MsgFileTransfer() { messageCounter = 0, auxInfo = (uint)type, payloadSize = (uint)data.Length };
            int error = Request(() => SendMessage(socket, DeviceIP, start, FLASH_DNLD_START), FLASH_DNLD_START, FLASH_TIMEOUT);
            if (error != ERROR_NONE)
                return error;
            progress(++done / (float)total);

            for (int chunk = 0; chunk < chunks; chunk++)
            {
                int offset = chunk * (int)MAX_PROG_BYTES;
                int size = Math.Min((int)MAX_PROG_BYTES, data.Length - offset);
                var message = new MsgFileTransfer() { messageCounter = (uint)chunk, auxInfo = (uint)type, payloadSize = (uint)size, Payload = data.AsSpan(offset, size) };
                error = Request(() => SendMessage(socket, DeviceIP, message, FLASH_DNLD_CONT), FLASH_DNLD_CONT);
                if (error != ERROR_NONE)
                    return error;
                progress(++done / (float)total);
            }

            var end = new MsgFileTransfer() { messageCounter = (uint)chunks, auxInfo = (uint)type, payloadSize = 4, Payload = BitConverter.GetBytes(FileManager.GetChecksum(data)) };
            error = Request(() => SendMessage(socket, DeviceIP, end, FLASH_DNLD_END), FLASH_DNLD_END, FLASH_TIMEOUT);
            if (error != ERROR_NONE)
                return error;
            progress(++done / (float)total);
        }

        return ERROR_NONE;
    }

    #endregion

    #region EtherCAT slaves

    /// <summary>
    /// Queues a slave data event; a worker runs the queue in order. An event that returns a
    /// negative code is queued again until its RetryLimit is used up.
    /// </summary>
    public void QueueEvent(QueuedSlaveEvent slaveEvent)
    {
        lock (slaveEvents)
        {
            slaveEvents.Enqueue(slaveEvent);
            if (eventTask == null)
                eventTask = Task.Run(ProcessEvents);
        }
    }

    async Task ProcessEvents()
    {
        while (true)
        {
            QueuedSlaveEvent slaveEvent;
            lock (slaveEvents)
            {
                if (cancel.IsCancellationRequested || slaveEvents.Count == 0)
                {
                    eventTask = null;
                    return;
                }
                slaveEvent = slaveEvents.Dequeue();
            }

            int result;
            try
            {
                result = await slaveEvent.Process().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                result = -1;
            }

            if (result < 0 && slaveEvent.RetryCount < slaveEvent.DataEvent.RetryLimit)
            {
                lock (slaveEvents)
                    slaveEvents.Enqueue(slaveEvent with { RetryCount = slaveEvent.RetryCount + 1 });
            }
        }
    }

    /// <summary>
    /// The slave list, index = bus position. Null when the device does not answer.
    /// </summary>
    public async Task<SlaveDescList?> GetSlaveDescList(int timeoutMS)
    {
        var (error, list) = await QueryAsync<SlaveDescList>(GET_SLAVE_NETLIST, timeoutMS).ConfigureAwait(false);
        if (error != ERROR_NONE || list == null)
            return null;

        UpdateSlaves(list);
        return list;
    }

    /// <summary>
    /// Request for READ_SDO and WRITE_SDO: the slave (1-based position when physical, else its
    /// alias), the addressing mode, index and subindex, the value, then bit count and data type.
    /// </summary>
    static MsgGeneric CreateSdoRequest(byte slave, bool physical, SdoObject sdo, int value)
    {
        var message = new MsgGeneric()
        {
            dwArg1 = slave,
            dwArg2 = physical ? 1u : 0u,
            dwArg3 = (uint)(sdo.Index & 0xFFFF) | (uint)(sdo.SubIndex & 0xFF) << 16,
            dwArg4 = (uint)value,
        };
        message.bArg[0] = (byte)sdo.BitCount;
        BitConverter.GetBytes((ushort)sdo.DataType).CopyTo(message.bArg, 1);
        return message;
    }

    /// <summary>
    /// Reads an SDO. The code is ERROR_NONE, the device's NAK code or ERROR_NO_RESPONSE; the value
    /// is 0 unless the code is ERROR_NONE.
    /// </summary>
    public async Task<(int code, ulong value)> ReadSdo(byte slave, bool physical, SdoObject sdo, int timeoutMS = RESPONSE_TIMEOUT)
    {
        uint code = (uint)ECATMessage.READ_SDO;
        var request = CreateSdoRequest(slave, physical, sdo, 0);
        var (error, reply) = await QueryAsync<MsgGeneric>(() => SendMessage(socket, DeviceIP, request, code), code, timeoutMS).ConfigureAwait(false);
        return (error, error == ERROR_NONE ? reply.dwArg1 | (ulong)reply.dwArg2 << 32 : 0);
    }

    public async Task<int> WriteSdo(byte slave, bool physical, SdoObject sdo, int value)
    {
        uint code = (uint)ECATMessage.WRITE_SDO;
        var request = CreateSdoRequest(slave, physical, sdo, value);
        return await RequestAsync(() => SendMessage(socket, DeviceIP, request, code), code).ConfigureAwait(false);
    }

    /// <summary>
    /// Marker texts a slave firmware image carries: BootSign, RevSign (followed by the version
    /// text) and DateSign (followed by the build information). BootKey, in hex, is the key the
    /// slave's bootloader expects with the image.
    /// </summary>
    public class FirmwareSign
    {
        public required string Name { get; init; }
        public required string BootSign { get; init; }
        public required string RevSign { get; init; }
        public required string DateSign { get; init; }
        public required string BootKey { get; init; }
    }

    /// <summary>
    /// Finds the sign whose RevSign the image contains and checks that the image holds its other
    /// markers. On success the image comes back padded with 0xFF to whole 800-byte frames, with
    /// its CRC-32, the version text after RevSign and the text after DateSign.
    /// </summary>
    public (int errorCode, string message, FirmwareSign? sign, byte[]? paddedData, string version, string versionInfo, uint checksum) VerifyFirmware(IEnumerable<FirmwareSign> signs, byte[] data)
    {
        foreach (var sign in signs)
        {
            int revAt = IndexOf(data, sign.RevSign);
            if (revAt < 0)
                continue;

            int dateAt = IndexOf(data, sign.DateSign);
            if (IndexOf(data, sign.BootSign) < 0 || dateAt < 0 || !uint.TryParse(sign.BootKey, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var key))
                return (ERROR_FILE_LOAD, $"The file is not a complete {sign.Name} firmware image.", null, null, "", "", 0);

            var padded = new byte[(data.Length + EOE_CHUNK - 1) / EOE_CHUNK * EOE_CHUNK];
            padded.AsSpan().Fill(0xFF);
            data.CopyTo(padded, 0);

            firmwareKey = key;
            return (ERROR_NONE, "", sign, padded, ReadText(data, revAt + sign.RevSign.Length), ReadText(data, dateAt + sign.DateSign.Length), FileManager.GetChecksum(padded));
        }

        return (ERROR_INVALID_DEVICE, "The file is not firmware for a supported device.", null, null, "", "", 0);
    }

    static int IndexOf(byte[] data, string marker)
    {
        var bytes = Encoding.ASCII.GetBytes(marker);
        return bytes.Length == 0 ? -1 : data.AsSpan().IndexOf(bytes);
    }

    /// <summary>
    /// The printable ASCII text at offset, up to 32 characters.
    /// </summary>
    static string ReadText(byte[] data, int offset)
    {
        int end = offset;
        while (end < data.Length && end - offset < 32 && data[end] >= 0x20 && data[end] < 0x7F)
            end++;
        return Encoding.ASCII.GetString(data, offset, end - offset).Trim();
    }

    /// <summary>
    /// Sends a verified, padded image to a slave in bootloader mode over EoE: START (total
    /// length), one CONTINUE per 800-byte chunk, END. Every frame carries the image CRC-32 and
    /// the key of the last verified sign.
    /// </summary>
    public async Task<(int errorCode, string? errorMessage)> DownloadEOEFirmware(byte slave, uint checksum, byte[] data, Action<float> progress)
    {
        int chunks = (data.Length + EOE_CHUNK - 1) / EOE_CHUNK;
        for (int sequence = 0; sequence <= chunks + 1; sequence++)
        {
            var code = sequence == 0 ? ECATMessage.ECMSG_EOE_FIRMWARE_START : sequence > chunks ? ECATMessage.ECMSG_EOE_FIRMWARE_END : ECATMessage.ECMSG_EOE_FIRMWARE_CONTINUE;
            bool isData = code == ECATMessage.ECMSG_EOE_FIRMWARE_CONTINUE;
            int offset = (sequence - 1) * EOE_CHUNK;
            var chunk = isData ? data.AsSpan(offset, Math.Min(EOE_CHUNK, data.Length - offset)).ToArray() : Array.Empty<byte>();

            var message = new MsgEOE<EOEFirmwarePayload>()
            {
                MsgSign = SmartASI_MSG_SIGN,
                MsgType = (uint)code,
                PhysicalAddress = slave,
                EOESign = firmwareKey,
                EOEType = 1,
                SequenceID = (uint)sequence,
                Payload = new EOEFirmwarePayload()
                {
                    Checksum = checksum,
                    PayloadSize = isData ? (uint)chunk.Length : (uint)data.Length,
                    Payload = chunk,
                },
            };

            int error = await RequestAsync(() => SendEOEMessage(socket, DeviceIP, message), (uint)code, isData ? RESPONSE_TIMEOUT : FLASH_TIMEOUT).ConfigureAwait(false);
            if (error != ERROR_NONE)
                return (error, GetErrorMessage(error));

            progress((sequence + 1) / (float)(chunks + 2));
        }

        return (ERROR_NONE, null);
    }

    #endregion
}
