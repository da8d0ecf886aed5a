using System.Collections.Generic;
using Newtonsoft.Json;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 交给页面的结果：{"result": 是否成功, "data": 数据}
    /// </summary>
    public abstract partial class VelrinixMainBLL
    {
        private static string ToResultJson(bool result, object data)
        {
            Dictionary<string, object> json = new Dictionary<string, object>();
            json.Add("result", result);
            json.Add("data", data);
            return JsonConvert.SerializeObject(json);
        }

        protected string ConvertStatus(bool result, object data = null)
        {
            return ToResultJson(result, data);
        }

        protected string ObjectToJson(bool result, object data)
        {
            return ToResultJson(result, data);
        }

        protected string ToJsonStr(bool result, object data)
        {
            return ToResultJson(result, data);
        }

        protected string toJson(bool result, object data)
        {
            return ToResultJson(result, data);
        }

        protected string ToJson(bool result, object data)
        {
            return ToResultJson(result, data);
        }

        protected string ToJsonDataString(bool result, object data)
        {
            return ToResultJson(result, data);
        }

        protected string CreateJsonArray(bool result, object data)
        {
            return ToResultJson(result, data);
        }

        protected string ToCallBackSuccessResult(bool result, object data)
        {
            return ToResultJson(result, data);
        }

        protected string SuccessWithResult(bool result, object data)
        {
            return ToResultJson(result, data);
        }
    }
}
