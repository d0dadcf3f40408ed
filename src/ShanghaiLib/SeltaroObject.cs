/*
 * Holds one tile: its id, pair id, grid position, type and the neighbour links that decide whether
 * it can be taken. Each link array holds two or four neighbour slots. The count methods tally the
 * entries that are non-null and still alive, and updateIsSelectable combines the up, left and
 * right counts into isSelectable.
 */
using System;

namespace ShanghaiLib
{
    public class SeltaroObject
    {

        public int id;
        public int pairID;
        public int x;
        public int y;
        public int z;
        public int item;
        public SeltaroType type;
        public SeltaroType displayType;
        public bool isSelectable;
        public bool isFuse;

        //左側のリンク(2)
        public SeltaroObject[] linkLeft = new SeltaroObject[2];

        //右側のリンク(2)
        public SeltaroObject[] linkRight = new SeltaroObject[2];

        //Topのリンク(2)
        public SeltaroObject[] linkTop = new SeltaroObject[2];

        //上側のリンク(4)
        public SeltaroObject[] linkUp = new SeltaroObject[4];

        //下側のリンク(4)
        public SeltaroObject[] linkDown = new SeltaroObject[4];

        /// <summary>
        /// Once false, the tile is skipped by every link count and is never selectable.
        /// </summary>
        public bool isAlive = true;


        public SeltaroObject()
        {
            for(int i = 0; i < 2; i++)
            {
                this.linkLeft[i] = null;
                this.linkRight[i] = null;
            }

            for(int i = 0; i < 4; i++)
            {
                this.linkUp[i] = null;
            }
        }


        /// <summary>
        /// Counts linkTop, which updateIsSelectable does not consult.
        /// </summary>
        public int getLinkCountTop()
        {
            int ret = 0;
            for (int i = 0; i < 2; i++ )
            {
                if (this.linkTop[i] != null  && this.linkTop[i].isAlive)
                {
                    ret++;
                }
            }
            return ret;
        }


        public int getLinkCountLeft()
        {
            int ret = 0;
            for (int i = 0; i < 2; i++ )
            {
                if (this.linkLeft[i] != null && this.linkLeft[i].isAlive)
                {
                    ret++;
                }
            }
            return ret;
        }


        public int getLinkCountRight()
        {
            int ret = 0;
            for (int i = 0; i < 2; i++ )
            {
                if (this.linkRight[i] != null && this.linkRight[i].isAlive)
                {
                    ret++;
                }
            }
            return ret;
        }

        /// <summary>
        /// linkUp and linkDown have four slots, so up to four tiles above or below are counted.
        /// </summary>
        public int getLinkCountUp()
        {
            int ret = 0;
            for (int i = 0; i < 4; i++)
            {
                if (this.linkUp[i] != null && this.linkUp[i].isAlive)
                {
                    ret++;
                }
            }
            return ret;
        }

        public int getLinkCountDown()
        {
            int ret = 0;
            for (int i = 0; i < 4; i++)
            {
                if (this.linkDown[i] != null && this.linkDown[i].isAlive)
                {
                    ret++;
                }
            }
            return ret;
        }

        

        public bool updateIsSelectable()
        {
            if(isAlive)
            {
                // A tile is free when nothing alive sits on it and at least one side is open.
                // Example: one live left neighbour, none on the right and none above gives true,
                // while any live tile above gives false whatever the sides.
                if (this.getLinkCountUp() <= 0 && (this.getLinkCountLeft() <= 0 || this.getLinkCountRight() <= 0))
                {
                    this.isSelectable = true;
                }
                else
                {
                    this.isSelectable = false;
                }
            }
            else
            {
                this.isSelectable = false;
            }

            // Returns the stored flag, so callers can refresh it and test it in one call.
            return this.isSelectable;
        }

        /// <summary>デバッグ文字列を返す</summary>
        public override string ToString() {
            // type must be set, because its Category and Value are read.
            return String.Format("{0}:{1}, ({2}, {3}, {4}), {5}, [{6}, {7}]",
                id, pairID, x, y, z, item, type.Category.ToString(), type.Value.ToString());
        }
    }
}
