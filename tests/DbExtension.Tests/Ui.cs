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
