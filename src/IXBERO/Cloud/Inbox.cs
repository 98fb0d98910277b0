/*
 * Wraps a list of gifts, keeping the reference passed in rather than a copy.
 */
using IXBERO.Cloud.Extensions;
using System.Collections.Generic;
using IXBERO.Storage;

namespace IXBERO.Cloud {
    public class Inbox {
        public Inbox (IList<IGift> newGifts) {
            gifts = newGifts;
        }
        public IList<IGift> gifts { get; private set; }
    }
}
