/*
 * Holds the plain field containers that Feed.Parse fills from the feed JSON. A FeedData holds
 * every section, and Feed.Notices later filters the notices by their date window and version
 * bounds.
 */
using System;
using System.Collections.Generic;

namespace Folga {
    /// <summary>
    /// Parse drops notices with an empty Id. Level falls back to "info" when the feed omits it.
    /// </summary>
    internal sealed class Notice {
        public string Id = "";
        public string Title = "";
        public string Text = "";
        public string Level = "info";
        public string Url;
        public string Action;
        /// <summary>
        /// These are strings parsed on demand. An unparsable value reads as 0.0, so a bad
        /// MinVersion never hides a notice, but a bad MaxVersion always does.
        /// </summary>
        public string MinVersion;
        public string MaxVersion;
        /// <summary>
        /// A null bound means that side of the window is open.
        /// </summary>
        public DateTime? From;
        public DateTime? Until;
    }

    /// <summary>
    /// Parse assigns each field from the feed, and a missing key yields null rather than these
    /// empty defaults.
    /// </summary>
    internal sealed class Banner {
        public string Id = "";
        public string Title = "";
        public string Text = "";
        public string Action = "";
        public string Url = "";
    }

    internal sealed class Change {
        public string Version = "";
        public string Date = "";
        public List<string> Items = new List<string>();
    }

    internal sealed class Question {
        public string Id = "";
        public string Text = "";
        public List<string> Options = new List<string>();
        /// <summary>
        /// Labels starts as the same list as Options and is replaced only by a localized list of
        /// equal length, so Labels[i] always names Options[i].
        /// </summary>
        public List<string> Labels = new List<string>();
    }

    internal sealed class DriverFeed {
        public string Version;
        public string Recommended;
        public string Date;
        /// <summary>
        /// Url is null unless it is https on the vendor's own domain.
        /// </summary>
        public string Url;
    }

    internal sealed class Idea {
        public string Id = "";
        public string Title = "";
        public string Text = "";
    }

    internal sealed class FeedData {
        public string Discord;
        public readonly List<Notice> Notices = new List<Notice>();
        public readonly List<Change> Changelog = new List<Change>();
        /// <summary>
        /// Banner and Question stay null when the feed has no such object.
        /// </summary>
        public Banner Banner;
        public Question Question;
        public readonly List<Idea> Ideas = new List<Idea>();
        /// <summary>
        /// Keyed by "nvidia", "amd" or "intel". Parse only adds an entry that has a version or a
        /// recommended version.
        /// </summary>
        public readonly Dictionary<string, DriverFeed> Drivers = new Dictionary<string, DriverFeed>();
    }
}
