using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IxneFen.Classes;
using Xunit;

// The shared classes keep their state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxneFen.Classes.Tests
{
    /// <summary>
    /// Gives each test its own registry key and data folder, as a fresh, unlicensed machine.
    /// </summary>
    public abstract class IsolatedTest : IDisposable
    {
        protected readonly string DataPath;

        protected IsolatedTest()
        {
            SharedGlobals.KEYPROGRAM = "Test" + Guid.NewGuid().ToString("N");
            DataPath = Path.Combine(Path.GetTempPath(), SharedGlobals.KEYPROGRAM);
            SharedGlobals.AppLocalDataPath = DataPath;
            SharedGlobals.AppStartPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            SharedGlobals.DebugLog = "";
            SharedGlobals.HardStop = false;
            SharedGlobals.DiagnosticMode = false;
            SharedGlobals.NoSSL = false;
            SharedGlobals.ClearSessionLog();
        }

        public void Dispose()
        {
            SharedGlobals.BASEKEY.CreateSubKey(SharedGlobals.KEYFOLDER).CreateSubKey(SharedGlobals.KEYCOMPANY).DeleteSubKeyTree(SharedGlobals.KEYPROGRAM, false);
            if (Directory.Exists(DataPath))
                Directory.Delete(DataPath, true);
        }
    }

    /// <summary>
    /// Answers modal dialogs the way a person would, from a timer that ticks inside their modal loops.
    /// </summary>
    public static class Dialogs
    {
        public class Step
        {
            public Func<Form, bool> When;
            public Action<Form> Act;
        }

        /// <summary>
        /// When the topmost dialog has this caption, act on it.
        /// </summary>
        public static Step On(string caption, Action<Form> act)
        {
            return new Step { When = f => f.Text == caption, Act = act };
        }

        public static Step Close(string caption)
        {
            return On(caption, f => f.Close());
        }

        public static Step Click(string caption, string button)
        {
            return On(caption, f => Find<Button>(f, button).PerformClick());
        }

        /// <summary>
        /// Runs action and takes the steps in order, each once the topmost dialog matches it. A step
        /// is counted before it acts, so the next one can answer a dialog that it opens. Fails when a
        /// step is left over; after 20 seconds without progress the dialogs are closed.
        /// </summary>
        public static void Answer(Action action, params Step[] steps)
        {
            int next = 0;
            string last = "";
            DateTime deadline = DateTime.Now.AddSeconds(20);
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (top == null)
                    return;
                last = top.Text;
                if (next < steps.Length && steps[next].When(top))
                {
                    deadline = DateTime.Now.AddSeconds(20);
                    // Posted, not run in the tick: a timer does not tick again until its tick
                    // returns, and the step may open a dialog that a later step answers.
                    Step step = steps[next++];
                    top.BeginInvoke((MethodInvoker)(() => step.Act(top)));
                }
                else if (DateTime.Now > deadline)
                    top.Close();
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            Assert.True(next == steps.Length, "dialog step " + next + " of " + steps.Length + " was not reached; the last dialog was " + last);
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }
    }
}
