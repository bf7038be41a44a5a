/*
 * Gives the WinForms tests one long-lived STA thread with a running message loop, marshals each
 * test body onto it through a hidden host form, and disposes the other forms the body left open. A
 * second background thread polls the open forms, closes message boxes and records their text for
 * Messages, so modal dialogs do not block a test. WaitFor and Pump keep messages flowing while a
 * test waits on downloads or timers. Parallel test execution is turned off for the assembly, so
 * only one test drives this thread at a time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SellaTix.Tests
{
    /// <summary>
    /// Runs test bodies on one WinForms thread and closes the forms they leave open; pumps messages
    /// while waiting; closes every message box that opens (on any thread), keeping its text.
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// Shared by the closer thread and readers of Messages, and only touched under its own
        /// lock.
        /// </summary>
        private static readonly List<string> messages = new List<string>();
        /// <summary>
        /// Boxes already recorded, so a box that stays open across several polls is recorded once.
        /// </summary>
        private static readonly HashSet<Form> closed = new HashSet<Form>();
        /// <summary>
        /// Hidden form whose window lives on the UI thread; Invoke on it runs code there.
        /// </summary>
        private static Form host;

        static Ui()
        {
            // The UI thread must not touch this class's fields before this constructor ends.
            ManualResetEvent ready = new ManualResetEvent(false);
            Form form = null;
            Thread ui = new Thread(() =>
            {
                form = new Form();
                // Reading Handle creates the window on this thread, which Invoke needs even though
                // the form is never shown.
                IntPtr handle = form.Handle;
                ready.Set();
                Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            // Waits until the form exists, so host is set before Run can be called.
            ready.WaitOne();
            host = form;
            Thread closer = new Thread(CloseMessageBoxes);
            closer.IsBackground = true;
            closer.Start();
        }

        public static void Run(Action body)
        {
            Exception failure = null;
            // Invoke blocks until the body ends on the UI thread; its exception is caught there
            // and rethrown below so xUnit sees it on the test thread.
            host.Invoke(new Action(() =>
            {
                try
                {
                    body();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                // The forms are copied into a list first, because disposing one removes it from
                // OpenForms during the loop.
                foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
                {
                    if (form != host)
                    {
                        form.Dispose();
                    }
                }
            }));
            if (failure != null)
            {
                // Keeps the original exception as the inner one, with its message on top.
                throw new TargetInvocationException(failure.Message, failure);
            }
        }

        /// <summary>Pumps messages until the condition holds; false after the timeout.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                // DoEvents lets the UI thread handle messages while the body running on it waits.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public static void Pump(int milliseconds)
        {
            // A condition that never holds makes WaitFor pump for the full time.
            WaitFor(() => false, milliseconds);
        }

        /// <summary>Texts of the message boxes closed so far.</summary>
        public static string[] Messages
        {
            get
            {
                lock (messages)
                {
                    return messages.ToArray();
                }
            }
        }

        public static T Find<T>(Control root, string name = null) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                // Depth-first: a child is matched before its own children, then the next sibling;
                // the first match wins, or null if none.
                if (child is T && (name == null || child.Name == name))
                {
                    return (T)child;
                }
                T found = Find<T>(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static void CloseMessageBoxes()
        {
            while (true)
            {
                Thread.Sleep(50);
                try
                {
                    foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
                    {
                        // Message boxes are recognised by their type name and their text is read
                        // from a private field by reflection; closed.Add is false for a box
                        // handled before.
                        if (form.GetType().Name == "MessageBoxForm" && form.IsHandleCreated && closed.Add(form))
                        {
                            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                            lock (messages)
                            {
                                messages.Add((string)text.GetValue(form));
                            }
                            // BeginInvoke closes the box on its own thread without blocking this
                            // poller.
                            form.BeginInvoke(new Action(form.Close));
                        }
                    }
                }
                catch (InvalidOperationException)
                {
                    // The list of open forms changed while it was read; look again.
                }
            }
        }

        /// <summary>
        /// Turns the non-generic collection into IEnumerable&lt;Form&gt; so it can be copied into a
        /// List.
        /// </summary>
        private static IEnumerable<Form> Cast(this FormCollection forms)
        {
            foreach (Form form in forms)
            {
                yield return form;
            }
        }
    }
}
