/*
 * Turns each ladder program of a project into a C function and builds all of them with the
 * pic32-gcc toolchain into one binary image and a per-ladder file-count table. CompileLadders
 * drives the run. CompileStart resets messages. For every ladder, a CLadder builds a CRung per
 * enabled rung, each CRung builds CContact objects for its outputs and input paths, and the joined
 * code is written to a .c file. Errors travel as strings whose first character marks their type:
 * CLadder.AddDebugMessage stores them on the ladder, and a '!' fails it, while a contact error
 * also throws to abort that ladder. Only when every ladder interpreted cleanly does CompileBinary
 * write and run build.bat, after which CompileEnd prints all messages and the timing.
 */
using Device;
using Device.Panel;
using Studio;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Debugger = Studio.Debugger;

namespace Ladder
{
    //Compiles ladder programs to C and builds them into a MIPS32 binary for PIC32MZ microcontrollers.
    public class Compiler
    {
        /// <summary>
        /// Upper bound of the column scan in ContinueOnPath; a path is extended one column per pass
        /// while the pass index stays below 6.
        /// </summary>
        public const int MAX_LEVEL_CONTACTS = 6;

        /// <summary>
        /// Column that holds output contacts; CRung sends contacts at this position to its output
        /// list and ContinueOnPath never adds them to an input path. OUTPUT_POS below has the same
        /// value.
        /// </summary>
        public const int OUTPUT_CONTACT_POS = 6;

        public const char VARIABLE_INDEX = '*';

        public const string GLOBAL_SCOPE = "G";

        public const int OUTPUT_POS = OUTPUT_CONTACT_POS;

        public virtual int MAX_ARGUMENTS
        {
            get
            {
                return 20;
            }
        }

        /// <summary>
        /// Compiled form of one LadderProgram: owns the CRung list, the generated C text and the
        /// success flag that AddDebugMessage clears on any '!' message. Interpret appends to
        /// compiledCode, so it is meant to run once per instance.
        /// </summary>
        internal class CLadder
        {
            public Project project;
            public LadderProgram ladderProgram;

            /// <summary>
            /// Only enabled rungs, in the order the program lists them; their code is concatenated
            /// in this order.
            /// </summary>
            public List<CRung> compiledRungs = new List<CRung>();
            /// <summary>
            /// Becomes the numeric suffix of the generated C function, e.g. 2 gives
            /// Ladder2(LadderInstance* inst).
            /// </summary>
            public int binaryIndex;
            public string compiledCode = "";
            /// <summary>
            /// Set true at the start of Interpret and cleared only by an error message, so warnings
            /// do not fail the ladder.
            /// </summary>
            private bool interpretSuccess = false;

            public CLadder(Project project, LadderProgram ladderProgram, int binaryIndex)
            {
                this.project = project;
                this.ladderProgram = ladderProgram;
                this.binaryIndex = binaryIndex;
            }

            /// <summary>
            /// Builds every enabled rung first, then emits the function header and appends each
            /// rung's code. A CContact error thrown inside a rung leaves this method as an
            /// exception, so the caller has to catch it. Errors that only reach AddDebugMessage
            /// make it return false instead.
            /// </summary>
            public bool Interpret()
            {
                interpretSuccess = true;
                foreach (Rung rung in ladderProgram.Rungs)
                {
                    if (rung.Enabled)
                    {
                        var cRung = new CRung(this, rung);
                        compiledRungs.Add(cRung);
                    }
                }
                // rungStateCounter is static and gives each edge-tracking rung one bit; resetting
                // it once this ladder's rungs exist lets the next CLadder start numbering its bits
                // at 0.
                CRung.rungStateCounter = 0;
                // The headers are included by absolute path under FileManager.AppDataPath, the
                // folder the Compiler constructor fills from CLadderFiles.
                compiledCode += "\n#include \"" + FileManager.AppDataPath + "\\CLadderTypes.h\"\n";
                compiledCode += "\n#include \"" + FileManager.AppDataPath + "\\CLadderAPI.h\"\n";
                compiledCode += "\n#include \"" + FileManager.AppDataPath + "\\CLadder.h\"\n\n";
                compiledCode += $"void Ladder{binaryIndex}(LadderInstance* inst)\n{{\n";
                // rungState holds the current rung's condition and lastRungState the stored value
                // read back for edge detection; every rung in the function reuses both locals.
                compiledCode += "	" + "BOOL rungState = 0;\n";
                compiledCode += "	" + "BOOL lastRungState = 0;\n";
                compiledCode += "\n";
                foreach (CRung rung in compiledRungs)
                {
                    compiledCode += rung.compiledCode;
                }
                compiledCode +=
                    "}";

                return interpretSuccess;
            }

            /// <summary>
            /// The first character of messageBody is the type marker ('!' from ERROR, '#' from
            /// WARNING) and is cast to CompileMsg; the rest is the visible text. For example "![ R1
            /// ]     bad" becomes type '!' with text "[ R1 ]     bad". An empty messageBody throws
            /// on the index.
            /// </summary>
            public void AddDebugMessage(string messageBody, Contact? contact = null, Rung? rung = null)
            {
                char messageType = messageBody[0];
                messageBody = messageBody.Substring(1);
                DebugLocator message = new DebugLocator((CompileMsg)messageType, messageBody, contact, rung, ladderProgram);
                ladderProgram.debugMessages.Add(message);
                // Only errors fail the ladder; the message is stored either way so CompileEnd can
                // print it.
                if (messageType == '!')
                {
                    interpretSuccess = false;
                }
            }
        }

        /// <summary>
        /// Holds the C expression or statement for one contact. The constructor compiles at once;
        /// on failure it logs the message against this contact and rung and throws, so any CContact
        /// that exists is compiled.
        /// </summary>
        internal class CContact
        {
            public CLadder CompiledLadder;
            public CRung parentRung;
            public LadderProgram ladderProgram;
            public Contact contactData;
            public string compiledCode;
            private bool compiled = false;

            public Project Project => CompiledLadder.project;

            public bool IsCompiled => compiled;

            /// <summary>
            /// Compiles the value returned by Copy with its type forced to Short_Contact; the
            /// Short_Contact case emits no code, so the result adds nothing to a path condition.
            /// </summary>
            public static CContact SetAsShort(CRung rung, Contact contactData)
            {
                Contact shortContact = contactData.Copy();
                shortContact.ContactType = (byte)EnumContactType.Short_Contact;
                return new CContact(rung, shortContact);
            }

            public CContact(CRung rung, Contact contactData)
            {
                this.contactData = contactData;
                parentRung = rung;
                CompiledLadder = rung.compiledLadder;
                ladderProgram = CompiledLadder.ladderProgram;
                string result = "";
                compiledCode = "";

                // InterpretData returns null on success and an error string otherwise; it writes
                // compiledCode itself.
                result = InterpretData();
                if (!string.IsNullOrEmpty(result))
                {
                    rung.compiledLadder.AddDebugMessage(result, contactData, rung.rungData);
                    // Clears any partial code written before the failing check, e.g. the Blank
                    // Output text set by Short_Output_Contact.
                    compiledCode = "";
                    // Throwing aborts the enclosing CRung and CLadder construction; CompileLadders
                    // catches it and marks the build failed.
                    throw new Exception(result);
                }
                compiled = true;
            }

            public override string ToString()
            {
                return compiledCode;
            }

