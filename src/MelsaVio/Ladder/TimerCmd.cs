/*
 * A timer/counter output that stores its ID, type and preset in the Contact record and derives two
 * addresses from the ID: "TC:<id>.AC" as the destination and "TC:<id>.PR" as the source.
 * Initialize gives each instance an ID that no other timer/counter contact on any rung is using.
 * UpdateContact copies the live accumulator and preset values from the monitor data into cached
 * fields, which DrawDynamicText then shows.
 */
using System.Drawing;
using System.Text.RegularExpressions;
using System.ComponentModel;


namespace MelsaVio.Ladder
{
    [TypeConverter(typeof(PropertySorter))]
    public class TimerCmd : LadderCommand
    {
        /// <summary>
        /// Last accumulator and preset values read from MonitorData; both stay 0 until
        /// UpdateContact runs.
        /// </summary>
        int monitoredAccum;
        int monitoredPreset;

        [Category("Command: Timer/Counter")]
        [PropertyOrder(0)]
        [Description("The timer/counter ID")]
        public int ID
        {
            get => contactData.TCIndex;
            set
            {
                // Negative IDs are ignored; any other value rebuilds both addresses, so ID 7 gives
                // destination "TC:7.AC" and source "TC:7.PR".
                if (value < 0) return;
                contactData.TCIndex = value;
                contactData.RawDestination = $"TC:{contactData.TCIndex}.AC";
                contactData.RawSource1 = $"TC:{contactData.TCIndex}.PR";
                ValuesChanged();
            }
        }

        [Category("Command: Timer/Counter")]
        [PropertyOrder(10)]
        [TypeConverter(typeof(TimerTypes))]
        [Description("The timer/counter type")]
        public string Type
        {
            // The stored type byte is looked up in TimerTypes.tcTypes and shown as its display
            // text.
            get { return TimerTypes.tcTypes[(EnumTCType)contactData.TCType]; }
            set
            {
                value = value.Trim();
                // Matching is on the exact display text after trimming. Text that matches no entry
                // leaves TCType untouched, and choosing the current type returns without
                // notifying.
                foreach (KeyValuePair<EnumTCType, string> kvp in TimerTypes.tcTypes)
                {
                    if (kvp.Value == value)
                    {
                        if (contactData.TCType == (Byte)kvp.Key) return;
                        contactData.TCType = (Byte)kvp.Key;
                        ValuesChanged(value != null);
                        break;
                    }

                }
            }
        }

        [Category("Command: Timer/Counter")]
        [PropertyOrder(20)]
        [Description("The timer/counter preset count limit")]
        public int Preset
        {
            get { return contactData.TCPreset; }
            set
            {
                // Returns early on an equal value, so ValuesChanged fires only on a real change.
                if (contactData.TCPreset == value) return;
                contactData.TCPreset = value;
                ValuesChanged();
            }
        }

        [Browsable(false)]
        public override bool Valid { get => Source1 is not null && Dest is not null; }

        [Browsable(false)]
        public override LogicalAddress? PrimaryAddress => Dest;

        [Browsable(false)]

        public override string PrimaryAddressString => contactData.RawDestination;

        public override FunctionType Function => FunctionType.OUTPUT;

        static public bool IsTimer(Contact contactData)
        {
            // Type bytes 1 to 3 count as timers and 4 and 5 as counters; any other type makes both
            // checks false.
            return (contactData.ContactType == ContactType.TC && (contactData.TCType == 1 || contactData.TCType == 2 || contactData.TCType == 3));
        }

        static public bool IsCounter(Contact contactData)
        {
            return (contactData.ContactType == ContactType.TC && (contactData.TCType == 4 || contactData.TCType == 5));
        }

        public override LadderControl Copy()
        {
            return new TimerCmd(Rung, contactData.Copy(), false);
        }

        public TimerCmd(LadderRung ladderRung, Contact contactFile, bool clearParameters)
            : base(ladderRung, contactFile, clearParameters)
        {
            Initialize();
        }

