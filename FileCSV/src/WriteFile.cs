/*
 * Writes numbers to a CSV file as comma-terminated fields, ending a line after every channels
 * values. Each call opens the file for appending, writes and closes it again. The state kept
 * between calls lives in INFO: whether the file was started, whether to append, whether to stamp
 * times, and channelcount, the position within the current row. The first write of any kind starts
 * the file, either replacing it or adding a line break to an existing one, and every later write
 * adds to its end.
 */
using System;
using System.Globalization;
using System.IO;
namespace FileCSV
{
    public class WriteFile
    {
        private INFO m_Info = new INFO();
        #region constructors
        public WriteFile()
        {
            m_Info.append = false;
            m_Info.created = false;
            m_Info.channelcount = 0;
            m_Info.filename = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\default.CSV";
        }

        public WriteFile(string name)
        {
            m_Info.append = false;
            m_Info.created = false;
            m_Info.channelcount = 0;
            // CheckFilename forces a .CSV extension before the name is stored.
            CheckFilename(ref name);
            m_Info.filename = name;
        }
        #endregion

        #region properties
        public string FileName
        {
            set
            {
                // Setting a name does not reset created, so writes to the new name go through
                // AppendText, which makes the file if missing and otherwise adds to it.
                CheckFilename(ref value);
                m_Info.filename = value;
            }
            get
            {
                return m_Info.filename;
            }
        }

        /// <summary>
        /// Runs the same start-of-file step as AddToFile, then appends headertxt as its own line at
        /// the file's current end; channelcount is not reset, so a header written mid-row lands
        /// after the half-written row. Any failure returns false.
        /// </summary>
        public bool WriteHeader(string headertxt)
        {
            StreamWriter sw;
            try
            {
                // created is set first, so this step runs only for this object's first write,
                // whichever method makes it.
                if (!m_Info.created)
                {
                    m_Info.created = true;
                    if (!m_Info.append)//new file
                        sw = File.CreateText(m_Info.filename);
                    else//append file
                    {
                        sw = File.AppendText(m_Info.filename);
                        // The extra WriteLine ends the existing file's last line so new text
                        // starts on a line of its own.
                        sw.WriteLine();
                    }
                    sw.Close();
                }

                using (sw = File.AppendText(m_Info.filename))
                {
                    sw.WriteLine(headertxt);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        //Write new data to a file, append or new
        public bool AddToFile(ref int[] buffer, ulong size, int channels)
        {
            // channelcount carries over between calls, so a row can span calls: with channels 3,
            // writing 2 values gives "1,2," and a next call with 1 value completes it with "3,"
            // and a line break.
            StreamWriter sw;
            try
            {
                if (!m_Info.created)
                {
                    m_Info.created = true;
                    if (!m_Info.append)//new file
                        sw = File.CreateText(m_Info.filename);
                    else//append file
                    {
                        sw = File.AppendText(m_Info.filename);
                        sw.WriteLine();
                    }
                    sw.Close();
                }
                using (sw = File.AppendText(m_Info.filename))
                {
                    for (ulong i = 0; i < size; i++)
                    {
                        // A value ends the row when channelcount reaches channels − 1; with
                        // channels 1 or less every value gets its own line.
                        if (m_Info.channelcount < (channels - 1))
                        {
                            sw.Write((buffer[i]).ToString() + ',');
                            m_Info.channelcount++;
                        }
                        else
                        {
                            sw.WriteLine((buffer[i]).ToString() + ',');
                            m_Info.channelcount = 0;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        public bool AddToFile(ref float[] buffer, ulong size, int channels)
        {
            StreamWriter sw;
            try
            {
                if (!m_Info.created)
                {
                    m_Info.created = true;
                    if (!m_Info.append)//new file
                        sw = File.CreateText(m_Info.filename);
                    else//append file
                    {
                        sw = File.AppendText(m_Info.filename);
                        sw.WriteLine();
                    }
                    sw.Close();
                }
                using (sw = File.AppendText(m_Info.filename))
                {
                    for (ulong i = 0; i < size; i++)
                    {
                        // The time field is written before each value, not once per row, so with
                        // channels 2 a row holds four fields.
                        if (m_Info.timestamp)
                        {
                            sw.Write(DateTime.Now.ToString() + ',');
                        }
                        // Floats are written with a dot as the decimal separator whatever the
                        // culture, so a comma only ever ends a field.
                        if (m_Info.channelcount < (channels - 1))
                        {
                            sw.Write((buffer[i]).ToString(CultureInfo.InvariantCulture) + ',');
                            m_Info.channelcount++;
                        }
                        else
                        {
                            sw.WriteLine((buffer[i]).ToString(CultureInfo.InvariantCulture) + ',');
                            m_Info.channelcount = 0;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion

        #region private
        private void CheckFilename(ref string name)
        {
            // An empty name makes the Substring below take length −1 and throw, so the constructor
            // or setter throws.
            char[] dot = ".".ToCharArray();
            string extension = ".CSV";
            // The last character is left out of the search, so a name ending in a dot keeps that
            // dot. The extension always becomes ".CSV", so "data.txt" becomes "data.CSV"; only the
            // file name's last dot counts, so "my.dir/run.1.txt" becomes "my.dir/run.1.CSV".
            int index = name.Substring(0, name.Length - 1).LastIndexOfAny(dot);
            // A file name with no dot, or one starting with a dot, keeps the whole text and has
            // ".CSV" added, so ".hidden" becomes ".hidden.CSV".
            if (index <= name.LastIndexOfAny("\\/".ToCharArray()) + 1)
                index = name.Length;
            name = name.Substring(0, index) + extension;
        }
        #endregion

        #region TimeStamp
        /// <summary>
        /// Only read while created is false, so changing it after the first write has no effect.
        /// </summary>
        public bool Append
        {
            set
            {
                m_Info.append = value;
            }
            get
            {
                return m_Info.append;
            }
        }
        public bool TimeStamp
        {
            set
            {
                m_Info.timestamp = value;
            }
            get
            {
                return m_Info.timestamp;
            }
        }
        /// <summary>
        /// channelcount is the index of the next value within the current row, from 0 up to
        /// channels − 1.
        /// </summary>
        private struct INFO
        {
            public bool  timestamp;
            public string filename;
            public bool created;
            public bool append;
            public int channelcount;
        }
        #endregion
    }
}
