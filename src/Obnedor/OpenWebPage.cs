/*
 * Opens external pages through Application.OpenURL: sharing, support, store updates, maintenance
 * news and legal documents. The share methods build a localized invitation that carries the
 * player's invite code. The support and guide methods pick a language-specific page through
 * GetCountry. The four legal-document methods all go through OpenRegulation. The JAPANESE symbol
 * defined here is what keeps those OpenRegulation calls compiled in.
 */
#define JAPANESE
using System.Diagnostics;
using UnityEngine;

namespace Obnedor
{
    sealed public class OpenWebPage
    {
        //URL
        const string DOC_ROOT = "http://support.example/nsh";
        const string URL_APP_DL = DOC_ROOT + "/userguide/store.php";

        /// <summary>
        /// {0} is inserted directly after the root path and {1} is the page name. With an empty
        /// {0}, the root is followed straight by /regulations.
        /// </summary>
        const string URL_REGULATIONS_ROOT = DOC_ROOT + "{0}/regulations/index.php?page={1}&support_usercode={2}";
        const string URL_REGULATIONS_ROOT_NO_SUPPORT_CODE = DOC_ROOT + "{0}/regulations/index.php?page={1}";

        static CommonManager _commonManager = null;

        /// <summary>
        /// Fetched from CommonManager on first read and cached. It is fetched again whenever the
        /// cached value is still null.
        /// </summary>
        static CommonManager commonManager
        {
            get
            {
                if (_commonManager == null)
                {
                    _commonManager = CommonManager.GetInstance();
                }

                return _commonManager;
            }
        }

        //LINE
        public static void Line()
        {
            var shanghaiStatus = UserDataUtil.GetShanghaiStatus();

            // The invite code and the download guide page are passed to the localized template as
            // format arguments 0 and 1.
            string message = string.Format(Localization.Get("friend_invite_message"), shanghaiStatus.InviteCode, URL_APP_DL);
            // The message is escaped because it is appended directly into the URL.
            string url = "line://msg/text/" + WWW.EscapeURL(message);
            Application.OpenURL(url);
        }

        //Twitter
        public static void Twitter()
        {
            var shanghaiStatus = UserDataUtil.GetShanghaiStatus();

            string message = string.Format(Localization.Get("friend_invite_message"), shanghaiStatus.InviteCode, URL_APP_DL);
            string url = "https://twitter.com/intent/tweet?source=webclient&text=" + WWW.EscapeURL(message);
            Application.OpenURL(url);
        }

        //お問い合わせ
        public static void Help(string inquirycode)
        {
            string url ="";

            url = "http://support.example/nsh/userguide/top" + GetCountry() +".php?support_usercode="+inquirycode+"&page=inquiry";

            Application.OpenURL(url);
        }

        private static string GetCountry()
        {
            string url = string.Empty;
            // Compares against SystemLanguage names. For example, French gives _fr, so Help opens
            // top_fr.php. Any other language returns an empty suffix, which selects the plain
            // top.php page.
            if(Localization.language == SystemLanguage.Korean.ToString()){
                url = "_kr";
            }else if(Localization.language == SystemLanguage.French.ToString()){
                url = "_fr";
            }else if(Localization.language == SystemLanguage.German.ToString()){
                url = "_ge";
            }else if(Localization.language == SystemLanguage.Chinese.ToString()){
                url = "_ch";
            }

            return url;
        }

        //アプリアップデート
        public static void UpdateApp()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_PACKAGE_ID");
        }

        //利用ガイド
        public static void UserGuide(string inquirycode)
        {
            string url = "http://support.example/nsh/userguide/top"+ GetCountry() +".php?support_usercode="+inquirycode;

            Application.OpenURL(url);
        }

        //アプリ紹介
        public static void AppIntroduction()
        {
            string url = "http://support.example/nsh/userguide/top.php?support_usercode=";

            Application.OpenURL(url);
        }

        //モバイルゲームのトラブルについて、MaintenanceDialogでトラブルの内容によって
        //文字列を変更して使用する。
        public static void MailTo(string url) {
            // Anything not starting with mailto: is ignored without notice, so callers must pass
            // the full scheme.
            if (url.StartsWith("mailto:")) {
                Application.OpenURL(url);
            }
        }

        // メンテナンス情報
        public static void MaintenanceInfo() {
            Application.OpenURL("http://maintenance.example/new_shanghai/maintenance/mainte.php");
        }

        // 利用規約
        public static void TermsOfService() {
            OpenRegulation("terms");

        }

        // プライバシーポリシー
        public static void PrivacyPolicy() {
            OpenRegulation("privacy");

        }

        // 特定商取引法
        public static void SpecificCommercial() {
            OpenRegulation("trade");

        }

        // 決済会社について
        public static void FundSettlement() {
            OpenRegulation("shikin");
        }

        /// <summary>
        /// Calls to a Conditional method are removed at compile time unless JAPANESE is defined
        /// where they are made. Without the #define at the top, TermsOfService, PrivacyPolicy,
        /// SpecificCommercial and FundSettlement would do nothing.
        /// </summary>
        [Conditional("JAPANESE")]
        private static void OpenRegulation(string page) {
            // Uses the template without a support code and an empty {0}. For example, "terms"
            // opens the root followed by /regulations/index.php?page=terms.
            Application.OpenURL(string.Format(URL_REGULATIONS_ROOT_NO_SUPPORT_CODE, string.Empty, page));
        }
    }
}
