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
    /// Answers modal dialogs the way a person would, from a timer that ticks inside their modal loop.
    /// </summary>
    public static class Dialogs
    {
        /// <summary>
        /// Runs action; each modal dialog it opens is handed to answer. Returns the dialogs' captions.
        /// </summary>
        public static List<string> Answer(Action action, Action<Form> answer)
        {
            List<string> captions = new List<string>();
            HashSet<Form> seen = new HashSet<Form>();
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (f.Modal && f.Visible && seen.Add(f))
                    {
                        captions.Add(f.Text);
                        answer(f);
                    }
                }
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
            return captions;
        }

        public static void Close(Form f)
        {
            f.Close();
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }
    }
}
