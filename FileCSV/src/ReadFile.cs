/*
 * Reads rows of comma-terminated numbers from a CSV file into a flat int or float buffer, a set
 * number of rows per call. The INFO struct holds the shared state: the file name, the channel
 * count, a flag for each being set, whether the StreamReader is open, and a row counter. Read does
 * nothing until both a file name and a channel count are given. The first Read opens the file and
 * later calls go on where the last stopped, while CloseDataFile or a new file name makes the next
 * Read start from the top.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
namespace FileCSV
{
    public class ReadFile
    {
        private StreamReader sr = null;
        private INFO m_Info = new INFO();
        #region constructors
        /// <summary>
        /// Leaves both the file and channel flags false, so Read returns false until a file name
        /// and a channel count are given.
        /// </summary>
        public ReadFile()
        {
            m_Info.chan = false;
            m_Info.file = false;
            m_Info.filename = "";
            m_Info.channelcount = 0;
            m_Info.channels = 0;
            m_Info.pos = 0;
            m_Info.open = false;
        }

        /// <summary>
        /// Sets the file name but not the channel count, so Channels must still be set before Read
        /// succeeds; no file is opened here.
        /// </summary>
        public ReadFile(string name)
        {
            m_Info.chan = false;
            m_Info.file = true;
            m_Info.channelcount = 0;
            m_Info.filename = name;
            m_Info.channels = 0;
            m_Info.pos = 0;
            m_Info.open = false;
        }

        public ReadFile(string name, int chan)
        {
            m_Info.chan = true;
            m_Info.file = true;
            m_Info.channelcount = 0;
            m_Info.filename = name;
            m_Info.channels = chan;
            m_Info.pos = 0;
            m_Info.open = false;
        }
        #endregion

        #region OpenDialog
        /// <summary>
        /// Shows a blocking picker for .csv files, starting on the desktop. On OK the chosen path
        /// replaces the file name and any open reader is closed, so the next Read opens the new
        /// file from its first line; Cancel returns false and changes nothing.
        /// </summary>
        public bool OpenDialog()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            dlg.Filter = "Data File(*.CSV)|*.csv";
            dlg.FilterIndex = 0;
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                m_Info.filename = dlg.FileName;
                m_Info.file = true;
                CloseDataFile();
                return true;
            }
            return false;
        }
        #endregion

        #region properties
        public string FileName
        {
            set
            {
                m_Info.file = true;
                m_Info.pos = 0;
                m_Info.filename = value;
                // Closing here is what makes the next Read reopen the file at its first line.
                CloseDataFile();
            }
            get
            {
                return m_Info.filename;
            }
        }

        public int Channels
        {
            set
            {
                m_Info.chan = true;
                m_Info.pos = 0;
                m_Info.channels = value;
            }
            get
            {
                return m_Info.channels;
            }
        }
        #endregion

        #region read from file
        //read from file into buffer
        public bool Read(ref int[] buffer, ref int size)
        {
            // Reads up to size rows of m_Info.channels values each into buffer, which needs at
            // least size × channels entries; bufpos only grows, so row r, field c lands at r ×
            // channels + c, and with channels 3 and size 2 six entries are filled.
            ulong i;
            ulong endpos;
            ulong bufpos;
            string str = "";

            if (!m_Info.file || !m_Info.chan)
                return false;
            if (!File.Exists(m_Info.filename))
                return false;
            bufpos = 0;
            // endpos only bounds the row count and does no seeking: with pos 10 and size 5, rows
            // are counted 10 to 14 and pos becomes 15 on success.
            endpos = (m_Info.pos + (ulong)size);
            // The file is opened once and then stays open between calls; the Channels setter resets
            // pos but does not reopen the reader, and the FileName setter closes it.
            if (!m_Info.open)
            {
                // OpenTextFile sits outside the try, so a file that exists but can't be opened
                // throws to the caller instead of returning false.
                if (!OpenTextFile())
                    return false;
            }
            try
            {
                for (i = m_Info.pos; i < endpos; i++)
                {
                    if ((str = sr.ReadLine()) != null)
                    {
                        int remaining = 0;
                        int pos = 0;
                        int start = 0;
                        for (int j = 0; j < m_Info.channels; j++)
                        {
                            // Searching only from start on walks the line one field at a time; for
                            // "1.5,2,3," with two channels, the values 1 and 2 are taken and the
                            // rest of the line is ignored.
                            remaining = str.Length - start;
                            pos = str.IndexOf(",", start, remaining);
                            // Only a field followed by a comma is read; with no comma left the
                            // channel gets 0, so "4,5" with two channels gives 4 and 0, and short
                            // rows are padded with zeros.
                            if (pos == -1)
                                buffer[bufpos++] = 0;
                            else
                            {
                                // The value is read with a dot as the decimal separator, as
                                // WriteFile writes it, and cast to int, which drops the fraction,
                                // so 2.7 becomes 2; text that isn't a number throws and lands in
                                // the catch below.
                                buffer[bufpos++] = (int)Convert.ToDouble(str.Substring(start, pos - start), CultureInfo.InvariantCulture);
                                start = pos + 1;
                            }
                        }
                    }
                    else
                    {
                        // At end of file size is cut to the rows actually read: asking for 10 with
                        // 4 left sets size to 4, leaves 4 × channels entries filled and returns
                        // false, without advancing pos.
                        size = (int)(i - m_Info.pos);
                        i = endpos; //to exit the loop
                        return false;
                    }
                }
                m_Info.pos = endpos;
            }
            catch
            {
                // Any failure, including a buffer too small or a bad number, returns false; the
                // reader stays open after the row that failed, so the next Read goes on from the
                // row after it.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same walk as the int overload, but values keep their fraction, so 2.7 stays 2.7.
        /// </summary>
        public bool Read(ref float[] buffer, ref int size)
        {
            ulong i;
            ulong endpos;
            ulong bufpos;
            string str = "";

            if (!m_Info.file || !m_Info.chan)
                return false;
            if (!File.Exists(m_Info.filename))
                return false;
            bufpos = 0;
            endpos = (m_Info.pos + (ulong)size);
            if (!m_Info.open)
            {
                if (!OpenTextFile())
                    return false;
            }
            try
            {
                for (i = m_Info.pos; i < endpos; i++)
                {
                    if ((str = sr.ReadLine()) != null)
                    {
                        int remaining = 0;
                        int pos = 0;
                        int start = 0;
                        for (int j = 0; j < m_Info.channels; j++)
                        {
                            remaining = str.Length - start;
                            pos = str.IndexOf(",", start, remaining);
                            if (pos == -1)
                                buffer[bufpos++] = 0;
                            else
                            {
                                buffer[bufpos++] = (float)Convert.ToDouble(str.Substring(start, pos - start), CultureInfo.InvariantCulture);
                                start = pos + 1;
                            }
                        }
                    }
                    else
                    {
                        size = (int)(i - m_Info.pos);
                        i = endpos; //to exit the loop
                        return false;
                    }
                }
                m_Info.pos = endpos;
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Closes the reader only when one is open, so a repeat call does nothing more; it always
        /// returns true.
        /// </summary>
        public bool CloseDataFile()
        {
            if (m_Info.open == true)
            {
                sr.Close();
                m_Info.open = false;
            }
            return true;

        }

        #endregion

        private bool OpenTextFile()
        {
            sr = new StreamReader(m_Info.filename);
            m_Info.open = true;
            return true;
        }

        /// <summary>
        /// pos counts rows consumed and channels is fields per row; file and chan record whether a
        /// name and a channel count were set, and Read needs both true.
        /// </summary>
        struct INFO
        {
            public string filename;
            public bool chan;
            public bool file;
            public bool open;
            public int channelcount;
            public int channels;
            public ulong pos;
        }
    }
}
