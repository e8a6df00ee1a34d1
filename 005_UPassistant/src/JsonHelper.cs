using Newtonsoft.Json;

namespace UPassistant
{
    /// <summary>
    /// JSON 工具
    /// </summary>
    public class JsonHelper
    {
        /// <summary>
        /// 反序列化为对象
        /// </summary>
        public static T DeserializeJsonToObject<T>(string json) where T : class
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