            /// <summary>
            /// Resolves the three raw address fields, validates them, looks up their C types and
            /// then switches on the contact type to produce compiledCode. Each case checks only the
            /// fields it uses, usually in the order presence, validation message, then type. The
            /// first failing check returns its message, so the user sees one error per contact.
            /// Returns null on success.
            /// </summary>
            public string InterpretData()
            {
                TagDB tagDB = ladderProgram.TagDB;
                // tag name replacement
                if (Address.TryParse(contactData.RawSource1, tagDB, out var source1Addr) && source1Addr is FileAddress faSource1)
                {
                    // Only sources that parse as FileAddress are resolved against the project;
                    // other Address kinds are used as parsed. Each case treats a null address as
                    // invalid.
                    source1Addr = ladderProgram.Resolve(Project, faSource1);
                }

                if (Address.TryParse(contactData.RawSource2, tagDB, out var source2Addr) && source2Addr is FileAddress faSource2)
                {
                    source2Addr = ladderProgram.Resolve(Project, faSource2);
                }

                // The destination is parsed as FileAddress directly, so any destination the parser
                // accepts is resolved.
                if (FileAddress.TryParse(contactData.RawDestination, tagDB, out var destAddr))
                {
                    destAddr = ladderProgram.Resolve(Project, destAddr);
                }

                // address validation
                string? source1Message = null;
                string? source2Message = null;
                string? destMessage = null;
                // Validation runs for every parsed address, but a message only matters when the
                // selected case uses that field; a null or empty message means valid.
                source1Addr?.Validate(out source1Message);
                source2Addr?.Validate(out source2Message);
                destAddr?.Validate(out destMessage);

                // compile type
                Type? source1CType = null;
                Type? source2CType = null;
                Type? destCType = null;
                // The C type drives the checks below: bool for contacts and coils, a numeric type
                // for compare, move and math.
                source1CType = source1Addr?.GetCompileType();
                source2CType = source2Addr?.GetCompileType();
                destCType = destAddr?.GetCompileType();
                switch ((EnumContactType)contactData.ContactType)
                {
                    // Emits no code; FullPathCompile strips short contacts from paths before
                    // joining them.
                    case EnumContactType.Short_Contact:
                        {
                            break;
                        }
                    case EnumContactType.Short_Output_Contact:
                        {
                            // An output column left blank is a compile error; the constructor
                            // clears the text set here once the error returns.
                            compiledCode = "{}//Blank Output";
                            return Compiler.ERROR("Blank output contact detected!");
                        }
                    case EnumContactType.NO_Contact:
                        {
                            if (source1Addr is null)
                            {
                                return Compiler.ERROR("Source1 Invalid!");
                            }
                            if (!string.IsNullOrEmpty(source1Message))
                            {
                                return source1Message;
                            }
                            if (source1CType != typeof(bool))
                            {
                                return Compiler.ERROR(contactData.RawSource1, "The source address is an incompatible type");
                            }
                            // CompileRead gives the C read expression for the bit; the NC case
                            // below prefixes the same text with '!'.
                            compiledCode = source1Addr.CompileRead();
                            break;
                        }
                    case EnumContactType.NC_Contact:
                        {
                            if (source1Addr is null)
                            {
                                return Compiler.ERROR("Source1 Invalid!");
                            }
                            if (!string.IsNullOrEmpty(source1Message))
                            {
                                return source1Message;
                            }
                            if (source1CType != typeof(bool))
                            {
                                return Compiler.ERROR(contactData.RawSource1, "The source address is an incompatible type");
                            }
                            compiledCode = "!" + source1Addr.CompileRead();
                            break;
                        }
                    case EnumContactType.Output_Contact:
                        {
                            if (destAddr is null)
                            {
                                return Compiler.ERROR("Dest Invalid!");
                            }
                            if (!string.IsNullOrEmpty(destMessage))
                            {
                                return destMessage;
                            }
                            if (destCType != typeof(bool))
                            {
                                return Compiler.ERROR(contactData.RawDestination, "The destination address is an incompatible type");
                            }
                            // A write with an empty value that comes back as empty text is how
                            // this code detects a read-only destination.
                            if (destAddr.CompileWrite("").Equals(""))
                            {
                                return Compiler.ERROR(contactData.RawDestination, "Cannot use ReadOnly contact as an Output");
                            }
                            // GENERIC copies rungState into the coil, LATCH and UNLATCH only act
                            // while the rung is true, and PULSE, LTT and LTF compare rungState
                            // with lastRungState, which is why they call SaveLastRungState.
                            switch ((OpCode)contactData.OpCode)
                            {
                                case OpCode.GENERIC_OUTPUT_OPCODE:
                                    compiledCode = destAddr.CompileWrite("rungState");
                                    break;
                                case OpCode.LATCH_OPCODE:
                                    compiledCode = "if(rungState)\n" +
                                        "		" + destAddr.CompileWrite("TRUE"); ;
                                    break;
                                case OpCode.UNLATCH_OPCODE:
                                    compiledCode = "if(rungState)\n" +
                                        "		" + destAddr.CompileWrite("FALSE");
                                    break;
                                case OpCode.PULSE_OPCODE:
                                    // Outputs are built inside the CRung constructor before it
                                    // tests saveLastRungState, so this call comes in time for the
                                    // rung to load and store its bit. With rungState 1 and
                                    // lastRungState 0 the coil gets 1 for that one scan.
                                    parentRung.SaveLastRungState();
                                    compiledCode = destAddr.CompileWrite("(rungState && !lastRungState)");
                                    break;
                                case OpCode.LTT_OPCODE:
                                    parentRung.SaveLastRungState();
                                    compiledCode = "if(rungState && !lastRungState)\n\t";
                                    compiledCode += destAddr.CompileWrite("TRUE");
                                    break;
                                // Falling edge: the write happens on the scan where rungState is 0
                                // and lastRungState is 1.
                                case OpCode.LTF_OPCODE:
                                    parentRung.SaveLastRungState();
                                    compiledCode = "if(!rungState && lastRungState)\n\t";
                                    compiledCode += destAddr.CompileWrite("TRUE");
                                    break;
                                // Leaves compiledCode empty, so this output compiles to a lone
                                // ';'; an opcode with no case behaves the same.
                                case OpCode.FIRST_SCAN_OPCODE:
                                    break;
                            }
                            // Terminates every branch above; LATCH ends up as "if(rungState)"
                            // followed by the TRUE write and this semicolon.
                            compiledCode += ";";
                            break;
                        }
                    case EnumContactType.Compare_Contact:
                        {
                            if (source1Addr is null)
                            {
                                return Compiler.ERROR("Source1 Invalid!");
                            }
                            if (source2Addr is null)
                            {
                                return Compiler.ERROR("Source2 Invalid!");
                            }
                            if (!string.IsNullOrEmpty(source1Message))
                            {
                                return source1Message;
                            }
                            if (!string.IsNullOrEmpty(source2Message))
                            {
                                return source2Message;
                            }
                            // Both operands must resolve to a numeric C type; a null type means
                            // the address had no compile type.
                            if (source1CType is null || !source1CType.IsNumeric())
                            {
                                return Compiler.ERROR(contactData.RawSource1, "The arg1 address can only reference a numerical value");
                            }
                            if (source2CType is null || !source2CType.IsNumeric())
                            {
                                return Compiler.ERROR(contactData.RawSource2, "The arg2 address can only reference a numerical value");
                            }
                            string sign = "";
                            switch ((OpCode)contactData.OpCode)
                            {
                                case OpCode.CompareEqualOpCode:
                                    // Equality and inequality reject float on either side,
                                    // checking source1 first; ordering comparisons accept float.
                                    // An integer source1 with a float source2 fails here and
                                    // reports RawSource2.
                                    if (source1CType == typeof(float))
                                    {
                                        return Compiler.ERROR(contactData.RawSource1, "The type float is invalid for equality comparisons");
                                    }
                                    else if (source2CType == typeof(float))
                                    {
                                        return Compiler.ERROR(contactData.RawSource2, "The type float is invalid for equality comparisons");
                                    }
                                    sign = "==";
                                    break;
                                case OpCode.CompareNotEqualOpCode:
                                    if (source1CType == typeof(float))
                                    {
                                        return Compiler.ERROR(contactData.RawSource1, "The type float is invalid for equality comparisons");
                                    }
                                    else if (source2CType == typeof(float))
                                    {
                                        return Compiler.ERROR(contactData.RawSource2, "The type float is invalid for equality comparisons");
                                    }
                                    sign = "!=";
                                    break;
                                case OpCode.CompareGreaterOpCode:
                                    sign = ">";
                                    break;
                                case OpCode.CompareGreaterOrEqualOpCode:
                                    sign = ">=";
                                    break;
                                case OpCode.CompareLessOpCode:
                                    sign = "<";
                                    break;
                                case OpCode.CompareLessOrEqualOpCode:
                                    sign = "<=";
                                    break;
                            }
                            // Produces a parenthesised C comparison such as "(a >= b)", where a
                            // and b are the CompileRead texts; an opcode with no case leaves sign
                            // empty.
                            compiledCode = $"({source1Addr.CompileRead()} {sign} {source2Addr.CompileRead()})";
                            break;
                        }
                    case EnumContactType.TC_Contact:
                        {
                            if (destAddr is null)
                            {
                                return Compiler.ERROR("Dest Invalid!");
                            }
                            // Scans every rung and contact of the ladder, disabled ones included,
                            // for another TC contact with the same TCIndex; any such duplicate
                            // fails this contact.
                            foreach (Rung rung in parentRung.compiledLadder.ladderProgram.Rungs)
                            {
                                foreach (Contact contact in rung.Contacts)
                                {
                                    if (contact != contactData && contact.ContactType == (byte)EnumContactType.TC_Contact && contact.TCIndex == this.contactData.TCIndex)
                                    {
                                        return Compiler.ERROR("CNT:" + this.contactData.TCIndex.ToString(), "Multiple Timer/Counter Commands with same ID are not allowed");
                                    }
                                }
                            }
                            // A preset of 0 is accepted; only negative presets fail.
                            if (this.contactData.TCPreset < 0)
                            {
                                return Compiler.ERROR("TC:" + this.contactData.TCIndex.ToString(), "Timer and counter preset values must be non-negative values");
                            }
                            // The names are C identifiers the generated code must find in the
                            // included headers; an unlisted TCType emits the literal 0.
                            string tcType = "0";
                            switch ((EnumTCType)this.contactData.TCType)
                            {
                                case EnumTCType.TON:
                                    tcType = "TMR_TON";
                                    break;
                                case EnumTCType.TOFF:
                                    tcType = "TMR_TOFF";
                                    break;
                                case EnumTCType.RTO:
                                    tcType = "RTO";
                                    break;
                                case EnumTCType.UP_CNT:
                                    tcType = "UP_CNT";
                                    break;
                                case EnumTCType.DN_CNT:
                                    tcType = "DN_CNT";
                                    break;
                            }
                            if (!string.IsNullOrEmpty(destMessage))
                            {
                                return destMessage;
                            }
                            // Both TC and TC_AC files are accepted here, while Reset_Contact below
                            // accepts TC only.
                            if (destAddr.Type != FileType.TC && destAddr.Type != FileType.TC_AC)
                            {
                                return Compiler.ERROR("TC:" + this.contactData.TCIndex.ToString(), "The destination address is an incompatible type");
                            }
                            // Destination index 5, TON and preset 1000 emit "UpdateTC(inst, 5,
                            // TMR_TON, 1000, rungState);". The call is made every scan with the
                            // current rungState, not only while the rung is true.
                            this.compiledCode = "UpdateTC(inst, " + destAddr.Index.ToString() + ", " + (string)tcType + ", " + this.contactData.TCPreset.ToString() + ", rungState);"; ;
                            break;
                        }
                    case EnumContactType.Move_Contact:
                        {
                            if (source1Addr is null)
                            {
                                return Compiler.ERROR("Source1 Invalid!");
                            }
                            if (destAddr is null)
                            {
                                return Compiler.ERROR("Dest Invalid!");
                            }
                            if (!string.IsNullOrEmpty(source1Message))
                            {
                                return source1Message;
                            }
                            if (!string.IsNullOrEmpty(destMessage))
                            {
                                return destMessage;
                            }
                            // Both sides only need to be numeric; no match between the two numeric
                            // types is checked.
                            if (source1CType is null || !source1CType.IsNumeric())
                            {
                                return Compiler.ERROR(contactData.RawSource1, "The source address can only reference a numerical value");
                            }
                            if (destCType is null || !destCType.IsNumeric())
                            {
                                return Compiler.ERROR(contactData.RawDestination, "The destination address can only reference a numerical value");
                            }
                            // The copy runs only while the rung is true; when false the
                            // destination keeps its value.
                            this.compiledCode = "if(rungState)\n" +
                            "		";
                            this.compiledCode += destAddr.CompileWrite(source1Addr.CompileRead()) + ";";
                            break;
                        }
                    case EnumContactType.Reset_Contact:
                        {
                            if (destAddr is null)
                            {
                                return Compiler.ERROR("Dest Invalid!");
                            }
                            if (!string.IsNullOrEmpty(destMessage))
                            {
                                return destMessage;
                            }
                            if (destAddr.Type != FileType.TC)
                            {
                                return Compiler.ERROR(contactData.RawDestination, "Reset Contact requires a TC Address");
                            }
                            // Emits ResetContact(inst, index) guarded by rungState, with the index
                            // taken from the TC destination.
                            this.compiledCode = "if(rungState)\n" +
                            "		" + "ResetContact(inst, " + destAddr.Index.ToString() + ");";
                            break;
                        }
                    case EnumContactType.Math_Contact:
                        {
                            // Random is the only unary operation allowed without source1, and
                            // NoBOP the only binary setting allowed without source2.
                            if (source1Addr is null && contactData.MathUOP != (byte)MathUnOp.Random)
                            {
                                return Compiler.ERROR("Source1 Invalid!");
                            }
                            if (source2Addr is null && contactData.MathBOP != (byte)MathBinOp.NoBOP)
                            {
                                return Compiler.ERROR("Source2 Invalid!");
                            }
                            if (destAddr is null)
                            {
                                return Compiler.ERROR("Dest Invalid!");
                            }
                            // Validation and type checks run only for fields that hold text, so a
                            // blank source2 under NoBOP is not inspected.
                            if (!string.IsNullOrEmpty(contactData.RawSource1))
                            {
                                if (!string.IsNullOrEmpty(source1Message))
                                {
                                    return source1Message;
                                }
                                if (source1CType is null || !source1CType.IsNumeric())
                                {
                                    return Compiler.ERROR(contactData.RawSource1, "The arg1 address can only reference a numerical value");
                                }
                            }
                            if (!string.IsNullOrEmpty(contactData.RawSource2))
                            {
                                if (!string.IsNullOrEmpty(source2Message))
                                {
                                    return source2Message;
                                }
                                if (source2CType is null || !source2CType.IsNumeric())
                                {
                                    return Compiler.ERROR(contactData.RawSource2, "The arg2 address can only reference a numerical value");
                                }
                            }
                            // Random takes no arguments, so the argument and destination field
                            // checks are skipped for it.
                            if (contactData.MathUOP != (byte)MathUnOp.Random)
                            {
                                if (contactData.MathUOP != (byte)MathUnOp.NoUOP && source1CType == null)
                                {
                                    return Compiler.ERROR("Unary Operation requires an argument");
                                }
                                if (contactData.MathBOP != (byte)MathBinOp.NoBOP)
                                {
                                    if (source1CType == null || source2CType == null)
                                    {
                                        return Compiler.ERROR("Binary Operation requires both arguments");
                                    }
                                }
                                if (string.IsNullOrEmpty(contactData.RawDestination))
                                {
                                    return Compiler.ERROR("Destination Field is required");
                                }
                            }
                            // This compares the raw text, so it catches a source2 typed as exactly
                            // "0" together with Div or Mod.
                            if (contactData.RawSource2 == "0")
                            {
                                if (contactData.MathBOP == (byte)MathBinOp.Div || contactData.MathBOP == (byte)MathBinOp.Mod)
                                {
                                    return Compiler.ERROR("Math contact division by 0 detected");
                                }
                            }
                            if (!string.IsNullOrEmpty(destMessage))
                            {
                                return destMessage;
                            }
                            // abs versus fabs below is chosen from this destination type, not from
                            // the source types.
                            if (destCType is null || !destCType.IsNumeric())
                            {
                                return Compiler.ERROR(contactData.RawDestination, "The destination address can only reference a numerical value");
                            }
                            this.compiledCode = "";
                            // The unary switch writes a prefix and the binary switch appends a
                            // parenthesised operand, so the prefix applies to the whole binary
                            // result. Sine with Add gives "sin(a + b)", Cosecant with NoBOP gives
                            // "1 / sin(a)", and Negative with Mul gives "-(a * b)".
                            switch ((MathUnOp)contactData.MathUOP)
                            {
                                // The return skips the operand switch below, so the
                                // destination is written with "rand()" alone.
                                case MathUnOp.Random:
                                    this.compiledCode = "if(rungState)\n" + "		" + destAddr.CompileWrite("rand()") + ";";
                                    return null;
                                case MathUnOp.Negative:
                                    this.compiledCode += "-";
                                    break;
                                case MathUnOp.AbsoluteValue:
                                    this.compiledCode += (destCType == typeof(float)) ? "fabs" : "abs";
                                    break;
                                case MathUnOp.SquareRoot:
                                    this.compiledCode += $"sqrt";
                                    break;
                                case MathUnOp.BitInv:
                                    this.compiledCode += $"~";
                                    break;
                                case MathUnOp.Sine:
                                    this.compiledCode += $"sin";
                                    break;
                                case MathUnOp.Cosine:
                                    this.compiledCode += $"cos";
                                    break;
                                case MathUnOp.Tangent:
                                    this.compiledCode += $"tan";
                                    break;
                                case MathUnOp.Cosecant:
                                    this.compiledCode += $"1 / sin";
                                    break;
                                case MathUnOp.Secant:
                                    this.compiledCode += $"1 / cos";
                                    break;
                                case MathUnOp.Cotangent:
                                    this.compiledCode += $"1 / tan";
                                    break;
                                case MathUnOp.CommonLog:
                                    this.compiledCode += $"log10";
                                    break;
                                case MathUnOp.NaturalLog:
                                    this.compiledCode += $"log";
                                    break;
                                case MathUnOp.NoUOP:
                                    break;
                            }
                            // Every case wraps its result in parentheses, which turns the unary
                            // prefixes into function calls and applies '-' and '~' to the whole
                            // value.
                            switch ((MathBinOp)contactData.MathBOP)
                            {
                                case MathBinOp.NoBOP:
                                    // NoBOP uses source1 alone, so with NoUOP as well the contact
                                    // becomes a plain copy of source1 under the rung condition.
                                    this.compiledCode += $"({source1Addr.CompileRead()})";
                                    break;
                                case MathBinOp.Add:
                                    this.compiledCode += $"({source1Addr.CompileRead()} + {source2Addr.CompileRead()})";
                                    break;
                                case MathBinOp.Sub:
                                    this.compiledCode += $"({source1Addr.CompileRead()} - {source2Addr.CompileRead()})";
                                    break;
                                case MathBinOp.Mul:
                                    this.compiledCode += $"({source1Addr.CompileRead()} * {source2Addr.CompileRead()})";
                                    break;
                                case MathBinOp.Div:
                                    this.compiledCode += $"({source1Addr.CompileRead()} / {source2Addr.CompileRead()})";
                                    break;
                                case MathBinOp.Pow:
                                    this.compiledCode += $"(pow({source1Addr.CompileRead()}, {source2Addr.CompileRead()}))";
                                    break;
                                case MathBinOp.Mod:
                                    this.compiledCode += $"({source1Addr.CompileRead()} % {source2Addr.CompileRead()})";
                                    break;
                                case MathBinOp.BitAND:
                                    this.compiledCode += $"({source1Addr.CompileRead()} & {source2Addr.CompileRead()})";
                                    break;
                                case MathBinOp.BitOR:
                                    this.compiledCode += $"({source1Addr.CompileRead()} | {source2Addr.CompileRead()})";
                                    break;
                                case MathBinOp.BitShiftLeft:
                                    this.compiledCode += $"({source1Addr.CompileRead()} << {source2Addr.CompileRead()})";
                                    break;
                                case MathBinOp.BitShiftRight:
                                    this.compiledCode += $"({source1Addr.CompileRead()} >> {source2Addr.CompileRead()})";
                                    break;
                                case MathBinOp.BitXOR:
                                    this.compiledCode += $"({source1Addr.CompileRead()} ^ {source2Addr.CompileRead()})";
                                    break;
                            }
                            // The expression built so far is passed to CompileWrite and the write
                            // is guarded by rungState.
                            this.compiledCode = "if(rungState)\n" +
                            "		" + destAddr.CompileWrite(compiledCode) + ";"; ;
                            break;
                        }
                    case EnumContactType.SendMessage_Contact:
                        {
                            // Arg1 must parse as MessageProtocol; the emitted identifier is Proto_
                            // followed by protocol.ToString().
                            if (!Enum.TryParse(contactData.Arg1, out MessageProtocol protocol))
                            {
                                return Compiler.ERROR(contactData.Arg1, "Protocol is unknown");
                            }
                            // The message is sent once, on the rising edge of the rung, so the
                            // rung must keep its last state.
                            this.parentRung.SaveLastRungState();
                            this.compiledCode = "if(rungState && !lastRungState)\n" +
                            "		";
                            this.compiledCode += $"SendMessage(Proto_" + protocol.ToString() + ");";
                            break;
                        }
                    // Any ContactType value without a case is a compile error.
                    default:
                        {
                            return Compiler.ERROR("Unknown Contact type");
                        }
                }
                return null;
            }
        }

