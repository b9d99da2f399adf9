// Stand-in for the maker's MjLib NetUtil: a form-encoded HTTP POST returning the response body; throws on failure.
using System.IO;
using System.Net;
using System.Text;

namespace MjLib
{
    public static class NetUtil
    {
        //---------------------------------------------------------------------
        public static string GetWebPostResult(string url, string postData, Encoding requestEncoding, Encoding responseEncoding)
        {
            byte[] body = (requestEncoding ?? Encoding.UTF8).GetBytes(postData ?? string.Empty);

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            req.ContentLength = body.Length;
            using (Stream st = req.GetRequestStream())
            {
                st.Write(body, 0, body.Length);
            }

            using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
            using (StreamReader sr = new StreamReader(res.GetResponseStream(), responseEncoding ?? Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }
    }
}
