/*
 * Describes a source of a toolbar-item-added event that also reports row height, table width and
 * shadow opacity, radius and offset.
 */
using System;

namespace AuditManager.Interfaces
{
    public interface IAddToolbarItem
    {
        event EventHandler ToolbarItemAdded;
        float RowHeight { get; }
        float ShadowOpacity { get; }
        float ShadowRadius { get; }
        float ShadowOffsetDimension { get; }
        float TableWidth { get; }
    }
}
