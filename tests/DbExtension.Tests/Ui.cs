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
            Steps(action, Click(button));
        }

        /// <summary>A step that clicks the button of the first dialog that has it.</summary>
        public static Func<Form, bool> Click(string button)
        {
            return form =>
            {
                Button found = Find<Button>(form).FirstOrDefault(b => b.Text.Replace("&", "") == button);
                if (found == null)
                    return false;
                form.BeginInvoke((Action)found.PerformClick);
                return true;
            };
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
                {
                    if (!form.Visible)
                        continue;
                    if (next < steps.Length && steps[next](form))
                    {
                        next++;
                        return;
                    }
                    // A dialog no step expects is dismissed, so that the test fails instead of waiting.
                    Button leave = next < steps.Length ? null : Find<Button>(form).FirstOrDefault(b => b.Text.Replace("&", "") == "Cancel" || b.Text.Replace("&", "") == "OK");
                    if (leave != null && !(form is IBMVSDesigner))
                    {
                        form.BeginInvoke((Action)leave.PerformClick);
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
        /// A step that clicks the button of a dialog of type T, after filling it. The click is
        /// posted, so a dialog it opens in turn runs outside the timer's tick.
        /// </summary>
        public static Func<Form, bool> On<T>(string button, Action<T> fill = null) where T : Form
        {
            return form =>
            {
                if (!(form is T))
                    return false;
                if (fill != null)
                    fill((T)form);
                Button found = Find<Button>(form).First(b => b.Text.Replace("&", "") == button);
                form.BeginInvoke((Action)found.PerformClick);
                return true;
            };
        }

        /// <summary>A step that clicks OK on a message box, once the check has read it.</summary>
        public static Func<Form, bool> MessageOk(Action<Form> check = null)
        {
            return form =>
            {
                if (form is IBM.Data.Tools.db2vwiz.CreateWizard || form is IBMVSDesigner)
                    return false;
                Button ok = Find<Button>(form).FirstOrDefault(b => b.Text.Replace("&", "") == "OK");
                if (ok == null)
                    return false;
                if (check != null)
                    check(form);
                form.BeginInvoke((Action)ok.PerformClick);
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
