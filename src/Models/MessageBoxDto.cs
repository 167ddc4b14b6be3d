/*
 * Plain data for a message box: body text, caption, and the labels of its OK and Cancel buttons.
 */
namespace CyveLia.Models
{
    public class MessageBoxDto
    {
        public string Text { get; set; }

        public string Caption { get; set; }

        public string OkButtonText { get; set; }

        public string CancelButtonText { get; set; }
    }
}
