/*
 * Holds the collection and property-grid helpers for the ladder editor. LdrRungList keeps a view's
 * rungs in step with its program file: every change marks the view for saving and redrawing, and
 * outside simulation it also updates the program file and refreshes the cross-reference window.
 * Two CollectionEditor subclasses turn the standard collection dialog into a browser for rungs or
 * contacts, and the rung browser can also reorder rungs. Both read a static current-list field and
 * clear it when the dialog commits or cancels. The StringConverter subclasses supply fixed
 * drop-down lists for the property grid, either from static tables or, for subroutines, from the
 * active project's ladder programs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Ladder
{
    public class LdrRungList : CollectionBase
    {
        /// <summary>
        /// The view whose flags and program file all mutations update; it must be set before any
        /// add, insert, remove or indexed set.
        /// </summary>
        public Studio.LadderView ladderView;
        public new LadderRung this[int index]
        {
            get { return List[index] as LadderRung; }
            // The setter only marks the view unsaved; unlike Add, Insert and Remove, it neither
            // touches the program file nor triggers a redraw.
            set { ladderView.SaveRequired = true; List[index] = value; }
        }

        public LdrRungList(Studio.LadderView ladderView)
        {
            this.ladderView = ladderView;
        }

        public new int Add(LadderRung value)
        {
            // Numbers are 1-based from the count before the add: an empty list gives 1, and three
            // rungs give 4. Insert and Remove here leave existing RungNumber values untouched.
            value.rungData.RungNumber = List.Count + 1;
            int index = List.Add(value);
            ladderView.SaveRequired = true;

            // While simulating, only the view's list changes; the program file and
            // cross-references are left as they are.
            if (ladderView.EditMode != Studio.LadderView.Mode.Simulating)
            {
                ladderView.ladderProgramFile.AddRung(value.rungData);
                if (Studio.CrossRefWindow.Instance != null)
                    Studio.CrossRefWindow.Instance.SearchReferences();
            }

            ladderView.Redraw = true;
            return index;
        }

        public int IndexOf(LadderRung value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, LadderRung value)
        {
            List.Insert(index, value);

            if (ladderView.EditMode != Studio.LadderView.Mode.Simulating)
            {
                // Outside simulation the inserted rung is bound to this view and placed at the
                // same index in the program file, so both orders stay aligned.
                value.ladderProgramView = ladderView;
                ladderView.ladderProgramFile.InsertRung(index, value.rungData);
                if (Studio.CrossRefWindow.Instance != null)
                    Studio.CrossRefWindow.Instance.SearchReferences();
            }

            ladderView.SaveRequired = true;
            ladderView.Redraw = true;
        }

        public new void Remove(LadderRung value)
        {
            // A rung that is not in the list is ignored, and no save or redraw flag is set.
            if (!List.Contains(value))
                return;

            List.Remove(value);

            if (ladderView.EditMode != Studio.LadderView.Mode.Simulating)
            {
                ladderView.ladderProgramFile.RemoveRung(value.rungData);
                if (Studio.CrossRefWindow.Instance != null)
                    Studio.CrossRefWindow.Instance.SearchReferences();
            }               

            ladderView.SaveRequired = true;
            ladderView.Redraw = true;
        }

        public new bool Contains(LadderRung value)
        {
            return List.Contains(value);
        }

        public LadderRung Last()
        {
            // On an empty list the index is -1, which the underlying list rejects with
            // ArgumentOutOfRangeException.
            int value = List.Count;
            return List[value - 1] as LadderRung;
        }

        /// <summary>
        /// Built from two Remove/Insert pairs so that each step is mirrored into the program file;
        /// if either slot holds null, nothing happens. Trace for [A,B,C] with Swap(0,1): remove B
        /// gives [A,C]; insert A at 1 gives [A,A,C]; Remove(A) drops the first A, giving [A,C];
        /// insert B at 0 gives [B,A,C].
        /// </summary>
        public void Swap(int index1, int index2)
        {
            LadderRung value1 = List[index1] as LadderRung;
            LadderRung value2 = List[index2] as LadderRung;

            if (value1 is not null && value2 is not null)
            {
                Remove(value2);
                Insert(index2, value1);
                Remove(value1);
                Insert(index1, value2);
            }
        }

        protected override void OnInsert(int index, object value)
        {
            base.OnInsert(index, value);
        }

        protected override void OnRemove(int index, object value)
        {
        }

        protected override void OnSet(int index, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Left empty, which replaces CollectionBase's default validation, so null values are not
        /// rejected on insert or set.
        /// </summary>
        protected override void OnValidate(object value)
        {
        }
    }

    public class CmdCollectionEditor : CollectionEditor
    {
        /// <summary>
        /// The contact list the dialog shows; it supplies the title and the selection target, and
        /// is set to null when the dialog commits or cancels.
        /// </summary>
        public static LdrCmdList? currentCmdList = null;

        ListBox? listBox;

        public CmdCollectionEditor() : base(typeof(LdrCmdList)) { }

        /// <summary>
        /// No collection is rebuilt from the dialog's items, so the dialog works as a viewer rather
        /// than an editor.
        /// </summary>
        protected override object? SetItems(object? editValue, object?[] value)
        {
            currentCmdList = null;
            return null;
        }

        protected override void CancelChanges()
        {
            currentCmdList = null;
        }

        protected override CollectionForm CreateCollectionForm()
        {
            CollectionForm form = base.CreateCollectionForm();
            // Without a cancel button, pressing Escape no longer triggers one.
            form.CancelButton = null;

            // The indices address child controls of the base dialog's layout panel, so they depend
            // on that layout staying the same; three of those controls are hidden and disabled.
            if (form.Controls[0] is TableLayoutPanel panel)
            {
                panel.Controls[1].Visible = panel.Controls[1].Enabled = false;
                panel.Controls[0].Visible = panel.Controls[0].Enabled = false;
                panel.Controls[7].Visible = panel.Controls[7].Enabled = false;

                // The list box at index 4 is the one whose selection drives the view's selected
                // contact.
                if (panel.Controls[4] is ListBox contactListBox)
                {
                    listBox = contactListBox;
                    contactListBox.SelectedValueChanged += OnSelectedValueChanged;
                }

            }
            // For example, rung number 3 gives "Rung 3 Contacts Summary"; with no current list,
            // the number is blank.
            form.Text = $"Rung {currentCmdList?.ladderRung.RungNumber} Contacts Summary";
            return form;
        }

        void OnSelectedValueChanged(object? sender, EventArgs e)
        {
            // The list box's selected index is used directly as an index into the command list, so
            // both must list items in the same order.
            if (listBox?.SelectedItem == null || currentCmdList == null) return;

            // The view is updated and the rung redrawn only when the selection actually changes.
            if(currentCmdList.ladderRung.ladderProgramView.SelectedContact != currentCmdList[listBox.SelectedIndex])
            {
                currentCmdList.ladderRung.ladderProgramView.SelectedContact = currentCmdList[listBox.SelectedIndex];
                currentCmdList.ladderRung.Redraw = true;
            }
        }
    }

    public class RungCollectionEditor : CollectionEditor
    {
        /// <summary>
        /// The rung list being browsed; it supplies the title, selection and reordering target, and
        /// is set to null on commit or cancel.
        /// </summary>
        public static LdrRungList? currentRungList = null;

        ListBox? listBox;
        Button? upButton, downButton;

        public RungCollectionEditor() : base(typeof(LdrRungList)) { }

        protected override object? SetItems(object? editValue, object?[] value)
        {
            currentRungList = null;
            return null;
        }

        protected override void CancelChanges()
        {
            currentRungList = null;
        }

        protected override CollectionForm CreateCollectionForm()
        {
            CollectionForm form = base.CreateCollectionForm();

            // The cancel button is hidden and disabled before being detached, so neither a click
            // nor Escape can cancel.
            if (form.CancelButton is Button button)
            {
                button.Visible = false;
                button.Enabled = false;
            }

            form.CancelButton = null;

            if (form.Controls[0] is TableLayoutPanel panel)
            {
                panel.Controls[1].Visible = panel.Controls[1].Enabled = false;

                // The buttons at panel positions 0 and 7 are wired to the down and up handlers
                // below.
                if (panel.Controls[0] is Button button0)
                {
                    downButton = button0;
                    button0.Click += OnDownClicked;
                }

                if (panel.Controls[7] is Button button1)
                {
                    upButton = button1;
                    button1.Click += OnUpClicked;
                }

                if (panel.Controls[4] is ListBox rungListBox)
                {
                    listBox = rungListBox;
                    // Selection is tracked on mouse clicks only, so moving the selection with the
                    // keyboard does not update the view.
                    listBox.MouseClick += OnSelectedValueChanged;
                }
            }

            // A program named Main gives the title "Main Rungs".
            form.Text = $"{currentRungList?.ladderView.ladderProgramFile.Name} Rungs";
            return form;
        }

        void OnSelectedValueChanged(object? sender, EventArgs e)
        {
            if (listBox?.SelectedItem == null || currentRungList == null) return;

            if (currentRungList.ladderView.SelectedRung != currentRungList[listBox.SelectedIndex])
            {
                currentRungList.ladderView.SelectedRung = currentRungList[listBox.SelectedIndex];
                currentRungList.ladderView.Invalidate();
            }
        }

        void OnUpClicked(object? sender, EventArgs e)
        {
            if (listBox?.SelectedItem == null || currentRungList == null) return;

            int currentIndex = listBox.Items.IndexOf(listBox.SelectedItem);

            // Stops when the selected rung is number 1 or the selection is the last list item; the
            // second check keeps currentIndex + 1 in range. Otherwise, for a selection at index 2,
            // the rungs at 2 and 3 are swapped.
            if (currentRungList.ladderView.SelectedRung?.RungNumber == 1 || currentIndex + 1 == listBox.Items.Count)
                return;

            currentRungList.Swap(currentIndex + 1, currentIndex);
            // After the swap, the view's selection is read back from whichever rung now sits at
            // the list box's selected index.
            currentRungList.ladderView.SelectedRung = currentRungList[listBox.SelectedIndex];
        }

        void OnDownClicked(object? sender, EventArgs e)
        {
            if (listBox?.SelectedItem == null || currentRungList == null) return;

            int currentIndex = listBox.Items.IndexOf(listBox.SelectedItem);

            // The first check keeps currentIndex - 1 from going negative; the second stops when
            // the selected rung's number equals the rung count. For a selection at index 2, the
            // rungs at 1 and 2 are swapped.
            if (currentIndex - 1 < 0 || currentRungList.ladderView.SelectedRung?.RungNumber == currentRungList.Count)
                return;

            currentRungList.Swap(currentIndex - 1, currentIndex);
            currentRungList.ladderView.SelectedRung = currentRungList[listBox.SelectedIndex];
        }
    }

    /// <summary>
    /// Returning true from both overrides makes the property grid show a drop-down limited to the
    /// listed strings.
    /// </summary>
    public class LogicalOperations : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Only the symbol strings are offered, so turning a chosen symbol back into an OpCode
        /// means searching the dictionary's values.
        /// </summary>
        public static Dictionary<OpCode, string> operations = new()
        {
            { OpCode.CompareEqualOpCode, "="},
            { OpCode.CompareNotEqualOpCode, "!=" },
            { OpCode.CompareGreaterOrEqualOpCode, ">=" },
            { OpCode.CompareLessOrEqualOpCode, "<=" },
            { OpCode.CompareGreaterOpCode, ">"},
            { OpCode.CompareLessOpCode, "<" }
        };

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new TypeConverter.StandardValuesCollection(operations.Values);
        }
    }

    public class BinaryOperations : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// NullOpBin maps to a single space, so one entry is blank; exponent is written as "pw".
        /// </summary>
        public static Dictionary<MathBinOp, string> operators = new()
        {
            { MathBinOp.NullOpBin, " " },
            { MathBinOp.PlusOp, "+" },
            { MathBinOp.MinusOp, "-" },
            { MathBinOp.MultiplyOp, "*" },
            { MathBinOp.DivideOp, "/" },
            { MathBinOp.ExponentOp, "pw" },
            { MathBinOp.ModuloOp, "%" },
            { MathBinOp.BwAndOp, "&" },
            { MathBinOp.BwOrOp, "|" },
            { MathBinOp.BwXor, "^" },
            { MathBinOp.ShiftLeftOp, "<<" },
            { MathBinOp.ShiftRightOp, ">>" }
        };

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new TypeConverter.StandardValuesCollection(operators);
        }

    }

    public class UnaryOperations : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// NullOpUn maps to a single space, so one entry is blank.
        /// </summary>
        public static Dictionary<MathUnOp, string> operators = new()
        {            
            { MathUnOp.NullOpUn, " " },
            { MathUnOp.NegateOp, "-" },
            { MathUnOp.NotOp, "~" },
            { MathUnOp.AbsOp, "abs" },
            { MathUnOp.SqrtOp, "sqrt" },
            { MathUnOp.SinOp, "sin" },
            { MathUnOp.CosOp, "cos" },
            { MathUnOp.TanOp, "tan" },
            { MathUnOp.CscOp, "csc" },
            { MathUnOp.SecOp, "sec" },
            { MathUnOp.CotOp, "cot" },
            { MathUnOp.LogEOp, "ln" },
            { MathUnOp.Log10Op, "lg" },
            { MathUnOp.RandomOp, "rand" },
        };

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new TypeConverter.StandardValuesCollection(operators);
        }
    }

    public class OutputOperations : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Output opcodes mapped to their display names; only the names are offered.
        /// </summary>
        public static Dictionary<OpCode, string> operators = new()
        {
            { OpCode.GENERIC_OUTPUT_OPCODE, "Normal" },
            { OpCode.LATCH_OPCODE, "Latch"},
            { OpCode.UNLATCH_OPCODE, "Unlatch"},
            { OpCode.PULSE_OPCODE, "Pulse"},
            { OpCode.LTT_OPCODE, "Latch Transition to True"},
            { OpCode.LTF_OPCODE, "Latch Transition to False"},
        };

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new TypeConverter.StandardValuesCollection(operators.Values);
        }
    }

    public class TimerTypes : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Timer and counter kinds mapped to display names; only the names are offered.
        /// </summary>
        public static Dictionary<EnumTCType, string> tcTypes = new() 
        {
            { EnumTCType.TYPE_ON, "ON Delay Timer"},
            { EnumTCType.TYPE_OFF, "OFF Delay Timer"},
            { EnumTCType.TYPE_COUNTER, "UP Counter"}
        };

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new TypeConverter.StandardValuesCollection(tcTypes.Values);
        }
    }

    public class SubroutineSelection : StringConverter
    {
        /// <summary>
        /// Program name to ladder program, using invariant-culture case-insensitive keys, so "Sub1"
        /// and "SUB1" are the same entry. It is rebuilt on construction, on every GetStandardValues
        /// call and on every existence check, so it reflects the active project at the moment of
        /// the call.
        /// </summary>
        public static Dictionary<string, LadderProgram>? subroutines;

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

        public override TypeConverter.StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
        {
            PopulateSubroutineList();
            return new TypeConverter.StandardValuesCollection(subroutines?.Keys);
        }

        public static bool CheckExistingSubroutine(string subroutineName)
        {
            PopulateSubroutineList();
            // After PopulateSubroutineList the dictionary is never null, so this is a
            // case-insensitive lookup that returns false when there is no active project.
            return subroutines?.ContainsKey(subroutineName) ?? false;
        }

        private static void PopulateSubroutineList()
        {
            // Created once and then cleared rather than replaced, so every caller keeps seeing the
            // same instance.
            if (subroutines == null)
                subroutines = new Dictionary<string, LadderProgram>(StringComparer.InvariantCultureIgnoreCase);
            else
                subroutines.Clear();

            if (FileManager.ActiveProject != null)
            {
                foreach (LadderProgram program in FileManager.ActiveProject.LadderLibrary.Ladders)
                {
                    // Add throws ArgumentException if two programs' names are equal ignoring case.
                    subroutines.Add(program.Name, program);
                }
            }
        }
    }

    /// <summary>
    /// Stops the collection dialog from appearing: changes are cancelled first, the form is made
    /// borderless with lime as both background and transparency key so it is invisible, and it
    /// closes as soon as it loads.
    /// </summary>
    public class NoCollectionEditor : CollectionEditor
    {
        public NoCollectionEditor() : base(typeof(object)) { }

        protected override CollectionForm CreateCollectionForm()
        {
            CancelChanges();

            var form = base.CreateCollectionForm();
            form.BackColor = Color.Lime;
            form.TransparencyKey = Color.Lime;
            form.FormBorderStyle = FormBorderStyle.None;

            form.Load += (sender, e) =>
            {
                form.Close();
            };

            return form;
        }

        protected override void CancelChanges() 
        {
            base.CancelChanges();
        }
    }
}
