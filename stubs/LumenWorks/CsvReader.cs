// Stand-in for LumenWorks.Framework.IO.Csv.CsvReader (the fast CSV reader): reads records one at a
// time, the parsing itself handed to the CsvHelper package, with LumenWorks' defaults: unquoted
// values trimmed, lines starting with '#' and empty lines skipped.
using System;
using System.Collections.Generic;
using System.IO;

namespace LumenWorks.Framework.IO.Csv
{
    public class CsvReader : IDisposable
    {
        readonly CsvHelper.CsvReader m_Reader;
        readonly string[] m_Headers;
        bool m_ReadAhead;
        bool m_HasRecord;
        long m_RecordIndex = -1;

        /// <param name="hasHeaders">the first record names the fields</param>
        public CsvReader(TextReader reader, bool hasHeaders)
        {
            m_Reader = CsvHelper.CsvReader.Create(reader, CsvHelper.CsvReaderOptions.Default with { HasHeader = hasHeaders, TrimWhitespace = true, CommentPrefix = '#' }, false);
            if (hasHeaders)
            {
                m_Headers = new List<string>(m_Reader.Headers).ToArray();
                FieldCount = m_Headers.Length;
            }
            else
            {
                // The field count comes from the first record, so it is read ahead.
                m_Headers = new string[0];
                m_ReadAhead = m_Reader.Read();
                FieldCount = m_ReadAhead ? m_Reader.FieldCount : 0;
            }
        }

        public int FieldCount { get; private set; }

        /// <summary>Index of the current record among the records after the header, from 0.</summary>
        public long CurrentRecordIndex
        {
            get { return m_RecordIndex; }
        }

        public string[] GetFieldHeaders()
        {
            return (string[])m_Headers.Clone();
        }

        public bool ReadNextRecord()
        {
            if (m_ReadAhead)
            {
                m_ReadAhead = false;
                m_HasRecord = true;
            }
            else
            {
                m_HasRecord = m_Reader.Read();
            }
            if (m_HasRecord)
            {
                ++m_RecordIndex;
            }
            return m_HasRecord;
        }

        /// <summary>Copies the current record's fields; fields missing from a short record are empty.</summary>
        public void CopyCurrentRecordTo(string[] array)
        {
            if (!m_HasRecord)
            {
                throw new InvalidOperationException("No current record.");
            }
            for (int i = 0; i < array.Length; ++i)
            {
                array[i] = i < m_Reader.FieldCount ? m_Reader[i].ToString() : string.Empty;
            }
        }

        public void Dispose()
        {
            m_Reader.Dispose();
        }
    }
}
