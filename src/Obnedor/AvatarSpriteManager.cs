/*
 * Creates friend icon objects from resource prefabs and works out four candidate icon positions
 * around a point on a path. CalculateIconPosition picks a direction from whichever neighbours
 * exist and turns it 90 degrees in the XY plane. It then offsets the current point by ICON_RADIOUS
 * along that direction and three sign-mirrored copies of it. Each result is converted into the
 * current object's local space. ICON_RADIOUS is static shared state, so SetRadious changes the
 * radius for every later call from any caller.
 */
using UnityEngine;

namespace Obnedor
{
    public class AvatarSpriteManager
    {
        public const string FRIEND_ICON_BASE_PREFAB = "Prefabs/UI/Friends/FriendIconBase";
        public const string FRIEND_ICON_SET_BASE_PREFAB = "Prefabs/UI/Friends/FriendIconSetBase";
        public const string FRIEND_ICON_ARROW_FOR_STAGE_SELECT = "Prefabs/UI/Friends/FriendIconArrow";

        /// <summary>
        /// World-space distance from the centre point to each candidate position, read by
        /// CalculateIconPositionCrossCircle.
        /// </summary>
        private static float ICON_RADIOUS = 0.3f;

        public static AvatarSprite CreateFriendIcon(GameObject parent)
        {
            return ShanghaiTools.CreateFromResourcePrefabInParent<AvatarSprite>(FRIEND_ICON_BASE_PREFAB, parent);
        }

        public static AvatarSpriteSet CreateFriendIconSet(GameObject parent)
        {
            return ShanghaiTools.CreateFromResourcePrefabInParent<AvatarSpriteSet>(FRIEND_ICON_SET_BASE_PREFAB, parent);
        }

        public static UIBase CreateFriendIconArrowForStageSelect(GameObject parent)
        {
            return ShanghaiTools.CreateFromResourcePrefabInParent<UIBase>(FRIEND_ICON_ARROW_FOR_STAGE_SELECT, parent);
        }

        public static void SetRadious(float radious)
        {
            ICON_RADIOUS = radious;
        }

        /// <summary>
        /// current must be non-null. prev is checked first, so when prev is missing the next-based
        /// branch runs even if next is also null. Only with both neighbours present is the
        /// prev-to-next direction used.
        /// </summary>
        public static Vector3[] CalculateIconPosition(GameObject prev, GameObject current, GameObject next)
        {
            Transform prevTransform = prev == null ? null : prev.transform;
            Transform currentTransform = current.transform;
            Transform nextTransform = next == null ? null : next.transform;

            if (prevTransform == null)
            {
                return CalculateIconPositionNC(currentTransform, nextTransform);
            }

            if (nextTransform == null)
            {
                return CalculateIconPositionPC(prevTransform, currentTransform);
            }

            return CalculateIconPositionPCN(prevTransform, currentTransform, nextTransform);
        }

        private static Vector3[] CalculateIconPositionNC(Transform current, Transform next)
        {
            // vec2 mirrors next through current in XY, so vec3 equals twice the current-to-next
            // step. Example: current (0,0), next (2,0) gives vec1 (2,0), vec2 (-2,0), vec3 (4,0).
            Vector3 vec1 = next.position - current.position;
            Vector3 vec2 = new Vector3(current.position.x - vec1.x, current.position.y - vec1.y, 0);
            Vector3 vec3 = next.position - vec2;

            // (x, y) becomes (y, -x), a clockwise quarter turn. Continuing the example, (4,0)
            // becomes (0,-4), which normalizes to (0,-1).
            Vector3 orient = new Vector3(vec3.y * 1, vec3.x * -1, 0);
            return CalculateIconPosition(current, current.position, Vector3.Normalize(orient));
        }

        private static Vector3[] CalculateIconPositionPC(Transform prev, Transform current)
        {
            // Mirrors prev through current, so vec3 is twice the prev-to-current step in XY. The
            // result uses the same quarter-turn convention as the next-only case.
            Vector3 vec1 = prev.position - current.position;
            Vector3 vec2 = new Vector3(current.position.x - vec1.x, current.position.y - vec1.y, 0);
            Vector3 vec3 = vec2 - prev.position;

            Vector3 orient = new Vector3(vec3.y * 1, vec3.x * -1, 0);
            return CalculateIconPosition(current, current.position, Vector3.Normalize(orient));
        }

        private static Vector3[] CalculateIconPositionPCN(Transform prev, Transform current, Transform next)
        {
            // With both neighbours present, the icon direction is perpendicular to the chord from
            // prev to next rather than to either single segment.
            Vector3 vec = next.position - prev.position;

            Vector3 orient = new Vector3(vec.y * 1, vec.x * -1, 0);
            return CalculateIconPosition(current, current.position, Vector3.Normalize(orient));
        }

        /// <summary>
        /// The parameter named orient is the world-space centre and vec is the unit direction. The
        /// four results are +vec, -vec, x-flipped and y-flipped. For an axis-aligned vec such as
        /// (0,-1), the third equals the first and the fourth equals the second.
        /// </summary>
        private static Vector3[] CalculateIconPosition(Transform trans, Vector3 orient, Vector3 vec)
        {
            return new Vector3[]{
                trans.InverseTransformPoint(CalculateIconPositionCrossCircle(orient, vec)),
                trans.InverseTransformPoint(CalculateIconPositionCrossCircle(orient, new Vector3(-vec.x, -vec.y, vec.z))),
                trans.InverseTransformPoint(CalculateIconPositionCrossCircle(orient, new Vector3(-vec.x, vec.y, vec.z))),
                trans.InverseTransformPoint(CalculateIconPositionCrossCircle(orient, new Vector3(vec.x, -vec.y, vec.z)))};
        }

        private static Vector3 CalculateIconPositionCrossCircle(Vector3 orient, Vector3 vec)
        {
            // Example: centre (1,1,0), vec (0.6,0.8,0), radius 0.3 gives (1.18,1.24,0).
            return orient + vec * ICON_RADIOUS;
        }
    }
}
