using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using MelsaVio.Device;
using MelsaVio.Ladder;
using MelsaVio.Ladder.XML;

namespace MelsaVio
{
    /// <summary>
    /// Holds the project open in the IDE, loads and saves project files, and offers the file,
    /// XML, struct and checksum helpers the rest of the program uses.
    /// </summary>
    public static class FileManager
    {
        /// <summary>
        /// Format written by this version; older files are upgraded by ProjectUpdater on open.
        /// </summary>
        const int CurrentProjectFormat = 1;

        public static string ProjectFilter => "MelsaVio Project (*.vslgx)|*.vslgx";
        public static string LegacyProjectFilter => "Legacy Project (*.lad;*.xml)|*.lad;*.xml|All Files (*.*)|*.*";

        #region Paths
        public static string AppDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MelsaVio");

        /// <summary>
        /// Folder the compiler writes its C files, build script and binary to; created on first
        /// use.
        /// </summary>
        public static string WorkingPath
        {
            get
            {
                var path = Path.Combine(AppDataPath, "Working");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string LogsPath => Path.Combine(AppDataPath, "Logs");
        #endregion

        #region Active project
        public static Project? ActiveProject { get; private set; }
        /// <summary>
        /// File the active project was opened from or last saved to; null for a project that has
        /// never been saved.
        /// </summary>
        public static string? ActiveProjectPath { get; private set; }
        /// <summary>
        /// True while the active project has changes that are not saved.
        /// </summary>
        public static bool SaveRequired { get; set; }
        /// <summary>
        /// True while the active project has not been written to a file yet.
        /// </summary>
        public static bool IsNewProject { get; private set; }

        /// <summary>
        /// Raised after the active project has been closed and disposed (on close, and when a new
        /// or opened project replaces it). Windows showing the project close themselves on it.
        /// </summary>
        public static event Action<bool>? OnProjectDisposeEnd;

        /// <summary>
        /// Makes a newly created project the active one. With a path it is saved there at once;
        /// without one it stays new (IsNewProject, no ActiveProjectPath) until saved. The current
        /// project is closed without asking; the caller asks to save it first. Returns false if
        /// the save failed (the project is active anyway, still marked new).
        /// </summary>
        public static bool NewProject(Project project, string? path = null)
        {
            // A project made now is already in the current format and must not be upgraded again.
            project.ProjectFormat = CurrentProjectFormat;
            SetActiveProject(project, null);
            IsNewProject = true;

            return path == null || SaveProject(path);
        }

        /// <summary>
        /// Loads a project file, upgrades its format if it is older, and makes it the active
        /// project. On failure the user is told, the current project stays and false is returned.
        /// </summary>
        public static bool OpenProject(string path)
        {
            var xmlProject = GetXMLObjFromPath<XMLProject>(path, out var err);
            if (xmlProject == null)
            {
                Report(NotifyType.ERROR_FILE_OPEN, err ?? new Exception(path));
                return false;
            }

            Project? project;
            Project? updatedProject;
            try
            {
                if (!xmlProject.ConvertFromXML(out project))
                {
                    Report(NotifyType.ERROR_PROJECT_LOAD, new Exception($"'{path}' could not be converted to a project."));
                    return false;
                }
                if (!ProjectUpdater.UpdateProjectFormat(project, out updatedProject))
                {
                    Report(NotifyType.ERROR_PROJECT_LOAD, new Exception($"Project format {project.ProjectFormat} of '{path}' could not be converted to format {CurrentProjectFormat}."));
                    return false;
                }
            }
            catch (Exception e)
            {
                Report(NotifyType.ERROR_PROJECT_LOAD, e);
                return false;
            }

            SetActiveProject(updatedProject, path);
            // An upgraded project differs from its file until it is saved.
            SaveRequired = updatedProject.ProjectFormat != project.ProjectFormat;
            return true;
        }

        /// <summary>
        /// Imports a legacy project file: its ladders become the ladder library of a new project
        /// on the default platform. The project becomes active as a new, unsaved project.
        /// </summary>
        public static bool ImportLegacyProject(string path)
        {
            // Load reports its own errors.
            var legacyProject = Legacy.LegacyProject.Load(path);
            if (legacyProject == null)
                return false;

            Project project;
            try
            {
                var ladderLibrary = LadderConverter.Convert(legacyProject);
                project = new Project()
                {
                    ProjectSettings = new() { Platform = Platform.Default },
                    LadderLibrary = ladderLibrary,
                    InstanceLibrary = new InstanceLibrary(ladderLibrary),
                    SlaveLibrary = new SlaveLibrary()
                };
                project.Update();
            }
            catch (Exception e)
            {
                Report(NotifyType.ERROR_PROJECT_LOAD, e);
                return false;
            }

            NewProject(project);
            // The imported content exists in no project file yet.
            SaveRequired = true;
            return true;
        }

        /// <summary>
        /// Writes the active project to path, which then becomes ActiveProjectPath. Errors are
        /// shown to the user and give false.
        /// </summary>
        public static bool SaveProject(string path)
        {
            if (ActiveProject == null)
                return false;

            try
            {
                var xml = ObjToXML(new XMLProject(ActiveProject), out var err);
                if (xml == null)
                {
                    Report(NotifyType.ERROR_PROJECT_SAVE, err ?? new Exception(path));
                    return false;
                }
                WriteText(path, xml);
            }
            catch (Exception e)
            {
                Report(NotifyType.ERROR_PROJECT_SAVE, e);
                return false;
            }

            ActiveProjectPath = path;
            IsNewProject = false;
            SaveRequired = false;
            return true;
        }

        /// <summary>
        /// Closes and disposes the active project without asking to save it, then raises
        /// OnProjectDisposeEnd. Nothing happens when no project is open.
        /// </summary>
        public static void CloseProject()
        {
            var project = ActiveProject;
            if (project == null)
                return;

            ActiveProject = null;
            ActiveProjectPath = null;
            IsNewProject = false;
            SaveRequired = false;
            project.Dispose();

            OnProjectDisposeEnd?.Invoke(true);
        }

        static void SetActiveProject(Project project, string? path)
        {
            CloseProject();
            ActiveProject = project;
            ActiveProjectPath = path;
            IsNewProject = false;
            SaveRequired = false;
        }
        #endregion

        #region Text files and logs
        /// <summary>
        /// Writes text to a file, creating its folder. Errors are shown to the user and give
        /// false.
        /// </summary>
        public static bool SaveTextFile(string path, string text)
        {
            try
            {
                WriteText(path, text);
                return true;
            }
            catch (Exception e)
            {
                Report(NotifyType.ERROR_MISC, e);
                return false;
            }
        }

        /// <summary>
        /// Appends the exception to today's log (LogsPath\yyyy-MM-dd.txt). Never throws.
        /// </summary>
        public static void LogCrash(Exception e)
        {
            try
            {
                Directory.CreateDirectory(LogsPath);
                var file = Path.Combine(LogsPath, DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
                File.AppendAllText(file, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} Crash in {Ladder.Program.Version}{Environment.NewLine}{e}{Environment.NewLine}{Environment.NewLine}");
            }
            catch (Exception ex)
            {
                Console.WriteLine(e);
                Console.WriteLine(ex);
            }
        }

        static void WriteText(string path, string text)
        {
            var dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Shows the error to the user; if that is not possible (for example after a crash, with
        /// the main form gone) it goes to the console.
        /// </summary>
        static void Report(NotifyType type, Exception e)
        {
            try
            {
                IDE.NotifyUser(type, e);
            }
            catch (Exception)
            {
                Console.WriteLine($"{type}: {e.Message}");
            }
        }
        #endregion

        #region XML
        /// <summary>
        /// Serializes to XML text (UTF-8 declaration, indented). Returns null and sets err on
        /// failure.
        /// </summary>
        public static string? ObjToXML<T>(T obj, out Exception? err) where T : IXMLObject
        {
            err = null;
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                using var textWriter = new Utf8StringWriter();
                using (var xmlWriter = XmlWriter.Create(textWriter, new XmlWriterSettings() { Indent = true }))
                {
                    serializer.Serialize(xmlWriter, obj);
                }
                return textWriter.ToString();
            }
            catch (Exception e)
            {
                err = e;
                return null;
            }
        }

        /// <summary>
        /// Returns null and sets err when the text is not XML of type T.
        /// </summary>
        public static T? XMLToObj<T>(string xml, out Exception? err) where T : IXMLObject
        {
            err = null;
            try
            {
                using var reader = new StringReader(xml);
                return (T?)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
            catch (Exception e)
            {
                err = ReadError(e);
                return default;
            }
        }

        /// <summary>
        /// Reads an XML file of type T. Returns null and sets err on failure.
        /// </summary>
        public static T? GetXMLObjFromPath<T>(string path, out Exception? err) where T : IXMLObject
        {
            err = null;
            try
            {
                // The reader detects the text encoding from the byte order mark (UTF-8 without
                // one).
                using var reader = new StreamReader(path);
                return (T?)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
            catch (Exception e)
            {
                err = ReadError(e);
                return default;
            }
        }

        /// <summary>
        /// The serializer's own message only gives the position; the inner exception says what is
        /// wrong there, so both go into the message.
        /// </summary>
        static Exception ReadError(Exception e)
        {
            return e is InvalidOperationException && e.InnerException != null
                ? new Exception($"{e.Message} {e.InnerException.Message}", e)
                : e;
        }

        /// <summary>
        /// Checksum (GetChecksum) of the object's XML text as UTF-8. Returns 0 and sets err when
        /// it cannot be serialized.
        /// </summary>
        public static uint GetObjXMLChecksum<T>(T xmlObj, out Exception? err) where T : IXMLObject
        {
            var xml = ObjToXML(xmlObj, out err);
            if (xml == null)
                return 0;
            return GetChecksum(Encoding.UTF8.GetBytes(xml));
        }

        sealed class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
        #endregion

        #region Binary
        /// <summary>
        /// Marshals a struct, or a class with sequential or explicit layout, to its bytes.
        /// </summary>
        public static byte[] StructToBytes<T>(T obj)
        {
            int size = Marshal.SizeOf((object)obj!);
            var bytes = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr((object)obj!, ptr, false);
                Marshal.Copy(ptr, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return bytes;
        }

        /// <summary>
        /// Reads a T from the start of the span; size is the number of bytes T takes. False when
        /// the span is too short or T cannot be marshalled.
        /// </summary>
        public static bool ByteSpanToStruct<T>(ReadOnlySpan<byte> span, out int size, out T result)
        {
            result = default!;
            try
            {
                size = Marshal.SizeOf(typeof(T));
            }
            catch (ArgumentException)
            {
                size = 0;
                return false;
            }
            if (span.Length < size)
                return false;

            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(span.Slice(0, size).ToArray(), 0, ptr, size);
                result = (T)Marshal.PtrToStructure(ptr, typeof(T))!;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return true;
        }

        static readonly uint[] crcTable = CreateCrcTable();

        static uint[] CreateCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        /// <summary>
        /// CRC-32 (the IEEE 802.3 / zip polynomial) of the data.
        /// </summary>
        public static uint GetChecksum(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFF;
        }
        #endregion
    }
}
