/*
 * Stacks AvatarSprite icons diagonally and rotates them so each friend takes a turn at the front.
 * A nickname label sits under the front icon, and an optional arrow points from a stage sphere
 * toward the set. Index 0 of icons is the front, and userDatas is rotated in step with it. Every
 * add or rotation reruns depth, position and nickname layout. The rotation is a state machine:
 * OnUpdate counts time only in Normal, FadeOut, Move and FadeIn are chained through tween
 * callbacks, and the final fade-in calls StartIconAnimation to start the next round.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
    public class AvatarSpriteSet : UIBase
    {
        public enum Step
        {
            Standby,
            Normal,
            FadeOut,
            Move,
            FadeIn,
        }

        /// <summary>
        /// Offset from one icon to the next one behind it. It is also the distance each icon slides
        /// forward when the set rotates.
        /// </summary>
        [SerializeField]
        private Vector3 rearIconPosition = new Vector3(8f, 8f, 0f);

        [SerializeField]
        private float changeInterval = 3f;

        [SerializeField]
        private float changeFadeDuration = 0.5f;

        [SerializeField]
        private float changeScaling = 1.5f;

        /// <summary>
        /// When true, the other icons start moving while the front icon fades out. When false, the
        /// move waits for the fade to finish.
        /// </summary>
        [SerializeField]
        private bool changeFadeAndMove = false;

        /// <summary>
        /// Distance from the sphere centre to the arrow, given in the local units of
        /// trans.parent.parent because it passes through TransformVector.
        /// </summary>
        [SerializeField]
        private float stageSphereRadious = 16f;

        [SerializeField]
        private UILabel nicknameLabel; 

        public List<AvatarSprite> icons = new List<AvatarSprite>();

        public Step step;
        private float dt;

        /// <summary>
        /// Lowest depth in the set. The arrow takes this value, icons sit above it, and the
        /// nickname label is on top.
        /// </summary>
        private int baseDepth = 100;

        /// <summary>
        /// Filled only by the FriendUserData overload of AddIcon. Icons added from AvatarItemData
        /// alone leave it empty, and the nickname is then not updated.
        /// </summary>
        private List<FriendList.FriendUserData> userDatas = new List<FriendList.FriendUserData>();
        private Transform stageSphere;
        private UIBase arrow;

        private AvatarSprite front
        {
            get
            {
                if (icons.Count == 0)
                {
                    return null;
                }

                return icons[0];
            }
        }

        private AvatarSprite rear
        {
            get
            {
                if (icons.Count == 0)
                {
                    return null;
                }

                return icons[icons.Count - 1];
            }
        }

        private FriendList.FriendUserData frontUserData
        {
            get
            {
                if (userDatas.Count == 0)
                {
                    return null;
                }

                return userDatas[0];
            }
        }

        public void SetStageSphere(GameObject stageSphere)
        {
            if (stageSphere == null)
            {
                this.stageSphere = null;
            }
            else
            {
                this.stageSphere = stageSphere.transform;
            }
        }

        /// <summary>
        /// Does nothing until a stage sphere is set. The arrow is created on first use and reused
        /// after that.
        /// </summary>
        public void UpdateArrowPosition()
        {
            if (stageSphere == null)
            {
                return;
            }
            
            if (arrow == null)
            {
                arrow = AvatarSpriteManager.CreateFriendIconArrowForStageSelect(gameObject);
            }

            Vector3 stageSpherePos = stageSphere.position;
            Vector3 target = gpos - stageSpherePos;
            Vector3 vec = Vector3.Normalize(target);
            
            // Rotates the arrow to the aim angle of the sphere-to-set direction, less 90 degrees.
            arrow.rz = vec.ToAimQuaternion().eulerAngles.z - 90;
            arrow.gpos = stageSphere.position + trans.parent.parent.TransformVector(stageSphereRadious * vec);
        }

        /// <summary>
        /// The new icon becomes the rear. Example: with baseDepth 100 and three icons, the icons
        /// get depths 103, 102 and 101, and the label gets 104.
        /// </summary>
        public AvatarSprite AddIcon(AvatarItemData iconData)
        {
            AvatarSprite icon = AvatarSpriteManager.CreateFriendIcon(this.gameObject);
            icon.SetIcon(iconData);
            icons.Add(icon);

            UpdateDepth();
            UpdatePosition();
            UpdateNickname();

            nicknameLabel.depth = baseDepth + icons.Count + 1;

            return icon;
        }

        public AvatarSprite AddIcon(FriendList.FriendUserData userData)
        {
            userDatas.Add(userData);
            return AddIcon(new AvatarItemData(userData));
        }

        /// <summary>
        /// Returns baseDepth, not the highest depth used by the icons or label.
        /// </summary>
        public override int SetDepth(int rootDepth)
        {
            baseDepth = rootDepth;
            UpdateDepth();
            nicknameLabel.depth = baseDepth + icons.Count + 1;
            return baseDepth;
        }

        private void UpdateDepth()
        {
            if (icons.Count == 0)
            {
                return;
            }

            var count = icons.Count;
            foreach (AvatarSprite icon in icons)
            {
                // Depth counts down from the front, so the front icon is drawn over the ones
                // behind it.
                icon.widget.depth = baseDepth + count;
                --count;
            }

            if (arrow != null)
            {
                arrow.widget.depth = baseDepth;
            }
        }
        
        private void UpdatePosition()
        {
            if (icons.Count == 0)
            {
                return;
            }

            // Centres the stack on the set's origin. Example: rearIconPosition (8,8) and three
            // icons give offset (8,8) and positions (-8,-8), (0,0), (8,8).
            Vector3 offset = rearIconPosition * (icons.Count - 1) * 0.5f;
            var count = 0;
            foreach (AvatarSprite icon in icons)
            {
                icon.lpos = rearIconPosition * count - offset;
                ++count;
            }
        }

        private void UpdateNickname()
        {
            if (icons.Count == 0)
            {
                return;
            }

            if (front != null && frontUserData != null)
            {
                string nickname = UserDataUtil.NormalizeNickname(frontUserData.nickname);
                // Names longer than five characters are cut. For example, "abcdefg" becomes
                // "abcde...".
                if (nickname.Length > 5)
                {
                    nickname = nickname.Substring(0, 5) + "...";
                }
                nicknameLabel.text = nickname;

                float x = front.lpos.x;
                // The label takes the front icon's x. Its y is half the icon height below the set
                // origin, not below the icon's own y.
                float y = front.widget.height * -0.5f;
                nicknameLabel.transform.localPosition = new Vector3(x, y, 0);
            }
        }

        public void StartIconAnimation()
        {
            // With zero or one icon there is nothing to rotate, so the set stays in Standby.
            if (icons.Count < 2)
            {
                step = Step.Standby;
                return;
            }

            dt = 0;
            step = Step.Normal;
        }

        public override void OnUpdate()
        {
            switch (step)
            {
            case Step.Normal:
                dt += deltaTime;
                if (dt >= changeInterval)
                {
                    FrontIconFadeOut();
                }
                break;
            }
            if (front != null)
            {
                // The label alpha follows the front icon, so the label fades out and back in with
                // it.
                nicknameLabel.alpha = front.alpha;
            }
        }

        private void FrontIconFadeOut()
        {
            step = Step.FadeOut;

            System.Action onFinished = null;
            if (changeFadeAndMove)
            {
                IconMove();
            }
            else
            {
                onFinished = () =>
                {
                    IconMove();
                };
            }
            // The front icon fades from 1 to 0 and grows to changeScaling over changeFadeDuration.
            // onFinished is null when the move has already started.
            front.Fade(1, 0, changeFadeDuration, 0, onFinished);
            front.Scaling(1, changeScaling, changeFadeDuration, 0);
        }

        private void IconMove()
        {
            step = Step.Move;
            System.Action onFinished = () =>
            {
                RearIconFadeIn();
            };

            // The faded front icon is skipped unless changeFadeAndMove is set; in that case it
            // moves two steps forward. Only the icon at index 1 carries the callback, so
            // RearIconFadeIn runs once. StartIconAnimation guarantees that index 1 exists.
            for (int i = changeFadeAndMove ? 0 : 1; i < icons.Count; ++i)
            {
                AvatarSprite icon = icons[i];
                icon.Move(icon.lpos - (rearIconPosition * (i == 0 ? 2 : 1)), changeFadeDuration, 0, i == 1 ? onFinished : null);
            }
        }

        private void RearIconFadeIn()
        {
            step = Step.FadeIn;

            AvatarSprite icon = front;
            // The old front icon moves to the end of the list. userDatas is rotated the same way
            // so the nickname stays matched to the new front.
            icons.RemoveAt(0);
            icons.Add(icon);

            if (userDatas.Count > 0)
            {
                FriendList.FriendUserData userData = frontUserData;
                userDatas.RemoveAt(0);
                userDatas.Add(userData);
            }

            // The remaining icons have already slid one step forward, so the relayout leaves them
            // where they are. Only the old front icon jumps to the rear slot.
            UpdateDepth();
            UpdatePosition();
            UpdateNickname();

            // When the fade-in ends, StartIconAnimation resets the timer and returns the set to
            // Normal for the next round.
            rear.Fade(1, changeFadeDuration, 0, () =>
            {
                StartIconAnimation();
            });
            rear.Scaling(0.8f, 1, changeFadeDuration, 0);
            // The rear icon slides in from one step beyond its slot to the slot itself.
            rear.Move(rear.lpos + rearIconPosition, rear.lpos, changeFadeDuration, 0);
            rear.scale3 = 1;
        }
    }
}
