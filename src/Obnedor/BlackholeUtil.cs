/*
 * Helpers for the blackhole feature. They load textures and atlases from bundles held by
 * AssetBundleManager, judge whether a time-attack play still counts for the current day, set play
 * wait timers on CommonManager, and convert, format and rank time-attack times. The Get*Texture
 * methods let GetAsset's ArgumentException propagate, while the Set* methods and
 * GetParticleTexture catch it. Times move between game seconds and hundredths of a second for the
 * server.
 */
namespace Obnedor
{
    using System;
    using Obnedor.UniLib;
    using UnityEngine;
    using Object = UnityEngine.Object;

    public sealed class BlackholeUtil
    {
        /// <summary>
        /// Three rows of three thresholds, one row per tileIndex in GetStageRank. Each value is
        /// multiplied by 100 before it is compared with a time.
        /// </summary>
        private static readonly float[][] RankTime = new float[3][] { new float[3] { 6000f, 70f, 48f }, new float[3] { 6000f, 120f, 90f }, new float[3] { 6000f, 180f, 120f } };

        /// <summary>
        /// CheckTimeAttackPlayStatus returns only PlayOK, ShortRemaining or PlayNG; it never
        /// produces Unknown.
        /// </summary>
        public enum TimeAttackPlayStatus
        {
            Unknown,
            PlayOK,
            ShortRemaining,
            PlayNG,
        }

        public static Texture2D GetSmallTexture(int round)
        {
            AssetBundleManager instance = AssetBundleManager.Instance;
            string bundleName = "blackhole_small";
            // The round number is zero-padded to two digits, so round 3 asks for "small_03". The
            // fill and frame getters pad to three digits, as in "men003" and "line003".
            string assetName = string.Format("small_{0:D2}", round);
            // Throws ArgumentException if the bundle is not loaded or lacks the asset, and nothing
            // here catches it.
            return instance.GetAsset<Texture2D>(bundleName, assetName);
        }

        public static Texture2D GetFillTexture(int round)
        {
            AssetBundleManager instance = AssetBundleManager.Instance;
            string bundleName = "blackhole_fill";
            string assetName = string.Format("men{0:D3}", round);
            return instance.GetAsset<Texture2D>(bundleName, assetName);
        }

        public static Texture2D GetFrameTexture(int round)
        {
            AssetBundleManager instance = AssetBundleManager.Instance;
            string bundleName = "blackhole_frame";
            string assetName = string.Format("line{0:D3}", round);
            return instance.GetAsset<Texture2D>(bundleName, assetName);
        }

        public static Texture2D GetMapTexture(string assetName)
        {
            AssetBundleManager instance = AssetBundleManager.Instance;
            string bundleName = "blackhole_map";
            return instance.GetAsset<Texture2D>(bundleName, assetName);
        }

        public static Texture2D GetDragonTexture(int no)
        {
            AssetBundleManager instance = AssetBundleManager.Instance;
            string bundleName = "blackhole_dragon";
            string assetName = string.Format("ryu_{0:D3}", no);
            return instance.GetAsset<Texture2D>(bundleName, assetName);
        }

        public static Texture2D GetClearTexture(string assetName)
        {
            AssetBundleManager instance = AssetBundleManager.Instance;
            string bundleName = "blackhole_clear";
            return instance.GetAsset<Texture2D>(bundleName, assetName);
        }

        public static void SetSmallTexture(UISprite sprite, int round)
        {
            AssetBundleManager instance = AssetBundleManager.Instance;
            // The sprite takes its atlas from the bundle. If the bundle or the atlas is missing,
            // the ArgumentException is swallowed and the sprite keeps its previous atlas and name.
            try
            {
                UIAtlas atlas = instance.GetAsset<UIAtlas>("blackhole_small", "Blackhole_Small");
                sprite.atlas = atlas;
                sprite.spriteName = string.Format("small_{0:D2}", round);
            }
            catch (ArgumentException)
            {
            }
        }

