using System;
using Brarorix.SelectiveStrings;
using UnityEngine;

namespace Brarorix
{
    /// <summary>
    /// Marks a string field whose value is picked in the inspector from the named lists of
    /// SelectiveStringTagsContainer. It has no effect at runtime.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SelectiveStringAttribute : PropertyAttribute
    {
        public readonly string[] Categories;

        public SelectiveStringAttribute(params string[] categories)
        {
            Categories = categories;
        }
    }

    /// <summary>
    /// Category names of SelectiveStringTagsContainer, for SelectiveStringAttribute.
    /// </summary>
    public static class SelectiveStringType
    {
        public const string Currency = nameof(SelectiveStringTagsContainer.Currency);
        public const string Ammo = nameof(SelectiveStringTagsContainer.Ammo);
        public const string Weapon = nameof(SelectiveStringTagsContainer.Weapon);
        public const string SoundTypes = nameof(SelectiveStringTagsContainer.SoundTypes);
        public const string PickupName = nameof(SelectiveStringTagsContainer.PickupName);
        public const string PedestrianAnimationSet = nameof(SelectiveStringTagsContainer.PedestrianAnimationSet);
    }
}
