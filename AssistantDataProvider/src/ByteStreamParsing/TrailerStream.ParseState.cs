namespace ByteStreamParsing
{
    internal partial class TrailerStream
    {
        /// <summary>
        /// How much of the "abcd1234" marker has been matched.
        /// </summary>
        private enum ParseState
        {
            Start,
            MatchedA,
            MatchedB,
            MatchedC,
            MatchedD,
            Matched1,
            Matched2,
            Matched3,
            Complete
        }
    }
}
