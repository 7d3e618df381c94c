/*
 * Exception for a rejected journal file name; Message is replaced by one quoting the name, such as
 * JournalFilenameIsNotValid: 'x.json'.
 */
using System;

namespace Xamarin.InsightsCore
{
    class JournalFilenameIsNotValid : Exception
    {        
        public JournalFilenameIsNotValid(string filename)
            : base()
        {
            this.filename = filename;
        }

        readonly string filename;

        public override string Message
        {
            get
            {
                return "JournalFilenameIsNotValid: '" + filename + "'";
            }
        }
    }
}
