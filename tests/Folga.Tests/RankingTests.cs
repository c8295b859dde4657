using System;
using System.Threading;
using Xunit;

namespace Folga.Tests
{
    public class RankingTests
    {
        static T Wait<T>(Action<Action<T>> call)
        {
            T got = default(T);
            var done = new ManualResetEvent(false);
            call(r => { got = r; done.Set(); });
            Assert.True(done.WaitOne(20000));
            return got;
        }

        // What the ranking page does: submit the last test, read the board and our place, forget.
        [Fact]
        public void SubmittedResultShowsOnTheBoardAndInMe()
        {
            Home.Fresh();
            State.Load();
            using (new Server())
            {
                Assert.Equal(404, Wait<RankReply>(RankingApi.Me).Status);
                BenchLocal bench = BenchLocal.Sample();
                RankReply sent = Wait<RankReply>(done => RankingApi.Submit(bench, done));
                Assert.True(sent.Ok);
                Assert.Equal(bench.Total, sent.Best);
                Assert.Equal(6, sent.Friend.Length);
                RankBoard board = Wait<RankBoard>(done => RankingApi.Board("geral", bench.Cpu, bench.GpuName, null, null, 50, done));
                Assert.Equal(1, board.Total);
                Assert.Equal(sent.Nick, board.Items[0].Nick);
                Assert.Equal(bench.Total, board.Items[0].Score);
                RankReply me = Wait<RankReply>(RankingApi.Me);
                Assert.Equal(1, me.Rank.Global.Pos);
                Assert.Equal(sent.Nick, me.Nick);
                Assert.Empty(Wait<RankBoard>(done => RankingApi.Board("geral", null, null, null, new System.Collections.Generic.List<string> { "ZZZZZ9" }, 50, done)).Items);
                Assert.True(Wait<bool>(RankingApi.Forget));
                Assert.Equal(404, Wait<RankReply>(RankingApi.Me).Status);
            }
            Environment.SetEnvironmentVariable("FOLGA_SERVER", "http://127.0.0.1:9");
            Assert.Equal(0, Wait<RankReply>(RankingApi.Me).Status);
        }
    }
}
