/*
 * Turns a project's ladder programs into C source and then into a bootable binary by running a
 * generated batch of cross-compiler steps. CompileLadders drives the run. CompileStart saves open
 * editors and starts the timer, then each ladder is validated and handed to a CLadder. Its
 * Interpret builds one CRung per enabled rung, and each CRung walks contact paths with
 * ContinueOnPath and asks each CContact subclass for a C fragment. The C files are then built by
 * CompileBinary through GenerateBuildBatch, per-ladder file counts are packed into a BinaryConfig,
 * and CompileEnd reports all messages from a finally block. State shared across these steps
 * includes the single Compiler instance, CompileTarget, and CRung.rungStateCounter, which
 * Interpret resets before each ladder.
 */
using System.Diagnostics;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using MelsaVio.Ladder;

namespace MelsaVio.Ladder;

/// <summary>
/// Holds the ladder-to-binary pipeline, name checks and message helpers; the nested CContact,
/// CLadder and CRung objects are created inside CompileLadders for one ladder at a time and kept
/// only in local objects.
/// </summary>
public class Compiler
{
    #region Private Fields
    public virtual int MAX_ARGUMENTS => 20;

    public const int ERROR_BUILD = 0x7EEE0000;
    /// <summary>
    /// MAX_LEVEL_CONTACTS bounds how far ContinueOnPath walks to the right, and OUTPUT_CONTACT_POS
    /// is the column CRung treats as outputs; both are 6, so input paths are built from positions
    /// below 6.
    /// </summary>
    public const int MAX_LEVEL_CONTACTS = 6;
    public const int OUTPUT_CONTACT_POS = 6;
    public const char VARIABLE_INDEX = '*';
    public const int OUTPUT_POS = 6;

    /// <summary>
    /// Characters CheckValidName rejects anywhere in a name; the same list is printed back in its
    /// error text.
    /// </summary>
    private char[] invalidCharacters = ['/', '?', ':', '&', '\\', '*', '"', '<', '>', '|', '#', '%', '.', '[', ']'];
    /// <summary>
    /// Characters GenerateBuildBatch refuses in ladder names, because each name is pasted inside
    /// quoted arguments of build.bat: a quote would end the argument, a percent sign would start a
    /// variable expansion, and a line break would start a new command.
    /// </summary>
    private static readonly char[] BatchUnsafeCharacters = ['"', '%', '\r', '\n'];
    /// <summary>
    /// Reserved words matched by IsTelvoTixKeyword with an exact, case-sensitive comparison after
    /// trimming.
    /// </summary>
    public static string[] LONKeywords =
    [
        "REG", "FLT", "BIN", "TMR", "CNT", "GREG", "GFLT", "GBIN", "CW", "IN", "OUT", "IPRM", "OPRM",
        "INEX", "OUTEX", "AC", "PR", "DN", "TM", "EN"
    ];

    /// <summary>
    /// Timer for one build: CompileStart starts it, CompileEnd stops it and prints
    /// DurationMilliseconds.
    /// </summary>
    private PerformanceCounter compileCounter = new();
    #endregion Private Fields

    #region Constructors
    /// <summary>
    /// Runs from the static instance field initializer while instance is still null; any later
    /// construction throws. It also creates the AppData folder and copies each top-level file of
    /// the Compiler\CLadderFiles folder into it.
    /// </summary>
    private Compiler()
    {
        if (instance != null)
            throw new Exception("only one instance of the MelsaVio compiler can be created");

        // Copy essential files to AppData Path
        Directory.CreateDirectory(AppDataPath);
        // The generated C includes headers from AppDataPath and the build batch reads startup.S,
        // CLadder.c and a linker script from there; this copy, with overwrite set, refreshes that
        // folder from the install folder whenever the source folder exists.
        if (Directory.Exists($@"{CompilerPath}\CLadderFiles"))
            foreach (var file in Directory.GetFiles($@"{CompilerPath}\CLadderFiles"))
                File.Copy(file, Path.Combine(AppDataPath, Path.GetFileName(file)), true);

    }

    public const string GLOBAL_SCOPE = "G";
    #endregion Constructors

    #region Public Properties
    public static Compiler Instance => instance;

    /// <summary>
    /// Folder of the running executable; CompilerPath, the cross-compiler folder, is its Compiler
    /// subfolder.
    /// </summary>
    public static string ExecutablePath => Path.GetDirectoryName(Application.ExecutablePath);
    public static string AppDataPath => FileManager.AppDataPath;
    public static string CompilerPath => $"{ExecutablePath}\\Compiler";
    #endregion Public Properties

    #region Public Static Methods
    // Defines the target ladder during compilation
    public static LadderProgram? CompileTarget { get; private set; }
    #endregion Public Static Methods

    #region Public Methods
    /// <summary>
    /// Prepares a build: saves the open editor view of each ladder (the view stored under the empty
    /// key of that ladder's DisplayedDocuments entry), clears earlier build output, pins the output
    /// window open and starts the timer. Saving first is what lets Validate and the compile see
    /// unsaved edits.
    /// </summary>
    private void CompileStart(Project project)
    {
        foreach (var ladder in project.LadderLibrary.Ladders)
        {
            if (LadderView.DisplayedDocuments.TryGetValue(ladder.Name, out var chainViewsDict) &&
                chainViewsDict.TryGetValue("", out var view))
                view.Save();
            // ClearBuild is called once per ladder in the loop; with an empty library it is not
            // called at all.
            Debugger.ClearBuild();
        }

        Debugger.WriteOutputLine(INFO($"\nBuild Started ({DateTime.Now}) ..."));
        // LockOpen stays true until CompileEnd's finally block resets it.
        OutputWindow.Instance.LockOpen = true;
        OutputWindow.Instance.Display();
        compileCounter.Start();
    }

    /// <summary>
    /// Reports a finished build: every stored message of each ladder goes both to the build-error
    /// list, as a locator tying it to its rung and contact, and to the output window as "location:
    /// message", followed by a status line and the elapsed time.
    /// </summary>
    private void CompileEnd(Project project)
    {
        try
        {
            foreach (var ladder in project.LadderLibrary.Ladders)
            {
                foreach (var debugItem in ladder.DebugMessages)
                {
                    // Entries are keyed by DebugLocation, so each location appears at most once in
                    // the output.
                    var (debugLocation, debugMessage) = debugItem;
                    // Locator
                    Debugger.WriteBuildError(new DebugLocator(debugMessage, debugLocation));

                    // Output
                    Debugger.WriteOutputLine(new DebugMessage()
                    {
                        Type = debugMessage.Type,
                        MessageString = $"{debugLocation}: {debugMessage}"
                    });
                }
            }

            if (project.LadderLibrary.Compiled)
                Debugger.WriteOutputLine(INFO("Build Success."));
            else
                Debugger.WriteOutputLine(ERROR("Build Error."));

            // Stopped only after every message was written; an exception while writing skips the
            // timing line, but the finally block still unlocks the output window.
            compileCounter.Stop();

            Debugger.WriteOutputLine(INFO("Time: " + compileCounter.DurationMilliseconds.ToString()));
        }
        finally { OutputWindow.Instance.LockOpen = false; }
    }

