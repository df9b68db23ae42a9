/*
 * NPC presenter type that adds nothing to the base presenter.
 */
namespace Brarorix.Top.Mission.NPC
{
    public class RagdollNPCPresenter : BaseNPCPresenter
    {
   
    }
}
