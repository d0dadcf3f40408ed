/*
 * Base class for the background scenes. Subclasses implement Load and raise isLoadFinish, while
 * this class plays, skips or reports the end of the object's legacy Animation and gives subclasses
 * SetTexture for assigning material textures.
 */
using Shanghai;
using System;
using UnityEngine;

namespace Obnedor
{
    public abstract class ModelBgSceneBase : MonoBehaviour
    {
        protected MeshRenderer[] mrs;

        protected SkinnedMeshRenderer[] smrs;

        protected Renderer[] renderers;

        public Action OnFinishAnimEvent
        {
            get;
            set;
        }

        public bool isLoadFinish
        {
            get;
            protected set;
        }

        public abstract void Load(Action callback);

        public void MoveFrameOut()
        {
        }

        /// <summary>
        /// Without an Animation component the finish event is raised at once, so listeners still
        /// learn that the animation ended.
        /// </summary>
        public void PlayAnim()
        {
            if (GetComponent<Animation>() == null)
            {
                OnFinishCameraAnim();
                return;
            }
            GetComponent<Animation>().Play();
        }

        public void SkipAnim()
        {
            if (GetComponent<Animation>() == null)
            {
                return;
            }
            // Setting normalizedTime to 1 on every state jumps each clip to its last frame.
            foreach (AnimationState state in GetComponent<Animation>())
            {
                state.normalizedTime = 1.0f;
            }
        }

        public void OnFinishCameraAnim()
        {
            if (OnFinishAnimEvent != null)
            {
                OnFinishAnimEvent();
            }
        }

        protected void SetTexture(Material baseMat, Texture texture)
        {
            baseMat.mainTexture = texture;
        }
    }
}
