/*
 * Appends one record per exception to error_log.txt in the working directory: a timestamp, the
 * exception text, then each Data entry as key=value, comma-separated and followed by a blank line.
 */
using System;
using System.IO;

namespace JALTAVIK {
    class Errors {
        private const string LOG_FILE = "error_log.txt";

        public static void report(Exception e) {
            StreamWriter log = new FileInfo(LOG_FILE).AppendText();
            log.Write(DateTime.Now);
            log.Write("," + e);
            foreach (System.Collections.DictionaryEntry entry in e.Data) {
                log.Write("," + entry.Key + "=" + entry.Value);
            }
            log.WriteLine();
            log.WriteLine();
            log.Flush();
            log.Close();

        }
    }
}
