/*
 * Holds one compiler message with its severity, its text, and optional links to the contact, rung
 * and program it concerns.
 */
namespace Studio
{   
    public class DebugLocator
    {
        public Ladder.LadderProgram ladderProgram;
        public Ladder.Rung rungData;
        public Ladder.Contact contactData;

        private string description;
        public string Description
        {
            get => description;
        }

        public string ProgramLocation
        {
            // Missing parts print as empty, so with no rung and no contact the result is "Rung:,
            // Position:, Level:".
            get => "Rung:"+ rungData?.RungNumber + ", Position:" +
                contactData?.Position + ", Level:" + contactData?.Level;
        }
        public Ladder.CompileMsg type = Ladder.CompileMsg.INFO;
        public DebugLocator(Ladder.CompileMsg type, string description, Ladder.Contact contactData = null,
            Ladder.Rung rungData = null,
            Ladder.LadderProgram ladderProgram = null)
        {
            this.rungData = rungData;
            this.contactData = contactData;
            this.type = type;
            this.description = description;
            this.ladderProgram = ladderProgram;
        }
        public override string ToString()
        {
            // The severity's numeric value is cast to a character and placed before the text as a
            // one-character prefix.
            return (char)type + description;
        }
    }
}
