using System;
using System.Linq;
using System.Windows.Forms;
using IBM.Data.Tools.GUI.Designers;

namespace DbExtension.Tests
{
    /// <summary>
    /// Answers dialogs as a user would, and finds the designer windows a command opened.
    /// </summary>
    public static class Ui
    {
        /// <summary>Runs the action; the first dialog it shows gets the button clicked.</summary>
        public static void Answer(string button, Action action)
        {
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    Button found = Find<Button>(form).FirstOrDefault(b => b.Text.Replace("&", "") == button);
                    if (found != null)
                    {
                        timer.Stop();
                        found.PerformClick();
                        return;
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
        }

        /// <summary>
        /// Runs the action while a user works through its dialogs: each step is tried on the open
        /// windows until it says it has done its part, then the next step is tried.
        /// </summary>
        public static void Steps(Action action, params Func<Form, bool>[] steps)
        {
            int next = 0;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    if (next < steps.Length && form.Visible && steps[next](form))
                    {
                        next++;
                        return;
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
        }

        /// <summary>A step that clicks the button of a dialog of type T, after filling it.</summary>
        public static Func<Form, bool> On<T>(string button, Action<T> fill = null) where T : Form
        {
            return form =>
            {
                if (!(form is T))
                    return false;
                if (fill != null)
                    fill((T)form);
                Find<Button>(form).First(b => b.Text.Replace("&", "") == button).PerformClick();
                return true;
            };
        }

        /// <summary>A step that clicks OK on a message box.</summary>
        public static Func<Form, bool> MessageOk()
        {
            return form =>
            {
                if (form is IBM.Data.Tools.db2vwiz.CreateWizard || form is IBMVSDesigner)
                    return false;
                Button ok = Find<Button>(form).FirstOrDefault(b => b.Text.Replace("&", "") == "OK");
                if (ok == null)
                    return false;
                ok.PerformClick();
                return true;
            };
        }

        public static System.Collections.Generic.IEnumerable<T> Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T)
                    yield return (T)child;
                foreach (T inner in Find<T>(child))
                    yield return inner;
            }
        }

        /// <summary>The designer window of the kind that is open, closed once the test has read it.</summary>
        public static T TakeDesigner<T>() where T : IBMVSDesigner
        {
            T designer = Application.OpenForms.OfType<T>().Last();
            designer.Close();
            return designer;
        }
    }
}
