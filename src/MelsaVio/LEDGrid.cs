/*
 * A grid of LED lamps built on GridControl<LED>, with one lamp per cell. CreateGrid places each
 * lamp centered in its cell, mirrors the columns when ReverseOrder is set, and copies the grid's
 * colors onto every lamp. Both SetValue overloads change lamp states from a single bit or a 32-bit
 * register word. Each lamp that changes is redrawn onto the shared graphics canvas and only its
 * rectangle is invalidated. This redraw work is queued through SafeBeginInvoke and skipped while
 * graphics is null. A click inside the selected lamp is reported through OnViewValueChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Versioning;
using System.Windows.Forms;

namespace MelsaVio
{
    public class LEDGrid : GridControl<LED>
    {
        /// <summary>
        /// These stay default(Color) until their properties are set, and CreateGrid copies them
        /// into every lamp.
        /// </summary>
        Color ledActiveColor, ledInactiveColor;
        Size ledSize = new Size(13, 13);
        private IContainer components;

        [Category("LED")]
        public Size LEDSize
        {
            get { return ledSize; }
            // Changing the lamp size rebuilds the whole layout.
            set { ledSize = value; CreateGrid(); }
        }

        [Category("LED")]
        public Color LEDActiveColor
        {
            get { return ledActiveColor; }
            set
            {
                // Lamps that already exist get the new color here. The field below supplies it to
                // lamps made later by CreateGrid.
                foreach (var led in values)
                {
                    led.ActiveColor = value;
                }
                ledActiveColor = value;
                this.SafeInvoke(() => Invalidate());
            }
        }

        public void SetLEDColor(int index, Color color)
        {
            var led = this[index];
            if (led == null) return;

            led.ActiveColor = color;
            // Only a lamp whose updated flag is set is redrawn at once. The queued work reads
            // values[index] when it runs, not when it is queued.
            if (led.updated)
            {
                this.SafeBeginInvoke(() =>
                {
                    if (graphics != null)
                    {
                        values[index].DrawIR(graphics);
                        Invalidate(new Rectangle(values[index].Location, values[index].Size));
                    }
                });

            }
        }

        [Category("LED")]
        public Color LEDInactiveColor
        {
            get { return ledInactiveColor; }
            set
            {
                foreach (var led in values)
                {
                    led.InactiveColor = value;
                }
                ledInactiveColor = value;
                this.SafeInvoke(() => Invalidate());
            }
        }

        public LEDGrid()
        {
            InitializeComponent();
            CreateGrid();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (selectedIndex < 0 || selectedIndex >= values.Length) return;

            // The click must land inside the selected lamp's Bound, not just anywhere in its cell.
            if (values[selectedIndex].Bound.Contains(e.Location))
                EditRegister(selectedIndex);

        }

        public void SetValue(int bitIndex, bool value)
        {
            if (values.Length == 0 || bitIndex >= values.Length) return;

            // Lamps whose state doesn't change are neither redrawn nor invalidated.
            if (values[bitIndex].State != value)
            {
                values[bitIndex].State = value;
                this.SafeBeginInvoke(() =>
                {
                    if (graphics != null)
                    {
                        values[bitIndex].DrawIR(graphics);
                        Invalidate(new Rectangle(values[bitIndex].Location, values[bitIndex].Size));
                    }
                });
            }
        }

        /// <summary>
        /// regIndex chooses a block of 32 lamps, and bit i of value drives lamp regIndex*32+i. For
        /// example, regIndex 1 and value 5 turn on lamps 32 and 34 and turn off lamps 33 and 35–63.
        /// </summary>
        public void SetValue(int regIndex, int value)
        {
            if (values.Length == 0 || regIndex * 32 >= values.Length || regIndex < 0) return;

            for (var i = 0; i < 32; i++)
            {
                // The last block may be partial. With 40 lamps, regIndex 1 handles i 0–7 and then
                // stops.
                if (i + (regIndex * 32) >= values.Length) break;

                // For i = 31 the arithmetic shift moves the sign bit down, and & 1 isolates it, so
                // negative values set lamp 31 correctly.
                var bit = ((value >> i) & 1) != 0;
                // bitIndex is declared inside the loop, so each queued lambda captures its own
                // index rather than a shared loop variable.
                var bitIndex = regIndex * 32 + i;
                if (values[bitIndex].State != bit)
                {

                    values[bitIndex].State = bit;
                    this.SafeBeginInvoke(() =>
                    {
                        if (graphics != null)
                        {
                            values[bitIndex].DrawIR(graphics);
                            Invalidate(new Rectangle(values[bitIndex].Location, values[bitIndex].Size));
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Nothing is edited here; the lamp is only passed to OnViewValueChanged.
        /// </summary>
        public void EditRegister(int index)
        {
            if (values.Length == 0 || index >= values.Length) return;
            OnViewValueChanged(index, values[index]);
        }

        public void ClearRegisterValues()
        {
            this.SafeInvoke(() =>
            {
                // When there is no canvas the states are left as they are, not just left undrawn.
                if (graphics == null) return;
                for (var i = 0; i < values.Length; i++)
                {
                    values[i].State = false;
                    values[i].DrawIR(graphics);
                }

                Invalidate();
            });
        }

        public override void Draw()
        {
            if (values.Length == 0) return;

            this.SafeInvoke(() =>
            {
                foreach (var led in values)
                {
                    // Only lamps flagged updated are drawn, which keeps a full Draw cheap after
                    // small changes.
                    if (led.updated && graphics != null)
                    {
                        led.DrawIR(graphics);
                        Invalidate(new Rectangle(led.Location, led.Size));
                    }
                }
            });
        }

        public override void CreateGrid()
        {
            base.CreateGrid();

            // This centers the lamp in its cell using integer division. With a 20x20 cell and a
            // 13x13 lamp the offset is 7x7, halved to 3x3.
            var ledCenteredOffset = CellSize - LEDSize;
            ledCenteredOffset.Width /= 2;
            ledCenteredOffset.Height /= 2;
            for (var i = 0; i < CellCount; i++)
            {
                // ReverseOrder mirrors the columns within each row. With 8 columns, i = 0 maps to
                // column 7 and i = 9 maps to column 6.
                var index = ReverseOrder ? (ColumnCount - (i % ColumnCount)) - 1 : i % ColumnCount;
                var point = new Point(index * CellSize.Width + GridPadding.Width, i / ColumnCount * CellSize.Height + GridPadding.Height);

                // Existing lamps are reused, so their states survive a rebuild.
                values[i] = values[i] ?? new LED();
                values[i].Location = point + ledCenteredOffset;
                values[i].Size = LEDSize;
                values[i].ActiveColor = LEDActiveColor;
                values[i].InactiveColor = LEDInactiveColor;
                // The canvas is new, so every lamp has to be drawn on it again.
                values[i].updated = true;
            }
            // Every lamp was just flagged updated, so this draws them all.
            Draw();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
