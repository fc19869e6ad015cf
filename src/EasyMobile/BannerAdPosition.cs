using UnityEngine;

namespace EasyMobile
{
    // Defines the possible banner positions on screen.
    public enum BannerAdPosition
    {
        // Top center.
        Top,

        // Bottom center.
        Bottom,

        // Top left.
        TopLeft,

        // Top right.
        TopRight,

        // Bottom left.
        BottomLeft,

        // Bottom right.
        BottomRight
    }
}
