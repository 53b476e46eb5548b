/*
 * Thread helpers for a Windows Forms UI. They give a bool flag that worker and UI threads can read
 * and write atomically, and two wrappers that run an action on a control's UI thread, either
 * queued or waiting for it to finish. Both wrappers swallow every exception, so a failing action,
 * or a control that cannot take the call, ends silently.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace WelsaTro
{
    /// <summary>
    /// Thread-safe wrapper for bool
    /// </summary>
    public sealed class AtomicBool
    {
        /// <summary>
        /// Held as an int because Interlocked operates on int, not bool.
        /// </summary>
        private int _value; // 0 = false, 1 = true

        public AtomicBool(bool initialValue = false)
        {
            _value = initialValue ? 1 : 0;
        }

        /// <summary>
        /// Trả về giá trị bool hiện tại.
        /// </summary>
        public bool Get()
        {
            // Comparing with 0 and writing 0 leaves the value unchanged either way, which gives an
            // atomic, fenced read.
            return Interlocked.CompareExchange(ref _value, 0, 0) == 1;
        }

        /// <summary>
        /// Đặt giá trị bool.
        /// </summary>
        public void Set(bool value)
        {
            Interlocked.Exchange(ref _value, value ? 1 : 0);
        }

        /// <summary>
        /// Đặt giá trị bool về false.
        /// </summary>
        public void Reset()
        {
            Interlocked.Exchange(ref _value, 0);
        }
    }

    public class TGMTthread
    {
        public static void BeginInvokeSafe(Control control, Action action)
        {
            try
            {
                if (control.InvokeRequired)
                {
                    // Queues the action and returns without waiting for it.
                    _ = control.BeginInvoke(action);
                }
                else
                {
                    action();
                }
            }
            catch
            {

            }
        }

        public static void InvokeSafe(Control control, Action action)
        {
            try
            {
                if (control.InvokeRequired)
                {
                    // Blocks the calling thread until the UI thread has run the action.
                    _ = control.Invoke(action);
                }
                else
                {
                    action();
                }
            }
            catch
            {

            }
        }
    }
}
