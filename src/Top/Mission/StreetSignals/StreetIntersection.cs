/*
 * Cycles which of an intersection's signal lines is open to cars. Each ChangeLine call moves the
 * active index, then passes open or closed to every line, so only the line at that index, if any,
 * is open.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.StreetSignals
{
    public class StreetIntersection : MonoBehaviour
    {
        public IntersectionType intersection = IntersectionType.Multi;
        [SerializeField] private List<StreetSignalLine> lines = new List<StreetSignalLine>();

        /// <summary>
        /// Index of the line open to cars; in Single mode, -1 means no line is open.
        /// </summary>
        private int currentActiveLineIndex;

        public enum IntersectionType
        {
            Single,
            Multi
        }

        public void ChangeLine()
        {
            switch (intersection)
            {
                case IntersectionType.Single:
                    currentActiveLineIndex = currentActiveLineIndex == 0 ? -1 : 0;
                    break;
                case IntersectionType.Multi:
                    // Multi mode needs a non-empty list. With two lines, the index starting at 0
                    // goes 1, 0, 1, and so on.
                    currentActiveLineIndex = (currentActiveLineIndex + 1) % lines.Count;
                    break;
            }

            UpdateStateLines();
        }

        private void UpdateStateLines()
        {
            int count = lines.Count;
            for (int i = 0; i < count; i++)
            {
                bool freeForCar = i == currentActiveLineIndex;
                lines[i].SetState(freeForCar);
            }
        }
    }
}
