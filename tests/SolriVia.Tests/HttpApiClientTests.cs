using Newtonsoft.Json.Linq;
using SolriVia.business;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SolriVia.Tests
{
    public class HttpApiClientTests : AppTest
    {
        private static void AddRows()
        {
            Constants.SendData.Add(new[] { "A", "2026/12/18 09:00:00", "pc", "app" });
            Constants.SendData.Add(new[] { "A", "2026/12/18 09:00:01", "pc", "app" });
            Constants.SendData.Add(new[] { "B", "2026/12/18 09:00:02", "pc", "app" });
        }

        // タイトルごとに (開始, 終了, 件数)
        private static void AssertGrouped(string json)
        {
            JArray records = JArray.Parse(json);
            Assert.Equal(2, records.Count);
            Assert.Equal("A", (string)records[0]["logs"]["windowTitle"]);
            Assert.Equal("2026/12/18 09:00:00", (string)records[0]["logs"]["start_time"]);
            Assert.Equal("2026/12/18 09:00:01", (string)records[0]["logs"]["end_time"]);
            Assert.Equal(2, (int)records[0]["logs"]["doc_count"]);
            Assert.Equal("B", (string)records[1]["logs"]["windowTitle"]);
            Assert.Equal(1, (int)records[1]["logs"]["doc_count"]);
        }

        [Fact]
        public void PostGroupsRowsByTitleWithBearerTokenAndLogsAcceptedAndRefused()
        {
            AddRows();
            new HttpApiClient().Post(null, EventArgs.Empty);
            // 送信を待つ間に記録した行は、次の送信まで残る
            Constants.SendData.Add(new[] { "C", "2026/12/18 09:00:03", "pc", "app" });
            WaitFor(() => Files(Constants.PostLogPath).Length == 1);
            Assert.Equal("Bearer token-1", server.Requests.Single().Authorization);
            AssertGrouped(server.Requests.Single().Body);
            Assert.Equal("C", Constants.SendData.Single()[0]);
            Constants.SendData.Clear();

            // 同じ秒に 2 回断られても、失敗ファイルは別々に残る
            server.Status = 401;
            AddRows();
            new HttpApiClient().Post(null, EventArgs.Empty);
            WaitFor(() => Files(Constants.PostErrPath).Length == 1);
            AddRows();
            new HttpApiClient().Post(null, EventArgs.Empty);
            WaitFor(() => Files(Constants.PostErrPath).Length == 2);
            Assert.All(Files(Constants.PostErrPath), file => AssertGrouped(File.ReadAllText(file)));
        }

        [Fact]
        public void SessionEndPostSendsWhatIsLeft()
        {
            AddRows();
            new HttpApiClient().SessionEndPost(null, EventArgs.Empty);
            AssertGrouped(server.Requests.Single().Body);
            Assert.Single(Files(Constants.PostLogPath));
        }

        [Fact]
        public void RowsKeptAtExitAreSentAtNextStartIntoANewSendFolder()
        {
            AddRows();
            new CreateSendData().CreateData();
            AssertGrouped(File.ReadAllText(Files(Constants.BeforePostPath).Single()));

            new HttpApiClient().PostForFileAsync().Wait();
            Assert.Empty(Files(Constants.BeforePostPath));
            Assert.Single(Files(Constants.PostLogPath));
            Assert.Empty(Files(Constants.PostErrPath));
        }

        [Fact]
        public void CheckB2CUserCode999SignsOut()
        {
            server.Body = "{\"code\":\"999\"}";
            Properties.Settings.Default.FIRST_RUN_FLG = false;
            new HttpApiClient().CheckB2CUser();
            WaitFor(() => !Properties.Settings.Default.signinstate);
            Assert.Equal("", Properties.Settings.Default.Token);
            Assert.True(Properties.Settings.Default.FIRST_RUN_FLG);
        }
    }
}
