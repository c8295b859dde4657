/*
 * Data holders for ranking replies. RankReply carries the request outcome, best score, nickname
 * and a RankInfo with the position in four rankings. RankBoard lists RankEntry rows. RankPos
 * derives whether a position exists and what top percentage it falls in.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web.Script.Serialization;

namespace Folga {
    // The position in each ranking, and a screenful of it.
    sealed class RankInfo {
        public RankPos Global = new RankPos(), Same = new RankPos(), Cpu = new RankPos(), Gpu = new RankPos();
    }
    sealed class RankPos {
        public int Pos, Total;
        public bool Has { get { return Pos > 0 && Total > 0; } }
        /// <summary>
        /// Rounds up and never reports below 1. Pos 3 of 250 gives 1.2, so 2; Pos 1 of 1000 gives
        /// 0.1, raised to 1. A Total of 0 or less gives 0.
        /// </summary>
        public int Top { get { return Total <= 0 ? 0 : Math.Max(1, (int)Math.Ceiling(Pos * 100.0 / Total)); } }
    }
    sealed class RankEntry {
        public int Pos, Score;
        public string Nick = "", Cpu = "", Gpu = "", Country = "", At = "";
        public double Value;
    }
    sealed class RankBoard {
        public string Name = "";
        public int Total;
        public List<RankEntry> Items = new List<RankEntry>();
    }

    sealed class RankReply {
        public bool Ok;
        public int Status;
        public string Error;

        public int Best;
        public bool Pending;
        public string Nick = "";
        public string Friend = "";
        public RankInfo Rank = new RankInfo();
    }
}
