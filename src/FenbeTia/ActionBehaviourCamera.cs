/*
 * Runs a camera behaviour: the description is cast to BehaviourDescCamera and the coroutine yields
 * to ProcessShowCameraMotion with its CameraMotionDescription and the skill argument. That inner
 * coroutine ends at once when the motion description is null.
 */
using System.Collections;
using System.Collections.Generic;


namespace FenbeTia
{
    public class ActionBehaviourCamera : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            var camActionDesc = (BehaviourDescCamera) behaviourDesc;

            yield return ProcessShowCameraMotion(camActionDesc.CameraMotionDescription, arg);
        }

        private IEnumerator ProcessShowCameraMotion(CameraMotionDescription camDesc, SkillSystem.Argument arg)
        {
            if (camDesc == null)
                yield break;
        }
    }
}
