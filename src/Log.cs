/*
 * Writes timestamped lines to a single app.log through a static writer shared by all callers.
 * initLogger should run first with a directory path ending in a separator, because the first call
 * that creates the instance fixes where the file goes. Every log overload funnels into writeLog,
 * which locks the writer, writes, flushes and swallows write errors.
 */
using System;
using System.IO;
using System.Threading;

namespace IXVAVIO
{
    public class Log : IDisposable
    {
        /// <summary>
        /// Shared by every log call; stays null when the file could not be opened, and then logging
        /// silently does nothing.
        /// </summary>
        private static StreamWriter _sw = null;
        private static Log _instance = null;

        private string _workDirectory;


        private Log(string workDirectory, bool bReThrowExceptions)
        {
            Exception ex = null;
            string saveTo = (string)workDirectory.Clone();
            _workDirectory = saveTo;
            try
            {
                // The directory is joined directly to "app.log", so "C:\data\" gives
                // "C:\data\app.log" but "C:\data" gives "C:\dataapp.log"; an empty directory
                // resolves "app.log" against the process's current directory. AppendText keeps
                // existing content.
                _sw = File.AppendText(saveTo + "app.log");
            }
            catch (Exception e)
            {
                ex = e;
                if (bReThrowExceptions)
                {
                    throw ex;
                }
            }
        }


        private void closeLogFile()
        {
            if (_sw != null)
            {
                _sw.Close();
            }
        }


        private static string getTime()
        {
            DateTime dt = DateTime.Now;
            return dt.ToString("yyyy.MM.dd - HH:mm:ss : ");
        }


        /// <summary>
        /// Starts with a blank line to set the entry apart, then writes the message, the
        /// exception's message, its full text and its stack trace as separate timestamped lines; e
        /// must not be null.
        /// </summary>
        public static void log(string msg, Exception e)
        {
            writeLog(msg, true);
            writeLog(e.Message, false);
            writeLog(e.ToString(), false);
            writeLog(e.StackTrace, false);
        }


        public static void log(string msg, int num, string msg2, int num2, string msg3, int num3, string msg4, int num4, string msg5, int num5, string msg6, int num6, string msg7)
        {
            writeLog(msg + Convert.ToString(num) + msg2 + Convert.ToString(num2) + msg3 + Convert.ToString(num3) + msg4 + Convert.ToString(num4) + msg5 + Convert.ToString(num5) + msg6 + Convert.ToString(num6) + msg7, false);
        }


        public static void log(string msg, int num, string msg2, int num2, string msg3, int num3, string msg4, int num4, string msg5, int num5, string msg6)
        {
            writeLog(msg + Convert.ToString(num) + msg2 + Convert.ToString(num2) + msg3 + Convert.ToString(num3) + msg4 + Convert.ToString(num4) + msg5 + Convert.ToString(num5) + msg6, false);
        }


        public static void log(string msg, int num, string msg2, int num2, string msg3, int num3, string msg4, int num4, string msg5)
        {
            writeLog(msg + Convert.ToString(num) + msg2 + Convert.ToString(num2) + msg3 + Convert.ToString(num3) + msg4 + Convert.ToString(num4) + msg5, false);
        }


        public static void log(string msg, int num, string msg2, int num2, string msg3, int num3, string msg4)
        {
            writeLog(msg + Convert.ToString(num) + msg2 + Convert.ToString(num2) + msg3 + Convert.ToString(num3) + msg4, false);
        }


        public static void log(string msg, int num, string msg2, int num2, string msg3)
        {
            writeLog(msg + Convert.ToString(num) + msg2 + Convert.ToString(num2) + msg3, false);
        }


        public static void log(string msg, int num, string msg2)
        {
            writeLog(msg + Convert.ToString(num) + msg2, false);
        }


        public static void log(string msg)
        {
            writeLog(msg, false);
        }


        /// <summary>
        /// If any log call ran before this, the instance already exists and workDir is not used for
        /// the file, though it still appears in the start message.
        /// </summary>
        public static void initLogger(string workDir)
        {
            if (_instance == null)
            {
                _instance = new Log(workDir, true);  // Throws Exception if not possible to write/create to the file.
            }
            writeLog("Started Capture, data files directory = " + workDir, false);
        }


        private static void writeLog(string msg, bool bBlankLineBefore)
        {
            if (_instance == null)
            {
                _instance = new Log("", false); // Won't be able to write/create any files - Does not throw exception since file not needed in this instance.
            }

            if (_sw != null)
            {
                try
                {
                    // The lock serializes writers across threads so lines from concurrent callers
                    // do not interleave; flushing after each line keeps the file current if the
                    // process stops.
                    Monitor.Enter(_sw);
                    if (bBlankLineBefore)
                    {
                        _sw.Write("\r\n");
                    }
                    _sw.WriteLine(getTime() + msg);
                    _sw.Flush();
                }
                catch (Exception)
                {
                }
                finally
                {
                    Monitor.Exit(_sw);
                }
            }
        }


        /// <summary>
        /// Because _sw is static, disposing closes the writer for all logging; later writes fail
        /// inside writeLog and are discarded.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_sw != null)
                {
                    _sw.Close();
                }
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
