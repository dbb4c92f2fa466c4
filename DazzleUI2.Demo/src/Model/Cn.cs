namespace DazzleUI2.Demo.Model
{
    /// <summary>
    /// 实时转写的一句：result 是文字，st.type 为 "0" 是最终结果、"1" 是中间结果，bg/ed 为毫秒。
    /// </summary>
    public class Cn
    {
        public string result { get; set; }
        public St st { get; set; }
    }

    public class St
    {
        public string type { get; set; }
        public string bg { get; set; }
        public string ed { get; set; }
    }
}
