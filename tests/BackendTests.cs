using System;
using DazzleUI2.Demo.alibaba.api;
using DazzleUI2.Demo.tencent;
using DazzleUI2.Demo.tencent.service;
using DazzleUI2.Demo.ViewModel;
using Newtonsoft.Json;
using s2t_expert.business;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Recharge cards and Tencent signing as the program calls them, against the backend stand-in
    /// (stubs/servers), which refuses everything.
    /// </summary>
    public class BackendTests : IClassFixture<StandInServer>
    {
        public BackendTests(StandInServer server)
        {
            ApiUtil.SERVER_URL = "http://127.0.0.1:" + server.Port + "/backend";
        }

        [Fact]
        public void GetRechargeCardPublic_ThrowsTheRefusal()
        {
            Exception e = Assert.Throws<Exception>(() => RechargeCardTool.getRechargeCardPublic("code", 60, "Real_time_ASR_Tencent"));
            Assert.StartsWith("fail", e.Message);
        }

        [Fact]
        public void GetRechargeCardByS2T_ReturnsNull()
        {
            Assert.Null(RechargeCardTool.getRechargeCardByS2T("code", 60));
        }

        [Fact]
        public void FillRechargeCardTime_SwallowsTheRefusal()
        {
            Assert.Null(Record.Exception(() => RechargeCardTool.FillRechargeCardTime("code", TimeSpan.FromSeconds(90))));
        }

        [Fact]
        public void TencentHttpPost_StopsAtTheRefusedSignature()
        {
            HttpUtilTencent http = new HttpUtilTencent(new AsrConfig(1, "id", "secretKey"), new SpeechRecognitionRequest());
            RechargeCard card = new RechargeCard { appId = "a", secretKey = "s" };
            // The refusal is no signature list: parsing it throws before any audio is posted.
            Assert.Throws<JsonReaderException>(() => http.HttpPost(new byte[6400], 0, 0, card));
        }
    }
}
