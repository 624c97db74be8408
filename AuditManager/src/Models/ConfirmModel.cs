/*
 * Texts of a confirmation dialog (OK and cancel buttons) or of an action sheet (two choices and
 * the cancel button, Button3).
 */
namespace AuditManager.Models
{
    public class ConfirmModel : MessageModel
    {
        public string KoButton { get; set; }
        public string Button1 { get; set; }
        public string Button2 { get; set; }
        public string Button3 { get; set; }
    }
}
