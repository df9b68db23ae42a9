/*
 * Selectable scroll item; callOnClick defaults to false.
 */
using UnityEngine;

namespace Brarorix.Top.Common.SelectingScroll
{
    public interface IScrollSelectable
    {
        void SetSelected(bool isSelected, bool callOnClick = false);
        RectTransform GetTransform();
    }
}
