namespace DazzleUI2.Demo.util
{
    /// <summary>
    /// One recognised sentence: start and end in milliseconds and its text.
    /// </summary>
    public class DataResult
    {
        public int Bg { get; set; }
        public int Ed { get; set; }
        public string Onebest { get; set; }
    }
}