    // Converts the visual ladder logic to C code and then finally to the binary format
    public bool CompileLadders(Project project)
    {
        // Runs the whole build: save and validate, generate one C file per ladder, build the
        // binary, then fill the BinaryConfig file counts. Returns true only if every ladder
        // produced C and the binary build exited with 0; every early return still passes through
        // CompileEnd in the outer finally.
        bool success = true;
        // Names of the ladders that reached C generation, in library order; GenerateBuildBatch
        // compiles and links one object per name.
        var ladderNames = new List<string>();

        try
        {
            CompileStart(project);

            // Validated after CompileStart has saved the open editors, so it checks their edits.
            if (!project.Validate(out string Error))
            {
                // A failed project validation notifies the user and returns false before any
                // ladder is touched.
                IDE.NotifyUser(NotifyType.COMPILE_FAILED, new Exception(Error));
                return false;
            }

            // Pairs each ladder with its position; that position becomes binaryIndex and so the C
            // function name, Ladder0, Ladder1 and so on.
            foreach (var metaLadder in project.LadderLibrary.Select((x, i) => (i, x)))
            {
                LadderProgram ladder = metaLadder.x;
                int binaryIndex = metaLadder.i;

                if (ladder == null)
                {
                    IDE.NotifyUser(NotifyType.COMPILE_FAILED, new Exception("Ladder Program not found."));
                    return false;
                }

                ladder.UpdateAddresses(project);

                //Verify No Initial Errors
                if (ladder.DebugMessages.Any(x => x.Value.Type == MessageType.ERROR))
                {
                    // A ladder that already carries an ERROR message is not compiled, but the loop
                    // goes on so the remaining ladders still get their checks; the build then
                    // stops after the loop.
                    success = false;
                }
                else
                {
                    try
                    {
                        // CompileTarget names the ladder being compiled for code that runs during
                        // CLadder work; the finally below clears it even when C generation throws
                        // or returns early.
                        CompileTarget = ladder;

                        // A GetID result of 255 ends the whole build with false and no
                        // notification; the finally and CompileEnd still run.
                        if (project.LadderLibrary.GetID(ladder.Name) == 255)
                            return false;

                        // Rejects the ladder when its total file RAM exceeds the platform's
                        // per-instance RAM size; a total equal to the limit is allowed.
                        if (ladder.GetTotalFileRAM() > project.Platform.LadderSpecs.InstanceRamSize)
                        {
                            IDE.NotifyUser(NotifyType.COMPILE_FAILED, new Exception("RAM Usage over allowable limit. Consider lowering file indexes within the ladder program."));
                            return false;
                        }

                        ladder.Compiled = false;
                        var cLadder = new CLadder(project, ladder, binaryIndex);
                        // The C file goes to the working folder as <ladder name>.c, the same path
                        // build.bat hands to the compiler through %macroPath%.
                        string fileName = $"{FileManager.WorkingPath}\\{ladder.Name}.c";

                        // The name is listed before Interpret runs, so a failing ladder is in the
                        // list too; that list does not reach the build because success is false by
                        // then.
                        ladderNames.Add(ladder.Name);

                        try
                        {
                            // Interpret throws rather than returning false when a rung fails, and
                            // the catch below turns that into an error line and success = false.
                            // The file is written only when Interpret returns true.
                            if (cLadder.Interpret())
                            {
                                // Write to C file
                                using TextWriter writer = new StreamWriter(fileName);
                                writer.Write(cLadder.compiledCode);
                            }
                        }
                        catch (Exception x)
                        {
                            Console.WriteLine(x); // Allows .NET CLR to catch errors when debugger is attached, which can help find a bug in the compiler.
                            OutputWindow.Instance.Write(ERROR(x.Message));
                            success = false;
                        }
                    }
                    finally
                    {
                        CompileTarget = null;
                    }
                }
            }

            // Any ladder error stops before the cross-compiler runs, after all ladders were
            // processed so their messages are all recorded.
            if (!success)
                return false;

            //Compile
            List<DebugMessage> logMessages = [];

            // CompileBinary returns the batch exit code, or -1 when it could not generate the
            // batch, start it or find its output; only 0 counts as success.
            success = CompileBinary(ladderNames, logMessages) == 0;

            foreach (var message in logMessages)
                Debugger.WriteOutputLine(message);

            // Set before the file counts are packed, so CompileEnd reports the binary build's
            // result even if the packing returns early.
            project.LadderLibrary.Compiled = success;

            //Insert File Counts
            var binaryConfig = new BinaryConfig
            {
                binaryFormatID = 0x97320001,
                LadderCount = (uint)project.LadderLibrary.Count
            };

            // Each ladder gets a 12-byte block in fileCounts starting at ladderIndex * 12, filled
            // from its IndexMap; types outside LadderSymbol.InstanceFiles and types with no
            // indexes leave their bytes as BinaryConfig created them.
            for (int ladderIndex = 0; ladderIndex < project.LadderLibrary.Count; ladderIndex++)
            {
                // A missing ladder returns false before the config is stored, leaving
                // LadderLibrary.BinaryConfig as it was.
                var ladder = project.LadderLibrary.Ladders.ElementAtOrDefault(ladderIndex);
                if (ladder == null)
                    return false;

                foreach (var (type, dict) in ladder.IndexMap)
                {
                    // The remapped target indexes, deduplicated and sorted so Max is the highest
                    // used slot.
                    var indexes = new SortedSet<byte>(dict.Values);
                    if (!LadderSymbol.InstanceFiles.Contains(type) || indexes.Count == 0)
                        continue;

                    // Slots to reserve are the highest remapped index plus one, e.g. targets {0,
                    // 2, 5} give 6.
                    var fileCount = (byte)(indexes.Max + 1);
                    int start = ladderIndex * 12;

                    // TC, TC_AC and TC_PR share one count written to bytes 3, 4 and 5 of the
                    // block, so whichever of the three comes last sets all three. XLK writes byte
                    // 6 as five times its count, e.g. 3 entries give 15.
                    switch (type)
                    {
                        case FileType.TC:
                        case FileType.TC_AC:
                        case FileType.TC_PR:
                            binaryConfig.fileCounts[start + 3] = fileCount;
                            binaryConfig.fileCounts[start + 4] = fileCount;
                            binaryConfig.fileCounts[start + 5] = fileCount;
                            continue; // There should not be any TC files that are not derived from the above three counts.
                        case FileType.XLK:
                            binaryConfig.fileCounts[start + 6] = (byte)(fileCount * 5);
                            continue;
                    }

                    // BIN is packed 32 per unit into byte 0, rounding up: a count of 40 gives (40
                    // + 31) / 32 = 2. Every other type uses its enum value as the offset inside
                    // the block.
                    if (type == FileType.BIN)
                        binaryConfig.fileCounts[start] = (byte)((fileCount + 31) / 32);
                    else
                        binaryConfig.fileCounts[start + (byte)type] = fileCount;
                }
            }

            // The config is stored even when CompileBinary failed; the Compiled flag tells the two
            // cases apart.
            project.LadderLibrary.BinaryConfig = binaryConfig;
        }
        finally
        {
            CompileEnd(project);
        }

        return success;
    }

    // Compiles a bootable binary file (.hnc), incorporates all the driver software and the compiled user logic
    static int CompileBinary(IEnumerable<string> ladderNames, List<DebugMessage> logMessages)
    {
        // Writes build.bat and ladder.ld, runs the batch hidden and waits for it, then collects
        // messages. Returns -1 when the batch could not be written or started or produced no
        // obj\ladder.hnc, the batch's own positive exit code when a step failed, and 0 after
        // copying ladder.hnc into the working folder.
        string cPath = FileManager.WorkingPath;

        //Setup Cross Compiler
        string logPath = cPath + "\\build.log";
        string buildFile = cPath + "\\build.bat";

        // Passed as the batch's argument text: a stderr redirection into build.log, which the
        // failure branch reads back.
        string logArgs = "2> \"" + logPath + "\"";

        // Create Compiler Batch File
        if (!GenerateBuildBatch(cPath, ladderNames))
        {
            logMessages.Add(ERROR(cPath + "\\ladder", "Could not generate build batch file"));
            return -1;
        }

        //Start Compiler process
        if (File.Exists(logPath))
            File.Delete(logPath);

        // Runs the batch without the shell so no window opens; the previous log was deleted above,
        // so a failure reads only this run's output.
        var startInfo = new ProcessStartInfo($"{buildFile}")
        {
            CreateNoWindow = true,
            UseShellExecute = false,
            Arguments = logArgs,
        };

        int exitCode = -1;
        Process? started = null;
        // A build tool that cannot be started is the same start failure as a null process.
        try { started = Process.Start(startInfo); }
        catch (Win32Exception) { }
        // The using also covers a null process; ExitCode is read only after WaitForExit because it
        // is not available while the process runs.
        using (var buildProcess = started)
        {
            if (buildProcess != null)
            {
                buildProcess.WaitForExit();
                exitCode = buildProcess.ExitCode;
            }
            else
                exitCode = -1;
        }

        // read build log file
        if (exitCode < 0)
        {
            logMessages.Add(ERROR("Could not start build process"));
            return exitCode;
        }

        // A positive exit code, such as the ERRORLEVEL passed on by the :failed label, forwards
        // each log line and returns that code unchanged.
        if (exitCode > 0)
        {
            if (File.Exists(logPath))
            {
                using TextReader reader = new StreamReader(logPath);

                while (true)
                {
                    string? messages = reader.ReadLine();
                    if (messages == null)
                        break;

                    // Blank lines are dropped; INFO trims each kept line.
                    if (messages != string.Empty)
                        logMessages.Add(INFO(messages));
                }
            }
            else
                logMessages.Add(ERROR("Build process failed. Could not locate log at " + logPath + "."));

            return exitCode;
        }

        // move output file to final destination
        string sourcePath = $"{cPath}\\obj\\ladder.hnc";
        // The batch removes and recreates obj at its start, so obj\ladder.hnc exists only if this
        // run produced it; the copy overwrites any ladder.hnc already in the working folder.
        string destPath = $"{cPath}\\ladder.hnc";

        if (!File.Exists(sourcePath))
        {
            logMessages.Add(ERROR("Build process failed"));
            return -1;
        }

        File.Copy(sourcePath, destPath, true);

        return exitCode;
    }
    #endregion Public Methods

