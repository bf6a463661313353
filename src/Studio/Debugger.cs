/*
 * Sends diagnostic text to two display windows that are set from outside, or to the console
 * whenever the matching window is null. General output goes through outputWindow and compiler
 * messages through buildWindow. UseConsole clears both, so every later call falls back to the
 * console.
 */
using System;

namespace Studio
{
    public abstract class Debugger
    {
        public enum Image
        {
            ERROR,
            WARNING,
            INFO
        }

        public static IDebuggerDisplay outputWindow;
        public static IDebuggerDisplay buildWindow;

        public static void UseConsole()
        {
            outputWindow = null;
            buildWindow = null;
        }
        
        public static void Write(object value)
        {
            if (outputWindow == null)
            {
                // Only the console path adds a timestamp prefix, and a null value prints just that
                // prefix.
                System.Console.Write(DateTime.Now.ToString() + " : " + value?.ToString());
                return;
            }
            outputWindow.Write(value?.ToString() ?? "");
        }

        public static void WriteLine(params object[] value)
        {
            // With no arguments a blank line is written; with one argument, the same console
            // timestamp rule as Write applies.
            if (value.Length == 0)
            {
                if (outputWindow == null)
                {
                    Console.WriteLine();
                }
                else
                {
                    outputWindow.WriteLine(string.Empty);
                }
            }
            else if (value.Length == 1)
            {
                if (outputWindow == null)
                {
                    System.Console.WriteLine(DateTime.Now.ToString() + " : " + value[0]?.ToString());
                }
                else
                {
                    outputWindow.WriteLine(value[0]?.ToString() ?? "");
                }
            }
        }

        public static void WriteError(string message, params object [] messages)
        {
            if (buildWindow == null)
            {
                // In console mode the message argument is printed, as it is for the build window.
                Console.Write(message);
                Console.Write("\n");
                return;
            }
            // The plain message is wrapped as an INFO locator with no rung or contact, so it
            // carries no program location.
            buildWindow.WriteError(new DebugLocator(Ladder.CompileMsg.INFO, message));
        }

        public static void WriteError(DebugLocator message)
        {
            if (buildWindow == null)
            {
                System.Console.WriteLine(message.ToString());
                return;
            }
            buildWindow.WriteError(message);
        }

        public static void ClearOutput()
        {
            if (outputWindow == null)
            {
                System.Console.Clear();
                return;
            }
            outputWindow.Clear();
        }

        public static void ClearBuild()
        {
            // With no build window this does nothing, and unlike ClearOutput it does not clear the
            // console.
            buildWindow?.Clear();
        }
    }
}
