/*
 * An enemy boss that announces each spawn through a static event. When marked as a castle, it
 * replaces the usual death sequence with its death sound and voice, a one-second wait, and
 * despawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObvaTro;
using UnityEngine;
using UnityEngine.Events;

namespace FenbeTia
{
    public class NUnitEnemyBoss : NUnitEnemy
    {
        public static ObvaTro.EventEx.Type<NUnitEnemyBoss> onBossSpawned;

        bool m_bIsCastle;
        public bool isCastle
        {
            get { return m_bIsCastle; }
        }

        /// <summary>
        /// The castle flag is set even when there is no model object. When there is one, the model
        /// and all its children move to the Ground layer.
        /// </summary>
        public void SetCastle()
        {
            m_bIsCastle = true;
            GameObject modelObject = this.GetModelObject();
            if (modelObject != null)
                modelObject.transform.SetLayerRecursively(NConstant.Layer.Ground);
        }

        public override void OnSpawn(Vector3 position, Vector3 forward, SkillExecutionInfo info, int degree)
        {
            base.OnSpawn(position, forward, info, degree);

            onBossSpawned.Call(this);
        }

        protected override IEnumerator ProcessDead(bool needWait)
        {
            if (m_bIsCastle == true)
            {
                // A missing, empty or whitespace-only name is skipped after trimming.
                var deathSoundName = unitData?.DeathSound?.Trim();
                if (string.IsNullOrEmpty(deathSoundName) == false)
                    SoundManager.ReqPlayEffectGroup(deathSoundName);

                var deathVoiceName = unitData?.DeathVoice?.Trim();
                if (string.IsNullOrEmpty(deathVoiceName) == false)
                    SoundManager.ReqPlayEffectGroup(deathVoiceName);

                // WaitForSeconds uses scaled game time.
                yield return new WaitForSeconds(1.0f);

                OnDespawn(false);
            }
            else
            {
                // A boss that is not a castle uses the enemy death flow: the base handling, the
                // disappear effect, then despawn.
                yield return base.ProcessDead(needWait);
            }
        }
    }
}