    #region Private Static Methods
    // Generates the batch file which is used to compile the target binary file
    private static bool GenerateBuildBatch(string workingPath, IEnumerable<string> ladderNames)
    {
        // Builds build.bat in the working folder, then ladder.ld from the active project's
        // BinarySpecs. Returns false when a ladder name holds a character from
        // BatchUnsafeCharacters, or after build.bat is written when the active project has no
        // Device.BinarySpecs. A null name passes the character check, since the null-conditional
        // comparison yields false.
        if (ladderNames.Any(x => x?.IndexOfAny(BatchUnsafeCharacters) >= 0))
            return false;

        var sb = new StringBuilder();

        //code to be written/saved to build.bat

        sb.Append("\nSET macroPath=");
        // macroPath is the working folder holding the generated .c files and the final ladder.hnc.
        sb.Append(workingPath);

        sb.Append("\nSET appDataPath=");
        sb.Append(AppDataPath);

        sb.Append("\nSET IncludePath=");
        sb.Append(CompilerPath + "\\pic32\\include");

        // cmd variable names ignore case, so this replaces PATH for the rest of the batch; with
        // the CD below, the tool names resolve from CompilerPath.
        sb.Append("\nSET path=");
        sb.Append(CompilerPath);

        sb.Append("\nSET objPath=");
        sb.Append(workingPath + @"\obj");

        sb.Append("\nCD /d %path%");

        //Intialize build: Compiles Ladder into object file
        sb.Append("\nRD /S /Q \"%objPath%\"");
        // obj is wiped and recreated so objects and outputs from an earlier build cannot be
        // mistaken for this run's.
        sb.Append("\nmkdir \"%objPath%\"");
        // One compile step per ladder, each followed by an ERRORLEVEL check that jumps to :failed;
        // for a ladder named Main the step reads %macroPath%\Main.c and writes %objPath%\Main.o.
        foreach (var name in ladderNames)
        {
            sb.Append($"\npic32-gcc.exe -mprocessor=32MZ0512EFE100 -I \"%IncludePath%\" -x c -c \"%macroPath%\\{name}.c\" -o\"%objPath%\\{name}.o\"  -MMD -MF\"%objPath%\\{name}.d\" -D__DEBUG -g -O2 -fno-forward-propagate");
            sb.Append("\nIF %ERRORLEVEL% NEQ 0 GOTO failed");
        }

        //Build startup (debug)
        sb.Append("\npic32-gcc.exe -mprocessor=32MZ0512EFE100 -I \"%IncludePath%\" -c -MMD -MF\"%objPath%\\startup.d\" -D__DEBUG \"%appDataPath%\\startup.S\" -o\"%objPath%\\__jaldanix__startup.o\" -Wa,--defsym=__DEBUG=1");
        sb.Append("\nIF %ERRORLEVEL% NEQ 0 GOTO failed");

        // The shared CLadder.c runtime is compiled at -O1, while ladder files use -O2.
        sb.Append("\npic32-gcc.exe -mprocessor=32MZ0512EFE100 -I \"%IncludePath%\" -x c -c \"%appDataPath%\\CLadder.c\" -o\"%objPath%\\__jaldanix__cladder.o\" -MMD -MF\"%objPath%\\cladder.d\" -D__DEBUG -g -O1 -fno-forward-propagate");
        sb.Append("\nIF %ERRORLEVEL% NEQ 0 GOTO failed");

        //Link
        string escapedPaths = ladderNames.Select(x => $@"""%objPath%\{x}.o""").Aggregate((a, b) => a + " " + b);
        // escapedPaths joins the quoted object paths with spaces, e.g. "%objPath%\A.o"
        // "%objPath%\B.o"; Aggregate without a seed needs at least one ladder name and throws on
        // an empty list. The link writes ladder.map into the working folder and also searches that
        // folder as a library path.
        sb.Append($"\npic32-gcc.exe -mprocessor=32MZ0512EFE100 -I \"%IncludePath%\" {escapedPaths} \"%objPath%\\__jaldanix__startup.o\" \"%objPath%\\__jaldanix__cladder.o\" -o\"%objPath%\\ladder.elf\" -nostdlib \"libm.a\" -Wl,--library-path=\"%macroPath%\",--script=\"%appDataPath%\\elf32pic32mx.x.ld\",--defsym=__MPLAB_BUILD=1,--defsym=__MPLAB_DEBUG=1,-Map=\"%macroPath%\\ladder.map\"");
        sb.Append("\nIF %ERRORLEVEL% NEQ 0 GOTO failed");

        //Make hex
        sb.Append("\npic32-bin2hex.exe \"%objPath%\\ladder.elf\"");
        sb.Append("\nIF %ERRORLEVEL% NEQ 0 GOTO failed");

        //Make hnc
        sb.Append("\nhex2bin -e hnc \"%objPath%\\ladder.hex\"");
        sb.Append("\nIF %ERRORLEVEL% NEQ 0 GOTO failed");

        //Copy hnc
        sb.Append("\ncopy \"%objPATH%\\ladder.hnc\" \"%macroPath%\\ladder.hnc\"");


        // Reached once every checked step succeeded; %objPATH% in the copy above is the same
        // variable as %objPath% because cmd ignores case.
        sb.Append("\nEXIT(0)");

        sb.Append("\n:failed");
        // Exits with the level of the failing step, which CompileBinary treats as a failed build
        // when it is above zero.
        sb.Append("\nEXIT(%ERRORLEVEL%)");

        using (TextWriter writer = new StreamWriter(workingPath + "\\build.bat"))
        {
            writer.Write(sb);
            writer.Dispose();
        }
        // The builder is reused for the linker script.
        sb.Clear();

        // generate linker script
        var device = FileManager.ActiveProject?.Platform.BinarySpecs as Device.BinarySpecs;
        // Without Device.BinarySpecs no linker script is written, though build.bat already exists.
        if (device == null)
            return false;

        // Program memory starts 512 (0x200) bytes past the binary base and is 512 bytes shorter,
        // e.g. base 0x1000 with size 0x8000 gives ORIGIN 0x1200 and LENGTH 0x7E00. Values are
        // uppercase hex without a prefix; the script lines add 0x.
        string prgmMemOrigin = $"{device.binaryBaseAddr + 512u:X}";
        string dataMemOrigin = $"{device.binaryRamAddr:X}";
        string prgmMemSize = $"{device.binarySize - 512u:X}";
        string dataMemSize = $"{device.binaryRamSize:X}";

        sb.Append("\nMEMORY");
        sb.Append("\n{");
        sb.Append("\n\tkseg0_program_mem    (rx)  : ORIGIN = 0x" + prgmMemOrigin + ", LENGTH = 0x" + prgmMemSize);
        // The data length gets an extra 0 after 0x, which does not change its value.
        sb.Append("\n\tkseg1_data_mem       (w!x) : ORIGIN = 0x" + dataMemOrigin + ", LENGTH = 0x0" + dataMemSize);
        sb.Append("\n}");
        // startup is set to the program memory origin, the first address after the reserved 512
        // bytes.
        sb.Append("\n\nstartup = 0x" + prgmMemOrigin + ";");

        // ladder.ld lands in the working folder, which the link step passes as --library-path.
        using (TextWriter writer = new StreamWriter(workingPath + "\\ladder.ld"))
            writer.Write(sb);

        return true;
    }
    #endregion Private Static Methods

    #region Debugging

    /// <summary>
    /// Message helpers used across the compiler; each trims its text, and the two-argument ERROR
    /// formats as "[ address ]     message" with both parts trimmed.
    /// </summary>
    public static DebugMessage INFO(string message) => new()
    {
        Type = MessageType.INFO,
        MessageString = message.Trim()
    };

    public static DebugMessage ERROR(string message) => new()
    {
        Type = MessageType.ERROR,
        MessageString = message.Trim()
    };

    public static DebugMessage ERROR(string address, string message) => new()
    {
        Type = MessageType.ERROR,
        MessageString = $"[ {address.Trim()} ]     {message.Trim()}"
    };

    public static DebugMessage WARNING(string message) => new()
    {
        Type = MessageType.WARNING,
        MessageString = message.Trim(),
    };
    #endregion Debugging
    #region Random Functions
    //Checks for valid language keywords
    public static bool IsTelvoTixKeyword(string value)
    {
        // Trims, then looks for an exact match in LONKeywords: " REG " is a keyword, "reg" and
        // "REG1" are not.
        value = value.Trim();

        if (LONKeywords.Contains(value))
            return true;

        return false;
    }

    //Checks for unwanted characters
    public string CheckValidName(string name)
    {
        // Returns an empty string for an acceptable name and the first problem found otherwise,
        // checked in this order: empty, first character, forbidden characters, keyword. Characters
        // outside invalidCharacters, such as spaces or hyphens, are accepted after the first
        // position.
        if (string.IsNullOrEmpty(name))
            return "Name must have a value";
        // "_tank" and "2pump" pass this check; "-tank" fails here.
        if (!char.IsLetterOrDigit(name[0]) && name[0] != '_')
            return "Name must start with an alphanumeric character or underscore";
        var length = name.Length;

        for (int i = 0; i < length; i++)
        {
            // A letter or digit is never rejected; any other character is rejected only if it is
            // in invalidCharacters, e.g. "tank.level" fails on '.'.
            if (!char.IsLetterOrDigit(name[i]) && invalidCharacters.Contains(name[i]))
            {
                // Builds the character list for the message, each character followed by a space.
                string characterString = "";
                foreach (char c in invalidCharacters)
                    characterString += c + " ";

                return "Valid Names may only contain alphanumeric characters, and some special characters. Characters: (" + characterString + ") are not acceptable";
            }
        }
        // The keyword check gets the name as given, and IsTelvoTixKeyword trims it before
        // matching.
        if (IsTelvoTixKeyword(name))
            return "Cannot use a TelvoTix keyword as a name";

        return "";
    }
    #endregion Random Functions

    #region Fields and Properties
    //checks if only one instance has been created
    private static Compiler instance = new();
    #endregion Fields and Properties

    /// <summary>
    /// Base of the per-contact code generators: Create turns a Contact into the matching subclass
    /// with its addresses parsed and resolved, and CompileData then fills CompiledCode with a C
    /// expression (NO, NC, Compare) or a C statement (output kinds). RequiresState tells CRung that
    /// the code reads lastRungState.
    /// </summary>
    private abstract class CContact
    {
        public required Contact ContactData { get; init; }
        public string? CompiledCode { get; protected set; }
        public bool RequiresState { get; protected set; } = false;

