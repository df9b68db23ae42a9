/*
 * Serializable data read by the tutorial manager. A scenario is bound to a scene name and holds
 * ordered elements. Each element names the agent key, pointer type, description localization key,
 * and whether completion waits for a side release. IsPassed is hidden from the inspector and is
 * set at runtime when the scenario finishes.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Mission.Tutorial
{
[Serializable]
public class TutorialScenario
{
    [SelectiveString("BaseSceneNames", "LocationSceneNames")]
    public          string                   ScenarioScene;
    public          bool                     CanSkipped;
    public          bool                     IsGameTutorial;
    public          TutorialScenarioElement[] ScenarioElements;
    [HideInInspector]
    public          bool                     IsPassed = false;
}

[Serializable]
public class TutorialScenarioElement
{
    [SelectiveString("TutorialUIElements")]
    public           string               UIElementKey;
    public           TutorialPointerType  PointerType;
    public           string               DescriptionKey;
    public           bool                 WaitSidedRelease;
    public           string               AnalyticsKey;
}
}
