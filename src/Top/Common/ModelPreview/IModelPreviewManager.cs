/*
 * Model preview contract: show a model prefab within a RectTransform, stop it, trigger an action,
 * and get the shown model.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Common.ModelPreview
{
    public interface IModelPreviewManager : IBean
    {
        void StartShow(GameObject modelPrefab, RectTransform place);
        void StopShow();
        void TriggerModelAction();
        GameObject GetTargetModel();
    }
}