        public static void SetFillTexture(UISprite sprite, int round)
        {
            AssetBundleManager instance = AssetBundleManager.Instance;
            try
            {
                UIAtlas atlas = instance.GetAsset<UIAtlas>("blackhole_fill", "Blackhole_Fill");
                sprite.atlas = atlas;
                sprite.spriteName = string.Format("men{0:D3}", round);
            }
            catch (ArgumentException)
            {
            }
        }

        public static void SetFrameTexture(UISprite sprite, int round)
        {
            AssetBundleManager instance = AssetBundleManager.Instance;
            try
            {
                UIAtlas atlas = instance.GetAsset<UIAtlas>("blackhole_frame", "Blackhole_Frame");
                sprite.atlas = atlas;
                sprite.spriteName = string.Format("line{0:D3}", round);
            }
            catch (ArgumentException)
            {
            }
        }

        public static void SetMapTexture(UISprite sprite, string assetName)
        {
            AssetBundleManager instance = AssetBundleManager.Instance;
            try
            {
                UIAtlas atlas = instance.GetAsset<UIAtlas>("blackhole_map", "Blackhole_Map");
                sprite.atlas = atlas;
                sprite.spriteName = assetName;
            }
            catch (ArgumentException)
            {
            }
        }

        public static void SetDragonTexture(UISprite sprite, string assetName)
        {
            AssetBundleManager instance = AssetBundleManager.Instance;
            try
            {
                UIAtlas atlas = instance.GetAsset<UIAtlas>("blackhole_dragon", "Blackhole_Dragon");
                sprite.atlas = atlas;
                sprite.spriteName = assetName;
            }
            catch (ArgumentException)
            {
            }
        }

        public static void SetClearTexture(UISprite sprite, string assetName)
        {
            AssetBundleManager instance = AssetBundleManager.Instance;
            try
            {
                UIAtlas atlas = instance.GetAsset<UIAtlas>("blackhole_clear", "Blackhole_Clear");
                sprite.atlas = atlas;
                sprite.spriteName = assetName;
            }
            catch (ArgumentException)
            {
            }
        }

        public static Texture2D GetParticleTexture(string assetName)
        {
            AssetBundleManager instance = AssetBundleManager.Instance;
            try
            {
                return instance.GetAsset<Texture2D>("blackhole_particle", assetName);
            }
            catch (ArgumentException)
            {
                // A missing bundle or particle asset gives null instead of an exception.
                return null;
            }
        }

        public static TimeAttackPlayStatus CheckTimeAttackPlayStatus(DateTime playDate, DateTime serverDate, DateTime currentDate, bool playContinue)
        {
            // The day being checked comes from the play date when a play continues, otherwise from
            // the server date. ConvertToday is applied to each date before the comparison.
            DateTime today;
            if (playContinue)
            {
                today = DateWatch.ConvertToday(playDate);
            }
            else
            {
                today = DateWatch.ConvertToday(serverDate);
            }

            DateTime todayNow = DateWatch.ConvertToday(currentDate);
            DateTime yesterdayNow = todayNow.AddDays(-1);

            if (today == todayNow)
            {
                return TimeAttackPlayStatus.PlayOK;
            }
            else if (today == yesterdayNow)
            {
                // A play dated the previous day still counts as ShortRemaining until today's
                // limit, which is built from the three Consts values as hour, minute and second.
                // After that limit, or for any older day, the result is PlayNG.
                DateTime totalizationLimit = new DateTime(todayNow.Year, todayNow.Month, todayNow.Day, Consts.EVENT_TIME_ATTACK_TOTALIZATION_LIMIT[0], Consts.EVENT_TIME_ATTACK_TOTALIZATION_LIMIT[1], Consts.EVENT_TIME_ATTACK_TOTALIZATION_LIMIT[2]);
                if (currentDate <= totalizationLimit)
                {
                    return TimeAttackPlayStatus.ShortRemaining;
                }
            }

            return TimeAttackPlayStatus.PlayNG;
        }