        /// <summary>
        /// Returns true with a contact, or false with a message. Only the address slots listed in
        /// Contact.AddressSources for the type are read; each is parsed against the ladder's TagDB,
        /// validated, and, when it is a LogicalAddress, replaced by what ladderProgram.Resolve
        /// returns. The first failing step's message is returned.
        /// </summary>
        public static bool Create(Contact contactData, Project project, LadderProgram ladderProgram, [NotNullWhen(true)] out CContact? contact, [NotNullWhen(false)] out DebugMessage? errorMessage)
        {
            errorMessage = null;
            // A contact type with no entry in AddressSources is rejected before any parsing.
            if (!Contact.AddressSources.TryGetValue(contactData.ContactType, out var sources))
            {
                errorMessage = ERROR($"Contact Type {contactData.ContactType} is not valid!");
                contact = null;
                return false;
            }

            // Source 1 State
            ILadderSymbol? symbol1 = null;
            IReadable? readable1 = null;
            LogicalAddress? logical1 = null;
            // A math contact reads no source for Random, and no second source without a binary
            // operation.
            if (sources.Contains(AddressSource.Source1) && !(contactData.ContactType == ContactType.Math && contactData.MathUOP == (int)MathUnOp.Random))
            {
                // error1 is read through .Value, so a failed TryParse must supply a message.
                if (!LadderSymbol.TryParse(contactData.RawSource1, ladderProgram.TagDB, out symbol1, out var error1))
                {
                    errorMessage = ERROR("Source1 Error: " + error1.Value.MessageString);
                    contact = null;
                    return false;
                }

                // Validate writes errorMessage itself, so a failure here returns its message
                // unchanged.
                if (!symbol1.Validate(out errorMessage))
                {
                    contact = null;
                    return false;
                }

                // readable1 starts as the symbol itself when it is IReadable; a LogicalAddress
                // replaces it with the resolved address, so subclasses receive resolved addresses.
                readable1 = symbol1 as IReadable;
                logical1 = symbol1 as LogicalAddress;
                if (logical1 != null)
                {
                    readable1 = ladderProgram.Resolve(project, logical1, out var resolveError1);
                    if (resolveError1 != null)
                    {
                        contact = null;
                        errorMessage = resolveError1;
                        return false;
                    }
                }
            }

            // Source 2 State
            ILadderSymbol? symbol2 = null;
            IReadable? readable2 = null;
            LogicalAddress? logical2 = null;
            // The second source follows the same parse, validate and resolve steps; a Math contact
            // with no binary operation leaves it null.
            if (sources.Contains(AddressSource.Source2) && !(contactData.ContactType == ContactType.Math && contactData.MathBOP == (int)MathBinOp.NoBOP))
            {
                if (!LadderSymbol.TryParse(contactData.RawSource2, ladderProgram.TagDB, out symbol2, out var error2))
                {
                    errorMessage = ERROR("Source2 Error: " + error2.Value.MessageString);
                    contact = null;
                    return false;
                }

                if (!symbol2.Validate(out errorMessage))
                {
                    contact = null;
                    return false;
                }

                readable2 = symbol2 as IReadable;
                logical2 = symbol2 as LogicalAddress;
                if (logical2 != null)
                {
                    readable2 = ladderProgram.Resolve(project, logical2, out var resolveError2);
                    if (resolveError2 != null)
                    {
                        contact = null;
                        errorMessage = resolveError2;
                        return false;
                    }
                }
            }

            // Destination State
            ILadderSymbol? symbolDest = null;
            PhysicalAddress? writeableDest = null;
            LogicalAddress? logicalDest = null;
            // The destination must be a LogicalAddress of an output type; any other symbol parses
            // but leaves writeableDest null, which the factories needing a destination report as
            // invalid.
            if (sources.Contains(AddressSource.Destination))
            {
                if (!LadderSymbol.TryParse(contactData.RawDestination, ladderProgram.TagDB, out symbolDest, out var error3))
                {
                    errorMessage = ERROR("Destination Error: " + error3.Value.MessageString);
                    contact = null;
                    return false;
                }

                if (!symbolDest.Validate(out errorMessage))
                {
                    contact = null;
                    return false;
                }

                logicalDest = symbolDest as LogicalAddress;
                if (logicalDest != null)
                {
                    if (!logicalDest.OutputType)
                    {
                        errorMessage = ERROR("Destination Error: File Type is not a valid output type!");
                        contact = null;
                        return false;
                    }

                    writeableDest = ladderProgram.Resolve(project, logicalDest, out var resolveErrorDest);
                    if (resolveErrorDest != null)
                    {
                        contact = null;
                        errorMessage = resolveErrorDest;
                        return false;
                    }
                }
            }

            (CContact? contact, DebugMessage? error) result = contactData.ContactType switch
            {
                ContactType.Short => (new ShortContact() { ContactData = contactData }, null),
                ContactType.ShortOutput => (null, ERROR("Blank output contacts not allowed")),
                ContactType.NO => (NOContact.Create(contactData, readable1, out var error), error),
                ContactType.NC => (NCContact.Create(contactData, readable1, out var error), error),
                ContactType.Output => (OutputContact.Create(contactData, writeableDest, out var error), error),
                ContactType.Move => (MoveContact.Create(contactData, readable1, writeableDest, out var error), error),
                ContactType.MoveRange => (MoveRangeContact.Create(contactData, readable1, writeableDest, out var error), error),
                ContactType.Compare => (CompareContact.Create(contactData, readable1, readable2, out var error), error),
                ContactType.Math => (MathContact.Create(contactData, readable1, readable2, writeableDest, out var error), error),
                ContactType.Reset => (ResetContact.Create(contactData, writeableDest, out var error), error),
                ContactType.TC => (TCContact.Create(contactData, writeableDest, out var error), error),
                ContactType.SendMessage => (SendMessageContact.Create(contactData, readable1, logicalDest, ladderProgram, out var error), error),
                _ => (null, ERROR("Invalid Address Type")),
            };

            // The subclass factory returns null with its own message when addresses are missing; a
            // message already set by the checks above takes precedence over the factory's.
            contact = result.contact;
            if (errorMessage == null)
                errorMessage = result.error;

            // Success is judged by the contact alone, so a non-null contact passes even if a
            // message was set.
            return contact != null;
        }

        /// <summary>
        /// Fills CompiledCode on success; on failure returns false with a message, which callers
        /// record against the contact.
        /// </summary>
        [MemberNotNullWhen(true, nameof(CompiledCode))]
        public abstract bool CompileData([NotNullWhen(false)] out DebugMessage? errorString);
    }

    /// <summary>
    /// Stands for a plain wire: CompileData returns true with no code, and Short-type contacts are
    /// dropped from paths before compiling. It also stands in for contacts that failed to build, so
    /// path walking can continue.
    /// </summary>
    private class ShortContact : CContact
    {
        public override bool CompileData([NotNullWhen(false)] out DebugMessage? errorString)
        {
            errorString = null;
            return true;
        }
    }

    /// <summary>
    /// Normally-open input: the source must compile to a bool, and the code is its read expression,
    /// which FullPathCompile ANDs with the others on the path.
    /// </summary>
    private class NOContact : CContact
    {
        public required IReadable Source1Readable { get; init; }

        public override bool CompileData([NotNullWhen(false)] out DebugMessage? errorString)
        {
            errorString = null;

            if (Source1Readable.GetCompileType() != typeof(bool))
            {
                errorString = ERROR(ContactData.RawSource1, "The source address is an incompatible type");
                return false;
            }

            CompiledCode = Source1Readable.CompileRead();
            return true;
        }

        public static NOContact? Create(Contact contactData, IReadable? source, out DebugMessage? debugMessage)
        {
            if (source == null)
            {
                debugMessage = ERROR("Source Invalid");
                return null;
            }

            debugMessage = null;
            return new() { ContactData = contactData, Source1Readable = source };
        }
    }

    /// <summary>
    /// Normally-closed input: same checks as NOContact, with the read negated, e.g. a read of X
    /// becomes !X.
    /// </summary>
    private class NCContact : CContact
    {
        public required IReadable Source1Readable { get; init; }

        public override bool CompileData([NotNullWhen(false)] out DebugMessage? errorString)
        {
            errorString = null;

            if (Source1Readable.GetCompileType() != typeof(bool))
            {
                errorString = ERROR(ContactData.RawSource1, "The source address is an incompatible type");
                return false;
            }

            CompiledCode = "!" + Source1Readable.CompileRead();
            return true;
        }

        public static NCContact? Create(Contact contactData, IReadable? source, out DebugMessage? debugMessage)
        {
            if (source == null)
            {
                debugMessage = ERROR("Source Invalid");
                return null;
            }

            debugMessage = null;
            return new() { ContactData = contactData, Source1Readable = source };
        }
    }

    /// <summary>
    /// Output-column contact that writes a bool destination according to its OpCode. Edge opcodes
    /// compare rungState with lastRungState and set RequiresState, so CRung loads and stores that
    /// bit around the rung.
    /// </summary>
    private class OutputContact : CContact
    {
        public required PhysicalAddress DestAddr { get; init; }

