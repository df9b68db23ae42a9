/*
 * Positions an icon sprite according to a state and shows the sprite data handed to it.
 * SetMapSprite stores the sprite record and applies its image and color. SetIconState then finds
 * the inspector entry for the requested state, moves and rotates the renderer's transform, and can
 * lower the sprite by the stored record's DownPartAlphaSize. The sprite should therefore be set
 * before any state that needs that offset.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Common.Map
{
    public class MapIcon : MonoBehaviour
    {
        /// <summary>
        /// One inspector entry per state: the local pose for the renderer and whether to drop it by
        /// the sprite's transparent bottom band.
        /// </summary>
        [Serializable]
        private struct IconStateParametrs
        {
            public MapIconState State;
            public Vector3 LocalPosition;
            public Vector3 LocalEulerAngels;
            public bool NeedDownOffsetOnAlpha;
        }

        public SpriteRenderer SpriteRenderer;

        [SerializeField] private IconStateParametrs[] parametrs = null;

        private MapIconState currentState;
        private MapManager.MapSprite currentMapSprite;

        public void SetIconState(MapIconState newState)
        {
            // currentState starts at the enum's default value, so asking for that state first does
            // nothing.
            if (currentState == newState)
                return;

            // The first entry with a matching state wins. If no entry matches, the transform and
            // currentState stay as they were.
            for (int i = 0; i < parametrs.Length; i++)
            {
                if (parametrs[i].State == newState)
                {
                    Transform currentTransform = SpriteRenderer.transform;
                    currentTransform.localPosition = parametrs[i].LocalPosition;

                    if (parametrs[i].NeedDownOffsetOnAlpha)
                    {
                        // Lowers the sprite in local units by the transparent bottom height of the
                        // current sprite record.
                        currentTransform.localPosition -= Vector3.up * currentMapSprite.DownPartAlphaSize;
                    }

                    currentTransform.localEulerAngles = parametrs[i].LocalEulerAngels;
                    currentState = newState;
                    return;
                }
            }
        }

        internal void SetMapSprite(MapManager.MapSprite mapSprite)
        {
            currentMapSprite = mapSprite;
            SpriteRenderer.sprite = mapSprite.Sprite;
            SpriteRenderer.color = mapSprite.Color;
        }
    }
}
