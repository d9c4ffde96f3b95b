/*
 * Supplies the fixed set of tracking status choices: twenty-nine integer codes from 21 to 99 in
 * ascending order. Each code is named by the Lang.Status.Track key followed by the same number. A
 * "None" entry can be placed in front.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Data {
    public class TrackStatus : CollectionMarkupExtension<IntEntry> {
        public override IList<IntEntry> ProvideValue() {
            // The codes are not contiguous. They come in runs such as 21 to 23, 30 to 32, 40 to
            // 44, 60 to 63 and 71 to 74, with single codes between the runs, such as 29, 39, 49,
            // 69, 79, 98 and 99. Numbers in the gaps, for example 24 to 28, 50 to 59 or 80 to 90,
            // have no entry and therefore no name in this list. Each name key is built from the
            // literal code, so adding a status means adding both the entry here and a matching
            // Lang.Status.Track key.
            IList<IntEntry> list = (new IntEntry[] {
                new IntEntry() { Value = 21, Name = Language.Get("Lang.Status.Track.21") },
                new IntEntry() { Value = 22, Name = Language.Get("Lang.Status.Track.22") },
                new IntEntry() { Value = 23, Name = Language.Get("Lang.Status.Track.23") },
                new IntEntry() { Value = 29, Name = Language.Get("Lang.Status.Track.29") },
                new IntEntry() { Value = 30, Name = Language.Get("Lang.Status.Track.30") },
                new IntEntry() { Value = 31, Name = Language.Get("Lang.Status.Track.31") },
                new IntEntry() { Value = 32, Name = Language.Get("Lang.Status.Track.32") },
                new IntEntry() { Value = 39, Name = Language.Get("Lang.Status.Track.39") },
                new IntEntry() { Value = 40, Name = Language.Get("Lang.Status.Track.40") },
                new IntEntry() { Value = 41, Name = Language.Get("Lang.Status.Track.41") },
                new IntEntry() { Value = 42, Name = Language.Get("Lang.Status.Track.42") },
                new IntEntry() { Value = 43, Name = Language.Get("Lang.Status.Track.43") },
                new IntEntry() { Value = 44, Name = Language.Get("Lang.Status.Track.44") },
                new IntEntry() { Value = 49, Name = Language.Get("Lang.Status.Track.49") },
                new IntEntry() { Value = 60, Name = Language.Get("Lang.Status.Track.60") },
                new IntEntry() { Value = 61, Name = Language.Get("Lang.Status.Track.61") },
                new IntEntry() { Value = 62, Name = Language.Get("Lang.Status.Track.62") },
                new IntEntry() { Value = 63, Name = Language.Get("Lang.Status.Track.63") },
                new IntEntry() { Value = 69, Name = Language.Get("Lang.Status.Track.69") },
                new IntEntry() { Value = 71, Name = Language.Get("Lang.Status.Track.71") },
                new IntEntry() { Value = 72, Name = Language.Get("Lang.Status.Track.72") },
                new IntEntry() { Value = 73, Name = Language.Get("Lang.Status.Track.73") },
                new IntEntry() { Value = 74, Name = Language.Get("Lang.Status.Track.74") },
                new IntEntry() { Value = 79, Name = Language.Get("Lang.Status.Track.79") },
                new IntEntry() { Value = 91, Name = Language.Get("Lang.Status.Track.91") },
                new IntEntry() { Value = 92, Name = Language.Get("Lang.Status.Track.92") },
                new IntEntry() { Value = 93, Name = Language.Get("Lang.Status.Track.93") },
                new IntEntry() { Value = 98, Name = Language.Get("Lang.Status.Track.98") },
                new IntEntry() { Value = 99, Name = Language.Get("Lang.Status.Track.99") }
            }).ToList();
            // With Optional the list grows to thirty entries, with the "None" entry first and its
            // Value left unset.
            if (Optional) { list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") }); }
            return list;
        }
    }
}