        /// <summary>
        /// Compiles one rung inside its constructor: builds the outputs, derives the condition from
        /// the input paths and emits the rung's C block. A CRung is therefore complete once
        /// constructed, or the constructor has thrown.
        /// </summary>
        internal class CRung
        {
            // One-shot rungs as well as pulse, LTT and LTF outputs need the previous rung state. Each such rung
            // gets one bit of inst->lastRungStates, so at most 64 of them are allowed per ladder. Rungs without
            // a one-shot or one of these outputs are not affected. Custom logic that needs lastRungState for a
            // specific rung should call SaveLastRungState, otherwise lastRungState is not kept between rungs.
            public static int rungStateCounter = 0;

            public CLadder compiledLadder;
            public Rung rungData;

            private bool saveLastRungState = false;
            private bool compiled = false;
            public bool Compiled => compiled;
            public Contact[] Contacts => rungData.Contacts;
            public int RungNumber => rungData.RungNumber;

            /// <summary>
            /// Filled by the constructor; CLadder.Interpret appends it to the ladder function.
            /// </summary>
            public string compiledCode = "";
            /// <summary>
            /// Contacts in column 1 whose PointALevel is 1, enabled or not; each starts one branch
            /// in FullPathCompile.
            /// </summary>
            private List<Contact> entryPoints = new List<Contact> { };
            /// <summary>
            /// Each inner list is one series branch whose contacts are ANDed; the branches are
            /// ORed.
            /// </summary>
            private List<List<CContact>> pathList = new List<List<CContact>> { };
            /// <summary>
            /// Enabled contacts at OUTPUT_POS, compiled before the flag check so their
            /// SaveLastRungState calls take effect.
            /// </summary>
            private List<CContact> outputList = new List<CContact> { };
            /// <summary>
            /// Stays true while every enabled input contact is a Short_Contact; FullPathCompile
            /// then returns "1" without building paths.
            /// </summary>
            private bool allShortInputs = true;


