// Stand-in for the flowchart host program, and its Main.
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Extensions.Collections;
using Flowchart.Activity;
using KondoRobot.Rcb4;

namespace Flowchart.Activity
{
    public interface IActivity : ICloneable
    {
        string Description { get; }
        string Group { get; }
        string BaseName { get; }
        int ImageIndex { get; set; }
        Guid GUID { get; set; }
        string Path { get; set; }
        Point Location { get; set; }
        Size Size { get; set; }
        StringList ProgramCode { get; set; }
        string Hint { get; set; }
        DialogResult ShowDialog();
    }

    public class ActivityBase
    {
        public bool Checked;
        public Canvas MyCanvas;
        public Line[] Lines;
        public int ImageIndex;
        public Guid GUID;
        public string Path, Hint;
        public Point Location;
        public Size Size;
        public StringList ProgramCode = new StringList();

        public virtual ActivityBase Run()
        {
            return this;
        }

        public ActivityBase Run(ActivityBase next)
        {
            return next;
        }
    }
}

namespace Flowchart
{
    public class Canvas
    {
        public object DataPack;
    }

    public class Line
    {
        public enum ConnectModes { Truely, Falsely }

        public ActivityBase From, To;
        public ConnectModes ConnectMode;
    }

    public class Host
    {
        public IActivity Activity;
        public Rcb4 Robot = new Rcb4 { ComPort = new Board() };

        public Host(string plugin)
        {
            var prototype = Activator.CreateInstance(Assembly.LoadFrom(plugin).GetTypes().First(typeof(IActivity).IsAssignableFrom));
            var activity = (ActivityBase)(this.Activity = (IActivity)((IActivity)prototype).Clone());
            activity.MyCanvas = new Canvas { DataPack = this.Robot };
            activity.Lines = new[]
            {
                new Line { From = activity, To = new ActivityBase { Hint = "true" }, ConnectMode = Line.ConnectModes.Truely },
                new Line { From = activity, To = new ActivityBase { Hint = "false" }, ConnectMode = Line.ConnectModes.Falsely }
            };
        }

        public string Step()
        {
            var next = ((ActivityBase)this.Activity).Run();
            return next == this.Activity ? "stays" : next.Hint;
        }

        public static void Main(string[] args)
        {
            var host = new Host(args[0]);
            BitConverter.GetBytes(Convert.ToInt16(args[1], 16)).CopyTo(host.Robot.ComPort.Ram, 58);
            Console.WriteLine(host.Activity.Group + " " + host.Activity.BaseName + " " + host.Activity.Description);
            host.Activity.ShowDialog();
            Console.WriteLine(host.Activity.Hint + "\n" + string.Join("\n", host.Activity.ProgramCode) + "\n" + host.Step());
        }
    }
}
