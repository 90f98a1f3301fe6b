using System;
using System.Linq;
using System.Windows.Forms;

namespace FunctionBlocks.Tests
{
    // Drives the next modal dialog a test opens: the act runs once the form shows, on the UI thread.
    public static class DialogDriver
    {
        public static void Next(Action<Form> act)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (form == null) return;
                timer.Stop();
                timer.Dispose();
                act(form);
            };
            timer.Start();
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static void Click(Form form, string buttonName)
        {
            Find<Button>(form, buttonName).PerformClick();
        }
    }
}
