/*
 * Reads a file byte by byte from the stream's current position until the eight-byte ASCII marker
 * "abcd1234" appears, and returns the bytes before it. ReadPayload passes each byte to NextState,
 * which tracks how much of the marker has matched so far. Reaching Complete stops reading. If the
 * stream ends first, the result is null.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace ByteStreamParsing
{
    internal partial class TrailerStream : FileStream
    {
        public TrailerStream(string path)
            : base(path, FileMode.Open, FileAccess.Read)
        {
        }

        public byte[] ReadPayload()
        {
            ParseState state = ParseState.Start;
            List<byte> buffer = new List<byte>();
            int value;
            while ((value = ReadByte()) != -1)
            {
                byte current = (byte)value;
                buffer.Add(current);
                state = NextState(state, current);
                if (state == ParseState.Complete)
                {
                    break;
                }
            }
            if (state != ParseState.Complete)
            {
                return null;
            }
            // Complete is reached only after all eight marker bytes are buffered, so at least
            // eight bytes can always be removed.
            buffer.RemoveRange(buffer.Count - 8, 8);
            return buffer.ToArray();
        }

        /// <summary>
        /// On a mismatch, matching restarts: an 'a' begins a new match, and any other byte returns
        /// to Start. Because no part of the marker's start repeats inside it, this restart is
        /// enough. For example, "aabcd1234" fails at the second 'a' and then completes from there.
        /// </summary>
        private ParseState NextState(ParseState state, byte current)
        {
            switch (state)
            {
                case ParseState.Start:
                    if (current == (byte)'a')
                        return ParseState.MatchedA;
                    break;
                case ParseState.MatchedA:
                    if (current == (byte)'b')
                        return ParseState.MatchedB;
                    break;
                case ParseState.MatchedB:
                    if (current == (byte)'c')
                        return ParseState.MatchedC;
                    break;
                case ParseState.MatchedC:
                    if (current == (byte)'d')
                        return ParseState.MatchedD;
                    break;
                case ParseState.MatchedD:
                    if (current == (byte)'1')
                        return ParseState.Matched1;
                    break;
                case ParseState.Matched1:
                    if (current == (byte)'2')
                        return ParseState.Matched2;
                    break;
                case ParseState.Matched2:
                    if (current == (byte)'3')
                        return ParseState.Matched3;
                    break;
                case ParseState.Matched3:
                    if (current == (byte)'4')
                        return ParseState.Complete;
                    break;
            }
            if (current == (byte)'a')
            {
                return ParseState.MatchedA;
            }
            return ParseState.Start;
        }
    }
}
