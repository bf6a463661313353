/*
 * Holds the reported state of one connected device: platform data, the boot and firmware version
 * strings, activations, per-instance and per-slave status, and the loaded project. Setting Project
 * calls Update on the new value, stores it, and then fires the static ProjectUpdated event with
 * this instance. Dispose fires the same event with null. ProjectName calls the base class's Raise
 * on each set, while the other setters do not.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelsaVio.Device
{
    /// <summary>
    /// ViewModel for the device window
    /// </summary>
    public class DeviceStatus : ViewModel.BaseVM<DeviceStatus>, IDisposable
    {
        #region ViewModel

        protected override DeviceStatus Derived => this;


        #endregion

        #region Device Details

        string projectName = "";
        Project project;

        public static event Action<DeviceStatus> ProjectUpdated;

        public required PlatformSignature PlatformSig { get; set; }
        public required BinarySpecs BinarySpecs { get; set; }
        public required Platform Platform { get; set; }
        public required PlatformConfig PlatformConfig { get; set; }
        public required SortedSet<Activation> Activations { get; set; }
        public required ushort HardwareRevision { get; set; }
        public required string BootloaderVersion { get; set; }
        public required string FirmwareVersion { get; set; }
        public required bool GatewayModeProject { get; set; }
        public InstanceStatus[] Instances { get; set; } = [];
        public string? ProjectName
        {
            get => projectName;
            set
            {
                projectName = value;
                Raise();
            }
        }
        public Project? Project
        {
            get => project;
            set
            {
                // Update runs before the field is assigned, so ProjectUpdated handlers see the
                // updated project; a null value skips it.
                value?.Update();
                project = value;
                ProjectUpdated?.Invoke(this);
            }
        }
        public DateTime? ProjectTimestamp { get; set; }
        /// <summary>
        /// Null when no project is loaded.
        /// </summary>
        public uint? ProjectChecksum => Project?.Checksum;
        public MasterStatus? Status { get; set; }
        public Dictionary<byte, SlaveStatus> Slaves { get; } = [];
        #endregion

        #region Dispose

        public override void Dispose()
        {
            // Passes null instead of this, so handlers must accept a null argument.
            ProjectUpdated?.Invoke(null);
            base.Dispose();
        }
        #endregion
    }
}
