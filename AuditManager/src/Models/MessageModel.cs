/*
 * Title, description and OK-button text for a message; AlertModel only derives from MessageModel
 * and adds nothing.
 */
namespace AuditManager.Models
{
    public class MessageModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string OkButton { get; set; }
    }

    public class AlertModel : MessageModel
    {
        public AlertModel()
        {
        }
    }
}
