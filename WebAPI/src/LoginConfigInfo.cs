/*
 * Holds the login configuration read from XML: two URL contexts, a web service URL and two
 * key-to-value maps. The constructor sets every string to empty and creates both maps empty, never
 * null.
 */
using System.Collections.Generic;

namespace WebAPI
{
    public class LoginConfigInfo
    {
        //api
        public string UrlContext;
        public string XfolderUrlContext;
        public string WebServiceUrl;
        public Dictionary<string, string> ApiMap;

        //url
        public Dictionary<string, string> UrlMap;

        public LoginConfigInfo()
        {
            this.UrlContext = "";
            this.XfolderUrlContext = "";
            this.WebServiceUrl = "";

            ApiMap = new Dictionary<string, string>();
            UrlMap = new Dictionary<string, string>();
        }
    }
}
