/*
 * Exercises the CPU power-plan flow against the scratch home that Home.Fresh makes. Apply switches
 * to a profile and leaves a record whose State goes from "aplicando" to "mantido" on Confirm.
 * Restore returns to the plan read before and drops the record, while Recover undoes only a change
 * that was never confirmed. Matches is checked alone on hand-built CpuSettings, and a game session
 * is shown to end on the profile kept before it began.
 */
using System;
using System.IO;
using Xunit;

namespace Folga.Tests
{
    public class CpuPowerTests
    {
        // --power-apply game, --power-confirm from "another process" (the record re-read from
        // disk), then --power-restore: through powercfg's stand-in.
        [Fact]
        public void ApplyConfirmRestoreWorksOnACopyOfThePlan()
        {
            // Each stateful test starts from Home.Fresh, so no record or plan from an earlier test
            // is found here.
            Home.Fresh();
            CpuSettings before = CpuPower.Read();
            Assert.True(before.Ok);
            Assert.Null(CpuPower.Apply(CpuProfile.Game, false));
            CpuSettings now = CpuPower.Read();
            Assert.True(CpuPower.Matches(now, CpuProfile.Game));
            // A different Scheme id shows that Apply switched to a new copy of the plan rather
            // than editing the one that was active.
            Assert.NotEqual(before.Scheme, now.Scheme);
            Assert.Equal("aplicando", CpuPower.Record().State);
            CpuPower.Confirm();
            Assert.Equal("mantido", CpuPower.Record().State);
            Assert.Contains("registro=game estado=mantido", CpuPower.Describe());
            CpuPower.Restore();
            CpuSettings back = CpuPower.Read();
            Assert.Equal(before.Scheme, back.Scheme);
            // Beyond the matching Scheme id, the restored settings must equal the ones read before
            // the apply.
            Assert.True(back.SameAs(before));
            Assert.Null(CpuPower.Record());
            // The copy's id must be gone from plans.json under Home.Root/powercfg, so Restore
            // removes the copied plan instead of leaving it behind.
            Assert.DoesNotContain(now.Scheme, File.ReadAllText(Path.Combine(Home.Root, "powercfg", "plans.json")));
        }

        [Fact]
        public void RecoverPutsBackOnlyAnUnconfirmedChange()
        {
            Home.Fresh();
            string plan = CpuPower.Read().Scheme;
            Assert.Null(CpuPower.Apply(CpuProfile.Quiet, false));
            // An unconfirmed apply makes Recover return non-null and put the earlier plan back;
            // after Confirm, the same call returns null and the profile stays.
            Assert.NotNull(CpuPower.Recover());
            Assert.Equal(plan, CpuPower.Read().Scheme);
            Assert.Null(CpuPower.Record());

            Assert.Null(CpuPower.Apply(CpuProfile.Quiet, false));
            CpuPower.Confirm();
            Assert.Null(CpuPower.Recover());
            Assert.Equal(CpuProfile.Quiet, CpuPower.Current());
        }

        [Fact]
        public void MatchesEachProfile()
        {
            // Game is boost 2 with min 100, and quiet is boost 0 with min 5. Balanced takes boost
            // 2 from one and min 5 from the other, so it matches neither.
            var game = new CpuSettings { Ok = true, BoostAc = 2, MinAc = 100, MaxAc = 100 };
            var quiet = new CpuSettings { Ok = true, BoostAc = 0, MinAc = 5, MaxAc = 100 };
            var balanced = new CpuSettings { Ok = true, BoostAc = 2, MinAc = 5, MaxAc = 100 };
            Assert.True(CpuPower.Matches(game, CpuProfile.Game));
            Assert.False(CpuPower.Matches(game, CpuProfile.Quiet));
            Assert.True(CpuPower.Matches(quiet, CpuProfile.Quiet));
            Assert.False(CpuPower.Matches(balanced, CpuProfile.Game));
            Assert.False(CpuPower.Matches(balanced, CpuProfile.Quiet));
            // Without Ok set, settings fail even when boost 0 fits Quiet, and a null reading never
            // matches.
            Assert.False(CpuPower.Matches(new CpuSettings { BoostAc = 0 }, CpuProfile.Quiet));
            Assert.False(CpuPower.Matches(null, CpuProfile.Game));
        }

        // A game session applies without confirmation and ends back on the profile kept before.
        [Fact]
        public void SessionEndsOnTheProfileKeptBefore()
        {
            Home.Fresh();
            Assert.Null(CpuPower.Apply(CpuProfile.Quiet, false));
            CpuPower.Confirm();
            // SessionBegin needs no Confirm: the record goes straight to "sessao" and the Game
            // settings are applied.
            Assert.True(CpuPower.SessionBegin());
            Assert.Equal("sessao", CpuPower.Record().State);
            Assert.True(CpuPower.Matches(CpuPower.Read(), CpuProfile.Game));
            // SessionEnd returns to the profile confirmed before the session, so Current reports
            // Quiet again.
            CpuPower.SessionEnd();
            Assert.Equal(CpuProfile.Quiet, CpuPower.Current());
            Assert.True(CpuPower.Matches(CpuPower.Read(), CpuProfile.Quiet));
        }
    }
}