            public CRung(CLadder compiledLadder, Rung rung)
            {
                rungData = rung;
                this.compiledLadder = compiledLadder;
                // A one-shot rung always needs its previous state; contacts can turn the flag on
                // later through SaveLastRungState.
                saveLastRungState = rung.OneShot;
                string compiledRungCondition;

                foreach (Contact contact in rung.Contacts)
                {
                    if (contact.Position == 1 && contact.PointALevel == 1)
                    {
                        entryPoints.Add(contact);
                    }
                    if (contact.Enabled)
                    {
                        // Outputs are skipped for allShortInputs, so a rung with only outputs and
                        // short inputs counts as all short.
                        if (contact.Position == OUTPUT_POS)
                        {
                            outputList.Add(new CContact(this, contact));
                            continue;
                        }
                        if (contact.ContactType != (byte)(EnumContactType.Short_Contact))
                        {
                            allShortInputs = false;
                        }
                    }
                }

                // Path contacts are built here, and they can also call SaveLastRungState before
                // saveLastRungState is tested below.
                compiledRungCondition = FullPathCompile();
                compiledCode += "\n";
                compiledCode += $"	//Rung {rung.RungNumber}{(string.IsNullOrEmpty(rung.Comment) ? "" : ": " + rung.Comment)}\n";
                compiledCode += $"	inst->CurrentRung = {rung.RungNumber};\n";
                // An empty condition, which FullPathCompile returns when there are no entry
                // points, becomes 1, so the rung is always true.
                compiledCode += $"	rungState = {(string.IsNullOrEmpty(compiledRungCondition) ? "1" : compiledRungCondition)};\n";
                if (saveLastRungState)
                {
                    // Bits are numbered 0 to 63 in a 64-bit mask; a 65th edge-tracking rung adds
                    // an error that fails the ladder, and the code below is still appended.
                    if (rungStateCounter > 63)
                    {
                        compiledLadder.AddDebugMessage(Compiler.ERROR("The number of one-shot rungs and rungs with pulse/LTT/LTF outputs cannot exceed 64"));
                    }
                    // Reads this rung's bit from the previous scan; with counter 3 the mask is
                    // 1ULL << 3, i.e. 8.
                    compiledCode += "	lastRungState = ((inst->lastRungStates & (1ULL << " + rungStateCounter.ToString() + ")) != 0);\n";
                }
                // One-shot rungs run their outputs only on the scan where the condition turns
                // true; inside the block the outputs still see rungState itself.
                if (rung.OneShot)
                {
                    compiledCode += "	" + "if(rungState && !lastRungState)\n	{\n";
                }
                foreach (CContact output in outputList)
                {
                    compiledCode += "	" + output.compiledCode + "\n";
                }
                if (rung.OneShot)
                {
                    compiledCode += "		" + "}\n";
                }
                if (saveLastRungState)
                {
                    // Stores the current rungState into the same bit after the outputs ran, so the
                    // next scan reads it as lastRungState; only then is the counter advanced for
                    // the next such rung.
                    compiledCode += "	" + "inst->lastRungStates = (rungState) ? (inst->lastRungStates | (1ULL << " + rungStateCounter.ToString() + ")) : (inst->lastRungStates & ~(1ULL << " + rungStateCounter.ToString() + "));\n";
                    rungStateCounter++;
                }
                compiledCode += "\n";
            }

