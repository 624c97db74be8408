/*
 * An empty audit list model that keeps all of BaseModel's notification and error behaviour and
 * adds nothing of its own.
 */
using AuditManager.Models.Tables;
using Xamarin.Forms.Internals;

namespace AuditManager.Models
{
    [Preserve(AllMembers = true)]
    public class AuditListModel : BaseModel
    {
        public AuditListModel()
        {
        }
    }

}