        public override bool CompileData([NotNullWhen(false)] out DebugMessage? errorString)
        {
            errorString = null;

            if (DestAddr.GetCompileType() != typeof(bool))
            {
                errorString = ERROR(ContactData.RawDestination, "The destination address is an incompatible type");
                return false;
            }

            // An empty write for an empty value is taken as the sign of a read-only destination.
            if (DestAddr.CompileWrite("") == "")
            {
                errorString = ERROR(ContactData.RawDestination, "Cannot use ReadOnly contact as an Output");
                return false;
            }

            switch ((OpCode)ContactData.OpCode)
            {
                // A plain output follows the rung every scan; LATCH and UNLATCH write only while
                // the rung is true, so the value holds when it goes false.
                case OpCode.GENERIC_OUTPUT_OPCODE:
                    CompiledCode = DestAddr.CompileWrite("rungState");
                    break;
                case OpCode.LATCH_OPCODE:
                    CompiledCode = "if(rungState)\n\t\t" + DestAddr.CompileWrite("TRUE");
                    break;
                case OpCode.UNLATCH_OPCODE:
                    CompiledCode = "if(rungState)\n\t\t" + DestAddr.CompileWrite("FALSE");
                    break;
                case OpCode.PULSE_OPCODE:
                    // Pulse writes on every scan: true for the one scan where the rung turns on,
                    // false otherwise. CompiledCode is still null here, and += on a null string
                    // yields just the write.
                    RequiresState = true;
                    CompiledCode += DestAddr.CompileWrite("(rungState && !lastRungState)");
                    break;
                // LTT and LTF latch on a rising or falling rung edge; UTT and UTF unlatch on those
                // edges.
                case OpCode.LTT_OPCODE:
                    RequiresState = true;
                    CompiledCode = "if(rungState && !lastRungState)\n\t";
                    CompiledCode += DestAddr.CompileWrite("TRUE");
                    break;
                case OpCode.LTF_OPCODE:
                    RequiresState = true;
                    CompiledCode = "if(!rungState && lastRungState)\n\t";
                    CompiledCode += DestAddr.CompileWrite("TRUE");
                    break;
                case OpCode.UTT_OPCODE:
                    RequiresState = true;
                    CompiledCode = "if(rungState && !lastRungState)\n\t";
                    CompiledCode += DestAddr.CompileWrite("FALSE");
                    break;
                case OpCode.UTF_OPCODE:
                    RequiresState = true;
                    CompiledCode = "if(!rungState && lastRungState)\n\t";
                    CompiledCode += DestAddr.CompileWrite("FALSE");
                    break;
                // Toggle writes the negation of the destination's current read back to it on the
                // chosen edge.
                case OpCode.TOGGLE_RISING_OPCODE:
                    RequiresState = true;
                    CompiledCode = "if(rungState && !lastRungState)\n\t";
                    CompiledCode += DestAddr.CompileWrite("!" + DestAddr.CompileRead());
                    break;
                case OpCode.TOGGLE_FALLING_OPCODE:
                    RequiresState = true;
                    CompiledCode = "if(!rungState && lastRungState)\n\t";
                    CompiledCode += DestAddr.CompileWrite("!" + DestAddr.CompileRead());
                    break;
                // An unlisted opcode leaves CompiledCode null, so the line below turns it into a
                // lone ";".
                default:
                    break;
            }
            // One semicolon ends whichever statement the case built.
            CompiledCode += ";";

            return true;
        }

        public static OutputContact? Create(Contact contactData, PhysicalAddress? destAddress, out DebugMessage? debugMessage)
        {
            if (destAddress == null)
            {
                debugMessage = ERROR("Destination Invalid");
                return null;
            }

            debugMessage = null;
            return new() { ContactData = contactData, DestAddr = destAddress };
        }
    }

    /// <summary>
    /// Compare input: emits a parenthesised C comparison of two readable values, e.g. "(a &gt;=
    /// b)". Equality and inequality refuse float operands on either side; the ordering comparisons
    /// take any types.
    /// </summary>
    private class CompareContact : CContact
    {
        public required IReadable Source1Readable { get; init; }
        public required IReadable Source2Readable { get; init; }

        public static CompareContact? Create(Contact contactData, IReadable? source1, IReadable? source2, out DebugMessage? debugMessage)
        {
            if (source1 == null || source2 == null)
            {
                debugMessage = ERROR("Address Invalid");
                return null;
            }

            debugMessage = null;
            return new() { ContactData = contactData, Source1Readable = source1, Source2Readable = source2 };
        }

        public override bool CompileData([NotNullWhen(false)] out DebugMessage? errorString)
        {
            errorString = null;

            Type? source1Type = Source1Readable.GetCompileType();
            Type? source2Type = Source2Readable.GetCompileType();

            string opName = "";
            switch ((OpCode)ContactData.OpCode)
            {
                case OpCode.CompareEqualOpCode:
                    if (source1Type == typeof(float))
                    {
                        errorString = ERROR(ContactData.RawSource1, "The type float is invalid for equality comparisons");
                        return false;
                    }
                    if (source2Type == typeof(float))
                    {
                        errorString = ERROR(ContactData.RawSource2, "The type float is invalid for equality comparisons");
                        return false;
                    }
                    opName = "==";
                    break;
                case OpCode.CompareNotEqualOpCode:
                    if (source1Type == typeof(float))
                    {
                        errorString = ERROR(ContactData.RawSource1, "The type float is invalid for equality comparisons");
                        return false;
                    }
                    if (source2Type == typeof(float))
                    {
                        errorString = ERROR(ContactData.RawSource2, "The type float is invalid for equality comparisons");
                        return false;
                    }
                    opName = "!=";
                    break;
                case OpCode.CompareGreaterOpCode:
                    opName = ">";
                    break;
                case OpCode.CompareGreaterOrEqualOpCode:
                    opName = ">=";
                    break;
                case OpCode.CompareLessOpCode:
                    opName = "<";
                    break;
                case OpCode.CompareLessOrEqualOpCode:
                    opName = "<=";
                    break;
                default:
                    break;
            }

            CompiledCode = $"({Source1Readable.CompileRead()} {opName} {Source2Readable.CompileRead()})";
            return true;
        }
    }

    /// <summary>
    /// Timer/counter output: emits an UpdateTC call that runs every scan with the rung state, so
    /// the runtime sees both true and false scans.
    /// </summary>
    private class TCContact : CContact
    {
        public required PhysicalAddress DestAddr { get; init; }

        public static TCContact? Create(Contact contactData, PhysicalAddress? destAddress, out DebugMessage? debugMessage)
        {
            if (destAddress == null)
            {
                debugMessage = ERROR("Destination Invalid");
                return null;
            }

            debugMessage = null;
            return new() { ContactData = contactData, DestAddr = destAddress };
        }

        public override bool CompileData([NotNullWhen(false)] out DebugMessage? errorString)
        {
            errorString = null;
            var destType = DestAddr.GetCompileType();

            // A negative preset is rejected; zero is allowed.
            if (ContactData.TCPreset < 0)
            {
                errorString = ERROR("TC:" + ContactData.TCIndex, "Timer and counter preset values must be non-negative values");
                return false;
            }

            string opString = "0";
            // TCType is mapped to the C name passed to UpdateTC; an unlisted value leaves "0".
            switch ((EnumTCType)ContactData.TCType)
            {
                case EnumTCType.TON:
                    opString = "TMR_TON";
                    break;
                case EnumTCType.TOFF:
                    opString = "TMR_TOFF";
                    break;
                case EnumTCType.RTO:
                    opString = "RTO";
                    break;
                case EnumTCType.UP_CNT:
                    opString = "UP_CNT";
                    break;
                case EnumTCType.DN_CNT:
                    opString = "DN_CNT";
                    break;
            }

            // Only TC and TC_AC destinations are accepted; e.g. index 3, TON and preset 500 give
            // UpdateTC(inst, 3, TMR_TON, 500, rungState);.
            if (DestAddr.Type != FileType.TC && DestAddr.Type != FileType.TC_AC)
            {
                errorString = ERROR("TC:" + ContactData.TCIndex, "The destination address is an incompatible type");
                return false;
            }
            CompiledCode = "UpdateTC(inst, " + DestAddr.Index + ", " + opString + ", " + ContactData.TCPreset + ", rungState);";
            return true;
        }
    }

    /// <summary>
    /// Move output: copies the source read into the destination while the rung is true; no type
    /// check is made here, so C assignment rules decide any conversion.
    /// </summary>
    private class MoveContact : CContact
    {
        public required IReadable Source1Readable { get; init; }
        public required PhysicalAddress DestAddr { get; init; }

        public static MoveContact? Create(Contact contactData, IReadable? source, PhysicalAddress? destAddress, out DebugMessage? debugMessage)
        {
            if (source == null || destAddress == null)
            {
                debugMessage = ERROR("Address Invalid");
                return null;
            }

            debugMessage = null;
            return new() { ContactData = contactData, Source1Readable = source, DestAddr = destAddress };
        }

        public override bool CompileData([NotNullWhen(false)] out DebugMessage? errorString)
        {
            errorString = null;

            CompiledCode = "if(rungState)\n\t\t";
            CompiledCode += DestAddr.CompileWrite(Source1Readable.CompileRead()) + ";";

            return true;
        }
    }

    /// <summary>
    /// Block move output: needs a physical source and destination, both numeric, and calls
    /// MoveRange with each side's scope and start index plus ContactData.RangeSize.
    /// </summary>
    private class MoveRangeContact : CContact
    {
        public required PhysicalAddress Source1Addr { get; init; }
        public required PhysicalAddress DestAddr { get; init; }

