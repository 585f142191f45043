using System;
using System.Collections.Generic;
using System.IO;

namespace melleVan
{
    /// <summary>
    /// This is a small class for logging debug information
    /// </summary>
	public class MiniAppLog
	{
		private static List<string> m_cachedLines = new List<string>();
        public static MiniAppLog Instance
        {
            get { return _instance; }
        }
        private MiniAppLog()
        {
            // Delete log file on app start
            if (File.Exists("melleVan.exe.log"))
            {
                File.Delete("melleVan.exe.log");
            }
        }

		public static void write(string line)
		{
		    DateTime now = DateTime.Now;
			line = String.Format("{0}.{1}.{2} - {3}:{4}:{5}:{6} -- {7}", now.Day, now.Month, now.Year,
				now.Hour, now.Minute, now.Second, now.Millisecond, line);
#if DEBUG
			System.Diagnostics.Debug.WriteLine(line + Environment.NewLine);
#else
			if (m_cachedLines.Count > 0)
			{
				try
				{
					StreamWriter sw = File.AppendText("melleVan.exe.log");
					foreach (string l in m_cachedLines)
						sw.WriteLine(l);
					sw.WriteLine(line);
					sw.Close();
					m_cachedLines.Clear();
				}
				catch (Exception)
				{
					m_cachedLines.Add(line);
				}
			}
			else
			{
				try
				{
					StreamWriter sw = File.AppendText("melleVan.exe.log");
					sw.WriteLine(line);
					sw.Close();
				}
				catch (Exception)
				{
					m_cachedLines.Add(line);
				}
			}
#endif
		}

		public static void write(List<string> lines, string logFile = "melleVan.exe.log")
		{
		    DateTime now = DateTime.Now;
            for (int i = 0; i < lines.Count; i++)
			    lines[i] = String.Format("{0}.{1}.{2} - {3}:{4}:{5}:{6} -- {7}", now.Day, now.Month, now.Year,
				    now.Hour, now.Minute, now.Second, now.Millisecond, lines[i]);
#if DEBUG
			foreach (string line in lines)
				System.Diagnostics.Debug.WriteLine(line);
#else
			try
			{
				StreamWriter sw = File.AppendText(logFile);
				foreach (string l in lines)
					sw.WriteLine(l);
				sw.Close();
				lines.Clear();
			}
			catch (Exception)
			{
			}
#endif
		}

        private static MiniAppLog _instance = new MiniAppLog();
	}
}
