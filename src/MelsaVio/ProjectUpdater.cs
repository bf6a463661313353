/*
 * Migrates a project to format 1 on a copy, leaving the project passed in unchanged.
 * UpdateProjectFormat copies the project and applies step converters until the format reaches 1,
 * failing on an unknown format or a step that does not raise it. Convert_0_To_1 moves matching
 * ECAT slave entries down one slot and lowers every positive placeholder slave index by one.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using MelsaVio.Device;
using MelsaVio.Ladder;

namespace MelsaVio
{
    public static class ProjectUpdater
    {
        public static bool UpdateProjectFormat(Project project, [NotNullWhen(true)] out Project? updatedProject)
        {
            var tmpProject = project.Copy();
            if (tmpProject == null)
            {
                updatedProject = null;
                return false;
            }

            updatedProject = tmpProject;
            // A project already at format 1 or higher is returned as a plain copy.
            if (project.ProjectFormat >= 1) return true;
            while (updatedProject.ProjectFormat < 1)
            {
                // Recorded to detect a step that does not raise the format, which would otherwise
                // loop forever.
                var prevFmt = updatedProject.ProjectFormat;
                if (updatedProject.ProjectFormat == 0)
                {
                    Convert_0_To_1(updatedProject);
                }
                else
                {
                    // Reached for negative formats, since only format 0 has a converter.
                    return false; // Unable to Convert Project or invalid ProjectFormat
                }

                // Force break if we stopped progressing
                if (prevFmt >= updatedProject.ProjectFormat) return false;
            }
            return updatedProject.ProjectFormat == 1;
        }

        public static bool Convert_0_To_1(Project project)
        {
            if (project.ProjectFormat != 0) return false; // Must be initial Project Format to process it
            if (project.SlaveLibrary.MappedECAT != null)
            {
                var xmlECATs = project.SlaveLibrary.ECATConfigs;
                foreach (var xmlEcat in project.SlaveLibrary.MappedECAT)
                {
                    // Only entries whose nonzero id equals their address move. For id 3 and
                    // address 3: slot 2 gets the entry, slot 3 gets a new entry with id 3 and
                    // address 4, then the entry's id becomes 2.
                    if (xmlEcat.id != 0 &&
                        xmlEcat.id == xmlEcat.address)
                    {
                        xmlECATs[xmlEcat.id - 1] = xmlEcat;
                        xmlECATs[xmlEcat.id] = new(xmlEcat.id, (byte)(xmlEcat.id + 1), "", "");
                        xmlEcat.id--;
                    }
                }
            }

            // Decrement all placeholder slave indexes by 1
            foreach (var instance in project.InstanceLibrary.AllInstances)
            {
                var placeholders = instance.ECATPlaceholders;
                // Iterating a ToArray snapshot lets the loop reassign placeholder entries without
                // altering the collection being enumerated; an index of 0 is left as is.
                foreach (var (ph, index) in placeholders.ToArray())
                {
                    if ((int)index > 0) placeholders[ph] = new((int)index - 1);
                }
            }

            project.ProjectFormat = 1;

            return true;
        }
    }
}