            /// <summary>
            /// Called by contacts that compare against lastRungState; it only has an effect while
            /// the constructor has not yet reached the saveLastRungState check.
            /// </summary>
            public void SaveLastRungState()
            {
                saveLastRungState = true;
            }

            // Each contact with PointALevel = 1 and position 1 defines the start of a segment in a new branch of the rung
            private string FullPathCompile()
            {
                // With every enabled input short, the rung is unconditionally true and no input
                // contact is compiled.
                if (allShortInputs)
                {
                    return "1";
                }
                // Each entry contact seeds one path; ContinueOnPath extends it column by column
                // and adds it, and any forks, to pathList.
                foreach (Contact contact in entryPoints)
                {
                    List<CContact> newPath = new List<CContact> { };
                    newPath.Add(new CContact(this, contact));
                    ContinueOnPath(this, newPath, ref pathList);
                }
                // check if any path is equivalent to TRUE, i.e. always on
                foreach (List<CContact> path in pathList)
                {
                    bool truePath = true;
                    // Walks backwards so Remove does not shift elements still to be visited;
                    // disabled and short contacts are dropped. A path left empty had only such
                    // contacts, so truePath stays true.
                    for (int i = path.Count - 1; i >= 0; i--)
                    {
                        if (!path[i].contactData.Enabled || path[i].contactData.ContactType == (byte)EnumContactType.Short_Contact)
                        {
                            path.Remove(path[i]);
                            continue;
                        }
                        truePath = false;
                    }
                    // One all-short branch makes the OR true, so the other branches are discarded
                    // and the condition is the constant 1.
                    if (truePath)
                    {
                        pathList.Clear();
                        pathList.Add(path);
                        return "1";
                    }
                }
                // Joins contacts in a path with && and paths with ||; paths [A, B] and [C] give
                // "(A && B)", a line break, then "|| (C)".
                string compiledCondition = "";
                for (int i = 0; i < pathList.Count; i++)
                {
                    compiledCondition += "(";
                    for (int ii = 0; ii < pathList[i].Count; ii++)
                    {
                        compiledCondition += pathList[i][ii].compiledCode;
                        if (ii != pathList[i].Count - 1)
                        {
                            compiledCondition += " && ";
                        }
                    }
                    compiledCondition += ")";
                    if (i != pathList.Count - 1)
                    {
                        compiledCondition += " \n	|| ";
                    }
                }

                return compiledCondition;
            }

