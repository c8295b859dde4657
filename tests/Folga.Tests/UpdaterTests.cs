using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Folga.Tests
{
    public class UpdaterTests
    {
        // --check-feed: the signed feed is taken, a changed one refused, an older seq refused.
        [Fact]
        public void FeedIsAcceptedOnlySignedAndNotOlder()
        {
            Home.Fresh();
            State.Load();
            using (var s = new Server())
            {
                string why;
                Assert.True(Feed.Download(out why));
                Assert.Equal("ok (seq 1)", why);
                Assert.Equal("Servidor local", Feed.Current.Notices.First().Title);

                string feed = Path.Combine(s.State, "feed.json");
                File.WriteAllText(feed, File.ReadAllText(feed).Replace("\"seq\": 1", "\"seq\": 3"));
                Assert.False(Feed.Download(out why));
                Assert.Equal("assinatura do feed não bate", why);
                s.Run("sign", "\"" + s.State + "\"", "feed.json");
                Assert.True(Feed.Download(out why));
                Assert.Equal("ok (seq 3)", why);

                File.WriteAllText(feed, File.ReadAllText(feed).Replace("\"seq\": 3", "\"seq\": 2"));
                s.Run("sign", "\"" + s.State + "\"", "feed.json");
                Assert.False(Feed.Download(out why));
                Assert.StartsWith("feed mais antigo (seq 2)", why);
            }
        }

        // --check-update: nothing while the server offers this version, the new one once it does.
        [Fact]
        public void CheckFindsANewerSignedRelease()
        {
            Home.Fresh();
            State.Load();
            using (var s = new Server())
            {
                bool refused;
                string why;
                Assert.Null(Updater.Check(out refused, out why));
                Assert.False(refused, why);
                string exe = Path.Combine(Home.Root, "nova.exe");
                File.WriteAllText(exe, "nova");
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
            Assert.Null(Updater.Check(out failed));
            Environment.SetEnvironmentVariable("FOLGA_SERVER", null);
            Assert.True(failed);
        }

        [Fact]
        public void VerifyRefusesAChangedByte()
        {
            Home.Fresh();
            using (var s = new Server())
            {
                byte[] feed = File.ReadAllBytes(Path.Combine(s.State, "feed.json"));
                string sig = File.ReadAllText(Path.Combine(s.State, "feed.json.sig"));
                Assert.True(Updater.Verify(feed, sig));
                feed[10] ^= 1;
                Assert.False(Updater.Verify(feed, sig));
                Assert.False(Updater.Verify(feed, "não é base64"));
            }
        }

        // A replayed older description and one not newer than Installer.Version give nothing.
        [Fact]
        public void CheckIgnoresReleasesNotNewer()
        {
            Home.Fresh();
            State.Load();
            using (var s = new Server())
            {
                s.Run("release", "\"" + s.State + "\"", "1.1.3", "\"" + Path.Combine(Home.Stubs, "build") + "\"");
                bool refused;
                string why;
                Assert.Null(Updater.Check(out refused, out why));
                Assert.False(refused);
                Assert.Contains(Installer.Version, why);
                State.LatestIssued = DateTime.UtcNow.AddDays(1);
                Assert.Null(Updater.Check(out refused, out why));
                Assert.True(refused);
            }
        }

        [Fact]
        public void FriendCodes()
        {
            Assert.Equal("K7M2QX", RankingApi.CleanCode(" k7m-2qx "));
            Assert.Null(RankingApi.CleanCode("K7M2Q"));
            Assert.Equal(new[] { "K7M2QX", "P4HT9W" }, RankingApi.Codes("meu: k7m 2qx e P4HT9W, de novo K7M2QX").ToArray());
        }
    }
}
