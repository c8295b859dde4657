/*
 * Tests the signed feed and the update check against a local Server. The server's Run helper
 * re-signs files or publishes releases between calls. Feed.Download must reject tampered or older
 * feeds, and Updater.Check must reject releases that are not newer or that are replayed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Folga.Tests
{
    public class UpdaterTests : IDisposable
    {
        readonly Action putBack = Home.Keep();
        public void Dispose() { putBack(); }

        // --check-feed: the signed feed is taken, a changed one refused, an older seq refused.
        [Fact]
        public void FeedIsAcceptedOnlySignedAndNotOlder()
        {
            Home.Fresh();
            State.Load();
            using (var s = new Server())
            {
                string why;
                // The first download accepts the freshly signed feed at seq 1.
                Assert.True(Feed.Download(out why));
                Assert.Equal("ok (seq 1)", why);
                Assert.Equal("Servidor local", Feed.Current.Notices.First().Title);

                string feed = Path.Combine(s.State, "feed.json");
                // Raising seq without re-signing breaks the signature, so the feed is refused.
                File.WriteAllText(feed, File.ReadAllText(feed).Replace("\"seq\": 1", "\"seq\": 3"));
                Assert.False(Feed.Download(out why));
                Assert.Equal("assinatura do feed não bate", why);
                // A signature file that is not valid base64 is also refused.
                File.WriteAllText(feed + ".sig", "não é base64");
                Assert.False(Feed.Download(out why));
                // Re-signing the edited feed makes seq 3 acceptable.
                s.Run("sign", "\"" + s.State + "\"", "feed.json");
                Assert.True(Feed.Download(out why));
                Assert.Equal("ok (seq 3)", why);

                // Um feed gravado com BOM vale como os outros.
                File.WriteAllText(feed, File.ReadAllText(feed).Replace("\"seq\": 3", "\"seq\": 4"), new UTF8Encoding(true));
                s.Run("sign", "\"" + s.State + "\"", "feed.json");
                Assert.True(Feed.Download(out why));
                Assert.Equal("ok (seq 4)", why);

                // Signed but lower than the accepted 4: the last accepted seq is remembered and
                // older feeds are refused.
                File.WriteAllText(feed, File.ReadAllText(feed).Replace("\"seq\": 4", "\"seq\": 2"));
                s.Run("sign", "\"" + s.State + "\"", "feed.json");
                Assert.False(Feed.Download(out why));
                Assert.StartsWith("feed mais antigo (seq 2)", why);
            }
        }

        // --check-update: the new version once the server offers it; without the server, a failure.
        [Fact]
        public void CheckFindsANewerSignedRelease()
        {
            Home.Fresh();
            State.Load();
            using (var s = new Server())
            {
                bool refused;
                string why;
                string exe = Path.Combine(Home.Root, "nova.exe");
                File.WriteAllText(exe, "nova");
                // Publishes version 1.2.0 with a file holding "nova", which is why Size is 4.
                s.Run("release", "\"" + s.State + "\"", "1.2.0", "\"" + exe + "\"", "Notas");
                Updater.Release r = Updater.Check(out refused, out why);
                Assert.Equal("1.2.0", r.Version);
                Assert.Equal("Notas", r.Notes);
                Assert.Equal(4, r.Size);
                // Uma cópia fora da pasta de instalação não se troca sozinha.
                Assert.Contains("não é a instalada", Updater.Apply(r, p => { }, false));
            }
            // Sem servidor: a checagem falha, não diz "nenhuma versão nova".
            Environment.SetEnvironmentVariable("FOLGA_SERVER", "http://127.0.0.1:9");
            bool failed;
            // The single-out overload returns null and reports failure when no server answers.
            Assert.Null(Updater.Check(out failed));
            Assert.True(failed);
        }

        // A replayed older description and one not newer than Installer.Version give nothing.
        [Fact]
        public void CheckIgnoresReleasesNotNewer()
        {
            Home.Fresh();
            State.Load();
            using (var s = new Server())
            {
                // Releases 1.1.3, which is expected to be no newer than Installer.Version.
                s.Run("release", "\"" + s.State + "\"", "1.1.3", "\"" + Path.Combine(Home.Stubs, "build") + "\"");
                bool refused;
                string why;
                Assert.Null(Updater.Check(out refused, out why));
                // Not newer is not the same as refused: refused stays false and why names the
                // current version.
                Assert.False(refused);
                Assert.Contains(Installer.Version, why);
                // Moving LatestIssued a day ahead makes the same signed release look older than
                // one already seen, so it is now refused.
                State.LatestIssued = DateTime.UtcNow.AddDays(1);
                Assert.Null(Updater.Check(out refused, out why));
                Assert.True(refused);
            }
        }
    }
}
