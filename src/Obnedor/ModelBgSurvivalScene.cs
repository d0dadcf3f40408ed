/*
 * Drives a three-room, multi-floor survival background through an Animator and a
 * KeyDoorAnimController instead of loading textures. SetSceneState turns each requested state into
 * Animator triggers and parameters. States that end with an animation store their callback in a
 * dictionary, and the matching On...Finished method later runs it once and removes it. The round
 * set on each state change picks the room (round % 3 + 1) and the floor position (round / 3). Load
 * must run first, because it caches the Animator that every state change needs.
 */
using Shanghai;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
    public class ModelBgSurvivalScene : ModelBgSceneBase
    {
        public enum SurvivalSceneState
        {
            Idle,
            Begin,
            MoveOut,
            Move,
            Complete,
            QuickMove,
            Win
        }

        public Transform RoomsObject;
        public Transform CameraPivot;
        /// <summary>
        /// Indexed by round / 3. For example, round 7 selects entry 2, and a round whose index
        /// reaches the list count leaves the rooms and the camera where they are.
        /// </summary>
        public List<Vector3> FloorsPositions;

        private Animator sceneAnimator;

        private KeyDoorAnimController keyAnimController;

        /// <summary>
        /// Holds at most one pending callback per state, since Dictionary.Add throws
        /// ArgumentException for a key that is already present.
        /// </summary>
        private Dictionary<SurvivalSceneState, Action> callbacks = new Dictionary<SurvivalSceneState, Action>();

        public int round = 0;

        /// <summary>
        /// Cycles through 1, 2, 3 as round rises; for example, round 4 gives 4 % 3 + 1 = 2.
        /// </summary>
        private int roomNumber
        {
            get { return round % 3 + 1; }
        }

        #region StateLoginOut
        /// <summary>
        /// Each property hashes its parameter name on every read, and the name must match the
        /// parameter in the Animator Controller.
        /// </summary>
        private int completionPercent { get { return Animator.StringToHash("CompletionPercent"); } }

        private int moveIn { get { return Animator.StringToHash("StartMoveIn"); } }

        private int moveOut { get { return Animator.StringToHash("StartMoveOut"); } }

        private int completed { get { return Animator.StringToHash("StartCompleted"); } }

        private int idle { get { return Animator.StringToHash("SetIdle"); } }

        private int quickMove { get { return Animator.StringToHash("QuickCompletionSet"); } }

        private int gameWin { get { return Animator.StringToHash("WonGame"); } }

        private int RoomNumber { get { return Animator.StringToHash("RoomNumber"); } }

        #endregion StateLoginOut

        /// <summary>
        /// Nothing is loaded asynchronously: the Animator and the key controller are cached, and
        /// the caller is notified immediately.
        /// </summary>
        public override void Load(Action callback)
        {
            isLoadFinish = true;
            sceneAnimator = GetComponent<Animator>();
            keyAnimController = GetComponentInChildren<KeyDoorAnimController>();
            if (callback != null)
            {
                callback();
            }
        }

        public void SetSceneState(SurvivalSceneState state, int currentRound, Action callback = null, float completion = 0f)
        {
            // Until Load has cached the Animator, calls are ignored entirely, including the round
            // update.
            if (sceneAnimator == null)
            {
                return;
            }
            // round is one ahead of currentRound; for example, currentRound 2 gives round 3, which
            // is room 1 on floor index 1.
            round = currentRound + 1;
            // Clears triggers from earlier states that the Animator has not consumed, so they
            // cannot fire together with the new one.
            ResetTriggers();
            switch (state)
            {
                case SurvivalSceneState.Begin:
                    sceneAnimator.SetTrigger(moveIn);
                    // Calling Begin again before OnBeginFinished has removed this entry throws
                    // ArgumentException; the same holds for MoveOut and Complete.
                    callbacks.Add(state, callback);
                    break;

                case SurvivalSceneState.MoveOut:
                    sceneAnimator.SetTrigger(moveOut);
                    callbacks.Add(state, callback);
                    break;

                // Move stores nothing: it updates the completion value and the key progress, then
                // calls back immediately.
                case SurvivalSceneState.Move:
                    sceneAnimator.SetFloat(completionPercent, completion);
                    if (keyAnimController != null)
                    {
                        keyAnimController.UpdateProgress(completion);
                    }
                    if (callback != null)
                    {
                        callback();
                    }
                    break;

                // The completed trigger is set only when the key controller's door callback runs;
                // without a controller, no trigger is set.
                case SurvivalSceneState.Complete:
                    OpenDoors();
                    callbacks.Add(state, callback);
                    break;

                case SurvivalSceneState.Idle:
                    sceneAnimator.SetTrigger(idle);
                    sceneAnimator.SetInteger(RoomNumber, roomNumber);
                    if (callback != null)
                    {
                        callback();
                    }
                    break;

                case SurvivalSceneState.QuickMove:
                    sceneAnimator.SetTrigger(quickMove);
                    sceneAnimator.SetInteger(RoomNumber, roomNumber);
                    sceneAnimator.SetFloat(completionPercent, completion);
                    if (callback != null)
                    {
                        callback();
                    }
                    // QuickMove calls back before it repositions the camera and the rooms for the
                    // new round.
                    MoveCamera();
                    MoveObjects();
                    break;
            }
        }

        void OpenDoors()
        {
            if (keyAnimController != null)
            {
                keyAnimController.OpenDoors(() =>
                {
                    sceneAnimator.SetTrigger(completed);
                });
            }
        }

        /// <summary>
        /// Only one Win callback can be pending. Further calls are ignored until OnWinFinished
        /// removes it, so those calls do not update isWin either.
        /// </summary>
        public void SetSceneWinState(bool isWin, Action callback = null)
        {
            if(callbacks.ContainsKey(SurvivalSceneState.Win))
            {
                return;
            }
            callbacks.Add(SurvivalSceneState.Win, callback);
            if(sceneAnimator != null)
            {
                sceneAnimator.SetBool(gameWin, isWin);
            }
        }

        public void MoveObjects()
        {
            if (!RoomsObject)
            {
                return;
            }
            if (round / 3 >= FloorsPositions.Count)
            {
                return;
            }
            int nextPosIdx = round / 3;
            Debug.Log("Moved rooms to position " + nextPosIdx);
            RoomsObject.position = FloorsPositions[nextPosIdx];
        }

        public void MoveCamera()
        {
            if (!CameraPivot)
            {
                return;
            }
            if (round / 3 >= FloorsPositions.Count)
            {
                return;
            }
            int nextPosIdx = round / 3;
            Debug.Log("Moved camera to position " + nextPosIdx);
            CameraPivot.position = FloorsPositions[nextPosIdx];
        }

        public void ResetTriggers()
        {
            if (sceneAnimator == null)
            {
                return;
            }
            sceneAnimator.ResetTrigger(completed);
            sceneAnimator.ResetTrigger(moveIn);
            sceneAnimator.ResetTrigger(moveOut);
            sceneAnimator.ResetTrigger(idle);
            sceneAnimator.ResetTrigger(quickMove);
        }

        public void OnBeginFinished()
        {
            if(!callbacks.ContainsKey(SurvivalSceneState.Begin))
            {
                return;
            }
            if(callbacks[SurvivalSceneState.Begin] != null)
            {
                callbacks[SurvivalSceneState.Begin]();
            }
            callbacks.Remove(SurvivalSceneState.Begin);
        }

        /// <summary>
        /// The rooms move to the new floor before the stored MoveOut callback runs, and the move
        /// happens even when no callback is stored.
        /// </summary>
        public void OnMoveOutFinished()
        {
            MoveObjects();
            if(!callbacks.ContainsKey(SurvivalSceneState.MoveOut))
            {
                return;
            }
            if(callbacks[SurvivalSceneState.MoveOut] != null)
            {
                callbacks[SurvivalSceneState.MoveOut]();
            }
            callbacks.Remove(SurvivalSceneState.MoveOut);
        }

        public void OnCompletedFinished()
        {
            MoveCamera();
            // Completion is reset to 0 after the camera moves, so the next floor starts with an
            // empty progress value.
            sceneAnimator.SetFloat(completionPercent, 0f);
            if (!callbacks.ContainsKey(SurvivalSceneState.Complete))
            {
                return;
            }
            if (callbacks[SurvivalSceneState.Complete] != null)
            {
                callbacks[SurvivalSceneState.Complete]();
            }
            callbacks.Remove(SurvivalSceneState.Complete);
        }

        public void OnWinFinished()
        {
            if (!callbacks.ContainsKey(SurvivalSceneState.Win))
            {
                return;
            }
            if (callbacks[SurvivalSceneState.Win] != null)
            {
                callbacks[SurvivalSceneState.Win]();
            }
            callbacks.Remove(SurvivalSceneState.Win);
        }
    }
}
