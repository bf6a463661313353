/*
 * Offers the names of the active project's section ladders as a closed drop-down for picking a
 * subroutine, and lets other code test whether a name is taken. A single static dictionary is
 * shared by every instance. It is rebuilt from FileManager.ActiveProject on construction, on each
 * drop-down request and on each existence check, so it reflects the project at that moment.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace MelsaVio.Ladder
{
    /// <summary>
    /// The launch program control for the JSR function
    /// </summary>
    public class SubroutineSelection : StringConverter
    {
        public static Dictionary<string, LadderProgram> subroutines;

        public SubroutineSelection()
        {
            PopulateSubroutineList();
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext? context)
        {
            PopulateSubroutineList();
            return new StandardValuesCollection(subroutines?.Keys);
        }

        /// <summary>
        /// Checks to see if this subroutine already exists
        /// </summary>
        /// <param name="subroutineName">ths subroutine we need to check on</param>
        /// <returns>true if it exists, otherwise false</returns>
        public static bool CheckExistingSubroutine(string subroutineName)
        {
            PopulateSubroutineList();
            return subroutines?.ContainsKey(subroutineName) == true;
        }
        private static void PopulateSubroutineList()
        {
            if (subroutines == null)
            {
                // Names match ignoring case under the invariant culture, so Sub1 and SUB1 count as
                // the same subroutine. Two sections differing only in case make Add throw.
                subroutines = new Dictionary<string, LadderProgram>(System.StringComparer.InvariantCultureIgnoreCase);
            }
            else
            {
                subroutines.Clear();
            }

            // With no project open, the dictionary stays empty and every existence check returns
            // false.
            if (FileManager.ActiveProject != null)
            {
                foreach (var item in FileManager.ActiveProject.LadderLibrary.SectionLadders)
                {
                    subroutines.Add(item.Name, item);
                }
            }

        }
    }
}
