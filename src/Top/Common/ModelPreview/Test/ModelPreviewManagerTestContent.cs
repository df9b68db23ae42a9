/*
 * Holds the scene references the preview tests read: one model prefab and two target rects.
 */
using UnityEngine;
 
 namespace Brarorix.Top.Common.ModelPreview.Test
 {
     public class ModelPreviewManagerTestContent : MonoBehaviour
     {
         public GameObject PreviewMode1;
         public RectTransform RectTransform1;
         public RectTransform RectTransform2;
     }
 }
