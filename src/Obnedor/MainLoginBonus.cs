/*
 * Parses the login bonus response into a prize list, the index of the prize that was won, and the
 * continue-bonus figures. GetHitData returns the won entry. GetShuffleEtcList returns every other
 * entry in random order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnedor.UniLib;

namespace Obnedor
{
    public class MainLoginBonus : ApiDataBase
    {
        public MainLoginBonus()
        {
            // List must exist before SetData runs, because SetData appends to it.
            List = new List<Data>();
        }
        
        public MainLoginBonus(MFRequestData requestData) :
            base(requestData)
        {
            List = new List<Data>();
            SetData(data);
        }
        
        public List<Data> List { get; private set; }
        public int HitNo { get; private set; }
        public int ListNum { get; private set; }
        public string ContinueItem { get; private set; }
        public int ContinueItemNum { get; private set; }
        public int ContinueDates { get; private set; }
        
        public void SetData(Dictionary<string, object> data)
        {
            var list = ObnedorTools.ToSimpleDictionary(data["list"]);
            // Entries are read by the keys "0" to Count-1, so a gap in the keys throws
            // KeyNotFoundException.
            for (int i = 0; i < list.Count; i++)
            {
                var itemData = ObnedorTools.ToSimpleDictionary(list[i.ToString()]);
                List.Add(new Data {
                    item = itemData["item"].ToString(),
                    num = ObnedorTools.ToInt(itemData["num"]),
                    mode = ObnedorTools.ToInt(itemData["mode"]),
                });
            }

            HitNo = ObnedorTools.ToInt(data["hit_no"]);
            ListNum = ObnedorTools.ToInt(data["list_num"]);
            ContinueItem = data["continue_item"].ToString();
            ContinueItemNum = ObnedorTools.ToInt(data["continue_item_num"]);
            ContinueDates = ObnedorTools.ToInt(data["continue_dates"]);
        }

        public Data GetHitData()
        {
            // HitNo is used as a zero-based index, and a value outside the list throws
            // ArgumentOutOfRangeException.
            return List[HitNo];
        }
        
        public List<Data> GetShuffleEtcList()
        {
            // Works on a copy so that List keeps its order. Example: five entries with HitNo 2
            // return the four others, shuffled.
            var _list = new List<Data>(List);
            _list.RemoveAt(HitNo);
            ShuffleList(ref _list);
            return _list;
        }

        private void ShuffleList(ref List<Data> list)
        {
            // Each pass swaps a randomly chosen element with the element at index 0.
            var rand = new System.Random();
            for (int i = 0; i < list.Count; i++)
            {
                var k = rand.Next(list.Count);
                var t = list[k];
                list[k] = list[0];
                list[0] = t;
            }
        }
        
        public class Data
        {
            public string item;
            public int num;
            public int mode;
        }
    }
}
