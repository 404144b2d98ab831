/*
 * Edits a hex mask and compare value and turns them into four comma-separated command packets in
 * ProgramCode, plus a readable Hint. On load the fields are refilled from an existing four-line
 * program. OK rebuilds every line only when both fields are valid, and Cancel leaves ProgramCode
 * and Hint untouched.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Extensions.Collections;
using Flowchart.Activity;

namespace KondoRobot.Rcb4.Dialogs
{
    public class ComparePIODialog : Form
    {
        public Rcb4 Rcb4Settings;
        public IActivity ActiveActivity;
        public StringList ProgramCode = new StringList();
        public string Hint;
        /// <summary>
        /// Both fields show 000 whenever ProgramCode does not hold exactly four lines.
        /// </summary>
        private TextBox mask = new TextBox { Text = "000" }, value = new TextBox { Text = "000" };

        public ComparePIODialog()
        {
            var ok = new Button { Text = "OK" };
            ok.Click += this.Write;
            this.Text = "Compare PIO";
            this.Height = 130;
            this.Load += (sender, e) =>
            {
                for (int line = 1; line < 3 && this.ProgramCode.Count == 4; line++)
                {
                    var code = new ByteList();
                    code.CommaText = this.ProgramCode[line];
                    (line == 1 ? this.mask : this.value).Text = (code[6] | code[7] << 8).ToString("X3");
                }
            };
            this.AcceptButton = ok;
            this.CancelButton = new Button { Text = "Cancel" };
            this.Controls.Add(new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                Controls = { new Label { Text = "Mask" }, this.mask, new Label { Text = "Value" }, this.value, ok, (Control)this.CancelButton }
            });
        }

        // PIO to RAM 0x300, AND mask, SUB value, jump if zero (the program writer sets where).
        private void Write(object sender, EventArgs e)
        {
            // If a field is not hex or either value exceeds 0x3FF, DialogResult stays unset, so
            // the form stays open and nothing changes.
            if (int.TryParse(this.mask.Text, NumberStyles.HexNumber, null, out var mask) &&
                int.TryParse(this.value.Text, NumberStyles.HexNumber, null, out var value) && (mask | value) <= 0x3FF)
            {
                // The packets must stay in this order, because the load handler finds mask and
                // value by their position.
                this.ProgramCode.Clear();
                this.ProgramCode.Add(Code(0x00, 0, 0, 58, 0, 0x00, 0x03, 2));
                this.ProgramCode.Add(Code(0x01, 0, 0x00, 0x03, 2, mask, mask >> 8));
                this.ProgramCode.Add(Code(0x07, 0, 0x00, 0x03, 2, value, value >> 8));
                this.ProgramCode.Add(Code(0x0B, 0, 0, 0, 0));
                this.Hint = $"PIO & {mask:X3} = {value:X3}";
                this.DialogResult = DialogResult.OK;
            }
        }

        // [size, body..., sum of the bytes before it]
        private static string Code(params int[] body)
        {
            // The size byte counts itself and the checksum, so Code(0x0B, 0, 0, 0, 0) yields
            // 7,11,0,0,0,0,18. The byte cast keeps only the low 8 bits of each operand and of the
            // sum.
            var bytes = new[] { body.Length + 2 }.Concat(body);
            return string.Join(",", bytes.Concat(new[] { bytes.Sum() }).Select(b => (byte)b));
        }
    }
}
