// A plain stand-in for Adobe Photoshop's automation objects, used where Photoshop cannot run:
// the Action Manager's descriptors, references and lists, which keep what is put in them and
// give it back. Application.ExecuteAction reads them.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PhotoshopStandIn
{
    [ComVisible(true), ProgId("Photoshop.ActionDescriptor")]
    public sealed class ActionDescriptor
    {
        // Keys in the order they were put; each value is a number, bool, string, class id,
        // ActionDescriptor, ActionReference or ActionList.
        private readonly List<KeyValuePair<int, object>> m_items = new List<KeyValuePair<int, object>>();

        public void PutReference(int key, object value) { Put(key, (ActionReference)value); }
        public void PutObject(int key, int classID, object value) { Put(key, (ActionDescriptor)value); }
        public void PutPath(int key, string value) { Put(key, value); }
        public void PutEnumerated(int key, int enumType, int value) { Put(key, value); }
        public void PutDouble(int key, double value) { Put(key, value); }
        public void PutUnitDouble(int key, int unitID, double value) { Put(key, value); }
        public void PutInteger(int key, int value) { Put(key, value); }
        public void PutBoolean(int key, bool value) { Put(key, value); }
        public void PutClass(int key, int classID) { Put(key, classID); }

        public int GetKey(int index) { return m_items[index].Key; }
        public int GetInteger(int key) { return Convert.ToInt32(Get(key)); }
        public double GetUnitDoubleValue(int key) { return Convert.ToDouble(Get(key)); }
        public ActionDescriptor GetObjectValue(int key) { return (ActionDescriptor)Get(key); }
        public ActionList GetList(int key) { return (ActionList)Get(key); }

        internal void Put(int key, object value)
        {
            m_items.RemoveAll(item => item.Key == key);
            m_items.Add(new KeyValuePair<int, object>(key, value));
        }

        /// <summary>The value under a key; a missing key throws, as in Photoshop.</summary>
        internal object Get(int key)
        {
            foreach (KeyValuePair<int, object> item in m_items)
            {
                if (item.Key == key)
                    return item.Value;
            }
            throw new COMException("The descriptor has no key " + key + ".");
        }

        internal bool Has(int key)
        {
            return m_items.Exists(item => item.Key == key);
        }
    }

    [ComVisible(true), ProgId("Photoshop.ActionReference")]
    public sealed class ActionReference
    {
        /// <summary>One step of a reference: a class, and how it is picked (property, name, enumerated...).</summary>
        internal sealed class Entry
        {
            public int DesiredClass;
            public object Value; // the property id, name or enumerated value; null for a class
        }

        internal readonly List<Entry> Entries = new List<Entry>();

        public void PutProperty(int desiredClass, int value) { Add(desiredClass, value); }
        public void PutName(int desiredClass, string value) { Add(desiredClass, value); }
        public void PutEnumerated(int desiredClass, int enumType, int value) { Add(desiredClass, value); }
        public void PutClass(int desiredClass) { Add(desiredClass, null); }

        private void Add(int desiredClass, object value)
        {
            Entries.Add(new Entry { DesiredClass = desiredClass, Value = value });
        }
    }

    [ComVisible(true), ProgId("Photoshop.ActionList")]
    public sealed class ActionList
    {
        private readonly List<object> m_items = new List<object>();

        public ActionDescriptor GetObjectValue(int index) { return (ActionDescriptor)m_items[index]; }

        internal void Add(object value) { m_items.Add(value); }
    }
}
