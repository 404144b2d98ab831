/*
 * Loads the plugin into the stub Host and drives its modal dialog through Application.Idle,
 * filling the text boxes and pressing OK or Cancel. It then checks the program code, the hint and
 * which line Step follows. xUnit builds a new instance per test, so each test starts from a fresh
 * Host and robot RAM.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Flowchart;
using Xunit;

namespace Tests
{
    public class ComparePIOTests
    {
        private Host host = new Host(typeof(ComparePIO.ComparePIO).Assembly.Location);

        private void Edit(bool ok, params string[] texts)
        {
            // ShowDialog blocks, so the fields are filled on the first idle after the form opens.
            // The handler then unhooks itself so that later dialogs are not answered twice.
            void Answer(object sender, EventArgs e)
            {
                foreach (var form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    Application.Idle -= Answer;
                    // Zip pairs the fields in panel order, mask then value, and stops at the
                    // shorter list, so passing no texts keeps the loaded values. ToList forces the
                    // lazy Zip to run.
                    form.Controls[0].Controls.OfType<TextBox>().Zip(texts, (field, text) => field.Text = text).ToList();
                    (ok ? form.AcceptButton : form.CancelButton).PerformClick();
                }
            }
            Application.Idle += Answer;
            this.host.Activity.ShowDialog();
        }

        [Fact]
        public void PaletteShowsTheActivity()
        {
            Assert.Equal("Compare CmpPIO", this.host.Activity.Group + " " + this.host.Activity.BaseName);
            Assert.Contains("PIO", this.host.Activity.Description);
        }

        [Fact]
        public void DialogWritesOnOkOnly()
        {
            this.Edit(true, "3FF", "2A5");
            var code = this.host.Activity.ProgramCode.ToArray();
            this.Edit(false, "1", "1");
            // Pressing OK with untouched fields must rebuild identical code, which shows that the
            // fields were refilled from the stored packets.
            this.Edit(true);
            Assert.Equal(code, this.host.Activity.ProgramCode);
            Assert.Equal("PIO & 3FF = 2A5", this.host.Activity.Hint);
        }

        [Fact]
        public void RunFollowsTheLineThatTheMaskedPioChooses()
        {
            Assert.Equal("stays", this.host.Step());
            this.Edit(true, "3", "1");
            // 5 & 3 = 1, and 1 - 1 is zero, so the true line is followed. With 6, 6 & 3 = 2 leaves
            // 1, so the false line is followed.
            this.host.Robot.ComPort.Ram[58] = 5;
            Assert.Equal("true", this.host.Step());
            this.host.Robot.ComPort.Ram[58] = 6;
            Assert.Equal("false", this.host.Step());
            this.host.Robot.ComPort = null;
            Assert.Equal("stays", this.host.Step());
        }
    }
}