        public static bool SetBlackholePlayWaitTimer()
        {
            CommonManager manager = CommonManager.GetInstance();
            if (manager == null)
            {
                return false;
            }

            DataManager optionManager = manager.GetOptionManager<DataManager>();
            if (optionManager == null)
            {
                return false;
            }

            Event2StatusDataInfinity data = optionManager.EventStatus.GetStatusInfinity();
            if (data == null)
            {
                return false;
            }

            // The infinity timer is set before the survival data is checked, so a false result can
            // still leave that first timer updated.
            manager.SetBlackholePlayWaitTimer(data.play_wait_time);
            Event2StatusDataSurvival survivalData = optionManager.EventStatus.GetStatusSurvival();
            if (survivalData == null)
            {
                return false;
            }

            manager.SetSurvivalPlayWaitTimer(survivalData.play_wait_time);
            return true;
        }

        /// <summary>
        /// タイムアタック リザルト送信のため、100分の1秒単位に変換する。
        /// </summary>
        public static int ConvertTimeAttackPlayTimeFromGame(float time)
        {
            // Converts game seconds to hundredths, truncated: 12.5 gives 1250. Any time above 6000
            // seconds is capped at 599999.
            if (time > 6000.0f)
            {
                return 599999;
            }
            else
            {
                return (int)(time * 100.0f);
            }
        }

        /// <summary>
        /// タイムアタック リザルト取得で得られた時間値を、秒単位に調整する。
        /// </summary>
        public static float ConvertTimeAttackPlayTimeFromServer(int time)
        {
            // Splits hundredths into whole seconds plus the remainder: 1234 gives 12 plus 34 /
            // 100, which is about 12.34 seconds.
            return (int)(time / 100.0f) + ((float)time % 100.0f / 100.0f);
        }

        public static string FormatTimeAttackTime(float time)
        {
            // Zero, and any value at or above int.MaxValue, is shown as the placeholder.
            if (time >= 2147483647.0f || time == 0)
            {
                return "--:--.--";
            }

            long t = (int)time;
            long min = t / 60;
            long sec = t % 60;
            // The hundredths come from the time multiplied by 100. For example, 65.5 gives 1
            // minute, 5 seconds and 50, shown as "01:05.50".
            long m = ((int)(time * 100.0f) % 100);
            return min.ToString("D2") + ":" + sec.ToString("D2") + "." + m.ToString("D2");
        }

        public static string GetTimeAttackRankingLimit(DateTime now)
        {
            // Measures from now to the date ConvertToday returns for now, plus one day and four
            // hours. The whole seconds of that gap are then formatted by ShanghaiTools.FormatTime.
            DateTime today = DateWatch.ConvertToday(now);
            today = today.AddDays(1);
            today = today.AddHours(4);
            long dif = today.Ticks - now.Ticks;

            return ShanghaiTools.FormatTime(dif / TimeSpan.TicksPerSecond);
        }

        /// <summary>
        /// ステージ送り出来栄え判定。
        /// </summary>
        /// <returns>0:評価なし</returns>
        public static int GetStageRank(int tileIndex, float time)
        {
            // A time of zero means there is no result, so the rank is 0.
            int returnValue = 0;
            if (time == 0)
            {
                return returnValue;
            }

            // tileIndex must be 0, 1 or 2. The rank rises while the time stays under each
            // threshold in turn and stops at the first miss. For tileIndex 0 and time 4000: below
            // 600000 gives 1, below 7000 gives 2, and below 4800 gives 3.
            for (int i = 0; i < RankTime.Length; i++)
            {
                if (time < RankTime[tileIndex][i] * 100.0f)
                {
                    returnValue = i + 1;
                }
                else
                {
                    break;
                }
            }

            return returnValue;
        }
    }
}
