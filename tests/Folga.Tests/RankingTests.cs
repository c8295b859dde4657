/*
 * Exercises the ranking client against a local Server and checks how friend codes are parsed. The
 * callback-style RankingApi calls are made synchronous by Wait, and each test's Home changes are
 * undone on Dispose. The main test walks one full cycle in order: no entry yet, submit, read the
 * board, read our own rank, forget, and finally fail to connect.
 */
using System;
using System.Threading;
using Xunit;

namespace Folga.Tests
{
    public class RankingTests : IDisposable
    {
        /// <summary>
        /// Home.Keep returns an action, and Dispose runs it after each test.
        /// </summary>
        readonly Action putBack = Home.Keep();
        public void Dispose() { putBack(); }

        /// <summary>
        /// Turns a callback API into a blocking call. The result is captured in the callback, and
        /// the event is set only after it is stored.
        /// </summary>
        static T Wait<T>(Action<Action<T>> call)
        {
            T got = default(T);
            var done = new ManualResetEvent(false);
            call(r => { got = r; done.Set(); });
            // If the callback never fires within 20 seconds, the test fails here rather than
            // hanging.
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
                // On a fresh home with nothing submitted, Me answers 404.
                Assert.Equal(404, Wait<RankReply>(RankingApi.Me).Status);
                BenchLocal bench = BenchLocal.Sample();
                RankReply sent = Wait<RankReply>(done => RankingApi.Submit(bench, done));
                Assert.True(sent.Ok);
                Assert.Equal(bench.Total, sent.Best);
                RankBoard board = Wait<RankBoard>(done => RankingApi.Board("geral", bench.Cpu, bench.GpuName, null, null, 50, done));
                // With a single submission, the submitter is the top entry on the board.
                Assert.Equal(sent.Nick, board.Items[0].Nick);
                Assert.Equal(bench.Total, board.Items[0].Score);
                RankReply me = Wait<RankReply>(RankingApi.Me);
                Assert.Equal(1, me.Rank.Global.Pos);
                Assert.Equal(sent.Nick, me.Nick);
                Assert.True(Wait<bool>(RankingApi.Forget));
                Assert.Equal(404, Wait<RankReply>(RankingApi.Me).Status);
            }
            // Runs after the server is disposed. It points the client at an address the test
            // expects to be unreachable, and Status 0 marks the failed connection.
            Environment.SetEnvironmentVariable("FOLGA_SERVER", "http://127.0.0.1:9");
            Assert.Equal(0, Wait<RankReply>(RankingApi.Me).Status);
        }

        [Fact]
        public void FriendCodes()
        {
            // CleanCode trims the input, uppercases it and drops the dash. A five-character code
            // returns null.
            Assert.Equal("K7M2QX", RankingApi.CleanCode(" k7m-2qx "));
            Assert.Null(RankingApi.CleanCode("K7M2Q"));
            // Codes are found in order even when written with a space inside, and the repeated
            // K7M2QX is kept only once.
            Assert.Equal(new[] { "K7M2QX", "P4HT9W" }, RankingApi.Codes("meu: k7m 2qx e P4HT9W, de novo K7M2QX"));
        }
    }
}
