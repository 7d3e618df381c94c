using System.IO;

namespace Xamarin.InsightsCore
{
    static class JournalManager
    {
        /// <summary>
        /// The name is taken relative to the application's data path.
        /// </summary>
        public static void DeleteJournal(string journalFilename)
        {
            IOWriter.DeleteFile(Path.Combine(Insights.ApplicationInformation.DataPath, journalFilename));
        }
    }
}
