/*
 * Checks which file names each recording type accepts, judged by the last extension regardless of
 * case. Also checks that the event handler reports all sent only while no recorded slice is marked
 * unsent.
 */
using com.milefen.msp.cpdb.lfasr.model;
using Xunit;
using LfasrEventHandler = com.milefen.msp.cpdb.lfasr.@event.EventHandler;

namespace Tests
{
    public class LfasrTypeTests
    {
        /// <summary>
        /// Standard audio takes opus but telephony does not. "talk.wav.txt" shows that only the
        /// last extension counts, and a name with no dot is refused.
        /// </summary>
        [Theory]
        [InlineData(false, "talk.wav", true)]
        [InlineData(false, "talk.M4A", true)]
        [InlineData(false, "talk.opus", true)]
        [InlineData(false, "talk.ogg", false)]
        [InlineData(false, "talk.wav.txt", false)]
        [InlineData(false, "talk", false)]
        [InlineData(true, "call.FLAC", true)]
        [InlineData(true, "call.opus", false)]
        [InlineData(true, "call", false)]
        public void IsSupportedAudios_ByLastExtensionIgnoringCase(bool telephony, string name, bool supported)
        {
            LfasrType type = telephony ? LfasrType.LFASR_TELEPHONY_RECORDED_AUDIO : LfasrType.LFASR_STANDARD_RECORDED_AUDIO;
            Assert.Equal(supported, type.isSupportedAudios(new java.io.File(name)));
        }

        [Fact]
        public void IsSendAll_OnlyWhenEverySliceIsMarkedSent()
        {
            var handler = new LfasrEventHandler(new UploadParams("app", "key", "t", new java.io.File("a.wav")), 1000, false);
            try
            {
                // With no slices recorded yet, the handler already reports all sent.
                Assert.True(handler.isSendAll());
                handler.modifySliceHM("0000000000", true);
                handler.modifySliceHM("0000000001", false);
                Assert.False(handler.isSendAll());
                handler.modifySliceHM("0000000001", true);
                Assert.True(handler.isSendAll());
            }
            finally
            {
                handler.shutdownNow();
            }
        }
    }
}