        public static MoveRangeContact? Create(Contact contactData, IReadable? source, PhysicalAddress? destAddress, out DebugMessage? debugMessage)
        {
            // A source that is readable but not a PhysicalAddress, such as a literal, is rejected
            // here.
            var physAddr = source as PhysicalAddress;
            if (physAddr == null || destAddress == null)
            {
                debugMessage = ERROR("Address Invalid");
                return null;
            }

            debugMessage = null;
            return new() { ContactData = contactData, Source1Addr = physAddr, DestAddr = destAddress };
        }

        public override bool CompileData([NotNullWhen(false)] out DebugMessage? errorString)
        {
            errorString = null;
            var sourceType = Source1Addr.GetCompileType();
            var destType = DestAddr.GetCompileType();

            // A null compile type counts as non-numeric through ?? true.
            if (!sourceType?.IsNumeric() ?? true)
            {
                errorString = ERROR(ContactData.RawSource1, "The source address can only reference a numerical value");
                return false;
            }

            if (!destType?.IsNumeric() ?? true)
            {
                errorString = ERROR(ContactData.RawDestination, "The destination address can only reference a numerical value");
                return false;
            }

            CompiledCode = "if(rungState)\n\t\t";
            CompiledCode += $"MoveRange({Source1Addr.CompileScope()}, {Source1Addr.Index}, {DestAddr.CompileScope()}, {DestAddr.Index}, {ContactData.RangeSize});";
            return true;
        }
    }

    /// <summary>
    /// Reset output: only a plain TC destination is accepted, and ResetContact(inst, index) runs
    /// while the rung is true.
    /// </summary>
    private class ResetContact : CContact
    {
        public required PhysicalAddress DestAddr { get; init; }

        public static ResetContact? Create(Contact contactData, PhysicalAddress? destAddress, out DebugMessage? debugMessage)
        {
            if (destAddress == null)
            {
                debugMessage = ERROR("Destination Invalid");
                return null;
            }

            debugMessage = null;
            return new() { ContactData = contactData, DestAddr = destAddress };
        }

        public override bool CompileData([NotNullWhen(false)] out DebugMessage? errorString)
        {
            errorString = null;
            var destType = DestAddr.GetCompileType();

            if (DestAddr.Type != FileType.TC)
            {
                errorString = ERROR(ContactData.RawDestination, "Reset Contact requires a TC Address");
                return false;
            }

            CompiledCode = "if(rungState)\n\t\tResetContact(inst, " + DestAddr.Index + ");";
            return true;
        }
    }

    /// <summary>
    /// Message output: sends on the rising rung edge through a channel found by mapping the
    /// destination's index through the ladder's XLK IndexMap.
    /// </summary>
    private class SendMessageContact : CContact
    {
        public required PhysicalAddress Source1Addr { get; init; }
        public required byte Channel { get; init; }

        public static SendMessageContact? Create(Contact contactData, IReadable? source, LogicalAddress? destAddress, LadderProgram ladderProgram, out DebugMessage? debugMessage)
        {
            var physAddr = source as PhysicalAddress;
            // Fails when the source is not physical, the destination is missing, or the
            // destination index has no XLK channel mapping.
            if (physAddr == null || destAddress == null ||
                !ladderProgram.IndexMap.TryGetValue(FileType.XLK, out var destAddrToChanIndexLookup) ||
                !destAddrToChanIndexLookup.TryGetValue(destAddress.Index, out byte channel))
            {
                debugMessage = ERROR("Address Invalid");
                return null;
            }

            debugMessage = null;
            return new() { ContactData = contactData, Source1Addr = physAddr, Channel = channel };
        }

        public override bool CompileData([NotNullWhen(false)] out DebugMessage? errorString)
        {
            errorString = null;

            // Arg1 must name a MessageProtocol member; Enum.TryParse also accepts numeric text.
            if (!Enum.TryParse(ContactData.Arg1, out MessageProtocol protocol))
            {
                errorString = ERROR(ContactData.Arg1, "Protocol is unknown");
                return false;
            }

            // Marks the rung for state saving even when the protocol switch below writes no call.
            RequiresState = true;

            CompiledCode = $"if(rungState && !lastRungState)\n";
            switch (protocol)
            {
                case MessageProtocol.Interlock:
                    // Source1Addr.Type is an enum, so interpolation writes its member name, e.g.
                    // SendInterlock(inst, 2, BIN, 10, 4).
                    CompiledCode += $"\t\tSendInterlock(inst, {Channel}, {Source1Addr.Type}, {Source1Addr.Index}, {ContactData.RangeSize});";
                    break;
                case MessageProtocol.Smart3G:
                    // Only the protocol name is passed, as Proto_Smart3G; source and channel are
                    // not used.
                    CompiledCode += $"\t\tSendMessage(Proto_{protocol});";
                    break;
            }

            return true;
        }
    }

    /// <summary>
    /// Math output: builds an expression from an optional unary operation applied to source 1 alone
    /// or to a binary operation of both sources, and writes it to a numeric destination while the
    /// rung is true. Sources are null when Create skipped them.
    /// </summary>
    private class MathContact : CContact
    {
        public required IReadable? Source1Readable { get; init; }
        public required IReadable? Source2Readable { get; init; }
        public required PhysicalAddress DestAddr { get; init; }

        public static MathContact? Create(Contact contactData, IReadable? source1, IReadable? source2, PhysicalAddress? destAddress, out DebugMessage? debugMessage)
        {
            if(destAddress == null)
            {
                debugMessage = ERROR("Destination Invalid");
                return null;
            }

            debugMessage = null;
            return new() { ContactData = contactData, Source1Readable = source1, Source2Readable = source2, DestAddr = destAddress};
        }

        public override bool CompileData([NotNullWhen(false)] out DebugMessage? errorString)
        {
            errorString = null;

            // Types are null when a source is absent; the checks below use that to detect missing
            // arguments.
            Type? sourceType1 = Source1Readable?.GetCompileType();
            Type? sourceType2 = Source2Readable?.GetCompileType();
            Type? destType = DestAddr.GetCompileType();

            if(Source1Readable != null)
            {
                if (!sourceType1?.IsNumeric() ?? true)
                {
                    errorString = ERROR(ContactData.RawSource1, "The arg1 address can only reference a numerical value");
                    return false;
                }
            }
            if (Source2Readable != null)
            {
                if (!sourceType2?.IsNumeric() ?? true)
                {
                    errorString = ERROR(ContactData.RawSource2, "The arg2 address can only reference a numerical value");
                    return false;
                }
            }
            // Random takes no arguments and skips these presence checks.
            if (ContactData.MathUOP != (int)MathUnOp.Random)
            {
                if (ContactData.MathUOP != (int)MathUnOp.NoUOP && sourceType1 == null)
                {
                    errorString = ERROR("Unary Operation requires an argument");
                    return false;
                }
                if (ContactData.MathBOP != (int)MathBinOp.NoBOP)
                {
                    if (sourceType1 == null || sourceType2 == null)
                    {
                        errorString = ERROR("Binary Operation requires both arguments");
                        return false;
                    }
                }
                if (string.IsNullOrEmpty(ContactData.RawDestination))
                {
                    errorString = ERROR("Destination Field is required");
                    return false;
                }
            }
            // Only the raw text "0" in source 2 is checked, and only for Div and Mod.
            if (ContactData.RawSource2 == "0")
            {
                //eliminate divbybyzero
                if (ContactData.MathBOP == (int)MathBinOp.Div || ContactData.MathBOP == (int)MathBinOp.Mod)
                {
                    errorString = ERROR("Math contact division by 0 detected");
                    return false;
                }
            }
            // The destination must be numeric for every operation, Random included.
            if (!destType?.IsNumeric() ?? true)
            {
                errorString = ERROR(ContactData.RawDestination, "The destination address can only reference a numerical value");
                return false;
            }

            CompiledCode = "";

            // The unary part is a prefix, an operator or function name that the bracketed operand
            // below completes, e.g. Cosecant with operand a gives "1 / sin(a)".
            switch ((MathUnOp)ContactData.MathUOP)
            {
                case MathUnOp.Random:
                    // Returns early, with the destination write already wrapped around the
                    // expression.
                    CompiledCode = "if(rungState)\n\t\t" + DestAddr.CompileWrite("rand()") + ";";
                    return true;
                case MathUnOp.Negative:
                    CompiledCode += "-";
                    break;
                case MathUnOp.AbsoluteValue:
                    // The choice of fabs or abs follows the destination type, not the source
                    // types.
                    CompiledCode += destType == typeof(float) ? "fabs" : "abs";
                    break;
                case MathUnOp.SquareRoot:
                    CompiledCode += "sqrt";
                    break;
                case MathUnOp.BitInv:
                    CompiledCode += "~";
                    break;
                case MathUnOp.Sine:
                    CompiledCode += "sin";
                    break;
                case MathUnOp.Cosine:
                    CompiledCode += "cos";
                    break;
                case MathUnOp.Tangent:
                    CompiledCode += "tan";
                    break;
                case MathUnOp.Cosecant:
                    CompiledCode += "1 / sin";
                    break;
                case MathUnOp.Secant:
                    CompiledCode += "1 / cos";
                    break;
                case MathUnOp.Cotangent:
                    CompiledCode += "1 / tan";
                    break;
                case MathUnOp.CommonLog:
                    CompiledCode += "log10";
                    break;
                case MathUnOp.NaturalLog:
                    CompiledCode += "log";
                    break;
                default:
                    break;
            }

            // With no binary operation the operand is source 1 alone; otherwise both sources
            // combine inside one pair of brackets, e.g. Sine with Add of a and b gives "sin(a +
            // b)", and Pow gives "(pow(a, b))".
            if (Source1Readable != null)
            {
                if ((MathBinOp)ContactData.MathBOP == MathBinOp.NoBOP)
                    CompiledCode += "(" + Source1Readable.CompileRead() + ")";
                else if (Source2Readable != null)
                {
                    switch ((MathBinOp)ContactData.MathBOP)
                    {
                        case MathBinOp.Add:
                            CompiledCode += "(" + Source1Readable.CompileRead() + " + " + Source2Readable.CompileRead() + ")";
                            break;
                        case MathBinOp.Sub:
                            CompiledCode += "(" + Source1Readable.CompileRead() + " - " + Source2Readable.CompileRead() + ")";
                            break;
                        case MathBinOp.Mul:
                            CompiledCode += "(" + Source1Readable.CompileRead() + " * " + Source2Readable.CompileRead() + ")";
                            break;
                        case MathBinOp.Div:
                            CompiledCode += "(" + Source1Readable.CompileRead() + " / " + Source2Readable.CompileRead() + ")";
                            break;
                        case MathBinOp.Pow:
                            CompiledCode += "(pow(" + Source1Readable.CompileRead() + ", " + Source2Readable.CompileRead() + "))";
                            break;
                        case MathBinOp.Mod:
                            CompiledCode += "(" + Source1Readable.CompileRead() + " % " + Source2Readable.CompileRead() + ")";
                            break;
                        case MathBinOp.BitAND:
                            CompiledCode += "(" + Source1Readable.CompileRead() + " & " + Source2Readable.CompileRead() + ")";
                            break;
                        case MathBinOp.BitOR:
                            CompiledCode += "(" + Source1Readable.CompileRead() + " | " + Source2Readable.CompileRead() + ")";
                            break;
                        case MathBinOp.BitShiftLeft:
                            CompiledCode += "(" + Source1Readable.CompileRead() + " << " + Source2Readable.CompileRead() + ")";
                            break;
                        case MathBinOp.BitShiftRight:
                            CompiledCode += "(" + Source1Readable.CompileRead() + " >> " + Source2Readable.CompileRead() + ")";
                            break;
                        case MathBinOp.BitXOR:
                            CompiledCode += "(" + Source1Readable.CompileRead() + " ^ " + Source2Readable.CompileRead() + ")";
                            break;
                    }
                }
            }

            // Wraps the expression as the value written to the destination, guarded by rungState.
            CompiledCode = "if(rungState)\n\t\t" + DestAddr.CompileWrite(CompiledCode) + ";";
            return true;
        }
    }

