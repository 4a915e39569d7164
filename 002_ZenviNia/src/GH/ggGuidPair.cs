using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZenviNia.GH
{
    /// <summary>
    /// Reusable list of identifiers. mRegistered counts the ids handed out in the current pass, and
    /// the list only grows when a pass needs more ids than earlier passes did.
    /// </summary>
    class ggGuidPair
    {
        internal int mUsing = 0;
        internal int mRegistered = 0;
        internal int mVerified = 0;
        internal Guid getGuid()
        {
            // New ids are made only past the end of the list, so the same call order returns the
            // same ids on every pass.
            if (mRegistered == mGuidList.Count)
                mGuidList.Add(Guid.NewGuid());
            return mGuidList[mRegistered++];
        }
        internal void resetAll()
        {
            mRegistered = mVerified = mUsing = 0;
            mGuidList.Clear();
            mName = "";
        }
        /// <summary>
        /// Removes ids not handed out in the current pass, always taking from index start while the
        /// tail shifts down. For example, with 5 ids and 3 registered, the last 2 are removed.
        /// </summary>
        internal void truncate()
        {
            List<Guid> ids = mGuidList;
            int start = mRegistered, count = mGuidList.Count - mRegistered;
            for (int i = 0; i < count; i++)
                mGuidList.RemoveAt(start);
            mUsing = mRegistered;
            mVerified = 0;
        }
        internal string mName = "";
        internal List<Guid> mGuidList = new List<Guid>();
        public ggGuidPair() { }
        // ggGuidComp keeps its ids in this list under the names below: Index is the next position
        // to hand out, LastCount the high-water mark, SavedCount the mark the stored text was made
        // at, and Serialized that text.
        internal List<Guid> Guids => mGuidList;
        internal int Index { get => mRegistered; set => mRegistered = value; }
        internal int LastCount { get => mUsing; set => mUsing = value; }
        internal int SavedCount { get => mVerified; set => mVerified = value; }
        internal string Serialized = "";
        internal void Clear() { resetAll(); Serialized = ""; }
        /// <summary>
        /// Drops the ids this solve did not draw; the stored text is made again on the next write.
        /// </summary>
        internal void minIds() { truncate(); Serialized = ""; }
    }
}
