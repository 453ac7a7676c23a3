using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    // Shows a form as its caller does, runs a test's script on its UI thread, and answers each
    // message box that appears (on any thread) by closing it, keeping its text. Then it closes the
    // form, again until it is closed: Mono ignores the close while a message box holds the form.
    internal static class Ui
    {
        internal class Result
        {
            public readonly List<string> Messages = new List<string>();
            public bool Closed; // by the script
            public string FolderToPick;
        }

        public static Result ShowDialog(Form form, Action<Result> script)
        {
            Result result = new Result();
            Exception failure = null;
            HashSet<Form> answered = new HashSet<Form>();
            bool scripted = false, closed = false;
            using (new System.Threading.Timer(_ => Answer(result, answered, scripted && !closed ? form : null), null, 100, 100))
            {
                Thread thread = new Thread(() =>
                {
                    form.FormClosed += (s, e) => { closed = true; result.Closed = !scripted; };
                    form.Shown += (s, e) => form.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            script(result);
                        }
                        catch (Exception ex)
                        {
                            failure = ex;
                        }
                        scripted = true;
                    }));
                    form.ShowDialog();
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "the dialog did not close");
            }
            if (failure != null)
                throw new Exception("The script failed: " + failure.Message, failure);
            return result;
        }

        private static void Answer(Result result, HashSet<Form> answered, Form closing)
        {
            lock (answered)
            try
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (!box.IsHandleCreated || !answered.Add(box))
                        continue;
                    if (box.GetType().Name == "DialogForm")
                    {
                        // The folder picker returns the folder that the test names.
                        FolderBrowserDialog picker = Field<FolderBrowserDialog>(box, "owner");
                        box.BeginInvoke((Action)(() =>
                        {
                            picker.SelectedPath = result.FolderToPick;
                            box.DialogResult = DialogResult.OK;
                        }));
                    }
                    else if (box.GetType().Name == "MessageBoxForm")
                    {
                        result.Messages.Add(Field<string>(box, "msgbox_text"));
                        box.BeginInvoke((Action)box.Close);
                    }
                }
                if (closing != null)
                    closing.BeginInvoke((Action)closing.Close);
            }
            catch (InvalidOperationException)
            {
                // The list of open forms changed while it was read, or the form closed meanwhile;
                // the next tick reads it again.
            }
        }

        // Pumps the UI thread until the condition holds.
        public static void Until(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        public static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }
    }
}
