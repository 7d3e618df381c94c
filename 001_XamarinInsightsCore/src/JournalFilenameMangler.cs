/*
 * Joins name, key, stamp and unique key with dots and adds .json; a null part leaves an empty
 * segment.
 */
namespace Xamarin.InsightsCore
{
    class JournalFilenameMangler
    {
        public string ApiKey;
        public string JournalName;
        public int Timestamp;
        public string UniqueKey;

        public override string ToString()
        {
            return JournalName + "." + ApiKey + "." + Timestamp + "." + UniqueKey + ".json";
        }
    }
}
