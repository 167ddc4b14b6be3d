/*
 * Holds a text fixed at construction and a separately settable value string.
 */
namespace CyveLia.Models{
	public class Message
    {
		public string Text { get; }
		public string Value { get; set; }

        public Message(string text)
        {
            Text = text;
        }
    }
}