            /// <summary>
            /// Follows a path to the right: a contact joins when it sits in the next column and its
            /// PointALevel equals the PointBLevel of the path's current last contact. The finished
            /// path is added to pathList; forked copies are followed recursively and add
            /// themselves.
            /// </summary>
            private static void ContinueOnPath(CRung rung, List<CContact> currentPath, ref List<List<CContact>> pathList)
            {
                // Runs MAX_LEVEL_CONTACTS minus the starting position times; each pass can extend
                // the path by one column, so a path starting at column 1 gets five passes and can
                // reach column 5.
                for (int i = currentPath.Last().contactData.Position; i < MAX_LEVEL_CONTACTS; i++)
                {
                    // Position and level are captured once per pass, so every contact in this
                    // inner scan is compared against the same column and level.
                    int currentPathPosition = currentPath.Last().contactData.Position;
                    int currentPathLevel = currentPath.Last().contactData.PointBLevel;
                    bool identicalPosition = false;

                    foreach (Contact contact in rung.Contacts)
                    {
                        if (contact.Position > currentPathPosition)
                        {
                            if (contact.Position != OUTPUT_POS)
                            {
                                if (contact.PointALevel == currentPathLevel && contact.Position == currentPathPosition + 1)
                                {
                                    if (contact.Position == currentPath.Last().contactData.Position)
                                    {
                                        identicalPosition = true;
                                    }
                                    // When identicalPosition is set, a copy of the path gets this
                                    // contact in place of its last one and is followed
                                    // recursively, leaving currentPath unchanged.
                                    if (!identicalPosition)
                                    {
                                        currentPath.Add(new CContact(rung, contact));
                                    }
                                    else
                                    {
                                        List<CContact> newPath = new List<CContact>(currentPath);
                                        newPath.Remove(newPath.Last());
                                        newPath.Add(new CContact(rung, contact));
                                        ContinueOnPath(rung, newPath, ref pathList);
                                        identicalPosition = false;
                                    }
                                }
                            }
                        }
                    }
                }
                // The path is recorded only after all passes, so pathList receives it in its
                // extended form.
                pathList.Add(currentPath);
            }

        }
        /// <summary>
        /// The single Compiler, created by the static field initializer below.
        /// </summary>
        public static Compiler Instance => instance;
        /// <summary>
        /// Reserved words that CheckValidName rejects as names.
        /// </summary>
        public static string[] LONKeywords = new string[]
        {
            "REG",
            "FLT",
            "BIN",
            "TMR",
            "CNT",
            "GREG",
            "GFLT",
            "GBIN",
            "CW",
            "IN",
            "OUT",
            "IPRM",
            "OPRM",
            "INEX",
            "OUTEX",
            "AC",
            "PR",
            "DN",
            "TM",
            "EN"
        };
        /// <summary>
        /// Folder of the running executable; the toolchain and CLadderFiles live under its Compiler
        /// subfolder.
        /// </summary>
        public static string ExecutablePath => Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
        public static string AppDataPath => FileManager.AppDataPath;
        public static string CompilerPath => ExecutablePath + @"\Compiler";
        /// <summary>
        /// Ladder currently being interpreted by CompileLadders; a finally resets it to null after
        /// each ladder, so it is null outside that pass.
        /// </summary>
        public static LadderProgram? CompileTarget { get; private set; }

        /// <summary>
        /// Characters CheckValidName rejects anywhere in a name.
        /// </summary>
        private char[] invalidCharacters = {'/', '?', ':', '&', '\\', '*', '\"', '<', '>', '|', '#', '%', '.', '[', ']' };
        /// <summary>
        /// Initialised when the class is first used; instance is still null while the constructor
        /// runs, so its guard passes exactly once.
        /// </summary>
        static private Compiler instance = new Compiler();
        private PerformanceCounter compileCounter = new PerformanceCounter();

        private Compiler()
        {
            // Any later construction attempt throws; the constructor is private, so only this
            // class could try.
            if (instance != null)
            {
                throw new Exception("only one instance of the MelsaVio compiler can be created");
            }

            // Creates AppDataPath if absent, then copies each file of CompilerPath\CLadderFiles
            // into it, overwriting earlier copies; the generated #include lines and build.bat read
            // files from AppDataPath. Nothing is copied when the folder is missing.
            Directory.CreateDirectory(AppDataPath);
            // put all files in appdata path
            if (Directory.Exists(CompilerPath + @"\CLadderFiles"))
            {
                foreach (var file in Directory.GetFiles(CompilerPath + @"\CLadderFiles"))
                {
                    File.Copy(file, Path.Combine(AppDataPath, Path.GetFileName(file)), true);
                }
            }
        }

        /// <summary>
        /// Resets every ladder's message list, saves its open editor page (the one stored under key
        /// ""), clears the build output, prints the start line, pins the output window open and
        /// starts the timer. CompileEnd is the counterpart that unpins the window.
        /// </summary>
        private void CompileStart(Project project)
        {
            foreach (LadderProgram ladder in project.LadderLibrary.AllLadders)
            {
                ladder.debugMessages ??= new List<DebugLocator>();
                ladder.debugMessages.Clear();
                if (LadderView.DisplayedDocuments.TryGetValue(ladder.Name, out var contentPages)
                    && contentPages.TryGetValue("", out var ladderView))
                {
                    ladderView.Save();
                }
                // ClearBuild is called once per ladder inside this loop.
                Debugger.ClearBuild();
            }
            Debugger.WriteLine($"\nBuild Started ({DateTime.Now.ToString()}) ...");
            OutputWindow.Instance.LockOpen = true;
            OutputWindow.Instance.Display();
            compileCounter.Start();
        }

        /// <summary>
        /// Prints every stored message of every ladder, then the overall result from
        /// LadderLibrary.Compiled and the elapsed time; the finally releases the output window even
        /// if printing throws.
        /// </summary>
        private void CompileEnd(Project project)
        {
            try
            {
                foreach (LadderProgram ladder in project.LadderLibrary.AllLadders)
                {
                    foreach (var debugMessage in ladder.debugMessages)
                    {
                        Debugger.WriteError(debugMessage);
                        Debugger.WriteLine(debugMessage.ToString());
                    }
                }
                if (project.LadderLibrary.Compiled)
                {
                    Debugger.WriteLine("Build Success.");
                }
                else
                {
                    Debugger.WriteLine("Build Error.");
                }
                compileCounter.Stop();
                Debugger.WriteLine("Time: " + compileCounter.DurationMilliseconds);
            }
            finally
            {
                OutputWindow.Instance.LockOpen = false;
            }
        }

