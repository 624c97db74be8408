/*
 * Data of one touch event: which finger (Id), what happened (Type), where (Location) and whether
 * the finger is still on the screen.
 */
using System;
using Xamarin.Forms;

namespace AuditManager.TouchTracking
{
    public class TouchActionEventArgs : EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { get; private set; }
        public TouchActionType Type { get; private set; }
        public Point Location { get; private set; }
        public bool IsInContact { get; private set; }
    }
}
