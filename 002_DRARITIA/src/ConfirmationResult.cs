namespace DRARITIA
{
    /// <summary>
    /// Setter-only properties let the JSON deserializer fill the fields, but nothing outside the
    /// class can read them back.
    /// </summary>
    public class ConfirmationResult
    {
        private int id;
        private string respMessage;
        private string respError;
        public int Id
        {
            set { id = value; }
        }
        public string Message
        {
            set { respMessage = value; }
        }
        public string Error
        {
            set { respError = value; }
        }
    }
}
