/*
 * Teleports every target after an optional delay, shifting each one by the offset between the
 * description's from and to positions so the group keeps its layout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FenbeTia
{
    public class ActionBehaviourTeleport : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            var desc = (BehaviourDescTeleport) behaviourDesc;

            if (desc.TeleportDelaySeconds > 0f)
                yield return NGameController.ProcessWaitSeconds(desc.TeleportDelaySeconds);

            // Both ends are computed after the delay, from the argument as it stands at that
            // moment.
            var posFrom = desc.GetTeleportPositionFrom(arg);
            var posTo = desc.GetTeleportPositionTo(arg);
    
            for(var itorTargets = arg.Targets.GetEnumerator(); itorTargets.MoveNext();)
            {
                var obj = itorTargets.Current;
                if (obj == null)
                    continue;
                
                // Example: from (0,0,0) and to (10,0,5), a unit at (2,0,1) moves to (12,0,6)
                // before y is zeroed.
                var relPos = obj.Position - posFrom;
                var abPos = posTo + relPos;
                abPos.y = 0f; // 항상 땅에 소환
                obj.MoveTo(abPos);
                
                // 텔레포트 효과는 최대한 빠르게 반영
                obj.SyncUpdatePosition();
            }
        }
    }
}
