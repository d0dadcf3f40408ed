/*
 * Parses the present campaign list response into PresentCampaign entries. Ids and times stay as
 * strings, and the enable flag becomes an int. The only constructor takes request data, so every
 * instance is built from a response.
 */
using System.Collections.Generic;
using Obnedor.UniLib;

namespace Obnedor
{
    public class PresentCampaignlist : ApiDataBase
    {
        public PresentCampaignlist(MFRequestData requestData)
            : base(requestData)
        {
            // Created before SetData runs, because SetData appends to it.
            PresentCampaigns = new List<PresentCampaign>();
            SetData(data);
        }
        
        public List<PresentCampaign> PresentCampaigns { get; private set; }

        public void SetData(Dictionary<string, object> data)
        {
            // Entries are read by the keys "0" to Count-1, so a missing key or field throws
            // KeyNotFoundException.
            for (int i = 0; i < data.Count; i++)
            {
                var campaignData = ObnedorTools.ToSimpleDictionary(data[i.ToString()]);
                PresentCampaigns.Add(new PresentCampaign
                {
                    CampaignId = campaignData["campaign_id"].ToString(),
                    CampaignName = campaignData["campaign_name"].ToString(),
                    CampaignImage = campaignData["campaign_image"].ToString(),
                    EnableFlg = ObnedorTools.ToInt(campaignData["enable_flg"]),
                    RegistTime = campaignData["regist_time"].ToString(),
                    StartTime = campaignData["start_time"].ToString(),
                    EndTime = campaignData["end_time"].ToString(),
                });
            }
        }

        /// <summary>
        /// Plain value holder whose time fields keep the raw strings from the response, unparsed.
        /// </summary>
        public class PresentCampaign
        {
            public string CampaignId;
            public string CampaignName;
            public string CampaignImage;
            public int EnableFlg;
            public string RegistTime;
            public string StartTime;
            public string EndTime;
        }
    }
}