        /// <summary>
        /// Interprets each ladder into WorkingPath\&lt;name&gt;.c, builds one binary from all of
        /// them and fills LadderLibrary.BinaryConfig with per-ladder file counts. A ladder that
        /// fails to interpret does not stop the others, so every ladder's messages are collected,
        /// but the binary step runs only if all succeeded. A missing ladder, an ID of 0xFF or too
        /// much RAM returns false at once, and the outer finally still runs CompileEnd. Returns
        /// true only when the toolchain exited with 0.
        /// </summary>
        public bool CompileLadders(Project project)
        {
            bool successfull = true;
            List<string> compiledLadderNames = new List<string>();
            try
            {
                CompileStart(project);
                // The library enumerates as (binaryIndex, ladder) pairs; binaryIndex names the
                // generated C function.
                foreach (var (binaryIndex, ladder) in project.LadderLibrary)
                {
                    try
                    {
                        if (ladder is null)
                        {
                            IDE.NotifyUser(NotifyType.COMPILE_FAILED, new Exception("Ladder Program not found."));
                            return false;
                        }
                        CompileTarget = ladder;
                        // An ID of 0xFF stops the build without a notification.
                        if (project.LadderLibrary.GetID(ladder.Name) == 0xFF)
                        {
                            return false;
                        }
                        // Addresses are refreshed before the RAM check, which compares the
                        // ladder's file RAM with the platform's per-instance RAM size.
                        ladder.UpdateAddresses(project);
                        long useableRamSize = Platform.Current.SyncedProperties.instanceRamSize;
                        if (ladder.GetTotalFileRAM() > useableRamSize)
                        {
                            IDE.NotifyUser(NotifyType.COMPILE_FAILED, new Exception("RAM Usage over allowable limit. Consider lowering file indexes within the ladder program."));
                            return false;
                        }
                        // Cleared before interpreting, so a ladder that fails to interpret stays
                        // marked not compiled.
                        ladder.Compiled = false;
                        CLadder cLadder = new CLadder(project, ladder, binaryIndex);

                        string compiledLadderPath = FileManager.WorkingPath + "\\" + ladder.Name + ".c";
                        // The name is recorded before interpretation, but any failed ladder skips
                        // the binary step, so build.bat only ever lists ladders whose .c was
                        // written.
                        compiledLadderNames.Add(ladder.Name);
                        try
                        {
                            // The .c file is written only for a ladder that interpreted without
                            // errors; a thrown contact error lands in the catch below.
                            if (cLadder.Interpret())
                            {
                                using (TextWriter writer = new StreamWriter(compiledLadderPath))
                                {
                                    writer.Write(cLadder.compiledCode);
                                }
                            }
                            else
                            {
                                successfull = false;
                            }
                        }
                        catch (Exception e)
                        {
                            // The exception text goes only to the console; for a contact error the
                            // message shown to the user was already stored by AddDebugMessage
                            // before the throw.
                            Console.WriteLine(e);
                            successfull = false;
                        }
                    }
                    finally
                    {
                        // Also runs on the early returns above.
                        CompileTarget = null;
                    }
                }
                // Any failed ladder ends the build here, before the toolchain runs; CompileEnd
                // still prints the collected messages.
                if (!successfull)
                {
                    project.LadderLibrary.Compiled = false;
                    return false;
                }

                List<string> CompileLogMessages = new List<string>();
                // Exit code 0 means success; the toolchain log lines gathered by CompileBinary are
                // printed right after.
                successfull = CompileBinary(compiledLadderNames, CompileLogMessages) == 0;
                foreach (var item in CompileLogMessages)
                {
                    Debugger.WriteLine(item);
                }

                project.LadderLibrary.Compiled = successfull;
                // The config is rebuilt even when the binary step failed; LadderCount is the
                // library size.
                BinaryConfig config = new BinaryConfig()
                {
                    binaryFormatID = 0x97320001,
                    LadderCount = (uint)project.LadderLibrary.Count,
                };
                // Ladders are taken by position in AllLadders; a missing one returns false,
                // leaving BinaryConfig unchanged.
                for (int i = 0; i < project.LadderLibrary.Count; i++)
                {
                    LadderProgram? ladder = project.LadderLibrary.AllLadders.ElementAtOrDefault(i);
                    if (ladder is null)
                        return false;

                    foreach (var f in Address.InstanceFiles.Keys)
                    {
                        // Each ladder owns 12 consecutive slots starting at i*12, and each file
                        // type stores its highest used index plus one, e.g. a highest index of 9
                        // stores 10. The cast to byte wraps, so an index of 255 stores 0.
                        byte high = (byte)(ladder.AddressDB.GetHighest(f).Index + 1);
                        int isBase = i * 12;
                        // TC counts go to slots 3, 4 and 5 of the ladder's block; for the ladder
                        // at position 1 that is fileCounts[15] to fileCounts[17].
                        if (f == FileType.TC)
                        {
                            config.fileCounts[isBase + 3] = high;
                            config.fileCounts[isBase + 4] = high;
                            config.fileCounts[isBase + 5] = high;
                        }
                        else
                        {
                            // Other file types use their enum value as the slot offset.
                            config.fileCounts[isBase + (byte)f] = high;
                        }
                    }
                }

                project.LadderLibrary.BinaryConfig = config;

            }
            finally
            {
                CompileEnd(project);
            }
            return successfull;
        }

        /// <summary>
        /// Writes the build script and linker memory file, runs build.bat and returns its exit
        /// code: negative when the script could not be generated or started, positive when a tool
        /// failed, 0 on success. On failure the non-empty lines of build.log are added to
        /// logMessages. On success obj\ladder.hnc is copied to WorkingPath\ladder.hnc, and if that
        /// file is missing the result becomes -1.
        /// </summary>
        private static int CompileBinary(IEnumerable<string> ladderNames, List<string> logMessages)
        {
            string workingPath = FileManager.WorkingPath;
            const string compileLogName = @"\build.log";
            const string compileScriptName = @"\build.bat";
            string compileScriptPath = workingPath + compileScriptName;
            const string tempOBJDIR = @"\obj";

            const string LinkedLadderName = @"\ladder.hnc";

            string tempLogFile = workingPath + compileLogName;
            string logArgument = "2> " + tempLogFile; // <- compiler log stderr

            int builderCode;

            // A false result becomes -1 with an error that names the working ladder path.
            if (!GenerateBuildBatch(workingPath, ladderNames))
            {
                logMessages.Add(Compiler.ERROR(FileManager.WorkingPath + "\\ladder", "Could not generate build batch file"));
                return -1;
            }

            // A log from an earlier run is deleted so a failed run reports only its own output.
            if (File.Exists(tempLogFile))
            {
                File.Delete(tempLogFile);
            }

            // The batch file is started directly with shell execution off and no window; the
            // stderr redirect is passed as its argument string.
            ProcessStartInfo processInfo = new ProcessStartInfo(compileScriptPath);
            processInfo.CreateNoWindow = true; //false to show in debug output
            processInfo.UseShellExecute = false;
            processInfo.Arguments = logArgument;
            //Start process and compile binary
            using (var process = Process.Start(processInfo))
            {
                if (process != null)
                {
                    process.WaitForExit();
                    builderCode = process.ExitCode;
                    process.Dispose();
                }
                else
                {
                    // Process.Start returned no process, which is reported below as a start
                    // failure.
                    builderCode = -1;
                }
            }

            if (builderCode < 0)
            {
                logMessages.Add(ERROR("Could not start build process"));
                return builderCode;
            }

            if (builderCode > 0) //Binary Create Failed Process Log
            {
                // Reads until ReadLine returns null, skipping blank lines.
                using (var stream = new StreamReader(tempLogFile))
                {
                    while (true)
                    {
                        string? line = stream.ReadLine();
                        if (line is null)
                            break;
                        if (!line.Equals(string.Empty))
                        {
                            logMessages.Add(line);
                        }
                    }
                    stream.Dispose();
                }
            }
            else
            {
                // The script already copies ladder.hnc to the same target; this copy overwrites it
                // again and first confirms the obj file exists.
                string objBinaryPath = workingPath + tempOBJDIR + @"\ladder.hnc";
                string ladderBinaryPath = workingPath + LinkedLadderName;

                if (!File.Exists(objBinaryPath))
                {
                    logMessages.Add(ERROR("Build process failed"));
                    return -1;
                }
                File.Copy(objBinaryPath, ladderBinaryPath, true);
            }
            return builderCode;
        }

        /// <summary>
        /// Writes build.bat and ladder.ld into workingPath. The script compiles each ladder's .c
        /// file, then startup.S and CLadder.c, links everything into ladder.elf and converts it to
        /// hex and then to ladder.hnc. After any step with a non-zero ERRORLEVEL it jumps to
        /// :failed. A completed call returns true; file errors surface as exceptions.
        /// </summary>
        private static bool GenerateBuildBatch(string workingPath, IEnumerable<string> ladderNames)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("\nSET macroPath=" + workingPath);
            builder.Append("\nSET appDataPath=" + AppDataPath);
            builder.Append("\nSET IncludePath=" + CompilerPath + @"\pic32\include");
            // Assigning path replaces the PATH variable for the rest of the script, so
            // pic32-gcc.exe, pic32-bin2hex.exe and hex2bin are looked up in CompilerPath, which is
            // also the working directory after the CD.
            builder.Append("\nSET path=" + CompilerPath);
            builder.Append("\nSET objPath=" + workingPath + @"\obj");
            builder.Append("\nCD /d %path%");
            // The obj folder is deleted and recreated on every build, so no object from an earlier
            // build is linked.
            builder.Append("\nRD /S /Q \"%objPath%\"");
            builder.Append("\nmkdir \"%objPath%\"");

