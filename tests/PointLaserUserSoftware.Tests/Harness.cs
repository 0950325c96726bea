// Test helpers: one UI thread for every test, a sensor line of each test's own (socat and the
// stand-in sensors from stubs/), and Form1 started as Program starts it.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PointLaserUserSoftware.Tests
{
    public static class Ui
    {
        private static readonly Control invoker;

        /// <summary>
        /// One STA thread with its own message loop serves every test; all UI work is marshalled to
        /// it through invoker.
        /// </summary>
        static Ui()
        {
            var ready = new ManualResetEvent(false);
            Control created = null;
            var thread = new Thread(() =>
            {
                created = new Control();
                // Forces the handle to exist on this thread, which Invoke needs and which binds
                // the calls to this thread.
                created.CreateControl();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // invoker must be set before any Do or Post runs.
            ready.WaitOne();
            invoker = created;
        }

        /// <summary>
        /// Invoke blocks until the UI thread has run func, and an exception thrown there comes back
        /// to the caller.
        /// </summary>
        public static T Do<T>(Func<T> func) => (T)invoker.Invoke(func);

        public static void Do(Action action) => invoker.Invoke(action);

        /// <summary>Runs action on the UI thread without waiting, for what opens a modal window.</summary>
        public static void Post(Action action) => invoker.BeginInvoke(action);

        /// <summary>
        /// Polls value on the UI thread every 50 ms until it differs from default(T), so a bool is
        /// waited for until true; null, 0 or false can never end the wait. Fails the test after the
        /// given seconds.
        /// </summary>
        public static T WaitFor<T>(Func<T> value, int seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                T result = Do(value);
                if (!Equals(result, default(T)))
                {
                    return result;
                }
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out waiting");
                Thread.Sleep(50);
            }
        }

        public static T Get<T>(object owner, string name)
        {
            // Walks up the base types because private fields of a base class are not found through
            // the derived type.
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            // A Type as owner means a static method. Only the name and the argument count are
            // matched; the first such overload wins.
            Type type = owner as Type ?? owner.GetType();
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo method = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                if (method != null)
                {
                    return method.Invoke(owner is Type ? null : owner, args);
                }
            }
            throw new MissingMethodException(type.Name, name);
        }
    }

    /// <summary>A pseudo-terminal pair with the stand-in sensors on one end.</summary>
    public sealed class SensorLine : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "line" + Guid.NewGuid().ToString("N"));
        private readonly Process socat;
        private Process simulator;
        /// <summary>The latest value each sensor stored, keyed "id register".</summary>
        public readonly ConcurrentDictionary<string, int> Stored = new ConcurrentDictionary<string, int>();

        public SensorLine(params int[] ids)
        {
            Directory.CreateDirectory(dir);
            // socat joins two raw pseudo-terminals: the app end at Port and the simulator end at
            // SimEnd.
            socat = Process.Start(new ProcessStartInfo("socat",
                $"pty,raw,echo=0,link={dir}/app pty,raw,echo=0,link={dir}/sim") { UseShellExecute = false });
            // Waits at most 5 s for both links to appear.
            SpinWait.SpinUntil(() => File.Exists(SimEnd) && File.Exists(Port), 5000);
            Restart(ids);
        }

        public string Port => dir + "/app";

        public string SimEnd => dir + "/sim";

        /// <summary>Puts a new simulator with these ids on the line; no ids leaves the line silent.</summary>
        public void Restart(params int[] ids)
        {
            StopSimulator();
            if (ids.Length == 0)
            {
                return;
            }
            // SENSOR_SIM names the simulator program, run under mono with the simulator end and
            // the ids as arguments.
            var info = new ProcessStartInfo("mono", Environment.GetEnvironmentVariable("SENSOR_SIM") + " " + SimEnd + " " + string.Join(" ", ids))
            { UseShellExecute = false, RedirectStandardOutput = true };
            simulator = Process.Start(info);
            simulator.OutputDataReceived += (s, e) =>
            {
                string[] words = e.Data?.Split(' ');
                // Six-word lines carry a stored value: word 1 is the id, word 3 the register, word
                // 5 the value. Other lines and null are ignored.
                if (words?.Length == 6)
                {
                    Stored[words[1] + " " + words[3]] = int.Parse(words[5]);
                }
            };
            simulator.BeginOutputReadLine();
            Thread.Sleep(700);
        }

        public int? Value(int id, int register)
        {
            // Lets asynchronously read output reach Stored first. Null means the register was
            // never written.
            Thread.Sleep(200);
            return Stored.TryGetValue(id + " " + register, out int v) ? v : (int?)null;
        }

        private void StopSimulator()
        {
            // Waits for the exit so that a new simulator never shares the line with the old one.
            if (simulator != null && !simulator.HasExited)
            {
                simulator.Kill();
                simulator.WaitForExit();
            }
        }

        public void Dispose()
        {
            StopSimulator();
            socat.Kill();
            Directory.Delete(dir, true);
        }
    }

    /// <summary>Form1 on the UI thread, connected through its own dialog to a sensor line.</summary>
    public sealed class App : IDisposable
    {
        public readonly SensorLine Line;
        public Form1 Form;

        public App(params int[] ids)
        {
            Line = new SensorLine(ids);
            // Posted rather than invoked because starting Form1 brings up the modal connection
            // dialog, and Do would block until it closed. Form is assigned only later, so Connect
            // waits for the dialog itself.
            Ui.Post(() =>
            {
                Form = new Form1();
                Form.Show();
            });
        }

        /// <summary>Types the port into the connection dialog and presses connect; returns the
        /// dialog's error, or null once the main window is up.</summary>
        public string Connect(string port)
        {
            LinkPortWin dialog = Ui.WaitFor(() => Application.OpenForms.OfType<LinkPortWin>().FirstOrDefault());
            string error = Ui.Do(() =>
            {
                Ui.Get<ComboBox>(dialog, "portBox").Text = port;
                Ui.Get<Button>(dialog, "connectButton").PerformClick();
                return dialog.DialogResult == DialogResult.OK ? null : Ui.Get<Label>(dialog, "errorLabel").Text;
            });
            if (error == null)
            {
                // After OK, waits until the main window is visible.
                Ui.WaitFor(() => Form != null && Form.Visible);
            }
            return error;
        }

        public static App Connected(params int[] ids)
        {
            var app = new App(ids);
            Assert.Null(app.Connect(app.Line.Port));
            return app;
        }

        public T Get<T>(string name) => Ui.Get<T>(Form, name);

        public void Click(string button) => Ui.Do(() => Get<Button>(button).PerformClick());

        /// <summary>Presses 查询 and waits until the first answering sensor's settings are loaded.</summary>
        public void Search()
        {
            Click("uiButton5");
            WaitForSearch();
        }

        public void WaitForSearch()
        {
            // Waits for the list to be cleared first, so that a selection left from an earlier
            // search is not mistaken for the new one.
            Ui.WaitFor(() => Get<ComboBox>("SCXZBox").SelectedIndex == -1);
            Ui.WaitFor(() => Get<ComboBox>("SCXZBox").SelectedIndex == 0 && Get<Button>("uiButton5").Enabled);
        }

        /// <summary>Presses 单次读取 and waits for the first tile's reading.</summary>
        public void SingleRead()
        {
            // Counts before the click so that the wait is for exactly one more reading.
            int count = Tiles[0].ExcelX.Count;
            Click("uiButton4");
            Ui.WaitFor(() => Tiles[0].ExcelX.Count == count + 1);
        }

        public Controls.SensorControl[] Tiles =>
            Ui.Do(() => Get<FlowLayoutPanel>("flowLayoutPanel1").Controls.Cast<Controls.SensorControl>().ToArray());

        /// <summary>
        /// OnClick is protected, so it is called through reflection.
        /// </summary>
        public void ClickTile(Controls.SensorControl tile) => Ui.Do(() => Ui.Call(tile, "OnClick", EventArgs.Empty));

        /// <summary>Waits for the next message box, closes it and returns its text.</summary>
        public string Message()
        {
            return Ui.WaitFor(() =>
            {
                // The message box is found by its type name and closed before its text is
                // returned.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                box?.Close();
                return box == null ? null : Ui.Get<string>(box, "msgbox_text");
            });
        }

        public void Dispose()
        {
            Ui.Do(() =>
            {
                typeof(Form1).GetField("run", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Form, false);
                Ui.Get<SerialPort>(Form, "serialPort").Close();
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                {
                    open.Close();
                }
            });
            // Gives the closing forms a moment before the line is torn down; the line goes last,
            // after the port is closed.
            Thread.Sleep(300);
            Line.Dispose();
        }
    }
}
