// Stand-in for com.alibaba.fastjson.JSON.parseObject(String, Class) on Newtonsoft.Json: fills a bean
// through its setters (key "err_no" -> setErr_no), converting values such as "ok":"-1" to the
// setter's type. Text that is not a JSON object gives JSONException.
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.alibaba.fastjson
{
    public class JSONException : java.lang.RuntimeException { public JSONException(string message) : base(message) { } }

    public static class JSON
    {
        public static object parseObject(string text, java.lang.Class clazz)
        {
            try
            {
                var json = JsonConvert.DeserializeObject<JObject>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                if (json == null) return null;
                object bean = Activator.CreateInstance(clazz.type);
                foreach (JProperty p in json.Properties())
                {
                    MethodInfo setter = clazz.type.GetMethods().FirstOrDefault(m =>
                        string.Equals(m.Name, "set" + p.Name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == 1);
                    setter?.Invoke(bean, new[] { p.Value.ToObject(setter.GetParameters()[0].ParameterType) });
                }
                return bean;
            }
            catch (Exception e) when (!(e is java.lang.Throwable))
            {
                throw new JSONException(e.Message);
            }
        }
    }
}
