/*
 * Drives the play scene's startup. Start seeds the random generators and subscribes to map-object
 * activation and user initialization. Once the user is initialized successfully, CoReadyScene
 * loads shaders, then loads the map, archers and heroes together, deploys them, spawns the castle
 * and marks the scene ready. The static scene state fires onSceneReady on the change to SceneReady
 * and is reset on destroy. The static castle is moved whenever a castle-position map object of a
 * higher step becomes active.
 */
using System.Collections;
using ObvaTro;
using ObvaTro.ObservableType;
using ObvaTro.EncryptType;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    public class PlayScene : SceneBase
    {
        public static EventEx.Type onSceneReady = new EventEx.Type();

        static SceneState s_eSceneState = SceneState.InitialState;
        public  static SceneState  sceneState
        {
            get { return s_eSceneState; }
            private set 
            { 
                // Assigning the current value is ignored, so onSceneReady fires only on a change
                // into SceneReady, not on repeated assignments.
                if (s_eSceneState == value)
                    return;

                s_eSceneState = value;

                if (s_eSceneState == SceneState.SceneReady)
                    onSceneReady.Call();
            }
        }

        //============================================================
        // Field
        //============================================================
        [SerializeField] string m_szMapName = "Map_Forest_001";
        /// <summary>
        /// Static, and OnDestroy leaves it set; the next CoLoadCastle despawns it before spawning a
        /// new castle.
        /// </summary>
        static NUnitCastle s_unitCastle;
        public static NUnitCastle castle    { get{ return s_unitCastle; } }
        /// <summary>
        /// The highest-step castle-position object seen so far; null until one activates.
        /// </summary>
        NMapObjectBase m_objCastlePos;

        //============================================================
        // Method
        //============================================================
        IEnumerator CoReadyScene()
        {
            // Shaders are loaded before any other load starts.
            yield return StartCoroutine(ShaderSystem.ProcessLoadResources(null));

            var asyncReady = new AsyncGroupHandle();

            var asyncMap = NMapManager.ReqLoadMap(m_szMapName);
            asyncReady.Add(asyncMap);

            var asyncArchers = NArcherManager.ReqReadyArchers();
            asyncReady.Add(asyncArchers);

            // ready heroes
            var asyncHeroes = NHeroManager.ReqPreloadUnits();
            asyncReady.Add(asyncHeroes);

            // End Wait
            while (!asyncReady.Completed)
                yield return null;

            // Deployment also waits for the map instance to exist.
            while (NMapSettings.currentMapInstance == null)
                yield return null;

            NArcherManager.ReqDeployArchers();

            NHeroManager.ReqDeployUnits();

            // load castle
            yield return StartCoroutine(CoLoadCastle());

            // Ready is set after the castle coroutine ends, even when the castle failed to spawn.
            sceneState = SceneState.SceneReady;

            NUserManager.LoadLobbyCamera();
        }

        void OnUserInitialized(bool argSuccess)
        {
            if (!argSuccess)
                return;

            StartCoroutine(CoReadyScene());
        }

        void OnMapObjectActive(NMapObjectBase argMapObject)
        {
            this.UpdateCastlePosition(argMapObject);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            NMapObjectBase.onActive.Delete(OnMapObjectActive);
            NUserManager.isInitialized.DelObserver(OnUserInitialized);

            // Resetting the state lets a later PlayScene fire onSceneReady again.
            sceneState = SceneState.InitialState;
        }

        void Start()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // Both generators get the same seed, taken from the local time's tick count and
            // narrowed to int by the cast.
            int seed = (int)TimeManager.LocalNow.Ticks;
            NGameController.SetRandomSeed(seed);
            NUnitObject.SetRandomSeed(seed);

            NMapObjectBase.onActive.Add(OnMapObjectActive);

            NUserManager.isInitialized.AddObserver(OnUserInitialized, true);
        }  
        
        static void ClearCastle()
        {
            if (s_unitCastle == null)
                return;

            UnitObjectManager.DespawnUnit(s_unitCastle);
            s_unitCastle = null;
        }

        IEnumerator CoLoadCastle()
        {
            ClearCastle();
            
            // The previous castle is despawned first, so only one castle is held.
            s_unitCastle = UnitObjectManager.SpawnUnit(NUserManager.castleData, TeamSide.PlayerLeft, NUserManager.castleLevel, this.transform, 0f) as NUnitCastle;
            if (s_unitCastle == null)
                yield break;

            // Uses the castle-position object if one has activated, otherwise the map's first end
            // rally point.
            var castlePos = m_objCastlePos != null ? m_objCastlePos.transform.position : NMapManager.instance.EndRallyPoints[0].Position;
            s_unitCastle.OnSpawn(castlePos, TeamSide.PlayerLeft.GetForward(), null, 0);
        }

        void UpdateCastlePosition(NMapObjectBase argMapObject)
        {
            if (argMapObject == null || argMapObject.objectType != MAP_OBJECT_TYPE.CASTLE_POSITION)
                return;

            // Only a higher step replaces the current object; before the first one arrives,
            // IsHigherStepThan receives null.
            if (!argMapObject.IsHigherStepThan(m_objCastlePos))
                return;

            m_objCastlePos = argMapObject;
            if (s_unitCastle != null)
            {
                // A castle that is already spawned moves at once; otherwise CoLoadCastle reads
                // m_objCastlePos when it spawns the castle.
                s_unitCastle.SetPosition(m_objCastlePos.transform.position);
            }
        }
    }
}
