/*
 * Parses the news response into News entries, then joins them into one line of text, InfoText.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Obnedor.UniLib;

namespace Obnedor
{
    public class MainNews : ApiDataBase
    {
        public class News
        {
            public int NewsId;
            public string Subject;
            public string Message;
            public string ReleaseTime;
            public string Url;
        }

        public MainNews()
        {
            // NewsList is created before SetData runs, because SetData appends to it.
            NewsList = new List<News>();
        }
        
        public MainNews(MFRequestData requestData)
            : base(requestData)
        {
            NewsList = new List<News>();
            SetData(data);
        }
        
        public List<News> NewsList { get; private set; }
        public string InfoText { get; private set; }

        public void SetData(Dictionary<string, object> data)
        {
            // Entries are read by the keys "0" to Count-1, so a missing key throws
            // KeyNotFoundException.
            for (int i = 0; i < data.Count; i++)
            {
                var newsData = ObnedorTools.ToSimpleDictionary(data[i.ToString()]);
                // Newlines in each message are replaced with spaces so that InfoText stays on one
                // line.
                NewsList.Add(new News
                {
                    NewsId = ObnedorTools.ToInt(newsData["news_id"]),
                    Subject = newsData["subject"].ToString(),
                    Message = newsData["message"].ToString().Replace('\n', ' '),
                    ReleaseTime = newsData["release_time"].ToString(),
                    Url = newsData["url"].ToString(),
                });
            }
            
            InfoText = CreateInfoText();
        }

        private string CreateInfoText()
        {
            string t = string.Empty;
            foreach (var news in NewsList)
            {
                // ReleaseTime must be fourteen digits, from year through seconds. Each news item
                // becomes "[date] message" followed by ten spaces, with the date in the current
                // culture's short format.
                var d = DateUtil.ParseExact(news.ReleaseTime, "yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo);
                t += string.Format("[{0}] {1}          ", d.ToShortDateString(), news.Message);
            }
            return t;
        }
    }
}
