/*
 * Holds an id, message and error text from a service reply, each a plain property over a private
 * field with no checks; Newtonsoft leaves absent members at their defaults, 0 for Id and null for
 * the strings.
 */
namespace DRARITIA
{
    /// <summary>
    /// The JSON deserializer fills the fields through these properties.
    /// </summary>
    public class ConfirmationResult
    {
        private int id;
        private string respMessage;
        private string respError;
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        public string Message
        {
            get { return respMessage; }
            set { respMessage = value; }
        }
        public string Error
        {
            get { return respError; }
            set { respError = value; }
        }
    }
}