    /// <summary>
    /// A non-persistent opaque representation of a ladder program which can be interpreted and compiled into C
    /// </summary>
    internal class CLadder
    {
        /// <summary>
        /// Project and ladder are kept for CRung, which passes them to CContact.Create for parsing
        /// and address resolution.
        /// </summary>
        public Project project;
        public LadderProgram ladderProgram;

        /// <summary>
        /// Position of the ladder in the library, used as the suffix of the generated function
        /// name.
        /// </summary>
        public int binaryIndex;

        public List<CRung> compiledRungs = [];
        public string compiledCode = "";

        /// <summary>
        /// Cleared by a failed rung or by AddDebugMessage with an ERROR; Interpret returns it.
        /// </summary>
        private bool interpretSuccess;

        public CLadder(Project project, LadderProgram ladderProgram, int binaryIndex)
        {
            //Save data
            this.project = project;
            this.ladderProgram = ladderProgram;
            this.binaryIndex = binaryIndex;
        }

        /// <summary>
        /// Builds the ladder's full C source into compiledCode: compiles each enabled rung, throws
        /// if any failed, then writes includes, a remap comment, placeholder offset defines and one
        /// function Ladder&lt;binaryIndex&gt; holding each rung's code in order. It appends to
        /// compiledCode and compiledRungs rather than replacing them.
        /// </summary>
        public bool Interpret()
        {
            interpretSuccess = true;
            // Bit numbering restarts for each ladder, also after a ladder that failed.
            CRung.rungStateCounter = 0;

            //<---Code Start Here--->
            foreach (var rung in ladderProgram.Rungs)
            {
                // Disabled rungs generate no code at all.
                if (!rung.Enabled)
                    continue;

                var compiledRung = new CRung(this, rung);

                // A failed rung is left out, but the loop continues so every rung's messages are
                // recorded before the throw.
                if (compiledRung.CompileError)
                {
                    interpretSuccess = false;
                    continue;
                }

                compiledRungs.Add(compiledRung);
            }

            // The exception reaches CompileLadders' catch, which prints it and marks the build
            // failed; ERROR messages added through AddDebugMessage also lead here through
            // interpretSuccess.
            if (!interpretSuccess)
                throw new Exception("At least one contact/rung failed to compile!");

            //Write Code
            compiledCode += "\n#include \"" + FileManager.AppDataPath + "\\CLadderTypes.h\"\n";

            // Headers are included by their full AppDataPath path, the folder the constructor
            // fills from CLadderFiles.
            compiledCode += "\n#include \"" + FileManager.AppDataPath + "\\CLadderAPI.h\"\n";

            compiledCode += "\n#include \"" + FileManager.AppDataPath + "\\CLadder.h\"\n";

            compiledCode += "\n";

            //Add files remap
            if (ladderProgram.IndexMap.Count > 0)
            {
                // The comment block is emitted only when at least one index maps to a different
                // slot; e.g. a BIN index 7 moved to 0 prints //BIN: 7->0.
                bool empty = true;
                string remap = "\n//These indexes have been remapped in order to save data memory:\n";
                foreach (var (type, dict) in ladderProgram.IndexMap)
                {
                    foreach (var (index, remapTo) in dict)
                    {
                        if (index == remapTo)
                            continue;

                        remap += $"//{type}: {index}->{remapTo}\n";
                        empty = false;
                    }
                }

                if (!empty)
                {
                    remap += "\n";
                    compiledCode += remap;
                }
            }

            // Create defines for accessing various addresses in additional libraries (like messaging which can use JALDANIX or ECAT)
            int placeholderCount = 0;
            // JALDANIX is always placed before ECAT; a protocol with no entry in PlaceholderCounts
            // gets no define and takes no slots.
            foreach (var slaveProtocol in new Device.SlaveProtocol[] { Device.SlaveProtocol.JALDANIX, Device.SlaveProtocol.ECAT })
            {
                if (ladderProgram.PlaceholderCounts.TryGetValue(slaveProtocol, out var requiredPlaceholdersCount))
                {
                    // Each protocol's placeholders start after the previous protocol's block plus
                    // one slot. For example, JALDANIX with 3 placeholders gets offset 0, and ECAT
                    // then starts at 4.
                    compiledCode += $"#define {slaveProtocol}Offset ({placeholderCount})\n";
                    placeholderCount += requiredPlaceholdersCount + 1;
                }
            }
            // More than 16 slots, separators included, aborts the ladder; e.g. 10 JALDANIX and 5
            // ECAT placeholders take 11 + 6 = 17.
            if (placeholderCount > 16)
            {
                interpretSuccess = false;
                throw new Exception($"Too many device placeholders in ladder {ladderProgram.Name}. ({placeholderCount}/{16})");
            }

            compiledCode += "\n";

            //Start of Ladder
            compiledCode += $"void Ladder{binaryIndex}(LadderInstance* inst)\n" + "{\n";
            // rungState and lastRungState are function locals that each rung's code overwrites
            // before use.
            compiledCode += "\tBOOL rungState = 0;\n";
            compiledCode += "\tBOOL lastRungState = 0;\n\n";

            compiledCode += "\tBOOL temp = 0;\n";

            //Rung Execution
            foreach (var rung in compiledRungs)
            {
                compiledCode += rung.compiledCode;
            }

            compiledCode += "}";

            return interpretSuccess;
        }

        /// <summary>
        /// Records a message at the rung and contact location of this ladder; the first message for
        /// a location is kept and later ones are dropped. An ERROR marks the ladder failed, so
        /// Interpret throws after its rung loop.
        /// </summary>
        public void AddDebugMessage(DebugMessage debugMessage, Contact? contact = null, Rung? rung = null)
        {
            DebugLocation debugLocation = new(ladderProgram, rung, contact);

            if (ladderProgram.DebugMessages.ContainsKey(debugLocation))
                return;

            ladderProgram.DebugMessages[debugLocation] = debugMessage;

            if (debugMessage.Type == MessageType.ERROR)
                interpretSuccess = false;
        }

    }

    /// <summary>
    /// A non-persistent opaque representation of a rung which is interpreted and compiled into C
    /// </summary>
    internal class CRung
    {
        /// <summary>
        /// Next free bit in the instance's 64-bit lastRungStates mask; each rung that saves its
        /// state takes one bit, and Interpret resets it per ladder.
        /// </summary>
        public static int rungStateCounter = 0;

        public CLadder compiledLadder;
        public bool CompileError { get; private set; }
        /// <summary>
        /// Starts true and turns false when any enabled input contact is not a Short;
        /// FullPathCompile then skips path walking and returns "1".
        /// </summary>
        public bool AllShortInputs { get; private set; } = true;

        public Contact[] Contacts => rungData.Contacts;
        public Rung rungData;

        public int RungNumber => rungData.RungNumber;

