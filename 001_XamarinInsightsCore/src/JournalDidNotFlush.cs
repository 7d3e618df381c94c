/*
 * Exception for a journal that failed to flush, keeping the cause as its inner exception.
 */
using System;

namespace Xamarin.InsightsCore
{
    class JournalDidNotFlush : Exception
    {
        public JournalDidNotFlush(string message, Exception exception)
            : base(message, exception)
        {
        }
    }
}
