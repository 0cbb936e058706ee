/*
 * Plays a list of sound effect groups for a skill action, each after its own optional delay. The
 * sounds run in a separate coroutine started on the scene, so this behaviour's enumerator ends at
 * once while playback continues. When a tracking list is supplied, the sound coroutine is
 * registered in it. Names of sounds flagged cancelable are recorded per instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObvaTro;
using FenbeTia;
using static FenbeTia.SkillSystem;

namespace FenbeTia
{
    /// <summary>
    /// サウンドを再生するアクションビヘイビア.
    /// </summary>
    public class ActionBehaviourSound : ActionBehaviour
    {
        /// <summary>
        /// Created on the first cancelable sound; names from every execution of this instance are
        /// appended to it.
        /// </summary>
        private IList<string> _cancelableSoundList;
        
        public override void CancelAction()
        {
            if (_cancelableSoundList == null)
            {
                return;
            }
        }
        protected override IEnumerator ProcessExecuteInternal(
            BehaviourDescription behaviourDesc, Argument arg, IList<Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            var desc = (BehaviourDescSound) behaviourDesc;
            
            IEnumerator soundEnumerator = this.ProcessPlaySound(desc);
            if (soundEnumerator != null)
            {
                // Registering lets the caller follow the running sound coroutine; the behaviour
                // slot of the tuple is left null.
                if (executingBehaviours != null)
                {
                    var tuple = new Tuple<IEnumerator, ActionBehaviour>(soundEnumerator, null);
                    executingBehaviours.Add(tuple);
                }
                SceneBase.ReqStartCoroutine(soundEnumerator);
            }
            yield break;
        }
        
        /// <summary>
        /// サウンドを再生する処理.
        /// </summary>
        /// <param name="desc">サウンド再生ビヘイビアディスクリプション</param>
        /// <returns>列挙子</returns>
        private IEnumerator ProcessPlaySound(BehaviourDescSound desc)
        {
            if (desc == null)
            {
                yield break;
            }

            SoundDescription[] soundDescs = desc.SoundDescriptions;

            for (int i = 0; i < soundDescs.Length; i++)
            {
                // Delays add up rather than counting from a common start: delays 0.5 and 1.0 play
                // the second sound 1.5 seconds after the first wait begins.
                if (soundDescs[i].DelaySeconds > 0.0f)
                {
                    float delaySeconds = soundDescs[i].DelaySeconds;
                    yield return NGameController.ProcessWaitSeconds(delaySeconds);
                }
                SoundManager.ReqPlayEffectGroup(soundDescs[i].Name);
            
                if (soundDescs[i].IsCancelable)
                {
                    if (this._cancelableSoundList == null)
                    {
                        this._cancelableSoundList = new List<string>();
                    }
                    this._cancelableSoundList.Add(soundDescs[i].Name);
                }
            }
        }
    }
}
