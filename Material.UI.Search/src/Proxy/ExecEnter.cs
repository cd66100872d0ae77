using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using Material.Common;
using Material.Data;

namespace Material.Proxy
{
    /// <summary>
    /// Entry to the web queries of the search panel; each Create() gives a fresh set (QueryFuncHandle) whose
    /// version and address templates the caller sets before querying.
    /// </summary>
    public class ExecEnter
    {
        public QueryFunc QueryFuncHandle { get; private set; }

        public static ExecEnter Create()
        {
            return new ExecEnter { QueryFuncHandle = new QueryFunc() };
        }
    }

    /// <summary>
    /// The goods searches. The templates are full addresses with the placeholders of GlobalInfo.AppUrlInfo; the
    /// store searches (SearchGoodSotre*) both use SearchGoodsListUrlTemplate, its answer carrying the count.
    /// errorCode is 0 on success, the answer's code when the service refuses, -1 when there is no answer; then the
    /// count is 0 and the list empty.
    /// </summary>
    public class QueryFunc
    {
        public String ToolVersion;
        public String SearchGoodsCountUrlTemplate;
        public String SearchGoodsListUrlTemplate;

        public Int32 SearchGoodsCount(String keyword, Category category, String type, Int32 uid, String sessionId, Int32 searchType, out Int32 errorCode)
        {
            Hashtable answer = Query(String.Format(SearchGoodsCountUrlTemplate, Escape(keyword), Escape(category.ID), Escape(type), uid, Escape(sessionId), searchType, Escape(ToolVersion)), out errorCode);
            return answer == null ? 0 : (Int32)JsonHelper.GetJsonObject(JsonHelper.GetKeyValueTable(answer["data"])["count"], typeof(Int32));
        }

        public List<Goods> SearchGoodsList(String keyword, Category category, String type, Int32 countOfOnePage, Int32 pageIndex, Int32 uid, String sessionId, Int32 searchType, out Int32 errorCode)
        {
            return GoodsOf(Query(String.Format(SearchGoodsListUrlTemplate, Escape(keyword), Escape(category.ID), Escape(type), countOfOnePage, pageIndex, uid, Escape(sessionId), searchType, Escape(ToolVersion)), out errorCode));
        }

        public Int32 SearchGoodSotreCount(String keyword, Int32 searchType, Int32 pageIndex, String sessionId, Int32 countOfOnePage, String categoryId, out Int32 errorCode)
        {
            Hashtable answer = Query(StoreUrl(keyword, searchType, pageIndex, sessionId, countOfOnePage, categoryId), out errorCode);
            return answer == null ? 0 : (Int32)JsonHelper.GetJsonObject(answer["count"], typeof(Int32));
        }

        public List<Goods> SearchGoodSotreList(String keyword, Int32 searchType, Int32 pageIndex, String sessionId, Int32 countOfOnePage, String categoryId, out Int32 errorCode)
        {
            return GoodsOf(Query(StoreUrl(keyword, searchType, pageIndex, sessionId, countOfOnePage, categoryId), out errorCode));
        }

        private String StoreUrl(String keyword, Int32 searchType, Int32 pageIndex, String sessionId, Int32 countOfOnePage, String categoryId)
        {
            return String.Format(SearchGoodsListUrlTemplate, Escape(keyword), searchType, pageIndex, Escape(sessionId), countOfOnePage, Escape(categoryId), Escape(ToolVersion));
        }

        private static String Escape(String value)
        {
            return Uri.EscapeDataString(value ?? "");
        }

        /// <summary>The answer when its status is 1, else null.</summary>
        private static Hashtable Query(String url, out Int32 errorCode)
        {
            errorCode = -1;
            String text;
            Int32 statusCode = 0;
            try
            {
                using (HttpClient http = new HttpClient())
                {
                    text = http.GetHttpContent(url, ref statusCode);
                }
            }
            catch (WebException)
            {
                return null;
            }
            Hashtable answer = JsonHelper.GetKeyValueTable(text);
            if (answer == null)
                return null;
            if (answer["status"] != null && answer["status"].ToString() == "1")
            {
                errorCode = 0;
                return answer;
            }
            if (answer["code"] != null)
                errorCode = Convert.ToInt32(answer["code"]);
            return null;
        }

        private static List<Goods> GoodsOf(Hashtable answer)
        {
            List<Goods> goods = new List<Goods>();
            List<Hashtable> list = answer == null ? null : JsonHelper.GetKeyValueTableOfList(answer["data"]);
            if (list == null)
                return goods;
            foreach (Hashtable item in list)
            {
                goods.Add(new Goods { Name = item["name"].ToString() });
            }
            return goods;
        }
    }
}