            // build
            foreach (var name in ladderNames)
            {
                // One compile per ladder name at -O2 with debug info; each object is named after
                // its ladder, matching the list used by the link step.
                builder.Append($"\npic32-gcc.exe -mprocessor=32MZ0512EFE100 -I \"%IncludePath%\" -x c -c \"%macroPath%\\{name}.c\" -o\"%objPath%\\{name}.o\"  -MMD -MF\"%objPath%\\{name}.d\" -D__DEBUG -g -O2 -fno-forward-propagate");
                builder.Append($"\nIF %ERRORLEVEL% NEQ 0 GOTO failed");
            }

            // The assembly startup file and the CLadder.c runtime come from AppDataPath; CLadder.c
            // is compiled at -O1.
            builder.Append("\npic32-gcc.exe -mprocessor=32MZ0512EFE100 -I \"%IncludePath%\" -c -MMD -MF\"%objPath%\\startup.d\" -D__DEBUG \"%appDataPath%\\startup.S\" -o\"%objPath%\\startup.o\" -Wa,--defsym=__DEBUG=1");
            builder.Append($"\nIF %ERRORLEVEL% NEQ 0 GOTO failed");
            builder.Append("\npic32-gcc.exe -mprocessor=32MZ0512EFE100 -I \"%IncludePath%\" -x c -c \"%appDataPath%\\CLadder.c\" -o\"%objPath%\\cladder.o\" -MMD -MF\"%objPath%\\cladder.d\" -D__DEBUG -g -O1 -fno-forward-propagate");
            builder.Append($"\nIF %ERRORLEVEL% NEQ 0 GOTO failed");

            // link
            string linkFileFormat = ladderNames.Select(x => $"\"%objPath%\\{x}.o\"").Aggregate((a, b) => a + " " + b);
            // Links without the standard libraries except libm.a, using the linker script from
            // AppDataPath and WorkingPath as library search path, where ladder.ld is written
            // below; the map file goes to WorkingPath.
            builder.Append($"\npic32-gcc.exe -mprocessor=32MZ0512EFE100 -I \"%IncludePath%\" {linkFileFormat} \"%objPath%\\startup.o\" \"%objPath%\\cladder.o\" -o\"%objPath%\\ladder.elf\" -nostdlib \"libm.a\" -Wl,--library-path=\"%macroPath%\",--script=\"%appDataPath%\\elf32pic32mx.x.ld\",--defsym=__MPLAB_BUILD=1,--defsym=__MPLAB_DEBUG=1,-Map=\"%macroPath%\\ladder.map\"");
            builder.Append($"\nIF %ERRORLEVEL% NEQ 0 GOTO failed"); // error

            // The next step reads ladder.hex from the obj folder; hex2bin's -e hnc sets the
            // extension of its output.
            builder.Append("\npic32-bin2hex.exe \"%objPath%\\ladder.elf\"");
            builder.Append($"\nIF %ERRORLEVEL% NEQ 0 GOTO failed"); // error
            builder.Append("\nhex2bin -e hnc \"%objPath%\\ladder.hex\"");
            builder.Append($"\nIF %ERRORLEVEL% NEQ 0 GOTO failed"); // error

            builder.Append("\ncopy \"%objPATH%\\ladder.hnc\" \"%macroPath%\\ladder.hnc\"");
            builder.Append("\nEXIT(0)");
            // Exits with the failing tool's ERRORLEVEL, which CompileBinary treats as a build
            // failure when positive.
            builder.Append("\n:failed");
            builder.Append("\nEXIT(%ERRORLEVEL%)");
            using (TextWriter writer = new StreamWriter(workingPath + @"\build.bat"))
            {
                writer.Write(builder);
                writer.Dispose();
            }
            // The same builder is reused for the linker memory file.
            builder.Clear();

            //ladder.ld
            Platform p = Platform.Current;
            // Program memory starts 0x200 bytes after the binary base, and its length is the
            // binary size minus 0x200, so it ends where the binary region ends. A base of 0x1000
            // and a size of 0x8000 give ORIGIN 0x1200 and LENGTH 0x7E00. Values are uppercase hex
            // without a prefix; "0x" is added when writing.
            string kseg0_origin = $"{p.SyncedProperties.binaryBaseAddr + 0x200:X}";
            string kseg1_origin = $"{p.SyncedProperties.binaryRamAddr:X}";
            string kseg1_length = $"{p.SyncedProperties.binarySize - 0x200:X}";
            string kseg2_length = $"{p.SyncedProperties.binaryRamSize:X}";

            builder.Append("\nMEMORY");
            builder.Append("\n{");
            builder.Append("\n	kseg0_program_mem    (rx)  : ORIGIN = 0x" + kseg0_origin + ", LENGTH = 0x" + kseg1_length);
            // The data region starts at binaryRamAddr with length binaryRamSize; the extra leading
            // 0 in the prefix does not change the hex value.
            builder.Append("\n	kseg1_data_mem       (w!x) : ORIGIN = 0x" + kseg1_origin + ", LENGTH = 0x0" + kseg2_length);
            builder.Append("\n}");
            // The startup symbol is set to the program memory origin.
            builder.Append("\n\nstartup = 0x" + kseg0_origin + ";");
            using (TextWriter writer = new StreamWriter(workingPath + @"\ladder.ld"))
            {
                writer.Write(builder);
            }
            return true;
        }

        /// <summary>
        /// '!' marks an error, which AddDebugMessage strips before failing the ladder; the message
        /// is trimmed.
        /// </summary>
        public static string ERROR(string message)
        {
            return "!" + message.Trim();
        }

        /// <summary>
        /// Puts the trimmed address in brackets before the message, e.g. ERROR(" R5 ", "bad")
        /// returns "![ R5 ]     bad".
        /// </summary>
        public static string ERROR(string address, string message)
        {
            return $"!" + "[ " + address.Trim() + " ]     " + message.Trim();
        }

        /// <summary>
        /// '#' marks a warning, which AddDebugMessage stores without failing the ladder.
        /// </summary>
        public static string WARNING(string message)
        {
            return "#" + message.Trim();
        }

        /// <summary>
        /// Trims before an exact, case-sensitive lookup in LONKeywords, so " TMR " matches but
        /// "tmr" does not.
        /// </summary>
        public static bool IsTelvoTixKeyword(string value)
        {
            value = value.Trim();
            if (LONKeywords.Contains(value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns an empty string for a valid name, otherwise the first rule broken: empty, bad
        /// first character, a listed invalid character or a keyword.
        /// </summary>
        public string CheckValidName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "Name must have a value";
            }
            // char.IsLetterOrDigit accepts any Unicode letter or digit, not only ASCII.
            if (!char.IsLetterOrDigit(name[0]) && name[0] != '_')
            {
                return "Name must start with an alphanumeric character or underscore";
            }
            int length = name.Length;
            for (int i = 0; i < length; i++)
            {
                // Only characters in invalidCharacters are rejected, so a space or '-' passes
                // while "a.b" fails on '.'.
                if (!char.IsLetterOrDigit(name[i]) && invalidCharacters.Contains(name[i]))
                {
                    string invalidChars = "";
                    foreach (char ch in invalidCharacters)
                    {
                        invalidChars += ch + " ";
                    }
                    return "Valid Names may only contain alphanumeric characters, and some special characters. Characters: (" + invalidChars + ") are not acceptable";
                }
            }
            // Runs last, so a name such as "REG" passes the character rules and is rejected here.
            if (IsTelvoTixKeyword(name))
            {
                return "Cannot use a TelvoTix keyword as a name";
            }
            return "";
        }

    }//EOC
}//EON
