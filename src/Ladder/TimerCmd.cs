/*
 * A timer/counter element whose ID, type and preset live in the contact data. Setting the ID
 * builds the accumulator and preset addresses from it as "TC:n.AC" and "TC:n.PR". Initialize picks
 * an index that no other timer/counter in the program uses and then reassigns it through ID so
 * those addresses are rebuilt. In monitoring, UpdateContact caches the accumulated and preset
 * values read from the controller and requests a redraw when either changes. DrawDynamicText shows
 * those cached values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Studio;
using System.Drawing;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace Ladder
{
    [TypeConverter(typeof(PropertySorter))]
    public class TimerCmd : LadderCommand
    {
        /// <summary>
        /// Last values read from monitor data; they are compared on each update to decide whether
        /// to redraw.
        /// </summary>
        private int monitoredAccum;
        private int monitoredPreset;

        [Category("Command: Timer/Counter")]
        [PropertyOrder(0)]
        [Description("The timer/counter ID")]
        public int ID
        {
            get { return contactData.TCIndex; }
            set 
            {
                // Negative IDs are ignored. There is no equality check, so assigning the same ID
                // still rebuilds the addresses and notifies. Initialize relies on this. For
                // example, ID 4 gives "TC:4.AC" and "TC:4.PR".
                if (value > -1)
                {
                    contactData.TCIndex = value;

                    contactData.RawDestination = "TC:" + contactData.TCIndex.ToString() + ".AC";
                    contactData.RawSource1 = "TC:" + contactData.TCIndex.ToString() + ".PR";

                    LookupSameAddress();
                    
                    ValuesChanged(true);
                }

            }
        }


        [Category("Command: Timer/Counter")]
        [PropertyOrder(10)]
        [TypeConverter(typeof(TimerTypes))]
        [Description("The timer/counter type")]
        public string Type
        {
            get
            {
                return TimerTypes.tcTypes[(EnumTCType)contactData.TCType];
            }
            set
            {
                value = value.Trim();
                // Matches an exact display name after trimming. Choosing the current type, or an
                // unknown name, returns without notifying.
                foreach (var item in TimerTypes.tcTypes)
                {
                    if (item.Value == value)
                    {
                        if (contactData.TCType == (byte)item.Key)
                            return;

                        contactData.TCType = (byte)item.Key;

                        ValuesChanged(value!=null);

                        return;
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
                // Only a real change notifies. The value is not range-checked.
                if (contactData.TCPreset != value)
                {
                    contactData.TCPreset = value;
                    ValuesChanged(true);
                }
            }
        }

        public override FunctionType Function
        {
            get { return LadderCommand.FunctionType.OUTPUT; }
        }

        public static bool IsTimer(Contact contactData)
        {
            // True only for the three timer types on a timer/counter contact.
            return (contactData.ContactType == (int)LadderElement.TIME_COUNTER) && ((contactData.TCType == (int)EnumTCType.TON_TYPE) || (contactData.TCType == (int)EnumTCType.TOF_TYPE) || (contactData.TCType == (int)EnumTCType.TP_TYPE));
        }

        public static bool IsCounter(Contact contactData)
        {
            // True only for the two counter types on a timer/counter contact.
            return (contactData.ContactType == (int)LadderElement.TIME_COUNTER) && ((contactData.TCType == (int)EnumTCType.CTD_TYPE) || (contactData.TCType == (int)EnumTCType.CTU_TYPE));
        }

        public override LadderControl Copy()
        {
            // Copying reruns Initialize, so the copy moves to the next free index instead of
            // sharing the original's.
            TimerCmd myNewCommand = new TimerCmd(this.rung, this.contactData.Copy(),false);
            return myNewCommand;
        }

        public TimerCmd(LadderRung ladderRung, Contact contactFile,bool clearParameters)
            : base(ladderRung, contactFile, clearParameters)
        {
            Initialize();

        }

        protected override void Initialize()
        {
            contactData.ContactType = (int)LadderElement.TIME_COUNTER;
            
            height = Convert.ToInt32(ContactDesign.Vectors[0].Height);
            
            // A type below 1 is forced to 1 so that tcTypes always has a valid entry.
            if (contactData.TCType < 1)
                contactData.TCType = 1;

            // Negative indexes become 0 before the search for a free index.
            if (contactData.TCIndex <= 0)
                contactData.TCIndex = 0;

            
            
            //Determine a unique index.
            HashSet<int> indexes = new HashSet<int>();
            // Collects the indexes of every other timer/counter in every rung. The element is
            // excluded by reference to its own contact data, so it never collides with itself.
            foreach (LadderRung rungItem in rung.ladderProgramView.rungList)
            {
                foreach (LadderCommand item in rungItem.Contacts)
                {
                    if ((item.contactData.ContactType == (int)LadderElement.TIME_COUNTER) && (item.contactData != contactData))
                        indexes.Add(item.contactData.TCIndex);
                }
            }
            //increment until unique
            while (indexes.Contains(contactData.TCIndex))
                contactData.TCIndex++;

            //Force refresh of related info
            ID = contactData.TCIndex;

            base.Initialize();
        }
        protected override void DrawDynamicText(Graphics g, Brush drawBrush)
        {
            // Box width is the element's width minus the text offset and a 10-pixel margin.
            int width = Bound.Width - ContactDesign.DynamicTexts[0].Xpos - 10; // Size of box to draw contents
            g.DrawString(TimerTypes.tcTypes[(EnumTCType)contactData.TCType], SystemFonts.DialogFont,
                drawBrush, new Rectangle(
                ContactDesign.DynamicTexts[0].Xpos + LadderRung.LocXpos[contactData.Position - 1], 
                ContactDesign.DynamicTexts[0].Ypos + Bound.Y, width, 15));
            
            g.DrawString(contactData.TCIndex.ToString(), SystemFonts.DialogFont,
                drawBrush, new Rectangle(
                ContactDesign.DynamicTexts[1].Xpos + LadderRung.LocXpos[contactData.Position - 1],
                ContactDesign.DynamicTexts[1].Ypos + Bound.Y, width, 15));


            //only show the preset value if it's NOT being monitored.  
            if (rung.ladderProgramView.EditMode == EditMode.Monitoring)
                g.DrawString(monitoredPreset.ToString(), SystemFonts.DialogFont,
                                        drawBrush, new Rectangle(
                                        ContactDesign.DynamicTexts[2].Xpos + LadderRung.LocXpos[contactData.Position - 1],
                                        ContactDesign.DynamicTexts[2].Ypos + Bound.Y, width, 15));
            else
                g.DrawString(contactData.TCPreset.ToString(), SystemFonts.DialogFont,
                                       drawBrush, new Rectangle(
                                       ContactDesign.DynamicTexts[2].Xpos + LadderRung.LocXpos[contactData.Position - 1],
                                       ContactDesign.DynamicTexts[2].Ypos + Bound.Y, width, 15));

            // The accumulator is always drawn. It stays 0 until monitoring updates it.
            g.DrawString(monitoredAccum.ToString(), SystemFonts.DialogFont,
                        drawBrush, new Rectangle(
                        ContactDesign.DynamicTexts[3].Xpos + LadderRung.LocXpos[contactData.Position - 1],
                        ContactDesign.DynamicTexts[3].Ypos + Bound.Y, width, 15));
        }

        public override string[] GetContactParameters()
        {
            // Has no ".AC"/".PR" suffix, so other elements' split parameters such as "TC:4"
            // compare equal to it.
            return new string[] { "TC:" + ID.ToString() };
        }

        /// <summary>
        /// Runs only when this element has no comment. It copies the first matching comment found
        /// across all rungs.
        /// </summary>
        public override void LookupSameAddress()
        {
            //Determine if we need to lookup a comment
            if (!string.IsNullOrEmpty(Comment))
                return;

            //Loop through all rungs and find a comment on a NO/NC same address contact.
            foreach (LadderRung rungItem in rung.ladderProgramView.rungList)
            {
                foreach (LadderCommand item in rungItem.ladderCommandList)
                {
                    if (string.IsNullOrEmpty(item.Comment))
                        continue;

                    string[] parameters = item.GetContactParameters();
                    if (parameters == null) continue;
                    foreach (string parameter in parameters)
                    {
                        // Compared with the other element's parameter before its first '.',
                        // ignoring case.
                        var str1 = "TC:" + ID.ToString();
                        var str2 = parameter.Split('.')[0];
                        if (string.Compare(str1, str2, true) == 0)
                        {
                            Comment = item.Comment;
                            return;
                        }
                    }
                }
            }

        }

        public override bool Find(string searchString, int findOptions)
        {
            // Whole-match mode compares against "TC:n", ignoring case.
            if ((findOptions & (int)FindOption.findentire) != 0)
            {
                if (string.Compare("TC:" + ID.ToString(), searchString, true) == 0)
                    return true;
            }
            else
            {
                // Substring mode escapes the search text, so "C:1" finds "TC:12".
                if (Regex.IsMatch("TC:" + ID.ToString(), Regex.Escape(searchString), RegexOptions.IgnoreCase))
                    return true;
            }

            return base.Find(searchString, findOptions);
        }



        [Browsable(false)]
        public override bool Valid
        {
            // Both the preset (source) and accumulator (destination) operands must be valid.
            get { return Source1.Valid && Dest.Valid; }
        }

        public override void UpdateContact()
        {
            //update signal:
            this.Active =PowerIn;

            //Update accumulated/preset values:
            if ((int)MonitorData.Dest != monitoredAccum)
            {
                monitoredAccum = (int)MonitorData.Dest;
                Redraw = true;
            }
            // Same change check for the preset read back from the controller.
            if ((int)MonitorData.Src1 != monitoredPreset)
            {
                monitoredPreset = (int)MonitorData.Src1;
                Redraw = true;
            }
        }
    }
}
