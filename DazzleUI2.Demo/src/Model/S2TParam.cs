namespace DazzleUI2.Demo.Model
{
    /// <summary>
    /// The options a long-audio task was sent with.
    /// </summary>
    public class S2TParam
    {
        public bool RetentiveModalWords { get; set; }
        public bool DistinguishSpeaker { get; set; }
        public bool HasParticiple { get; set; }
    }
}
