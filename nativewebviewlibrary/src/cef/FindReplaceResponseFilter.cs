using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CefSharp;

namespace nativewebviewlibrary.cef
{
    /// <summary>
    /// Writes the response body through with every key replaced by its value. The body is read as
    /// Latin-1, one char per byte, so bytes outside the keys pass through unchanged whatever the
    /// page's encoding. A tail that may be the start of a key waits for the next chunk, so a key
    /// split across two chunks is still replaced.
    /// </summary>
    public class FindReplaceResponseFilter : IResponseFilter
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        private Dictionary<string, string> _replacements;
        private string _pending = "";
        private List<byte> _output = new List<byte>();

        public FindReplaceResponseFilter(Dictionary<string, string> replacements)
        {
            _replacements = replacements;
        }

        public bool InitFilter()
        {
            return true;
        }

        public FilterStatus Filter(Stream dataIn, out long dataInRead, Stream dataOut, out long dataOutWritten)
        {
            dataInRead = 0;
            if (dataIn != null)
            {
                byte[] chunk = new byte[dataIn.Length];
                dataInRead = dataIn.Read(chunk, 0, chunk.Length);
                _pending += Latin1.GetString(chunk, 0, (int)dataInRead);
            }

            // A null dataIn means the body has ended, so a partial key at the end is plain text.
            StringBuilder text = new StringBuilder();
            int i = 0;
            while (i < _pending.Length)
            {
                string found = null;
                bool partial = false;
                int available = _pending.Length - i;
                foreach (string key in _replacements.Keys)
                {
                    if (key.Length <= available && string.CompareOrdinal(_pending, i, key, 0, key.Length) == 0)
                    {
                        found = key;
                        break;
                    }
                    partial |= dataIn != null && key.Length > available && string.CompareOrdinal(_pending, i, key, 0, available) == 0;
                }
                if (found != null)
                {
                    text.Append(_replacements[found]);
                    i += found.Length;
                }
                else if (partial)
                {
                    break;
                }
                else
                {
                    text.Append(_pending[i]);
                    i++;
                }
            }
            _pending = _pending.Substring(i);
            _output.AddRange(Latin1.GetBytes(text.ToString()));

            // What does not fit into dataOut is written on the next call.
            int count = (int)Math.Min(_output.Count, dataOut.Length);
            dataOut.Write(_output.ToArray(), 0, count);
            _output.RemoveRange(0, count);
            dataOutWritten = count;
            return dataIn == null && _pending.Length == 0 && _output.Count == 0 ? FilterStatus.Done : FilterStatus.NeedMoreData;
        }

        public void Dispose()
        {
        }
    }
}
