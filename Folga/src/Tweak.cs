/*
 * Plain data holder for one tweak: display texts, flags that classify it, and delegates to read,
 * write, check presence of, or run the setting.
 */
using System;

namespace Folga
{
    internal sealed class Tweak
    {
        public string Title;
        public string Note;
        public string ActionText;
        public string Short;
        public bool GpuScheduling;
        public RowKind Kind;
        public bool Recommended;
        public bool CountsAsIssue;
        public bool Power;
        public bool Preference;
        public Display.Output Screen;
        public Func<bool> Read;
        public Action<bool> Write;
        public Func<bool> Present;
        public Action Run;
    }
}
