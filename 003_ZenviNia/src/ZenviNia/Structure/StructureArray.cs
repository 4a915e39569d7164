using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace ZenviNia.Structure
{
    /// <summary>
    /// The arrays of a model that are reset together.
    /// </summary>
    internal interface IStructureArray
    {
        void Reset(StructureAnalysisModel model, bool reset);
    }

    /// <summary>
    /// Objects of one kind numbered from 1: each object sits in the slot of its number, slot 0 and
    /// free slots read as null. An object whose flag is cleared stays in its slot but reads as null
    /// until its flag is set again.
    /// </summary>
    internal class StructureArray<T> : IStructureArray, IEnumerable<T> where T : class
    {
        private List<T> items = new List<T>();
        private List<bool> active = new List<bool>();
        protected StructureAnalysisModel model;

        internal StructureArray(StructureAnalysisModel model, int size)
        {
            this.model = model;
            resize(size);
        }

        /// <summary>
        /// The object in slot index, or null when the slot is free, cleared or out of range.
        /// </summary>
        public T this[int index]
        {
            get { return index >= 0 && index < items.Count && active[index] ? items[index] : null; }
            set
            {
                resize(index);
                items[index] = value;
                active[index] = value != null;
            }
        }

        /// <summary>
        /// The highest slot that holds an object, 0 when there is none.
        /// </summary>
        public int Last
        {
            get
            {
                for (int i = items.Count - 1; i > 0; i--)
                    if (this[i] != null)
                        return i;
                return 0;
            }
        }

        /// <summary>
        /// The first free slot at or above lowest, and never below 1.
        /// </summary>
        public int NextFreeId(int lowest)
        {
            int i = Math.Max(1, lowest);
            while (this[i] != null)
                i++;
            return i;
        }

        /// <summary>
        /// Puts the object in the slot of its number, replacing any object there. An object with
        /// no number above 0 is given the first free one. The object joins this array's model.
        /// </summary>
        public bool Add(T item)
        {
            if (item == null)
                return false;
            StructObj obj = item as StructObj;
            int index = item is IStructObj ? ((IStructObj)item).Index : 0;
            if (index < 1)
            {
                index = NextFreeId(1);
                if (obj != null)
                    obj.Index = index;
            }
            if (obj != null && model != null)
                obj.Host = model;
            this[index] = item;
            return true;
        }

        /// <summary>
        /// Sets or clears the flag of slot index and returns the object there, or null when the
        /// slot holds none.
        /// </summary>
        public T SetFlag(int index, bool flag)
        {
            if (index < 0 || index >= items.Count || items[index] == null)
                return null;
            active[index] = flag;
            return items[index];
        }

        /// <summary>
        /// Makes room for slots up to size.
        /// </summary>
        public void resize(int size)
        {
            while (items.Count <= size)
            {
                items.Add(null);
                active.Add(false);
            }
        }

        /// <summary>
        /// Takes over the slots of source; the objects themselves are shared.
        /// </summary>
        public void CopyFrom(StructureArray<T> source)
        {
            items = new List<T>(source.items);
            active = new List<bool>(source.active);
        }

        /// <summary>
        /// Frees slot index; with deleteObject the object's drawing is deleted too.
        /// </summary>
        public void removeNullIndex(int index, bool deleteObject)
        {
            if (index < 0 || index >= items.Count)
                return;
            StructObj obj = items[index] as StructObj;
            if (deleteObject && obj != null)
                obj.deleteObj();
            items[index] = null;
            active[index] = false;
        }

        /// <summary>
        /// Empties the array for model; with reset the drawings of the objects are deleted first.
        /// </summary>
        public void Reset(StructureAnalysisModel model, bool reset)
        {
            if (reset)
                foreach (T item in this)
                    (item as StructObj)?.deleteObj();
            this.model = model;
            items.Clear();
            active.Clear();
            resize(0);
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < items.Count; i++)
                if (this[i] != null)
                    yield return items[i];
        }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// A StructureArray whose objects can also be found by name.
    /// </summary>
    internal class StructureArrayAdvanced<T> : StructureArray<T> where T : StructObj
    {
        internal StructureArrayAdvanced(StructureAnalysisModel model, int size) : base(model, size) { }

        /// <summary>
        /// The first object whose name matches, ignoring case, or null.
        /// </summary>
        public T getByName(string name)
        {
            foreach (T item in this)
                if (string.Compare(item.Name, name, true) == 0)
                    return item;
            return null;
        }
    }

    /// <summary>
    /// Section properties for binding to lists: the property with number n sits at position n - 1,
    /// free numbers below the highest hold null, and the indexer takes the number.
    /// </summary>
    internal class BindListStructProp<T> : BindingList<T> where T : StructObj
    {
        protected StructureAnalysisModel model;

        internal BindListStructProp(StructureAnalysisModel model) { this.model = model; }

        /// <summary>
        /// The property numbered id, or null.
        /// </summary>
        public new T this[int id] { get { return id >= 1 && id <= Count ? base[id - 1] : null; } }

        /// <summary>
        /// The highest number in use.
        /// </summary>
        public int Last { get { return Count; } }

        /// <summary>
        /// Puts the property at the position of its number, replacing any there; a property with no
        /// number above 0 is given the first free one.
        /// </summary>
        public new void Add(T item)
        {
            if (item == null)
                return;
            if (item.Index < 1)
                item.Index = NextFreeId(1);
            if (model != null)
                item.Host = model;
            while (Count < item.Index - 1)
                base.Add(null);
            if (Count >= item.Index)
                base[item.Index - 1] = item;
            else
                base.Add(item);
        }

        public int NextFreeId(int lowest)
        {
            int i = Math.Max(1, lowest);
            while (this[i] != null)
                i++;
            return i;
        }

        public T getByName(string name)
        {
            foreach (T item in this)
                if (item != null && string.Compare(item.Name, name, true) == 0)
                    return item;
            return null;
        }

        public void Reset(StructureAnalysisModel model, bool reset)
        {
            this.model = model;
            Clear();
        }
    }
}
