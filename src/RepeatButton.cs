/*
 * A WinForms button that keeps raising Click while the mouse is held. Mouse-down starts a timer
 * with the initial delay; each tick then switches to the repeat delay and calls PerformClick while
 * the button is down; mouse-up stops the timer. OnClick uses the once flag to swallow a single
 * click that arrives after repeating has happened and the button is no longer down.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
namespace IXVAVIO
{
public class RepeatButton : Button
    {
        private Timer m_timer;
        private bool down;
        private bool once;
        private int m_initdelay;
        private int m_repdelay;
        private Container components;
        /// <summary>
        /// Registers with the designer container; if that throws, the button is disposed before the
        /// exception propagates.
        /// </summary>
        public RepeatButton(IContainer container) : this()
        {
            bool flag = false;

            try
            {
                container.Add(this);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        public RepeatButton(){
            bool flag = false;
            try
            {
                down = false;
                once = false;
                // Defaults are 1000 ms before the first repeat and 400 ms between repeats.
                m_initdelay = 1000;
                m_repdelay = 400;
                MouseUp += RepeatButton_MouseUp;
                MouseDown += RepeatButton_MouseDown;
                m_timer = new Timer();
                m_timer.Tick += timerproc;
                m_timer.Enabled = false;
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// The first tick comes after the initial delay; setting Interval here makes every later
        /// tick use the repeat delay.
        /// </summary>
        private void timerproc(object o1, EventArgs e1)
        {
            m_timer.Interval = m_repdelay;
            if (down)
            {
                once = true;
                PerformClick();
            }
        }

        protected override void OnClick(EventArgs e)
        {
            // Clicks pass through unless a repeat has happened and the button is up; that one
            // click is dropped and the flag cleared, so only a single click is ever swallowed.
            if (!once || down)
            {
                base.OnClick(e);
            }
            else
            {
                once = false;
            }
        }

        private void RepeatButton_MouseDown(object sender, MouseEventArgs e)
        {
            m_timer.Interval = m_initdelay;
            m_timer.Enabled = true;
            down = true;
        }

        private void RepeatButton_MouseUp(object sender, MouseEventArgs e)
        {
            m_timer.Enabled = false;
            down = false;
        }

        public int getInitialDelay()
        {
            return m_initdelay;
        }

        /// <summary>
        /// Delays below 100 ms are raised to 100; the new value applies from the next mouse-down.
        /// </summary>
        public void setInitialDelay(int delay)
        {
            m_initdelay = delay;
            if (delay < 100)
            {
                m_initdelay = 100;
            }
        }

        public virtual int getRepeatDelay()
        {
            return m_repdelay;
        }

        /// <summary>
        /// Delays below 100 ms are raised to 100; the new value applies from the next tick.
        /// </summary>
        public void setRepeatDelay(int delay)
        {
            m_repdelay = delay;
            if (delay < 100)
            {
                m_repdelay = 100;
            }
        }
        private void releaseManagedResources()
        {
        }
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    releaseManagedResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
