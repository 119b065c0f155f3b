using SolriVia.business;
using System.IO;
using System.Linq;
using Xunit;

namespace SolriVia.Tests
{
    public class ErrDataSendTests : AppTest
    {
        private const string Json = "[{\"logs\":{\"windowTitle\":\"A\"},\"version\":\"1\"}]";

        [Fact]
        public void DataSendResendsFailedPostsAndKeepsOneFileWhileRefused()
        {
            Directory.CreateDirectory(LogsDir(Constants.PostErrPath));
            File.WriteAllText(Path.Combine(LogsDir(Constants.PostErrPath), "20261218_090000.json"), Json);

            server.Status = 500;
            ErrDataSend.DataSend();
            Assert.Single(Files(Constants.PostErrPath));

            server.Status = 200;
            ErrDataSend.DataSend();
            Assert.Empty(Files(Constants.PostErrPath));
            Assert.Equal(new[] { Json, Json }, server.Requests.Select(r => r.Body));
            Assert.All(server.Requests, r => Assert.Equal("Bearer token-1", r.Authorization));
        }

        [Fact]
        public void DataSendOldParsesOldLogLinesFromTheRightAndSendsEachFileOnce()
        {
            Directory.CreateDirectory(LogsDir(Constants.PostErrPath));
            File.WriteAllLines(Path.Combine(LogsDir(Constants.PostErrPath), "old.log"), new[]
            {
                "タイトル, カンマ付き,2026/12/18 09:00:00,pc,app,",
                "タイトル, カンマ付き,2026/12/18 09:00:01,pc,app,",
            });
            File.WriteAllLines(Path.Combine(LogsDir(Constants.PostErrPath), "old2.log"), new[] { "B,2026/12/18 10:00:00,pc,app," });

            ErrDataSend.DataSendOld();

            Assert.Empty(Files(Constants.PostErrPath, "*.log"));
            // ファイルごとに 1 回、そのファイルのレコードだけ (1 件だけのファイルも)
            Assert.Equal(2, server.Requests.Count);
            var records = server.Requests.SelectMany(r => Newtonsoft.Json.Linq.JArray.Parse(r.Body)).ToList();
            Assert.Equal(new[] { "B", "タイトル, カンマ付き" }, records.Select(r => (string)r["logs"]["windowTitle"]).OrderBy(t => t, System.StringComparer.Ordinal));
            var logs = records.Single(r => (string)r["logs"]["windowTitle"] != "B")["logs"];
            Assert.Equal("タイトル, カンマ付き", (string)logs["windowTitle"]);
            Assert.Equal("2026/12/18 09:00:01", (string)logs["end_time"]);
            Assert.Equal("pc", (string)logs["machineName"]);
            Assert.Equal("app", (string)logs["appName"]);
            Assert.Equal(2, (int)logs["doc_count"]);
        }
    }
}
