using        UnityEngine                 ;

namespace    Brarorix.Top.Mission.PDOManager
             {

/// <summary>
/// Keeps a list of the scene's pseudo-dynamic objects; PDOManager reads it on scene load and does
/// not search the scene itself.
/// </summary>
public class PDOHelper          : MonoBehaviour
{
    public PseudoDynamicObject[] PseudoDynObjects;

    /// <summary>
    /// This method is re-used for updating object for manage. Because there is 
    /// no way for using editor search (FindObjectOfType) by context menu in Editor mode
    /// </summary>
    public void UpdatePDO()
    {
        // Includes only active objects, as FindObjectsOfType returns only those.
        PseudoDynObjects = FindObjectsOfType<PseudoDynamicObject>();
    }
}
}