        protected override void Initialize()
        {
            contactData.ContactType = ContactType.TC;
            height = Convert.ToInt32(ContactDesign.Vectors[0].Height);
            // The type defaults to 1 when unset, and a negative ID is raised to 0.
            if (contactData.TCType < 1) { contactData.TCType = 1; }
            if (contactData.TCIndex <= 0) { contactData.TCIndex = 0; }

            // Collects the IDs held by every other TC contact in the program, then steps up from
            // the current ID to the first free one; with 0, 1 and 3 taken, a start of 0 ends at 2.
            HashSet<int> existingTimerIndexes = [];
            foreach (LadderRung r in this.Rung.ladderProgramView.rungList)
            {
                foreach(LadderCommand t in r.Contacts)
                {
                    if (t.contactData.ContactType == ContactType.TC && t.contactData != contactData)
                    {
                        existingTimerIndexes.Add(t.contactData.TCIndex);
                    }
                }  
            }
            while (existingTimerIndexes.Contains(contactData.TCIndex))
            {
                contactData.TCIndex++;
            }
            // set ID handles setting the raw addresses
            ID = contactData.TCIndex;

            base.Initialize();
        }

        protected override void DrawDynamicText(Graphics g, Brush drawBrush)
        {
            // The text width runs from the slot's X offset to 10 px short of the control's right
            // edge.
            int width = Bound.Width - ContactDesign.DynamicTexts[0].Xpos - 10;
            g.DrawString(TimerTypes.tcTypes[(EnumTCType)contactData.TCType],
                SystemFonts.DialogFont, drawBrush,
                new Rectangle(ContactDesign.DynamicTexts[0].Xpos + LadderRung.LocXpos[contactData.Position-1],
                ContactDesign.DynamicTexts[0].Ypos + Bound.Y, width, 15));
            g.DrawString(contactData.TCIndex.ToString(),
                SystemFonts.DialogFont, drawBrush,
                new Rectangle(ContactDesign.DynamicTexts[1].Xpos + LadderRung.LocXpos[contactData.Position-1],
                ContactDesign.DynamicTexts[1].Ypos + Bound.Y, width, 15));
            // In monitoring mode the preset slot shows the live value and otherwise the configured
            // preset; the accumulator slot always shows the monitored value.
            if(Rung.ladderProgramView.EditMode == EditMode.Monitoring)
            {
                g.DrawString(monitoredPreset.ToString(), SystemFonts.DialogFont, drawBrush,
                    new Rectangle(ContactDesign.DynamicTexts[2].Xpos + LadderRung.LocXpos[contactData.Position-1],
                    ContactDesign.DynamicTexts[2].Ypos + Bound.Y, width, 15));
            }
            else
            {
                g.DrawString(contactData.TCPreset.ToString(), SystemFonts.DialogFont, drawBrush,
                    new Rectangle(ContactDesign.DynamicTexts[2].Xpos + LadderRung.LocXpos[contactData.Position-1],
                    ContactDesign.DynamicTexts[2].Ypos + Bound.Y, width, 15));
            }
            g.DrawString(monitoredAccum.ToString(), SystemFonts.DialogFont, drawBrush,
                new Rectangle(ContactDesign.DynamicTexts[3].Xpos + LadderRung.LocXpos[contactData.Position-1],
                ContactDesign.DynamicTexts[3].Ypos + Bound.Y, width, 15));
        }

        public override bool Find(string searchString, int findOptions)
        {
            // When bit 0 of findOptions is set, only a whole, case-insensitive match against
            // "TC:<ID>" counts.
            if ((findOptions & 1) != 0)
            {
                if (string.Compare("TC:" + this.ID.ToString(), searchString, true) == 0)
                    return true;
            }
            //else case where we're searching based on a regular expression and checking the TC:ID as well as the other parameters
            else
            {
                // The search text is escaped, so it matches as a literal, case-insensitive
                // substring: "tc:1" finds ID 12.
                if (Regex.IsMatch("TC:" + this.ID.ToString(), Regex.Escape(searchString), RegexOptions.IgnoreCase))
                    return true;
            }
            // With no TC hit, the base search decides.
            return base.Find(searchString, findOptions);
        }

        public override void UpdateContact()
        {
            Active = PowerIn;
            // Each value triggers a redraw only when it differs from the cached one.
            if ((int)MonitorData.Dest != monitoredAccum)
            {
                monitoredAccum = (int)MonitorData.Dest;
                Redraw = true;
            }
            if ((int)MonitorData.Src1 != monitoredPreset)
            {
                monitoredPreset = (int)MonitorData.Src1;
                Redraw = true;
            }
        }
    }
}