        public string compiledCode = "";
        /// <summary>
        /// Set for one-shot rungs or when an output contact needs lastRungState.
        /// </summary>
        private bool saveLastRungState;
        /// <summary>
        /// entryPoints are the contacts at position 1 on level 1, where every input path starts;
        /// pathList holds each found path; outputList holds compiled output contacts in rung order.
        /// </summary>
        private List<Contact> entryPoints = [];
        private List<List<CContact>> pathList = [];
        private List<CContact> outputList = [];

        /// <summary>
        /// Compiles the output column first, then the input paths, and only then writes the rung's
        /// C: a comment, inst-&gt;CurrentRung, rungState from the ORed paths, optional
        /// lastRungState handling, the outputs and the state store. A contact error leaves
        /// compiledCode empty and CompileError set.
        /// </summary>
        public CRung(CLadder compiledLadder, Rung rung)
        {
            rungData = rung;
            this.compiledLadder = compiledLadder;

            saveLastRungState = rung.OneShot;

            // Entry points are collected before the Enabled check, so a disabled position-1
            // contact still starts a path; FullPathCompile drops disabled contacts from paths
            // after creating them.
            foreach (Contact contact in rung.Contacts)
            {
                //Get Entry Points
                if (contact.Position == 1 && contact.PointALevel == 1)
                    entryPoints.Add(contact);

                if (!contact.Enabled)
                    continue;

                // Output contacts are built and compiled right away; inputs only update
                // AllShortInputs here and are compiled later along their paths.
                if (contact.Position == OUTPUT_CONTACT_POS)
                {
                    if (!CContact.Create(contact, compiledLadder.project, compiledLadder.ladderProgram, out var cContact, out var error1))
                    {
                        compiledLadder.AddDebugMessage(error1.Value, contact, rungData);
                        CompileError = true;
                    }
                    else if (!cContact.CompileData(out var error2))
                    {
                        compiledLadder.AddDebugMessage(error2.Value, contact, rungData);
                        compiledCode = "";
                        CompileError = true;
                    }
                    else
                    {
                        // Any output needing edge detection makes the whole rung load and store
                        // its state bit.
                        if (cContact.RequiresState)
                            SaveLastRungState();

                        outputList.Add(cContact);
                    }
                }
                else if (contact.ContactType != ContactType.Short)
                    AllShortInputs = false;
            }

            // The path expression is built even after an output error, so input errors get
            // reported too; the rung then stops with no code.
            var rungScope = FullPathCompile();
            if (CompileError)
                return;

            compiledCode += "\n";

            compiledCode += $"\t//Rung {rung.RungNumber}{(string.IsNullOrEmpty(rung.Comment) ? "" : ": " + rung.Comment)}\n";
            compiledCode += $"\tinst->CurrentRung = {rung.RungNumber};\n";
            // An empty path string falls back to "1", an always-true rung.
            compiledCode += $"\trungState = {(string.IsNullOrEmpty(rungScope) ? "1" : rungScope)};\n";

            if (saveLastRungState)
            {
                // Bits 0 to 63 are valid; a 65th stateful rung records an error that fails the
                // ladder.
                if (rungStateCounter > 63)
                    compiledLadder.AddDebugMessage(ERROR("The number of one-shot rungs and rungs with pulse/LTT/LTF outputs cannot exceed 64"));
                // E.g. with rungStateCounter 2 this reads bit 2: ((inst->lastRungStates & (1ULL <<
                // 2)) != 0).
                compiledCode += $"\tlastRungState = ((inst->lastRungStates & (1ULL << {rungStateCounter})) != 0);\n";
            }

            // A one-shot rung runs its outputs only on the scan where rungState turns true.
            if (rung.OneShot)
                compiledCode += "\tif(rungState && !lastRungState)\n\t{\n";

            foreach(var contact in outputList)
            {
                compiledCode += $"\t{contact.CompiledCode}\n";
            }

            if (rung.OneShot)
                compiledCode += "\t\t}\n";

            // The bit is written back after the outputs, so edge checks in this rung compare
            // against the previous scan; the counter then moves on so the next stateful rung gets
            // its own bit.
            if (saveLastRungState)
            {
                compiledCode += $"\tinst->lastRungStates = (rungState) ? (inst->lastRungStates | (1ULL << {rungStateCounter})) : (inst->lastRungStates & ~(1ULL << {rungStateCounter}));\n";
                rungStateCounter++;
            }

            compiledCode += "\n";
        }

        public void SaveLastRungState()
        {
            saveLastRungState = true;
        }

        /// <summary>
        /// Returns the rung condition as C: each path is an AND of its contacts' code, and the
        /// paths are ORed. Returns "1" when every input is a Short or some path has only shorts or
        /// disabled contacts, and "" after a creation error.
        /// </summary>
        private string FullPathCompile()
        {
            if (AllShortInputs)
                return "1";

            foreach (var entryPoint in entryPoints)
            {
                // A contact that cannot be created is reported and replaced by a ShortContact, so
                // the walk goes on and finds later errors in the same rung.
                if (CContact.Create(entryPoint, compiledLadder.project, compiledLadder.ladderProgram, out var contact, out var error))
                    ContinueOnPath(this, [contact], ref pathList);
                else
                {
                    compiledLadder.AddDebugMessage(error.Value, entryPoint, rungData);
                    CompileError = true;
                    ContinueOnPath(this, [new ShortContact() { ContactData = entryPoint }], ref pathList);
                }

            }

            if (CompileError)
                return "";

            // Shorts and disabled contacts are removed from each path, walking backwards so
            // removals do not shift items not yet visited.
            foreach (var (index, path) in pathList.Select((path, index) => (index, path)))
            {
                bool isShort = true;

                for (int i = path.Count - 1; i >= 0; i--)
                {
                    if (!path[i].ContactData.Enabled || path[i].ContactData.ContactType == ContactType.Short)
                        path.Remove(path[i]);
                    else
                        isShort = false;
                }

                // An emptied path is a straight wire from the left rail, so the OR of all paths is
                // true; the rung becomes "1" and only that path is kept.
                if(isShort)
                {
                    pathList.Clear();
                    pathList.Add(path);
                    return "1";
                }
            }

            // Compile errors are recorded for every contact, not just the first; the expression is
            // still assembled, but the constructor discards it.
            foreach (var path in pathList)
            {
                foreach (var cContact in path)
                {
                    if (!cContact.CompileData(out var error))
                    {
                        compiledLadder.AddDebugMessage(error.Value, cContact.ContactData, rungData);
                        CompileError = true;
                    }
                }
            }

            string fullPath = "";

            // E.g. paths [A, B] and [C] give "(A && B)", then a newline, a tab and "|| (C)".
            for (int i = 0; i < pathList.Count; i++)
            {
                fullPath += "(";

                for (int j = 0; j < pathList[i].Count; j++)
                {
                    fullPath += pathList[i][j].CompiledCode;

                    if (j != pathList[i].Count - 1)
                        fullPath += " && ";
                }

                fullPath += ")";

                if (i != pathList.Count - 1)
                    fullPath += " \n\t|| ";
            }

            return fullPath;
        }

        /// <summary>
        /// Depth-first walk that extends currentPath to the right one column at a time and adds
        /// each completed path to pathList. A contact continues the path when it sits in the next
        /// position and its PointALevel equals the PointBLevel of the path's last contact. Each
        /// pass of the loop advances at most one column, so MAX_LEVEL_CONTACTS bounds the walk.
        /// </summary>
        private static void ContinueOnPath(CRung rung, List<CContact> currentPath, ref List<List<CContact>> pathList)
        {
            for (int i = currentPath.Last().ContactData.Position; i < MAX_LEVEL_CONTACTS; i++)
            {
                // curPos and curLevel stay fixed for this pass, while the path's last contact can
                // change during the foreach below.
                int curPos = currentPath.Last().ContactData.Position;
                int curLevel = currentPath.Last().ContactData.PointBLevel;
                bool endBranch = false;

                foreach (Contact cont in rung.Contacts)
                {
                    // Matches only contacts in the next column whose left end joins the current
                    // right end; the output column is never part of a path.
                    if (cont.Position > curPos && cont.Position != OUTPUT_CONTACT_POS && cont.PointALevel == curLevel && cont.Position == curPos + 1)
                    {
                        // After the first match is appended, the path's last contact is already in
                        // this next column, so any further match in the same pass is a parallel
                        // branch.
                        if (cont.Position == currentPath.Last().ContactData.Position)
                        {
                            endBranch = true;
                        }

                        if (!CContact.Create(cont, rung.compiledLadder.project, rung.compiledLadder.ladderProgram, out var contact, out var error))
                        {
                            rung.compiledLadder.AddDebugMessage(error.Value, cont, rung.rungData);
                            rung.CompileError = true;
                            contact = new ShortContact() { ContactData = cont };
                        }

                        // The first match extends the current path in place.
                        if (!endBranch)
                        {
                            currentPath.Add(contact);
                        }
                        else
                        {
                            // A branch copies the path, swaps its last contact for this one and
                            // walks the copy separately; e.g. with A at 1 and both B and C at 2,
                            // the copy [A, C] is walked while this path continues as [A, B].
                            List<CContact> newPath = new(currentPath);

                            newPath.Remove(newPath.Last());
                            newPath.Add(contact);

                            ContinueOnPath(rung, newPath, ref pathList);
                            endBranch = false;
                        }

                    }
                }
            }

            // Each call adds its own path once, after walking as far as it can.
            pathList.Add(currentPath);
        }

    }

}
