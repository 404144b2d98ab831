/*
 * A flowchart activity that tests a controller value and branches on the result. When run, it
 * sends a Move command to the Rcb4 controller on its serial port and takes bytes 2 and 3 of the
 * five-byte reply as a 16-bit value. It masks that value, compares it with an expected value, and
 * follows this activity's true or false line to the next activity. The mask and the expected value
 * come from four comma-separated byte lines in ProgramCode, which ShowDialog edits together with
 * the hint.
 */
using KondoRobot.Rcb4.Dialogs;
using System;
using Extensions.Collections;
using Extensions.Converter;
using Flowchart.Activity;
using ComparePIO.Properties;
using System.Threading;
using System.Drawing;

namespace ComparePIO
{
    public class ComparePIO : ActivityBase, IActivity
    {
        public ComparePIO()
            : base()
        {
        }

        public string Description
        {
            get { return Resource.DescriptionText; }
        }

        public string Group
        {
            get { return "Compare"; }
        }

        public string BaseName
        {
            get { return "CmpPIO"; }
        }

        /// <summary>
        /// Builds a new instance through the parameterless constructor and copies no state from
        /// this one.
        /// </summary>
        public object Clone()
        {
            return new ComparePIO();
        }

        public override ActivityBase Run()
        {
            // Checked stays true for the whole run and is cleared again just before handing over
            // to base.Run.
            this.Checked = true;
            Thread.Sleep(200);
            // This activity stays the next one when the program code is malformed, when
            // Synchronize fails, or when no matching outgoing line exists.
            ActivityBase nextActivity = this;
            // The as-cast yields null when DataPack is not an Rcb4, and reading ComPort then
            // throws.
            var comport = (this.MyCanvas.DataPack as KondoRobot.Rcb4.Rcb4).ComPort;
            if (ProgramCode.Count == 4)
            {
                ByteList code1 = new ByteList(),
                    code2 = new ByteList(),
                    code3 = new ByteList(),
                    code4 = new ByteList();
                code1.CommaText = ProgramCode[0].ToString();
                code2.CommaText = ProgramCode[1].ToString();
                code3.CommaText = ProgramCode[2].ToString();
                code4.CommaText = ProgramCode[3].ToString();

                // Each line must have its exact byte count and its own tag at index 1, such as 9
                // bytes with 1 at index 1 for code2; any mismatch skips the comparison entirely.
                if (code1.Count == 10 && code1[1] == 0 &&
                    code2.Count == 9 && code2[1] == 1 &&
                    code3.Count == 9 && code3[1] == 7 &&
                    code4.Count == 7 && code4[1] == 11)
                {
                    // The mask comes from code2 and the expected value from code3, each read as
                    // two bytes through the ByteList two-argument indexer.
                    var mask = ByteConverter.ByteArrayToInt16(code2[6, 2]);
                    var val = ByteConverter.ByteArrayToInt16(code3[6, 2]);

                    byte[] feedBack = new byte[5];
                    ByteList daten = new ByteList();
                    daten.Bytes = KondoRobot.Rcb4.Command.Move(KondoRobot.Rcb4.Command.DeviceTypes.Flash, KondoRobot.Rcb4.Command.DeviceTypes.Ram, 58, 0, 0x00, 0x00, 2);
                    if (KondoRobot.Rcb4.Command.Synchronize(comport, daten.Bytes, ref feedBack))
                    {
                        // The test passes only when every masked bit equals the expected value;
                        // for a reply of 0x0034, a mask of 0x00F0 and an expected 0x0030, the
                        // masked result is 0x0030 and the true branch is taken.
                        if (((ByteConverter.ByteArrayToInt16(new byte[] { feedBack[2], feedBack[3] }) & mask) - val) == 0)
                        {
                            foreach (var line in this.Lines)
                            {
                                // The From check skips lines that end at this activity, and the
                                // first matching line wins.
                                if (line.ConnectMode == Flowchart.Line.ConnectModes.Truely && line.From == this)
                                {
                                    nextActivity = line.To;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            foreach (var line in this.Lines)
                            {
                                if (line.ConnectMode == Flowchart.Line.ConnectModes.Falsely && line.From == this)
                                {
                                    nextActivity = line.To;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A failed exchange waits 200 ms and leaves this activity as the next one.
                        Thread.Sleep(200);
                    }
                }
            }
            this.Checked = false;
            return base.Run(nextActivity);
        }

        public System.Windows.Forms.DialogResult ShowDialog()
        {
            ComparePIODialog dlg = new ComparePIODialog();
            dlg.Rcb4Settings = this.MyCanvas.DataPack as KondoRobot.Rcb4.Rcb4;
            dlg.ActiveActivity = this;
            // The dialog edits a copy, so cancelling leaves this activity's program code and hint
            // untouched.
            foreach (string str in this.ProgramCode)
            {
                dlg.ProgramCode.Add(str);
            }

            var ret = dlg.ShowDialog();
            if (ret == System.Windows.Forms.DialogResult.OK)
            {
                // The existing list is cleared and refilled rather than replaced, so code holding
                // a reference to it sees the new lines.
                this.ProgramCode.Clear();
                foreach (string str in dlg.ProgramCode)
                {
                    this.ProgramCode.Add(str);
                }
                this.Hint = dlg.Hint;
            }
            return ret;
        }

        /// <summary>
        /// These explicit IActivity members only forward to the matching ActivityBase members.
        /// </summary>
        int IActivity.ImageIndex
        {
            get
            {
                return base.ImageIndex;
            }
            set
            {
                base.ImageIndex = value;
            }
        }

        Guid IActivity.GUID
        {
            get
            {
                return base.GUID;
            }
            set
            {
                base.GUID = value;
            }
        }

        string IActivity.Path
        {
            get
            {
                return base.Path;
            }
            set
            {
                base.Path = value;
            }
        }

        Point IActivity.Location
        {
            get
            {
                return base.Location;
            }
            set
            {
                base.Location = value;
            }
        }

        Size IActivity.Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                base.Size = value;
            }
        }

        StringList IActivity.ProgramCode
        {
            get
            {
                return base.ProgramCode;
            }
            set
            {
                base.ProgramCode = value;
            }
        }

        string IActivity.Hint
        {
            get
            {
                return base.Hint;
            }
            set
            {
                base.Hint = value;
            }
        }
    }
}
