/*
 * Reads a benchmark result saved as bench.json in the data directory and maps it onto one flat
 * object of scores, hardware facts and readings taken under load. Load wraps the file read and
 * Parse, so a missing file or any read or parse failure comes back as null. Parse pulls every
 * value through RankingApi's typed getters and also keeps the whole parsed dictionary. Sample runs
 * a fixed JSON text through the same Parse path, stamped three minutes before now, so it produces
 * the same shape as a real result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Web.Script.Serialization;

namespace Folga {
    sealed class BenchLocal {
        public static string Path { get { return System.IO.Path.Combine(Json.Dir, "bench.json"); } }

        public int Total;
        public int Cpu1;
        public int CpuN;
        public int Ram;
        public int Disk;
        public int DurationMs;
        /// <summary>
        /// Gpu and the load readings below are filled through IntOrNull or NumOrNull, so they can
        /// stay null; the other numbers go through Int.
        /// </summary>
        public int? Gpu;
        public string At = "";
        public string Check = "";

        public string Cpu = "";
        public string GpuName = "";
        public string GpuVendor = "";
        public string Os = "";
        public int Cores;
        public int Threads;
        public int RamGb;
        public int RamMhz;

        public int CpuMaxMhz;
        public int? GpuMaxMhz;
        public int? GpuAvgMhz;
        public double? CpuTempC;
        public double? GpuTempC;
        public double? GpuHotspotC;
        public double? GpuPowerW;

        /// <summary>
        /// Holds the entire parsed document, including keys that no field maps, such as the history
        /// array.
        /// </summary>
        public Dictionary<string, object> Raw = new Dictionary<string, object>();

        public static BenchLocal Load() {
            try {
                // A missing file returns null without reading. Any exception from reading or from
                // Parse is also turned into null, so callers only need a null check.
                if (!System.IO.File.Exists(Path)) return null;
                return Parse(System.IO.File.ReadAllText(Path));
            } catch { return null; }
        }

        public static BenchLocal Parse(string json) {
            // A leading byte-order mark is stripped first, since text saved with one would start
            // with that character. If the top level is not a JSON object, the cast gives null.
            var doc = new JavaScriptSerializer().DeserializeObject(json.TrimStart('\uFEFF')) as Dictionary<string, object>;
            // Only benchVersion 1 is accepted; any other version, or a document without a score
            // object, yields null.
            if (doc == null || RankingApi.Int(doc, "benchVersion") != 1) return null;
            var score = RankingApi.Obj(doc, "score");
            if (score == null) return null;
            BenchLocal bench = new BenchLocal {
                Raw = doc,
                At = RankingApi.Str(doc, "at"),
                Check = RankingApi.Str(doc, "check"),
                DurationMs = RankingApi.Int(doc, "durationMs"),
                Total = RankingApi.Int(score, "total"),
                Cpu1 = RankingApi.Int(score, "cpu1"),
                CpuN = RankingApi.Int(score, "cpuN"),
                Ram = RankingApi.Int(score, "ram"),
                Disk = RankingApi.Int(score, "disk"),
                Gpu = RankingApi.IntOrNull(score, "gpu"),
            };
            // The hw and load sections are optional. When one is absent its strings stay "", its
            // counts stay 0 and its nullable readings stay null.
            var hw = RankingApi.Obj(doc, "hw");
            if (hw != null) {
                bench.Cpu = RankingApi.Str(hw, "cpu");
                bench.GpuName = RankingApi.Str(hw, "gpu");
                bench.GpuVendor = RankingApi.Str(hw, "gpuVendor");
                bench.Os = RankingApi.Str(hw, "os");
                bench.Cores = RankingApi.Int(hw, "cores");
                bench.Threads = RankingApi.Int(hw, "threads");
                bench.RamGb = RankingApi.Int(hw, "ramGb");
                bench.RamMhz = RankingApi.Int(hw, "ramMhz");
            }
            var load = RankingApi.Obj(doc, "load");
            if (load != null) {
                bench.CpuMaxMhz = RankingApi.Int(load, "cpuMaxMhz");
                bench.GpuMaxMhz = RankingApi.IntOrNull(load, "gpuMaxMhz");
                bench.GpuAvgMhz = RankingApi.IntOrNull(load, "gpuAvgMhz");
                bench.CpuTempC = RankingApi.NumOrNull(load, "cpuTempC");
                bench.GpuTempC = RankingApi.NumOrNull(load, "gpuTempC");
                bench.GpuHotspotC = RankingApi.NumOrNull(load, "gpuHotspotC");
                bench.GpuPowerW = RankingApi.NumOrNull(load, "gpuPowerW");
            }
            // A result whose total is zero or less is dropped, so any non-null return has a
            // positive Total.
            return bench.Total > 0 ? bench : null;
        }

        public static BenchLocal Sample() {
            // The time is written in invariant culture with a literal Z, so it reads the same on
            // any locale. Total is 8412, which passes the positive-total check, so Parse returns
            // an object.
            return Parse("{\"benchVersion\":1,\"at\":\"" + DateTime.UtcNow.AddMinutes(-3d).ToString("yyyy-MM-ddTHH:mm:ss'Z'", System.Globalization.CultureInfo.InvariantCulture) + "\",\"score\":{\"total\":8412,\"cpu1\":8200,\"cpuN\":8100,\"ram\":7840,\"disk\":6120,\"gpu\":10216},\"hw\":{\"cpu\":\"Ryzen 5 5600\",\"cores\":6,\"threads\":12,\"gpu\":\"Radeon RX 7600\",\"gpuVendor\":\"amd\",\"ramGb\":32,\"ramMhz\":3200,\"os\":\"Windows 10\"},\"load\":{\"cpuMaxMhz\":4450,\"cpuTempC\":71.5,\"gpuMaxMhz\":2655,\"gpuAvgMhz\":2590,\"gpuTempC\":64,\"gpuHotspotC\":82,\"gpuPowerW\":158},\"check\":\"00\",\"durationMs\":118000,\"history\":[]}");
        }
    }
}
