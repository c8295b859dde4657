/*
 * Plain data holders with no logic beyond two computed properties: FirmwareInfo gathers firmware,
 * board, GPU and TPM fields plus a list of FwStick entries, and FwCheck carries one finding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Folga {

  sealed class FwStick {
    public string Locator = "", Bank = "", Channel = "", Kind = "", Part = "";
    public long SizeMb; public int Speed, Configured, MilliVolts;
  }

  sealed class FirmwareInfo {
    public string BiosVendor = "", BiosVersion = "", BoardMaker = "", BoardProduct = "", OemTag = "";
    public DateTime BiosDate = DateTime.MinValue;
    public bool Rebranded, CpuAmd = true, Uefi, VirtOn, Hypervisor, VirtKnown;
    public int SecureBoot = -1, Slots;               // -1 = not readable
    public string Brand = "generic";
    public readonly List<FwStick> Sticks = new List<FwStick>();
    public string Gpu = "";
    public long BarMb, VramMb; public bool BarKnown, RebarCapable;
    /// <summary>
    /// True only when BarMb has been read and is above 256, so 256 gives false, 8192 gives true,
    /// and an unread value gives false.
    /// </summary>
    public bool RebarOn { get { return BarKnown && BarMb > 256; } }
    public int[] TpmFw;
    public string TpmVendor = "";
    /// <summary>
    /// Joins TpmFw with dots using invariant digits, so {7,2,3} becomes "7.2.3"; null gives an
    /// empty string.
    /// </summary>
    public string TpmFwText { get { return TpmFw == null ? "" : String.Join(".", TpmFw.Select(delegate(int n){ return n.ToString(CultureInfo.InvariantCulture); }).ToArray()); } }
    public bool Fake;
  }

  // One entry in the checks list: topic, title and detail.
  sealed class FwCheck {
    public string Topic, Title, Detail; public bool Issue;
  }
}
